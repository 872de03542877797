/*
 * Reads .cexf exchange documents into typed records and reports per-record problems as Melding
 * warnings instead of failing. A file is recognised by streaming its start through a CexfBegin
 * check, falling back to the extension only when the file cannot be opened. Integer helpers accept
 * whole numbers written as 4.0 or 4E0 so that typed deserialization still succeeds. Header
 * problems throw BronLeesFoutException. Records then pass through LeesRecords, which copies each
 * array element, sanitises it, scans it for forbidden nulls and missing fields, deserializes it
 * and validates it. Helpers for maps and charts decide which fields are required and how
 * normalised values and unknown members are carried onto the results.
 */
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization.Metadata;
using Alrevex.Import.Astroscoop;
using Alrevex.Import.Bron;
using Alrevex.Import.Doel;
using Alrevex.Import.Meldingen;

namespace Alrevex.Import.Uitwissel;

/// <summary>
/// Leest een Alrevex-uitwisselbestand (<c>.cexf</c>) tot <see cref="CexfDocument"/>-records
/// en zet die om in <see cref="BronPersoon"/>- en <see cref="BronHoroscoop"/>-objecten.
/// </summary>
public sealed partial class UitwisselLezer(
    TijdzoneBepaler? tijdzones = null,
    Func<string>? huidigeCompositeHuizen = null,
    Func<string>? huidigHuizenSysteem = null,
    Func<KnoopInstelling>? huidigeKnopen = null,
    Func<string>? huidigeZonneboogHuizen = null,
    Func<string>? huidigeGedirigeerdMc = null,
    TimeProvider? klok = null) : IImportBron
{
    private readonly Func<string>? _huidigeGedirigeerdMc = huidigeGedirigeerdMc;
    private readonly TimeProvider _klok = klok ?? TimeProvider.System;
    private readonly Func<string>? _huidigeZonneboogHuizen = huidigeZonneboogHuizen;
    private readonly Func<KnoopInstelling>? _huidigeKnopen = huidigeKnopen;
    private readonly Func<string>? _huidigeCompositeHuizen = huidigeCompositeHuizen;
    private readonly Func<string>? _huidigHuizenSysteem = huidigHuizenSysteem;
    private readonly TijdzoneBepaler _tijdzones = tijdzones ?? new TijdzoneBepaler();

    /// <summary>
    /// Buffergrootte, in bytes, waarmee <see cref="Herkent(Stream)"/> het begin
    /// van een bestand beoordeelt.
    /// </summary>
    internal const int HerkentBufferBytes = 65536;

    /// <summary>Het grootste aantal ouderverwijzingen in een kaart-record.</summary>
    private const int MaximaalAantalOuders = 2;

    internal const int MinimaalAantalLeeftijdDecimalen = 6;

    /// <inheritdoc />
    public long GrootsteRecord { get; init; } = BronGrenzen.GrootsteRecord;

    /// <inheritdoc />
    public string Sleutel => "cexf";

    /// <inheritdoc />
    public string Naam => "Alrevex (.cexf)";

    /// <inheritdoc />
    public IReadOnlyList<string> Extensies { get; } = ["cexf"];

    /// <inheritdoc />
    public bool Herkent(string pad)
    {
        // A missing path is rejected before any attempt to open it, so content is inspected only
        // for files that exist.
        if (!File.Exists(pad))
        {
            return false;
        }

        // The file can still vanish or be locked after the existence check; both exception types
        // below fall back to the extension instead of propagating.
        try
        {
            using FileStream stream = File.OpenRead(pad);
            // When the file is readable, its content decides: a file named .cexf whose start fails
            // the check returns false.
            return Herkent(stream);
        }
        catch (IOException)
        {
            // Op het moment van de beoordeling al weg of vergrendeld: dan
            // houdt de extensie het.
            return HeeftCexfExtensie(pad);
        }
        catch (UnauthorizedAccessException)
        {
            // Same fallback as for IOException when access is denied.
            return HeeftCexfExtensie(pad);
        }
    }

    /// <remarks>
    /// Een parseerfout is hier géén uitzondering, maar het antwoord
    /// <see langword="false"/>.
    /// </remarks>
    internal static bool Herkent(Stream stream)
    {
        // Tokens are fed to Beoordeel, which sets Herkend once it reaches a verdict; until then
        // Herkend stays null.
        CexfBegin begin = new();
        JsonStroomLezer lezer = new(stream, HerkentBufferBytes, true, long.MaxValue);
        // The three flags are reset explicitly before the loop, so the verdict depends only on
        // this stream's tokens.
        begin.WortelIsObject = false;
        begin.OpFormat = false;
        begin.Herkend = null;
        try
        {
            // Malformed JSON surfaces as JsonException and is answered with false, not rethrown.
            lezer.Loop(begin.Beoordeel);
        }
        catch (JsonException)
        {
            return false;
        }

        // Only an explicit true counts; false and a null (no verdict within the data read) both
        // mean not recognised.
        return begin.Herkend == true;
    }

    /// <summary>Of de extensie van het pad <c>.cexf</c> is.</summary>
    private static bool HeeftCexfExtensie(string pad)
        => string.Equals(Path.GetExtension(pad), ".cexf", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Of het element een JSON-getal is met een gehele waarde die in een
    /// <see langword="int"/> past, ook als het als <c>4.0</c> of <c>4E0</c> is geschreven.
    /// </summary>
    internal static bool ProbeerGeheel(JsonElement element, out int waarde)
    {
        waarde = 0;
        // The raw text is used rather than a typed getter so that 4.0 or 4E0 can reach the double
        // path; a string holding digits, such as "4", fails the ValueKind check.
        return element.ValueKind == JsonValueKind.Number && ProbeerGeheelTekst(element.GetRawText(), out waarde);
    }

    /// <summary>Als <see cref="ProbeerGeheel"/>, op een getal-tekst.</summary>
    internal static bool ProbeerGeheelTekst(string tekst, out int waarde)
    {
        // Fast path for plain integer text such as -17; AllowLeadingSign allows no point or
        // exponent, so 4.0 falls through.
        if (int.TryParse(tekst, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out waarde))
        {
            return true;
        }

        waarde = 0;
        // Example: 4E0 parses as the double 4, which is finite, whole and in range, so waarde
        // becomes 4; 4.5 fails the whole-number test and 3E10 exceeds int.MaxValue, so both return
        // false.
        if (!ProbeerBinary64Geheel(tekst, out double getal)
            || getal < int.MinValue
            || getal > int.MaxValue)
        {
            return false;
        }

        // The cast is exact because the value is whole and inside the int range.
        waarde = (int)getal;
        return true;
    }

    /// <summary>Als <see cref="ProbeerGeheel"/>, maar voor een binary64-waarde (<see cref="double"/>).</summary>
    internal static bool ProbeerBinary64Geheel(string tekst, out double waarde)
    {
        waarde = 0;
        // NumberStyles.Float accepts a sign, a decimal point and an exponent, but no thousands
        // separators; text that overflows to infinity, such as 1E400, is rejected by IsFinite.
        if (!double.TryParse(tekst, NumberStyles.Float, CultureInfo.InvariantCulture, out double resultaat)
            || !double.IsFinite(resultaat)
            || resultaat != Math.Truncate(resultaat))
        {
            return false;
        }

        waarde = resultaat;
        return true;
    }

    /// <summary>
    /// Schrijft een geheel getal dat niet in de gewone <see langword="int"/>-vorm
    /// staat (bijvoorbeeld <c>4.0</c> of <c>4E0</c>) als <see langword="int"/> terug in de knoop.
    /// </summary>
    /// <returns>Of het veld is vervangen.</returns>
    private static bool NormaliseerGeheel(JsonObject knoop, string veld)
    {
        // Only a numeric JsonValue is touched; a missing field, a string or a nested node leaves
        // the object unchanged and returns false.
        if (knoop is not null
            && knoop.TryGetPropertyValue(veld, out JsonNode? knoopWaarde)
            && knoopWaarde is JsonValue waarde
            && waarde.GetValueKind() == JsonValueKind.Number)
        {
            string ruw = waarde.ToJsonString();
            // A number already in plain int form needs no rewrite; false tells the caller that
            // this field did not force a re-parse.
            if (int.TryParse(ruw, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out _))
            {
                return false;
            }

            // Fractional or out-of-range numbers stay as written and are left for deserialization
            // to judge.
            if (!ProbeerGeheelTekst(ruw, out int geheelGetal))
            {
                return false;
            }

            // Replacing the node turns "id": 4.0 into "id": 4, so a typed int property
            // deserializes without error.
            knoop[veld] = geheelGetal;
            return true;
        }

        return false;
    }

    /// <summary>De namen van de leden van de knoop die niet bekend zijn, met het voorvoegsel.</summary>
    private static IEnumerable<string> OnbekendeLedenVan(
        JsonObject knoop,
        HashSet<string> bekend,
        string voorvoegsel = "")
        => knoop.Select(lid => lid.Key)
                .Where(naam => !bekend.Contains(naam))
                .Select(naam => voorvoegsel + naam);

    /// <summary>
    /// The checks run in a fixed order, so the first failure decides the message: object root,
    /// string format, integer version of at least 1, subjects array, then folders as an array if
    /// present.
    /// </summary>
    private static (CexfDocument Document, List<Melding> Meldingen) LeesKopDocument(JsonElement wortel)
    {
        if (wortel.ValueKind != JsonValueKind.Object)
        {
            throw new BronLeesFoutException("Dit is geen .cexf-bestand: de wortel van het document is geen object.");
        }

        List<Melding> meldingen = [];

        if (!wortel.TryGetProperty("format", out JsonElement formatEl) || formatEl.ValueKind != JsonValueKind.String)
        {
            throw new BronLeesFoutException("Dit is geen .cexf-bestand: ‘format’ ontbreekt of is geen tekst.");
        }

        // The null-forgiving operator holds because ValueKind was checked to be String.
        string format = formatEl.GetString()!;

        // ProbeerVersie also accepts 1.0 or 1E0; a non-number, a fraction, or a value of 0 or
        // below throws.
        if (!wortel.TryGetProperty("version", out JsonElement versieEl)
            || !ProbeerVersie(versieEl, out long versie)
            || versie < 1)
        {
            throw new BronLeesFoutException(
                "Kon het .cexf-bestand niet lezen: ‘version’ ontbreekt of is geen geheel getal vanaf 1.");
        }

        if (!wortel.TryGetProperty("subjects", out JsonElement subjectsEl)
            || subjectsEl.ValueKind != JsonValueKind.Array)
        {
            throw new BronLeesFoutException("Kon het .cexf-bestand niet lezen: ‘subjects’ ontbreekt of is geen lijst.");
        }

        // folders is optional, unlike subjects; only a present non-array value is fatal.
        if (wortel.TryGetProperty("folders", out JsonElement foldersEl)
            && foldersEl.ValueKind != JsonValueKind.Array)
        {
            throw new BronLeesFoutException("Kon het .cexf-bestand niet lezen: ‘folders’ is geen lijst.");
        }

        // version is at least 1 here, so this block runs only for version 1; for higher versions,
        // unknown root keys are not reported.
        if (versie <= 1)
        {
            List<string> onbekend = wortel.EnumerateObject()
                .Select(e => e.Name)
                .Where(naam => !BekendeWortelSleutels.Contains(naam))
                .ToList();
            // generator is a known key, but it is still listed when it is not a string or when
            // IsLeegMaarAanwezig holds for its text.
            if (wortel.TryGetProperty("generator", out JsonElement generatorEl)
                && (generatorEl.ValueKind != JsonValueKind.String || IsLeegMaarAanwezig(generatorEl.GetString())))
            {
                onbekend.Add("generator");
            }

            // generatedAt is listed unless it is a string that passes both CexfTijdHelper checks.
            if (wortel.TryGetProperty("generatedAt", out JsonElement atEl)
                && (atEl.ValueKind != JsonValueKind.String
                    || !CexfTijdHelper.VolgtMomentPatroon(atEl.GetString())
                    || !CexfTijdHelper.IsGeldigeKalenderTijd(atEl.GetString())))
            {
                onbekend.Add("generatedAt");
            }

            // All offending keys go into one warning, joined with commas, for example "extra,
            // generator".
            if (onbekend.Count > 0)
            {
                meldingen.Add(new Melding(
                    MeldingSoort.CexfWortelSleutelOnbekend,
                    Detail: string.Join(", ", onbekend)));
            }
        }

        // Only format and version are filled; the other four parts of the document are null.
        return (new CexfDocument(format, versie, null, null, null, null), meldingen);
    }

    /// <summary>
    /// De waarde van <c>version</c> als geheel getal. Een geheel binary64-getal
    /// buiten het bereik van <see cref="long"/> wordt tot dat bereik begrensd.
    /// </summary>
    private static bool ProbeerVersie(JsonElement element, out long versie)
    {
        versie = 0;
        if (element.ValueKind != JsonValueKind.Number)
        {
            return false;
        }

        string ruw = element.GetRawText();
        // Integer text inside the long range is taken as is.
        if (long.TryParse(ruw, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out versie))
        {
            return true;
        }

        // Otherwise, a whole double such as 2.0 or 1E30 is still accepted.
        if (!ProbeerBinary64Geheel(ruw, out double getal))
        {
            return false;
        }

        // Clamps to the long range: 1E30 becomes long.MaxValue and -1E30 becomes long.MinValue.
        // The >= test is needed because long.MaxValue converts to the double 2^63, which does not
        // itself fit in a long. A clamped negative value later fails the version check.
        versie = getal >= long.MaxValue
            ? long.MaxValue
            : getal <= long.MinValue ? long.MinValue : (long)getal;
        return true;
    }

    /// <summary>
    /// Each array element passes through the same pipeline: object check, private JsonObject copy,
    /// replacement test, sanitising, null scan, required-field check, preprocessing,
    /// deserialization, validation and optional post-step. A failure at any stage adds a warning
    /// for that element and moves on, so one bad record never stops the rest.
    /// </summary>
    private static List<T> LeesRecords<T>(
        JsonElement wortel,
        string naam,
        JsonTypeInfo<T> typeInfo,
        List<Melding> meldingen,
        List<Melding> uitgesteld,
        string[] verplicht,
        Func<T, string?> controleer,
        Func<JsonElement, JsonObject, string, List<Melding>, CexfSanering?, (JsonElement Element, Func<T, T>? Voorbewerk)>
            voorbewerken,
        Func<JsonObject, CexfSanering> saneer,
        int beginIndex = 0,
        Action? telOntleding = null,
        Func<JsonObject, bool>? vervang = null)
        where T : class
    {
        List<T> records = [];
        // A missing or non-array list yields an empty result and no warning.
        if (!wortel.TryGetProperty(naam, out JsonElement lijst) || lijst.ValueKind != JsonValueKind.Array)
        {
            return records;
        }

        // beginIndex shifts the numbering; with beginIndex 3, the first element's path is
        // subjects[3].
        int index = beginIndex;
        foreach (JsonElement element in lijst.EnumerateArray())
        {
            // The index advances before any check, so paths stay aligned with array positions even
            // when elements are skipped.
            string pad = $"{naam}[{index++}]";
            try
            {
                if (element.ValueKind != JsonValueKind.Object)
                {
                    meldingen.Add(new Melding(MeldingSoort.CexfRecordOnleesbaar, Onderwerp: pad, Detail: "geen object"));
                    continue;
                }

                JsonElement origineel = element;

                // De knoop is altijd een eigen kopie van het record.
                JsonObject knoop = JsonNode.Parse(element.GetRawText())!.AsObject();
                // The optional counter runs once for each object that is parsed into a node.
                telOntleding?.Invoke();

                // The replacement decision is taken before saneer sees the object.
                bool wordtVervangen = vervang?.Invoke(knoop) == true;

                CexfSanering sanering = saneer(knoop);

                // When either step changed the object, origineel is rebuilt from it, so the checks
                // below see the changed record. Clone is needed because the temporary JsonDocument
                // is disposed when this block ends.
                if (wordtVervangen || sanering.Gewijzigd)
                {
                    using JsonDocument opgeschoond = JsonDocument.Parse(knoop.ToJsonString());
                    origineel = opgeschoond.RootElement.Clone();
                }

                // The null scan runs on the possibly cleaned version, so nulls removed by
                // sanitising are not reported.
                string? nullLid = ZoekOngeldigeNull(origineel, pad, naam);
                if (nullLid is not null)
                {
                    meldingen.Add(new Melding(MeldingSoort.CexfRecordOnleesbaar, Onderwerp: pad, Detail: $"{nullLid} is null"));
                    continue;
                }

                // Ontbreekt een verplicht veld, dan eerst ontleden, zodat een
                // typefout voorgaat; de melding over het veld komt uitgesteld.
                string? ontbrekend = verplicht.FirstOrDefault(veld => !origineel.TryGetProperty(veld, out _));
                // Preprocessing here gets a throwaway list, so its warnings are dropped. A type
                // error throws into the catch below, and then the missing-field warning is never
                // queued.
                if (ontbrekend is not null)
                {
                    _ = JsonSerializer.Deserialize(
                        voorbewerken(origineel, knoop, pad, [], sanering).Element,
                        typeInfo);
                    // The missing-field warning goes to uitgesteld rather than meldingen, so the
                    // caller decides when it is added.
                    uitgesteld.Add(new Melding(MeldingSoort.CexfRecordOnleesbaar, Onderwerp: pad, Detail: $"‘{ontbrekend}’ ontbreekt"));
                    continue;
                }

                (JsonElement voorbewerkt, Func<T, T>? voorbewerk) = voorbewerken(origineel, knoop, pad, meldingen, sanering);
                T? record = JsonSerializer.Deserialize(voorbewerkt, typeInfo);
                if (record is null)
                {
                    meldingen.Add(new Melding(MeldingSoort.CexfRecordOnleesbaar, Onderwerp: pad, Detail: "null"));
                    continue;
                }

                // controleer returns a rejection text, or null to accept the record.
                string? afwijzing = controleer(record);
                if (afwijzing is not null)
                {
                    meldingen.Add(new Melding(MeldingSoort.CexfRecordOnleesbaar, Onderwerp: pad, Detail: afwijzing));
                    continue;
                }

                // The post-step runs only after validation, on the deserialized record.
                records.Add(voorbewerk is null ? record : voorbewerk(record));
            }
            catch (JsonException fout)
            {
                // fout.Path points to the failing JSON location, for example $.charts[0].time; the
                // message is used when no path is known.
                meldingen.Add(new Melding(
                    MeldingSoort.CexfRecordOnleesbaar,
                    Onderwerp: pad,
                    Detail: fout.Path ?? fout.Message));
            }
        }

        return records;
    }

    /// <summary>
    /// Zoekt in het record het pad van de eerste <see langword="null"/> bij een
    /// bekend lid. Alleen map.<c>parentId</c> en subject.<c>folderId</c> mogen op
    /// het hoogste niveau <see langword="null"/> zijn.
    /// </summary>
    private static string? ZoekOngeldigeNull(
        JsonElement element,
        string pad,
        string lijst,
        int peil = 0,
        string? soort = null)
    {
        // Without an explicit sort, the list name decides: folders means map, anything else means
        // subject.
        soort ??= lijst == "folders" ? "map" : "subject";
        // A null set marks an open sort, in which every member is searched.
        HashSet<string>? bekend = BekendeLeden(soort);
        switch (element.ValueKind)
        {
            case JsonValueKind.Object:
                foreach (JsonProperty lid in element.EnumerateObject())
                {
                    string padLid = $"{pad}.{lid.Name}";
                    // Onbekende leden worden niet doorzocht.
                    if (bekend is not null && !bekend.Contains(lid.Name))
                    {
                        continue;
                    }

                    if (lid.Value.ValueKind == JsonValueKind.Null)
                    {
                        // parentId in folders and folderId in subjects may be null only at level
                        // 0, the record itself.
                        bool optioneel = peil == 0
                            && ((lijst == "folders" && lid.Name == "parentId")
                                || (lijst == "subjects" && lid.Name == "folderId"));
                        if (optioneel)
                        {
                            continue;
                        }

                        return padLid;
                    }

                    // Binnen extensies telt alleen een null op het eerste niveau.
                    if (lid.Name is "extensions" or "modifierExtensions" && lid.Value.ValueKind == JsonValueKind.Object)
                    {
                        // Only direct children of an extension object are checked; nulls deeper
                        // inside an extension value are not sought.
                        foreach (JsonProperty subLid in lid.Value.EnumerateObject())
                        {
                            if (subLid.Value.ValueKind == JsonValueKind.Null)
                            {
                                return $"{padLid}.{subLid.Name}";
                            }
                        }

                        continue;
                    }

                    // The child's sort comes from KindRecord. Example in subjects[0]: folderId
                    // null is allowed; charts maps to kaart; the array keeps that sort, and a null
                    // time in its first item returns subjects[0].charts[0].time.
                    string? gevonden = ZoekOngeldigeNull(
                        lid.Value,
                        padLid,
                        lijst,
                        peil + 1,
                        KindRecord(soort, lid.Name));
                    if (gevonden is not null)
                    {
                        return gevonden;
                    }
                }
                return null;
            case JsonValueKind.Array:
                int index = 0;
                foreach (JsonElement item in element.EnumerateArray())
                {
                    string padItem = $"{pad}[{index++}]";
                    // A null array item is invalid whatever the sort.
                    if (item.ValueKind == JsonValueKind.Null)
                    {
                        return padItem;
                    }

                    string? gevonden = ZoekOngeldigeNull(item, padItem, lijst, peil + 1, soort);
                    if (gevonden is not null)
                    {
                        return gevonden;
                    }
                }
                return null;
            // Scalars contain nothing to search.
            default:
                return null;
        }
    }

    /// <summary>
    /// Of <c>subject</c>, <c>sequence</c> of <c>role</c> van de verwijzing een
    /// waarde van het verkeerde type heeft.
    /// </summary>
    private static bool HeeftLidVanVerkeerdType(JsonObject verwijzing)
    {
        // subject and sequence must each be a JsonValue readable as an int; an object, an array, a
        // string or a fraction counts as the wrong type.
        foreach (string naam in new[] { "subject", "sequence" })
        {
            JsonNode? knoop = verwijzing[naam];
            if (knoop is not null && (knoop is not JsonValue waarde || !waarde.TryGetValue<int>(out _)))
            {
                return true;
            }
        }

        // The indexer returns null both for a missing role and for a JSON null, so both pass; any
        // other value must be a string.
        JsonNode? rol = verwijzing["role"];
        return rol is not null && (rol is not JsonValue rolWaarde || rolWaarde.GetValueKind() != JsonValueKind.String);
    }

    /// <summary>De bekende leden van een recordsoort, of <see langword="null"/> voor een open soort.</summary>
    private static HashSet<string>? BekendeLeden(string soort) => soort switch
    {
        "map" => BekendeMapLeden,
        "subject" => BekendeSubjectLeden,
        "kaart" => BekendeKaartLeden,
        "tijd" => BekendeTijdLeden,
        "plaats" => BekendePlaatsLeden,
        "bron" => BekendeBronLeden,
        "eigenAyanamsa" => BekendeEigenAyanamsaLeden,
        "notitie" => BekendeNotitieLeden,
        "verwijzing" => BekendeVerwijzingLeden,
        _ => null
    };

    /// <summary>De recordsoort van een kindlid.</summary>
    private static string KindRecord(string soort, string lid) => (soort, lid) switch
    {
        ("subject", "charts") => "kaart",
        ("kaart", "time") => "tijd",
        ("kaart", "location") => "plaats",
        ("kaart", "source") => "bron",
        ("kaart", "customAyanamsa") => "eigenAyanamsa",
        ("kaart", "notes") => "notitie",
        ("kaart", "parents") => "verwijzing",
        _ => "open"
    };

    /// <summary>
    /// Of het moment mag ontbreken: bij een afgeleide kaart van een samengesteld
    /// of onbekend <paramref name="type"/>.
    /// </summary>
    private static bool MomentOptioneel(bool afgeleid, string? type)
        => afgeleid && type is not null && (type is "composite" or "synastry" or "group-composite"
            || !CexfChartType.Alle.Contains(type));

    /// <summary>Als <see cref="MomentOptioneel"/>, en ook voor een afgeleide <c>life-event</c>-kaart.</summary>
    private static bool PlaatsOptioneel(bool afgeleid, string? type)
        => MomentOptioneel(afgeleid, type) || (afgeleid && type == "life-event");

    /// <summary>
    /// Het eerste verplichte veld (met pad) dat in het kaart-record ontbreekt,
    /// of <see langword="null"/>.
    /// </summary>
    private static string? OntbrekendKaartVeld(JsonElement kaart)
    {
        // A chart counts as derived only when sequence is a whole number other than 0; 2.0 is
        // derived, while a missing, non-numeric or 0 value is not.
        bool afgeleid = kaart.TryGetProperty("sequence", out JsonElement volgnummer)
                        && ProbeerGeheel(volgnummer, out int waarde)
                        && waarde != 0;
        // A non-string type is treated as absent, which keeps the optional-field rules switched
        // off.
        string? type = kaart.TryGetProperty("type", out JsonElement typeEl)
                       && typeEl.ValueKind == JsonValueKind.String
            ? typeEl.GetString()
            : null;
        bool momentOptioneel = MomentOptioneel(afgeleid, type);
        bool plaatsOptioneel = PlaatsOptioneel(afgeleid, type);

        // The array order decides which missing field is reported first.
        foreach (string veld in new[] { "sequence", "type", "time", "location" })
        {
            if (veld == "type" && !afgeleid)
            {
                continue;
            }

            // Example: a derived composite chart may lack both time and location; a derived
            // life-event chart may lack location but still needs time; a chart with sequence 0
            // needs sequence, time and location but not type.
            if ((veld == "time" && momentOptioneel)
                || (veld == "location" && plaatsOptioneel)
                || kaart.TryGetProperty(veld, out _))
            {
                continue;
            }

            return veld;
        }

        // Sub-fields are checked only when time is an object; a time of any other kind is left for
        // deserialization to reject.
        if (kaart.TryGetProperty("time", out JsonElement tijd)
            && tijd.ValueKind == JsonValueKind.Object)
        {
            foreach (string veld in new[] { "utc", "localTime", "utcOffset" })
            {
                if (!tijd.TryGetProperty(veld, out _))
                {
                    return $"time.{veld}";
                }
            }
        }

        // location's sub-fields are checked only after every time sub-field is present.
        if (kaart.TryGetProperty("location", out JsonElement plaats)
            && plaats.ValueKind == JsonValueKind.Object)
        {
            foreach (string veld in new[] { "latitude", "longitude" })
            {
                if (!plaats.TryGetProperty(veld, out _))
                {
                    return $"location.{veld}";
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Het gehele jaar aan het begin van een ISO 8601-datum (<c>jjjj-mm-dd</c>),
    /// of <see langword="null"/> als de tekst anders begint. Het jaar kan negatief zijn:
    /// <c>-0003</c> is het getal <c>-3</c>.
    /// </summary>
    internal static int? ProbeerJaar(string? tekst)
    {
        if (tekst is null)
        {
            return null;
        }

        // A leading minus marks a negative year, so parsing starts one character later.
        bool negatief = tekst.StartsWith('-');
        int begin = negatief ? 1 : 0;
        // Four characters and then a dash are required: in 2024-05-01 the dash is at position 4,
        // while 20245-01-01 fails.
        if (tekst.Length < begin + 5 || tekst[begin + 4] != '-')
        {
            return null;
        }

        // IsAsciiDigit rejects non-ASCII digits that char.IsDigit would accept, so the parse below
        // cannot fail.
        if (!tekst[begin..(begin + 4)].All(char.IsAsciiDigit))
        {
            return null;
        }

        int jaar = int.Parse(tekst.AsSpan(begin, 4), NumberStyles.None, CultureInfo.InvariantCulture);
        // -0003-01-01 gives -3, 0000-01-01 gives 0, and -0000 gives null because a negative zero
        // year is refused.
        return negatief
            ? (jaar == 0 ? null : -jaar)
            : jaar;
    }

    /// <summary>Past de uitgestelde uitkomst van een kaart-voorbewerking toe op de gelezen kaart.</summary>
    private static CexfChart PasKaartVoorbewerkingToe(CexfChart kaart, KaartVoorbewerking voor)
    {
        IReadOnlyList<CexfNote>? notities = kaart.Notes;
        // Notes are replaced only when the counts match, so index j pairs each note with its own
        // entry; null notes stay null.
        if (notities?.Count == voor.Notities.Count)
        {
            notities = notities
                .Select((notitie, j) => notitie is null
                    ? notitie
                    : notitie with
                    {
                        OnbekendeLeden = voor.Notities[j].Onbekend,
                        GenegeerdeLeden = voor.Notities[j].Genegeerd
                    })
                .ToList();
        }

        IReadOnlyList<CexfChartReference>? ouders = kaart.Parents;
        // Parents follow the same rule as the notes.
        if (ouders?.Count == voor.Verwijzingen.Count)
        {
            ouders = ouders
                .Select((ouder, j) => ouder is null
                    ? ouder
                    : ouder with { OnbekendeLeden = voor.Verwijzingen[j] })
                .ToList();
        }

        // Every other field is overwritten from the preprocessing result; an empty RefMeldingen
        // list is stored as null.
        return kaart with
        {
            Afwijzing = voor.Afwijzing,
            VolgnummerOntbreekt = voor.VolgnummerOntbreekt,
            TijdAfwijzing = voor.TijdAfwijzing,
            JaarBuitenBereik = voor.JaarBuitenBereik,
            OnbekendeLeden = voor.Leden,
            GenegeerdeLeden = voor.Genegeerd,
            ReferentieMeldingen = voor.RefMeldingen.Count > 0 ? voor.RefMeldingen : null,
            Notes = notities,
            Parents = ouders
        };
    }

    /// <summary>
    /// Bereidt een map-record voor op het ontleden: normaliseert de gehele velden
    /// en geeft zo nodig terug hoe de onbekende en genegeerde leden worden vastgelegd.
    /// </summary>
    private static (JsonElement Element, Func<CexfFolder, CexfFolder>? Voorbewerk) VoorbewerkMap(
        JsonElement map,
        JsonObject knoop,
        bool bekendeVersie,
        CexfSanering? sanering)
    {
        // The non-short-circuit | normalises parentId even when id was already rewritten.
        bool normaliseer = NormaliseerGeheel(knoop, "id") | NormaliseerGeheel(knoop, "parentId");

        // Unknown members are collected only for a known version.
        List<string> leden = bekendeVersie
            ? OnbekendeLedenVan(knoop, BekendeMapLeden, string.Empty).ToList()
            : [];
        // The sanitiser's own list is kept only when it is not empty.
        List<string>? genegeerd = sanering?.Eigen is { Count: > 0 } eigen ? eigen : null;

        // When nothing changed and nothing needs recording, the original element is returned with
        // no post-step, which avoids a re-parse.
        if (!normaliseer && leden.Count == 0 && genegeerd is null)
        {
            return (map, null);
        }

        using JsonDocument normalisatie = JsonDocument.Parse(knoop.ToJsonString());
        // Clone keeps the element valid after the document is disposed. Example: {"id": 1.0} with
        // no unknown members returns an element with id 1 and a null post-step.
        return (
            normalisatie.RootElement.Clone(),
            leden.Count == 0 && genegeerd is null
                ? null
                : record => record with
                {
                    OnbekendeLeden = leden.Count == 0 ? null : leden,
                    GenegeerdeLeden = genegeerd
                });
    }
}
