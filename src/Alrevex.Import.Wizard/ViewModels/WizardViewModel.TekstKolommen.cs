using System.Text;
using CommunityToolkit.Mvvm.ComponentModel;
using Alrevex.Import.Bron;
using Alrevex.Import.Meldingen;
using Alrevex.Import.Plan;
using Alrevex.Import.Tekst;
using Alrevex.Import.Teksten;

namespace Alrevex.Import.ViewModels;

public sealed partial class WizardViewModel : ObservableObject, IWizardWerk, IDisposable
{
    /// <summary>
    /// Zet de wizard terug op de bronstap met de gegeven leesfout van het tekstbestand.
    /// </summary>
    private void WijsTekstbestandAf(BronLeesFoutException fout)
    {
        WisTekstPijplijn();
        ZetInhoud(null);
        _bronLeesFout = fout;
        _bronToestand = BronToestandSoort.LeesFout;
        Stap = WizardStap.Bron;

        // Raised only after all the state above has been changed, because these properties depend
        // on it.
        OnPropertyChanged(nameof(BronSamenvatting));
        OnPropertyChanged(nameof(BronFout));
        OnPropertyChanged(nameof(BronHeeftMappen));
        OnPropertyChanged(nameof(KanVooruit));
        OnPropertyChanged(nameof(StapTitel));
        OnPropertyChanged(nameof(IsTekstBron));
    }

    /// <summary>
    /// Verkent het gekozen tekstbestand (tekenset + indeling) en bereidt de toewijzingsstap voor.
    /// De lezingen draaien op de achtergrond; het resultaat wordt op de schermdraad vastgelegd.
    /// </summary>
    private async Task InitialiseerTekstPijplijnAsync(string pad, CancellationToken ct)
    {
        _tekstBestandPad = pad;
        _tekstKopregelIsAangepast = false; // een nieuw bestand: de kopregel is nog niet met de hand gekozen

        TekstTekensetVerkenning tekenset;
        TekstVerkenning verkenning;
        BestandsStand stand;
        try
        {
            (tekenset, verkenning, stand) = await OpAchtergrond(() =>
            {
                // De stand vóór de lezingen vastleggen: een latere controle vergelijkt het
                // bestand dan met precies wat hier gelezen is, niet met wat er intussen veranderd is.
                var standVanaf = BestandsStand.Van(pad);
                using FileStream bestand = OpenTekstbestand(pad);
                var tekensetVerkenning = TekstTekensetHerkenner.HerkenStroom(bestand, TekstRegelStroom.StandaardBlokGrootte, ct);
                // The encoding detection has consumed the stream, so the layout exploration has to
                // start again from the beginning.
                bestand.Position = 0;
                // When the delegate is set and returns a result, that result replaces the built-in
                // exploration. A null result falls through to it.
                var toewijzingsverkenning = VerkenTekstbestand?.Invoke(bestand)
                    ?? TekstBronVerkenner.VerkenStroom(bestand, null, TekstRegelStroom.StandaardBlokGrootte, GrootsteTekstregel, ct);
                return (tekensetVerkenning, toewijzingsverkenning, standVanaf);
            }, ct);
        }
        catch (BronLeesFoutException)
        {
            // The path was already stored above, so the pipeline is cleared before the error goes
            // on to the caller.
            WisTekstPijplijn();
            throw;
        }
        // Cancellation may arrive only after the background work has finished. In that case the
        // results are not stored.
        ct.ThrowIfCancellationRequested();

        _tekstTekensetHerkenning = tekenset;
        _tekstBestandStand = stand;
        _tekstVerkenning = verkenning;

        // Het voorstel van de verkenning overnemen zonder dat deze wijzigingen een herverkenning starten.
        _tekstVoorstelWordtGezet = true;
        // Only a UTF8Encoding counts as UTF-8. Any other encoding switches the option off.
        TekstIsUtf8 = verkenning.Tekenset is UTF8Encoding;
        // Any layout other than these three separators, including a different separator, is shown
        // as fixed width.
        TekstScheidingstekenKeuze = verkenning.VoorgesteldeIndeling switch
        {
            TekstIndeling.Gescheiden { Scheidingsteken: ',' } => TekstScheidingstekenKeuze.Komma,
            TekstIndeling.Gescheiden { Scheidingsteken: ';' } => TekstScheidingstekenKeuze.Puntkomma,
            TekstIndeling.Gescheiden { Scheidingsteken: '\t' } => TekstScheidingstekenKeuze.Tab,
            _ => TekstScheidingstekenKeuze.VasteBreedte,
        };
        TekstHeeftKopregel = verkenning.VoorgesteldeKopregel;
        _tekstVoorstelWordtGezet = false;

        OnPropertyChanged(nameof(ToewijzingTekensetToelichting));

        VulVeldSoortOpties();
    }

    /// <summary>
    /// Start een nieuwe verkenning van het tekstbestand, tenzij het voorstel van de verkenning wordt gezet
    /// of er geen tekstbestand is.
    /// </summary>
    private void HerVerkenTekstbestand()
    {
        if (_tekstVoorstelWordtGezet || _tekstBestandPad == null)
        {
            return;
        }

        LopendeTekstTaak = VerkenTekstbestandAsync();
    }

    private static IReadOnlyList<int>? OntleedKolombreedtes(string invoer)
    {
        // Commas, semicolons and spaces are all accepted as separators, so "10, 5;8" gives [10, 5,
        // 8].
        var stukken = invoer.Split([',', ';', ' '], StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        if (stukken.Length == 0)
        {
            return null;
        }
        var breedtes = new List<int>(stukken.Length);
        foreach (var stuk in stukken)
        {
            // A single invalid or non-positive width rejects the whole input. For example,
            // "10,0,5" gives null, not [10, 5].
            if (!int.TryParse(stuk, out var breedte) || breedte <= 0)
            {
                return null; // geen geldige breedte — geen indeling om vast te stellen
            }
            breedtes.Add(breedte);
        }
        return breedtes;
    }

    private IReadOnlyList<IReadOnlyList<string>> BerekenVoorbeeldregels()
    {
        if (_tekstBestandPad is null)
        {
            return []; // geen tekstbron — niets om voorbeeldregels uit op te halen
        }

        // Separated formats reuse the rows from the last exploration. Fixed width rereads the file
        // because its widths are typed by the user, not explored.
        if (TekstScheidingstekenKeuze != TekstScheidingstekenKeuze.VasteBreedte)
        {
            return _tekstVerkenning?.Voorbeeldregels ?? [];
        }

        // Ongeldige invoer is geen fout; dan zijn er geen voorbeeldregels.
        var breedtes = OntleedKolombreedtes(TekstVasteBreedteInvoer);
        if (breedtes is null || breedtes.Count == 0)
        {
            return [];
        }
        var indeling = new TekstIndeling.VasteBreedte(breedtes);
        try
        {
            using FileStream bestand = OpenTekstbestand(_tekstBestandPad);
            // Van het begin: de voorbeeldregels zijn de eerste niet-lege regels van het bestand.
            return TekstRegelStroom.LeesRegels(bestand, HuidigeTekenset(), TekstRegelStroom.StandaardBlokGrootte, GrootsteTekstregel, CancellationToken.None)
                .Where(r => r.Trim().Length > 0)
                .Take(TekstBronVerkenner.VoorbeeldAantal)
                .Select(r => (IReadOnlyList<string>)TekstRegelOntleder.Ontleed(r, indeling))
                .ToList();
        }
        catch (BronLeesFoutException fout)
        {
            // Hetzelfde eindpunt als elke andere mislukte lezing.
            WijsTekstbestandAf(fout);
            return [];
        }
    }

    private void VulVeldSoortOpties()
    {
        VeldSoortOpties.Clear();
        foreach (var soort in Enum.GetValues<TekstVeldSoort>())
        {
            VeldSoortOpties.Add(new VeldSoortKeuze(soort, Teksten.TekstVeldSoortNaam(soort)));
        }
    }

    private void VerversTekstKolommenEnPreview()
    {
        HerbouwTekstKolommen();
        VerversTekstPreview();
    }

    /// <summary>Bouwt de <see cref="TekstKolommen"/>-lijst opnieuw uit de huidige indelingskeuze en behoudt eerdere keuzes per kolom.</summary>
    private void HerbouwTekstKolommen()
    {
        // Leg de huidige keuzes vast: zij overleven het herbouwen.
        var vastgelegdeKeuzes = TekstKolommen.ToDictionary(
            k => k.Index,
            k => (k.Soort, k.OmkerenTeken));

        // Cleared only after the choices have been captured above. Clearing first would lose them.
        TekstKolommen.Clear();
        var voorbeeldregels = BerekenVoorbeeldregels();
        // The column count comes from the widest sample row. Shorter rows give empty samples for
        // the columns they lack.
        var breedste = voorbeeldregels.Count > 0 ? voorbeeldregels.Max(r => r.Count) : 0;
        var kopregel = TekstHeeftKopregel && voorbeeldregels.Count > 0 ? voorbeeldregels[0] : null;
        // Een kopregel levert geen voorbeelden voor de kolommen.
        var datarijen = TekstHeeftKopregel && voorbeeldregels.Count > 0 ? voorbeeldregels.Skip(1).ToList() : voorbeeldregels;
        for (var index = 0; index < breedste; index++)
        {
            // Materialised at once with ToList because the lambda captures the loop variable,
            // which a deferred query would only read after it had moved on. At most 10 samples are
            // taken per column.
            var voorbeelden = datarijen
                .Select(r => index < r.Count ? r[index] : string.Empty)
                .Take(10)
                .ToList();
            var kopwaarde = TekstHeeftKopregel && kopregel is not null && index < kopregel.Count
                ? kopregel[index].Trim()
                : string.Empty;
            // A column without header text is named by its 1-based position, so index 0 becomes
            // column 1.
            var naam = kopwaarde.Length > 0 ? kopwaarde : Teksten.ToewijzingKolomZonderKop(index + 1);
            // An earlier choice is matched by column index and wins. Only new columns get a
            // suggested type, with reversal off.
            var (soort, omkeren) = vastgelegdeKeuzes.TryGetValue(index, out var eerder)
                ? eerder
                : (StelVeldSoortVoor(kopwaarde.Length > 0 ? kopwaarde : null, voorbeelden), false);

            var kolom = new TekstKolomWeergave(index, naam, voorbeelden, soort, VeldSoortOpties) { OmkerenTeken = omkeren };
            kolom.PropertyChanged += (_, _) => VerversTekstPreview();
            TekstKolommen.Add(kolom);
        }

        // The date options depend on which column has the Datum type, so they are rebuilt after
        // the columns.
        VerversTekstDatumOpties();
    }

    /// <summary>Vult de meldingenlijst uit de laatst gegroepeerde meldingen.</summary>
    private void VulTekstMeldingen()
    {
        TekstMeldingen.Clear();
        foreach (var groep in _tekstMeldingGroepen)
        {
            TekstMeldingen.Add(GroepRegel(groep));
        }
    }

    /// <summary>
    /// Maakt de afgeleide toestand leeg — de planfout, de annulering en de beveiligde mappen.
    /// Onafhankelijk van waar de inhoud vandaan kwam: zodra de bron verandert, gelden de
    /// besluiten niet meer.
    /// </summary>
    private void WisAfgeleideToestand()
    {
        _planFout = null;
        _planGeannuleerd = false;
        foreach (BeveiligdeMapRij mapRij in BeveiligdeMappen)
        {
            // Unsubscribed before clearing, so removed rows no longer call the handler.
            mapRij.PropertyChanged -= OpPincodeGewijzigd;
        }
        BeveiligdeMappen.Clear();
        VerversVragenstellerRijenIndienNodig();
        OnPropertyChanged(nameof(HeeftBeveiligdeMappen));
        OnPropertyChanged(nameof(PlanSamenvatting));
        OnPropertyChanged(nameof(StapTitel));
        OnPropertyChanged(nameof(KanVooruit));
    }

    private void VerversTekstDatumOpties()
    {
        foreach (TekstDatumVolgordeWeergave keuze in TekstDatumOpties)
        {
            // Unsubscribed before clearing, so removed options no longer call the handler.
            keuze.PropertyChanged -= OpTekstDatumOptieGewijzigd;
        }
        TekstDatumOpties.Clear();
        TekstDatumVolgordeMoetBevestigd = false;
        TekstDatumToelichting = string.Empty;

        // Only the first column with the Datum type is examined.
        TekstKolomWeergave? datumKolom = TekstKolommen.FirstOrDefault(k => k.Soort == TekstVeldSoort.Datum);
        if (datumKolom is null)
        {
            _tekstGekozenDatumVolgorde = null;
            return;
        }

        // Een datumkolom waarvan de volgorde vaststaat, hoeft de gebruiker niet te bevestigen.
        TekstDatumKolomVerkenning datumResultaat = TekstDatumVerkenner.Verken(
            BerekenDataRijen().Select(r => datumKolom.Index < r.Count ? r[datumKolom.Index] : string.Empty).ToList());
        if (!datumResultaat.MoetBevestigen)
        {
            _tekstGekozenDatumVolgorde = null;
            return;
        }

        TekstDatumVolgordeMoetBevestigd = true;
        TekstDatumToelichting = datumResultaat.Zekerheid == TekstDatumZekerheid.EenVolgordeOvergebleven
            ? Teksten.ToewijzingDatumEenOvergebleven
            : Teksten.ToewijzingDatumNietTeBepalen;
        // The user's earlier order is kept while it is still among the proposals. Otherwise the
        // suggested order is used.
        if (_tekstGekozenDatumVolgorde is null
            || !datumResultaat.Voorstellen.Any(v => v.Volgorde == _tekstGekozenDatumVolgorde))
        {
            _tekstGekozenDatumVolgorde = datumResultaat.VoorgesteldeVolgorde;
        }

        foreach (TekstDatumVolgordeVoorstel voorstel in datumResultaat.Voorstellen)
        {
            IEnumerable<string> monsterregels = voorstel.Voorbeelden
                .Where(v => v.RuweWaarde.Trim().Length > 0)
                .Take(3)
                .Select(v => v.Geinterpreteerd is { } d
                    ? $"'{v.RuweWaarde}' → {d.ToString("d MMMM yyyy", Teksten.Cultuur)}"
                    : $"'{v.RuweWaarde}' → {Teksten.ToewijzingDatumOnleesbaar}");
            var keuze = new TekstDatumVolgordeWeergave(
                voorstel.Volgorde,
                Teksten.ToewijzingDatumVolgordeNaam(voorstel.Volgorde),
                string.Join("  ·  ", monsterregels))
            {
                IsGekozen = voorstel.Volgorde == _tekstGekozenDatumVolgorde,
            };
            keuze.PropertyChanged += OpTekstDatumOptieGewijzigd;
            TekstDatumOpties.Add(keuze);
        }
    }

    /// <summary>Houdt de keuze van de datumvolgorde enkelvoudig en ververst de preview.</summary>
    private void OpTekstDatumOptieGewijzigd(object? afzender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Only switching an option on counts. Setting the other options to false in the loop below
        // raises this handler again, and returning here stops that from recursing.
        if (e.PropertyName != nameof(TekstDatumVolgordeWeergave.IsGekozen)
            || afzender is not TekstDatumVolgordeWeergave weergave
            || !weergave.IsGekozen)
        {
            return;
        }

        _tekstGekozenDatumVolgorde = weergave.Volgorde;
        foreach (TekstDatumVolgordeWeergave andere in TekstDatumOpties.Where(o => !ReferenceEquals(o, weergave)))
        {
            andere.IsGekozen = false;
        }
        VerversTekstPreview();
    }

    private IReadOnlyList<IReadOnlyList<string>> BerekenDataRijen()
    {
        IReadOnlyList<IReadOnlyList<string>> regels = BerekenVoorbeeldregels();
        // The header row is skipped in the same way as in HerbouwTekstKolommen.
        return TekstHeeftKopregel && regels.Count > 0 ? regels.Skip(1).ToList() : regels;
    }

    /// <summary>Bouwt de toewijzing die nu aan de weergave te zien is.</summary>
    private TekstToewijzing? BouwTekstToewijzing()
    {
        if (_tekstBestandPad is null)
        {
            return null; // geen tekstbron — niets om toe te wijzen
        }

        TekstIndeling indeling;
        if (TekstScheidingstekenKeuze == TekstScheidingstekenKeuze.VasteBreedte)
        {
            IReadOnlyList<int>? breedtes = OntleedKolombreedtes(TekstVasteBreedteInvoer);
            if (breedtes is null || breedtes.Count == 0)
            {
                return null;
            }
            indeling = new TekstIndeling.VasteBreedte(breedtes);
        }
        else
        {
            // Fixed width is handled above, so every other choice is a separator, and an unknown
            // choice falls back to a comma.
            indeling = new TekstIndeling.Gescheiden(
                TekstScheidingstekenKeuze switch
                {
                    TekstScheidingstekenKeuze.Puntkomma => ';',
                    TekstScheidingstekenKeuze.Tab => '\t',
                    _ => ',',
                },
                '"');
        }

        // Columns marked as ignored are left out of the assignment.
        IReadOnlyList<TekstKolomToewijzing> kolommen = [.. TekstKolommen
            .Where(k => k.Soort != TekstVeldSoort.Negeren)
            .Select(k => new TekstKolomToewijzing(k.Index, k.Soort, k.OmkerenTeken))];
        return new TekstToewijzing(indeling, HuidigeTekenset(), TekstHeeftKopregel, kolommen, _tekstGekozenDatumVolgorde);
    }

    /// <summary>
    /// Of de huidige toewijzing nog dezelfde is als de gelezen toewijzing.
    /// </summary>
    private static bool IsZelfdeToewijzing(TekstToewijzing gelezen, TekstToewijzing? nu)
    {
        return nu is not null
            && gelezen.HeeftKopregel == nu.HeeftKopregel
            && gelezen.Tekenset.CodePage == nu.Tekenset.CodePage
            && gelezen.DatumVolgorde == nu.DatumVolgorde
            // Vaste breedtes worden op hun waarden vergeleken, niet op de lijst zelf.
            && (gelezen.Indeling is TekstIndeling.VasteBreedte a && nu.Indeling is TekstIndeling.VasteBreedte b
                ? a.KolomBreedtes.SequenceEqual(b.KolomBreedtes)
                : Equals(gelezen.Indeling, nu.Indeling))
            && gelezen.Kolommen.SequenceEqual(nu.Kolommen);
    }

    /// <summary>
    /// Ververst de voorvertoning van wat het tekstbestand met de huidige keuzen oplevert — op de
    /// achtergrond, met annulering van de vorige en verwerking van een mislukking.
    /// </summary>
    private void VerversTekstPreview()
    {
        LopendeTekstTaak = VerversTekstPreviewAsync();
    }

    private async Task VerversTekstPreviewAsync()
    {
        TekstToewijzing? toewijzing = BouwTekstToewijzing();
        string? pad = _tekstBestandPad;
        if (toewijzing is null || pad is null)
        {
            // Without a usable assignment, a running read or preview is cancelled so that its
            // result cannot land on the emptied preview.
            if (Bezigheid is WizardBezigheid.Lezen or WizardBezigheid.Voorvertonen)
            {
                _bezigCts?.Cancel();
            }
            _tekstMeldingGroepen = [];
            TekstMeldingen.Clear();
            TekstAantalGelezenPersonen = 0;
            OnPropertyChanged(nameof(TekstPreviewSamenvatting));
            OnPropertyChanged(nameof(KanVooruit));
            return;
        }

        using Bewerking? bewerking = StartBewerking(WizardBezigheid.Voorvertonen);
        if (bewerking is null)
        {
            return;
        }
        var (ct, generatie) = bewerking;
        IProgress<ImportVoortgang> voortgang = MaakVoortgang(generatie);
        int aantalGelezenPersonen;
        IReadOnlyList<MeldingGroep> meldingGroepen;
        try
        {
            // Controleert dat het bestand sinds de verkenning niet gewijzigd is.
            BestandsStand? stand = _tekstBestandStand;
            (aantalGelezenPersonen, meldingGroepen) = await OpAchtergrond(() =>
            {
                using FileStream bestand = OpenTekstbestand(pad);
                using IBronInhoud preview = LeesTekst(bestand, toewijzing, ct, voortgang);
                // Checked after the read, against the file state recorded at exploration.
                stand?.ControleerOngewijzigd(pad, "tekst");
                return (
                    preview.AllePersonen(BronInhoudExtensies.StandaardPagina).Count(p => p.HeeftBruikbareGeboortegegevens),
                    MeldingSamenvatting.Groepeer(preview.Meldingen(), ct));
            }, ct);
        }
        catch (OperationCanceledException)
        {
            // Only the current operation empties the preview, but KanVooruit is raised in either
            // case.
            if (IsHuidig(generatie))
            {
                _tekstMeldingGroepen = [];
                TekstMeldingen.Clear();
                TekstAantalGelezenPersonen = 0;
                OnPropertyChanged(nameof(TekstPreviewSamenvatting));
            }
            OnPropertyChanged(nameof(KanVooruit));
            return;
        }
        catch (BronLeesFoutException fout)
        {
            if (!IsHuidig(generatie))
            {
                return;
            }
            WijsTekstbestandAf(fout);
            return;
        }
        catch (Exception fout) when (fout is not OperationCanceledException)
        {
            if (!IsHuidig(generatie))
            {
                return;
            }
            WijsTekstbestandAf(new BronLeesFoutException(
                BronLeesFoutSoort.Onverwacht,
                fout.Message,
                0,
                0,
                fout.Message,
                fout));
            return;
        }

        // A result from a superseded operation is dropped.
        if (!IsHuidig(generatie))
        {
            return;
        }
        TekstAantalGelezenPersonen = aantalGelezenPersonen;
        _tekstMeldingGroepen = meldingGroepen;
        VulTekstMeldingen();
        OnPropertyChanged(nameof(TekstPreviewSamenvatting));
        OnPropertyChanged(nameof(KanVooruit));
    }
}
