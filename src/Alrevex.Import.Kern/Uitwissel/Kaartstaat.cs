namespace Alrevex.Import.Uitwissel;

/// <summary>De staat van een kaart tijdens het lezen van haar parameters.</summary>
internal ref struct Kaartstaat
{
    /// <summary>De parameters van de kaart, of <see langword="null"/>.</summary>
    public IReadOnlyDictionary<string, string>? Parameters;
}
