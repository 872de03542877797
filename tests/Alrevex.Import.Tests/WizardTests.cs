using Alrevex.Import.Aaf;
using Alrevex.Import.Astroscoop;
using Alrevex.Import.Bron;
using Alrevex.Import.Doel;
using Alrevex.Import.Quickchart;
using Alrevex.Import.Uitwissel;
using Alrevex.Import.ViewModels;
using Alrevex.Import.Views;
using Alrevex.Import.Wizard.Views;
using Avalonia;
using Avalonia.Headless;
using Avalonia.Threading;
using Microsoft.Data.Sqlite;

namespace Alrevex.Import.Tests;

/// <summary>De wizard zoals HoofdVenster hem maakt: hetzelfde register, Annuleren en Afsluiten gekoppeld.</summary>
public sealed class WizardTests : IDisposable
{
    /// <summary>Eén Avalonia-sessie voor alle vensters in deze toetsen: het platform is per proces.</summary>
    private static readonly HeadlessUnitTestSession Sessie = HeadlessUnitTestSession.StartNew(typeof(WizardTests));

    private readonly string _map = Directory.CreateTempSubdirectory("wizard-").FullName;
    private readonly WizardViewModel _wizard;
    private int _gesloten;

    public WizardTests()
    {
        // Both callbacks count into _gesloten, so tests can see how often the wizard closed.
        _wizard = new WizardViewModel(HoofdVenster.Register);
        _wizard.Annuleren = () => _gesloten++;
        _wizard.Afsluiten = () => _gesloten++;
    }

    public void Dispose()
    {
        _wizard.Dispose();
        // Pooled SQLite connections can keep database files open, which can make deleting the
        // folder fail.
        SqliteConnection.ClearAllPools();
        Directory.Delete(_map, true);
    }

    /// <summary>
    /// Quickchart lines are fixed width: name 23, month, day 3, a space, year 5, time 12, zone 3,
    /// offset 6, longitude 10, latitude 9, place 25. Changing one width shifts every later field.
    /// </summary>
    private static string QuickchartRegel(string naam, string maand, int dag, int jaar, string tijd, string zone, string afwijking,
        string lengte, string breedte, string plaats) =>
        naam.PadRight(23) + maand + dag.ToString().PadLeft(3) + " " + jaar.ToString().PadLeft(5) + tijd.PadLeft(12)
        + zone.PadRight(3) + afwijking.PadLeft(6) + lengte.PadLeft(10) + breedte.PadLeft(9) + plaats.PadRight(25);

    private string Schrijf(string naam, params string[] regels)
    {
        var pad = Path.Combine(_map, naam);
        File.WriteAllLines(pad, regels);
        return pad;
    }

    private string Quickchart() => Schrijf("personen.qck",
        QuickchartRegel("Jan Jansen", "Mar", 15, 1970, "10:30:00 PM", "CET", "-01:00", "004E54'00", "52N22'00", "Amsterdam"),
        QuickchartRegel("Ann Smith", "Dec", 31, 1999, "11:59:59 PM", "EST", "+05:00", "074W00'00", "40N43'00", "New York"));

    private void KiesProgramma(string sleutel) =>
        _wizard.GekozenProgramma = _wizard.Programmas.Single(p => p.Programma.Sleutel == sleutel);

    /// <summary>
    /// The file dialog is replaced by a fixed path. Reading continues after the command returns, so
    /// LopendeTekstTaak is awaited too.
    /// </summary>
    private async Task LaadAsync(string pad)
    {
        _wizard.KiesBestandAsync = () => Task.FromResult<string?>(pad);
        await _wizard.BladerenCommand.ExecuteAsync(null);
        await _wizard.LopendeTekstTaak;
    }

    /// <summary>
    /// The step title is used as the failure message, to show which step blocked. Awaiting
    /// LopendePlanTaak lets the next step see the recomputed plan.
    /// </summary>
    private async Task VooruitAsync()
    {
        Assert.True(_wizard.KanVooruit, _wizard.StapTitel);
        await _wizard.VooruitCommand.ExecuteAsync(null);
        await _wizard.LopendePlanTaak;
    }

    /// <summary>Voert een toets uit op de schermdraad, zoals het venster de wizard bedient.</summary>
    private static Task OpSchermdraad(Func<Task> toets) =>
        Sessie.Dispatch(async () =>
        {
            await toets();
            return true;
        }, CancellationToken.None);

    private void Terug()
    {
        Assert.True(_wizard.KanTerug, _wizard.StapTitel);
        _wizard.TerugCommand.Execute(null);
    }

    [Fact]
    public Task QuickchartVanProgrammaTotUitvoerenInEenNieuweDatabase() => OpSchermdraad(async () =>
    {
        var doel = Path.Combine(_map, "doel", "astrologie.db");
        var rapport = Path.Combine(_map, "rapport.txt");

        KiesProgramma(Bronprogramma.ViaQuickchart);
        await VooruitAsync();
        Assert.Equal(WizardStap.Bron, _wizard.Stap);
        await LaadAsync(Quickchart());
        // Two persons, no folders and no horoscopes. The summary is exactly that sentence plus a
        // full stop.
        Assert.Equal(_wizard.Teksten.BronGevonden(2, 0, 0) + ".", _wizard.BronSamenvatting);

        await VooruitAsync();
        Assert.Equal(WizardStap.Analyse, _wizard.Stap);
        Assert.Single(_wizard.Voorbeeld);
        Assert.Equal(2, _wizard.HuidigeDroogloop!.Telling.AantalPersonen);

        await VooruitAsync();
        Assert.Equal(WizardStap.Doel, _wizard.Stap);
        _wizard.DoelDatabase = doel;
        // Setting DoelDatabase recomputes the plan, so the explanation is read only after that
        // finishes.
        await _wizard.LopendePlanTaak;
        Assert.Equal(_wizard.Teksten.DoelWordtAangemaakt(doel), _wizard.DoelToelichting);

        await VooruitAsync();
        Assert.Equal(WizardStap.Uitvoeren, _wizard.Stap);
        Assert.True(_wizard.IsVoltooid);
        Assert.True(_wizard.IsGeslaagd, _wizard.Rapport);
        Assert.Contains(_wizard.Teksten.ImportVoltooid(2, 2, 1, null), _wizard.Rapport);
        using (var verbinding = new SqliteConnection("Data Source=" + doel))
        {
            verbinding.Open();
            using var opdracht = verbinding.CreateCommand();
            // The whole Quickchart name ends up in Achternaam. The ordered subquery makes
            // group_concat list the rows in Id order.
            opdracht.CommandText = "SELECT group_concat(Achternaam, '|') FROM (SELECT Achternaam FROM Personen ORDER BY Id)";
            Assert.Equal("Jan Jansen|Ann Smith", opdracht.ExecuteScalar());
        }

        _wizard.KiesRapportBestandAsync = _ => Task.FromResult<string?>(rapport);
        await _wizard.RapportOpslaanCommand.ExecuteAsync(null);
        // Line endings are normalised on both sides because the saved file may use a different
        // newline than the report.
        Assert.Equal(_wizard.Rapport.ReplaceLineEndings(), File.ReadAllText(rapport).ReplaceLineEndings());

        // There is no way back after running. One more Vooruit closes through Afsluiten, exactly
        // once.
        Assert.False(_wizard.KanTerug);
        await VooruitAsync();
        Assert.Equal(1, _gesloten);
    });

    [Theory]
    [InlineData(Bronprogramma.ViaAaf, "aaf", 1, 0, 0)]
    [InlineData(Bronprogramma.Astroscoop, "mdb", 3, 3, 3)]
    public Task ElkeBronsoortKomtViaDeBronstapInDeAnalyse(string programma, string soort, int personen, int mappen, int horoscopen) => OpSchermdraad(async () =>
    {
        // The Astroscoop sample is read from the Data folder next to the test binaries.
        var pad = soort switch
        {
            "aaf" => Schrijf("personen.aaf", "#A93:Jansen,Jan,m,15.3.1970,22:30,Amsterdam,NL", "#B93:*,52n22,4e54,1he00,0"),
            _ => Path.Combine(AppContext.BaseDirectory, "Data", "astroscoop", "Data.mdb"),
        };

        KiesProgramma(programma);
        await VooruitAsync();
        Assert.Equal(_wizard.RelevanteBronnen.Single().Extensies.First(), soort);
        await LaadAsync(pad);
        Assert.Null(_wizard.BronFout);
        // StartsWith is used because the summary may continue after the counts.
        Assert.StartsWith(_wizard.Teksten.BronGevonden(personen, mappen, horoscopen), _wizard.BronSamenvatting);

        await VooruitAsync();
        Assert.Equal(WizardStap.Analyse, _wizard.Stap);
        Assert.NotEmpty(_wizard.Voorbeeld);
        Assert.Equal(mappen > 0, _wizard.BronHeeftMappen);
    });

    [Fact]
    public Task CexfMetBeveiligdeMapEnUurhoekGaatLangsPincodesEnVragensteller() => OpSchermdraad(async () =>
    {
        // All three charts share this moment and place.
        const string Tijd = "\"time\":{\"utc\":\"1980-03-01T11:30:00Z\",\"localTime\":\"1980-03-01T12:30:00\",\"utcOffset\":\"+01:00\"},"
            + "\"location\":{\"latitude\":52.37,\"longitude\":4.9}";
        var doel = Path.Combine(_map, "astrologie.db");
        KiesProgramma(Bronprogramma.ViaCexf);
        await VooruitAsync();
        Assert.True(_wizard.ToonCexfLink);
        await LaadAsync(Schrijf("bron.cexf",
            "{\"format\":\"cexf\",\"version\":1,\"folders\":[{\"id\":1,\"name\":\"Geheim\",\"parentId\":null,\"protected\":true}],\"subjects\":[",
            "{\"id\":1,\"displayName\":\"Jan Jansen\",\"folderId\":1,\"charts\":[{\"sequence\":0," + Tijd + "}]},",
            "{\"id\":2,\"kind\":\"horary\",\"displayName\":\"Baan\",\"charts\":[{\"sequence\":0,\"type\":\"horary\","
            + "\"parameters\":{\"question\":\"Krijg ik de baan?\"}," + Tijd + "}]},",
            "{\"id\":3,\"kind\":\"horary\",\"displayName\":\"Huis\",\"charts\":[{\"sequence\":0,\"type\":\"horary\","
            + "\"parameters\":{\"question\":\"Koop ik het huis?\"}," + Tijd + "}]}]}"));
        Assert.Null(_wizard.BronFout);

        await VooruitAsync();
        // A protected folder and horary charts add the Pincodes and Vragensteller steps, giving 7
        // steps instead of 5.
        Assert.Equal(_wizard.Teksten.StapAnalyse(3, 7), _wizard.StapTitel);
        await VooruitAsync();
        Assert.Equal(_wizard.Teksten.StapPincodes(4, 7), _wizard.StapTitel);
        var map = Assert.Single(_wizard.BeveiligdeMappen);
        // A two-digit pin blocks Vooruit, and four digits unblock it.
        map.Pincode = "13";
        Assert.False(_wizard.KanVooruit);
        map.Pincode = "1357";

        await VooruitAsync();
        Assert.Equal(_wizard.Teksten.StapVragensteller(5, 7), _wizard.StapTitel);
        Assert.Equal(2, _wizard.Vragenstellers.Count);
        var (vraag, tweede) = (_wizard.Vragenstellers[0], _wizard.Vragenstellers[1]);
        Assert.Equal("Krijg ik de baan?", vraag.Vraag);
        // Choosing an existing person leaves one question open until a candidate is picked.
        vraag.Soort = VragenstellerSoort.Bestaande;
        Assert.Equal(1, _wizard.VragenstellerNogTeKiezen);
        Assert.False(_wizard.KanVooruit);
        vraag.GekozenKandidaat = vraag.Kandidaten.Single(k => k.Naam == "Jan Jansen");
        // VoorAlleVolgende copies the choice to the next question and marks it as taken over.
        vraag.VoorAlleVolgende = true;
        Assert.Equal(0, _wizard.VragenstellerNogTeKiezen);
        Assert.Equal(("Jan Jansen", true), (tweede.GekozenKandidaat?.Naam, tweede.IsOvergenomen));
        // Going back to Pincodes and forward again must keep the questioner choices, because the
        // database check below depends on them.
        await _wizard.LopendePlanTaak;
        Terug();
        Assert.Equal(WizardStap.Pincodes, _wizard.Stap);
        await VooruitAsync();

        await VooruitAsync();
        Assert.Equal(WizardStap.Doel, _wizard.Stap);
        Terug();
        Assert.Equal(WizardStap.Vragensteller, _wizard.Stap);
        await VooruitAsync();
        _wizard.DoelDatabase = doel;
        await _wizard.LopendePlanTaak;
        await VooruitAsync();
        Assert.True(_wizard.IsGeslaagd, _wizard.Rapport);

        using var verbinding = new SqliteConnection("Data Source=" + doel);
        verbinding.Open();
        using var opdracht = verbinding.CreateCommand();
        // Only horoscopes whose question ends in '?' are selected. Both horary charts must be
        // linked to Jan Jansen in Geheim, with a hash of pin 1357.
        opdracht.CommandText = "SELECT p.Achternaam || '|' || m.Naam || '|' || m.PincodeHash FROM Horoscopen h "
            + "JOIN Personen p ON p.Id = h.PersoonId JOIN Mappen m ON m.Id = p.MapId WHERE h.Vraag LIKE '%?' ORDER BY h.Vraag";
        using var lezer = opdracht.ExecuteReader();
        // Two rows are expected, one per question.
        foreach (var _ in new[] { "Krijg ik de baan?", "Koop ik het huis?" })
        {
            Assert.True(lezer.Read());
            var regel = lezer.GetString(0).Split('|');
            Assert.Equal(["Jan Jansen", "Geheim"], regel[..2]);
            Assert.True(PincodeVerificatie.Verifieer(1, "1357", regel[2]));
        }
        Assert.False(lezer.Read());
    });

    /// <summary>
    /// Two protected folders share the name Geheim. After the recompute, each must keep its own pin
    /// rather than being matched by name.
    /// </summary>
    [Fact]
    public Task PincodesBlijvenBijBeveiligdeMappenMetDezelfdeNaam() => OpSchermdraad(async () =>
    {
        KiesProgramma(Bronprogramma.ViaCexf);
        await VooruitAsync();
        await LaadAsync(Schrijf("bron.cexf",
            "{\"format\":\"cexf\",\"version\":1,\"folders\":[{\"id\":1,\"name\":\"Geheim\",\"parentId\":null,\"protected\":true},"
            + "{\"id\":2,\"name\":\"Geheim\",\"parentId\":null,\"protected\":true}],\"subjects\":["
            + "{\"id\":1,\"displayName\":\"Jan Jansen\",\"folderId\":1,\"charts\":[]},{\"id\":2,\"displayName\":\"Ann Smith\",\"folderId\":2,\"charts\":[]}]}"));
        await VooruitAsync();
        (_wizard.BeveiligdeMappen[0].Pincode, _wizard.BeveiligdeMappen[1].Pincode) = ("1357", "2468");
        await _wizard.HerberekenPlanAsync();
        Assert.Equal(["1357", "2468"], _wizard.BeveiligdeMappen.Select(r => r.Pincode));
    });

    [Fact]
    public Task StappenVanEenBronZonderPincodesOfUurhoeken() => OpSchermdraad(async () =>
    {
        // A source without pins or horary charts has five steps. Terug on the first step cancels
        // the wizard but stays on Programma.
        Assert.Equal(_wizard.Teksten.StapProgramma(1, 5), _wizard.StapTitel);
        Assert.False(_wizard.KanVooruit);
        Terug();
        Assert.Equal((WizardStap.Programma, 1), (_wizard.Stap, _gesloten));

        KiesProgramma(Bronprogramma.ViaQuickchart);
        await VooruitAsync();
        Assert.Equal(_wizard.Teksten.StapBron(2, 5), _wizard.StapTitel);
        Assert.False(_wizard.KanVooruit);
        Terug();
        Assert.Equal(WizardStap.Programma, _wizard.Stap);

        await VooruitAsync();
        await LaadAsync(Quickchart());
        await VooruitAsync();
        Assert.Equal(_wizard.Teksten.StapAnalyse(3, 5), _wizard.StapTitel);
        await VooruitAsync();
        Assert.Equal(_wizard.Teksten.StapDoel(4, 5), _wizard.StapTitel);
        Terug();
        Assert.Equal(WizardStap.Analyse, _wizard.Stap);
        Terug();
        // Going back to Bron keeps the loaded file, so Vooruit stays possible without loading
        // again.
        Assert.Equal(WizardStap.Bron, _wizard.Stap);
        Assert.True(_wizard.KanVooruit);
        Assert.Equal(1, _gesloten);
    });

    [Fact]
    public Task TekstbronKrijgtDeToewijzingsstap() => OpSchermdraad(async () =>
    {
        // A text file under Onbekend adds the Toewijzing step, giving six steps.
        KiesProgramma(Bronprogramma.Onbekend);
        await VooruitAsync();
        await LaadAsync(Schrijf("personen.csv",
            "Voornaam;Achternaam;Datum;Tijd;Plaats;Breedtegraad;Lengtegraad",
            "Jan;Jansen;1970-03-15;22:30;Amsterdam;52.37;4.9",
            "Ann;Smith;1999-12-31;23:59;New York;40.72;-74.0"));
        Assert.True(_wizard.IsTekstBron);
        Assert.Equal(_wizard.Teksten.StapBron(2, 6), _wizard.StapTitel);

        await VooruitAsync();
        Assert.Equal(_wizard.Teksten.StapToewijzing(3, 6), _wizard.StapTitel);
        // Entering Toewijzing starts reading the text, so the count is checked only after that
        // task ends.
        await _wizard.LopendeTekstTaak;
        Assert.Equal(2, _wizard.TekstAantalGelezenPersonen);

        await VooruitAsync();
        Assert.Equal(_wizard.Teksten.StapAnalyse(4, 6), _wizard.StapTitel);
        Assert.Equal(2, _wizard.HuidigeDroogloop!.Telling.AantalPersonen);
        Terug();
        Assert.Equal(WizardStap.Toewijzing, _wizard.Stap);
        Terug();
        Assert.Equal(WizardStap.Bron, _wizard.Stap);
    });

    [Fact]
    public Task OnleesbaarBestandHoudtDeBronstapTegen() => OpSchermdraad(async () =>
    {
        KiesProgramma(Bronprogramma.Onbekend);
        await VooruitAsync();
        var pad = Path.Combine(_map, "binair.dat");
        // No source recognises these bytes. The wizard stays on Bron with a message and may still
        // go back.
        File.WriteAllBytes(pad, [0, 1, 2, 0, 3]);
        await LaadAsync(pad);

        Assert.Equal(_wizard.Teksten.BronNietHerkend, _wizard.BronFout);
        Assert.False(_wizard.KanVooruit);
        Assert.True(_wizard.KanTerug);
    });

    [Fact]
    public async Task SluitenTijdensHetLezenWachtTotHetLezenAfgebrokenIs()
    {
        var pad = Schrijf("traag.bin", "x");

        var (tegengehouden, wachtTekst, geslotenTijdensLezen, geslotenNaLezen, opgeheven) = await Sessie.Dispatch(async () =>
        {
            // A separate wizard with only TrageBron keeps reading until it is cancelled.
            var wizard = new WizardViewModel(new BronRegister([new TrageBron()]));
            var venster = new WizardTestVenster(wizard);
            var gesloten = false;
            venster.Closed += (_, _) => gesloten = true;
            venster.Show();

            var lezen = wizard.LaadBronAsync(pad);
            Assert.True(wizard.IsWerkBezig);
            // Closing while reading is held back with a wait text instead of closing at once.
            venster.Close();
            var tijdens = (wizard.SluitenTegengehouden, wizard.SluitWachtTekst, gesloten);

            await lezen;
            // Pending dispatcher work runs first, so the deferred close has happened before the
            // final state is read.
            Dispatcher.UIThread.RunJobs();
            return (tijdens.SluitenTegengehouden, tijdens.SluitWachtTekst, tijdens.gesloten, gesloten, !wizard.SluitenTegengehouden);
        }, CancellationToken.None);

        Assert.True(tegengehouden);
        Assert.Equal(_wizard.Teksten.SluitWachtOpWerk, wachtTekst);
        Assert.False(geslotenTijdensLezen);
        Assert.True(geslotenNaLezen);
        Assert.True(opgeheven);
    }

    [Theory]
    [InlineData(TzdbStatus.Ontbreekt, true)]
    [InlineData(TzdbStatus.Onleesbaar, true)]
    [InlineData(TzdbStatus.Uitgebreid, false)]
    public async Task TijdzoneMeldingAlleenZonderTzdbBestand(TzdbStatus status, bool gemeld)
    {
        // The overridden status holds until the returned object is disposed at the end of the
        // test.
        using var _ = TzdbControle.StatusOverschrijven(status);

        var tekst = await Sessie.Dispatch(async () =>
        {
            var venster = new WizardTestVenster(_wizard);
            venster.Show();
            // The message stays open until it is closed, so its text is read and the window closed
            // before the task is awaited.
            var tonen = TzdbMelding.ToonVeiligAsync(venster);
            var melding = TzdbMelding.OpenMelding;
            // The text sits in the first TextBlock of the StackPanel content. When no message is
            // open, the result is null.
            var tekst = ((melding?.Content as Avalonia.Controls.StackPanel)?.Children[0] as Avalonia.Controls.TextBlock)?.Text;
            melding?.Close();
            await tonen;
            return tekst;
        }, CancellationToken.None);

        Assert.Equal(gemeld ? Teksten.Taal.Huidig.TzdbOntbreekt : null, tekst);
    }

    /// <summary>
    /// HeadlessUnitTestSession.StartNew(typeof(WizardTests)) looks up this static method to build
    /// the application.
    /// </summary>
    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<Application>().UseHeadless(new AvaloniaHeadlessPlatformOptions());

    private sealed class WizardTestVenster(WizardViewModel wizard) : WizardHostVenster(wizard, new ProgrammaSessie());

    /// <summary>Een bron die leest tot het lezen afgebroken wordt.</summary>
    private sealed class TrageBron : IImportBron
    {
        public string Sleutel => "traag";
        public string Naam => "Traag";
        public IReadOnlyList<string> Extensies => ["bin"];
        public bool Herkent(string pad) => true;

        public async Task<BronInhoud> LeesAsync(string pad, CancellationToken ct = default)
        {
            // The delay only ends through ct, by throwing TaskCanceledException, so this call
            // never returns normally.
            await Task.Delay(Timeout.Infinite, ct);
            throw new InvalidOperationException();
        }
    }
}
