using System.Text.Json;
using System.Text.Json.Serialization;

namespace Alrevex.Import.Uitwissel;

/// <summary>
/// De door de brongenerator gemaakte <see cref="JsonSerializerContext"/> voor het schrijven en
/// lezen van CEXF-json.
/// </summary>
/// <remarks>
/// Opties: <c>WriteIndented = true</c>, <c>PropertyNamingPolicy =
/// <see cref="JsonKnownNamingPolicy.CamelCase"/></c>,
/// <c>DefaultIgnoreCondition = <see cref="JsonIgnoreCondition.WhenWritingNull"/></c>.
/// De opties van de context registreren een <see cref="RawJsonElementConverter"/>.
/// </remarks>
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
[JsonSourceGenerationOptions(
    WriteIndented                 = true,
    PropertyNamingPolicy          = JsonKnownNamingPolicy.CamelCase,
    DefaultIgnoreCondition        = JsonIgnoreCondition.WhenWritingNull,
    Converters = [typeof(RawJsonElementConverter)])]
public partial class CexfJsonContext : JsonSerializerContext;
