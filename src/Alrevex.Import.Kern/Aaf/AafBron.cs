using System.IO;
using Alrevex.Import.Bron;
using Alrevex.Import.Meldingen;
using Alrevex.Import.Plan;
using Alrevex.Import.Uitwissel;

namespace Alrevex.Import.Aaf;

/// <summary>
/// Een uitwisselingsbestand in AAF, het formaat van Astrolog. We herkennen
/// het aan de inhoud, niet aan de naam: een #A93-regel op de eerste
/// honderd regels.
/// </summary>
public sealed class AafBron : IImportBron
{
    public string Sleutel => "aaf";
    public string Naam => "AAF";
    /// <summary>
    /// "txt" also matches plain text files, which is why Herkent checks the content rather than the
    /// extension.
    /// </summary>
    public IReadOnlyList<string> Extensies { get; } = ["aaf", "txt"];

    internal int MeldingDrempel { get; init; } = MeldingOpslag.StandaardDrempel;

    public bool Herkent(string pad)
    {
        // A missing file counts as not recognised instead of throwing.
        if (!File.Exists(pad))
            return false;

        try
        {
            // Reads with the same Latin1 encoding as the parser, so the marker is compared on
            // identical text.
            using var lezer = new StreamReader(pad, AafOntleder.Tekenset);
            // Een AAF-record begint met een regel die met #A93: begint; we
            // kijken alleen naar de eerste honderd regels.
            for (var regel = 0; regel < 100; regel++)
            {
                var tekst = lezer.ReadLine();
                if (tekst is null)
                    break;
                // The comparison ignores case, so "#a93:" also counts.
                if (tekst.StartsWith("#A93:", StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }
        catch (IOException)
        {
            return false;
        }
        catch (UnauthorizedAccessException)
        {
            return false;
        }
    }

    /// <summary>
    /// De map waarin de lezer zijn werkbestand neerzet.
    /// </summary>
    internal string? WerkWortel { get; init; }

    /// <summary>
    /// Leest de personen uit het bestand in een werkbestand, samen met de
    /// meldingen die het ontleden opleverde.
    /// </summary>
    public Task<IBronInhoud> LeesPaginasAsync(string pad, CancellationToken ct = default)
        => LeesPaginasAsync(pad, voortgang: null, ct);

    /// <summary>
    /// Idem, met voortgang in gelezen bytes, zodat de vensters een balk
    /// kunnen tonen bij grote bestanden.
    /// </summary>
    public async Task<IBronInhoud> LeesPaginasAsync(
        string pad, IProgress<ImportVoortgang>? voortgang, CancellationToken ct = default)
        => await Task.Run(() => Lees(pad, voortgang, ct), ct).ConfigureAwait(false);

    /// <summary>
    /// Leest het hele bestand in het geheugen.
    /// </summary>
    public async Task<BronInhoud> LeesAsync(string pad, CancellationToken ct = default)
        => await Task.Run(() =>
        {
            // The working copy is disposed even if NaarBronInhoud throws. Only the in-memory copy
            // leaves this method.
            using var inhoud = Lees(pad, voortgang: null, ct);
            return inhoud.NaarBronInhoud();
        }, ct).ConfigureAwait(false);

    private IBronInhoud Lees(
        string pad, IProgress<ImportVoortgang>? voortgang, CancellationToken ct)
        => RegelBronLezer.Lees(pad, WerkWortel, MeldingDrempel,
            "Kon het AAF-bestand niet lezen", "Er staan geen AAF-records in dit bestand.",
                opslag =>
                {
                    // The state is taken before the stream opens and checked after parsing, so the
                    // check covers the whole read.
                    var stand = BestandsStand.Van(pad);
                    // De stroom telt de gelezen bytes en meldt ze als voortgang.
                    using var bestand = new FileStream(pad, FileMode.Open, FileAccess.Read, FileShare.Read);
                    var melder = new LeesVoortgangMelder(voortgang, VoortgangEenheid.Bytes, bestand.Length);
                    // Reports zero up front, so progress is visible before the first bytes are
                    // counted.
                    melder.Meld(0, altijd: true);
                    using var lezer = new StreamReader(
                        new VoortgangStroom(bestand, melder, true), AafOntleder.Tekenset);
                    AafOntleder.Ontleed(RegelBronLezer.Regels(lezer, ct),
                        opslag.VoegPersoonToe, m => opslag.Voeg(MeldingStroom.Bron, m));
                    // Marks progress done only after the last record is handed on.
                    melder.Klaar();
                    stand.ControleerOngewijzigd(pad, "AAF");
                });
}
