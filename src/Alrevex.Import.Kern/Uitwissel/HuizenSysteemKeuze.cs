using Alrevex.Import.Bron;

namespace Alrevex.Import.Uitwissel;

/// <summary>
/// Het gekozen huizensysteem: het ene <b>standaardsysteem</b>, plus optioneel een uitzondering per kaart.
/// </summary>
/// <param name="Standaard">Naam van het standaardsysteem.</param>
/// <param name="PerKaart">Optionele overschrijvingen: kaartverwijzing &#8596; systeemnaam.</param>
public sealed record HuizenSysteemKeuze(
    string Standaard,
    IReadOnlyDictionary<BronKaartVerwijzing, string>? PerKaart = null)
{
    /// <summary>Het gekozen systeem voor deze kaart: de uitzondering, anders het standaardsysteem.</summary>
    public string VoorKaart(BronKaartVerwijzing verwijzing) =>
        PerKaart is not null && PerKaart.TryGetValue(verwijzing, out string? naam) ? naam : Standaard;
}
