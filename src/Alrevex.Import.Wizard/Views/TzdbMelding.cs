namespace Alrevex.Import.Wizard.Views;

using Alrevex.Import.Astroscoop;
using Alrevex.Import.Teksten;

using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Layout;

using System;
using System.Diagnostics;
using System.Threading.Tasks;

/// <summary>
/// Toont wanneer nodig een eenvoudige, zelfstandige melding over het ontbrekende
/// <c>resources/tzdb.nzd</c>, los van het importvenster.
/// </summary>
public static class TzdbMelding {
  /// <summary>
  /// Het venster waarop deze melding is geopend, of <see langword="null"/>
  /// wanneer er geen melding wordt getoond.
  /// </summary>
  internal static Window? OpenMelding { get; private set; }

  /// <summary>
  /// Toont de melding, maar voert een uitzondering niet door
  /// (zie <see cref="ToonVeiligAsync(Window, Func{Window, Task})"/>).
  /// </summary>
  /// <param name="eigenaar">Het venster waarop de melding wordt geopend.</param>
  public static Task ToonVeiligAsync(Window eigenaar) {
    // Runs the real display through the variant that logs instead of throwing.
    return ToonVeiligAsync(eigenaar, ToonAlsNodigAsync);
  }

  /// <summary>
  /// Voert de gegeven toonactie uit en logt een uitzondering in plaats van
  /// die door te geven. Is <c>internal</c> zodat testen een eigen toonactie
  /// kunnen meegeven.
  /// </summary>
  /// <param name="eigenaar">Venster waarop de melding geopend wordt.</param>
  /// <param name="toon">De actie die de melding toont.</param>
  internal static async Task ToonVeiligAsync(Window eigenaar, Func<Window, Task> toon) {
    try {
      await toon(eigenaar);
    }
    catch (Exception e) {
      Trace.TraceError("[Tzdb] De melding over het ontbrekende resources/tzdb.nzd kon niet getoond worden: " + e);
    }
  }

  /// <summary>Toont de melding op het eigenaar venster, wanneer deze nodig is.</summary>
  public static async Task ToonAlsNodigAsync(Window eigenaar) {
    ArgumentNullException.ThrowIfNull(eigenaar);
    // When no notice is needed, no window is made and OpenMelding stays null.
    if (!TzdbControle.MoetMelden) {
      return;
    }

    // Uses the current language at this moment, not a language chosen later in the wizard.
    IImportTeksten teksten = Taal.Huidig;

    var sluiten = new Button {
      Content = teksten.Sluiten,
      HorizontalAlignment = HorizontalAlignment.Right,
      MinWidth = 96
    };

    var venster = new Window {
      Title = teksten.VensterTitel,
      Width = 520,
      SizeToContent = SizeToContent.Height,
      CanResize = false,
      WindowStartupLocation = WindowStartupLocation.CenterOwner,
      Content = new StackPanel {
        Margin = new Avalonia.Thickness(20),
        Spacing = 16,
        Children = {
          new TextBlock {
            Text = teksten.TzdbOntbreekt,
            TextWrapping = Avalonia.Media.TextWrapping.Wrap
          },
          sluiten
        }
      }
    };

    sluiten.Click += (_, _) => venster.Close();

    // OpenMelding points at the window only while the dialog is open. The finally clears it even
    // if ShowDialog throws.
    OpenMelding = venster;
    try {
      // Completes only when the dialog is closed.
      await venster.ShowDialog(eigenaar);
    }
    finally {
      OpenMelding = null;
    }
  }
}
