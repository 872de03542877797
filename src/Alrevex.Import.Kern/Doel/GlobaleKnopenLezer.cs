using System.Text.Json;

namespace Alrevex.Import.Doel;

/// <summary>
/// Leest de globale knoop-instellingen (gemiddelde / ware knoop, gemiddelde /
/// osculerende apogee) uit <c>instellingen.json</c>.
/// </summary>
/// <remarks>
/// <para>
/// De booleaanse velden <c>"GebruikWareNode"</c> en <c>"GebruikWareZwarteMaan"</c> worden
/// hoofdletterongevoelig gezocht; een ontbrekend veld telt als <c>false</c>.
/// </para>
/// <para>
/// Schrijf <b>nooit</b> zelf; alleen Alrevex schrijft <c>instellingen.json</c>.
/// Ontbreekt het bestand, dan geldt de fabrieksinstelling (gemiddelde knoop + gemiddelde apogee).
/// </para>
/// </remarks>
public static class GlobaleKnopenLezer
{
    /// <summary>
    /// JSON-veld in <c>instellingen.json</c> voor de gemiddelde/ware-knoop-vlag.
    /// </summary>
    public const string KnoopJsonVeld = "GebruikWareNode";

    /// <summary>
    /// JSON-veld voor de gemiddelde/osculerende-apogee-vlag.
    /// </summary>
    public const string ZwarteMaanJsonVeld = "GebruikWareZwarteMaan";

    /// <summary>
    /// Leest de globale knoop-instellingen.
    /// </summary>
    /// <param name="instellingenPad">Expliciet pad (<c>null</c> =
    /// <see cref="AlrevexDoel.InstellingenPad"/>).</param>
    /// <returns>De knoop-instellingen, of <c>null</c> bij een onleesbaar bestand, een root die
    /// geen object is, of een veld dat geen boolean is.</returns>
    public static KnoopInstelling? Lees(string? instellingenPad = null)
    {
        var pad = instellingenPad ?? AlrevexDoel.InstellingenPad();
        try
        {
            if (!File.Exists(pad))
            {
                // Fabriek builds a new instance on every access.
                return Fabriek;
            }

            // Gedeeld lezen: Alrevex kan tegelijk met dit programma opstarten.
            using var stream = File.Open(pad, FileMode.Open, FileAccess.Read, FileShare.Read);
            using var doc    = JsonDocument.Parse(stream);
            var       root   = doc.RootElement;
            if (root.ValueKind != JsonValueKind.Object)
            {
                return null;
            }

            // Both fields are read first; if either one is not a boolean the whole result is null,
            // never a half-filled instance.
            var node = Lees(root, KnoopJsonVeld);
            var zwarteMaan = Lees(root, ZwarteMaanJsonVeld);

            if (node is null || zwarteMaan is null)
            {
                return null;
            }

            // For example {"GebruikWareNode": true} with no apogee field gives ("true",
            // "mean-apogee").
            return new KnoopInstelling(node switch
            {
                true  => "true",
                false => "mean",
            }, zwarteMaan switch
            {
                true  => "osculating-apogee",
                false => "mean-apogee",
            });
        }
        catch (Exception ex) when (
          // IO/rechten: bestand tegelijk in gebruik; JSON: gesplitst/onderbroken bestand.
          ex is IOException or UnauthorizedAccessException or JsonException)
        {
            return null;
        }
    }

    /// <summary>
    /// Fabrieksinstelling: gemiddelde knoop + gemiddelde apogee.
    /// </summary>
    private static KnoopInstelling Fabriek => new(
      LunarNode:         "mean",
      BlackMoon:         "mean-apogee");

    /// <summary>Haalt een bool-veld op.</summary>
    private static bool? Lees(
      JsonElement wortel,
      string naam)
    {
        // Missing, true and false are accepted. JSON null, a string "true" or a number returns
        // null; the first case-insensitive match wins.
        return wortel.EnumerateObject()
                     .FirstOrDefault(l => string.Equals(l.Name, naam, StringComparison.OrdinalIgnoreCase))
                     .Value.ValueKind switch
        {
            JsonValueKind.True => true,

            // ontbreekt of onwaar
            JsonValueKind.Undefined or JsonValueKind.False => false,
            _ => null,
        };
    }
}
