namespace Alrevex.Import.Astroscoop;

/// <param name="OuderId">0 betekent: op het hoogste niveau.</param>
/// <param name="Id">Leeg of 0 voor een regel die niet als map wordt overgenomen.</param>
public sealed record AstroscoopGroep(int? Id, string? Naam, int OuderId)
{
    /// <summary>
    /// True voor een regel zonder geldig Id of zonder naam.
    /// </summary>
    public bool IsSpookrecord => Id is null or 0 || string.IsNullOrWhiteSpace(Naam);
}
