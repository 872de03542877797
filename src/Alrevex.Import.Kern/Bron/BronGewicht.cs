/*
 * Estimates the working space of one parsed source record as a fixed 256 plus the character counts
 * of its text fields. For a horoscope or chart details it also adds the optional details,
 * including the title and text of every note. Both public overloads pass their details to the
 * private overload, which adds nothing when the details are absent.
 */
namespace Alrevex.Import.Bron;

/// <summary>
/// Geschatte werkruimte per geparseerd bronrecord, gerekend naar de tekstlengtes van de velden.
/// </summary>
internal static class BronGewicht
{
    /// <summary>
    /// Added once per person or horoscope, but not for the nested details or notes.
    /// </summary>
    private const long Vast = 256; // Vaste schatting per record-object.

    public static long Schat(BronPersoon persoon)
    {
        ArgumentNullException.ThrowIfNull(persoon);
        // Counts are string Length values, which are UTF-16 code units and not bytes. For example,
        // Voornaam "Jan", Achternaam "Smit", every other field null and no details gives 256 + 3 +
        // 4 = 263.
        return Vast + Lengte(persoon.Voornaam) + Lengte(persoon.Tussenvoegsels) + Lengte(persoon.Achternaam)
            + Lengte(persoon.GeboorteStad) + Lengte(persoon.GeboorteLand) + Lengte(persoon.Notities)
            + Schat(persoon.RadixDetails);
    }

    public static long Schat(BronHoroscoop horoscoop)
    {
        ArgumentNullException.ThrowIfNull(horoscoop);
        return Vast + Lengte(horoscoop.Label) + Lengte(horoscoop.Stad) + Lengte(horoscoop.Land) + Schat(horoscoop.Details);
    }

    /// <summary>
    /// Null details, or a null notes list, contribute zero.
    /// </summary>
    private static long Schat(KaartDetails? details)
    {
        if (details == null)
        {
            return 0;
        }
        var som = Lengte(details.TijdzoneId) + Lengte(details.Vraag) + Lengte(details.DirectieMethode)
            + Lengte(details.HeersersOverrideJson) + Lengte(details.RadixLabel);
        if (details.Notities != null)
        {
            foreach (var notitie in details.Notities)
            {
                som += Lengte(notitie.Titel) + Lengte(notitie.Tekst);
            }
        }
        return som;
    }

    /// <summary>
    /// A null field counts as zero characters.
    /// </summary>
    private static long Lengte(string? tekst) => tekst?.Length ?? 0;
}
