namespace Alrevex.Import.Uitwissel;

/// <summary>Vaste gegevens van het CEXF-uitwisselformaat.</summary>
public static class CexfFormaat
{
    /// <summary>
    /// This is the value expected in the format member of CexfDocument. It is lowercase.
    /// </summary>
    public const string Sleutel = "cexf";

    /// <summary>De enige CEXF-versie die dit programma leest en schrijft.</summary>
    public const int HuidigeVersie = 1;
}

/// <summary>De sleutels van de eigen extensies.</summary>
public static class CexfExtensionKeys
{
    /// <summary>
    /// This is a key inside an extensions dictionary. Its dotted prefix keeps it apart from keys of
    /// other producers.
    /// </summary>
    public const string AlrevexRulerOverrides = "nl.alrevex.rulerOverrides";
}

/// <summary>De sleutels van de kaartparameters (<c>parameters</c>).</summary>
public static class CexfChartParameterSleutels
{
    public const string Number = "number";
    public const string Point = "point";
    public const string Age = "age";
    public const string Method = "method";
    public const string Key = "key";
    public const string Aspects = "aspects";
    public const string Latitude = "latitude";
    public const string Angles = "angles";
    public const string Houses = "houses";
    /// <summary>
    /// camelCase, unlike the hyphenated register values. The key must be spelled exactly like this.
    /// </summary>
    public const string HouseAnchor = "houseAnchor";
    /// <summary>
    /// Values come from CexfDirecties.Alle. Aspects and latitude use CexfDirectieAspecten and
    /// CexfDirectieBreedtes.
    /// </summary>
    public const string Direction = "direction";
    public const string Question = "question";
    public const string Body = "body";
}
