namespace Alrevex.Import.Astroscoop;

/// <summary>
/// Wat het programma hoort te weten over de tijdzoneverzameling.
/// </summary>
public static class TzdbControle
{
    /// <summary>
    /// Vervangt de status zolang een toets die overschrijft.
    /// </summary>
    private static TzdbStatus? _statusVoorToetsen;

    public static TzdbStatus Status
    {
        // While an override is set, the loaded status is not read, so no TZDB file is loaded for
        // it.
        get => _statusVoorToetsen ?? UitgebreideTzdbBron.Status;
    }

    /// <summary>Zet de status tijdelijk; het teruggegeven object herstelt haar.</summary>
    internal static IDisposable StatusOverschrijven(TzdbStatus status)
    {
        // A single field holds the override, so overrides do not nest. Disposing any Herstel
        // clears it to null, not to an earlier override.
        _statusVoorToetsen = status;
        return new Herstel();
    }

    private sealed class Herstel : IDisposable
    {
        public void Dispose() => _statusVoorToetsen = null;
    }

    public static bool MoetMelden => MoetMeldenBij(Status);

    /// <summary>De beslissing voor een gegeven status.</summary>
    internal static bool MoetMeldenBij(TzdbStatus status)
    {
        // Als het extra bestand werkelijk wordt toegepast, dan is er niets te melden.
        return status != TzdbStatus.Uitgebreid;
    }
}
