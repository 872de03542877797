/*
 * Keeps the whole import plan in memory: messages per stream, planned persons with their parent
 * cards, invalidated cards, assignments, hour angles for existing persons and new cards. Each
 * planned person gets a rising order number, and parent cards are indexed under it so the first
 * planning of a source person can be looked up directly. Messages come back sorted by sequence
 * number, with insertion order breaking ties. Nothing needs releasing, so disposing does nothing.
 */
using Alrevex.Import.Meldingen;

namespace Alrevex.Import.Plan;

/// <summary>Planopslag die alles in het geheugen bewaart.</summary>
internal sealed class GeheugenPlanOpslag : IPlanOpslag
{
    /// <summary>
    /// Starts at 0 and goes up by one for every planned person, including repeats of the same
    /// source id.
    /// </summary>
    private long _volgendeVolgorde;
    /// <summary>
    /// Shared by all streams. It only breaks ties between equal sequence numbers, so its absolute
    /// value does not matter.
    /// </summary>
    private long _toegevoegd;

    // Meldingen per stroom, met hun volgnummer en toevoegvolgorde.
    private readonly Dictionary<PlanStroom, List<(long Volg, long Index, Melding Melding)>> _stromen
        = Enum.GetValues<PlanStroom>().ToDictionary(s => s, _ => new List<(long Volg, long Index, Melding Melding)>());

    // Per bronpersoon de volgorde van de eerste planning en het grootste volgnummer zonder ouders.
    private readonly Dictionary<int, (long Volgorde, int? EersteGrootste)> _eerste = new();

    // Per bronpersoon de geplande volgnummers.
    private readonly Dictionary<int, HashSet<int>> _gepland = new();

    private readonly List<OuderKaart> _ouderKaarten = new();

    /// <summary>
    /// Lets GrootsteVolgnummerVanEerste read only the cards of one planning without scanning
    /// _ouderKaarten.
    /// </summary>
    private readonly Dictionary<long, List<OuderKaart>> _ouderKaartenPerVolgorde = new();

    // Het volgende volgnummer per stroom.
    private readonly long[] _volgendeVolg = new long[Enum.GetValues<PlanStroom>().Length];

    // Ouderkaarten die ongeldig verklaard zijn.
    private readonly HashSet<(long Volgorde, int Index)> _ongeldig = new();

    private readonly Dictionary<int, List<GeplandeHoroscoop>> _toewijzingen = new();
    private readonly List<GeplandeUurhoekBijBestaande> _bijBestaande = new();

    private readonly Dictionary<int, List<GeplandeHoroscoop>> _nieuweKaarten = new();

    /// <summary>
    /// A negative volg takes the stream's next automatic number. An explicit volg leaves that
    /// counter alone, so it can equal a later automatic number; insertion order then decides.
    /// Example: automatic (0), explicit 0, automatic (1) gives that same order.
    /// </summary>
    public void VoegMelding(PlanStroom stroom, Melding melding, long volg = -1)
        => _stromen[stroom].Add((
            volg < 0 ? _volgendeVolg[(int)stroom]++ : volg, _toegevoegd++, melding));

    public IEnumerable<Melding> Meldingen(PlanStroom stroom)
        => _stromen[stroom].OrderBy(m => m.Volg).ThenBy(m => m.Index).Select(m => m.Melding);

    public void WisMeldingen(PlanStroom stroom)
    {
        _stromen[stroom].Clear();
        // The next automatic number starts at 0 again. _toegevoegd is not reset, but ordering
        // stays correct.
        _volgendeVolg[(int)stroom] = 0;
    }

    public long VoegGeplandePersoonToe(int bronId, string naam, IReadOnlyCollection<int> volgnummers,
        int? grootsteVolgnummerZonderOuders, IReadOnlyList<OuderKaartInvoer> ouderKaarten)
    {
        var volgorde = _volgendeVolgorde++;
        // TryAdd keeps only the first planning per source id.
        _eerste.TryAdd(bronId, (volgorde, grootsteVolgnummerZonderOuders));

        // Unlike _eerste, a later planning replaces the planned sequence numbers.
        _gepland[bronId] = new HashSet<int>(volgnummers);
        foreach (var kaart in ouderKaarten)
        {
            var toegevoegd = new OuderKaart(volgorde, bronId, naam, kaart);
            _ouderKaarten.Add(toegevoegd);
            if (!_ouderKaartenPerVolgorde.TryGetValue(volgorde, out var perVolgorde))
                _ouderKaartenPerVolgorde[volgorde] = perVolgorde = new List<OuderKaart>();
            perVolgorde.Add(toegevoegd);
        }

        return volgorde;
    }

    public bool IsGepland(int persoonId, int volgnummer)
        => _gepland.TryGetValue(persoonId, out var volgnummers) && volgnummers.Contains(volgnummer);

    public IEnumerable<OuderKaart> OuderKaarten() => _ouderKaarten;

    public void MarkeerOngeldig(long volgorde, int index)
        => _ongeldig.Add((volgorde, index));

    public bool IsOngeldig(long volgorde, int index)
        => _ongeldig.Contains((volgorde, index));

    public long? EerstGeplandeVolgorde(int bronId)
        => _eerste.TryGetValue(bronId, out var eerste) ? eerste.Volgorde : null;

    public int? GrootsteVolgnummerVanEerste(int bronId)
    {
        if (!_eerste.TryGetValue(bronId, out var eerste)) return null;

        int? grootste = eerste.EersteGrootste;
        // Invalidated cards are skipped. Example: a stored null and valid cards 3 and 7 give 7.
        foreach (var kaart in _ouderKaartenPerVolgorde.GetValueOrDefault(eerste.Volgorde, []))
            if (!_ongeldig.Contains((kaart.Volgorde, kaart.Kaart.Index)))
                grootste = Math.Max(grootste ?? kaart.Kaart.Volgnummer, kaart.Kaart.Volgnummer);
        // 0 when nothing is known. Null only means the source id was never planned.
        return grootste ?? 0;
    }

    public void VoegToewijzingToe(int doelBronId, GeplandeHoroscoop kaart)
    {
        if (!_toewijzingen.TryGetValue(doelBronId, out var lijst))
            _toewijzingen[doelBronId] = lijst = new List<GeplandeHoroscoop>();
        lijst.Add(kaart);
    }

    public IReadOnlyList<GeplandeHoroscoop> Toewijzingen(int doelBronId)
        => _toewijzingen.TryGetValue(doelBronId, out var lijst) ? lijst : [];

    public void VoegBijBestaandeToe(GeplandeUurhoekBijBestaande uurhoek) => _bijBestaande.Add(uurhoek);

    public IEnumerable<GeplandeUurhoekBijBestaande> BijBestaande() => _bijBestaande;

    public void VoegNieuweKaartToe(int sleutelNummer, GeplandeHoroscoop kaart)
    {
        if (!_nieuweKaarten.TryGetValue(sleutelNummer, out var lijst))
            _nieuweKaarten[sleutelNummer] = lijst = new List<GeplandeHoroscoop>();
        lijst.Add(kaart);
    }

    public IReadOnlyList<GeplandeHoroscoop> NieuweKaarten(int sleutelNummer)
        => _nieuweKaarten.TryGetValue(sleutelNummer, out var lijst) ? lijst : [];

    public void Dispose() { }
}
