using System.Text.Json;

namespace Alrevex.Import.Doel;

/// <summary>
/// Leest de globale zonneboog-huizenmethode uit <c>instellingen.json</c>.
/// </summary>
/// <remarks>
/// <para>
/// Het veld heet <c>"ZonneboogHuizen"</c>: <c>0</c> of <c>"Verschuiven"</c> geeft
/// <c>"arc-shifted"</c> (ook bij een ontbrekend veld of bestand), <c>1</c> of <c>"VanuitMc"</c>
/// geeft <c>"from-directed-mc"</c>. Namen worden hoofdletterongevoelig vergeleken.
/// </para>
/// <para>
/// Schrijf <b>nooit</b> zelf; alleen Alrevex schrijft <c>instellingen.json</c>.
/// </para>
/// </remarks>
public static class GlobaleZonneboogHuizenLezer
{
    /// <summary>
    /// JSON-veld in <c>instellingen.json</c>.
    /// </summary>
    public const string JsonVeld = "ZonneboogHuizen";

    /// <summary>
    /// Leest de globale zonneboog-huizenmethode.
    /// </summary>
    /// <param name="instellingenPad">Expliciet pad (<c>null</c> = <see cref="AlrevexDoel.InstellingenPad"/>).</param>
    /// <returns>
    /// CEXF-token (<c>"arc-shifted"</c> / <c>"from-directed-mc"</c>) of <c>null</c> bij een
    /// onbekende waarde, een root die geen object is, of een onleesbaar bestand
    /// (<c>IOException</c>/<c>UnauthorizedAccessException</c>/<c>JsonException</c>).
    /// </returns>
    public static string? Lees(string? instellingenPad = null)
    {
        var pad = instellingenPad ?? AlrevexDoel.InstellingenPad();
        try
        {
            if (!File.Exists(pad))
            {
                return "arc-shifted"; // ontbrekend = Alrevex-standaard Verschuiven
            }

            // Gedeeld lezen: Alrevex kan tegelijk met dit programma opstarten.

            using var stream = File.Open(pad, FileMode.Open, FileAccess.Read, FileShare.Read);
            using var doc    = JsonDocument.Parse(stream);
            var       root   = doc.RootElement;
            if (root.ValueKind != JsonValueKind.Object)
            {
                // A root array or scalar is rejected instead of being read as "field missing".
                return null;
            }

            // Names match ignoring case and the first match wins; without a match the Value kind
            // is Undefined, which yields "arc-shifted".
            var veld = root.EnumerateObject().FirstOrDefault(
              l => string.Equals(l.Name, JsonVeld, StringComparison.OrdinalIgnoreCase));

            // Only integers 0 and 1 are accepted as numbers; 2, 0.5 or a value beyond Int32 yields
            // null. "vanuitmc" gives "from-directed-mc"; JSON null and booleans yield null.
            return veld.Value.ValueKind switch
            {
                JsonValueKind.Undefined                                    => "arc-shifted",
                JsonValueKind.Number when veld.Value.TryGetInt32(out var n) => n switch
                {
                    0       => "arc-shifted",
                    1       => "from-directed-mc",
                    _       => null,
                },
                JsonValueKind.Number                                       => null,

                // enum als STRING
                JsonValueKind.String when veld.Value.GetString() is { } s  => s switch
                {
                    _ when string.Equals(s, "Verschuiven", StringComparison.OrdinalIgnoreCase) => "arc-shifted",
                    _ when string.Equals(s, "VanuitMc", StringComparison.OrdinalIgnoreCase)    => "from-directed-mc",
                     // ongeldige enum-naam → fallback
                    _                                                                => null,
                },
                _                                                          => null,
            };
        }
        catch (Exception ex) when (
          // IO/rechten: bestand tegelijk in gebruik; JSON: gesplitst/onderbroken bestand.
          ex is IOException or UnauthorizedAccessException or JsonException)
        {
            // A read or parse failure yields null, whereas a missing file yields "arc-shifted", so
            // callers can tell the two apart.
            return null;
        }
    }
}
