/*
 * Gathers the closed string registers of the direction and chart parameters and links the chart
 * types to the source program's horoscope kinds. CexfChartType keeps one table from
 * BronHoroscoopSoort to type key and builds the reverse lookup from it, so the two directions
 * always agree. Each register class pairs its constants with an Alle list, and CexfRekenparameters
 * hands those lists out as the allowed values per parameter. CexfLichamen instead holds a set, for
 * ordinal membership tests.
 */
using System.Collections.Generic;
using Alrevex.Import.Bron;
using System.Linq;

namespace Alrevex.Import.Uitwissel;

/// <summary>De gesloten register-waarden van de directie-parameter <c>direction</c>.</summary>
public static class CexfDirecties
{
    public const string Direct = "direct";
    public const string Converse = "converse";

    public static readonly IReadOnlyList<string> Alle = [Direct, Converse];
}

/// <summary>
/// Het gesloten CEXF-register van het
/// rekentype <c>type</c> van een berekening — de 25 rekentypen.
/// </summary>
public static class CexfChartType
{
    public const string SolarReturn = "solar-return";
    public const string LunarReturn = "lunar-return";
    public const string Ingress = "ingress";
    public const string Harmonic = "harmonic";
    public const string PrimaryDirection = "primary-direction";
    public const string SecondaryProgression = "secondary-progression";
    public const string SolarArc = "solar-arc";
    public const string Transit = "transit";
    public const string Synastry = "synastry";
    public const string Composite = "composite";
    public const string Horary = "horary";
    public const string Mundane = "mundane";
    public const string Davison = "davison";
    public const string TertiaryProgression = "tertiary-progression";
    /// <summary>
    /// Has no BronHoroscoopSoort in NaarSleutelTabel, so SoortVoor returns null for this key. The
    /// kind MinEenDirectie maps to SiderealMinorProgression instead.
    /// </summary>
    public const string MinorProgression = "minor-progression";
    public const string SiderealMinorProgression = "sidereal-minor-progression";
    public const string PrenatalSyzygy = "prenatal-syzygy";
    public const string PrenatalLunation = "prenatal-lunation";
    public const string PrenatalEclipse = "prenatal-eclipse";
    /// <summary>
    /// Neither this key nor any of the five after it has an entry in NaarSleutelTabel, so SoortVoor
    /// returns null for all six.
    /// </summary>
    public const string Relocation = "relocation";
    public const string PlanetReturn = "planet-return";
    public const string GroupComposite = "group-composite";
    public const string Electional = "electional";
    public const string LifeEvent = "life-event";
    public const string Profection = "profection";

    /// <summary>
    /// De sleutel bij deze <c>BronHoroscoopSoort</c>.
    /// </summary>
    public static string SleutelVoor(BronHoroscoopSoort soort) => NaarSleutelTabel[soort];

    /// <summary>
    /// De <c>BronHoroscoopSoort</c> bij deze sleutel; <c>null</c> bij een sleutel die dit
    /// programma niet herkent.
    /// </summary>
    public static BronHoroscoopSoort? SoortVoor(string? sleutel) =>
        sleutel is not null && NaarSoortTabel.TryGetValue(sleutel, out var soort) ? soort : null;

    /// <summary>De gesloten register, in gedocumenteerde volgorde.</summary>
    public static readonly IReadOnlyList<string> Alle =
    [
        SolarReturn,
        LunarReturn,
        Ingress,
        Harmonic,
        PrimaryDirection,
        SecondaryProgression,
        SolarArc,
        Transit,
        Synastry,
        Composite,
        Horary,
        Mundane,
        Davison,
        TertiaryProgression,
        MinorProgression,
        SiderealMinorProgression,
        PrenatalSyzygy,
        PrenatalLunation,
        PrenatalEclipse,
        Relocation,
        PlanetReturn,
        GroupComposite,
        Electional,
        LifeEvent,
        Profection,
    ];

    /// <summary>
    /// Maps 18 source kinds to distinct keys. SleutelVoor indexes this table directly, so a kind
    /// without an entry throws KeyNotFoundException instead of returning null. Example:
    /// ZonneboogDirecties gives "solar-arc".
    /// </summary>
    private static readonly IReadOnlyDictionary<BronHoroscoopSoort, string> NaarSleutelTabel =
        new Dictionary<BronHoroscoopSoort, string>
        {
            [BronHoroscoopSoort.Solaar] = SolarReturn,
            [BronHoroscoopSoort.Lunaar] = LunarReturn,
            [BronHoroscoopSoort.Ingres] = Ingress,
            [BronHoroscoopSoort.Harmonisch] = Harmonic,
            [BronHoroscoopSoort.PrimaireDirecties] = PrimaryDirection,
            [BronHoroscoopSoort.SecundaireDirecties] = SecondaryProgression,
            [BronHoroscoopSoort.ZonneboogDirecties] = SolarArc,
            [BronHoroscoopSoort.Transit] = Transit,
            [BronHoroscoopSoort.Synastrie] = Synastry,
            [BronHoroscoopSoort.Composiet] = Composite,
            [BronHoroscoopSoort.Uurhoek] = Horary,
            [BronHoroscoopSoort.Mundaan] = Mundane,
            [BronHoroscoopSoort.Combine] = Davison,
            [BronHoroscoopSoort.TertiaireDirecties] = TertiaryProgression,
            [BronHoroscoopSoort.MinEenDirectie] = SiderealMinorProgression,
            [BronHoroscoopSoort.PrenataleSyzygie] = PrenatalSyzygy,
            [BronHoroscoopSoort.PrenataleLunatie] = PrenatalLunation,
            [BronHoroscoopSoort.PrenataleEclips] = PrenatalEclipse,
        };

    /// <summary>
    /// Inverts NaarSleutelTabel with ordinal comparison, so the lookup is case-sensitive and
    /// SoortVoor("Solar-Return") returns null. ToDictionary throws on a duplicate key, so two kinds
    /// mapped to the same string would fail when the type initializes. Static initializers run in
    /// textual order, so this field must stay below NaarSleutelTabel; if the two were swapped, this
    /// one would read a null table.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, BronHoroscoopSoort> NaarSoortTabel =
        NaarSleutelTabel.ToDictionary(kv => kv.Value, kv => kv.Key, StringComparer.Ordinal);
}

/// <summary>
/// De geslotene register-waarden van de directie-parameter <c>aspects</c>.
/// </summary>
public static class CexfDirectieAspecten
{
    /// <summary>
    /// AlrevexRekenwijze.Aspecten is fixed to Zodiacal. With a classic method, Mundane makes
    /// CexfRekenparameters.Gebruikt drop the latitude parameter.
    /// </summary>
    public const string Zodiacal = "zodiacal";
    public const string Mundane = "mundane";

    public static readonly IReadOnlyList<string> Alle = [Zodiacal, Mundane];
}

/// <summary>De geslotene register-waarden van de directie-parameter <c>latitude</c>.</summary>
public static class CexfDirectieBreedtes
{
    /// <summary>
    /// AlrevexRekenwijze.Ondersteunt accepts only Promissor and Both for latitude; None and
    /// Significator return false.
    /// </summary>
    public const string None = "none";
    public const string Promissor = "promissor";
    public const string Significator = "significator";
    public const string Both = "both";

    public static readonly IReadOnlyList<string> Alle = [None, Promissor, Significator, Both];
}

/// <summary>De geslotene register-waarden van de progressie-parameter <c>angles</c>.</summary>
public static class CexfProgressieHoeken
{
    /// <summary>
    /// Outside primary directions, Ondersteunt accepts only Quotidian for angles; the other four
    /// values return false.
    /// </summary>
    public const string Quotidian = "quotidian";
    public const string SolarArcLongitude = "solar-arc-longitude";
    public const string SolarArcRa = "solar-arc-ra";
    public const string NaibodLongitude = "naibod-longitude";
    public const string NaibodRa = "naibod-ra";

    public static readonly IReadOnlyList<string> Alle =
    [
        Quotidian,
        SolarArcLongitude,
        SolarArcRa,
        NaibodLongitude,
        NaibodRa,
    ];
}

/// <summary>
/// De geslotene register-waarden van de primaire-directie-parameter <c>angles</c>: hoe de
/// Midheaven wordt gedirigeerd.
/// </summary>
public static class CexfGedirigeerdMc
{
    /// <summary>
    /// For primary directions, Ondersteunt compares these values with the currently chosen directed
    /// MC rather than a fixed constant. When no current choice exists, neither value is accepted.
    /// </summary>
    public const string MethodMc = "method-mc";
    public const string RamcArc = "ramc-arc";

    public static readonly IReadOnlyList<string> Alle = [MethodMc, RamcArc];
}

/// <summary>
/// Het aanbevolen register van de <c>key</c>-sleutels bij de vier
/// sleutelafhankelijke standaardwaarden.
/// </summary>
public static class CexfDirectieSleutels
{
    /// <summary>De standaardwaarden van Ptolemaeus.</summary>
    public const string Ptolemy = "ptolemy";
    /// <summary>De standaardwaarden van Naibod.</summary>
    public const string Naibod = "naibod";
    /// <summary>De standaardwaarden van Cardanus.</summary>
    public const string Cardan = "cardan";
    /// <summary>De standaardwaarden van de ware zonrechte klimming.</summary>
    public const string TrueSolarRa = "true-solar-ra";

    /// <summary>
    /// For key, Ondersteunt accepts only Naibod; the other three return false.
    /// </summary>
    public static readonly IReadOnlyList<string> Alle =
    [
        Ptolemy,
        Naibod,
        Cardan,
        TrueSolarRa,
    ];
}

/// <summary>
/// Het aanbevolen register van de lichaam-sleutels: de in Alrevex gebruikte lichamen.
/// </summary>
public static class CexfLichamen
{
    /// <summary>
    /// Membership is tested ordinally, so it is case-sensitive: "Sun" is not in the set.
    /// </summary>
    public static readonly IReadOnlySet<string> Geregistreerd = new HashSet<string>(StringComparer.Ordinal)
    {
        "sun", "moon", "mercury", "venus", "mars", "jupiter", "saturn",
        "uranus", "neptune", "pluto", "chiron", "mean-north-node", "true-north-node",
    };
}
