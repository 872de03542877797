namespace Alrevex.Import.Tijd;

/// <summary>
/// Omrekening tussen een kalendermoment en de Juliaanse dag.
/// </summary>
public static class JuliaanseDag
{
    /// <summary>De Juliaanse dag van het MJD-nulpunt, 17 november 1858.</summary>
    public const double MjdBasis = 2400000.5;

    /// <summary>De seconden in een kalenderdag.</summary>
    public const double SecondenPerDag = 86400.0;

    /// <summary>Het MJD-nulpunt: middernacht van 17 november 1858.</summary>
    public static readonly DateTime Nulpunt = new(1858, 11, 17, 0, 0, 0, DateTimeKind.Unspecified);

    /// <summary>De kleinste afstand in seconden tot het nulpunt die een `DateTime` nog kan dragen.</summary>
    public static readonly double MinimaleSeconden = (DateTime.MinValue - Nulpunt).TotalSeconds;

    /// <summary>De grootste afstand in seconden tot het nulpunt die een `DateTime` nog kan dragen.</summary>
    public static readonly double MaximaleSeconden = (DateTime.MaxValue - Nulpunt).TotalSeconds;

    /// <summary>
    /// De Juliaanse dag van het moment.
    /// </summary>
    public static double Van(DateTime moment) => MjdBasis + (moment - Nulpunt).TotalDays;

    /// <summary>
    /// Maakt het moment van een Juliaanse dag, op hele seconden afgerond; `NaN`, `Infinity` en een dag buiten het DateTime-bereik laten de omzetting mislukken.
    /// </summary>
    public static bool ProbeerNaarMoment(double juliaanseDag, out DateTime moment)
    {
        moment = default;
        if (double.IsNaN(juliaanseDag) || double.IsInfinity(juliaanseDag))
        {
            return false;
        }
        // Rounds half a second away from zero, so MJD 0 plus 0.5 s becomes 1 s past the zero
        // point. The range check below therefore tests exactly the value that is added.
        double seconden = Math.Round((juliaanseDag - MjdBasis) * SecondenPerDag, MidpointRounding.AwayFromZero);
        // Checked before the cast and AddTicks, so neither is reached with a count that a DateTime
        // cannot hold.
        if (seconden < MinimaleSeconden || seconden > MaximaleSeconden)
        {
            return false;
        }
        // Whole seconds times TicksPerSecond give an exact tick count; the range check keeps the
        // cast within long.
        moment = Nulpunt.AddTicks((long)seconden * TimeSpan.TicksPerSecond);
        return true;
    }
}
