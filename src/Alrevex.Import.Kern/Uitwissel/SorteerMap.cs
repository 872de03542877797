using Alrevex.Import.Doel;
using Microsoft.Data.Sqlite;
using System.Diagnostics;

namespace Alrevex.Import.Uitwissel;

/// <summary>
/// De map waar SQLite zijn tijdelijke bestanden neerlegt: 'etilqs_'-bestanden die de database
/// aanmaakt zodra een opdracht ze nodig heeft, bijvoorbeeld een sortering (ORDER BY) die op schijf moet.
/// </summary>
public static class SorteerMap
{
    /// <summary>
    /// De mapnaam onder <see cref="AlrevexDoel.WerkMap"/>.
    /// </summary>
    public const string Naam = "sorteer";

    /// <summary>Het voorvoegsel van de tijdelijke bestanden - alleen die mag <see cref="RuimOp"/> wissen.</summary>
    public const string BestandsVoorvoegsel = "etilqs_";

    /// <summary>De map in gebruik, onder <paramref name="wortel"/> (standaard de gedeelde werkmap).</summary>
    public static string Pad(string? wortel = null) =>
        Path.Combine(wortel ?? AlrevexDoel.WerkMap(), Naam);

    /// <summary>
    /// Legt de map voor de tijdelijke bestanden vast voor dit proces. Lukt dat niet, dan volgen de
    /// bestanden de standaardmap en <b>meldt</b> het zich met een waarschuwing.
    /// </summary>
    public static bool ZetVoorDitProces(string? wortel = null)
    {
        try
        {
            string map = Pad(wortel);
            // The directory is created first because SQLite rejects a temp directory that is not
            // writable.
            Directory.CreateDirectory(map);
            Voer("PRAGMA temp_store_directory = '" + map.Replace("'", "''", StringComparison.Ordinal) + "'");
            return true;
        }
        catch (Exception ex) when (ex is SqliteException or IOException or UnauthorizedAccessException or ArgumentException or NotSupportedException)
        {
            Trace.TraceWarning("[Werkmap] De map voor de sorteerbestanden kon niet worden ingesteld (" + ex.GetType().Name + ").");
            return false;
        }
    }

    /// <summary>
    /// De map die SQLite nu voor zijn tijdelijke bestanden gebruikt, zoals de pragma die teruggeeft.
    /// Leeg: er is geen map ingesteld.
    /// </summary>
    public static string HuidigeMap()
    {
        using var verbinding = new SqliteConnection("Data Source=:memory:");
        verbinding.Open();
        using var opdracht = verbinding.CreateCommand();
        opdracht.CommandText = "PRAGMA temp_store_directory";
        // If no value is returned, or it is not text, this gives the empty string, meaning no
        // directory is set.
        return opdracht.ExecuteScalar() as string ?? string.Empty;
    }

    /// <summary>Zet de instelling terug naar de standaard.</summary>
    public static void Herstel() =>
        Voer("PRAGMA temp_store_directory = ''");

    /// <summary>
    /// Wist de tijdelijke bestanden in de map. Ontbreekt de map, dan is er niets.
    /// Geeft het aantal gewiste bestanden terug.
    /// </summary>
    public static int RuimOp(string wortel)
    {
        string map = Pad(wortel);
        if (!Directory.Exists(map)) return 0;
        int teller = 0;
        try
        {
            // The list is built before anything is deleted, so deleting does not disturb the
            // directory enumeration.
            foreach (string bestand in Directory.EnumerateFiles(map, BestandsVoorvoegsel + "*").ToList())
            {
                // A file that cannot be deleted is skipped and not counted.
                try { File.Delete(bestand); teller++; } catch (Exception ex) when (ex is IOException or UnauthorizedAccessException) { }
            }
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException) { }
        return teller;
    }

    /// <summary>Voert een pragma op een eigen, kortlevende verbinding uit.</summary>
    private static void Voer(string sql)
    {
        using var verbinding = new SqliteConnection("Data Source=:memory:");
        verbinding.Open();
        using var opdracht = verbinding.CreateCommand();
        opdracht.CommandText = sql;
        _ = opdracht.ExecuteNonQuery();
    }
}
