/*
 * Tests the reader for Quick*Chart files: fixed 100-character lines, one birth record per line.
 * Each test writes Latin-1 files into a per-test temporary folder and reads them through
 * `QuickchartBron`. They check the people returned, the warnings, progress reporting, file
 * recognition and clean-up of the work folder. The `QuickchartWaarden` field parsers are also
 * tested one by one for coordinates, times, offsets, months and dates.
 */
using System.Text;
using Alrevex.Import.Aaf;
using Alrevex.Import.Bron;
using Alrevex.Import.Meldingen;
using Alrevex.Import.Quickchart;

namespace Alrevex.Import.Tests;

public class QuickchartTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test, so every test gets its own folder, and `Dispose`
    /// deletes it recursively.
    /// </summary>
    private readonly string _map = Directory.CreateTempSubdirectory("qck-").FullName;

    public void Dispose() => Directory.Delete(_map, true);

    /// <summary>Een regel van 100 tekens in de vaste kolommen van Quick*Chart.</summary>
    private static string Regel(string naam, string maand, int dag, int jaar, string tijd, string zone, string afwijking,
        string lengte, string breedte, string plaats) =>
        naam.PadRight(23) + maand + dag.ToString().PadLeft(3) + " " + jaar.ToString().PadLeft(5) + tijd.PadLeft(12)
        + zone.PadRight(3) + afwijking.PadLeft(6) + lengte.PadLeft(10) + breedte.PadLeft(9) + plaats.PadRight(25);

    /// <summary>
    /// Writes in Latin-1, the encoding the reader is expected to accept, and returns the full path
    /// so it can be passed straight to the reader or to `Herkent`.
    /// </summary>
    private string Schrijf(string naam, params string[] regels)
    {
        string pad = Path.Combine(_map, naam);
        File.WriteAllLines(pad, regels, Encoding.Latin1);
        return pad;
    }

    [Fact]
    public async Task LeestPersonenMetTijdAfwijkingEnPlaats()
    {
        // The third line is only 7 characters long and cannot be read. Person ids follow the
        // 1-based line number, so the readable lines become ids 1, 2 and 4, and the warning names
        // id 3.
        string pad = Schrijf("test.qck",
            Regel("Jan Jansen", "Mar", 15, 1970, "10:30:00 PM", "CET", "-01:00", "004E54'00", "52N22'00", "Amsterdam"),
            Regel("Piet Lmt", "Jun", 1, 1850, "12:00:00 AM", "LMT", "+00:00", "005W30'00", "50N00'00", "Ergens"),
            "Te kort",
            Regel("Ann Smith", "Dec", 31, 1999, "11:59:59 PM", "EST", "+05:00", "074W00'00", "40N43'00", "New York"));
        string werk = Path.Combine(_map, "werk");
        IImportBron bron = new QuickchartBron { WerkWortel = werk };
        var voortgang = new Voortgang();

        using (IBronInhoud inhoud = await bron.LeesPaginasAsync(pad, voortgang))
        {
            Assert.True(inhoud.StaatOpSchijf);
            // Progress is reported in bytes: the first report is 0 and the last equals the file
            // length.
            Assert.Equal((0L, new FileInfo(pad).Length), (voortgang.Meldingen[0].Gedaan, voortgang.Meldingen[^1].Gedaan));
            var personen = inhoud.AllePersonen().ToList();
            Assert.Equal(["Jan Jansen", "Piet Lmt", "Ann Smith"], personen.Select(p => p.VolledigeNaam));
            Assert.Equal([1, 2, 4], personen.Select(p => p.Id));

            BronPersoon jan = personen[0];
            Assert.Equal(new DateTime(1970, 3, 15, 22, 30, 0), jan.LokaleGeboorteTijd);
            // The file writes offsets with west as positive, so "-01:00" becomes +1 hour east.
            Assert.Equal(TimeSpan.FromHours(1), jan.Afwijking);
            Assert.Equal(52 + 22 / 60.0, jan.Breedtegraad!.Value, 6);
            // "004E54'00" is 4 degrees plus 54/60, which is 4.9 east.
            Assert.Equal(4.9, jan.Lengtegraad!.Value, 6);
            Assert.Equal("Amsterdam", jan.GeboorteStad);
            Assert.Null(jan.RadixDetails);

            BronPersoon piet = personen[1];
            Assert.Equal(new DateTime(1850, 6, 1, 0, 0, 0), piet.LokaleGeboorteTijd);
            // For LMT the offset column "+00:00" is not used. The offset comes from the longitude:
            // 5.5 degrees west times 4 minutes per degree gives -22 minutes.
            Assert.Equal(TimeSpan.FromMinutes(-22), piet.Afwijking);
            Assert.True(piet.RadixDetails!.IsLmt);

            BronPersoon ann = personen[2];
            Assert.Equal(new DateTime(1999, 12, 31, 23, 59, 59), ann.LokaleGeboorteTijd);
            // "+05:00" in the file means 5 hours west, so the offset is -5 hours.
            Assert.Equal(TimeSpan.FromHours(-5), ann.Afwijking);
            Assert.Equal(-74.0, ann.Lengtegraad!.Value, 6);

            var meldingen = inhoud.Meldingen().ToList();
            Assert.Contains(meldingen, m => m is { Soort: MeldingSoort.GemiddeldePlaatselijkeTijd, Onderwerp: "Piet Lmt" });
            Assert.Contains(meldingen, m => m is { Soort: MeldingSoort.OnleesbaarMoment, BronPersoonId: 3, Detail: "7 tekens" });
            // Exactly two warnings: the LMT notice and the unreadable short line. The normal
            // records produce none.
            Assert.Equal(2, meldingen.Count);
        }

        // Het werkbestand en zijn werkmap zijn met de inhoud opgeruimd.
        Assert.Empty(Directory.GetDirectories(werk));

        Assert.True(bron.Herkent(Schrijf("goed.qck", Regel("A", "Jan", 1, 2000, "01:00:00 AM", "UT", "+00:00", "000E00'00", "00N00'00", ""))));
        // Recognition is stricter than reading. This file reads without error but is rejected
        // because it contains the short line.
        Assert.False(bron.Herkent(pad));
        string aaf = Schrijf("test.aaf", "#A93:Jansen,Jan,m,15.3.1970,22:30,Amsterdam,NL", "#B93:*,52n22,4e54,1he00,0");
        Assert.False(bron.Herkent(aaf));
        // Recognition works in both directions: neither reader accepts the other's format.
        Assert.False(new AafBron().Herkent(pad));

        // Zonder één bruikbare regel is het een leesfout.
        var fout = await Assert.ThrowsAsync<BronLeesFoutException>(() => bron.LeesPaginasAsync(Schrijf("leeg.qck", "Te kort"), null));
        Assert.Equal("Er staan geen bruikbare Quick*Chart-regels in dit bestand.", fout.Message);
    }

    /// <summary>
    /// Keeps every progress report in arrival order, so the test can inspect the first and the
    /// last.
    /// </summary>
    private sealed class Voortgang : IProgress<Plan.ImportVoortgang>
    {
        public List<Plan.ImportVoortgang> Meldingen { get; } = [];

        public void Report(Plan.ImportVoortgang waarde) => Meldingen.Add(waarde);
    }

    [Fact]
    public async Task LatRekentUitDeLengtegraadZonderLmtVlag()
    {
        // LAT with an empty offset column makes the reader derive the offset from the longitude:
        // 15 degrees east times 4 minutes is +60 minutes.
        string pad = Schrijf("lat.qck",
            Regel("Ware Tijd", "Jan", 2, 1900, "06:15:00 AM", "LAT", "", "015E00'00", "45S30'30", "Elders"));
        using IBronInhoud inhoud = await new QuickchartBron { WerkWortel = Path.Combine(_map, "werk") }.LeesPaginasAsync(pad, voortgang: null);

        BronPersoon p = Assert.Single(inhoud.AllePersonen());
        Assert.Equal(TimeSpan.FromHours(1), p.Afwijking);
        // The S hemisphere makes the latitude negative. Seconds count as 1/3600 of a degree.
        Assert.Equal(-(45 + 30 / 60.0 + 30 / 3600.0), p.Breedtegraad!.Value, 6);
        Assert.Null(p.RadixDetails);
        Assert.Equal(MeldingSoort.WarePlaatselijkeTijdUitLengtegraad, Assert.Single(inhoud.Meldingen()).Soort);
    }

    [Theory]
    [InlineData("004E54'00", 'E', 'W', 180, 4.9)]
    [InlineData("074W00'30", 'E', 'W', 180, -(74 + 30 / 3600.0))]
    [InlineData("52N22'00", 'N', 'S', 90, 52 + 22 / 60.0)]
    [InlineData("33s55", 'N', 'S', 90, -(33 + 55 / 60.0))]
    [InlineData("91N00'00", 'N', 'S', 90, null)]
    [InlineData("52N60'00", 'N', 'S', 90, null)]
    [InlineData("52X22'00", 'N', 'S', 90, null)]
    [InlineData("", 'N', 'S', 90, null)]
    public void Coordinaat(string tekst, char positief, char negatief, int maximum, double? verwacht)
    {
        // The return value must be true exactly when a value is expected. The output is compared
        // only when parsing succeeded.
        Assert.Equal(verwacht is not null, QuickchartWaarden.ProbeerCoordinaat(tekst, positief, negatief, maximum, out double graden));
        if (verwacht is { } v)
        {
            Assert.Equal(v, graden, 6);
        }
    }

    [Theory]
    [InlineData("10:30:00 AM", "10:30:00")]
    [InlineData("12:00:00 AM", "00:00:00")]
    [InlineData("12:15:00 PM", "12:15:00")]
    [InlineData("01:05 pm", "13:05:00")]
    [InlineData("23:59:59", "23:59:59")]
    [InlineData("13:00:00 PM", null)]
    [InlineData("10:61:00 AM", null)]
    [InlineData("ten", null)]
    public void Tijd(string tekst, string? verwacht)
    {
        // Covers the 12-hour clock (12 AM is midnight, 12 PM is noon), a lowercase marker without
        // seconds, and plain 24-hour text. "13 PM" and minute 61 are rejected.
        Assert.Equal(verwacht is not null, QuickchartWaarden.ProbeerTijd(tekst, out TimeSpan tijd));
        if (verwacht is not null)
        {
            Assert.Equal(TimeSpan.Parse(verwacht), tijd);
        }
    }

    [Theory]
    [InlineData("-01:00", 60)]
    [InlineData("+05:00", -300)]
    [InlineData("05:30", -330)]
    [InlineData("-09:45", 585)]
    [InlineData("+15:00", null)]
    [InlineData("0100", null)]
    [InlineData("", null)]
    public void AfwijkingIsOostPositief(string tekst, int? minuten)
    {
        // The sign is reversed into east-positive minutes. A missing sign counts as positive.
        // "+15:00", text without a colon and empty text are rejected.
        Assert.Equal(minuten is not null, QuickchartWaarden.ProbeerAfwijking(tekst, out TimeSpan afwijking));
        if (minuten is { } m)
        {
            Assert.Equal(TimeSpan.FromMinutes(m), afwijking);
        }
    }

    [Theory]
    [InlineData("Mar", 15, 1970, true)]
    [InlineData("feb", 29, 2000, true)]
    [InlineData("Feb", 29, 1900, false)]
    [InlineData("Apr", 31, 1970, false)]
    [InlineData("Mrt", 1, 1970, false)]
    public void MaandEnDatum(string maand, int dag, int jaar, bool geldig)
    {
        // The parsed date must also keep the given day and year. Feb 29 is accepted in 2000 (a
        // multiple of 400) but not in 1900, and the Dutch abbreviation "Mrt" is not a recognised
        // month.
        bool gelezen = QuickchartWaarden.ProbeerMaand(maand, out int m)
                       && QuickchartWaarden.ProbeerDatum(dag, m, jaar, out DateTime datum)
                       && datum.Day == dag && datum.Year == jaar;
        Assert.Equal(geldig, gelezen);
    }
}
