namespace Alrevex.Import.Meldingen;

/// <summary>Meldingen samengevat voor de overzichten en het rapport van de wizard.</summary>
public static class MeldingSamenvatting
{
    /// <summary>De meldingen, gebundeld op <see cref="Melding.Soort"/> met tellingen; de vaakst voorkomende
    /// soort eerst. De meldingen worden één keer doorlopen.</summary>
    public static IReadOnlyList<MeldingGroep> Groepeer(IEnumerable<Melding> meldingen, CancellationToken ct = default)
    {
        ArgumentNullException.ThrowIfNull(meldingen);

        // volgorde records first appearance; eerste keeps the first melding of each soort.
        var volgorde = new List<MeldingSoort>();
        var eerste = new Dictionary<MeldingSoort, Melding>();
        var aantal = new Dictionary<MeldingSoort, long>();
        foreach (var melding in meldingen)
        {
            ct.ThrowIfCancellationRequested();
            // Example: kinds A, B, A, C give A with 2, then B and C with 1 each, in order of
            // appearance.
            if (aantal.TryGetValue(melding.Soort, out var n)) aantal[melding.Soort] = n + 1;
            else { volgorde.Add(melding.Soort); eerste[melding.Soort] = melding; aantal[melding.Soort] = 1; }
        }

        // De vaakst voorkomende soort eerst; bij gelijke aantallen blijft de volgorde van verschijnen staan.
        return volgorde.Select(soort => new MeldingGroep(soort, eerste[soort], aantal[soort]))
            .OrderByDescending(g => g.Aantal).ToList();
    }

    /// <summary>De eerste <paramref name="max"/> meldingen plus het totale aantal, in één doorloop.</summary>
    public static (IReadOnlyList<Melding> Eerste, long Totaal) EersteEnTotaal(
        IEnumerable<Melding> meldingen, int max, CancellationToken ct = default)
    {
        ArgumentNullException.ThrowIfNull(meldingen);
        ArgumentOutOfRangeException.ThrowIfNegative(max);

        // Initial capacity is capped at 1024, so a large max does not allocate up front. With max
        // 0 the method only counts.
        var eerste = new List<Melding>(Math.Min(max, 1024));
        long totaal = 0;
        foreach (var melding in meldingen)
        {
            ct.ThrowIfCancellationRequested();
            totaal++;
            // Enumeration continues after the list is full, to get the total.
            if (eerste.Count < max) eerste.Add(melding);
        }
        return (eerste, totaal);
    }
}
