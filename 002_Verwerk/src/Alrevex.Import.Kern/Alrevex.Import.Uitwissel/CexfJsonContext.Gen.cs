using System.Text.Json.Serialization;

namespace Alrevex.Import.Uitwissel;

[JsonSourceGenerationOptions(WriteIndented = true, PropertyNamingPolicy = JsonKnownNamingPolicy.CamelCase, DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull, Converters = new [] { typeof(Alrevex.Import.Uitwissel.RawJsonElementConverter) })]
[JsonSerializable(typeof(global::Alrevex.Import.Uitwissel.CexfDocument))]
[JsonSerializable(typeof(global::Alrevex.Import.Uitwissel.CexfFolder))]
[JsonSerializable(typeof(global::Alrevex.Import.Uitwissel.CexfSubject))]
[JsonSerializable(typeof(global::Alrevex.Import.Uitwissel.CexfChart))]
[JsonSerializable(typeof(global::Alrevex.Import.Uitwissel.CexfTime))]
[JsonSerializable(typeof(global::Alrevex.Import.Uitwissel.CexfLocation))]
[JsonSerializable(typeof(global::Alrevex.Import.Uitwissel.CexfNote))]
[JsonSerializable(typeof(global::Alrevex.Import.Uitwissel.CexfSource))]
[JsonSerializable(typeof(global::Alrevex.Import.Uitwissel.CexfCustomAyanamsa))]
[JsonSerializable(typeof(global::Alrevex.Import.Uitwissel.CexfChartReference))]
[JsonSerializable(typeof(global::Alrevex.Import.Uitwissel.CexfAlrevexRulerOverridesWaarde))]
[JsonSerializable(typeof(global::System.Collections.Generic.List<global::Alrevex.Import.Uitwissel.CexfFolder>))]
[JsonSerializable(typeof(global::System.Collections.Generic.List<global::Alrevex.Import.Uitwissel.CexfSubject>))]
[JsonSerializable(typeof(global::System.Collections.Generic.List<global::Alrevex.Import.Uitwissel.CexfChart>))]
[JsonSerializable(typeof(global::System.Collections.Generic.List<global::Alrevex.Import.Uitwissel.CexfNote>))]
[JsonSerializable(typeof(global::System.Collections.Generic.List<global::Alrevex.Import.Uitwissel.CexfChartReference>))]
[JsonSerializable(typeof(global::System.Collections.Generic.Dictionary<global::System.String, global::System.String>))]
[JsonSerializable(typeof(global::System.Collections.Generic.Dictionary<global::System.String, global::System.Text.Json.JsonElement>))]
public partial class CexfJsonContext : JsonSerializerContext
{
}
