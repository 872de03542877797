/*
 * Gives named item lists in the wizard step control their row templates: KoppelSjablonen pairs
 * each list name with a builder, and ZetSjabloon wraps that builder in a template typed to the
 * list's items.
 */
using Alrevex.Import.ViewModels;

using Avalonia.Controls;
using Avalonia.Controls.Templates;

namespace Alrevex.Import.Wizard.Views;

public sealed partial class WizardStappenControl : UserControl
{
    /// <summary>Geeft de lijsten waarvoor een bouwer bestaat hun regelsjabloon.</summary>
    private void KoppelSjablonen()
    {
        ZetSjabloon<TekstDatumVolgordeWeergave>("DatumOptieLijst", BouwDatumvolgordeOptie);
        ZetSjabloon<string>("TekstMeldingLijst", BouwTekstRegel);
        ZetSjabloon<BoomRegel>("VoorbeeldLijst", BouwIngesprongenRegel);
        ZetSjabloon<string>("WaarschuwingLijst", BouwLijstRegel);
        ZetSjabloon<BeveiligdeMapRij>("PincodeLijst", BouwPincodeRegel);
    }

    private void ZetSjabloon<T>(string naam, Func<Control> bouw)
    {
        // A name with no matching ItemsControl is skipped without error.
        if (this.FindControl<ItemsControl>(naam) is { } lijst)
        {
            // Both lambda arguments are ignored, so every item of type T gets a freshly built
            // control.
            lijst.ItemTemplate = new FuncDataTemplate<T>((_, _) => bouw());
        }
    }
}
