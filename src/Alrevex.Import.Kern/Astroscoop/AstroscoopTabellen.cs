namespace Alrevex.Import.Astroscoop;

/// <summary>
/// De namen van de tabellen in Data.mdb.
/// </summary>
public static class AstroscoopTabellen
{
    /// <summary>
    /// These names are pasted straight into SELECT statements, so they must stay plain identifiers.
    /// </summary>
    public const string Personen = "Person";

    public const string Groepen = "Persgrp";

    public const string Horoscopen = "PersnHor";

    /// <summary>
    /// De tabellen met duidingsteksten.
    /// </summary>
    public static readonly string[] Duidingsteksten = ["PlnSign", "PlnHouse", "Plnapln"];
}
