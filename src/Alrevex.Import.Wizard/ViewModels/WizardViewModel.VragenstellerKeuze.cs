using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Alrevex.Import.Bron;
using Alrevex.Import.Doel;
using Alrevex.Import.Plan;
using Alrevex.Import.Teksten;
using Alrevex.Import.Uurhoek;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace Alrevex.Import.ViewModels;

public sealed partial class WizardViewModel : ObservableObject, IWizardWerk, IDisposable
{
    private void ControleerGekozenBestaandePersonen()
    {
        // Alle regels (gepind of bekeken) die aan een bestaande persoon uit het doel gekoppeld zijn,
        // en daarnaast de doorlopende bepaling als die zo'n persoon draagt.
        List<VragenstellerRij> gekoppeld = _vragenGepind.Values
            .Concat(_vragenCache.Values)
            .Where(r => r.GekozenKandidaat is { UitImport: false })
            .ToList();
        bool standaardGekoppeld = _vragenStandaard?.Kandidaat is { UitImport: false };
        if (gekoppeld.Count == 0 && !standaardGekoppeld)
        {
            return;
        }

        // Ontbreekt de doeldatabase, dan is geen enkele gekozen persoon aanwezig.
        HashSet<int> aanwezig = [];
        if (File.Exists(DoelDatabase))
        {
            try
            {
                // The cast assumes every candidate with UitImport false carries a
                // BestaandeVragensteller, as all such candidates built in these files do.
                HashSet<int> ids = gekoppeld
                                   .Select(r => ((BestaandeVragensteller)r.GekozenKandidaat!.Keuze).PersoonId)
                                   .ToHashSet();
                if (_vragenStandaard?.Kandidaat?.Keuze is BestaandeVragensteller standaardKeuze
                    && standaardGekoppeld)
                {
                    ids.Add(standaardKeuze.PersoonId);
                }

                // If the read fails, aanwezig stays empty and every linked person below is
                // cleared.
                aanwezig = new DatabaseSchrijver(DoelDatabase).BestaandePersonenAanwezig(ids).ToHashSet();
            }
            catch (Exception e) when (e is not OperationCanceledException)
            {
                // De aanwezigheid kon niet worden gelezen; dan geldt niemand als aanwezig.
            }
        }

        // Wat verdwenen is in een eerder gekozen doel, valt niet meer te importeren.
        _vragenWordenBijgewerkt = true;
        try
        {
            foreach (VragenstellerRij rij in gekoppeld)
            {
                if (rij.GekozenKandidaat?.Keuze is BestaandeVragensteller { PersoonId: var id }
                    && !aanwezig.Contains(id))
                {
                    rij.GekozenKandidaat = null;
                }
            }

            if (_vragenStandaard?.Kandidaat?.Keuze is BestaandeVragensteller
                    {
                        PersoonId: var standaardId
                    }
                && standaardGekoppeld
                && !aanwezig.Contains(standaardId))
            {
                // The copy keeps Vanaf, Soort and Vast; only the vanished person is removed.
                _vragenStandaard = _vragenStandaard with { Kandidaat = null };
            }
        }
        finally
        {
            _vragenWordenBijgewerkt = false;
        }
    }

    private void OpVragenstellerGewijzigd(object? afzender, PropertyChangedEventArgs e)
    {
        if (_vragenWordenBijgewerkt || afzender is not VragenstellerRij rij)
        {
            return;
        }

        // Wat de gebruiker per regel heeft veranderd, hoort te blijven staan: een regel die zelf wordt
        // gewijzigd, wordt gepind. Een regel die alleen is overgenomen telt niet als gewijzigd.
        if (e.PropertyName is nameof(VragenstellerRij.Soort)
            or nameof(VragenstellerRij.GekozenKandidaat)
            or nameof(VragenstellerRij.NieuweNaam)
            or nameof(VragenstellerRij.VoorAlleVolgende))
        {
            // Without this check, a row filled by the standing choice would pin itself and no
            // longer follow it.
            if (!rij.IsOvergenomen)
            {
                _vragenGepind[rij.Index] = rij;
                // A row lives in exactly one of the two dictionaries. Removing it from the cache
                // also keeps a cache reset from dropping it.
                _vragenCache.Remove(rij.Index);
            }

            // Na het kiezen van een bestaande persoon als soort worden meteen de kandidaten van de regel
            // gevuld, zodat het kandidaatveld geen lege lijst toont.
            if (e.PropertyName == nameof(VragenstellerRij.Soort)
                && rij.Soort == VragenstellerSoort.Bestaande)
            {
                VulKandidaten(rij);
            }

            // The standing choice is applied first, because the plan and the texts read the state
            // it leaves.
            PasVoorAlleVolgendeToe();
            HerberekenPlan();
            VerversVragenstellerWeergave();
            OnPropertyChanged(nameof(KanVooruit));
        }
    }

    /// <summary>
    /// Neemt de bepaling van de eerste gepinde regel met <see cref="VragenstellerRij.VoorAlleVolgende"/>
    /// over als vaste doorlopende bepaling en past haar toe op alle bekeken regels daarna. Is er geen
    /// zo'n regel meer, dan is een vaste doorloop niet langer vast.
    /// </summary>
    private void PasVoorAlleVolgendeToe()
    {
        // With several marked rows, the lowest index wins.
        VragenstellerRij? bron = _vragenGepind.Values.Where(r => r.VoorAlleVolgende).OrderBy(r => r.Index).FirstOrDefault();
        _vragenWordenBijgewerkt = true;
        try
        {
            if (bron is not null)
            {
                // De doorloop draagt de keuze van de bron.
                var standaard = new VragenStandaard(bron.Index, bron.Soort, bron.GekozenKandidaat,
                                                    bron.NieuweNaam, Vast: true);
                _vragenStandaard = standaard;

                // Gepinde regels na de bron worden losgemaakt: de doorloop bepaalt ze voortaan.
                foreach ((long index, VragenstellerRij r) in _vragenGepind.Where(p => p.Key > bron.Index)
                                                                          .ToList())
                {
                    _vragenGepind.Remove(index);
                    _vragenCache[index] = r;
                }

                // Elke bekeken regel na de bron neemt de keuze over.
                foreach (VragenstellerRij rij in _vragenCache.Values.Where(r => r.Index > bron.Index))
                {
                    // Bij een bestaande persoon eerst de kandidaten vullen, zodat het kandidaatveld
                    // geen lege lijst toont.
                    if (standaard.Soort == VragenstellerSoort.Bestaande)
                    {
                        VulKandidaten(rij);
                    }

                    rij.Soort = standaard.Soort;
                    rij.GekozenKandidaat = standaard.Kandidaat;
                    rij.NieuweNaam = standaard.NieuweNaam;
                    // Followers lose the mark, so only the source row drives the standing choice.
                    rij.VoorAlleVolgende = false;
                    rij.IsOvergenomen = true;
                }
            }
            else if (_vragenStandaard is { Vast: true } doorloop)
            {
                // Kept, but not fixed: it still fills unpinned rows after Vanaf, while pinned rows
                // there win again.
                _vragenStandaard = doorloop with { Vast = false };

                // Overgenomen regels zijn niet langer aan de doorloop gebonden.
                foreach (VragenstellerRij rij in _vragenCache.Values.Where(r => r.IsOvergenomen))
                {
                    rij.IsOvergenomen = false;
                }
            }
        }
        finally
        {
            _vragenWordenBijgewerkt = false;
        }
    }

    /// <summary>
    /// Bouwer voor alle vragensteller-regels samen: één voor de hele import in plaats van per pagina.
    /// De regels zijn doorgenummerd over alle uurhoek-pagina's van de bron, zodat de bouwer zelf
    /// bepaalt welke regel bij welke persoon hoort.
    /// </summary>
    private Func<IBronInhoud, CancellationToken,
            Dictionary<int, VragenstellerKeuze>?> MaakVragenstellerKeuzeBouwer()
    {
        if (_vragenAantal == 0)
        {
            // Without loose hour charts there are no choices, so the builder returns null.
            return static (_, _) => null;
        }

        // De keuzes van de gepinde regels, en de doorlopende bepaling die na haar startregel geldt
        // (als zij vast is ook boven gepinde regels).
        Dictionary<long, VragenstellerKeuze> gepind = _vragenGepind.ToDictionary(p => p.Key,
                                                                                 p => p.Value
                                                                                     .NaarKeuze());
        VragenStandaard? standaard = _vragenStandaard;
        VragenstellerKeuze? standaardKeuze = standaard is null
                                                 ? null
                                                 : NaarKeuze(standaard.Soort, standaard.Kandidaat,
                                                             standaard.NieuweNaam);
        bool alles = _vragenAllesVoorgesteld;
        // Regels uit deze verzameling krijgen geen automatisch voorstel.
        HashSet<long> ontbreekt = _vragenOntbreekt.ToHashSet();
        string doelPad = DoelDatabase;

        return (inhoud, ct) =>
        {
            var keuzes = new Dictionary<int, VragenstellerKeuze>();
            foreach ((long begin, IReadOnlyList<BronPersoon> personen) in inhoud.LosseUurhoekPaginas(
                         UurhoekPagina))
            {
                for (int i = 0; i < personen.Count; i++)
                {
                    ct.ThrowIfCancellationRequested();
                    long index = begin + i;

                    // De bepaling vangt pas aan bij de regel na het ingestelde startpunt.
                    VragenstellerKeuze? gekozen;
                    // Precedence: with Vanaf 3 and row 5 pinned, a fixed standing choice gives row
                    // 5 its choice, and a non-fixed one leaves the pinned choice.
                    if (standaard is not null && index > standaard.Vanaf
                        && (standaard.Vast || !gepind.ContainsKey(index)))
                    {
                        gekozen = standaardKeuze;
                    }
                    else if (gepind.TryGetValue(index, out VragenstellerKeuze? gepindeKeuze))
                    {
                        gekozen = gepindeKeuze;
                    }
                    else if (alles && !ontbreekt.Contains(index))
                    {
                        // Automatisch voorstel, aan de hand van het gekozen doel.
                        (VragenstellerSoort soort, VragenstellerKandidaat? kandidaat, string nieuweNaam) =
                            Voorstel(inhoud, doelPad, personen[i].VolledigeNaam, ct);
                        gekozen = NaarKeuze(soort, kandidaat, nieuweNaam);
                    }
                    else
                    {
                        gekozen = null;
                    }

                    if (gekozen is not null)
                    {
                        // Keyed by person Id, not by row index. If an Id occurs twice, the later
                        // row wins.
                        keuzes[personen[i].Id] = gekozen;
                    }
                }
            }

            return keuzes;
        };
    }

    /// <summary>
    /// Bestaande without a candidate, or Nieuwe with a blank name, gives null: the row has no
    /// choice yet.
    /// </summary>
    private static VragenstellerKeuze? NaarKeuze(VragenstellerSoort soort,
                                                 VragenstellerKandidaat? kandidaat, string nieuweNaam) =>
        soort switch
        {
            VragenstellerSoort.Bestaande => kandidaat?.Keuze,
            VragenstellerSoort.Nieuwe when !string.IsNullOrWhiteSpace(nieuweNaam)
                => new NieuweVragensteller(nieuweNaam.Trim()),
            VragenstellerSoort.Overslaan => new UurhoekOverslaan(),
            _ => null,
        };

    private void VerversVragenstellerTeksten()
    {
        // The label is refreshed both on the search results and on each row's chosen candidate,
        // which may not be among those results.
        foreach (VragenstellerKandidaat kandidaat in VragenstellerKandidaten)
        {
            kandidaat.Ververs(Teksten.VragenstellerUitDezeImport);
        }

        foreach (VragenstellerRij rij in _vragenGepind.Values.Concat(_vragenCache.Values))
        {
            rij.GekozenKandidaat?.Ververs(Teksten.VragenstellerUitDezeImport);
        }

        VerversVragenstellerWeergave();
    }
}
