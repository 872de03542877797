using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Alrevex.Import.Aaf;
using Alrevex.Import.Bron;
using Alrevex.Import.Doel;
using Alrevex.Import.Export;
using Alrevex.Import.Meldingen;
using Alrevex.Import.Plan;
using Alrevex.Import.Selectie;
using Alrevex.Import.Tekst;
using Alrevex.Import.Uitwissel;
using Microsoft.Data.Sqlite;

namespace Alrevex.Import.Tests;

/// <summary>
/// Tests export with access control: filtering by unlocked maps, anonymising, the CEXF, AAF and
/// text writers read back by their own readers, and the pin and master-password lock ladder. Each
/// test works in its own temporary directory, which Dispose removes.
/// </summary>
public sealed class ExportTests : IDisposable
{
    /// <summary>
    /// Fixed instant, so the dry run's date does not depend on the clock.
    /// </summary>
    private static readonly DateTime Tijdstip = new(2026, 12, 10, 9, 30, 0, DateTimeKind.Utc);
    private readonly string _map = Directory.CreateTempSubdirectory("alrevex-export-").FullName;

    public void Dispose() => Directory.Delete(_map, true);

    private string DbPad => Path.Combine(_map, "doel", "astrologie.db");

    /// <summary>
    /// The birth day is the id, so ids must stay between 1 and 31 or the DateTime constructor
    /// throws. All persons share an offset of +1 h and the same coordinates.
    /// </summary>
    private static BronPersoon Persoon(int id, string voornaam, int? map, KaartDetails? details = null) =>
        new(id, voornaam, "", "Jansen", map, new DateTime(1980, 1, id, 12, 0, 0), TimeSpan.FromHours(1), 52.37, 4.9, "Amsterdam", "NL",
            RadixDetails: details);

    /// <summary>
    /// Composite owned by the given person at sequence 1, with the radixes (sequence 0) of persons
    /// 1 and 2 as parents. The local time is 12:00, while the UTC moment is 10:00.
    /// </summary>
    private static BronHoroscoop Composiet(int persoon, string label) =>
        new(persoon, 1, label, BronHoroscoopSoort.Composiet, new DateTime(2000, 6, 1, 12, 0, 0), Breedtegraad: 52.37, Lengtegraad: 4.9,
            MomentUtc: new DateTimeOffset(2000, 6, 1, 10, 0, 0, TimeSpan.Zero),
            Ouder1: new BronKaartVerwijzing(1, 0), Ouder2: new BronKaartVerwijzing(2, 0));

    // Familie met Anna (met een notitie) en Bert; daaronder de beveiligde map Geheim (pincode 1357) met Cees en een
    // composiet van Anna en Bert. De database wordt geschreven door de planner en de databaseschrijver van de import.
    private void SchrijfDatabase()
    {
        var notitie = new BronNotitie("Eerste", "Tekst", new DateTimeOffset(2020, 1, 2, 3, 4, 5, TimeSpan.Zero));
        var inhoud = new GeheugenBronInhoud(new BronInhoud(
            [new BronMap(1, "Familie", null), new BronMap(2, "Geheim", 1, Beveiligd: true)],
            [Persoon(1, "Anna", 1, new KaartDetails(Notities: [notitie])), Persoon(2, "Bert", 1), Persoon(3, "Cees", 2)],
            [Composiet(3, "Samen")],
            []));
        using var plan = new ImportPlanner().Droogloop(inhoud, [], new ImportOpties(), DateOnly.FromDateTime(Tijdstip), null, default);
        // Only maps that were protected in the source and are newly created get a pin. The
        // dictionary is keyed by the plan's map index.
        plan.ZetNieuwePincodes(plan.Mappen.Where(m => m.WasBeveiligd && m.IsNieuw).ToDictionary(m => m.Index, _ => "1357"));
        // Rechtstreeks met de schrijver van de import: ImportUitvoerder weigert zolang er ergens een proces 'Alrevex' draait.
        DatabaseAanmaker.MaakVersDatabaseBestand(DbPad);
        Assert.Equal(3, new DatabaseSchrijver(DbPad).Schrijf(plan, null, default).Personen);
    }

    [Fact]
    public void DatabaseWordtOntgrendeldGeanonimiseerdEnGeexporteerd()
    {
        SchrijfDatabase();
        BronInhoud inhoud;
        using (var gelezen = new DatabaseLezer(DbPad).LeesPaginas())
        {
            // The pages are turned into BronInhoud inside the using block, before the reader is
            // disposed.
            inhoud = gelezen.NaarBronInhoud();
        }

        var toegang = new PincodeToegangService(DbPad);
        // The id of Geheim comes from the database, not from the source id 2.
        var geheim = toegang.LeesMappen().Single(m => m.Naam == "Geheim").Id;

        // Zonder pincode valt Geheim met Cees en zijn composiet weg.
        var dicht = ExportToegangsFilter.Filter(inhoud, toegang.BepaalToegankelijkheid(new HashSet<int>()));
        Assert.Equal(["Familie"], dicht.Inhoud.Mappen.Select(m => m.Naam));
        Assert.Equal(["Anna Jansen", "Bert Jansen"], dicht.Inhoud.Personen.Select(p => p.VolledigeNaam));
        Assert.Empty(dicht.Inhoud.Horoscopen);
        // A locked map gives one notification for the whole map, not one for each person or chart
        // in it.
        Assert.Equal(MeldingSoort.MapNietOntgrendeldOvergeslagen, Assert.Single(dicht.Meldingen).Soort);

        // Een verkeerde pincode telt mee voor de vergrendeling; de juiste wist de teller.
        Assert.Equal(PincodeControleStatus.Onjuist, toegang.ControleerPincode(geheim, "0000").Status);
        // A wrong pin raises the failure counter on the map row. A correct pin clears it.
        Assert.Equal(1, toegang.LeesMappen().Single(m => m.Id == geheim).PincodeMislukt);
        Assert.Equal(PincodeControleStatus.Juist, toegang.ControleerPincode(geheim, "1357").Status);
        Assert.Equal(0, toegang.LeesMappen().Single(m => m.Id == geheim).PincodeMislukt);

        var open = ExportToegangsFilter.Filter(inhoud, toegang.BepaalToegankelijkheid(new HashSet<int> { geheim }));
        Assert.Equal(["Familie", "Geheim"], open.Inhoud.Mappen.Select(m => m.Naam));
        Assert.Equal(3, open.Inhoud.Personen.Count);
        Assert.Empty(open.Meldingen);

        var anoniem = ExportAnonimiseerder.Anonimiseer(open.Inhoud);
        Assert.DoesNotContain(anoniem.Personen, p => p.VolledigeNaam.Contains("Jansen"));
        // The anonymiser keeps the database ids, so Anna can be found by the id she was read with.
        Assert.Null(anoniem.Personen.Single(p => p.Id == inhoud.Personen[0].Id).RadixDetails?.Notities);

        var cexf = Path.Combine(_map, "export.cexf");
        var aaf = Path.Combine(_map, "export.aaf");
        var txt = Path.Combine(_map, "export.txt");
        var cexfMeldingen = ExportBestandsSchrijver.Schrijf(new CexfExportFormaat(), anoniem, cexf);
        Assert.Empty(cexfMeldingen);
        // AAF has no place for derived charts, so the composite is dropped and reported.
        Assert.Contains(ExportBestandsSchrijver.Schrijf(new AafSchrijver(), anoniem, aaf), m => m.Soort == MeldingSoort.ExportAfgeleideVervallen);
        ExportBestandsSchrijver.Schrijf(new TekstSchrijver(), anoniem, txt);

        // CEXF: de mappen met hun beveiligingsvlag, drie onderwerpen, de composiet met beide ouders.
        using (var document = JsonDocument.Parse(File.ReadAllBytes(cexf)))
        {
            var wortel = document.RootElement;
            Assert.Equal(("cexf", 1), (wortel.GetProperty("format").GetString(), wortel.GetProperty("version").GetInt32()));
            var mappen = wortel.GetProperty("folders").EnumerateArray().ToList();
            Assert.Equal(anoniem.Mappen.Select(m => (m.Naam, m.Beveiligd)),
                mappen.Select(m => (m.GetProperty("name").GetString()!, m.GetProperty("protected").GetBoolean())));
            // Geheim's parentId must equal Familie's id, so the nesting survives the export.
            // Familie is written first.
            Assert.Equal(mappen[0].GetProperty("id").GetInt32(), mappen[1].GetProperty("parentId").GetInt32());
            var subjects = wortel.GetProperty("subjects").EnumerateArray().ToList();
            Assert.Equal(anoniem.Personen.Select(p => p.VolledigeNaam), subjects.Select(s => s.GetProperty("displayName").GetString()));
            var radix = subjects[0].GetProperty("charts")[0];
            Assert.Equal(0, radix.GetProperty("sequence").GetInt32());
            // Worked example: the local birth time 1980-01-01 12:00 with offset +1 h gives 11:00
            // UTC.
            Assert.Equal("1980-01-01T11:00:00+00:00", radix.GetProperty("time").GetProperty("utc").GetString());
            // De import gaf de radix de zone van haar coördinaten; zonder zone las Alrevex haar als plaatselijke middelbare tijd.
            Assert.Equal(("1980-01-01T12:00:00", "+01:00", "Europe/Amsterdam"),
                (radix.GetProperty("time").GetProperty("localTime").GetString(), radix.GetProperty("time").GetProperty("utcOffset").GetString(),
                    radix.GetProperty("time").GetProperty("timeZone").GetString()));
            // subjects[2] is Cees. His radix is at sequence 0, so the composite is the second
            // chart, at sequence 1.
            var samen = subjects[2].GetProperty("charts")[1];
            Assert.Equal((1, "composite"), (samen.GetProperty("sequence").GetInt32(), samen.GetProperty("type").GetString()));
            Assert.Equal([(subjects[0].GetProperty("id").GetInt32(), 0), (subjects[1].GetProperty("id").GetInt32(), 0)],
                samen.GetProperty("parents").EnumerateArray().Select(o => (o.GetProperty("subject").GetInt32(), o.GetProperty("sequence").GetInt32())));
        }

        // En teruggelezen door de CEXF-lezer: dezelfde personen, mappen en kaarten, de composiet met haar ouders.
        var uitCexf = new UitwisselLezer().LeesAsync(cexf).GetAwaiter().GetResult();
        Assert.Equal(anoniem.Mappen.Select(m => (m.Naam, m.Beveiligd)), uitCexf.Mappen.Select(m => (m.Naam, m.Beveiligd)));
        Assert.Equal(anoniem.Personen.Select(p => (p.VolledigeNaam, p.LokaleGeboorteTijd, p.Afwijking, p.Breedtegraad, p.Lengtegraad, p.GeboorteStad)),
            uitCexf.Personen.Select(p => (p.VolledigeNaam, p.LokaleGeboorteTijd, p.Afwijking, p.Breedtegraad, p.Lengtegraad, p.GeboorteStad)));
        // Anonymised map names are numbered. Cees stays in the second map.
        Assert.Equal(["Map 1", "Map 1", "Map 2"], uitCexf.Personen.Select(p => uitCexf.Mappen.Single(m => m.Id == p.MapId).Naam));
        var terug = Assert.Single(uitCexf.Horoscopen);
        var origineel = Assert.Single(anoniem.Horoscopen);
        Assert.Equal((origineel.Label, origineel.Soort, origineel.MomentUtc, origineel.Ouder1!.Volgnummer, origineel.Ouder2!.Volgnummer),
            (terug.Label, terug.Soort, terug.MomentUtc, terug.Ouder1!.Volgnummer, terug.Ouder2!.Volgnummer));
        Assert.Equal(["Persoon 1", "Persoon 2", "Persoon 3"], new[] { terug.Ouder1.PersoonId, terug.Ouder2.PersoonId, terug.PersoonId }
            .Select(id => uitCexf.Personen.Single(p => p.Id == id).VolledigeNaam));

        // AAF: dezelfde personen met geboortemoment en plaats; mappen en afgeleide kaarten kent het formaat niet.
        var uitAaf = new AafBron().LeesAsync(aaf).GetAwaiter().GetResult();
        // Read-back coordinates are rounded to two decimals before comparing. 52.37 and 4.9
        // already fit in that, so they must come back unchanged.
        Assert.Equal(anoniem.Personen.Select(p => (p.VolledigeNaam, p.LokaleGeboorteTijd, p.Afwijking, p.Breedtegraad, p.Lengtegraad)),
            uitAaf.Personen.Select(p => (p.VolledigeNaam, p.LokaleGeboorteTijd, p.Afwijking,
                (double?)Math.Round(p.Breedtegraad!.Value, 2), (double?)Math.Round(p.Lengtegraad!.Value, 2))));

        // Tekst: dezelfde personen, Geheim als submap van Familie.
        var bytes = File.ReadAllBytes(txt);
        TekstVerkenning verkenning;
        using (var stroom = new MemoryStream(bytes))
        {
            verkenning = TekstBronVerkenner.VerkenStroom(stroom);
        }

        // This column order must match the order in which TekstSchrijver writes its columns. Each
        // kind is mapped by its position.
        TekstVeldSoort[] soorten =
        [
            TekstVeldSoort.Voornaam, TekstVeldSoort.Tussenvoegsels, TekstVeldSoort.Achternaam, TekstVeldSoort.Datum, TekstVeldSoort.Tijd,
            TekstVeldSoort.Tijdzone, TekstVeldSoort.Plaats, TekstVeldSoort.Land, TekstVeldSoort.Breedtegraad, TekstVeldSoort.Lengtegraad,
            TekstVeldSoort.Map, TekstVeldSoort.Submap, TekstVeldSoort.Notities,
        ];
        var toewijzing = new TekstToewijzing(verkenning.VoorgesteldeIndeling, verkenning.Tekenset, verkenning.VoorgesteldeKopregel,
            soorten.Select((s, i) => new TekstKolomToewijzing(i, s)).ToList(), TekstDatumVolgorde.JaarMaandDag);
        using var uitTekst = TekstBronLezer.LeesStroom(new MemoryStream(bytes), toewijzing, 32768, _map, 1000, 16L << 20, default, null);
        Assert.Equal(anoniem.Personen.Select(p => (p.VolledigeNaam, p.LokaleGeboorteTijd, p.Afwijking, p.Breedtegraad, p.Lengtegraad)),
            uitTekst.AllePersonen().Select(p => (p.VolledigeNaam, p.LokaleGeboorteTijd, p.Afwijking, p.Breedtegraad, p.Lengtegraad)));
        Assert.Equal(anoniem.Mappen.Select(m => m.Naam), uitTekst.Mappen.Select(m => m.Naam));
    }

    /// <summary>
    /// An ancestor that is still locked hides its whole subtree, even when a descendant is
    /// unlocked, as the case "3" → "5" shows. A map whose parent is missing (D, under 99) is never
    /// accessible. E has no pin and is always accessible.
    /// </summary>
    [Theory]
    [InlineData("", "5")]
    [InlineData("1", "1,2,5")]
    [InlineData("1,3", "1,2,3,5")]
    [InlineData("3", "5")]
    public void EenVergrendeldeVoorouderSluitDeHeleDeelboomAf(string ontgrendeld, string toegankelijk)
    {
        // A (pincode) > B > C (pincode); D hangt onder een ontbrekende map; E is open.
        BeveiligingsMapRij Map(int id, int? ouder, bool pincode) => new(id, "M" + id, ouder, pincode ? "pbkdf2$x" : "", 0, null);
        var toegang = new MapToegankelijkheid(
            [Map(1, null, true), Map(2, 1, false), Map(3, 2, true), Map(4, 99, false), Map(5, null, false)],
            ontgrendeld.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToHashSet());
        Assert.Equal(toegankelijk, string.Join(",", Enumerable.Range(1, 5).Where(toegang.IsToegankelijk)));
    }

    [Theory]
    [InlineData(2, null)]
    [InlineData(3, 30)]
    [InlineData(5, 30)]
    [InlineData(6, 300)]
    [InlineData(9, 300)]
    [InlineData(10, 3600)]
    public void DeVergrendelingsLadderLooptOpMetHetAantalMislukkingen(int mislukt, int? seconden)
    {
        var klok = new Klok();
        // Expected lock ends are built from the clock's own instant, so the ladder must return a
        // UTC DateTime. Two failures give no lock, three to five give 30 s, six to nine give 300
        // s, and ten gives 3600 s.
        Assert.Equal(seconden is { } s ? klok.Nu.UtcDateTime.AddSeconds(s) : null, VergrendelingsLadder.BerekenVergrendeldTot(mislukt, klok));
    }

    /// <summary>
    /// A settable clock, so lock expiry can be tested by moving Nu instead of waiting.
    /// </summary>
    private sealed class Klok : TimeProvider
    {
        public DateTimeOffset Nu = new(2026, 12, 10, 9, 30, 0, TimeSpan.Zero);

        public override DateTimeOffset GetUtcNow() => Nu;
    }

    [Fact]
    public void VerkeerdeInvoerVergrendeltPincodeEnMasterwachtwoordOokVoorDeJuisteInvoer()
    {
        DatabaseAanmaker.MaakVersDatabaseBestand(DbPad);
        var toegang = new PincodeToegangService(DbPad);
        Assert.Equal(MasterControleStatus.GeenMasterIngesteld, toegang.ControleerMasterwachtwoord("geheim").Status);
        var salt = RandomNumberGenerator.GetBytes(16);
        // The master password is stored as Base64 PBKDF2-SHA256 (16-byte salt, 32-byte key). The
        // Iteraties column must hold the same 1000 used here, or the correct password would not
        // verify.
        var hash = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes("geheim"), salt, 1000, HashAlgorithmName.SHA256, 32);
        // Without pooling, the file is released on close, so Dispose can delete the directory.
        using (var verbinding = new SqliteConnection($"Data Source={DbPad};Pooling=false"))
        {
            verbinding.Open();
            using var opdracht = verbinding.CreateCommand();
            opdracht.CommandText =
                "INSERT INTO Mappen (Id, Naam, PincodeHash) VALUES (1, 'Pincode', $pin), (2, 'Oud', $oud), (3, 'Open', NULL);" +
                "INSERT INTO BeveiligingInstellingen (Id, MasterWachtwoordHash, MasterWachtwoordSalt, Iteraties) VALUES (1, $hash, $salt, 1000)";
            // Map 1 gets the current hash format. Map 2 gets a hex SHA-256 over HashInvoer, which
            // is still accepted (see the Juist result for 2468). Map 3 has no hash at all.
            opdracht.Parameters.AddWithValue("$pin", PincodeHasher.Hasheer(1, "1357"));
            opdracht.Parameters.AddWithValue("$oud", Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(PincodeHasher.HashInvoer(2, "2468")))));
            opdracht.Parameters.AddWithValue("$hash", Convert.ToBase64String(hash));
            opdracht.Parameters.AddWithValue("$salt", Convert.ToBase64String(salt));
            opdracht.ExecuteNonQuery();
        }

        var klok = new Klok();
        Assert.Equal(PincodeControleStatus.GeenPincodeIngesteld, toegang.ControleerPincode(3, "1357", klok).Status);
        Assert.Equal(PincodeControleStatus.Juist, toegang.ControleerPincode(2, "2468", klok).Status);
        // The first two failures return no lock time. The third reaches the ladder's first rung
        // and locks until now plus 30 s.
        Assert.Equal(new PincodeControleResultaat(PincodeControleStatus.Onjuist), toegang.ControleerPincode(1, "0000", klok));
        Assert.Equal(PincodeControleStatus.Onjuist, toegang.ControleerPincode(1, "1111", klok).Status);
        Assert.Equal(new PincodeControleResultaat(PincodeControleStatus.Onjuist, klok.Nu.UtcDateTime.AddSeconds(30)),
            toegang.ControleerPincode(1, "2222", klok));
        // During a lock even the correct pin is refused, and the refusal does not count: the
        // counter stays at 3. Only after the lock ends (31 s later) does the correct pin succeed
        // and reset the counter and the lock.
        Assert.Equal(PincodeControleStatus.Vergrendeld, toegang.ControleerPincode(1, "1357", klok).Status);
        Assert.Equal((3, klok.Nu.UtcDateTime.AddSeconds(30)), toegang.LeesMappen().Where(m => m.Id == 1).Select(m => (m.PincodeMislukt, m.PincodeVergrendeldTot!.Value)).Single());
        klok.Nu = klok.Nu.AddSeconds(31);
        Assert.Equal(PincodeControleStatus.Juist, toegang.ControleerPincode(1, "1357", klok).Status);
        Assert.Equal((0, (DateTime?)null), toegang.LeesMappen().Where(m => m.Id == 1).Select(m => (m.PincodeMislukt, m.PincodeVergrendeldTot)).Single());

        // The master password uses the same ladder: three wrong attempts give a 30 s lock that
        // also refuses the correct password.
        for (var i = 0; i < 3; i++)
        {
            Assert.Equal(MasterControleStatus.Onjuist, toegang.ControleerMasterwachtwoord("fout", klok).Status);
        }

        Assert.Equal(MasterControleStatus.Vergrendeld, toegang.ControleerMasterwachtwoord("geheim", klok).Status);
        klok.Nu = klok.Nu.AddSeconds(31);
        Assert.Equal(MasterControleStatus.Juist, toegang.ControleerMasterwachtwoord("geheim", klok).Status);
        Assert.Equal(0, toegang.LeesMasterWachtwoord()!.MasterMislukt);
    }

    [Fact]
    public void AnonimiserenVervangtNamenInLabelsEnLaatNotitiesEnVragenWeg()
    {
        var notitie = new BronNotitie("Over Anna", "Tekst", new DateTimeOffset(2020, 1, 2, 3, 4, 5, TimeSpan.Zero));
        var inhoud = new BronInhoud(
            [new BronMap(1, "Familie Jansen", null)],
            [Persoon(1, "Anna", 1, new KaartDetails(Notities: [notitie], RadixLabel: "Anna")) with { Notities = "Anna's dossier" }, Persoon(2, "Bert", 1)],
            [
                new BronHoroscoop(1, 1, "Transit Anna Jansen", BronHoroscoopSoort.Transit, new DateTime(2020, 1, 1), Breedtegraad: 52, Lengtegraad: 5,
                    Details: new KaartDetails(Notities: [notitie])),
                new BronHoroscoop(2, 1, "Vraag van Bert", BronHoroscoopSoort.Uurhoek, new DateTime(2021, 1, 1), Breedtegraad: 52, Lengtegraad: 5,
                    Details: new KaartDetails(Vraag: "Trouwt Bert met Anna?")),
            ],
            []);

        var anoniem = ExportAnonimiseerder.Anonimiseer(inhoud);

        Assert.Equal(["Persoon 1", "Persoon 2"], anoniem.Personen.Select(p => p.VolledigeNaam));
        Assert.Equal(["Map 1"], anoniem.Mappen.Select(m => m.Naam));
        Assert.All(anoniem.Personen, p => Assert.True(p.Notities is null && p.RadixDetails?.Notities is null && p.RadixDetails?.RadixLabel is null));
        // Labels that contain a real name have that name replaced. The horary label is replaced as
        // a whole, because it would otherwise carry the question's wording.
        Assert.Equal(["Transit Persoon 1", "Uurhoek 2"], anoniem.Horoscopen.Select(h => h.Label));
        Assert.All(anoniem.Horoscopen, h => Assert.True(h.Details?.Notities is null && h.Details?.Vraag is null));
        // Anonymising replaces names but keeps coordinates unchanged.
        Assert.Equal([(52.37, 4.9), (52.37, 4.9)], anoniem.Personen.Select(p => (p.Breedtegraad!.Value, p.Lengtegraad!.Value)));
    }

    [Fact]
    public void AfgeleideKaartenTrekkenHunOudersMeeTenzijDieVergrendeldZijn()
    {
        // Cees in Open heeft een composiet van Anna en Bert, die in de beveiligde map Dicht staan.
        var inhoud = new BronInhoud(
            [new BronMap(1, "Open", null), new BronMap(2, "Dicht", null, Beveiligd: true)],
            [Persoon(1, "Anna", 2), Persoon(2, "Bert", 2), Persoon(3, "Cees", 1)],
            [Composiet(3, "Samen")],
            []);
        // Selects person 3 only. Pulling in parents adds the parents of his derived charts
        // together with their maps.
        var opdracht = new BronSelectieOpdracht([], [3], TrekOudersMee: true);

        var mee = BronSelecteerder.Selecteer(inhoud, opdracht);
        Assert.Equal([1, 2, 3], mee.Inhoud.Personen.Select(p => p.Id).Order());
        // Each pulled-in person is paired with the person whose chart needed them.
        Assert.Equal([(1, 3), (2, 3)], mee.Meegetrokken.Select(m => (m.PersoonId, m.DoorPersoonId)).Order());
        Assert.Equal(["Dicht", "Open"], mee.Inhoud.Mappen.Select(m => m.Naam).Order());

        var zonder = BronSelecteerder.Selecteer(inhoud, opdracht with { TrekOudersMee = false });
        Assert.Equal([3], zonder.Inhoud.Personen.Select(p => p.Id));
        Assert.Equal(["Open"], zonder.Inhoud.Mappen.Select(m => m.Naam));

        var dicht = new MapToegankelijkheid(
            [new(1, "Open", null, "", 0, null), new(2, "Dicht", null, "pbkdf2$x", 0, null)], new HashSet<int>());
        // Access is filtered before selection, so parents in the locked map are not pulled in. The
        // composite that needs them is dropped and reported under its owner.
        var gefilterd = ExportToegangsFilter.FilterEnSelecteer(inhoud, dicht, opdracht);
        Assert.Equal([3], gefilterd.Inhoud.Personen.Select(p => p.Id));
        Assert.Empty(gefilterd.Meegetrokken);
        Assert.Empty(gefilterd.Inhoud.Horoscopen);
        Assert.Equal(("Cees Jansen #1", MeldingSoort.OuderInOntoegankelijkeMapOvergeslagen),
            gefilterd.ToegangsMeldingen.Where(m => m.Soort != MeldingSoort.MapNietOntgrendeldOvergeslagen).Select(m => (m.Onderwerp, m.Soort)).Single());

        // Zonder meegetrokken ouders gaat de composiet zonder ouderkoppeling mee in de CEXF; dat wordt gemeld.
        var meldingen = new CexfExportFormaat().Schrijf(zonder.Inhoud.Paginas(), new MemoryStream());
        Assert.Equal(("Samen", "Cees Jansen"), meldingen.Where(m => m.Soort == MeldingSoort.ExportOuderKoppelingOntbreekt).Select(m => (m.Onderwerp, m.Detail)).Single());
    }

    [Theory]
    [InlineData(UitwisselDoelgroep.AndereAlrevexInstallatie, true)]
    [InlineData(UitwisselDoelgroep.AnderProgramma, false)]
    public void CexfSchrijftKaartgegevensInstellingenEnOorspronkelijkeIds(UitwisselDoelgroep doelgroep, bool metEigenVeld)
    {
        var notitie = new BronNotitie("Titel", "Tekst", new DateTimeOffset(2020, 1, 2, 3, 4, 5, TimeSpan.Zero));
        var details = new KaartDetails(TijdzoneId: "Europe/Amsterdam", HeersersOverrideJson: "{\"mars\":1}", HeersersOverrideVersie: 2,
            ZodiacSysteem: 1, Ayanamsa: 3);
        var inhoud = new BronInhoud(
            [new BronMap(5, "Klanten", null)],
            [Persoon(1, "Anna", 5, details)],
            [
                new BronHoroscoop(1, 1, "Progressie", BronHoroscoopSoort.SecundaireDirecties, new DateTime(2010, 1, 1, 12, 0, 0), Breedtegraad: 52, Lengtegraad: 5,
                    MomentUtc: new DateTimeOffset(2010, 1, 1, 11, 0, 0, TimeSpan.Zero), Details: new KaartDetails(DirectieWaarde: -30.5, Notities: [notitie])),
                new BronHoroscoop(1, 2, "Zonder plaats", BronHoroscoopSoort.Harmonisch, new DateTime(2010, 1, 1), Harmonische: 5),
                new BronHoroscoop(1, 3, "Vijfde", BronHoroscoopSoort.Harmonisch, new DateTime(2010, 1, 1), Harmonische: 5, Breedtegraad: 52, Lengtegraad: 5),
                new BronHoroscoop(1, 4, "Tertiair", BronHoroscoopSoort.TertiaireDirecties, new DateTime(2010, 1, 1), Breedtegraad: 52, Lengtegraad: 5,
                    Details: new KaartDetails(DirectieWaarde: 12)),
                new BronHoroscoop(1, 5, "Primair", BronHoroscoopSoort.PrimaireDirecties, new DateTime(2010, 1, 1), Breedtegraad: 52, Lengtegraad: 5,
                    Details: new KaartDetails(DirectieWaarde: 40, DirectieMethode: "Placidus")),
            ],
            [],
            OorspronkelijkeSubjectIds: new Dictionary<int, long> { [1] = 4711 },
            OorspronkelijkeMapIds: new Dictionary<int, long> { [5] = 12 });
        var formaat = new CexfExportFormaat(doelgroep, new HuizenSysteemKeuze("koch"),
            compositeHuizen: () => throw new IOException(), knopen: () => new KnoopInstelling("true", "osculating-apogee"),
            zonneboogHuizen: () => "onzin", gedirigeerdMc: () => CexfGedirigeerdMc.RamcArc);
        var stroom = new MemoryStream();

        var meldingen = formaat.Schrijf(inhoud.Paginas(), stroom);

        // The throwing and the unreadable settings providers produce notifications instead of
        // failing the export. A chart without coordinates is left out, so sequence 2 is missing
        // from the written charts.
        Assert.Equal([MeldingSoort.ExportCompositeHuizenOnleesbaar, MeldingSoort.ExportZonneboogHuizenOnleesbaar, MeldingSoort.ExportKaartZonderPlaats],
            meldingen.Select(m => m.Soort));
        Assert.Equal(("Zonder plaats", "Anna Jansen"), (meldingen[2].Onderwerp, meldingen[2].Detail));
        using var document = JsonDocument.Parse(stroom.ToArray());
        var subject = document.RootElement.GetProperty("subjects")[0];
        // Original ids take the place of source ids. Folder 5 is written as 12, subject 1 as 4711,
        // and the subject's folderId follows the folder to 12.
        Assert.Equal((12, 4711, 12), (document.RootElement.GetProperty("folders")[0].GetProperty("id").GetInt32(),
            subject.GetProperty("id").GetInt32(), subject.GetProperty("folderId").GetInt32()));
        var kaarten = subject.GetProperty("charts").EnumerateArray().ToList();
        Assert.Equal([0, 1, 3, 4, 5], kaarten.Select(k => k.GetProperty("sequence").GetInt32()));
        var radix = kaarten[0];
        Assert.Equal(("Europe/Amsterdam", "+01:00", "sidereal", "fagan-bradley", "koch", "true", "osculating-apogee"),
            (radix.GetProperty("time").GetProperty("timeZone").GetString(), radix.GetProperty("time").GetProperty("utcOffset").GetString(),
                radix.GetProperty("zodiacSystem").GetString(), radix.GetProperty("ayanamsa").GetString(), radix.GetProperty("houseSystem").GetString(),
                radix.GetProperty("lunarNode").GetString(), radix.GetProperty("blackMoon").GetString()));
        // Only an export meant for another Alrevex installation carries the extensions block.
        // There the ruler overrides are wrapped together with their schema version.
        Assert.Equal(metEigenVeld, radix.TryGetProperty("extensions", out var extensies));
        if (metEigenVeld)
        {
            Assert.Equal("{\"schemaVersion\":2,\"data\":{\"mars\":1}}", JsonSerializer.Serialize(extensies.GetProperty(CexfExtensionKeys.AlrevexRulerOverrides)));
        }

        // A negative DirectieWaarde is written as a positive age plus "converse". For example,
        // -30.5 becomes "30.500000" converse, and the reader turns it back into -30.5.
        Assert.Equal("""{"age":"30.500000","direction":"converse","angles":"quotidian"}""", JsonSerializer.Serialize(kaarten[1].GetProperty("parameters")));
        Assert.Equal(("secondary-progression", "2010-01-01T11:00:00+00:00", "Titel"), (kaarten[1].GetProperty("type").GetString(),
            kaarten[1].GetProperty("time").GetProperty("utc").GetString(), kaarten[1].GetProperty("notes")[0].GetProperty("title").GetString()));
        Assert.Equal(("harmonic", "5"), (kaarten[2].GetProperty("type").GetString(), kaarten[2].GetProperty("parameters").GetProperty("number").GetString()));
    
        // De CEXF-lezer leest het terug tot dezelfde kaarten, met de oorspronkelijke id's als bron-id's.
        var pad = Path.Combine(_map, "kaarten.cexf");
        File.WriteAllBytes(pad, stroom.ToArray());
        var terug = new UitwisselLezer().LeesAsync(pad).GetAwaiter().GetResult();
        var anna = Assert.Single(terug.Personen);
        Assert.Equal((4711, 12, "Europe/Amsterdam", 1, 3, metEigenVeld), (anna.Id, anna.MapId, anna.RadixDetails!.TijdzoneId,
            anna.RadixDetails.ZodiacSysteem, anna.RadixDetails.Ayanamsa, anna.RadixDetails.HeersersOverrideJson is not null));
        Assert.Equal([(1, BronHoroscoopSoort.SecundaireDirecties, -30.5, (int?)null), (3, BronHoroscoopSoort.Harmonisch, 0, 5),
                (4, BronHoroscoopSoort.TertiaireDirecties, 12, null), (5, BronHoroscoopSoort.PrimaireDirecties, 40, null)],
            terug.Horoscopen.Select(h => (h.Volgnummer, h.Soort, h.Details?.DirectieWaarde ?? 0, h.Harmonische)));
        // Met Alrevex' eigen rekenparameters (sleutel, methode, hoeken) zijn ook de directies en progressies volledig vastgelegd.
        Assert.DoesNotContain(terug.Meldingen, m => m.Soort == MeldingSoort.CexfRekenparameterNietVastgelegd);
        Assert.Equal("Placidus", terug.Horoscopen[3].Details!.DirectieMethode);
        Assert.Equal("Titel", Assert.Single(terug.Horoscopen[0].Details!.Notities!).Titel);
    }

    [Fact]
    public void CexfGeeftEenBronIdDatMetEenOorspronkelijkIdBotstEenVrijId()
    {
        // Anna (bron-id 1) houdt haar oorspronkelijke id 5; Cees heeft bron-id 5 en Bert al 6, dus Cees krijgt 7.
        var inhoud = new BronInhoud([], [Persoon(1, "Anna", null), Persoon(6, "Bert", null), Persoon(5, "Cees", null)], [], [],
            OorspronkelijkeSubjectIds: new Dictionary<int, long> { [1] = 5 });
        var stroom = new MemoryStream();

        new CexfExportFormaat().Schrijf(inhoud.Paginas(), stroom);

        using var document = JsonDocument.Parse(stroom.ToArray());
        Assert.Equal([5, 6, 7], document.RootElement.GetProperty("subjects").EnumerateArray().Select(s => s.GetProperty("id").GetInt32()));
    }

    [Fact]
    public void CexfSchrijftEenLosseUurhoekMetHaarVraag()
    {
        // A loose horary keeps its question through a CEXF round trip, since this export is not
        // anonymised.
        var uurhoek = Persoon(1, "Baan", null, new KaartDetails(Vraag: "Krijg ik de baan?")) with { IsLosseUurhoek = true };
        var pad = Path.Combine(_map, "uurhoek.cexf");

        ExportBestandsSchrijver.Schrijf(new CexfExportFormaat(), new BronInhoud([], [uurhoek], [], []), pad);

        var terug = Assert.Single(new UitwisselLezer().LeesAsync(pad).GetAwaiter().GetResult().Personen);
        Assert.Equal((true, "Krijg ik de baan?"), (terug.IsLosseUurhoek, terug.RadixDetails?.Vraag));
    }
}
