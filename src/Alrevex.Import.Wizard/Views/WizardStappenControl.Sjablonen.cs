using Alrevex.Import.ViewModels;

using Avalonia.Controls;
using Avalonia.Controls.Templates;

namespace Alrevex.Import.Wizard.Views;

public sealed partial class WizardStappenControl : UserControl
{
    /// <summary>Geeft de lijsten waarvoor een bouwer bestaat hun regelsjabloon.</summary>
    private void KoppelSjablonen()
    {
        Sjabloon<TekstDatumVolgordeWeergave>("DatumOptieLijst", BouwDatumvolgordeOptie);
        Sjabloon<string>("TekstMeldingLijst", BouwTekstRegel);
        Sjabloon<BoomRegel>("VoorbeeldLijst", BouwIngesprongenRegel);
        Sjabloon<string>("WaarschuwingLijst", BouwLijstRegel);
        Sjabloon<BeveiligdeMapRij>("PincodeLijst", BouwPincodeRegel);
    }

    private void Sjabloon<T>(string naam, Func<Control> bouw)
    {
        if (this.FindControl<ItemsControl>(naam) is { } lijst)
        {
            lijst.ItemTemplate = new FuncDataTemplate<T>((_, _) => bouw());
        }
    }
}
