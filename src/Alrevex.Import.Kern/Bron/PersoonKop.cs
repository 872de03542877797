namespace Alrevex.Import.Bron;

/// <summary>Een persoon in een zoekresultaat: bron-id en volledige naam.</summary>
public sealed record PersoonKop(int Id, string Naam);
