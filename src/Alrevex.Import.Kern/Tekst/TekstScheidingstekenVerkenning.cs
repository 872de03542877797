namespace Alrevex.Import.Tekst;

/// <summary>
/// De uitkomst van het verkennen van een tekstbestand op zijn scheidingsteken: welk teken het
/// vermoedelijk is, en of dat zeker is. Dit is een voorstel, geen beslissing.
/// </summary>
/// <param name="Scheidingsteken">Het vermoedelijke scheidingsteken bij het waargenomen materiaal, of <c>null</c> als er geen splitsing was te zien.</param>
/// <param name="IsZeker">Of alle getelde regels dezelfde kolomindeling gaven.</param>
public sealed record TekstScheidingstekenVerkenning(char? Scheidingsteken, bool IsZeker);
