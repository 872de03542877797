/*
 * Holds the string keys that CEXF uses for zodiac systems, ayanamsas, house systems, lunar node
 * variants and dark moon variants. Where a class has an Alle list, it holds the keys that have a
 * named constant, in a fixed order. The Geregistreerd sets hold every accepted key and compare
 * ordinally, so a lookup is case-sensitive and "Lahiri" does not match "lahiri".
 * CexfAstronomieVertaling maps its enum values onto the zodiac and ayanamsa constants and back.
 */
namespace Alrevex.Import.Uitwissel;

/// <summary>
/// De waardesleutels van het zodiacsysteem.
/// </summary>
public static class CexfZodiacSystemen
{
    public const string Tropical = "tropical";
    public const string Sidereal = "sidereal";
    /// <summary>
    /// The two draconic keys are recognised by IsDraconisch but have no zodiac system in
    /// CexfAstronomieVertaling.SysteemVoor, which returns null for them.
    /// </summary>
    public const string DraconicMeanNode = "draconic-mean-node";
    public const string DraconicTrueNode = "draconic-true-node";

    /// <summary>Of de sleutel een draconisch zodiacsysteem noemt.</summary>
    public static bool IsDraconisch(string sleutel) =>
        sleutel is DraconicMeanNode or DraconicTrueNode;

    /// <summary>
    /// All four zodiac keys, draconic ones included; unlike the other classes there is no
    /// Geregistreerd set here.
    /// </summary>
    public static readonly IReadOnlyList<string> Alle =
    [
        Tropical,
        Sidereal,
        DraconicMeanNode,
        DraconicTrueNode,
    ];
}

public static class CexfAyanamsas
{
    /// <summary>
    /// Lahiri doubles as the fallback key that CexfAstronomieVertaling.SleutelVoor returns for an
    /// unknown ayanamsa value.
    /// </summary>
    public const string Lahiri = "lahiri";
    public const string Raman = "raman";
    public const string Krishnamurti = "krishnamurti";
    public const string FaganBradley = "fagan-bradley";
    public const string DeLuce = "de-luce";
    public const string UshaShashi = "usha-shashi";

    /// <summary>
    /// Exactly the six keys that CexfAstronomieVertaling.AyanamsaVoor turns into an ayanamsa; every
    /// other key it receives gives null.
    /// </summary>
    public static readonly IReadOnlyList<string> Alle =
    [
        Lahiri,
        Raman,
        Krishnamurti,
        FaganBradley,
        DeLuce,
        UshaShashi,
    ];

    /// <summary>
    /// Elke geregistreerde ayanamsa-sleutel.
    /// </summary>
    public static readonly IReadOnlySet<string> Geregistreerd = new HashSet<string>(StringComparer.Ordinal)
    {
        FaganBradley, Lahiri, DeLuce, Raman, UshaShashi, Krishnamurti,
        "djwhal-khul", "yukteshwar", "jn-bhasin",
        "babyl-kugler1", "babyl-kugler2", "babyl-kugler3", "babyl-huber", "babyl-etpsc",
        "aldebaran-15tau", "hipparchos", "sassanian",
        "galcent-0sag", "j2000", "j1900", "b1950",
        "suryasiddhanta", "suryasiddhanta-msun", "aryabhata", "aryabhata-msun",
        "ss-revati", "ss-citra", "true-citra", "true-revati", "true-pushya",
        "galcent-rgilbrand", "galequ-iau1958", "galequ-true", "galequ-mula", "galalign-mardyks",
        "true-mula", "galcent-mula-wilhelm", "aryabhata-522", "babyl-britton", "true-sheoran",
        "galcent-cochrane", "galequ-fiorenza", "valens-moon",
        "lahiri-1940", "lahiri-vp285", "krishnamurti-vp291", "lahiri-icrc",
    };
}

public static class CexfHouseSystemen
{
    public const string Placidus = "placidus";
    public const string Koch = "koch";
    public const string WholeSign = "whole-sign";
    public const string Equal = "equal";
    public const string Campanus = "campanus";
    public const string Regiomontanus = "regiomontanus";
    public const string Porphyry = "porphyry";
    public const string Alcabitius = "alcabitius";
    public const string Morinus = "morinus";
    public const string Meridian = "meridian";
    public const string Azimuthal = "azimuthal";
    public const string PolichPage = "polich-page";
    public const string Krusinski = "krusinski";
    public const string PullenSd = "pullen-sd";
    public const string PullenSr = "pullen-sr";
    public const string Sripati = "sripati";

    /// <summary>Normatieve volgorde.</summary>
    public static readonly IReadOnlyList<string> Alle =
    [
        Placidus, Koch, WholeSign, Equal, Campanus, Regiomontanus,
        Porphyry, Alcabitius, Morinus, Meridian, Azimuthal,
        PolichPage, Krusinski, PullenSd, PullenSr, Sripati,
    ];

    /// <summary>
    /// Repeats the sixteen keys of Alle as literals rather than constants, followed by nine keys
    /// that have no constant, 25 in all; renaming a constant does not change this set, so both
    /// places must be edited together.
    /// </summary>
    public static readonly IReadOnlySet<string> Geregistreerd = new HashSet<string>(StringComparer.Ordinal)
    {
        "placidus",
        "koch",
        "whole-sign",
        "equal",
        "campanus",
        "regiomontanus",
        "porphyry",
        "alcabitius",
        "morinus",
        "meridian",
        "azimuthal",
        "polich-page",
        "krusinski",
        "pullen-sd",
        "pullen-sr",
        "sripati",
        "equal-mc",
        "equal-aries",
        "vehlow",
        "carter-poli-equatorial",
        "gauquelin-sectors",
        "sunshine",
        "sunshine-alt",
        "apc",
        "savard-a",
    };
}

public static class CexfKnoopVarianten
{
    public const string Mean = "mean";
    public const string True = "true";

    /// <summary>
    /// Contains only the two constants above, so any other node variant string is not registered.
    /// </summary>
    public static readonly IReadOnlySet<string> Geregistreerd = new HashSet<string>(StringComparer.Ordinal)
    {
        Mean,
        True,
    };
}

public static class CexfZwarteMaanVarianten
{
    public const string MeanApogee = "mean-apogee";
    public const string OsculatingApogee = "osculating-apogee";
    public const string InterpolatedApogee = "interpolated-apogee";

    /// <summary>
    /// Contains only the three apogee constants above; any other dark moon variant string is not
    /// registered.
    /// </summary>
    public static readonly IReadOnlySet<string> Geregistreerd = new HashSet<string>(StringComparer.Ordinal)
    {
        MeanApogee,
        OsculatingApogee,
        InterpolatedApogee,
    };
}
