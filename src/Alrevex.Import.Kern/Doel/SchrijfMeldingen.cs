namespace Alrevex.Import.Doel;

using Alrevex.Import.Meldingen;
using Alrevex.Import.Plan;

using Microsoft.Data.Sqlite;

/// <summary>
/// De meldingenbuffer van het schrijven.
///
/// De eerste <see cref="GeheugenMax"/> meldingen blijven in het geheugen; is er een overloop, dan gaan de
/// volgende daarheen en worden ze geteld in <see cref="InOverloop"/>.
/// </summary>
internal sealed class SchrijfMeldingen
{
    internal const int GeheugenMax = 1000;

    private readonly List<Melding> _kop = [];
    private readonly ISchrijfMeldingOverloop? _overloop;
    private long _inOverloop;

    internal SchrijfMeldingen(ISchrijfMeldingOverloop? overloop)
    {
        _overloop = overloop;
        // Leeg het <b>nu</b>. Doet dat de verwerking bij een volgende poging, dan mengen de
        // bevindingen van die poging met die van een mislukte — en lijkt een bron fouten te maken
        // die ze niet gemaakt heeft.
        overloop?.Wis();
    }

    internal int Count => _kop.Count;
    internal long InOverloop => _inOverloop;

    internal void Add(Melding melding)
    {
        // Without an overflow every message stays in memory, so the cap of 1000 applies only when
        // one is given.
        if (_overloop is null || _kop.Count < GeheugenMax)
        {
            _kop.Add(melding);
            return;
        }

        try
        {
            _overloop.Voeg(melding);
        }
        catch (SqliteException e) when (e.SqliteErrorCode == 13) // SQLITE_FULL
        {
            throw new SchijfVolException(e, SchijfRol.Werkbestand);
        }

        // Counted only after Voeg returns, so a message whose write failed is not included.
        _inOverloop++;
    }

    /// <summary>
    /// An empty buffer yields null, not an empty list.
    /// </summary>
    internal IReadOnlyList<Melding>? Kop => _kop.Count > 0 ? _kop : null;
}
