namespace Alrevex.Import.Tekst;

/// <summary>Wat voor gegeven de gebruiker in een kolom vindt.</summary>
public enum TekstVeldSoort
{
    /// <summary>
    /// Negeren is the default value of the enum, so an unset kind means the column is ignored.
    /// </summary>
    Negeren,
    Naam,
    Voornaam,
    Tussenvoegsels,
    Achternaam,
    Datum,
    Tijd,
    Tijdzone,
    Plaats,
    Land,
    Map,
    Submap,
    Breedtegraad,
    Lengtegraad,
    Notities,
}

/// <summary>In welke volgorde een kolom met dag, maand en jaar is opgeschreven.</summary>
public enum TekstDatumVolgorde
{
    DagMaandJaar,
    MaandDagJaar,
    JaarMaandDag,
}

/// <summary>Hoe zeker het programma is dat het een datumkolom begrepen heeft.</summary>
public enum TekstDatumZekerheid
{
    Ondubbelzinnig,

    EenVolgordeOvergebleven,

    NietTeBepalen,
}
