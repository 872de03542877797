/*
 * Declares a disposable internal store for an import plan. It keeps messages per PlanStroom,
 * planned persons with their sequence numbers and parent charts, and marks for entries keyed by
 * order and index. It also holds planned charts grouped by target source id or by key number.
 * Because it is IDisposable, callers must dispose it after use.
 */
using Alrevex.Import.Meldingen;

namespace Alrevex.Import.Plan;

internal interface IPlanOpslag : IDisposable
{
    /// <summary>
    /// The volg parameter defaults to -1 when the caller passes none.
    /// </summary>
    void VoegMelding(PlanStroom stroom, Melding melding, long volg = -1);

    IEnumerable<Melding> Meldingen(PlanStroom stroom);

    void WisMeldingen(PlanStroom stroom);

    long VoegGeplandePersoonToe(int bronId, string naam, IReadOnlyCollection<int> volgnummers, int? grootsteVolgnummerZonderOuders, IReadOnlyList<OuderKaartInvoer> ouderKaarten);

    bool IsGepland(int persoonId, int volgnummer);

    IEnumerable<OuderKaart> OuderKaarten();

    void MarkeerOngeldig(long volgorde, int index);

    bool IsOngeldig(long volgorde, int index);

    long? EerstGeplandeVolgorde(int bronId);

    int? GrootsteVolgnummerVanEerste(int bronId);

    void VoegToewijzingToe(int doelBronId, GeplandeHoroscoop kaart);

    IReadOnlyList<GeplandeHoroscoop> Toewijzingen(int doelBronId);

    void VoegBijBestaandeToe(GeplandeUurhoekBijBestaande uurhoek);

    IEnumerable<GeplandeUurhoekBijBestaande> BijBestaande();

    void VoegNieuweKaartToe(int sleutelNummer, GeplandeHoroscoop kaart);

    IReadOnlyList<GeplandeHoroscoop> NieuweKaarten(int sleutelNummer);
}
