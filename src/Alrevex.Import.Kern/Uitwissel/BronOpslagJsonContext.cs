namespace Alrevex.Import.Uitwissel
{
    [global::System.Text.Json.Serialization.JsonSourceGenerationOptionsAttribute(
        WriteIndented = false,
        IgnoreReadOnlyProperties = true,
        DefaultIgnoreCondition = global::System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull,
        NumberHandling = global::System.Text.Json.Serialization.JsonNumberHandling.AllowNamedFloatingPointLiterals)]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Alrevex.Import.Bron.BronPersoon))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Alrevex.Import.Bron.BronHoroscoop))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Alrevex.Import.Uitwissel.VerwijzingProgramma))]
    internal sealed partial class BronOpslagJsonContext : global::System.Text.Json.Serialization.JsonSerializerContext
    {
    }
}
