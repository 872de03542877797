using System;

namespace Alrevex.Import.Plan;

/// <summary>
///     Eén melding van de voortgang van de invoer: fase, eenheid, gedaan en totaal.
/// </summary>
public readonly record struct ImportVoortgang(ImportFase Fase, VoortgangEenheid Eenheid, long Gedaan, long Totaal)
{
    /// <summary>Het deel dat gedaan is, tussen nul en één: <see langword="null"/> als het totaal
    /// niet groter is dan nul.</summary>
    public double? Aandeel => Totaal > 0 ? Math.Clamp((double)Gedaan / Totaal, 0d, 1d) : null;
}
