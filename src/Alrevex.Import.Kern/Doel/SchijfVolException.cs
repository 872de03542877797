using Alrevex.Import.Plan;
using Microsoft.Data.Sqlite;

namespace Alrevex.Import.Doel;

/// <summary>
/// Beschrijft een mislukt importschrijven doordat de schijf vol is.
/// </summary>
/// <remarks>
/// <para>
/// De melding vermeldt dat het schrijven is teruggedraaid en de database ongewijzigd is.
/// </para>
/// <para>
/// De specifieke klasse onderscheidt deze situatie van andere importfouten.
/// </para>
/// </remarks>
public sealed class SchijfVolException : Exception
{
    /// <summary>
    /// Initialiseert een nieuwe schijf-volfout met de schrijfcontext en onderliggende fout.
    /// </summary>
    /// <param name="oorzaak">De onderliggende SQLite-fout.</param>
    /// <param name="rol">De schijf waarop geschreven werd.</param>
    public SchijfVolException(SqliteException oorzaak, SchijfRol rol = SchijfRol.Doeldatabase)
        : base(
            rol == SchijfRol.Werkbestand
                ? "De schijf met het tijdelijke werkbestand is vol: het schrijven is teruggedraaid en de database is ongewijzigd."
                : "De schijf is vol: het schrijven is teruggedraaid en de database is ongewijzigd.",
            oorzaak)
    {
        // Rol only selects the message wording here; callers can read it to tell which volume
        // filled up. Without an argument it is Doeldatabase.
        Rol = rol;
    }

    /// <summary>
    /// De schrijfcontext, die meteen het schijfvolume bepaalt.
    /// </summary>
    public SchijfRol Rol { get; }

    /// <summary>
    /// Behoudt de exacte SQLite-melding naast de gelokaliseerde eindgebruikersmelding.
    /// </summary>
    public string SqliteMelding => InnerException?.Message ?? string.Empty;
}
