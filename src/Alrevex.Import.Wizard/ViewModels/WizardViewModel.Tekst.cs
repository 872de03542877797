/*
 * Explores the chosen text file in the background using the current character set and separator
 * choice. If no newer operation has started, it stores the result, applies the suggested header
 * row unless the user changed it, and refreshes the columns and preview. Read errors from a
 * current run lead to rejecting the file.
 */
using Alrevex.Import.Bron;
using Alrevex.Import.Tekst;
using System;
using System.Threading.Tasks;

namespace Alrevex.Import.ViewModels;

public sealed partial class WizardViewModel
{
    /// <summary>
    /// Verkent het gekozen tekstbestand op de achtergrond met de huidige tekenset en het
    /// gekozen scheidingsteken, en ververst daarna de kolommen en het voorbeeld.
    /// </summary>
    private async Task VerkenTekstbestandAsync()
    {
        var pad = _tekstBestandPad;
        if (pad == null) return;

        using var bewerking = StartBewerking(WizardBezigheid.Verkennen);
        if (bewerking is null) return;
        var (ct, generatie) = bewerking;

        var codering = HuidigeTekenset();
        // Comma, semicolon and tab map to their characters; any other choice passes null as the
        // separator in the options.
        char? scheidingsteken = TekstScheidingstekenKeuze switch
        {
            TekstScheidingstekenKeuze.Komma => ',',
            TekstScheidingstekenKeuze.Puntkomma => ';',
            TekstScheidingstekenKeuze.Tab => '\t',
            _ => null,
        };
        var opties = new TekstVerkenOpties(codering, scheidingsteken, null);

        TekstVerkenning verkenning;
        try
        {
            verkenning = await OpAchtergrond(() =>
            {
                // The stream is opened and disposed inside the background work, so the file stays
                // open only while it is explored.
                using var stroom = OpenTekstbestand(pad);
                return TekstBronVerkenner.VerkenStroom(stroom, opties, TekstRegelStroom.StandaardBlokGrootte, GrootsteTekstregel, ct);
            }, ct);
        }
        catch (OperationCanceledException)
        {
            // Cancellation ends silently and leaves the earlier exploration and view in place.
            return;
        }
        catch (BronLeesFoutException fout)
        {
            // Errors from a stale run are ignored.
            if (!IsHuidig(generatie)) return;
            WijsTekstbestandAf(fout);
            return;
        }
        catch (Exception fout)
        {
            if (!IsHuidig(generatie)) return;
            // Unexpected exceptions are wrapped as a read error of kind Onverwacht with zero
            // positions, so they are rejected the same way as known read errors.
            WijsTekstbestandAf(new BronLeesFoutException(BronLeesFoutSoort.Onverwacht, fout.Message, 0, 0, fout.Message, fout));
            return;
        }

        if (!IsHuidig(generatie)) return;

        _tekstVerkenning = verkenning;
        // The suggested header row is applied only while the user has not changed it. The flag is
        // raised just for this assignment, marking it as coming from the suggestion.
        if (!_tekstKopregelIsAangepast)
        {
            _tekstVoorstelWordtGezet = true;
            TekstHeeftKopregel = verkenning.VoorgesteldeKopregel;
            _tekstVoorstelWordtGezet = false;
        }
        OnPropertyChanged(nameof(ToewijzingTekensetToelichting));
        OnPropertyChanged(nameof(ToewijzingScheidingstekenIsOnzeker));
        VerversTekstKolommenEnPreview();
    }
}
