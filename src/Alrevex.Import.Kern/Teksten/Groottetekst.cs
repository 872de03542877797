using System.Globalization;

namespace Alrevex.Import.Teksten;

/// <summary>
/// Geschaalde grootteaanduidingen (1024-machten: B, KiB, MiB, GiB, TiB) met een
/// cultuurgebonden decimaalteken. Alleen het scheidingsteken volgt de cultuur;
/// de eenheidsafkortingen zijn standaard de binaire.
/// </summary>
internal static class Groottetekst
{
    /// <summary>De binaire eenheden: B, KiB, MiB, GiB, TiB.</summary>
    public static readonly string[] Binair = { "B", "KiB", "MiB", "GiB", "TiB" };

    /// <summary>De Franse eenheden (octets): o, Kio, Mio, Gio, Tio.</summary>
    public static readonly string[] Frans = { "o", "Kio", "Mio", "Gio", "Tio" };

    public static string Formatteer(long bytes, CultureInfo cultuur, string[]? eenheden = null)
    {
        var schalen = eenheden ?? Binair;
        double waarde = bytes;
        int eenheid = 0;
        // The last unit caps the loop, so larger sizes keep growing in it, such as 2048 TiB.
        // Negative sizes never enter and stay in bytes.
        while (waarde >= 1024 && eenheid < schalen.Length - 1)
        {
            // 1536 bytes divides once to 1.5, shown as "1,5 KiB" under nl.
            waarde /= 1024;
            eenheid++;
        }
        return eenheid == 0
            ? string.Create(cultuur, $"{bytes} {schalen[0]}")     // tot 1 KiB: het exacte aantal bytes
            : $"{waarde.ToString("0.#", cultuur)} {schalen[eenheid]}";
    }
}
