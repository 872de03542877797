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
using Alrevex.Import.Teksten;
using Alrevex.Import.Uitwissel;
using Microsoft.Data.Sqlite;

namespace Alrevex.Import.Tests;

public sealed class ExportTests : IDisposable
{
    private static readonly DateTime Tijdstip = new(2026, 12, 10, 9, 30, 0, DateTimeKind.Utc);
    private readonly string _map = Directory.CreateTempSubdirectory("alrevex-export-").FullName;

    public void Dispose() => Directory.Delete(_map, true);

    private string DbPad => Path.Combine(_map, "doel", "astrologie.db");

    private static BronPersoon Persoon(int id, string voornaam, int? map, KaartDetails? details = null) =>
        new(id, voornaam, "", "Jansen", map, new DateTime(1980, 1, id, 12, 0, 0), TimeSpan.FromHours(1), 52.37, 4.9, "Amsterdam", "NL",
            RadixDetails: details);

    private static BronHoroscoop Composiet(int persoon, string label) =>
        new(persoon, 1, label, BronHoroscoopSoort.Composiet, new DateTime(2000, 6, 1, 12, 0, 0), Breedtegraad: 52.37, Lengtegraad: 4.9,
            MomentUtc: new DateTimeOffset(2000, 6, 1, 10, 0, 0, TimeSpan.Zero),
            Ouder1: new BronKaartVerwijzing(1, 0), Ouder2: new BronKaartVerwijzing(2, 0));

    // Familie met Anna (met een notitie) en Bert; daaronder de beveiligde map Geheim (pincode 1357) met Cees en een
    // composiet van Anna en Bert. De database wordt geschreven zoals de importwizard dat doet.
    private void SchrijfDatabase()
    {
        var notitie = new BronNotitie("Eerste", "Tekst", new DateTimeOffset(2020, 1, 2, 3, 4, 5, TimeSpan.Zero));
        var inhoud = new GeheugenBronInhoud(new BronInhoud(
            [new BronMap(1, "Familie", null), new BronMap(2, "Geheim", 1, Beveiligd: true)],
            [Persoon(1, "Anna", 1, new KaartDetails(Notities: [notitie])), Persoon(2, "Bert", 1), Persoon(3, "Cees", 2)],
            [Composiet(3, "Samen")],
            []));
        using var plan = new ImportPlanner().Droogloop(inhoud, [], new ImportOpties(), DateOnly.FromDateTime(Tijdstip), null, default);
        plan.ZetNieuwePincodes(plan.Mappen.Where(m => m.WasBeveiligd && m.IsNieuw).ToDictionary(m => m.Index, _ => "1357"));
        var verslag = new ImportUitvoerder(new DatabaseSchrijver(DbPad), Path.Combine(_map, "backups"), werkMap: _map)
            .Voer(plan, Tijdstip, default, new TekstenNl(), null);
        Assert.Equal(ImportUitkomst.Voltooid, verslag.Uitkomst);
    }

    [Fact]
    public void DatabaseWordtOntgrendeldGeanonimiseerdEnGeexporteerd()
    {
        SchrijfDatabase();
        BronInhoud inhoud;
        using (var gelezen = new DatabaseLezer(DbPad).LeesPaginas())
        {
            inhoud = gelezen.NaarBronInhoud();
        }

        var toegang = new PincodeToegangService(DbPad);
        var geheim = toegang.LeesMappen().Single(m => m.Naam == "Geheim").Id;

        // Zonder pincode valt Geheim met Cees en zijn composiet weg.
        var dicht = ExportToegangsFilter.Filter(inhoud, toegang.BepaalToegankelijkheid(new HashSet<int>()));
        Assert.Equal(["Familie"], dicht.Inhoud.Mappen.Select(m => m.Naam));
        Assert.Equal(["Anna Jansen", "Bert Jansen"], dicht.Inhoud.Personen.Select(p => p.VolledigeNaam));
        Assert.Empty(dicht.Inhoud.Horoscopen);
        Assert.Equal(MeldingSoort.MapNietOntgrendeldOvergeslagen, Assert.Single(dicht.Meldingen).Soort);

        // Een verkeerde pincode telt mee voor de vergrendeling; de juiste wist de teller.
        Assert.Equal(PincodeControleStatus.Onjuist, toegang.ControleerPincode(geheim, "0000").Status);
        Assert.Equal(1, toegang.LeesMappen().Single(m => m.Id == geheim).PincodeMislukt);
        Assert.Equal(PincodeControleStatus.Juist, toegang.ControleerPincode(geheim, "1357").Status);
        Assert.Equal(0, toegang.LeesMappen().Single(m => m.Id == geheim).PincodeMislukt);

        var open = ExportToegangsFilter.Filter(inhoud, toegang.BepaalToegankelijkheid(new HashSet<int> { geheim }));
        Assert.Equal(["Familie", "Geheim"], open.Inhoud.Mappen.Select(m => m.Naam));
        Assert.Equal(3, open.Inhoud.Personen.Count);
        Assert.Empty(open.Meldingen);

        var anoniem = ExportAnonimiseerder.Anonimiseer(open.Inhoud);
        Assert.DoesNotContain(anoniem.Personen, p => p.VolledigeNaam.Contains("Jansen"));
        Assert.Null(anoniem.Personen.Single(p => p.Id == inhoud.Personen[0].Id).RadixDetails?.Notities);

        var cexf = Path.Combine(_map, "export.cexf");
        var aaf = Path.Combine(_map, "export.aaf");
        var txt = Path.Combine(_map, "export.txt");
        var cexfMeldingen = ExportBestandsSchrijver.Schrijf(new CexfExportFormaat(), anoniem, cexf);
        Assert.Empty(cexfMeldingen);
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
            Assert.Equal(mappen[0].GetProperty("id").GetInt32(), mappen[1].GetProperty("parentId").GetInt32());
            var subjects = wortel.GetProperty("subjects").EnumerateArray().ToList();
            Assert.Equal(anoniem.Personen.Select(p => p.VolledigeNaam), subjects.Select(s => s.GetProperty("displayName").GetString()));
            var radix = subjects[0].GetProperty("charts")[0];
            Assert.Equal(0, radix.GetProperty("sequence").GetInt32());
            Assert.Equal("1980-01-01T11:00:00+00:00", radix.GetProperty("time").GetProperty("utc").GetString());
            // Zonder tijdzone in de database geldt de plaatselijke middelbare tijd van 4,9° oost.
            Assert.Equal(("1980-01-01T11:19:36", "+00:19:36", "lmt"),
                (radix.GetProperty("time").GetProperty("localTime").GetString(), radix.GetProperty("time").GetProperty("utcOffset").GetString(),
                    radix.GetProperty("time").GetProperty("standard").GetString()));
            var samen = subjects[2].GetProperty("charts")[1];
            Assert.Equal((1, "composite"), (samen.GetProperty("sequence").GetInt32(), samen.GetProperty("type").GetString()));
            Assert.Equal([(subjects[0].GetProperty("id").GetInt32(), 0), (subjects[1].GetProperty("id").GetInt32(), 0)],
                samen.GetProperty("parents").EnumerateArray().Select(o => (o.GetProperty("subject").GetInt32(), o.GetProperty("sequence").GetInt32())));
        }

        // AAF: dezelfde personen met geboortemoment en plaats; mappen en afgeleide kaarten kent het formaat niet.
        var uitAaf = new AafBron().LeesAsync(aaf).GetAwaiter().GetResult();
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
}
