namespace Alrevex.Import.ViewModels;

/// <summary>Schrijft de regels van het rapport, met een regelovergang tussen twee regels.</summary>
internal ref struct RapportSchrijver
{
    /// <summary>Komt de eerste regel nog?</summary>
    public bool eerste;

    /// <summary>Waar het rapport heen gaat.</summary>
    public TextWriter schrijver;
}
