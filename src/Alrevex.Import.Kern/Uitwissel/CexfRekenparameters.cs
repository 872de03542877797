using System.Collections.Generic;

namespace Alrevex.Import.Uitwissel;

/// <summary>
/// De samenstelling per rekentype: welke parameter, per rekentype, tot welke
/// waarden mag leiden.
/// </summary>
public static class CexfRekenparameters
{
    /// <summary>Eén kolom van de samenstelling: een sleutel en het bijbehorende register.</summary>
    public sealed record Parameter(string Sleutel, IReadOnlyList<string> Register);

    /// <summary>
    /// Welke parameters een rekentype van het CEXF-formaat draagt, elk mét het register van
    /// de mogelijke waarden.
    /// </summary>
    public static IReadOnlyList<Parameter> VoorType(string type) => type switch
    {
        CexfChartType.PrimaryDirection => Primair,
        CexfChartType.MinorProgression
            or CexfChartType.SecondaryProgression
            or CexfChartType.TertiaryProgression
            or CexfChartType.SiderealMinorProgression => Progressie,
        CexfChartType.Composite or CexfChartType.GroupComposite => Composiet,
        CexfChartType.SolarArc => Zonneboog,
        _ => [],
    };

    /// <summary>Gebruikt dit rekentype, gegeven de overige parameters, deze sleutel?</summary>
    public static bool Gebruikt(
        string type,
        IReadOnlyDictionary<string, string>? parameters,
        string sleutel) =>
        sleutel switch
        {
            "houseAnchor" => GebruiktAnker(type, parameters),
            "aspects" => !CexfDirectieMethoden.IsRotatie(parameters.Waarde("method")),
            "latitude" when CexfDirectieMethoden.IsKlassiek(parameters.Waarde("method"))
                => parameters.Waarde("aspects") != CexfDirectieAspecten.Mundane,
            _ => true,
        };

    /// <summary>Maakt het eigen <c>houseAnchor</c> binnen dit rekentype zin?</summary>
    public static bool GebruiktAnker(string type, IReadOnlyDictionary<string, string>? parameters) =>
        type is CexfChartType.Composite or CexfChartType.GroupComposite
            && parameters is not null
            && parameters.TryGetValue("houses", out var huizen)
            && huizen == CexfComposietHuizen.CuspMidpoints;

    /// <summary>De sleutel-, methoden-, aspect- en breedte-parameter, plus de hoeken.</summary>
    private static readonly IReadOnlyList<Parameter> Primair =
    [
        new("key", CexfDirectieSleutels.Alle),
        new("method", CexfDirectieMethoden.Alle),
        new("aspects", CexfDirectieAspecten.Alle),
        new("latitude", CexfDirectieBreedtes.Alle),
        new("angles", CexfGedirigeerdMc.Alle),
    ];

    /// <summary>
    /// Shared by all four progression types.
    /// </summary>
    private static readonly IReadOnlyList<Parameter> Progressie =
        [new("angles", CexfProgressieHoeken.Alle)];

    /// <summary>
    /// Shared by Composite and GroupComposite. Anker is kept out of this list because it only
    /// applies when GebruiktAnker holds.
    /// </summary>
    private static readonly IReadOnlyList<Parameter> Composiet =
        [new("houses", CexfComposietHuizen.Alle)];

    /// <summary>
    /// SolarArc uses its own houses register, separate from the composite one.
    /// </summary>
    private static readonly IReadOnlyList<Parameter> Zonneboog =
        [new("houses", CexfZonneboogHuizen.Alle)];

    /// <summary>De anker-parameter.</summary>
    public static readonly Parameter Anker = new("houseAnchor", CexfComposietAnkers.Alle);

    /// <summary>
    /// A null dictionary or a missing key both give null, so Gebruikt also works without any
    /// parameters.
    /// </summary>
    private static string? Waarde(this IReadOnlyDictionary<string, string>? parameters, string sleutel) =>
        parameters is not null && parameters.TryGetValue(sleutel, out var waarde) ? waarde : null;
}
