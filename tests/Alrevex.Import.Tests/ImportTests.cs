using System.Diagnostics;
using Alrevex.Import.Bron;
using Alrevex.Import.Doel;
using Alrevex.Import.Meldingen;
using Alrevex.Import.Plan;
using Alrevex.Import.Teksten;
using Microsoft.Data.Sqlite;

// One test starts a process named Alrevex, which the import slot sees machine-wide: no test may
// import at the same time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Alrevex.Import.Tests;

public sealed class ImportTests : IDisposable
{
    private static readonly DateTime Tijdstip = new(2026, 12, 10, 9, 30, 0, DateTimeKind.Utc);
    private readonly string _map = Directory.CreateTempSubdirectory("alrevex-import-").FullName;

    public void Dispose() => Directory.Delete(_map, true);

    private string DbPad => Path.Combine(_map, "doel", "astrologie.db");

    private string BackupMap => Path.Combine(_map, "backups");

    /// <summary>
    /// The fixed Tijdstip makes the backup file name predictable.
    /// </summary>
    private ImportVerslag Voer(IPlanPaginas plan, CancellationToken ct = default, IProgress<ImportVoortgang>? voortgang = null) =>
        new ImportUitvoerder(new DatabaseSchrijver(DbPad), BackupMap, werkMap: _map).Voer(plan, Tijdstip, ct, new TekstenNl(), voortgang);

    // De bron: Familie met Anna (met een notitie) en Bert, daaronder de beveiligde map Geheim met Cees en een composiet van
    // Anna en Bert. De droogloop kijkt naar de mappen die al in het doel staan, zoals de wizard; Geheim krijgt pincode 1357.
    private PlanDroogloop Droogloop()
    {
        var notitie = new BronNotitie("Eerste", "Tekst", new DateTimeOffset(2020, 1, 2, 3, 4, 5, TimeSpan.Zero));
        BronPersoon Persoon(int id, string voornaam, int map, KaartDetails? details = null) =>
            new(id, voornaam, "", "Jansen", map, new DateTime(1980, 1, id, 12, 0, 0), TimeSpan.FromHours(1), 52.37, 4.9, "Amsterdam", "NL",
                RadixDetails: details);
        var inhoud = new GeheugenBronInhoud(new BronInhoud(
            [new BronMap(1, "Familie", null), new BronMap(2, "Geheim", 1, Beveiligd: true)],
            [Persoon(1, "Anna", 1, new KaartDetails(Notities: [notitie])), Persoon(2, "Bert", 1), Persoon(3, "Cees", 2)],
            [new BronHoroscoop(3, 1, "Samen", BronHoroscoopSoort.Composiet, new DateTime(2000, 6, 1, 12, 0, 0), Breedtegraad: 52.37, Lengtegraad: 4.9,
                Ouder1: new BronKaartVerwijzing(1, 0), Ouder2: new BronKaartVerwijzing(2, 0))],
            []));
        // The dry run looks at the maps already in the target, so a second run can reuse them.
        var bestaande = File.Exists(DbPad) ? new DatabaseSchrijver(DbPad).LeesBestaandeMappen() : [];
        var plan = new ImportPlanner().Droogloop(inhoud, bestaande, new ImportOpties(), DateOnly.FromDateTime(Tijdstip), null, default);
        plan.ZetNieuwePincodes(plan.Mappen.Where(m => m.WasBeveiligd && m.IsNieuw).ToDictionary(m => m.Index, _ => "1357"));
        return plan;
    }

    /// <summary>
    /// Calls back synchronously on the reporting thread, unlike Progress&lt;T&gt;. That lets the
    /// test cancel at the exact moment a report arrives.
    /// </summary>
    private sealed class Voortgang(Action<ImportVoortgang> bij) : IProgress<ImportVoortgang>
    {
        public void Report(ImportVoortgang waarde) => bij(waarde);
    }

    [Fact]
    public void ImportMaaktDeDatabaseEnSchrijftErOpnieuwIn()
    {
        using var eerstePlan = Droogloop();
        // The first import creates the database, so it has nothing to back up.
        var eerste = Voer(eerstePlan);

        Assert.Equal(ImportUitkomst.Voltooid, eerste.Uitkomst);
        Assert.Null(eerste.Backup);
        Assert.Null(eerste.Integriteit);
        new DatabaseSchrijver(DbPad).ControleerGeschiktheid();
        // 2 maps, 3 persons, 4 charts (three radixes and the composite), and 1 note.
        Assert.Equal((2, 3, 4, 1), (eerste.Geschreven!.Mappen, eerste.Geschreven.Personen, eerste.Geschreven.Horoscopen, eerste.Geschreven.Notities));
        Assert.Equal(new TekstenNl().ImportVoltooid(3, 4, 2, null), eerste.Toelichting);
        Assert.Equal((2, 0, 3L, 4L), (eerstePlan.Telling.AantalNieuweMappen, eerstePlan.Telling.AantalHergebruikteMappen,
            eerstePlan.Telling.AantalPersonen, eerstePlan.Telling.AantalHoroscopen));
        Assert.Equal("2/3/4/1", Tellingen());
        Assert.Equal("Anna,Bert", LeesTekst(
            "SELECT group_concat(p.Voornaam) FROM Horoscopen c JOIN Horoscopen o ON o.Id IN (c.OuderRadix1Id, c.OuderRadix2Id) " +
            "JOIN Personen p ON p.Id = o.PersoonId WHERE c.Type = 'Composiet'"));
        Assert.Equal("Eerste|Tekst|Anna", LeesTekst(
            "SELECT n.Titel || '|' || n.Tekst || '|' || p.Voornaam FROM Logboeknotities n JOIN Horoscopen h ON h.Id = n.RadixId " +
            "JOIN Personen p ON p.Id = h.PersoonId"));
        var geheim = int.Parse(LeesTekst("SELECT Id FROM Mappen WHERE Naam = 'Geheim'"));
        Assert.True(PincodeVerificatie.Verifieer(geheim, "1357", LeesTekst($"SELECT PincodeHash FROM Mappen WHERE Id = {geheim}")));

        // Dezelfde bron nogmaals: eerst een back-up; de map Familie wordt hergebruikt, Anna en Bert staan er al.
        using var tweedePlan = Droogloop();
        // The second run makes a backup first. Familie is reused and Anna and Bert are skipped.
        // Geheim is created again with Cees and his composite: 1 map, 1 person, 2 charts. The note
        // is not duplicated.
        var tweede = Voer(tweedePlan);

        Assert.Equal(ImportUitkomst.Voltooid, tweede.Uitkomst);
        // The backup name comes from the fixed Tijdstip: 2026-12-10 09:30:00 becomes
        // 20261210_093000.
        Assert.Equal(Path.Combine(BackupMap, "astrologie_20261210_093000_VoorImport.db"), tweede.Backup!.Pad);
        Assert.True(File.Exists(tweede.Backup.Pad));
        Assert.Equal(1, tweedePlan.Telling.AantalHergebruikteMappen);
        Assert.Equal((1, 1, 2), (tweede.Geschreven!.Mappen, tweede.Geschreven.Personen, tweede.Geschreven.Horoscopen));
        Assert.Equal(2, tweede.Geschreven.Meldingen!.Count(m => m.Soort == MeldingSoort.PersoonAlAanwezigOvergeslagen));
        Assert.Equal("1", LeesTekst("SELECT count(*) FROM Mappen WHERE Naam = 'Familie'"));
        Assert.Equal("3/4/6/1", Tellingen());
        Assert.Null(tweede.Integriteit);
    }

    [Theory]
    [InlineData("PRAGMA user_version = 20", DoelDatabaseFoutSoort.OnbekendSchema, "De database heeft schemaversie 20; dit importprogramma is gemaakt voor versie 21.")]
    [InlineData("DROP TABLE Logboeknotities", DoelDatabaseFoutSoort.TabelOntbreekt, "Tabel 'Logboeknotities' ontbreekt.")]
    [InlineData("ALTER TABLE Horoscopen DROP COLUMN Ayanamsa", DoelDatabaseFoutSoort.KolommenOntbreken, "Tabel 'Horoscopen' mist de kolom(men) Ayanamsa.")]
    [InlineData(null, DoelDatabaseFoutSoort.TabelOntbreekt, "Tabel 'Mappen' ontbreekt. Is dit wel een Alrevex-database?")]
    public void OngeschikteDatabaseGeeftDeJuisteFout(string? wijziging, DoelDatabaseFoutSoort soort, string tekst)
    {
        // A valid database is created first, so the dry run can read its maps before the file is
        // damaged.
        DatabaseAanmaker.MaakVersDatabaseBestand(DbPad);
        using var plan = Droogloop();
        if (wijziging is null) File.WriteAllText(DbPad, "geen database\n"); // een tekstbestand als doel
        else VoerSql(wijziging);

        var fout = Assert.Throws<DoelDatabaseFoutException>(() => new DatabaseSchrijver(DbPad).ControleerGeschiktheid());
        Assert.Equal(soort, fout.Soort);
        Assert.StartsWith(tekst, fout.Message);

        // An unsuitable target stops the import before any backup, and a text file is left as it
        // was.
        var verslag = Voer(plan);
        Assert.Equal(ImportUitkomst.DoelNietGeschikt, verslag.Uitkomst);
        Assert.Equal(new TekstenNl().DoelDatabaseFoutRegel(fout), verslag.Toelichting);
        Assert.Null(verslag.Backup);
        Assert.False(Directory.Exists(BackupMap));
        if (wijziging is null) Assert.Equal("geen database\n", File.ReadAllText(DbPad));
    }

    [Fact]
    public void TerwijlAlrevexDraaitWordtNietsGeschreven()
    {
        // A copy of sleep renamed Alrevex is enough to trip the process check. This needs a Unix
        // system with /bin/sleep.
        var alrevex = Path.Combine(_map, "Alrevex");
        File.Copy("/bin/sleep", alrevex);
        File.SetUnixFileMode(alrevex, UnixFileMode.UserRead | UnixFileMode.UserExecute);
        using var proces = Process.Start(alrevex, "30");
        try
        {
            using var plan = Droogloop();
            var verslag = Voer(plan);

            Assert.Equal(ImportUitkomst.AlrevexDraait, verslag.Uitkomst);
            Assert.Equal("Er draait een proces met de naam ‘Alrevex’. Sluit Alrevex en probeer het opnieuw.", verslag.Toelichting);
            Assert.False(File.Exists(DbPad));
        }
        finally
        {
            // Killed in finally so the process does not outlive a failing test.
            proces.Kill();
        }
    }

    [Fact]
    public void AfbrekenTijdensHetSchrijvenLaatDeDatabaseOngewijzigd()
    {
        using (var eerste = Droogloop())
        {
            Assert.Equal(ImportUitkomst.Voltooid, Voer(eerste).Uitkomst);
        }

        var voor = Tellingen();
        var bytes = File.ReadAllBytes(DbPad);

        // Afgebroken zodra de eerste personen geschreven zijn, vóór het vastleggen.
        using var cts = new CancellationTokenSource();
        using var plan = Droogloop();
        var verslag = Voer(plan, cts.Token, new Voortgang(v =>
        {
            // Cancels at the first report of persons written, which is inside the write and before
            // commit.
            if (v is { Fase: ImportFase.Schrijven, Gedaan: > 0 }) cts.Cancel();
        }));

        Assert.Equal(ImportUitkomst.Geannuleerd, verslag.Uitkomst);
        Assert.NotNull(verslag.Backup);
        Assert.Equal(voor, Tellingen());
        // Byte-identical afterwards, so cancelling must roll back everything, although a backup
        // was already made.
        Assert.Equal(bytes, File.ReadAllBytes(DbPad));
    }

    /// <summary>
    /// The first write creates persons in existing map 7, so it writes no maps. It writes 3 persons
    /// and 5 charts: three radixes, the composite and the horary.
    /// </summary>
    [Fact]
    public void SchrijvenSlaatAanwezigeOverEnMeldtWatHetNietDeed()
    {
        DatabaseAanmaker.MaakVersDatabaseBestand(DbPad);
        VoerSql("INSERT INTO Mappen (Id, Naam, PincodeMislukt) VALUES (7, 'Bestaand', 0), (8, 'Geheim', 0)");
        VoerSql("UPDATE Mappen SET PincodeHash = '" + PincodeHasher.Hasheer(8, "1111") + "' WHERE Id = 8");
        var schrijver = new DatabaseSchrijver(DbPad);
        var eerste = schrijver.Schrijf(Plan(), null, default);

        // In the second plan, Bestaand has no pin yet and gets 2468. Geheim already has pin 1111,
        // which is kept. Leeg gets no persons and is skipped. The extra person in map index 0
        // points to a missing parent 99.
        var plan = Plan() with
        {
            Mappen =
            [
                new GeplandeMap(0, "Bestaand", null, null, BestaandeId: 7, NieuwePincode: "2468"),
                new GeplandeMap(1, "Geheim", null, null, BestaandeId: 8, NieuwePincode: "2468"),
                new GeplandeMap(2, "Leeg", null, null, null),
            ],
            Extra = [Persoon(50, "Kind", "Wees", 0, new BronKaartVerwijzing(99, 0))],
        };
        var tweede = schrijver.Schrijf(plan, null, default);

        Assert.Equal((0, 3, 5, 1), (eerste.Mappen, eerste.Personen, eerste.Horoscopen, eerste.Notities));
        Assert.Equal((0, 1, 1, 0), (tweede.Mappen, tweede.Personen, tweede.Horoscopen, tweede.Notities));
        // The order is asserted as well: map notifications first, then the persons, the horary,
        // the missing parent, and finally the empty map.
        Assert.Equal(
            new[]
            {
                MeldingSoort.OntdubbelingBeperktTotOnbeveiligdeMappen, MeldingSoort.PincodeGezetOpBestaandeMap,
                MeldingSoort.PincodeNietOvergenomenAlBeveiligd, MeldingSoort.PersoonAlAanwezigOvergeslagen,
                MeldingSoort.PersoonAlAanwezigOvergeslagen, MeldingSoort.PersoonAlAanwezigOvergeslagen,
                MeldingSoort.UurhoekAlAanwezigOvergeslagen, MeldingSoort.OuderVerwijzingOnvindbaarBijSchrijven, MeldingSoort.NieuweMapLeegOvergeslagen,
            },
            tweede.Meldingen!.Select(m => m.Soort));
        Assert.True(PincodeVerificatie.Verifieer(7, "2468", LeesTekst("SELECT PincodeHash FROM Mappen WHERE Id = 7")));
        Assert.True(PincodeVerificatie.Verifieer(8, "1111", LeesTekst("SELECT PincodeHash FROM Mappen WHERE Id = 8")));
        Assert.Null(schrijver.ControleerIntegriteit());
    }

    [Fact]
    public void OpzoekenLaatBeveiligdeMappenBuiten()
    {
        DatabaseAanmaker.MaakVersDatabaseBestand(DbPad);
        VoerSql("INSERT INTO Mappen (Id, Naam, PincodeMislukt) VALUES (7, 'Bestaand', 0), (8, 'Geheim', 0)");
        var schrijver = new DatabaseSchrijver(DbPad);
        schrijver.Schrijf(Plan(), null, default);
        VoerSql("UPDATE Mappen SET PincodeHash = '" + PincodeHasher.Hasheer(8, "1111") + "' WHERE Id = 8; " +
                "INSERT INTO Personen (Id, Voornaam, Achternaam, MapId, IsTijdOnbekend) VALUES (40, 'Anna', 'Jansen', 8, 0)");

        // A map with a pin is reported as not accessible.
        Assert.Equal(new[] { true, false }, schrijver.LeesBestaandeMappen().Select(m => m.Toegankelijk));
        // The search ignores case and leaves out person 40 in the pin map. Only the three persons
        // in map 7 can be found.
        Assert.Equal(new[] { "Cees Jansen", "Anna Jansen" }, schrijver.ZoekBestaandePersonen("jansen", 2, default).Select(r => r.Naam));
        Assert.Equal(3, schrijver.ZoekBestaandePersonen("JANSEN", 10, default).Count());
        var index = schrijver.LeesNaamIndex(default);
        // Anna has id 2, because the first page holds only the child (id 1). The name match
        // ignores surrounding spaces and case, but must cover the full name.
        Assert.Equal(new BestaandePersoonRegel(2, "Anna Jansen"), schrijver.ZoekBestaandePersoonMetNaam(index, " anna jansen ", default));
        Assert.Null(schrijver.ZoekBestaandePersoonMetNaam(index, "Anna", default));
        // The presence check does include the person in the pin map and ignores unknown ids.
        Assert.Equal(new[] { 1, 40 }, schrijver.BestaandePersonenAanwezig([1, 40, 999]).Order());
    }

    // Een klein plan van de proef zelf, in bestaande map 7: het kind (persoon 1 in een lege database) met een composiet
    // naar beide ouders en een uurhoek, de moeder met een notitie bij haar geboortekaart, en de vader.
    private static ProefPlan Plan()
    {
        var moeder = Persoon(1, "Anna", "Jansen", 0);
        moeder = moeder with
        {
            Radix = moeder.Radix with { Notities = [new BronNotitie("Eerste", "Tekst", new DateTimeOffset(2020, 1, 2, 3, 4, 5, TimeSpan.Zero))] },
        };
        var vader = Persoon(2, "Bert", "Jansen", 0);
        var kind = Persoon(3, "Cees", "Jansen", 0) with
        {
            Afgeleid =
            [
                Kaart(AlrevexDoel.Horoscoopsoort.Composiet, 1) with
                {
                    Ouder1 = new BronKaartVerwijzing(1, 0), Ouder2 = new BronKaartVerwijzing(2, 0),
                },
            ],
        };
        return new ProefPlan([new GeplandeMap(0, "Bestaand", null, null, 7)], [[kind], [moeder, vader]],
            [new GeplandeUurhoekBijBestaande(1, "Cees Jansen", Kaart(AlrevexDoel.Horoscoopsoort.Horary, 0) with { Label = "Vraag" })]);
    }

    /// <summary>
    /// Each radix moment is moved by bronId days, so every person gets a distinct moment.
    /// </summary>
    private static GeplandePersoon Persoon(int bronId, string voornaam, string achternaam, int map, BronKaartVerwijzing? ouder = null) =>
        new(bronId, voornaam, null, achternaam, null, map, false,
            Kaart(AlrevexDoel.Horoscoopsoort.Geboortekaart, 0) with { Ouder1 = ouder, MomentUtc = new DateTimeOffset(1980, 1, 1, 12, 0, 0, TimeSpan.Zero).AddDays(bronId) },
            []);

    private static GeplandeHoroscoop Kaart(string soort, int volgnummer) =>
        new(soort, AlrevexDoel.RadixLabel, new DateTimeOffset(1980, 1, 1, 12, 0, 0, TimeSpan.Zero), "Europe/Amsterdam", 52.37, 4.9, "Amsterdam",
            Volgnummer: volgnummer);

    /// <summary>
    /// Plan pages are the blocks in order, followed by Extra as the last page, even when Extra is
    /// empty. AantalPersonen counts both.
    /// </summary>
    private sealed record ProefPlan(
        IReadOnlyList<GeplandeMap> Mappen,
        IReadOnlyList<IReadOnlyList<GeplandePersoon>> Blokken,
        IReadOnlyList<GeplandeUurhoekBijBestaande> Uurhoeken) : IPlanPaginas
    {
        public IReadOnlyList<GeplandePersoon> Extra { get; init; } = [];

        public long AantalPersonen => Blokken.Sum(b => b.Count) + Extra.Count;

        public IEnumerable<IReadOnlyList<GeplandePersoon>> Paginas(CancellationToken ct = default)
        {
            foreach (var blok in Blokken)
            {
                yield return blok;
            }

            yield return Extra;
        }

        public IEnumerable<GeplandeUurhoekBijBestaande> UurhoekenBijBestaandePersonen() => Uurhoeken;
    }

    private void VoerSql(string sql)
    {
        // Without pooling, no connection keeps the file open. The tests then overwrite, compare
        // and delete it.
        using var verbinding = new SqliteConnection($"Data Source={DbPad};Pooling=False");
        verbinding.Open();
        using var opdracht = verbinding.CreateCommand();
        opdracht.CommandText = sql;
        opdracht.ExecuteNonQuery();
    }

    private string LeesTekst(string sql)
    {
        using var verbinding = new SqliteConnection($"Data Source={DbPad};Pooling=False");
        verbinding.Open();
        using var opdracht = verbinding.CreateCommand();
        opdracht.CommandText = sql;
        return Convert.ToString(opdracht.ExecuteScalar())!;
    }

    /// <summary>
    /// Counts as maps/persons/charts/notes.
    /// </summary>
    private string Tellingen() => LeesTekst(
        "SELECT (SELECT count(*) FROM Mappen) || '/' || (SELECT count(*) FROM Personen) || '/' || " +
        "(SELECT count(*) FROM Horoscopen) || '/' || (SELECT count(*) FROM Logboeknotities)");
}
