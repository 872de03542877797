namespace Alrevex.Import.Uitwissel;

internal sealed class WerkbestandInhoud : Bron.IBronInhoud, IDisposable, Bron.IPersoonOpzoeker, Selectie.ISelectieHost
{
    private readonly Werkbestand _ow;

    public WerkbestandInhoud(
        Werkbestand werkbestand,
        IReadOnlyList<Bron.BronMap> mappen,
        bool oudersExpliciet,
        IReadOnlyDictionary<int, long> subjectIds,
        IReadOnlyDictionary<int, long> mapIds)
    {
        _ow = werkbestand;
        Mappen = mappen;
        OudersExpliciet = oudersExpliciet;
        OorspronkelijkeSubjectIds = subjectIds;
        OorspronkelijkeMapIds = mapIds;
    }

    T Selectie.ISelectieHost.Voer<T>(Func<Microsoft.Data.Sqlite.SqliteConnection, T> werk) => _ow.MetVerbinding(werk);

    public IReadOnlyList<Bron.BronMap> Mappen { get; }
    public long AantalPersonen => _ow.AantalPersonen;
    public long AantalHoroscopen => _ow.AantalHoroscopen;
    public bool OudersExpliciet { get; }
    public IReadOnlyDictionary<int, long> OorspronkelijkeSubjectIds { get; }
    public IReadOnlyDictionary<int, long> OorspronkelijkeMapIds { get; }
    public bool StaatOpSchijf => true;

    internal long PaginaBytes { get => _ow.PaginaBytes; set => _ow.PaginaBytes = value; }

    public IReadOnlyList<Bron.BronPersoon> Personen(long begin, int aantal)
    {
        ArgumentOutOfRangeException.ThrowIfNegative(begin);
        ArgumentOutOfRangeException.ThrowIfLessThan(aantal, 1);
        return _ow.PersonenPagina(begin, aantal);
    }

    public IReadOnlyList<Bron.BronHoroscoop> Horoscopen(long begin, int aantal)
    {
        ArgumentOutOfRangeException.ThrowIfNegative(begin);
        ArgumentOutOfRangeException.ThrowIfLessThan(aantal, 1);
        return _ow.HoroscopenPagina(begin, aantal);
    }

    public IReadOnlyList<Bron.BronHoroscoop> HoroscopenVan(int persoonId) => _ow.HoroscopenVan(persoonId);
    public IEnumerable<Bron.BronHoroscoop> HoroscopenZonderPersoon() => _ow.HoroscopenZonderPersoon();
    public bool IsEchtePersoon(int bronId) => _ow.IsEchtePersoon(bronId);
    public IEnumerable<Bron.BronPersoon> LosseUurhoeken() => _ow.LosseUurhoeken();
    public IEnumerable<IReadOnlyList<Bron.PersoonOpPlaats>> NaamGroepenPerHash() => _ow.NaamGroepenPerHash();
    public IEnumerable<Bron.MogelijkeDubbele> MogelijkeDubbelen() => _ow.MogelijkeDubbelen();
    public IEnumerable<Alrevex.Import.Meldingen.Melding> Meldingen() => _ow.AlleMeldingen();

    public IReadOnlyList<Bron.PersoonKop> PersonenInMap(int? mapId, long begin, int aantal) => _ow.PersonenInMap(mapId, begin, aantal);
    public long TelLosseUurhoeken() => _ow.TelLosseUurhoeken();
    public IReadOnlyList<Bron.BronPersoon> LosseUurhoeken(long begin, int aantal) => _ow.LosseUurhoeken(begin, aantal);

    public IReadOnlyList<Bron.PersoonKop> ZoekKandidaten(string tekst, int max, CancellationToken ct) => _ow.ZoekKandidaten(tekst, max, ct);

    public Bron.PersoonKop? EerstePersoonMetNaam(string naam) => _ow.EerstePersoonMetNaam(naam);

    public IReadOnlyList<Bron.PersoonKop> ZoekPersonen(string tekst, int max, Func<Bron.PersoonKop, bool> toegestaan, CancellationToken ct)
        => _ow.ZoekPersonen(tekst, max, toegestaan, ct);

    public void Dispose() => _ow.Dispose();
}
