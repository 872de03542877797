using System.Security.Cryptography;
using Alrevex.Import.Bron;
using Alrevex.Import.Meldingen;

namespace Alrevex.Import.Export;

/// <summary>
/// Schrijft een export naar een bestand — atomair: eerst naar een tijdelijk bestand in dezelfde map, dat
/// pas de plaats van de bestemming inneemt zodra het schrijven gelukt is.
/// </summary>
public static class ExportBestandsSchrijver
{
    private const string TijdelijkVoorvoegsel = "alrevex-export-";
    private const string TijdelijkAchtervoegsel = ".tmp";

    /// <summary>
    /// Schrijft de pagina's van <paramref name="inhoud"/> met <paramref name="formaat"/> naar <paramref name="pad"/>.
    /// </summary>
    public static IReadOnlyList<Melding> Schrijf(
        IExportFormaat formaat,
        BronInhoud inhoud,
        string pad,
        CancellationToken ct = default)
    {
        ArgumentNullException.ThrowIfNull(inhoud);
        return Schrijf(formaat, inhoud.Paginas(), pad, ct);
    }

    public static IReadOnlyList<Melding> Schrijf(
        IExportFormaat formaat,
        IBronInhoud inhoud,
        string pad,
        CancellationToken ct = default)
    {
        ArgumentNullException.ThrowIfNull(formaat);
        return SchrijfAtomair(pad, bestand => formaat.Schrijf(inhoud, bestand, ct), ct);
    }

    /// <summary>Wat <see cref="Schrijf"/> doet, maar dan voor een willekeurige schrijver.</summary>
    public static T SchrijfAtomair<T>(
        string pad,
        Func<Stream, T> schrijf,
        CancellationToken ct = default)
    {
        ArgumentNullException.ThrowIfNull(schrijf);
        ArgumentException.ThrowIfNullOrWhiteSpace(pad);

        // Een snelkoppeling wordt gevolgd: het doel zelf wordt vervangen en de snelkoppeling blijft staan.
        var eigenlijk = VolgSnelkoppeling(Path.GetFullPath(pad));
        // The temporary file sits in the target's directory, so the final move replaces the file
        // within one volume.
        var map = Path.GetDirectoryName(eigenlijk);
        // Leftovers are cleaned up before every export. Errors there are swallowed.
        RuimOudeTijdelijkeOp(map);

        // CreateNew, niet overschrijven wat er al staat: elke export krijgt een eigen tijdelijke naam.
        var tijdelijk = Path.Combine(map!, TijdelijkVoorvoegsel + Guid.NewGuid().ToString("N")[..8] + TijdelijkAchtervoegsel);
        try
        {
            T uitkomst;
            // FileShare.None keeps others from opening the temporary file while it is being
            // written.
            using (var bestand = new FileStream(tijdelijk, FileMode.CreateNew, FileAccess.Write, FileShare.None))
            {
                uitkomst = schrijf(bestand);
                // Flushing to disk before the swap ensures the target is only ever replaced by
                // fully written content.
                bestand.Flush(flushToDisk: true);
            }

            // A cancellation after writing still leaves the target untouched, and the catch
            // deletes the temporary file.
            ct.ThrowIfCancellationRequested();
            VervangDoel(tijdelijk, eigenlijk);
            return uitkomst;
        }
        catch
        {
            // Any failure, including cancellation, removes the temporary file and rethrows the
            // original exception.
            VerwijderTijdelijk(tijdelijk);
            throw;
        }
    }

    /// <summary>
    /// Het uiteindelijke doel van een snelkoppeling, of het pad zelf als het geen snelkoppeling is of het doel
    /// niet te vinden is.
    /// </summary>
    private static string VolgSnelkoppeling(string doel)
    {
        try
        {
            // returnFinalTarget follows a chain of links to the last target. A path that is not a
            // link yields null.
            FileSystemInfo? link = new FileInfo(doel).ResolveLinkTarget(returnFinalTarget: true);
            return link is null ? doel : link.FullName;
        }
        catch (Exception ex) when (ex is FileNotFoundException or DirectoryNotFoundException)
        {
            // Niet op te lossen: schrijf naar het pad zelf.
            return doel;
        }
    }

    private static void VervangDoel(string tijdelijk, string doel)
    {
        // A target that does not exist yet is simply moved into place.
        if (!File.Exists(doel))
        {
            File.Move(tijdelijk, doel);
            return;
        }

        if (OperatingSystem.IsWindows())
        {
            // On Windows an existing target is swapped with File.Replace, without keeping a
            // backup.
            File.Replace(tijdelijk, doel, destinationBackupFileName: null);
            return;
        }

        // Elsewhere the target's permission bits are copied first, so replacing the file keeps its
        // mode.
        File.SetUnixFileMode(tijdelijk, File.GetUnixFileMode(doel));
        File.Move(tijdelijk, doel, overwrite: true);
    }

    /// <summary>
    /// Hoe oud een achtergebleven tijdelijk bestand minstens moet zijn voordat het wordt opgeruimd.
    /// </summary>
    private static readonly TimeSpan OuderdomVanEenAchtergebleven = TimeSpan.FromHours(24);

    private static void RuimOudeTijdelijkeOp(string? map)
    {
        try
        {
            // The list is materialized before any file is deleted during the loop.
            foreach (var kandidaat in Directory.EnumerateFiles(map!, TijdelijkVoorvoegsel + "*" + TijdelijkAchtervoegsel).ToList())
            {
                // Example: "alrevex-export-1a2b3c4d.tmp" gives the core "1a2b3c4d".
                var kern = Path.GetFileName(kandidaat)[TijdelijkVoorvoegsel.Length..^TijdelijkAchtervoegsel.Length];
                // Alleen namen met precies acht kleine hexadecimale tekens komen van deze schrijver.
                if (kern.Length != 8 || !kern.All(static teken => char.IsAsciiHexDigitLower(teken)))
                {
                    continue;
                }

                // Files younger than 24 hours are left alone, so a temporary file of an export
                // still running is not touched.
                if (DateTime.UtcNow - File.GetLastWriteTimeUtc(kandidaat) < OuderdomVanEenAchtergebleven)
                {
                    continue;
                }

                // Openen zonder delen mislukt zolang het bestand nog in gebruik is; anders verdwijnt het bij het
                // sluiten (DeleteOnClose).
                using var bezet = new FileStream(
                    kandidaat,
                    FileMode.Open,
                    FileAccess.ReadWrite,
                    FileShare.None,
                    bufferSize: 1,
                    FileOptions.DeleteOnClose);
            }
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            // opruimen is bijzaak: hoe het ook uitvalt, de eigenlijke export gaat voor
        }
    }

    /// <summary>
    /// Best effort: a delete error is swallowed so it cannot replace the exception being rethrown.
    /// </summary>
    private static void VerwijderTijdelijk(string pad)
    {
        try
        {
            File.Delete(pad);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            // een mislukt opruimen mag geen mislukte export worden
        }
    }
}
