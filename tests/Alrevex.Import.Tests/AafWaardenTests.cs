/*
 * Checks the AAF reading helpers and the AAF source. It covers coordinate, date and time parsing,
 * the UTC offset built from a zone and daylight field, and a whole file read from a temporary
 * folder into persons, notes and messages. The file test writes fixed record lines, reads them
 * through the source interface and compares each field with values traced from those lines. The
 * theory tests mark expected failure with a zero year or a null expectation.
 */
using System.Text;
using Alrevex.Import.Aaf;
using Alrevex.Import.Bron;
using Alrevex.Import.Meldingen;
using Alrevex.Import.Quickchart;

namespace Alrevex.Import.Tests;

public class AafWaardenTests
{
    [Fact]
    public void CoordinaatWordtGelezen()
    {
        // The last argument is the largest allowed degree count. The first letter counts as
        // positive and the second as negative, so 52n22 gives 52 + 22/60, and 4w54 with 'w' as the
        // negative letter gives -(4 + 54/60).
        Assert.True(AafWaarden.ProbeerCoordinaat("52n22", 'n', 's', 90, out var breedte));
        Assert.Equal(52 + 22 / 60.0, breedte, 6);
        Assert.True(AafWaarden.ProbeerCoordinaat("4w54", 'e', 'w', 180, out var lengte));
        Assert.Equal(-(4 + 54 / 60.0), lengte, 6);
        // 95 is above the limit of 90, so parsing fails.
        Assert.False(AafWaarden.ProbeerCoordinaat("95n00", 'n', 's', 90, out _));
    }

    [Fact]
    public async Task AafBestandWordtGelezen()
    {
        string map = Directory.CreateTempSubdirectory("aaf-").FullName;
        try
        {
            string pad = Path.Combine(map, "test.aaf");
            // Lines are written in Latin-1. Each A93 line gives a person's last name first, and
            // the B93 line after it gives a julian day or '*', the coordinates, the zone and the
            // daylight field. The COM line belongs to the person read just before it. The SUB1
            // lines are subrecord chunks that are reported rather than read.
            File.WriteAllLines(pad,
            [
                "; Astrolog-bestand",
                "#A93:Jansen,Jan,m,15.3.1970,22:30,Amsterdam,NL",
                "#B93:2440661.3958333,52n22,4e54,1he00,0",
                "#A93:Smith,Ann,f,1.6.1950,12:00,New York,US",
                "#B93:*,40n43,74w00,5hw00,1",
                "#COM:Een notitie",
                "#SUB1_A93:Smith,Ann,*,1.6.1980,12:00,*,*",
                "#SUB1_B93:*,40n43,74w00,5hw00,1",
            ], Encoding.Latin1);
            // The working root lies inside the temporary folder, so the finally block also removes
            // whatever the source writes there.
            IImportBron bron = new AafBron { WerkWortel = Path.Combine(map, "werk") };
            Assert.True(bron.Herkent(pad));
            Assert.False(new QuickchartBron().Herkent(pad));

            using IBronInhoud inhoud = await bron.LeesPaginasAsync(pad, voortgang: null);
            Assert.True(inhoud.StaatOpSchijf);
            var personen = inhoud.AllePersonen().ToList();
            Assert.Equal(["Jan Jansen", "Ann Smith"], personen.Select(p => p.VolledigeNaam));

            // De juliaanse dag wint: wereldtijd 21:30, plaatselijk met de afwijking uit zone en zomertijd.
            BronPersoon jan = personen[0];
            // JD x.5 is midnight UT, so 2440661.3958333 lies 2.5 hours earlier, at 21:30 UT.
            // Adding the +1 hour from zone 1he00 with daylight field 0 gives the local 22:30.
            Assert.Equal(new DateTime(1970, 3, 15, 22, 30, 0), jan.LokaleGeboorteTijd);
            Assert.Equal(TimeSpan.FromHours(1), jan.Afwijking);
            Assert.Equal(4.9, jan.Lengtegraad!.Value, 6);
            Assert.Equal(("Amsterdam", "NL"), (jan.GeboorteStad, jan.GeboorteLand));

            BronPersoon ann = personen[1];
            // With '*' for the julian day, the date and time fields give the local time directly.
            // Zone 5hw00 (-5 hours) plus daylight field 1 (+1 hour) gives -4.
            Assert.Equal(new DateTime(1950, 6, 1, 12, 0, 0), ann.LokaleGeboorteTijd);
            Assert.Equal(TimeSpan.FromHours(-4), ann.Afwijking);
            Assert.Equal(40 + 43 / 60.0, ann.Breedtegraad!.Value, 6);
            Assert.Equal(-74.0, ann.Lengtegraad!.Value, 6);
            Assert.Equal("Een notitie", ann.Notities);

            // Elke chunk van het subrecord wordt gemeld; de chunks erna horen niet bij Ann.
            Assert.Equal(
                [(MeldingSoort.AafSubrecordOvergeslagen, "Ann Smith", "SUB1_A93", 2), (MeldingSoort.AafSubrecordOvergeslagen, "Ann Smith", "SUB1_B93", 2)],
                inhoud.Meldingen().Select(m => (m.Soort, m.Onderwerp, m.Detail, m.BronPersoonId)));

            // A file holding only a COM line has no record, so it is neither recognized nor
            // readable.
            string leeg = Path.Combine(map, "leeg.aaf");
            File.WriteAllText(leeg, "#COM:geen record\n");
            Assert.False(bron.Herkent(leeg));
            var fout = await Assert.ThrowsAsync<BronLeesFoutException>(() => bron.LeesPaginasAsync(leeg, null));
            Assert.Equal("Er staan geen AAF-records in dit bestand.", fout.Message);
        }
        finally
        {
            Directory.Delete(map, true);
        }
    }

    [Theory]
    [InlineData("15.3.1970", 1970, 3, 15)]
    [InlineData("4.10.1582", 1582, 10, 14)]
    [InlineData("1.1.1700j", 1700, 1, 11)]
    [InlineData("1.1.1500g", 1500, 1, 1)]
    [InlineData("31.2.1970", 0, 0, 0)]
    [InlineData("1.13.1970", 0, 0, 0)]
    [InlineData("1970-03-15", 0, 0, 0)]
    public void DatumVolgtDeKalender(string tekst, int jaar, int maand, int dag)
    {
        // An expected year of zero marks input that must fail. Dates are read as day.month.year.
        // The unsuffixed row at the calendar reform is moved 10 days, a 'j' suffix reads the date
        // as Julian with the same 10-day shift, and a 'g' suffix keeps it as given. A 31st day in
        // month 2, month 13 and an ISO-style date all fail.
        Assert.Equal(jaar > 0, AafWaarden.ProbeerDatum(tekst, out DateTime datum));
        if (jaar > 0)
        {
            Assert.Equal(new DateTime(jaar, maand, dag), datum);
        }
    }

    [Theory]
    [InlineData("22:30", "22:30:00")]
    [InlineData("7:05:09", "07:05:09")]
    [InlineData("12h30", "12:30:00")]
    [InlineData("25:00", null)]
    [InlineData("12:60", null)]
    public void Tijd(string tekst, string? verwacht)
    {
        // Both ':' and 'h' separate hours from minutes, and seconds are optional. Hour 25 or
        // minute 60 fails.
        Assert.Equal(verwacht is not null, AafWaarden.ProbeerTijd(tekst, out TimeSpan tijd));
        if (verwacht is not null)
        {
            Assert.Equal(TimeSpan.Parse(verwacht), tijd);
        }
    }

    [Theory]
    [InlineData("1he00", "0", null, 60.0)]
    [InlineData("5hw00", "1", null, -240.0)]
    [InlineData("5hw30", "w", null, -270.0)]
    [InlineData("3he00", "2", null, 300.0)]
    [InlineData("0he00", "h", null, 30.0)]
    [InlineData(null, "L", 4.9, 19.6)]
    [InlineData("1e00", "0", null, null)]
    [InlineData(null, "0", null, null)]
    public void AfwijkingUitZoneEnZomertijd(string? zone, string zomertijd, double? lengte, double? minuten)
    {
        // Zone 5hw30 is -330 minutes. A daylight digit adds whole hours ('2' adds 120 minutes),
        // 'w' adds one hour and 'h' half an hour, so 5hw30 with 'w' gives -270. Daylight 'L' uses
        // the longitude at 4 minutes per degree (4.9 × 4 = 19.6). A zone without 'h' such as 1e00,
        // or a missing zone outside the 'L' case, gives null.
        TimeSpan? afwijking = AafWaarden.Afwijking(zone, zomertijd, lengte);
        Assert.Equal(minuten is null ? null : TimeSpan.FromMinutes(minuten.Value), afwijking);
    }
}
