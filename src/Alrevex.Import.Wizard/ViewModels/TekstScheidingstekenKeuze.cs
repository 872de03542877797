namespace Alrevex.Import.ViewModels;

/// <summary>Hoe de gebruiker de regels van een tekstbestand in kolommen laat verdelen.</summary>
public enum TekstScheidingstekenKeuze
{
    /// <summary>
    /// Only with VasteBreedte is the detected split never reported as uncertain.
    /// </summary>
    Komma,
    Puntkomma,
    Tab,
    VasteBreedte,
}
