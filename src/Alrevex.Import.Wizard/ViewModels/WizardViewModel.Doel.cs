/*
 * Drives the later wizard steps: reading a text source under a confirmed column mapping, building
 * and showing the dry-run plan, collecting pin codes for protected folders, checking the target
 * database and disk space, running the import and assembling the report. VooruitAsync routes each
 * Next press by the current Stap and calls the helpers that move the wizard forward. The helpers
 * update private fields and then raise PropertyChanged for the computed properties the screens
 * bind to. Background work runs inside a Bewerking from StartBewerking, which supplies a
 * cancellation token and a generation number. Results are applied only while IsHuidig(generatie)
 * still holds, so a superseded run changes nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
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
/// De stand van de importwizard. De schermen zijn dunne schillen eromheen en binden zich hieraan.
/// </summary>
public sealed partial class WizardViewModel : ObservableObject, IWizardWerk, IDisposable
{
    /// <summary>Het plan van de laatste droogloop, <see langword="null" /> zolang er geen is.</summary>
    private PlanDroogloop? _droogloop;

    /// <summary>De grootte van het gekozen bronbestand in bytes, <c>0</c> als er geen is of hij niet kan worden gelezen.
    /// Het is de grondslag van de ruimtecontrole.</summary>
    private long BronBestandGrootte()
    {
        // Read and permission errors yield 0 instead of an exception, so an unreadable source adds
        // no space requirement in ControleerDoelRuimte.
        try
        {
            // An empty path returns 0 before FileInfo is built, because FileInfo rejects an empty
            // path. A missing file throws FileNotFoundException, which is an IOException, so it
            // also gives 0.
            return string.IsNullOrEmpty(BronBestand) ? 0L : new FileInfo(BronBestand).Length;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException) { return 0L; }
    }

    /// <summary>
    /// The name of the wrapping folder can be edited only when the import goes under a new folder.
    /// </summary>
    public bool OmhullendeMapIsBewerkbaar => this.OnderEenNieuweMap;

    /// <summary>De samenvatting van de droogloop.</summary>
    public string PlanSamenvatting
    {
        get
        {
            // Precedence runs error, then cancellation, then summary. ToonPlanFoutAsync sets
            // _planFout and clears _planGeannuleerd, so an error always wins over an earlier
            // cancellation.
            if (_planFout is not null)
            { return this.Teksten.PlanOnverwachteFout(_planFout); }

            if (_planGeannuleerd)
            { return this.Teksten.PlanGeannuleerd; }

            // Summary receives persons, horoscopes, persons again and horoscopes minus persons.
            // For example, 120 persons and 150 horoscopes give 120, 150, 120, 30. The casts sit
            // inside checked, so a count above int.MaxValue throws OverflowException instead of
            // wrapping. The reuse and computed-moment texts are appended only when their counts
            // are above zero.
            return _droogloop is not { } droogloop
                ? string.Empty
                : checked(this.Teksten.Samenvatting(
                        (int)droogloop.Telling.AantalPersonen,
                        (int)droogloop.Telling.AantalHoroscopen,
                        (int)droogloop.Telling.AantalPersonen,
                        (int)(droogloop.Telling.AantalHoroscopen - droogloop.Telling.AantalPersonen),
                        droogloop.Telling.AantalNieuweMappen)) +
                    (droogloop.Telling.AantalHergebruikteMappen > 0
                        ? this.Teksten.SamenvattingHergebruikt(droogloop.Telling.AantalHergebruikteMappen)
                        : string.Empty) +
                    (droogloop.Telling.AantalZelfBerekendeMomenten > 0L
                        ? this.Teksten.SamenvattingBerekend(checked((int)droogloop.Telling.AantalZelfBerekendeMomenten))
                        : string.Empty);
        }
    }

    /// <summary>De uitleg bij het doelveld: het bestand wordt bij het beginnen aangemaakt, het bestaande bestand is geschikt, of waarom het niet kan.</summary>
    public string DoelToelichting => this._doelToestand switch
    {
        DoelToestandSoort.WordtAangemaakt => this.Teksten.DoelWordtAangemaakt(this.DoelDatabase),
        DoelToestandSoort.Geschikt => this.Teksten.DoelGeschikt,
        DoelToestandSoort.NietGeschikt => this.Teksten.DoelDatabaseFoutRegel(this._doelFout!),
        _ => string.Empty,
    };

    /// <summary>De uitleg bij de controle op Alrevex: of het programma zelf nog draait, of waarom dat niet te bepalen is.</summary>
    public string AlrevexToelichting => this._slotUitkomst is not SlotUitkomst.Verkregen
                ? this.Teksten.SlotToelichting(this._slotUitkomst, "Alrevex")
                : this.Teksten.AlrevexDraaitNiet;

    /// <summary>Kies het te vullen database-bestand. Gebruikt de ingestelde <see cref="KiesDatabaseAsync" />.</summary>
    [RelayCommand]
    private async Task BladerenDoelAsync()
    {
        // With no picker set by the window, the command does nothing.
        if (this.KiesDatabaseAsync is null)
        { return; }

        string? gekozen = await this.KiesDatabaseAsync();

        // A cancelled picker returns null, and the current target stays as it was.
        if (gekozen is not null)
        { this.DoelDatabase = gekozen; }
    }

    /// <summary>
    /// An unexpected exception takes precedence and is shown as the generic text followed by the
    /// exception's ToString. Otherwise the last report is rendered, and with neither the result is
    /// empty.
    /// </summary>
    public string Rapport => this._onverwachteFout is { } fout
                ? $"{this.Teksten.OnverwachteFout}{Environment.NewLine}{fout}"
                : this._laatsteVerslag is { } verslag
                    ? this.BouwRapport(verslag)
                    : string.Empty;

    /// <summary>
    /// Returns true when there is nothing to read, so VooruitAsync may advance. Returns false when
    /// the read was refused, cancelled, superseded or overtaken by a changed mapping.
    /// </summary>
    private async Task<bool> BevestigTekstToewijzingEnLeesInhoudAsync()
    {
        if (this._tekstBestandPad is null)
        { return true; }

        TekstToewijzing? toewijzing = this.BouwTekstToewijzing();

        // The path is checked again after BouwTekstToewijzing and captured as pad, so the
        // background lambda uses one fixed value.
        if (toewijzing is null || this._tekstBestandPad is not { } pad)
        { return true; }

        using Bewerking? bewerking = this.StartBewerking(WizardBezigheid.Lezen);

        // StartBewerking returned no operation, so nothing is read and the step stays put.
        if (bewerking is null)
        { return false; }

        (CancellationToken ct, int generatie) = bewerking;
        IProgress<ImportVoortgang>? voortgang = this.MaakVoortgang(generatie);
        IBronInhoud bron;

        try
        {
            // The file state is captured before the read. After reading it is compared again, so a
            // file that changed during the read is rejected.
            BestandsStand? stand = this._tekstBestandStand;
            bron = await this.OpAchtergrond(() =>
            {
                using FileStream stroom = OpenTekstbestand(pad);
                IBronInhoud inhoud = this.LeesTekst(stroom, toewijzing, ct, voortgang);

                try
                {
                    // If this check throws, the freshly read content is disposed before
                    // rethrowing, so it isn't left open.
                    stand?.ControleerOngewijzigd(pad, "tekst");
                }
                catch
                {
                    inhoud.Dispose();
                    throw;
                }

                return inhoud;
            }, ct);
        }
        catch (OperationCanceledException)
        { return false; }
        catch (BronLeesFoutException ex)
        {
            // A read error from a generation that is no longer current is dropped without being
            // shown.
            if (!this.IsHuidig(generatie))
            { return false; }

            this.WijsTekstbestandAf(ex);
            return false;
        }
        catch (OutOfMemoryException ex)
        {
            if (!this.IsHuidig(generatie))
            { return false; }

            // Running out of memory becomes a BronLeesFoutException of kind Geheugen, so it is
            // shown like any other refusal of the text file.
            this.WijsTekstbestandAf(new BronLeesFoutException(
                 BronLeesFoutSoort.Geheugen,
                 "Het bestand past niet in het beschikbare geheugen.",
                 0L,
                 0L,
                 null,
                 ex));
            return false;
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            if (!this.IsHuidig(generatie))
            { return false; }

            // Any other failure is wrapped as kind Onverwacht and carries its own message, again
            // shown through WijsTekstbestandAf.
            this.WijsTekstbestandAf(new BronLeesFoutException(
                 BronLeesFoutSoort.Onverwacht,
                 ex.Message,
                 0L,
                 0L,
                 ex.Message,
                 ex));
            return false;
        }

        // A successful read that was superseded meanwhile is disposed and ignored.
        if (!this.IsHuidig(generatie))
        {
            bron.Dispose();
            return false;
        }

        // The mapping is rebuilt from the current screen state and compared with the one used for
        // reading. If the user changed it during the read, the content is discarded, the operation
        // ends, the preview is refreshed and the step stays on Toewijzing.
        if (!IsZelfdeToewijzing(toewijzing, this.BouwTekstToewijzing()))
        {
            bron.Dispose();
            bewerking.Dispose();
            this.VerversTekstPreview();
            return false;
        }

        // The content is installed and folder names are regenerated from the source name "Tekst".
        // The counts are set from the text content, with horoscopes and verweesd reset to zero,
        // before the bound summary properties are raised.
        this.ZetInhoud(bron);
        this.GenereerMapnamen("Tekst");
        this._bronPersonen = Telling(bron.AantalPersonen);
        this._bronMappen = bron.Mappen.Count;
        this._bronHoroscopen = 0;
        this._bronVerweesd = 0;
        this.OnPropertyChanged(nameof(this.BronSamenvatting));
        this.OnPropertyChanged(nameof(this.BronHeeftMappen));
        return true;
    }

    /// <summary>
    /// Guesses a column's kind, first from its header and then from sample values. Header tests are
    /// substring matches run in a fixed order, and the first hit wins. For example, "Voornaam"
    /// contains "naam" but returns Voornaam because that test comes first, and "Birth time zone"
    /// returns Tijdzone because it is tested before Tijd.
    /// </summary>
    private static TekstVeldSoort StelVeldSoortVoor(string kopNaam, IReadOnlyList<string> voorbeeldwaarden)
    {
        if (!string.IsNullOrWhiteSpace(kopNaam))
        {
            // Trimming and lowercasing make the keys below match regardless of case and
            // surrounding spaces.
            string s = kopNaam.Trim().ToLowerInvariant();

            if (Bevat(s, "voornaam", "first name", "firstname", "given name"))
            { return TekstVeldSoort.Voornaam; }

            if (Bevat(s, "tussenvoegsel"))
            { return TekstVeldSoort.Tussenvoegsels; }

            if (Bevat(s, "achternaam", "last name", "lastname", "surname", "family name"))
            { return TekstVeldSoort.Achternaam; }

            if (Bevat(s, "volledige naam", "full name", "naam", "name"))
            { return TekstVeldSoort.Naam; }

            if (Bevat(s, "geboortedatum", "birth date", "birthdate", "date of birth", "dob", "datum", "date"))
            { return TekstVeldSoort.Datum; }

            if (Bevat(s, "tijdzone", "time zone", "timezone", "utc offset", "offset", "zone"))
            { return TekstVeldSoort.Tijdzone; }

            if (Bevat(s, "geboortetijd", "birth time", "birthtime", "tijd", "time"))
            { return TekstVeldSoort.Tijd; }

            if (Bevat(s, "geboorteplaats", "birth place", "birthplace", "plaats", "stad", "city", "place", "town"))
            { return TekstVeldSoort.Plaats; }

            if (Bevat(s, "land", "country"))
            { return TekstVeldSoort.Land; }

            if (Bevat(s, "submap", "subfolder", "sub-folder", "sub folder"))
            { return TekstVeldSoort.Submap; }

            if (Bevat(s, "map", "folder"))
            { return TekstVeldSoort.Map; }

            if (Bevat(s, "breedtegraad", "breedte", "latitude", "lat"))
            { return TekstVeldSoort.Breedtegraad; }

            if (Bevat(s, "lengtegraad", "lengte", "longitude", "long", "lon", "lng"))
            { return TekstVeldSoort.Lengtegraad; }

            if (Bevat(s, "notitie", "note", "opmerking", "remark"))
            { return TekstVeldSoort.Notities; }
        }

        // Without a header hit, only non-blank samples count, and with none the result is Negeren.
        var waarden = voorbeeldwaarden.Where(v => !string.IsNullOrWhiteSpace(v)).ToList();

        if (waarden.Count > 0)
        {
            // Datum is chosen when every sample parses under at least one date order. Different
            // samples may match different orders.
            if (waarden.All(v => Enum.GetValues<TekstDatumVolgorde>().Any(o => TekstDatumWaarden.Probeer(v, o, out _))))
            { return TekstVeldSoort.Datum; }

            if (waarden.All(v => TekstTijdWaarden.Probeer(v, out _)))
            { return TekstVeldSoort.Tijd; }
        }

        // A header without a match whose samples are neither all dates nor all times is ignored.
        return TekstVeldSoort.Negeren;
    }

    /// <summary>
    /// string.Contains(string) compares ordinally. The trimmed, lowercased header is therefore
    /// matched exactly against the lowercase keys.
    /// </summary>
    private static bool Bevat(string kop, params string[] sleutels) => sleutels.Any(kop.Contains);

    public Task HerberekenPlanAsync()
    {
        // The task is kept in LopendePlanTaak so that VooruitAsync can await a plan calculation
        // that is still running.
        return this.LopendePlanTaak = this.BerekenPlanAsync();
    }

    /// <summary>Zijn er mappen met een pincode?</summary>
    public bool HeeftBeveiligdeMappen => this.BeveiligdeMappen.Count > 0;

    private void GenereerMapnamen(string bronNaam)
    {
        // _mapnamenWordenGegenereerd is true only while both names are assigned here. Afterwards
        // both edited flags are cleared, so later suggestions may overwrite the names again.
        this._mapnamenWordenGegenereerd = true;
        DateOnly datum = DateOnly.FromDateTime(DateTime.Now);
        this.OmhullendeMapNaam = ImportOpties.StandaardMapNaam(bronNaam, datum);
        this.DoelMapNaam = this.OmhullendeMapNaam;
        this._mapnamenWordenGegenereerd = false;
        this._omhullendeMapNaamIsAangepast = false;
        this._doelMapNaamIsAangepast = false;
    }

    /// <summary>Ververst alleen velden die nog niet handmatig zijn aangepast; handmatige wijzigingen blijven behouden.</summary>
    private void VerversMapnamenSuggestieIndienOnaangeroerd()
    {
        // When the user edited both names, no suggestion is made.
        if (this._omhullendeMapNaamIsAangepast && this._doelMapNaamIsAangepast)
        { return; }

        // Without a chosen source the suggestion is based on "Import". Each name is overwritten
        // only if the user has not edited it.
        string bronNaam = this._gekozenBron?.Naam ?? "Import";
        var datum = DateOnly.FromDateTime(DateTime.Now);
        string suggestie = ImportOpties.StandaardMapNaam(bronNaam, datum);

        this._mapnamenWordenGegenereerd = true;

        if (!this._omhullendeMapNaamIsAangepast)
        { this.OmhullendeMapNaam = suggestie; }

        if (!this._doelMapNaamIsAangepast)
        { this.DoelMapNaam = suggestie; }

        this._mapnamenWordenGegenereerd = false;
    }

    /// <summary>
    /// Starts the calculation without waiting for it. An error goes to ToonPlanFoutAsync, which
    /// shows it in the summary.
    /// </summary>
    public void HerberekenPlan() => _ = this.ToonPlanFoutAsync(this.HerberekenPlanAsync());

    // Een onverwachte fout in het plan wordt in de samenvatting getoond in plaats van weggegooid.
    private async Task ToonPlanFoutAsync(Task plan)
    {
        // Cancellation is not treated as an error here, so a cancelled plan leaves no error text.
        try
        { await plan; }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            // The old plan is removed from the field before it is disposed, so no later read of
            // _droogloop reaches a disposed plan.
            PlanDroogloop? oudePlan = this._droogloop;
            this._droogloop = null;
            this._waarschuwingGroepen = [];
            oudePlan?.Dispose();

            // The error message goes into the summary, and preview and warnings are cleared so
            // nothing from the failed plan stays visible.
            this._planFout = ex.Message;
            this._planGeannuleerd = false;
            this.Voorbeeld.Clear();
            this.Waarschuwingen.Clear();
            this.OnPropertyChanged(nameof(this.PlanSamenvatting));
            this.OnPropertyChanged(nameof(this.KanVooruit));
        }
    }

    /// <summary>Neemt de geldige pincodes op in het plan.</summary>
    private void NeemPincodesOpInPlan()
    {
        // Without a plan there is nowhere to store pin codes.
        if (this._droogloop is not { } droogloop)
        { return; }

        // Only rows whose pin passes PincodeHasher.IsGeldigePincode go into the plan, keyed by map
        // index. Rows with an empty or invalid pin are left out.
        Dictionary<int, string> pincodes = this.BeveiligdeMappen
                               .Where(r => PincodeHasher.IsGeldigePincode(r.Pincode))
                               .ToDictionary(r => r.MapIndex, r => r.Pincode);

        droogloop.ZetNieuwePincodes(pincodes);
    }

    /// <summary>Vult de lijst van beveiligde mappen opnieuw uit het plan; al ingevulde pincodes blijven per mapnaam behouden.</summary>
    private void VerversBeveiligdeMappen()
    {
        // The old pins are captured by name before the rows are cleared, because the rows are
        // rebuilt from scratch.
        ILookup<string, string> oudePinsPerNaam = this.BeveiligdeMappen.ToLookup(r => r.Naam, r => r.Pincode, StringComparer.Ordinal);

        // Handlers are detached from the old rows before those rows are dropped.
        foreach (BeveiligdeMapRij rij in this.BeveiligdeMappen)
        { rij.PropertyChanged -= this.OpPincodeGewijzigd; }

        this.BeveiligdeMappen.Clear();

        foreach (GeplandeMap map in this._droogloop?.Mappen ?? [])
        {
            if (!map.WasBeveiligd)
            { continue; }

            // Mappen met dezelfde naam krijgen hun pincodes in volgorde terug.
            string? pin = oudePinsPerNaam[map.Naam].ElementAtOrDefault(this.BeveiligdeMappen.Count(r => r.Naam == map.Naam));
            // For example, with two old rows named "Familie" holding pins "1111" and "2222", the
            // first rebuilt "Familie" row gets "1111" and the second gets "2222". A third would
            // find no entry and get an empty pin.
            var rij = new BeveiligdeMapRij(map.Index, map.Naam) { Pincode = pin ?? string.Empty };
            rij.PropertyChanged += this.OpPincodeGewijzigd;
            this.BeveiligdeMappen.Add(rij);
        }

        // Both properties depend on whether the list is empty, so both are raised after the
        // rebuild.
        this.OnPropertyChanged(nameof(this.HeeftBeveiligdeMappen));
        this.OnPropertyChanged(nameof(this.StapTitel));
    }

    /// <summary>
    /// Any change on a row, such as a new pin, makes the Next button re-check whether it may be
    /// enabled.
    /// </summary>
    private void OpPincodeGewijzigd(object? afzender, PropertyChangedEventArgs e) => this.OnPropertyChanged(nameof(this.KanVooruit));

    /// <summary>Ververst het voorbeeld en de waarschuwingen uit het plan.</summary>
    private void VerversPlanWeergave()
    {
        PlanDroogloop? droogloop = this._droogloop;

        // Without a plan, preview and warnings keep their current contents, and only the summary
        // text is refreshed.
        if (droogloop is not null)
        {
            this.VulVoorbeeld(droogloop);
            this.VulWaarschuwingen();
        }

        this.OnPropertyChanged(nameof(this.PlanSamenvatting));
    }

    private void VulVoorbeeld(PlanDroogloop droogloop)
    {
        this.Voorbeeld.Clear();

        // The preview shows two levels only: roots at depth 0 and their direct children at depth
        // 1. The full list is scanned again for each root.
        foreach (GeplandeMap wortel in droogloop.Mappen.Where(m => !m.OuderIndex.HasValue))
        {
            this.Voorbeeld.Add(new BoomRegel(this.Maplabel(droogloop, wortel), 0));

            foreach (GeplandeMap kind in droogloop.Mappen.Where(m => m.OuderIndex == wortel.Index))
            { this.Voorbeeld.Add(new BoomRegel(this.Maplabel(droogloop, kind), 1)); }
        }
    }

    private string Maplabel(PlanDroogloop droogloop, GeplandeMap map)
    {
        // A map absent from PersonenPerMap counts as 0 persons. The checked cast throws on counts
        // above int.MaxValue.
        int aantalPersonen = checked((int)droogloop.Telling.PersonenPerMap.GetValueOrDefault(map.Index));
        // Existing maps get their marker appended after two spaces, giving for example "name,
        // separator, 12, person suffix" plus the marker.
        string bestaatAl = map.IsNieuw ? string.Empty : "  (" + this.Teksten.BestaatAl + ")";
        return $"{map.Naam}{this.Teksten.KopScheiding}{aantalPersonen} {this.Teksten.PersonenAchtervoegsel(aantalPersonen)}{bestaatAl}";
    }

    private void VulWaarschuwingen()
    {
        this.Waarschuwingen.Clear();

        foreach (MeldingGroep groep in this._waarschuwingGroepen)
        { this.Waarschuwingen.Add(this.GroepRegel(groep)); }
    }

    private string GroepRegel(MeldingGroep groep)
    {
        string tekst = this.Teksten.MeldingRegel(groep.Eerste);
        // A group of one shows only its first message. Otherwise the count is prefixed, as in "3×
        // kind, separator, first message".
        return groep.Aantal != 1L ? $"{groep.Aantal}× {this.Teksten.MeldingSoortNaam(groep.Soort)}{this.Teksten.KopScheiding}{tekst}" : tekst;
    }

    /// <summary>De toelichting bij de ruimtetoets: welke rol te kort komt, en wat nodig is tegen wat er vrij is.</summary>
    public string DoelRuimteToelichting => this._doelRuimteTekort is { } tekort
                ? this.Teksten.SchijfruimteTekort(tekort.Rol, tekort.Pad, tekort.NodigBytes, tekort.VrijBytes)
                : ((!this._doelVrijeBytes.HasValue || this._doelNodigBytes <= 0L)
                        ? string.Empty
                        : this.Teksten.DoelVrijeRuimte(this._doelVrijeBytes.Value, this._doelNodigBytes));

    /// <summary>Is er bij de werkmap of de doeldatabase te weinig vrije ruimte voor wat de import naar schatting nodig heeft?</summary>
    public bool DoelHeeftRuimteTekort => this._doelRuimteTekort is not null;

    /// <summary>Toetst de vrije schijfruimte op de werkmap en bij de doeldatabase tegen de grootte van de bron.</summary>
    private void ControleerDoelRuimte()
    {
        // Needed space is the source size times Schijfruimte.Factor, so a source of 200 000 000
        // bytes needs 200 000 000 × Factor. Controleer tests both the work folder and the target
        // database. When the source size is 0, needed and free are cleared, and the explanation is
        // empty unless there is a shortage.
        long bronBytes = this.BronBestandGrootte();
        this._doelRuimteTekort = Schijfruimte.Controleer(bronBytes, AlrevexDoel.WerkMap(), this.DoelDatabase, this.VrijeRuimte);
        this._doelNodigBytes = bronBytes > 0L ? bronBytes * Schijfruimte.Factor : 0L;
        this._doelVrijeBytes = bronBytes > 0L ? this.VrijeRuimte.VrijeBytes(this.DoelDatabase) : null;
        this.OnPropertyChanged(nameof(this.DoelRuimteToelichting));
        this.OnPropertyChanged(nameof(this.DoelHeeftRuimteTekort));
        this.OnPropertyChanged(nameof(this.KanVooruit));
    }

    /// <summary>Gaat na of Alrevex zelf nog draait: dan is het slot op het hoofdprogramma niet te verkrijgen.</summary>
    [RelayCommand]
    public void ControleerOfAlrevexDraait()
    {
        using HoofdprogrammaSlot slot = HoofdprogrammaSlot.Probeer();
        // The lock serves only as a probe. Getting it means Alrevex isn't running, and the using
        // statement releases it again when the method returns.
        this.AlrevexDraait = !slot.IsVerkregen;
        this._slotUitkomst = slot.Uitkomst;
        this.OnPropertyChanged(nameof(this.AlrevexToelichting));
    }

    /// <summary>Controleert de doeldatabase: ontbreekt ze, dan wordt ze aangemaakt; bestaat ze, dan moet ze geschikt zijn.
    /// Daarna volgen de ruimtetoets en een herberekening van het plan.</summary>
    public void ControleerDoel()
    {
        // A database that still has to be created counts as suitable, because it will be built
        // when the import starts.
        if (DatabaseAanmaker.ControleerAanwezigheid(this.DoelDatabase) == DatabaseAanwezigheid.WordtAangemaakt)
        {
            this.DoelIsGeschikt = true;
            this._doelToestand = DoelToestandSoort.WordtAangemaakt;
            this._doelFout = null;
        }
        else
        {
            try
            {
                // Only DoelDatabaseFoutException marks the target as unsuitable, and any other
                // exception leaves this method.
                new DatabaseSchrijver(this.DoelDatabase).ControleerGeschiktheid();

                this.DoelIsGeschikt = true;
                this._doelToestand = DoelToestandSoort.Geschikt;
                this._doelFout = null;
            }
            catch (DoelDatabaseFoutException ex)
            {
                this.DoelIsGeschikt = false;
                this._doelToestand = DoelToestandSoort.NietGeschikt;
                this._doelFout = ex;
            }
        }

        // Order matters: the explanation is updated first, then space is checked against the new
        // target, then the plan is recalculated for it.
        this.OnPropertyChanged(nameof(this.DoelToelichting));
        this.ControleerDoelRuimte();
        this.HerberekenPlan();
    }

    private async Task VerzamelRapportMeldingenAsync(ImportVerslag? verslag)
    {
        // The plan and write result are captured before the background hop, so the message
        // enumeration works on fixed objects.
        PlanDroogloop? droogloop = this._droogloop;
        SchrijfResultaat? geschreven = verslag?.Geschreven;

        try
        {
            (IReadOnlyList<Melding> eerste, long totaal) = await this.OpAchtergrond(() =>
                MeldingSamenvatting.EersteEnTotaal(AlleRapportMeldingen(droogloop, geschreven), RapportMaxMeldingen),
                CancellationToken.None);

            // Only the first RapportMaxMeldingen messages are kept, together with the total count.
            this._rapportEerste = eerste;
            this._rapportTotaal = totaal;
        }
        catch (Exception ex) when (ex is Microsoft.Data.Sqlite.SqliteException
                                          or ObjectDisposedException
                                          or InvalidOperationException)
        {
            // Zijn de meldingen niet meer te lezen, dan blijft het rapport zonder meldingen.
            this._rapportEerste = [];
            this._rapportTotaal = 0L;
        }
    }

    /// <summary>
    /// A report gets a warnings block only when there are messages: a blank line, a heading with
    /// the total, the kept messages, and a truncation line when some were left out. For example,
    /// 250 in total with 100 kept adds a note about 100 of 250.
    /// </summary>
    private string BouwRapport(ImportVerslag verslag)
    {
        var regels = this.BouwRapportKop(verslag);

        if (this._rapportTotaal > 0L)
        {
            regels.Add(string.Empty);
            regels.Add(this.Teksten.RapportWaarschuwingen(Telling(this._rapportTotaal)));
            regels.AddRange(this._rapportEerste.Select(m => RapportMeldingRegel(this.Teksten, m)));

            if (this._rapportTotaal > this._rapportEerste.Count)
            { regels.Add(this.Teksten.RapportMeldingenAfgekapt(this._rapportEerste.Count, this._rapportTotaal)); }
        }

        return string.Join(Environment.NewLine, regels);
    }

    /// <summary>
    /// A lazy sequence: plan messages, then messages from writing, then the plan's write overflow.
    /// The overflow is added only when the write result reports overflow messages and a plan is
    /// present.
    /// </summary>
    internal static IEnumerable<Melding> AlleRapportMeldingen(PlanDroogloop? droogloop, SchrijfResultaat? geschreven)
    {
        foreach (Melding melding in droogloop?.Meldingen() ?? [])
        { yield return melding; }

        foreach (Melding melding in geschreven?.Meldingen ?? [])
        { yield return melding; }

        bool planHeeftOverloop = geschreven is { MeldingenInOverloop: > 0L };

        if (!planHeeftOverloop)
        { yield break; }

        if (droogloop is not { } dl)
        { yield break; }

        foreach (Melding melding in dl.SchrijfOverloop())
        { yield return melding; }
    }

    /// <summary>
    /// Each message becomes "  [kind] text", indented under the warnings heading.
    /// </summary>
    private static string RapportMeldingRegel(IImportTeksten teksten, Melding m) => "  [" + teksten.MeldingSoortNaam(m.Soort) + "] " + teksten.MeldingRegel(m);

    /// <summary>Ingestelde keuzemethode voor het bestand waarin het rapport wordt opgeslagen.</summary>
    public Func<string, Task<string?>>? KiesRapportBestandAsync { get; set; }

    /// <summary>Gaat naar de volgende stap.</summary>
    [RelayCommand(CanExecute = nameof(KanVooruit))]
    private async Task VooruitAsync()
    {
        // Loopt er nog een herberekening van het plan, dan wordt die eerst afgewacht.
        if (this.Bezigheid is WizardBezigheid.Plannen && this.Stap is WizardStap.Analyse or WizardStap.Pincodes or WizardStap.Doel or WizardStap.Vragensteller)
        { await this.LopendePlanTaak; }

        // The check runs again after awaiting the plan, because the result may have disabled Next.
        if (!this.KanVooruit)
        { return; }

        switch (this.Stap)
        {
            case WizardStap.Programma:
                this.Stap = WizardStap.Bron;
                await this.ProbeerAutomatischTeVindenAsync();
                break;

            case WizardStap.Bron:
                // Text sources first pass through the column mapping step. Other sources go
                // straight to analysis, with a fresh plan calculation.
                if (this.IsTekstBron)
                { this.Stap = WizardStap.Toewijzing; }
                else
                {
                    this.Stap = WizardStap.Analyse;
                    await this.HerberekenPlanAsync();
                }

                break;

            case WizardStap.Toewijzing:
                // The step advances only if reading succeeded and the wizard is still on
                // Toewijzing after the await.
                if (await this.BevestigTekstToewijzingEnLeesInhoudAsync() && this.Stap == WizardStap.Toewijzing)
                {
                    this.Stap = WizardStap.Analyse;
                    await this.HerberekenPlanAsync();
                }

                break;

            case WizardStap.Analyse:
                // The pin step is shown only when the plan has protected folders.
                if (this.HeeftBeveiligdeMappen)
                { this.Stap = WizardStap.Pincodes; }
                else
                { this.GaVerderNaPincodes(); }

                break;

            case WizardStap.Pincodes:
                // Pins are stored in the plan before moving on, so the write uses them.
                this.NeemPincodesOpInPlan();
                this.GaVerderNaPincodes();
                break;

            case WizardStap.Vragensteller:
                this.Stap = WizardStap.Doel;
                // Entering the target step first checks for a running Alrevex, then checks the
                // database.
                this.ControleerOfAlrevexDraait();
                this.ControleerDoel();
                break;

            case WizardStap.Doel:
                // The step changes to Uitvoeren before the import starts, so the progress screen
                // is shown while it runs.
                this.Stap = WizardStap.Uitvoeren;
                await this.VoerUitAsync();
                break;

            case WizardStap.Uitvoeren:
                // On the last step, Next closes the window through the action the window set.
                this.Afsluiten?.Invoke();
                break;
        }
    }

    /// <summary>Sluit de wizard; ingesteld door het venster.</summary>
    public Action? Afsluiten { get; set; }

    private void GaVerderNaPincodes()
    {
        // With loose Uurhoeken, candidates are loaded before the Vragensteller step is shown.
        // Otherwise the wizard goes straight to the target step with the same checks as in
        // VooruitAsync.
        if (this.HeeftLosseUurhoeken)
        {
            this.LaadVragenstellerKandidaten();
            this.Stap = WizardStap.Vragensteller;
        }
        else
        {
            this.Stap = WizardStap.Doel;
            this.ControleerOfAlrevexDraait();
            this.ControleerDoel();
        }
    }

    private async Task VoerUitAsync()
    {
        // Without a plan there is nothing to write.
        if (this._droogloop is not { } droogloop)
        { return; }

        using Bewerking? bewerking = this.StartBewerking(WizardBezigheid.Schrijven);

        if (bewerking is null)
        { return; }

        (CancellationToken ct, int generatie) = bewerking;
        // Earlier report state is cleared, and the report time is stamped in local time before the
        // write starts.
        this.IsVoltooid = false;
        this.ZetRapportOpslaanFout(null);
        this._laatsteVerslag = null;
        this._onverwachteFout = null;
        this._rapportTijdstip = DateTime.Now;
        IProgress<ImportVoortgang>? voortgang = this.MaakVoortgang(generatie);

        try
        {
            // Backups go to a "backups" folder next to the database. For example, D:\Data\doel.db
            // gives D:\Data\backups, and a path without a folder part falls back to ".".
            string backupMap = Path.Combine(Path.GetDirectoryName(this.DoelDatabase) ?? ".", "backups");
            var aanvraag = new ImportUitvoerAanvraag(
                droogloop,
                this.DoelDatabase,
                backupMap,
                DateTime.UtcNow,
                this.Teksten,
                this.BronBestandGrootte(),
                voortgang,
                ct);

            // The background hop itself is not cancellable. Cancellation reaches the import only
            // through the token inside aanvraag.
            ImportVerslag verslag = await this.OpAchtergrond(() => this.VoerImportUit(aanvraag), CancellationToken.None);

            this.IsGeslaagd = verslag.IsGeslaagd;
            this._laatsteVerslag = verslag;
        }
        catch (OperationCanceledException)
        {
            // Cancellation produces a report with the Geannuleerd outcome, so the user still sees
            // a report.
            this.IsGeslaagd = false;
            this._laatsteVerslag = new ImportVerslag(
                 ImportUitkomst.Geannuleerd,
                 this.Teksten.ImportGeannuleerd(null),
                 null,
                 null,
                 null);
        }
        catch (Exception ex)
        {
            // An unexpected error is kept, and Rapport shows it in place of any report.
            this.IsGeslaagd = false;
            this._onverwachteFout = ex;
        }
        finally
        {
            // Messages are collected in every case. After an unexpected error the report is null,
            // so only plan messages are gathered.
            await this.VerzamelRapportMeldingenAsync(this._laatsteVerslag);

            this.IsVoltooid = true;
            this.OnPropertyChanged(nameof(this.Rapport));
            this.OnPropertyChanged(nameof(this.KanVooruit));
        }
    }
}
