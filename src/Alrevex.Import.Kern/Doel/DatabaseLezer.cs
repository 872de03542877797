/*
 * Reads an Alrevex SQLite database in two steps. ControleerGeschiktheid checks the schema version
 * and the required columns. LeesPaginas then copies folders, persons, charts and notes into a
 * Werkbestand inside one read transaction. Persons and their charts are joined by streaming two
 * SELECTs that are both sorted by person Id, with RijenPerPersoon moving the chart reader along
 * with the person reader. Each person becomes a BronPersoon built from its first birth chart, plus
 * numbered derived charts, and rows that cannot be used become Melding entries rather than
 * exceptions. Parent chart references are collected during that pass and resolved afterwards
 * against the chart references registered in the Werkbestand.
 */
using System.Globalization;
using System.Text.Json;
using Alrevex.Import.Astroscoop;
using Alrevex.Import.Bron;
using Alrevex.Import.Meldingen;
using Alrevex.Import.Uitwissel;
using Microsoft.Data.Sqlite;
using NodaTime;

namespace Alrevex.Import.Doel;

/// <summary>
/// Leest een Alrevex-database (SQLite 3) en schrijft er nooit naar: het schema wordt
/// gecontroleerd, waarna mappen, personen, horoscopen en notities naar een werkbestand gaan.
/// </summary>
public sealed class DatabaseLezer
{
    private const int ErkendSchema = AlrevexDoel.SchemaVersie;
    /// <summary>
    /// Used only as the detail text of a TijdzoneNietGevonden melding; the fallback itself is done
    /// in NaarLokaal by returning the UTC moment with a zero offset.
    /// </summary>
    private const string TerugvalZone = "UTC";

    // SELECT-kolomvolgorde is bindend voor LeesRij: Id, PersoonId, Type, Label, GeboorteTijdUtc,
    // TijdzoneId, Latitude, Longitude, Hoogte, Plaatsnaam, DirectieWaarde, DirectieMethode, Vraag,
    // OuderRadix1Id, OuderRadix2Id, HeersersOverrideJson, HeersersOverrideVersie, ZodiacSystemeem, Ayanamsa.
    // De query sorteert op PersoonId, Id: VulOpslag vormt daaruit een streaming-join
    // (één persoon tegelijk) in plaats van de héle tabel te materialiseren.
    private const string HoroscoopRijenSql =
        """
        SELECT Id, PersoonId, Type, Label, GeboorteTijdUtc, TijdzoneId, Latitude, Longitude,
               Hoogte, Plaatsnaam, DirectieWaarde, DirectieMethode, Vraag,
               OuderRadix1Id, OuderRadix2Id, HeersersOverrideJson, HeersersOverrideVersie,
               ZodiacSystemeem, Ayanamsa
        FROM Horoscopen
        ORDER BY PersoonId, Id
        """;

    /// <summary>
    /// Every melding this reader stores is filed under this stream.
    /// </summary>
    private const MeldingStroom Meldingstroom = MeldingStroom.Database;

    // Maximale afstand (in graden) van de zonlengte tot een veelvoud van 90° om als seizoenspunt te gelden.
    private const double ToegestaneAfstandTotSeizoenspunt = 0.5;

    // Kolommen die per tabel aanwezig moeten zijn.
    internal static readonly string[] VereisteMapKolommen = ["Id", "Naam", "ParentMapId"];

    /// <summary>
    /// Checked by ControleerKolommen with a case-insensitive comparison, so a column that differs
    /// only in letter case still counts as present.
    /// </summary>
    internal static readonly string[] VereistePersoonKolommen =
        ["Id", "Voornaam", "Tussenvoegsels", "Achternaam", "Notities", "MapId", "IsTijdOnbekend"];

    /// <summary>
    /// Must stay in step with HoroscoopRijenSql and LeesRij, which read these columns by position
    /// rather than by name.
    /// </summary>
    internal static readonly string[] VereisteHoroscoopKolommen =
    [
        "Id", "PersoonId", "Type", "Label", "GeboorteTijdUtc", "TijdzoneId", "Latitude", "Longitude",
        "Hoogte", "Plaatsnaam", "DirectieWaarde", "DirectieMethode", "Vraag", "OuderRadix1Id",
        "OuderRadix2Id", "HeersersOverrideJson", "HeersersOverrideVersie", "ZodiacSystemeem", "Ayanamsa",
    ];

    /// <summary>
    /// Id is not required here, although MaakNotitieOpdracht orders by it.
    /// </summary>
    internal static readonly string[] VereisteNotitieKolommen =
        ["RadixId", "Titel", "Tekst", "AangemaaktOp", "LaatstGewijzigdOp"];

    /// <summary>
    /// Only stores the path; nothing is opened until ControleerGeschiktheid or LeesPaginas runs.
    /// </summary>
    public DatabaseLezer(string databasePad)
    {
        DatabasePad = databasePad;
        // Starts at the default threshold, which the init accessor may override; it is passed to
        // Werkbestand.InMap together with WerkWortel.
        MeldingDrempel = MeldingOpslag.StandaardDrempel;
    }

    public string DatabasePad { get; }

    /// <summary>Tussen twee opdrachten; <c>null</c> in productie.</summary>
    internal Action? TussenSelects { get; init; }

    /// <summary>
    /// Passed unchanged to Werkbestand.InMap when the work file is created.
    /// </summary>
    internal string? WerkWortel { get; init; }

    internal int MeldingDrempel { get; init; }

    /// <summary>
    /// Throws a DoelDatabaseFoutException on the first problem it finds, checking in this order:
    /// file existence, schema version, then the tables in the order of the four calls below.
    /// </summary>
    public void ControleerGeschiktheid()
    {
        // Checked before Open, because opening a missing path with the default SQLite connection
        // mode would create an empty database file.
        if (!File.Exists(DatabasePad))
        {
            throw DoelDatabaseFoutException.NietGevonden(DatabasePad);
        }

        // The connection is disposed when this method returns, so LeesPaginas later opens a
        // separate one for reading.
        using var verbinding = Open();
        var schemaVersie = LeesSchemaVersie(verbinding);
        if (schemaVersie != ErkendSchema)
        {
            throw DoelDatabaseFoutException.OnbekendSchema(schemaVersie, ErkendSchema);
        }

        ControleerKolommen(verbinding, "Mappen", VereisteMapKolommen);
        ControleerKolommen(verbinding, "Personen", VereistePersoonKolommen);
        ControleerKolommen(verbinding, "Horoscopen", VereisteHoroscoopKolommen);
        ControleerKolommen(verbinding, "Logboeknotities", VereisteNotitieKolommen);
    }

    // Leest alles binnen één leestransactie naar een werkbestand: eerst de mappen, dan per persoon
    // de geboortekaart en de afgeleide kaarten. Ouderverwijzingen worden aan het eind gekoppeld,
    // omdat ze naar kaarten kunnen wijzen die pas later gelezen worden.
    public IBronInhoud LeesPaginas(CancellationToken ct = default)
    {
        // Validation runs on its own connection, which is closed before the read transaction below
        // is opened.
        ControleerGeschiktheid();
        // Created outside the try, so a failure in ControleerGeschiktheid leaves no work file to
        // clean up.
        var opslag = Werkbestand.InMap(WerkWortel, MeldingDrempel);
        try
        {
            using var verbinding = Open();

            // Every SELECT of this import runs inside this one deferred transaction, so all of
            // them see the same database state even if another process writes in between.
            using var transactie = verbinding.BeginTransaction(deferred: true);

            var mappen = LeesMappen(verbinding, ct);
            TussenSelects?.Invoke();
            VulOpslag(verbinding, opslag, ct);

            // Commit ends the read transaction; since nothing was written, it only releases the
            // read lock.
            transactie.Commit();
            return opslag.MaakInhoud(mappen);
        }
        catch
        {
            // Any failure, including cancellation, discards the partly filled work file before the
            // exception is rethrown; on success the file stays open, because the returned content
            // is made from it.
            opslag.Dispose();
            throw;
        }
    }

    private static List<BronMap> LeesMappen(SqliteConnection verbinding, CancellationToken ct)
    {
        using var opdracht = verbinding.CreateCommand();
        // The fourth column is a 0/1 integer computed in SQL. It is 0 when PincodeHash is NULL,
        // because NULL IS NOT NULL is false, and also when it is an empty string, so only the lock
        // flag leaves the database and never the hash.
        opdracht.CommandText =
            "SELECT Id, Naam, ParentMapId, PincodeHash IS NOT NULL AND PincodeHash <> '' FROM Mappen";
        var resultaat = new List<BronMap>();
        using var lezer = opdracht.ExecuteReader();
        while (lezer.Read())
        {
            ct.ThrowIfCancellationRequested();
            resultaat.Add(new BronMap(
                lezer.GetInt32(0),
                lezer.GetString(1),
                lezer.IsDBNull(2) ? null : lezer.GetInt32(2),
                lezer.GetInt32(3) != 0
            ));
        }

        return resultaat;
    }

    /// <summary>
    /// Leest de notities van één kaart uit <c>Logboeknotities</c>; <c>null</c> als er geen zijn.
    /// </summary>
    private static List<BronNotitie>? LeesNotities(
        SqliteCommand opdracht,
        int radixId,
        CancellationToken ct)
    {
        // The same prepared command is reused for every chart; only the parameter value changes
        // between calls.
        opdracht.Parameters["$radix"].Value = radixId;
        // Stays null until a readable note is found, so a chart whose notes all have unreadable
        // creation moments also yields null rather than an empty list.
        List<BronNotitie>? notities = null;

        using var lezer = opdracht.ExecuteReader();
        while (lezer.Read())
        {
            ct.ThrowIfCancellationRequested();

            // Onleesbaar moment: deze notitie wordt zonder melding overgeslagen.
            if (!ProbeerMoment(lezer.GetString(2), out var aangemaaktOp))
            {
                continue;
            }

            DateTimeOffset? laatstGewijzigdOp = null;
            // An empty or unparsable modification moment leaves the field null without a melding,
            // whereas an unreadable creation moment drops the whole note.
            if (!lezer.IsDBNull(3) && ProbeerMoment(lezer.GetString(3), out var gewijzigdOp))
            {
                laatstGewijzigdOp = gewijzigdOp;
            }

            (notities ??= []).Add(new BronNotitie(
                lezer.GetString(0),
                lezer.GetString(1),
                aangemaaktOp,
                laatstGewijzigdOp));
        }

        return notities;
    }

    /// <summary>Alle kaarten met minstens één notitie, in één batch-SELECT, vooraf.</summary>
    private static void VulKaartenMetNotities(
        SqliteConnection verbinding,
        Werkbestand opslag,
        CancellationToken ct)
    {
        // One pass over the distinct chart Ids lets VulOpslag run the per-chart note query only
        // for charts that are marked here, instead of once for every chart.
        using var opdracht = verbinding.CreateCommand();
        opdracht.CommandText = "SELECT DISTINCT RadixId FROM Logboeknotities";
        using var lezer = opdracht.ExecuteReader();
        while (lezer.Read())
        {
            ct.ThrowIfCancellationRequested();
            opslag.MarkeerKaartMetNotities(lezer.GetInt32(0));
        }
    }

    /// <summary>
    /// De in <see cref="VulOpslag"/> hergebruikte leesopdracht voor de notities van één kaart.
    /// </summary>
    private static SqliteCommand MaakNotitieOpdracht(SqliteConnection verbinding)
    {
        var opdracht = verbinding.CreateCommand();
        // ORDER BY Id keeps notes in insertion order. The caller owns the returned command and
        // disposes it.
        opdracht.CommandText =
            "SELECT Titel, Tekst, AangemaaktOp, LaatstGewijzigdOp FROM Logboeknotities " +
            "WHERE RadixId = $radix ORDER BY Id";
        opdracht.Parameters.Add(new SqliteParameter { ParameterName = "$radix" });
        return opdracht;
    }

    /// <summary>
    /// Leest een queryrij uit <c>HoroscoopRijenSql</c>.
    /// </summary>
    private static HoroscoopRij LeesRij(SqliteDataReader lezer) => new(
        Id: lezer.GetInt32(0),
        PersoonId: lezer.GetInt32(1),
        Type: lezer.GetString(2),
        Label: lezer.GetString(3),
        GeboorteTijdUtc: lezer.GetString(4),
        TijdzoneId: lezer.GetString(5),
        Latitude: lezer.GetDouble(6),
        Longitude: lezer.GetDouble(7),
        Hoogte: lezer.GetDouble(8),
        Plaatsnaam: lezer.IsDBNull(9) ? null : lezer.GetString(9),
        DirectieWaarde: lezer.GetDouble(10),
        DirectieMethode: lezer.GetString(11),
        Vraag: lezer.IsDBNull(12) ? null : lezer.GetString(12),
        OuderRadix1Id: lezer.IsDBNull(13) ? null : lezer.GetInt32(13),
        OuderRadix2Id: lezer.IsDBNull(14) ? null : lezer.GetInt32(14),
        HeersersOverrideJson: lezer.IsDBNull(15) ? null : lezer.GetString(15),
        HeersersOverrideVersie: lezer.IsDBNull(16) ? null : lezer.GetInt32(16),
        ZodiacSystemeem: lezer.GetInt32(17),
        Ayanamsa: lezer.GetInt32(18));

    /// <summary>
    /// Vult het werkbestand met de personen, hun geboortekaart en afgeleide kaarten, en koppelt daarna de ouderkaarten.
    /// </summary>
    private void VulOpslag(SqliteConnection verbinding, Werkbestand opslag, CancellationToken ct)
    {
        // Must run before any chart is built, because the notitiesVan callbacks consult
        // HeeftNotities.
        VulKaartenMetNotities(verbinding, opslag, ct);

        using var notitieOpdracht = MaakNotitieOpdracht(verbinding);

        using var opdracht = verbinding.CreateCommand();
        opdracht.CommandText =
            "SELECT Id, Voornaam, Tussenvoegsels, Achternaam, MapId, Notities, IsTijdOnbekend " +
            "FROM Personen ORDER BY Id";
        using var personenLezer = opdracht.ExecuteReader();
        // The person reader is read one row ahead: lezerOpen says whether a current row exists,
        // and it is refreshed right after that row's fields have been copied into locals.
        var lezerOpen = personenLezer.Read();
        TussenSelects?.Invoke();

        // Two readers stay open on the same connection at once; the person query and the chart
        // query are both sorted ascending by person Id, which the merge in RijenPerPersoon depends
        // on.
        using var horoOpdracht = verbinding.CreateCommand();
        horoOpdracht.CommandText = HoroscoopRijenSql;
        using (var horoLezer = horoOpdracht.ExecuteReader())
        {
            // The constructor already reads the first chart row, so an empty Horoscopen table is
            // noticed here.
            var rijenPerPersoon = new RijenPerPersoon(horoLezer);
            TussenSelects?.Invoke();

            while (lezerOpen)
            {
                ct.ThrowIfCancellationRequested();
                var persoonId = personenLezer.GetInt32(0);
                var voornaam = personenLezer.GetString(1);
                var tussenvoegsels = personenLezer.IsDBNull(2) ? null : personenLezer.GetString(2);
                var achternaam = personenLezer.GetString(3);
                int? mapId = personenLezer.IsDBNull(4) ? null : personenLezer.GetInt32(4);
                var notities = personenLezer.IsDBNull(5) ? null : personenLezer.GetString(5);
                var tijdOnbekend = personenLezer.GetInt32(6) != 0;
                // Advancing here is safe because the current row's fields are already copied into
                // locals; the loop then stops after the last person.
                lezerOpen = personenLezer.Read();

                var volledigeNaam = VolledigeNaam(voornaam, tussenvoegsels, achternaam);
                // The call must come in ascending persoonId order, which ORDER BY Id guarantees.
                // Chart rows whose PersoonId matches no person are passed over in this call.
                var rijen = rijenPerPersoon.NeemVan(persoonId);
                var meldingen = new List<Melding>();
                var (persoon, radixId) = BouwPersoon(
                    persoonId, voornaam, tussenvoegsels, achternaam, mapId, notities, tijdOnbekend,
                    volledigeNaam, rijen,
                    kaartId => opslag.HeeftNotities(kaartId)
                        ? LeesNotities(notitieOpdracht, kaartId, ct)
                        : null,
                    meldingen);

                if (persoon is null)
                {
                    // For a skipped person only the meldingen are stored. Its derived charts are
                    // never built, so parent references to them later resolve to nothing.
                    opslag.Voeg(Meldingstroom, meldingen);
                }
                else
                {
                    opslag.VoegPersoonToe(persoon);
                    if (radixId is { } id)
                    {
                        // The birth chart is registered under sequence number 0, while derived
                        // charts start at 1, so any chart Id can later be mapped to a person and a
                        // position.
                        opslag.ZetKaartVerwijzing(id, new BronKaartVerwijzing(persoonId, 0));
                    }

                    foreach (var (horoscoopId, horoscoop) in BouwAfgeleide(
                        persoonId, volledigeNaam, rijen,
                        kaartId => opslag.HeeftNotities(kaartId)
                            ? LeesNotities(notitieOpdracht, kaartId, ct)
                            : null,
                        meldingen))
                    {
                        // Registered before insertion, so it can be found by Id in the second
                        // pass, even from a chart of an earlier person.
                        opslag.ZetKaartVerwijzing(horoscoopId, new BronKaartVerwijzing(persoonId, horoscoop.Volgnummer));
                        // The value returned here is what the second pass uses to fetch and
                        // replace the stored horoscope.
                        var horoscoopVoltooid = opslag.VoegHoroscoopToe(horoscoop);

                        // Ouderverwijzingen worden pas gekoppeld als alle kaarten gelezen zijn.
                        var rij = rijen.First(r => r.Id == horoscoopId);
                        // A chart without any parent Id is never queued, so the second pass
                        // touches only charts that need linking.
                        if (rij.OuderRadix1Id is not null || rij.OuderRadix2Id is not null)
                        {
                            opslag.VoegTeKoppelenToe(
                                horoscoopVoltooid,
                                rij.OuderRadix1Id,
                                rij.OuderRadix2Id);
                        }
                    }

                    opslag.Voeg(Meldingstroom, meldingen);
                }
            }

            // Runs only after every person has been processed. For example, a chart of person 3
            // that points to the birth chart of person 7 would find no reference yet during the
            // first pass.
            foreach (var (voltooid, ouder1Id, ouder2Id) in opslag.TeKoppelen())
            {
                ct.ThrowIfCancellationRequested();

                // Fetches the single stored horoscope for this entry, using a page of size 1, so
                // it can be copied with the parent references filled in.
                var doel = opslag.HoroscopenPagina(voltooid, 1)[0];
                var meldingen = new List<Melding>();

                var ouder1 = KoppelOuder(ouder1Id, opslag, doel.Label, doel.PersoonId, meldingen);
                var ouder2 = KoppelOuder(ouder2Id, opslag, doel.Label, doel.PersoonId, meldingen);
                // True only when an Id was given but could not be resolved, which means
                // KoppelOuder has just emitted the OuderKaartOnvindbaar melding for it.
                var ouder1Gemeld = ouder1Id is not null && ouder1 is null;
                var ouder2Gemeld = ouder2Id is not null && ouder2 is null;
                opslag.VervangHoroscoop(voltooid, doel with
                {
                    Ouder1 = ouder1,
                    Ouder2 = ouder2,
                    Ouder1OnvindbaarAlGemeld = ouder1Gemeld,
                    Ouder2OnvindbaarAlGemeld = ouder2Gemeld,
                });
                opslag.Voeg(Meldingstroom, meldingen);
            }
        }
    }

    /// <summary>
    /// Zoekt de verwijzing naar een ouderkaart op; meldt <c>OuderKaartOnvindbaar</c> als die ontbreekt.
    /// </summary>
    private static BronKaartVerwijzing? KoppelOuder(
        int? ouderHoroscoopId,
        Werkbestand opslag,
        string label,
        int persoonId,
        List<Melding> meldingen)
    {
        // A missing Id is not an error and yields null without a melding.
        if (ouderHoroscoopId is not { } ouderId)
        {
            return null;
        }

        var verwijzing = opslag.ProbeerKaartVerwijzing(ouderId);
        if (verwijzing is not null)
        {
            return verwijzing;
        }

        // The unresolved chart Id goes into the detail text in invariant culture, so the text
        // reads the same on every system.
        meldingen.Add(new Melding(
            MeldingSoort.OuderKaartOnvindbaar,
            label,
            ouderId.ToString(CultureInfo.InvariantCulture),
            BronPersoonId: persoonId));
        return null;
    }

    /// <summary>
    /// Bouwt een persoon uit zijn eerste geboortekaart; zonder geboortekaart of met onleesbaar moment wordt de persoon overgeslagen.
    /// </summary>
    private static (BronPersoon? Persoon, int? RadixId) BouwPersoon(
        int id,
        string voornaam,
        string? tussenvoegsels,
        string achternaam,
        int? mapId,
        string? notities,
        bool tijdOnbekend,
        string volledigeNaam,
        List<HoroscoopRij> rijen,
        Func<int, List<BronNotitie>?> notitiesVan,
        List<Melding> meldingen)
    {
        // A person may have several birth charts; the one with the lowest Id is used. The others
        // are also excluded from BouwAfgeleide, so they are not imported, their notes are not
        // read, and parent references to them end up unresolved.
        var geboortekaarten = rijen.Where(r => r.Type == "Geboortekaart").OrderBy(r => r.Id).ToList();
        if (geboortekaarten.Count == 0)
        {
            meldingen.Add(new Melding(
                MeldingSoort.PersoonZonderGeboortegegevens,
                volledigeNaam,
                BronPersoonId: id));
            return (null, null);
        }

        var rij = geboortekaarten[0];
        // For example, birth charts with Ids 12, 15 and 18 keep 12 and report "15, 18" as the
        // detail.
        if (geboortekaarten.Count > 1)
        {
            meldingen.Add(new Melding(
                MeldingSoort.SpookrecordOvergeslagen,
                volledigeNaam,
                string.Join(", ", geboortekaarten.Skip(1).Select(g => g.Id)),
                BronPersoonId: id));
        }

        // The SpookrecordOvergeslagen melding added above is kept even when the person is then
        // dropped here.
        if (!ProbeerMoment(rij.GeboorteTijdUtc, out var momentUtc))
        {
            meldingen.Add(new Melding(MeldingSoort.OnleesbaarMoment, volledigeNaam, rij.GeboorteTijdUtc, BronPersoonId: id));
            return (null, null);
        }

        // The second value is the UTC offset in effect at birth. Without a time zone it is the
        // longitude-based LMT offset, and for an unknown zone it is zero.
        var (geboorte, datumVerschuiving) = NaarLokaal(momentUtc, rij.TijdzoneId, rij.Longitude, volledigeNaam, id, meldingen);

        var persoon = new BronPersoon(
            Id: id,
            Voornaam: voornaam,
            Tussenvoegsels: tussenvoegsels,
            Achternaam: achternaam,
            MapId: mapId,
            LokaleGeboorteTijd: geboorte,
            Afwijking: datumVerschuiving,
            Breedtegraad: rij.Latitude,
            Lengtegraad: rij.Longitude,
            GeboorteStad: rij.Plaatsnaam,
            GeboorteLand: "",
            Notities: notities,
            TijdOnbekend: tijdOnbekend,
            RadixDetails: BouwDetails(rij, notitiesVan, rij.Label));
        return (persoon, rij.Id);
    }

    /// <summary>
    /// Bouwt de afgeleide kaarten (alles behalve de geboortekaart) van één persoon, op volgorde van Id.
    /// </summary>
    private static List<(int HoroscoopId, BronHoroscoop Horoscoop)> BouwAfgeleide(
        int persoonId,
        string volledigeNaam,
        List<HoroscoopRij> rijen,
        Func<int, List<BronNotitie>?> notitiesVan,
        List<Melding> meldingen)
    {
        var resultaat = new List<(int, BronHoroscoop)>();

        // The sequence number increases only for rows that are kept. For example, rows 20
        // (ZonneReturn), 21 (unknown type) and 22 (Transit) become 1 and 2, with no gap for row
        // 21.
        var volgnummer = 1;
        // Sorting by Id fixes the numbering even if the rows of one person arrive in another
        // order.
        foreach (var rij in rijen.Where(r => r.Type != "Geboortekaart").OrderBy(r => r.Id))
        {
            var soort = NaarSoort(rij.Type);
            if (soort is null)
            {
                meldingen.Add(new Melding(
                    MeldingSoort.HoroscoopOvergeslagen,
                    rij.Label,
                    rij.Type,
                    BronPersoonId: persoonId));
                continue;
            }

            if (!ProbeerMoment(rij.GeboorteTijdUtc, out var momentUtc))
            {
                meldingen.Add(new Melding(MeldingSoort.OnleesbaarMoment, rij.Label, rij.GeboorteTijdUtc, BronPersoonId: persoonId));
                continue;
            }

            // The local offset is dropped here; the horoscope instead also stores the original UTC
            // moment.
            var (momentLokaal, _) = NaarLokaal(momentUtc, rij.TijdzoneId, rij.Longitude, rij.Label, persoonId, meldingen);

            // The year is taken from the local time, so a return just after local midnight on 1
            // January counts toward the new year even while UTC is still in the old one.
            int? jaar = soort is
                BronHoroscoopSoort.Solaar or BronHoroscoopSoort.Ingres
                    ? momentLokaal.Year
                    : null;

            // Alleen een ingres heeft een seizoenspunt.
            int? seizoenspunt = soort is BronHoroscoopSoort.Ingres
                ? BepaalSeizoenspunt(momentUtc, rij.ZodiacSystemeem)
                : null;

            // The harmonic number is the direction value cast to int, which truncates toward zero,
            // so both 5.0 and 5.9 give 5.
            resultaat.Add((rij.Id, new BronHoroscoop(
                PersoonId: persoonId,
                Volgnummer: volgnummer++,
                Label: rij.Label,
                Soort: soort.Value,
                LokaalMoment: momentLokaal,
                Jaar: jaar,
                Seizoenspunt: seizoenspunt,
                Harmonische: soort == BronHoroscoopSoort.Harmonisch ? (int)rij.DirectieWaarde : null,
                Breedtegraad: rij.Latitude,
                Lengtegraad: rij.Longitude,
                Stad: rij.Plaatsnaam,
                MomentUtc: momentUtc,
                Details: BouwDetails(rij, notitiesVan),
                Ouder1: null,
                Ouder2: null)));
        }

        return resultaat;
    }

    /// <summary>
    /// Bouwt de kaartdetails; <c>null</c> als er niets in staat.
    /// </summary>
    private static KaartDetails? BouwDetails(
        HoroscoopRij rij,
        Func<int, List<BronNotitie>?> notitiesVan,
        string? radixLabel = null)
    {
        // A blank time zone is stored as null and marks the chart as LMT, which matches the LMT
        // branch that NaarLokaal takes for the same value.
        var details = new KaartDetails(
            TijdzoneId: string.IsNullOrWhiteSpace(rij.TijdzoneId) ? null : rij.TijdzoneId,
            Hoogte: rij.Hoogte,
            Vraag: rij.Vraag,
            DirectieWaarde: rij.DirectieWaarde,
            DirectieMethode: string.IsNullOrEmpty(rij.DirectieMethode) ? null : rij.DirectieMethode,
            HeersersOverrideJson: rij.HeersersOverrideJson,
            HeersersOverrideVersie: rij.HeersersOverrideVersie,
            Notities: notitiesVan(rij.Id),
            RadixLabel: radixLabel,
            ZodiacSysteem: rij.ZodiacSystemeem,
            Ayanamsa: rij.Ayanamsa,
            IsLmt: string.IsNullOrWhiteSpace(rij.TijdzoneId));

        // Returns null rather than an empty details object when IsLeeg holds.
        return details.IsLeeg ? null : details;
    }

    /// <summary>
    /// Vertaalt het kaarttype uit de database naar een soort; onbekende typen geven <c>null</c>.
    /// </summary>
    private static BronHoroscoopSoort? NaarSoort(string type) => type switch
    {
        "ZonneReturn" => BronHoroscoopSoort.Solaar,
        "MaanReturn" => BronHoroscoopSoort.Lunaar,
        "Ingres" => BronHoroscoopSoort.Ingres,
        "Harmonisch" => BronHoroscoopSoort.Harmonisch,
        "PrimaireDirectie" => BronHoroscoopSoort.PrimaireDirecties,
        "SecundaireProgressie" => BronHoroscoopSoort.SecundaireDirecties,
        "SolaireArc" => BronHoroscoopSoort.ZonneboogDirecties,
        "Transit" => BronHoroscoopSoort.Transit,
        "Synastrie" => BronHoroscoopSoort.Synastrie,
        "Composiet" => BronHoroscoopSoort.Composiet,
        "Horary" => BronHoroscoopSoort.Uurhoek,
        "Mundaan" => BronHoroscoopSoort.Mundaan,
        "Combine" => BronHoroscoopSoort.Combine,
        "TertiaireProgressie" => BronHoroscoopSoort.TertiaireDirecties,
        "MinEenProgressie" => BronHoroscoopSoort.MinEenDirectie,
        "PrenatalSyzygie" => BronHoroscoopSoort.PrenataleSyzygie,
        "PrenatalLunatie" => BronHoroscoopSoort.PrenataleLunatie,
        "PrenatalEclips" => BronHoroscoopSoort.PrenataleEclips,
        _ => null,
    };

    /// <summary>
    /// Blank or null parts are dropped before joining with single spaces. For example, ("A", " ",
    /// "B") gives "A B", and ("A", "x", "B") gives "A x B".
    /// </summary>
    internal static string VolledigeNaam(string voornaam, string? tussenvoegsels, string achternaam) =>
        string.Join(' ', new[] { voornaam, tussenvoegsels, achternaam }.Where(d => !string.IsNullOrWhiteSpace(d)));

    /// <summary>
    /// Zet een UTC-moment om naar lokale tijd en verschuiving. Zonder tijdzone wordt de lokale
    /// middelbare tijd (LMT) uit de lengtegraad gebruikt; een onbekende tijdzone wordt gemeld en valt terug op UTC.
    /// </summary>
    private static (DateTime Lokaal, TimeSpan Verschuiving) NaarLokaal(
        DateTimeOffset momentUtc,
        string tijdzoneId,
        double lengtegraad,
        string onderwerp,
        int bronPersoonId,
        List<Melding> meldingen)
    {
        // Blank means that no zone was stored, not that the zone is unknown. In that case no
        // melding is added and the offset comes from the longitude.
        if (string.IsNullOrWhiteSpace(tijdzoneId))
        {
            var lmt = CexfTijdHelper.LmtAfwijking(lengtegraad);
            try
            {
                // If adding the offset pushes the moment past the DateTime range, the catch below
                // returns the plain UTC time with a zero offset.
                return (momentUtc.UtcDateTime + lmt, lmt);
            }
            catch (ArgumentOutOfRangeException)
            {
                return (momentUtc.UtcDateTime, TimeSpan.Zero);
            }
        }

        // An Id that this provider does not know returns null instead of throwing, and that case
        // is reported once per chart below.
        var zone = UitgebreideTzdbBron.Provider.GetZoneOrNull(tijdzoneId);
        if (zone is null)
        {
            meldingen.Add(new Melding(MeldingSoort.TijdzoneNietGevonden, onderwerp, TerugvalZone, BronPersoonId: bronPersoonId));
            return (momentUtc.UtcDateTime, TimeSpan.Zero);
        }

        var inZone = Instant.FromDateTimeOffset(momentUtc).InZone(zone);
        // Yields the wall-clock time in the zone, with the offset that is valid at that instant,
        // so daylight saving time is taken into account.
        return (inZone.LocalDateTime.ToDateTimeUnspecified(), inZone.Offset.ToTimeSpan());
    }

    /// <summary>
    /// Het seizoenspunt (0–3) als de zonlengte binnen de toegestane afstand van een veelvoud van 90° ligt;
    /// alleen voor de tropische dierenriem, anders <c>null</c>.
    /// </summary>
    private static int? BepaalSeizoenspunt(DateTimeOffset momentUtc, int zodiacSysteem)
    {
        // For any zodiac system other than tropical, no season point is reported.
        if (zodiacSysteem != (int)AlrevexZodiacSysteem.Tropisch)
        {
            return null;
        }

        try
        {
            using var bepaler = new MomentBepaler();
            var zonLengte = bepaler.ZonLengte(momentUtc);
            // The index wraps through % 4. For example, a longitude of 89.8 gives round(0.998) =
            // 1, at a distance of 0.2, so 1; 359.7 gives round(3.997) = 4 % 4 = 0, at a distance
            // of 0.3, so 0; 45 rounds away from zero to 1, but its distance of 45 gives null.
            var kwadrant = (int)Math.Round(zonLengte / 90, MidpointRounding.AwayFromZero) % 4;
            return Math.Abs(zonLengte - Math.Round(zonLengte / 90, MidpointRounding.AwayFromZero) * 90) < ToegestaneAfstandTotSeizoenspunt
                ? kwadrant
                : null;
        }
        catch (InvalidOperationException)
        {
            // A failed solar calculation leaves the ingress without a season point instead of
            // aborting the import.
            return null;
        }
    }

    private SqliteConnection Open()
    {
        // With pooling off, disposing the connection really closes the file. DefaultTimeout is the
        // command timeout in seconds.
        var verbinding = new SqliteConnection(
            new SqliteConnectionStringBuilder { DataSource = DatabasePad, Pooling = false, DefaultTimeout = 5 }
                .ToString());
        verbinding.Open();

        using var opdracht = verbinding.CreateCommand();
        // busy_timeout makes SQLite wait up to 5000 ms for a lock held by another process before
        // it returns SQLITE_BUSY.
        opdracht.CommandText = "PRAGMA busy_timeout=5000; PRAGMA foreign_keys=ON;";
        opdracht.ExecuteNonQuery();
        return verbinding;
    }

    // Een bestand dat geen SQLite-database is, wordt hier als eerste gelezen (SQLITE_NOTADB).
    internal static int LeesSchemaVersie(SqliteConnection verbinding)
    {
        using var opdracht = verbinding.CreateCommand();
        opdracht.CommandText = "PRAGMA user_version";
        try
        {
            return Convert.ToInt32(opdracht.ExecuteScalar(), CultureInfo.InvariantCulture);
        }
        catch (SqliteException e) when (e.SqliteErrorCode == 26) // SQLITE_NOTADB
        {
            // A non-database file is therefore reported with the same exception as a database that
            // lacks the first required table.
            throw DoelDatabaseFoutException.TabelOntbreekt("Mappen");
        }
    }

    // Controleert dat de tabel bestaat en alle vereiste kolommen heeft.
    internal static void ControleerKolommen(
        SqliteConnection verbinding,
        string tabel,
        string[] vereist)
    {
        using var opdracht = verbinding.CreateCommand();
        opdracht.CommandText = "SELECT name FROM pragma_table_info($tabel)";
        opdracht.Parameters.AddWithValue("$tabel", tabel);
        var aanwezig = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        using (var lezer = opdracht.ExecuteReader())
        {
            while (lezer.Read())
            {
                aanwezig.Add(lezer.GetString(0));
            }
        }

        // Zero columns is taken to mean that the table is missing, so it gets a different
        // exception from a table that lacks only some columns.
        if (aanwezig.Count == 0)
        {
            throw DoelDatabaseFoutException.TabelOntbreekt(tabel);
        }

        var ontbrekend = vereist.Where(k => !aanwezig.Contains(k)).ToList();
        if (ontbrekend.Count > 0)
        {
            throw DoelDatabaseFoutException.KolommenOntbreken(tabel, ontbrekend);
        }
    }

    /// <summary>
    /// Text without an offset is read as UTC, while text with an explicit offset keeps it. For
    /// example, "2000-01-01 12:00" yields 12:00 at offset +00:00.
    /// </summary>
    internal static bool ProbeerMoment(string tekst, out DateTimeOffset moment) =>
        DateTimeOffset.TryParse(
            tekst,
            CultureInfo.InvariantCulture,
            DateTimeStyles.AssumeUniversal,
            out moment);

    /// <summary>Eén rij uit <c>Horoscopen</c>, in de kolomvolgorde van <c>HoroscoopRijenSql</c>.</summary>
    private sealed record HoroscoopRij(
        int Id,
        int PersoonId,
        string Type,
        string Label,
        string GeboorteTijdUtc,
        string TijdzoneId,
        double Latitude,
        double Longitude,
        double Hoogte,
        string? Plaatsnaam,
        double DirectieWaarde,
        string DirectieMethode,
        string? Vraag,
        int? OuderRadix1Id,
        int? OuderRadix2Id,
        string? HeersersOverrideJson,
        int? HeersersOverrideVersie,
        int ZodiacSystemeem,
        int Ayanamsa);

    /// <summary>
    /// Loopt door de op PersoonId gesorteerde horoscooprijen en geeft per persoon de bijbehorende rijen.
    /// </summary>
    private sealed class RijenPerPersoon(SqliteDataReader lezer)
    {
        /// <summary>
        /// Holds whether the reader is on a row that has not been consumed yet. It is carried
        /// across calls, so a row belonging to a later person waits here for the next NeemVan.
        /// </summary>
        private bool _heeftRij = lezer.Read();

        public List<HoroscoopRij> NeemVan(int persoonId)
        {
            var resultaat = new List<HoroscoopRij>();
            while (_heeftRij)
            {
                // Kolomvolgorde: HoroscoopRijenSql.
                var horoscoopPersoonId = lezer.GetInt32(1);
                // The loop breaks without calling Read, so this row stays current for the next
                // person. For example, with rows for persons 1, 1, 3: NeemVan(1) returns two rows,
                // NeemVan(2) returns an empty list, and NeemVan(3) returns one row.
                if (horoscoopPersoonId > persoonId)
                {
                    break;
                }

                if (horoscoopPersoonId == persoonId)
                {
                    resultaat.Add(LeesRij(lezer));
                }

                // Reached both for a matching row and for one with a lower PersoonId; the latter
                // is passed over without being read, because its person never appeared.
                _heeftRij = lezer.Read();
            }

            return resultaat;
        }
    }
}
