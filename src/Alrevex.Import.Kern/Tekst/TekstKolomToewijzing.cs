namespace Alrevex.Import.Tekst;

/// <summary>
/// Een toewijzing van een kolom aan een veld.
/// </summary>
/// <param name="OmkerenTeken">Alleen bij <c>Tijdzone</c>, <c>Breedtegraad</c> en <c>Lengtegraad</c>: keert
/// het teken van de waarden in de kolom om.</param>
public sealed record TekstKolomToewijzing(int KolomIndex, TekstVeldSoort Soort, bool OmkerenTeken = false);
