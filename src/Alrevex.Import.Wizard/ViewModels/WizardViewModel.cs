using System.Collections.ObjectModel;
using System.ComponentModel;
using Alrevex.Import.Astroscoop;
using Alrevex.Import.Bron;
using Alrevex.Import.Doel;
using Alrevex.Import.Meldingen;
using Alrevex.Import.Plan;
using Alrevex.Import.Teksten;
using Alrevex.Import.Tekst;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace Alrevex.Import.ViewModels;

/// <summary>
///     De importwizard: een reeks stappen, van het kiezen van het programma
///     tot het uitvoeren van de import.
/// </summary>
public sealed partial class WizardViewModel
	:
	ObservableObject,
	IWizardWerk,
	IDisposable
{
	/// <summary>Het grootste aantal meldingen dat het rapport zelf bewaart.</summary>
	public const int RapportMaxMeldingen = 1000;

	/// <summary>Tot dit aantal losse uurhoeken krijgt elke uurhoek meteen een voorstel; daarboven pas op verzoek.</summary>
	public const int VragenstellerVoorstelGrens = 1000;

	/// <summary>Het grootste aantal namen dat tegelijk wordt getoond.</summary>
	public const int VragenstellerZoekMaximum = 200;

	private const int RijCacheMaximum = 400;
	private const int UurhoekPagina = 100;

	/// <summary>
	///     Het lopende werk en het volgnummer dat daarbij hoort; het nummer zorgt
	///     dat een afgebroken bewerking een nieuwere niet meer beïnvloedt.
	/// </summary>
	private CancellationTokenSource? _bezigCts;
	/// <summary>
	/// Raised by one for every started operation. IsHuidig compares against it to tell the current
	/// operation from older ones.
	/// </summary>
	private int _bezigGeneratie;
	private bool _planGeannuleerd;

	/// <summary>
	///     Hoever het lopende werk is. <see langword="null" /> betekent: nog niet
	///     te zeggen, niet: klaar zijn.
	/// </summary>
	[ObservableProperty]
	[NotifyPropertyChangedFor(
		nameof(VoortgangAandeel),
		nameof(VoortgangIsOnbepaald),
		nameof(BezigTekst)
	)]
	private ImportVoortgang? _voortgang;

	/// <summary>Is het sluiten van het scherm tegengehouden omdat er nog werk loopt?</summary>
	[ObservableProperty]
	[NotifyPropertyChangedFor(nameof(SluitWachtTekst))]
	private bool _sluitenTegengehouden;

	private readonly BronRegister _bronnen;

	private IBronInhoud? _inhoud;
	private IImportBron? _gekozenBron;
	private string? _planFout;

	[ObservableProperty]
	[NotifyPropertyChangedFor(
		nameof(IsProgramma),
		nameof(IsBron),
		nameof(IsToewijzing),
		nameof(IsAnalyse),
		nameof(IsPincodes),
		nameof(IsVragensteller),
		nameof(IsDoel),
		nameof(IsUitvoeren),
		nameof(ToonCexfLink)
	)]
	[NotifyPropertyChangedFor(nameof(StapTitel), nameof(KanVooruit), nameof(KanTerug), nameof(VooruitTekst))]
	private WizardStap _stap = WizardStap.Programma;

	/// <summary>De teksten in de gekozen taal; standaard de huidige taal.</summary>
	[ObservableProperty]
	[NotifyPropertyChangedFor(
		nameof(StapTitel),
		nameof(VooruitTekst),
		nameof(SluitWachtTekst)
	)]
	private IImportTeksten _teksten = Taal.Huidig;

	/// <summary>Welke talen er te kiezen zijn.</summary>
	public IReadOnlyList<IImportTeksten> Talen => Taal.Talen;

	/// <summary>Het gekozen programma, of <see langword="null" /> als er nog geen gekozen is.</summary>
	[ObservableProperty]
	[NotifyPropertyChangedFor(nameof(KanVooruit), nameof(BestandUitleg), nameof(ToonCexfLink))]
	private ProgrammaKeuze? _gekozenProgramma;

	[ObservableProperty]
	[NotifyPropertyChangedFor(nameof(BronAutomatischGevondenTekst))]
	private bool _automatischGevonden;
	[ObservableProperty]
	private string? _bronBestand;
	private BronToestandSoort _bronToestand = BronToestandSoort.NogGeenBestand;
	private int _bronPersonen;
	private int _bronMappen;
	private int _bronHoroscopen;
	private int _bronVerweesd;
	private BronLeesFoutException? _bronLeesFout;
	[ObservableProperty]
	[NotifyPropertyChangedFor(nameof(CexfLinkFout))]
	private bool _cexfLinkMislukt;

	/// <summary>De taak die het plan bouwt; voltooid als er niets loopt.</summary>
	public Task LopendePlanTaak { get; private set; } = Task.CompletedTask;
	/// <summary>De taak die het tekstbestand leest; voltooid als er niets loopt.</summary>
	public Task LopendeTekstTaak { get; private set; } = Task.CompletedTask;
	private string? _tekstBestandPad;
	private BestandsStand? _tekstBestandStand;
	private TekstVerkenning? _tekstVerkenning;
	private TekstTekensetVerkenning? _tekstTekensetHerkenning;
	[ObservableProperty]
	private bool _tekstIsUtf8 = true;
	private bool _tekstVoorstelWordtGezet;
	[ObservableProperty]
	private TekstScheidingstekenKeuze _tekstScheidingstekenKeuze;
	[ObservableProperty]
	private bool _tekstHeeftKopregel;
	private bool _tekstKopregelIsAangepast;
	[ObservableProperty]
	private string _tekstVasteBreedteInvoer = string.Empty;

	/// <summary>De kolommen van het gekozen tekstbestand.</summary>
	public ObservableCollection<TekstKolomWeergave> TekstKolommen { get; } = new();
	/// <summary>Moet de gebruiker de datumvolgorde bevestigen?</summary>
	[ObservableProperty]
	private bool _tekstDatumVolgordeMoetBevestigd;
	private TekstDatumVolgorde? _tekstGekozenDatumVolgorde;
	[ObservableProperty]
	private int _tekstAantalGelezenPersonen;
	/// <summary>De keuzes voor de soort van een kolom.</summary>
	public ObservableCollection<VeldSoortKeuze> VeldSoortOpties { get; } = new();

	/// <summary>De keuzes voor hoe een datum gelezen wordt.</summary>
	public ObservableCollection<TekstDatumVolgordeWeergave> TekstDatumOpties { get; } = new();
	[ObservableProperty]
	private string _tekstDatumToelichting = string.Empty;

	/// <summary>De meldingen bij het lezen van het tekstbestand.</summary>
	public ObservableCollection<string> TekstMeldingen { get; } = new();
	private IReadOnlyList<MeldingGroep>? _tekstMeldingGroepen = Array.Empty<MeldingGroep>();

	/// <summary>Wordt de mappenstructuur van de bron overgenomen?</summary>
	[ObservableProperty]
	[NotifyPropertyChangedFor(nameof(OmhullendeMapIsBewerkbaar))]
	private bool _boomOvernemen = true;
	[ObservableProperty]
	private string _omhullendeMapNaam = string.Empty;
	[ObservableProperty]
	private string _doelMapNaam = string.Empty;
	[ObservableProperty]
	private bool _neemAfgeleideMee = true;

	private bool _mapnamenWordenGegenereerd;
	private bool _omhullendeMapNaamIsAangepast;
	private bool _doelMapNaamIsAangepast;
	[ObservableProperty]
	[NotifyPropertyChangedFor(nameof(OmhullendeMapIsBewerkbaar))]
	private bool _onderEenNieuweMap;

	/// <summary>Het voorbeeld van de boom zoals die geïmporteerd wordt.</summary>
	public ObservableCollection<BoomRegel> Voorbeeld { get; } = new();

	/// <summary>Wat de gebruiker vooraf moet weten.</summary>
	public ObservableCollection<string> Waarschuwingen { get; } = new();
	/// <summary>Het pad van de database waarin geïmporteerd wordt.</summary>
	[ObservableProperty]
	[NotifyPropertyChangedFor(nameof(KanVooruit))]
	private string _doelDatabase;
	[ObservableProperty]
	[NotifyPropertyChangedFor(nameof(KanVooruit))]
	private bool _doelIsGeschikt;
	private DoelToestandSoort _doelToestand;
	private DoelDatabaseFoutException? _doelFout;
	private SchijfruimteTekort _doelRuimteTekort;
	private long? _doelVrijeBytes;
	private long _doelNodigBytes;
	[ObservableProperty]
	[NotifyPropertyChangedFor(nameof(KanVooruit))]
	private bool _alrevexDraait;
	private SlotUitkomst _slotUitkomst;

	/// <summary>
	/// Setting DoelDatabase goes through OnDoelDatabaseChanged, so the target is checked during
	/// construction.
	/// </summary>
	public WizardViewModel(BronRegister bronnen)
	{
		_bronnen = bronnen;
		MaakVragenstellerLijst();
		DoelDatabase = AlrevexDoel.StandaardDatabasePad();
		GenereerMapnamen("Import");
		ControleerOfAlrevexDraait();
		VulProgrammas();
	}

	[ObservableProperty]
	[NotifyPropertyChangedFor(
		nameof(KanAnnuleren),
		nameof(BezigTekst),
		nameof(VoortgangIsOnbepaald),
		nameof(KanVooruit),
		nameof(KanTerug),
		nameof(KanNavigeren),
		nameof(IsBezig),
		nameof(IsWerkBezig),
		nameof(StapInhoudIsAan),
		nameof(SluitWachtTekst)
	)]
	public partial WizardBezigheid Bezigheid { get; private set; }

	/// <summary>
	/// Step content is disabled while reading, writing or saving. Exploring, previewing and
	/// planning leave it usable.
	/// </summary>
	public bool StapInhoudIsAan
		=> !(Bezigheid is WizardBezigheid.Lezen or WizardBezigheid.Schrijven or WizardBezigheid.Opslaan);

	public bool IsBezig => Bezigheid == WizardBezigheid.Schrijven;

	public bool IsWerkBezig => Bezigheid != WizardBezigheid.Geen;

	/// <summary>
	/// Cancels only light work. A running import or report save carries on.
	/// </summary>
	public void AnnuleerLichtWerk()
	{
		if (
			Bezigheid is WizardBezigheid.Lezen
				or WizardBezigheid.Verkennen
				or WizardBezigheid.Voorvertonen
				or WizardBezigheid.Plannen
		)
		{
			_bezigCts?.Cancel();
		}
	}

	public void AnnuleerWerk()
	{
		_bezigCts?.Cancel();
	}

	/// <summary>
	/// Navigation is allowed only while idle or during work that a newer operation may replace.
	/// </summary>
	public bool KanNavigeren
		=> Bezigheid is WizardBezigheid.Geen or WizardBezigheid.Verkennen or WizardBezigheid.Voorvertonen;

	/// <summary>
	/// A new operation may start only if its rank is not below the running one; equal rank replaces
	/// it. For example, Plannen (2) replaces Verkennen (1), but cannot start while Lezen (3) runs.
	/// Schrijven and Opslaan are refused separately in StartBewerking.
	/// </summary>
	private static int Rang(WizardBezigheid bezigheid) => bezigheid switch
	{
		WizardBezigheid.Geen => 0,
		WizardBezigheid.Verkennen or WizardBezigheid.Voorvertonen => 1,
		WizardBezigheid.Plannen => 2,
		WizardBezigheid.Lezen => 3,
		_ => 4,
	};

	public double? VoortgangAandeel => Voortgang?.Aandeel;

	/// <summary>
	/// True while busy without a known share; a null Voortgang then means "not yet known".
	/// </summary>
	public bool VoortgangIsOnbepaald
		=> Bezigheid != WizardBezigheid.Geen && VoortgangAandeel is null;

	/// <summary>
	/// Cancelling needs a live source. EindeBewerking clears _bezigCts, so this turns false as soon
	/// as the work ends.
	/// </summary>
	public bool KanAnnuleren
		=> Bezigheid != WizardBezigheid.Geen && _bezigCts is not null;

	/// <summary>
	/// KanVooruit and KanTerug are computed properties. Forwarding their change makes the commands
	/// re-evaluate CanExecute.
	/// </summary>
	protected override void OnPropertyChanged(PropertyChangedEventArgs e)
	{
		base.OnPropertyChanged(e);

		if (e.PropertyName == nameof(KanVooruit))
		{
			VooruitCommand.NotifyCanExecuteChanged();
			return;
		}

		if (e.PropertyName == nameof(KanTerug))
		{
			TerugCommand.NotifyCanExecuteChanged();
		}
	}

	[RelayCommand]
	private void Annuleer()
	{
		AnnuleerWerk();
	}

	/// <summary>
	///     Begint een nieuwe bewerking; <see langword="null" /> als de wizard
	///     opgeruimd is of er belangrijker werk loopt.
	/// </summary>
	internal Bewerking? StartBewerking(WizardBezigheid bezigheid)
	{
		// Writing and saving are never interrupted by a new operation, and a lower-ranked
		// operation never displaces a higher one.
		if (
			_opgeruimd
			|| Bezigheid is WizardBezigheid.Schrijven or WizardBezigheid.Opslaan
			|| Rang(bezigheid) < Rang(Bezigheid)
		)
		{
			return null;
		}

		// The generation is raised before the old source is cancelled. A late report or Dispose
		// from the old operation then already counts as stale.
		var generatie = ++_bezigGeneratie;

		// The old operation keeps its token, but its Dispose no longer touches the new source
		// because its generation differs.
		_bezigCts?.Cancel();
		_bezigCts?.Dispose();
		var nieuw = new CancellationTokenSource();
		_bezigCts = nieuw;

		var bewerking = new Bewerking(this, nieuw.Token, generatie);

		// If a change handler throws, the operation is ended again, so Bezigheid does not stay
		// stuck and the source is disposed.
		try
		{
			Voortgang = null;
			Bezigheid = bezigheid;
		}
		catch
		{
			bewerking.Dispose();
			throw;
		}

		return bewerking;
	}
	/// <summary>Of het werk waar deze aanvraag bij hoort nog het lopende is.</summary>
	private bool IsHuidig(int generatie) => generatie == _bezigGeneratie;
	/// <summary>Ruimt op na een bewerking, als die nog de lopende is.</summary>
	private void EindeBewerking(int generatie)
	{
		// An older operation that finishes late must not clear the state of the newer one.
		if (!IsHuidig(generatie))
		{
			return;
		}

		// The field is cleared before the handlers run, and the source is disposed even if one of
		// them throws.
		var cts = _bezigCts;
		_bezigCts = null;

		try
		{
			Voortgang = null;
			Bezigheid = WizardBezigheid.Geen;
		}
		finally
		{
			cts?.Dispose();
		}
	}
	/// <summary>Een voortgangsmelder voor de bewerking met dit volgnummer.</summary>
	private IProgress<ImportVoortgang> MaakVoortgang(int generatie)
		=> new GeneratieVoortgang(this, generatie);
	/// <summary>De laatste droogloop.</summary>
	public PlanDroogloop? HuidigeDroogloop => _droogloop;

	/// <summary>Bouwt de voorgestelde plaatsing van de inhoud (<see cref="ImportPlanner.Droogloop" />).</summary>
	public Func<
		IBronInhoud,
		IReadOnlyList<BestaandeMap>,
		ImportOpties,
		DateOnly,
		IProgress<ImportVoortgang>?,
		CancellationToken,
		PlanDroogloop
	>
		BouwPlan
	{ get; init; } = (inhoud, bestaande, opties, vandaag, voortgang, ct) =>
		new ImportPlanner()
			.Droogloop(inhoud, bestaande, opties, vandaag, voortgang, ct);

	/// <summary>Voert de plaatsing uit (<see cref="ImportUitvoerder.Voer" />).</summary>
	public Func<ImportUitvoerAanvraag, ImportVerslag> VoerImportUit
		{ get; init; } = aanvraag =>
		new ImportUitvoerder(new DatabaseSchrijver(aanvraag.DoelDatabase), aanvraag.BackupMap)
			.Voer(aanvraag.Plan, aanvraag.TijdstipUtc, aanvraag.Ct, aanvraag.Teksten, aanvraag.Voortgang, aanvraag.BronBytes);

	/// <summary>De vrije ruimte op het doelstation.</summary>
	public IVrijeRuimte VrijeRuimte
	{ get; init; } = new SchijfVrijeRuimte();

	/// <summary>De grootste lengte van een tekstregel die gelezen wordt.</summary>
	public long GrootsteTekstregel
	{ get; init; } = BronGrenzen.GrootsteTekstregel;

	private readonly object _naamIndexSlot = new();
	private IBronInhoud? _vragenInhoud;
	private bool _vragenWordenBijgewerkt;
	private long _vragenAantal;
	private VragenStandaard _vragenStandaard;
	private bool _vragenAllesVoorgesteld;
	private (string DoelPad, BestaandeNaamIndex Index)? _naamIndex;

	private readonly Dictionary<long, VragenstellerRij> _vragenGepind = new();
	private readonly Dictionary<long, VragenstellerRij> _vragenCache = new();
	private HashSet<long> _vragenOntbreekt = new();
	private long _uurhoekPaginaBegin = -1L;
	private IReadOnlyList<BronPersoon> _uurhoekPagina = Array.Empty<BronPersoon>();

	/// <summary>Het lopende zoeken en het volgnummer dat daar hoort, zoals bij het werk ervoor.</summary>
	private CancellationTokenSource? _zoekCts;
	private int _zoekGeneratie;

	/// <summary>Waren er meer kandidaten dan er getoond worden?</summary>
	private bool _zoekMeer;

	/// <summary>De taak die de vragenstellers zoekt; voltooid als er niets loopt.</summary>
	public Task LopendeZoekTaak { get; private set; } = Task.CompletedTask;

	/// <summary>De kandidaten die de gebruiker te zien krijgt.</summary>
	public ObservableCollection<VragenstellerKandidaat> VragenstellerKandidaten { get; } = new();

	[ObservableProperty]
	private string _vragenstellerZoekTekst = string.Empty;

	private ImportVerslag? _laatsteVerslag;

	/// <summary>De fout die de wizard onderweg gevangen heeft en in het rapport zet.</summary>
	private Exception? _onverwachteFout;

	/// <summary>Wanneer het rapport gemaakt is.</summary>
	private DateTime _rapportTijdstip;
	[ObservableProperty]
	[NotifyPropertyChangedFor(nameof(KanVooruit))]
	private bool _isVoltooid;
	[ObservableProperty]
	private bool _isGeslaagd;

	/// <summary>De beveiligde mappen in de bron.</summary>
	public ObservableCollection<BeveiligdeMapRij> BeveiligdeMappen { get; } = new();
	private IReadOnlyList<MeldingGroep>? _waarschuwingGroepen = Array.Empty<MeldingGroep>();
	private IReadOnlyList<Melding> _rapportEerste = Array.Empty<Melding>();

	/// <summary>Het totale aantal meldingen uit de import, ook die het rapport hierin niet houdt.</summary>
	private long _rapportTotaal;

	private string? _rapportOpslaanFout;

	/// <summary>Wat er nu gebeurt, met het aantal personen als dat bekend is.</summary>
	public string BezigTekst
	{
		get
		{
			// During Schrijven the text follows the phase, so the Toekennen phase gets its own
			// wording.
			var tekst = Bezigheid switch
			{
				WizardBezigheid.Lezen => Teksten.BezigLezen,
				WizardBezigheid.Verkennen => Teksten.BezigVerkennen,
				WizardBezigheid.Voorvertonen => Teksten.BezigVoorvertonen,
				WizardBezigheid.Plannen => Teksten.BezigPlannen,
				WizardBezigheid.Schrijven
					=> Voortgang?.Fase == ImportFase.Toekennen
						? Teksten.BezigToekennen
						: Teksten.BezigSchrijven,
				WizardBezigheid.Opslaan => Teksten.BezigRapportOpslaan,
				_ => string.Empty,
			};

			// The person count is added only for a positive total counted in persons. With Gedaan
			// 40 and Totaal 120, the text of VoortgangPersonen(40, 120) follows after a space.
			if (
				tekst.Length > 0
				&& Voortgang is { Totaal: > 0 } v
				&& v.Eenheid == VoortgangEenheid.Personen
			)
			{
				return tekst + " " + Teksten.VoortgangPersonen(v.Gedaan, v.Totaal);
			}

			return tekst;
		}
	}
	/// <summary>Wat er nog gebeurt nadat het scherm dicht is; <see langword="null" /> als het scherm gewoon open is.</summary>
	public string? SluitWachtTekst
	{
		get
		{
			if (!SluitenTegengehouden)
			{
				return null;
			}

			// Light work, report saving and anything else each get their own waiting text. The
			// default arm covers Schrijven.
			return Bezigheid switch
			{
				WizardBezigheid.Lezen
				or WizardBezigheid.Verkennen
				or WizardBezigheid.Voorvertonen
				or WizardBezigheid.Plannen => Teksten.SluitWachtOpWerk,
				WizardBezigheid.Opslaan => Teksten.SluitWachtOpRapport,
				_ => Teksten.SluitWachtOpImport,
			};
		}
	}
	public ObservableCollection<ProgrammaKeuze> Programmas { get; } = new();

	/// <summary>
	/// The setter acts only on true. Unchecking is ignored, because choosing another language
	/// already unchecks this one.
	/// </summary>
	public bool IsNederlands
	{
		get => Teksten.TaalCode == "nl";
		set
		{
			if (value)
			{
				KiesTaal("nl");
			}
		}
	}

	public bool IsEngels
	{
		get => Teksten.TaalCode == "en";
		set
		{
			if (value)
			{
				KiesTaal("en");
			}
		}
	}

	public bool IsDuits
	{
		get => Teksten.TaalCode == "de";
		set
		{
			if (value)
			{
				KiesTaal("de");
			}
		}
	}

	public bool IsFrans
	{
		get => Teksten.TaalCode == "fr";
		set
		{
			if (value)
			{
				KiesTaal("fr");
			}
		}
	}

	private void KiesTaal(string code)
	{
		// An unknown code leaves the current language unchanged.
		var taal = Taal.Talen.FirstOrDefault(t => t.TaalCode == code);
		if (taal is not null)
		{
			Teksten = taal;
		}
	}

	public bool IsProgramma => Stap == WizardStap.Programma;
	public bool IsBron => Stap == WizardStap.Bron;
	public bool IsToewijzing => Stap == WizardStap.Toewijzing;
	public bool IsAnalyse => Stap == WizardStap.Analyse;
	public bool IsPincodes => Stap == WizardStap.Pincodes;
	public bool IsDoel => Stap == WizardStap.Doel;
	public bool IsUitvoeren => Stap == WizardStap.Uitvoeren;
}
