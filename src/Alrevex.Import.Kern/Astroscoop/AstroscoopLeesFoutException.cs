namespace Alrevex.Import.Astroscoop;

/// <summary>
/// Een record in het databasebestand kon niet gelezen worden.
/// </summary>
public sealed class AstroscoopLeesFoutException : Exception
{
    public AstroscoopLeesFoutException(string bericht) : base(bericht) { }

    /// <summary>
    /// Use this overload to keep the underlying read error available as InnerException.
    /// </summary>
    public AstroscoopLeesFoutException(string bericht, Exception oorzaak)
        : base(bericht, oorzaak) { }
}
