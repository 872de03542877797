/*
 * Reads and writes the Alrevex SQLite database, opening a fresh connection, with pooling off, for
 * each call that touches it. ControleerGeschiktheid checks the schema version and the required
 * columns. The Lees… and Zoek… methods supply what the wizard shows before an import; the name
 * searches skip persons in folders that have a PIN hash. Schrijf follows a fixed order inside one
 * transaction: load existing persons for deduplication, create folders with parents first, write
 * persons page by page, add uurhoeken to existing persons, link parent charts once every chart has
 * an id, remove new folders that stayed empty, and commit. The private Schrijfbeurt keeps the maps
 * from plan indices and source chart references to database ids across those steps.
 */
namespace Alrevex.Import.Doel;

using System.Globalization;
using Alrevex.Import.Bron;
using Alrevex.Import.Meldingen;
using Alrevex.Import.Plan;

using Microsoft.Data.Sqlite;

/// <summary>
/// Schrijft een importplan in de Alrevex-database en leest er wat de wizard vooraf nodig heeft: de bestaande
/// mappen en personen.
///
/// Het schrijven gebeurt in één transactie: wordt het afgebroken of gaat het mis, dan is de database ongewijzigd.
/// Personen in mappen met een pincode blijven buiten het opzoeken en het ontdubbelen.
/// </summary>
public sealed class DatabaseSchrijver
{
    private const int ErkendSchema = AlrevexDoel.SchemaVersie;

    // Kolommen die per tabel aanwezig moeten zijn; als bij DatabaseLezer, plus de pincodekolommen die het schrijven zet.
    private static readonly string[] VereisteMapKolommen = [.. DatabaseLezer.VereisteMapKolommen, "PincodeHash", "PincodeMislukt"];

    // De personen buiten beveiligde mappen, met hun volledige naam als losse delen.
    private const string ToegankelijkePersonenSql =
        "SELECT p.Id, p.Voornaam, p.Tussenvoegsels, p.Achternaam FROM Personen p " +
        "LEFT JOIN Mappen m ON m.Id = p.MapId " +
        "WHERE m.PincodeHash IS NULL OR m.PincodeHash = '' ORDER BY p.Id";

    public DatabaseSchrijver(string databasePad)
    {
        DatabasePad = databasePad;
    }

    public string DatabasePad { get; }

    /// <summary>Of de database bestaat en het schema heeft dat dit programma kent.</summary>
    /// <exception cref="DoelDatabaseFoutException">Als de database ontbreekt of het schema niet past.</exception>
    public void ControleerGeschiktheid()
    {
        // The file's existence is checked first, because Open uses ReadWrite mode, which does not
        // create a missing file; this gives a clear NietGevonden error instead of a SQLite error.
        if (!File.Exists(DatabasePad))
        {
            throw DoelDatabaseFoutException.NietGevonden(DatabasePad);
        }

        using var verbinding = Open();
        var schemaVersie = DatabaseLezer.LeesSchemaVersie(verbinding);
        // Only an exact match is accepted; both older and newer schema versions are rejected.
        if (schemaVersie != ErkendSchema)
        {
            throw DoelDatabaseFoutException.OnbekendSchema(schemaVersie, ErkendSchema);
        }

        // Mappen needs the reader's columns plus the two PIN columns, because Schrijf sets them.
        DatabaseLezer.ControleerKolommen(verbinding, "Mappen", VereisteMapKolommen);
        DatabaseLezer.ControleerKolommen(verbinding, "Personen", DatabaseLezer.VereistePersoonKolommen);
        DatabaseLezer.ControleerKolommen(verbinding, "Horoscopen", DatabaseLezer.VereisteHoroscoopKolommen);
        DatabaseLezer.ControleerKolommen(verbinding, "Logboeknotities", DatabaseLezer.VereisteNotitieKolommen);
    }

    /// <summary>De mappen van de database; een map met een pincode is niet toegankelijk.</summary>
    public IReadOnlyList<BestaandeMap> LeesBestaandeMappen()
    {
        using var verbinding = Open();
        using var opdracht = verbinding.CreateCommand();
        // The fourth column is a boolean expression, which SQLite returns as the integer 1 or 0.
        // It is never NULL, because "PincodeHash IS NULL" alone already yields 1 when there is no
        // hash. A value of 1 means the folder is accessible.
        opdracht.CommandText =
            "SELECT Id, Naam, ParentMapId, PincodeHash IS NULL OR PincodeHash = '' FROM Mappen ORDER BY Id";
        var mappen = new List<BestaandeMap>();
        using var lezer = opdracht.ExecuteReader();
        while (lezer.Read())
        {
            mappen.Add(new BestaandeMap(
                lezer.GetInt32(0),
                lezer.GetString(1),
                lezer.IsDBNull(2) ? null : lezer.GetInt32(2),
                lezer.GetInt32(3) != 0));
        }

        return mappen;
    }

    /// <summary>De toegankelijke personen, per <see cref="BronNaam.Hash"/> van hun volledige naam.</summary>
    public BestaandeNaamIndex LeesNaamIndex(CancellationToken ct)
    {
        // A hash can map to several ids: several persons can have the same name, and different
        // names can share a hash.
        var perHash = new Dictionary<int, List<int>>();
        foreach (var regel in LeesToegankelijkePersonen(ct))
        {
            // Names that are empty or whitespace after joining their parts are left out, so they
            // can never be matched.
            if (string.IsNullOrWhiteSpace(regel.Naam))
            {
                continue;
            }

            var hash = BronNaam.Hash(regel.Naam);
            if (!perHash.TryGetValue(hash, out var ids))
            {
                ids = [];
                perHash[hash] = ids;
            }

            ids.Add(regel.Id);
        }

        return new BestaandeNaamIndex(perHash);
    }

    /// <summary>De eerste persoon uit de index met precies deze naam (zonder op hoofdletters te letten).</summary>
    public BestaandePersoonRegel? ZoekBestaandePersoonMetNaam(BestaandeNaamIndex index, string naam, CancellationToken ct)
    {
        ArgumentNullException.ThrowIfNull(index);
        var gezocht = naam.Trim();
        // Returns null without opening a connection when the trimmed name is empty or its hash is
        // not in the index.
        if (gezocht.Length == 0 || !index.PerHash.TryGetValue(BronNaam.Hash(gezocht), out var ids))
        {
            return null;
        }

        using var verbinding = Open();
        using var opdracht = verbinding.CreateCommand();
        opdracht.CommandText = "SELECT Voornaam, Tussenvoegsels, Achternaam FROM Personen WHERE Id = $id";
        // One command and parameter are reused for every candidate id; only the value changes per
        // iteration.
        var idParameter = opdracht.Parameters.Add("$id", SqliteType.Integer);
        foreach (var persoonId in ids)
        {
            ct.ThrowIfCancellationRequested();
            idParameter.Value = persoonId;
            using var lezer = opdracht.ExecuteReader();
            // A person deleted since the index was built returns no row and is skipped.
            if (!lezer.Read())
            {
                continue;
            }

            var volledig = DatabaseLezer.VolledigeNaam(lezer.GetString(0), lezer.IsDBNull(1) ? null : lezer.GetString(1), lezer.GetString(2));
            // Equal hashes are confirmed by a full comparison, because hashes can collide.
            // Candidates are tried in ascending Id order, since the index was filled from a query
            // ordered by p.Id, so the lowest matching Id wins.
            if (BronNaam.Vergelijker.Equals(volledig, gezocht))
            {
                return new BestaandePersoonRegel(persoonId, volledig);
            }
        }

        return null;
    }

    /// <summary>Hoogstens <paramref name="max"/> toegankelijke personen met <paramref name="tekst"/> in hun naam.</summary>
    public IEnumerable<BestaandePersoonRegel> ZoekBestaandePersonen(string tekst, int max, CancellationToken ct)
    {
        var gezocht = tekst.Trim();
        // All accessible persons are read first and then filtered in memory with a
        // case-insensitive ordinal Contains. Empty text matches everyone, so the first max persons
        // by Id come back. A max of zero or less gives an empty list.
        return LeesToegankelijkePersonen(ct)
            .Where(r => gezocht.Length == 0 || r.Naam.Contains(gezocht, StringComparison.OrdinalIgnoreCase))
            .Take(max)
            .ToList();
    }

    /// <summary>Welke van <paramref name="persoonIds"/> nog in de database staan.</summary>
    public IEnumerable<int> BestaandePersonenAanwezig(HashSet<int> persoonIds)
    {
        ArgumentNullException.ThrowIfNull(persoonIds);
        // An empty set returns at once, without opening a connection.
        if (persoonIds.Count == 0)
        {
            return [];
        }

        using var verbinding = Open();
        using var opdracht = verbinding.CreateCommand();
        opdracht.CommandText = "SELECT Id FROM Personen WHERE Id IN (SELECT value FROM json_each($ids))";
        // The ids are sent as one JSON array text, which json_each unpacks, so any number of ids
        // uses a single parameter: the set {3, 8} becomes "[3,8]".
        opdracht.Parameters.AddWithValue("$ids", "[" + string.Join(",", persoonIds) + "]");
        var aanwezig = new List<int>();
        using var lezer = opdracht.ExecuteReader();
        while (lezer.Read())
        {
            aanwezig.Add(lezer.GetInt32(0));
        }

        return aanwezig;
    }

    /// <summary>
    /// Schrijft het hele plan in één transactie: de nieuwe mappen (met hun pincode), de personen met hun
    /// horoscopen en notities, en de uurhoeken bij bestaande personen.
    /// </summary>
    /// <exception cref="OperationCanceledException">Afgebroken; de database is ongewijzigd.</exception>
    /// <exception cref="SchijfVolException">De schijf is vol; de database is ongewijzigd.</exception>
    public SchrijfResultaat Schrijf(IPlanPaginas plan, IProgress<ImportVoortgang>? voortgang, CancellationToken ct)
    {
        ArgumentNullException.ThrowIfNull(plan);
        var meldingen = new SchrijfMeldingen(plan.SchrijfMeldingOverloop);
        try
        {
            using var verbinding = Open();
            // Any exception before Commit leaves through the usings, and disposing an uncommitted
            // Microsoft.Data.Sqlite transaction rolls it back; this is how a cancel or failure
            // leaves the database unchanged.
            using var transactie = verbinding.BeginTransaction();
            var schrijven = new Schrijfbeurt(verbinding, meldingen, ct);

            voortgang?.Report(new ImportVoortgang(ImportFase.Toekennen, VoortgangEenheid.Personen, 0, plan.AantalPersonen));
            // Existing persons are loaded before anything is inserted, so _aanwezig holds only
            // persons that were already there. Two equal persons within the same plan are
            // therefore not deduplicated against each other.
            schrijven.LeesAanwezigePersonen();
            // Folders come before persons, because SchrijfPersoon looks up each person's MapIndex
            // in the folder ids filled here.
            schrijven.SchrijfMappen(plan.Mappen);

            long gedaan = 0;
            voortgang?.Report(new ImportVoortgang(ImportFase.Schrijven, VoortgangEenheid.Personen, 0, plan.AantalPersonen));
            foreach (var pagina in plan.Paginas(ct))
            {
                foreach (var persoon in pagina)
                {
                    ct.ThrowIfCancellationRequested();
                    schrijven.SchrijfPersoon(persoon);
                }

                // Progress is reported once per page, not per person; gedaan adds each page's
                // size.
                gedaan += pagina.Count;
                voortgang?.Report(new ImportVoortgang(ImportFase.Schrijven, VoortgangEenheid.Personen, gedaan, plan.AantalPersonen));
            }

            foreach (var uurhoek in plan.UurhoekenBijBestaandePersonen())
            {
                ct.ThrowIfCancellationRequested();
                schrijven.SchrijfUurhoekBijBestaande(uurhoek);
            }

            // Parent links are set only after all persons and uurhoeken are written, because a
            // reference may point to a chart that is written later in the loop.
            schrijven.KoppelOuders();
            // Empty folders are removed last, so that a folder filled by any earlier step counts
            // as used.
            schrijven.LaatLegeMappenVallen();

            // A cancel that arrives after every write still rolls everything back.
            ct.ThrowIfCancellationRequested();
            transactie.Commit();

            return new SchrijfResultaat(
                schrijven.Mappen,
                schrijven.Personen,
                schrijven.Horoscopen,
                schrijven.Notities,
                meldingen.Kop,
                meldingen.InOverloop);
        }
        catch (SqliteException e) when (e.SqliteErrorCode == 13) // SQLITE_FULL
        {
            // This catch sits outside the usings, so the transaction has already been rolled back
            // and the connection closed when SchijfVolException is thrown.
            throw new SchijfVolException(e);
        }
    }

    /// <summary>De controle achteraf: <c>null</c> als de database heel is, anders wat de controle vond.</summary>
    public string? ControleerIntegriteit()
    {
        using var verbinding = Open();
        var bevindingen = new List<string>();
        using (var opdracht = verbinding.CreateCommand())
        {
            opdracht.CommandText = "PRAGMA integrity_check";
            using var lezer = opdracht.ExecuteReader();
            while (lezer.Read())
            {
                var regel = lezer.GetString(0);
                // A healthy database makes integrity_check return a single row reading "ok"; every
                // other row is a finding.
                if (regel != "ok")
                {
                    bevindingen.Add(regel);
                }
            }
        }

        using (var opdracht = verbinding.CreateCommand())
        {
            opdracht.CommandText = "PRAGMA foreign_key_check";
            using var lezer = opdracht.ExecuteReader();
            while (lezer.Read())
            {
                // Each row gives the child table, the rowid and the parent table. The rowid is
                // read with GetValue because SQLite returns NULL there for WITHOUT ROWID tables.
                bevindingen.Add($"{lezer.GetString(0)} {lezer.GetValue(1)} → {lezer.GetString(2)}");
            }
        }

        return bevindingen.Count == 0 ? null : string.Join(Environment.NewLine, bevindingen);
    }

    private List<BestaandePersoonRegel> LeesToegankelijkePersonen(CancellationToken ct)
    {
        using var verbinding = Open();
        using var opdracht = verbinding.CreateCommand();
        // The LEFT JOIN keeps persons with no folder; their m.PincodeHash is NULL, so they count
        // as accessible.
        opdracht.CommandText = ToegankelijkePersonenSql;
        var personen = new List<BestaandePersoonRegel>();
        using var lezer = opdracht.ExecuteReader();
        while (lezer.Read())
        {
            ct.ThrowIfCancellationRequested();
            personen.Add(new BestaandePersoonRegel(
                lezer.GetInt32(0),
                DatabaseLezer.VolledigeNaam(lezer.GetString(1), lezer.IsDBNull(2) ? null : lezer.GetString(2), lezer.GetString(3))));
        }

        return personen;
    }

    private SqliteConnection Open()
    {
        // With pooling off, disposing a connection really closes the file. DefaultTimeout sets the
        // command timeout to 5 seconds.
        var verbinding = new SqliteConnection(
            new SqliteConnectionStringBuilder { DataSource = DatabasePad, Mode = SqliteOpenMode.ReadWrite, Pooling = false, DefaultTimeout = 5 }
                .ToString());
        verbinding.Open();

        using var opdracht = verbinding.CreateCommand();
        // SQLite enables foreign keys per connection, so the setting has to be repeated on every
        // open, which is why it lives in Open. busy_timeout waits up to 5000 ms on a locked
        // database before failing.
        opdracht.CommandText = "PRAGMA busy_timeout=5000; PRAGMA foreign_keys=ON;";
        opdracht.ExecuteNonQuery();
        return verbinding;
    }

    /// <summary>
    /// Moments are stored as UTC in the round-trip "O" format, which ends in Z, so the stored text
    /// does not depend on the machine's time zone.
    /// </summary>
    private static string Moment(DateTimeOffset moment) =>
        moment.UtcDateTime.ToString("O", CultureInfo.InvariantCulture);

    // De sleutel waarop een al aanwezige persoon herkend wordt: volledige naam en geboortemoment.
    private static string PersoonSleutel(string volledigeNaam, DateTimeOffset momentUtc) =>
        volledigeNaam.ToUpperInvariant() + "|" + momentUtc.UtcTicks.ToString(CultureInfo.InvariantCulture);

    /// <summary>Eén schrijfbeurt binnen de transactie: de toegekende ids en de tellingen.</summary>
    private sealed class Schrijfbeurt(SqliteConnection verbinding, SchrijfMeldingen meldingen, CancellationToken ct)
    {
        // Mapindex uit het plan → map-id in de database.
        private readonly Dictionary<int, int> _mapIds = [];
        /// <summary>
        /// Holds only folders inserted in this run, not existing folders the plan reused; the
        /// Mappen count and LaatLegeMappenVallen both work from it.
        /// </summary>
        private readonly List<(int Id, string Naam)> _nieuweMappen = [];

        // Bronkaart (persoon, volgnummer) → horoscoop-id.
        private readonly Dictionary<BronKaartVerwijzing, long> _kaartIds = [];
        /// <summary>
        /// Charts whose parent references wait for KoppelOuders, with their label and source person
        /// id for messages.
        /// </summary>
        private readonly List<(long Id, string Label, int BronPersoonId, BronKaartVerwijzing? Ouder1, BronKaartVerwijzing? Ouder2)> _teKoppelen = [];

        // Al aanwezige personen buiten beveiligde mappen: sleutel → id van hun geboortekaart.
        private readonly Dictionary<string, long> _aanwezig = [];

        internal int Mappen => _nieuweMappen.Count;
        internal int Personen { get; private set; }
        internal int Horoscopen { get; private set; }
        internal int Notities { get; private set; }

        /// <summary>Legt de nieuwe mappen aan (ouders eerst) en zet de ingetikte pincodes.</summary>
        internal void SchrijfMappen(IReadOnlyList<GeplandeMap> mappen)
        {
            var open = mappen.ToList();
            while (open.Count > 0)
            {
                // A folder is ready when it has no parent, its parent already has an id, or its
                // parent index does not occur in the plan. For example, A (index 1, no parent) and
                // B (index 2, parent 1) take two passes: A first, then B.
                var klaar = open.Where(m => m.OuderIndex is not { } ouder || _mapIds.ContainsKey(ouder) || mappen.All(a => a.Index != ouder)).ToList();
                if (klaar.Count == 0)
                {
                    // If a pass finds nothing ready, the remaining folders refer to each other in
                    // a cycle and no order can be found.
                    throw new InvalidOperationException("De mappen van het plan vormen een kring.");
                }

                foreach (var map in klaar)
                {
                    ct.ThrowIfCancellationRequested();
                    open.Remove(map);
                    // An existing folder is only mapped to its id, never inserted; it gets a PIN
                    // only through ZetPincodeOpBestaande.
                    if (map.BestaandeId is { } bestaandeId)
                    {
                        _mapIds[map.Index] = bestaandeId;
                        if (map.NieuwePincode is { } pincode)
                        {
                            ZetPincodeOpBestaande(bestaandeId, map.Naam, pincode);
                        }

                        continue;
                    }

                    // A parent index that never received an id, because it is not in the plan,
                    // gives NULL, so the folder becomes a top-level folder.
                    int? ouderId = map.OuderIndex is { } o && _mapIds.TryGetValue(o, out var id) ? id : null;
                    // ExecuteScalar returns the result of the trailing last_insert_rowid() as a
                    // long.
                    var nieuwId = (int)(long)Voer(
                        "INSERT INTO Mappen (Naam, ParentMapId, PincodeHash, PincodeMislukt) VALUES ($naam, $ouder, NULL, 0); SELECT last_insert_rowid();",
                        ("$naam", map.Naam), ("$ouder", ouderId));
                    if (map.NieuwePincode is { } nieuwePincode)
                    {
                        // De hash hangt af van het map-id: pas nu is dat bekend.
                        Voer("UPDATE Mappen SET PincodeHash = $hash WHERE Id = $id",
                            ("$hash", PincodeHasher.Hasheer(nieuwId, nieuwePincode)), ("$id", nieuwId));
                    }

                    _mapIds[map.Index] = nieuwId;
                    _nieuweMappen.Add((nieuwId, map.Naam));
                }
            }
        }

        private void ZetPincodeOpBestaande(int mapId, string naam, string pincode)
        {
            // "as string" turns both a NULL column (DBNull) and a missing row into null.
            var huidig = Voer("SELECT PincodeHash FROM Mappen WHERE Id = $id", ("$id", mapId)) as string;
            // An existing PIN is never overwritten; the imported one is dropped, and a message
            // says so.
            if (!string.IsNullOrEmpty(huidig))
            {
                meldingen.Add(new Melding(MeldingSoort.PincodeNietOvergenomenAlBeveiligd, naam));
                return;
            }

            Voer("UPDATE Mappen SET PincodeHash = $hash WHERE Id = $id",
                ("$hash", PincodeHasher.Hasheer(mapId, pincode)), ("$id", mapId));
            meldingen.Add(new Melding(MeldingSoort.PincodeGezetOpBestaandeMap, naam));
        }

        /// <summary>Leest de personen die al in de database staan, buiten de beveiligde mappen.</summary>
        internal void LeesAanwezigePersonen()
        {
            using (var opdracht = verbinding.CreateCommand())
            {
                // The inner JOIN on the geboortekaart type means only persons with such a chart
                // can be recognised as already present.
                opdracht.CommandText =
                    "SELECT p.Voornaam, p.Tussenvoegsels, p.Achternaam, h.Id, h.GeboorteTijdUtc FROM Personen p " +
                    "JOIN Horoscopen h ON h.PersoonId = p.Id AND h.Type = $radix " +
                    "LEFT JOIN Mappen m ON m.Id = p.MapId " +
                    "WHERE m.PincodeHash IS NULL OR m.PincodeHash = ''";
                opdracht.Parameters.AddWithValue("$radix", AlrevexDoel.Horoscoopsoort.Geboortekaart);
                using var lezer = opdracht.ExecuteReader();
                while (lezer.Read())
                {
                    ct.ThrowIfCancellationRequested();
                    // A stored moment that cannot be parsed is skipped, so that person can never
                    // match.
                    if (!DatabaseLezer.ProbeerMoment(lezer.GetString(4), out var moment))
                    {
                        continue;
                    }

                    var naam = DatabaseLezer.VolledigeNaam(lezer.GetString(0), lezer.IsDBNull(1) ? null : lezer.GetString(1), lezer.GetString(2));
                    // When two existing persons share a name and moment, TryAdd keeps the first
                    // chart id read.
                    _aanwezig.TryAdd(PersoonSleutel(naam, moment), lezer.GetInt64(3));
                }
            }

            // SQLite returns EXISTS as the long 1 or 0. If any folder has a PIN, deduplication
            // ignored its persons, which is reported once.
            if (Voer("SELECT EXISTS (SELECT 1 FROM Mappen WHERE PincodeHash IS NOT NULL AND PincodeHash <> '')") is 1L)
            {
                meldingen.Add(new Melding(MeldingSoort.OntdubbelingBeperktTotOnbeveiligdeMappen));
            }
        }

        /// <summary>Schrijft een persoon met zijn geboortekaart, afgeleide kaarten en notities.</summary>
        internal void SchrijfPersoon(GeplandePersoon persoon)
        {
            // The key is the name in upper case plus the UTC ticks, so names that differ only in
            // case match, but moments must be equal to the tick.
            if (_aanwezig.TryGetValue(PersoonSleutel(persoon.VolledigeNaam, persoon.Radix.MomentUtc), out var bestaandeRadix))
            {
                // Al aanwezig: niet opnieuw; een ouderverwijzing naar de geboortekaart wijst naar de bestaande.
                _kaartIds[new BronKaartVerwijzing(persoon.BronId, persoon.Radix.Volgnummer)] = bestaandeRadix;
                // The count covers the geboortekaart plus its derived charts: with two derived
                // charts, the message says 3.
                meldingen.Add(new Melding(MeldingSoort.PersoonAlAanwezigOvergeslagen, persoon.VolledigeNaam,
                    (1 + persoon.Afgeleid.Count).ToString(CultureInfo.InvariantCulture), persoon.BronId));
                return;
            }

            // A MapIndex without an id gives a person with no folder (MapId NULL).
            int? mapId = _mapIds.TryGetValue(persoon.MapIndex, out var id) ? id : null;
            // Missing first and last names are written as "", because those columns are read back
            // with GetString, which fails on NULL.
            var persoonId = (long)Voer(
                "INSERT INTO Personen (Voornaam, Tussenvoegsels, Achternaam, Notities, MapId, IsTijdOnbekend) " +
                "VALUES ($voornaam, $tussenvoegsels, $achternaam, $notities, $map, $tijdOnbekend); SELECT last_insert_rowid();",
                ("$voornaam", persoon.Voornaam ?? ""), ("$tussenvoegsels", persoon.Tussenvoegsels), ("$achternaam", persoon.Achternaam ?? ""),
                ("$notities", persoon.Notities), ("$map", mapId), ("$tijdOnbekend", persoon.IsTijdOnbekend ? 1 : 0));
            Personen++;

            SchrijfHoroscoop(persoonId, persoon.BronId, persoon.Radix);
            foreach (var afgeleid in persoon.Afgeleid)
            {
                SchrijfHoroscoop(persoonId, persoon.BronId, afgeleid);
            }
        }

        /// <summary>Schrijft een uurhoek bij een persoon die al in de database staat, tenzij die er al is.</summary>
        internal void SchrijfUurhoekBijBestaande(GeplandeUurhoekBijBestaande uurhoek)
        {
            using (var opdracht = verbinding.CreateCommand())
            {
                opdracht.CommandText = "SELECT GeboorteTijdUtc FROM Horoscopen WHERE PersoonId = $persoon AND Type = $type AND Label = $label";
                opdracht.Parameters.AddWithValue("$persoon", uurhoek.PersoonId);
                opdracht.Parameters.AddWithValue("$type", uurhoek.Kaart.Soort);
                opdracht.Parameters.AddWithValue("$label", uurhoek.Kaart.Label);
                using var lezer = opdracht.ExecuteReader();
                while (lezer.Read())
                {
                    if (DatabaseLezer.ProbeerMoment(lezer.GetString(0), out var moment)
                        && moment == uurhoek.Kaart.MomentUtc)
                    {
                        meldingen.Add(new Melding(MeldingSoort.UurhoekAlAanwezigOvergeslagen, uurhoek.Kaart.Label, uurhoek.PersoonNaam));
                        return;
                    }
                }
            }

            // Without a source person id the chart is not entered in _kaartIds, so no source
            // reference can resolve to it; its own parent links are queued with source id 0.
            SchrijfHoroscoop(uurhoek.PersoonId, null, uurhoek.Kaart);
        }

        private void SchrijfHoroscoop(long persoonId, int? bronPersoonId, GeplandeHoroscoop kaart)
        {
            var kaartId = (long)Voer(
                "INSERT INTO Horoscopen (PersoonId, Type, Label, GeboorteTijdUtc, TijdzoneId, Latitude, Longitude, Hoogte, " +
                "Plaatsnaam, DirectieWaarde, DirectieMethode, Vraag, HeersersOverrideJson, HeersersOverrideVersie, ZodiacSystemeem, Ayanamsa) " +
                "VALUES ($persoon, $type, $label, $moment, $zone, $breedte, $lengte, $hoogte, $plaats, $directieWaarde, " +
                "$directieMethode, $vraag, $heersers, $heersersVersie, $zodiac, $ayanamsa); SELECT last_insert_rowid();",
                ("$persoon", persoonId), ("$type", kaart.Soort), ("$label", kaart.Label), ("$moment", Moment(kaart.MomentUtc)),
                ("$zone", kaart.TijdzoneId), ("$breedte", kaart.Breedtegraad), ("$lengte", kaart.Lengtegraad), ("$hoogte", kaart.Hoogte),
                ("$plaats", kaart.Plaatsnaam), ("$directieWaarde", kaart.DirectieWaarde), ("$directieMethode", kaart.DirectieMethode),
                ("$vraag", kaart.Vraag), ("$heersers", kaart.HeersersOverrideJson), ("$heersersVersie", kaart.HeersersOverrideVersie),
                ("$zodiac", kaart.ZodiacSysteem), ("$ayanamsa", kaart.Ayanamsa));
            Horoscopen++;

            if (bronPersoonId is { } bronId)
            {
                // If a later chart has the same reference, it replaces the earlier id.
                _kaartIds[new BronKaartVerwijzing(bronId, kaart.Volgnummer)] = kaartId;
            }

            if (kaart.Ouder1 is not null || kaart.Ouder2 is not null)
            {
                // Linking is deferred because the parent chart may not have a row yet.
                _teKoppelen.Add((kaartId, kaart.Label, bronPersoonId ?? 0, kaart.Ouder1, kaart.Ouder2));
            }

            foreach (var notitie in kaart.Notities ?? [])
            {
                Voer("INSERT INTO Logboeknotities (RadixId, Titel, Tekst, AangemaaktOp, LaatstGewijzigdOp) " +
                     "VALUES ($kaart, $titel, $tekst, $aangemaakt, $gewijzigd)",
                    ("$kaart", kaartId), ("$titel", notitie.Titel), ("$tekst", notitie.Tekst), ("$aangemaakt", Moment(notitie.AangemaaktOp)),
                    ("$gewijzigd", notitie.LaatstGewijzigdOp is { } gewijzigd ? Moment(gewijzigd) : null));
                Notities++;
            }
        }

        /// <summary>Legt de ouderkoppelingen, nu alle kaarten een id hebben; een onvindbare ouder wordt gemeld.</summary>
        internal void KoppelOuders()
        {
            foreach (var (id, label, bronPersoonId, ouder1, ouder2) in _teKoppelen)
            {
                ct.ThrowIfCancellationRequested();
                // Both parent columns are set in one statement; a reference that cannot be
                // resolved becomes NULL.
                Voer("UPDATE Horoscopen SET OuderRadix1Id = $ouder1, OuderRadix2Id = $ouder2 WHERE Id = $id",
                    ("$ouder1", ZoekOuder(ouder1, label, bronPersoonId)), ("$ouder2", ZoekOuder(ouder2, label, bronPersoonId)), ("$id", id));
            }
        }

        private long? ZoekOuder(BronKaartVerwijzing? ouder, string label, int bronPersoonId)
        {
            if (ouder is null)
            {
                return null;
            }

            // This resolves either to a chart inserted in this run or to the existing
            // geboortekaart that SchrijfPersoon recorded for a duplicate person.
            if (_kaartIds.TryGetValue(ouder, out var id))
            {
                return id;
            }

            meldingen.Add(new Melding(MeldingSoort.OuderVerwijzingOnvindbaarBijSchrijven, label,
                $"{ouder.PersoonId}/{ouder.Volgnummer}", bronPersoonId));
            return null;
        }

        /// <summary>Haalt nieuwe mappen weg die leeg bleven: geen personen, geen submappen, geen pincode.</summary>
        internal void LaatLegeMappenVallen()
        {
            bool weg;
            // Passes repeat until one removes nothing, because deleting a child can empty its
            // parent. For a new folder A whose only content is a new empty subfolder B, the first
            // pass keeps A and deletes B, the second deletes A, and the third stops.
            do
            {
                weg = false;
                // Iterates over a copy because the loop removes entries from _nieuweMappen.
                foreach (var map in _nieuweMappen.ToList())
                {
                    // A folder is kept when it holds persons, has subfolders, or has a PIN, even
                    // if it is otherwise empty.
                    if (Voer("SELECT EXISTS (SELECT 1 FROM Personen WHERE MapId = $id) OR EXISTS (SELECT 1 FROM Mappen WHERE ParentMapId = $id) " +
                             "OR EXISTS (SELECT 1 FROM Mappen WHERE Id = $id AND PincodeHash IS NOT NULL AND PincodeHash <> '')",
                            ("$id", map.Id)) is 1L)
                    {
                        continue;
                    }

                    Voer("DELETE FROM Mappen WHERE Id = $id", ("$id", map.Id));
                    _nieuweMappen.Remove(map);
                    meldingen.Add(new Melding(MeldingSoort.NieuweMapLeegOvergeslagen, map.Naam));
                    weg = true;
                }
            }
            while (weg);
        }

        /// <summary>
        /// Returns the first column of the first row; after an INSERT followed by SELECT
        /// last_insert_rowid(), that is the new id. Null values become DBNull, because AddWithValue
        /// rejects a plain null.
        /// </summary>
        private object? Voer(string sql, params (string Naam, object? Waarde)[] parameters)
        {
            using var opdracht = verbinding.CreateCommand();
            opdracht.CommandText = sql;
            foreach (var (naam, waarde) in parameters)
            {
                opdracht.Parameters.AddWithValue(naam, waarde ?? DBNull.Value);
            }

            return opdracht.ExecuteScalar();
        }
    }
}
