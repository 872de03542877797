using System.Text.Json;
using System.Text.Json.Serialization;

namespace Alrevex.Import.Uitwissel;

/// <summary>
/// De gebundelde eigen waarde van Alrevex bij een
/// <c>nl.alrevex.rulerOverrides</c>-extensie.
/// </summary>
/// <remarks>
/// De waarde wordt niet ontleed maar als <c>JsonElement</c> bewaard.
/// </remarks>
public sealed record CexfAlrevexRulerOverridesWaarde(
    [property: JsonPropertyName("schemaVersion")] int SchemaVersion,
    [property: JsonPropertyName("data")] JsonElement Data);
