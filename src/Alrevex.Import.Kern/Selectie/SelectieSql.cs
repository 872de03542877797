using System.Globalization;
using Microsoft.Data.Sqlite;

namespace Alrevex.Import.Selectie;

/// <summary>Kleine hulpen voor de SQL van de selectie.</summary>
internal static class SelectieSql
{
    /// <summary>De ids als inhoud van een <c>IN (…)</c>.</summary>
    public static string Lijst(IEnumerable<int> ids) =>
        string.Join(", ", ids.Select(id => id.ToString(CultureInfo.InvariantCulture)));

    /// <summary>Een commando met lege parameters onder de gegeven namen; de aanroeper vult de waarden.</summary>
    public static SqliteCommand Maak(SqliteConnection verbinding, string sql, params string[] parameterNamen)
    {
        var commando = verbinding.CreateCommand();
        commando.CommandText = sql;
        foreach (var naam in parameterNamen)
        {
            // Each parameter is added without a value, so the caller must set every Value before
            // executing, and the names must match the placeholders in sql.
            commando.Parameters.Add(new SqliteParameter { ParameterName = naam });
        }

        return commando;
    }
}
