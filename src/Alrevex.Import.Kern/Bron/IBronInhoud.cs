using Alrevex.Import.Meldingen;

namespace Alrevex.Import.Bron;

/// <summary>
/// De inhoud uit een bron, met personen en horoscopen die
/// <b>op positie</b> per pagina gelezen worden.
/// </summary>
public interface IBronInhoud : IDisposable, IPersoonOpzoeker
{
    /// <summary>
    /// De mappen uit de bron.
    /// </summary>
    IReadOnlyList<BronMap> Mappen { get; }

    /// <summary>
    /// Aantal personen in de bron.
    /// </summary>
    long AantalPersonen { get; }

    /// <summary>
    /// Aantal horoscopen in de bron.
    /// </summary>
    long AantalHoroscopen { get; }

    /// <summary>
    /// Of de ouders in de bron expliciet zijn opgegeven.
    /// </summary>
    bool OudersExpliciet { get; }

    /// <summary>
    /// De oorspronkelijke subject-id's per bron-id.
    /// </summary>
    IReadOnlyDictionary<int, long> OorspronkelijkeSubjectIds { get; }

    /// <summary>
    /// De oorspronkelijke map-id's per bron-id.
    /// </summary>
    IReadOnlyDictionary<int, long> OorspronkelijkeMapIds { get; }

    /// <summary>
    /// Of de inhoud op schijf staat.
    /// </summary>
    bool StaatOpSchijf { get; }

    /// <summary>
    /// Leest <paramref name="aantal"/> personen vanaf positie
    /// <paramref name="begin"/>. Voorbij het einde wordt een lege lijst teruggegeven.
    /// </summary>
    IReadOnlyList<BronPersoon> Personen(long begin, int aantal);

    /// <summary>
    /// Leest <paramref name="aantal"/> horoscopen vanaf positie
    /// <paramref name="begin"/>. Voorbij het einde wordt een lege lijst teruggegeven.
    /// </summary>
    IReadOnlyList<BronHoroscoop> Horoscopen(long begin, int aantal);

    /// <summary>
    /// In GeheugenBronInhoud an id without horoscopes gives an empty list.
    /// </summary>
    IReadOnlyList<BronHoroscoop> HoroscopenVan(int persoonId);

    /// <summary>
    /// De horoscopen die niet bij een echte persoon horen.
    /// </summary>
    IEnumerable<BronHoroscoop> HoroscopenZonderPersoon();

    /// <summary>
    /// Of het bron-id bij een echte persoon hoort (geen losse uurhoek).
    /// </summary>
    bool IsEchtePersoon(int bronId);

    /// <summary>
    /// De personen die een losse uurhoek zijn.
    /// </summary>
    IEnumerable<BronPersoon> LosseUurhoeken();

    /// <summary>
    /// De groepen van minstens twee personen met dezelfde
    /// <see cref="BronNaam.Hash"/> van hun volledige naam.
    /// </summary>
    IEnumerable<IReadOnlyList<PersoonOpPlaats>> NaamGroepenPerHash();

    /// <summary>
    /// De meldingen die bij het lezen verzameld zijn.
    /// </summary>
    IEnumerable<Melding> Meldingen();

    /// <summary>
    /// De mogelijke dubbele personen, per naamgroep.
    /// </summary>
    public IEnumerable<MogelijkeDubbele> MogelijkeDubbelen() =>
        NaamGroepenPerHash()
            .SelectMany(groep => NaamDubbelen.UitGroep(
                groep.Select(p => (p.Plaats, p.Persoon.Id, p.Persoon.VolledigeNaam))));
}

/// <summary>
/// Het per pagina ophalen van de inhoud uit een <see cref="IBronInhoud"/>.
/// </summary>
public static class BronInhoudExtensies
{
    /// <summary>
    /// De standaardgrootte van een pagina.
    /// </summary>
    public const int StandaardPagina = 1000;

    /// <summary>
    /// De personen, per pagina, met de beginpositie van elke pagina.
    /// </summary>
    public static IEnumerable<(long Begin, IReadOnlyList<BronPersoon> Blok)> PersonenPaginas(
        this IBronInhoud inhoud, int pagina = StandaardPagina)
    {
        // This method is not an iterator, so the null check throws at call time. The page-size
        // check inside Paginas only runs when enumeration starts.
        ArgumentNullException.ThrowIfNull(inhoud);
        // AantalPersonen is read once, when this is called; later changes to the count are not
        // seen.
        return Paginas(inhoud.AantalPersonen, pagina,
            (begin, aantal) => inhoud.Personen(begin, aantal));
    }

    /// <summary>
    /// De horoscopen, per pagina, met de beginpositie van elke pagina.
    /// </summary>
    public static IEnumerable<(long Begin, IReadOnlyList<BronHoroscoop> Blok)> HoroscopenPaginas(
        this IBronInhoud inhoud, int pagina = StandaardPagina)
    {
        ArgumentNullException.ThrowIfNull(inhoud);
        return Paginas(inhoud.AantalHoroscopen, pagina,
            (begin, aantal) => inhoud.Horoscopen(begin, aantal));
    }

    /// <summary>
    /// De pagina met losse uurhoeken waarin positie <paramref name="index"/> valt,
    /// met de beginpositie van die pagina.
    /// </summary>
    public static (long Begin, IReadOnlyList<BronPersoon> Blok) LosseUurhoekPaginaMet(
        this IBronInhoud inhoud, long index, int pagina)
    {
        ArgumentNullException.ThrowIfNull(inhoud);
        ArgumentOutOfRangeException.ThrowIfNegative(index);
        ArgumentOutOfRangeException.ThrowIfLessThan(pagina, 1);

        // Starts at the page boundary of index; for example, index 2500 with pagina 1000 starts at
        // 2000. A short page moves begin on by its real size until index falls inside a block. An
        // empty block ends the search with an empty page.
        for (long begin = (index / pagina) * pagina; ;)
        {
            var blok = inhoud.LosseUurhoeken(begin, pagina);
            if (blok.Count == 0 || index < begin + blok.Count)
                return (begin, blok);

            begin += blok.Count;
        }
    }

    /// <summary>
    /// De losse uurhoeken, per pagina, met de beginpositie van elke pagina.
    /// </summary>
    public static IEnumerable<(long Begin, IReadOnlyList<BronPersoon> Blok)> LosseUurhoekPaginas(
        this IBronInhoud inhoud, int pagina = StandaardPagina)
    {
        ArgumentNullException.ThrowIfNull(inhoud);
        // The method group binds to the LosseUurhoeken(long, int) overload that the delegate type
        // asks for.
        return Paginas(inhoud.TelLosseUurhoeken(), pagina, inhoud.LosseUurhoeken);
    }

    private static IEnumerable<(long Begin, IReadOnlyList<T> Blok)> Paginas<T>(
        long totaal, int pagina,
        Func<long, int, IReadOnlyList<T>> lees)
    {
        ArgumentOutOfRangeException.ThrowIfLessThan(pagina, 1);

        // The loop stops at totaal or at the first empty block. A count larger than the real
        // number of rows therefore cannot loop forever, and a smaller count ends early.
        for (long begin = 0; begin < totaal;)
        {
            var blok = lees(begin, pagina);
            if (blok.Count == 0)
                yield break;

            yield return (begin, blok);
            // Advancing by the block size rather than by pagina keeps a short page from skipping
            // items.
            begin += blok.Count;
        }
    }

    /// <summary>
    /// Alle personen, pagina na pagina gelezen.
    /// </summary>
    public static IEnumerable<BronPersoon> AllePersonen(
        this IBronInhoud inhoud, int pagina = StandaardPagina)
    {
        // This is an iterator, so nothing is read, and no argument is checked, until the result is
        // enumerated.
        foreach (var (_, blok) in inhoud.PersonenPaginas(pagina))
            foreach (var persoon in blok)
                yield return persoon;
    }

    /// <summary>
    /// Alle horoscopen, pagina na pagina gelezen.
    /// </summary>
    public static IEnumerable<BronHoroscoop> AlleHoroscopen(
        this IBronInhoud inhoud, int pagina = StandaardPagina)
    {
        foreach (var (_, blok) in inhoud.HoroscopenPaginas(pagina))
            foreach (var horoscoop in blok)
                yield return horoscoop;
    }

    /// <summary>
    /// Leest de hele inhoud in het geheugen in als <see cref="BronInhoud"/>.
    /// </summary>
    public static BronInhoud NaarBronInhoud(this IBronInhoud inhoud)
    {
        ArgumentNullException.ThrowIfNull(inhoud);

        // Personen, horoscopen and meldingen are read fully into new lists. Mappen and both id
        // dictionaries are passed on as they are.
        return new BronInhoud(
            inhoud.Mappen,
            [.. inhoud.AllePersonen()],
            [.. inhoud.AlleHoroscopen()],
            [.. inhoud.Meldingen()],
            inhoud.OudersExpliciet,
            inhoud.OorspronkelijkeSubjectIds,
            inhoud.OorspronkelijkeMapIds);
    }
}
