namespace Alrevex.Import.Uitwissel;

/// <summary>
/// De vaste waarden van de rekenwijze bij directies zoals Alrevex die rekent.
/// </summary>
public static class AlrevexRekenwijze
{
    /// <summary>
    /// Ondersteunt compares key, aspects and angles against these constants. For latitude it
    /// accepts Both as well as Breedte.
    /// </summary>
    public const string Sleutel = CexfDirectieSleutels.Naibod;
    public const string Aspecten = CexfDirectieAspecten.Zodiacal;
    public const string Breedte = CexfDirectieBreedtes.Promissor;
    /// <summary>
    /// Hoeken applies to angles only outside a primary direction. There the chosen directed MC must
    /// match instead, and a null choice matches no value.
    /// </summary>
    public const string Hoeken = CexfProgressieHoeken.Quotidian;

    /// <summary>
    /// De Alrevex-rekenwijze die bij deze register-waarde hoort; <c>null</c> bij een
    /// waarde die geen door Alrevex rekenende methode is.
    /// </summary>
    public static string? AlrevexMethodeVoor(string registerWaarde) => registerWaarde switch
    {
        CexfDirectieMethoden.RaRotation => "Ptolemaeisch",
        CexfDirectieMethoden.SemiArcScaledRotation => "Placidus",
        CexfDirectieMethoden.PositionCircleRotation => "Regiomontanus",
        _ => null,
    };

    /// <summary>
    /// De register-waarde bij een door Alrevex gerekende methode; <c>null</c> bij een
    /// methode die Alrevex niet rekent.
    /// </summary>
    public static string? RegisterWaardeVoor(string alrevexMethode) => alrevexMethode switch
    {
        "Ptolemaeisch" => CexfDirectieMethoden.RaRotation,
        "Placidus" => CexfDirectieMethoden.SemiArcScaledRotation,
        "Regiomontanus" => CexfDirectieMethoden.PositionCircleRotation,
        _ => null,
    };

    /// <summary>
    /// Kiest Alrevex deze waarde voor een parameter, gegeven het gekozen huizenstelsel
    /// en het gekozen rekentype?
    ///
    /// <c>houses</c> bij een zonneboog en <c>angles</c> bij een primaire directie
    /// volgen hun eigen keuzes.
    /// </summary>
    public static bool Ondersteunt(
        string sleutel,
        string waarde,
        string? huidigeHuizen,
        string? type = null,
        string? huidigeZonneboogHuizen = null,
        string? huidigeGedirigeerdMc = null) => sleutel switch
    {
        "key" => waarde == Sleutel,
        "method" => AlrevexMethodeVoor(waarde) is not null,
        "aspects" => waarde == Aspecten,
        "latitude" => waarde is CexfDirectieBreedtes.Promissor or CexfDirectieBreedtes.Both,
        "angles" when type == CexfChartType.PrimaryDirection => huidigeGedirigeerdMc is not null && waarde == huidigeGedirigeerdMc,
        "angles" => waarde == Hoeken,
        "houses" when type == CexfChartType.SolarArc => huidigeZonneboogHuizen is not null && waarde == huidigeZonneboogHuizen,
        "houses" => huidigeHuizen is not null && waarde == huidigeHuizen,
        "houseAnchor" => waarde == CexfComposietAnkers.None,
        _ => false,
    };
}
