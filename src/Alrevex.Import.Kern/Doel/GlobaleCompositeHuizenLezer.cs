using System.Text.Json;

namespace Alrevex.Import.Doel;

/// <summary>
/// Leest de globale composietmethode voor huizen uit <c>instellingen.json</c>.
/// </summary>
/// <remarks>
/// <para>
/// Het veld <c>"composiet"</c> is een object; de booleaanse vlag
/// <c>"gebruikMcMiddelpuntMethode"</c> daarin kiest <c>"derived-from-mc"</c>, anders
/// geldt <c>"cusp-midpoints"</c>.
/// </para>
/// <para>
/// Deze lezer schrijft <b>nooit</b> iets terug. Ontbreekt het bestand of het veld, dan
/// <c>"cusp-midpoints"</c>; bij onleesbare JSON of een ongeldige waarde <c>null</c>.
/// </para>
/// </remarks>
public static class GlobaleCompositeHuizenLezer
{
    /// <summary>Objectveld in <c>instellingen.json</c>.</summary>
    public const string CompositeJsonVeld = "composiet";

    /// <summary>Booleaanse vlag binnen <see cref="CompositeJsonVeld"/> voor <c>"derived-from-mc"</c>.</summary>
    public const string McMiddelpuntJsonVeld = "gebruikMcMiddelpuntMethode";

    /// <summary>Leest de composietmethode</summary>
    /// <param name="instellingenPad">Expliciet pad (<c>null</c> = <see cref="AlrevexDoel.InstellingenPad"/>)</param>
    /// <returns>CEXF-token of <c>null</c> als het bestand onleesbaar is of de waarde ongeldig</returns>
    public static string? Lees(string? instellingenPad = null)
    {
        var pad = instellingenPad ?? AlrevexDoel.InstellingenPad();
        try
        {
            if (!File.Exists(pad))
            {
                return "cusp-midpoints";
            }

            // Gedeeld lezen: Alrevex kan tegelijk met dit programma opstarten.

            using var stream = File.Open(pad, FileMode.Open, FileAccess.Read, FileShare.Read);
            using var doc    = JsonDocument.Parse(stream);
            var       root   = doc.RootElement;
            if (root.ValueKind != JsonValueKind.Object)
            {
                return null;
            }

            // Names match ignoring case and the first match wins. Without a match FirstOrDefault
            // yields a default JsonProperty whose Value has kind Undefined.
            var hoofdVeld = root.EnumerateObject().FirstOrDefault(
              lid => string.Equals(lid.Name, CompositeJsonVeld, StringComparison.OrdinalIgnoreCase));

            // A missing field or a non-object value, JSON null included, gives the default token
            // rather than null.
            if (hoofdVeld.Value.ValueKind != JsonValueKind.Object)
            {
                return "cusp-midpoints";
            }

            var mcParameter = hoofdVeld.Value.EnumerateObject().FirstOrDefault(
              lid => string.Equals(lid.Name, McMiddelpuntJsonVeld, StringComparison.OrdinalIgnoreCase));

            // Only a real JSON boolean counts; a string "true" or a number inside the object
            // yields null.
            return mcParameter.Value.ValueKind switch
            {
                JsonValueKind.True => "derived-from-mc",
                JsonValueKind.Undefined        => "cusp-midpoints",
                JsonValueKind.False            => "cusp-midpoints",
                _                              => null,
            };
        }
        catch (Exception ex) when (
          ex is IOException or UnauthorizedAccessException or JsonException)
        {
            return null;
        }
    }
}
