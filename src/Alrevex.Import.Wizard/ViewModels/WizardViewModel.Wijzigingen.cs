/*
 * Reacts to changes of the wizard's observable properties by re-raising dependent notifications
 * and re-running the matching work: a language change refreshes every screen text, text-file
 * settings re-explore the file, and folder and plan settings recompute the plan. Folder-name
 * handlers separate user edits from generated names through shared flags. Two nested helpers tie
 * each running operation to a generation number. Ending that operation goes through
 * EindeBewerking, and progress reports are kept only while their generation is current.
 */
using System.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using Alrevex.Import.Plan;
using Alrevex.Import.Teksten;

namespace Alrevex.Import.ViewModels;

public sealed partial class WizardViewModel : ObservableObject, IWizardWerk, IDisposable
{
  /// <summary>
  /// The chosen language changes every text-derived property, so each one is re-raised and lists
  /// with translated entries are refilled.
  /// </summary>
  partial void OnTekstenChanged(IImportTeksten value)
  {
    // De schermtaal is nú gekozen.
    Taal.Kies(value);

    OnPropertyChanged(nameof(IsNederlands));
    OnPropertyChanged(nameof(IsEngels));
    OnPropertyChanged(nameof(IsDuits));
    OnPropertyChanged(nameof(IsFrans));
    OnPropertyChanged(nameof(BestandUitleg));
    OnPropertyChanged(nameof(CexfLinkFout));
    VulProgrammas();
    OnPropertyChanged(nameof(BronSamenvatting));
    OnPropertyChanged(nameof(BronFout));
    OnPropertyChanged(nameof(BronAutomatischGevondenTekst));
    OnPropertyChanged(nameof(PlanSamenvatting));
    OnPropertyChanged(nameof(BezigTekst));
    // De zinsneden van het vragen-scherm.
    VerversVragenstellerTeksten();
    OnPropertyChanged(nameof(DoelToelichting));
    OnPropertyChanged(nameof(DoelRuimteToelichting));
    OnPropertyChanged(nameof(AlrevexToelichting));
    OnPropertyChanged(nameof(Rapport));
    OnPropertyChanged(nameof(RapportOpslaanFoutTekst));
    VerversPlanWeergave();
    VerversMapnamenSuggestieIndienOnaangeroerd();

    // Column, field-type and notice texts exist only for a text source, so other sources skip
    // their rebuilding.
    if (IsTekstBron)
    {
      VulVeldSoortOpties();
      HerbouwTekstKolommen();
      VulTekstMeldingen();
      OnPropertyChanged(nameof(TekstPreviewSamenvatting));
      OnPropertyChanged(nameof(ToewijzingTekensetToelichting));
    }
  }

  partial void OnTekstIsUtf8Changed(bool value)
  {
    // TekstIsWindows1252 is derived from this flag, so bindings to it would otherwise keep the old
    // value.
    OnPropertyChanged(nameof(TekstIsWindows1252));
    HerVerkenTekstbestand();
  }

  partial void OnTekstScheidingstekenKeuzeChanged(TekstScheidingstekenKeuze value)
  {
    OnPropertyChanged(nameof(TekstScheidingIsKomma));
    OnPropertyChanged(nameof(TekstScheidingIsPuntkomma));
    OnPropertyChanged(nameof(TekstScheidingIsTab));
    OnPropertyChanged(nameof(TekstScheidingIsVasteBreedte));
    HerVerkenTekstbestand();
  }

  partial void OnTekstVasteBreedteInvoerChanged(string value)
  {
    // The width input matters only in fixed-width mode; in the other modes, typing in it does not
    // trigger a new exploration.
    if (TekstScheidingstekenKeuze == TekstScheidingstekenKeuze.VasteBreedte)
    {
      HerVerkenTekstbestand();
    }
  }

  partial void OnTekstHeeftKopregelChanged(bool value)
  {
    // Wat de verkenning zelf voorstelt, is geen keuze van de gebruiker.
    if (_tekstVoorstelWordtGezet)
    {
      return;
    }
    // Records that the header setting came from the user rather than from the exploration's own
    // proposal.
    _tekstKopregelIsAangepast = true;
    VerversTekstKolommenEnPreview();
  }

  partial void OnBoomOvernemenChanged(bool value) => HerberekenPlan();

  partial void OnOnderEenNieuweMapChanged(bool value) => HerberekenPlan();

  partial void OnOmhullendeMapNaamChanged(string value)
  {
    // Only edits made outside name generation count as the user's own, so generated suggestions
    // never set the flag.
    if (!_mapnamenWordenGegenereerd)
    {
      _omhullendeMapNaamIsAangepast = true;
    }
    HerberekenPlan();
  }

  partial void OnDoelMapNaamChanged(string value)
  {
    if (!_mapnamenWordenGegenereerd)
    {
      _doelMapNaamIsAangepast = true;
    }
    HerberekenPlan();
  }

  partial void OnNeemAfgeleideMeeChanged(bool value) => HerberekenPlan();

  partial void OnDoelDatabaseChanged(string value)
  {
    if (HeeftLosseUurhoeken)
    {
      LaadVragenstellerKandidaten();
    }
    ControleerDoel();
  }

  partial void OnVragenstellerZoekTekstChanged(string value) =>
      // Elke aanslag haalt het resultaat bij: ook als deze al eens gezet was.
      StartVragenstellerZoektocht(true);

  /// <summary>
  /// Holds an operation's cancellation token and generation; disposing it reports the end of that
  /// generation to the wizard.
  /// </summary>
  internal sealed class Bewerking(
        WizardViewModel wizard, CancellationToken token, int generatie) : IDisposable
  {
    private WizardViewModel _wizard = wizard;
    private bool _afgerond;

    public CancellationToken Token { get; } = token;

    public int Generatie { get; } = generatie;

    /// <summary>
    /// Allows `var (ct, nummer) = bewerking;`.
    /// </summary>
    public void Deconstruct(out CancellationToken ct, out int nummer)
    {
      ct = Token;
      nummer = Generatie;
    }

    public void Dispose()
    {
      // Makes Dispose idempotent, so EindeBewerking runs at most once per instance.
      if (_afgerond)
      {
        return;
      }
      _afgerond = true;
      _wizard.EindeBewerking(Generatie);
    }
  }

  private sealed class GeneratieVoortgang(WizardViewModel wizard, int generatie)
      : IProgress<ImportVoortgang>
  {
    private WizardViewModel _wizard = wizard;
    private int _generatie = generatie;
    /// <summary>
    /// Captures the context of the creating thread, so reports are posted back to that thread.
    /// </summary>
    private readonly SynchronizationContext? _context = SynchronizationContext.Current;

    public void Report(ImportVoortgang waarde)
    {
      if (_context is null)
      {
        Zet(waarde);
        return;
      }
      // Post runs Zet later, so the generation is checked at that moment. A report from an
      // operation that a newer one has replaced is then dropped.
      _context.Post(_ => Zet(waarde), null);
    }

    private void Zet(ImportVoortgang waarde)
    {
      if (_wizard.IsHuidig(_generatie))
      {
        _wizard.Voortgang = waarde;
      }
    }
  }

  private sealed partial record VragenStandaard(
      long Vanaf,
      VragenstellerSoort Soort,
      VragenstellerKandidaat? Kandidaat,
      string NieuweNaam,
      bool Vast);

  /// <summary>
  /// Writes a newline before every line except the first, so "a" then "b" yields "a", newline, "b"
  /// with no trailing newline. Passing by ref keeps the updated eerste flag in the caller's value.
  /// </summary>
  private static void SchrijfRegel(string tekst, ref RapportSchrijver rapport)
  {
    if (!rapport.eerste)
    {
      rapport.schrijver.Write(Environment.NewLine);
    }
    rapport.schrijver.Write(tekst);
    rapport.eerste = false;
  }
}
