using System.Text;

namespace Alrevex.Import.Bron;

/// Een persoon met zijn positie in de bron.
public readonly record struct PersoonOpPlaats(
    long Plaats,
    BronPersoon Persoon);

/// Een groep van minimaal twee personen die dezelfde naam hebben,
/// met hun id's en het aantal id's dat niet meer in de lijst past.
public readonly record struct MogelijkeDubbele(
    long EerstePlaats,
    string Naam,
    string Ids,
    int Meer = 0);

/// <summary>
/// Het op naam zoeken naar personen die hetzelfde zijn.
/// </summary>
public static class NaamDubbelen
{
    /// <summary>
    /// Hoeveel id's er hoogstens in <see cref="MogelijkeDubbele.Ids"/> opgenomen worden
    /// (de rest telt alleen mee in <see cref="MogelijkeDubbele.Meer"/>).
    /// </summary>
    public const int MaxIds = 50;

    /// <summary>
    /// Zoekt binnen één groep de personen die, zonder op hoofdletters te letten,
    /// dezelfde volledige naam hebben, in de volgorde waarin de namen voor het eerst voorkomen.
    /// </summary>
    /// <param name="leden">
    /// (positie, persoonId, volledige naam) van elk lid van de groep.
    /// </param>
    public static IReadOnlyList<MogelijkeDubbele> UitGroep(
        IEnumerable<(long Plaats, int PersoonId, string VolledigeNaam)> leden)
    {
        ArgumentNullException.ThrowIfNull(leden);

        // Names are matched with BronNaam.Vergelijker; the spelling of the first occurrence
        // becomes Naam.
        var tellers = new Dictionary<string, Teller>(BronNaam.Vergelijker);
        var volgorde = new List<Teller>();

        foreach (var (plaats, persoonId, naam) in leden)
        {
            if (!tellers.TryGetValue(naam, out var teller))
            {
                // No StringBuilder is made for the first occurrence. Names that occur once cost
                // only a Teller.
                teller = new Teller(plaats, naam, persoonId);
                tellers[naam] = teller;
                volgorde.Add(teller);
                continue;
            }

            teller.Aantal++;
            // For example, 53 people with one name: the first id plus 49 appended ids gives 50 in
            // Ids, and Meer becomes 3.
            if (teller.Aantal <= MaxIds)
                (teller.Ids ??= new StringBuilder().Append(teller.EersteId))
                    .Append(", ").Append(persoonId);
        }

        // Ids is never null here. Aantal > 1 means the second hit (Aantal 2, within MaxIds)
        // created it.
        return volgorde
            .Where(t => t.Aantal > 1)
            .Select(t => new MogelijkeDubbele(
                t.EerstePlaats,
                t.Naam,
                t.Ids!.ToString(),
                Math.Max(0, t.Aantal - MaxIds)))
            .ToList();
    }

    /// <summary>
    /// Telt de personen met één naam; de id's worden pas bij de tweede treffer verzameld.
    /// </summary>
    private sealed class Teller(long eerstePlaats, string naam, int id)
    {
        public long EerstePlaats { get; } = eerstePlaats;
        public string Naam { get; } = naam;
        public int EersteId { get; } = id;
        public int Aantal { get; set; } = 1;
        public StringBuilder? Ids { get; set; }
    }
}
