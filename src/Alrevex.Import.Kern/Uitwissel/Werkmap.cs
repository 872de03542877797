/*
 * Creates temporary working directories under a root, each named by a GUID and guarded by a
 * sibling lock file. The lock is held open exclusively and deleted on close while the directory is
 * in use. Before a new directory is made, Maak sweeps the root, deleting directories whose lock
 * can be opened or that have none, and orphaned lock files. A process-wide set records the
 * directories still alive here. Dispose deletes the directory, releases the lock and wakes
 * WachtOpOpruimen, which waits on the same monitor until no live directory under a root remains or
 * time runs out.
 */
using System.Diagnostics;

namespace Alrevex.Import.Uitwissel;

/// <summary>
/// Een tijdelijke werkmap onder een wortel, vastgehouden door een slotbestand naast de map.
/// </summary>
internal sealed class Werkmap : IDisposable
{
    internal const string SlotAchtervoegsel = ".lock";
    private const int MaximumSlotPogingen = 5;

    /// <summary>
    /// Full paths of undisposed directories in this process, changed only under _levendSlot, which
    /// is also the monitor WachtOpOpruimen waits on.
    /// </summary>
    private static readonly HashSet<string> _levend = [];
    private static readonly object _levendSlot = new();

    /// <summary>
    /// Test hook replacing File.Exists in NeemSlot; being thread-static, it affects only the thread
    /// that set it.
    /// </summary>
    [ThreadStatic]
    private static Func<string, bool>? _slotBestaatControle;

    private readonly FileStream _slot;
    private readonly string _sleutel;
    private bool _opgeruimd;

    private Werkmap(string pad, FileStream slot)
    {
        Pad = pad;
        _slot = slot;
        _sleutel = Path.GetFullPath(pad);
        lock (_levendSlot)
        {
            _levend.Add(_sleutel);
        }
    }

    internal static void ZetSlotBestaatControleVoorToets(Func<string, bool>? controle)
    {
        _slotBestaatControle = controle;
    }

    /// <summary>
    /// Wacht tot alle levende werkmappen onder de wortel opgeruimd zijn, hoogstens de gegeven tijd.
    /// </summary>
    public static bool WachtOpOpruimen(string wortel, TimeSpan max)
    {
        // The root is made a full path without trailing separator so it can match
        // Path.GetDirectoryName of the stored keys, compared case-insensitively.
        string map = Path.TrimEndingDirectorySeparator(Path.GetFullPath(wortel));
        Stopwatch klok = Stopwatch.StartNew();
        lock (_levendSlot)
        {
            while (_levend.Any(pad => string.Equals(Path.GetDirectoryName(pad), map, StringComparison.OrdinalIgnoreCase)))
            {
                TimeSpan rest = max - klok.Elapsed;
                if (rest <= TimeSpan.Zero)
                {
                    return false;
                }
                // Monitor.Wait releases the lock while waiting, letting Dispose remove its entry
                // and call PulseAll. The loop then re-checks and waits only for the remaining
                // time.
                Monitor.Wait(_levendSlot, rest);
            }
            return true;
        }
    }

    public string Pad { get; }

    /// <summary>
    /// Ruimt oude werkmappen op en maakt een nieuwe, vergrendelde werkmap onder de wortel.
    /// </summary>
    public static Werkmap Maak(string? wortel = null)
    {
        wortel ??= Doel.AlrevexDoel.WerkMap();
        Directory.CreateDirectory(wortel);
        // The sweep runs before the new lock is taken, so the directory being made cannot be swept
        // away.
        RuimOp(wortel);
        (string pad, FileStream slot) = NeemSlot(wortel);
        try
        {
            Directory.CreateDirectory(pad);
        }
        catch
        {
            // If the directory cannot be created, the lock is closed, which deletes it, before the
            // error goes on.
            slot.Dispose();
            throw;
        }
        return new Werkmap(pad, slot);
    }

    private static (string pad, FileStream slot) NeemSlot(string wortel)
    {
        for (int poging = 1; ; poging++)
        {
            // Each attempt gets a fresh GUID in N format, the form IsWerkmapNaam recognises during
            // sweeps.
            string pad = Path.Combine(wortel, Guid.NewGuid().ToString("N"));
            string slotPad = pad + SlotAchtervoegsel;
            FileStream slot;
            try
            {
                // CreateNew fails on an existing name, FileShare.None keeps others out, and
                // DeleteOnClose removes the file once released. An IOException on attempts 1 to 4
                // tries a new name; on the fifth it propagates.
                slot = new FileStream(slotPad, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None, 1, FileOptions.DeleteOnClose);
            }
            catch (IOException) when (poging < MaximumSlotPogingen)
            {
                continue;
            }
            Func<string, bool> bestaat = _slotBestaatControle ?? File.Exists;
            // The lock file must still exist after opening. If it does not, the handle is dropped
            // and another name tried, and after the fifth attempt this becomes an IOException.
            if (bestaat(slotPad))
            {
                return (pad, slot);
            }
            slot.Dispose();
            if (poging >= MaximumSlotPogingen)
            {
                throw new IOException("Het slot van een werkmap bleef niet bestaan nadat het genomen was.");
            }
        }
    }

    /// <summary>
    /// Verwijdert de werkmappen onder de wortel waarvan het slot vrij is, en losse vrije sloten; geeft het aantal verwijderde mappen.
    /// </summary>
    public static int RuimOp(string wortel)
    {
        if (!Directory.Exists(wortel))
        {
            return 0;
        }
        int opgeruimd = 0;
        // An I/O or access error anywhere ends the sweep quietly, returning the number of
        // directories removed until then.
        try
        {
            // Listings are copied first because entries are deleted during the loop.
            foreach (string map in Directory.EnumerateDirectories(wortel).ToList())
            {
                if (IsWerkmapNaam(Path.GetFileName(map)) && RuimMapOp(map))
                {
                    opgeruimd++;
                }
            }
            // A lock file named like a working directory that has no directory is removed if
            // nobody holds it.
            foreach (string slotPad in Directory.EnumerateFiles(wortel, "*.lock").ToList())
            {
                string naam = Path.GetFileNameWithoutExtension(slotPad);
                if (IsWerkmapNaam(naam) && !Directory.Exists(Path.Combine(wortel, naam)))
                {
                    VerwijderVrijSlot(slotPad);
                }
            }
        }
        catch (Exception fout) when (fout is IOException or UnauthorizedAccessException)
        {
        }
        return opgeruimd;
    }

    private static bool RuimMapOp(string map)
    {
        string slotPad = map + SlotAchtervoegsel;
        try
        {
            // A directory without a lock file is taken as abandoned and deleted outright.
            if (!File.Exists(slotPad))
            {
                Directory.Delete(map, true);
                return true;
            }
            using FileStream slot = new(slotPad, FileMode.Open, FileAccess.ReadWrite, FileShare.None, 1, FileOptions.DeleteOnClose);
            // The directory is deleted while this process holds its lock exclusively, and the
            // using declaration closes, and so deletes, the lock only afterwards. If another
            // process holds it, opening throws and the directory is kept.
            Directory.Delete(map, true);
            return true;
        }
        catch (Exception fout) when (fout is IOException or UnauthorizedAccessException)
        {
            return false;
        }
    }

    private static void VerwijderVrijSlot(string slotPad)
    {
        try
        {
            using FileStream slot = new(slotPad, FileMode.Open, FileAccess.ReadWrite, FileShare.None, 1, FileOptions.DeleteOnClose);
        }
        catch (Exception fout) when (fout is IOException or UnauthorizedAccessException)
        {
        }
    }

    /// <summary>
    /// Only 32-digit hexadecimal GUID names count, so the sweep leaves other content of the root
    /// alone.
    /// </summary>
    private static bool IsWerkmapNaam(string naam) => Guid.TryParseExact(naam, "N", out _);

    public void Dispose()
    {
        if (_opgeruimd)
        {
            return;
        }
        // Set first so a second Dispose returns at once.
        _opgeruimd = true;
        try
        {
            if (Directory.Exists(Pad))
            {
                Directory.Delete(Pad, true);
            }
        }
        catch (Exception fout) when (fout is IOException or UnauthorizedAccessException)
        {
        }
        finally
        {
            // The lock is released only after the deletion, so meanwhile a sweep elsewhere cannot
            // open it and delete this directory. A failed deletion is ignored and left to a later
            // sweep.
            _slot.Dispose();
            lock (_levendSlot)
            {
                _levend.Remove(_sleutel);
                // PulseAll wakes every WachtOpOpruimen caller to re-check its root.
                Monitor.PulseAll(_levendSlot);
            }
        }
    }
}
