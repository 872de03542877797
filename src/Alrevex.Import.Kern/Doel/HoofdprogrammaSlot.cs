using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Alrevex.Import.Doel;

/// <summary>
/// Slot dat nagaat of Alrevex zelf draait: eerst via het proces, daarna via een
/// benoemde mutex (<see cref="Probeer"/>), zodat een invoer nooit parallel loopt
/// met het hoofdprogramma.
/// </summary>
public sealed class HoofdprogrammaSlot : IDisposable
{
    private Mutex? _mutex;

    private HoofdprogrammaSlot(
        SlotUitkomst uitkomst,
        Mutex? mutex)
    {
        Uitkomst = uitkomst;
        _mutex = mutex;
    }

    /// <summary>De uitslag van het pakken</summary>
    public SlotUitkomst Uitkomst { get; }

    /// <summary>True als het slot verkregen is.</summary>
    public bool IsVerkregen => Uitkomst == SlotUitkomst.Verkregen;

    /// <summary>Probeert het slot te verkrijgen.</summary>
    public static HoofdprogrammaSlot Probeer()
    {
        // The process check runs first; when it reports Alrevex, no mutex is created at all.
        if (ProcesControle())
        {
            return new HoofdprogrammaSlot(SlotUitkomst.AlrevexProcesGevonden, null);
        }

        Mutex mutex;
        bool eerste;
        try
        {
            (mutex, eerste) = MutexFabriek();
        }
        catch (UnauthorizedAccessException)
        {
            // Denied access to the named mutex means it already exists under another owner, so
            // this counts as running.
            return new HoofdprogrammaSlot(SlotUitkomst.AlrevexDraait, null);
        }
        catch (IOException)
        {
            // In this case and the next, the slot reports Verkregen while holding no mutex, so
            // Dispose has nothing to release.
            return new HoofdprogrammaSlot(SlotUitkomst.Verkregen, null);
        }
        catch (WaitHandleCannotBeOpenedException)
        {
            return new HoofdprogrammaSlot(SlotUitkomst.Verkregen, null);
        }

        // new Mutex(true, ..., out eerste) grants initial ownership only when it created the
        // mutex; false means another holder has the name.
        if (eerste)
        {
            return new HoofdprogrammaSlot(SlotUitkomst.Verkregen, mutex);
        }

        // The handle is closed without a release, because this thread was never given ownership.
        mutex.Dispose();
        return new HoofdprogrammaSlot(SlotUitkomst.AlrevexDraait, null);
    }

    /// <summary>True als er een ander proces met de naam Alrevex draait.</summary>
    public static bool DraaitVolgensProces()
    {
        Process[] processen;
        try
        {
            // InvalidOperationException is treated as "not running".
            processen = Process.GetProcessesByName("Alrevex");
        }
        catch (InvalidOperationException)
        {
            return false;
        }

        try
        {
            var eigenId = Environment.ProcessId;
            // This process is excluded in case it itself carries the name Alrevex.
            return processen.Any(p => p.Id != eigenId);
        }
        finally
        {
            // Each Process holds a handle, so all are disposed even when Any throws.
            foreach (var proces in processen)
            {
                proces.Dispose();
            }
        }
    }

    /// <summary>Geeft de mutex vrij, als die in bezit is.</summary>
    public void Dispose()
    {
        // Exchange makes Dispose idempotent: only the first call, even among concurrent ones, gets
        // the mutex.
        var mutex = Interlocked.Exchange(ref _mutex, null);
        if (mutex is null)
        {
            return;
        }

        try
        {
            // ReleaseMutex only succeeds on the owning thread; from another thread the
            // ApplicationException is swallowed and the handle is still closed.
            mutex.ReleaseMutex();
        }
        catch (ApplicationException)
        {
            // niet in bezit van deze thread
        }
        catch (ObjectDisposedException)
        {
            // al vrijgegeven
        }

        mutex.Dispose();
    }

    /// <summary>De procescontrole; vervangbaar in tests.</summary>
    internal static Func<bool> ProcesControle { get; set; } = DraaitVolgensProces;

    /// <summary>Vormt de mutex en meldt of deze nieuw aangemaakt is.</summary>
    internal static Func<(Mutex mutex, bool eerste)> MutexFabriek { get; set; } =
        () => (new Mutex(true, AlrevexDoel.MutexNaam, out var eerste), eerste);
}
