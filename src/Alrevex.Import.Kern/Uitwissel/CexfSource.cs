using System.Text.Json.Serialization;

namespace Alrevex.Import.Uitwissel;

/// <summary>De bronvermelding van een kaart (<c>source</c>): beoordeling, tekst en soort.</summary>
public sealed record CexfSource(
    [property: JsonPropertyName("rating")] string? Rating = null,
    [property: JsonPropertyName("text")] string? Text = null,
    [property: JsonPropertyName("kind")] string? Kind = null);
