/*
 * Writes the people in a source content as UTF-8 delimited text. The file opens with a BOM and a
 * fixed header row of thirteen columns. Schrijf first builds a table of folder names, then for
 * each person takes the column values from Waarden, cleans each one with Veilig and joins them
 * with the chosen separator. Skipped people, the horoscope count and changed fields are gathered
 * as messages and returned. The separator alone decides the key, the display name and the
 * extension.
 */
using System.Globalization;
using System.Text;
using Alrevex.Import.Bron;
using Alrevex.Import.Export;
using Alrevex.Import.Meldingen;

namespace Alrevex.Import.Tekst;

/// <summary>
/// Schrijft personen als UTF-8 met BOM in een gescheiden tekstformaat. Tab-gescheiden (.tsv) is de
/// standaard. Puntkomma- of kommagescheiden (.csv) en een eigen scheidingsteken kunnen ook.
/// Horoscopen komen niet mee; hun aantal wordt gemeld.
/// </summary>
public sealed class TekstSchrijver : IExportFormaat
{

    private const char Aanhalingsteken = '"';

    /// <summary>
    /// The order here must match the yield order in Waarden; if one changes without the other,
    /// every later column shifts.
    /// </summary>
    private static readonly string[] Kolommen =
    [
        "Voornaam", "Tussenvoegsels", "Achternaam", "Datum", "Tijd", "Tijdzone",
        "Plaats", "Land", "Breedtegraad", "Lengtegraad", "Map", "Submap", "Notities",
    ];

    public TekstSchrijver(char scheidingsteken = '\t') => Scheidingsteken = scheidingsteken;

    /// <summary><c>'\t'</c> voor .tsv (Alrevex-standaard), <c>';'</c> of <c>','</c> voor .csv.</summary>
    public char Scheidingsteken { get; }

    /// <summary>
    /// Any separator other than tab counts as csv, so Sleutel and Extensie always give the same
    /// value.
    /// </summary>
    public string Sleutel => Scheidingsteken == '\t' ? "tsv" : "csv";

    public string Naam => Scheidingsteken switch
    {
        '\t' => "Tabgescheiden tekst (.tsv)",
        ';' => "Puntkomma-gescheiden tekst (.csv)",
        ',' => "Kommagescheiden tekst (.csv)",
        _ => $"Gescheiden tekst met '{Scheidingsteken}' (.csv)",
    };

    public string Extensie => Scheidingsteken == '\t' ? "tsv" : "csv";

    public IReadOnlyList<Melding> Schrijf(IBronInhoud inhoud, Stream doel, CancellationToken ct = default)
    {
        ArgumentNullException.ThrowIfNull(inhoud);
        ArgumentNullException.ThrowIfNull(doel);

        var meldingen = new List<Melding>();
        var utf8 = new UTF8Encoding(encoderShouldEmitUTF8Identifier: false);

        // The BOM is written by hand straight into the stream. The writer's own encoding leaves
        // out the identifier, so the BOM appears only once.
        doel.Write(new UTF8Encoding(encoderShouldEmitUTF8Identifier: true).GetPreamble());
        // leaveOpen keeps the caller's stream open when the writer is disposed, and
        // ExportStroom.Grens is passed as the buffer size.
        using var schrijver = new StreamWriter(doel, utf8, ExportStroom.Grens, leaveOpen: true);

        if (inhoud.AantalHoroscopen > 0)
            meldingen.Add(new Melding(MeldingSoort.ExportAfgeleideVervallen, null, inhoud.AantalHoroscopen.ToString(CultureInfo.InvariantCulture)));

        var mapPaden = BouwMapPaden(inhoud);

        // Lines end with a bare '\n', not with Environment.NewLine.
        schrijver.Write(string.Join(Scheidingsteken, Kolommen));
        schrijver.Write('\n');

        foreach (var persoon in inhoud.AllePersonen(BronInhoudExtensies.StandaardPagina))
        {
            ct.ThrowIfCancellationRequested();

            if (persoon.IsLosseUurhoek
                || Uurhoek.FictieveVragensteller.Herkent(persoon, inhoud.HoroscopenVan(persoon.Id)))
            {
                meldingen.Add(new Melding(
                    MeldingSoort.FictieveVragenstellerNietGeexporteerd,
                    Onderwerp: persoon.VolledigeNaam,
                    BronPersoonId: persoon.Id));
                continue;
            }

            // A person with no MapId, or with an id missing from the table, gets empty Map and
            // Submap columns.
            var (map, submap) = persoon.MapId is { } mapId && mapPaden.TryGetValue(mapId, out var paden)
                ? paden
                : (null, null);

            // Select is lazy, and string.Join runs it once, so each changed field adds its message
            // once, in column order.
            var velden = Waarden(persoon, map, submap).Select(w => Veilig(w, persoon, meldingen));
            schrijver.Write(string.Join(Scheidingsteken, velden));
            schrijver.Write('\n');
        }

        schrijver.Flush();
        return meldingen;
    }

    private static IEnumerable<string?> Waarden(BronPersoon persoon, string? map, string? submap)
    {
        var moment = persoon.LokaleGeboorteTijd;

        yield return persoon.Voornaam;
        yield return persoon.Tussenvoegsels;
        yield return persoon.Achternaam;
        yield return moment?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        // The time is left out when it is unknown, and seconds are written only when they are not
        // zero: 14:30:00 gives "14:30" and 14:30:15 gives "14:30:15".
        yield return persoon.TijdOnbekend ? null
            : moment?.ToString(moment.Value.Second == 0 ? "HH:mm" : "HH:mm:ss", CultureInfo.InvariantCulture);
        yield return persoon.Afwijking is { } a ? Afwijking(a) : null;
        yield return persoon.GeboorteStad;
        yield return persoon.GeboorteLand;
        // This gives at most six decimals and drops trailing zeros, so 52.1 gives "52.1" and
        // 4.1234567 gives "4.123457".
        yield return persoon.Breedtegraad?.ToString("0.######", CultureInfo.InvariantCulture);
        yield return persoon.Lengtegraad?.ToString("0.######", CultureInfo.InvariantCulture);
        yield return map;
        yield return submap;
        yield return persoon.Notities;
    }

    /// <summary>Mapnaam en submapnaam per map-id: een map met bekende ouder wordt submap van die ouder.</summary>
    private static Dictionary<int, (string Map, string? Submap)> BouwMapPaden(IBronInhoud inhoud)
    {
        // ToDictionary throws if two maps share an Id.
        var perId = inhoud.Mappen.ToDictionary(m => m.Id);
        var resultaat = new Dictionary<int, (string, string?)>();
        // Only one level is resolved. For A > B > C, C maps to (B, C), not to (A, C).
        foreach (var map in inhoud.Mappen)
            resultaat[map.Id] = map.OuderId is { } ouder && perId.TryGetValue(ouder, out var voorouder)
                ? (voorouder.Naam, map.Naam)
                : (map.Naam, null);
        return resultaat;
    }

    private static string Afwijking(TimeSpan afwijking)
    {
        var teken = afwijking < TimeSpan.Zero ? '-' : '+';
        var absoluut = afwijking.Duration();
        // The sign comes from the original value and the digits from its absolute value. For
        // example, -5:30 gives "-05:30", 5:45:30 gives "+05:45:30" and zero gives "+00:00".
        return absoluut.Seconds > 0
            ? $"{teken}{absoluut.Hours:D2}:{absoluut.Minutes:D2}:{absoluut.Seconds:D2}"
            : $"{teken}{absoluut.Hours:D2}:{absoluut.Minutes:D2}";
    }

    /// <summary>
    /// Een veld mag geen regelafbreking, scheidingsteken of aanhalingsteken bevatten. Die worden elk
    /// een spatie. Een gewijzigde waarde wordt gemeld.
    /// </summary>
    private string Veilig(string? waarde, BronPersoon persoon, List<Melding> meldingen)
    {
        // Null or empty input becomes an empty field and adds no message.
        if (string.IsNullOrEmpty(waarde)) return string.Empty;

        var veilig = waarde
            .Replace("\r\n", " ", StringComparison.Ordinal)
            .Replace('\r', ' ')
            .Replace('\n', ' ')
            .Replace(Scheidingsteken, ' ')
            .Replace(Aanhalingsteken, ' ');

        // A message is added for each changed field, so one person can get several.
        if (!string.Equals(veilig, waarde, StringComparison.Ordinal))
            meldingen.Add(new Melding(MeldingSoort.ExportTekenVervangen, Onderwerp: persoon.VolledigeNaam, BronPersoonId: persoon.Id));

        return veilig;
    }
}
