/*
 * Keeps a reader's working data in a temporary SQLite file inside its own Werkmap: persons and
 * horoscopes stored as JSON under consecutive positions from 0, plus key tables, programs, parent
 * links and messages. InMap creates the file, opens one transaction that stays open, and builds
 * two prepared insert commands; MaakOfLeesfout and NaarLeesfout turn creation and SQLite failures
 * into read errors. Every access to the connection goes through the lock _slot and checks for
 * disposal first, so methods may be called from several threads. Large reads are paged by key
 * through InPaginas, which releases the lock between pages, or capped in bytes by Pagina. Dispose
 * closes the connection and removes the work folder.
 */
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using Alrevex.Import.Bron;
using Alrevex.Import.Doel;
using Alrevex.Import.Meldingen;
using Alrevex.Import.Plan;
using Microsoft.Data.Sqlite;

namespace Alrevex.Import.Uitwissel;

/// <summary>
/// De werkopslag van een lezer: een SQLite-bestand in een eigen <see cref="Werkmap"/>. Personen en
/// horoscopen staan er op leespositie (vanaf 0) in, met de meldingen en de sleutels die de lezers
/// onderweg nodig hebben. Het bestand en de map verdwijnen bij <see cref="Dispose"/>.
/// </summary>
internal sealed class Werkbestand : ILeesOpslag
{
    /// <summary>Het standaardaantal records per pagina.</summary>
    public const int StandaardPaginagrootte = BronInhoudExtensies.StandaardPagina;

    /// <summary>De standaardgrens in bytes van een pagina.</summary>
    public const long StandaardPaginaBytes = BronGrenzen.GrootstePagina;

    private const string Bestandsnaam = "werk.db";

    /// <summary>
    /// Positions (plaats, volg) are assigned by the counters below rather than by SQLite, so they
    /// run 0, 1, 2 and so on in insert order; naam_hoofd holds the upper-cased name for
    /// case-insensitive lookup, and naam_hash stays NULL for rows that must never join a name
    /// group.
    /// </summary>
    private const string SchemaSql = """
        CREATE TABLE personen (plaats INTEGER PRIMARY KEY, id INTEGER NOT NULL, map_id INTEGER, los INTEGER NOT NULL,
            naam TEXT NOT NULL, naam_hoofd TEXT NOT NULL, naam_hash INTEGER, gegevens BLOB NOT NULL);
        CREATE INDEX personen_id ON personen (id);
        CREATE INDEX personen_map ON personen (map_id, plaats);
        CREATE INDEX personen_naam ON personen (naam_hoofd);
        CREATE INDEX personen_hash ON personen (naam_hash, plaats);
        CREATE TABLE horoscopen (plaats INTEGER PRIMARY KEY, persoon INTEGER NOT NULL, gegevens BLOB NOT NULL);
        CREATE INDEX horoscopen_persoon ON horoscopen (persoon, plaats);
        CREATE TABLE subjects (id INTEGER PRIMARY KEY);
        CREATE TABLE overlevend (subject INTEGER NOT NULL, sequence INTEGER NOT NULL, PRIMARY KEY (subject, sequence)) WITHOUT ROWID;
        CREATE TABLE dubbel (subject INTEGER NOT NULL, sequence INTEGER NOT NULL, PRIMARY KEY (subject, sequence)) WITHOUT ROWID;
        CREATE TABLE programmas (volg INTEGER PRIMARY KEY, gegevens BLOB NOT NULL);
        CREATE TABLE kaartnotities (kaart INTEGER PRIMARY KEY);
        CREATE TABLE kaartverwijzingen (kaart INTEGER PRIMARY KEY, persoon INTEGER NOT NULL, volgnummer INTEGER NOT NULL);
        CREATE TABLE tekoppelen (volg INTEGER PRIMARY KEY, horoscoop INTEGER NOT NULL, ouder1 INTEGER, ouder2 INTEGER);
        """ + MeldingOpslag.Schema;

    /// <summary>
    /// Guards the connection, both prepared commands and all counters; Monitor locks are
    /// re-entrant, so a method already holding it may call Schrijf or Pagina, which lock again.
    /// </summary>
    private readonly object _slot = new();
    private readonly Werkmap _map;
    private readonly SqliteConnection _verbinding;
    private readonly MeldingOpslag _meldingen;
    private readonly SqliteCommand _voegPersoon;
    private readonly SqliteCommand _voegHoroscoop;
    /// <summary>
    /// Next free position per table; each is raised only after its insert succeeds, so a failed
    /// insert leaves no gap.
    /// </summary>
    private long _aantalPersonen;
    private long _aantalHoroscopen;
    private long _aantalProgrammas;
    private long _aantalTeKoppelen;
    /// <summary>
    /// Set once by Dispose; every later access throws ObjectDisposedException.
    /// </summary>
    private bool _opgeruimd;

    private Werkbestand(Werkmap map, SqliteConnection verbinding, int meldingDrempel)
    {
        _map = map;
        _verbinding = verbinding;
        _meldingen = new MeldingOpslag(meldingDrempel);
        // The parameter names are added in this order and Zet fills them by index, so the values
        // passed to Zet must follow the same order.
        _voegPersoon = Opdracht(
            "INSERT INTO personen (plaats, id, map_id, los, naam, naam_hoofd, naam_hash, gegevens) VALUES ($plaats, $id, $map, $los, $naam, $hoofd, $hash, $gegevens)",
            "$plaats", "$id", "$map", "$los", "$naam", "$hoofd", "$hash", "$gegevens");
        _voegHoroscoop = Opdracht(
            "INSERT INTO horoscopen (plaats, persoon, gegevens) VALUES ($plaats, $persoon, $gegevens)",
            "$plaats", "$persoon", "$gegevens");
    }

    /// <summary>
    /// Maakt een nieuw, leeg werkbestand in een nieuwe werkmap onder <paramref name="wortel"/>
    /// (standaard de werkmap van Alrevex).
    /// </summary>
    public static Werkbestand InMap(string? wortel, int meldingDrempel)
    {
        Werkmap map = Werkmap.Maak(wortel);
        SqliteConnection? verbinding = null;
        try
        {
            // Pooling is off so that disposing the connection closes the file instead of keeping
            // it open in a pool.
            verbinding = new SqliteConnection(new SqliteConnectionStringBuilder
            {
                DataSource = Path.Combine(map.Pad, Bestandsnaam),
                Mode = SqliteOpenMode.ReadWriteCreate,
                Pooling = false,
            }.ToString());
            verbinding.Open();
            using (SqliteCommand opdracht = verbinding.CreateCommand())
            {
                // Het bestand leeft alleen zolang de lezing: geen journaal, geen wachten op de schijf,
                // en één transactie die nooit vastgelegd hoeft te worden.
                opdracht.CommandText = "PRAGMA journal_mode=OFF; PRAGMA synchronous=OFF; " + SchemaSql + " BEGIN;";
                opdracht.ExecuteNonQuery();
            }

            return new Werkbestand(map, verbinding, meldingDrempel);
        }
        catch
        {
            verbinding?.Dispose();
            map.Dispose();
            throw;
        }
    }

    /// <summary>
    /// Voert <paramref name="maak"/> uit; een fout bij het maken van het werkbestand wordt een
    /// <see cref="BronLeesFoutException"/> (of een <see cref="SchijfVolException"/> als de schijf vol is).
    /// </summary>
    public static T MaakOfLeesfout<T>(Func<T> maak)
    {
        // Only SQLite, IO and access errors are translated; any other exception passes through
        // unchanged.
        try
        {
            return maak();
        }
        catch (SqliteException fout)
        {
            throw NaarLeesfout(fout);
        }
        catch (Exception fout) when (fout is IOException or UnauthorizedAccessException)
        {
            throw new BronLeesFoutException(BronLeesFoutSoort.Werkbestand,
                "Kon het werkbestand niet maken: " + fout.Message, 0, 0, fout.Message, fout);
        }
    }

    /// <summary>De fout die de gebruiker ziet bij een SQLite-fout in het werkbestand.</summary>
    public static Exception NaarLeesfout(SqliteException fout) =>
        fout.SqliteErrorCode == 13 // SQLITE_FULL
            ? new SchijfVolException(fout, SchijfRol.Werkbestand)
            : new BronLeesFoutException(BronLeesFoutSoort.Werkbestand,
                "Het werkbestand gaf een fout: " + fout.Message, 0, 0, fout.Message, fout);

    /// <summary>De grens in bytes van een pagina personen of horoscopen; een pagina heeft er minstens één.</summary>
    public long PaginaBytes { get; set; } = StandaardPaginaBytes;

    /// <summary>
    /// Read under the lock so the count matches the last finished insert.
    /// </summary>
    public long AantalPersonen
    {
        get { lock (_slot) { return _aantalPersonen; } }
    }

    public long AantalHoroscopen
    {
        get { lock (_slot) { return _aantalHoroscopen; } }
    }

    /// <summary>Voert werk uit op de verbinding met het werkbestand, onder het slot.</summary>
    public T MetVerbinding<T>(Func<SqliteConnection, T> werk)
    {
        // The lock stays held for the whole callback, so other callers wait until it returns.
        lock (_slot)
        {
            ObjectDisposedException.ThrowIf(_opgeruimd, this);
            return werk(_verbinding);
        }
    }

    // ---- ILeesOpslag ----

    public bool VoegSubjectIdToe(int id) =>
        Schrijf("INSERT OR IGNORE INTO subjects (id) VALUES ($a)", id) == 1;

    /// <summary>
    /// Duplicate pairs are ignored, so repeating a key has no effect.
    /// </summary>
    public void VoegOverlevendToe(int subject, int sequence) =>
        Schrijf("INSERT OR IGNORE INTO overlevend (subject, sequence) VALUES ($a, $b)", subject, sequence);

    public void VoegDubbelToe(int subject, int sequence) =>
        Schrijf("INSERT OR IGNORE INTO dubbel (subject, sequence) VALUES ($a, $b)", subject, sequence);

    /// <summary>Alle sleutels zijn er: een dubbel volgnummer is geen bekende kaart meer.</summary>
    public void SluitSleutelsAf() =>
        Schrijf("DELETE FROM overlevend WHERE EXISTS (SELECT 1 FROM dubbel d WHERE d.subject = overlevend.subject AND d.sequence = overlevend.sequence)");

    /// <summary>
    /// After SluitSleutelsAf has run, a pair that was recorded in both overlevend and dubbel is
    /// gone and returns false.
    /// </summary>
    public bool IsBekend(int subject, int sequence) =>
        LeesGetal("SELECT EXISTS (SELECT 1 FROM overlevend WHERE subject = $a AND sequence = $b)", subject, sequence) == 1;

    public void Voeg(MeldingStroom stroom, IReadOnlyList<Melding> meldingen)
    {
        lock (_slot)
        {
            ObjectDisposedException.ThrowIf(_opgeruimd, this);
            _meldingen.Voeg(_verbinding, stroom, meldingen);
        }
    }

    /// <summary>
    /// The Spoel call runs under the lock as soon as AlleMeldingen is called, but the rows
    /// themselves are read lazily, page by page, when the result is enumerated.
    /// </summary>
    public IEnumerable<Melding> AlleMeldingen()
    {
        lock (_slot)
        {
            ObjectDisposedException.ThrowIf(_opgeruimd, this);
            _meldingen.Spoel(_verbinding);
        }

        return InPaginas(MeldingOpslag.PaginaSql, MeldingOpslag.Lees);
    }

    /// <summary>
    /// The outer lock keeps the insert and the counter step together, so two callers never get the
    /// same volg.
    /// </summary>
    public void VoegProgrammaToe(VerwijzingProgramma programma)
    {
        lock (_slot)
        {
            Schrijf("INSERT INTO programmas (volg, gegevens) VALUES ($a, $b)",
                _aantalProgrammas, JsonSerializer.SerializeToUtf8Bytes(programma, BronOpslagJsonContext.Default.VerwijzingProgramma));
            _aantalProgrammas++;
        }
    }

    public IEnumerable<VerwijzingProgramma> Programmas() =>
        InPaginas("SELECT volg, gegevens FROM programmas WHERE volg > $na ORDER BY volg LIMIT $aantal",
            r => Van(r, 1, BronOpslagJsonContext.Default.VerwijzingProgramma));

    /// <summary>
    /// Serialisation and reading the name happen outside the lock; only the insert and the counter
    /// step are locked.
    /// </summary>
    public void VoegPersoonToe(BronPersoon persoon)
    {
        ArgumentNullException.ThrowIfNull(persoon);
        byte[] gegevens = JsonSerializer.SerializeToUtf8Bytes(persoon, BronOpslagJsonContext.Default.BronPersoon);
        string naam = persoon.VolledigeNaam;
        lock (_slot)
        {
            ObjectDisposedException.ThrowIf(_opgeruimd, this);
            // Persons flagged IsLosseUurhoek and blank names get no hash, so NaamGroepenPerHash
            // never groups them; los is stored as 0 or 1 for the SQL filters.
            Zet(_voegPersoon, _aantalPersonen, persoon.Id, persoon.MapId, persoon.IsLosseUurhoek ? 1 : 0, naam,
                naam.ToUpperInvariant(),
                persoon.IsLosseUurhoek || string.IsNullOrWhiteSpace(naam) ? null : BronNaam.Hash(naam),
                gegevens);
            _voegPersoon.ExecuteNonQuery();
            _aantalPersonen++;
        }
    }

    /// <summary>Voegt een horoscoop toe en geeft diens leespositie (vanaf 0) terug.</summary>
    public long VoegHoroscoopToe(BronHoroscoop horoscoop)
    {
        ArgumentNullException.ThrowIfNull(horoscoop);
        byte[] gegevens = JsonSerializer.SerializeToUtf8Bytes(horoscoop, BronOpslagJsonContext.Default.BronHoroscoop);
        lock (_slot)
        {
            ObjectDisposedException.ThrowIf(_opgeruimd, this);
            Zet(_voegHoroscoop, _aantalHoroscopen, horoscoop.PersoonId, gegevens);
            _voegHoroscoop.ExecuteNonQuery();
            // Returns the position before the increment: the first horoscope gets 0, the second 1.
            return _aantalHoroscopen++;
        }
    }

    public void ZetOuders(long horoscoopIndex, BronKaartVerwijzing? ouder1, BronKaartVerwijzing? ouder2)
    {
        lock (_slot)
        {
            // Reads, changes and rewrites one horoscope under a single lock so no other writer can
            // slip in between; if no horoscope exists at or after the index, indexing the empty
            // page throws.
            BronHoroscoop horoscoop = HoroscopenPagina(horoscoopIndex, 1)[0];
            VervangHoroscoop(horoscoopIndex, horoscoop with { Ouder1 = ouder1, Ouder2 = ouder2 });
        }
    }

    /// <summary>
    /// Collects every person into a list at once, while the lock is held only per page of the
    /// underlying query.
    /// </summary>
    public IReadOnlyList<BronPersoon> Personen() =>
        [.. InPaginas("SELECT plaats, gegevens FROM personen WHERE plaats > $na ORDER BY plaats LIMIT $aantal",
            r => Van(r, 1, BronOpslagJsonContext.Default.BronPersoon))];

    public IReadOnlyList<BronHoroscoop> Horoscopen() =>
        [.. InPaginas("SELECT plaats, gegevens FROM horoscopen WHERE plaats > $na ORDER BY plaats LIMIT $aantal",
            r => Van(r, 1, BronOpslagJsonContext.Default.BronHoroscoop))];

    /// <summary>
    /// Missing dictionaries become empty ones, so WerkbestandInhoud always receives non-null maps.
    /// </summary>
    public IBronInhoud MaakInhoud(IReadOnlyList<BronMap> mappen, bool oudersExpliciet = false,
        IReadOnlyDictionary<int, long>? subjectIds = null, IReadOnlyDictionary<int, long>? mapIds = null) =>
        new WerkbestandInhoud(this, mappen, oudersExpliciet,
            subjectIds ?? new Dictionary<int, long>(), mapIds ?? new Dictionary<int, long>());

    // ---- Voor DatabaseLezer ----

    public void MarkeerKaartMetNotities(int kaartId) =>
        Schrijf("INSERT OR IGNORE INTO kaartnotities (kaart) VALUES ($a)", kaartId);

    public bool HeeftNotities(int kaartId) =>
        LeesGetal("SELECT EXISTS (SELECT 1 FROM kaartnotities WHERE kaart = $a)", kaartId) == 1;

    /// <summary>
    /// INSERT OR REPLACE lets a later reference for the same card overwrite an earlier one.
    /// </summary>
    public void ZetKaartVerwijzing(int kaartId, BronKaartVerwijzing verwijzing) =>
        Schrijf("INSERT OR REPLACE INTO kaartverwijzingen (kaart, persoon, volgnummer) VALUES ($a, $b, $c)",
            kaartId, verwijzing.PersoonId, verwijzing.Volgnummer);

    public BronKaartVerwijzing? ProbeerKaartVerwijzing(int kaartId) =>
        Lijst("SELECT persoon, volgnummer FROM kaartverwijzingen WHERE kaart = $a",
            r => new BronKaartVerwijzing(r.GetInt32(0), r.GetInt32(1)), kaartId).FirstOrDefault();

    /// <summary>
    /// As with programs, the lock spans insert and counter so each row gets its own volg; null
    /// parents are stored as NULL.
    /// </summary>
    public void VoegTeKoppelenToe(long horoscoopIndex, int? ouder1, int? ouder2)
    {
        lock (_slot)
        {
            Schrijf("INSERT INTO tekoppelen (volg, horoscoop, ouder1, ouder2) VALUES ($a, $b, $c, $d)",
                _aantalTeKoppelen, horoscoopIndex, ouder1, ouder2);
            _aantalTeKoppelen++;
        }
    }

    /// <summary>
    /// Columns 2 and 3 turn NULL back into a null parent; column 0 (volg) only serves as the paging
    /// key.
    /// </summary>
    public IEnumerable<(long Horoscoop, int? Ouder1, int? Ouder2)> TeKoppelen() =>
        InPaginas("SELECT volg, horoscoop, ouder1, ouder2 FROM tekoppelen WHERE volg > $na ORDER BY volg LIMIT $aantal",
            r => (r.GetInt64(1), r.IsDBNull(2) ? (int?)null : r.GetInt32(2), r.IsDBNull(3) ? (int?)null : r.GetInt32(3)));

    /// <summary>
    /// Replaces the persoon column too, so HoroscopenVan and HoroscopenZonderPersoon follow a
    /// changed PersoonId; no row changes if the index does not exist.
    /// </summary>
    public void VervangHoroscoop(long horoscoopIndex, BronHoroscoop horoscoop) =>
        Schrijf("UPDATE horoscopen SET persoon = $b, gegevens = $c WHERE plaats = $a",
            horoscoopIndex, horoscoop.PersoonId,
            JsonSerializer.SerializeToUtf8Bytes(horoscoop, BronOpslagJsonContext.Default.BronHoroscoop));

    // ---- Voor WerkbestandInhoud ----

    public IReadOnlyList<BronPersoon> PersonenPagina(long begin, int aantal) =>
        Pagina("SELECT gegevens FROM personen WHERE plaats >= $a ORDER BY plaats LIMIT $b",
            begin, aantal, BronOpslagJsonContext.Default.BronPersoon);

    public IReadOnlyList<BronHoroscoop> HoroscopenPagina(long begin, int aantal) =>
        Pagina("SELECT gegevens FROM horoscopen WHERE plaats >= $a ORDER BY plaats LIMIT $b",
            begin, aantal, BronOpslagJsonContext.Default.BronHoroscoop);

    /// <summary>
    /// Reads all of one person's horoscopes in one locked query, in position order, without a byte
    /// cap.
    /// </summary>
    public IReadOnlyList<BronHoroscoop> HoroscopenVan(int persoonId) =>
        Lijst("SELECT gegevens FROM horoscopen WHERE persoon = $a ORDER BY plaats",
            r => Van(r, 0, BronOpslagJsonContext.Default.BronHoroscoop), persoonId);

    /// <summary>
    /// Keeps horoscopes whose persoon matches no row with los = 0, including those whose id appears
    /// only on rows with los = 1.
    /// </summary>
    public IEnumerable<BronHoroscoop> HoroscopenZonderPersoon() =>
        InPaginas("SELECT h.plaats, h.gegevens FROM horoscopen h WHERE h.plaats > $na AND NOT EXISTS " +
                  "(SELECT 1 FROM personen p WHERE p.id = h.persoon AND p.los = 0) ORDER BY h.plaats LIMIT $aantal",
            r => Van(r, 1, BronOpslagJsonContext.Default.BronHoroscoop));

    public bool IsEchtePersoon(int bronId) =>
        LeesGetal("SELECT EXISTS (SELECT 1 FROM personen WHERE id = $a AND los = 0)", bronId) == 1;

    /// <summary>
    /// Key-paged over all rows with los = 1; the overload below pages by OFFSET instead.
    /// </summary>
    public IEnumerable<BronPersoon> LosseUurhoeken() =>
        InPaginas("SELECT plaats, gegevens FROM personen WHERE los = 1 AND plaats > $na ORDER BY plaats LIMIT $aantal",
            r => Van(r, 1, BronOpslagJsonContext.Default.BronPersoon));

    public long TelLosseUurhoeken() => LeesGetal("SELECT COUNT(*) FROM personen WHERE los = 1");

    /// <summary>
    /// $a is begin and $b is aantal, used as OFFSET and LIMIT; for example begin 20 and aantal 10
    /// give the 21st to 30th los = 1 row in position order.
    /// </summary>
    public IReadOnlyList<BronPersoon> LosseUurhoeken(long begin, int aantal) =>
        Lijst("SELECT gegevens FROM personen WHERE los = 1 ORDER BY plaats LIMIT $b OFFSET $a",
            r => Van(r, 0, BronOpslagJsonContext.Default.BronPersoon), begin, aantal);

    /// <summary>
    /// De groepen van minstens twee echte personen met dezelfde naamhash, in de volgorde van hun eerste lid.
    /// </summary>
    public IEnumerable<IReadOnlyList<PersoonOpPlaats>> NaamGroepenPerHash()
    {
        // Each group is paged by its lowest position, which is the first column and so the $na
        // key; if positions 3 and 7 share one hash and 5 and 9 another, the groups come out as (3,
        // 7) then (5, 9). The members of each group are fetched with a separate query only when
        // the iterator reaches it.
        foreach (long hash in InPaginas(
            "SELECT MIN(plaats), naam_hash FROM personen WHERE naam_hash IS NOT NULL GROUP BY naam_hash " +
            "HAVING COUNT(*) > 1 AND MIN(plaats) > $na ORDER BY 1 LIMIT $aantal",
            r => r.GetInt64(1)))
        {
            yield return Lijst("SELECT plaats, gegevens FROM personen WHERE naam_hash = $a ORDER BY plaats",
                r => new PersoonOpPlaats(r.GetInt64(0), Van(r, 1, BronOpslagJsonContext.Default.BronPersoon)), hash);
        }
    }

    /// <summary>
    /// Pairs are produced lazily, one hash group at a time.
    /// </summary>
    public IEnumerable<MogelijkeDubbele> MogelijkeDubbelen() =>
        NaamGroepenPerHash()
            .SelectMany(groep => NaamDubbelen.UitGroep(
                groep.Select(p => (p.Plaats, p.Persoon.Id, p.Persoon.VolledigeNaam))));

    /// <summary>
    /// map_id IS $c also matches NULL, so a null mapId returns persons whose map_id is NULL, which
    /// = would not.
    /// </summary>
    public IReadOnlyList<PersoonKop> PersonenInMap(int? mapId, long begin, int aantal) =>
        Lijst("SELECT id, naam FROM personen WHERE los = 0 AND map_id IS $c ORDER BY plaats LIMIT $b OFFSET $a",
            LeesKop, begin, aantal, mapId);

    /// <summary>
    /// De echte personen wier volledige naam <paramref name="tekst"/> bevat (zonder op hoofdletters te
    /// letten) en die <paramref name="toegestaan"/> doorlaat, hoogstens <paramref name="max"/>.
    /// </summary>
    public IReadOnlyList<PersoonKop> ZoekPersonen(string tekst, int max, Func<PersoonKop, bool> toegestaan, CancellationToken ct)
    {
        var gevonden = new List<PersoonKop>();
        // A non-positive max returns an empty list without querying.
        if (max <= 0)
        {
            return gevonden;
        }

        // Both the search text and the stored naam_hoofd are upper-cased invariantly, so instr
        // does a case-insensitive substring match; null text is treated as empty.
        string zoek = (tekst ?? string.Empty).Trim().ToUpperInvariant();
        foreach (PersoonKop kop in InPaginas(
            "SELECT plaats, id, naam FROM personen WHERE los = 0 AND plaats > $na AND instr(naam_hoofd, $a) > 0 ORDER BY plaats LIMIT $aantal",
            r => new PersoonKop(r.GetInt32(1), r.GetString(2)), zoek))
        {
            // Cancellation is checked once per candidate, outside the lock.
            ct.ThrowIfCancellationRequested();
            if (toegestaan(kop))
            {
                gevonden.Add(kop);
                // Stops reading further pages as soon as max accepted persons are found.
                if (gevonden.Count >= max)
                {
                    break;
                }
            }
        }

        return gevonden;
    }

    public IReadOnlyList<PersoonKop> ZoekKandidaten(string tekst, int max, CancellationToken ct) =>
        ZoekPersonen(tekst, max, _ => true, ct);

    /// <summary>
    /// Exact match on the trimmed, upper-cased name; the earliest position wins.
    /// </summary>
    public PersoonKop? EerstePersoonMetNaam(string naam) =>
        Lijst("SELECT id, naam FROM personen WHERE los = 0 AND naam_hoofd = $a ORDER BY plaats LIMIT 1",
            LeesKop, naam.Trim().ToUpperInvariant()).FirstOrDefault();

    /// <summary>Sluit de verbinding en verwijdert het bestand met zijn werkmap.</summary>
    public void Dispose()
    {
        // Repeated calls return at once; the finally still removes the work folder if closing the
        // commands or the connection throws.
        lock (_slot)
        {
            if (_opgeruimd)
            {
                return;
            }

            _opgeruimd = true;
            try
            {
                _voegPersoon.Dispose();
                _voegHoroscoop.Dispose();
                _verbinding.Dispose();
            }
            finally
            {
                _map.Dispose();
            }
        }
    }

    // ---- Hulp ----

    private static PersoonKop LeesKop(SqliteDataReader r) => new(r.GetInt32(0), r.GetString(1));

    /// <summary>
    /// Reads the JSON blob in the given column with the source-generated type info.
    /// </summary>
    private static T Van<T>(SqliteDataReader r, int kolom, JsonTypeInfo<T> type) =>
        JsonSerializer.Deserialize(r.GetFieldValue<byte[]>(kolom), type)!;

    private SqliteCommand Opdracht(string sql, params string[] namen)
    {
        SqliteCommand opdracht = _verbinding.CreateCommand();
        opdracht.CommandText = sql;
        foreach (string naam in namen)
        {
            opdracht.Parameters.Add(new SqliteParameter { ParameterName = naam });
        }

        return opdracht;
    }

    /// <summary>Zet de waarden in volgorde in de parameters van de opdracht.</summary>
    private static void Zet(SqliteCommand opdracht, params object?[] waarden)
    {
        for (int i = 0; i < waarden.Length; i++)
        {
            // Null becomes DBNull.Value, which SQLite stores as NULL.
            opdracht.Parameters[i].Value = waarden[i] ?? DBNull.Value;
        }
    }

    /// <summary>Een opdracht met de waarden als <c>$a</c>, <c>$b</c>, … .</summary>
    private SqliteCommand Maak(string sql, object?[] waarden)
    {
        SqliteCommand opdracht = _verbinding.CreateCommand();
        opdracht.CommandText = sql;
        for (int i = 0; i < waarden.Length; i++)
        {
            // Value i is named by letter: index 0 is $a, 1 is $b, 2 is $c.
            opdracht.Parameters.AddWithValue("$" + (char)('a' + i), waarden[i] ?? DBNull.Value);
        }

        return opdracht;
    }

    /// <summary>
    /// Each call creates and disposes a fresh command inside the lock.
    /// </summary>
    private int Schrijf(string sql, params object?[] waarden)
    {
        lock (_slot)
        {
            ObjectDisposedException.ThrowIf(_opgeruimd, this);
            using SqliteCommand opdracht = Maak(sql, waarden);
            return opdracht.ExecuteNonQuery();
        }
    }

    private long LeesGetal(string sql, params object?[] waarden)
    {
        lock (_slot)
        {
            ObjectDisposedException.ThrowIf(_opgeruimd, this);
            using SqliteCommand opdracht = Maak(sql, waarden);
            // EXISTS and COUNT both return an integer scalar, converted to long here.
            return Convert.ToInt64(opdracht.ExecuteScalar(), CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Reads every row before releasing the lock, unlike InPaginas.
    /// </summary>
    private List<T> Lijst<T>(string sql, Func<SqliteDataReader, T> lees, params object?[] waarden)
    {
        lock (_slot)
        {
            ObjectDisposedException.ThrowIf(_opgeruimd, this);
            using SqliteCommand opdracht = Maak(sql, waarden);
            using SqliteDataReader lezer = opdracht.ExecuteReader();
            var lijst = new List<T>();
            while (lezer.Read())
            {
                lijst.Add(lees(lezer));
            }

            return lijst;
        }
    }

    /// <summary>
    /// Eén pagina vanaf positie <paramref name="begin"/>: hoogstens <paramref name="aantal"/> records en,
    /// na het eerste, niet meer dan <see cref="PaginaBytes"/> bytes.
    /// </summary>
    private List<T> Pagina<T>(string sql, long begin, int aantal, JsonTypeInfo<T> type)
    {
        lock (_slot)
        {
            ObjectDisposedException.ThrowIf(_opgeruimd, this);
            using SqliteCommand opdracht = Maak(sql, [begin, aantal]);
            using SqliteDataReader lezer = opdracht.ExecuteReader();
            var lijst = new List<T>();
            long bytes = 0;
            while (lezer.Read())
            {
                byte[] gegevens = lezer.GetFieldValue<byte[]>(0);
                // The first record is always taken, even if it alone exceeds PaginaBytes. With a
                // 100-byte cap and records of 60 and 50 bytes, the page holds only the first,
                // since 60 + 50 > 100.
                if (lijst.Count > 0 && bytes + gegevens.LongLength > PaginaBytes)
                {
                    break;
                }

                bytes += gegevens.LongLength;
                lijst.Add(JsonSerializer.Deserialize(gegevens, type)!);
            }

            return lijst;
        }
    }

    /// <summary>
    /// Doorloopt een vraag in pagina's na sleutel <c>$na</c> (de eerste kolom), zodat het slot niet
    /// vastgehouden wordt terwijl de aanroeper een element verwerkt. Extra waarden heten <c>$a</c>, … .
    /// </summary>
    private IEnumerable<T> InPaginas<T>(string sql, Func<SqliteDataReader, T> lees, params object?[] waarden)
    {
        // long.MinValue lies below every key, so the first query starts from the beginning;
        // afterwards na is the key of the last item handed out.
        long na = long.MinValue;
        while (true)
        {
            List<(long Sleutel, T Waarde)> blok;
            lock (_slot)
            {
                // Disposal is checked again for each page, so disposing during enumeration throws
                // at the next page.
                ObjectDisposedException.ThrowIf(_opgeruimd, this);
                using SqliteCommand opdracht = Maak(sql, waarden);
                // $na and $aantal are added after $a, $b and so on, so the callers' values keep
                // their letters.
                opdracht.Parameters.AddWithValue("$na", na);
                opdracht.Parameters.AddWithValue("$aantal", StandaardPaginagrootte);
                using SqliteDataReader lezer = opdracht.ExecuteReader();
                blok = [];
                while (lezer.Read())
                {
                    blok.Add((lezer.GetInt64(0), lees(lezer)));
                }
            }

            // Yielding happens outside the lock, so other threads can write between pages; rows
            // added meanwhile with keys above na are picked up by later pages.
            foreach ((long sleutel, T waarde) in blok)
            {
                na = sleutel;
                yield return waarde;
            }

            // A short page means the end; a completely full page triggers one more query, which
            // may come back empty.
            if (blok.Count < StandaardPaginagrootte)
            {
                yield break;
            }
        }
    }
}
