/*
 * Holds one person's name, birth place, birth moment and contact details as read from Astroscoop,
 * as an immutable record with value equality, and derives a display name from the three name
 * parts.
 */
namespace Alrevex.Import.Astroscoop;

/// <summary>Een persoon met geboortegegevens als opgeslagen in Astroscoop.</summary>
public sealed record AstroscoopPersoon(
    int              Id,
    string?          Voornaam,
    string?          Tussenvoegsels,
    string?          Achternaam,
    int?             GroepId,
    string?          GeboorteStad,
    string?          GeboorteRegio,
    string?          GeboorteProvincie,
    string?          GeboorteLand,
    int?             Noord,
    int?             Oost,
    double?          LokaleJuliaanseDag,
    short?           KalenderType,
    bool             WarePlaatselijkeTijd,
    bool             Zomertijd,
    double?          GmtDeltaDagen,
    string?          Opmerking,
    string?          Adres,
    string?          Postcode,
    string?          Woonplaats,
    string?          Land,
    string?          Telefoon)
{
    /// <summary>
    /// Joins the name parts that are not null, empty or whitespace with single spaces, untrimmed;
    /// "A", null, "B" gives "A B", and three blank parts give an empty string.
    /// </summary>
    public string VolledigeNaam => string.Join(' ',
        new[] { Voornaam, Tussenvoegsels, Achternaam }
            .Where(d => !string.IsNullOrWhiteSpace(d)));
}
