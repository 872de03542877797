/*
 * Works out where the receiving Alrevex installation keeps its database, backups, settings file
 * and import work folder, and holds the fixed names that go with them: the single-instance mutex,
 * the backup file name and the horoscope kinds. Every path is built on each call from one base:
 * the user's profile, or a folder set through OverschrijfProfiel, which then stands in for the
 * profile, Documents, roaming and local app-data folders together. Nothing is cached, so setting
 * an override changes every later lookup. The data folder normally sits under Documents, but it
 * moves when that Documents folder lies under OneDrive, or under iCloud on macOS.
 */
namespace Alrevex.Import.Doel;

/// <summary>
/// De paden en namen van de ontvangende Alrevex-installatie: database, backups, instellingen en werkmap.
/// </summary>
public static class AlrevexDoel
{
    /// <summary>Het schema-versienummer zoals Alrevex het verwacht (<c>PRAGMA user_version</c>).</summary>
    public const int SchemaVersie = 21;

    /// <summary>
    /// Null means the real OS folders are used; volatile so other threads read a value written by
    /// OverschrijfProfiel fresh. Methods copy it into a local first, so the null check and the path
    /// built from it see the same value.
    /// </summary>
    private static volatile string? _profielOverschrijving;

    /// <summary>
    /// Combined with the current user name in MutexNaam, so each user gets their own mutex name.
    /// </summary>
    public const string MutexVoorvoegsel = "Alrevex-Singleton-";
    public const string ProcesNaam = "Alrevex";
    public const string MapNaam = "Alrevex";
    public const string DatabaseBestandsnaam = "astrologie.db";
    public const string BackupMapNaam = "backups";
    public const string BackupReden = "VoorImport";
    public const string RadixLabel = "Radix";
    public const string InstellingenBestandsnaam = "instellingen.json";
    public const string HuisSysteemJsonVeld = "HuisSysteem";
    /// <summary>
    /// A second spelling of the house-system field name in the settings JSON, kept next to
    /// HuisSysteemJsonVeld; this class reads neither.
    /// </summary>
    public const string HuisSysteemJsonVeldOud = "HuisSystemeem";

    /// <summary>
    /// Vervangt het profiel van de gebruiker (<see cref="Environment.SpecialFolder.UserProfile"/>) als basis
    /// voor alle paden van deze klasse.
    /// </summary>
    internal static void OverschrijfProfiel(string profielMap)
    {
        // Null, empty or whitespace-only input throws before anything is stored, so a failed call
        // leaves the previous override in place.
        ArgumentException.ThrowIfNullOrWhiteSpace(profielMap);
        // Relative input is resolved against the current directory at the time of the call, e.g.
        // "profiel" with current directory /tmp becomes /tmp/profiel.
        _profielOverschrijving = Path.GetFullPath(profielMap);
    }

    /// <summary>De overschreven profielmap, of <c>null</c> als er geen is.</summary>
    internal static string? ProfielOverschrijving => _profielOverschrijving;

    /// <summary>
    /// The base for the macOS paths and for the Windows fallback when Documents is cloud-synced.
    /// </summary>
    private static string ProfielMap() =>
        _profielOverschrijving ?? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

    /// <summary>De Documenten-map, of <c>Documents</c> onder de overschreven profielmap.</summary>
    private static string DocumentenMap()
    {
        // With an override set, Documents is always <override>/Documents, whatever the OS reports.
        var profiel = _profielOverschrijving;
        return profiel is null
            ? Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)
            : Path.Combine(profiel, "Documents");
    }

    /// <summary>De map met toepassingsgegevens, of <c>AppData\Roaming</c> onder de overschreven profielmap.</summary>
    public static string ApplicatieGegevensMap()
    {
        var profiel = _profielOverschrijving;
        return profiel is null
            ? Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
            : Path.Combine(profiel, "AppData", "Roaming");
    }

    /// <summary>De werkmap van de import, onder de lokale gegevensmap.</summary>
    public static string WerkMap() => Path.Combine(LokaleGegevensMap(), "Alrevex", "Import", "werk");

    /// <summary>
    /// Op macOS <c>Library/Caches</c>; anders <c>AppData\Local</c> onder de overschreven profielmap, de lokale
    /// toepassingsgegevens, of de tijdelijke map als die ontbreken.
    /// </summary>
    private static string LokaleGegevensMap()
    {
        // Checked before the override, so on macOS an override gives <override>/Library/Caches;
        // WerkMap then ends in Library/Caches/Alrevex/Import/werk.
        if (OperatingSystem.IsMacOS())
        {
            return Path.Combine(ProfielMap(), "Library", "Caches");
        }

        var profiel = _profielOverschrijving;
        if (profiel is not null)
        {
            return Path.Combine(profiel, "AppData", "Local");
        }

        // If GetFolderPath returns an empty or whitespace string for local app data, the system
        // temp folder is used instead.
        var lokaal = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        return !string.IsNullOrWhiteSpace(lokaal)
            ? lokaal
            : Path.GetTempPath();
    }

    /// <summary>
    /// Read from Environment.UserName on each access rather than stored.
    /// </summary>
    public static string MutexNaam => MutexVoorvoegsel + Environment.UserName;

    /// <summary>De naam van het bestand voor een backup, voorzien van het tijdstip en de reden.</summary>
    public static string BackupBestandsnaam(DateTime tijdstipUtc) =>
        $"astrologie_{tijdstipUtc:yyyyMMdd_HHmmss}_{BackupReden}.db";

    /// <summary>Het standaardpad van de database (<c>astrologie.db</c>) in de gegevensmap.</summary>
    public static string StandaardDatabasePad() =>
        Path.Combine(GegevensMap(), DatabaseBestandsnaam);

    /// <summary>De backup-map onder de datamap.</summary>
    public static string BackupMap() => Path.Combine(GegevensMap(), BackupMapNaam);

    /// <summary>Het pad van het instellingenbestand (<c>instellingen.json</c>).</summary>
    public static string InstellingenPad() => Path.Combine(InstellingenMap(), InstellingenBestandsnaam);

    /// <summary>De map met het instellingenbestand.</summary>
    private static string InstellingenMap()
    {
        // Any non-macOS OS takes the roaming app-data branch. With override C:\p this gives
        // C:\p\AppData\Roaming\Alrevex\instellingen.json.
        if (!OperatingSystem.IsMacOS())
        {
            return InstellingenMapWindows();
        }

        return InstellingenMapMacOs();
    }

    private static string InstellingenMapWindows() => Path.Combine(ApplicatieGegevensMap(), "Alrevex");

    private static string InstellingenMapMacOs()
    {
        return Path.Combine(ProfielMap(), "Library", "Application Support", "Alrevex");
    }

    private static string GegevensMap()
    {
        if (!OperatingSystem.IsMacOS())
        {
            return GegevensMapWindows();
        }

        return GegevensMapMacOs();
    }

    /// <summary>
    /// Used on every non-macOS system, not only on Windows.
    /// </summary>
    private static string GegevensMapWindows()
    {
        var documenten = DocumentenMap();

        if (StaatOnderCloudSynchronisatie(documenten))
        {
            documenten = Path.Combine(ProfielMap(), "Documents");
        }

        return Path.Combine(documenten, "Alrevex");
    }

    /// <summary>
    /// Always starts from &lt;profile&gt;/Documents and does not ask the OS for MyDocuments.
    /// </summary>
    private static string GegevensMapMacOs()
    {
        var thuis = ProfielMap();
        var documenten = Path.Combine(thuis, "Documents");

        // A synced ~/Documents sends the data to ~/Library/Application Support/Alrevex, the same
        // folder that InstellingenMapMacOs returns.
        if (StaatOnderCloudSynchronisatie(documenten))
        {
            return Path.Combine(thuis, "Library", "Application Support", "Alrevex");
        }

        return Path.Combine(documenten, "Alrevex");
    }

    /// <summary>Of het pad onder een map staat die met de cloud wordt gesynchroniseerd.</summary>
    /// <remarks>OneDrive via de omgevingsvariabelen; op macOS ook de bekende iCloud-plekken. Met een
    /// overschreven profielmap altijd <c>false</c>.</remarks>
    private static bool StaatOnderCloudSynchronisatie(string pad)
    {
        // With an override this always returns false, so runs against an overridden profile never
        // pick the cloud fallback.
        if (string.IsNullOrWhiteSpace(pad) || _profielOverschrijving is not null)
        {
            return false;
        }

        // Both sides get exactly one trailing separator before the prefix test, so C:\OneDrive2\x
        // does not count as lying under C:\OneDrive.
        var genormaliseerd = Normaliseer(pad);

        string[] omgevingsVariabelen =
        [
            "OneDrive",
            "OneDriveConsumer",
            "OneDriveCommercial",
        ];

        foreach (var naam in omgevingsVariabelen)
        {
            var waarde = Environment.GetEnvironmentVariable(naam);
            // Unset variables are skipped; the first variable whose path is a case-insensitive
            // prefix returns true.
            if (!string.IsNullOrWhiteSpace(waarde) && genormaliseerd.StartsWith(Normaliseer(waarde), StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }

        // Outside macOS only the OneDrive variables count.
        if (!OperatingSystem.IsMacOS())
        {
            return false;
        }

        var thuis = _profielOverschrijving ?? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

        var icloudDrive = Path.Combine(thuis, "Library", "Mobile Documents", "com~apple~CloudDocs");
        // The iCloud Drive folder counts only if it exists on disk.
        if (Directory.Exists(icloudDrive) && genormaliseerd.StartsWith(Normaliseer(icloudDrive), StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        var cloudStorage = Path.Combine(thuis, "Library", "CloudStorage");
        if (!Directory.Exists(cloudStorage))
        {
            return false;
        }

        try
        {
            // Any folder under Library/CloudStorage whose name starts with iCloudDrive counts. IO
            // or access errors while listing them are swallowed, and the result is then false.
            foreach (var map in Directory.GetDirectories(cloudStorage, "iCloudDrive*"))
            {
                if (genormaliseerd.StartsWith(Normaliseer(map), StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
        }

        return false;
    }

    private static string Normaliseer(string pad)
    {
        try
        {
            // If GetFullPath fails, the path is kept as given and only its trailing separators are
            // normalised.
            pad = Path.GetFullPath(pad);
        }
        catch (Exception ex) when (ex is ArgumentException or PathTooLongException or NotSupportedException or IOException)
        {
        }

        // Separators are trimmed and one is added back, e.g. /a/b// becomes /a/b/.
        return pad.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
    }

    /// <summary>De soorten horoscoop zoals ze in de database staan.</summary>
    public static class Horoscoopsoort
    {
        /// <summary>
        /// Each value is the exact text stored in the database and equals its member name. Alle
        /// holds all 19 in declaration order.
        /// </summary>
        public const string Geboortekaart = "Geboortekaart";
        public const string ZonneReturn = "ZonneReturn";
        public const string MaanReturn = "MaanReturn";
        public const string Ingres = "Ingres";
        public const string Harmonisch = "Harmonisch";
        public const string PrimaireDirectie = "PrimaireDirectie";
        public const string SecundaireProgressie = "SecundaireProgressie";
        public const string SolaireArc = "SolaireArc";
        public const string Transit = "Transit";
        public const string Synastrie = "Synastrie";
        public const string Composiet = "Composiet";
        public const string Horary = "Horary";
        public const string Mundaan = "Mundaan";
        public const string Combine = "Combine";
        public const string TertiaireProgressie = "TertiaireProgressie";
        public const string MinEenProgressie = "MinEenProgressie";
        public const string PrenatalSyzygie = "PrenatalSyzygie";
        public const string PrenatalLunatie = "PrenatalLunatie";
        public const string PrenatalEclips = "PrenatalEclips";

        /// <summary>Alle soorten.</summary>
        public static readonly string[] Alle =
        [
            Geboortekaart,
            ZonneReturn,
            MaanReturn,
            Ingres,
            Harmonisch,
            PrimaireDirectie,
            SecundaireProgressie,
            SolaireArc,
            Transit,
            Synastrie,
            Composiet,
            Horary,
            Mundaan,
            Combine,
            TertiaireProgressie,
            MinEenProgressie,
            PrenatalSyzygie,
            PrenatalLunatie,
            PrenatalEclips,
        ];
    }
}
