using System;
using System.Collections.Generic;
using System.Threading;

namespace Alrevex.Import.Uitwissel;

/// <summary>
/// Beschermt een gedeelde waarde met een slot.
///
/// <see cref="Betreed"/> neemt het slot en geeft een <see cref="Toegang"/>
/// terug; het slot wordt weer vrijgegeven bij <c>Dispose</c>, dus aan het
/// einde van het <c>using</c>-blok.
///
/// <see cref="Doorloop"/> doet hetzelfde voor een reeks die uit de waarde
/// wordt opgebouwd.
/// </summary>
internal sealed class Beveiligd<T> where T : class
{
    private readonly object _slot;
    private T _waarde;

    public Beveiligd(T waarde)
    {
        _slot = new object();
        _waarde = waarde;
    }

    public Toegang Betreed()
    {
        // Monitor is re-entrant: each Betreed needs its own Dispose on the same thread, or Exit
        // throws.
        Monitor.Enter(_slot);
        return new Toegang(_slot, _waarde);
    }

    /// <summary>
    /// Doorloopt een reeks die uit de waarde wordt gemaakt. Het maken van de
    /// reeks en elke stap worden onder het slot gedaan, telkens voorafgegaan
    /// door <paramref name="controle"/>; het slot wordt niet vastgehouden
    /// terwijl de aanroeper een element verwerkt. Het opruimen van de reeks
    /// gebeurt ook onder het slot.
    /// </summary>
    public IEnumerable<TItem> Doorloop<TItem>(
        Func<T, IEnumerable<TItem>> maak,
        Action<T>? controle = null)
    {
        var slot = _slot;

        IEnumerator<TItem> lezer;
        lock (slot)
        {
            controle?.Invoke(_waarde);
            lezer = maak(_waarde).GetEnumerator();
        }

        // The try starts only once lezer exists, so if maak or controle throws there is nothing to
        // dispose.
        try
        {
            while (true)
            {
                TItem item;
                lock (slot)
                {
                    controle?.Invoke(_waarde);
                    if (!lezer.MoveNext())
                    {
                        break;
                    }

                    item = lezer.Current;
                }

                // The lock is released before yielding, so other threads can enter while the
                // caller handles an element; the enumerator is only touched under the lock.
                yield return item;
            }
        }
        finally
        {
            // This also runs when the caller stops early, such as a break in foreach.
            lock (_slot)
            {
                lezer.Dispose();
            }
        }
    }

    /// <summary>
    /// Toegang tot de waarde terwijl het slot gehouden wordt; <c>Dispose</c>
    /// geeft het slot weer vrij.
    /// </summary>
    public readonly ref struct Toegang
    {
        private readonly object _slot;

        public Toegang(object slot, T waarde)
        {
            _slot = slot;
            Waarde = waarde;
        }

        public T Waarde { get; }

        public void Dispose() => Monitor.Exit(_slot);
    }
}
