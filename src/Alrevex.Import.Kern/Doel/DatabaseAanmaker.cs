using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace Alrevex.Import.Doel;

/// <summary>
/// Zet een nieuwe astrologie-database op voor de import, met het ingebedde schema.
/// </summary>
public static class DatabaseAanmaker
{
    /// <summary>Of de database op <paramref name="databasePad"/> al bestaat of nog wordt aangemaakt.</summary>
    public static DatabaseAanwezigheid ControleerAanwezigheid(string databasePad) =>
        File.Exists(databasePad) ? DatabaseAanwezigheid.BestaatAl
                                 : DatabaseAanwezigheid.WordtAangemaakt;

    /// <summary>Zet een nieuwe, lege database op <paramref name="databasePad"/>.</summary>
    /// <remarks>Bouwt het schema eerst in een tijdelijk bestand en verplaatst dat daarna naar het doel; een
    /// ontbrekende map wordt aangemaakt.</remarks>
    public static void MaakVersDatabaseBestand(string databasePad)
    {
        // An existing database is never overwritten; this throws before any file or directory is
        // touched.
        if (File.Exists(databasePad))
        {
            throw new InvalidOperationException($"Er staat al een database op {databasePad}; die wordt niet overschreven.");
        }

        var directory = Path.GetDirectoryName(databasePad);
        // GetDirectoryName gives an empty string for a bare file name; then the file lands in the
        // current directory and nothing is created.
        if (!string.IsNullOrEmpty(directory))
        {
            Directory.CreateDirectory(directory);
        }

        var tijdelijk = databasePad + ".tmp";
        // Leftovers from an earlier failed run, including SQLite's WAL and shared-memory sidecars,
        // are removed so the schema is built into a fresh file.
        VerwijderAls(tijdelijk);
        VerwijderAls(tijdelijk + "-wal");
        VerwijderAls(tijdelijk + "-shm");
        try
        {
            BouwSchemaOp(tijdelijk);

            // Pooling is off, so the connection has released the file; sidecars are dropped so
            // none stay behind under the temporary name.
            VerwijderAls(tijdelijk + "-wal");
            VerwijderAls(tijdelijk + "-shm");

            // This move does not overwrite, so it throws if a file appeared at databasePad
            // meanwhile, and the catch then removes the temporary files.
            File.Move(tijdelijk, databasePad);
        }
        catch
        {
            VerwijderAls(tijdelijk);
            VerwijderAls(tijdelijk + "-wal");
            VerwijderAls(tijdelijk + "-shm");
            throw;
        }
    }

    /// <summary>Het schema van de astrologie-database (DDL), ingebed in deze assembly.</summary>
    public static string LeesSchemaSql()
    {
        using var stream = typeof(DatabaseAanmaker).Assembly
            .GetManifestResourceStream("Alrevex.Import.Doel.Database.Schema.sql")
            ?? throw new InvalidOperationException(
                "Embedded resource niet gevonden: Alrevex.Import.Doel.Database.Schema.sql. Controleer de gekoppelde EmbeddedResource in Alrevex.Import.Kern.csproj.");
        using var reader = new StreamReader(stream);
        return reader.ReadToEnd();
    }

    /// <remarks>Alleen het schema (DDL) en de schemaversie. <c>Pooling = false</c>, zodat het bestand na
    /// afloop niet open blijft.</remarks>
    private static void BouwSchemaOp(string pad)
    {
        var builder = new SqliteConnectionStringBuilder
        {
            DataSource = pad,
            Pooling = false,
        };

        using var connection = new SqliteConnection(builder.ToString());
        connection.Open();

        using (var create = connection.CreateCommand())
        {
            create.CommandText = LeesSchemaSql();
            create.ExecuteNonQuery();
        }

        using (var version = connection.CreateCommand())
        {
            version.CommandText = $"PRAGMA user_version = {AlrevexDoel.SchemaVersie}";
            version.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Best-effort delete: IO and access errors are swallowed so cleanup inside the catch never
    /// replaces the original exception.
    /// </summary>
    private static void VerwijderAls(string pad)
    {
        try
        {
            if (File.Exists(pad))
            {
                File.Delete(pad);
            }
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
        }
    }
}
