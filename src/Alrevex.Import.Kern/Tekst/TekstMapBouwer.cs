namespace Alrevex.Import.Tekst;

using Alrevex.Import.Bron;
using Alrevex.Import.Meldingen;

/// <summary>
/// Bouwt de mappenlijst uit mapnamen die als tekst voorkomen.
/// </summary>
/// <remarks>
/// Een tekstbestand kent geen maphiërarchie: de kolommen map en submap vormen
/// er een. Een submap zonder map wordt zelf een map, met een melding.
/// </remarks>
public sealed class TekstMapBouwer
{
    private readonly List<BronMap> _mappen = [];
    /// <summary>
    /// Map names are compared case-insensitively, so "Foto" and "foto" share one id, and the name
    /// seen first is the one kept.
    /// </summary>
    private readonly Dictionary<string, int> _rootPerNaam = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Submaps are keyed by their parent, so the same submap name under two maps gives two entries.
    /// </summary>
    private readonly Dictionary<(int Ouder, string Naam), int> _subPerOuderEnNaam =
        new(SubmapVergelijker.Instance);

    /// <summary>De mappen die tot nu toe gezien zijn, in volgorde van toevoegen.</summary>
    public IReadOnlyList<BronMap> Mappen => _mappen;

    /// <summary>
    /// Zet één regel om in de id waarvoor hij geldt.
    /// </summary>
    /// <param name="mapRuw"><c>null</c>, leeg of spaties: geen map.</param>
    /// <param name="submapRuw"><c>null</c>, leeg of spaties: de regel hoort bij de map zelf.</param>
    /// <returns>
    /// De id van de map of submap, of <c>null</c> als de regel geen map heeft.
    /// </returns>
    public int? VoegToe(string? mapRuw, string? submapRuw, List<Melding> meldingen)
    {
        ArgumentNullException.ThrowIfNull(meldingen);

        var map = Schoon(mapRuw);
        var submap = Schoon(submapRuw);
        if (map is null && submap is null)
            return null;

        if (map is null)
        {
            // The submap name is reported and then used as a root map, so later rows that use the
            // same name as a map get the same id.
            meldingen.Add(new Melding(MeldingSoort.SubmapZonderMap, submap, null));
            map = submap;
            submap = null;
        }

        var rootId = RootId(map);
        // A submap that has the same name as a root map still gets its own entry under that root.
        return submap is null ? rootId : SubId(rootId, submap);
    }

    /// <summary>
    /// Bouwt de mappenlijst uit de mapkolommen van alle regels; de submap van een
    /// regel komt onder zijn map te hangen.
    /// </summary>
    /// <param name="rijen">Per regel: <c>(maprauw, submaprauw)</c>.</param>
    /// <param name="mapIdPerRij">De id, of <c>null</c>, per regel.</param>
    public static IReadOnlyList<BronMap> Bouw(
        IReadOnlyList<(string? Map, string? Submap)> rijen,
        List<Melding> meldingen,
        out IReadOnlyList<int?> mapIdPerRij)
    {
        ArgumentNullException.ThrowIfNull(rijen);
        ArgumentNullException.ThrowIfNull(meldingen);

        var bouwer = new TekstMapBouwer();
        var ids = new List<int?>(rijen.Count);
        foreach (var (map, submap) in rijen)
            ids.Add(bouwer.VoegToe(map, submap, meldingen));
        mapIdPerRij = ids;
        return bouwer.Mappen;
    }

    private static string? Schoon(string? tekst) =>
        string.IsNullOrWhiteSpace(tekst) ? null : tekst.Trim();

    private int RootId(string naam)
    {
        if (_rootPerNaam.TryGetValue(naam, out var id))
            return id;

        // The id is always the index in _mappen, so Mappen[id] is that map, and an OuderId always
        // points to an earlier entry.
        id = _mappen.Count;
        _mappen.Add(new BronMap(id, naam, OuderId: null));
        _rootPerNaam[naam] = id;
        return id;
    }

    private int SubId(int ouderId, string naam)
    {
        var sleutel = (ouderId, naam);
        if (_subPerOuderEnNaam.TryGetValue(sleutel, out var id))
            return id;

        id = _mappen.Count;
        _mappen.Add(new BronMap(id, naam, OuderId: ouderId));
        _subPerOuderEnNaam[sleutel] = id;
        return id;
    }

    private sealed class SubmapVergelijker : IEqualityComparer<(int Ouder, string Naam)>
    {
        public static readonly SubmapVergelijker Instance = new();

        public bool Equals((int Ouder, string Naam) x, (int Ouder, string Naam) y) =>
            x.Ouder == y.Ouder && string.Equals(x.Naam, y.Naam, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Upper-casing the name keeps the hash in step with the case-insensitive Equals above.
        /// </summary>
        public int GetHashCode((int Ouder, string Naam) obj) =>
            HashCode.Combine(obj.Ouder, obj.Naam.ToUpperInvariant());
    }
}
