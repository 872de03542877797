using System.Text.Json;

namespace Alrevex.Import.Doel;

/// <summary>
/// Leest het globale Alrevex-huissysteem uit <c>instellingen.json</c>.
/// </summary>
/// <remarks>
/// <para>
/// Het veld heet op schijf <c>HuisSysteem</c> (normaal) of, vroeger bij vergissing,
/// <c>HuisSystemeem</c> (dubbele e). Deze lezer leest <b>beide</b> namen
/// (normaal eerst, dan de vergissing), zodat een bestaand <c>instellingen.json</c>
/// na de naamwijziging zonder handmatige migratie herkend wordt.
/// </para>
/// <para>
/// Schrijf <b>nooit</b> zelf; alleen Alrevex schrijft <c>instellingen.json</c>.
/// </para>
/// <para>
/// Bestand ontbreekt, is leeg, of geeft een onbekend token → <c>Sleutel = "placidus"</c>.
/// </para>
/// </remarks>
public static class GlobaalHuisSysteemLezer
{
    /// <summary>
    /// Resultaat van een lees-poging.
    /// </summary>
    /// <param name="Sleutel">CEXF-token voor het huissysteem.</param>
    /// <param name="GevondenInInstellingen">Als <c>true</c>: token uit <c>instellingen.json</c>.</param>
    /// <param name="BeideNamenAanwezig">Als <c>true</c>: zowel <c>"HuisSysteem"</c> als
    /// <c>"HuisSystemeem"</c> aanwezig.</param>
    public readonly record struct Resultaat(
      string Sleutel,
      bool   GevondenInInstellingen,
      bool   BeideNamenAanwezig = false);

    /// <summary>
    /// Leest het globale huissysteem.
    /// </summary>
    /// <param name="instellingenPad">Expliciet pad (<c>null</c> = <see cref="AlrevexDoel.InstellingenPad"/>).</param>
    /// <returns>De sleutel en of die uit het bestand kwam.</returns>
    public static Resultaat Lees(string? instellingenPad = null)
    {
        // With null the default settings location is used; an explicit path lets a caller read any
        // other file.
        var pad = instellingenPad ?? AlrevexDoel.InstellingenPad();
        try
        {
            if (!File.Exists(pad))
            {
                return new Resultaat("placidus", false);
            }

            // Gedeeld lezen: Alrevex kan tegelijk met dit programma
            // opstarten — beide lezen.
            using var stream = File.Open(pad, FileMode.Open, FileAccess.Read, FileShare.Read);
            using var doc    = JsonDocument.Parse(stream);
            var       root   = doc.RootElement;

            // Both names are probed up front, so BeideNamenAanwezig is reported no matter which
            // field finally supplies the value.
            var normaalAanwezig       = ProbeerVeld(root, "HuisSysteem", out var normaalWaarde);
            var historischAanwezig    = ProbeerVeld(root, "HuisSystemeem", out var historischWaarde);
            var beideNamenAanwezig    = normaalAanwezig && historischAanwezig;

            // Eerst "HuisSysteem", anders historisch "HuisSystemeem".
            if (normaalAanwezig && TryVertaal(normaalWaarde, out var normaalSysteem)
                                && normaalSysteem != AlrevexHuisSysteem.Placidus)
            {
                // Reached only when the normal field holds a defined system other than Placidus;
                // that value wins over the historical field.
                return new Resultaat(
                  AlrevexHuisSysteemVertaling.SleutelVoor(normaalSysteem),
                  GevondenInInstellingen: true,
                  beideNamenAanwezig);
            }

            // Consulted when the normal field is missing, unknown or Placidus; HuisSysteem
            // "Placidus" next to a HuisSystemeem naming another defined system yields that other
            // system's key.
            if (historischAanwezig && TryVertaal(historischWaarde, out var historischSysteem))
            {
                return new Resultaat(
                  AlrevexHuisSysteemVertaling.SleutelVoor(historischSysteem),
                  GevondenInInstellingen: true,
                  beideNamenAanwezig);
            }

            // Een normaal veld gelijk aan Placidus mag het historische veld niet maskeren;
            // pas als dat ontbreekt of onbekend is, telt het normale Placidus-veld.
            if (normaalAanwezig && TryVertaal(normaalWaarde, out normaalSysteem)
                                   && normaalSysteem == AlrevexHuisSysteem.Placidus)
            {
                // Placidus from the normal field still counts as found in the settings, unlike the
                // fallback below.
                return new Resultaat(
                  AlrevexHuisSysteemVertaling.SleutelVoor(normaalSysteem),
                  GevondenInInstellingen: true,
                  beideNamenAanwezig);
            }

            return new Resultaat("placidus", false); // ontbrekend/leeg/onbekend -> fallback Placidus
        }
        catch (Exception ex) when (
          ex is IOException or UnauthorizedAccessException or JsonException)
        {
            // A locked, unreadable or malformed file falls back to Placidus like a missing one,
            // with GevondenInInstellingen false; other exception types propagate.
            return new Resultaat("placidus", false);
        }
    }

    /// <summary>
    /// Leest een veld als tekst of als JSON-getal (ruwe tekst).
    /// </summary>
    private static bool ProbeerVeld(
      JsonElement root,
      string veldnaam,
      out string waarde)
    {
        // The out value must be assigned on every path; callers use it only when true is returned.
        waarde = "";

        if (root.ValueKind != JsonValueKind.Object)
        {
            return false;
        }

        // A number keeps its raw text, so 3 becomes "3" and TryVertaal parses it as an enum value;
        // JSON null, booleans and objects count as absent.
        return root.TryGetProperty(veldnaam, out var el) switch
        {
            false => false, // ontbreekt
            _ => el.ValueKind switch
            {
                JsonValueKind.String when el.GetString() is { } s => (waarde = s) != null,
                JsonValueKind.String                              => false,
                JsonValueKind.Number                              => (waarde = el.GetRawText()) != null,
                _                                                 => false,
            },
        };
    }

    /// <summary>Vertaalt een enum-naam of -getal naar een gedefinieerd huissysteem
    /// (ongeldig token = <c>false</c>).</summary>
    private static bool TryVertaal(string waarde, out AlrevexHuisSysteem systeem) =>
        Enum.TryParse(waarde, true, out systeem)
        && Enum.IsDefined(systeem);
}
