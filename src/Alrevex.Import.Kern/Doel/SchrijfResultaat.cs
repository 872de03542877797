namespace Alrevex.Import.Doel;

using Alrevex.Import.Meldingen;

/// <summary>
/// Wat het schrijven in wezen heeft gedaan.
///
/// Met <paramref name="Mappen"/> staat het aantal <b>toegevoegde</b> mappen, niet het aantal in het plan:
/// staat een van de mappen al onder de doelwortel, dan hangen de personen aan die en legt het importprogramma geen
/// tweede aan.
/// </summary>
public sealed record SchrijfResultaat(
    int Mappen,
    int Personen,
    int Horoscopen,
    int Notities = 0,
    IReadOnlyList<Melding>? Meldingen = null,
    long MeldingenInOverloop = 0
);
