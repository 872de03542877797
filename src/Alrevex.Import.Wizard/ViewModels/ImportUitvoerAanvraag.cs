using Alrevex.Import.Plan;
using Alrevex.Import.Teksten;

namespace Alrevex.Import.ViewModels;

/// <summary>
/// De alleen-lezen aanvraag voor de uitvoerstap, samengebracht tot één
/// object.
/// </summary>
/// <param name="Plan">Het importplan.</param>
/// <param name="DoelDatabase">Het pad van de doeldatabase.</param>
/// <param name="BackupMap">De map waar de backup heen gaat.</param>
/// <param name="TijdstipUtc">
/// Het tijdstip van de backup, als parameter: de uitvoer is dan te testen
/// zonder de klok.
/// </param>
/// <param name="Teksten">De verzameling met de zichtbare teksten.</param>
/// <param name="BronBytes">De grootte van de bron in bytes.</param>
/// <param name="Voortgang">De terugmelding tijdens het schrijven. Optioneel.</param>
/// <param name="Ct">Annulering.</param>
public sealed record ImportUitvoerAanvraag(
    PlanDroogloop Plan,
    string DoelDatabase,
    string BackupMap,
    DateTime TijdstipUtc,
    IImportTeksten Teksten,
    long BronBytes,
    IProgress<ImportVoortgang>? Voortgang = default,
    CancellationToken Ct = default);
