/*
 * Opens the SQLite database at a given path with a fresh, unpooled connection on every call. It
 * reads folder rows and the first security-settings row, and checks a folder PIN or the master
 * password. Each check reads the failure counter and lock-until time inside one transaction and
 * refuses while the lock is still running. On success it resets the counter to zero and clears the
 * lock. On failure it increments the counter, stores the end time from VergrendelingsLadder, and
 * commits. Dates are stored as round-trip text and parsed back as UTC.
 */
using System.Globalization;
using Microsoft.Data.Sqlite;

namespace Alrevex.Import.Doel;

/// <summary>
/// Opent en controleert een bestaande doel-database waarvan mappen met een pincode beveiligd zijn.
/// </summary>
/// <remarks>
/// <para>
/// Een export mag geen pincode omzeilen. Deze service controleert
/// zowel de map-pincode als het masterwachtwoord in de doel-database en past bij mislukte pogingen
/// een oplopende vergrendeling toe.
/// </para>
/// </remarks>
public sealed class PincodeToegangService
{
    public PincodeToegangService(string databasePad)
    {
        // The path is not checked here; Open uses it on every call, so a bad path only fails at
        // the first database access.
        DatabasePad = databasePad;
    }

    public string DatabasePad { get; }

    /// <summary>
    /// Leest alle mappen met hun pincode-gegevens en vergrendelingsstand.
    /// </summary>
    public IReadOnlyList<BeveiligingsMapRij> LeesMappen()
    {
        // Every public method opens and disposes its own connection, so no state is kept between
        // calls.
        using var verbinding = Open();
        using var opdracht = verbinding.CreateCommand();
        // The query reads the whole table with no ORDER BY, so the row order is whatever SQLite
        // returns.
        opdracht.CommandText = "SELECT Id, Naam, ParentMapId, PincodeHash, PincodeMislukt, PincodeVergrendeldTot FROM Mappen";
        var mappen = new List<BeveiligingsMapRij>();
        using var lezer = opdracht.ExecuteReader();
        while (lezer.Read())
        {
            // ParentMapId and PincodeHash may be NULL and map to null; PincodeMislukt is read as a
            // plain integer.
            mappen.Add(new BeveiligingsMapRij(
                lezer.GetInt32(0),
                lezer.GetString(1),
                lezer.IsDBNull(2) ? null : lezer.GetInt32(2),
                lezer.IsDBNull(3) ? null : lezer.GetString(3),
                lezer.GetInt32(4),
                LeesDatum(lezer, 5)));
        }
        return mappen;
    }

    /// <summary>
    /// Bepaalt welke mappen toegankelijk zijn gegeven de al ontgrendelde mappen.
    /// </summary>
    public MapToegankelijkheid BepaalToegankelijkheid(IReadOnlySet<int> ontgrendeldeMapIds) =>
        new(LeesMappen(), ontgrendeldeMapIds);

    /// <summary>
    /// Leest de eerste masterwachtwoord-instelling, of <see langword="null"/> als er geen is ingesteld.
    /// </summary>
    public MasterWachtwoordRij? LeesMasterWachtwoord()
    {
        using var verbinding = Open();
        using var opdracht = verbinding.CreateCommand();
        // Only the row with the lowest Id counts as the master-password setting.
        opdracht.CommandText =
            "SELECT MasterWachtwoordHash, MasterWachtwoordSalt, Iteraties, MasterMislukt, MasterVergrendeldTot " +
            "FROM BeveiligingInstellingen ORDER BY Id LIMIT 1";
        using var lezer = opdracht.ExecuteReader();
        if (!lezer.Read())
        {
            return null;
        }
        // A missing hash or salt means no master password is set, the same as having no row at
        // all.
        if (lezer.IsDBNull(0) || lezer.IsDBNull(1))
        {
            return null;
        }
        return new MasterWachtwoordRij(
            lezer.GetString(0),
            lezer.GetString(1),
            lezer.GetInt32(2),
            lezer.GetInt32(3),
            LeesDatum(lezer, 4));
    }

    /// <summary>
    /// Controleert de pincode van <paramref name="mapId"/> en werkt bij een fout de lockout bij.
    /// </summary>
    public PincodeControleResultaat ControleerPincode(int mapId, string pincode, TimeProvider? tijd = null)
    {
        tijd ??= TimeProvider.System;
        using var verbinding = Open();
        // The read, the counter update and the commit share one transaction. The early returns
        // never commit, and disposing the transaction without a commit writes nothing.
        using var transactie = verbinding.BeginTransaction();
        var (hash, mislukt, vergrendeldTot) = LeesMapVoorControle(verbinding, transactie, mapId);
        // An unknown folder id also ends up here, because LeesMapVoorControle returns a null hash
        // when no row matches.
        if (string.IsNullOrEmpty(hash))
        {
            return new PincodeControleResultaat(PincodeControleStatus.GeenPincodeIngesteld);
        }
        var nu = tijd.GetUtcNow().UtcDateTime;
        // A lock only blocks while its end time is strictly later than now. An expired lock does
        // not reset the counter: with 5 stored failures and the lock expired, a wrong PIN raises
        // the count to 6 and gives a five-minute lock.
        if (vergrendeldTot is { } vergrendeldTotWaarde && vergrendeldTotWaarde > nu)
        {
            return new PincodeControleResultaat(PincodeControleStatus.Vergrendeld, vergrendeldTotWaarde);
        }

        // Juiste invoer wist de mislukkingsteller; onjuiste invoer schuift op op de gedeelde ladder.
        if (PincodeVerificatie.Verifieer(mapId, pincode, hash))
        {
            // Writing 0 and null clears both the counter and any expired lock.
            SchrijfMapLockout(verbinding, transactie, mapId, 0, null);
            transactie.Commit();
            return PincodeControleResultaat.Juist;
        }

        var nieuw = mislukt + 1;
        // For example, 2 stored failures plus this one gives 3, so the ladder returns now plus 30
        // seconds. The first two failures give null and no lock.
        var lockout = VergrendelingsLadder.BerekenVergrendeldTot(nieuw, tijd);
        SchrijfMapLockout(verbinding, transactie, mapId, nieuw, lockout);
        transactie.Commit();
        return new PincodeControleResultaat(PincodeControleStatus.Onjuist, lockout);
    }

    public MasterControleResultaat ControleerMasterwachtwoord(string wachtwoord, TimeProvider? tijd = null)
    {
        tijd ??= TimeProvider.System;
        using var verbinding = Open();
        using var transactie = verbinding.BeginTransaction();
        var instelling = LeesMasterVoorControle(verbinding, transactie);
        // A missing settings row, or one without hash or salt, is reported as no master password
        // and writes nothing.
        if (instelling is not { } gelezen)
        {
            return new MasterControleResultaat(MasterControleStatus.GeenMasterIngesteld);
        }
        var (id, hash, salt, iteraties, mislukt, vergrendeldTot) = gelezen;
        var nu = tijd.GetUtcNow().UtcDateTime;
        // The same rule as for folder PINs applies: only a lock that has not yet ended refuses the
        // attempt, without touching the counter.
        if (vergrendeldTot is { } vergrendeldTotWaarde && vergrendeldTotWaarde > nu)
        {
            return new MasterControleResultaat(MasterControleStatus.Vergrendeld, vergrendeldTotWaarde);
        }

        if (MasterWachtwoordVerificatie.Verifieer(wachtwoord, hash, salt, iteraties))
        {
            SchrijfMasterLockout(verbinding, transactie, id, 0, null);
            transactie.Commit();
            return MasterControleResultaat.Juist;
        }

        var nieuw = mislukt + 1;
        // The master password uses the same ladder as the folder PINs, with its own counter kept
        // in BeveiligingInstellingen.
        var lockout = VergrendelingsLadder.BerekenVergrendeldTot(nieuw, tijd);
        SchrijfMasterLockout(verbinding, transactie, id, nieuw, lockout);
        transactie.Commit();
        return new MasterControleResultaat(MasterControleStatus.Onjuist, lockout);
    }

    /// <summary>
    /// A missing folder returns (null, 0, null), which the caller treats as having no PIN set.
    /// </summary>
    private static (string? Hash, int Mislukt, DateTime? VergrendeldTot) LeesMapVoorControle(
        SqliteConnection verbinding, SqliteTransaction transactie, int mapId)
    {
        using var opdracht = verbinding.CreateCommand();
        // Microsoft.Data.Sqlite requires a command to be given the open transaction of its
        // connection before it can run.
        opdracht.Transaction = transactie;
        opdracht.CommandText = "SELECT PincodeHash, PincodeMislukt, PincodeVergrendeldTot FROM Mappen WHERE Id = $id";
        opdracht.Parameters.AddWithValue("$id", mapId);
        using var lezer = opdracht.ExecuteReader();
        if (!lezer.Read())
        {
            return (null, 0, null);
        }
        return (
            lezer.IsDBNull(0) ? null : lezer.GetString(0),
            lezer.GetInt32(1),
            LeesDatum(lezer, 2));
    }

    private static void SchrijfMapLockout(
        SqliteConnection verbinding,
        SqliteTransaction transactie,
        int mapId,
        int mislukt,
        DateTime? vergrendeldTot)
    {
        using var opdracht = verbinding.CreateCommand();
        opdracht.Transaction = transactie;
        opdracht.CommandText = "UPDATE Mappen SET PincodeMislukt = $mislukt, PincodeVergrendeldTot = $vergrendeldTot WHERE Id = $id";
        opdracht.Parameters.AddWithValue("$mislukt", mislukt);
        // A null lock time is written as DBNull, so the column is cleared rather than set to text.
        opdracht.Parameters.AddWithValue("$vergrendeldTot", NaarTekst(vergrendeldTot));
        opdracht.Parameters.AddWithValue("$id", mapId);
        opdracht.ExecuteNonQuery();
    }

    private static (int Id, string? Hash, string? Salt, int Iteraties, int Mislukt, DateTime? VergrendeldTot)? LeesMasterVoorControle(
        SqliteConnection verbinding, SqliteTransaction transactie)
    {
        using var opdracht = verbinding.CreateCommand();
        opdracht.Transaction = transactie;
        opdracht.CommandText =
            "SELECT Id, MasterWachtwoordHash, MasterWachtwoordSalt, Iteraties, MasterMislukt, MasterVergrendeldTot " +
            "FROM BeveiligingInstellingen ORDER BY Id LIMIT 1";
        using var lezer = opdracht.ExecuteReader();
        if (!lezer.Read())
        {
            return null;
        }
        // The Id is carried along here so that SchrijfMasterLockout updates exactly the row that
        // was read.
        if (lezer.IsDBNull(1) || lezer.IsDBNull(2))
        {
            return null;
        }
        return (lezer.GetInt32(0), lezer.GetString(1), lezer.GetString(2), lezer.GetInt32(3), lezer.GetInt32(4), LeesDatum(lezer, 5));
    }

    private static void SchrijfMasterLockout(
        SqliteConnection verbinding,
        SqliteTransaction transactie,
        int id,
        int mislukt,
        DateTime? vergrendeldTot)
    {
        using var opdracht = verbinding.CreateCommand();
        opdracht.Transaction = transactie;
        opdracht.CommandText =
            "UPDATE BeveiligingInstellingen SET MasterMislukt = $mislukt, MasterVergrendeldTot = $vergrendeldTot WHERE Id = $id";
        opdracht.Parameters.AddWithValue("$mislukt", mislukt);
        opdracht.Parameters.AddWithValue("$vergrendeldTot", NaarTekst(vergrendeldTot));
        opdracht.Parameters.AddWithValue("$id", id);
        opdracht.ExecuteNonQuery();
    }

    /// <summary>
    /// Text without an offset is taken as UTC, and the result is returned with Kind Utc, so
    /// comparisons with GetUtcNow().UtcDateTime line up.
    /// </summary>
    private static DateTime? LeesDatum(SqliteDataReader lezer, int ordinal) =>
        lezer.IsDBNull(ordinal)
            ? null
            : DateTime.Parse(lezer.GetString(ordinal), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);

    /// <summary>
    /// The "O" format writes a round-trip timestamp, which LeesDatum parses back to the same UTC
    /// moment.
    /// </summary>
    private static object NaarTekst(DateTime? waarde) =>
        waarde is { } tijd ? tijd.ToString("O", CultureInfo.InvariantCulture) : DBNull.Value;

    private SqliteConnection Open()
    {
        // Pooling off means disposing the connection releases the file. DefaultTimeout is the
        // command timeout in seconds.
        var opties = new SqliteConnectionStringBuilder
        {
            DataSource = DatabasePad,
            Pooling = false,
            DefaultTimeout = 5,
        };
        var verbinding = new SqliteConnection(opties.ToString());
        verbinding.Open();
        using var opdracht = verbinding.CreateCommand();
        // busy_timeout lets statements wait up to 5000 ms for a lock held by another connection.
        // SQLite switches foreign keys on per connection, so this runs after every Open. The
        // caller owns and disposes the returned connection.
        opdracht.CommandText = "PRAGMA busy_timeout=5000; PRAGMA foreign_keys=ON;";
        opdracht.ExecuteNonQuery();
        return verbinding;
    }
}
