using System.Buffers;
using System.Text;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Alrevex.Import.Bron;
using Alrevex.Import.Meldingen;
using Alrevex.Import.Plan;
using Alrevex.Import.Tekst;
using Alrevex.Import.Uitwissel;

namespace Alrevex.Import.ViewModels;

/// <summary>De werking achter de importassistent — <em>wat er gebeurt</em>, zonder een scherm. De assistent leidt de
/// gebruiker in een reeks stappen van het <b>programma van herkomst</b> en de <b>bron</b>, via de <b>toewijzing</b> van
/// tekstkolommen en de <b>bronanalyse</b>, naar de <b>doelomgeving</b> en het <b>uitvoeren</b> van de import.</summary>
public sealed partial class WizardViewModel : ObservableObject, IWizardWerk, IDisposable
{
    /// <summary>De stappen die bij de huidige keuzes aan de beurt zijn, in volgorde. <see cref="WizardStap.Toewijzing" />,
    /// <see cref="WizardStap.Pincodes" /> en <see cref="WizardStap.Vragensteller" /> komen alleen voor wanneer ze van
    /// toepassing zijn; de afsluitende stap <see cref="WizardStap.Uitvoeren" /> telt altijd mee.</summary>
    private IReadOnlyList<WizardStap> ActieveStappen
    {
        get
        {
            // This order sets the shown step numbers. The back mapping in Terug must follow the
            // same conditions, or Terug lands on a skipped step.
            List<WizardStap> stappen = [WizardStap.Programma, WizardStap.Bron];
            if (IsTekstBron) stappen.Add(WizardStap.Toewijzing);
            stappen.Add(WizardStap.Analyse);
            if (HeeftBeveiligdeMappen) stappen.Add(WizardStap.Pincodes);
            if (HeeftLosseUurhoeken) stappen.Add(WizardStap.Vragensteller);
            stappen.Add(WizardStap.Doel);
            stappen.Add(WizardStap.Uitvoeren);
            return stappen;
        }
    }

    /// <summary>Het totaal aantal actieve stappen.</summary>
    private int StapTotaal => ActieveStappen.Count;

    /// <summary>Het nummer van <paramref name="stap" /> in de actieve stappen; een stap buiten de reeks krijgt het laatste
    /// nummer.</summary>
    private int StapNummer(WizardStap stap)
        => ActieveStappen.ToList().IndexOf(stap) switch
        {
            >= 0 and var i => i + 1,
            _ => StapTotaal,
        };

    /// <summary>De titel van de huidige stap.</summary>
    public string StapTitel => Stap switch
    {
        WizardStap.Programma => Teksten.StapProgramma(StapNummer(Stap), StapTotaal),
        WizardStap.Bron => Teksten.StapBron(StapNummer(Stap), StapTotaal),
        WizardStap.Toewijzing => Teksten.StapToewijzing(StapNummer(Stap), StapTotaal),
        WizardStap.Analyse => Teksten.StapAnalyse(StapNummer(Stap), StapTotaal),
        WizardStap.Pincodes => Teksten.StapPincodes(StapNummer(Stap), StapTotaal),
        WizardStap.Vragensteller => Teksten.StapVragensteller(StapNummer(Stap), StapTotaal),
        WizardStap.Doel => Teksten.StapDoel(StapNummer(Stap), StapTotaal),
        _ => Teksten.StapUitvoeren(StapNummer(WizardStap.Uitvoeren), StapTotaal),
    };

    /// <summary>De tekst op de knop van de huidige stap: in de meeste stappen <em>Volgende</em>, bij de
    /// doelkeuze <em>Importeren</em>, bij de afsluiting <em>Sluiten</em>.</summary>
    public string VooruitTekst => Stap switch
    {
        WizardStap.Doel => Teksten.Importeren,
        WizardStap.Uitvoeren => Teksten.Sluiten,
        _ => Teksten.Volgende,
    };

    /// <summary>Terug kan in de tussenstappen, en in de eerste stap alleen als er een annuleeractie is.</summary>
    public bool KanTerug
        => KanNavigeren
           && (Stap is
                   WizardStap.Bron
                   or WizardStap.Toewijzing
                   or WizardStap.Analyse
                   or WizardStap.Pincodes
                   or WizardStap.Doel
                   or WizardStap.Vragensteller
               || Stap == WizardStap.Programma && Annuleren is not null);

    private Action? _annuleren;

    /// <summary>
    /// The first step's back button depends on whether an annuleeractie exists, so KanTerug is
    /// re-announced on every assignment.
    /// </summary>
    public Action? Annuleren
    {
        get => _annuleren;
        set
        {
            _annuleren = value;
            OnPropertyChanged(nameof(KanTerug));
        }
    }

    /// <summary>Tijdens het plannen mag de gebruiker in de bron-, pincode- en vragenstellerstap toch verder.</summary>
    private bool VooruitMagTijdensPlannen
        => Bezigheid == WizardBezigheid.Plannen
           && Stap is WizardStap.Bron or WizardStap.Pincodes or WizardStap.Vragensteller;

    /// <summary>Of de vooruitknop werkt: er moet verder genavigeerd kunnen worden en de huidige stap moet compleet zijn.</summary>
    public bool KanVooruit => (KanNavigeren || VooruitMagTijdensPlannen) && Stap switch
    {
        WizardStap.Programma => GekozenProgramma is not null,
        WizardStap.Bron => (_inhoud is not null || IsTekstBron)
                           && Bezigheid is not (WizardBezigheid.Lezen or WizardBezigheid.Voorvertonen),
        WizardStap.Toewijzing => TekstAantalGelezenPersonen > 0,
        WizardStap.Analyse => _droogloop is { } d
                            && Bezigheid != WizardBezigheid.Plannen
                            && (d.Telling.AantalPersonen > 0 || HeeftLosseUurhoeken),
        WizardStap.Pincodes => BeveiligdeMappen.All(m => m.IsBruikbaar),
        WizardStap.Vragensteller => VragenstellerNogTeKiezen == 0,
        WizardStap.Doel => DoelIsGeschikt && !DoelHeeftRuimteTekort && !AlrevexDraait,
        _ => IsVoltooid,
    };

    /// <summary>De knop Terug navigeert stap voor stap terug; in de eerste stap annuleert hij de assistent.</summary>
    [RelayCommand(CanExecute = nameof(KanTerug))]
    private void Terug()
    {
        // This repeats the CanExecute check, because the method can also be reached without going
        // through the command.
        if (!KanTerug) return;
        if (Stap == WizardStap.Programma)
        {
            Annuleren?.Invoke();
            return;
        }

        // Mirrors ActieveStappen in reverse, skipping Toewijzing, Pincodes and Vragensteller when
        // they are not active. Uitvoeren stays where it is.
        Stap = Stap switch
        {
            WizardStap.Bron => WizardStap.Programma,
            WizardStap.Toewijzing => WizardStap.Bron,
            WizardStap.Analyse => IsTekstBron ? WizardStap.Toewijzing : WizardStap.Bron,
            WizardStap.Pincodes => WizardStap.Analyse,
            WizardStap.Vragensteller => HeeftBeveiligdeMappen
                ? WizardStap.Pincodes
                : WizardStap.Analyse,
            WizardStap.Doel => HeeftLosseUurhoeken
                ? WizardStap.Vragensteller
                : HeeftBeveiligdeMappen
                    ? WizardStap.Pincodes
                    : WizardStap.Analyse,
            _ => Stap,
        };
    }

    /// <summary>De bronnen die bij het gekozen programma horen; zonder keuze alle bronnen.</summary>
    public IReadOnlyList<IImportBron> RelevanteBronnen
        => GekozenProgramma is null
            ? _bronnen.Bronnen
            : [.. _bronnen.Bronnen.Where(GekozenProgramma.Programma.Omvat)];

    /// <summary>De uitleg bij de gekozen bron, die ook de naam van het programma van herkomst noemt.</summary>
    public string BestandUitleg => Teksten.BestandUitleg(GekozenProgramma?.Programma.Sleutel ?? "onbekend");

    /// <summary>Vult de programmakeuzes: elk programma zonder bronsleutels, of met een bron die hier gelezen kan worden. De
    /// vorige keuze blijft zo mogelijk staan.</summary>
    private void VulProgrammas()
    {
        // The key is saved before Clear so the choice can be restored. If that program is no
        // longer offered, GekozenProgramma becomes null.
        var vorige = GekozenProgramma?.Programma.Sleutel;

        Programmas.Clear();
        foreach (var programma in Bronprogramma.Alle)
        {
            // Programs without source keys are always offered. The others appear only when at
            // least one loaded source belongs to them.
            if (programma.BronSleutels.Count == 0 || _bronnen.Bronnen.Any(programma.Omvat))
                Programmas.Add(new ProgrammaKeuze(programma, Teksten.ProgrammaNaam(programma.Sleutel),
                    Teksten.ProgrammaToelichting(programma.Sleutel)));
        }

        GekozenProgramma = Programmas.FirstOrDefault(p => p.Programma.Sleutel == vorige);
    }

    /// <summary>Zoekt, als er nog geen bestand gekozen is, een bestand op de vermoedelijke plekken van de relevante bronnen
    /// en leest het.</summary>
    public async Task ProbeerAutomatischTeVindenAsync()
    {
        // Never replaces a file the user has already chosen.
        if (!string.IsNullOrEmpty(BronBestand)) return;

        // The first existing file wins, in the order of RelevanteBronnen and then of each source's
        // candidate paths.
        var gevonden = RelevanteBronnen.SelectMany(b => b.VermoedelijkeBestanden()).FirstOrDefault(File.Exists);
        if (gevonden is null) return;

        await LaadBronAsync(gevonden);
        // A file taken as text leaves _inhoud null, so only a file read by a recognised source is
        // marked as found automatically.
        if (_inhoud is not null) AutomatischGevonden = true;
    }

    /// <summary>De melding dat de bron automatisch gevonden is, met de naam van de bron en het bestand.</summary>
    public string BronAutomatischGevondenTekst
        => AutomatischGevonden && _gekozenBron is { } bron && BronBestand is not null
            ? GekozenProgramma?.Programma.Sleutel == "onbekend"
                ? Teksten.BronAutomatischGevondenOnbekend(bron.Naam, BronBestand)
                : Teksten.BronAutomatischGevondenGekozen(bron.Naam, BronBestand)
            : string.Empty;

    /// <summary>Kiest het onbekende programma.</summary>
    public void KiesOnbekendProgramma()
        => GekozenProgramma = Programmas.FirstOrDefault(p => p.Programma.Sleutel == "onbekend");

    /// <summary>Gaat naar de bronstap.</summary>
    public void GaNaarBron()
    {
        Stap = WizardStap.Bron;
    }

    /// <summary>De regel onder het bestand op de bronstap: wat er <em>gevonden</em> is, of dat er nog geen bestand is.</summary>
    public string BronSamenvatting => _bronToestand switch
    {
        BronToestandSoort.Gevonden =>
            Teksten.BronGevonden(_bronPersonen, _bronMappen, _bronHoroscopen)
            + (_bronVerweesd > 0 ? Teksten.BronWaarvanVerweesd(_bronVerweesd) : string.Empty)
            + ".",
        BronToestandSoort.TekstGevonden => Teksten.BronTekstHerkend,
        _ => Teksten.BronNogGeenBestand,
    };

    /// <summary>De rode foutregel op de bronstap: er is <em>een</em> bestand gekozen, maar het is
    /// niet herkend, het kon niet worden gelezen, of het lezen is geannuleerd.</summary>
    public string? BronFout => _bronToestand switch
    {
        BronToestandSoort.NietHerkend => Teksten.BronNietHerkend,
        BronToestandSoort.LeesFout => LeesFoutTekst(_bronLeesFout),
        BronToestandSoort.Geannuleerd => Teksten.BronLezenGeannuleerd,
        _ => null,
    };

    /// <summary>Verkent een tekstbestand; wordt van buitenaf ingesteld.</summary>
    public Func<Stream, TekstVerkenning>? VerkenTekstbestand { get; init; }

    /// <summary>Leest een tekstbestand volgens een toewijzing; zonder deze leest de standaardlezer.</summary>
    internal Func<Stream, TekstToewijzing, long, CancellationToken, IProgress<ImportVoortgang>?, IBronInhoud>? LeesTekstbestand { get; init; }

    /// <summary>
    /// The standard reader is used both when no reader is injected and when the injected one
    /// returns null. Both readers get GrootsteTekstregel as the line limit.
    /// </summary>
    private IBronInhoud LeesTekst(Stream stroom, TekstToewijzing toewijzing, CancellationToken ct, IProgress<ImportVoortgang>? voortgang)
        => LeesTekstbestand?.Invoke(stroom, toewijzing, GrootsteTekstregel, ct, voortgang)
           ?? TekstBronLezer.LeesStroom(stroom, toewijzing, TekstRegelStroom.StandaardBlokGrootte, null, MeldingOpslag.StandaardDrempel, GrootsteTekstregel, ct, voortgang);

    /// <summary>De regel onder een <em>leesfout</em>.</summary>
    private string? LeesFoutTekst(BronLeesFoutException? fout) => fout?.Soort switch
    {
        BronLeesFoutSoort.RecordTeGroot => Teksten.BronRecordTeGroot(fout.LengteMiB, fout.GrensMiB),
        BronLeesFoutSoort.RegelTeGroot => Teksten.BronRegelTeGroot(fout.GrensMiB),
        BronLeesFoutSoort.NietLeesbaar => Teksten.BronBestandNietLeesbaar(fout.Reden ?? fout.Message),
        BronLeesFoutSoort.Geheugen => Teksten.BronBestandGeheugenTekort,
        BronLeesFoutSoort.Gewijzigd => Teksten.BronBestandGewijzigd,
        BronLeesFoutSoort.Werkbestand => Teksten.BronWerkbestandNietTeMaken(fout.Reden ?? fout.Message),
        BronLeesFoutSoort.Onverwacht => Teksten.BronBestandOnverwachteFout(fout.Reden ?? fout.Message),
        _ => fout?.Message,
    };

    /// <summary>De soort van de leesfout die nu getoond wordt.</summary>
    public BronLeesFoutSoort? LeesFoutSoort => _bronToestand == BronToestandSoort.LeesFout ? _bronLeesFout?.Soort : null;

    /// <summary>Opent het bestandsdialoogvenster voor de bronkeuze.</summary>
    public Func<Task<string?>>? KiesBestandAsync { get; set; }

    /// <summary>Opent het bestandsdialoogvenster voor een databasekeuze.</summary>
    public Func<Task<string?>>? KiesDatabaseAsync { get; set; }

    /// <summary>Opent een webadres in de systeemeigen webbrowser. Wordt door het gebruikersoppervlak gekoppeld; zonder
    /// koppeling blijft deze leeg.</summary>
    public IExterneLinkOpener? LinkOpener { get; set; }

    /// <summary>De knop naar een externe pagina met uitleg over cexf staat bij het programma van herkomst «via-cexf» en bij de
    /// cexf-bron.</summary>
    public bool ToonCexfLink
        => IsBron
           && (GekozenProgramma?.Programma.Sleutel == "via-cexf"
               || string.Equals(_gekozenBron?.Sleutel, "cexf", StringComparison.OrdinalIgnoreCase));

    /// <summary>Gezet als het webadres niet kon worden geopend.</summary>
    public string? CexfLinkFout => CexfLinkMislukt ? Teksten.CexfInformatieOpenenMislukt(CexfInformatie.Url) : null;

    /// <summary>Opent de pagina met meer uitleg over cexf in de standaardbrowser.</summary>
    [RelayCommand]
    private async Task OpenCexfInformatieAsync()
        => CexfLinkMislukt = !await CexfInformatie.OpenAsync(LinkOpener);

    /// <summary>Laat de gebruiker een bronbestand kiezen en leest het.</summary>
    [RelayCommand]
    private async Task BladerenAsync()
    {
        if (KiesBestandAsync is null) return;

        var pad = await KiesBestandAsync();
        if (pad is null) return;

        AutomatischGevonden = false;
        await LaadBronAsync(pad);
    }

    /// <summary>Leest het bestand op <paramref name="pad" /> met de bron die het herkent; herkent geen bron het en lijkt het op
    /// tekst, dan wordt het als tekstbron verkend. Is er intussen een nieuwere bewerking gestart, dan wordt het resultaat
    /// weggegooid.</summary>
    public async Task LaadBronAsync(string pad)
    {
        using var bewerking = StartBewerking(WizardBezigheid.Lezen);
        if (bewerking is null) return;

        // The generation identifies this read. Once a newer operation starts, IsHuidig(generatie)
        // is false and every result of this read is thrown away.
        var (ct, generatie) = bewerking;
        // Old results are wiped before reading, so a failure never shows counts or text columns
        // from the previous file.
        _bronToestand = BronToestandSoort.NogGeenBestand;
        _bronLeesFout = null;
        BronBestand = pad;
        ZetInhoud(null);
        _bronPersonen = _bronMappen = _bronHoroscopen = _bronVerweesd = 0;
        var vervangen = false;
        var startVoorvertoning = false;
        WisTekstPijplijn();
        try
        {
            _gekozenBron = RelevanteBronnen.FirstOrDefault(b => b.Herkent(pad));
            // ToonCexfLink depends on the field _gekozenBron, which raises no notification of its
            // own.
            OnPropertyChanged(nameof(ToonCexfLink));
            if (_gekozenBron is null)
            {
                // Only with no recognising source is text tried, and only when the file exists and
                // its first 8 KiB hold no zero byte.
                if (File.Exists(pad) && KopLijktOpTekst(pad))
                {
                    await InitialiseerTekstPijplijnAsync(pad, ct);
                    // Checked after the await: if a newer operation has started meanwhile, none of
                    // the text results may be applied.
                    if (!IsHuidig(generatie))
                    {
                        vervangen = true;
                        // This return passes through finally with vervangen set, so this read does
                        // not touch the newer operation's display.
                        return;
                    }

                    if (IsTekstBron)
                    {
                        _bronToestand = BronToestandSoort.TekstGevonden;
                        startVoorvertoning = true;
                    }
                }
                else
                {
                    ZetInhoud(null);
                    _bronToestand = BronToestandSoort.NietHerkend;
                }

                return;
            }

            var inhoud = await _gekozenBron.LeesPaginasAsync(pad, MaakVoortgang(generatie), ct);
            if (!IsHuidig(generatie))
            {
                // This content was never stored in _inhoud, so nothing else would release it.
                inhoud.Dispose();
                vervangen = true;
                return;
            }

            ZetInhoud(inhoud);
            GenereerMapnamen(_gekozenBron.Naam);
            // Counts are capped at int.MaxValue; for example, a count of 3,000,000,000 is shown as
            // 2,147,483,647.
            _bronPersonen = Telling(inhoud.AantalPersonen);
            _bronMappen = inhoud.Mappen.Count;
            _bronHoroscopen = Telling(inhoud.AantalHoroscopen);
            _bronVerweesd = TelVerweesd(inhoud);
            _bronToestand = BronToestandSoort.Gevonden;
        }
        catch (Exception) when (!IsHuidig(generatie))
        {
            vervangen = true;
        }
        catch (OperationCanceledException)
        {
            WisTekstPijplijn();
            ZetInhoud(null);
            _bronToestand = BronToestandSoort.Geannuleerd;
        }
        catch (BronLeesFoutException fout)
        {
            ZetInhoud(null);
            _bronToestand = BronToestandSoort.LeesFout;
            _bronLeesFout = fout;
        }
        catch (OutOfMemoryException exc)
        {
            WisTekstPijplijn();
            ZetInhoud(null);
            _bronToestand = BronToestandSoort.LeesFout;
            // Lengths of 0 are passed because running out of memory has no record or line size to
            // report.
            _bronLeesFout = new BronLeesFoutException(BronLeesFoutSoort.Geheugen,
                "Het bestand past niet in het beschikbare geheugen.", 0, 0, null, exc);
        }
        catch (Exception exc)
        {
            WisTekstPijplijn();
            ZetInhoud(null);
            _bronToestand = BronToestandSoort.LeesFout;
            _bronLeesFout = new BronLeesFoutException(BronLeesFoutSoort.Onverwacht, exc.Message, 0, 0, exc.Message, exc);
        }
        finally
        {
            // A superseded read leaves all notifications, and the preview, to the operation that
            // replaced it.
            if (!vervangen)
            {
                OnPropertyChanged(nameof(BronSamenvatting));
                OnPropertyChanged(nameof(BronFout));
                OnPropertyChanged(nameof(BronHeeftMappen));
                OnPropertyChanged(nameof(KanVooruit));
                OnPropertyChanged(nameof(StapTitel));
                // The operation is ended before the preview starts, so the preview does not run
                // into an unfinished read.
                bewerking.Dispose();
                if (startVoorvertoning) VerversTekstKolommenEnPreview();
            }
        }
    }

    /// <summary>Of het begin van het bestand op tekst lijkt: er is iets gelezen en er zit geen nulbyte in.</summary>
    private static bool KopLijktOpTekst(string pad)
    {
        try
        {
            // ReadWrite sharing lets the check open a file that another process still has open for
            // writing.
            using var stroom = new FileStream(pad, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            var kop = new byte[8192];
            // A file shorter than 8192 bytes yields fewer bytes without an exception. An empty
            // file gives 0 and is not taken as text.
            var gelezen = stroom.ReadAtLeast(kop, kop.Length, throwOnEndOfStream: false);
            // A UTF-16 file with plain Latin text contains zero bytes, so it is not taken as text
            // here.
            return gelezen > 0 && !kop.AsSpan(0, gelezen).Contains((byte)0);
        }
        catch (IOException)
        {
            // An unopenable file is treated as not text, so it ends up as NietHerkend rather than
            // as a read error.
            return false;
        }
        catch (UnauthorizedAccessException)
        {
            return false;
        }
    }

    /// <summary>Begrenst een aantal tot het grootste <see cref="int" />.</summary>
    private static int Telling(long aantal) => (int)Math.Min(aantal, int.MaxValue);

    /// <summary>Telt de horoscopen zonder persoon die ook niet bij een losse uurhoek horen.</summary>
    private static int TelVerweesd(IBronInhoud inhoud)
    {
        HashSet<int>? losseIds = null;
        var aantal = 0;
        foreach (var horoscoop in inhoud.HoroscopenZonderPersoon())
        {
            // The set of loose-hour ids is only built once a horoscope without a person turns up.
            // It is never built when there is none.
            losseIds ??= inhoud.LosseUurhoeken().Select(p => p.Id).ToHashSet();
            if (!losseIds.Contains(horoscoop.PersoonId)) aantal++;
        }

        return aantal;
    }

    /// <summary>Vervangt de gelezen inhoud. Zonder nieuwe inhoud wordt de afgeleide toestand gewist; de oude inhoud en de
    /// droogloop worden vrijgegeven zodra de lopende achtergrondtaken klaar zijn.</summary>
    private void ZetInhoud(IBronInhoud? nieuw)
    {
        var oud = _inhoud;
        _inhoud = nieuw;
        // Derived state is wiped only when the content is cleared. The same instance passed again
        // returns before anything is released.
        if (nieuw is null) WisAfgeleideToestand();
        if (oud is null || ReferenceEquals(oud, nieuw)) return;

        // The dry run was computed from the old content, so both are released together. The
        // release is deferred because background tasks may still be reading them.
        var droogloop = _droogloop;
        _droogloop = null;
        _waarschuwingGroepen = [];
        Voorbeeld.Clear();
        Waarschuwingen.Clear();
        OpruimenNaLopendeBewerkingen(() =>
        {
            droogloop?.Dispose();
            oud.Dispose();
        });
    }

    /// <summary>De achtergrondtaken die mogelijk nog lopen; het opruimen wacht tot ze klaar zijn.</summary>
    private readonly Lock _achtergrondSlot = new();
    private readonly List<Task> _achtergrondTaken = [];
    private bool _opgeruimd;

    private Task<T> OpAchtergrond<T>(Func<T> werk, CancellationToken ct = default) {
        // A token already cancelled before the task starts makes the task cancelled without
        // running werk.
        var taak = Task.Run(werk, ct);
        lock (_achtergrondSlot)
        {
            // Finished tasks are pruned on every add, so the list holds only tasks that may still
            // be running.
            _achtergrondTaken.RemoveAll(t => t.IsCompleted);
            _achtergrondTaken.Add(taak);
        }

        return taak;
    }

    /// <summary>Voert <paramref name="opruimen" /> uit zodra alle lopende achtergrondtaken klaar zijn; bestands- en
    /// toestandsfouten bij het vrijgeven worden genegeerd.</summary>
    private Task OpruimenNaLopendeBewerkingen(Action opruimen)
    {
        Task[] taken;
        // A snapshot is taken under the lock. Tasks started after this point are not waited for.
        lock (_achtergrondSlot) taken = [.. _achtergrondTaken.Where(t => !t.IsCompleted)];
        // With no running tasks, WhenAll completes at once. The continuation runs whether the
        // tasks succeeded, failed or were cancelled, and on the thread pool.
        return Task.WhenAll(taken).ContinueWith(_ =>
        {
            try { opruimen(); }
            catch (Exception exc) when (exc is IOException or UnauthorizedAccessException or InvalidOperationException) { }
        }, TaskScheduler.Default);
    }

    /// <summary>Breekt lopend werk af en geeft de inhoud en de droogloop vrij.</summary>
    public void Dispose()
    {
        _opgeruimd = true;
        _bezigGeneratie++;
        // Cancelling first lets running tasks stop sooner, which brings the deferred release
        // forward.
        _bezigCts?.Cancel();
        var inhoud = _inhoud;
        var droogloop = _droogloop;
        // The fields are cleared immediately so nothing reaches the objects after Dispose, while
        // the actual release still waits for the background tasks.
        _inhoud = null;
        _droogloop = null;
        OpruimenNaLopendeBewerkingen(() =>
        {
            droogloop?.Dispose();
            inhoud?.Dispose();
        });
    }

    /// <summary>Of de gelezen bron mappen bevat.</summary>
    public bool BronHeeftMappen => _inhoud?.Mappen is { Count: > 0 };

    /// <summary>Of het gekozen bestand als tekstbron wordt gelezen.</summary>
    public bool IsTekstBron => _tekstBestandPad is not null;

    /// <summary>Keuzerondjes voor tekenset en scheidingsteken; alleen het aanzetten van een keuze telt.</summary>
    public bool TekstIsWindows1252 { get => !TekstIsUtf8; set { if (value) TekstIsUtf8 = false; } }

    /// <summary>
    /// A false value is ignored. Only switching a radio button on selects a separator, and another
    /// button turning off does not undo that choice.
    /// </summary>
    public bool TekstScheidingIsKomma { get => TekstScheidingstekenKeuze == TekstScheidingstekenKeuze.Komma;          set { if (value) TekstScheidingstekenKeuze = TekstScheidingstekenKeuze.Komma; } }
    public bool TekstScheidingIsPuntkomma { get => TekstScheidingstekenKeuze == TekstScheidingstekenKeuze.Puntkomma;    set { if (value) TekstScheidingstekenKeuze = TekstScheidingstekenKeuze.Puntkomma; } }
    public bool TekstScheidingIsTab { get => TekstScheidingstekenKeuze == TekstScheidingstekenKeuze.Tab;                set { if (value) TekstScheidingstekenKeuze = TekstScheidingstekenKeuze.Tab; } }
    public bool TekstScheidingIsVasteBreedte { get => TekstScheidingstekenKeuze == TekstScheidingstekenKeuze.VasteBreedte;  set { if (value) TekstScheidingstekenKeuze = TekstScheidingstekenKeuze.VasteBreedte; } }

    /// <summary>De toelichting bij de tekenset: of het bestand waarschijnlijk in UTF-8 of in de oude Windows-1252-codering staat,
    /// en of de gebruiker daar handmatig van afwijkt.</summary>
    public string ToewijzingTekensetToelichting
    {
        get
        {
            if (_tekstTekensetHerkenning is not { } herkenning) return string.Empty;

            // Any detected encoding other than UTF8Encoding counts as Windows-1252 here.
            var bestandIsUtf8 = herkenning.Tekenset is UTF8Encoding;
            var herkend = TekensetNaam(bestandIsUtf8);
            var gekozen = TekensetNaam(TekstIsUtf8);
            // When the user's choice differs from the detected encoding, the manual-override text
            // takes precedence over the certainty of the detection.
            if (bestandIsUtf8 != TekstIsUtf8) return Teksten.ToewijzingTekensetHandmatig(herkend, gekozen);
            return herkenning.IsAanname
                ? Teksten.ToewijzingTekensetAanname(herkend)
                : Teksten.ToewijzingTekensetZeker(herkend);
        }
    }

    private string TekensetNaam(bool isUtf8) => isUtf8 ? Teksten.ToewijzingTekensetUtf8 : Teksten.ToewijzingTekensetWindows1252;

    /// <summary>Of het herkende scheidingsteken onzeker is; bij vaste breedte nooit.</summary>
    public bool ToewijzingScheidingstekenIsOnzeker
        => TekstScheidingstekenKeuze != TekstScheidingstekenKeuze.VasteBreedte
           && _tekstVerkenning is { IndelingIsZeker: false };

    /// <summary>De samenvatting van de voorvertoning: het aantal gelezen personen.</summary>
    public string TekstPreviewSamenvatting => TekstAantalGelezenPersonen > 0
        ? Teksten.ToewijzingAantalPersonen(TekstAantalGelezenPersonen)
        : Teksten.ToewijzingGeenPersonen;

    /// <summary>De tekenset die de gebruiker gekozen heeft.</summary>
    private Encoding HuidigeTekenset() => TekstIsUtf8 ? new UTF8Encoding(false) : TekstTekensetHerkenner.Windows1252;

    /// <summary>Vergeet alles wat van de tekstbron is afgeleid.</summary>
    private void WisTekstPijplijn()
    {
        // Clearing the path makes IsTekstBron false, which removes Toewijzing from the active
        // steps.
        _tekstBestandPad = null;
        _tekstBestandStand = null;
        _tekstVerkenning = null;
        _tekstTekensetHerkenning = null;
        _tekstKopregelIsAangepast = false;
        _tekstGekozenDatumVolgorde = null;
        TekstKolommen.Clear();
        TekstDatumOpties.Clear();
        _tekstMeldingGroepen = [];
        TekstMeldingen.Clear();
        TekstAantalGelezenPersonen = 0;
    }

    private static FileStream OpenTekstbestand(string pad)
    {
        try
        {
            // A 64 KiB buffer and SequentialScan suit a single forward pass through the file.
            return new FileStream(pad, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 65536, FileOptions.SequentialScan);
        }
        catch (Exception exc) when (exc is IOException or UnauthorizedAccessException)
        {
            // I/O and access errors become NietLeesbaar, so the reason appears in the red error
            // line on the bron step.
            throw new BronLeesFoutException(BronLeesFoutSoort.NietLeesbaar, "Kon het bestand niet lezen: " + exc.Message, 0, 0, exc.Message, exc);
        }
    }
}
