namespace Alrevex.Import.Selectie;

using System;

using Microsoft.Data.Sqlite;

/// <summary>
/// De host die het werkgeheugen in een database in het geheugen houdt.
/// </summary>
internal sealed class GeheugenSelectieHost : ISelectieHost, IDisposable {
    private readonly SqliteConnection _verbinding;
    private bool _opgeruimd;
    private readonly object _slot = new();

    /// <summary>
    /// Maakt de host met een lege database in het geheugen en opent een transactie.
    /// </summary>
    public GeheugenSelectieHost() {
        // Pooling is off so that Dispose really closes this connection; the in-memory database
        // exists only while it is open, so all data goes with it.
        _verbinding = new SqliteConnection(new SqliteConnectionStringBuilder {
            DataSource = ":memory:",
            Pooling = false,
        }.ToString());
        _verbinding.Open();
        try {
            using var opdracht = _verbinding.CreateCommand();
            opdracht.CommandText = """
                PRAGMA journal_mode=OFF;
                PRAGMA synchronous=OFF;
                PRAGMA temp_store=FILE;
                BEGIN;
                """;
            // BEGIN leaves one transaction open for the whole life of the host, and every call to
            // Voer runs inside it. Nothing here commits it.
            opdracht.ExecuteNonQuery();
        } catch {
            // The caller never receives the object when the constructor throws, so the open
            // connection must be released here.
            _verbinding.Dispose();
            throw;
        }
    }

    /// <inheritdoc/>
    public T Voer<T>(Func<SqliteConnection, T> werk) {
        lock (_slot) {
            // Checked inside the lock so that Dispose cannot close the connection between this
            // check and the call to werk.
            ObjectDisposedException.ThrowIf(_opgeruimd, this);
            return werk(_verbinding);
        }
    }

    public void Dispose() {
        lock (_slot) {
            if (_opgeruimd) {
                return;
            }

            _opgeruimd = true;
            _verbinding.Dispose();
        }
    }
}
