/*
 * Immutable records that carry imported groups, persons and horoscopes, plus an optional list of
 * messages gathered along the way.
 */
using Alrevex.Import.Meldingen;

namespace Alrevex.Import.Astroscoop;

public sealed record AstroscoopHoroscoop(
    short PersoonType,   int PersoonId,    short Nummer,         string Naam,
    short? Soort,        double? Moment,   short? Jaar,
    short? SeizoenPunt,  short? Harmonische,
    string Stad,         string Land,      int? Noord,           int? Oost,
    bool SiderischeDierenriem,
    short? Huizensysteem);

/// <summary>
/// Meldingen defaults to null when omitted, so readers must handle null as well as an empty list.
/// </summary>
public sealed record AstroscoopInhoud(
    IReadOnlyList<AstroscoopGroep>     Groepen,
    IReadOnlyList<AstroscoopPersoon>   Personen,
    IReadOnlyList<AstroscoopHoroscoop> Horoscopen,
    IReadOnlyList<Melding>?            Meldingen = null);
