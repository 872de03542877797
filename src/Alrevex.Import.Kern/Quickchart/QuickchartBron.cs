/*
 * Registers the Quick*Chart fixed-width format as an import source, with a quick line-length check
 * for recognition and a streaming read for import. Both public read methods run the synchronous
 * Lees on the thread pool; LeesAsync also turns the paged result into a complete BronInhoud and
 * disposes the paged form afterwards. Lees hands RegelBronLezer a callback that streams the file
 * through QuickchartOntleder into the supplied store, reporting consumed bytes as progress. The
 * file's state is captured before opening and checked again after parsing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Alrevex.Import.Bron;
using Alrevex.Import.Plan;
using Alrevex.Import.Uitwissel;

namespace Alrevex.Import.Quickchart;

/// <summary>
/// Importbron voor Quick*Chart (.qck): een bestand met regels van vaste breedte,
/// één persoon per regel.
/// </summary>
public sealed class QuickchartBron : IImportBron
{
    public string Sleutel => "quickchart";

    public string Naam => "Quick*Chart";

    public IReadOnlyList<string> Extensies { get; } = ["qck"];

    /// <summary>
    /// Herkent het bestand als de eerste hoogstens twintig niet-lege regels alle
    /// een geldige Quick*Chart-regellengte hebben.
    /// </summary>
    public bool Herkent(string pad)
    {
        if (!File.Exists(pad))
        {
            return false;
        }

        try
        {
            // Latin-1 maps every byte to exactly one character, so decoding cannot fail and each
            // line's length equals its byte count without the line break.
            using var lezer = new StreamReader(pad, Encoding.Latin1);
            var gezien = 0;
            while (gezien < 20)
            {
                var r = lezer.ReadLine();
                if (r is null)
                {
                    break;
                }

                // Empty lines are skipped and do not count toward the twenty sampled lines.
                if (r.Length == 0)
                {
                    continue;
                }

                // A single line of a length Quick*Chart does not use rejects the whole file.
                if (!QuickchartWaarden.IsGeldigeRegellengte(r.Length))
                {
                    return false;
                }

                gezien++;
            }

            // A file that is empty or has only empty lines is not recognised.
            return gezien > 0;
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

    internal int MeldingDrempel { get; init; } = MeldingOpslag.StandaardDrempel;

    /// <summary>De map voor het werkbestand van de lezing.</summary>
    internal string? WerkWortel { get; init; }

    public Task<IBronInhoud> LeesPaginasAsync(string pad, CancellationToken ct = default) =>
        LeesPaginasAsync(pad, voortgang: null, ct);

    /// <summary>
    /// De lezing zelf. <paramref name="voortgang"/> meldt hoeveel bytes van het
    /// bestand al gelezen zijn.
    /// </summary>
    public async Task<IBronInhoud> LeesPaginasAsync(
        string pad,
        IProgress<ImportVoortgang>? voortgang,
        CancellationToken ct = default) =>
        await Task.Run(() => Lees(pad, voortgang, ct), ct).ConfigureAwait(false);

    /// <inheritdoc/>
    public async Task<BronInhoud> LeesAsync(string pad, CancellationToken ct = default) =>
        await Task.Run(() =>
        {
            using var inhoud = Lees(pad, voortgang: null, ct);
            return inhoud.NaarBronInhoud();
        }, ct).ConfigureAwait(false);

    private IBronInhoud Lees(
        string pad,
        IProgress<ImportVoortgang>? voortgang,
        CancellationToken ct) =>
        RegelBronLezer.Lees(
            pad,
            WerkWortel,
            MeldingDrempel,
            "Kon het Quick*Chart-bestand niet lezen",
            "Er staan geen bruikbare Quick*Chart-regels in dit bestand.",
            opslag =>
            {
                // The state is taken before the stream is opened, so the later check covers the
                // entire read.
                var stand = BestandsStand.Van(pad);
                using var bestand = new FileStream(
                    pad,
                    FileMode.Open,
                    FileAccess.Read,
                    FileShare.Read);
                var melder = new LeesVoortgangMelder(
                    voortgang,
                    VoortgangEenheid.Bytes,
                    bestand.Length);
                // The zero is reported at once, before any bytes are read, so progress starts
                // visibly from zero.
                melder.Meld(0, altijd: true);
                using var bekeken = new VoortgangStroom(bestand, melder, true);
                // Lines are produced lazily from the wrapped stream, so byte progress advances
                // with parsing; persons go straight into the store and each line's messages are
                // added under the source message stream.
                QuickchartOntleder.Ontleed(
                    QuickchartOntleder.RegelsUitStroom(bekeken, ct),
                    opslag.VoegPersoonToe,
                    m => opslag.Voeg(MeldingStroom.Bron, m));
                melder.Klaar();
                // Runs only after parsing completes, comparing against the state captured before
                // opening.
                stand.ControleerOngewijzigd(pad, Naam);
            });
}
