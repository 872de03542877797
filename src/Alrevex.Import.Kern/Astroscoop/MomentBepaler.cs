using SwissEphNet;

namespace Alrevex.Import.Astroscoop;

/// <summary>
/// Berekent wanneer de zon een bepaalde ecliptische lengte passeert.
/// </summary>
/// <remarks>
/// Gebruikt voor twee dingen: de zonneterugkeer en de
/// seizoenenpunten. Beide komen neer op dezelfde vraag — "op welk moment staat
/// de zon op precies deze lengte?" — en worden daarom op dezelfde wijze berekend.
/// </remarks>
public sealed class MomentBepaler : IDisposable
{
    private readonly SwissEph _ephemeride = new SwissEph();

    private bool _afgesloten;

    /// <summary>
    /// The Moshier ephemeris needs no data files. SEFLG_SPEED fills werk[3], which the Newton step
    /// uses.
    /// </summary>
    private const int Vlaggen = SwissEph.SEFLG_MOSEPH | SwissEph.SEFLG_SPEED;

    /// <summary>Gemiddelde zonnebeweging in graden per dag.</summary>
    private const double GraadPerDag = 0.9856;

    /// <summary>Toegestane afwijking, in graden.</summary>
    private const double Nauwkeurigheid = 1e-7;

    /// <summary>
    /// Maximum aantal Newton-Raphson-iteraties.
    /// </summary>
    private const int MaximaalAantalStappen = 40;

    /// <summary>Laat de ephemeride los.</summary>
    public void Dispose()
    {
        // Dispose can be called more than once; only the first call closes the ephemeris.
        if (_afgesloten) return;
        _afgesloten = true;
        _ephemeride.swe_close();
    }

    /// <summary>De zonnelengte op een moment, in graden.</summary>
    public double ZonLengte(DateTimeOffset utc)
    {
        return ZonLengteOpJd(NaarJuliaanseDag(utc));
    }

    /// <summary>
    /// De zonneterugkeer: het moment waarop de zon in het gegeven kalenderjaar
    /// weer op haar lengte van de geboorte staat.
    /// </summary>
    public DateTimeOffset ZonneReturn(DateTimeOffset geboorteUtc, int jaar)
    {
        // The target longitude is the Sun's position at the birth moment.
        var doelLengte = ZonLengte(geboorteUtc);

        // Zelfde maand en dag als bij de geboorte, in het gekozen jaar — zo
        // ligt de startgok dicht bij het antwoord. Een 29ste februari
        // wordt in andere jaren de 28ste.
        var geboorte = geboorteUtc.UtcDateTime;
        // Example: for a birth on 29 February, the start guess in 2023 is 28 February.
        var dag      = Math.Min(geboorte.Day, DateTime.DaysInMonth(jaar, geboorte.Month));

        var startGok = new DateTime(jaar, geboorte.Month, dag,
            geboorte.Hour, geboorte.Minute, geboorte.Second, DateTimeKind.Utc);

        // A start guess near the answer keeps Newton-Raphson on this year's crossing rather than a
        // neighbouring one.
        return ZoekLengte(NaarJuliaanseDag(new DateTimeOffset(startGok)), doelLengte);
    }

    /// <summary>
    /// Het moment waarop de zon een seizoenenpunt passeert in het gegeven jaar.
    /// </summary>
    public DateTimeOffset Ingres(int jaar, Seizoenspunt punt)
    {
        // The target is the enum's numeric value times 90, so the enum numbering fixes the degree
        // of each point.
        var doelLengte = (int)punt * 90.0;
        var (maand, dag) = punt switch
        {
            Seizoenspunt.Lentepunt  => (3, 20),
            Seizoenspunt.Zomerpunt  => (6, 21),
            Seizoenspunt.Herfstpunt => (9, 23),
            Seizoenspunt.Winterpunt => (12, 21),
            _ => throw new ArgumentOutOfRangeException(nameof(punt), punt, "Onbekend seizoenspunt.")
        };

        // Startgok op de gebruikelijke datum; Newton-Raphson doet de rest.
        var startGok = new DateTime(jaar, maand, dag, 12, 0, 0, DateTimeKind.Utc);

        return ZoekLengte(NaarJuliaanseDag(new DateTimeOffset(startGok)), doelLengte);
    }

    /// <summary>Zoekt het moment waarop de zon op de doellengte staat.</summary>
    private DateTimeOffset ZoekLengte(double beginJd, double doelLengte)
    {
        var jd = beginJd;

        for (var stap = 0; stap < MaximaalAantalStappen; stap++)
        {
            var (lengte, snelheid) = ZonLengteEnSnelheid(jd);

            // Normalising keeps crossings at 0°/360° small. Example: at 359.9° with a target of
            // 0.1°, the deviation is -0.2°, not 359.8°.
            var afwijking = NormaliseerNaarHalfrond(lengte - doelLengte);

            if (Math.Abs(afwijking) < Nauwkeurigheid)
            {
                return NaarUtc(jd);
            }

            // Bij een snelheid van nagenoeg nul wordt met de gemiddelde
            // beweging gerekend.
            var werkelijkeSnelheid = Math.Abs(snelheid) > 1e-6
                ? snelheid
                : GraadPerDag;

            // Example: with a deviation of +0.5° and a speed of about 1°/day, the next guess is
            // half a day earlier.
            jd -= afwijking / werkelijkeSnelheid;
        }

        // If the search has not converged after the maximum number of steps, it throws rather than
        // returning an approximate moment.
        throw new InvalidOperationException($"Zonnestand op {doelLengte:F6}° niet gevonden binnen {MaximaalAantalStappen} stappen.");
    }

    /// <summary>De zonnelengte op een gegeven juliaanse dag.</summary>
    private double ZonLengteOpJd(double jd)
    {
        return ZonLengteEnSnelheid(jd).Lengte;
    }

    /// <summary>Zonnelengte en snelheid van de zonnelengte in één aanroep.</summary>
    private (double Lengte, double Snelheid) ZonLengteEnSnelheid(double jd)
    {
        // Calls after Dispose throw here rather than reaching the closed ephemeris.
        ObjectDisposedException.ThrowIf(_afgesloten, this);

        var werk = new double[6];
        string? foutmelding = null;
        var retour = _ephemeride.swe_calc_ut(jd, SwissEph.SE_SUN, Vlaggen, werk, ref foutmelding);

        if (retour < 0)
        {
            throw new InvalidOperationException("Zonspositie kon niet berekend worden: " + foutmelding);
        }

        // werk[0] is the ecliptic longitude in degrees, and werk[3] is its speed in degrees per
        // day.
        return (werk[0], werk[3]);
    }

    /// <summary>Omrekening naar juliaanse dag.</summary>
    private static double NaarJuliaanseDag(DateTimeOffset utc)
    {
        return Tijd.JuliaanseDag.Van(utc.UtcDateTime);
    }

    /// <summary>Omrekening terug naar een <see cref="DateTimeOffset"/> in UTC.</summary>
    private static DateTimeOffset NaarUtc(double jd)
    {
        // SpecifyKind zet de soort op UTC zonder een omrekening uit te voeren.
        if (!Tijd.JuliaanseDag.ProbeerNaarMoment(jd, out var moment))
        {
            throw new InvalidOperationException($"Berekend moment (JD {jd}) valt buiten het bereik van DateTime.");
        }

        return new DateTimeOffset(DateTime.SpecifyKind(moment, DateTimeKind.Utc));
    }

    /// <summary>Herleidt graden tot het interval <c>[-180°, 180°]</c>.</summary>
    private static double NormaliseerNaarHalfrond(double graden)
    {
        // The % operator keeps the sign of the dividend, so the value lies in (-360, 360) before
        // the two corrections below.
        var genormaliseerd = graden % 360.0;

        if (genormaliseerd >  180.0) genormaliseerd -= 360.0;
        if (genormaliseerd < -180.0) genormaliseerd += 360.0;

        return genormaliseerd;
    }
}
