namespace Alrevex.Import.ViewModels;

/// <summary>De stappen van de importwizard, in de volgorde waarin ze doorlopen worden.</summary>
public enum WizardStap
{
    /// <summary>
    /// Step numbers come from ActieveStappen, not from these enum values.
    /// </summary>
    Programma,
    Bron,
    Toewijzing,
    Analyse,
    Pincodes,
    Vragensteller,
    Doel,
    Uitvoeren,
}
