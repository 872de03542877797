using Alrevex.Import.Bron;

namespace Alrevex.Import.Selectie;

/// <summary>Of een persoon in een plan zit: niet, gekozen, of als ouder meegetrokken.</summary>
internal enum Staat : byte
{
    /// <summary>
    /// The values match the plan's staat constants, so the byte that the plan's SQL returns casts
    /// straight to this enum.
    /// </summary>
    Niet = SelectiePlan.StaatUitgesloten,
    Wel = SelectiePlan.StaatExpliciet,
    Meegetrokken = SelectiePlan.StaatMeegetrokken,
}

/// <summary>De plaats, de map en de staat van een persoon in een plan.</summary>
internal readonly struct PersoonStaat(int plaats, int? mapId, byte staat)
{
    public int Plaats { get; } = plaats;

    public int? MapId { get; } = mapId;

    public Staat Staat { get; } = (Staat)staat;
}

/// <summary>Een kaart met ouders, zoals de selectie-index haar kent.</summary>
internal sealed record OuderKaart(int PersoonId, int Volgnummer, BronHoroscoopSoort Soort, int? Ouder1, int? Ouder2);
