using Alrevex.Import.ViewModels;

using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Alrevex.Import.Wizard.Views;

public sealed partial class WizardStappenControl : UserControl
{
    public WizardStappenControl()
    {
        InitializeComponent();
        // This must follow InitializeComponent, because FindControl finds the named lists only
        // once the XAML is loaded.
        KoppelSjablonen();

        // Zodra de DataContext beschikbaar is, geeft de control het
        // viewmodel een LinkOpener die webadressen via dit venster opent.
        DataContextChanged += (_, _) =>
        {
            // An opener that is already set is kept.
            if (DataContext is WizardViewModel vm && vm.LinkOpener is null)
            {
                vm.LinkOpener = new AvaloniaLinkOpener(this);
            }
        };
    }

    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);
}
