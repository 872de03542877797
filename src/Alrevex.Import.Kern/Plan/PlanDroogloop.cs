using Alrevex.Import.Bron;
using Alrevex.Import.Meldingen;

namespace Alrevex.Import.Plan;

/// <summary>
/// Het resultaat van een importplanning: de te schrijven mappen, de telling en de meldingen, zonder dat er al iets
/// opgeslagen is. Het schrijven zelf draait over dezelfde gedeelde stap (<see cref="ImportPlanner.SchrijfPas"/>).
/// </summary>
public sealed class PlanDroogloop : IPlanPaginas, IDisposable
{
    private readonly ImportPlanner _planner;
    // Meldingen die bij het plannen van de mappen ontstonden.
    private readonly List<Melding> _mappenMeldingen;

    private PlanTelling? _telling;

    internal PlanDroogloop(ImportPlanner planner, IBronInhoud inhoud, ImportOpties opties,
        IReadOnlyList<GeplandeMap> mappen, Dictionary<int, int> mapNaarIndex, int vangnetIndex,
        List<Melding> mappenMeldingen, IPlanOpslag opslag, HashSet<int> doelen,
        IReadOnlyList<NieuwePersoonPlan> nieuwePersonen)
    {
        _planner = planner; Inhoud = inhoud; Opties = opties; Mappen = mappen; MapNaarIndex = mapNaarIndex;
        VangnetIndex = vangnetIndex; _mappenMeldingen = mappenMeldingen; Opslag = opslag; Doelen = doelen;
        NieuwePersonen = nieuwePersonen;
    }

    public IReadOnlyList<GeplandeMap> Mappen { get; private set; }

    /// <summary>Zet per mapindex een nieuwe pincode op de geplande mappen; mappen zonder opgave blijven ongewijzigd.</summary>
    public void ZetNieuwePincodes(IReadOnlyDictionary<int, string> perMapIndex)
    {
        ArgumentNullException.ThrowIfNull(perMapIndex);
        // An empty dictionary leaves the existing list instance in place.
        if (perMapIndex.Count == 0) return;
        // Keys that match no map index are ignored. Matching maps are replaced by copies, and
        // Mappen becomes a new list.
        Mappen = Mappen.Select(m => perMapIndex.TryGetValue(m.Index, out var nieuw) ? m with { NieuwePincode = nieuw } : m).ToList();
    }

    /// <summary>
    /// Reading this before ZetTelling has been called throws, and so does
    /// IPlanPaginas.AantalPersonen, which reads it.
    /// </summary>
    public PlanTelling Telling => _telling ?? throw new InvalidOperationException("De droogloop is nog niet klaar.");

    internal IBronInhoud Inhoud { get; }
    internal ImportOpties Opties { get; }
    internal Dictionary<int, int> MapNaarIndex { get; }
    internal int VangnetIndex { get; }
    internal IPlanOpslag Opslag { get; }
    internal HashSet<int> Doelen { get; }
    internal IReadOnlyList<NieuwePersoonPlan> NieuwePersonen { get; }

    internal DateTimeOffset Nu { get; set; }

    internal void ZetTelling(PlanTelling telling) => _telling = telling;

    // Alle meldingen van de bron, de mappen, verweesde horoscopen en de planstappen.
    public IEnumerable<Melding> Meldingen()
        => Inhoud.Meldingen().Concat(_mappenMeldingen).Concat(Inhoud.HoroscopenZonderPersoon()
                .Select(wees => new Melding(MeldingSoort.VerweesdeHoroscoop, wees.Label, null, wees.PersoonId)))
            .Concat(Opslag.Meldingen(PlanStroom.Dubbel))
            .Concat(Opslag.Meldingen(PlanStroom.Persoon))
            .Concat(Opslag.Meldingen(PlanStroom.Valideer))
            .Concat(Opslag.Meldingen(PlanStroom.Uurhoek));

    // Meldingen die pas bij het schrijven ontstaan.
    public IEnumerable<Melding> SchrijfOverloop() => Opslag.Meldingen(PlanStroom.Schrijf);

    /// <summary>
    /// Each access creates a new wrapper, but every wrapper writes to and clears the same Schrijf
    /// stream in the shared store.
    /// </summary>
    ISchrijfMeldingOverloop IPlanPaginas.SchrijfMeldingOverloop => new PlanOverloop(Opslag);

    public IEnumerable<GeplandeUurhoekBijBestaande> UurhoekenBijBestaandePersonen()
        => Opslag.BijBestaande();

    long IPlanPaginas.AantalPersonen => Telling.AantalPersonen;

    /// <summary>De geplande personen per pagina, via dezelfde stap die ook bij het schrijven gebruikt wordt.</summary>
    public IEnumerable<IReadOnlyList<GeplandePersoon>> Paginas(CancellationToken ct = default)
        => _planner.SchrijfPas(this, ct);

    /// <summary>
    /// Meldingen, SchrijfOverloop, the overflow and Paginas all go through Opslag, so use them
    /// before disposing.
    /// </summary>
    public void Dispose() => Opslag.Dispose();

    /// <summary>
    /// Only touches the Schrijf stream, which Meldingen leaves out and SchrijfOverloop returns.
    /// </summary>
    private sealed class PlanOverloop : ISchrijfMeldingOverloop
    {
        private IPlanOpslag _opslag;
        public PlanOverloop(IPlanOpslag opslag)=> _opslag = opslag;


        public void Voeg(Melding melding) => _opslag.VoegMelding(PlanStroom.Schrijf, melding);

        public void Wis() => _opslag.WisMeldingen(PlanStroom.Schrijf);
    }
}
