/*
 * Declares the JSON shape of CEXF charts: records for a custom ayanamsa, a chart's time, its
 * location and a note, each property bound to a camelCase JSON name through JsonPropertyName.
 * Static classes list the string values known for several of those fields. The record fields stay
 * typed as string?, so any other string still deserializes; these lists only name the expected
 * values. Optional members default to null, so an absent JSON field comes through as null rather
 * than as zero or an empty string.
 */
using System.Text.Json.Serialization;

namespace Alrevex.Import.Uitwissel;

/// <summary>Eigen ayanamsa-model.</summary>
public sealed record CexfCustomAyanamsa(
    [property: JsonPropertyName("model")] string? Model = null,
    [property: JsonPropertyName("epochJdTt")] double? EpochJdTt = null,
    [property: JsonPropertyName("valueDeg")] double? ValueDeg = null,
    [property: JsonPropertyName("rateArcsecPerYear")] double? RateArcsecPerYear = null);

/// <summary>Herkende modellen voor <see cref="CexfCustomAyanamsa.Model"/>.</summary>
public static class CexfEigenAyanamsaModellen
{
    public const string Constant = "constant";
    public const string Linear = "linear";
    public const string Precession = "precession";

    /// <summary>
    /// Holds the three model constants in declaration order, so code can test a Model string
    /// against all recognised models at once.
    /// </summary>
    public static readonly IReadOnlyList<string> Alle = [Constant, Linear, Precession];
}

/// <summary>Gangbare waarden voor <see cref="CexfSource.Rating"/> (Astro-Databank-beoordeling). Niet uitputtend.</summary>
public static class CexfBronBeoordelingen
{
    /// <summary>
    /// The seven codes exist only as list literals, with no named constants.
    /// </summary>
    public static readonly IReadOnlyList<string> Alle = ["AA", "A", "B", "C", "DD", "X", "XX"];
}

/// <summary>Planetaire lengtestelsels voor <see cref="CexfChart.Frame"/>.</summary>
public static class CexfKaders
{
    public const string Geocentric = "geocentric";
    public const string Heliocentric = "heliocentric";
    public const string Topocentric = "topocentric";
    public const string Barycentric = "barycentric";
    public const string Selenocentric = "selenocentric";

    /// <summary>
    /// Lists all five frame constants, ordered as declared above.
    /// </summary>
    public static readonly IReadOnlyList<string> Alle = [Geocentric, Heliocentric, Topocentric, Barycentric, Selenocentric];
}

/// <summary>Bekende waarden voor <see cref="CexfTime.Standard"/> en <see cref="CexfTime.SourceCalendar"/>.</summary>
public static class CexfTijdStandaarden
{
    public const string Zone = "zone";
    public const string Lmt = "lmt";
    public const string Lat = "lat";

    /// <summary>
    /// Valid values for CexfTime.Standard; SourceCalendar uses the separate Kalenders list below.
    /// </summary>
    public static readonly IReadOnlyList<string> Standaarden = [Zone, Lmt, Lat];

    /// <summary>
    /// The calendar names have no named constants, so callers compare against these literals
    /// directly.
    /// </summary>
    public static readonly IReadOnlyList<string> Kalenders = ["gregorian", "julian"];
}

/// <summary>Het tijdstip van een kaart. Velden die de bron niet geeft zijn null (niet opgegeven
/// is niet hetzelfde als 0). <see cref="Unknown"/> = het uur/de minuut was onbekend.</summary>
public sealed record CexfTime(
    [property: JsonPropertyName("utc")] DateTimeOffset Utc,
    [property: JsonPropertyName("timeZone")] string? TimeZone,
    [property: JsonPropertyName("localTime")] string? LocalTime,
    [property: JsonPropertyName("utcOffset")] string? UtcOffset,
    [property: JsonPropertyName("unknown")] bool Unknown = false,
    [property: JsonPropertyName("standard")] string? Standard = null,
    [property: JsonPropertyName("sourceCalendar")] string? SourceCalendar = null,
    [property: JsonPropertyName("dstOffset")] int? DstOffset = null);

/// <summary>De plaats van een kaart. <see cref="PlaceName"/>/<see cref="Country"/> zijn referentie;
/// coördinaten zijn bron.</summary>
public sealed record CexfLocation(
    [property: JsonPropertyName("latitude")] double Latitude,
    [property: JsonPropertyName("longitude")] double Longitude,
    [property: JsonPropertyName("altitude")] double? Altitude = null,
    [property: JsonPropertyName("placeName")] string? PlaceName = null,
    [property: JsonPropertyName("country")] string? Country = null,
    [property: JsonPropertyName("countryCode")] string? CountryCode = null,
    [property: JsonPropertyName("region")] string? Region = null);

/// <summary>Een vrije aantekening bij een horoscoop.</summary>
public sealed record CexfNote(
    [property: JsonPropertyName("title")] string? Title = null,
    [property: JsonPropertyName("text")] string? Text = null,
    [property: JsonPropertyName("createdAt")] DateTimeOffset? CreatedAt = null,
    [property: JsonPropertyName("updatedAt")] DateTimeOffset? UpdatedAt = null,
    [property: JsonPropertyName("format")] string? Format = null)
{
    /// <summary>
    /// JsonIgnore keeps this property out of both reading and writing JSON, so a deserialized note
    /// leaves it null. Because it is init-only, it can be set only when the record is created or
    /// copied with a with-expression.
    /// </summary>
    [JsonIgnore] public IReadOnlyList<string>? OnbekendeLeden { get; init; }
    /// <summary>
    /// Like OnbekendeLeden, this never round-trips through JSON, and null is distinct from an empty
    /// list.
    /// </summary>
    [JsonIgnore] public IReadOnlyList<string>? GenegeerdeLeden { get; init; }
}
