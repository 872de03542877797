/*
 * Builds and saves the import report, and drives the vragensteller step, where each loose uurhoek
 * from the source gets a questioner choice. BouwRapportKop turns the last ImportVerslag into
 * header lines. SchrijfRapportAsync writes those lines plus the warnings to a file, or writes the
 * finished Rapport text when there was an unexpected error or no verslag. For the vragensteller
 * step, VragenstellerLijst asks RijOp for rows by index. RijOp takes a row from the pinned rows or
 * a bounded cache, or lets MaakRij build it from a cached page of uurhoeken. Search results in
 * VragenstellerKandidaten fill each row's candidate list, and a generation counter keeps stale
 * background searches from overwriting newer ones.
 */
using Avalonia.Collections;
using Avalonia.Platform.Storage;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Alrevex.Import.Astroscoop;
using Alrevex.Import.Bron;
using Alrevex.Import.Doel;
using Alrevex.Import.Export;
using Alrevex.Import.Meldingen;
using Alrevex.Import.Plan;
using Alrevex.Import.Teksten;
using Alrevex.Import.Uurhoek;

namespace Alrevex.Import.ViewModels;

public sealed partial class WizardViewModel : ObservableObject, IWizardWerk, IDisposable
{
    /// <summary>
    /// Null while no save error is recorded, so the view has nothing to show; otherwise the stored
    /// reason is wrapped by Teksten.RapportOpslaanMislukt.
    /// </summary>
    public string? RapportOpslaanFoutTekst => _rapportOpslaanFout is { } reden ? Teksten.RapportOpslaanMislukt(reden) : null;

    public bool HeeftRapportOpslaanFout => _rapportOpslaanFout is not null;

    private List<string> BouwRapportKop(ImportVerslag? verslag)
    {
        // Voltooid only matches when Geschreven is set, so a completed verslag without counts
        // falls through to Toelichting, like every other outcome and a null verslag. SchijfVol
        // names the target database when VolleSchijf is null.
        var resultaat = verslag?.Uitkomst switch
        {
            ImportUitkomst.Voltooid when verslag.Geschreven is { } g => Teksten.ImportVoltooid(g.Personen, g.Horoscopen, g.Mappen, verslag.Backup?.Pad),
            ImportUitkomst.Geannuleerd => Teksten.ImportGeannuleerd(verslag.Backup?.Pad),
            ImportUitkomst.SchijfVol => Teksten.SchijfVolTijdensSchrijven(verslag.Backup?.Pad, verslag.VolleSchijf ?? SchijfRol.Doeldatabase),
            _ => verslag?.Toelichting
        };
        // The label column is as wide as the longest of the three labels, but at least 9; labels
        // of 4, 4 and 8 characters give 9, so the values line up.
        var breedste = Math.Max(9, new[] { Teksten.RapportBron, Teksten.RapportDoel, Teksten.RapportUitkomst }.Max(l => l.Length));
        // verslag is dereferenced here, so a null verslag throws at this point;
        // SchrijfRapportAsync only passes a non-null one. Missing source or target paths are
        // written as empty values.
        var rapportKop = new List<string>
        {
            Teksten.RapportTitel(_rapportTijdstip), new('=', 60), string.Empty,
            RapportKop.Regel(Teksten.RapportBron, breedste, Teksten.KopScheiding, BronBestand ?? ""),
            RapportKop.Regel(Teksten.RapportDoel, breedste, Teksten.KopScheiding, DoelDatabase ?? ""),
            RapportKop.Regel(Teksten.RapportUitkomst, breedste, Teksten.KopScheiding, Teksten.UitkomstNaam(verslag!.Uitkomst)),
            string.Empty, resultaat
        };

        // De ingebouwde TZDB wordt gemeld zolang de controle dat vraagt.
        if (TzdbControle.MoetMelden)
        {
            rapportKop.AddRange([string.Empty, Teksten.RapportTzdbIngebouwd]);
        }

        // Wat er geschreven is.
        if (verslag.Geschreven is { } geschreven)
        {
            // The count block gets its own label width of at least 14, independent of the header
            // width above.
            var breedsteGetal = Math.Max(14, new[] { Teksten.RapportNieuweMappen, Teksten.RapportPersonen, Teksten.RapportHoroscopen }.Max(l => l.Length));
            // Counts are indented two spaces under their heading and formatted with the current
            // culture.
            rapportKop.AddRange([
                string.Empty, Teksten.RapportAangemaakt,
                "  " + RapportKop.Regel(Teksten.RapportNieuweMappen, breedsteGetal, Teksten.KopScheiding, geschreven.Mappen.ToString(System.Globalization.CultureInfo.CurrentCulture)),
                "  " + RapportKop.Regel(Teksten.RapportPersonen, breedsteGetal, Teksten.KopScheiding, geschreven.Personen.ToString(System.Globalization.CultureInfo.CurrentCulture)),
                "  " + RapportKop.Regel(Teksten.RapportHoroscopen, breedsteGetal, Teksten.KopScheiding, geschreven.Horoscopen.ToString(System.Globalization.CultureInfo.CurrentCulture))
            ]);
        }

        // The backup section appears only when the verslag names a backup.
        if (verslag.Backup is { } backup)
        {
            rapportKop.AddRange([string.Empty, Teksten.RapportBackup, "  " + backup.Pad, "  " + Teksten.RapportBackupUitleg]);
        }

        return rapportKop;
    }

    private async Task SchrijfRapportAsync(string pad, CancellationToken ct)
    {
        // The detailed, line-by-line report is written only when there was no unexpected error and
        // a verslag exists; otherwise the prepared Rapport text is written unchanged.
        if (_onverwachteFout is null && _laatsteVerslag is { } verslag)
        {
            var kop = BouwRapportKop(verslag);

            // The fields are copied into locals before the delegate is passed to OpAchtergrond, so
            // the writer works on the values as they are now, even if the fields change while it
            // runs.
            var teksten = Teksten;
            var totaal = _rapportTotaal;
            var droogloop = _droogloop;
            var geschreven = verslag.Geschreven;
            await OpAchtergrond(() => ExportBestandsSchrijver.SchrijfAtomair(
                pad,
                stroom =>
                {
                    using var schrijver = MaakRapportSchrijver(stroom);
                    // Schrijf writes the writer's newline before every line except the first, so
                    // lines A and B become A, newline, B, and the file has no trailing newline.
                    var eerste = true;

                    void Schrijf(string regel)
                    {
                        if (!eerste)
                        {
                            schrijver.WriteLine();
                        }

                        eerste = false;
                        schrijver.Write(regel);
                    }

                    foreach (var regel in kop)
                    {
                        Schrijf(regel);
                    }

                    // Warnings are written only when _rapportTotaal is above zero, under a heading
                    // that carries Telling(totaal).
                    if (totaal > 0)
                    {
                        Schrijf(string.Empty);
                        Schrijf(teksten.RapportWaarschuwingen(Telling(totaal)));

                        foreach (var melding in AlleRapportMeldingen(droogloop, geschreven))
                        {
                            // Cancellation is checked once per melding, so a long list can stop
                            // midway; RapportOpslaanBewerkingAsync catches the resulting
                            // OperationCanceledException.
                            ct.ThrowIfCancellationRequested();
                            Schrijf(RapportMeldingRegel(teksten, melding));
                        }
                    }

                    return 0;
                }, ct),
                ct);

            // Returning here keeps the second write below from running after a detailed report.
            return;
        }

        // Rapport is read before the delegate starts, so the file gets the text as it is at this
        // moment.
        var tekst = Rapport;
        await OpAchtergrond(() => ExportBestandsSchrijver.SchrijfAtomair(
            pad,
            stroom =>
            {
                using var schrijver = MaakRapportSchrijver(stroom);
                schrijver.Write(tekst);
                return 0;
            }, ct),
            ct);
    }

    /// <summary>
    /// UTF-8 without a byte order mark; a buffer size of -1 selects the default size, and leaveOpen
    /// keeps the stream open for the code that passed it in when the writer is disposed.
    /// </summary>
    private static StreamWriter MaakRapportSchrijver(Stream stroom) =>
        new(stroom, new System.Text.UTF8Encoding(encoderShouldEmitUTF8Identifier: false), bufferSize: -1, leaveOpen: true);

    /// <summary>
    /// Returns quietly when no file picker is set or the dialog is cancelled; the suggested file
    /// name carries the local date and time to the minute.
    /// </summary>
    [RelayCommand]
    private async Task RapportOpslaanAsync()
    {
        if (KiesRapportBestandAsync is null)
        {
            return;
        }

        var pad = await KiesRapportBestandAsync($"astroscoop-import-{DateTime.Now:yyyyMMdd-HHmm}.txt");
        if (pad is null)
        {
            return;
        }

        await RapportOpslaanBewerkingAsync(pad);
    }

    private async Task RapportOpslaanBewerkingAsync(string pad)
    {
        // A null bewerking means no operation was started, so nothing is saved; otherwise the
        // operation is disposed when the method ends.
        using var bewerking = StartBewerking(WizardBezigheid.Opslaan);
        if (bewerking is null)
            return;
        var (ct, generatie) = bewerking;
        // The previous error is cleared first, so a stale message does not stay visible during or
        // after a new attempt.
        ZetRapportOpslaanFout(null);
        try
        {
            await SchrijfRapportAsync(pad, ct);
        }
        catch (OperationCanceledException)
        {
            // Geannuleerd: het rapport is niet opgeslagen; niets te melden.
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or ArgumentException or NotSupportedException or System.Security.SecurityException)
        {
            // The error is shown only if this operation's generation is still current, so a newer
            // operation's state is not overwritten; exceptions of other types propagate.
            if (IsHuidig(generatie))
                ZetRapportOpslaanFout(ex.Message);
        }
    }

    /// <summary>
    /// Both properties derive from the one field, so both are raised together.
    /// </summary>
    private void ZetRapportOpslaanFout(string? reden)
    {
        _rapportOpslaanFout = reden;
        OnPropertyChanged(nameof(RapportOpslaanFoutTekst));
        OnPropertyChanged(nameof(HeeftRapportOpslaanFout));
    }

    /// <summary>
    /// Assigned in MaakVragenstellerLijst; null until that has run.
    /// </summary>
    public VragenstellerLijst Vragenstellers { get; private set; } = null!;

    /// <summary>
    /// _zoekMeer is set by PasZoekUitkomstToe when the search had more hits than the maximum.
    /// </summary>
    public string? VragenstellerZoekMeerTekst => _zoekMeer ? Teksten.VragenstellerZoekMeer(VragenstellerZoekMaximum) : null;

    /// <summary>
    /// The no-result message appears only when there is non-blank search text and no candidates.
    /// </summary>
    public bool VragenstellerZoekGeenResultaat =>
        !string.IsNullOrWhiteSpace(VragenstellerZoekTekst) && VragenstellerKandidaten.Count == 0;

    /// <summary>
    /// Of de bron losse uurhoeken heeft.
    /// </summary>
    public bool HeeftLosseUurhoeken => _vragenAantal > 0;

    /// <summary>Of de vragenstellerstap getoond wordt.</summary>
    public bool IsVragensteller => Stap == WizardStap.Vragensteller;

    /// <summary>
    /// Above the proposal limit, rows are not all built and proposed up front; see
    /// VerversVragenstellerRijenIndienNodig.
    /// </summary>
    public bool VragenstellerVeelUurhoeken => _vragenAantal > VragenstellerVoorstelGrens;

    public string VragenstellerVeelUurhoekenTekst => Teksten.VragenstellerVeelUurhoeken(_vragenAantal);

    /// <summary>
    /// Counts the rows still needing a choice. With 10 uurhoeken, no standard, no pinned rows and
    /// no full proposal, tot is 9 and buiten is 10, so 10 remain. With a usable standard from Vanaf
    /// 3 and rows 0 and 1 pinned and usable, tot is 3, gepind is 2 and buiten is 2, so 2 remain.
    /// </summary>
    public long VragenstellerNogTeKiezen
    {
        get
        {
            if (_vragenAantal == 0)
            {
                return 0;
            }

            var nogTeKiezen = 0L;
            foreach (var rij in _vragenGepind.Values)
            {
                if (!rij.IsBruikbaar)
                {
                    nogTeKiezen++;
                }
            }

            var standaard = _vragenStandaard;
            var tot = standaard?.Vanaf ?? _vragenAantal - 1;
            // Only pinned rows up to tot are subtracted; rows after the standard's Vanaf are
            // covered by the standard.
            var gepind = _vragenGepind.Keys.LongCount(index => index <= tot);
            var buiten = tot + 1 - gepind;
            if (!_vragenAllesVoorgesteld)
            {
                nogTeKiezen += buiten;
            }
            else
            {
                // After a full proposal, only rows without a name that are not pinned still count,
                // because every other row got a proposal.
                nogTeKiezen += _vragenOntbreekt.LongCount(index => index <= tot && !_vragenGepind.ContainsKey(index));
            }

            if (standaard is { IsBruikbaar: false })
            {
                // An unusable standard leaves its rows open: with 10 rows and Vanaf 3 that is rows
                // 4 to 9, six rows, minus those pinned, which the first loop already counted.
                var buitenRijen = _vragenGepind.Keys.LongCount(index => index > standaard.Vanaf);
                nogTeKiezen += (_vragenAantal - 1) - standaard.Vanaf - buitenRijen;
            }

            // Clamped at zero so the count is never negative.
            return Math.Max(0, nogTeKiezen);
        }
    }

    public string? VragenstellerNogTeKiezenTekst => VragenstellerNogTeKiezen is > 0 and var n ? Teksten.VragenstellerNogTeKiezen(n) : null;

    /// <summary>Maakt de keuzelijst voor de vragenstellerstap.</summary>
    private void MaakVragenstellerLijst()
    {
        // The list takes an int count, so the long count of uurhoeken is clamped to int.MaxValue.
        Vragenstellers = new VragenstellerLijst(
            () => (int)Math.Min(_vragenAantal, int.MaxValue),
            index => RijOp(index));
    }

    /// <summary>
    /// Ververst de keuzelijst als de bron sinds de vorige keer is veranderd.
    /// </summary>
    private void VerversVragenstellerRijenIndienNodig()
    {
        // Only a different inhoud object triggers the reset; the same object is taken as
        // unchanged.
        if (ReferenceEquals(_vragenInhoud, _inhoud))
        {
            return;
        }

        _vragenInhoud = _inhoud;
        // Old rows are unsubscribed before they are dropped, so discarded rows no longer call
        // OpVragenstellerGewijzigd.
        foreach (var rij in _vragenGepind.Values.Concat(_vragenCache.Values))
        {
            rij.PropertyChanged -= OpVragenstellerGewijzigd;
        }

        _vragenGepind.Clear();
        _vragenCache.Clear();
        _vragenStandaard = null;
        _vragenAllesVoorgesteld = false;
        _vragenOntbreekt = [];
        // -1 marks that no page is loaded, which makes the next Uurhoek call fetch one.
        _uurhoekPaginaBegin = -1;
        _uurhoekPagina = [];
        _vragenAantal = _inhoud?.TelLosseUurhoeken() ?? 0;

        if (_vragenAantal > 0)
        {
            // Candidates are loaded before any row is built, so VulKandidaten in MaakRij already
            // sees the fresh search results.
            LaadVragenstellerKandidaten();

            // Tot en met de voorstelgrens wordt elke uurhoek meteen bekeken.
            if (_vragenAantal <= VragenstellerVoorstelGrens)
            {
                // Every row is pinned and gets a proposal right away, which is why the count above
                // treats pinned rows as known.
                for (var index = 0L; index < _vragenAantal; index++)
                {
                    _vragenGepind[index] = MaakRij(index);
                }
            }
        }

        // The list is reset only after all state has been rebuilt, so the rows it requests come
        // from the new inhoud.
        Vragenstellers.Reset();
        OnPropertyChanged(nameof(HeeftLosseUurhoeken));
        VerversVragenstellerWeergave();

        OnPropertyChanged(nameof(StapTitel));
        OnPropertyChanged(nameof(KanVooruit));
    }

    /// <summary>Meldt opnieuw wat van het aantal uurhoeken en de keuzes afhangt: de teksten over veel uurhoeken, over wat nog te kiezen is en over de zoekuitkomst.</summary>
    private void VerversVragenstellerWeergave()
    {
        OnPropertyChanged(nameof(VragenstellerVeelUurhoeken));
        OnPropertyChanged(nameof(VragenstellerVeelUurhoekenTekst));
        OnPropertyChanged(nameof(VragenstellerNogTeKiezen));
        OnPropertyChanged(nameof(VragenstellerNogTeKiezenTekst));
        OnPropertyChanged(nameof(VragenstellerZoekMeerTekst));
        OnPropertyChanged(nameof(VragenstellerZoekGeenResultaat));
    }

    /// <summary>
    /// De rij op een index: uit de gepinde rijen of uit de cache, en zo niet dan opnieuw uit de bron.
    /// </summary>
    private VragenstellerRij RijOp(int index)
    {
        // Pinned rows come before cached ones; both are reused as the same objects.
        if (_vragenGepind.TryGetValue(index, out var rij) || _vragenCache.TryGetValue(index, out rij))
        {
            return rij;
        }

        rij = MaakRij(index);
        // A full cache is emptied at once rather than evicting one entry; the next row then starts
        // a new cache holding only itself.
        if (_vragenCache.Count >= RijCacheMaximum)
        {
            _vragenCache.Clear();
        }

        _vragenCache[index] = rij;
        return rij;
    }

    /// <summary>De uurhoek op een index, uit een pagina die in het geheugen blijft.</summary>
    private BronPersoon Uurhoek(long index)
    {
        // A page is fetched when none is loaded or the index falls outside begin to begin plus
        // count; the lookup below relies on the returned page covering index.
        if (_uurhoekPaginaBegin < 0 || index < _uurhoekPaginaBegin
            || index >= _uurhoekPaginaBegin + _uurhoekPagina.Count)
        {
            (_uurhoekPaginaBegin, _uurhoekPagina) = _vragenInhoud!.LosseUurhoekPaginaMet(index, UurhoekPagina);
        }

        return _uurhoekPagina[(int)(index - _uurhoekPaginaBegin)];
    }

    /// <summary>De rij op een index van de keuzelijst. <see cref="RijOp"/> beheert de bewaarplaatsen.</summary>
    private VragenstellerRij MaakRij(long index)
    {
        var uurhoek = Uurhoek(index);
        // The fourth argument is true for every row except the last.
        var rij = new VragenstellerRij(uurhoek.Id, BouwUurhoekTitel(uurhoek), uurhoek.RadixDetails?.Vraag, index < _vragenAantal - 1, index);
        // The flag stays set while the row's choice and candidates are filled, and the finally
        // block clears it even if a step throws. The handler is attached only afterwards, so this
        // filling does not reach OpVragenstellerGewijzigd for this row.
        _vragenWordenBijgewerkt = true;
        try
        {
            // Rows after the standard's Vanaf copy the standard; otherwise a row gets a proposal
            // when the list is small, or when everything has been proposed and the row has a name;
            // any other row keeps its constructed defaults.
            if (_vragenStandaard is { } standaard && index > standaard.Vanaf)
            {
                rij.Soort = standaard.Soort;
                rij.GekozenKandidaat = standaard.Kandidaat;
                rij.NieuweNaam = standaard.NieuweNaam;
                rij.IsOvergenomen = standaard.Vast;
            }
            else if (_vragenAantal <= VragenstellerVoorstelGrens || (_vragenAllesVoorgesteld && !_vragenOntbreekt.Contains(index)))
            {
                StelKeuzeVoor(rij, uurhoek.VolledigeNaam);
            }

            VulKandidaten(rij);
        }
        finally
        {
            _vragenWordenBijgewerkt = false;
        }

        rij.PropertyChanged += OpVragenstellerGewijzigd;
        return rij;
    }

    /// <summary>De titel van een rij: naam, geboortetijd, geboortestad – met " - " ertussen.</summary>
    private static string BouwUurhoekTitel(BronPersoon uurhoek)
    {
        // Missing parts are skipped: a name and a city without a time give "name - city", and an
        // uurhoek with none of the three gives an empty title.
        var delen = new List<string>();

        if (!string.IsNullOrWhiteSpace(uurhoek.VolledigeNaam))
        {
            delen.Add(uurhoek.VolledigeNaam);
        }

        if (uurhoek.LokaleGeboorteTijd is { } tijd)
        {
            // A fixed format with the invariant culture, so the title does not depend on the
            // user's locale.
            delen.Add(tijd.ToString("yyyy-MM-dd HH:mm", System.Globalization.CultureInfo.InvariantCulture));
        }

        if (!string.IsNullOrWhiteSpace(uurhoek.GeboorteStad))
        {
            delen.Add(uurhoek.GeboorteStad);
        }

        return string.Join(" - ", delen);
    }

    /// <summary>
    /// The proposal runs on the calling thread without cancellation and may open the target
    /// database.
    /// </summary>
    private void StelKeuzeVoor(VragenstellerRij rij, string naamUitBestand) =>
        (rij.Soort, rij.GekozenKandidaat, rij.NieuweNaam) = Voorstel(_vragenInhoud, DoelDatabase, naamUitBestand, CancellationToken.None);

    /// <remarks>
    /// Staat de naam al in de bron, dan wordt die persoon voorgesteld; staat ze in het doel, dan
    /// de bestaande persoon daar. Staat ze nergens, dan wordt een nieuwe vragensteller voorgesteld.
    /// </remarks>
    private (VragenstellerSoort Soort, VragenstellerKandidaat? Kandidaat, string NieuweNaam) Voorstel(IBronInhoud? inhoud, string doelPad, string naamUitBestand, CancellationToken ct)
    {
        // A blank name skips both lookups and gives a new vragensteller with an empty name.
        var naam = naamUitBestand.Trim();
        if (naam.Length > 0)
        {
            // A match in the source wins over one in the target.
            if (inhoud?.EerstePersoonMetNaam(naam) is { } uurhoek)
            {
                var kandidaat = new VragenstellerKandidaat(new VragenstellerUitImport(uurhoek.Id), uurhoek.Naam, uitImport: true);
                kandidaat.Ververs(Teksten.VragenstellerUitDezeImport);
                return (VragenstellerSoort.Bestaande, kandidaat, string.Empty);
            }

            if (BestaandVoorstel(doelPad, naam, ct) is { } bestaande)
            {
                var kandidaat = new VragenstellerKandidaat(new BestaandeVragensteller(bestaande.Id, bestaande.Naam), bestaande.Naam, uitImport: false);
                kandidaat.Ververs(Teksten.VragenstellerUitDezeImport);
                return (VragenstellerSoort.Bestaande, kandidaat, string.Empty);
            }
        }

        return (VragenstellerSoort.Nieuwe, null, naam);
    }

    /// <summary>
    /// Returns null when the target file does not exist or when reading it fails for any reason
    /// other than cancellation.
    /// </summary>
    private BestaandePersoonRegel? BestaandVoorstel(string doelPad, string naam, CancellationToken ct)
    {
        try
        {
            if (!File.Exists(doelPad))
            {
                return null;
            }

            var schrijver = new DatabaseSchrijver(doelPad);
            return schrijver.ZoekBestaandePersoonMetNaam(NaamIndexVoor(doelPad, schrijver, ct), naam, ct);
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            // Een niet te lezen doel geeft geen voorstel.
            return null;
        }
    }

    /// <summary>De naamindex van het doel, eenmaal gelezen per doelbestand.</summary>
    private BestaandeNaamIndex NaamIndexVoor(string doelPad, DatabaseSchrijver schrijver, CancellationToken ct)
    {
        // The lock shares _naamIndex with LaadVragenstellerKandidaten, which clears it under the
        // same lock. The index is read inside the lock, so a second caller waits instead of
        // reading it again. Paths are compared case-insensitively, and a different path replaces
        // the cached index.
        lock (_naamIndexSlot)
        {
            if (_naamIndex is { } bekend && string.Equals(bekend.DoelPad, doelPad, StringComparison.OrdinalIgnoreCase))
            {
                return bekend.Index;
            }

            var index = schrijver.LeesNaamIndex(ct);
            _naamIndex = (doelPad, index);
            return index;
        }
    }

    /// <summary>
    /// Zoekt de uurhoeken zonder naam op, zodat elke andere rij een voorstel krijgt.
    /// </summary>
    [RelayCommand]
    private async Task VragenstellerAllesVoorgesteldAsync()
    {
        // The inhoud is taken once, so the background scan works on the source that was present
        // when the command started.
        var inhoud = _vragenInhoud;
        if (inhoud is null || _vragenAantal == 0)
        {
            return;
        }

        using var bewerking = StartBewerking(WizardBezigheid.Plannen);
        if (bewerking is null)
        {
            return;
        }

        var (ct, generatie) = bewerking;
        HashSet<long> ontbreekt;
        try
        {
            ontbreekt = await OpAchtergrond(() =>
            {
                var lijst = new HashSet<long>();
                // Each uurhoek's index is the page start plus its position in the page, and
                // cancellation is checked for each uurhoek.
                foreach (var (begin, pagina) in inhoud.LosseUurhoekPaginas(UurhoekPagina))
                {
                    for (var i = 0; i < pagina.Count; i++)
                    {
                        ct.ThrowIfCancellationRequested();
                        if (string.IsNullOrWhiteSpace(pagina[i].VolledigeNaam))
                        {
                            lijst.Add(begin + i);
                        }
                    }
                }

                return lijst;
            }, ct);
        }
        catch (OperationCanceledException)
        {
            return;
        }

        // The result is dropped when a newer operation has started since.
        if (!IsHuidig(generatie))
        {
            return;
        }

        _vragenOntbreekt = ontbreekt;
        _vragenAllesVoorgesteld = true;
        // Cached rows are dropped so they are rebuilt with proposals; pinned rows are kept as they
        // are.
        _vragenCache.Clear();
        Vragenstellers.Reset();
        VerversVragenstellerWeergave();
        OnPropertyChanged(nameof(KanVooruit));
        HerberekenPlan();
    }

    /// <summary>
    /// Laadt de zoekresultaten meteen opnieuw, na het vergeten van de naamindex van het doel.
    /// </summary>
    private void LaadVragenstellerKandidaten()
    {
        // Forgetting the index makes the next proposal read the target's names again.
        lock (_naamIndexSlot)
        {
            _naamIndex = null;
        }

        ControleerGekozenBestaandePersonen();

        // Any background search is cancelled and the generation is raised, so a pending ZoekAsync
        // discards its result; this search then runs synchronously without cancellation.
        _zoekCts?.Cancel();
        _zoekGeneratie++;
        var (lijst, meer) = ZoekKandidaten(_inhoud, DoelDatabase, VragenstellerZoekTekst.Trim(), CancellationToken.None);
        PasZoekUitkomstToe(lijst, meer);
    }

    /// <summary>
    /// Laadt de zoekresultaten opnieuw op de achtergrond. Oudere zoekacties worden geannuleerd; de
    /// generatie voorkomt dat een trage zoekactie van een vorige tekst het scherm overschrijft.
    /// </summary>
    private void StartVragenstellerZoektocht(bool debounce)
    {
        _zoekCts?.Cancel();
        var cts = new CancellationTokenSource();
        _zoekCts = cts;
        // Each search captures its own generation and token; ZoekAsync applies its result only
        // while that generation is still the newest.
        var generatie = ++_zoekGeneratie;

        var tekst = VragenstellerZoekTekst.Trim();
        var inhoud = _inhoud;
        var doelPad = DoelDatabase;
        LopendeZoekTaak = ZoekAsync(generatie, tekst, inhoud, doelPad, debounce, cts.Token);
    }

    private async Task ZoekAsync(int generatie, string tekst, IBronInhoud? inhoud, string doelPad, bool debounce, CancellationToken ct)
    {
        try
        {
            if (debounce)
            {
                // A 250 ms pause; a newer search cancels this one during the pause, so fast typing
                // starts only one real lookup.
                await Task.Delay(250, ct);
            }

            var (lijst, meer) = await OpAchtergrond(() => ZoekKandidaten(inhoud, doelPad, tekst, ct), ct);
            if (generatie != _zoekGeneratie)
            {
                return;
            }

            PasZoekUitkomstToe(lijst, meer);
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception ex) when (ex is Microsoft.Data.Sqlite.SqliteException or ObjectDisposedException or InvalidOperationException or IOException)
        {
            if (generatie == _zoekGeneratie)
            {
                PasZoekUitkomstToe([], false);
            }
        }
    }

    /// <summary>De uitkomst van een zoekactie, met of het er meer waren dan er getoond worden.</summary>
    private static (IReadOnlyList<VragenstellerKandidaat> Lijst, bool Meer) ZoekKandidaten(
        IBronInhoud? inhoud,
        string doelPad,
        string tekst,
        CancellationToken ct)
    {
        var uitkomst = new List<VragenstellerKandidaat>();

        // One more than the maximum is asked for, to detect overflow: with a maximum of M, M + 1
        // hits show M and set meer.
        var inBron = inhoud?.ZoekKandidaten(tekst, VragenstellerZoekMaximum + 1, ct) ?? [];
        foreach (var kop in inBron.Take(VragenstellerZoekMaximum))
        {
            uitkomst.Add(new VragenstellerKandidaat(new VragenstellerUitImport(kop.Id), kop.Naam, uitImport: true));
        }

        var meer = inBron.Count > VragenstellerZoekMaximum;

        try
        {
            if (File.Exists(doelPad))
            {
                // Target hits fill only the space left after the source hits; if the source
                // already filled it, the first target hit only sets meer.
                var inDoel = new DatabaseSchrijver(doelPad).ZoekBestaandePersonen(tekst, VragenstellerZoekMaximum + 1, ct);
                foreach (var bestaande in inDoel)
                {
                    if (uitkomst.Count >= VragenstellerZoekMaximum)
                    {
                        meer = true;
                        break;
                    }

                    uitkomst.Add(new VragenstellerKandidaat(new BestaandeVragensteller(bestaande.Id, bestaande.Naam), bestaande.Naam, uitImport: false));
                }
            }
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            // Een niet te lezen doel: alleen de kandidaten uit de bron.
        }

        return (uitkomst, meer);
    }

    private void PasZoekUitkomstToe(IReadOnlyList<VragenstellerKandidaat> lijst, bool meer)
    {
        VragenstellerKandidaten.Clear();
        foreach (var kandidaat in lijst)
        {
            kandidaat.Ververs(Teksten.VragenstellerUitDezeImport);
            VragenstellerKandidaten.Add(kandidaat);
        }

        _zoekMeer = meer;
        OnPropertyChanged(nameof(VragenstellerZoekMeerTekst));
        OnPropertyChanged(nameof(VragenstellerZoekGeenResultaat));

        // Only rows set to an existing person get their candidate list refilled from the new
        // results.
        foreach (var rij in _vragenGepind.Values.Concat(_vragenCache.Values))
        {
            if (rij.Soort == VragenstellerSoort.Bestaande)
            {
                VulKandidaten(rij);
            }
        }
    }

    /// <summary>
    /// Vult de kandidaten van een rij: de gekozen kandidaat blijft staan, daarna volgen de
    /// zoekresultaten zonder de gekozene.
    /// </summary>
    private void VulKandidaten(VragenstellerRij rij)
    {
        // Walks backwards so RemoveAt does not shift items not yet visited; everything except the
        // chosen candidate, compared by reference, is removed, and the chosen one is added back if
        // it was missing, so it always stays first.
        var gekozen = rij.GekozenKandidaat;
        for (var i = rij.Kandidaten.Count - 1; i >= 0; i--)
        {
            if (!ReferenceEquals(rij.Kandidaten[i], gekozen))
            {
                rij.Kandidaten.RemoveAt(i);
            }
        }

        if (gekozen is not null && rij.Kandidaten.Count == 0)
        {
            rij.Kandidaten.Add(gekozen);
        }

        foreach (var kandidaat in VragenstellerKandidaten)
        {
            // Search results are compared by Keuze, so a result equal to the chosen candidate does
            // not appear twice.
            if (gekozen is null || !kandidaat.Keuze.Equals(gekozen.Keuze))
            {
                rij.Kandidaten.Add(kandidaat);
            }
        }
    }
}
