/*
 * Mutable holder for a changed flag and string lists nested one, two and three levels deep.
 */
using System.Collections.Generic;

namespace Alrevex.Import.Uitwissel
{
    internal sealed class CexfSanering
    {
        public bool Gewijzigd { get; set; }
        public List<string> Eigen { get; } = new();
        public List<List<string>> Kaarten { get; } = new();
        public List<List<List<string>>> Notities { get; } = new();
    }
}
