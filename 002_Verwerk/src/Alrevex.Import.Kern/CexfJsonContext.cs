using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Alrevex.Import.Uitwissel
{
    /// <summary>
    /// Source-gegenereerde JSON-context voor het CEXF-formaat.
    /// </summary>
    [JsonSourceGenerationOptions(
        WriteIndented = true,
        PropertyNamingPolicy = JsonKnownNamingPolicy.CamelCase,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        Converters = [typeof(RawJsonElementConverter)])]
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
    [JsonSerializable(typeof(List<CexfFolder>))]
    [JsonSerializable(typeof(List<CexfSubject>))]
    [JsonSerializable(typeof(List<CexfChart>))]
    [JsonSerializable(typeof(List<CexfNote>))]
    [JsonSerializable(typeof(List<CexfChartReference>))]
    [JsonSerializable(typeof(Dictionary<string, string>))]
    [JsonSerializable(typeof(Dictionary<string, JsonElement>))]
    public partial class CexfJsonContext : JsonSerializerContext
    {
    }
}
