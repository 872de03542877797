/*
 * Builds the wizard's import plan on a background thread from the loaded content, the chosen
 * folder structure and the folders that already exist in the target database. If no newer run has
 * started, it swaps the plan into the view model, disposes the previous plan and refreshes the
 * preview, warnings, protected folders and PIN codes. It also defines the small types the wizard
 * screens bind to: a source program choice, a protected folder row with PIN validation and an
 * indented tree line.
 */
using Avalonia;
using Alrevex.Import.Bron;
using Alrevex.Import.Doel;
using Alrevex.Import.Meldingen;
using Alrevex.Import.Plan;
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Alrevex.Import.ViewModels;

/// <summary>
/// Het geheugen van de wizard: alle keuzes en het berekende plan, met het achtergrondwerk
/// dat dat plan opbouwt.
/// </summary>
public sealed partial class WizardViewModel : ObservableObject, IWizardWerk, IDisposable
{
    private sealed partial record VragenStandaard
    {
        /// <summary>
        /// A standard is usable when an existing questioner has a candidate set, or a new one has a
        /// non-blank name; every other kind counts as usable.
        /// </summary>
        public bool IsBruikbaar => Soort switch
        {
            VragenstellerSoort.Bestaande => Kandidaat is not null,
            VragenstellerSoort.Nieuwe => !string.IsNullOrWhiteSpace(NieuweNaam),
            _ => true,
        };
    }

    private enum BronToestandSoort
    {
        NogGeenBestand = 0,
        NietHerkend = 1,
        LeesFout = 2,
        Gevonden = 3,
        TekstGevonden = 4,
        Geannuleerd = 5,
    }

    private enum DoelToestandSoort
    {
        NogNietGecontroleerd = 0,
        WordtAangemaakt = 1,
        Geschikt = 2,
        NietGeschikt = 3,
    }

    /// <summary>
    /// Rekent het plan opnieuw op de achtergrond. Alleen het resultaat van de laatst
    /// gestarte berekening wordt overgenomen.
    /// </summary>
    private async Task BerekenPlanAsync()
    {
        var inhoud = _inhoud;
        if (inhoud is null) return;

        // A null result means no operation could start, so nothing is recalculated. Otherwise it
        // yields the cancellation token and the generation number used to discard stale results.
        using var bewerking = StartBewerking(WizardBezigheid.Plannen);
        if (bewerking is null) return;
        var (ct, generatie) = bewerking;

        // Error and cancel state are cleared up front; they are set again only in the no-plan
        // branch below, and only if this run is still the current one.
        _planFout = null;
        _planGeannuleerd = false;
        PlanDroogloop? droogloop = null;
        IReadOnlyList<MeldingGroep> groepen = Array.Empty<MeldingGroep>();
        string? fout = null;
        var geannuleerd = false;

        try
        {
            // OnderEenNieuweMap takes precedence over BoomOvernemen, and with neither set the
            // structure is flat. A source without folders is always planned flat.
            var structuur = OnderEenNieuweMap
                ? MapStructuur.OnderEenNieuweMap
                : BoomOvernemen ? MapStructuur.BoomOvernemen : MapStructuur.Plat;
            if (!BronHeeftMappen) structuur = MapStructuur.Plat;

            VerversVragenstellerRijenIndienNodig();
            // Inputs are read into locals here, so the background lambda works on this snapshot
            // rather than on view model properties.
            var doelDatabase = DoelDatabase;
            var opties = new ImportOpties(structuur, OmhullendeMapNaam, DoelMapNaam, NeemAfgeleideMee, null, Teksten);
            var bouwKeuzes = MaakVragenstellerKeuzeBouwer();
            // Today's date is fixed once per run, so the whole plan uses the same date.
            var vandaag = DateOnly.FromDateTime(DateTime.Now);
            var voortgang = MaakVoortgang(generatie);
            OnPropertyChanged(nameof(PlanSamenvatting));

            droogloop = await OpAchtergrond(() =>
            {
                // Starts empty and stays empty when the target file does not exist or reading it
                // throws.
                IReadOnlyList<BestaandeMap> bestaande = Array.Empty<BestaandeMap>();
                try
                {
                    if (File.Exists(doelDatabase))
                    {
                        bestaande = new DatabaseSchrijver(doelDatabase).LeesBestaandeMappen();
                    }
                }
                catch (Exception)
                {
                    // Een onleesbaar doel telt als een doel zonder mappen.
                }

                // The questioner choices are built inside the background work and replace the null
                // passed for them in the options above.
                var plan = BouwPlan(inhoud, bestaande, opties with { Vragenstellers = bouwKeuzes(inhoud, ct) }, vandaag, voortgang, ct);
                // If grouping the messages fails or is cancelled, the finished plan is disposed
                // before rethrowing. Otherwise it would never reach droogloop and nothing would
                // dispose it.
                try
                {
                    groepen = MeldingSamenvatting.Groepeer(plan.Meldingen(), ct);
                }
                catch
                {
                    plan.Dispose();
                    throw;
                }
                return plan;
            }, ct);
        }
        catch (OperationCanceledException)
        {
            geannuleerd = true;
        }
        catch (Exception e)
        {
            fout = e.Message;
        }

        // A newer run has started in the meantime, so this result is dropped and disposed without
        // touching the view model.
        if (!IsHuidig(generatie))
        {
            droogloop?.Dispose();
            return;
        }

        // The field gets its new value before the old plan is disposed, so it never points to a
        // disposed plan.
        var vorige = _droogloop;
        // With no plan, because of an error or cancellation, the previous plan is released and the
        // preview and warnings are emptied. The message or cancel flag is kept for the summary.
        if (droogloop is null)
        {
            _droogloop = null;
            _waarschuwingGroepen = Array.Empty<MeldingGroep>();
            vorige?.Dispose();
            _planFout = fout;
            _planGeannuleerd = geannuleerd;
            Voorbeeld.Clear();
            Waarschuwingen.Clear();
            OnPropertyChanged(nameof(PlanSamenvatting));
            OnPropertyChanged(nameof(KanVooruit));
            return;
        }

        // On success the previous plan is replaced and disposed. The plan view, the protected
        // folder rows and the entered PIN codes are then refreshed.
        _droogloop = droogloop;
        _waarschuwingGroepen = groepen;
        vorige?.Dispose();
        VerversPlanWeergave();
        VerversBeveiligdeMappen();
        NeemPincodesOpInPlan();
        OnPropertyChanged(nameof(KanVooruit));
    }
}

/// <summary>
/// Immutable pairing of a source program with the name and explanation shown for it in the wizard.
/// </summary>
public sealed class ProgrammaKeuze
{
    public ProgrammaKeuze(Bronprogramma programma, string naam, string toelichting)
    {
        Programma = programma;
        Naam = naam;
        Toelichting = toelichting;
    }

    public Bronprogramma Programma { get; }
    public string Naam { get; }
    public string Toelichting { get; }
}

public sealed partial class BeveiligdeMapRij : ObservableObject
{
    /// <summary>
    /// The PIN starts empty, which counts as usable and not incomplete.
    /// </summary>
    public BeveiligdeMapRij(int mapIndex, string naam)
    {
        MapIndex = mapIndex;
        Naam = naam;
        _pincode = "";
    }

    public int MapIndex { get; }
    public string Naam { get; }

    /// <summary>Of de pincode leeg is of een geldige pincode is.</summary>
    public bool IsBruikbaar => Pincode.Length == 0 || PincodeHasher.IsGeldigePincode(Pincode);

    /// <summary>Of er een pincode is ingevuld die nog niet geldig is.</summary>
    public bool IsOnvolledig => Pincode.Length > 0 && !PincodeHasher.IsGeldigePincode(Pincode);

    /// <summary>
    /// The generated Pincode property also raises change notifications for IsBruikbaar and
    /// IsOnvolledig, since both are derived from it.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsBruikbaar), nameof(IsOnvolledig))]
    private string _pincode;
}

public sealed class BoomRegel
{
    public BoomRegel(string tekst, int diepte)
    {
        Tekst = tekst;
        // Each depth level indents the text 20 units from the left; depth 2 gives a left margin of
        // 40.
        Inspringing = new Thickness(diepte * 20, 0, 0, 0);
    }

    public string Tekst { get; }
    public Thickness Inspringing { get; }
}
