/*
 * Declares person lookups: paging through a folder by start and count, and searches capped by a
 * maximum with cancellation. It also counts and pages loose horary entries, and fetches the first
 * person with a name, or null.
 */
namespace Alrevex.Import.Bron;

public interface IPersoonOpzoeker
{
    IReadOnlyList<PersoonKop> PersonenInMap(int? mapId, long begin, int aantal);

    IReadOnlyList<PersoonKop> ZoekPersonen(string tekst, int max, Func<PersoonKop, bool> toegestaan, CancellationToken ct);

    long TelLosseUurhoeken();

    IReadOnlyList<BronPersoon> LosseUurhoeken(long begin, int aantal);

    IReadOnlyList<PersoonKop> ZoekKandidaten(string tekst, int max, CancellationToken ct);

    PersoonKop? EerstePersoonMetNaam(string naam);
}
