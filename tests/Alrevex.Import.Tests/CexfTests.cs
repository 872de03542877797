using System.Text;
using Alrevex.Import.Bron;
using Alrevex.Import.Meldingen;
using Alrevex.Import.Uitwissel;

namespace Alrevex.Import.Tests;

/// <summary>
/// xUnit builds a new instance per test, so each test gets its own temporary folder and Dispose
/// removes it.
/// </summary>
public class CexfTests : IDisposable
{
    private readonly string _map = Directory.CreateTempSubdirectory("cexf-").FullName;

    public void Dispose() => Directory.Delete(_map, true);

    /// <summary>
    /// This is consistent: 11:30 UTC plus 01:00 gives the local time 12:30.
    /// </summary>
    private const string Tijd = """{"utc":"1980-03-01T11:30:00Z","localTime":"1980-03-01T12:30:00","utcOffset":"+01:00"}""";
    private const string Plaats = """{"latitude":52.37,"longitude":4.9,"placeName":"Amsterdam","country":"Nederland"}""";

    private string Schrijf(string json, string naam = "test.cexf")
    {
        string pad = Path.Combine(_map, naam);
        File.WriteAllText(pad, json, new UTF8Encoding(false));
        return pad;
    }

    /// <summary>
    /// Sequence 0 is the radix. The extra text goes before the closing brace and must start with a
    /// comma.
    /// </summary>
    private static string Radix(string extra = "") =>
        "{\"sequence\":0,\"time\":" + Tijd + ",\"location\":" + Plaats + extra + "}";

    private const string Notities =
        ""","notes":[{"title":"Gewoon","text":"platte tekst","format":"plain"},{"title":"Opmaak","text":"[b]vet[/b]","format":"bbcode-basic"}]""";

    /// <summary>
    /// With $$, single braces are literal. The extra text lands right after "version":1.
    /// </summary>
    private static string Bestand(string subjects, string extra = "") =>
        $$"""{"format":"cexf","version":1{{extra}},"subjects":[{{subjects}}]}""";

    /// <summary>
    /// Without OpslagMaker the contents go to disk under WerkWortel; GeheugenOpslag keeps them in
    /// memory.
    /// </summary>
    private Task<IBronInhoud> Lees(string pad, bool inGeheugen = false) =>
        ((IImportBron)new UitwisselLezer
        {
            WerkWortel = Path.Combine(_map, "werk"),
            OpslagMaker = inGeheugen ? () => new GeheugenOpslag() : null,
        }).LeesPaginasAsync(pad, null);

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public async Task LeestMappenPersonenAfgeleideKaartenNotitiesEnMeldingen(bool inGeheugen)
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

        using IBronInhoud inhoud = await Lees(pad, inGeheugen);

        Assert.Equal(!inGeheugen, inhoud.StaatOpSchijf);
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
        // The age "30.500000" is read as 30.5.
        Assert.Equal((BronHoroscoopSoort.SecundaireDirecties, 30.5), (progressie.Soort, progressie.Details!.DirectieWaarde));
        BronHoroscoop davison = Assert.Single(horoscopen, h => h.PersoonId == 2);
        Assert.Equal(BronHoroscoopSoort.Combine, davison.Soort);
        // The reference to subject 3000000000 resolves to its replacement id.
        Assert.Equal((new BronKaartVerwijzing(1, 0), new BronKaartVerwijzing(piet, 0)), (davison.Ouder1, davison.Ouder2));
        Assert.True(inhoud.OudersExpliciet);

        List<Melding> meldingen = inhoud.Meldingen().ToList();
        Assert.Contains(meldingen, m => m.Soort == MeldingSoort.CexfWortelSleutelOnbekend && m.Detail == "extra");
        Assert.Contains(meldingen, m => m.Soort == MeldingSoort.CexfSurrogaatVervangen && m.Detail == "1");
        Assert.Contains(meldingen, m => m.Soort == MeldingSoort.CexfVolgnummerBuitenBereik && m.Detail == "3000000000");
    }

    private async Task<(List<Melding> Meldingen, List<BronHoroscoop> Horoscopen, List<BronPersoon> Personen)> LeesAlles(string json)
    {
        using IBronInhoud inhoud = await Lees(Schrijf(json));
        return (inhoud.Meldingen().ToList(), inhoud.AlleHoroscopen().ToList(), inhoud.AllePersonen().ToList());
    }

    private static string Kaart(int volgnummer, string type, string extra = "", string tijd = Tijd) =>
        "{\"sequence\":" + volgnummer + ",\"type\":\"" + type + "\",\"time\":" + tijd + ",\"location\":" + Plaats + extra + "}";

    private static string Subject(long id, params string[] kaarten) =>
        "{\"id\":" + id + ",\"displayName\":\"S" + id + "\",\"charts\":[" + string.Join(",", kaarten) + "]}";

    /// <summary>
    /// Only a root object whose "format" is "cexf" is recognised. Keys before it, nested values and
    /// a leading BOM are allowed; an array root or invalid JSON is not.
    /// </summary>
    [Theory]
    [InlineData("""{"format":"cexf","version":1,"subjects":[]}""", true)]
    [InlineData("""{"generator":{"a":[1,2]},"format":"cexf"}""", true)]
    [InlineData("\uFEFF{\"format\":\"cexf\"}", true)]
    [InlineData("""{"format":"aaf","version":1,"subjects":[]}""", false)]
    [InlineData("""{"version":1,"subjects":[]}""", false)]
    [InlineData("""[{"format":"cexf"}]""", false)]
    [InlineData("""{"format":cexf}""", false)]
    public void HerkentAlleenEenWortelobjectMetFormatCexf(string inhoud, bool herkend)
    {
        Assert.Equal(herkend, new UitwisselLezer().Herkent(Schrijf(inhoud)));
    }

    /// <summary>
    /// Header faults and duplicate keys at any depth are read errors, not notices. The message
    /// names the key involved.
    /// </summary>
    [Theory]
    [InlineData("""{"format":"aaf","version":1,"subjects":[]}""", "format='aaf'")]
    [InlineData("""{"format":"cexf","subjects":[]}""", "version")]
    [InlineData("""{"format":"cexf","version":0,"subjects":[]}""", "version")]
    [InlineData("""{"format":"cexf","version":1}""", "subjects")]
    [InlineData("""{"format":"cexf","version":1,"folders":{},"subjects":[]}""", "folders")]
    [InlineData("""{"format":"cexf","version":1,"version":1,"subjects":[]}""", "version")]
    [InlineData("""{"format":"cexf","version":1,"subjects":[{"id":1,"id":2,"displayName":"x","charts":[]}]}""", "id")]
    [InlineData("""{"format":"cexf","version":1,"subjects":[]""", "cexf")]
    public async Task KopfoutenEnDubbeleSleutelsGevenEenLeesfout(string inhoud, string inBericht)
    {
        var fout = await Assert.ThrowsAsync<BronLeesFoutException>(() => Lees(Schrijf(inhoud)));
        Assert.Contains(inBericht, fout.Message);
    }

    [Fact]
    public async Task OngeldigeUtf8GeeftEenLeesfout()
    {
        string pad = Path.Combine(_map, "bytes.cexf");
        // 0xC3 followed by 0x28 is invalid UTF-8, because 0x28 is not a continuation byte.
        byte[] begin = Encoding.UTF8.GetBytes("{\"format\":\"cexf\",\"version\":1,\"x\":\"");
        File.WriteAllBytes(pad, [.. begin, 0xC3, 0x28, .. Encoding.UTF8.GetBytes("\",\"subjects\":[]}")]);
        var fout = await Assert.ThrowsAsync<BronLeesFoutException>(() => Lees(pad));
        Assert.Contains("UTF-8", fout.Message);
    }

    [Theory]
    [InlineData(",\"version\":2", MeldingSoort.CexfVersieNieuwer, "2")]
    [InlineData(",\"generatedAt\":\"2024-02-30T00:00:00Z\"", MeldingSoort.CexfWortelSleutelOnbekend, "generatedAt")]
    [InlineData(",\"generator\":\" \"", MeldingSoort.CexfWortelSleutelOnbekend, "generator")]
    public async Task KopregelsGevenMeldingen(string extra, MeldingSoort soort, string detail)
    {
        // Bestand already writes "version":1, so an extra version key would be a duplicate;
        // Replace collapses the two into one key with value 2.
        string json = Bestand(Subject(1, Radix()), extra).Replace("\"version\":1,\"version\":2", "\"version\":2");
        (List<Melding> meldingen, _, List<BronPersoon> personen) = await LeesAlles(json);
        Assert.Single(personen);
        Assert.Contains(meldingen, m => m.Soort == soort && m.Detail == detail);
    }

    [Fact]
    public async Task InconsistenteTijdSlaatDeKaartOfHetSubjectOver()
    {
        // 10:00 UTC plus 01:00 gives 11:00, not 12:30. A chart with this time is dropped, and a
        // radix with it drops the whole subject.
        const string fout = """{"utc":"1980-03-01T10:00:00Z","localTime":"1980-03-01T12:30:00","utcOffset":"+01:00"}""";
        string json = Bestand(string.Join(",",
            Subject(1, Radix(), Kaart(1, "solar-return", tijd: fout)),
            Subject(2, "{\"sequence\":0,\"time\":" + fout + ",\"location\":" + Plaats + "}")));
        (List<Melding> meldingen, List<BronHoroscoop> horoscopen, List<BronPersoon> personen) = await LeesAlles(json);
        Assert.Equal([1], personen.Select(p => p.Id));
        Assert.Empty(horoscopen);
        Assert.Equal(2, meldingen.Count(m => m.Soort == MeldingSoort.CexfTijdInconsistent));
    }

    /// <summary>
    /// kaartBlijft says whether subject 2's chart survives. A wrong parent count or an invalid role
    /// value drops the chart; a missing target, an unknown role, a reference without sequence, or
    /// parents on a non-derived chart only give a notice.
    /// </summary>
    [Theory]
    [InlineData("davison", """[{"subject":1,"sequence":0,"role":"parent"},{"subject":9,"sequence":0,"role":"parent"}]""", MeldingSoort.OuderKaartOnvindbaar, true)]
    [InlineData("davison", """[{"subject":1,"sequence":0,"role":"parent"},{"subject":1,"sequence":0,"role":"parent"},{"subject":1,"sequence":0,"role":"parent"}]""", MeldingSoort.CexfOudersAantalOnjuist, false)]
    [InlineData("composite", """[{"subject":1,"sequence":0,"role":"source"}]""", MeldingSoort.CexfWaardeOngeldig, false)]
    [InlineData("synastry", """[{"subject":1,"sequence":0,"role":"friend"}]""", MeldingSoort.CexfRolOnbekend, true)]
    [InlineData("synastry", """[{"subject":1,"role":"parent"}]""", MeldingSoort.CexfVerwijzingOngeldig, true)]
    [InlineData("solar-return", """[{"subject":1,"sequence":0,"role":"parent"}]""", MeldingSoort.CexfOudersNietVanToepassing, true)]
    [InlineData("solar-return", """[{"subject":9,"sequence":0,"role":"source"}]""", MeldingSoort.OuderKaartOnvindbaar, true)]
    public async Task OuderEnBronverwijzingen(string type, string ouders, MeldingSoort soort, bool kaartBlijft)
    {
        string json = Bestand(string.Join(",", Subject(1, Radix()), Subject(2, Radix(), Kaart(1, type, ",\"parents\":" + ouders))));
        (List<Melding> meldingen, List<BronHoroscoop> horoscopen, _) = await LeesAlles(json);
        Assert.Contains(meldingen, m => m.Soort == soort);
        Assert.Equal(kaartBlijft, horoscopen.Any(h => h.PersoonId == 2));
    }

    [Fact]
    public async Task KaartZonderTegenhangerWordtTransitMetDeEigenRekenwijzeInDeAanvulling()
    {
        // group-composite has no counterpart, so it becomes a transit. Its parameters move to
        // Aanvulling instead of giving separate notices.
        string json = Bestand(Subject(1, Radix(), Kaart(1, "group-composite", ",\"parameters\":{\"houses\":\"derived-from-mc\"}")));
        (List<Melding> meldingen, List<BronHoroscoop> horoscopen, _) = await LeesAlles(json);
        Assert.Equal(BronHoroscoopSoort.Transit, Assert.Single(horoscopen).Soort);
        Melding transit = Assert.Single(meldingen, m => m.Soort == MeldingSoort.CexfKaartAlsTransit);
        Assert.Equal(("group-composite", "houses: derived-from-mc"), (transit.Detail, transit.Aanvulling));
        Assert.DoesNotContain(meldingen, m => m.Soort is MeldingSoort.CexfRekenparameterNietVastgelegd or MeldingSoort.CexfEigenRekenwijzeGebruikt);
    }

    /// <summary>
    /// 2147483647 is int.MaxValue and is kept. One beyond either end of the int range gets a
    /// replacement, and parent references follow it.
    /// </summary>
    [Theory]
    [InlineData(2147483647L, false)]
    [InlineData(2147483648L, true)]
    [InlineData(-2147483649L, true)]
    public async Task GroteIdsKrijgenEenVervangerEnHoudenHunOorspronkelijkeWaarde(long id, bool vervangen)
    {
        string json = Bestand(string.Join(",", Subject(id, Radix()),
            Subject(1, Radix(), Kaart(1, "davison", ",\"parents\":[{\"subject\":" + id + ",\"sequence\":0,\"role\":\"parent\"}]"))));
        using IBronInhoud inhoud = await Lees(Schrijf(json));
        BronPersoon persoon = inhoud.AllePersonen().First();
        Assert.Equal(vervangen, persoon.Id != id);
        Assert.Equal(vervangen ? id : (long?)null, inhoud.OorspronkelijkeSubjectIds.TryGetValue(persoon.Id, out long oud) ? oud : (long?)null);
        Assert.Equal(persoon.Id, inhoud.AlleHoroscopen().Single().Ouder1!.PersoonId);
    }

    [Fact]
    public async Task DubbeleIdsEnVolgnummersWordenOvergeslagen()
    {
        // For a duplicate subject id or sequence, the later one is dropped. 9007199254740993 is
        // 2^53 + 1, and that subject is expected to be reported as unreadable.
        string json = Bestand(string.Join(",", Subject(1, Radix(), Kaart(1, "solar-return"), Kaart(1, "lunar-return")),
            Subject(1, Radix()), Subject(9007199254740993, Radix())));
        (List<Melding> meldingen, List<BronHoroscoop> horoscopen, List<BronPersoon> personen) = await LeesAlles(json);
        Assert.Equal([1], personen.Select(p => p.Id));
        Assert.Equal(BronHoroscoopSoort.Solaar, Assert.Single(horoscopen).Soort);
        Assert.Contains(meldingen, m => m.Soort == MeldingSoort.CexfSubjectIdDubbel);
        Assert.Contains(meldingen, m => m.Soort == MeldingSoort.CexfSequenceDubbel && m.Detail == "1");
        Assert.Contains(meldingen, m => m.Soort == MeldingSoort.CexfRecordOnleesbaar && m.Onderwerp == "subjects[2]");
    }

    /// <summary>
    /// The age needs six decimals, as in "30.500000". Each bad parameter drops the chart.
    /// </summary>
    [Theory]
    [InlineData("secondary-progression", "{\"age\":\"30.5\",\"direction\":\"direct\"}", MeldingSoort.CexfLeeftijdTeGrof)]
    [InlineData("secondary-progression", "{\"age\":\"-1\",\"direction\":\"direct\"}", MeldingSoort.CexfLeeftijdOngeldig)]
    [InlineData("solar-arc", "{\"age\":\"30\",\"direction\":\"sideways\"}", MeldingSoort.CexfRichtingOngeldig)]
    [InlineData("harmonic", "{}", MeldingSoort.CexfParameterOntbreekt)]
    [InlineData("ingress", "{\"point\":\"taurus\"}", MeldingSoort.CexfPuntOnbekend)]
    public async Task BepalendeParametersMoetenKloppen(string type, string parameters, MeldingSoort soort)
    {
        string json = Bestand(Subject(1, Radix(), Kaart(1, type, ",\"parameters\":" + parameters)));
        (List<Melding> meldingen, List<BronHoroscoop> horoscopen, _) = await LeesAlles(json);
        Assert.Empty(horoscopen);
        Assert.Contains(meldingen, m => m.Soort == soort);
    }
}
