/*
 * Lets the serializer keep any JSON value as a `JsonElement` that stays valid after reading ends,
 * and writes it back byte for byte.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Alrevex.Import.Uitwissel;

/// <summary>Leest elke JSON-waarde als losgekoppeld <see cref="JsonElement"/> en schrijft haar ongewijzigd terug.</summary>
public sealed class RawJsonElementConverter : JsonConverter<JsonElement>
{
    public override JsonElement Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        using var document = JsonDocument.ParseValue(ref reader);
        // The `using` disposes the document on return; `Clone` makes the returned element
        // independent of that disposed document.
        return document.RootElement.Clone();
    }

    public override void Write(Utf8JsonWriter writer, JsonElement value, JsonSerializerOptions options)
        => value.WriteTo(writer);
}
