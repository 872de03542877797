namespace Alrevex.Import.Wizard.Views;

/// <summary>Eén run van het programma: van het opstarten tot het sluiten van het laatste venster.</summary>
public sealed class ProgrammaSessie
{
}
