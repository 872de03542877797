namespace Alrevex.Import.Uitwissel;

/// <summary>Opent een adres in de standaardbrowser van het systeem.</summary>
public interface IExterneLinkOpener
{
    /// <returns>Of het adres geopend is.</returns>
    Task<bool> OpenAsync(string url);
}
