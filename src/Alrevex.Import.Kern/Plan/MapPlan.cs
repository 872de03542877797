namespace Alrevex.Import.Plan;

/// <summary>Een al in Alrevex bestaande map.</summary>
/// <param name="Toegankelijk">True als de map voor de handeling te gebruiken is.</param>
public sealed record BestaandeMap(int Id, string Naam, int? OuderId, bool Toegankelijk = true);

/// <summary>
/// Een map in het importplan: een nieuw te maken map, of een bestaande waarmee samengevoegd wordt.
/// </summary>
/// <param name="BestaandeId">De bestaande map waarmee samengevoegd wordt; leeg als de map nieuw is.</param>
public sealed record GeplandeMap(
    int Index,
    string Naam,
    int? OuderIndex,
    int? BronMapId,
    int? BestaandeId,
    bool WasBeveiligd = false,
    string? NieuwePincode = null)
{
    /// <summary>True als er geen bestaande map is om mee samen te voegen.</summary>
    public bool IsNieuw => BestaandeId is null;
}
