/*
 * Presents an in-memory BronInhoud through the paged IBronInhoud interface by slicing or filtering
 * its person and horoscope lists. Two lookups, horoscopes per person and ids of persons not
 * flagged IsLosseUurhoek, are built on first use and then reused for every later call. Most person
 * queries skip IsLosseUurhoek entries, while positional reads go through Pagina.
 * NaamGroepenPerHash buckets named persons by name hash so that MogelijkeDubbelen can look for
 * duplicates within each bucket.
 */
using Alrevex.Import.Meldingen;

namespace Alrevex.Import.Bron;

/// <summary>
/// De geheugenweergave: pakt een in het geheugen opgebouwde
/// <see cref="BronInhoud"/> in als <see cref="IBronInhoud"/>.
/// 
/// De <see cref="HoroscopenVan(int)"/>-index wordt <b>pas bij het eerste
/// gebruik</b> opgebouwd.
/// </summary>
public sealed class GeheugenBronInhoud(BronInhoud inhoud) : IBronInhoud
{
    /// <summary>
    /// Checking for null here lets every member use _inhoud without its own check.
    /// </summary>
    private readonly BronInhoud _inhoud = inhoud
                    ?? throw new ArgumentNullException(nameof(inhoud));

    /// <summary>
    /// Stays null until HoroscopenVan first runs.
    /// </summary>
    private Dictionary<int, List<BronHoroscoop>>? _horoscopenPerPersoon;
    /// <summary>
    /// Stays null until IsEchtePersoon first runs; HoroscopenZonderPersoon fills it through that
    /// call.
    /// </summary>
    private HashSet<int>? _echteIds;

    /// <inheritdoc/>
    public IReadOnlyList<BronMap> Mappen => _inhoud.Mappen;

    /// <inheritdoc/>
    public long AantalPersonen => _inhoud.Personen.Count;

    /// <inheritdoc/>
    public long AantalHoroscopen => _inhoud.Horoscopen.Count;

    /// <inheritdoc/>
    public bool OudersExpliciet => _inhoud.OudersExpliciet;

    /// <inheritdoc/>
    public IReadOnlyDictionary<int, long> OorspronkelijkeSubjectIds =>
        _inhoud.OorspronkelijkeSubjectIds ?? new Dictionary<int, long>();

    /// <inheritdoc/>
    public IReadOnlyDictionary<int, long> OorspronkelijkeMapIds =>
        _inhoud.OorspronkelijkeMapIds ?? new Dictionary<int, long>();

    /// <inheritdoc/>
    public bool StaatOpSchijf => false;

    /// <inheritdoc/>
    public IReadOnlyList<BronPersoon> Personen(long begin, int aantal) =>
        Pagina(_inhoud.Personen, begin, aantal);

    /// <inheritdoc/>
    public IReadOnlyList<BronHoroscoop> Horoscopen(long begin, int aantal) =>
        Pagina(_inhoud.Horoscopen, begin, aantal);

    /// <inheritdoc/>
    public IReadOnlyList<BronHoroscoop> HoroscopenVan(int persoonId)
    {
        // GroupBy keeps source order within each group, so each person's list follows the order of
        // _inhoud.Horoscopen.
        _horoscopenPerPersoon ??=
            _inhoud.Horoscopen
                   .GroupBy(h => h.PersoonId)
                   .ToDictionary(g => g.Key, g => g.ToList());

        // An id without horoscopes gets an empty list instead of an exception.
        return _horoscopenPerPersoon.TryGetValue(persoonId, out var horoscopen)
            ? horoscopen
            : [];
    }

    /// <inheritdoc/>
    public IEnumerable<BronHoroscoop> HoroscopenZonderPersoon() =>
        _inhoud.Horoscopen.Where(h => !IsEchtePersoon(h.PersoonId));

    /// <inheritdoc/>
    public bool IsEchtePersoon(int bronId)
    {
        // Repeated ids collapse into one set entry.
        _echteIds ??=
            _inhoud.Personen
                   .Where(p => !p.IsLosseUurhoek)
                   .Select(p => p.Id)
                   .ToHashSet();

        return _echteIds.Contains(bronId);
    }

    /// <inheritdoc/>
    public IEnumerable<BronPersoon> LosseUurhoeken() =>
        _inhoud.Personen.Where(p => p.IsLosseUurhoek);

    /// <inheritdoc/>
    public IEnumerable<IReadOnlyList<PersoonOpPlaats>>
        NaamGroepenPerHash()
    {
        // emmers holds the same buckets as perHash, in order of first appearance, so groups come
        // out in source order.
        var perHash = new Dictionary<int, List<PersoonOpPlaats>>();
        var emmers  = new List<List<PersoonOpPlaats>>();

        for (int i = 0; i < _inhoud.Personen.Count; i++)
        {
            var p = _inhoud.Personen[i];
            // Persons with blank names never join any group.
            if (p.IsLosseUurhoek ||
                string.IsNullOrWhiteSpace(p.VolledigeNaam))
                continue;

            // Hash ignores case, so "Jan" and "JAN" share a bucket; different names can also share
            // a hash, which UitGroep later separates by comparing the names.
            var hash = BronNaam.Hash(p.VolledigeNaam);
            if (!perHash.TryGetValue(hash, out var emmer))
            {
                emmer = [];
                perHash[hash] = emmer;
                emmers.Add(emmer);
            }

            // i is the position in Personen and becomes Plaats.
            emmer.Add(new PersoonOpPlaats(i, p));
        }

        // Only buckets with at least two persons can contain duplicates.
        return emmers.Where(emmer => emmer.Count > 1);
    }

    /// <inheritdoc/>
    public IEnumerable<Melding> Meldingen() => _inhoud.Meldingen;

    /// <inheritdoc/>
    public IReadOnlyList<PersoonKop> PersonenInMap(int? mapId, long begin, int aantal) =>
        Pagina([.. EchtePersonen().Where(p => p.MapId == mapId).Select(Kop)], begin, aantal);

    /// <inheritdoc/>
    public IReadOnlyList<PersoonKop> ZoekPersonen(
        string tekst, int max, Func<PersoonKop, bool> toegestaan, CancellationToken ct) =>
        [.. EchtePersonen().Select(Kop)
            .Where(k => { ct.ThrowIfCancellationRequested(); return BevatTekst(k, tekst) && toegestaan(k); })
            .Take(max)];

    /// <inheritdoc/>
    public long TelLosseUurhoeken() => _inhoud.Personen.Count(p => p.IsLosseUurhoek);

    /// <inheritdoc/>
    public IReadOnlyList<BronPersoon> LosseUurhoeken(long begin, int aantal) =>
        Pagina([.. LosseUurhoeken()], begin, aantal);

    /// <inheritdoc/>
    public IReadOnlyList<PersoonKop> ZoekKandidaten(string tekst, int max, CancellationToken ct) =>
        ZoekPersonen(tekst, max, _ => true, ct);

    /// <inheritdoc/>
    public PersoonKop? EerstePersoonMetNaam(string naam) =>
        EchtePersonen().Select(Kop)
            .FirstOrDefault(k => string.Equals(k.Naam, naam.Trim(), StringComparison.OrdinalIgnoreCase));

    private IEnumerable<BronPersoon> EchtePersonen() => _inhoud.Personen.Where(p => !p.IsLosseUurhoek);

    private static PersoonKop Kop(BronPersoon p) => new(p.Id, p.VolledigeNaam);

    /// <summary>
    /// Empty or whitespace search text matches every name; otherwise the trimmed text is matched as
    /// a case-insensitive substring.
    /// </summary>
    private static bool BevatTekst(PersoonKop k, string tekst) =>
        string.IsNullOrWhiteSpace(tekst) || k.Naam.Contains(tekst.Trim(), StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Doet niets: de inhoud staat in het geheugen en er is niets te sluiten.
    /// </summary>
    public void Dispose()
    {
        // hier is niets te sluiten
    }

    private static IReadOnlyList<T> Pagina<T>(
        IReadOnlyList<T> lijst, long begin, int aantal)
    {
        ArgumentOutOfRangeException.ThrowIfNegative(begin);
        // aantal must be at least 1.
        ArgumentOutOfRangeException.ThrowIfLessThan(aantal, 1);

        // Starting past the end gives an empty list, which ends the page loops in
        // BronInhoudExtensies.
        if (begin >= lijst.Count)
            return [];

        // The minimum is taken in long before the cast: with 2500 items, begin 2000 and aantal
        // 1000, eind is 2500 and the page holds 500 items.
        var eind = (int)Math.Min(lijst.Count, begin + aantal);
        var deel = new List<T>(eind - (int)begin);
        for (int i = (int)begin; i < eind; i++)
            deel.Add(lijst[i]);
        return deel;
    }
}
