namespace Alrevex.Import.Uitwissel;

/// <summary>Eén json-token is groter dan de grens van <see cref="JsonStroomLezer"/>.</summary>
internal sealed class TokenTeGrootException(long grens)
    : Exception($"Een json-token is groter dan {grens} bytes.")
{
    /// <summary>De grens in bytes.</summary>
    public long Grens { get; } = grens;
}
