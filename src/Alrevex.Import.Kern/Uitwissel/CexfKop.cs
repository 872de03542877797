using System.Collections.Generic;
using System.Text.Json;

namespace Alrevex.Import.Uitwissel
{
    /// <summary>De kop van een .cexf-bestand, zoals <see cref="CexfKopscan"/> die leest.</summary>
    internal sealed class CexfKop
    {
        /// <summary>De velden van het wortelobject in de volgorde van het bestand, met per naam het token van de
        /// waarde. Voor de platte velden format, version, generator en generatedAt staat ook de waarde erbij.</summary>
        public List<(string Naam, JsonTokenType Type, string? Waarde)> Wortel { get; } = new();
        /// <summary>De positie in het bestand waar de array folders begint (-1: geen).</summary>
        public long FoldersBegin { get; set; } = -1;
        /// <summary>De positie in het bestand waar de array subjects begint (-1: geen).</summary>
        public long SubjectsBegin { get; set; } = -1;
        /// <summary>Het aantal elementen in folders.</summary>
        public int AantalMappen { get; set; }
        /// <summary>Het aantal elementen in subjects.</summary>
        public int AantalSubjects { get; set; }
        /// <summary>Of het bestand met een byte-order-mark begint.</summary>
        public bool HeeftBom { get; set; }
        /// <summary>Of het wortelelement van het bestand een object is.</summary>
        public bool WortelIsObject { get; set; }
        /// <summary>Het aantal losse halve surrogaatparen dat de voorbewerking heeft vervangen.</summary>
        public int Surrogaten { get; set; }
        /// <summary>Of een id, parentId, folderId, subject of sequence een geheel getal buiten het bereik van int32 bevat
        /// dat nog exact als double te lezen is.</summary>
        public bool HeeftGroteGetallen { get; set; }
        /// <summary>De lengte in bytes van het grootste record: een element van folders of subjects, of een los token.</summary>
        public long GrootsteRecord { get; set; }
    }
}
