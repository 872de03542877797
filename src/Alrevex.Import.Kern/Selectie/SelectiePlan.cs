/*
 * Builds the set of persons to import from one source, and keeps it in SQLite tables that belong
 * to this plan alone. In Alles mode the set is every person outside a removed map. In explicit
 * mode it is the persons chosen by id, the persons in selected maps, and optionally the parents
 * that those persons' composite, combine and synastry charts point to. Vul must run first: it
 * creates the choice table, records access messages for charts whose parent map is removed, fills
 * in choices and pulled-in parents, decides the needed maps and computes the totals. The later
 * lookups (state, page of places, rank) share the choice table and a rank table built on first
 * use, and reuse cached commands that Dispose hands back to the index with the three table names.
 */
using Alrevex.Import.Bron;
using Alrevex.Import.Meldingen;
using Microsoft.Data.Sqlite;

namespace Alrevex.Import.Selectie;

/// <summary>
/// Wat er voor één bron en één opdracht gekozen is: welke personen er komen, welke mappen daarvoor nodig zijn en
/// wie er als ouder is meegetrokken.
///
/// <para>
/// Het plan schrijft alleen tabellen met een eigen voorvoegsel. Dispose ruimt die tabellen en de bijbehorende
/// commando's weer op.
/// </para>
/// </summary>
public sealed class SelectiePlan : IDisposable
{
    /// <summary>
    /// De staat van een persoon zoals de SQL van het plan hem teruggeeft.
    /// </summary>
    internal const byte StaatUitgesloten = 0;

    /// <summary>
    /// Chosen by id, or lying in a selected map that is not removed; in Alles mode, every person
    /// outside a removed map.
    /// </summary>
    internal const byte StaatExpliciet = 1;

    /// <summary>
    /// Not chosen, but added as a parent of a chart owned by an explicit person; stored with this
    /// value in the choice table.
    /// </summary>
    internal const byte StaatMeegetrokken = 2;

    /// <summary>
    /// Cap on the stored access messages and pulled-in rows kept for display;
    /// ToegangsMeldingenAantal and MeegetrokkenAantal still count past it.
    /// </summary>
    public const int MaxRegels = 1000;

    private readonly SelectieIndex _index;
    /// <summary>
    /// Maps selected as a whole; outside Alles mode their non-removed persons count as explicit.
    /// Vul copies this set as the start of the needed maps, so the set itself is not changed.
    /// </summary>
    private readonly HashSet<int> _geselecteerdeMapIds;
    private readonly string _keuzeTabel;
    private readonly string _rangTabel;
    private readonly string _meeTabel;
    /// <summary>
    /// Set once the pulled-in table exists; until then AlleMeegetrokken returns an empty list
    /// without querying.
    /// </summary>
    private bool _meeGemaakt;

    /// <summary>
    /// Lookups created on first use through Maak and kept in _commandos, so that Dispose releases
    /// them.
    /// </summary>
    private SqliteCommand? _staatVanId;
    private SqliteCommand? _rangVanId;
    private SqliteCommand? _plaatsenPagina;
    private readonly List<SqliteCommand> _commandos = [];
    /// <summary>
    /// The rank table is built once; changes to the choice table after that do not rebuild it.
    /// </summary>
    private bool _rangGebouwd;
    private bool _opgeruimd;
    /// <summary>
    /// Root messages from Vul, kept so that AlleToegangsMeldingen can rebuild the full, uncapped
    /// list.
    /// </summary>
    private List<Melding> _wortelMeldingen = [];
    public IReadOnlyList<BronMap> Mappen { get; private set; } = [];
    public IReadOnlyList<MeegetrokkenRegel> Meegetrokken { get; private set; } = [];

    /// <summary>
    /// Op welke manier er gekozen is: Alles of expliciet.
    /// </summary>
    public bool Alles { get; }

    internal HashSet<int> VerwijderdeMapIds { get; }

    internal bool IsOpgeruimd => _opgeruimd;
    public long AantalPersonen { get; private set; }
    public int AantalMappen => Mappen.Count;
    public long AantalHoroscopen { get; private set; }
    /// <summary>
    /// One bit per chart kind present in the plan, using the mapping of SelectieIndex.SoortBit;
    /// HeeftSoort tests it.
    /// </summary>
    internal int Soorten { get; private set; }
    public bool HeeftBruikbarePersoon { get; private set; }
    public long MeegetrokkenAantal { get; private set; }
    public long ToegangsMeldingenAantal { get; private set; }
    public IReadOnlyList<Melding> ToegangsMeldingen { get; private set; } = [];

    internal SelectiePlan(SelectieIndex index, bool alles, HashSet<int> verwijderdeMapIds, HashSet<int> geselecteerdeMapIds)
    {
        _index = index;
        Alles = alles;
        VerwijderdeMapIds = verwijderdeMapIds;
        _geselecteerdeMapIds = geselecteerdeMapIds;
        // The three table names share a prefix handed out by the index; the tables are created
        // only when Vul, TrekOudersMee or BouwRang needs them.
        var voorvoegsel = index.NieuwPlanVoorvoegsel();
        _keuzeTabel = voorvoegsel + "_keuze";
        _rangTabel = voorvoegsel + "_rang";
        _meeTabel = voorvoegsel + "_mee";
    }

    public bool HeeftSoort(BronHoroscoopSoort soort) => (Soorten & SelectieIndex.SoortBit(soort)) != 0;

    /// <summary>
    /// One mask per enum value, in enum order; Tel reads one aggregate column per entry, in this
    /// same order.
    /// </summary>
    private static readonly int[] SoortBits = Enum.GetValues<BronHoroscoopSoort>().Select(SelectieIndex.SoortBit).ToArray();

    /// <summary>
    /// SQL test for whether the column's map is removed. With no removed maps it is the constant 0.
    /// A NULL map_id makes IN yield NULL, which COALESCE turns into 0, so a person without a map is
    /// never removed.
    /// </summary>
    private string Verwijderd(string kolom) =>
        VerwijderdeMapIds.Count == 0 ? "0" : $"COALESCE({kolom} IN ({SelectieSql.Lijst(VerwijderdeMapIds)}), 0)";

    /// <summary>
    /// Same shape for the selected maps: the constant 0 when none are selected, and a NULL map
    /// counts as not selected.
    /// </summary>
    private string Gekozen(string kolom) =>
        _geselecteerdeMapIds.Count == 0 ? "0" : $"COALESCE({kolom} IN ({SelectieSql.Lijst(_geselecteerdeMapIds)}), 0)";

    /// <summary>
    /// De staat van een persoon in SQL. Bij Alles alleen uit de map_id, anders uit de keuzetabel en de gekozen
    /// mappen.
    /// </summary>
    private string StaatSql(string p, string k) =>
        Alles
            ? $"(CASE WHEN {Verwijderd(p + ".map_id")} THEN {StaatUitgesloten} ELSE {StaatExpliciet} END)"
            : $"(CASE WHEN {k}.soort = {StaatMeegetrokken} THEN {StaatMeegetrokken} WHEN {k}.soort = {StaatExpliciet} THEN {StaatExpliciet} WHEN {Gekozen(p + ".map_id")} AND NOT {Verwijderd(p + ".map_id")} THEN {StaatExpliciet} ELSE {StaatUitgesloten} END)";

    /// <summary>
    /// Person table under alias p, joined outside Alles mode to the choice table under alias k, so
    /// that StaatSql can read k.soort.
    /// </summary>
    private string PersoonVan(string p, string k) =>
        $"{_index.PersoonTabel} {p}{KeuzeJoin(p, k)}";

    /// <summary>
    /// The LEFT JOIN keeps persons without a choice row; their k.soort is NULL, so StaatSql falls
    /// through to the selected-map test.
    /// </summary>
    private string KeuzeJoin(string p, string k) =>
        Alles ? "" : $" LEFT JOIN {_keuzeTabel} {k} ON {k}.plaats = {p}.plaats";

    /// <summary>
    /// Marks a chart whose owner's map survives while at least one parent map is removed. Example:
    /// owner in map 3 and parent1 in removed map 8 gives 1; an owner in map 8 itself gives 0,
    /// because the chart already leaves with its owner.
    /// </summary>
    private string Vervallen(string kaart) => VerwijderdeMapIds.Count == 0 ? "0" :
        $"(NOT {Verwijderd(kaart + ".eigenaar_map")} AND ({Verwijderd(kaart + ".ouder1_map")} OR {Verwijderd(kaart + ".ouder2_map")}))";

    internal void Vul(SqliteConnection verbinding, IBronInhoud inhoud, BronSelectieOpdracht? opdracht,
        List<Melding> wortelMeldingen, Func<HashSet<int>, IReadOnlyList<BronMap>> bepaalMappen,
        IReadOnlyList<BronMap> behoudenMappen)
    {
        _wortelMeldingen = wortelMeldingen;
        // Only explicit mode uses a choice table; Alles mode derives every state from map_id.
        if (!Alles)
        {
            Voer(verbinding, $"CREATE TABLE {_keuzeTabel} (plaats INTEGER PRIMARY KEY, soort INTEGER NOT NULL, ord INTEGER NOT NULL)");
            _index.RegistreerPlanTabel(_keuzeTabel);
        }

        // Root messages come first, then the lapsed-chart messages; past MaxRegels entries,
        // further messages are only counted.
        var toegangsMeldingen = new BegrensdeReeks<Melding>(MaxRegels);
        foreach (var melding in wortelMeldingen)
        {
            toegangsMeldingen.Voeg(melding);
        }

        MeldVervallenKaarten(verbinding, inhoud, toegangsMeldingen);

        IReadOnlyList<MeegetrokkenRegel> meegetrokken = [];
        long meegetrokkenAantal = 0;

        IReadOnlyList<BronMap> mappen;
        // Without a request, the kept maps passed in are used and no persons are chosen by id.
        if (opdracht is null)
        {
            mappen = behoudenMappen;
        }
        else
        {
            // Starts from the selected maps. KiesPersonen and TrekOudersMee add the maps of chosen
            // and pulled-in persons before bepaalMappen turns the ids into maps.
            var benodigdeMapIds = new HashSet<int>(_geselecteerdeMapIds);
            KiesPersonen(verbinding, opdracht, benodigdeMapIds);
            if (opdracht.TrekOudersMee)
            {
                (meegetrokken, meegetrokkenAantal) = TrekOudersMee(verbinding, inhoud, opdracht.PersoonIds.Count, benodigdeMapIds);
            }

            mappen = bepaalMappen(benodigdeMapIds);
        }

        Mappen = mappen;
        Meegetrokken = meegetrokken;
        MeegetrokkenAantal = meegetrokkenAantal;
        ToegangsMeldingen = toegangsMeldingen.Eerste;
        ToegangsMeldingenAantal = toegangsMeldingen.Totaal;
        // Runs last because it reads the filled choice table.
        Tel(verbinding);
    }

    private void MeldVervallenKaarten(SqliteConnection verbinding, IBronInhoud inhoud,
        BegrensdeReeks<Melding> toegangsMeldingen)
    {
        // With no removed maps, no chart can have a parent in one.
        if (VerwijderdeMapIds.Count == 0)
        {
            return;
        }

        using var commando = verbinding.CreateCommand();
        commando.CommandText = $"SELECT kk.persoon, kk.volgnummer, kk.soort, kk.ouder1, kk.ouder2 FROM {_index.KaartTabel} kk WHERE {Vervallen("kk")} ORDER BY kk.i";
        using var reader = commando.ExecuteReader();
        while (reader.Read())
        {
            // Once the list is full, rows are still read, so the total counts every affected
            // chart.
            if (toegangsMeldingen.Vol)
            {
                toegangsMeldingen.TelMee();
                continue;
            }

            var persoonId = reader.GetInt32(0);
            // A NULL parent column becomes a null parent id on the chart.
            var kaart = new OuderKaart(persoonId, reader.GetInt32(1), (BronHoroscoopSoort)reader.GetInt32(2), reader.IsDBNull(3) ? null : reader.GetInt32(3), reader.IsDBNull(4) ? null : reader.GetInt32(4));
            toegangsMeldingen.Voeg(ToegangsMelding.OuderInOntoegankelijkeMap(ToegangsOnderwerp.VanKaart(inhoud, _index, kaart), kaart.PersoonId));
        }
    }

    internal List<Melding> AlleToegangsMeldingen(IBronInhoud inhoud)
    {
        ArgumentNullException.ThrowIfNull(inhoud);
        // Uses the same root messages and the same query as Vul but no cap, so its first entries
        // match ToegangsMeldingen.
        return _index.Voer(verbinding =>
        {
            var toegangsMeldingen = new BegrensdeReeks<Melding>(int.MaxValue);
            foreach (var melding in _wortelMeldingen)
            {
                toegangsMeldingen.Voeg(melding);
            }

            MeldVervallenKaarten(verbinding, inhoud, toegangsMeldingen);
            return toegangsMeldingen.Eerste.ToList();
        });
    }

    private void KiesPersonen(SqliteConnection verbinding, BronSelectieOpdracht opdracht, HashSet<int> benodigdeMapIds)
    {
        // Maps a person id to its place and map through the place table; an id with no row is
        // skipped.
        using var vindPlaats = SelectieSql.Maak(verbinding, $"SELECT p.plaats, p.map_id FROM {_index.PlaatsTabel} sp JOIN {_index.PersoonTabel} p ON p.plaats = sp.plaats WHERE sp.id = $id", "$id");
        using var schrijfKeuze = SelectieSql.Maak(verbinding, $"INSERT INTO {_keuzeTabel} (plaats, soort, ord) VALUES ($plaats, 1, $ord)", "$plaats", "$ord");
        var gezien = new HashSet<int>();
        // ord counts every requested id, skipped ones included, so it is the 1-based position in
        // PersoonIds. Example: for ids [5, 99, 7] with 99 unknown, 5 is stored with ord 1 and 7
        // with ord 3.
        var ord = 0;
        foreach (var id in opdracht.PersoonIds)
        {
            ord++;
            vindPlaats.Parameters[0].Value = id;
            int plaats;
            int? mapId;
            using (var reader = vindPlaats.ExecuteReader())
            {
                if (!reader.Read())
                {
                    // Een onbekende persoon wordt overgeslagen.
                    continue;
                }

                plaats = reader.GetInt32(0);
                mapId = reader.IsDBNull(1) ? null : reader.GetInt32(1);
            }
            if (mapId is { } keuzeMapId && VerwijderdeMapIds.Contains(keuzeMapId))
            {
                // Een persoon uit een verwijderde map blijft weg, ook als je hem kiest.
                continue;
            }

            // Each place is written once; for a repeated id, the first position keeps its ord.
            if (!gezien.Add(plaats))
            {
                continue;
            }

            schrijfKeuze.Parameters[0].Value = plaats;
            schrijfKeuze.Parameters[1].Value = ord;
            schrijfKeuze.ExecuteNonQuery();
            if (mapId is { } persoonMapId)
            {
                // De map van een gekozen persoon is ook nodig.
                benodigdeMapIds.Add(persoonMapId);
            }
        }
    }

    private (IReadOnlyList<MeegetrokkenRegel>, long) TrekOudersMee(SqliteConnection verbinding, IBronInhoud inhoud,
        int aantalKeuzes, HashSet<int> benodigdeMapIds)
    {
        // Only these three kinds refer to parents. Kant ranks each chart's owner: an owner chosen
        // by id keeps its ord, and any other explicit owner gets aantalKeuzes + 1 + plaats, which
        // is always above every choice. Example: with 3 choices, an owner at place 7 gets ord 11.
        // Only explicit owners of charts that have not lapsed take part, so pulled-in parents
        // never pull in their own parents.
        var ouderSoorten = SelectieSql.Lijst([(int)BronHoroscoopSoort.Composiet, (int)BronHoroscoopSoort.Combine, (int)BronHoroscoopSoort.Synastrie]);
        // Per kaart twee takken: de eerste ouder en de tweede.
        string Kant(int slot) => $"""
            SELECT kk.i AS ki, {slot} AS slot, kk.ouder{slot} AS ouder, kk.persoon AS persoon, kk.volgnummer AS volgnummer, kk.soort AS soort,
                   CASE WHEN kz.soort = 1 THEN kz.ord ELSE {aantalKeuzes} + 1 + p.plaats END AS ord
            FROM {_index.KaartTabel} kk
            JOIN {_index.PlaatsTabel} sp ON sp.id = kk.persoon
            JOIN {_index.PersoonTabel} p ON p.plaats = sp.plaats
            LEFT JOIN {_keuzeTabel} kz ON kz.plaats = p.plaats
            WHERE kk.soort IN ({ouderSoorten}) AND kk.ouder{slot} IS NOT NULL
              AND {StaatSql("p", "kz")} = {StaatExpliciet} AND NOT {Vervallen("kk")}
            """;
        // volg is the rowid, handed out in insertion order, so it records which parent was pulled
        // in first. The UNIQUE plaats keeps one row per parent, together with the chart (owner,
        // number, kind) that pulled it in.
        Voer(verbinding, $"""
            CREATE TABLE {_meeTabel} (
                volg INTEGER PRIMARY KEY, plaats INTEGER NOT NULL UNIQUE,
                door INTEGER NOT NULL, door_volgnummer INTEGER NOT NULL, door_soort INTEGER NOT NULL)
            """);
        _index.RegistreerPlanTabel(_meeTabel);
        _meeGemaakt = true;
        // Per gekozen persoon in keuzevolgorde; INSERT OR IGNORE laat de eerste rij per ouder winnen.
        Voer(verbinding, $"""
            INSERT OR IGNORE INTO {_meeTabel} (plaats, door, door_volgnummer, door_soort)
            SELECT oo.plaats, x.persoon, x.volgnummer, x.soort
            FROM ({Kant(1)} UNION ALL {Kant(2)}) x
            JOIN {_index.PlaatsTabel} op ON op.id = x.ouder
            JOIN {_index.PersoonTabel} oo ON oo.plaats = op.plaats
            LEFT JOIN {_keuzeTabel} ok ON ok.plaats = oo.plaats
            WHERE {StaatSql("oo", "ok")} <> {StaatExpliciet}
            ORDER BY x.ord, x.ki, x.slot
            """);
        // Pulled-in parents enter the choice table with state StaatMeegetrokken and ord 0; ord is
        // read only for explicit choices.
        Voer(verbinding, $"INSERT OR IGNORE INTO {_keuzeTabel} (plaats, soort, ord) SELECT plaats, {StaatMeegetrokken}, 0 FROM {_meeTabel}");

        using (var mapIds = verbinding.CreateCommand())
        {
            // The maps of pulled-in parents are needed too; a parent without a map adds none.
            mapIds.CommandText = $"SELECT DISTINCT p.map_id FROM {_meeTabel} m JOIN {_index.PersoonTabel} p ON p.plaats = m.plaats WHERE p.map_id IS NOT NULL";
            using var reader = mapIds.ExecuteReader();
            while (reader.Read())
            {
                benodigdeMapIds.Add(reader.GetInt32(0));
            }
        }

        long aantal;
        using (var tel = verbinding.CreateCommand())
        {
            tel.CommandText = $"SELECT COUNT(*) FROM {_meeTabel}";
            // The full count; only the first MaxRegels rows become display rows below.
            aantal = (long)tel.ExecuteScalar()!;
        }

        var rijen = LeesMeegetrokken(verbinding, inhoud, MaxRegels).Select(m => new MeegetrokkenRegel(m.PersoonId, m.DoorPersoonId, m.DoorHoroscoop.Label)).ToList();
        return (rijen, aantal);
    }

    private List<MeegetrokkenPersoon> LeesMeegetrokken(SqliteConnection verbinding, IBronInhoud inhoud, int max)
    {
        var horoscoopRijen = new List<(int PersoonId, int DoorPersoon, int Volg, BronHoroscoopSoort Soort)>();
        using (var commando = verbinding.CreateCommand())
        {
            commando.CommandText = $"""
                SELECT p.id, m.door, m.door_volgnummer, m.door_soort
                FROM {_meeTabel} m
                JOIN {_index.PersoonTabel} p ON p.plaats = m.plaats
                ORDER BY m.volg
                LIMIT $max
                """;
            commando.Parameters.AddWithValue("$max", max);
            using var reader = commando.ExecuteReader();
            while (reader.Read())
            {
                horoscoopRijen.Add((reader.GetInt32(0), reader.GetInt32(1), reader.GetInt32(2), (BronHoroscoopSoort)reader.GetInt32(3)));
            }
        }

        var uitkomst = new List<MeegetrokkenPersoon>(horoscoopRijen.Count);
        foreach (var (persoonId, doorPersoon, volg, soort) in horoscoopRijen)
        {
            // Finds the pulling chart among its owner's horoscopes by number and kind; First
            // throws if the source has no such horoscope.
            var horoscoop = inhoud.HoroscopenVan(doorPersoon).First(h => h.Volgnummer == volg && h.Soort == soort);
            uitkomst.Add(new MeegetrokkenPersoon(persoonId, doorPersoon, horoscoop));
        }
        return uitkomst;
    }

    internal List<MeegetrokkenPersoon> AlleMeegetrokken(IBronInhoud inhoud)
    {
        ArgumentNullException.ThrowIfNull(inhoud);
        return !_meeGemaakt ? [] : _index.Voer(verbinding => LeesMeegetrokken(verbinding, inhoud, int.MaxValue));
    }

    /// <summary>
    /// De tellingen van het plan, volledig in SQL.
    /// </summary>
    private void Tel(SqliteConnection verbinding)
    {
        long personen, horoscopen;
        var soorten = 0;
        bool bruikbaar;

        // Personen uit de meegenomen mappen.
        var eigenCondities = Gekozen("m.map_id");
        // Alles mode counts every non-removed map; otherwise only selected ones count, so with no
        // selected maps the condition is 0 and this query adds nothing.
        if (Alles)
        {
            eigenCondities = $"NOT {Verwijderd("m.map_id")}";
        }
        else
        {
            eigenCondities += $" AND NOT {Verwijderd("m.map_id")}";
        }

        // Each kind bit gets its own MAX, which yields the bit if any map has it. Example: with
        // bits 1, 2 and 4 and maps with soorten 5 and 2, the columns are 1, 2 and 4, which OR to
        // 7.
        var maxSoorten = string.Join(", ", SoortBits.Select(bit => $"COALESCE(MAX(m.soorten & {bit}), 0)"));
        using (var commando = verbinding.CreateCommand())
        {
            commando.CommandText = $"""
                SELECT COALESCE(SUM(m.aantal), 0), COALESCE(SUM(m.horoscopen), 0), COALESCE(MAX(m.bruikbaar), 0), {maxSoorten}
                FROM {_index.MapTabel} m
                WHERE {eigenCondities}
                """;
            using var reader = commando.ExecuteReader();
            reader.Read();
            personen = reader.GetInt64(0);
            horoscopen = reader.GetInt64(1);
            bruikbaar = reader.GetInt64(2) == 1;
            for (var i = 0; i < SoortBits.Length; i++)
            {
                soorten |= (int)reader.GetInt64(3 + i);
            }
        }

        if (!Alles)
        {
            // Leaves out explicit choices whose map is selected and not removed, because the map
            // query above already counted them.
            var maxSoortenKeuze = string.Join(", ", SoortBits.Select(bit => $"COALESCE(MAX(p.soorten & {bit}), 0)"));
            using (var commando = verbinding.CreateCommand())
            {
                commando.CommandText = $"""
                    SELECT COUNT(*), COALESCE(SUM(p.horoscopen), 0), COALESCE(MAX(p.vlaggen & 1), 0), {maxSoortenKeuze}
                    FROM {_keuzeTabel} k
                    JOIN {_index.PersoonTabel} p ON p.plaats = k.plaats
                    WHERE k.soort = {StaatExpliciet} AND NOT ({Gekozen("p.map_id")} AND NOT {Verwijderd("p.map_id")})
                    """;
                using var reader = commando.ExecuteReader();
                reader.Read();
                personen += reader.GetInt64(0);
                horoscopen += reader.GetInt64(1);
                bruikbaar |= reader.GetInt64(2) == 1;
                for (var i = 0; i < SoortBits.Length; i++)
                {
                    soorten |= (int)reader.GetInt64(3 + i);
                }
            }
            // Pulled-in parents add only to the person count and the usable flag; their horoscopes
            // and kinds are not added here.
            using (var commando = verbinding.CreateCommand())
            {
                commando.CommandText = $"""
                    SELECT COUNT(*), COALESCE(MAX(p.vlaggen & 1), 0)
                    FROM {_keuzeTabel} k
                    JOIN {_index.PersoonTabel} p ON p.plaats = k.plaats
                    WHERE k.soort = {StaatMeegetrokken}
                    """;
                using var reader = commando.ExecuteReader();
                reader.Read();
                personen += reader.GetInt64(0);
                bruikbaar |= reader.GetInt64(1) == 1;
            }
        }

        if (Alles)
        {
            // Bij Alles tellen ook de verweesde horoscopen mee.
            horoscopen += _index.VerweesdeHoroscopen;
            soorten |= _index.VerweesdeSoorten;
        }

        // Kaarten met een ouder in een verwijderde map vallen af.
        var maxVrijeKaarten = string.Join(", ", SoortBits.Select(bit => $"COALESCE(MAX(CASE WHEN v = 0 THEN (1 << soort) & {bit} END), 0)"));
        // Only charts that have not lapsed (v = 0) contribute kind bits; lapsed ones give NULL in
        // the CASE, which MAX ignores.
        string kaartCondities;
        if (Alles)
        {
            kaartCondities = $"NOT {Verwijderd("kk.eigenaar_map")}";
        }
        else
        {
            // Outside Alles mode a chart counts when its owner has a place and is chosen by id, or
            // has no choice row and lies in a selected, non-removed map. Charts owned by pulled-in
            // parents are left out, in line with the horoscope sums above.
            kaartCondities = $"kk.eigenaar_plaats IS NOT NULL AND (k.soort = {StaatExpliciet} OR (k.soort IS NULL AND {Gekozen("kk.eigenaar_map")} AND NOT {Verwijderd("kk.eigenaar_map")}))";
        }

        using (var commando = verbinding.CreateCommand())
        {
            commando.CommandText = $"""
                SELECT COALESCE(SUM(v), 0), {maxVrijeKaarten}
                FROM (SELECT CASE WHEN {Vervallen("kk")} THEN 1 ELSE 0 END AS v, kk.soort AS soort
                      FROM {_index.KaartTabel} kk{(Alles ? "" : $" LEFT JOIN {_keuzeTabel} k ON k.plaats = kk.eigenaar_plaats")}
                      WHERE {kaartCondities})
                """;
            using var reader = commando.ExecuteReader();
            reader.Read();
            // Each lapsed chart among those counted is taken off the horoscope total. Example: 40
            // horoscopes with 3 lapsed charts gives 37.
            horoscopen -= reader.GetInt64(0);
            for (var i = 0; i < SoortBits.Length; i++)
            {
                soorten |= (int)reader.GetInt64(1 + i);
            }
        }

        AantalPersonen = personen;
        AantalHoroscopen = horoscopen;
        Soorten = soorten;
        HeeftBruikbarePersoon = bruikbaar;
    }

    /// <summary>
    /// Gives place, map and state for one id using the same StaatSql as BouwRang, so ProbeerStaat
    /// and the rank table agree.
    /// </summary>
    private string StaatVanIdSql => $"""
        SELECT p.plaats, p.map_id, {StaatSql("p", "k")} FROM {_index.PlaatsTabel} sp JOIN {_index.PersoonTabel} p ON p.plaats = sp.plaats{KeuzeJoin(
            "p", "k")} WHERE sp.id = $id
        """;

    /// <summary>
    /// Keyset paging on rank. Ranks run 1, 2, 3… in the freshly built table, so begin 0 with aantal
    /// 50 yields ranks 1–50, and the next page starts at begin 50.
    /// </summary>
    private string PlaatsenPaginaSql => $"SELECT plaats FROM {_rangTabel} WHERE rang > $begin ORDER BY rang LIMIT $aantal";

    private string RangVanIdSql => $"SELECT r.rang FROM {_index.PlaatsTabel} sp JOIN {_rangTabel} r ON r.plaats = sp.plaats WHERE sp.id = $id";

    /// <summary>
    /// Exposes the three lookup texts under their names, built the same way as the cached commands.
    /// </summary>
    internal IReadOnlyList<(string Naam, string Sql)> Vragen() =>
        [("StaatVanIdSql", StaatVanIdSql), ("PlaatsenPaginaSql", PlaatsenPaginaSql), ("RangVanIdSql", RangVanIdSql)];

    internal bool ProbeerStaat(int persoonId, out PersoonStaat staat)
    {
        var gevonden = _index.Voer(verbinding =>
        {
            // Prepared on the first call and reused afterwards, with only $id set again.
            _staatVanId ??= Maak(verbinding, StaatVanIdSql, "$id");
            _staatVanId.Parameters[0].Value = persoonId;
            using var reader = _staatVanId.ExecuteReader();
            if (!reader.Read())
            {
                return (PersoonStaat?)null;
            }

            return new PersoonStaat(reader.GetInt32(0), reader.IsDBNull(1) ? null : reader.GetInt32(1), (byte)reader.GetInt32(2));
        });
        // An unknown id leaves staat at its default and returns false.
        staat = gevonden ?? default;
        return gevonden is not null;
    }

    /// <summary>
    /// Een pagina plaatsen met een rang na <paramref name="begin"/>. De rangtabel wordt pas bij de eerste vraag
    /// gebouwd.
    /// </summary>
    internal int[] Plaatsen(long begin, int aantal)
    {
        return _index.Voer(verbinding =>
        {
            // The rank table must exist before it is queried; after the first call this step does
            // nothing.
            BouwRang(verbinding);
            _plaatsenPagina ??= Maak(verbinding, PlaatsenPaginaSql, "$begin", "$aantal");
            _plaatsenPagina.Parameters[0].Value = begin;
            _plaatsenPagina.Parameters[1].Value = aantal;

            var lijst = new List<int>(aantal);
            using var reader = _plaatsenPagina.ExecuteReader();
            while (reader.Read())
            {
                lijst.Add(reader.GetInt32(0));
            }

            return lijst.ToArray();
        });
    }

    /// <summary>
    /// De rang van een persoon in het plan. Een uitgesloten of onbekende persoon heeft geen rang: dan 0.
    /// </summary>
    internal int RangVan(int persoonId)
    {
        return _index.Voer(verbinding =>
        {
            BouwRang(verbinding);
            _rangVanId ??= Maak(verbinding, RangVanIdSql, "$id");
            _rangVanId.Parameters[0].Value = persoonId;
            // ExecuteScalar gives no long when there is no row; SQLite returns a rank as long,
            // which is narrowed to int.
            return _rangVanId.ExecuteScalar() is not long rang ? 0 : (int)rang;
        });
    }

    private void BouwRang(SqliteConnection verbinding)
    {
        if (_rangGebouwd)
        {
            return;
        }

        // rang is the rowid of a new table, so inserting in place order numbers the persons 1 to
        // N.
        Voer(verbinding, $"CREATE TABLE {_rangTabel} (rang INTEGER PRIMARY KEY, plaats INTEGER NOT NULL UNIQUE)");
        _index.RegistreerPlanTabel(_rangTabel);
        // Every person who is not excluded gets a rank, explicit and pulled-in alike, in place
        // order rather than choice order.
        Voer(verbinding, $"INSERT INTO {_rangTabel} (plaats) SELECT p.plaats FROM {PersoonVan("p", "k")} WHERE {StaatSql("p", "k")} <> {StaatUitgesloten} ORDER BY p.plaats");
        _rangGebouwd = true;
    }

    /// <summary>
    /// Ruimt de commando's en plantabellen op. Een tweede aanroep doet niets.
    /// </summary>
    public void Dispose()
    {
        if (_opgeruimd)
        {
            return;
        }

        // Set first, so a second call returns at once; all three names are passed even if a table
        // was never created.
        _opgeruimd = true;
        _index.RuimPlanOp(_commandos, [_keuzeTabel, _rangTabel, _meeTabel]);
        _commandos.Clear();
    }

    private SqliteCommand Maak(SqliteConnection verbinding, string sql, params string[] parameters)
    {
        var commando = SelectieSql.Maak(verbinding, sql, parameters);
        // Tracked so that Dispose releases the command together with the plan.
        _commandos.Add(commando);
        return commando;
    }

    private static void Voer(SqliteConnection verbinding, string sql)
    {
        // A single-use statement, disposed right after it runs; cached lookups go through Maak
        // instead.
        using var commando = verbinding.CreateCommand();
        commando.CommandText = sql;
        commando.ExecuteNonQuery();
    }
}
