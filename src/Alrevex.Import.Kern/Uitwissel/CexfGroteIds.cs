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
        /// Geen vervangingen: het document bevat geen te grote getallen.
        /// </summary>
        public static readonly CexfGroteIds Geen = new(
            new Dictionary<int, long>(),
            new Dictionary<int, long>());
    }
}
