using System.Text;
using Alrevex.Import.Bron;
using Alrevex.Import.Meldingen;
using Alrevex.Import.Uitwissel;

namespace Alrevex.Import.Tests;

public class CexfTests : IDisposable
{
    private readonly string _map = Directory.CreateTempSubdirectory("cexf-").FullName;

    public void Dispose() => Directory.Delete(_map, true);

    private const string Tijd = """{"utc":"1980-03-01T11:30:00Z","localTime":"1980-03-01T12:30:00","utcOffset":"+01:00"}""";
    private const string Plaats = """{"latitude":52.37,"longitude":4.9,"placeName":"Amsterdam","country":"Nederland"}""";

    private string Schrijf(string json, string naam = "test.cexf")
    {
        string pad = Path.Combine(_map, naam);
        File.WriteAllText(pad, json, new UTF8Encoding(false));
        return pad;
    }

    private static string Radix(string extra = "") =>
        "{\"sequence\":0,\"time\":" + Tijd + ",\"location\":" + Plaats + extra + "}";

    private const string Notities =
        ""","notes":[{"title":"Gewoon","text":"platte tekst","format":"plain"},{"title":"Opmaak","text":"[b]vet[/b]","format":"bbcode-basic"}]""";

    private static string Bestand(string subjects, string extra = "") =>
        $$"""{"format":"cexf","version":1{{extra}},"subjects":[{{subjects}}]}""";

    private Task<IBronInhoud> Lees(string pad) =>
        ((IImportBron)new UitwisselLezer { WerkWortel = Path.Combine(_map, "werk") }).LeesPaginasAsync(pad, null);

    [Fact]
    public async Task LeestMappenPersonenAfgeleideKaartenNotitiesEnMeldingen()
    {
        string pad = Schrijf($$"""
            {"format":"cexf","version":1,"generator":"Test","extra":1,
             "folders":[{"id":10,"name":"Klanten","parentId":null,"protected":false},
                        {"id":20,"name":"Geheim","parentId":10,"protected":true}],
             "subjects":[
              {"id":1,"displayName":"Jan de Vries","givenName":"Jan","namePrefix":"de","familyName":"Vries","folderId":10,
               "charts":[
                {{Radix(Notities)}},
                {"sequence":1,"type":"secondary-progression","label":"Progressie","time":{{Tijd}},"location":{{Plaats}},
                 "parameters":{"age":"30.500000","direction":"direct","angles":"quotidian"} },
                {"sequence":3000000000,"type":"solar-return","time":{{Tijd}},"location":{{Plaats}}}]},
              {"id":3000000000,"displayName":"Piet \uD800 Bakker","folderId":20,"charts":[{{Radix()}}]},
              {"id":2,"displayName":"Relatie","charts":[{{Radix()}},
                {"sequence":1,"type":"davison","label":"Davison","time":{{Tijd}},"location":{{Plaats}},
                 "parents":[{"subject":1,"sequence":0,"role":"parent"},{"subject":3000000000,"sequence":0,"role":"parent"}]}]}]}
            """);

        using IBronInhoud inhoud = await Lees(pad);

        Assert.Equal([(10, (int?)null, false), (20, 10, true)], inhoud.Mappen.Select(m => (m.Id, m.OuderId, m.Beveiligd)));
        List<BronPersoon> personen = inhoud.AllePersonen().ToList();
        Assert.Equal(["Jan de Vries", "Piet \uFFFD Bakker", "Relatie"], personen.Select(p => p.VolledigeNaam));
        int piet = personen[1].Id;
        Assert.Equal(3000000000L, inhoud.OorspronkelijkeSubjectIds[piet]);
        Assert.Equal(20, personen[1].MapId);
        Assert.Equal(new DateTime(1980, 3, 1, 12, 30, 0), personen[0].LokaleGeboorteTijd);
        Assert.Equal(["platte tekst", "[b]vet[/b]"],
            personen[0].RadixDetails!.Notities!.Select(n => n.Tekst));

        List<BronHoroscoop> horoscopen = inhoud.AlleHoroscopen().ToList();
        BronHoroscoop progressie = Assert.Single(horoscopen, h => h.PersoonId == 1);
        Assert.Equal((BronHoroscoopSoort.SecundaireDirecties, 30.5), (progressie.Soort, progressie.Details!.DirectieWaarde));
        BronHoroscoop davison = Assert.Single(horoscopen, h => h.PersoonId == 2);
        Assert.Equal(BronHoroscoopSoort.Combine, davison.Soort);
        Assert.Equal((new BronKaartVerwijzing(1, 0), new BronKaartVerwijzing(piet, 0)), (davison.Ouder1, davison.Ouder2));
        Assert.True(inhoud.OudersExpliciet);

        List<Melding> meldingen = inhoud.Meldingen().ToList();
        Assert.Contains(meldingen, m => m.Soort == MeldingSoort.CexfWortelSleutelOnbekend && m.Detail == "extra");
        Assert.Contains(meldingen, m => m.Soort == MeldingSoort.CexfSurrogaatVervangen && m.Detail == "1");
        Assert.Contains(meldingen, m => m.Soort == MeldingSoort.CexfVolgnummerBuitenBereik && m.Detail == "3000000000");
    }
}
