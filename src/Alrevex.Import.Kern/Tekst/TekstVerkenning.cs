using System.Text;

namespace Alrevex.Import.Tekst;

/// <summary>Opties voor <see cref="TekstBronVerkenner.VerkenStroom"/>: een eerdere keuze of aanname.</summary>
public sealed record TekstVerkenOpties(
    Encoding? Tekenset = null,
    char? Scheidingsteken = null,
    bool? HeeftKopregel = null);

/// <summary>
/// Het ongetypeerde voorbeeldblad van een tekstbestand, plus de aannames en het
/// voorstel van de indeler: tekenset en indeling komen uit de bytes, het
/// oordeel van een mens ligt erboven.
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
