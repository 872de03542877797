using System.Globalization;
using System.Text;
using System.Text.Json;
using Alrevex.Import.Bron;

namespace Alrevex.Import.Uitwissel;

/// <summary>
/// Leest alleen de kop van een .cexf-bestand: de velden van het wortelobject, de aantallen mappen en
/// personen en het grootste record, zonder het hele bestand in het geheugen te houden.
/// </summary>
internal static class CexfKopscan
{
    /// <summary>
    /// Leest de kop van het .cexf-bestand bij <paramref name="pad"/>.
    /// </summary>
    /// <param name="ct">Om het lezen afbreekbaar te maken.</param>
    /// <param name="grootsteRecord">De grootste toegestane lengte van het grootste record; de standaardwaarde is onbeperkt.</param>
    public static CexfKop Scan(string pad, CancellationToken ct = default, long grootsteRecord = long.MaxValue)
    {
        try
        {
            // FileShare.Read lets other readers keep the file open meanwhile. SequentialScan
            // matches the single forward pass over the file.
            using var bron = new FileStream(pad, FileMode.Open, FileAccess.Read, FileShare.Read, 64 * 1024, FileOptions.SequentialScan);
            return Scan(bron, ct: ct, grootsteRecord: grootsteRecord);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            // Only I/O and access errors become NietLeesbaar. The two numeric arguments are the
            // size fields that RecordTeGroot fills in MiB, so they are zero here.
            throw new BronLeesFoutException(BronLeesFoutSoort.NietLeesbaar, "Kon het .cexf-bestand niet lezen: " + ex.Message, 0, 0, ex.Message, ex);
        }
    }

    /// <summary>
    /// Leest de kop uit een stream: de bytes lopen door de voorbewerking, en die stroom loopt door de
    /// json-lezer. Het bestand wordt zo in één pas per stuk gelezen.
    /// </summary>
    /// <param name="bron">De stream met het .cexf-bestand.</param>
    /// <param name="voorbewerktBuffer">Het leesbuffer van de voorbewerking.</param>
    /// <param name="jsonBuffer">Het leesbuffer van de json-lezer.</param>
    /// <param name="ct">Om het lezen afbreekbaar te maken.</param>
    /// <param name="grootsteRecord">De grootste toegestane lengte van het grootste record; de standaardwaarde is onbeperkt.</param>
    public static CexfKop Scan(Stream bron, int voorbewerktBuffer = 64 * 1024, int jsonBuffer = 64 * 1024,
        CancellationToken ct = default, long grootsteRecord = long.MaxValue)
    {
        var kop = new CexfKop();
        Exception? jsonFout = null;
        string? dubbel = null;
        // leaveOpen keeps the caller's stream alive, so the caller still owns it after the scan.
        using (var voorbewerkt = new CexfVoorbewerkteStroom(bron, voorbewerktBuffer, leaveOpen: true))
        {
            var lezer = new JsonStroomLezer(voorbewerkt, jsonBuffer, leaveOpen: true, maxRecord: grootsteRecord);
            var scanner = new Scanner(kop, ct);
            // The reader stops before it knows the real token length, so one byte past the limit
            // is reported as the length.
            try { lezer.Loop(scanner.Token); }
            catch (TokenTeGrootException) { throw RecordTeGroot(grootsteRecord + 1, grootsteRecord); }
            catch (Exception ex) when (ex is JsonException or InvalidOperationException) { jsonFout = ex; }
            // Ook na een fout van de json-lezer wordt het bestand tot het einde gelezen, zodat de
            // voorbewerking alle bytes gezien heeft.
            var buffer = new byte[64 * 1024];
            while (voorbewerkt.Read(buffer) > 0) ct.ThrowIfCancellationRequested();
            // These flags are read only after the drain above, so they cover every byte of the
            // file, not just the part before a JSON error.
            kop.HeeftBom = lezer.HeeftBom;
            kop.Surrogaten = voorbewerkt.Surrogaten;
            dubbel = scanner.EersteDubbeleNaam;
            // De grens voor het grootste record gaat voor alle andere fouten.
            if (kop.GrootsteRecord > grootsteRecord)
                throw RecordTeGroot(kop.GrootsteRecord, grootsteRecord);
            // Invalid UTF-8 is reported ahead of any held JSON error or duplicate name.
            if (voorbewerkt.Utf8Ongeldig)
                throw new BronLeesFoutException("Kon het .cexf-bestand niet lezen: de tekst is geen geldig UTF-8.");
        }
        // Errors are reported in a fixed order: record size, then UTF-8, then JSON, then duplicate
        // name.
        if (jsonFout is not null) throw new BronLeesFoutException("Kon het .cexf-bestand niet lezen: " + jsonFout.Message, jsonFout);
        // The duplicate is wrapped in a JsonException so callers see the same error type as for
        // other JSON faults.
        if (dubbel is not null) { var bericht = DubbelBericht(dubbel); throw new BronLeesFoutException("Kon het .cexf-bestand niet lezen: " + bericht, new JsonException(bericht)); }
        return kop;
    }

    private static BronLeesFoutException RecordTeGroot(long lengte, long grens)
    {
        var mib = BronGrenzen.NaarMibOmhoog(lengte);
        // Integer division truncates the limit, so a limit of 10.5 MiB is shown as 10 MiB.
        var grensMib = grens / BronGrenzen.Mib;
        return new BronLeesFoutException(BronLeesFoutSoort.RecordTeGroot,
            $"Het .cexf-bestand bevat een persoon of map die te groot is om te lezen ({mib} MiB; de grens is {grensMib} MiB per persoon of map).",
            mib, grensMib, null, null);
    }

    /// <summary>
    /// Het bericht voor een dubbele naam, zoals de json-lezer het geeft bij een object waarin die
    /// naam twee keer voorkomt.
    /// </summary>
    private static string DubbelBericht(string naam)
    {
        try
        {
            // Serializing the name yields an escaped JSON string literal, so any name makes a
            // valid document below.
            var sleutel = JsonSerializer.Serialize(naam, CexfJsonContext.Default.String);
            // This parse is meant to throw. The library's own duplicate message is taken from the
            // exception, so it reads as if the reader had found it.
            using var document = JsonDocument.Parse($"{{{sleutel}:0,{sleutel}:0}}", new JsonDocumentOptions { AllowDuplicateProperties = false });
        }
        catch (JsonException ex) { return ex.Message; }
        // Used only if the parse above does not throw.
        return "Duplicate property '" + naam + "' encountered during deserialization.";
    }

    /// <summary>
    /// Of een geheel getal buiten het bereik -2147483648 tot +2147483647 valt, maar nog exact als double
    /// te lezen is (hoogstens 2^53 - 1 in absolute waarde).
    /// </summary>
    internal static bool IsGrootGetal(string tekst)
    {
        // AllowLeadingSign alone rejects spaces, a decimal point and an exponent, so texts like
        // "12.0" or "1e10" fall through to the double path.
        if (!long.TryParse(tekst, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out var g))
        {
            // Een getal dat niet als long te lezen is, telt alleen mee als het een geheel getal is dat
            // exact als double past.
            if (!UitwisselLezer.ProbeerBinary64Geheel(tekst, out var d) || Math.Abs(d) > CexfGroteGetallen.Grens) return false;
            // The cast is exact because |d| is at most CexfGroteGetallen.Grens.
            g = (long)d;
        }
        // For example, 3000000000 gives true, 2147483647 gives false, and anything beyond Grens in
        // either direction gives false.
        return (g < int.MinValue || g > int.MaxValue) && g >= -CexfGroteGetallen.Grens && g <= CexfGroteGetallen.Grens;
    }

    /// <summary>
    /// Het skelet van het wortelobject: de namen in de volgorde van het bestand, met lege arrays en lege
    /// objecten en met strings, getallen en booleans ingekort; "0" als de wortel geen object is.
    /// </summary>
    public static string Skelet(CexfKop kop)
    {
        // A root that is an array or a scalar has no fields, so it is reduced to a single "0".
        if (!kop.WortelIsObject) return "0";
        var skelet = new StringBuilder("{");
        var eerste = true;
        foreach (var (naam, token, waarde) in kop.Wortel)
        {
            if (!eerste) skelet.Append(',');
            eerste = false;
            skelet.Append(JsonSerializer.Serialize(naam, CexfJsonContext.Default.String)).Append(':');
            // A stored waarde is already JSON text (the four metadata fields only). Everything
            // else gets a placeholder, e.g. {"version":2,"folders":[…],"note":"abc"} becomes
            // {"version":2,"folders":[],"note":"x"}.
            skelet.Append(waarde ?? token switch
            {
                JsonTokenType.StartArray => "[]",
                JsonTokenType.StartObject => "{}",
                JsonTokenType.String => "\"x\"",
                JsonTokenType.Number => "0",
                JsonTokenType.True => "true",
                JsonTokenType.False => "false",
                _ => "null",
            });
        }
        return skelet.Append('}').ToString();
    }

    /// <summary>
    /// Verwerkt de tokens van de json-lezer: houdt per diepte bij waar in het bestand het token ligt,
    /// bewaart de velden van het wortelobject, telt de elementen van folders en subjects, meet het
    /// grootste record en zoekt dubbele namen en te grote getallen.
    /// </summary>
    private sealed class Scanner
    {
        private CexfKop _kop;
        private CancellationToken _ct;
        public Scanner(CexfKop kop, CancellationToken ct) { _kop = kop; _ct = ct; }
        /// <summary>De eerste naam die binnen één object twee keer voorkomt, of null.</summary>
        public string? EersteDubbeleNaam { get; private set; }
        private long _tokens;
        private long _recordBegin;
        private readonly List<Plek> _plekken = new();
        /// <summary>
        /// _naamOp[d] is the last property name read at depth d, that is, the name of the value or
        /// container that starts at depth d. _namen[d] and _dubbel[d] belong to the object opened
        /// at depth d.
        /// </summary>
        private readonly List<string?> _naamOp = new();
        private readonly List<HashSet<string>> _namen = new();
        private readonly List<string?> _dubbel = new();
        /// <summary>Zorgt dat de lijsten per diepte tot één niveau onder <paramref name="diepte"/> reiken.</summary>
        private void ZorgVoorDiepte(int diepte)
        {
            // The lists only grow. An entry from an earlier, deeper object stays until it is
            // overwritten or reset in Start.
            while (_plekken.Count <= diepte + 1)
            {
                _plekken.Add(Plek.Overig);
                _naamOp.Add(null);
                _namen.Add(new HashSet<string>());
                _dubbel.Add(null);
            }
        }

        public bool Token(ref Utf8JsonReader r, long offset)
        {
            _tokens++;
            // Checking cancellation only every 4096 tokens keeps the per-token cost low.
            if ((_tokens & 0xFFF) == 0) _ct.ThrowIfCancellationRequested();
            var d = r.CurrentDepth;
            ZorgVoorDiepte(d);
            // A single name, string or number token also counts as a record length, so one huge
            // value is caught even outside folders and subjects.
            if (r.TokenType is JsonTokenType.PropertyName or JsonTokenType.String or JsonTokenType.Number)
                _kop.GrootsteRecord = Math.Max(_kop.GrootsteRecord, r.BytesConsumed - r.TokenStartIndex);
            switch (r.TokenType)
            {
                case JsonTokenType.StartObject:
                case JsonTokenType.StartArray:
                    Start(ref r, d, offset); break;
                case JsonTokenType.EndObject:
                case JsonTokenType.EndArray:
                    Einde(ref r, d, offset); break;
                case JsonTokenType.PropertyName:
                    var naam = r.GetString()!;
                    // A property name at depth d belongs to the object opened at depth d - 1. Only
                    // the first duplicate per object is kept.
                    if (_dubbel[d - 1] is null && !_namen[d - 1].Add(naam)) _dubbel[d - 1] = naam;
                    _naamOp[d] = naam;
                    break;
                default:
                    Waarde(ref r, d); break;
            }
            return true;
        }

        private void Start(ref Utf8JsonReader r, int d, long offset)
        {
            var ouder = d == 0 ? Plek.Overig : _plekken[d - 1];
            var naam = _naamOp[d];
            // Only these exact, case-sensitive paths are recognised. Any other container, and
            // everything inside it, is Overig.
            var plek = d == 0 ? Plek.Wortel : ouder switch
            {
                Plek.Wortel when naam == "folders" && r.TokenType == JsonTokenType.StartArray => Plek.Mappen,
                Plek.Wortel when naam == "subjects" && r.TokenType == JsonTokenType.StartArray => Plek.Subjects,
                Plek.Mappen when r.TokenType == JsonTokenType.StartObject => Plek.Map,
                Plek.Subjects when r.TokenType == JsonTokenType.StartObject => Plek.Subject,
                Plek.Subject when naam == "charts" && r.TokenType == JsonTokenType.StartArray => Plek.Kaarten,
                Plek.Kaarten when r.TokenType == JsonTokenType.StartObject => Plek.Kaart,
                Plek.Kaart when naam == "parents" && r.TokenType == JsonTokenType.StartArray => Plek.Ouders,
                Plek.Ouders when r.TokenType == JsonTokenType.StartObject => Plek.Ouder,
                _ => Plek.Overig,
            };
            if (d == 0) _kop.WortelIsObject = r.TokenType == JsonTokenType.StartObject;
            if (plek == Plek.Mappen) _kop.FoldersBegin = offset;
            if (plek == Plek.Subjects) _kop.SubjectsBegin = offset;
            // Records are the objects or arrays directly inside the root's folders or subjects
            // array.
            var record = d == 2 && ouder is Plek.Mappen or Plek.Subjects;
            if (record) _recordBegin = offset;
            // Container fields of the root are kept with a null value, so Skelet prints them as []
            // or {}.
            if (d == 1 && _plekken[0] == Plek.Wortel && naam is not null)
                _kop.Wortel.Add((naam, r.TokenType, null));
            _plekken[d] = plek;
            // The name set is reused between sibling objects at the same depth, so it is cleared
            // for each new object.
            if (r.TokenType == JsonTokenType.StartObject) { _namen[d].Clear(); _dubbel[d] = null; }
        }

        private void Einde(ref Utf8JsonReader r, int d, long offset)
        {
            if (r.TokenType == JsonTokenType.EndObject)
            {
                var dubbel = _dubbel[d];
                // Duplicates are taken at object end, so an inner object that closes first wins
                // over an earlier duplicate in its parent.
                if (dubbel is not null && EersteDubbeleNaam is null) EersteDubbeleNaam = dubbel;
            }
            if (d == 2 && _plekken[1] is Plek.Mappen or Plek.Subjects)
            {
                // offset points at the closing byte, so both brackets count. A record from offset
                // 100 to a '}' at 149 is 50 bytes.
                _kop.GrootsteRecord = Math.Max(_kop.GrootsteRecord, offset + 1 - _recordBegin);
                TelElement();
            }
        }

        /// <summary>
        /// Verwerkt een losse waarde: op de wortel wordt het veld bewaard, en een getal in een id, parentId,
        /// folderId, subject of sequence wordt op grootte gecontroleerd.
        /// </summary>
        private void Waarde(ref Utf8JsonReader r, int d)
        {
            // Only scalar root fields arrive here. The four metadata fields keep their literal
            // JSON text; other fields keep only their token type.
            if (d == 1 && _plekken[0] == Plek.Wortel && _naamOp[1] is { } naam)
            {
                string? waarde = null;
                if (naam is "format" or "version" or "generator" or "generatedAt")
                    waarde = r.TokenType == JsonTokenType.String
                        ? JsonSerializer.Serialize(r.GetString(), CexfJsonContext.Default.String)
                        : Encoding.UTF8.GetString(r.ValueSpan);
                _kop.Wortel.Add((naam, r.TokenType, waarde));
            }
            // Once a large number is found, the checks stop, so the flag never turns back to
            // false.
            if (d >= 2 && r.TokenType == JsonTokenType.Number && !_kop.HeeftGroteGetallen)
            {
                var ouderVanVeld = _plekken[d - 1];
                var naamVanVeld = _naamOp[d];
                if (ouderVanVeld switch { Plek.Map => naamVanVeld is "id" or "parentId", Plek.Subject => naamVanVeld is "id" or "folderId", Plek.Ouder => naamVanVeld is "subject" or "sequence", Plek.Kaart => naamVanVeld is "sequence", _ => false })
                    _kop.HeeftGroteGetallen = IsGrootGetal(Encoding.UTF8.GetString(r.ValueSpan));
            }
            // Scalar elements have no start or end token, so they are counted here. Containers are
            // counted in Einde.
            if (d == 2 && _plekken[1] is Plek.Mappen or Plek.Subjects) TelElement();
        }

        /// <summary>Telt een element van folders of subjects.</summary>
        private void TelElement()
        {
            // The array at depth 1 decides which count goes up.
            if (_plekken[1] == Plek.Mappen) _kop.AantalMappen++;
            else _kop.AantalSubjects++;
        }
    }

    /// <summary>Waar in het bestand een geopend object of array ligt.</summary>
    private enum Plek : byte { Wortel, Mappen, Map, Subjects, Subject, Kaarten, Kaart, Ouders, Ouder, Overig }
}
