namespace Alrevex.Import.Quickchart;

/// <summary>Het schrijven van waarden in de vorm van Quick*Chart.</summary>
public static class QuickchartSchrijver
{
    /// <summary>
    /// Splitst een datum in maand, dag en jaar; <see langword="false"/> als het jaar buiten 1 tot en met 9999 valt.
    /// </summary>
    public static bool Datum(DateTime datum, out int maand, out int dag, out int jaar)
    {
        (maand, dag, jaar) = (datum.Month, datum.Day, datum.Year);
        // The out values are set before the check, so they are filled even when false is returned.
        return jaar is >= 1 and <= 9999;
    }
}
