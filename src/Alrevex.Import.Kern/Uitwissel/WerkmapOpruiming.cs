/*
 * Runs the working-directory sweeps for process start and end. It uses the default work map unless
 * a root is given, and turns failures into trace warnings instead of exceptions.
 */
using System.Diagnostics;

namespace Alrevex.Import.Uitwissel;

/// <summary>
/// Het opruimen van werkmappen bij het starten en beëindigen van het proces.
/// </summary>
public static class WerkmapOpruiming
{
    public static int RuimOpBijStart(string? wortel = null)
    {
        try
        {
            string map = wortel ?? Doel.AlrevexDoel.WerkMap();
            // SorteerMap is swept first; the returned count covers only directories removed by
            // Werkmap.RuimOp, and any exception yields a warning and 0.
            SorteerMap.RuimOp(map);
            return Werkmap.RuimOp(map);
        }
        catch (Exception fout)
        {
            Trace.TraceWarning("[Werkmap] Opruimen bij het opstarten mislukte (" + fout.GetType().Name + ").");
            return 0;
        }
    }

    public static bool WachtOpOpruimenBijEinde(string? wortel = null, TimeSpan? max = null)
    {
        try
        {
            string map = wortel ?? Doel.AlrevexDoel.WerkMap();
            // Waits five seconds unless told otherwise; a timeout only logs a warning, since the
            // next start sweeps leftovers.
            bool opgeruimd = Werkmap.WachtOpOpruimen(map, max ?? TimeSpan.FromSeconds(5));
            if (!opgeruimd)
            {
                Trace.TraceWarning("[Werkmap] Een werkmap was bij het einde van het proces nog niet opgeruimd; de volgende start doet dat.");
            }
            return opgeruimd;
        }
        catch (Exception fout) when (fout is IOException or UnauthorizedAccessException or ArgumentException or NotSupportedException)
        {
            Trace.TraceWarning("[Werkmap] Wachten op het opruimen aan het einde mislukte (" + fout.GetType().Name + ").");
            return false;
        }
    }
}
