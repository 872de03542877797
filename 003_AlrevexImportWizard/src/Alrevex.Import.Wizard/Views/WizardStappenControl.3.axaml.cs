using Avalonia.Controls;

namespace Alrevex.Import.Wizard.Views;

public sealed partial class WizardStappenControl : UserControl
{
    public WizardStappenControl() => InitializeComponent();
}
