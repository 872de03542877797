/*
 * Lists the closed set of direction-method values and splits them, by exact string comparison,
 * into three rotation methods and five classic semi-arc methods, so each registered value belongs
 * to exactly one group.
 */
using System.Collections.Generic;

namespace Alrevex.Import.Uitwissel;

/// <summary>
/// De gesloten register van de directiemethoden.
/// </summary>
public static class CexfDirectieMethoden
{
    /// <summary>
    /// These three are the only values AlrevexRekenwijze maps to an Alrevex method name. Alrevex's
    /// "Regiomontanus" maps to position-circle-rotation, not to the regiomontanus value below.
    /// </summary>
    public const string RaRotation = "ra-rotation";
    public const string SemiArcScaledRotation = "semi-arc-scaled-rotation";
    public const string PositionCircleRotation = "position-circle-rotation";
    public const string PlacidianSemiArc = "placidian-semi-arc";
    public const string PlacidianUnderThePole = "placidian-under-the-pole";
    public const string Regiomontanus = "regiomontanus";
    public const string Campanus = "campanus";
    public const string Topocentric = "topocentric";

    /// <summary>Is dit een rotatiemethode?</summary>
    public static bool IsRotatie(string methode) =>
        methode == RaRotation || methode == SemiArcScaledRotation || methode == PositionCircleRotation;

    /// <summary>Is dit een klassieke semi-arc-methode?</summary>
    public static bool IsKlassiek(string methode) =>
        methode == PlacidianSemiArc
        || methode == PlacidianUnderThePole
        || methode == Regiomontanus
        || methode == Campanus
        || methode == Topocentric;

    /// <summary>
    /// A value added only to this list belongs to neither IsRotatie nor IsKlassiek.
    /// </summary>
    public static readonly IReadOnlyList<string> Alle =
    [
        RaRotation,
        SemiArcScaledRotation,
        PositionCircleRotation,
        PlacidianSemiArc,
        PlacidianUnderThePole,
        Regiomontanus,
        Campanus,
        Topocentric,
    ];
}
