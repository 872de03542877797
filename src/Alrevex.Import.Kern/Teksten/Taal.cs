using System.Runtime.InteropServices;

namespace Alrevex.Import.Teksten;

/// <summary>
/// De standaardtaal van de applicatie. Zonder bewaarde keuze kiest hij de
/// voorkeurstaal van het besturingssysteem; is die taal er niet, dan wordt er
/// Engels gekozen.
/// </summary>
public static partial class Taal
{
    /// <summary>
    /// Static initializers run in textual order, so this array must stay above Huidig, whose
    /// initializer reads it through KiesVoorOs. Engels needs an entry whose TaalCode is "en",
    /// because First throws without one.
    /// </summary>
    private static readonly IImportTeksten[] Beschikbaar = { new TekstenNl(), new TekstenEn(), new TekstenDe(), new TekstenFr() };

    // Standaard de voorkeurstaal van het besturingssysteem.
    public static IImportTeksten Huidig { get; private set; } = KiesVoorOs();

    public static IReadOnlyList<IImportTeksten> Talen => Beschikbaar;

    // De grootste tekstlengte die de locale-API voorziet, inclusief het eindnul.
    private const int LocaleNaamMaximum = 85; // LOCALE_NAME_MAX_LENGTH

    /// <summary>Zet de taal waarin alle meldingen, labels en andere tekst verschijnen.</summary>
    public static void Kies(IImportTeksten taal) => Huidig = taal;

    /// <summary>De zekere terugval: het Engels.</summary>
    private static IImportTeksten Engels =>
        Beschikbaar.First(t => t.TaalCode == "en");

    /// <summary>
    /// De taal van het besturingssysteem, of het Engels als die taal niet geleverd
    /// wordt.
    /// </summary>
    private static IImportTeksten KiesVoorOs()
    {
        var code = OsTaalCode();
        // The comparison is ordinal, so every TaalCode must be lowercase like the code from
        // OsTaalCode. An empty code matches nothing and yields English.
        return Beschikbaar.FirstOrDefault(t => t.TaalCode == code) ?? Engels;
    }

    /// <summary>
    /// De tweeletterige taalcode van het besturingssysteem. Leeg als die niet te
    /// bepalen is.
    /// </summary>
    // Windows bevraagt het systeem, macOS de voorkeurstaal, Linux en BSD de
    // omgeving.
    private static string OsTaalCode()
    {
        if (OperatingSystem.IsWindows())
            return WindowsTaalCode();
        // macOS also takes this path. Its own preferred language is read there before the
        // environment.
        return PosixTaalCode();
    }

    /// <summary>
    /// De standaardtaal van de gebruiker, via de Windows-locale-API, zonder
    /// tussenkomst van .NET-cultuurdata.
    /// </summary>
    private static string WindowsTaalCode()
    {
        try
        {
            Span<char> buffer = stackalloc char[LocaleNaamMaximum];
            int lengte = GetUserDefaultLocaleName(buffer, buffer.Length);

            // Lengte is het aantal geschreven tekens, inclusief eindnul; 0 betekent
            // mislukking, en dan rest niets te ontleden.
            if (lengte <= 1)
                return string.Empty;

            // Example: "nl-NL" plus its terminating zero gives lengte 6, and slicing 5 characters
            // yields "nl-NL".
            var naam = buffer.Slice(0, lengte - 1).ToString(); // zonder eindnul

            // Een regiocode volgt ("nl-NL"): alleen de taalcode telt, en in kleine letters.
            var streep = naam.IndexOf('-');
            // streep > 0 means a name that starts with '-' is kept whole.
            var code = streep > 0 ? naam[..streep] : naam;
            return code.ToLowerInvariant();
        }
        catch (EntryPointNotFoundException)
        {
            // De export ontbreekt (of de bibliotheek zelf): geen taalcode.
            return string.Empty;
        }
        catch (DllNotFoundException)
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// cchLocaleName counts characters, not bytes, which is why buffer.Length of the char span is
    /// passed.
    /// </summary>
    [LibraryImport("kernel32.dll", EntryPoint = "GetUserDefaultLocaleName", StringMarshalling = StringMarshalling.Utf16, SetLastError = true)]
    private static partial int GetUserDefaultLocaleName(
        Span<char> lpLocaleName, int cchLocaleName);

    // De voorkeurstaal van het besturingssysteem: op macOS de eigen voorkeurstaal,
    // anders de taalvariabelen uit de omgeving (LC_ALL > LC_MESSAGES > LANG).
    private static string PosixTaalCode() =>
        KiesPosixTaalcode(voorkeurstaal: () => OperatingSystem.IsMacOS()
                                 ? MacOSVoorkeurstaal.LeesEerste()
                                 : null,
            omgeving: Environment.GetEnvironmentVariable);

    /// <summary>
    /// De taalcode die de rangschikking van <see cref="PosixTaalCode"/> kiest uit
    /// een voorkeurstaal en een omgeving:
    /// 0. de voorkeurstaal van het besturingssysteem (hier macOS, elders leeg);
    /// 1. LC_ALL, 2. LC_MESSAGES, 3. LANG uit de omgeving, in die rangschikking.
    /// </summary>
    internal static string KiesPosixTaalcode(Func<string?> voorkeurstaal, Func<string, string?> omgeving)
    {
        // The two try blocks are separate, so a preference read that throws still lets the
        // environment be consulted.
        try
        {
            // 0. de voorkeurstaal van het besturingssysteem, waar die zich aanbiedt.
            var voorkeur = NormaliseerVoorkeurstaal(voorkeurstaal());
            if (voorkeur.Length > 0)
                return voorkeur;
        }
        catch { /* een mislukte lezing is geen voorkeurstaal: dan de omgeving */ }

        try
        {
            // 1./2./3. de taalvariabelen, de eerste die een taal draagt.
            foreach (var naam in (string[])["LC_ALL", "LC_MESSAGES", "LANG"])
            {
                // A variable that is unset, empty, "C" or "POSIX" yields empty, and the next one
                // is tried. LC_ALL="C" with LANG="nl_NL.UTF-8" gives "nl".
                var code = OntleedPosixTaalcode(omgeving(naam));
                if (code.Length > 0)
                    return code;
            }
        }
        catch { /* Een omgeving die niet te lezen valt: geen taalcode */ }

        return string.Empty;
    }

    /// <summary>
    /// Maakt van een voorkeurstaal-waarde een taalcode: "nl-NL" wordt "nl", "en_US"
    /// wordt "en". Een lege of niet-ontleedbare waarde wordt leeg, de aanroepkant
    /// valt dan terug op de omgeving.
    /// </summary>
    internal static string NormaliseerVoorkeurstaal(string? waarde)
    {
        if (string.IsNullOrEmpty(waarde))
            return string.Empty;
        // Een regiocode volgt na een streepje: voor de ontleding gewoon afgeknot.
        var streep = waarde.IndexOf('-');
        // The dash cut runs first, then OntleedPosixTaalcode cuts at '_' or '.'. "en-US" and
        // "en_US" both give "en". A leading dash leaves an empty prefix and so an empty result.
        return OntleedPosixTaalcode(streep >= 0 ? waarde[..streep] : waarde);
    }

    /// <summary>
    /// De taalcode uit een POSIX-taalvariabele (LANG, LC_ALL, LC_MESSAGES):
    /// <c>nl_NL.UTF-8</c> bijvoorbeeld is de Nederlandse taal (<c>nl</c>) met regio
    /// en tekenset. De taalcode is alles vóór het eerste <c>_</c> of <c>.</c>, in
    /// kleine letters. "C" en "POSIX" zijn neutraal en leveren geen taalcode.
    /// </summary>
    internal static string OntleedPosixTaalcode(string? waarde)
    {
        if (string.IsNullOrEmpty(waarde))
            return string.Empty;

        var tot = waarde.IndexOfAny(['_', '.']);
        var code = tot >= 0 ? waarde[..tot] : waarde;

        // The comparison is ordinal and case-sensitive, so only uppercase "C" and "POSIX" are
        // neutral. "C.UTF-8" is first cut to "C" and is neutral too.
        if (code.Length == 0
            || code.Equals("C", StringComparison.Ordinal)
            || code.Equals("POSIX", StringComparison.Ordinal))
            return string.Empty;

        // Lowercasing lets "NL_nl" match the "nl" entry.
        return code.ToLowerInvariant();
    }
}
