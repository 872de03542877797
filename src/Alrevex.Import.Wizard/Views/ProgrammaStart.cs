namespace Alrevex.Import.Wizard.Views;

using Alrevex.Import.Uitwissel;

using Avalonia;

using System;

/// <summary>
/// Start het programma: ruimt de werkmap op, legt de map voor de sorteerbestanden vast,
/// draait het venster en ruimt na het sluiten weer op.
/// </summary>
public static class ProgrammaStart {
  /// <param name="bouw">Maakt de <see cref="AppBuilder"/> voor de sessie.</param>
  /// <param name="args">De argumenten van de opdrachtregel.</param>
  public static void Draai(Func<ProgrammaSessie, AppBuilder> bouw, string[] args) {
    ArgumentNullException.ThrowIfNull(bouw);

    // The work folder is cleared before anything else runs.
    WerkmapOpruiming.RuimOpBijStart();
    bool sorteerMapGezet = SorteerMap.ZetVoorDitProces();
    try {
      bouw(new ProgrammaSessie()).StartWithClassicDesktopLifetime(args);
    }
    finally {
      WerkmapOpruiming.WachtOpOpruimenBijEinde();
      if (sorteerMapGezet) {
        SorteerMap.Herstel();
      }
    }
  }
}
