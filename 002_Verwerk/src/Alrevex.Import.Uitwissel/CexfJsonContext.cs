using System.Text.Json;
using System.Text.Json.Serialization;

namespace Alrevex.Import.Uitwissel;

// Reflection-free AOT-safe JSON (de)serialization context for CEXF v1.
//
// Use this from any consumer instead of relying on
// JsonSerializer.Serialize<T>(..., JsonSerializerOptions) without a context,
// which trips IL2026/IL3050 under Native AOT publish.

[JsonSerializable(typeof(CexfDocument))]
[JsonSerializable(typeof(CexfFolder))]
[JsonSerializable(typeof(CexfSubject))]
[JsonSerializable(typeof(CexfChart))]
[JsonSerializable(typeof(CexfTime))]
[JsonSerializable(typeof(CexfLocation))]
[JsonSerializable(typeof(CexfNote))]
[JsonSerializable(typeof(CexfSource))]
[JsonSerializable(typeof(CexfCustomAyanamsa))]
[JsonSerializable(typeof(CexfChartReference))]
[JsonSerializable(typeof(CexfAlrevexRulerOverridesWaarde))]
[JsonSerializable(typeof(System.Collections.Generic.List<CexfFolder>))]
[JsonSerializable(typeof(System.Collections.Generic.List<CexfSubject>))]
[JsonSerializable(typeof(System.Collections.Generic.List<CexfChart>))]
[JsonSerializable(typeof(System.Collections.Generic.List<CexfNote>))]
[JsonSerializable(typeof(System.Collections.Generic.List<CexfChartReference>))]
[JsonSerializable(typeof(System.Collections.Generic.Dictionary<string, string>))]
[JsonSerializable(typeof(System.Collections.Generic.Dictionary<string, JsonElement>))]
[JsonSourceGenerationOptions(
  WriteIndented = true,
  PropertyNamingPolicy = JsonKnownNamingPolicy.CamelCase,
  DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
  Converters = new[] { typeof(RawJsonElementConverter) })]
public partial class CexfJsonContext : JsonSerializerContext;
