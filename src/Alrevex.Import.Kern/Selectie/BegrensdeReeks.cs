using System.Collections.Generic;

namespace Alrevex.Import.Selectie;

/// <summary>Houdt de eerste items tot een maximum vast en telt alle toegevoegde items.</summary>
internal sealed class BegrensdeReeks<T>
{
    private int _max;
    private readonly List<T> _eerste;

    public BegrensdeReeks(int max)
    {
        _max = max;
        _eerste = new List<T>();
    }

    public IReadOnlyList<T> Eerste => _eerste;

    public long Totaal { get; private set; }

    public bool Vol => _eerste.Count >= _max;

    /// <summary>
    /// Every call raises Totaal, but only the first max items are kept; max zero or below keeps
    /// none.
    /// </summary>
    public void Voeg(T item)
    {
        Totaal++;
        if (!Vol)
        {
            _eerste.Add(item);
        }
    }

    /// <summary>
    /// Counts an item without storing it.
    /// </summary>
    public void TelMee()
    {
        Totaal++;
    }
}
