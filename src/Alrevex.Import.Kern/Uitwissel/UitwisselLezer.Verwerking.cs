/*
 * Converts a parsed .cexf document into source content. Verwerk checks the format, opens a storage
 * (the injected maker or an in-memory one), and builds a Verwerking that takes the receiving
 * practice's settings and the clock time once. It then feeds in header messages, folders and the
 * subject page, in that order, and finishes with Afronden(0). Messages are buffered per stream
 * inside Verwerking and written to the storage on each Spoel; Mappen is one caller. Static sets
 * hold the known keys for each level of the format, and small helpers open the source file, build
 * page JSON bytes and test variant values.
 */
using System.Globalization;
using System.Linq;
using System.Text;
using Alrevex.Import.Bron;
using Alrevex.Import.Doel;
using Alrevex.Import.Meldingen;

namespace Alrevex.Import.Uitwissel;

/// <summary>
/// De .cexf-lezer: zet een gelezen document om in broninhoud, met de mappen, de subjects en hun kaarten, en de
/// meldingen per stroom.
/// </summary>
public sealed partial class UitwisselLezer : IImportBron
{
    /// <summary>De leesfout voor een bestand dat niet geopend kon worden.</summary>
    private static BronLeesFoutException NietLeesbaar(Exception fout) =>
        new(BronLeesFoutSoort.NietLeesbaar, $"Kon het .cexf-bestand niet lezen: {fout.Message}", 0, 0,
            fout.Message, fout);

    /// <summary>
    /// Uses the OpenBestand delegate when it is set and returns a stream; otherwise it opens the
    /// file read-only, shared for reading, with HerkentBufferBytes as buffer size and a
    /// sequential-scan hint. Only IOException and UnauthorizedAccessException become a NietLeesbaar
    /// read error; any other exception propagates unchanged.
    /// </summary>
    private Stream OpenBronbestand(string pad)
    {
        try
        {
            return OpenBestand?.Invoke(pad) ?? new FileStream(pad, FileMode.Open, FileAccess.Read,
                FileShare.Read, HerkentBufferBytes, FileOptions.SequentialScan);
        }
        catch (Exception fout) when (fout is IOException or UnauthorizedAccessException)
        {
            // The original exception is passed to NietLeesbaar, which puts its message both in the
            // text and as a separate argument.
            throw NietLeesbaar(fout);
        }
    }

    /// <summary>
    /// De JSON-notatie van een pagina: <c>{"naam":[…]}</c>, met de elementen komma-gescheiden in de array.
    /// </summary>
    private static byte[] PaginaTekst(string naam, List<byte[]> elementen)
    {
        // The name is inserted without escaping, so it must not need escaping in JSON.
        byte[] romp = Encoding.UTF8.GetBytes("{\"" + naam + "\":[");
        // Size is the prefix, plus 2 for the closing bracket and brace, plus all element bytes,
        // plus one comma between each pair. Math.Max keeps an empty list from subtracting a comma.
        // Example: name "a" gives a 6-byte prefix; elements of 3 and 4 bytes give 6+2+7+1 = 16,
        // and an empty list gives 8 bytes for {"a":[]}.
        byte[] uitvoer = new byte[romp.Length + 2 + elementen.Sum(e => e.Length)
                                                    + Math.Max(0, elementen.Count - 1)];
        romp.CopyTo(uitvoer, 0);
        int stand = romp.Length;
        for (int i = 0; i < elementen.Count; i++)
        {
            // A comma goes before every element except the first, matching the Count - 1 commas
            // counted above.
            if (i > 0)
            {
                uitvoer[stand++] = (byte)',';
            }

            elementen[i].CopyTo(uitvoer, stand);
            stand += elementen[i].Length;
        }

        uitvoer[stand++] = (byte)']';
        // After this write the buffer is exactly full, so stand is not advanced.
        uitvoer[stand] = (byte)'}';
        return uitvoer;
    }

    /// <summary>
    /// Header, folder and subject steps run in this order, and Mappen flushes the buffers before
    /// the subjects start. The storage is disposed when the method leaves, after NaarBronInhoud has
    /// been called.
    /// </summary>
    internal BronInhoud Verwerk(CexfDocument document,
        IReadOnlyList<Melding>? voorafMeldingen = null,
        CexfGroteIds? groteIds = null)
    {
        ArgumentNullException.ThrowIfNull(document);

        // The comparison is ordinal, so "CEXF" or "Cexf" is rejected just like any other value.
        if (!string.Equals(document.Format, "cexf", StringComparison.Ordinal))
        {
            throw new BronLeesFoutException(
                $"Dit is geen .cexf-bestand (format='{document.Format}').");
        }

        using ILeesOpslag opslag = OpslagMaker?.Invoke() ?? new GeheugenOpslag();
        // Without large ids from the caller, CexfGroteIds.Geen is used.
        Verwerking verwerking = new(this, opslag, groteIds ?? CexfGroteIds.Geen);

        // The document version and any earlier messages are turned into header messages; a null
        // list counts as empty.
        verwerking.Kopmeldingen(KopMeldingen(document.Version, voorafMeldingen ?? []));

        // Missing folders or subjects are treated as empty lists, so a document with neither still
        // completes.
        verwerking.Mappen(document.Folders ?? []);

        verwerking.Pagina(document.Subjects ?? []);

        return verwerking.Afronden(0).NaarBronInhoud();
    }

    /// <summary>
    /// De sleutels die een .cexf kent, per niveau.
    /// </summary>
    private static readonly HashSet<string> BekendeWortelSleutels = new(
        ["format", "version", "generatedAt", "generator", "folders", "subjects"], StringComparer.Ordinal);

    /// <summary>
    /// Each set lists the members known for one kind of nested object. Membership is ordinal, so a
    /// key that differs only in case counts as unknown.
    /// </summary>
    private static readonly HashSet<string> BekendeMapLeden = new(
        ["id", "name", "parentId", "protected"], StringComparer.Ordinal);

    private static readonly HashSet<string> BekendeSubjectLeden = new(
        ["id", "kind", "displayName", "sex", "givenName", "namePrefix", "familyName", "folderId",
            "notes", "extensions", "charts"],
        StringComparer.Ordinal);

    private static readonly HashSet<string> BekendeKaartLeden = new(
        ["sequence", "type", "label", "time", "location", "parameters", "notes", "parents",
            "extensions", "modifierExtensions", "zodiacSystem", "ayanamsa", "frame", "source",
            "customAyanamsa", "houseSystem", "lunarNode", "blackMoon"],
        StringComparer.Ordinal);

    private static readonly HashSet<string> BekendeTijdLeden = new(
        ["utc", "timeZone", "localTime", "utcOffset", "standard", "dstOffset", "sourceCalendar", "unknown"],
        StringComparer.Ordinal);

    private static readonly HashSet<string> BekendePlaatsLeden = new(
        ["latitude", "longitude", "altitude", "countryCode", "region", "placeName", "country"],
        StringComparer.Ordinal);

    private static readonly HashSet<string> BekendeBronLeden = new(
        ["rating", "text", "kind"], StringComparer.Ordinal);

    private static readonly HashSet<string> BekendeEigenAyanamsaLeden = new(
        ["model", "epochJdTt", "valueDeg", "rateArcsecPerYear"], StringComparer.Ordinal);

    private static readonly HashSet<string> BekendeNotitieLeden = new(
        ["title", "text", "createdAt", "updatedAt", "format"], StringComparer.Ordinal);

    private static readonly HashSet<string> BekendeVerwijzingLeden = new(
        ["subject", "sequence", "role"], StringComparer.Ordinal);

    /// <summary>
    /// Keys accepted inside a chart's parameters object.
    /// </summary>
    private static readonly HashSet<string> BekendeParameterSleutels = new(
        ["number", "point", "age", "method", "direction", "question", "body", "key", "aspects", "latitude",
            "angles",
            "houses",
            "houseAnchor"],
        StringComparer.Ordinal);

    /// <summary>
    /// De parameterwaarde onder <paramref name="sleutel"/>, of <c>null</c> als die niet telt of ontbreekt.
    /// </summary>
    private static string? OpSleutel(string sleutel, bool telt, ref Kaartstaat kaart) =>
        telt && kaart.Parameters is not null && kaart.Parameters.TryGetValue(sleutel, out string? tekst)
            ? tekst
            : null;

    /// <summary>
    /// Toetst een variant aan zijn register: een waarde buiten het register wordt als onbekend genoteerd, een waarde
    /// die afwijkt van de eigen instelling markeert de kaart als afwijkend.
    /// </summary>
    private static void ToetsVariant(string veld, string? waarde, IReadOnlySet<string> register, string? eigen,
        ref Kaartontleding ontleding)
    {
        // An absent value is neither unknown nor deviating.
        if (waarde is null)
        {
            return;
        }

        // An unknown value is recorded as "field: value" and does not mark the chart as deviating.
        if (!register.Contains(waarde))
        {
            ontleding.Onbekend.Add($"{veld}: {waarde}");
        }
        else if (eigen is null || eigen != waarde)
        {
            // A known value deviates when there is no own setting or it differs. Example: register
            // {A, B} with own setting A marks B as deviating; with no own setting even A deviates.
            ontleding.WijktAf = true;
        }
    }

    /// <summary>
    /// The result is never null here; it pairs the missing-parameter kind with the key.
    /// </summary>
    internal static (MeldingSoort, string)? ParameterOntbreekt(string sleutel) =>
        (MeldingSoort.CexfParameterOntbreekt, sleutel);

    /// <summary>
    /// Mutable holder for what is found about one chart before conversion: rejections, a missing
    /// sequence number, an out-of-range year, member lists, and lists per note and per reference.
    /// </summary>
    private sealed class KaartVoorbewerking
    {
        public CexfKaartAfwijzing? Afwijzing;
        public bool VolgnummerOntbreekt;
        public CexfKaartAfwijzing? TijdAfwijzing;
        public string? JaarBuitenBereik;
        public List<string>? Leden;
        public List<string>? Genegeerd;
        public readonly List<(List<string>? Onbekend, List<string>? Genegeerd)> Notities = new();
        public readonly List<List<string?>> Verwijzingen = [];
        public readonly List<Melding> RefMeldingen = [];
    }

    /// <summary>De instellingen van de ontvangende praktijk, het leesmoment en de tellers van wat niet
    /// bewaard of genegeerd werd.</summary>
    private sealed class Leescontext
    {
        /// <summary>
        /// Settings of the receiving practice, each null when its delegate was not supplied.
        /// </summary>
        public string? HuidigeCompositeHuizen;
        public string? HuidigHuizenSysteem;
        public KnoopInstelling? HuidigeKnopen;
        public string? HuidigeZonneboogHuizen;
        public string? HuidigeGedirigeerdMc;
        /// <summary>
        /// One moment per document, so every record read in one run shares the same time.
        /// </summary>
        public DateTimeOffset Nu;
        /// <summary>
        /// Counters that increase per ignored or unstored item.
        /// </summary>
        public int KnoopVariantGenegeerdAantal;
        public int HuizenSysteemGenegeerdAantal;
        public int SubjectSoortGenegeerdAantal;
        public int SleutelsNietBewaardAantal;
        public int GeslachtGenegeerdAantal;
        public int BronNietBewaardAantal;
        public int DstNietBewaardAantal;
        public int TijdStandaardNietBewaardAantal;
    }

    /// <summary>
    /// A converted person with its chart outputs, accepted subject messages and the sequence
    /// numbers that occurred more than once.
    /// </summary>
    private sealed record SubjectResultaat(
        BronPersoon Persoon,
        List<KaartUitvoer> Kaarten,
        List<Melding> SubjectAccept,
        List<int> DubbeleVolgnummers);

    /// <summary>
    /// The constructor sets every list, so none of the reference or message lists is ever null.
    /// </summary>
    private sealed class KaartUitvoer
    {
        public KaartUitvoer(int volgorde, bool isRadix = false)
        {
            Volgorde = volgorde;
            IsRadix = isRadix;
            Parents = [];
            Bronnen = [];
            Verwijzingen = [];
            VerwijzingRegels = [];
            Accept = [];
            OuderLeden = [];
            Noten = [];
        }

        public int Volgorde { get; }
        public bool IsRadix { get; }
        public BronHoroscoop? Horoscoop { get; set; }
        public IReadOnlyList<CexfChartReference> Parents { get; set; }
        public IReadOnlyList<CexfChartReference> Bronnen { get; set; }
        public bool Gevallen { get; set; }
        public List<Melding> Verwijzingen { get; }
        public List<Melding> VerwijzingRegels { get; }
        public List<Melding> Accept { get; }
        public List<Melding> OuderLeden { get; }
        public List<Melding> Noten { get; }
    }

    private sealed record TransitVervanger(BronHoroscoopSoort Soort, string Aanduiding, CexfChart Kaart, string Label);

    /// <summary>De verwerking van één document: de meldingen per stroom worden gebufferd en bij elke spoeling
    /// naar de opslag geschreven.</summary>
    private sealed partial class Verwerking
    {
        private readonly ILeesOpslag _opslag;
        private readonly CexfGroteIds _groteIds;
        private readonly Leescontext _context;
        /// <summary>
        /// One list per MeldingStroom value, indexed by the cast value, so the enum values must run
        /// from zero without gaps.
        /// </summary>
        private readonly List<Melding>[] _buffers =
            Enum.GetValues<MeldingStroom>().Select(_ => new List<Melding>()).ToArray();
        private List<BronMap> _mappen = [];

        public Verwerking(UitwisselLezer lezer, ILeesOpslag opslag, CexfGroteIds groteIds)
        {
            _opslag = opslag;
            _groteIds = groteIds;
            // The settings are read once per document; later changes do not affect a run already
            // in progress.
            _context = new Leescontext
            {
                HuidigeCompositeHuizen = lezer._huidigeCompositeHuizen?.Invoke(),
                HuidigHuizenSysteem = lezer._huidigHuizenSysteem?.Invoke(),
                HuidigeKnopen = lezer._huidigeKnopen?.Invoke(),
                HuidigeZonneboogHuizen = lezer._huidigeZonneboogHuizen?.Invoke(),
                HuidigeGedirigeerdMc = lezer._huidigeGedirigeerdMc?.Invoke(),
                Nu = lezer._klok.GetUtcNow(),
            };
        }

        /// <summary>
        /// Returns the live list, so callers add to it directly.
        /// </summary>
        public List<Melding> Buffer(MeldingStroom stroom) => _buffers[(int)stroom];

        /// <summary>
        /// Writes the buffers in enum order and skips empty ones, so the storage never gets an
        /// empty batch. Each buffer is cleared after writing so no message is written twice.
        /// </summary>
        public void Spoel()
        {
            foreach (MeldingStroom stroom in Enum.GetValues<MeldingStroom>())
            {
                List<Melding> buffer = _buffers[(int)stroom];
                if (buffer.Count != 0)
                {
                    _opslag.Voeg(stroom, buffer);
                    buffer.Clear();
                }
            }
        }

        public void Kopmeldingen(IEnumerable<Melding> meldingen)
        {
            Buffer(MeldingStroom.Kop).AddRange(meldingen);
        }

        /// <summary>
        /// Only the first folder with a given id is kept. A null Protected counts as false, and the
        /// kept list, after its parent links are repaired, replaces _mappen.
        /// </summary>
        public void Mappen(IReadOnlyList<CexfFolder> folders)
        {
            List<BronMap> mappen = [];
            List<Melding> ledenMeldingen = [];
            HashSet<int> gezien = [];
            List<Melding> mapMeldingen = Buffer(MeldingStroom.Map);

            foreach (CexfFolder map in folders)
            {
                // Example: ids 3, 5, 3 keep the first two, and the second 3 is reported with its
                // name and "3" and then skipped, including its member checks.
                if (!gezien.Add(map.Id))
                {
                    mapMeldingen.Add(new Melding(MeldingSoort.DubbeleMapId, map.Name,
                        map.Id.ToString(CultureInfo.InvariantCulture), null, null));
                    continue;
                }

                MeldOnbekendeLeden(map.OnbekendeLeden, map.Name, null, ledenMeldingen);
                MeldGenegeerdeLeden(map.GenegeerdeLeden, map.Name, null, ledenMeldingen);
                mappen.Add(new BronMap(map.Id, map.Name, map.ParentId, map.Protected ?? false));
            }

            _mappen = HerstelMapOuders(mappen, mapMeldingen);
            // Member messages are collected apart and go to the Stap5c stream, not the folder
            // stream.
            Buffer(MeldingStroom.Stap5c).AddRange(ledenMeldingen);
            // This flush also writes the header messages, which Kopmeldingen only buffered.
            Spoel();
        }
    }
}
