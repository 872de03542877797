using Alrevex.Import.Tijd;

namespace Alrevex.Import.Astroscoop;

/// <summary>
/// Omrekening van de getallen zoals Astroscoop ze bewaart: coördinaten als DDMMSS (negatief = zuid of west),
/// het moment als lokale juliaanse dag en de tijdzone als GMT-verschil in dagen met een zomertijdvlag.
/// </summary>
public static class AstroscoopConversie
{
    /// <summary>De grootste afwijking van UTC die nog als tijdzone geldt.</summary>
    private static readonly TimeSpan GrootsteOffset = TimeSpan.FromHours(14);

    /// <summary>Noorderbreedte als DDMMSS (522200 = 52°22'00"); negatief is zuiderbreedte.</summary>
    public static bool ProbeerBreedtegraad(int ddmmss, out double graden) => ProbeerGraden(ddmmss, 90, out graden);

    /// <summary>Oosterlengte als DDDMMSS (45400 = 4°54'00"); negatief is westerlengte.</summary>
    public static bool ProbeerLengtegraad(int ddmmss, out double graden) => ProbeerGraden(ddmmss, 180, out graden);

    /// <summary>
    /// De lokale juliaanse dag als lokale tijd, op hele seconden afgerond.
    /// </summary>
    public static bool ProbeerLokaleTijd(double jd, out DateTime lokaal) => JuliaanseDag.ProbeerNaarMoment(jd, out lokaal);

    /// <summary>
    /// De afwijking van UTC, oost positief: het GMT-verschil in dagen, plus een uur als de zomertijd aan staat.
    /// Op hele seconden afgerond.
    /// </summary>
    public static bool ProbeerOffset(double gmtDeltaDagen, bool zomertijd, out TimeSpan offset)
    {
        offset = default;
        if (double.IsNaN(gmtDeltaDagen) || double.IsInfinity(gmtDeltaDagen))
        {
            return false;
        }

        // Example: 0.0416667 days × 86400 = 3600 seconds, one hour east. Halves round away from
        // zero, so -0.5 s becomes -1 s.
        double seconden = Math.Round(gmtDeltaDagen * JuliaanseDag.SecondenPerDag, MidpointRounding.AwayFromZero);
        // The limit is checked before the summer-time hour is added, so the result can reach 15
        // hours.
        if (Math.Abs(seconden) > GrootsteOffset.TotalSeconds)
        {
            return false;
        }

        offset = TimeSpan.FromSeconds(seconden) + (zomertijd ? TimeSpan.FromHours(1) : TimeSpan.Zero);
        return true;
    }

    private static bool ProbeerGraden(int ddmmss, int maximum, out double graden)
    {
        graden = 0;
        // Widening to long keeps Math.Abs from overflowing on int.MinValue.
        long waarde = Math.Abs((long)ddmmss);
        // Example: 522230 gives 52°, 22', 30", which is 52 + 22/60 + 30/3600 = 52.375.
        long graad = waarde / 10000;
        long minuut = waarde / 100 % 100;
        long seconde = waarde % 100;
        if (minuut > 59 || seconde > 59)
        {
            return false;
        }

        graden = graad + minuut / 60.0 + seconde / 3600.0;
        // The maximum is tested on the magnitude before the sign is applied, so 900000 passes and
        // 900001 fails.
        if (graden > maximum)
        {
            graden = 0;
            return false;
        }

        if (ddmmss < 0)
        {
            graden = -graden;
        }

        return true;
    }
}
