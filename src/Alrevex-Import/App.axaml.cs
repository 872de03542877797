/*
 * Loads the XAML markup for the app, then, on a classic desktop lifetime, opens a HoofdVenster
 * built from the session given to the constructor.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using Alrevex.Import.Views;
using Alrevex.Import.Wizard.Views;


namespace Alrevex.Import
{
    public sealed class App : Application
    {
        private readonly ProgrammaSessie _sessie;
        public App(ProgrammaSessie sessie)
        {
            _sessie = sessie;
        }
        public override void Initialize() => AvaloniaXamlLoader.Load(this);

        public override void OnFrameworkInitializationCompleted()
        {
            // Under any other lifetime no main window is assigned here, so this code opens no
            // window.
            if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime levensduur)
            {
                levensduur.MainWindow = new HoofdVenster(_sessie);
            }
            base.OnFrameworkInitializationCompleted();
        }
    }
}
