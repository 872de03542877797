namespace Alrevex.Import.Astroscoop;

/// <summary>
/// De bestandsnamen van de platte tabellen in het Astroscoop-archief, zonder uitbreiding.
/// </summary>
public static class AstroscoopTabellen
{
    public const string Personen = "Person";

    public const string Groepen = "Persgrp";

    public const string Horoscopen = "PersnHor";

    /// <summary>
    /// De tabellen met duidingsteksten.
    /// </summary>
    public static readonly string[] Duidingsteksten = ["PlnSign", "PlnHouse", "Plnapln"];
}
