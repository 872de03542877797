using System;

namespace Alrevex.Import.Plan;

/// <summary>De fase waarin het schrijven zich bevindt.</summary>
public enum ImportFase
{
    /// <summary>De invoer wordt uitgevoerd.</summary>
    Invoer,

    /// <summary>Persoonsgegevens gaan in de database.</summary>
    GegevensSchrijven,

    /// <summary>De personen zijn geschreven.</summary>
    GegevensKlaar,

    /// <summary>Horoscoopgegevens gaan in de database.</summary>
    HoroscoopSchrijven,

    /// <summary>Uurhoeken worden uitgerekend.</summary>
    UurhoekenUitrekenen,

    /// <summary>Uurhoeken worden weggeschreven.</summary>
    UurhoekenSchrijven,

    /// <summary>De horoscopen zijn geschreven.</summary>
    HoroscoopKlaar,
}

/// <summary>
///     Waarin de voortgang bij een fase telt.
/// </summary>
public enum VoortgangEenheid
{
    /// <summary>Stappen van de berekening.</summary>
    Berekening,

    /// <summary>Personen die zijn geschreven.</summary>
    Gegevens,

    /// <summary>Horoscoopregels die zijn geschreven.</summary>
    Horoscopen,
}

/// <summary>
///     Eén melding van de voortgang van de invoer: fase, eenheid, gedaan en totaal.
/// </summary>
public readonly record struct ImportVoortgang(ImportFase Fase, VoortgangEenheid Eenheid, long Gedaan, long Totaal)
{
    /// <summary>Het deel dat gedaan is, tussen nul en één: <see langword="null"/> als het totaal
    /// niet groter is dan nul.</summary>
    public double? Aandeel => Totaal > 0 ? Math.Clamp((double)Gedaan / Totaal, 0d, 1d) : null;
}
