namespace Alrevex.Import.Bron;

/// <summary>
/// De herkenbare stand van een bronbestand voor en na het lezen: de lengte en het schrijfmoment.
/// </summary>
/// <remarks>
/// Wordt het bestand tussen het bepalen van de stand en het lezen vervangen, dan meldt
/// <see cref="ControleerOngewijzigd"/> dat met <see cref="BronLeesFoutSoort.Gewijzigd"/>.
/// </remarks>
public readonly record struct BestandsStand(long Lengte, DateTime LaatstGewijzigdUtc)
{
    /// <summary>Haalt de stand van het bestand op.</summary>
    /// <exception cref="BronLeesFoutException">
    /// Het bestand bestaat niet of is niet te lezen (<see cref="BronLeesFoutSoort.NietLeesbaar"/>).
    /// </exception>
    public static BestandsStand Van(string pad)
    {
        try
        {
            // Length is read first; for a missing file it throws FileNotFoundException, an
            // IOException, so a missing file ends up as NietLeesbaar.
            var info = new FileInfo(pad);
            return new BestandsStand(info.Length, info.LastWriteTimeUtc);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            throw new BronLeesFoutException(BronLeesFoutSoort.NietLeesbaar, "Kon het bestand niet lezen: " + ex.Message, 0, 0, ex.Message, ex);
        }
    }

    /// <summary>
    /// Controleert dat het bestand op <paramref name="pad"/> nog dezelfde lengte en hetzelfde
    /// schrijfmoment heeft.
    /// </summary>
    /// <param name="soort">De soort bestand, voor in de melding.</param>
    /// <exception cref="BronLeesFoutException">
    /// Het bestand is gewijzigd, verdwenen of niet meer te lezen (<see cref="BronLeesFoutSoort.Gewijzigd"/>).
    /// </exception>
    public void ControleerOngewijzigd(string pad, string soort)
    {
        BestandsStand nu;
        try
        {
            nu = Van(pad);
        }
        catch (BronLeesFoutException ex)
        {
            // Een verdwenen of onleesbaar bestand geldt eveneens als gewijzigd.
            throw Gewijzigd(soort, "het bestand is verdwenen of niet meer te lezen", ex);
        }
        // Length is checked before the write time, so a size change is reported with both byte
        // counts rather than as a changed write time.
        if (nu.Lengte != Lengte)
        {
            throw Gewijzigd(soort, $"de lengte was {Lengte} bytes en is {nu.Lengte} bytes", null);
        }
        // Exact comparison: a rewrite that keeps the same length is caught only through this write
        // time.
        if (nu.LaatstGewijzigdUtc != LaatstGewijzigdUtc)
        {
            throw Gewijzigd(soort, "het schrijfmoment van het bestand is veranderd", null);
        }
    }

    /// <summary>
    /// Shared by every check in ControleerOngewijzigd, so all its outcomes carry the Gewijzigd kind
    /// and the same message prefix.
    /// </summary>
    internal static BronLeesFoutException Gewijzigd(string soort, string reden, Exception? oorzaak) => new(
        BronLeesFoutSoort.Gewijzigd,
        "Het " + soort + "-bestand is veranderd terwijl het gelezen werd: " + reden,
        0,
        0,
        null,
        oorzaak);
}
