using System.Collections.Generic;

namespace Alrevex.Import.Uitwissel
{
    /// <summary>
    /// Koppelt vervangende int-ids terug aan de oorspronkelijke grote CEXF-getallen.
    /// </summary>
    public sealed record CexfGroteIds(
        IReadOnlyDictionary<int, long> Subjects,
        IReadOnlyDictionary<int, long> Mappen,
        IReadOnlyDictionary<(int SubjectId, int Volgnummer), long>? Volgnummers = null,
        IReadOnlyDictionary<(int SubjectId, int Volgnummer), long>? VolgnummerOorspronkelijk = null)
    {
        /// <summary>
        /// Geef aan dat het document geen probleemwaardige getallen bevat.
        /// </summary>
        public static readonly CexfGroteIds Geen = new(
            new Dictionary<int, long>(),
            new Dictionary<int, long>());
    }
}
