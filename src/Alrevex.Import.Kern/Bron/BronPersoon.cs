/*
 * Holds one source person's name parts, local birth moment, offset, coordinates and birthplace as
 * an immutable record, and derives a display name and whether a chart can be computed from it.
 */
namespace Alrevex.Import.Bron;

public sealed record BronPersoon(
    int Id,
    string Voornaam,
    string Tussenvoegsels,
    string Achternaam,
    int? MapId,
    DateTime? LokaleGeboorteTijd,
    TimeSpan? Afwijking,
    double? Breedtegraad,
    double? Lengtegraad,
    string GeboorteStad,
    string GeboorteLand,
    string? Notities = null,
    bool TijdOnbekend = false,
    KaartDetails? RadixDetails = null,
    bool IsLosseUurhoek = false)
{
    /// <summary>
    /// Blank or whitespace-only parts are dropped before joining, so an empty Tussenvoegsels yields
    /// first and last name separated by a single space rather than two.
    /// </summary>
    public string VolledigeNaam => string.Join(' ', new[] { Voornaam, Tussenvoegsels, Achternaam }
                                                     .Where(d => !string.IsNullOrWhiteSpace(d)));

    /// <summary>Of er een geboortemoment en een plaats in coördinaten zijn om een kaart mee te berekenen.</summary>
    public bool HeeftBruikbareGeboortegegevens => LokaleGeboorteTijd is not null && Breedtegraad is not null && Lengtegraad is not null;
}
