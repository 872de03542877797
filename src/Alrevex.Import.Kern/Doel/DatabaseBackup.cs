using System;
using System.IO;
using Microsoft.Data.Sqlite;

namespace Alrevex.Import.Doel;

/// <summary>
/// Het resultaat van een gelukte backup: waar hij staat en hoe groot hij werd.
/// </summary>
public sealed record BackupResultaat(string Pad, long GrootteBytes, DateTime TijdstipUtc);

/// <summary>
/// Veilige kopieën van astrologie.db, gemaakt voordat er iets overschreven of
/// geactualiseerd wordt.
///
/// Het belangrijkste verschil met een simpele bestandskopie: we gebruiken de SQLite
/// online-backup API (<c>BackupDatabase</c>). Die kopieert de database terwijl ze
/// gewoon open mag blijven, en leest een consistent beeld. De kopie die er uit komt
/// is een geldige SQLite-database op zich.
///
/// De backupmap wordt zo nodig aangemaakt; je krijgt terug waar het bestand belandde.
/// </summary>
public static class DatabaseBackup
{
    /// <summary>
    /// A copy smaller than 1024 bytes is treated as failed and never gets its final name.
    /// </summary>
    private const long MinimaleGeldigeGrootte = 1024;

    /// <summary>
    /// Maakt een backup van de database in de opgegeven map, met een bestandsnaam op basis
    /// van het tijdstip. Eerst wordt naar een tijdelijk bestand gekopieerd; pas als dat
    /// groot genoeg is, krijgt het zijn definitieve naam.
    /// </summary>
    public static BackupResultaat Maak(string databasePad, string backupMap, DateTime tijdstipUtc)
    {
        if (!File.Exists(databasePad))
            throw new FileNotFoundException("Database niet gevonden: " + databasePad, databasePad);

        Directory.CreateDirectory(backupMap);

        var doel = Path.Combine(backupMap, AlrevexDoel.BackupBestandsnaam(tijdstipUtc));
        // The file name has one-second resolution, so two backups within the same second would
        // collide without this step.
        doel = MaakUniek(doel);

        var tijdelijk = doel + ".tmp";
        // Clears a leftover from an earlier aborted attempt before the copy is written there.
        VerwijderAls(tijdelijk);

        try
        {
            KopieerVia(databasePad, tijdelijk);

            var grootte = new FileInfo(tijdelijk).Length;
            if (grootte < MinimaleGeldigeGrootte)
                throw new InvalidOperationException(
                    $"De gemaakte backup is met {grootte} bytes te klein om geldig te zijn.");

            // Achtergebleven -wal/-shm-bestanden van de tijdelijke kopie horen niet bij de backup.
            VerwijderAls(tijdelijk + "-wal");
            VerwijderAls(tijdelijk + "-shm");

            // Move without overwrite throws if the target has appeared in the meantime. The catch
            // below then removes the temp file.
            File.Move(tijdelijk, doel);

            return new BackupResultaat(doel, grootte, tijdstipUtc);
        }
        catch
        {
            // Een halve backup die we "misschien wel geldig" laten liggen is erger dan
            // helemaal geen: je zou 'm zo voor een echte terughalen.
            VerwijderAls(tijdelijk);
            VerwijderAls(tijdelijk + "-wal");
            VerwijderAls(tijdelijk + "-shm");
            throw;
        }
    }

    private static void KopieerVia(string bronPad, string doelPad)
    {
        // Pooling is off so that disposing the connections really closes the files. Otherwise the
        // temp file could still be held open when it is moved or deleted.
        using var bron = new SqliteConnection(new SqliteConnectionStringBuilder
        {
            DataSource = bronPad,
            // Een backup mag nooit per ongeluk schrijven;
            // de bron blijft uitsluitend een kopieerbron voor deze methode.
            Mode = SqliteOpenMode.ReadOnly,
            Pooling = false,
        }.ToString());
        using var doel = new SqliteConnection(new SqliteConnectionStringBuilder
        {
            DataSource = doelPad,
            Pooling = false,
        }.ToString());

        bron.Open();
        doel.Open();

        // Geeft alle pages in één keer door.
        bron.BackupDatabase(doel);
    }

    /// <summary>
    /// Houdt twee backups met dezelfde tijdstempel gescheiden, met "_2", "_3" enzovoort
    /// achter de naam.
    /// </summary>
    private static string MaakUniek(string pad)
    {
        if (!File.Exists(pad)) return pad;

        var map = Path.GetDirectoryName(pad)!;
        var naam = Path.GetFileNameWithoutExtension(pad);
        var ext = Path.GetExtension(pad);

        // Tries _2 through _99, so a name ending in _VoorImport.db becomes one ending in
        // _VoorImport_2.db. Once 98 of these names are taken, it throws.
        for (int i = 2; i < 100; i++)
        {
            var kandidaat = Path.Combine(map, $"{naam}_{i}{ext}");
            if (!File.Exists(kandidaat)) return kandidaat;
        }

        throw new InvalidOperationException("Er staan al te veel backups met dezelfde tijdstempel in " + map + ".");
    }

    /// <summary>
    /// Swallows IO and access errors, so cleanup inside the catch never hides the original
    /// exception.
    /// </summary>
    private static void VerwijderAls(string pad)
    {
        try
        {
            if (File.Exists(pad)) File.Delete(pad);
        }
        catch (IOException) { }
        catch (UnauthorizedAccessException) { }
    }
}
