/*
 * Tests the import of delimited and fixed-width text files. The stream is first probed for its
 * character set and then, from the start again, for delimiter, header row and sample rows. A
 * column mapping built from that result drives `TekstBronLezer`, which yields people, folders,
 * notes and warnings. Separate theories cover the building blocks: delimiter counting,
 * character-set detection, line splitting, quoted fields, and the parsers for dates, date order,
 * times, time zones and coordinates.
 */
using System.Text;
using Alrevex.Import.Bron;
using Alrevex.Import.Tekst;

namespace Alrevex.Import.Tests;

public class TekstTests
{
    /// <summary>
    /// Semicolon file with a header, eleven columns and CRLF endings. Each row uses a different
    /// notation for date, zone and coordinates. The last note is quoted and holds doubled quotes
    /// and a semicolon.
    /// </summary>
    private const string PuntkommaBestand =
        "Voornaam;Achternaam;Datum;Tijd;Tijdzone;Plaats;Land;Breedtegraad;Lengtegraad;Map;Notities\r\n" +
        "Zoë;de Vries;1980-03-01;12:30;+1;Amsterdam;Nederland;52N22;4E54;Familie;Eerste kind\r\n" +
        "Jan;Jansen;onbekend;08:15;+01:00;Utrecht;Nederland;52.09;5.12;Familie;\r\n" +
        "Anna;Müller;15 juni 1975;3:45 pm;2;Zürich;Zwitserland;47°22'N;8°33'E;Vrienden;\"Zei \"\"hoi\"\"; daarna weg\"\r\n";

    /// <summary>
    /// Comma file with LF endings and no header. Its accented letters test Windows-1252 detection.
    /// All its slash dates have day and month at most 12, so their order stays ambiguous. The time
    /// "2359" has no colon.
    /// </summary>
    private const string KommaBestand =
        "Renée,Dubois,03/04/1962,14:05,1,Liège,50.63,5.57\n" +
        "José,García,05/06/1970,06:30,-5,Bogotá,4.71,-74.07\n" +
        "Françoise,Hébert,11/12/1985,2359,0,Gent,51.05,3.72\n";

    /// <summary>
    /// Character-set detection reads from the stream, so the position is reset to 0 first.
    /// Otherwise exploration would start where detection stopped.
    /// </summary>
    private static TekstVerkenning Verken(byte[] bytes, out TekstTekensetVerkenning tekenset)
    {
        using var stroom = new MemoryStream(bytes);
        tekenset = TekstTekensetHerkenner.HerkenStroom(stroom);
        stroom.Position = 0;
        return TekstBronVerkenner.VerkenStroom(stroom);
    }

    /// <summary>
    /// Skips the header row when one is suggested. Rows too short for the column give an empty
    /// string, so every row still contributes one value.
    /// </summary>
    private static TekstDatumKolomVerkenning VerkenDatums(TekstVerkenning verkenning, int kolom) =>
        TekstDatumVerkenner.Verken(verkenning.Voorbeeldregels
            .Skip(verkenning.VoorgesteldeKopregel ? 1 : 0)
            .Select(r => kolom < r.Count ? r[kolom] : string.Empty)
            .ToList());

    [Fact]
    public void VerkenningStelIndelingTekensetEnDatumvraagVoor()
    {
        // A UTF-8 byte-order mark is put in front so detection reports UTF-8 with certainty.
        var a = Verken(new UTF8Encoding(true).GetPreamble().Concat(Encoding.UTF8.GetBytes(PuntkommaBestand)).ToArray(), out var tekensetA);
        Assert.IsType<UTF8Encoding>(tekensetA.Tekenset);
        Assert.Equal(new TekstIndeling.Gescheiden(';'), a.VoorgesteldeIndeling);
        Assert.True(a.IndelingIsZeker);
        Assert.True(a.VoorgesteldeKopregel);
        Assert.Equal(11, a.KolomAantal);
        Assert.Equal("Voornaam", a.Voorbeeldregels[0][0]);
        // Row 3, column 10 is the quoted note: the outer quotes are removed and doubled quotes
        // become single ones.
        Assert.Equal("Zei \"hoi\"; daarna weg", a.Voorbeeldregels[3][10]);
        // The dates here are ISO, a named month or unreadable, so no date order has to be
        // confirmed.
        Assert.False(VerkenDatums(a, 2).MoetBevestigen);

        // In Windows-1252 an accented letter is a single byte that is not valid UTF-8. Detection
        // therefore falls back to code page 1252 and marks it as an assumption.
        var b = Verken(TekstTekensetHerkenner.Windows1252.GetBytes(KommaBestand), out var tekensetB);
        Assert.Equal(1252, tekensetB.Tekenset.CodePage);
        Assert.True(tekensetB.IsAanname);
        Assert.Equal(new TekstIndeling.Gescheiden(','), b.VoorgesteldeIndeling);
        Assert.False(b.VoorgesteldeKopregel);
        Assert.Equal("Renée", b.Voorbeeldregels[0][0]);
        var datums = VerkenDatums(b, 2);
        // "03/04/1962", "05/06/1970" and "11/12/1985" fit both day-month and month-day order, so
        // the user must choose.
        Assert.True(datums.MoetBevestigen);
        Assert.Equal(TekstDatumZekerheid.NietTeBepalen, datums.Zekerheid);
    }

    /// <summary>
    /// The n-th field kind is assigned to column n. `Negeren` entries are dropped. The date order
    /// may be null when no numeric dates need one.
    /// </summary>
    private static TekstToewijzing Toewijzing(TekstVerkenning verkenning, TekstDatumVolgorde? volgorde, params TekstVeldSoort[] soorten) =>
        new(verkenning.VoorgesteldeIndeling, verkenning.Tekenset, verkenning.VoorgesteldeKopregel,
            soorten.Select((s, i) => new TekstKolomToewijzing(i, s)).Where(k => k.Soort != TekstVeldSoort.Negeren).ToList(), volgorde);

    [Fact]
    public void TekstbestandenWordenPersonenMappenNotitiesEnMeldingen()
    {
        // The work folder is removed in `finally`, even when an assertion fails.
        var werkmap = Directory.CreateTempSubdirectory("alrevex-tekst-");
        try
        {
            var bytesA = Encoding.UTF8.GetBytes(PuntkommaBestand);
            var a = Verken(bytesA, out _);
            var toewijzingA = Toewijzing(a, null,
                TekstVeldSoort.Voornaam, TekstVeldSoort.Achternaam, TekstVeldSoort.Datum, TekstVeldSoort.Tijd, TekstVeldSoort.Tijdzone,
                TekstVeldSoort.Plaats, TekstVeldSoort.Land, TekstVeldSoort.Breedtegraad, TekstVeldSoort.Lengtegraad, TekstVeldSoort.Map,
                TekstVeldSoort.Notities);
            using (var inhoud = TekstBronLezer.LeesStroom(new MemoryStream(bytesA), toewijzingA, 32768, werkmap.FullName, 1000, 16L << 20, default, null))
            {
                var personen = inhoud.AllePersonen().ToList();
                Assert.Equal(3, personen.Count);
                var zoe = personen[0];
                // The zone "+1" becomes a positive one-hour offset, and "12:30" gives the time of
                // day.
                Assert.Equal(("Zoë", "de Vries", new DateTime(1980, 3, 1, 12, 30, 0), TimeSpan.FromHours(1), false),
                    (zoe.Voornaam, zoe.Achternaam, zoe.LokaleGeboorteTijd, zoe.Afwijking, zoe.TijdOnbekend));
                // "52N22" is 52 plus 22/60, about 52.366667. "4E54" is 4 plus 54/60, which is 4.9.
                Assert.Equal((52.366667, 4.9, "Amsterdam", "Nederland", "Eerste kind"),
                    (Math.Round(zoe.Breedtegraad!.Value, 6), Math.Round(zoe.Lengtegraad!.Value, 6), zoe.GeboorteStad, zoe.GeboorteLand, zoe.Notities));
                // An unreadable date leaves the birth moment null, but the person is still
                // imported.
                Assert.Null(personen[1].LokaleGeboorteTijd);
                var anna = personen[2];
                // "3:45 pm" becomes 15:45, and the bare number "2" is read as +2 hours.
                Assert.Equal((new DateTime(1975, 6, 15, 15, 45, 0), TimeSpan.FromHours(2), "Zei \"hoi\"; daarna weg"),
                    (anna.LokaleGeboorteTijd, anna.Afwijking, anna.Notities));
                // Folders are listed once each in first-seen order. `MapId` is an index into that
                // list, so two rows in "Familie" and one in "Vrienden" give 0, 0, 1.
                Assert.Equal(["Familie", "Vrienden"], inhoud.Mappen.Select(m => m.Naam));
                Assert.Equal([0, 0, 1], personen.Select(p => p.MapId));
                var melding = Assert.Single(inhoud.Meldingen());
                // `BronPersoonId` 2 is the second data row: the header row is not counted.
                Assert.Equal((Meldingen.MeldingSoort.OnleesbaarMoment, "Jan Jansen", "onbekend", 2),
                    (melding.Soort, melding.Onderwerp, melding.Detail, melding.BronPersoonId));
            }

            var bytesB = TekstTekensetHerkenner.Windows1252.GetBytes(KommaBestand);
            var b = Verken(bytesB, out _);
            // Day-month-year is passed explicitly, so "03/04/1962" is read as 3 April rather than
            // March 4.
            var toewijzingB = Toewijzing(b, TekstDatumVolgorde.DagMaandJaar,
                TekstVeldSoort.Voornaam, TekstVeldSoort.Achternaam, TekstVeldSoort.Datum, TekstVeldSoort.Tijd, TekstVeldSoort.Tijdzone,
                TekstVeldSoort.Plaats, TekstVeldSoort.Breedtegraad, TekstVeldSoort.Lengtegraad);
            using (var inhoud = TekstBronLezer.LeesStroom(new MemoryStream(bytesB), toewijzingB, 32768, werkmap.FullName, 1000, 16L << 20, default, null))
            {
                var personen = inhoud.AllePersonen().ToList();
                Assert.Equal(["Renée Dubois", "José García", "Françoise Hébert"], personen.Select(p => p.VolledigeNaam));
                // The compact time "2359" becomes 23:59.
                Assert.Equal([new DateTime(1962, 4, 3, 14, 5, 0), new DateTime(1970, 6, 5, 6, 30, 0), new DateTime(1985, 12, 11, 23, 59, 0)],
                    personen.Select(p => p.LokaleGeboorteTijd!.Value));
                Assert.Equal((TimeSpan.FromHours(-5), "Bogotá", 4.71, -74.07),
                    (personen[1].Afwijking!.Value, personen[1].GeboorteStad, personen[1].Breedtegraad!.Value, personen[1].Lengtegraad!.Value));
                // No column is mapped to a folder, so there are no folders, and every value
                // parses, so there are no warnings.
                Assert.Empty(inhoud.Mappen);
                Assert.Empty(inhoud.Meldingen());
            }
        }
        finally
        {
            werkmap.Delete(true);
        }
    }

    [Theory]
    [InlineData("a;b;c\n1;2;3\n4;5;6", ';', true)]
    [InlineData("a\tb\n1\t2", '\t', true)]
    [InlineData("a,b;c\nd;e;f\ng,h", ',', false)]
    [InlineData("\"x,y\";z\n1;2", ';', true)]
    [InlineData("abc\ndef", null, false)]
    public void ScheidingstekenVolgtHetVaakstVoorkomendeKolomaantal(string tekst, char? verwacht, bool zeker)
    {
        // The counter is fed one line at a time, and the result is asked for only after the last
        // line.
        var teller = new TekstScheidingstekenHerkenner.Teller();
        foreach (var regel in tekst.Split('\n'))
            teller.Voeg(regel);
        Assert.Equal(new TekstScheidingstekenVerkenning(verwacht, zeker), teller.Resultaat());
    }

    [Theory]
    [InlineData(new byte[] { 0xEF, 0xBB, 0xBF, 0x41 }, 32768, 65001, false, true)]
    [InlineData(new byte[] { 0x41, 0x3B, 0x42 }, 32768, 65001, false, false)]
    [InlineData(new byte[] { 0x5A, 0x6F, 0xC3, 0xAB }, 1, 65001, false, false)]
    [InlineData(new byte[] { 0x52, 0x65, 0x6E, 0xE9, 0x65 }, 2, 1252, true, false)]
    public void TekensetIsUtf8BijBomOfGeldigeUtf8AndersWindows1252(byte[] bytes, int blok, int codepagina, bool aanname, bool bom)
    {
        var herkend = TekstTekensetHerkenner.HerkenStroom(new MemoryStream(bytes), blok);
        Assert.Equal((codepagina, aanname, bom), (herkend.Tekenset.CodePage, herkend.IsAanname, herkend.HadBom));
    }

    [Theory]
    [InlineData("eén\r\ntwee\rdrie\nvier", 1)]
    [InlineData("\uFEFFeén\r\ntwee\rdrie\nvier\n", 32768)]
    public void RegelsEindigenOpCrLfOfCrLfEnZonderBom(string tekst, int blok)
    {
        // CRLF, CR and LF all end a line. A block size of 1 splits CRLF and the two-byte "é"
        // across reads. A leading byte-order mark is dropped, and a final newline adds no empty
        // line.
        var regels = TekstRegelStroom.LeesRegels(new MemoryStream(Encoding.UTF8.GetBytes(tekst)), new UTF8Encoding(false), blok).ToList();
        Assert.Equal(["eén", "twee", "drie", "vier"], regels);
    }

    [Theory]
    [InlineData("a;\"b;c\";d", new[] { "a", "b;c", "d" })]
    [InlineData("\"Zei \"\"hoi\"\"\";x", new[] { "Zei \"hoi\"", "x" })]
    [InlineData("x\"y;z", new[] { "x\"y", "z" })]
    [InlineData(";;", new[] { "", "", "" })]
    public void VeldenTussenAanhalingstekensBlijvenHeel(string regel, string[] velden)
    {
        // A quote in the middle of an unquoted field is kept as a literal character, and ";;"
        // gives three empty fields.
        Assert.Equal(velden, TekstRegelOntleder.Ontleed(regel, new TekstIndeling.Gescheiden(';')));
    }

    [Fact]
    public void AanhalingstekensOverRegeleindenVormenEenLogischeRegel()
    {
        var indeling = new TekstIndeling.Gescheiden(';');
        // An opening quote left open at the end of a line joins the next physical line with "\n"
        // until the quote closes.
        var logisch = TekstRegelOntleder.SamenvoegLogischeRegelsLui(["a;\"eerste", "tweede\";b", "c;d"], indeling).ToList();
        Assert.Equal(["a;\"eerste\ntweede\";b", "c;d"], logisch);
        // A quote in the middle of a field does not open a quoted section, so no lines are joined.
        Assert.Equal(["x\"y;z", "c;d"], TekstRegelOntleder.SamenvoegLogischeRegelsLui(["x\"y;z", "c;d"], indeling));
        Assert.Equal(["a", "eerste\ntweede", "b"], TekstRegelOntleder.Ontleed(logisch[0], indeling));
        // With widths 2, 4 and 3, "ab cdef" gives "ab", " cde" and "f". The padding space is
        // trimmed, and the last field is shorter because the line runs out.
        Assert.Equal(["ab", "cde", "f"], TekstRegelOntleder.Ontleed("ab cdef", new TekstIndeling.VasteBreedte([2, 4, 3])));
    }

    [Theory]
    [InlineData("03/04/1962", TekstDatumVolgorde.DagMaandJaar, "1962-04-03")]
    [InlineData("03/04/1962", TekstDatumVolgorde.MaandDagJaar, "1962-03-04")]
    [InlineData("1962.04.03", TekstDatumVolgorde.JaarMaandDag, "1962-04-03")]
    [InlineData("03-04-75", TekstDatumVolgorde.DagMaandJaar, "1975-04-03")]
    [InlineData("01-02-05", TekstDatumVolgorde.DagMaandJaar, "2005-02-01")]
    [InlineData("19620403", TekstDatumVolgorde.JaarMaandDag, "1962-04-03")]
    [InlineData("15 juni 1975", null, "1975-06-15")]
    [InlineData("May 31, 2024", null, "2024-05-31")]
    [InlineData("1980-03-01", null, "1980-03-01")]
    [InlineData("03/04/1962", null, null)]
    [InlineData("31/02/1980", TekstDatumVolgorde.DagMaandJaar, null)]
    [InlineData("onbekend", TekstDatumVolgorde.DagMaandJaar, null)]
    public void DatumsVolgensVolgordeMaandnaamOfIso(string tekst, TekstDatumVolgorde? volgorde, string? verwacht)
    {
        // Two-digit years, compact "yyyyMMdd" and dotted forms follow the given order. Named
        // months (Dutch or English) and ISO dates need no order. A numeric date with a null order,
        // an impossible 31 February, or unreadable text fails.
        var gelukt = TekstDatumWaarden.Probeer(tekst, volgorde, out var datum);
        Assert.Equal(verwacht, gelukt ? datum.ToString("yyyy-MM-dd") : null);
    }

    [Theory]
    [InlineData("31/05/1980|01/02/1990", true, TekstDatumZekerheid.EenVolgordeOvergebleven, TekstDatumVolgorde.DagMaandJaar)]
    [InlineData("05/31/1980|01/02/1990", true, TekstDatumZekerheid.EenVolgordeOvergebleven, TekstDatumVolgorde.MaandDagJaar)]
    [InlineData("03/04/1962|11/12/1985", true, TekstDatumZekerheid.NietTeBepalen, TekstDatumVolgorde.DagMaandJaar)]
    [InlineData("1980/03/15|1975/12/01", true, TekstDatumZekerheid.EenVolgordeOvergebleven, TekstDatumVolgorde.JaarMaandDag)]
    [InlineData("2024-06-15|05/31/1980", true, TekstDatumZekerheid.EenVolgordeOvergebleven, TekstDatumVolgorde.MaandDagJaar)]
    [InlineData("1980-03-01|15 juni 1975|onbekend|", false, TekstDatumZekerheid.Ondubbelzinnig, TekstDatumVolgorde.DagMaandJaar)]
    public void DatumvolgordeWordtAlleenGevraagdBijCijferdatums(string waarden, bool vragen, TekstDatumZekerheid zekerheid, TekstDatumVolgorde voorstel)
    {
        // 31 cannot be a month, so "31/05/1980" leaves only day-month-year. Year-first and ISO
        // values give no evidence for day and month, so "05/31/1980" decides the order in the
        // mixed case. When no value is numeric there is nothing to ask, and day-month-year is
        // still proposed.
        var verkenning = TekstDatumVerkenner.Verken(waarden.Split('|'));
        Assert.Equal((vragen, zekerheid, voorstel), (verkenning.MoetBevestigen, verkenning.Zekerheid, verkenning.VoorgesteldeVolgorde));
    }

    [Theory]
    [InlineData("12:30", "12:30:00")]
    [InlineData("3:45 pm", "15:45:00")]
    [InlineData("12:10 AM", "00:10:00")]
    [InlineData("14:05:09", "14:05:09")]
    [InlineData("0430", "04:30:00")]
    [InlineData("25:00", null)]
    [InlineData("middag", null)]
    public void Tijden(string tekst, string? verwacht)
    {
        // "0430" without a colon is accepted, while hour 25 and words are rejected.
        Assert.Equal(verwacht, TekstTijdWaarden.Probeer(tekst, out var tijd) ? tijd.ToString() : null);
    }

    [Theory]
    [InlineData("+1", false, "01:00:00")]
    [InlineData("-05:30", false, "-05:30:00")]
    [InlineData("5.5", false, "05:30:00")]
    [InlineData("2,5", false, "02:30:00")]
    [InlineData("+1", true, "-01:00:00")]
    [InlineData("15", false, null)]
    [InlineData("CET", false, null)]
    [InlineData("NaN", false, null)]
    public void Tijdzones(string tekst, bool omkeren, string? verwacht)
    {
        // Decimal hours accept both "." and ",", so "5.5" is 5:30. With `omkeren` the sign is
        // reversed. An offset of 15, zone names and "NaN" are rejected.
        Assert.Equal(verwacht, TekstTijdzoneWaarden.Probeer(tekst, omkeren, out var afwijking) ? afwijking.ToString() : null);
    }

    [Theory]
    [InlineData("52N22", 'N', 'S', 90, false, 52.366667)]
    [InlineData("4E54", 'E', 'W', 180, false, 4.9)]
    [InlineData("47°22'N", 'N', 'S', 90, false, 47.366667)]
    [InlineData("S33 55", 'N', 'S', 90, false, -33.916667)]
    [InlineData("524700", 'N', 'S', 90, false, 52.783333)]
    [InlineData("0740400W", 'E', 'W', 180, false, -74.066667)]
    [InlineData("-0740400", 'E', 'W', 180, false, -74.066667)]
    [InlineData("064400E", 'E', 'W', 180, false, 6.733333)]
    [InlineData("-74.07", 'E', 'W', 180, false, -74.07)]
    [InlineData("4,9", 'E', 'W', 180, true, -4.9)]
    [InlineData("91", 'N', 'S', 90, false, null)]
    [InlineData("N52S", 'N', 'S', 90, false, null)]
    public void Coordinaten(string tekst, char positief, char negatief, double maximum, bool omkeren, double? verwacht)
    {
        // The hemisphere letter may come before or after the number. "524700" is read as degrees,
        // minutes and seconds: 52 plus 47/60, about 52.783333. A sign, a letter or `omkeren` makes
        // the value negative. A value over the maximum, or two hemisphere letters, is rejected.
        var gelukt = TekstCoordinaatWaarden.Probeer(tekst, positief, negatief, maximum, omkeren, out var graden);
        Assert.Equal(verwacht, gelukt ? Math.Round(graden, 6) : null);
    }
}
