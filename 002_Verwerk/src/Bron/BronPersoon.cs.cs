#region
using System;
using System.Linq;
using Microsoft.Data.Sqlite;
using NodaTime;
#endregion


namespace Alrevex.Import.Bron;

public sealed record BronPersoon(
    int Id,
    string Voornaam,
    string Tussenvoegsels,
    string Achternaam,
    int? MapId,
    DateTime? LokaleGeboorteTijd,
    TimeSpan? Afwijking,
    double? Breedtegraad,
    double? Lengtegraad,
    string GeboorteStad,
    string GeboorteLand,
    string? Notities = null,
    bool TijdOnbekend = false,
    KaartDetails? RadixDetails = null,
    bool IsLosseUurhoek = false)
{
    public string VolledigeNaam => string.Join(' ', new[] { Voornaam, Tussenvoegsels, Achternaam }
                                                     .Where(d => !string.IsNullOrWhiteSpace(d)));
}
