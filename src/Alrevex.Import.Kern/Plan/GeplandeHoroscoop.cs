/*
 * Immutable data record describing one planned chart: a UTC moment and time zone id, latitude,
 * longitude and place name, with further settings.
 */
using Alrevex.Import.Bron;

namespace Alrevex.Import.Plan;

/// <summary>
/// Every parameter after Plaatsnaam is optional; omitted ones default to zero, empty string, false
/// or null.
/// </summary>
public sealed record GeplandeHoroscoop(
    string Soort,
    string Label,
    DateTimeOffset MomentUtc,
    string TijdzoneId,
    double Breedtegraad,
    double Lengtegraad,
    string Plaatsnaam,
    double DirectieWaarde = 0,
    string DirectieMethode = "",
    bool MomentZelfBerekend = false,
    double Hoogte = 0,
    string? Vraag = null,
    string? HeersersOverrideJson = null,
    int? HeersersOverrideVersie = null,
    IReadOnlyList<BronNotitie>? Notities = null,
    int Volgnummer = 0,
    BronKaartVerwijzing? Ouder1 = null,
    BronKaartVerwijzing? Ouder2 = null,
    bool OudersExpliciet = false,
    int ZodiacSysteem = 0,
    int Ayanamsa = 0);
