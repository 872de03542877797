using System.Text.Json;
using System.Text.Json.Serialization;

namespace Alrevex.Import.Uitwissel;

// ═══════════════════════════════════════════════════════════════════════════
//  CEXF v1 — Alrevex Export Format
//
//  JSON serialization of Alrevex's data model.
//
//  Schema conventions:
//    - All timestamps are ISO-8601 with offset
//    - Geo coordinates use signed decimal degrees (North/East positive)
//    - Identifiers are integers
//    - Cross-references between subjects and charts use identifier fields
// ═══════════════════════════════════════════════════════════════════════════

public sealed record CexfDocument(
    string Format,
    long Version,
    DateTimeOffset? GeneratedAt = null,
    string? Generator = null,
    IReadOnlyList<CexfFolder>? Folders = null,
    IReadOnlyList<CexfSubject>? Subjects = null);

public sealed record CexfFolder(
    int Id,
    string Name,
    int? ParentId = null,
    bool? Protected = null)
{
    // Not serialized.
    [JsonIgnore] public object? OnbekendeLeden { get; init; }
    [JsonIgnore] public object? GenegeerdeLeden { get; init; }
}

public sealed class CexfSubject
{
    public int Id { get; init; }
    public string Name { get; init; } = null!;
    public string? Gender { get; init; }
    public int? ParentId { get; init; }
    public IReadOnlyList<CexfChart>? Charts { get; init; }

    // Not serialized.
    [JsonIgnore] public object? OnbekendeLeden { get; init; }
    [JsonIgnore] public object? GenegeerdeLeden { get; init; }
}

public sealed class CexfChart
{
    public int Id { get; init; }
    public int FolderId { get; init; }
    public string Name { get; init; } = null!;
    public string? Type { get; init; }
    public string? Rectification { get; init; }

    // ---- Time --------------------------------------------------------------
    public CexfTime? Time { get; init; }

    // ---- Location ----------------------------------------------------------
    public CexfLocation? Location { get; init; }

    // ---- Subject11 (relatie aspect) ----------------------------------------
    public int? Subject11Id { get; init; }

    // ---- Zodiac / ayanamsa -------------------------------------------------
    public int? ZodiacType { get; init; }
    public int? AyanamsaType { get; init; }

    // ---- Notes (HTML preserved as-is) --------------------------------------
    public string? NoteHtml { get; init; }

    // ---- Sources -----------------------------------------------------------
    public IReadOnlyList<CexfSource>? Sources { get; init; }

    // ---- Configuration (raw JSON path/value pairs) -------------------------
    public Dictionary<string, string>? AstrologyConfiguration { get; init; }
    public Dictionary<string, JsonElement>? EngineConfiguration { get; init; }
    public Dictionary<string, JsonElement>? SourceConfiguration { get; init; }
}

public sealed class CexfTime
{
    // ISO-8601 local-clock string.
    public string? Iso { get; init; }

    // The user-selected calendar for this event's date.
    public string? Calendar { get; init; }

    // Which time-zone data set was used to resolve this event.
    public string? TimeZoneDataSource { get; init; }

    // Optional UTC time the user may have supplied directly.
    public string? UtcIso { get; init; }

    public double? JulianDayUt { get; init; }
    public string? TimeZoneId { get; init; }
    public string? TzdbVersion { get; init; }
}

public sealed class CexfLocation
{
    public string? Name { get; init; }

    // Signed decimal degrees (N positive, E positive).
    public double? LatitudeDegrees { get; init; }
    public double? LongitudeDegrees { get; init; }

    // Raw lat/long strings as the user entered them.
    public string? LatitudeRaw { get; init; }
    public string? LongitudeRaw { get; init; }

    public double? ElevationMeters { get; init; }

    // Atmospheric conditions (for refraction).
    public double? PressureHpa { get; init; }
    public double? TemperatureCelsius { get; init; }
}

public sealed class CexfNote
{
    public int FolderId { get; init; }
    public string Name { get; init; } = null!;
    public string? Keyword { get; init; }
    public string? Date { get; init; }
    public string? PlaceName { get; init; }
    public double? LatitudeDegrees { get; init; }
    public double? LongitudeDegrees { get; init; }
    public string? Body { get; init; }
}

public sealed class CexfSource
{
    public int Id { get; init; }
    public string Type { get; init; } = null!;
    public string Name { get; init; } = null!;
    public string? Uri { get; init; }
    public string? PreferredView { get; init; }
    public CexfAlrevexRulerOverridesWaarde? AlrevexRulerOverridesWaarde { get; init; }
}

public sealed record CexfCustomAyanamsa(
    string? Model = null,
    double? EpochJdTt = null,
    double? ValueDeg = null,
    double? RateArcsecPerYear = null);

public sealed class CexfChartReference
{
    public int FolderId { get; init; }
    public string? Name { get; init; }
}

public sealed class CexfAlrevexRulerOverridesWaarde
{
    public string? Type { get; init; }
    public string? Value { get; init; }
    public string? Properties { get; init; }
    public string? ModifiedAt { get; init; }
}
