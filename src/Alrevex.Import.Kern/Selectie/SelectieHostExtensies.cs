/*
 * Lets a host run work with no result by wrapping it in the host's generic Voer.
 */
namespace Alrevex.Import.Selectie;

using System;

using Microsoft.Data.Sqlite;

/// <inheritdoc cref="ISelectieHost.Voer{T}(Func{SqliteConnection, T})"/>
internal static class SelectieHostExtensies {
    internal static void Voer(this ISelectieHost host, Action<SqliteConnection> werk)
        => host.Voer<object?>(verbinding => {
            werk(verbinding);
            // The null only fills the Func result and is thrown away.
            return null;
        });
}
