/*
 * Immutable record grouping a person's source id, name parts, notes and flags with one radix chart
 * and a list of further charts.
 */
namespace Alrevex.Import.Plan;

public sealed record GeplandePersoon(
    int BronId,
    string? Voornaam,
    string? Tussenvoegsels,
    string? Achternaam,
    string? Notities,
    int MapIndex,
    bool IsTijdOnbekend,
    GeplandeHoroscoop Radix,
    IReadOnlyList<GeplandeHoroscoop> Afgeleid)
{
    /// <summary>
    /// Skips null or whitespace parts and joins the rest with single spaces, so "A", null, "B"
    /// gives "A B", and all-blank parts give an empty string.
    /// </summary>
    public string VolledigeNaam => string.Join(' ',
        new[] { Voornaam, Tussenvoegsels, Achternaam }
            .Where(d => !string.IsNullOrWhiteSpace(d)));
}
