namespace Alrevex.Import.Bron;

/// <summary>
/// Eén horoscoop (kaart) van een persoon: lokaal tijdstip plus geografische ligging in decimale
/// graden, tekstlocatie (Stad/Land) en optionele details.
/// </summary>
/// <param name="PersoonId">Eigenaar — de id van de persoon in de bronbestanden.</param>
/// <param name="Volgnummer">Positie binnen de persoon.</param>
/// <param name="Label">Kaartnaam zoals in de bron.</param>
/// <param name="Soort">Zie BronHoroscoopSoort.</param>
/// <param name="LokaalMoment">Lokale datum+tijd van de kaart; null als geen tijd ingevuld.</param>
/// <param name="Jaar">Jaar van de kaart; null als niet van toepassing.</param>
/// <param name="Seizoenspunt">Seizoenspunt van de kaart; null als niet van toepassing.</param>
/// <param name="Harmonische">Harmonische van de kaart; null als niet van toepassing.</param>
/// <param name="Breedtegraad">Decimale graden; null als niet herleidbaar.</param>
/// <param name="Lengtegraad">Decimale graden; null als niet herleidbaar.</param>
/// <param name="Stad">Tekstlocatie uit het bestand zelf.</param>
/// <param name="Land">Idem.</param>
/// <param name="MomentUtc">UTC-moment; null als niet te bepalen.</param>
/// <param name="Details">Aanvullende details; null als niets gezet.</param>
/// <param name="Ouder1">Verwijzing naar de eerste ouderkaart; null als er geen is.</param>
/// <param name="Ouder2">Analoog voor de tweede ouderkaart.</param>
/// <param name="Ouder1OnvindbaarAlGemeld">true als een onvindbare eerste ouder al gemeld is.</param>
/// <param name="Ouder2OnvindbaarAlGemeld">Idem voor de tweede ouder.</param>
public sealed record BronHoroscoop(
    int PersoonId,
    int Volgnummer,
    string Label,
    BronHoroscoopSoort Soort,
    DateTime? LokaalMoment = null,
    int? Jaar = null,
    int? Seizoenspunt = null,
    int? Harmonische = null,
    double? Breedtegraad = null,
    double? Lengtegraad = null,
    string? Stad = null,
    string? Land = null,
    DateTimeOffset? MomentUtc = null,
    KaartDetails? Details = null,
    BronKaartVerwijzing? Ouder1 = null,
    BronKaartVerwijzing? Ouder2 = null,
    bool Ouder1OnvindbaarAlGemeld = false,
    bool Ouder2OnvindbaarAlGemeld = false);
