using System.Collections.Generic;
using System.Linq;

namespace Alrevex.Import.Bron
{
    /// <summary>
    /// Een bronprogramma met de sleutels van de importbronnen die het omvat.
    /// </summary>
    public sealed record Bronprogramma(string Sleutel, IReadOnlyList<string> BronSleutels)
    {
        /// <summary>
        /// These are program keys. Omvat compares a source's key against BronSleutels,
        /// case-insensitively, not against these constants.
        /// </summary>
        public const string Astroscoop = "astroscoop";
        public const string ViaAaf = "via-aaf";
        public const string ViaQuickchart = "via-quickchart";
        public const string ViaCexf = "via-cexf";
        /// <summary>
        /// Onbekend has no source keys, so its Omvat is true for every source.
        /// </summary>
        public const string Onbekend = "onbekend";

        /// <summary>Alle bekende bronprogramma's.</summary>
        public static IReadOnlyList<Bronprogramma> Alle { get; } =
        [
            new(Astroscoop, ["astroscoop"]),
            new(ViaQuickchart, ["quickchart"]),
            new(ViaCexf, ["cexf"]),
            new(ViaAaf, ["aaf"]),
            new(Onbekend, []),
        ];

        /// <summary>Waar als dit bronprogramma de gegeven importbron omvat; zonder bronsleutels omvat het elke bron.</summary>
        public bool Omvat(IImportBron bron) =>
            BronSleutels.Count == 0 || BronSleutels.Contains(bron.Sleutel, StringComparer.OrdinalIgnoreCase);
    }
}
