namespace Alrevex.Import.Doel;

/// <summary>
/// Eén persoon zoals die in de doeldatabase staat: id en volledige naam.
/// </summary>
public sealed record BestaandePersoonRegel(int Id, string Naam);

/// <summary>
/// De ids van de toegankelijke personen van de doeldatabase, per hash van hun volledige naam.
/// </summary>
public sealed record BestaandeNaamIndex(IReadOnlyDictionary<int, List<int>> PerHash);
