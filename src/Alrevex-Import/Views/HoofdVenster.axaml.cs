using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Avalonia.Markup.Xaml;
using Avalonia.Platform.Storage;

using Alrevex.Import.Astroscoop;
using Alrevex.Import.Bron;
using Alrevex.Import.Doel;
using Alrevex.Import.Uitwissel;
using Alrevex.Import.Wizard.Views;
using Alrevex.Import.Quickchart;
using Alrevex.Import.Aaf;
using Alrevex.Import.ViewModels;

namespace Alrevex.Import.Views;

/// <summary>
/// Het hoofdvenster van de import-wizard. Boven staat een kop met de keuze van
/// de taal, daaronder de stappen van de wizard.
/// </summary>
public sealed partial class HoofdVenster : WizardHostVenster
{
	/// <summary>
	/// Het register van de importbronnen die de wizard aanbiedt.
	/// </summary>
	internal static readonly BronRegister Register = new BronRegister(
		new IImportBron[]
		{
			new AstroscoopBron(),
			new QuickchartBron(),
			new AafBron(),
			new UitwisselLezer(
				null,
				() => GlobaleCompositeHuizenLezer.Lees(null),
				() => GlobaalHuisSysteemLezer.Lees(null).Sleutel,
				() => GlobaleKnopenLezer.Lees(null),
				() => GlobaleZonneboogHuizenLezer.Lees(null),
				() => GlobaleGedirigeerdMcLezer.Lees(null),
				null),
		});

	private readonly WizardViewModel _model;

	/// <summary>
	/// Opent het venster voor de opgegeven programmasessie.
	/// </summary>
	public HoofdVenster(ProgrammaSessie sessie) : this(new WizardViewModel(Register), sessie)
	{
	}

	/// <summary>
	/// Voor de XAML-lader: een venster met een eigen programmasessie.
	/// </summary>
	public HoofdVenster() : this(new ProgrammaSessie())
	{
	}

	/// <summary>
	/// DataContext is set before the XAML loads, so bindings see the model from the first load.
	/// </summary>
	private HoofdVenster(WizardViewModel model, ProgrammaSessie sessie) : base(model, sessie)
	{
		_model = model;
		DataContext = model;
		InitializeComponent();

		// The model reaches the file dialogs and closing only through these callbacks. Both
		// Afsluiten and Annuleren simply close the window.
		model.KiesBestandAsync = KiesBronbestandAsync;
		model.KiesDatabaseAsync = KiesDatabaseAsync;
		model.KiesRapportBestandAsync = KiesRapportBestandAsync;
		model.Afsluiten = Close;
		model.Annuleren = Close;

		// The time-zone notice waits for Opened, so it appears over a window that is already on
		// screen.
		Opened += ToonTijdzoneMelding;
		// This runs after InitializeComponent, so it clamps the Width and Height that the XAML
		// set.
		KlemVenstergrootteOpWerkgebied();
	}

	private void InitializeComponent()
	{
		AvaloniaXamlLoader.Load(this);
	}

	/// <summary>
	/// Past de venstergrootte aan de ruimte die het werkgebied van het scherm
	/// daadwerkelijk geeft aan, zodat het venster niet buiten beeld valt.
	/// </summary>
	private void KlemVenstergrootteOpWerkgebied()
	{
		// Falls back to the first screen when none is primary. With no screens at all, the size
		// stays as it is.
		Avalonia.Platform.Screen? scherm = Screens.Primary ?? (Screens.All.Count > 0 ? Screens.All[0] : null);
		if (scherm is null)
		{
			return;
		}

		double schaal = scherm.Scaling;
		// A zero or negative scaling would make the division below meaningless, so the size is
		// left unchanged.
		if (schaal <= 0)
		{
			return;
		}

		// Het werkgebied noemt Avalonia in fysieke pixels, de venstergrootte in
		// logische pixels; daarom delen door de schaal van het scherm.
		double maxBreedte = scherm.WorkingArea.Width / schaal;
		// For example, a working area 2560 pixels wide at scaling 2 gives a maximum of 1280
		// logical pixels.
		double maxHoogte = scherm.WorkingArea.Height / schaal;

		// The window only ever shrinks here. A zero working area leaves it untouched.
		if (maxBreedte > 0 && Width > maxBreedte)
		{
			Width = maxBreedte;
		}

		if (maxHoogte > 0 && Height > maxHoogte)
		{
			Height = maxHoogte;
		}
	}

	private async Task<string?> KiesBronbestandAsync()
	{
		IReadOnlyList<IStorageFile> gekozen = await StorageProvider.OpenFilePickerAsync(
			new FilePickerOpenOptions
			{
				Title = _model.Teksten.KiesBronbestand,
				AllowMultiple = false,
				FileTypeFilter =
				[
					new FilePickerFileType(_model.Teksten.OndersteundeBronbestanden)
					{
						// Alle extensies van de relevante bronnen samen
						Patterns = new List<string>(_model.RelevanteBronnen
							.SelectMany(b => b.Extensies)
							.Distinct(StringComparer.OrdinalIgnoreCase)
							.Select(e => "*." + e)),
					},
					// De bekende bestandssoorten, elk onder zijn eigen naam
					.. _model.RelevanteBronnen.Select(b => new FilePickerFileType(b.Naam)
					{
						Patterns = new List<string>(b.Extensies.Select(e => "*." + e)),
					}),
					new FilePickerFileType(_model.Teksten.Tekstbestand)
					{
						Patterns = new[] { "*.csv", "*.txt" },
					},
					new FilePickerFileType(_model.Teksten.AlleBestanden)
					{
						Patterns = new[] { "*" },
					},
				],
			});

		// AllowMultiple is false, so only the first entry matters. Returns null when the dialog is
		// cancelled or the file has no local path.
		return gekozen.Count > 0 ? gekozen[0].TryGetLocalPath() : null;
	}

	private async Task<string?> KiesDatabaseAsync()
	{
		IReadOnlyList<IStorageFile> gekozen = await StorageProvider.OpenFilePickerAsync(
			new FilePickerOpenOptions
			{
				Title = _model.Teksten.KiesDatabase,
				AllowMultiple = false,
				FileTypeFilter = new[]
				{
					new FilePickerFileType(_model.Teksten.AlrevexDatabase)
					{
						Patterns = new[] { "*.db" },
					},
					new FilePickerFileType(_model.Teksten.AlleBestanden)
					{
						Patterns = new[] { "*" },
					},
				},
			});

		return gekozen.Count > 0 ? gekozen[0].TryGetLocalPath() : null;
	}

	private async Task<string?> KiesRapportBestandAsync(string standaardnaam)
	{
		IStorageFile? gekozen = await StorageProvider.SaveFilePickerAsync(
			new FilePickerSaveOptions
			{
				Title = _model.Teksten.RapportOpslaan,
				SuggestedFileName = standaardnaam,
				DefaultExtension = "txt",
				FileTypeChoices = new[]
				{
					new FilePickerFileType(_model.Teksten.Tekstbestand)
					{
						Patterns = new[] { "*.txt" },
					},
				},
			});

		// Null when the dialog is cancelled or the chosen file has no local path.
		return gekozen?.TryGetLocalPath();
	}


	/// <summary>
	/// This is async void because it is an event handler.
	/// </summary>
	private async void ToonTijdzoneMelding(object? sender, EventArgs e)
	{
		await TzdbMelding.ToonVeiligAsync(this);
	}
}
