/*
 * Runs the import planner's dry run on small in-memory sources and checks the planned folders,
 * persons, charts, messages and counts. Each test builds a BronInhoud from the shared fixture,
 * sometimes adding charts or persons with a with-expression. It then plans it through the Plan
 * helper with a fixed date and a per-test temporary work folder. One test also stores the same
 * source in a disk work file, checks that the disk-backed plan serialises the same as the
 * in-memory one, and checks that it removes its folder on disposal. Theory rows compare compact
 * strings built from the plan with expected strings.
 */
using System.Text.Json;
using Alrevex.Import.Astroscoop;
using Alrevex.Import.Bron;
using Alrevex.Import.Meldingen;
using Alrevex.Import.Plan;
using Alrevex.Import.Uitwissel;
using Alrevex.Import.Uurhoek;

namespace Alrevex.Import.Tests;

public class PlanTests : IDisposable
{
    /// <summary>
    /// A fixed date keeps the date-based fallback folder name stable.
    /// </summary>
    private static readonly DateOnly Vandaag = new(2026, 12, 10);
    /// <summary>
    /// xUnit creates a new instance for each test, so every test gets its own work folder, which
    /// Dispose removes with its contents.
    /// </summary>
    private readonly string _wortel = Directory.CreateTempSubdirectory("plan-").FullName;

    public void Dispose() => Directory.Delete(_wortel, true);

    /// <summary>
    /// Every fixture person gets the same coordinates, an empty middle name and the same birth
    /// place. The los flag marks a loose horary whose chart goes to a chosen questioner.
    /// </summary>
    private static BronPersoon Persoon(int id, string voornaam, string achternaam, int? map, DateTime? lokaal,
        TimeSpan? afwijking = null, KaartDetails? details = null, bool tijdOnbekend = false, bool los = false) =>
        new(id, voornaam, "", achternaam, map, lokaal, afwijking, 52.3676, 4.9041, "Amsterdam", "NL",
            TijdOnbekend: tijdOnbekend, RadixDetails: details, IsLosseUurhoek: los);

    private static readonly DateTime Geboorte = new(1980, 5, 10, 14, 30, 0);

    // Twee mappen (één beveiligd, één kind), vier personen (twee gelijk), een solaar met alleen het jaar,
    // een davison met twee ouders en een uurhoek zonder persoon.
    private static BronInhoud Bron(params BronHoroscoop[] extra) => new(
        [new BronMap(1, "Klanten", null, Beveiligd: true), new BronMap(2, "Familie", 1)],
        [
            Persoon(1, "Anna", "de Vries", 1, Geboorte, TimeSpan.FromHours(2)),
            Persoon(2, "Anna", "de Vries", 2, Geboorte, TimeSpan.FromHours(2)),
            Persoon(3, "Bert", "Jansen", 2, new DateTime(1975, 1, 1, 8, 0, 0), details: new KaartDetails(IsLmt: true)),
            Persoon(4, "Carla", "Smit", null, new DateTime(1990, 7, 15), tijdOnbekend: true),
            Persoon(5, "Wordt het wat?", "", null, new DateTime(2020, 3, 1, 10, 0, 0), TimeSpan.FromHours(1),
                new KaartDetails(Vraag: "Wordt het wat?"), los: true),
        ],
        [
            new BronHoroscoop(1, 1, "Solaar 2020", BronHoroscoopSoort.Solaar, Jaar: 2020),
            new BronHoroscoop(1, 2, "Davison", BronHoroscoopSoort.Combine, new DateTime(1978, 3, 6, 11, 0, 0),
                Ouder1: new BronKaartVerwijzing(1, 0), Ouder2: new BronKaartVerwijzing(3, 0)),
            .. extra,
        ],
        []);

    /// <summary>
    /// Person 5 is the fixture's loose horary; mapping it to a new questioner makes the planner
    /// create that person.
    /// </summary>
    private static readonly IReadOnlyDictionary<int, VragenstellerKeuze> NieuwePiet =
        new Dictionary<int, VragenstellerKeuze> { [5] = new NieuweVragensteller("Piet Puk") };

    /// <summary>
    /// The defaults are the automatic storage choice, the per-test work folder, no existing target
    /// folders, and options with the 'Vangnet' fallback folder and the new questioner for person 5.
    /// Progress is null and the cancellation token is default.
    /// </summary>
    private PlanDroogloop Plan(BronInhoud bron, ImportOpties? opties = null, IReadOnlyList<BestaandeMap>? bestaand = null,
        PlanOpslagKeuze keuze = PlanOpslagKeuze.Auto)
        => new ImportPlanner { Opslagkeuze = keuze, WerkMap = _wortel }.Droogloop(new GeheugenBronInhoud(bron),
            bestaand ?? [], opties ?? new ImportOpties(VangnetMapNaam: "Vangnet", Vragenstellers: NieuwePiet), Vandaag, null, default);

    /// <summary>
    /// Flattens the plan's pages into one list in plan order.
    /// </summary>
    private static List<GeplandePersoon> Personen(PlanDroogloop plan) => plan.Paginas().SelectMany(p => p).ToList();

    [Fact]
    public void DroogloopPlantMappenPersonenEnMeldingenGelijkInGeheugenEnOpSchijf()
    {
        // The options copy the source folder tree, use no wrapper folder, include derived charts
        // and give person 5 a new questioner.
        using var plan = new ImportPlanner().Droogloop(new GeheugenBronInhoud(Bron()), [],
            new ImportOpties(MapStructuur.BoomOvernemen, null, "Vangnet", true, NieuwePiet), Vandaag, null, default);

        // Each folder prints as name@parent index, with '*' when the source folder was protected.
        Assert.Equal("Klanten@-*,Familie@0,Vangnet@-", string.Join(",",
            plan.Mappen.Select(m => $"{m.Naam}@{m.OuderIndex?.ToString() ?? "-"}{(m.WasBeveiligd ? "*" : "")}")));
        var telling = plan.Telling;
        // The five persons are the four fixture persons with a radix plus the new questioner;
        // person 5 itself becomes only a chart. The eight charts are five radixes, the solar, the
        // davison and the horary. The year-only solar is the one computed moment.
        Assert.Equal((3, 0, 5L, 8L, 1L), (telling.AantalNieuweMappen, telling.AantalHergebruikteMappen, telling.AantalPersonen,
            telling.AantalHoroscopen, telling.AantalZelfBerekendeMomenten));
        // Keys are folder indexes. Folder 0 holds person 1, folder 1 holds persons 2 and 3, and
        // fallback folder 2 holds the person without a folder and the new questioner.
        Assert.Equal([(0, 1L), (1, 2L), (2, 2L)], telling.PersonenPerMap.OrderBy(p => p.Key).Select(p => (p.Key, p.Value)));
        Assert.Equal(
            [MeldingSoort.MapWasBeveiligd, MeldingSoort.MogelijkDubbelePersoon, MeldingSoort.MomentZelfBerekend,
                MeldingSoort.TijdOnbekend, MeldingSoort.FictieveVragenstellerAangemaakt],
            plan.Meldingen().Select(m => m.Soort));
        Assert.Equal(telling.AantalMeldingen, plan.Meldingen().Count());
        // Persons 1 and 2 share a name and birth moment in different folders, so one duplicate
        // message lists both source ids.
        Assert.Equal(("Anna de Vries", "1, 2"), plan.Meldingen().Where(m => m.Soort == MeldingSoort.MogelijkDubbelePersoon)
            .Select(m => (m.Onderwerp, m.Detail)).Single());

        var personen = Personen(plan);
        Assert.Equal(["Anna de Vries@0", "Anna de Vries@1", "Bert Jansen@1", "Carla Smit@2", "Piet Puk@2"],
            personen.Select(p => $"{p.VolledigeNaam}@{p.MapIndex}"));
        var anna = personen[0];
        // The radix UTC moment is the local 14:30 minus the +2 hour offset.
        Assert.Equal(new DateTimeOffset(1980, 5, 10, 12, 30, 0, TimeSpan.Zero), anna.Radix.MomentUtc);
        var solaar = anna.Afgeleid[0];
        Assert.True(solaar.MomentZelfBerekend);
        Assert.Equal("ZonneReturn", solaar.Soort);
        Assert.Equal(2020, solaar.MomentUtc.Year);
        // A computed solar return falls in the requested year, with the sun at the radix sun
        // longitude to four decimals.
        using (var bepaler = new MomentBepaler())
            Assert.Equal(bepaler.ZonLengte(anna.Radix.MomentUtc), bepaler.ZonLengte(solaar.MomentUtc), 4);
        Assert.Equal((new BronKaartVerwijzing(1, 0), new BronKaartVerwijzing(3, 0)), (anna.Afgeleid[1].Ouder1, anna.Afgeleid[1].Ouder2));
        var piet = personen[4];
        // The new questioner's name is split into first and last name, the time is marked unknown,
        // and the radix takes the fixed fictitious moment.
        Assert.Equal(("Piet", "Puk", true), (piet.Voornaam, piet.Achternaam, piet.IsTijdOnbekend));
        Assert.Equal(FictieveVragensteller.MomentUtc(), piet.Radix.MomentUtc);
        // The horary keeps the question as its label, gets number 1, and converts local 10:00 at
        // +1 hour to 09:00 UTC.
        Assert.Equal(("Horary", "Wordt het wat?", 1, new DateTimeOffset(2020, 3, 1, 9, 0, 0, TimeSpan.Zero)),
            Assert.Single(piet.Afgeleid) is var u ? (u.Soort, u.Label, u.Volgnummer, u.MomentUtc) : default);

        // Staat dezelfde bron op schijf (een werkbestand), dan kiest Auto de SQLite-opslag; het plan is hetzelfde.
        var werkbestand = Werkbestand.InMap(_wortel, MeldingOpslag.StandaardDrempel);
        // The work file is filled from fresh copies of the fixture and then turned into
        // disk-backed content.
        foreach (var persoon in Bron().Personen) werkbestand.VoegPersoonToe(persoon);
        foreach (var horoscoop in Bron().Horoscopen) werkbestand.VoegHoroscoopToe(horoscoop);
        using var opSchijf = werkbestand.MaakInhoud(Bron().Mappen);
        // The folder count is taken after the work file exists. So the later +1 is the disk plan's
        // own folder, and the count after disposal shows that this folder was removed.
        var werkmappen = Directory.GetDirectories(_wortel).Length;
        using var schijf = new ImportPlanner { WerkMap = _wortel }.Droogloop(opSchijf, [],
            new ImportOpties(MapStructuur.BoomOvernemen, null, "Vangnet", true, NieuwePiet), Vandaag, null, default);
        Assert.Equal(werkmappen + 1, Directory.GetDirectories(_wortel).Length);
        Assert.Equal(Json(plan.Mappen), Json(schijf.Mappen));
        Assert.Equal(Json(plan.Meldingen()), Json(schijf.Meldingen()));
        Assert.Equal(Json(plan.Telling), Json(schijf.Telling));
        // De notitie bij de fictieve radix draagt het tijdstip van het maken.
        Assert.Equal(Json(personen.Select(p => p with { Radix = p.Radix with { Notities = null } })),
            Json(Personen(schijf).Select(p => p with { Radix = p.Radix with { Notities = null } })));
        schijf.Dispose();
        Assert.Equal(werkmappen, Directory.GetDirectories(_wortel).Length);
    }

    /// <summary>
    /// JSON compares nested collections by content, while record equality would compare those
    /// collections by reference.
    /// </summary>
    private static string Json<T>(T waarde) => JsonSerializer.Serialize(waarde);

    [Theory]
    [InlineData(MapStructuur.BoomOvernemen, "", "Klanten@-:=1,Familie@0:=2,Vangnet@-:=2", "MapWasBeveiligd:Klanten")]
    [InlineData(MapStructuur.BoomOvernemen, "Klanten", "Klanten@-:7=1,Familie@0:=2,Vangnet@-:=2",
        "BestaandeMapHergebruikt:Klanten,MapWasBeveiligd:Klanten")]
    [InlineData(MapStructuur.BoomOvernemen, "Klanten,Familie dicht", "Klanten@-:7=1,Familie@0:=2,Vangnet@-:=2",
        "BestaandeMapHergebruikt:Klanten,MapWasBeveiligd:Klanten,BestaandeMapOntoegankelijk:Familie")]
    [InlineData(MapStructuur.BoomOvernemen, "Klanten dicht", "Klanten@-:=1,Familie@0:=2,Vangnet@-:=2",
        "BestaandeMapOntoegankelijk:Klanten,MapWasBeveiligd:Klanten")]
    [InlineData(MapStructuur.Plat, "", "Vangnet@-:=5", "MapWasBeveiligd:Klanten")]
    [InlineData(MapStructuur.Plat, "Klanten", "Vangnet@-:=5", "MapWasBeveiligd:Klanten")]
    [InlineData(MapStructuur.OnderEenNieuweMap, "", "Omhulsel@-:=2,Klanten@0:=1,Familie@0:=2",
        "MapWasBeveiligd:Klanten,MapPlatgeslagen:Familie")]
    [InlineData(MapStructuur.OnderEenNieuweMap, "Klanten", "Omhulsel@-:=2,Klanten@0:=1,Familie@0:=2",
        "MapWasBeveiligd:Klanten,MapPlatgeslagen:Familie")]
    public void MappenVolgenDeStructuurEnDeBestaandeMappen(MapStructuur structuur, string bestaand, string mappen, string meldingen)
    {
        var doel = new List<BestaandeMap>();
        // The encoded string builds existing target folders. 'Klanten' adds id 7 at the root,
        // spelled in lower case and accessible unless followed by 'dicht'. 'Familie' adds id 8
        // under 7 and is always inaccessible.
        if (bestaand.Contains("Klanten")) doel.Add(new BestaandeMap(7, "klanten", null, !bestaand.Contains("Klanten dicht")));
        if (bestaand.Contains("Familie")) doel.Add(new BestaandeMap(8, "Familie", 7, Toegankelijk: false));

        // The options pass 'Omhulsel' as the wrapper name, which only the OnderEenNieuweMap rows
        // use.
        using var plan = Plan(Bron(), new ImportOpties(structuur, "Omhulsel", "Vangnet", true, NieuwePiet), doel);

        // Each folder prints as name@parent index:existing id=person count. An accessible root
        // 'Klanten' is reused as id 7 despite the case difference, while an inaccessible match is
        // recreated and reported. Plat puts all five persons in the fallback folder.
        // OnderEenNieuweMap hangs both source folders under the wrapper, reports the nested one as
        // flattened and reuses nothing.
        Assert.Equal(mappen, string.Join(",", plan.Mappen.Select(m =>
            $"{m.Naam}@{m.OuderIndex?.ToString() ?? "-"}:{m.BestaandeId}={plan.Telling.PersonenPerMap.GetValueOrDefault(m.Index)}")));
        Assert.Equal(meldingen, string.Join(",", plan.Meldingen()
            .Where(m => m.Soort is MeldingSoort.MapWasBeveiligd or MeldingSoort.MapPlatgeslagen
                or MeldingSoort.BestaandeMapHergebruikt or MeldingSoort.BestaandeMapOntoegankelijk)
            .Select(m => $"{m.Soort}:{m.Onderwerp}")));
        // The reuse count must equal the number of folders with an existing id, and the per-folder
        // counts must match the planned persons grouped by folder.
        Assert.Equal(plan.Mappen.Count(m => m.BestaandeId is not null), plan.Telling.AantalHergebruikteMappen);
        Assert.Equal(Personen(plan).GroupBy(p => p.MapIndex).OrderBy(g => g.Key).Select(g => (g.Key, (long)g.Count())),
            plan.Telling.PersonenPerMap.OrderBy(p => p.Key).Select(p => (p.Key, p.Value)));
    }

    [Fact]
    public void ZonderMapKrijgtDeVangnetmapDeDatumnaamEnPincodesGaanAlleenOpDeGekozenMappen()
    {
        // A whitespace-only fallback name is replaced by a name built from the fixed date.
        using var plan = Plan(Bron(), new ImportOpties(VangnetMapNaam: " ", Vragenstellers: NieuwePiet));
        Assert.Equal("Import-import 2026-12-10", plan.Mappen[2].Naam);

        // Pins are keyed by folder index, so only folder 0 gets one.
        plan.ZetNieuwePincodes(new Dictionary<int, string> { [0] = "1234" });
        Assert.Equal(["1234", null, null], plan.Mappen.Select(m => m.NieuwePincode));
        // An empty map changes nothing, so the earlier pin stays.
        plan.ZetNieuwePincodes(new Dictionary<int, string>());
        Assert.Equal("1234", plan.Mappen[0].NieuwePincode);
    }

    // Zonder zone krijgt de radix die van haar coördinaten (Amsterdam): de afwijking uit de bron blijft gelden en wordt
    // getoetst; zonder afwijking geldt de lokale tijd in die zone. Een kaart op plaatselijke middelbare tijd blijft zonder zone.
    [Theory]
    [InlineData(null, null, "1980-05-10 14:30", "1980-05-10 12:30", "Europe/Amsterdam", null)]
    [InlineData(2d, null, "1980-05-10 14:30", "1980-05-10 12:30", "Europe/Amsterdam", null)]
    [InlineData(2d, null, "1980-01-10 14:30", "1980-01-10 12:30", "Europe/Amsterdam", "Europe/Amsterdam +01:00 ≠ +02:00")]
    [InlineData(null, "Europe/Amsterdam", "1980-01-10 14:30", "1980-01-10 13:30", "Europe/Amsterdam", null)]
    [InlineData(null, "LMT", "1980-05-10 14:30", "1980-05-10 14:10:23", "", null)]
    public void HetRadixmomentKomtUitAfwijkingTijdzoneOfLengtegraad(double? uren, string? zone, string lokaal, string utc,
        string tijdzoneId, string? wijktAf)
    {
        // All rows use the fixture coordinates. Without an offset or zone, summer 14:30 is read at
        // +2, giving 12:30 UTC. A +2 offset in winter is kept, but the zone's +1 is reported as
        // differing. A given zone in winter gives 13:30. LMT subtracts 4.9041 × 4 = 19.6164
        // minutes, about 19:37, giving 14:10:23, and no zone is assigned.
        var details = zone == "LMT" ? new KaartDetails(IsLmt: true) : new KaartDetails(TijdzoneId: zone);
        var bron = new BronInhoud([], [Persoon(1, "A", "B", null, DateTime.Parse(lokaal),
            uren is null ? null : TimeSpan.FromHours(uren.Value), details)], [], []);

        using var plan = Plan(bron);

        Assert.Equal((DateTimeOffset.Parse(utc + "Z"), tijdzoneId), (Personen(plan)[0].Radix.MomentUtc, Personen(plan)[0].Radix.TijdzoneId));
        // Only a TijdzoneWijktAf message is compared; when there is none, the result is null.
        Assert.Equal(wijktAf, plan.Meldingen().SingleOrDefault(m => m.Soort == MeldingSoort.TijdzoneWijktAf)?.Detail);
    }

    [Theory]
    [InlineData(BronHoroscoopSoort.Ingres, 2021, 1, null, "90", true)]
    [InlineData(BronHoroscoopSoort.Solaar, 1999, null, null, "radix", true)]
    [InlineData(BronHoroscoopSoort.Harmonisch, null, null, null, "=radix", false)]
    [InlineData(BronHoroscoopSoort.Lunaar, null, null, "2001-02-03 04:05", "2001-02-03 02:05", false)]
    [InlineData(BronHoroscoopSoort.Lunaar, 2001, null, null, null, false)]
    public void AfgeleideMomentenKomenUitDeBronOfWordenBerekend(BronHoroscoopSoort soort, int? jaar, int? punt, string? lokaal,
        string? verwacht, bool berekend)
    {
        // The extra chart goes to person 2 with number 1; only the harmonic row gets harmonic 5.
        var bron = Bron(new BronHoroscoop(2, 1, "Kaart", soort, lokaal is null ? null : DateTime.Parse(lokaal), jaar, punt,
            soort == BronHoroscoopSoort.Harmonisch ? 5 : null));

        using var plan = Plan(bron);
        // Index 1 in plan order is person 2.
        var anna2 = Personen(plan)[1];

        var meldingen = plan.Meldingen().Where(m => m.Onderwerp == "Kaart").Select(m => m.Soort).ToList();
        // A lunar with only a year cannot be placed. It is skipped with a message, and the chart
        // count stays at the fixture's eight.
        if (verwacht is null)
        {
            Assert.Empty(anna2.Afgeleid);
            Assert.Equal([MeldingSoort.HoroscoopOvergeslagen], meldingen);
            Assert.Equal(8, plan.Telling.AantalHoroscopen);
            return;
        }

        var kaart = Assert.Single(anna2.Afgeleid);
        Assert.Equal(berekend, kaart.MomentZelfBerekend);
        Assert.Equal(berekend ? new[] { MeldingSoort.MomentZelfBerekend } : [], meldingen);
        // The fixture's year-only solar already gives one computed moment, so a computed row makes
        // two.
        Assert.Equal(berekend ? 2 : 1, plan.Telling.AantalZelfBerekendeMomenten);
        using var bepaler = new MomentBepaler();
        switch (verwacht)
        {
            // Season point 1 is computed as the moment in the given year when the sun reaches 90
            // degrees.
            case "90":
                Assert.Equal(90, bepaler.ZonLengte(kaart.MomentUtc), 4);
                Assert.Equal(new DateOnly(2021, 6, 21), DateOnly.FromDateTime(kaart.MomentUtc.UtcDateTime));
                break;
            case "radix":
                Assert.Equal(bepaler.ZonLengte(anna2.Radix.MomentUtc), bepaler.ZonLengte(kaart.MomentUtc), 4);
                Assert.Equal(1999, kaart.MomentUtc.Year);
                break;
            // A harmonic without its own moment takes the radix moment and carries its number as
            // DirectieWaarde.
            case "=radix":
                Assert.Equal(anna2.Radix.MomentUtc, kaart.MomentUtc);
                Assert.Equal(5, kaart.DirectieWaarde);
                break;
            // A moment from the source is local time, made UTC with the person's +2 hours, so
            // 04:05 becomes 02:05.
            default:
                Assert.Equal(DateTimeOffset.Parse(verwacht + "Z"), kaart.MomentUtc);
                break;
        }
    }

    [Fact]
    public void OuderkaartenZonderGeplandeOuderGaanMeeZonderKoppelingEnAfgeleideAlleenMetDeOptie()
    {
        // Carla's davison verwijst naar een persoon zonder radix en naar een kaart die niet bestaat.
        var bron = Bron(
            new BronHoroscoop(4, 1, "Davison Carla", BronHoroscoopSoort.Combine, new DateTime(1985, 1, 1),
                Ouder1: new BronKaartVerwijzing(4, 0), Ouder2: new BronKaartVerwijzing(1, 9)),
            new BronHoroscoop(4, 2, "Uurhoek Carla", BronHoroscoopSoort.Uurhoek, new DateTime(2010, 1, 1)));
        // Person 6 has a folder but no birth moment, so it gets no radix and is left out of the
        // plan.
        bron = bron with { Personen = [.. bron.Personen, Persoon(6, "Zonder", "Radix", 1, null)] };

        using var plan = Plan(bron);
        var carla = Personen(plan).Single(p => p.BronId == 4);
        // Both parent links of the added davison are dropped, but the chart itself is kept. Only
        // the reference to chart 9 of person 1 is reported as not found, as '1/9'.
        Assert.Equal(["Davison Carla:-", "Uurhoek Carla:-"], carla.Afgeleid.Select(k => $"{k.Label}:{k.Ouder1?.ToString() ?? k.Ouder2?.ToString() ?? "-"}"));
        Assert.Equal(["Davison Carla:1/9"], plan.Meldingen().Where(m => m.Soort == MeldingSoort.OuderKaartOnvindbaar)
            .Select(m => $"{m.Onderwerp}:{m.Detail}"));
        // The person without a radix has no derived charts, so the lost-chart message reports 0.
        Assert.Equal("0", plan.Meldingen().Single(m => m.Soort == MeldingSoort.AfgeleideVerlorenBijOntbrekendeRadix && m.BronPersoonId == 6).Detail);
        // Ten charts are the fixture's eight plus the two added for person 4.
        Assert.Equal(10, plan.Telling.AantalHoroscopen);
        Assert.DoesNotContain(Personen(plan), p => p.BronId == 6);

        // Without derived charts only horaries remain: the added horary of person 4, and person
        // 5's question at the new questioner. Nothing is computed and no parent is looked up.
        using var zonder = Plan(bron, new ImportOpties(NeemAfgeleideHoroscopenMee: false, Vragenstellers: NieuwePiet));
        Assert.Equal(["", "", "", "Uurhoek Carla", "Wordt het wat?"],
            Personen(zonder).Select(p => string.Join(",", p.Afgeleid.Select(k => k.Label))));
        Assert.Equal(0, zonder.Telling.AantalZelfBerekendeMomenten);
        Assert.DoesNotContain(zonder.Meldingen(), m => m.Soort == MeldingSoort.OuderKaartOnvindbaar);
    }

    [Theory]
    [InlineData("geen", "UurhoekZonderVragensteller", "", 0)]
    [InlineData("overslaan", "UurhoekOvergeslagen", "", 0)]
    [InlineData("bestaand", "", "bestaand", 1)]
    [InlineData("import", "", "Bert Jansen", 1)]
    [InlineData("import-onbekend", "VragenstellerNietBeschikbaar", "", 0)]
    [InlineData("nieuw", "FictieveVragenstellerAangemaakt", "Piet Puk", 2)]
    public void UurhoekenGaanNaarDeGekozenVragensteller(string keuze, string melding, string bij, int extra)
    {
        // Null means no choice for person 5. 42 is an existing target person, 3 a fixture person,
        // and 99 an id that is not in the source.
        VragenstellerKeuze? gekozen = keuze switch
        {
            "overslaan" => new UurhoekOverslaan(),
            "bestaand" => new BestaandeVragensteller(42, "Oud Lid"),
            "import" => new VragenstellerUitImport(3),
            "import-onbekend" => new VragenstellerUitImport(99),
            "nieuw" => new NieuweVragensteller("Piet Puk"),
            _ => null,
        };
        var keuzes = gekozen is null ? null : new Dictionary<int, VragenstellerKeuze> { [5] = gekozen };

        using var plan = Plan(Bron(), new ImportOpties(Vragenstellers: keuzes));

        // Six charts are four radixes plus the solar and the davison. A horary placed at an
        // existing or imported person adds one, and a new questioner adds a radix and the horary.
        Assert.Equal(6 + extra, plan.Telling.AantalHoroscopen);
        // The range filter relies on the questioner-related message kinds lying between these two
        // enum values.
        Assert.Equal(melding, string.Join(",", plan.Meldingen().Where(m => m.Soort >= MeldingSoort.UurhoekZonderVragensteller
            && m.Soort <= MeldingSoort.UurhoekAlAanwezigOvergeslagen).Select(m => m.Soort)));
        var personen = Personen(plan);
        var uurhoek = personen.SelectMany(p => p.Afgeleid.Select(k => (p.VolledigeNaam, k)))
            .Where(x => x.k.Soort == "Horary").ToList();
        // A horary for an existing target person is listed apart from the planned persons, with
        // that person's id and name.
        var bijBestaande = plan.UurhoekenBijBestaandePersonen().ToList();
        if (bij == "bestaand")
            Assert.Equal((42, "Oud Lid", "Wordt het wat?"), Assert.Single(bijBestaande) is var b ? (b.PersoonId, b.PersoonNaam, b.Kaart.Label) : default);
        else
            Assert.Empty(bijBestaande);
        Assert.Equal(bij is "" or "bestaand" ? [] : new[] { bij }, uurhoek.Select(x => x.VolledigeNaam));
        // Person 3 has no other derived chart, so the horary gets number 1.
        if (bij == "Bert Jansen") Assert.Equal(1, uurhoek[0].k.Volgnummer);
    }

    [Fact]
    public void EenNieuweVragenstellerKomtPerMapEnAchterDeKaartenVanEenPersoon()
    {
        var bron = Bron();
        // Person 7 is a loose horary in folder 1 and person 8 is one without a folder.
        bron = bron with
        {
            Personen = [.. bron.Personen, Persoon(7, "Nog een", "", 1, new DateTime(2021, 1, 1), los: true),
                Persoon(8, "Derde", "", null, new DateTime(2022, 1, 1), los: true)],
        };
        var keuzes = new Dictionary<int, VragenstellerKeuze>
        {
            [5] = new NieuweVragensteller("Piet Puk"),
            [7] = new NieuweVragensteller("Piet Puk"),
            [8] = new VragenstellerUitImport(1),
        };

        // Storage is set to disk instead of the automatic choice.
        using var plan = Plan(bron, new ImportOpties(VangnetMapNaam: "Vangnet", Vragenstellers: keuzes), keuze: PlanOpslagKeuze.Schijf);

        var personen = Personen(plan);
        // Equal new questioner names still give one person per folder. Fallback folder 2 serves
        // person 5 and folder 0 serves person 7, in that order after the four fixture persons.
        Assert.Equal(["Piet Puk@2", "Piet Puk@0"], personen.Skip(4).Select(p => $"{p.VolledigeNaam}@{p.MapIndex}"));
        // Each creation is reported with detail 1. A further message with detail 2 reports that
        // the same name is used in more than one folder.
        Assert.Equal(["Piet Puk:1", "Piet Puk:1", "Piet Puk:2"], plan.Meldingen()
            .Where(m => m.Soort is MeldingSoort.FictieveVragenstellerAangemaakt or MeldingSoort.VragenstellerInMeerdereMappen)
            .Select(m => $"{m.Onderwerp}:{m.Detail}"));
        // Anna heeft kaarten 1 en 2; de toegekende uurhoek wordt nummer 3.
        Assert.Equal([1, 2, 3], personen[0].Afgeleid.Select(k => k.Volgnummer));
    }
}
