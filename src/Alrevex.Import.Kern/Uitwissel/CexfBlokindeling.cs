namespace Alrevex.Import.Uitwissel;

/// <summary>De blokindeling waarmee een .cexf-bestand tussen twee doorgangen gecontroleerd wordt.</summary>
internal static class CexfBlokindeling
{
    /// <summary>De standaardgrootte van een blok in bytes (zie <see cref="CexfBronControle"/>).</summary>
    public const int BlokGrootte = CexfBronControle.StandaardBlokGrootte;
}
