using Alrevex.Import.Bron;

namespace Alrevex.Import.Tekst;

/// <summary>
/// Het advies voor één kandidaat-scheidingsteken: in hoeveel waarden van het materiaal
/// het teken voorkomt, met de eerste zulke waarde (ingekort) als voorbeeld.
/// </summary>
public sealed record TekstScheidingstekenAdvies(char Teken, int Botsingen, string Voorbeeld)
{
    /// <summary>Geen enkele waarde bevat het teken.</summary>
    public bool IsSchoon => Botsingen == 0;
}

/// <summary>
/// Onderzoekt welke kandidaat-scheidingstekens botsen met de waarden in het materiaal,
/// en beveelt er een aan.
/// </summary>
public static class TekstScheidingstekenAdviseur
{
    /// <summary>De kandidaten, in volgorde van voorkeur.</summary>
    public static readonly char[] Kandidaten = ['\t', ';', ','];

    /// <summary>
    /// Examples longer than 60 characters are cut to 60 and get an ellipsis, so a 75-character
    /// value shows as its first 60 characters plus "…".
    /// </summary>
    private const int VoorbeeldLengte = 60;

    /// <summary>
    /// Het onderzoek over de pagina's van de inhoud.
    /// </summary>
    public static IReadOnlyList<TekstScheidingstekenAdvies> Onderzoek(BronInhoud inhoud)
    {
        ArgumentNullException.ThrowIfNull(inhoud);
        // Hands the pages view of the content to the overload below, which does the counting.
        return Onderzoek(inhoud.Paginas());
    }

    /// <summary>
    /// Voor elk van de kandidaten het aantal waarden met het teken en de eerste waarde
    /// die botste.
    /// </summary>
    public static IReadOnlyList<TekstScheidingstekenAdvies> Onderzoek(IBronInhoud inhoud)
    {
        ArgumentNullException.ThrowIfNull(inhoud);
        var botsingen = new int[Kandidaten.Length];
        var voorbeelden = new string?[Kandidaten.Length];
        foreach (var waarde in AlleWaarden(inhoud))
        {
            // Null and empty values hold no separator, so they are skipped and never counted.
            if (string.IsNullOrEmpty(waarde))
            {
                continue;
            }
            for (var k = 0; k < Kandidaten.Length; k++)
            {
                // A value counts once per candidate, however often the character occurs in it, and
                // it can count for several candidates at once.
                if (waarde.Contains(Kandidaten[k], StringComparison.Ordinal))
                {
                    botsingen[k]++;
                    // Only the first colliding value is kept as the example; later collisions
                    // leave it unchanged.
                    voorbeelden[k] ??= waarde;
                }
            }
        }
        // There is always one entry per candidate, in the order of Kandidaten, even when nothing
        // collides; Voorbeeld is then null.
        return Enumerable.Range(0, Kandidaten.Length)
            .Select(k => new TekstScheidingstekenAdvies(Kandidaten[k], botsingen[k], Kort(voorbeelden[k])))
            .ToList();
    }

    /// <summary>
    /// Het advies: het eerste schone teken in de lijst; anders het teken dat het minst
    /// botst, bij gelijke stand het eerste in de lijst. Zonder adviezen de tab.
    /// </summary>
    public static char Aanbevolen(IReadOnlyList<TekstScheidingstekenAdvies> adviezen)
    {
        ArgumentNullException.ThrowIfNull(adviezen);
        if (adviezen.Count == 0)
        {
            return '\t';
        }
        // OrderBy is stable, so on equal counts the earlier candidate wins: tab 3, semicolon 1,
        // comma 1 gives the semicolon.
        return adviezen.FirstOrDefault(a => a.IsSchoon)?.Teken ?? adviezen.OrderBy(a => a.Botsingen).First().Teken;
    }

    /// <summary>
    /// De waarden waarin een scheidingsteken kan botsen: de namen van de mappen en de
    /// naam-, plaats- en notitievelden van de personen.
    /// </summary>
    private static IEnumerable<string> AlleWaarden(IBronInhoud inhoud)
    {
        foreach (var map in inhoud.Mappen)
        {
            yield return map.Naam;
        }
        foreach (var persoon in inhoud.AllePersonen(BronInhoudExtensies.StandaardPagina))
        {
            yield return persoon.Voornaam;
            yield return persoon.Tussenvoegsels;
            yield return persoon.Achternaam;
            yield return persoon.GeboorteStad;
            yield return persoon.GeboorteLand;
            yield return persoon.Notities;
        }
    }

    private static string? Kort(string? waarde) =>
        waarde == null
            ? null
            : waarde.Length <= VoorbeeldLengte ? waarde : waarde[..VoorbeeldLengte] + "…";
}
