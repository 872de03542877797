/*
 * Tests the Jet database source and its value conversions. One test reads a bundled sample
 * database through the source register and compares folders, persons, charts and messages. Another
 * feeds a non-database file, and a sample copy with one table name altered, to check that
 * recognition and reading fail separately. The remaining theories trace integer
 * degree-minute-second coordinates, local julian days and day-fraction offsets into their
 * converted values, with null or false marking rejected input.
 */
using Alrevex.Import.Astroscoop;
using Alrevex.Import.Bron;
using Alrevex.Import.Meldingen;

namespace Alrevex.Import.Tests;

public class AstroscoopTests
{
    /// <summary>
    /// The sample database is read from the Data folder next to the test assembly, so it must be
    /// copied to the build output.
    /// </summary>
    private static readonly string DataMdb = Path.Combine(AppContext.BaseDirectory, "Data", "astroscoop", "Data.mdb");

    [Fact]
    public async Task DataMdbWordtGelezenMetMappenPersonenHoroscopenEnMeldingen()
    {
        // The register holds only this source, so a non-null match for the file shows that the
        // source recognized it.
        BronRegister register = new([new AstroscoopBron()]);
        IImportBron bron = register.VoorBestand(DataMdb)!;
        Assert.Equal("astroscoop", bron.Sleutel);

        using IBronInhoud inhoud = await bron.LeesPaginasAsync(DataMdb, voortgang: null);

        // Each folder carries its id, its name and its parent id; folder 3 sits under folder 2.
        Assert.Equal(
            [new BronMap(1, "Familie", null), new BronMap(2, "Klanten", null), new BronMap(3, "Oud", 2)],
            inhoud.Mappen);

        // Personen takes a start and a count; asking for 10 returns the three persons that exist.
        IReadOnlyList<BronPersoon> personen = inhoud.Personen(0, 10);
        Assert.Equal(3, personen.Count);

        BronPersoon jan = personen[0];
        Assert.Equal(("Jan Jansen", 1, "Amsterdam", "Nederland"), (jan.VolledigeNaam, jan.MapId, jan.GeboorteStad, jan.GeboorteLand));
        Assert.Equal(52 + 22 / 60.0, jan.Breedtegraad!.Value, 9);
        Assert.Equal(4 + 54 / 60.0, jan.Lengtegraad!.Value, 9);
        Assert.Equal(new DateTime(1970, 3, 15, 14, 30, 0), jan.LokaleGeboorteTijd);
        Assert.Equal(TimeSpan.FromHours(1), jan.Afwijking);
        // Note lines are joined with the platform newline, and an empty line inside them is kept.
        Assert.Equal(string.Join(Environment.NewLine, "Geboorteakte", "", "Dorpsstraat 1", "1234 AB Amsterdam", "Nederland", "020-1234567"),
            jan.Notities);
        Assert.Equal("Europe/Amsterdam", jan.RadixDetails!.TijdzoneId);

        BronPersoon marie = personen[1];
        Assert.Equal(("Marie de Vries", 3, "Rotterdam"), (marie.VolledigeNaam, marie.MapId, marie.GeboorteStad));
        // Coordinates that carry seconds convert exactly to nine decimals.
        Assert.Equal(51 + 55 / 60.0 + 28 / 3600.0, marie.Breedtegraad!.Value, 9);
        Assert.Equal(4 + 28 / 60.0 + 40 / 3600.0, marie.Lengtegraad!.Value, 9);
        Assert.Equal(new DateTime(1982, 7, 15, 18, 5, 0), marie.LokaleGeboorteTijd);
        Assert.Equal(TimeSpan.FromHours(2), marie.Afwijking);
        Assert.Equal(("Europe/Amsterdam", 1, 0), (marie.RadixDetails!.TijdzoneId, marie.RadixDetails.ZodiacSysteem, marie.RadixDetails.Ayanamsa));

        BronPersoon piet = personen[2];
        // A person without a known time has no local time, no offset and no folder, and the notes
        // say the time is unknown.
        Assert.Equal(("Piet Puk", null, null, null, "tijd onbekend"),
            (piet.VolledigeNaam, piet.MapId, piet.LokaleGeboorteTijd, piet.Afwijking, piet.Notities));

        // De radixrijen worden geen horoscopen; jaar-alleen-kaarten laten hun moment aan de planner.
        Assert.Equal(
        [
            (1, 1, "Solaar 2024", BronHoroscoopSoort.Solaar, (int?)2024, (int?)null, (int?)null),
            (1, 2, "Harmonisch 5", BronHoroscoopSoort.Harmonisch, null, null, 5),
            (2, 1, "Ingres Ram 2025", BronHoroscoopSoort.Ingres, 2025, 0, null),
        ], inhoud.Horoscopen(0, 10).Select(h => (h.PersoonId, h.Volgnummer, h.Label, h.Soort, h.Jaar, h.Seizoenspunt, h.Harmonische)));
        // None of the charts carries a local moment, including the harmonic one, which has neither
        // a year nor a moment.
        Assert.All(inhoud.Horoscopen(0, 10), h => Assert.Null(h.LokaalMoment));

        List<Melding> meldingen = [.. inhoud.Meldingen()];
        // Messages come in this order: a skipped ghost record, an unknown ayanamsa tied to person
        // 2, and an ignored house system whose detail is "1".
        Assert.Equal(
            [MeldingSoort.SpookrecordOvergeslagen, MeldingSoort.AstroscoopAyanamsaOnbekend, MeldingSoort.CexfHuizenSysteemGenegeerd],
            meldingen.Select(m => m.Soort));
        Assert.Equal(2, meldingen[1].BronPersoonId);
        Assert.Equal("1", meldingen[2].Detail);
    }

    [Theory]
    [InlineData(false, "geen Astroscoop-database")]
    [InlineData(true, "de tabel ‘PersnHor’ ontbreekt")]
    public async Task BestandZonderJetDatabaseOfTabelWordtAfgewezen(bool jet, string reden)
    {
        // A unique name in the temp folder keeps runs apart; the finally block deletes the file.
        string pad = Path.Combine(Path.GetTempPath(), $"astroscoop-{Guid.NewGuid():N}.mdb");
        byte[] inhoud = "Dit is geen database."u8.ToArray();
        if (jet)
        {
            // Data.mdb met de tabelnaam PersnHor in de catalogus (UTF-16) veranderd in PersnHox.
            inhoud = await File.ReadAllBytesAsync(DataMdb);
            // 'PersnHor' in UTF-16 is 16 bytes, so offset 14 is the low byte of the final 'r'.
            // Writing 'x' there leaves the zero high byte in place. The file then still passes
            // Herkent as a Jet database, but reading it finds no such table.
            int plek = inhoud.AsSpan().IndexOf(System.Text.Encoding.Unicode.GetBytes("PersnHor"));
            inhoud[plek + 14] = (byte)'x';
        }

        await File.WriteAllBytesAsync(pad, inhoud);
        try
        {
            AstroscoopBron bron = new();
            Assert.Equal(jet, bron.Herkent(pad));
            // Both cases fail as NietLeesbaar; the reason text tells a non-database apart from a
            // missing table.
            BronLeesFoutException fout = await Assert.ThrowsAsync<BronLeesFoutException>(() => bron.LeesAsync(pad));
            Assert.Equal(BronLeesFoutSoort.NietLeesbaar, fout.Soort);
            Assert.Contains(reden, fout.Reden);
        }
        finally
        {
            File.Delete(pad);
        }
    }

    [Theory]
    [InlineData(522200, true, 52 + 22 / 60.0)]
    [InlineData(515528, true, 51 + 55 / 60.0 + 28 / 3600.0)]
    [InlineData(-335200, true, -(33 + 52 / 60.0))]
    [InlineData(45400, false, 4 + 54 / 60.0)]
    [InlineData(-1231500, false, -(123 + 15 / 60.0))]
    public void DdmmssWordtGraden(int ddmmss, bool breedte, double verwacht)
    {
        double graden;
        // The integer is read as two-digit groups from the right for seconds and minutes, with the
        // rest as degrees, and the sign applies to the whole value. So 515528 is 51° 55′ 28″ and
        // -1231500 is -(123° 15′); longitudes allow three degree digits.
        Assert.True(breedte
            ? AstroscoopConversie.ProbeerBreedtegraad(ddmmss, out graden)
            : AstroscoopConversie.ProbeerLengtegraad(ddmmss, out graden));
        Assert.Equal(verwacht, graden, 9);
    }

    [Theory]
    [InlineData(526100, true)]
    [InlineData(520060, true)]
    [InlineData(910000, true)]
    [InlineData(1810000, false)]
    public void OnmogelijkeDdmmssWordtAfgewezen(int ddmmss, bool breedte)
    {
        // These are rejected for 61 minutes, 60 seconds, latitude 91 above 90 and longitude 181
        // above 180.
        Assert.False(breedte
            ? AstroscoopConversie.ProbeerBreedtegraad(ddmmss, out _)
            : AstroscoopConversie.ProbeerLengtegraad(ddmmss, out _));
    }

    [Theory]
    [InlineData(2440661.1041666665, "1970-03-15T14:30:00")]
    [InlineData(2445166.2534722222, "1982-07-15T18:05:00")]
    [InlineData(2451544.5, "2000-01-01T00:00:00")]
    [InlineData(double.NaN, null)]
    public void LokaleJuliaanseDagWordtLokaleTijd(double jd, string? verwacht)
    {
        // The julian day is taken as local time, not UT, with x.5 at midnight. So 2451544.5 gives
        // 00:00, and 2440661.1041666665, 0.6041667 day after midnight, gives 14:30. NaN fails.
        bool gelukt = AstroscoopConversie.ProbeerLokaleTijd(jd, out DateTime lokaal);
        Assert.Equal(verwacht is not null, gelukt);
        if (verwacht is not null)
        {
            Assert.Equal(DateTime.Parse(verwacht, System.Globalization.CultureInfo.InvariantCulture), lokaal);
        }
    }

    [Theory]
    [InlineData(1 / 24.0, false, "01:00:00")]
    [InlineData(1 / 24.0, true, "02:00:00")]
    [InlineData(-5 / 24.0, false, "-05:00:00")]
    [InlineData(-5 / 24.0, true, "-04:00:00")]
    [InlineData(1172 / 86400.0, false, "00:19:32")]
    [InlineData(1.0, false, null)]
    [InlineData(double.NaN, false, null)]
    public void GmtDeltaEnZomertijdWordenAfwijking(double dagen, bool zomertijd, string? verwacht)
    {
        // The offset is a fraction of a day: 1/24 is one hour and 1172/86400 is 19:32. Daylight
        // saving adds one hour, so -5/24 becomes -4 hours. A whole day (1.0) and NaN are rejected.
        bool gelukt = AstroscoopConversie.ProbeerOffset(dagen, zomertijd, out TimeSpan afwijking);
        Assert.Equal(verwacht is not null, gelukt);
        if (verwacht is not null)
        {
            Assert.Equal(TimeSpan.Parse(verwacht, System.Globalization.CultureInfo.InvariantCulture), afwijking);
        }
    }
}
