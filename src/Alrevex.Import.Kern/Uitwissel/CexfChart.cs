using System.Text.Json;
using System.Text.Json.Serialization;
using Alrevex.Import.Meldingen;

namespace Alrevex.Import.Uitwissel;

/// <summary>Eén kaart van een subject: de radix (<see cref="Sequence"/> 0) of een afgeleide kaart.</summary>
public sealed record CexfChart(
    [property: JsonPropertyName("sequence")] int Sequence,
    [property: JsonPropertyName("type")] string? Type = null,
    [property: JsonPropertyName("label")] string? Label = null,
    [property: JsonPropertyName("time")] CexfTime? Time = null,
    [property: JsonPropertyName("location")] CexfLocation? Location = null,
    [property: JsonPropertyName("parameters")] IReadOnlyDictionary<string, string>? Parameters = null,
    [property: JsonPropertyName("notes")] IReadOnlyList<CexfNote>? Notes = null,
    [property: JsonPropertyName("parents")] IReadOnlyList<CexfChartReference>? Parents = null,
    [property: JsonPropertyName("extensions")] IReadOnlyDictionary<string, JsonElement>? Extensions = null,
    [property: JsonPropertyName("modifierExtensions")] IReadOnlyDictionary<string, JsonElement>? ModifierExtensions = null,
    [property: JsonPropertyName("zodiacSystem")] string? ZodiacSystem = null,
    [property: JsonPropertyName("ayanamsa")] string? Ayanamsa = null,
    [property: JsonPropertyName("frame")] string? Frame = null,
    [property: JsonPropertyName("source")] CexfSource? Source = null,
    [property: JsonPropertyName("customAyanamsa")] CexfCustomAyanamsa? CustomAyanamsa = null,
    [property: JsonPropertyName("houseSystem")] string? HouseSystem = null,
    [property: JsonPropertyName("lunarNode")] string? LunarNode = null,
    [property: JsonPropertyName("blackMoon")] string? BlackMoon = null)
{
    /// <summary>Waarom de voorbewerking de kaart afwees, of <see langword="null"/>.</summary>
    [JsonIgnore] public CexfKaartAfwijzing? Afwijzing { get; init; }

    /// <summary>Waarom de tijd van de kaart niet klopt, of <see langword="null"/>.</summary>
    [JsonIgnore] public CexfKaartAfwijzing? TijdAfwijzing { get; init; }

    /// <summary>Of <c>sequence</c> ontbrak (dan draagt <see cref="Sequence"/> een plaatsvervanger).</summary>
    [JsonIgnore] public bool VolgnummerOntbreekt { get; init; }

    /// <summary>Het jaar vóór 1 waarin de kaart ligt, als tekst, of <see langword="null"/>.</summary>
    [JsonIgnore] public string? JaarBuitenBereik { get; init; }

    /// <summary>De leden die het formaat niet kent.</summary>
    [JsonIgnore] public IReadOnlyList<string>? OnbekendeLeden { get; init; }

    /// <summary>De informatieve leden die leeg of ongeldig waren en genegeerd zijn.</summary>
    [JsonIgnore] public IReadOnlyList<string>? GenegeerdeLeden { get; init; }

    /// <summary>De meldingen over verwijzingen die de voorbewerking verwijderde.</summary>
    [JsonIgnore] public IReadOnlyList<Melding>? ReferentieMeldingen { get; init; }
}
