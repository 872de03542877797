using System.Collections.Generic;

namespace Alrevex.Import.Uitwissel;

/// <summary>
/// De gesloten register van de waarden van de composiet-parameter
/// <c>houses</c> bij <c>composite</c> en <c>group-composite</c>.
/// </summary>
public static class CexfComposietHuizen
{
    /// <summary>
    /// These are the exact exchanged strings; nothing here normalizes case or whitespace.
    /// </summary>
    public const string CuspMidpoints = "cusp-midpoints";
    public const string DerivedFromMc = "derived-from-mc";

    /// <summary>
    /// A value counts as part of this closed register only if it is listed in Alle, so a new
    /// constant must be added here too.
    /// </summary>
    public static readonly IReadOnlyList<string> Alle =
    [
        CuspMidpoints,
        DerivedFromMc,
    ];
}

/// <summary>
/// De gesloten register van de waarden van de zonneboog-parameter <c>houses</c>.
/// </summary>
public static class CexfZonneboogHuizen
{
    /// <summary>
    /// No value in this list appears in the composite house values.
    /// </summary>
    public const string ArcShifted = "arc-shifted";
    public const string FromDirectedMc = "from-directed-mc";

    public static readonly IReadOnlyList<string> Alle =
    [
        ArcShifted,
        FromDirectedMc,
    ];
}

/// <summary>
/// De gesloten register van de waarden van de parameter <c>houseAnchor</c>
/// bij een <c>composite</c> en een <c>group-composite</c>.
/// </summary>
public static class CexfComposietAnkers
{
    /// <summary>
    /// Alle holds these four entries, and none and auto sit beside the two angles.
    /// </summary>
    public const string None = "none";
    public const string Auto = "auto";
    public const string Ascendant = "ascendant";
    public const string Midheaven = "midheaven";

    public static readonly IReadOnlyList<string> Alle =
    [
        None,
        Auto,
        Ascendant,
        Midheaven,
    ];
}
