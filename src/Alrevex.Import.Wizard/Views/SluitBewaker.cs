namespace Alrevex.Import.Wizard.Views;

using Avalonia.Controls;
using Avalonia.Threading;

using System;

/// <summary>
/// Houdt het sluiten van een venster tegen zolang er werk loopt. Het eerste sluiten breekt het
/// lichte werk af (lezen, verkennen, plannen) en laat een lopende import of het opslaan van het
/// rapport afmaken; een volgende poging breekt al het werk af. Is het werk klaar, dan sluit het
/// venster alsnog.
/// </summary>
public sealed class SluitBewaker {
  private readonly Window _venster;
  private readonly Func<bool> _isBezig;
  private readonly Action _annuleerWerk;
  private readonly Action _annuleerLichtWerk;
  private bool _wacht;

  /// <param name="venster">Het venster waarvan het sluiten bewaakt wordt.</param>
  /// <param name="isBezig">Of er nu werk loopt.</param>
  /// <param name="annuleerWerk">Breekt al het werk af.</param>
  /// <param name="annuleerLichtWerk">Breekt alleen het lichte werk af.</param>
  public SluitBewaker(Window venster, Func<bool> isBezig, Action annuleerWerk, Action annuleerLichtWerk) {
    _venster = venster;
    _isBezig = isBezig;
    _annuleerWerk = annuleerWerk;
    _annuleerLichtWerk = annuleerLichtWerk;
    _venster.Closing += OpSluiten;
  }

  /// <summary>Gaat af wanneer het venster op het werk gaat wachten (<see langword="true"/>) of daarmee stopt.</summary>
  public event Action<bool>? WachtOpWerkGewijzigd;

  /// <summary>Meldt dat het werk begonnen of gestopt is; wacht het venster en is het werk klaar, dan sluit het.</summary>
  public void WerkGewijzigd() {
    // Acts only while the window is waiting and the work has stopped; otherwise nothing changes.
    if (!_wacht || _isBezig()) {
      return;
    }

    _wacht = false;
    WachtOpWerkGewijzigd?.Invoke(false);
    // The close is posted to the UI thread rather than called here. By then _wacht is false and
    // the work is idle, so OpSluiten lets it through.
    Dispatcher.UIThread.Post(_venster.Close);
  }

  private void OpSluiten(object? afzender, WindowClosingEventArgs e) {
    // While idle, the window closes normally.
    if (!_isBezig()) {
      return;
    }

    e.Cancel = true;
    // A second close attempt while already waiting cancels all work, including an import or report
    // save.
    if (_wacht) {
      _annuleerWerk();
      return;
    }

    _wacht = true;
    WachtOpWerkGewijzigd?.Invoke(true);
    _annuleerLichtWerk();
  }
}
