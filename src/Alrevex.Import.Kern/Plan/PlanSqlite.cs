/*
 * Keeps the state of an import plan in a SQLite file inside its own work folder. It holds messages
 * per stream in sortable order, the first plan order per person with the planned volgnummers,
 * parent charts and the ones marked invalid, and horary charts stored as JSON for assigned,
 * existing and new questioners. All access goes through small helpers that build parameterised
 * commands on one open connection. Dispose closes the connection and disposes the work folder.
 */
using System.Text.Json;
using Alrevex.Import.Bron;
using Alrevex.Import.Meldingen;
using Alrevex.Import.Uitwissel;
using Microsoft.Data.Sqlite;

namespace Alrevex.Import.Plan;

/// <summary>
/// De planopslag in een SQLite-bestand in een eigen werkmap, met dezelfde betekenis als
/// <see cref="GeheugenPlanOpslag"/>. Horoscopen gaan als JSON (<see cref="PlanJsonContext"/>) in hun rij.
/// </summary>
internal sealed class PlanSqlite : IDisposable
{
    /// <summary>
    /// Journaling and syncing are off, so writes are not made durable. The file is a scratch store
    /// for one plan.
    /// </summary>
    private const string Schema = """
        PRAGMA journal_mode = OFF;
        PRAGMA synchronous = OFF;
        PRAGMA temp_store = FILE;
        CREATE TABLE melding (stroom INTEGER NOT NULL, volg INTEGER NOT NULL, id INTEGER PRIMARY KEY,
            soort INTEGER NOT NULL, onderwerp TEXT, detail TEXT, bron_persoon_id INTEGER, aanvulling TEXT);
        CREATE INDEX melding_volg ON melding (stroom, volg, id);
        CREATE TABLE eerste (bron_id INTEGER PRIMARY KEY, volgorde INTEGER NOT NULL, grootste INTEGER);
        CREATE TABLE gepland (bron_id INTEGER NOT NULL, volgnummer INTEGER NOT NULL, PRIMARY KEY (bron_id, volgnummer));
        CREATE TABLE ouderkaart (id INTEGER PRIMARY KEY, volgorde INTEGER NOT NULL, bron_id INTEGER NOT NULL, naam TEXT NOT NULL,
            idx INTEGER NOT NULL, volgnummer INTEGER NOT NULL, label TEXT NOT NULL, ouder1_persoon INTEGER NOT NULL,
            ouder1_volgnummer INTEGER NOT NULL, ouder2_persoon INTEGER NOT NULL, ouder2_volgnummer INTEGER NOT NULL, zelf INTEGER NOT NULL);
        CREATE INDEX ouderkaart_volgorde ON ouderkaart (volgorde);
        CREATE TABLE ongeldig (volgorde INTEGER NOT NULL, idx INTEGER NOT NULL, PRIMARY KEY (volgorde, idx));
        CREATE TABLE toewijzing (id INTEGER PRIMARY KEY, doel_bron_id INTEGER NOT NULL, kaart TEXT NOT NULL);
        CREATE INDEX toewijzing_doel ON toewijzing (doel_bron_id, id);
        CREATE TABLE bij_bestaande (id INTEGER PRIMARY KEY, uurhoek TEXT NOT NULL);
        CREATE TABLE nieuwe_kaart (id INTEGER PRIMARY KEY, sleutel INTEGER NOT NULL, kaart TEXT NOT NULL);
        CREATE INDEX nieuwe_kaart_sleutel ON nieuwe_kaart (sleutel, id);
        """;

    /// <summary>
    /// Owned here, and disposed with the store.
    /// </summary>
    private readonly Werkmap _werkmap;
    private readonly SqliteConnection _verbinding;
    /// <summary>
    /// One next-order counter per message stream. Each PlanStroom value is used as an index, so the
    /// values must run from 0 up to below the count.
    /// </summary>
    private readonly long[] _volgendeVolg = new long[Enum.GetValues<PlanStroom>().Length];
    /// <summary>
    /// Order number handed out by each VoegGeplandePersoonToe call.
    /// </summary>
    private long _volgendeVolgorde;

    private PlanSqlite(Werkmap werkmap, SqliteConnection verbinding)
    {
        _werkmap = werkmap;
        _verbinding = verbinding;
    }

    /// <summary>Maakt een lege planopslag in een nieuwe werkmap onder <paramref name="wortel"/>.</summary>
    public static PlanSqlite Maak(string wortel)
    {
        var werkmap = Werkmap.Maak(wortel);
        SqliteConnection? verbinding = null;
        try
        {
            // With pooling off, disposing the connection really closes the file before the work
            // folder is disposed.
            verbinding = new SqliteConnection(new SqliteConnectionStringBuilder
            {
                DataSource = Path.Combine(werkmap.Pad, "plan.db"),
                Mode = SqliteOpenMode.ReadWriteCreate,
                Pooling = false,
            }.ToString());
            verbinding.Open();
            var opslag = new PlanSqlite(werkmap, verbinding);
            opslag.Voer(Schema);
            return opslag;
        }
        catch
        {
            // If creation fails partway, the connection and the work folder are disposed and the
            // exception goes on.
            verbinding?.Dispose();
            werkmap.Dispose();
            throw;
        }
    }

    /// <summary>
    /// Becomes true on the first Dispose, which makes later calls do nothing.
    /// </summary>
    public bool IsOpgeruimd { get; private set; }

    /// <summary>De waarde van <c>PRAGMA temp_store</c>.</summary>
    public long TijdelijkeOpslagModus() => (long)Waarde("PRAGMA temp_store")!;

    /// <summary>
    /// An explicit order value is stored as given and does not advance the counter. Otherwise the
    /// stream's counter supplies the next value. For example, a duplicate at place 7 sorts with
    /// volg 7.
    /// </summary>
    public void VoegMelding(PlanStroom stroom, Melding melding, long volg = -1)
        => Voer("INSERT INTO melding (stroom, volg, soort, onderwerp, detail, bron_persoon_id, aanvulling) VALUES ($1, $2, $3, $4, $5, $6, $7)",
            (int)stroom, volg < 0 ? _volgendeVolg[(int)stroom]++ : volg, (int)melding.Soort, melding.Onderwerp, melding.Detail,
            melding.BronPersoonId, melding.Aanvulling);

    /// <summary>
    /// The command and reader stay open until enumeration ends. Rows with equal volg follow their
    /// insertion order through the id column.
    /// </summary>
    public IEnumerable<Melding> Meldingen(PlanStroom stroom)
    {
        using var opdracht = Opdracht("SELECT soort, onderwerp, detail, bron_persoon_id, aanvulling FROM melding WHERE stroom = $1 ORDER BY volg, id",
            (int)stroom);
        using var lezer = opdracht.ExecuteReader();
        while (lezer.Read())
            yield return new Melding((MeldingSoort)lezer.GetInt32(0), Tekst(lezer, 1), Tekst(lezer, 2),
                lezer.IsDBNull(3) ? null : lezer.GetInt32(3), Tekst(lezer, 4));
    }

    /// <summary>
    /// Clearing a stream also restarts its counter at 0.
    /// </summary>
    public void WisMeldingen(PlanStroom stroom)
    {
        Voer("DELETE FROM melding WHERE stroom = $1", (int)stroom);
        _volgendeVolg[(int)stroom] = 0;
    }

    /// <summary>
    /// Stores one planned person in a single transaction and returns the new plan order.
    /// </summary>
    public long VoegGeplandePersoonToe(int bronId, string naam, IReadOnlyCollection<int> volgnummers,
        int? grootsteVolgnummerZonderOuders, IReadOnlyList<OuderKaartInvoer> ouderKaarten)
    {
        var volgorde = _volgendeVolgorde++;
        using var transactie = _verbinding.BeginTransaction();
        // For an Id seen before, the first plan order and its maximum stay unchanged.
        Voer("INSERT OR IGNORE INTO eerste (bron_id, volgorde, grootste) VALUES ($1, $2, $3)", bronId, volgorde, grootsteVolgnummerZonderOuders);
        // The planned volgnummers are replaced by those of the latest call for this Id.
        Voer("DELETE FROM gepland WHERE bron_id = $1", bronId);
        foreach (var volgnummer in volgnummers)
            Voer("INSERT OR IGNORE INTO gepland (bron_id, volgnummer) VALUES ($1, $2)", bronId, volgnummer);
        // Parent charts are stored under the new plan order, together with the index they got in
        // the planner.
        foreach (var kaart in ouderKaarten)
            Voer("""
                INSERT INTO ouderkaart (volgorde, bron_id, naam, idx, volgnummer, label, ouder1_persoon, ouder1_volgnummer,
                    ouder2_persoon, ouder2_volgnummer, zelf) VALUES ($1, $2, $3, $4, $5, $6, $7, $8, $9, $10, $11)
                """, volgorde, bronId, naam, kaart.Index, kaart.Volgnummer, kaart.Label, kaart.Ouder1.PersoonId, kaart.Ouder1.Volgnummer,
                kaart.Ouder2.PersoonId, kaart.Ouder2.Volgnummer, kaart.ZelfBerekend);
        transactie.Commit();
        return volgorde;
    }

    /// <summary>
    /// SQLite returns EXISTS as the integer 0 or 1, read here as a long.
    /// </summary>
    public bool IsGepland(int persoonId, int volgnummer)
        => Waarde("SELECT EXISTS (SELECT 1 FROM gepland WHERE bron_id = $1 AND volgnummer = $2)", persoonId, volgnummer) is 1L;

    /// <summary>
    /// Yields the parent charts in insertion order. The reader stays open until enumeration ends.
    /// </summary>
    public IEnumerable<OuderKaart> OuderKaarten()
    {
        using var opdracht = Opdracht("""
            SELECT volgorde, bron_id, naam, idx, volgnummer, label, ouder1_persoon, ouder1_volgnummer, ouder2_persoon,
                ouder2_volgnummer, zelf FROM ouderkaart ORDER BY id
            """);
        using var lezer = opdracht.ExecuteReader();
        while (lezer.Read())
            yield return new OuderKaart(lezer.GetInt64(0), lezer.GetInt32(1), lezer.GetString(2), new OuderKaartInvoer(
                lezer.GetInt32(3), lezer.GetInt32(4), lezer.GetString(5),
                new BronKaartVerwijzing(lezer.GetInt32(6), lezer.GetInt32(7)),
                new BronKaartVerwijzing(lezer.GetInt32(8), lezer.GetInt32(9)), lezer.GetBoolean(10)));
    }

    /// <summary>
    /// Marking the same chart twice has no effect.
    /// </summary>
    public void MarkeerOngeldig(long volgorde, int index)
        => Voer("INSERT OR IGNORE INTO ongeldig (volgorde, idx) VALUES ($1, $2)", volgorde, index);

    public bool IsOngeldig(long volgorde, int index)
        => Waarde("SELECT EXISTS (SELECT 1 FROM ongeldig WHERE volgorde = $1 AND idx = $2)", volgorde, index) is 1L;

    /// <summary>
    /// Gives null when the person was never planned.
    /// </summary>
    public long? EerstGeplandeVolgorde(int bronId)
        => Waarde("SELECT volgorde FROM eerste WHERE bron_id = $1", bronId) is long volgorde ? volgorde : null;

    /// <summary>
    /// Combines the stored maximum without parents with the highest volgnummer of parent charts not
    /// marked invalid. For example, a maximum of 3 with a valid chart at 5 and an invalid one at 7
    /// gives 5. No values at all give 0, and no row gives null.
    /// </summary>
    public int? GrootsteVolgnummerVanEerste(int bronId)
    {
        using var opdracht = Opdracht("""
            SELECT e.grootste, (SELECT MAX(k.volgnummer) FROM ouderkaart k WHERE k.volgorde = e.volgorde
                AND NOT EXISTS (SELECT 1 FROM ongeldig o WHERE o.volgorde = k.volgorde AND o.idx = k.idx))
            FROM eerste e WHERE e.bron_id = $1
            """, bronId);
        using var lezer = opdracht.ExecuteReader();
        if (!lezer.Read()) return null;
        int? grootste = lezer.IsDBNull(0) ? null : lezer.GetInt32(0);
        int? ouders = lezer.IsDBNull(1) ? null : lezer.GetInt32(1);
        return (grootste, ouders) switch
        {
            (null, null) => 0,
            ({ } g, { } o) => Math.Max(g, o),
            _ => grootste ?? ouders,
        };
    }

    /// <summary>
    /// Horary charts are stored as JSON through the source-generated context, and read back in
    /// insertion order.
    /// </summary>
    public void VoegToewijzingToe(int doelBronId, GeplandeHoroscoop kaart)
        => Voer("INSERT INTO toewijzing (doel_bron_id, kaart) VALUES ($1, $2)", doelBronId,
            JsonSerializer.Serialize(kaart, PlanJsonContext.Default.GeplandeHoroscoop));

    public IReadOnlyList<GeplandeHoroscoop> Toewijzingen(int doelBronId)
        => Kaarten("SELECT kaart FROM toewijzing WHERE doel_bron_id = $1 ORDER BY id", doelBronId);

    public void VoegBijBestaandeToe(GeplandeUurhoekBijBestaande uurhoek)
        => Voer("INSERT INTO bij_bestaande (uurhoek) VALUES ($1)",
            JsonSerializer.Serialize(uurhoek, PlanJsonContext.Default.GeplandeUurhoekBijBestaande));

    public IEnumerable<GeplandeUurhoekBijBestaande> BijBestaande()
    {
        using var opdracht = Opdracht("SELECT uurhoek FROM bij_bestaande ORDER BY id");
        using var lezer = opdracht.ExecuteReader();
        while (lezer.Read())
            yield return JsonSerializer.Deserialize(lezer.GetString(0), PlanJsonContext.Default.GeplandeUurhoekBijBestaande)!;
    }

    public void VoegNieuweKaartToe(int sleutelNummer, GeplandeHoroscoop kaart)
        => Voer("INSERT INTO nieuwe_kaart (sleutel, kaart) VALUES ($1, $2)", sleutelNummer,
            JsonSerializer.Serialize(kaart, PlanJsonContext.Default.GeplandeHoroscoop));

    public IReadOnlyList<GeplandeHoroscoop> NieuweKaarten(int sleutelNummer)
        => Kaarten("SELECT kaart FROM nieuwe_kaart WHERE sleutel = $1 ORDER BY id", sleutelNummer);

    /// <summary>Sluit de database en ruimt de werkmap op.</summary>
    public void Dispose()
    {
        if (IsOpgeruimd) return;
        IsOpgeruimd = true;
        _verbinding.Dispose();
        _werkmap.Dispose();
    }

    /// <summary>
    /// Deserialises the JSON column of each row into a chart list.
    /// </summary>
    private List<GeplandeHoroscoop> Kaarten(string sql, int sleutel)
    {
        using var opdracht = Opdracht(sql, sleutel);
        using var lezer = opdracht.ExecuteReader();
        var kaarten = new List<GeplandeHoroscoop>();
        while (lezer.Read())
            kaarten.Add(JsonSerializer.Deserialize(lezer.GetString(0), PlanJsonContext.Default.GeplandeHoroscoop)!);
        return kaarten;
    }

    private static string? Tekst(SqliteDataReader lezer, int kolom) => lezer.IsDBNull(kolom) ? null : lezer.GetString(kolom);

    /// <summary>
    /// Runs a statement without a result.
    /// </summary>
    private void Voer(string sql, params object?[] waarden)
    {
        using var opdracht = Opdracht(sql, waarden);
        opdracht.ExecuteNonQuery();
    }

    /// <summary>
    /// Returns the first column of the first row, or null when there is none.
    /// </summary>
    private object? Waarde(string sql, params object?[] waarden)
    {
        using var opdracht = Opdracht(sql, waarden);
        return opdracht.ExecuteScalar();
    }

    /// <summary>
    /// Parameters are positional: the first value binds to $1, the next to $2, and so on. Null is
    /// bound as DBNull. The caller owns the returned command.
    /// </summary>
    private SqliteCommand Opdracht(string sql, params object?[] waarden)
    {
        var opdracht = _verbinding.CreateCommand();
        opdracht.CommandText = sql;
        for (var i = 0; i < waarden.Length; i++)
            opdracht.Parameters.AddWithValue("$" + (i + 1), waarden[i] ?? DBNull.Value);
        return opdracht;
    }
}
