/*
 * Immutable record pairing an existing person's id and name with one planned chart.
 */
namespace Alrevex.Import.Plan;

public sealed record GeplandeUurhoekBijBestaande(
    int PersoonId,
    string PersoonNaam,
    GeplandeHoroscoop Kaart);
