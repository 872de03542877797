using System.Text.Json.Serialization;

namespace Alrevex.Import.Plan
{
    [JsonSerializable(typeof(GeplandeHoroscoop))]
    [JsonSerializable(typeof(GeplandeUurhoekBijBestaande))]
    [JsonSourceGenerationOptions(
        WriteIndented = false,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals)]
    internal sealed partial class PlanJsonContext : JsonSerializerContext
    {
    }
}
