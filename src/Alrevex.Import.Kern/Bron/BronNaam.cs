namespace Alrevex.Import.Bron;

/// <summary>
/// Vergelijken en hashen van volledige namen.
/// </summary>
public static class BronNaam
{
    /// <summary>
    /// De hash van een volledige naam volgens <see cref="Vergelijker"/>.
    /// </summary>
    /// <param name="volledigeNaam">De volledige naam.</param>
    public static int Hash(string volledigeNaam) =>
        Vergelijker.GetHashCode(volledigeNaam);

    /// <summary>
    /// De vergelijking van namen: ordinaal, zonder op hoofdletters te letten.
    /// </summary>
    public static StringComparer Vergelijker { get; } =
        StringComparer.OrdinalIgnoreCase;
}
