namespace Alrevex.Import.ViewModels;

/// <summary>Het werk dat de wizard op de achtergrond doet; <see cref="Geen"/> als er niets loopt.</summary>
public enum WizardBezigheid
{
    /// <summary>
    /// Geen must stay 0, the enum default, meaning nothing is running.
    /// </summary>
    Geen = 0,
    Lezen,
    Verkennen,
    Voorvertonen,
    Plannen,
    Schrijven,
    Opslaan,
}
