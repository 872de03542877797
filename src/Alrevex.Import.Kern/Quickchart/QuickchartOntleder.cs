using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Alrevex.Import.Bron;
using Alrevex.Import.Meldingen;
using Alrevex.Import.Tekst;

namespace Alrevex.Import.Quickchart;

/// <summary>
/// De regellezer van Quick*Chart. Het bestand wordt als Latijns-1 gelezen; de
/// naam- en plaatsvelden worden daarna zo nodig als UTF-8 of anders als
/// Windows-1252 hergelezen.
/// </summary>
public static class QuickchartOntleder
{
    /// <summary>Leest de regels lui uit de stroom, slaat een UTF-8-BOM over en herleest de tekstvelden.</summary>
    public static IEnumerable<string> RegelsUitStroom(Stream stroom, CancellationToken ct = default)
    {
        ArgumentNullException.ThrowIfNull(stroom);

        // Latin-1 gives one char per byte, so the fixed columns are byte columns. BOM detection is
        // off, so a UTF-8 BOM arrives as three characters and is stripped below. The stream stays
        // open for its owner.
        using var lezer = new StreamReader(stroom, Encoding.Latin1, false, -1, leaveOpen: true);
        var eersteRegel = true;

        string? r;
        while ((r = lezer.ReadLine()) is not null)
        {
            // Cancellation is checked once per line, as the caller pulls it.
            ct.ThrowIfCancellationRequested();

            // Only the very first line can carry the byte-order mark.
            if (eersteRegel && r.StartsWith("ï»¿", StringComparison.Ordinal))
            {
                r = r[3..];
            }
            eersteRegel = false;

            // Only the name (columns 0-22) and the place (75-99) are re-decoded. Both keep their
            // width, so the other columns do not shift.
            yield return HerlesTekstveld(HerlesTekstveld(r, 0, 23), 75, 25);
        }
    }

    /// <summary>
    /// Herleest een veld met niet-ASCII-tekens: de Latijns-1-bytes worden als UTF-8
    /// gelezen, en lukt dat niet, als Windows-1252. Het veld houdt zijn breedte.
    /// </summary>
    private static string HerlesTekstveld(string regel, int begin, int lengte)
    {
        if (begin >= regel.Length)
        {
            return regel;
        }

        var eind = Math.Min(begin + lengte, regel.Length);
        var tekstveld = regel[begin..eind];
        // A pure-ASCII field reads the same in every candidate encoding, so the line is returned
        // unchanged.
        if (tekstveld.All(char.IsAscii))
        {
            return regel;
        }

        // The chars came from Latin-1, so this gives back the original bytes exactly.
        var bytes = Encoding.Latin1.GetBytes(tekstveld);
        string herlezen;
        try
        {
            // Invalid UTF-8 throws here and falls through to Windows-1252 instead of yielding
            // replacement characters.
            herlezen = new UTF8Encoding(false, true).GetString(bytes);
        }
        catch (DecoderFallbackException)
        {
            herlezen = TekstTekensetHerkenner.Windows1252.GetString(bytes);
        }

        // UTF-8 decoding can shorten the field but never lengthen it, and Windows-1252 keeps the
        // length. Example: a 23-byte name with one two-byte letter decodes to 22 chars and gets
        // one space.
        return regel[..begin] + herlezen.PadRight(eind - begin) + regel[eind..];
    }

    public static BronInhoud Ontleed(IEnumerable<string> regels)
    {
        var personen = new List<BronPersoon>();
        var meldingen = new List<Melding>();
        // AddRange copies each line's meldingen before the shared list is cleared.
        Ontleed(regels, personen.Add, l => meldingen.AddRange(l));
        return new BronInhoud(
            Array.Empty<BronMap>(),
            personen,
            Array.Empty<BronHoroscoop>(),
            meldingen);
    }

    /// <summary>
    /// Lopende variant: ontleedt regel voor regel en geeft elke persoon direct
    /// door, voor bestanden te groot om in een lijst vast te houden. De meldingen
    /// van een regel gaan direct na die regel door.
    /// </summary>
    internal static void Ontleed(
        IEnumerable<string> regels,
        Action<BronPersoon> persoon,
        Action<IReadOnlyList<Melding>> meldingen)
    {
        ArgumentNullException.ThrowIfNull(regels);
        ArgumentNullException.ThrowIfNull(persoon);
        ArgumentNullException.ThrowIfNull(meldingen);

        // The same list is reused for every line and cleared right after the callback returns, so
        // the callback must copy what it keeps.
        var meldingenInRegel = new List<Melding>();
        var nummer = 0;
        foreach (var r in regels)
        {
            // Blank lines take no number. nummer counts only non-blank lines and becomes both the
            // person's volgnummer and the number in meldingen.
            if (r.Trim().Length == 0)
            {
                continue;
            }

            nummer++;
            var p = OntleedRegel(r, nummer, meldingenInRegel);
            // A line's meldingen are delivered before its person.
            if (meldingenInRegel.Count > 0)
            {
                meldingen(meldingenInRegel);
                meldingenInRegel.Clear();
            }

            if (p is not null)
            {
                persoon(p);
            }
        }
    }

    private static BronPersoon? OntleedRegel(
        string regel,
        int volgnummer,
        List<Melding> meldingen)
    {
        // Lines shorter than 75 chars give no person. Longer lines under the full 100 are still
        // read, and a cut-off place field comes out shorter or empty.
        if (regel.Length < 75)
        {
            meldingen.Add(new Melding(
                MeldingSoort.OnleesbaarMoment,
                $"Quick*Chart-regel {volgnummer}",
                $"{regel.Length} tekens",
                volgnummer));
            return null;
        }

        var naam = Veld(regel, 0, 23);
        // An empty name falls back to a name built from the line number.
        if (naam.Length == 0)
        {
            naam = $"Quick*Chart-regel {volgnummer}";
        }

        var plaats = Veld(regel, 75, 25);
        // An invalid coordinate or moment does not drop the person: the value stays empty and a
        // melding is added.
        var coordinaten = Coordinaten(regel, naam, volgnummer, meldingen);
        var geboortebreedte = coordinaten.Breedte;
        var geboortelengte = coordinaten.Lengte;

        var geboorte = Moment(regel, naam, volgnummer, meldingen);
        // Afwijking needs the longitude, so the coordinates are read first.
        var afwijking = Afwijking(regel, geboortelengte, naam, volgnummer, meldingen, out var isLmt);
        return new BronPersoon(
            volgnummer,
            string.Empty,
            null,
            naam,
            null,
            geboorte,
            afwijking,
            geboortebreedte,
            geboortelengte,
            plaats.Length > 0 ? plaats : null,
            null,
            null,
            false,
            isLmt
                ? new KaartDetails(null, null, null, 0, null, null, null, null, null, 0, 0, true)
                : null,
            false);
    }

    /// <summary>Breedte- en lengtegraad; bij een onleesbaar veld zijn beide leeg en volgt een melding.</summary>
    private static (double? Breedte, double? Lengte) Coordinaten(
        string regel,
        string naam,
        int volgnummer,
        List<Melding> meldingen)
    {
        // Longitude is columns 56-65 and latitude 66-74. If either fails, both are dropped and one
        // melding shows both texts.
        var lengte = Veld(regel, 56, 10);
        var breedte = Veld(regel, 66, 9);
        if (!QuickchartWaarden.ProbeerCoordinaat(breedte, 'N', 'S', 90, out var nbreedte)
            || !QuickchartWaarden.ProbeerCoordinaat(lengte, 'E', 'W', 180, out var nlengte))
        {
            meldingen.Add(new Melding(
                MeldingSoort.OngeldigeCoordinaat,
                naam,
                breedte + " / " + lengte,
                volgnummer));
            return (null, null);
        }

        return (nbreedte, nlengte);
    }

    /// <summary>Het geboortemoment uit maand, dag, jaar en tijd; ongeldig geeft geen moment.</summary>
    private static DateTime? Moment(
        string regel,
        string naam,
        int volgnummer,
        List<Melding> meldingen)
    {
        // Columns are month 23-25, day 26-28, year 30-34 and time 35-46. Column 29 is not read.
        var maand = Veld(regel, 23, 3);
        var dag = Veld(regel, 26, 3);
        var jaar = Veld(regel, 30, 5);
        var tijd = Veld(regel, 35, 12);
        if (!QuickchartWaarden.ProbeerMaand(maand, out var nmaand)
            || !int.TryParse(dag, out var ndag)
            || !int.TryParse(jaar, out var njaar)
            || !QuickchartWaarden.ProbeerTijd(tijd, out var ntijd))
        {
            meldingen.Add(new Melding(
                MeldingSoort.OnleesbaarMoment,
                naam,
                $"{maand} {dag} {jaar} {tijd}".Trim(),
                volgnummer));
            return null;
        }

        // The parts were checked one by one. This rejects combinations that do not exist, such as
        // 31 Feb.
        if (!QuickchartWaarden.ProbeerDatum(ndag, nmaand, njaar, out var datum))
        {
            meldingen.Add(new Melding(
                MeldingSoort.OnleesbaarMoment,
                naam,
                $"{ndag}-{nmaand}-{njaar}",
                volgnummer));
            return null;
        }

        // This is the local clock time of the birth, with no offset applied.
        return datum + ntijd;
    }

    /// <summary>
    /// De afwijking ten opzichte van Greenwich: bij plaatselijke tijd uit de
    /// lengtegraad, anders uit het tijdzoneveld.
    /// </summary>
    /// <param name="isLmt">
    /// Waar bij gemiddelde plaatselijke tijd, niet bij ware plaatselijke tijd (LAT).
    /// </param>
    private static TimeSpan? Afwijking(
        string regel,
        double? lengtegraad,
        string naam,
        int volgnummer,
        List<Melding> meldingen,
        out bool isLmt)
    {
        isLmt = false;
        // Zone code is columns 47-49. The numeric offset at 50-55 is read only when the zone is
        // not local time.
        var zone = Veld(regel, 47, 3);
        if (QuickchartWaarden.IsPlaatselijkeTijd(zone))
        {
            if (lengtegraad is not { } lg)
            {
                // Without a longitude no offset can be derived. The coordinate melding already
                // covers this case, so none is added.
                return null;
            }

            meldingen.Add(new Melding(
                zone.Trim().Equals("LAT", StringComparison.OrdinalIgnoreCase)
                    ? MeldingSoort.WarePlaatselijkeTijdUitLengtegraad
                    : MeldingSoort.GemiddeldePlaatselijkeTijd,
                naam,
                null,
                volgnummer));
            // LAT is also derived from the longitude but is not flagged as LMT.
            isLmt = !zone.Trim().Equals("LAT", StringComparison.OrdinalIgnoreCase);
            // Example: longitude 4.9 east gives 4.9 × 4 = 19.6 minutes, that is +00:19:36.
            return QuickchartWaarden.AfwijkingUitLengtegraad(lg);
        }

        var veld = Veld(regel, 50, 6);
        if (!QuickchartWaarden.ProbeerAfwijking(veld, out var tijdzone))
        {
            meldingen.Add(new Melding(
                MeldingSoort.OnleesbaarMoment,
                naam,
                veld,
                volgnummer));
            return null;
        }

        return tijdzone;
    }

    /// <summary>Een vast veld, zonder witruimte eromheen; buiten de regel is het leeg.</summary>
    private static string Veld(string regel, int begin, int lengte)
    {
        // Fields past the end of a short line read as empty instead of throwing.
        if (begin >= regel.Length)
        {
            return string.Empty;
        }

        var eind = Math.Min(begin + lengte, regel.Length);
        return regel[begin..eind].Trim();
    }
}
