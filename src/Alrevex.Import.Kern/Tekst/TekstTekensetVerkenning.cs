using System.Text;

namespace Alrevex.Import.Tekst;

/// <summary>
/// Het resultaat van <see cref="TekstTekensetHerkenner"/>: de tekenset, of die een aanname is (geen
/// geldige UTF-8) en of de stroom met een UTF-8-BOM begon.
/// </summary>
public sealed record TekstTekensetVerkenning(Encoding Tekenset, bool IsAanname, bool HadBom);
