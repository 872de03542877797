using System;
using System.Collections.Generic;

namespace Alrevex.Import.Tekst;

/// <summary>
/// Een ruwe waarde met de uitwerking ervan volgens een datumvolgorde.
/// </summary>
/// <param name="RuweWaarde">De ruwe datum/tijd-waarde uit de verkende kolom.</param>
/// <param name="Geinterpreteerd">De uitwerking op basis van de volgorde; <see langword="null"/> indien onmogelijk.</param>
public sealed record TekstDatumVoorbeeld(string RuweWaarde, DateTime? Geinterpreteerd);

/// <summary>
/// Een voorgestelde datumvolgorde met per waarde een voorbeeld met de datum samengesteld volgens die volgorde.
/// </summary>
/// <param name="Volgorde">De voorgestelde volgorde.</param>
/// <param name="Voorbeelden">Voorbeelden per ruwe waarde.</param>
public sealed record TekstDatumVolgordeVoorstel(TekstDatumVolgorde Volgorde, IReadOnlyList<TekstDatumVoorbeeld> Voorbeelden);

/// <summary>
/// Het resultaat van het verkennen van een tekstkolom op datum/tijd-waarden.
/// </summary>
/// <param name="MoetBevestigen">Of de gebruiker de datumvolgorde moet bevestigen.</param>
/// <param name="Zekerheid">De zekerheid van de kolom.</param>
/// <param name="VoorgesteldeVolgorde">De voorgestelde datumvolgorde.</param>
/// <param name="Voorstellen">De voorstellen per datumvolgorde met voorbeelden.</param>
public sealed record TekstDatumKolomVerkenning(
    bool MoetBevestigen, TekstDatumZekerheid Zekerheid, TekstDatumVolgorde VoorgesteldeVolgorde,
    IReadOnlyList<TekstDatumVolgordeVoorstel> Voorstellen);
