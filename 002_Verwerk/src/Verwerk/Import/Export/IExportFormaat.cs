using Alrevex.Import.Bron;
using Alrevex.Import.Meldingen;

namespace Alrevex.Import.Export;

/// <summary>
/// Een bestandsformaat waarnaar persoonsgegevens geëxporteerd kunnen worden.
/// </summary>
public interface IExportFormaat
{
    string Sleutel { get; }

    string Naam { get; }

    string Extensie { get; }

    IReadOnlyList<Melding> Schrijf(IBronInhoud inhoud, Stream doel, CancellationToken ct = default);
}
