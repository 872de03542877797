using System.Text;

namespace Alrevex.Import.Tekst;

/// <summary>Opties voor <see cref="TekstBronVerkenner.VerkenStroom"/>: een eerdere keuze of aanname.</summary>
public sealed record TekstVerkenOpties(
    Encoding? Tekenset = null,
    char? Scheidingsteken = null,
    bool? HeeftKopregel = null);

/// <summary>
/// De uitkomst van het verkennen van een tekstbestand: tekenset en indeling met
/// of ze zeker zijn, de voorgestelde kopregel, de regellengte, het aantal kolommen en
/// de voorbeeldregels als ruwe tekst. Het is een voorstel; de gebruiker kan het wijzigen.
/// </summary>
public sealed record TekstVerkenning(
    Encoding Tekenset,
    bool TekensetIsAanname,
    TekstIndeling VoorgesteldeIndeling,
    bool IndelingIsZeker,
    bool VoorgesteldeKopregel,
    bool RegelsHebbenGelijkeLengte,
    int? GemeenschappelijkeRegelLengte,
    int KolomAantal,
    IReadOnlyList<IReadOnlyList<string>> Voorbeeldregels);
