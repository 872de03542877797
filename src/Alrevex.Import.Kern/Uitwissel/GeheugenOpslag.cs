/*
 * Keeps the state of one import run in memory: seen subject ids, (subject, sequence) keys of kept
 * and duplicate charts, messages grouped per stream, referenced programs, persons and horoscopes.
 * `MaakInhoud` turns these into a content object. Call `SluitSleutelsAf` after all keys are added
 * and before relying on `IsBekend`.
 */
using Alrevex.Import.Bron;
using Alrevex.Import.Meldingen;

namespace Alrevex.Import.Uitwissel;

/// <summary>
/// Werkopslag in het geheugen: wat <see cref="Werkbestand"/> op schijf doet, voor kleine bronnen en tests.
/// De meldingen komen terug per <see cref="MeldingStroom"/> en binnen een stroom in de volgorde van toevoegen.
/// </summary>
internal sealed class GeheugenOpslag : ILeesOpslag
{
    private readonly HashSet<int> _subjects = [];
    /// <summary>
    /// Until `SluitSleutelsAf` runs, a key that is also in `_dubbel` still counts as known here.
    /// </summary>
    private readonly HashSet<(int Subject, int Sequence)> _overlevend = [];
    private readonly HashSet<(int Subject, int Sequence)> _dubbel = [];
    /// <summary>
    /// A sorted dictionary, so `AlleMeldingen` gives the streams in `MeldingStroom` order whatever
    /// order they were first used in.
    /// </summary>
    private readonly SortedDictionary<MeldingStroom, List<Melding>> _meldingen = [];
    private readonly List<VerwijzingProgramma> _programmas = [];
    private readonly List<BronPersoon> _personen = [];
    private readonly List<BronHoroscoop> _horoscopen = [];

    /// <summary>
    /// Returns false when the id was already added, so the caller can spot a repeated subject.
    /// </summary>
    public bool VoegSubjectIdToe(int id) => _subjects.Add(id);

    public void VoegOverlevendToe(int subject, int sequence) => _overlevend.Add((subject, sequence));

    public void VoegDubbelToe(int subject, int sequence) => _dubbel.Add((subject, sequence));

    /// <summary>Alle sleutels zijn er: een dubbel volgnummer is geen bekende kaart meer.</summary>
    public void SluitSleutelsAf() => _overlevend.ExceptWith(_dubbel);

    public bool IsBekend(int subject, int sequence) => _overlevend.Contains((subject, sequence));

    public void Voeg(MeldingStroom stroom, IReadOnlyList<Melding> meldingen)
    {
        if (!_meldingen.TryGetValue(stroom, out List<Melding>? lijst))
        {
            _meldingen[stroom] = lijst = [];
        }

        lijst.AddRange(meldingen);
    }

    public IEnumerable<Melding> AlleMeldingen() => _meldingen.Values.SelectMany(lijst => lijst);

    public void VoegProgrammaToe(VerwijzingProgramma programma) => _programmas.Add(programma);

    public IEnumerable<VerwijzingProgramma> Programmas() => _programmas;

    public void VoegPersoonToe(BronPersoon persoon) => _personen.Add(persoon);

    /// <summary>
    /// The returned index is the horoscope's position in the list (the first gets 0); `ZetOuders`
    /// takes that same index.
    /// </summary>
    public long VoegHoroscoopToe(BronHoroscoop horoscoop)
    {
        _horoscopen.Add(horoscoop);
        return _horoscopen.Count - 1;
    }

    /// <summary>
    /// Swaps in a `with` copy of the record at that index. Both parents are set at once, so passing
    /// null clears one.
    /// </summary>
    public void ZetOuders(long horoscoopIndex, BronKaartVerwijzing? ouder1, BronKaartVerwijzing? ouder2) =>
        _horoscopen[(int)horoscoopIndex] = _horoscopen[(int)horoscoopIndex] with { Ouder1 = ouder1, Ouder2 = ouder2 };

    public IReadOnlyList<BronPersoon> Personen() => _personen;

    public IReadOnlyList<BronHoroscoop> Horoscopen() => _horoscopen;

    /// <summary>
    /// The spread expressions copy the lists, so persons, horoscopes or messages added afterwards
    /// do not reach the content already made.
    /// </summary>
    public IBronInhoud MaakInhoud(IReadOnlyList<BronMap> mappen, bool oudersExpliciet = false,
        IReadOnlyDictionary<int, long>? subjectIds = null, IReadOnlyDictionary<int, long>? mapIds = null) =>
        new BronInhoud(mappen, [.. _personen], [.. _horoscopen], [.. AlleMeldingen()], oudersExpliciet, subjectIds, mapIds)
            .Paginas();

    public void Dispose()
    {
        // Het geheugen ruimt zichzelf op.
    }
}
