using Alrevex.Import.Teksten;
using Alrevex.Import.Uurhoek;

namespace Alrevex.Import.Plan;

/// <summary>De keuzes achter het overzetten van kaarten. <see cref="IImportTeksten"/> zet daarbij de taal
/// <em>waarin</em> de import tekst maakt.</summary>
public sealed record ImportOpties(
    MapStructuur Structuur = MapStructuur.BoomOvernemen,
    string? OmhullendeMapNaam = null,
    string? VangnetMapNaam = null,
    bool NeemAfgeleideHoroscopenMee = true,
    IReadOnlyDictionary<int, VragenstellerKeuze>? Vragenstellers = null,
    IImportTeksten? Teksten = null)
{
    /// <summary>Werknaam van een importmap: de naam van de bron, gevolgd door "-import" en de datum.</summary>
    public static string StandaardMapNaam(string bronNaam, DateOnly datum) => $"{bronNaam}-import {datum:yyyy-MM-dd}";
}
