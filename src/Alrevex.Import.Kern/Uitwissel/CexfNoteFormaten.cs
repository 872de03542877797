namespace Alrevex.Import.Uitwissel;

/// <summary>
/// De formaten van notities in een .cexf-bestand.
/// </summary>
public static class CexfNoteFormaten
{
    /// <summary>Tekst zonder opmaak.</summary>
    public const string Plain = "plain";

    /// <summary>Tekst met een beperkte set BBCode-opmaak.</summary>
    public const string BbcodeBasic = "bbcode-basic";

    /// <summary>Alle formaten.</summary>
    public static readonly IReadOnlyList<string> Alle = [Plain, BbcodeBasic];
}
