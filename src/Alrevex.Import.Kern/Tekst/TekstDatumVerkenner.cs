namespace Alrevex.Import.Tekst;

using System.Linq;

/// <summary>
/// Bepaalt welke <see cref="TekstDatumVolgorde"/> de waarden van een kolom het
/// best past — en of dat ondubbelzinnig genoeg is om zonder te vragen te kiezen.
/// </summary>
/// <remarks>
/// Een getal voluit verraadt meteen de volgorde van alle andere datums in de
/// kolom: "31/05/1408" kan alleen DD-MM-JJJJ zijn, en geldt voor de hele kolom.
/// Een kolom gebruikt één volgorde, niet één per rij.
/// </remarks>
public static class TekstDatumVerkenner
{
    private static readonly TekstDatumVolgorde[] AlleVolgordes =
        [TekstDatumVolgorde.DagMaandJaar, TekstDatumVolgorde.MaandDagJaar, TekstDatumVolgorde.JaarMaandDag];

    /// <summary>Onderzoekt de steekproef; lege waarden worden genegeerd.</summary>
    public static TekstDatumKolomVerkenning Verken(IReadOnlyList<string> steekproefWaarden)
    {
        ArgumentNullException.ThrowIfNull(steekproefWaarden);

        // Only non-blank values count towards the choice of order, but Vertaal below still shows
        // every sample value, blanks included.
        var ingevuld = steekproefWaarden.Where(w => w.Trim().Length > 0).ToList();
        // Een waarde die in geen enkele volgorde een datum is, zegt niets over de volgorde.
        if (ingevuld.Count > 0 && ingevuld.All(w =>
                TekstDatumWaarden.ProbeerMetMaandnaam(w, out _) ||
                TekstDatumWaarden.ProbeerIso(w, out _) ||
                !AlleVolgordes.Any(v => TekstDatumWaarden.ProbeerNumeriekMetVolgorde(w, v, out _))))
        {
            // Every filled value reads the same whatever the order, so the suggested order is only
            // a placeholder and no proposals are built.
            return new TekstDatumKolomVerkenning(
                MoetBevestigen: false,
                Zekerheid: TekstDatumZekerheid.Ondubbelzinnig,
                VoorgesteldeVolgorde: TekstDatumVolgorde.DagMaandJaar,
                Voorstellen: []);
        }

        var zekerheid = BepaalZekerheid(ingevuld, out var overgebleven);
        // Only a single remaining order is proposed; with none or several left, DagMaandJaar is
        // the default suggestion.
        var voorgesteld = overgebleven.Count == 1
            ? overgebleven[0]
            : TekstDatumVolgorde.DagMaandJaar;

        var voorstellen = AlleVolgordes
            .Select(v => new TekstDatumVolgordeVoorstel(v, Vertaal(steekproefWaarden, v)))
            .ToList();

        return new TekstDatumKolomVerkenning(true, zekerheid, voorgesteld, voorstellen);
    }

    /// <summary>
    /// Haalt volgordes weg die bij een van de gescheiden cijferdatums een
    /// onmogelijke maand of een jaar op de verkeerde plaats opleveren.
    /// </summary>
    private static TekstDatumZekerheid BepaalZekerheid(
        IReadOnlyList<string> waarden, out List<TekstDatumVolgorde> overgebleven)
    {
        var kandidaten = new HashSet<TekstDatumVolgorde>(AlleVolgordes);
        foreach (var w in waarden)
        {
            // Een ISO-datum leest in elke volgorde hetzelfde en zegt dus niets over de volgorde.
            if (TekstDatumWaarden.ProbeerIso(w, out _) || !TekstDatumWaarden.ProbeerDrieGetallen(w, out var eerste, out var tweede, out var derde))
                continue;

            // "31/05/1408": the four-digit last part rules out year-first, and 31 above 12 in the
            // first part rules out month-first, so only DagMaandJaar is left.
            if (eerste < 1000 && derde >= 1000)
                kandidaten.Remove(TekstDatumVolgorde.JaarMaandDag);
            if (eerste >= 1000 && derde < 1000)
                kandidaten.Remove(TekstDatumVolgorde.DagMaandJaar);
            if (tweede < 1 || tweede > 12)
                kandidaten.Remove(TekstDatumVolgorde.DagMaandJaar);
            if (eerste < 1 || eerste > 12)
                kandidaten.Remove(TekstDatumVolgorde.MaandDagJaar);
        }

        overgebleven = AlleVolgordes.Where(kandidaten.Contains).ToList();
        // No order left and several orders left are both reported as NietTeBepalen.
        return overgebleven.Count switch
        {
            0 => TekstDatumZekerheid.NietTeBepalen,
            1 => TekstDatumZekerheid.EenVolgordeOvergebleven,
            _ => TekstDatumZekerheid.NietTeBepalen,
        };
    }

    private static IReadOnlyList<TekstDatumVoorbeeld> Vertaal(
        IReadOnlyList<string> waarden, TekstDatumVolgorde volgorde) =>
        waarden.Select(w => new TekstDatumVoorbeeld(w,
            TekstDatumWaarden.Probeer(w, volgorde, out var datum) ? datum : null)).ToList();
}
