using System.Text.Json;

namespace Alrevex.Import.Doel;

/// <summary>
/// Leest de globale methode voor de gedirigeerde MC uit <c>instellingen.json</c>.
/// </summary>
/// <remarks>
/// <para>
/// Het veld heet <c>"gedirigeerdMc"</c>: <c>0</c> of <c>"MetDirectiemethode"</c> geeft
/// <c>"method-mc"</c> (ook bij een ontbrekend veld of bestand), <c>1</c> of <c>"Klassiek"</c>
/// geeft <c>"ramc-arc"</c>. Namen worden hoofdletterongevoelig vergeleken.
/// </para>
/// <para>
/// Schrijf <b>nooit</b> zelf; alleen Alrevex schrijft <c>instellingen.json</c>.
/// </para>
/// </remarks>
public static class GlobaleGedirigeerdMcLezer
{
    /// <summary>
    /// JSON-veld in <c>instellingen.json</c>.
    /// </summary>
    public const string JsonVeld = "gedirigeerdMc";

    /// <summary>
    /// Leest de globale methode voor de gedirigeerde MC.
    /// </summary>
    /// <param name="instellingenPad">Expliciet pad (<c>null</c> = <see cref="AlrevexDoel.InstellingenPad"/>).</param>
    /// <returns>
    /// CEXF-token (<c>"method-mc"</c> / <c>"ramc-arc"</c>) of <c>null</c> bij een onbekende
    /// waarde, een root die geen object is, of een onleesbaar bestand
    /// (<c>IOException</c>/<c>UnauthorizedAccessException</c>/<c>JsonException</c>).
    /// </returns>
    public static string? Lees(string? instellingenPad = null)
    {
        var pad = instellingenPad ?? AlrevexDoel.InstellingenPad();
        try
        {
            if (!File.Exists(pad))
            {
                return "method-mc"; // ontbrekend = Alrevex-standaard MetDirectiemethode
            }

            // Gedeeld lezen: Alrevex kan tegelijk met dit programma
            // opstarten — beide lezen.
            using var stream = File.Open(pad, FileMode.Open, FileAccess.Read, FileShare.Read);
            using var doc    = JsonDocument.Parse(stream);
            var       root   = doc.RootElement;
            if (root.ValueKind != JsonValueKind.Object)
            {
                return null;
            }

            // Names match ignoring case and the first match wins; without a match the Value kind
            // is Undefined, which yields "method-mc".
            var veld = root.EnumerateObject().FirstOrDefault(
              l => string.Equals(l.Name, JsonVeld, StringComparison.OrdinalIgnoreCase));

            // Only integers 0 and 1 are accepted as numbers; 2, 1.5 or a value beyond Int32 yields
            // null. Strings compare ignoring case, so "klassiek" gives "ramc-arc"; null, booleans
            // and objects yield null.
            return veld.Value.ValueKind switch
            {
                JsonValueKind.Undefined                                    => "method-mc",
                JsonValueKind.Number when veld.Value.TryGetInt32(out var n) => n switch
                {
                    0       => "method-mc",
                    1       => "ramc-arc",
                    _       => null,
                },
                JsonValueKind.Number                                       => null,

                JsonValueKind.String when veld.Value.GetString() is { } s  => s switch
                {
                    _ when string.Equals(s, "MetDirectiemethode", StringComparison.OrdinalIgnoreCase) => "method-mc",
                    _ when string.Equals(s, "Klassiek", StringComparison.OrdinalIgnoreCase)           => "ramc-arc",
                    _                                                                            => null,
                },
                _                                                          => null,
            };
        }
        catch (Exception ex) when (
          ex is IOException or UnauthorizedAccessException or JsonException)
        {
            // A read or parse failure yields null, whereas a missing file yields "method-mc", so
            // callers can tell the two apart.
            return null;
        }
    }
}
