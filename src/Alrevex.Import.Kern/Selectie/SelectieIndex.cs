/*
 * Builds, per source, the SQLite tables that selection plans query: persons at their position in
 * the source, charts with owner and parents resolved to positions and folders, folder counts, and
 * an id-to-position lookup. Bouw picks the host, fills all tables in one Voer call and disposes
 * the half-built index if filling throws. Table names carry a prefix from a process-wide counter,
 * so several indexes can share one host; plans draw their own prefixes from NieuwPlanVoorvoegsel
 * and register their tables so RuimPlanOp or Dispose can drop them. After Dispose, Voer throws
 * ObjectDisposedException.
 */
using System.Globalization;
using Alrevex.Import.Bron;
using Microsoft.Data.Sqlite;

namespace Alrevex.Import.Selectie;

/// <summary>
/// De tabellen waarop de SQL van een <see cref="SelectiePlan"/> kiest: per persoon zijn plaats in de bron, map,
/// soorten en aantal horoscopen; per kaart eigenaar en ouders met hun mappen; per map de tellingen. De tabellen
/// staan in het werkbestand van de bron (<see cref="ISelectieHost"/>) of, voor een bron in het geheugen, in een
/// eigen database in het geheugen. Dispose ruimt alles op.
/// </summary>
public sealed class SelectieIndex : IDisposable
{
    /// <summary>
    /// Shared by all instances; Interlocked.Increment gives each new index its own number: "sel1",
    /// then "sel2".
    /// </summary>
    private static int _volgendeIndex;

    private readonly ISelectieHost _host;
    /// <summary>
    /// Set only when Bouw made an in-memory host; Dispose then disposes it instead of sending DROP
    /// statements.
    /// </summary>
    private readonly GeheugenSelectieHost? _eigenHost;
    /// <summary>
    /// Prefix of every table and savepoint of this index: "sel3" gives "sel3_persoon" and savepoint
    /// "sel3_vul".
    /// </summary>
    private readonly string _voorvoegsel;
    /// <summary>
    /// RuimPlanOp drops only names found here; Dispose drops whatever is still listed.
    /// </summary>
    private readonly List<string> _planTabellen = [];
    private int _volgendPlan;
    /// <summary>
    /// Made on the first ProbeerPlaats call and reused afterwards with a new $id value.
    /// </summary>
    private SqliteCommand? _plaatsVanId;
    private bool _opgeruimd;

    private SelectieIndex(ISelectieHost host, GeheugenSelectieHost? eigenHost)
    {
        _host = host;
        _eigenHost = eigenHost;
        _voorvoegsel = "sel" + Interlocked.Increment(ref _volgendeIndex).ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>plaats, id, map_id, soorten, horoscopen, vlaggen (bit 1: bruikbare geboortegegevens).</summary>
    internal string PersoonTabel => _voorvoegsel + "_persoon";

    /// <summary>id, plaats.</summary>
    internal string PlaatsTabel => _voorvoegsel + "_plaats";

    /// <summary>i, persoon, volgnummer, soort, ouder1, ouder2, eigenaar_map, eigenaar_plaats, ouder1_map, ouder2_map.</summary>
    internal string KaartTabel => _voorvoegsel + "_kaart";

    /// <summary>map_id, aantal, horoscopen, bruikbaar, soorten.</summary>
    internal string MapTabel => _voorvoegsel + "_map";

    /// <summary>Het aantal horoscopen zonder persoon in de bron.</summary>
    internal long VerweesdeHoroscopen { get; private set; }

    /// <summary>De soortbits van de horoscopen zonder persoon.</summary>
    internal int VerweesdeSoorten { get; private set; }

    /// <summary>
    /// One bit per chart kind, so kinds can be OR-ed: kinds 0 and 3 give 1 | 8 = 9.
    /// </summary>
    internal static int SoortBit(BronHoroscoopSoort soort) => 1 << (int)soort;

    /// <summary>Bouwt de index over <paramref name="inhoud"/>.</summary>
    public static SelectieIndex Bouw(IBronInhoud inhoud)
    {
        ArgumentNullException.ThrowIfNull(inhoud);
        // A source that is an ISelectieHost holds the tables itself; any other source gets an
        // in-memory host owned by this index.
        var eigenHost = inhoud is ISelectieHost ? null : new GeheugenSelectieHost();
        var index = new SelectieIndex(eigenHost ?? (ISelectieHost)inhoud, eigenHost);
        try
        {
            index.Voer(verbinding => { index.Vul(verbinding, inhoud); return 0; });
            return index;
        }
        catch
        {
            // A failed fill drops what was built, or the owned host, before rethrowing the same
            // exception.
            index.Dispose();
            throw;
        }
    }

    internal T Voer<T>(Func<SqliteConnection, T> werk)
    {
        // All plan queries pass here, so work after Dispose fails instead of touching dropped
        // tables.
        ObjectDisposedException.ThrowIf(_opgeruimd, this);
        return _host.Voer(werk);
    }

    internal string NieuwPlanVoorvoegsel() =>
        _voorvoegsel + "_plan" + (++_volgendPlan).ToString(CultureInfo.InvariantCulture);

    internal void RegistreerPlanTabel(string tabel) => _planTabellen.Add(tabel);

    /// <summary>Ruimt de commando's en tabellen van een plan op.</summary>
    internal void RuimPlanOp(List<SqliteCommand> commandos, string[] tabellen)
    {
        // Commands are disposed even after Dispose; tables are not, as Dispose already dropped
        // every registered one.
        foreach (var commando in commandos)
        {
            commando.Dispose();
        }

        if (_opgeruimd)
        {
            return;
        }

        // Unregistered names are left alone; the list is copied so the registry can be trimmed
        // after the drop.
        var weg = tabellen.Where(_planTabellen.Contains).ToList();
        _host.Voer(verbinding => { VerwijderTabellen(verbinding, weg); return 0; });
        // Runs only when the drop succeeded; otherwise the names stay listed and Dispose tries
        // them again.
        _planTabellen.RemoveAll(weg.Contains);
    }

    internal bool ProbeerPlaats(int persoonId, out long plaats)
    {
        var gevonden = Voer(verbinding =>
        {
            _plaatsVanId ??= SelectieSql.Maak(verbinding, $"SELECT plaats FROM {PlaatsTabel} WHERE id = $id", "$id");
            _plaatsVanId.Parameters[0].Value = persoonId;
            return _plaatsVanId.ExecuteScalar() as long?;
        });
        // On a miss plaats is 0 and the result false, so callers must test the return value.
        plaats = gevonden ?? 0;
        return gevonden is not null;
    }

    private void Vul(SqliteConnection verbinding, IBronInhoud inhoud)
    {
        // Creates the four tables and opens a savepoint named after the prefix; the last statement
        // of Vul releases it.
        Voer(verbinding, $"""
            CREATE TABLE {PersoonTabel} (plaats INTEGER PRIMARY KEY, id INTEGER NOT NULL, map_id INTEGER,
                soorten INTEGER NOT NULL, horoscopen INTEGER NOT NULL, vlaggen INTEGER NOT NULL);
            CREATE TABLE {PlaatsTabel} (id INTEGER PRIMARY KEY, plaats INTEGER NOT NULL);
            CREATE TABLE {KaartTabel} (i INTEGER PRIMARY KEY, persoon INTEGER NOT NULL, volgnummer INTEGER NOT NULL,
                soort INTEGER NOT NULL, ouder1 INTEGER, ouder2 INTEGER, eigenaar_map INTEGER, eigenaar_plaats INTEGER,
                ouder1_map INTEGER, ouder2_map INTEGER);
            CREATE TABLE {MapTabel} (map_id INTEGER, aantal INTEGER NOT NULL, horoscopen INTEGER NOT NULL,
                bruikbaar INTEGER NOT NULL, soorten INTEGER NOT NULL);
            SAVEPOINT {_voorvoegsel}_vul;
            """);

        // Eerst de horoscopen: per persoon-id het aantal en de soorten.
        var perPersoon = new Dictionary<int, (long Aantal, int Soorten)>();
        using (var kaart = SelectieSql.Maak(verbinding,
                   $"INSERT INTO {KaartTabel} (i, persoon, volgnummer, soort, ouder1, ouder2) VALUES ($i, $p, $v, $s, $o1, $o2)",
                   "$i", "$p", "$v", "$s", "$o1", "$o2"))
        {
            long i = 0;
            foreach (var (_, blok) in inhoud.HoroscopenPaginas())
            {
                foreach (var h in blok)
                {
                    kaart.Parameters[0].Value = i++;
                    kaart.Parameters[1].Value = h.PersoonId;
                    kaart.Parameters[2].Value = h.Volgnummer;
                    kaart.Parameters[3].Value = (int)h.Soort;
                    kaart.Parameters[4].Value = (object?)h.Ouder1?.PersoonId ?? DBNull.Value;
                    kaart.Parameters[5].Value = (object?)h.Ouder2?.PersoonId ?? DBNull.Value;
                    kaart.ExecuteNonQuery();
                    // A person's first chart starts from (0, 0): charts of kinds 0 and 2 end as
                    // (2, 1 | 4 = 5).
                    perPersoon.TryGetValue(h.PersoonId, out var tel);
                    perPersoon[h.PersoonId] = (tel.Aantal + 1, tel.Soorten | SoortBit(h.Soort));
                }
            }
        }

        // Dan de personen op hun plaats, met per map de tellingen.
        var perMap = new Dictionary<int, (long Aantal, long Horoscopen, bool Bruikbaar, int Soorten)>();
        (long Aantal, long Horoscopen, bool Bruikbaar, int Soorten) zonderMap = default;
        using (var persoon = SelectieSql.Maak(verbinding,
                   $"INSERT INTO {PersoonTabel} (plaats, id, map_id, soorten, horoscopen, vlaggen) VALUES ($plaats, $id, $map, $s, $h, $v)",
                   "$plaats", "$id", "$map", "$s", "$h", "$v"))
        using (var plaats = SelectieSql.Maak(verbinding,
                   $"INSERT OR IGNORE INTO {PlaatsTabel} (id, plaats) VALUES ($id, $plaats)", "$id", "$plaats"))
        {
            // begin is the position of the page's first person, so begin + j is the absolute
            // position and primary key.
            foreach (var (begin, blok) in inhoud.PersonenPaginas())
            {
                for (var j = 0; j < blok.Count; j++)
                {
                    var p = blok[j];
                    // Removing the tally leaves only charts without a person; a person without
                    // charts, or a repeated id, gets (0, 0).
                    perPersoon.Remove(p.Id, out var tel);
                    var bruikbaar = p.HeeftBruikbareGeboortegegevens;
                    persoon.Parameters[0].Value = begin + j;
                    persoon.Parameters[1].Value = p.Id;
                    persoon.Parameters[2].Value = (object?)p.MapId ?? DBNull.Value;
                    persoon.Parameters[3].Value = tel.Soorten;
                    persoon.Parameters[4].Value = tel.Aantal;
                    persoon.Parameters[5].Value = bruikbaar ? 1 : 0;
                    persoon.ExecuteNonQuery();
                    plaats.Parameters[0].Value = p.Id;
                    plaats.Parameters[1].Value = begin + j;
                    // OR IGNORE keeps the first position for an id seen twice, so lookups and
                    // chart links use that first row.
                    plaats.ExecuteNonQuery();

                    // Folderless persons share the single zonderMap tally; GetValueOrDefault
                    // starts a new folder at zeros.
                    var map = p.MapId is { } mapId ? perMap.GetValueOrDefault(mapId) : zonderMap;
                    map = (map.Aantal + 1, map.Horoscopen + tel.Aantal, map.Bruikbaar || bruikbaar, map.Soorten | tel.Soorten);
                    if (p.MapId is { } id) perMap[id] = map; else zonderMap = map;
                }
            }
        }

        // Wat overblijft zijn horoscopen zonder persoon.
        VerweesdeHoroscopen = perPersoon.Values.Sum(t => t.Aantal);
        // Two orphaned ids with 2 and 1 charts of kinds 0 and 1 give 3 orphans and bits 1 | 2 = 3.
        VerweesdeSoorten = perPersoon.Values.Aggregate(0, (s, t) => s | t.Soorten);

        using (var map = SelectieSql.Maak(verbinding,
                   $"INSERT INTO {MapTabel} (map_id, aantal, horoscopen, bruikbaar, soorten) VALUES ($map, $a, $h, $b, $s)",
                   "$map", "$a", "$h", "$b", "$s"))
        {
            // A row with NULL map_id is added only when at least one person had no folder.
            var rijen = perMap.Select(kv => ((int?)kv.Key, kv.Value));
            if (zonderMap.Aantal > 0) rijen = rijen.Append((null, zonderMap));
            foreach (var (mapId, tel) in rijen)
            {
                map.Parameters[0].Value = (object?)mapId ?? DBNull.Value;
                map.Parameters[1].Value = tel.Aantal;
                map.Parameters[2].Value = tel.Horoscopen;
                map.Parameters[3].Value = tel.Bruikbaar ? 1 : 0;
                map.Parameters[4].Value = tel.Soorten;
                map.ExecuteNonQuery();
            }
        }

        // Correlated subquery: chart column, id, position, person row, map_id; an unknown or NULL
        // id yields NULL.
        string MapVan(string kolom) =>
            $"(SELECT p.map_id FROM {PlaatsTabel} sp JOIN {PersoonTabel} p ON p.plaats = sp.plaats WHERE sp.id = {KaartTabel}.{kolom})";
        // Charts went in before persons, so owner position and the three folder columns are filled
        // only now; orphaned charts keep NULL.
        Voer(verbinding, $"""
            UPDATE {KaartTabel} SET
                eigenaar_plaats = (SELECT sp.plaats FROM {PlaatsTabel} sp WHERE sp.id = {KaartTabel}.persoon),
                eigenaar_map = {MapVan("persoon")}, ouder1_map = {MapVan("ouder1")}, ouder2_map = {MapVan("ouder2")};
            RELEASE {_voorvoegsel}_vul;
            """);
    }

    /// <summary>Ruimt de plantabellen, de eigen tabellen en een eigen database op. Een tweede aanroep doet niets.</summary>
    public void Dispose()
    {
        if (_opgeruimd)
        {
            return;
        }

        // Set first, so Voer refuses new work even if the cleanup below throws.
        _opgeruimd = true;
        _plaatsVanId?.Dispose();
        if (_eigenHost is not null)
        {
            _eigenHost.Dispose();
            return;
        }

        // Calls _host.Voer directly, because Voer<T> now throws with _opgeruimd set.
        _host.Voer(verbinding =>
        {
            VerwijderTabellen(verbinding, [.. _planTabellen, PersoonTabel, PlaatsTabel, KaartTabel, MapTabel]);
            return 0;
        });
    }

    private static void VerwijderTabellen(SqliteConnection verbinding, IReadOnlyCollection<string> tabellen)
    {
        if (tabellen.Count > 0)
        {
            // IF EXISTS lets a table that is already gone pass without error.
            Voer(verbinding, string.Concat(tabellen.Select(t => $"DROP TABLE IF EXISTS {t};")));
        }
    }

    private static void Voer(SqliteConnection verbinding, string sql)
    {
        using var commando = verbinding.CreateCommand();
        commando.CommandText = sql;
        commando.ExecuteNonQuery();
    }
}
