/*
 * Exposes a finished on-disk working file as import content. Every query is passed on to the
 * wrapped Werkbestand, while the folder list, the explicit-parents flag and the two original id
 * maps are fixed at construction. It also acts as selection host by running work on the working
 * file's SQLite connection through MetVerbinding. Disposing it disposes the working file behind
 * all these queries.
 */
namespace Alrevex.Import.Uitwissel;

internal sealed class WerkbestandInhoud : Bron.IBronInhoud, IDisposable, Bron.IPersoonOpzoeker, Selectie.ISelectieHost
{
    private readonly Werkbestand _werkbestand;

    public WerkbestandInhoud(
        Werkbestand werkbestand,
        IReadOnlyList<Bron.BronMap> mappen,
        bool oudersExpliciet,
        IReadOnlyDictionary<int, long> subjectIds,
        IReadOnlyDictionary<int, long> mapIds)
    {
        _werkbestand = werkbestand;
        Mappen = mappen;
        OudersExpliciet = oudersExpliciet;
        OorspronkelijkeSubjectIds = subjectIds;
        OorspronkelijkeMapIds = mapIds;
    }

    /// <summary>
    /// Selection code reaches the connection only inside the callback given to MetVerbinding.
    /// </summary>
    T Selectie.ISelectieHost.Voer<T>(Func<Microsoft.Data.Sqlite.SqliteConnection, T> werk) => _werkbestand.MetVerbinding(werk);

    public IReadOnlyList<Bron.BronMap> Mappen { get; }
    public long AantalPersonen => _werkbestand.AantalPersonen;
    public long AantalHoroscopen => _werkbestand.AantalHoroscopen;
    public bool OudersExpliciet { get; }
    public IReadOnlyDictionary<int, long> OorspronkelijkeSubjectIds { get; }
    public IReadOnlyDictionary<int, long> OorspronkelijkeMapIds { get; }
    /// <summary>
    /// True because the content lives in the working file.
    /// </summary>
    public bool StaatOpSchijf => true;

    /// <summary>
    /// The page size in bytes is read from and written to the working file, not kept here.
    /// </summary>
    internal long PaginaBytes { get => _werkbestand.PaginaBytes; set => _werkbestand.PaginaBytes = value; }

    public IReadOnlyList<Bron.BronPersoon> Personen(long begin, int aantal)
    {
        // Paging needs a start of 0 or more and a count of at least 1; other values throw before
        // the working file is asked.
        ArgumentOutOfRangeException.ThrowIfNegative(begin);
        ArgumentOutOfRangeException.ThrowIfLessThan(aantal, 1);
        return _werkbestand.PersonenPagina(begin, aantal);
    }

    public IReadOnlyList<Bron.BronHoroscoop> Horoscopen(long begin, int aantal)
    {
        // The same argument rules hold for horoscope pages.
        ArgumentOutOfRangeException.ThrowIfNegative(begin);
        ArgumentOutOfRangeException.ThrowIfLessThan(aantal, 1);
        return _werkbestand.HoroscopenPagina(begin, aantal);
    }

    public IReadOnlyList<Bron.BronHoroscoop> HoroscopenVan(int persoonId) => _werkbestand.HoroscopenVan(persoonId);
    public IEnumerable<Bron.BronHoroscoop> HoroscopenZonderPersoon() => _werkbestand.HoroscopenZonderPersoon();
    public bool IsEchtePersoon(int bronId) => _werkbestand.IsEchtePersoon(bronId);
    public IEnumerable<Bron.BronPersoon> LosseUurhoeken() => _werkbestand.LosseUurhoeken();
    public IEnumerable<IReadOnlyList<Bron.PersoonOpPlaats>> NaamGroepenPerHash() => _werkbestand.NaamGroepenPerHash();
    public IEnumerable<Bron.MogelijkeDubbele> MogelijkeDubbelen() => _werkbestand.MogelijkeDubbelen();
    public IEnumerable<Alrevex.Import.Meldingen.Melding> Meldingen() => _werkbestand.AlleMeldingen();

    public IReadOnlyList<Bron.PersoonKop> PersonenInMap(int? mapId, long begin, int aantal) => _werkbestand.PersonenInMap(mapId, begin, aantal);
    public long TelLosseUurhoeken() => _werkbestand.TelLosseUurhoeken();
    public IReadOnlyList<Bron.BronPersoon> LosseUurhoeken(long begin, int aantal) => _werkbestand.LosseUurhoeken(begin, aantal);

    public IReadOnlyList<Bron.PersoonKop> ZoekKandidaten(string tekst, int max, CancellationToken ct) => _werkbestand.ZoekKandidaten(tekst, max, ct);

    public Bron.PersoonKop? EerstePersoonMetNaam(string naam) => _werkbestand.EerstePersoonMetNaam(naam);

    public IReadOnlyList<Bron.PersoonKop> ZoekPersonen(string tekst, int max, Func<Bron.PersoonKop, bool> toegestaan, CancellationToken ct)
        => _werkbestand.ZoekPersonen(tekst, max, toegestaan, ct);

    /// <summary>
    /// After this no query above should be made, since the working file behind them is closed.
    /// </summary>
    public void Dispose() => _werkbestand.Dispose();
}
