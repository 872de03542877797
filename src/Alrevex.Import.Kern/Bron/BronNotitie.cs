namespace Alrevex.Import.Bron;

/// <summary>
/// Notitie — deel van een persoon-dossier, geen eigen kaart.
/// </summary>
/// <param name="LaatstGewijzigdOp">null als er geen wijzigingstijd bekend is.</param>
public sealed record BronNotitie(
    string Titel,
    string Tekst,
    DateTimeOffset AangemaaktOp,
    DateTimeOffset? LaatstGewijzigdOp = null);
