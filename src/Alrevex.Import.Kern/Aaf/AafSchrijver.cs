using System.Globalization;
using Alrevex.Import.Bron;
using Alrevex.Import.Export;
using Alrevex.Import.Meldingen;
using Alrevex.Import.Quickchart;
using Alrevex.Import.Uurhoek;

namespace Alrevex.Import.Aaf;

/// <summary>
/// Schrijft persoonsgegevens als AAF, <i>Astrologisches Austauschformat</i>.
/// </summary>
/// <remarks>
/// Elke persoon levert een <c>#A93</c>-regel met naam, datum, tijd en plaats, een <c>#B93</c>-regel
/// met coördinaten en afwijking, en per notitieregel een <c>#COM</c>-regel. Mappen en afgeleide
/// horoscopen kent het formaat niet; dat wordt gemeld.
/// </remarks>
public sealed class AafSchrijver : IExportFormaat
{
    /// <summary>
    /// De ondersteunde sleutel.
    /// </summary>
    public string Sleutel
    {
        get
        {
            return "aaf";
        }
    }

    /// <summary>
    /// De leesbare naam.
    /// </summary>
    public string Naam
    {
        get
        {
            return "AAF (Astrologisches Austauschformat)";
        }
    }

    /// <summary>
    /// De gebruikelijke bestandsnaamextensie, zonder punt.
    /// </summary>
    public string Extensie
    {
        get
        {
            return "aaf";
        }
    }

    /// <summary>
    /// Schrijft de persoonsgegevens naar <paramref name="doel"/> en geeft de meldingen terug.
    /// </summary>
    public IReadOnlyList<Melding> Schrijf(IBronInhoud inhoud, Stream doel, CancellationToken ct = default)
    {
        ArgumentNullException.ThrowIfNull(inhoud);
        ArgumentNullException.ThrowIfNull(doel);

        var meldingen = new List<Melding>();
        // Writes in the same Latin1 encoding the reader uses. leaveOpen leaves the stream for the
        // caller to close.
        using var schrijver = new StreamWriter(doel, AafOntleder.Tekenset, ExportStroom.Grens, leaveOpen: true);

        // Loss reports are listed before any per-person report.
        VoegVerliesMeldingenToe(inhoud, meldingen);

        foreach (BronPersoon persoon in inhoud.AllePersonen(BronInhoudExtensies.StandaardPagina))
        {
            ct.ThrowIfCancellationRequested();
            if (persoon.IsLosseUurhoek || FictieveVragensteller.Herkent(persoon, inhoud.HoroscopenVan(persoon.Id)))
            {
                meldingen.Add(new Melding(MeldingSoort.FictieveVragenstellerNietGeexporteerd, persoon.VolledigeNaam, null, persoon.Id));
                continue;
            }

            if (!persoon.HeeftBruikbareGeboortegegevens)
            {
                meldingen.Add(new Melding(MeldingSoort.PersoonZonderGeboortegegevens, persoon.VolledigeNaam, null, persoon.Id));
                continue;
            }

            SchrijfRecord(persoon, schrijver, meldingen);
        }

        // Flushed explicitly because disposing the writer does not close the caller's stream.
        schrijver.Flush();
        return meldingen;
    }

    /// <summary>
    /// Meldt wat het bestand niet kent: het mappenbeeld en de afgeleide horoscopen.
    /// </summary>
    private static void VoegVerliesMeldingenToe(IBronInhoud inhoud, List<Melding> meldingen)
    {
        if (inhoud.Mappen.Count > 0)
        {
            meldingen.Add(new Melding(MeldingSoort.ExportMappenVervallen, null, inhoud.Mappen.Count.ToString(CultureInfo.InvariantCulture)));
        }

        if (inhoud.AantalHoroscopen > 0)
        {
            meldingen.Add(new Melding(MeldingSoort.ExportAfgeleideVervallen, null, inhoud.AantalHoroscopen.ToString(CultureInfo.InvariantCulture)));
        }
    }

    /// <summary>
    /// Schrijft één AAF-record: de <c>#A93</c>- en <c>#B93</c>-regel en de notities als <c>#COM</c>-regels.
    /// </summary>
    private static void SchrijfRecord(BronPersoon persoon, TextWriter schrijver, List<Melding> meldingen)
    {
        // Only called after HeeftBruikbareGeboortegegevens has been checked, which the
        // null-forgiving operators here rely on.
        DateTime geboorte = persoon.LokaleGeboorteTijd!.Value;
        // A year that Datum rejects gets a report and no record at all.
        if (!QuickchartSchrijver.Datum(geboorte, out int maand, out int dag, out int jaar))
        {
            meldingen.Add(new Melding(MeldingSoort.ExportJaarBuitenBereik, persoon.VolledigeNaam, geboorte.Year.ToString(CultureInfo.InvariantCulture), persoon.Id));
            return;
        }

        // Field order matches what the parser reads: surname, first name, an unknown third field,
        // d.m.y date, time, city, country. For example, "5.3.1970,14:05".
        var velden = new[]
        {
            Veilig(persoon.Achternaam, persoon, meldingen),
            Veilig(SamengesteldeVoornaam(persoon), persoon, meldingen),
            "*",
            $"{dag}.{maand}.{jaar}",
            persoon.TijdOnbekend
                ? "*"
                : geboorte.ToString(geboorte.Second == 0 ? "H:mm" : "H:mm:ss", CultureInfo.InvariantCulture),
            Veilig(persoon.GeboorteStad, persoon, meldingen),
            Veilig(persoon.GeboorteLand, persoon, meldingen),
        };

        // The Julian-day field is left unknown and daylight-saving is "0", since the offset
        // already includes it.
        var coordinaten = new[]
        {
            "*",
            Coordinaat(persoon.Breedtegraad!.Value, 'n', 's'),
            Coordinaat(persoon.Lengtegraad!.Value, 'e', 'w'),
            Offset(persoon.Afwijking ?? TimeSpan.Zero),
            "0",
        };

        schrijver.Write("#A93:");
        schrijver.Write(string.Join(',', velden));
        // A literal '\n' keeps the output the same on every platform.
        schrijver.Write('\n');
        schrijver.Write("#B93:");
        schrijver.Write(string.Join(',', coordinaten));
        schrijver.Write('\n');

        if (!string.IsNullOrWhiteSpace(persoon.Notities))
        {
            // Each non-empty line becomes its own COM chunk. Blank lines are dropped.
            foreach (string regel in persoon.Notities.Split(['\r', '\n'], StringSplitOptions.RemoveEmptyEntries))
            {
                schrijver.Write("#COM:");
                schrijver.Write(VeiligVrijeTekst(regel, persoon, meldingen));
                schrijver.Write('\n');
            }
        }
    }

    /// <summary>
    /// Zet de tussenvoegsels achter de voornaam: het formaat heeft er geen eigen veld voor.
    /// </summary>
    private static string SamengesteldeVoornaam(BronPersoon persoon)
    {
        // For example, "Jan" with "van" gives "Jan van".
        return string.IsNullOrWhiteSpace(persoon.Tussenvoegsels)
            ? persoon.Voornaam
            : (persoon.Voornaam + " " + persoon.Tussenvoegsels).Trim();
    }

    /// <summary>
    /// Maakt van een veldwaarde iets dat in het bestand past: zonder komma's en regeleinden, en in de
    /// tekenset van het bestand.
    /// </summary>
    private static string Veilig(string waarde, BronPersoon persoon, List<Melding> meldingen)
    {
        if (string.IsNullOrEmpty(waarde))
        {
            return "*";
        }

        // Commas are replaced because they separate fields. For example, ", " becomes empty and is
        // written as "*".
        string schoon = waarde.Replace(',', ' ').Replace('\r', ' ').Replace('\n', ' ').Trim();
        // The round trip through Latin1 replaces characters outside it with the encoding's
        // fallback. Comparing the two strings detects that.
        string verschoond = AafOntleder.Tekenset.GetString(AafOntleder.Tekenset.GetBytes(schoon));
        if (!string.Equals(verschoond, schoon, StringComparison.Ordinal))
        {
            meldingen.Add(new Melding(MeldingSoort.ExportTekenNietInTekenset, persoon.VolledigeNaam, schoon, persoon.Id));
        }

        return verschoond.Length == 0 ? "*" : verschoond;
    }

    /// <summary>
    /// Maakt van een vrije tekstregel iets dat in het bestand past: zonder regeleinden, en in de
    /// tekenset van het bestand.
    /// </summary>
    private static string VeiligVrijeTekst(string waarde, BronPersoon persoon, List<Melding> meldingen)
    {
        if (string.IsNullOrEmpty(waarde))
        {
            return "*";
        }

        // Commas are kept because the parser does not split a COM chunk into fields.
        string schoon = waarde.Replace('\r', ' ').Replace('\n', ' ').Trim();
        string verschoond = AafOntleder.Tekenset.GetString(AafOntleder.Tekenset.GetBytes(schoon));
        if (!string.Equals(verschoond, schoon, StringComparison.Ordinal))
        {
            meldingen.Add(new Melding(MeldingSoort.ExportTekenNietInTekenset, persoon.VolledigeNaam, schoon, persoon.Id));
        }

        return verschoond.Length == 0 ? "*" : verschoond;
    }

    /// <summary>
    /// Zet een coördinaat om in het AAF-formaat: graden, richtingsletter en boogminuten.
    /// </summary>
    private static string Coordinaat(double graden, char positief, char negatief)
    {
        char richting = graden < 0 ? negatief : positief;
        double absoluut = Math.Abs(graden);
        int graadGeheel = (int)absoluut;
        // Seconds are dropped. For example, 52.3702 gives 52°22', written "52n22", and -4.9 gives
        // "4w54".
        int boogminuten = (int)Math.Round((absoluut - graadGeheel) * 60);
        // Rounding can reach 60 minutes. For example, 52.999 carries over to "53n00".
        if (boogminuten == 60)
        {
            graadGeheel++;
            boogminuten = 0;
        }

        return $"{graadGeheel}{richting}{boogminuten:D2}";
    }

    /// <summary>
    /// Zet een afwijking van de wereldtijd om in het AAF-formaat voor een tijdafstand.
    /// </summary>
    private static string Offset(TimeSpan afwijking)
    {
        // A zero offset is written as east. For example, +1:00 gives "1he" and -5:30 gives
        // "5hw30".
        char richting = afwijking < TimeSpan.Zero ? 'w' : 'e';
        TimeSpan absoluut = afwijking.Duration();
        int uren = (int)absoluut.TotalHours;
        int minuten = absoluut.Minutes;
        int seconden = absoluut.Seconds;
        return seconden > 0
            ? $"{uren}h{richting}{minuten:D2}:{seconden:D2}"
            : minuten > 0
                ? $"{uren}h{richting}{minuten:D2}"
                : $"{uren}h{richting}";
    }
}
