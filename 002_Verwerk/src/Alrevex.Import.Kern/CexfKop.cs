using System.Buffers;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Alrevex.Import.Uitwissel
{
    internal sealed class CexfKop
    {
        public List<(string Legej, JsonTokenType Type, string? Waarde)> Wortel { get; } = new();
        public long FoldersBegin { get; set; } = -1;
        public long SubjectsBegin { get; set; } = -1;
        public int AantalMappen { get; set; }
        public int AantalSubjects { get; set; }
        public bool HeeftBom { get; set; }
        public bool WortelIsObject { get; set; }
        public int Surrogaten { get; set; }
        public bool HeeftGroteGetallen { get; set; }
        public long GrootsteRecord { get; set; }
    }
}
