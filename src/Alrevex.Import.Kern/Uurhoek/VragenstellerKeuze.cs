namespace Alrevex.Import.Uurhoek;

/// <summary>
/// Wat de gebruiker in de dialoog besloot over wie de uurhoek stelt.
/// </summary>
public abstract record VragenstellerKeuze;

/// <summary>Een persoon die in de doeldatabase al bestaat.</summary>
public sealed record BestaandeVragensteller(int PersoonId, string Naam) : VragenstellerKeuze;

/// <summary>
/// Een persoon uit een bron van de import.
/// </summary>
public sealed record VragenstellerUitImport(int BronId) : VragenstellerKeuze;

/// <summary>
/// Een nieuwe persoon met alleen een naam.
/// </summary>
public sealed record NieuweVragensteller(string Naam) : VragenstellerKeuze;

/// <summary>De uurhoek wordt niet toegevoegd.</summary>
public sealed record UurhoekOverslaan : VragenstellerKeuze;
