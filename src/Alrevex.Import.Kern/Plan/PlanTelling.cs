using System.Collections.Generic;

namespace Alrevex.Import.Plan;

/// <summary>
/// De tellingen van een plan: nieuwe en hergebruikte mappen, personen, horoscopen, zelf berekende
/// momenten, meldingen en het aantal personen per map.
/// </summary>
public sealed record PlanTelling(
    int AantalNieuweMappen,
    int AantalHergebruikteMappen,
    long AantalPersonen,
    long AantalHoroscopen,
    long AantalZelfBerekendeMomenten,
    long AantalMeldingen,
    IReadOnlyDictionary<int, long> PersonenPerMap);
