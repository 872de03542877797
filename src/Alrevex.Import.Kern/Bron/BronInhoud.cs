using System;
using System.Collections.Generic;
using Alrevex.Import.Meldingen;

namespace Alrevex.Import.Bron
{
    /// <summary>
    /// De geëxtraheerde inhoud van een bronbestand: mappen, personen, horoscopen en meldingen.
    /// </summary>
    public sealed record BronInhoud(
        IReadOnlyList<BronMap> Mappen,
        IReadOnlyList<BronPersoon> Personen,
        IReadOnlyList<BronHoroscoop> Horoscopen,
        IReadOnlyList<Melding> Meldingen,
        bool OudersExpliciet = false,
        IReadOnlyDictionary<int, long>? OorspronkelijkeSubjectIds = null,
        IReadOnlyDictionary<int, long>? OorspronkelijkeMapIds = null)
    {
        /// <summary>Lege inhoud; gedeeld singleton.</summary>
        public static BronInhoud Leeg { get; } = new(
            Array.Empty<BronMap>(),
            Array.Empty<BronPersoon>(),
            Array.Empty<BronHoroscoop>(),
            Array.Empty<Melding>(),
            false,
            null,
            null);

        /// <summary>Biedt deze inhoud aan als pagina's uit het geheugen.</summary>
        public IBronInhoud Paginas() => new GeheugenBronInhoud(this);
    }
}
