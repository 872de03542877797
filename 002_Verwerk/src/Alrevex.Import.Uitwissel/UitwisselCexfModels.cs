using System.Text.Json;
using System.Text.Json.Serialization;

namespace Alrevex.Import.Uitwissel;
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

public sealed class CexfSource
{
    public int Id { get; init; }
    public string Type { get; init; } = null!;
    public string Name { get; init; } = null!;
    public string? Uri { get; init; }
    public string? PreferredView { get; init; }
    public CexfAlrevexRulerOverridesWaarde? AlrevexRulerOverridesWaarde { get; init; }
}

