namespace Alrevex.Import.ViewModels;

/// <summary>Wie de vragensteller van een losse uurhoek wordt.</summary>
public enum VragenstellerSoort
{
    /// <summary>Een persoon uit de database of uit deze import.</summary>
    Bestaande,

    /// <summary>Een nieuwe persoon onder een opgegeven naam.</summary>
    Nieuwe,

    /// <summary>De uurhoek wordt niet geïmporteerd.</summary>
    Overslaan,
}
