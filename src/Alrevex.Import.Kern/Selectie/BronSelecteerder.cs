using Alrevex.Import.Bron;
using Alrevex.Import.Doel;
using Alrevex.Import.Meldingen;

namespace Alrevex.Import.Selectie;

/// <summary>De opdracht voor een selectie: de id's van de afzonderlijk gekozen mappen en
/// personen. De bomen en horoscopen die daarin zitten komen vanzelf mee.</summary>
/// <param name="MapIds">De mappen die in de selectie moeten.</param>
/// <param name="PersoonIds">De personen die in de selectie moeten.</param>
/// <param name="TrekOudersMee">Neem ook de personen mee die ouder zijn van een composiet-,
/// combine- of synastriekaart van een gekozen persoon.</param>
public sealed record BronSelectieOpdracht(
    IReadOnlyCollection<int> MapIds,
    IReadOnlyCollection<int> PersoonIds,
    bool TrekOudersMee);

/// <summary>Een persoon die niet gekozen was, maar wel moest worden meegenomen omdat een
/// horoscoop van een gekozen persoon hem als ouder heeft.</summary>
/// <remarks>Dat is een veiligheidsklep: zonder die persoon wijst de
/// ouderverwijzing nergens meer heen. Is het geen bewuste koppeling maar een fout in
/// de bron, dan wil de gebruiker dat weten — vandaar deze registratie.</remarks>
/// <param name="PersoonId">De meegenomen persoon.</param>
/// <param name="DoorPersoonId">De gekozen persoon wiens horoscoop naar deze ouder wijst.</param>
/// <param name="DoorHoroscoop">De horoscoop die naar deze ouder wijst.</param>
public sealed record MeegetrokkenPersoon(
    int PersoonId,
    int DoorPersoonId,
    BronHoroscoop? DoorHoroscoop);

/// <summary>Een persoon die niet gekozen was, maar wel moest worden meegenomen omdat een
/// horoscoop van een persoon uit de selectie hem als ouder heeft.</summary>
/// <param name="PersoonId">De meegenomen persoon.</param>
/// <param name="DoorPersoonId">De gekozen persoon wiens horoscoop deze persoon
/// meenam.</param>
/// <param name="DoorLabel">Het label van die horoscoop, zodat de gebruiker later kan nagaan
/// welke kaart hem binnenbracht.</param>
public sealed record MeegetrokkenRegel(
    int PersoonId,
    int DoorPersoonId,
    string DoorLabel);

/// <summary>Het resultaat van een harde, ongeanonimiseerde selectie uit een bron: de verkleinde
/// inhoud, plus de personen die vanzelf zijn meegekomen omdat een gekozen horoscoop ze als ouder
/// heeft. Dat meegekomen personen in de bron blijven staan is geen fout — zonder hen wijst de
/// ouderverwijzing nergens meer heen; de registratie is er juist zodat een gebruiker
/// kan zien dat dit gebeurde, in plaats van stilzwijgend.</summary>
/// <param name="Inhoud">De verkleinde inhoud, zonder de onderdelen die in de selectie niet
/// voorkwamen.</param>
/// <param name="Meegetrokken">De personen die buiten de keuze om meekwamen.</param>
public sealed record BronSelectieResultaat(
    BronInhoud Inhoud,
    IReadOnlyList<MeegetrokkenPersoon> Meegetrokken);

/// <summary>Kiest uit een ontsloten bron (<see cref="IBronInhoud" />) de mappen,
/// bomen, personen, horoscopen en meldingen die bij een selectie horen, en stelt van de
/// keuze een <see cref="SelectiePlan" /> op.</summary>
/// <remarks>
/// Drie invalshoeken voor hetzelfde besluit: een expliciete opdracht van de gebruiker (wat
/// hij aanwees, plus de afstammelingen), de toegangsregels, en de meekomende
/// ouders. Alles wat meekomt komt uit de bron zelf.
/// </remarks>
public static class BronSelecteerder
{
    /// <summary>Maakt van <paramref name="inhoud" /> de selectie volgens
    /// <paramref name="opdracht" />, zonder anonimisering, en geeft daarbij de personen die
    /// buiten de keuze om meekwamen.</summary>
    public static BronSelectieResultaat Selecteer(BronInhoud inhoud, BronSelectieOpdracht opdracht)
    {
        // Index and plan are disposed when this method returns. The selected content and the
        // pulled-in list are therefore both produced here, while the two are still open.
        ArgumentNullException.ThrowIfNull(inhoud);
        ArgumentNullException.ThrowIfNull(opdracht);
        var paginas = inhoud.Paginas();
        using var index = SelectieIndex.Bouw(paginas);
        // Without access rules no folder is removed, so only the request limits what comes along.
        using var plan = Plan(paginas, index, toegankelijkheid: null, opdracht);
        return new BronSelectieResultaat(
            new GeselecteerdeBronInhoud(paginas, index, plan, namenVervangen: false).NaarBronInhoud(),
            plan.AlleMeegetrokken(paginas));
    }

    /// <summary>Bouwt de kinderenindex van <paramref name="mappen" />: elke ouder met de
    /// lijst van zijn directe kindmappen.</summary>
    private static Dictionary<int, List<int>> BouwKinderenPerOuder(
        IReadOnlyList<BronMap> mappen) =>
        mappen.Where(m => m.OuderId != null)
              .GroupBy(m => m.OuderId!.Value)
              .ToDictionary(g => g.Key, g => g.Select(m => m.Id).ToList());

    /// <summary>De gegeven mappen met al hun afstammelingen, via de kinderenindex.</summary>
    private static HashSet<int> MetAfstammelingen(
        IEnumerable<int> mapIds,
        Dictionary<int, List<int>> kinderenPerOuder)
    {
        var bereikt = new HashSet<int>();
        // The stack starts with the requested ids. Duplicates among them are harmless because each
        // id is expanded only once.
        var nog = new Stack<int>(mapIds);
        while (nog.Count > 0)
        {
            int id = nog.Pop();
            // An id already reached is not expanded again. This stops a cycle in the OuderId chain
            // and avoids walking a shared subtree twice.
            if (!bereikt.Add(id)) continue;
            // A requested id without children, or unknown to the index, is still kept in the
            // result itself; it just adds no descendants.
            if (kinderenPerOuder.TryGetValue(id, out var kinderen))
                foreach (int kind in kinderen) nog.Push(kind);
        }
        return bereikt;
    }

    /// <summary>De gegeven mappen met al hun voorouders over de OuderId-keten heen.</summary>
    private static HashSet<int> MetVoorouders(
        IEnumerable<int> mapIds,
        Dictionary<int, BronMap> mapPerId)
    {
        var bereikt = new HashSet<int>();
        foreach (int start in mapIds)
            for (int? id = start; id != null; id = mapPerId.TryGetValue(id.Value, out var m) ? m.OuderId : null)
                if (!bereikt.Add(id.Value)) break;
        return bereikt;
    }

    /// <summary>Stelt het plan op dat van <paramref name="inhoud" /> de doorsnede volgens
    /// <paramref name="opdracht" /> maakt, gezien vanaf <paramref name="toegankelijkheid" />,
    /// en vult het daarna, waarbij de benodigde mappen met hun voorouders meekomen.</summary>
    public static SelectiePlan Plan(
        IBronInhoud inhoud,
        SelectieIndex index,
        MapToegankelijkheid? toegankelijkheid,
        BronSelectieOpdracht? opdracht)
    {
        ArgumentNullException.ThrowIfNull(inhoud);
        ArgumentNullException.ThrowIfNull(index);
        var mappen = inhoud.Mappen;
        // A null access rule gives an empty set, which makes every later access check a no-op.
        var verwijderdeMapIds = toegankelijkheid is null
            ? []
            : mappen.Where(m => !toegankelijkheid.IsToegankelijk(m.Id)).Select(m => m.Id).ToHashSet();
        var toegangsMeldingen = new List<Melding>();
        // This runs on the full folder list, before removed folders are filtered out, because it
        // needs the parents of removed folders.
        ExportToegangsFilter.MeldWortelsVanVerwijderdeDeelbomen(mappen, verwijderdeMapIds, toegangsMeldingen);
        var behoudenMappen = mappen.Where(m => !verwijderdeMapIds.Contains(m.Id)).ToList();
        // Descendants are looked up only among kept folders. A kept folder below a removed one is
        // therefore never reached through that removed parent.
        var afstammelingen = opdracht is null
            ? []
            : MetAfstammelingen(opdracht.MapIds, BouwKinderenPerOuder(behoudenMappen));
        // A null request means the plan takes everything that remains after the access filter.
        var plan = new SelectiePlan(index, opdracht is null, verwijderdeMapIds, afstammelingen);
        try
        {
            index.Voer(verbinding =>
            {
            plan.Vul(verbinding, inhoud, opdracht, toegangsMeldingen, benodigdeMapIds =>
            {
                var finaleMapIds = MetVoorouders(benodigdeMapIds,
                    behoudenMappen.ToDictionary(m => m.Id));
                return behoudenMappen.Where(m => finaleMapIds.Contains(m.Id)).ToList();
            }, behoudenMappen);
            return 0;
            });
            return plan;
        }
        catch
        {
            // Een half gevuld plan wordt opgeruimd voordat de fout doorgaat.
            plan.Dispose();
            // A bare throw keeps the original stack trace after the partial plan is disposed.
            throw;
        }
    }
}
