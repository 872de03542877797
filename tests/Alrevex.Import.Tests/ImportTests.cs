using System.Diagnostics;
using Alrevex.Import.Bron;
using Alrevex.Import.Doel;
using Alrevex.Import.Meldingen;
using Alrevex.Import.Plan;
using Alrevex.Import.Teksten;
using Microsoft.Data.Sqlite;

namespace Alrevex.Import.Tests;

public sealed class ImportTests : IDisposable
{
    private static readonly DateTime Tijdstip = new(2026, 12, 10, 9, 30, 0, DateTimeKind.Utc);
    private readonly string _map = Directory.CreateTempSubdirectory("alrevex-import-").FullName;

    public void Dispose() => Directory.Delete(_map, true);

    private string DbPad => Path.Combine(_map, "doel", "astrologie.db");

    private string BackupMap => Path.Combine(_map, "backups");

    private ImportVerslag Voer(IPlanPaginas plan, CancellationToken ct = default) =>
        new ImportUitvoerder(new DatabaseSchrijver(DbPad), BackupMap, werkMap: _map).Voer(plan, Tijdstip, ct, new TekstenNl());

    [Fact]
    public void ImportMaaktDeDatabaseEnSchrijftErOpnieuwIn()
    {
        var eerste = Voer(Plan());

        Assert.Equal(ImportUitkomst.Voltooid, eerste.Uitkomst);
        Assert.Null(eerste.Backup);
        Assert.Null(eerste.Integriteit);
        new DatabaseSchrijver(DbPad).ControleerGeschiktheid();
        Assert.Equal((2, 3, 4, 1), (eerste.Geschreven!.Mappen, eerste.Geschreven.Personen, eerste.Geschreven.Horoscopen, eerste.Geschreven.Notities));
        Assert.Equal("2/3/4/1", Tellingen());
        Assert.Equal("Anna,Bert", LeesTekst(
            "SELECT group_concat(p.Voornaam) FROM Horoscopen c JOIN Horoscopen o ON o.Id IN (c.OuderRadix1Id, c.OuderRadix2Id) " +
            "JOIN Personen p ON p.Id = o.PersoonId WHERE c.Type = 'Composiet'"));
        var geheim = int.Parse(LeesTekst("SELECT Id FROM Mappen WHERE Naam = 'Geheim'"));
        Assert.True(PincodeVerificatie.Verifieer(geheim, "1357", LeesTekst($"SELECT PincodeHash FROM Mappen WHERE Id = {geheim}")));

        var bestaande = new DatabaseSchrijver(DbPad).LeesBestaandeMappen();
        var tweede = Voer(Plan(mapIn: bestaande.Single(m => m.Naam == "Import").Id));

        Assert.Equal(ImportUitkomst.Voltooid, tweede.Uitkomst);
        Assert.Equal(Path.Combine(BackupMap, "astrologie_20261210_093000_VoorImport.db"), tweede.Backup!.Pad);
        Assert.Equal(0, tweede.Geschreven!.Mappen);
        Assert.Equal("2/3/4/1", Tellingen());
    }

    [Theory]
    [InlineData("PRAGMA user_version = 20", DoelDatabaseFoutSoort.OnbekendSchema, "De database heeft schemaversie 20; dit importprogramma is gemaakt voor versie 21.")]
    [InlineData("DROP TABLE Logboeknotities", DoelDatabaseFoutSoort.TabelOntbreekt, "Tabel 'Logboeknotities' ontbreekt.")]
    [InlineData("ALTER TABLE Horoscopen DROP COLUMN Ayanamsa", DoelDatabaseFoutSoort.KolommenOntbreken, "Tabel 'Horoscopen' mist de kolom(men) Ayanamsa.")]
    public void OngeschikteDatabaseGeeftDeJuisteFout(string wijziging, DoelDatabaseFoutSoort soort, string tekst)
    {
        DatabaseAanmaker.MaakVersDatabaseBestand(DbPad);
        VoerSql(wijziging);

        var fout = Assert.Throws<DoelDatabaseFoutException>(() => new DatabaseSchrijver(DbPad).ControleerGeschiktheid());
        Assert.Equal(soort, fout.Soort);
        Assert.StartsWith(tekst, fout.Message);

        var verslag = Voer(Plan());
        Assert.Equal(ImportUitkomst.DoelNietGeschikt, verslag.Uitkomst);
        Assert.Equal(new TekstenNl().DoelDatabaseFoutRegel(fout), verslag.Toelichting);
        Assert.Null(verslag.Backup);
        Assert.False(Directory.Exists(BackupMap));
    }

    [Fact]
    public void TerwijlAlrevexDraaitWordtNietsGeschreven()
    {
        var alrevex = Path.Combine(_map, "Alrevex");
        File.Copy("/bin/sleep", alrevex);
        File.SetUnixFileMode(alrevex, UnixFileMode.UserRead | UnixFileMode.UserExecute);
        using var proces = Process.Start(alrevex, "30");
        try
        {
            var verslag = Voer(Plan());

            Assert.Equal(ImportUitkomst.AlrevexDraait, verslag.Uitkomst);
            Assert.Equal("Er draait een proces met de naam ‘Alrevex’. Sluit Alrevex en probeer het opnieuw.", verslag.Toelichting);
            Assert.False(File.Exists(DbPad));
        }
        finally
        {
            proces.Kill();
        }
    }

    [Fact]
    public void AfbrekenTijdensHetSchrijvenLaatDeDatabaseOngewijzigd()
    {
        DatabaseAanmaker.MaakVersDatabaseBestand(DbPad);
        Assert.Equal(ImportUitkomst.Voltooid, Voer(Plan()).Uitkomst);
        var voor = Tellingen();

        using var cts = new CancellationTokenSource();
        var verslag = Voer(Plan(naEerstePagina: cts.Cancel), cts.Token);

        Assert.Equal(ImportUitkomst.Geannuleerd, verslag.Uitkomst);
        Assert.NotNull(verslag.Backup);
        Assert.Equal(voor, Tellingen());
    }

    [Fact]
    public void SchrijvenSlaatAanwezigeOverEnMeldtWatHetNietDeed()
    {
        DatabaseAanmaker.MaakVersDatabaseBestand(DbPad);
        VoerSql("INSERT INTO Mappen (Id, Naam, PincodeMislukt) VALUES (7, 'Bestaand', 0), (8, 'Geheim', 0)");
        VoerSql("UPDATE Mappen SET PincodeHash = '" + PincodeHasher.Hasheer(8, "1111") + "' WHERE Id = 8");
        var schrijver = new DatabaseSchrijver(DbPad);
        var eerste = schrijver.Schrijf(Plan(mapIn: 7), null, default);

        var plan = Plan(mapIn: 7) with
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

        Assert.Equal((0, 3, 4, 1), (eerste.Mappen, eerste.Personen, eerste.Horoscopen, eerste.Notities));
        Assert.Equal((0, 1, 1, 0), (tweede.Mappen, tweede.Personen, tweede.Horoscopen, tweede.Notities));
        Assert.Equal(
            new[]
            {
                MeldingSoort.OntdubbelingBeperktTotOnbeveiligdeMappen, MeldingSoort.PincodeGezetOpBestaandeMap,
                MeldingSoort.PincodeNietOvergenomenAlBeveiligd, MeldingSoort.PersoonAlAanwezigOvergeslagen,
                MeldingSoort.PersoonAlAanwezigOvergeslagen, MeldingSoort.PersoonAlAanwezigOvergeslagen,
                MeldingSoort.OuderVerwijzingOnvindbaarBijSchrijven, MeldingSoort.NieuweMapLeegOvergeslagen,
            },
            tweede.Meldingen!.Select(m => m.Soort));
        Assert.True(PincodeVerificatie.Verifieer(7, "2468", LeesTekst("SELECT PincodeHash FROM Mappen WHERE Id = 7")));
        Assert.True(PincodeVerificatie.Verifieer(8, "1111", LeesTekst("SELECT PincodeHash FROM Mappen WHERE Id = 8")));
        Assert.Null(schrijver.ControleerIntegriteit());
    }

    // Een klein plan: ouder met geboortekaart en notitie, een kind met een composiet naar beide ouders.
    private static ProefPlan Plan(int? mapIn = null, Action? naEerstePagina = null)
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
        IReadOnlyList<GeplandeMap> mappen = mapIn is { } bestaand
            ? [new GeplandeMap(0, "Bestaand", null, null, bestaand)]
            : [new GeplandeMap(0, "Import", null, null, null), new GeplandeMap(1, "Geheim", 0, 5, null, true, "1357")];
        return new ProefPlan(mappen, [[kind], [moeder, vader]], naEerstePagina);
    }

    private static GeplandePersoon Persoon(int bronId, string voornaam, string achternaam, int map, BronKaartVerwijzing? ouder = null) =>
        new(bronId, voornaam, null, achternaam, null, map, false,
            Kaart(AlrevexDoel.Horoscoopsoort.Geboortekaart, 0) with { Ouder1 = ouder, MomentUtc = new DateTimeOffset(1980, 1, 1, 12, 0, 0, TimeSpan.Zero).AddDays(bronId) },
            []);

    private static GeplandeHoroscoop Kaart(string soort, int volgnummer) =>
        new(soort, AlrevexDoel.RadixLabel, new DateTimeOffset(1980, 1, 1, 12, 0, 0, TimeSpan.Zero), "Europe/Amsterdam", 52.37, 4.9, "Amsterdam",
            Volgnummer: volgnummer);

    private sealed record ProefPlan(
        IReadOnlyList<GeplandeMap> Mappen,
        IReadOnlyList<IReadOnlyList<GeplandePersoon>> Blokken,
        Action? NaEerstePagina) : IPlanPaginas
    {
        public IReadOnlyList<GeplandePersoon> Extra { get; init; } = [];

        public long AantalPersonen => Blokken.Sum(b => b.Count) + Extra.Count;

        public IEnumerable<IReadOnlyList<GeplandePersoon>> Paginas(CancellationToken ct = default)
        {
            yield return Blokken[0];
            NaEerstePagina?.Invoke();
            foreach (var blok in Blokken.Skip(1))
            {
                yield return blok;
            }

            yield return Extra;
        }

        public IEnumerable<GeplandeUurhoekBijBestaande> UurhoekenBijBestaandePersonen() => [];
    }

    private void VoerSql(string sql)
    {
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

    private string Tellingen() => LeesTekst(
        "SELECT (SELECT count(*) FROM Mappen) || '/' || (SELECT count(*) FROM Personen) || '/' || " +
        "(SELECT count(*) FROM Horoscopen) || '/' || (SELECT count(*) FROM Logboeknotities)");
}
