/*
 * Builds an import plan in a dry run without writing to the target, then replays it page by page.
 * Droogloop works in a fixed order. It plans the folders, records the possible duplicates, plans
 * each person's radix and derived charts, drops parent links that point outside the plan, routes
 * loose horaries to their questioner, and adds the fictitious questioners. All of this goes into a
 * plan store picked at the start, and the counts go into the returned PlanDroogloop. SchrijfPas
 * recomputes the charts from the same source and uses the store only to decide what is kept, which
 * parent links fall away and where assigned horaries go. Both passes must filter and order the
 * charts the same way, because parent-chart indexes are matched by position.
 */
using System.Globalization;
using Alrevex.Import.Astroscoop;
using Alrevex.Import.Bron;
using Alrevex.Import.Doel;
using Alrevex.Import.Meldingen;
using Alrevex.Import.Teksten;
using Alrevex.Import.Uitwissel;
using Alrevex.Import.Uurhoek;
using NodaTime;

namespace Alrevex.Import.Plan;

/// <summary>
/// Plant een import zonder iets te schrijven: de mappen tegen de bestaande mappen van het doel, de personen met hun
/// horoscopen, de ouderkaarten, de mogelijke dubbelen en de uurhoeken met hun vragenstellers.
/// <see cref="SchrijfPas"/> levert daarna de geplande personen per pagina, voor het voorbeeld en voor het schrijven.
/// </summary>
public sealed class ImportPlanner
{
    /// <summary>Het aantal personen per pagina van <see cref="SchrijfPas"/>.</summary>
    public const int PaginaGrootte = BronInhoudExtensies.StandaardPagina;

    /// <summary>
    /// One zone resolver is shared by every call of MetZone, in both passes.
    /// </summary>
    private static readonly TijdzoneBepaler Tijdzones = new();

    /// <summary>Waar het plan bewaard wordt; bij Auto op schijf als de bron ook op schijf staat.</summary>
    public PlanOpslagKeuze Opslagkeuze { get; init; } = PlanOpslagKeuze.Auto;

    /// <summary>De wortel van de werkmap voor een plan op schijf; zonder opgave die van het doel.</summary>
    internal string? WerkMap { get; init; }

    public PlanDroogloop Droogloop(IBronInhoud inhoud, IReadOnlyList<BestaandeMap> bestaandeMappen, ImportOpties opties,
        DateOnly vandaag, IProgress<ImportVoortgang>? voortgang, CancellationToken ct)
    {
        // Null checks run before any store or work folder is created, so a bad argument leaves
        // nothing to clean up.
        ArgumentNullException.ThrowIfNull(inhoud);
        ArgumentNullException.ThrowIfNull(bestaandeMappen);
        ArgumentNullException.ThrowIfNull(opties);

        var mappenMeldingen = new List<Melding>();
        // The folder planner adds its messages to mappenMeldingen, not to the plan store. The list
        // goes into the plan separately at the end.
        var mappen = new MappenPlanner(inhoud.Mappen, bestaandeMappen, opties, vandaag, mappenMeldingen);

        // The store goes on disk when that is chosen explicitly, or under Auto when the source
        // itself is on disk. Every other case uses the in-memory store.
        var schijf = Opslagkeuze == PlanOpslagKeuze.Schijf || (Opslagkeuze == PlanOpslagKeuze.Auto && inhoud.StaatOpSchijf);
        // Without an explicit WerkMap, the target's own work folder root is used.
        IPlanOpslag opslag = schijf ? SqlitePlanOpslag.Maak(WerkMap ?? AlrevexDoel.WerkMap()) : new GeheugenPlanOpslag();
        try
        {
            using var bepaler = new MomentBepaler();
            // Holds the BronIds of source persons that receive horaries through
            // VragenstellerUitImport. SchrijfPas reads it to know whom to append horaries to.
            var doelen = new HashSet<int>();
            // Counts planned persons per folder index, including the fictitious questioners added
            // later.
            var perMap = new Dictionary<int, long>();
            // horoscopen counts every planned chart: each radix, each kept derived chart, each
            // routed horary and each fictitious questioner's radix. berekend counts the charts
            // whose moment was calculated.
            long personen = 0, horoscopen = 0, berekend = 0;

            // De mogelijke dubbelen, in de volgorde van hun eerste plaats.
            foreach (var dubbel in inhoud.MogelijkeDubbelen())
            {
                // Duplicates are stored with their first place as explicit order value, so the
                // messages sort by where the duplicate first appears and not by arrival.
                ct.ThrowIfCancellationRequested();
                opslag.VoegMelding(PlanStroom.Dubbel, new Melding(MeldingSoort.MogelijkDubbelePersoon, dubbel.Naam, dubbel.Ids,
                    Aanvulling: dubbel.Meer > 0 ? dubbel.Meer.ToString(CultureInfo.InvariantCulture) : null), dubbel.EerstePlaats);
            }

            // De personen met hun radix en afgeleide horoscopen.
            long gedaan = 0;
            // gedaan counts every entry on the page, loose horaries included, so progress can be
            // measured against AantalPersonen.
            foreach (var (_, blok) in inhoud.PersonenPaginas())
            {
                foreach (var persoon in blok)
                {
                    ct.ThrowIfCancellationRequested();
                    gedaan++;
                    // Loose horaries are only counted here. They are planned in the horary section
                    // below.
                    if (persoon.IsLosseUurhoek) continue;

                    // Messages from this section go to the person stream.
                    var meld = (Melding m) => opslag.VoegMelding(PlanStroom.Persoon, m);
                    // Charts are sorted by volgnummer. SchrijfPas sorts the same way, which keeps
                    // the parent-chart indexes assigned here in step with the ones counted there.
                    var kaarten = inhoud.HoroscopenVan(persoon.Id).OrderBy(h => h.Volgnummer).ToList();
                    var radix = Radix(persoon, meld);
                    // Without a radix nothing of this person is planned. The message carries how
                    // many charts were lost with it.
                    if (radix is null)
                    {
                        meld(new Melding(MeldingSoort.AfgeleideVerlorenBijOntbrekendeRadix, persoon.VolledigeNaam,
                            kaarten.Count.ToString(CultureInfo.InvariantCulture), persoon.Id));
                        // Such a person is not stored, so IsGepland is false for all of their
                        // charts, and parent links to them are dropped further down.
                        continue;
                    }

                    // The radix is always planned, so its volgnummer opens the list.
                    var volgnummers = new List<int> { BronKaartVerwijzing.RadixVolgnummer };
                    // Tracks the highest volgnummer among the radix and the kept charts without
                    // parents. Parent charts are stored with their own volgnummer, and the store
                    // combines both when horaries must be appended.
                    int? grootste = BronKaartVerwijzing.RadixVolgnummer;
                    var ouderKaarten = new List<OuderKaartInvoer>();
                    foreach (var bron in kaarten)
                    {
                        // Charts that the options exclude are left out silently.
                        if (!NeemtMee(bron, opties)) continue;
                        var kaart = Kaart(bron, persoon, radix, inhoud.OudersExpliciet, bepaler, meld);
                        // Kaart has already sent a message for a chart it could not place.
                        if (kaart is null) continue;

                        volgnummers.Add(bron.Volgnummer);
                        horoscopen++;
                        if (kaart.MomentZelfBerekend) berekend++;
                        // The index is the position among this person's kept parent charts,
                        // counting from 0. SchrijfPas recreates it by counting in the same order.
                        if (HeeftOuders(bron))
                            ouderKaarten.Add(new OuderKaartInvoer(ouderKaarten.Count, bron.Volgnummer, bron.Label,
                                bron.Ouder1!, bron.Ouder2!, kaart.MomentZelfBerekend));
                        else
                            grootste = Math.Max(grootste.Value, bron.Volgnummer);
                    }

                    // The store records which volgnummers are planned. Later lookups depend on
                    // this: parent checks, SchrijfPas and questioner checks.
                    opslag.VoegGeplandePersoonToe(persoon.Id, persoon.VolledigeNaam, volgnummers, grootste, ouderKaarten);
                    // IndexVoor may create the fallback folder here when the person's folder is
                    // unknown.
                    var mapIndex = mappen.IndexVoor(persoon.MapId);
                    perMap[mapIndex] = perMap.GetValueOrDefault(mapIndex) + 1;
                    personen++;
                    // This increment counts the radix itself.
                    horoscopen++;
                }

                // Progress is reported once per page, not per person.
                voortgang?.Report(new ImportVoortgang(ImportFase.Droogloop, VoortgangEenheid.Personen, gedaan, inhoud.AantalPersonen));
            }

            // Ouderkaarten waarvan een ouder niet in het plan zit, gaan mee zonder die koppeling.
            foreach (var ouderKaart in opslag.OuderKaarten().ToList())
            {
                ct.ThrowIfCancellationRequested();
                // Only the first missing parent is named in the message. For example, if both
                // parents are missing, only Ouder1 is reported.
                var ontbrekend = new[] { ouderKaart.Kaart.Ouder1, ouderKaart.Kaart.Ouder2 }
                    .FirstOrDefault(o => !opslag.IsGepland(o.PersoonId, o.Volgnummer));
                // Both parent charts are planned, so the link stays.
                if (ontbrekend is null) continue;

                // The mark is keyed by the person's plan order and the parent-chart index.
                // SchrijfPas then writes the chart without parents.
                opslag.MarkeerOngeldig(ouderKaart.Volgorde, ouderKaart.Kaart.Index);
                opslag.VoegMelding(PlanStroom.Valideer, new Melding(MeldingSoort.OuderKaartOnvindbaar, ouderKaart.Kaart.Label,
                    ontbrekend.PersoonId + "/" + ontbrekend.Volgnummer, ouderKaart.BronId));
            }

            // De losse uurhoeken naar de gekozen vragensteller.
            var nieuwe = new Dictionary<(string Naam, int MapIndex), (int BronId, int Sleutel, int Aantal)>();
            // The total comes from a separate count because horary progress is reported against
            // it. It is not measured against AantalPersonen.
            long totaalUurhoeken = inhoud.TelLosseUurhoeken(), uurhoeken = 0;
            foreach (var (_, blok) in inhoud.LosseUurhoekPaginas())
            {
                foreach (var uurhoek in blok)
                {
                    // uurhoeken counts every loose horary, including those skipped for lack of
                    // data or a questioner.
                    ct.ThrowIfCancellationRequested();
                    uurhoeken++;
                    var meld = (Melding m) => opslag.VoegMelding(PlanStroom.Uurhoek, m);
                    // Uurhoekkaart has already reported a horary that lacks time or coordinates.
                    var kaart = Uurhoekkaart(uurhoek, meld);
                    if (kaart is null) continue;

                    // The choice is looked up by the horary's own Id. No options and no entry both
                    // lead to the null case.
                    switch (opties.Vragenstellers?.GetValueOrDefault(uurhoek.Id))
                    {
                        case null:
                            meld(new Melding(MeldingSoort.UurhoekZonderVragensteller, kaart.Label, null, uurhoek.Id));
                            break;
                        case UurhoekOverslaan:
                            meld(new Melding(MeldingSoort.UurhoekOvergeslagen, kaart.Label, null, uurhoek.Id));
                            break;
                        case BestaandeVragensteller bestaand:
                            opslag.VoegBijBestaandeToe(new GeplandeUurhoekBijBestaande(bestaand.PersoonId, bestaand.Naam, kaart));
                            horoscopen++;
                            break;
                        // A questioner from the import is only used when that person's radix is
                        // planned. Otherwise the next case reports the questioner as unavailable.
                        case VragenstellerUitImport uitImport when opslag.IsGepland(uitImport.BronId, BronKaartVerwijzing.RadixVolgnummer):
                            opslag.VoegToewijzingToe(uitImport.BronId, kaart);
                            doelen.Add(uitImport.BronId);
                            horoscopen++;
                            break;
                        case VragenstellerUitImport:
                            meld(new Melding(MeldingSoort.VragenstellerNietBeschikbaar, kaart.Label, null, uurhoek.Id));
                            break;
                        case NieuweVragensteller nieuw:
                            // A new questioner is identified by name together with folder index.
                            // The same name in two folders becomes two persons.
                            var sleutel = (nieuw.Naam, mappen.IndexVoor(uurhoek.MapId));
                            // The first horary for a key supplies the BronId and takes the next
                            // key number. For example, "A" in folder 1 first gets key 0 with count
                            // 1. A second "A" in folder 1 keeps key 0 and gets count 2, and "A" in
                            // folder 2 gets key 1.
                            var huidig = nieuwe.TryGetValue(sleutel, out var n) ? n : (BronId: uurhoek.Id, Sleutel: nieuwe.Count, Aantal: 0);
                            nieuwe[sleutel] = huidig with { Aantal = huidig.Aantal + 1 };
                            // The chart is stored under the key number. SchrijfPas gives it its
                            // volgnummer.
                            opslag.VoegNieuweKaartToe(huidig.Sleutel, kaart);
                            horoscopen++;
                            break;
                    }
                }

                // This is reported per page, like the persons.
                voortgang?.Report(new ImportVoortgang(ImportFase.Toekennen, VoortgangEenheid.Personen, uurhoeken, totaalUurhoeken));
            }

            var nieuwePersonen = new List<NieuwePersoonPlan>();
            // Sorting by key number makes the order of the new persons equal to the order in which
            // they were first seen.
            foreach (var ((naam, mapIndex), (bronId, sleutel, aantal)) in nieuwe.OrderBy(p => p.Value.Sleutel))
            {
                nieuwePersonen.Add(new NieuwePersoonPlan(bronId, naam, mapIndex, sleutel));
                opslag.VoegMelding(PlanStroom.Uurhoek, new Melding(MeldingSoort.FictieveVragenstellerAangemaakt, naam,
                    aantal.ToString(CultureInfo.InvariantCulture)));
                perMap[mapIndex] = perMap.GetValueOrDefault(mapIndex) + 1;
                personen++;
                // This counts the fictitious questioner's radix.
                horoscopen++;
            }

            // A name that got keys in more than one folder is reported once with the number of
            // folders.
            foreach (var groep in nieuwe.Keys.GroupBy(k => k.Naam).Where(g => g.Count() > 1))
                opslag.VoegMelding(PlanStroom.Uurhoek, new Melding(MeldingSoort.VragenstellerInMeerdereMappen, groep.Key,
                    groep.Count().ToString(CultureInfo.InvariantCulture)));

            // The folder list and the fallback index are read only after every IndexVoor call,
            // because a call can still add the fallback folder.
            var plan = new PlanDroogloop(this, inhoud, opties, mappen.Mappen, mappen.MapNaarIndex, mappen.VangnetIndex,
                mappenMeldingen, opslag, doelen, nieuwePersonen) { Nu = DateTimeOffset.UtcNow };
            // The counts are set after the plan exists, because the message total is taken from
            // the plan itself.
            plan.ZetTelling(new PlanTelling(
                mappen.Mappen.Count(m => m.IsNieuw),
                mappen.Mappen.Count(m => !m.IsNieuw),
                personen,
                horoscopen,
                berekend,
                plan.Meldingen().LongCount(),
                perMap));
            // On success the store is owned by the returned plan and is not disposed here.
            return plan;
        }
        catch
        {
            // On any failure, including cancellation, the store is disposed before the exception
            // goes on.
            opslag.Dispose();
            throw;
        }
    }

    /// <summary>
    /// De geplande personen per pagina: eerst de personen uit de bron, dan de nieuwe vragenstellers. Dezelfde stap
    /// dient het voorbeeld en het schrijven.
    /// </summary>
    public IEnumerable<IReadOnlyList<GeplandePersoon>> SchrijfPas(PlanDroogloop plan, CancellationToken ct)
    {
        // In an iterator this check runs only when enumeration starts, not at the call.
        ArgumentNullException.ThrowIfNull(plan);

        var opslag = plan.Opslag;
        var pagina = new List<GeplandePersoon>(PaginaGrootte);
        // The moment calculator lives until enumeration ends or the enumerator is disposed.
        using var bepaler = new MomentBepaler();
        // Every message was already recorded in the dry run, so the recomputation is silent.
        var geenMelding = (Melding _) => { };

        // The source is read again in pages of PaginaGrootte.
        foreach (var (_, blok) in plan.Inhoud.PersonenPaginas(PaginaGrootte))
        {
            foreach (var persoon in blok)
            {
                ct.ThrowIfCancellationRequested();
                // Only persons with a stored plan order are written. If an Id occurs more than
                // once in the source, the order of its first planning is used.
                if (persoon.IsLosseUurhoek || opslag.EerstGeplandeVolgorde(persoon.Id) is not { } volgorde) continue;

                // A planned person had a radix in the dry run, and the same data gives it again
                // here.
                var radix = Radix(persoon, geenMelding)!;
                var afgeleid = new List<GeplandeHoroscoop>();
                var ouderIndex = 0;
                foreach (var bron in plan.Inhoud.HoroscopenVan(persoon.Id).OrderBy(h => h.Volgnummer))
                {
                    // The radix is passed separately, and charts that were not planned are
                    // skipped.
                    if (bron.Volgnummer == BronKaartVerwijzing.RadixVolgnummer || !opslag.IsGepland(persoon.Id, bron.Volgnummer)) continue;
                    // The index only advances for charts with parents, through the short circuit,
                    // so it gives the same positions as the dry run.
                    var zonderOuders = HeeftOuders(bron) && opslag.IsOngeldig(volgorde, ouderIndex++);
                    var kaart = Kaart(bron, persoon, radix, plan.Inhoud.OudersExpliciet, bepaler, geenMelding);
                    // An invalid parent chart is still written, but without parents and without
                    // the explicit flag.
                    if (kaart is not null) afgeleid.Add(zonderOuders ? kaart with { Ouder1 = null, Ouder2 = null, OudersExpliciet = false } : kaart);
                }

                // Uurhoeken die aan deze persoon zijn toegekend, komen achter zijn hoogste volgnummer.
                if (plan.Doelen.Contains(persoon.Id))
                {
                    // The store combines the highest volgnummer without parents with the highest
                    // one among the still valid parent charts. For example, a maximum of 4 and two
                    // assigned horaries gives them 5 and 6.
                    var volgnummer = opslag.GrootsteVolgnummerVanEerste(persoon.Id) ?? 0;
                    afgeleid.AddRange(opslag.Toewijzingen(persoon.Id).Select(k => k with { Volgnummer = ++volgnummer }));
                }

                pagina.Add(new GeplandePersoon(persoon.Id, persoon.Voornaam, persoon.Tussenvoegsels, persoon.Achternaam,
                    persoon.Notities, persoon.MapId is { } id && plan.MapNaarIndex.TryGetValue(id, out var map) ? map : plan.VangnetIndex,
                    persoon.TijdOnbekend, radix, afgeleid));
                // A full page is yielded, then replaced by a new list, so a page already handed
                // out is not changed afterwards.
                if (pagina.Count == PaginaGrootte)
                {
                    yield return pagina;
                    pagina = new List<GeplandePersoon>(PaginaGrootte);
                }
            }
        }

        // Without texts in the options, the Dutch texts are used for the fictitious radix note.
        var teksten = plan.Opties.Teksten ?? new TekstenNl();
        foreach (var nieuw in plan.NieuwePersonen)
        {
            ct.ThrowIfCancellationRequested();
            var (voornaam, achternaam) = FictieveVragensteller.SplitsNaam(nieuw.Naam);
            var radix = FictieveVragensteller.MaakRadix(teksten.FictieveVragenstellerNotitieTitel, teksten.FictieveVragenstellerNotitie);
            // The new person's charts are numbered from 1 in the order they were stored.
            var kaarten = opslag.NieuweKaarten(nieuw.SleutelNummer).Select((k, i) => k with { Volgnummer = i + 1 }).ToList();
            // A fictitious questioner has no middle name or notes, and is marked as time unknown.
            pagina.Add(new GeplandePersoon(nieuw.BronId, voornaam, null, achternaam, null, nieuw.MapIndex, true, radix, kaarten));
            if (pagina.Count == PaginaGrootte)
            {
                yield return pagina;
                pagina = new List<GeplandePersoon>(PaginaGrootte);
            }
        }

        // The last page can be smaller than PaginaGrootte.
        if (pagina.Count > 0) yield return pagina;
    }

    // Zonder afgeleide horoscopen gaan alleen de uurhoeken van een persoon mee.
    private static bool NeemtMee(BronHoroscoop kaart, ImportOpties opties)
        => opties.NeemAfgeleideHoroscopenMee || kaart.Soort == BronHoroscoopSoort.Uurhoek;

    /// <summary>
    /// Both parents must be present. A chart with only one parent counts as a chart without
    /// parents.
    /// </summary>
    private static bool HeeftOuders(BronHoroscoop kaart) => kaart.Ouder1 is not null && kaart.Ouder2 is not null;

    /// <summary>De radix van een persoon, of <c>null</c> zonder bruikbare geboortedatum of -plaats.</summary>
    private static GeplandeHoroscoop? Radix(BronPersoon persoon, Action<Melding> meld)
    {
        // Without a local birth time, latitude and longitude there is no radix.
        if (persoon is not { LokaleGeboorteTijd: { } lokaal, Breedtegraad: { } breedte, Lengtegraad: { } lengte }) return null;

        // With an unknown time the radix is placed at noon on the birth date. A time other than
        // 00:00 or 12:00 gets its own message, because a real-looking time is replaced. For
        // example, 08:30 is reported as "08:30" and becomes 12:00.
        if (persoon.TijdOnbekend)
        {
            if (lokaal.TimeOfDay != TimeSpan.Zero && lokaal.TimeOfDay != TimeSpan.FromHours(12))
                meld(new Melding(MeldingSoort.TijdOnbekendMomentVervangen, persoon.VolledigeNaam,
                    lokaal.ToString("HH:mm", CultureInfo.InvariantCulture), persoon.Id));
            else
                meld(new Melding(MeldingSoort.TijdOnbekend, persoon.VolledigeNaam, null, persoon.Id));
            lokaal = lokaal.Date.AddHours(12);
        }

        // A missing time zone is filled in from the coordinates before the conversion to UTC.
        var details = MetZone(persoon.RadixDetails ?? KaartDetails.Leeg, persoon, lokaal, breedte, lengte, meld);
        return Horoscoop(AlrevexDoel.Horoscoopsoort.Geboortekaart, details.RadixLabel ?? AlrevexDoel.RadixLabel,
            NaarUtc(lokaal, persoon.Afwijking, details, lengte), false, breedte, lengte, persoon.GeboorteStad, details);
    }

    /// <summary>Een losse uurhoek als horoscoop: de gegevens van de losse persoon, met zijn naam als label.</summary>
    private static GeplandeHoroscoop? Uurhoekkaart(BronPersoon uurhoek, Action<Melding> meld)
    {
        // The same three values are required as for a radix. An incomplete horary is reported and
        // skipped.
        if (uurhoek is not { LokaleGeboorteTijd: { } lokaal, Breedtegraad: { } breedte, Lengtegraad: { } lengte })
        {
            meld(new Melding(MeldingSoort.HoroscoopOvergeslagen, uurhoek.VolledigeNaam, uurhoek.VolledigeNaam, uurhoek.Id));
            return null;
        }

        var details = MetZone(uurhoek.RadixDetails ?? KaartDetails.Leeg, uurhoek, lokaal, breedte, lengte, meld);
        return Horoscoop(AlrevexDoel.Horoscoopsoort.Horary, uurhoek.VolledigeNaam, NaarUtc(lokaal, uurhoek.Afwijking, details, lengte),
            false, breedte, lengte, uurhoek.GeboorteStad, details);
    }

    /// <summary>
    /// Een radix of uurhoek zonder zone en niet op plaatselijke middelbare tijd krijgt de zone van haar coördinaten, zoals in
    /// AstroscoopBron: Alrevex leest een kaart zonder zone als plaatselijke middelbare tijd.
    /// </summary>
    private static KaartDetails MetZone(KaartDetails details, BronPersoon persoon, DateTime lokaal, double breedte, double lengte,
        Action<Melding> meld)
        => details.TijdzoneId is not null || details.IsLmt
            ? details
            : details with { TijdzoneId = Tijdzones.BepaalZone(persoon, breedte, lengte, lokaal, meld) };

    /// <summary>
    /// Een afgeleide horoscoop. Het moment komt uit de bron, of wordt berekend als de bron alleen het jaar bewaart
    /// (zonneterugkeer, ingres); een harmonische kaart zonder eigen moment hoort bij het moment van de radix.
    /// </summary>
    private static GeplandeHoroscoop? Kaart(BronHoroscoop bron, BronPersoon persoon, GeplandeHoroscoop radix, bool oudersExpliciet,
        MomentBepaler bepaler, Action<Melding> meld)
    {
        var details = bron.Details ?? KaartDetails.Leeg;
        // The chart's longitude falls back to the radix longitude. The same value drives the LMT
        // conversion and the chart itself.
        var lengte = bron.Lengtegraad ?? radix.Lengtegraad;
        // A stored UTC moment comes first, then a local moment converted with the person's offset
        // and the chart details.
        DateTimeOffset? moment = bron.MomentUtc ?? (bron.LokaalMoment is { } lokaal ? NaarUtc(lokaal, persoon.Afwijking, details, lengte) : null);
        var berekend = false;
        // A moment is only calculated when none is stored and a year is present. Solar returns use
        // the radix moment, ingresses need a season point, and other kinds give nothing.
        if (moment is null && bron.Jaar is { } jaar)
        {
            berekend = true;
            moment = bron.Soort switch
            {
                BronHoroscoopSoort.Solaar => bepaler.ZonneReturn(radix.MomentUtc, jaar),
                BronHoroscoopSoort.Ingres when bron.Seizoenspunt is { } punt => bepaler.Ingres(jaar, (Seizoenspunt)punt),
                _ => null,
            };
        }
        // A harmonic chart without a moment takes the radix moment and does not count as
        // calculated, even after a failed calculation attempt.
        if (moment is null && bron.Soort == BronHoroscoopSoort.Harmonisch)
            (moment, berekend) = (radix.MomentUtc, false);

        // A chart that still has no moment is reported and skipped.
        if (moment is null)
        {
            meld(new Melding(MeldingSoort.HoroscoopOvergeslagen, bron.Label, persoon.VolledigeNaam, persoon.Id));
            return null;
        }
        if (berekend)
            meld(new Melding(MeldingSoort.MomentZelfBerekend, bron.Label,
                moment.Value.UtcDateTime.ToString("yyyy-MM-dd HH:mm 'UTC'", CultureInfo.InvariantCulture), persoon.Id));

        // The chart kind is taken from the list of target kinds at the source kind's value plus
        // one.
        var kaart = Horoscoop(AlrevexDoel.Horoscoopsoort.Alle[(int)bron.Soort + 1], bron.Label, moment.Value, berekend,
            bron.Breedtegraad ?? radix.Breedtegraad, lengte, bron.Stad ?? radix.Plaatsnaam, details);
        // The volgnummer is kept from the source, so planned and written charts keep their
        // numbers.
        return kaart with
        {
            Volgnummer = bron.Volgnummer,
            // Alrevex bewaart de harmonische in DirectieWaarde (zie DatabaseLezer).
            DirectieWaarde = bron.Harmonische ?? kaart.DirectieWaarde,
            Ouder1 = HeeftOuders(bron) ? bron.Ouder1 : null,
            Ouder2 = HeeftOuders(bron) ? bron.Ouder2 : null,
            OudersExpliciet = HeeftOuders(bron) && oudersExpliciet,
        };
    }

    /// <summary>
    /// Details missing from the source become defaults: an empty zone id, an empty direction method
    /// and height 0.
    /// </summary>
    private static GeplandeHoroscoop Horoscoop(string soort, string label, DateTimeOffset momentUtc, bool berekend,
        double breedte, double lengte, string plaats, KaartDetails details)
        => new(soort, label, momentUtc, details.TijdzoneId ?? "", breedte, lengte, plaats,
            DirectieWaarde: details.DirectieWaarde, DirectieMethode: details.DirectieMethode ?? "", MomentZelfBerekend: berekend,
            Hoogte: details.Hoogte ?? 0, Vraag: details.Vraag, HeersersOverrideJson: details.HeersersOverrideJson,
            HeersersOverrideVersie: details.HeersersOverrideVersie, Notities: details.Notities,
            ZodiacSysteem: details.ZodiacSysteem, Ayanamsa: details.Ayanamsa);

    /// <summary>
    /// Het UTC-moment van een lokale tijd: met de afwijking uit de bron, anders op gemiddelde plaatselijke tijd uit de
    /// lengtegraad, anders in de tijdzone van de kaart; zonder een van die drie geldt de tijd als UTC.
    /// </summary>
    private static DateTimeOffset NaarUtc(DateTime lokaal, TimeSpan? afwijking, KaartDetails details, double lengte)
    {
        // An offset from the source takes precedence. Only without one does an LMT chart get its
        // offset from the longitude.
        if (afwijking is null && details.IsLmt) afwijking = CexfTijdHelper.LmtAfwijking(lengte);
        if (afwijking is { } vast)
            return new DateTimeOffset(DateTime.SpecifyKind(lokaal - vast, DateTimeKind.Utc));

        // A zone id that the provider does not know counts as no zone, and the time is then taken
        // as UTC.
        var zone = details.TijdzoneId is null ? null : UitgebreideTzdbBron.Provider.GetZoneOrNull(details.TijdzoneId);
        return zone is null
            ? new DateTimeOffset(DateTime.SpecifyKind(lokaal, DateTimeKind.Utc))
            : zone.AtLeniently(LocalDateTime.FromDateTime(lokaal)).ToInstant().ToDateTimeOffset();
    }

    /// <summary>
    /// Plant de mappen volgens <see cref="ImportOpties.Structuur"/>, met hoogstens één niveau submappen, en voegt ze
    /// samen met een toegankelijke bestaande map van dezelfde naam onder dezelfde ouder.
    /// </summary>
    private sealed class MappenPlanner
    {
        /// <summary>
        /// Planned folders are compared against these existing target folders.
        /// </summary>
        private readonly IReadOnlyList<BestaandeMap> _bestaande;
        private readonly ImportOpties _opties;
        private readonly DateOnly _vandaag;
        private readonly List<Melding> _meldingen;

        public MappenPlanner(IReadOnlyList<BronMap> bron, IReadOnlyList<BestaandeMap> bestaande, ImportOpties opties,
            DateOnly vandaag, List<Melding> meldingen)
        {
            _bestaande = bestaande;
            _opties = opties;
            _vandaag = vandaag;
            _meldingen = meldingen;

            // Flat structure: one folder receives everyone. MapNaarIndex stays empty, so IndexVoor
            // always returns that folder.
            if (opties.Structuur == MapStructuur.Plat)
            {
                VangnetIndex = Voeg(Naam(opties.VangnetMapNaam), null, null, false);
                // Personen uit een beveiligde map komen ook in die ene map: die vraagt dan om een nieuwe pincode.
                foreach (var beveiligd in bron.Where(m => m.Beveiligd))
                {
                    _meldingen.Add(new Melding(MeldingSoort.MapWasBeveiligd, beveiligd.Naam));
                    // The single folder is flagged once for each protected source folder, and each
                    // of them gets its own message.
                    Mappen[VangnetIndex] = Mappen[VangnetIndex] with { WasBeveiligd = true };
                }
                return;
            }

            int? omhullend = null;
            // With a wrapper folder, that folder is also the fallback, and every source folder
            // becomes its direct child.
            if (opties.Structuur == MapStructuur.OnderEenNieuweMap)
                VangnetIndex = (omhullend = Voeg(Naam(opties.OmhullendeMapNaam), null, null, false)).Value;

            var perId = new Dictionary<int, BronMap>();
            // With a repeated folder Id the first one wins.
            foreach (var map in bron) perId.TryAdd(map.Id, map);

            // Per map de bovenste voorouder en de diepte daaronder.
            var ketens = bron.Select(map =>
            {
                var wortel = map;
                var diepte = 0;
                // The walk goes up while the parent exists in the source. A parent Id that is not
                // found ends the chain.
                while (wortel.OuderId is { } ouder && perId.TryGetValue(ouder, out var hoger))
                {
                    // A chain longer than the number of folders can only be a loop. For example, A
                    // under B and B under A with two folders stops at depth 3, and the folder is
                    // then treated as a root.
                    if (++diepte > bron.Count)
                    {
                        _meldingen.Add(new Melding(MeldingSoort.MapKetenTeLang, map.Naam));
                        (wortel, diepte) = (map, 0);
                        break;
                    }
                    wortel = hoger;
                }
                return (Map: map, Wortel: wortel, Diepte: diepte);
            }).ToList();

            // Roots sort first (false before true) and the sort is stable. Each root therefore has
            // its index before a deeper folder looks it up.
            foreach (var (map, wortel, diepte) in ketens.OrderBy(k => k.Diepte > 0))
            {
                // Skips a repeated folder Id that is already placed.
                if (MapNaarIndex.ContainsKey(map.Id)) continue;
                // Without a wrapper, a root stays at top level and any deeper folder goes directly
                // under its topmost ancestor.
                int? ouderIndex = omhullend ?? (diepte == 0 ? null : MapNaarIndex[wortel.Id]);
                var ouderNaam = omhullend is { } o ? Mappen[o].Naam : wortel.Naam;
                // Levels are lost from depth 2 without a wrapper, and from depth 1 under a
                // wrapper.
                if (diepte >= (omhullend is null ? 2 : 1))
                    _meldingen.Add(new Melding(MeldingSoort.MapPlatgeslagen, map.Naam, ouderNaam));
                MapNaarIndex[map.Id] = Voeg(map.Naam, ouderIndex, map.Id, map.Beveiligd);
            }
        }

        /// <summary>
        /// Index in this list equals the folder's Index field, since Voeg appends with the current
        /// count.
        /// </summary>
        public List<GeplandeMap> Mappen { get; } = new();

        /// <summary>
        /// Maps a source folder Id to its index in Mappen.
        /// </summary>
        public Dictionary<int, int> MapNaarIndex { get; } = new();

        /// <summary>De map voor personen zonder (bekende) map; -1 zolang er geen nodig was.</summary>
        public int VangnetIndex { get; private set; } = -1;

        /// <summary>
        /// An unknown or missing folder Id leads to the fallback folder, which is created the first
        /// time it is needed.
        /// </summary>
        public int IndexVoor(int? mapId)
        {
            if (mapId is { } id && MapNaarIndex.TryGetValue(id, out var index)) return index;
            if (VangnetIndex < 0) VangnetIndex = Voeg(Naam(_opties.VangnetMapNaam), null, null, false);
            return VangnetIndex;
        }

        /// <summary>
        /// An empty or blank name gets a default name built from "Import" and the given date.
        /// </summary>
        private string Naam(string? gekozen)
            => string.IsNullOrWhiteSpace(gekozen) ? ImportOpties.StandaardMapNaam("Import", _vandaag) : gekozen.Trim();

        /// <summary>
        /// Adds a planned folder and returns its index, reusing an existing target folder where
        /// possible.
        /// </summary>
        private int Voeg(string naam, int? ouderIndex, int? bronMapId, bool wasBeveiligd)
        {
            int? bestaandeId = null;
            // Only at top level, or under a parent that reuses an existing folder, can a matching
            // existing folder exist.
            if (ouderIndex is null || Mappen[ouderIndex.Value].BestaandeId is not null)
            {
                var ouderId = ouderIndex is null ? null : Mappen[ouderIndex.Value].BestaandeId;
                // Names are compared after trimming the existing name, using BronNaam.Vergelijker.
                var gelijk = _bestaande.Where(b => b.OuderId == ouderId && BronNaam.Vergelijker.Equals(b.Naam.Trim(), naam)).ToList();
                // The first accessible match is reused. If only inaccessible matches exist, a new
                // folder is planned with a message.
                bestaandeId = gelijk.FirstOrDefault(b => b.Toegankelijk)?.Id;
                if (bestaandeId is not null)
                    _meldingen.Add(new Melding(MeldingSoort.BestaandeMapHergebruikt, naam));
                else if (gelijk.Count > 0)
                    _meldingen.Add(new Melding(MeldingSoort.BestaandeMapOntoegankelijk, naam));
            }
            if (wasBeveiligd)
                _meldingen.Add(new Melding(MeldingSoort.MapWasBeveiligd, naam));

            Mappen.Add(new GeplandeMap(Mappen.Count, naam, ouderIndex, bronMapId, bestaandeId, wasBeveiligd));
            return Mappen.Count - 1;
        }
    }
}
