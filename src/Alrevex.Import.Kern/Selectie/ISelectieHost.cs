using Microsoft.Data.Sqlite;

namespace Alrevex.Import.Selectie;

/// <summary>
/// De database waarin een <see cref="SelectieIndex"/> zijn tabellen legt: het werkbestand van
/// de bron, of voor een bron in het geheugen een <see cref="GeheugenSelectieHost"/>.
/// </summary>
internal interface ISelectieHost
{
    /// <summary>Voert werk uit op de verbinding met het bestand waar <b>deze</b> selectie bij
    /// hoort.</summary>
    T Voer<T>(Func<SqliteConnection, T> werk);
}
