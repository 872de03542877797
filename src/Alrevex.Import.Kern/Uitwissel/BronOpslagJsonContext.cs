using System.Text.Json.Serialization;
using Alrevex.Import.Bron;

namespace Alrevex.Import.Uitwissel
{
    [JsonSourceGenerationOptions(
        WriteIndented = false,
        IgnoreReadOnlyProperties = true,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals)]
    [JsonSerializable(typeof(BronPersoon))]
    [JsonSerializable(typeof(BronHoroscoop))]
    [JsonSerializable(typeof(VerwijzingProgramma))]
    internal sealed partial class BronOpslagJsonContext : JsonSerializerContext
    {
    }
}
