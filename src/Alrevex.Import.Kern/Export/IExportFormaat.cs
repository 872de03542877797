using Alrevex.Import.Bron;
using Alrevex.Import.Meldingen;

namespace Alrevex.Import.Export;

/// <summary>
/// Een exportformaat: een sleutel, een naam, een bestandsextensie en de manier om inhoud naar een stroom te
/// schrijven.
/// </summary>
public interface IExportFormaat
{
    /// <summary>De sleutel van het formaat: ASCII, zonder spaties, bruikbaar in een bestandsnaam.</summary>
    string Sleutel { get; }

    /// <summary>De naam die je ziet.</summary>
    string Naam { get; }

    /// <summary>Het achtervoegsel van het bestand, zonder de punt.</summary>
    string Extensie { get; }

    /// <summary>
    /// Schrijft <paramref name="inhoud"/> naar <paramref name="doel"/> en geeft de meldingen terug die daarbij
    /// ontstonden.
    /// </summary>
    IReadOnlyList<Melding> Schrijf(IBronInhoud inhoud, Stream doel, CancellationToken ct = default);
}

/// <summary>
/// Extensies bij <see cref="IExportFormaat"/>.
/// </summary>
public static class ExportFormaatExtensies
{
    /// <remarks>
    /// Voor een bestand kan dat beter via <see cref="ExportBestandsSchrijver"/>, zodat een mislukte
    /// uitwisseling het bestaande bestand intact laat.
    /// </remarks>
    public static IReadOnlyList<Melding> Schrijf(
        this IExportFormaat formaat,
        BronInhoud inhoud,
        Stream doel,
        CancellationToken ct = default)
    {
        ArgumentNullException.ThrowIfNull(formaat);
        ArgumentNullException.ThrowIfNull(inhoud);
        // Hands BronInhoud.Paginas() to the interface method.
        return formaat.Schrijf(inhoud.Paginas(), doel, ct);
    }

    /// <summary>
    /// Schrijft naar het geheugen en geeft de uitgeschreven gegevens en de meldingen samen terug.
    /// </summary>
    public static ExportResultaat Schrijf(this IExportFormaat formaat, BronInhoud inhoud)
    {
        ArgumentNullException.ThrowIfNull(formaat);

        // The whole export is held in memory. ToArray copies the written bytes before the stream
        // is disposed.
        using var mem = new MemoryStream();
        // Calls the stream overload above, which checks inhoud for null.
        var meldingen = Schrijf(formaat, inhoud, mem);
        return new ExportResultaat(mem.ToArray(), meldingen);
    }
}

/// <summary>
/// De uitgeschreven gegevens van een export met de meldingen die erbij horen.
/// </summary>
public sealed record ExportResultaat(byte[] Inhoud, IReadOnlyList<Melding> Meldingen);
