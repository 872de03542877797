using Microsoft.Data.Sqlite;

namespace Alrevex.Import.Selectie;

/// <summary>
/// Het kleine contract tussen de selectieservice en het bestand waar die de huidige selectie
/// opslaat: zodra twee vensters ieder een eigen selectie kunnen hebben, hebben ze namelijk
/// allebei een eigen verbinding nodig.
/// </summary>
internal interface ISelectieHost
{
    /// <summary>Voert werk uit op de verbinding met het bestand waar <b>deze</b> selectie bij
    /// hoort.</summary>
    T Voer<T>(Func<SqliteConnection, T> werk);
}
