using System;
using System.Collections.Generic;
using System.Linq;
using Alrevex.Import.Astroscoop;
using Alrevex.Import.Bron;
using Alrevex.Import.Plan;
using Alrevex.Import.Teksten;
using NodaTime;

namespace Alrevex.Import.Uurhoek;

/// <summary>
/// De fictieve vragensteller van een uurhoek. Dit is één vaste persoon
/// met een vast moment (<see cref="Wandklok"/> in <see cref="TijdzoneId"/>)
/// en een vaste locatie.
///
/// Of we met de fictieve vragensteller te maken hebben, herkent
/// <c>IsFictieveRadix</c> aan het opgeslagen moment, en
/// <c>Herkent</c> aan de bewaarde gegevens.
/// </summary>
public static class FictieveVragensteller
{
    /// <summary>
    /// IsFictieveRadix and Herkent compare these coordinates with exact equality, so stored values
    /// must match bit for bit.
    /// </summary>
    public const double Breedtegraad = 52.3676;
    public const double Lengtegraad = 4.9041;
    public const string TijdzoneId = "Europe/Amsterdam";
    public const string Plaatsnaam = "Amsterdam";

    /// <summary>
    /// Het vaste lokale geboortemoment van de fictieve vragensteller:
    /// 1 januari 1800, 12:00 uur.
    /// </summary>
    public static readonly DateTime Wandklok = new DateTime(1800, 1, 1, 12, 0, 0, DateTimeKind.Unspecified);

    /// <summary>
    /// Notes count as the fixed note only in these languages; a language missing here is not
    /// recognised.
    /// </summary>
    private static readonly IImportTeksten[] TekstenPerTaal =
    {
        new TekstenNl(),
        new TekstenEn(),
        new TekstenDe(),
        new TekstenFr(),
    };

    /// <summary>
    /// <see cref="Wandklok"/> in <see cref="TijdzoneId"/> als UTC-moment.
    /// Is de tijdzone onbekend, dan geldt UTC.
    /// </summary>
    public static DateTimeOffset MomentUtc()
    {
        // The UTC fallback yields a moment that IsFictieveRadix does not recognise, because that
        // method requires the zone.
        var zone = UitgebreideTzdbBron.Provider.GetZoneOrNull(TijdzoneId)
            ?? DateTimeZone.Utc;
        var local = LocalDateTime.FromDateTime(Wandklok);
        // Leniently, so a local time in a gap or overlap resolves instead of throwing.
        return zone.AtLeniently(local).ToInstant().ToDateTimeOffset();
    }

    /// <summary>
    /// Maakt een geplande horoscoop voor de fictieve vragensteller, met het
    /// vaste moment en de vaste locatie, en één notitie met de opgegeven
    /// titel en tekst.
    /// </summary>
    public static GeplandeHoroscoop MaakRadix(
        string notitieTitel,
        string notitieTekst,
        TimeProvider? klok = null)
    {
        // Only the note's timestamp depends on klok; everything else is fixed.
        return new GeplandeHoroscoop(
            Soort: "Geboortekaart",
            Label: "Radix",
            MomentUtc: MomentUtc(),
            TijdzoneId: TijdzoneId,
            Breedtegraad: Breedtegraad,
            Lengtegraad: Lengtegraad,
            Plaatsnaam: Plaatsnaam,
            Hoogte: 0,
            Notities:
            [
                new BronNotitie(notitieTitel, notitieTekst, (klok ?? TimeProvider.System).GetUtcNow()),
            ]);
    }

    /// <summary>
    /// Of een opgeslagen moment met tijdzone en locatie dat van de fictieve
    /// vragensteller is: tijd onbekend, dezelfde tijdzone en locatie, en
    /// lokaal gelijk aan <see cref="Wandklok"/>.
    /// </summary>
    public static bool IsFictieveRadix(
        DateTimeOffset momentUtc,
        string? tijdzoneId,
        double breedtegraad,
        double lengtegraad,
        bool tijdOnbekend)
    {
        // Cheap checks come first; the zone lookup runs last.
        if (!tijdOnbekend)
        {
            return false;
        }

        if (!string.Equals(tijdzoneId, TijdzoneId, StringComparison.Ordinal))
        {
            return false;
        }

        if (breedtegraad != Breedtegraad || lengtegraad != Lengtegraad)
        {
            return false;
        }

        var zone = UitgebreideTzdbBron.Provider.GetZoneOrNull(TijdzoneId);
        if (zone is null)
        {
            return false;
        }

        // Vergeleken op de lokale tijd in de tijdzone, niet op het moment zelf.
        return Instant.FromDateTimeOffset(momentUtc).InZone(zone).LocalDateTime
            == LocalDateTime.FromDateTime(Wandklok);
    }

    /// <summary>
    /// Herkent of een bronpersoon de fictieve vragensteller is: geen losse
    /// uurhoek, tijd onbekend, de vaste locatie, tijdzone en lokale
    /// geboortetijd, en uitsluitend uurhoeken als kaarten.
    ///
    /// Een persoon zonder geboortetijd of locatie wordt nooit herkend.
    /// </summary>
    public static bool Herkent(BronPersoon persoon, IEnumerable<BronHoroscoop> kaarten)
    {
        ArgumentNullException.ThrowIfNull(persoon);
        ArgumentNullException.ThrowIfNull(kaarten);

        if (persoon.IsLosseUurhoek)
        {
            return false;
        }

        if (persoon is not
            {
                LokaleGeboorteTijd: { } gedachteGeboorte,
                Breedtegraad: { } breedtegraad,
                Lengtegraad: { } lengtegraad,
            })
        {
            return false;
        }

        if (!persoon.TijdOnbekend)
        {
            return false;
        }

        if (persoon.RadixDetails?.TijdzoneId is not { } tijdzoneId)
        {
            return false;
        }

        if (breedtegraad != Breedtegraad || lengtegraad != Lengtegraad)
        {
            return false;
        }

        if (!string.Equals(tijdzoneId, TijdzoneId, StringComparison.Ordinal))
        {
            return false;
        }

        // DateTime equality compares ticks and ignores Kind, so any Kind with the same local time
        // matches.
        if (gedachteGeboorte != Wandklok)
        {
            return false;
        }

        // All is true for an empty sequence, so a person without any charts is recognised.
        return kaarten.All(k => k.Soort == BronHoroscoopSoort.Uurhoek);
    }

    /// <summary>
    /// Of de tekst precies de vaste notitietekst van de fictieve
    /// vragensteller is, in een van de bekende talen.
    /// </summary>
    public static bool IsVasteNotitieTekst(string? tekst)
    {
        // Exact ordinal match: no trimming and no case folding.
        return tekst is not null
            && TekstenPerTaal.Any(t => string.Equals(tekst, t.FictieveVragenstellerNotitie, StringComparison.Ordinal));
    }

    /// <summary>
    /// Of de notitie precies de vaste notitie (titel en tekst) van de
    /// fictieve vragensteller is, in een van de bekende talen.
    /// </summary>
    public static bool IsVasteNotitie(BronNotitie notitie)
    {
        ArgumentNullException.ThrowIfNull(notitie);

        // Title and text must come from the same language; a title from one language and a text
        // from another do not match.
        return TekstenPerTaal.Any(t => string.Equals(notitie.Titel,
                                                    t.FictieveVragenstellerNotitieTitel,
                                                    StringComparison.Ordinal)
                                                    && string.Equals(notitie.Tekst,
                                                    t.FictieveVragenstellerNotitie,
                                                    StringComparison.Ordinal));
    }

    /// <summary>
    /// Splitst een naam op witruimte: het eerste woord is de voornaam, de
    /// overige woorden vormen, met een spatie verbonden, de achternaam.
    /// Ontbrekende delen worden <see cref="string.Empty"/>.
    /// </summary>
    public static (string VoorNaam, string AchterNaam) SplitsNaam(string naam)
    {
        ArgumentNullException.ThrowIfNull(naam);

        // A null separator splits on any whitespace, and empty entries fall away: "  Jan  van Dijk
        // " gives ("Jan", "van Dijk").
        string[] delen = naam.Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries);
        return delen.Length switch
        {
            0 => (string.Empty, string.Empty),
            1 => (delen[0], string.Empty),
            _ => (delen[0], string.Join(' ', delen.Skip(1))),
        };
    }
}
