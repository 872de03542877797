using Alrevex.Import.Bron;
using System.Text.Json.Serialization;

namespace Alrevex.Import.Uitwissel;

[JsonSourceGenerationOptions(
    WriteIndented = false,
    NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
    IgnoreReadOnlyProperties = true)]
[JsonSerializable(typeof(BronPersoon))]
[JsonSerializable(typeof(BronHoroscoop))]
internal sealed partial class BronJsonContext : JsonSerializerContext;
