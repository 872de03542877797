using Alrevex.Import.Meldingen;
using Microsoft.Data.Sqlite;

namespace Alrevex.Import.Uitwissel;

/// <summary>
/// De meldingen van een lezing in het werkbestand. Tot de drempel blijven nieuwe meldingen in het
/// geheugen; daarna gaan ze in één keer naar de tabel. De meldingen komen terug per
/// <see cref="MeldingStroom"/> en binnen een stroom in de volgorde van toevoegen.
/// </summary>
internal sealed class MeldingOpslag
{
    /// <summary>Het standaardaantal meldingen dat in het geheugen wacht.</summary>
    public const int StandaardDrempel = 1000;

    /// <summary>Ruimte per stroom in de sleutel: de volgorde binnen een stroom.</summary>
    private const int StroomBits = 40;

    private readonly int _drempel;
    private readonly List<(long Sleutel, Melding Melding)> _wachtend = [];
    /// <summary>
    /// One counter serves all streams. It keeps keys unique and preserves insertion order within
    /// each stream.
    /// </summary>
    private long _volg;

    public MeldingOpslag(int drempel)
    {
        // A threshold below 1 is raised to 1, so each batch is written at once.
        _drempel = Math.Max(1, drempel);
    }

    /// <summary>
    /// INTEGER PRIMARY KEY makes sleutel the SQLite rowid, so ordering and paging by key use the
    /// table's own key.
    /// </summary>
    public const string Schema =
        "CREATE TABLE meldingen (sleutel INTEGER PRIMARY KEY, soort INTEGER NOT NULL, onderwerp TEXT, detail TEXT, persoon INTEGER, aanvulling TEXT);";

    public void Voeg(SqliteConnection verbinding, MeldingStroom stroom, IReadOnlyList<Melding> meldingen)
    {
        foreach (Melding melding in meldingen)
        {
            // The key is stream << 40 | counter. For example, E1 (value 1) with counter 5 gives
            // 1099511627781, which sorts after every Kop message. The counter must stay below 2^40
            // to stay inside its stream.
            _wachtend.Add((((long)stroom << StroomBits) | _volg++, melding));
        }

        if (_wachtend.Count >= _drempel)
        {
            Spoel(verbinding);
        }
    }

    /// <summary>Schrijft de wachtende meldingen naar de tabel.</summary>
    public void Spoel(SqliteConnection verbinding)
    {
        // Waiting messages are not yet in the table, so Spoel must run before paging with
        // PaginaSql.
        if (_wachtend.Count == 0)
        {
            return;
        }

        using SqliteCommand opdracht = verbinding.CreateCommand();
        // One command is reused, with new parameter values for each message.
        opdracht.CommandText =
            "INSERT INTO meldingen (sleutel, soort, onderwerp, detail, persoon, aanvulling) VALUES ($s, $soort, $o, $d, $p, $a)";
        SqliteParameter s = opdracht.Parameters.Add("$s", SqliteType.Integer);
        SqliteParameter soort = opdracht.Parameters.Add("$soort", SqliteType.Integer);
        SqliteParameter o = opdracht.Parameters.Add("$o", SqliteType.Text);
        SqliteParameter d = opdracht.Parameters.Add("$d", SqliteType.Text);
        SqliteParameter p = opdracht.Parameters.Add("$p", SqliteType.Integer);
        SqliteParameter a = opdracht.Parameters.Add("$a", SqliteType.Text);
        foreach ((long sleutel, Melding m) in _wachtend)
        {
            s.Value = sleutel;
            soort.Value = (int)m.Soort;
            o.Value = (object?)m.Onderwerp ?? DBNull.Value;
            d.Value = (object?)m.Detail ?? DBNull.Value;
            p.Value = (object?)m.BronPersoonId ?? DBNull.Value;
            a.Value = (object?)m.Aanvulling ?? DBNull.Value;
            opdracht.ExecuteNonQuery();
        }

        _wachtend.Clear();
    }

    /// <summary>De vraag voor een pagina meldingen na sleutel <c>$na</c>.</summary>
    public const string PaginaSql =
        "SELECT sleutel, soort, onderwerp, detail, persoon, aanvulling FROM meldingen WHERE sleutel > $na ORDER BY sleutel LIMIT $aantal";

    /// <summary>
    /// This expects the column order of PaginaSql. Column 0, the key, is not part of the message.
    /// </summary>
    public static Melding Lees(SqliteDataReader lezer) => new(
        (MeldingSoort)lezer.GetInt32(1),
        lezer.IsDBNull(2) ? null : lezer.GetString(2),
        lezer.IsDBNull(3) ? null : lezer.GetString(3),
        lezer.IsDBNull(4) ? null : lezer.GetInt32(4),
        lezer.IsDBNull(5) ? null : lezer.GetString(5));
}
