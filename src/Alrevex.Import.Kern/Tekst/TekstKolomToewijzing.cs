namespace Alrevex.Import.Tekst;

/// <summary>
/// Een toewijzing van een kolom aan een veld.
/// </summary>
/// <param name="OmkerenTeken">Alleen relevant bij <c>Tijdzone</c>: keert het teken van de afwijking
/// in de kolom om.</param>
public sealed record TekstKolomToewijzing(int KolomIndex, TekstVeldSoort Soort, bool OmkerenTeken = false);
