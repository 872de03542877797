using System;
using System.IO;

namespace Alrevex.Import.Plan;

/// <summary>
/// De ECHTE <see cref="IVrijeRuimte"/>-bron: de vrije ruimte van
/// het volume dat het pad draagt, uit
/// <see cref="DriveInfo.AvailableFreeSpace"/>.
///
/// <para>Het getal is een bovengrens: quota, reserveopslag en andere
/// processen kunnen minder beschikbaar maken. Gebruikt door
/// <see cref="Schijfruimte.Controleer"/>.</para>
/// </summary>
public sealed class SchijfVrijeRuimte : IVrijeRuimte
{
    /// <inheritdoc />
    public long? VrijeBytes(string pad)
    {
        try
        {
            // GetFullPath resolves a relative path against the current directory, so the roots are
            // compared with an absolute path.
            var volledig = Path.GetFullPath(pad);
            var vergelijking = OperatingSystem.IsWindows()
                ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;

            // Het pad kiest het ENIGE volume waar het op staat: een
            // pad op één schijf wordt nooit met de vrije ruimte van een ANDER
            // volume onderzocht. Het volume met de langste wortelmap die het
            // pad omvat; bij gelijkheid het eerst gerapporteerde volume.
            DriveInfo? gekozen = null;
            var gekozenLengte = -1;
            foreach (var schijf in DriveInfo.GetDrives())
            {
                var wortel = schijf.RootDirectory.FullName;
                // Example: with roots "/" and "/mnt/data", the path "/mnt/data/plan" picks
                // "/mnt/data".
                if (wortel.Length > gekozenLengte && Omvat(wortel, volledig, vergelijking))
                {
                    gekozen = schijf;
                    gekozenLengte = wortel.Length;
                }
            }

            // A volume that is found but not ready reports unknown rather than zero.
            return gekozen is null || !gekozen.IsReady
                ? null : gekozen.AvailableFreeSpace;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException
            or ArgumentException or NotSupportedException)
        {
            // Geen onderzoek mogelijk: de aanroeper valt terug op onbekend.
            return null;
        }
    }

    private static bool Omvat(string wortel, string volledig, StringComparison vergelijking)
    {
        if (!volledig.StartsWith(wortel, vergelijking))
            return false;
        // Root "/mnt/data" covers "/mnt/data" and "/mnt/data/x" but not "/mnt/database". A root
        // ending in a separator, such as "C:\" or "/", needs no boundary check.
        if (volledig.Length == wortel.Length || wortel.Length == 0)
            return true;
        var laatste = wortel[wortel.Length - 1];
        if (laatste == Path.DirectorySeparatorChar || laatste == Path.AltDirectorySeparatorChar)
            return true;
        var volgende = volledig[wortel.Length];
        return volgende == Path.DirectorySeparatorChar || volgende == Path.AltDirectorySeparatorChar;
    }
}
