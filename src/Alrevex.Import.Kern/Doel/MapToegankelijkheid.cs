using System;
using System.Collections.Generic;
using System.Linq;

namespace Alrevex.Import.Doel;

/// <summary>
/// Beslist per beveiligingsmap of die toegankelijk is
/// als pure setdefinitie:
///
///     Toegankelijk(m) = NIET(m of een voorouder
///                     een niet-lege pincode heeft EN niet
///                     in de sessieset staat)
///
/// Een map zonder parent is een wortel; de mappenhiërarchie
/// is een boom, dus elke map heeft
/// hoogstens één pad naar de wortel.
/// </summary>
public sealed class MapToegankelijkheid
{
    /// <summary>
    /// Only inaccessible ids are stored, so an id that never appeared in mappen counts as
    /// accessible.
    /// </summary>
    private readonly HashSet<int> _ontoegankelijk = new();

    public MapToegankelijkheid(
        IReadOnlyList<BeveiligingsMapRij> mappen,
        IReadOnlySet<int> ontgrendeldeMapIds)
    {
        ArgumentNullException.ThrowIfNull(mappen);
        ArgumentNullException.ThrowIfNull(ontgrendeldeMapIds);

        // ParentMapId NULL is een wortel. De
        // boom bouwen via kinderlijsten per ouder.
        var kinderenPerOuder = mappen
            .Where(m => m.ParentMapId != null)
            .GroupBy(m => m.ParentMapId!.Value)
            .ToDictionary(g => g.Key, g => g.ToList());

        // The bezocht set is shared by both passes, so a map reached from a root is never visited
        // again as an orphan.
        var bezocht = new HashSet<int>();
        foreach (var wortel in mappen.Where(m => m.ParentMapId == null))
            Doorloop(wortel, ouderVergrendeld: false,
                 kinderenPerOuder, ontgrendeldeMapIds, bezocht);

        // Mappen die vanaf geen wortel bereikbaar zijn
        // (ontbrekende ouder of een cyclus) gelden als
        // vergrendeld, samen met alles eronder.
        foreach (var wees in mappen.Where(m => !bezocht.Contains(m.Id)))
            Doorloop(wees, ouderVergrendeld: true,
                 kinderenPerOuder, ontgrendeldeMapIds, bezocht);
    }

    private void Doorloop(
        BeveiligingsMapRij map,
        bool ouderVergrendeld,
        Dictionary<int, List<BeveiligingsMapRij>> kinderenPerOuder,
        IReadOnlySet<int> ontgrendeldeMapIds,
        HashSet<int> bezocht)
    {
        // Elke map hoogstens één keer bezoeken, zodat
        // parent-cycli niet eindeloos doorlopen.
        if (!bezocht.Add(map.Id)) return;

        // A null or empty PincodeHash means no pincode.
        bool mapVergrendeld = !string.IsNullOrEmpty(map.PincodeHash)
                              && !ontgrendeldeMapIds.Contains(map.Id);
        // Locking is inherited: a root with an unentered pincode makes its pincode-less child
        // inaccessible too, and unlocking the child alone does not help.
        bool ontoegankelijk = ouderVergrendeld || mapVergrendeld;

        if (ontoegankelijk) _ontoegankelijk.Add(map.Id);

        // The recursion depth equals the depth of the tree.
        if (kinderenPerOuder.TryGetValue(map.Id, out var kinderen))
        {
            foreach (var kind in kinderen)
                Doorloop(kind, ontoegankelijk, kinderenPerOuder,
                     ontgrendeldeMapIds, bezocht);
        }
    }

    public bool IsToegankelijk(int mapId) =>
        !_ontoegankelijk.Contains(mapId);
}
