namespace Alrevex.Import.Tekst;

/// <summary>
/// De manier waarop regels in kolommen verdeeld zijn.
/// </summary>
public abstract record TekstIndeling
{
    /// <summary>
    /// With a private constructor, the two nested records are the only kinds of TekstIndeling.
    /// </summary>
    private TekstIndeling()
    {
    }

    /// <summary>Kolommen gescheiden door een vast teken.</summary>
    public sealed record Gescheiden(char Scheidingsteken, char Aanhalingsteken = '"') : TekstIndeling;

    /// <summary>Kolommen met vaste breedte.</summary>
    public sealed record VasteBreedte(IReadOnlyList<int> KolomBreedtes) : TekstIndeling;
}
