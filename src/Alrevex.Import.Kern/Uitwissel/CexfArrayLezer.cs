using Alrevex.Import.Bron;

namespace Alrevex.Import.Uitwissel;

/// <summary>
/// Leest een array van een .cexf-bestand één item per keer.
/// </summary>
internal static class CexfArrayLezer
{
    /// <summary>
    /// Opent de bron bij <paramref name="begin"/> (de <c>[</c> van de array) en roept <paramref name="ruw"/>
    /// aan voor elk element, met zijn ruwe json. De stroom wordt daarna gesloten.
    /// </summary>
    public static void LeesElementen(Func<long, Stream> open, long begin, Action<byte[]> ruw, int voorbewerktBuffer, int jsonBuffer)
    {
        using Stream bron = open(begin);
        // The using keeps the stream open until the last element has been passed to ruw, so ruw
        // always runs against an open source.
        foreach (byte[] element in new CexfRecordReeksBieder(bron, 0, int.MaxValue, CancellationToken.None,
                     Math.Max(voorbewerktBuffer, jsonBuffer), long.MaxValue))
        {
            ruw(element);
        }
    }

    private static BronLeesFoutException Gewijzigd(string reden, Exception? oorzaak) =>
        new(BronLeesFoutSoort.Gewijzigd, $"Het .cexf-bestand is veranderd terwijl het gelezen werd: {reden}", oorzaak: oorzaak);
}
