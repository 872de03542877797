namespace Alrevex.Import.Doel;

/// <summary>
/// Één persoon zoals die in de doeldatabase staat — de vorm van het scheidingsvlak.
/// </summary>
public sealed record BestaandePersoonRegel(int Id, string Naam);

/// <summary>
/// De persoonsregels van de doeldatabase, gegroepeerd per hash van de opzoeksleutel.
/// </summary>
public sealed record BestaandeNaamIndex(IReadOnlyDictionary<int, List<int>> PerHash);
