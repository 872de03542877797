namespace Alrevex.Import.Wizard.Views;

using Alrevex.Import.ViewModels;

using Avalonia.Controls;

using System;

/// <summary>
/// Gedeeld venster voor de wizardschermen. Houdt het sluiten tegen zolang er
/// werk bezig is en geeft het werk vrij wanneer het venster gesloten is.
/// </summary>
public abstract class WizardHostVenster : Window {
  /// <param name="werk">Het import viewmodel.</param>
  /// <param name="sessie">De actieve wizard sessie.</param>
  protected WizardHostVenster(IWizardWerk werk, ProgrammaSessie sessie) {
    ArgumentNullException.ThrowIfNull(sessie);

    SluitBewaker sluitBewaker = new SluitBewaker(this, () => werk.IsWerkBezig, werk.AnnuleerWerk, werk.AnnuleerLichtWerk);
    // Mirrors the guard's waiting state onto the view model.
    sluitBewaker.WachtOpWerkGewijzigd += wacht => werk.SluitenTegengehouden = wacht;

    werk.PropertyChanged += (_, e) => {
      // Only IsWerkBezig changes reach the close guard; other property changes are ignored.
      if (e.PropertyName == nameof(IWizardWerk.IsWerkBezig)) {
        sluitBewaker.WerkGewijzigd();
      }
    };

    // Disposal waits for Closed, so the work stays alive while closing is still held back.
    Closed += (_, _) => werk.Dispose();
  }
}
