namespace Alrevex.Import.Selectie;

using System;
using System.Collections.Generic;
using System.Linq;

using Alrevex.Import.Bron;
using Alrevex.Import.Meldingen;

/// <summary>
/// Een bron, uitgekleed tot wat een plan heeft gekozen.
/// </summary>
public sealed class GeselecteerdeBronInhoud : IBronInhoud, IDisposable {
    private readonly IBronInhoud _binnen;
    private readonly SelectiePlan _plan;
    private readonly bool _namenVervangen;
    private NaamVervanger? _vervanger;
    /// <summary>
    /// This is filled on first access. Neutral folder names follow the position in the plan,
    /// starting at 1.
    /// </summary>
    private IReadOnlyList<BronMap>? _mappen;
    /// <summary>
    /// These two cursors remember where the previous Horoscopen call stopped. The first is the
    /// position in the inner source; the second counts selected charts passed so far. Sequential
    /// paging therefore resumes without rescanning.
    /// </summary>
    private long _horoscopenBinnenVolgende;
    private long _horoscopenUitVolgende;

    /// <summary>
    /// Maakt de uitgeklede bron.
    /// </summary>
    /// <param name="binnen">De bron die uitgekleed wordt.</param>
    /// <param name="index">De selectie-index bij de bron.</param>
    /// <param name="plan">De keuze.</param>
    /// <param name="namenVervangen">
    /// Of personen, mappen en namen in horoscopen door neutrale namen vervangen worden.
    /// </param>
    public GeselecteerdeBronInhoud(IBronInhoud binnen, SelectieIndex index, SelectiePlan plan, bool namenVervangen) {
        ArgumentNullException.ThrowIfNull(binnen);
        ArgumentNullException.ThrowIfNull(index);
        ArgumentNullException.ThrowIfNull(plan);
        _binnen = binnen;
        _plan = plan;
        _namenVervangen = namenVervangen;
    }

    /// <summary>
    /// De mappen uit het plan; bij het vervangen van namen met neutrale mapnamen.
    /// </summary>
    public IReadOnlyList<BronMap> Mappen =>
        _mappen ??= _namenVervangen
            ? _plan.Mappen.Select((m, i) => m with { Naam = ExportAnonimiseerder.NeutraleMapNaam(i + 1) }).ToList()
            : _plan.Mappen;

    /// <summary>
    /// Het aantal gekozen personen volgens het plan.
    /// </summary>
    public long AantalPersonen => _plan.AantalPersonen;

    /// <summary>
    /// Het aantal gekozen horoscopen volgens het plan.
    /// </summary>
    public long AantalHoroscopen => _plan.AantalHoroscopen;

    /// <summary>
    /// Doorgegeven van de binnenste bron.
    /// </summary>
    public bool OudersExpliciet => _binnen.OudersExpliciet;

    /// <summary>
    /// Doorgegeven van de binnenste bron.
    /// </summary>
    public IReadOnlyDictionary<int, long> OorspronkelijkeSubjectIds => _binnen.OorspronkelijkeSubjectIds;

    /// <inheritdoc/>
    public IReadOnlyDictionary<int, long> OorspronkelijkeMapIds => _binnen.OorspronkelijkeMapIds;

    /// <summary>
    /// Doorgegeven van de binnenste bron.
    /// </summary>
    public bool StaatOpSchijf => _binnen.StaatOpSchijf;

    /// <param name="begin">De plaats van de eerste.</param>
    /// <param name="aantal">Hoeveel.</param>
    public IReadOnlyList<BronPersoon> Personen(long begin, int aantal) {
        // Begin must be zero or more and at least one person must be asked for.
        ArgumentOutOfRangeException.ThrowIfNegative(begin);
        ArgumentOutOfRangeException.ThrowIfLessThan(aantal, 1);

        var totaal = _plan.AantalPersonen;
        if (begin >= totaal) {
            return [];
        }

        // The count is clamped to what remains: with 10 in total, begin 8 and aantal 5, two
        // positions are read.
        var rijen = _plan.Plaatsen(begin, (int)Math.Min(aantal, totaal - begin));
        var personen = new List<BronPersoon>(rijen.Length);
        // This can return fewer than asked when the weight limit is reached, so callers must page
        // on the returned count.
        LeesPersonen(rijen, personen);

        if (!_namenVervangen) {
            return personen;
        }
        for (var i = 0; i < personen.Count; i++) {
            // The number is the global 1-based position; begin 100 with i 0 gives "Persoon 101".
            // Vervanger numbers the same way, so names and labels match.
            personen[i] = ExportAnonimiseerder.AnonimiseerPersoon(personen[i], (int)begin + i + 1);
        }
        return personen;
    }

    /// <param name="begin">De plaats van de eerste.</param>
    /// <param name="aantal">Hoeveel.</param>
    public IReadOnlyList<BronHoroscoop> Horoscopen(long begin, int aantal) {
        ArgumentOutOfRangeException.ThrowIfNegative(begin);
        ArgumentOutOfRangeException.ThrowIfLessThan(aantal, 1);

        // Moet er teruggelezen worden, dan begint de binnenste bron weer vooraan.
        if (begin < _horoscopenUitVolgende) {
            _horoscopenBinnenVolgende = 0;
            _horoscopenUitVolgende = 0;
        }

        // Begrensd op gewicht, zodat grote horoscopen geen geheugenpiek geven.
        var horoscopen = new List<BronHoroscoop>();
        long geladenGewicht = 0;
        // Reading stops when enough charts are collected, when the weight limit is reached, or
        // when the inner source is exhausted.
        while (horoscopen.Count < aantal && geladenGewicht < BronGrenzen.GrootstePagina && _horoscopenBinnenVolgende < _binnen.AantalHoroscopen) {
            var blok = _binnen.Horoscopen(_horoscopenBinnenVolgende, BronInhoudExtensies.StandaardPagina);
            // An empty block ends the loop even if the inner count says more remain; otherwise the
            // loop would never end.
            if (blok.Count == 0) {
                break;
            }

            var bekeken = 0;
            foreach (var horoscoop in blok) {
                bekeken++;
                if (!GaatMee(horoscoop)) {
                    continue;
                }

                // Selected charts before begin are only counted, not adapted or returned.
                if (_horoscopenUitVolgende >= begin) {
                    var uit = Pas(horoscoop);
                    horoscopen.Add(uit);
                    geladenGewicht += BronGewicht.Schat(uit);
                }
                _horoscopenUitVolgende++;
                // Leaving mid-block keeps "bekeken" at the charts actually processed, so the next
                // call resumes at the following inner chart.
                if (horoscopen.Count == aantal) {
                    break;
                }
                // Pas na het toevoegen, zodat er altijd minstens één horoscoop door komt.
                if (geladenGewicht >= BronGrenzen.GrootstePagina) {
                    break;
                }
            }
            // The inner cursor moves by what was processed, not by the block size.
            _horoscopenBinnenVolgende += bekeken;
        }

        return horoscopen;
    }

    /// <param name="persoonId">De bron-id van de persoon.</param>
    public IReadOnlyList<BronHoroscoop> HoroscopenVan(int persoonId)
        => _binnen.HoroscopenVan(persoonId).Where(GaatMee).Select(Pas).ToList();

    /// <summary>
    /// This uses the same filter and adaptation as the paged read, so both views agree.
    /// </summary>
    public IEnumerable<BronHoroscoop> HoroscopenZonderPersoon() => _binnen.HoroscopenZonderPersoon().Where(GaatMee).Select(Pas);

    /// <param name="bronId">De bron-id van de persoon.</param>
    public bool IsEchtePersoon(int bronId)
        => _plan.ProbeerStaat(bronId, out var staat) && staat.Staat != Staat.Niet && _binnen.IsEchtePersoon(bronId);

    /// <inheritdoc/>
    public IEnumerable<BronPersoon> LosseUurhoeken() {
        foreach (var uurhoek in _binnen.LosseUurhoeken()) {
            // Unlike GaatMee, an hour angle unknown to the plan is skipped even when the plan
            // takes everything.
            if (!_plan.ProbeerStaat(uurhoek.Id, out var staat) || staat.Staat == Staat.Niet) {
                continue;
            }

            yield return _namenVervangen
                ? ExportAnonimiseerder.AnonimiseerPersoon(uurhoek, _plan.RangVan(uurhoek.Id))
                : uurhoek;
        }
    }

    /// <summary>
    /// Naamgroepen zijn er alleen voor de planner van een import.
    /// </summary>
    public IEnumerable<IReadOnlyList<PersoonOpPlaats>> NaamGroepenPerHash()
        => throw new NotSupportedException("Een selectie voor een export kent geen naamgroepen; die zijn er alleen voor de planner van een import.");

    public IEnumerable<MogelijkeDubbele> MogelijkeDubbelen()
        => throw new NotSupportedException("Een selectie voor een export kent geen naamgroepen; die zijn er alleen voor de planner van een import.");

    /// <summary>
    /// Access messages are taken from the plan by the callers, not from this source.
    /// </summary>
    public IEnumerable<Melding> Meldingen() => [];

    /// <inheritdoc/>
    public long TelLosseUurhoeken() => LosseUurhoeken().LongCount();

    /// <inheritdoc/>
    public IReadOnlyList<BronPersoon> LosseUurhoeken(long begin, int aantal) =>
        LosseUurhoeken().Skip((int)Math.Min(int.MaxValue, begin)).Take(aantal).ToList();

    /// <summary>
    /// Zoeken naar personen is er alleen voor de stap van de vragenstellers van een import.
    /// </summary>
    public IReadOnlyList<PersoonKop> PersonenInMap(int? mapId, long begin, int aantal) => throw GeenZoeken();

    public IReadOnlyList<PersoonKop> ZoekPersonen(string tekst, int max, Func<PersoonKop, bool> toegestaan, CancellationToken ct)
        => throw GeenZoeken();

    public IReadOnlyList<PersoonKop> ZoekKandidaten(string tekst, int max, CancellationToken ct) => throw GeenZoeken();

    public PersoonKop? EerstePersoonMetNaam(string naam) => throw GeenZoeken();

    private static NotSupportedException GeenZoeken() =>
        new("Een selectie voor een export kent geen zoeken naar personen; dat is er alleen voor de vragenstellers van een import.");

    /// <summary>
    /// Index and plan are not disposed here; the callers shown dispose them with using.
    /// </summary>
    public void Dispose() {
    }

    /// <summary>
    /// De keuze voor een horoscoop.
    /// </summary>
    /// <remarks>
    /// Een horoscoop gaat mee als zijn persoon gekozen is, of als het plan alles neemt en de
    /// persoon niet kent; niet als een ouder in een verwijderde map zit.
    /// </remarks>
    private bool GaatMee(BronHoroscoop horoscoop) {
        if (_plan.ProbeerStaat(horoscoop.PersoonId, out var staat)) {
            if (staat.Staat != Staat.Wel) {
                return false;
            }
        } else if (!_plan.Alles) {
            return false;
        }

        return !HeeftVerdwenenOuder(horoscoop);
    }

    /// <summary>
    /// Of een van de ouders van de horoscoop in een verwijderde map zit.
    /// </summary>
    /// <remarks>
    /// Zonder verwijderde mappen heeft dit niets te betekenen.
    /// </remarks>
    private bool HeeftVerdwenenOuder(BronHoroscoop horoscoop) {
        // Without removed folders no parent can have vanished, which saves two lookups per chart.
        if (_plan.VerwijderdeMapIds.Count == 0) {
            return false;
        }

        return IsVerdwenen(horoscoop.Ouder1?.PersoonId) || IsVerdwenen(horoscoop.Ouder2?.PersoonId);
    }

    /// <summary>
    /// Of de persoon in een verwijderde map zit.
    /// </summary>
    private bool IsVerdwenen(int? persoonId) {
        if (persoonId is null) {
            return false;
        }

        // A parent unknown to the plan, or without a folder id, does not count as vanished.
        return _plan.ProbeerStaat(persoonId.Value, out var staat)
            && staat.MapId is { } mapId
            && _plan.VerwijderdeMapIds.Contains(mapId);
    }

    /// <summary>
    /// Past de horoscoop aan voor de bestemming; bij het vervangen van namen geanonimiseerd.
    /// </summary>
    private BronHoroscoop Pas(BronHoroscoop horoscoop) {
        if (!_namenVervangen) {
            return horoscoop;
        }

        // De rang uit het plan is dezelfde volgorde waarin de persoon geanonimiseerd wordt,
        // dus de neutrale naam van de persoon past bij die van zijn horoscoop.
        var rang = _plan.RangVan(horoscoop.PersoonId);
        // The name replacer is built on the first chart that needs it and reused after that.
        return ExportAnonimiseerder.AnonimiseerHoroscoop(horoscoop, rang, Vervanger());
    }

    /// <summary>
    /// Bouwt eenmaal de vervanger van echte namen door neutrale, in de volgorde van het plan.
    /// </summary>
    private NaamVervanger Vervanger() {
        if (_vervanger is not null) {
            return _vervanger;
        }

        // The capacity is capped because the person count is a long.
        var paren = new List<(string Origineel, string Neutraal)>((int)Math.Min(int.MaxValue, _plan.AantalPersonen));
        var blok = new List<BronPersoon>();
        long begin = 0;
        while (begin < _plan.AantalPersonen) {
            blok.Clear();
            // This may return fewer than a full page because of the weight limit. Begin advances
            // by the count actually read, so no person is skipped.
            LeesPersonen(_plan.Plaatsen(begin, BronInhoudExtensies.StandaardPagina), blok);
            // An empty block ends the loop so it cannot spin when the inner source has fewer
            // persons than the plan expects.
            if (blok.Count == 0) {
                break;
            }
            for (var i = 0; i < blok.Count; i++) {
                // The numbering matches Personen (begin + i + 1), so a real name maps to the same
                // placeholder the person gets.
                paren.Add((blok[i].VolledigeNaam, ExportAnonimiseerder.NeutraleNaam((int)begin + i + 1)));
            }
            begin += blok.Count;
        }

        return _vervanger = new NaamVervanger(paren);
    }

    /// <summary>
    /// Leest de personen op de gegeven plaatsen uit de binnenste bron, in aaneengesloten blokken.
    /// </summary>
    /// <remarks>
    /// Stopt bij een onvolledig blok of als het geladen gewicht de grens bereikt.
    /// </remarks>
    private void LeesPersonen(int[] plaatsen, List<BronPersoon> uit) {
        long geladenGewicht = 0;
        var i = 0;
        while (i < plaatsen.Length) {
            // Consecutive positions are read as one run. For example, [4,5,6,9] becomes a read of
            // 3 from 4, then a read of 1 from 9.
            var begin = plaatsen[i];
            var lengte = 1;
            while (i + lengte < plaatsen.Length && plaatsen[i + lengte] == begin + lengte) {
                lengte++;
            }

            var blok = _binnen.Personen(begin, lengte);
            uit.AddRange(blok);
            // A short block means the inner source has nothing beyond it, so reading stops.
            if (blok.Count < lengte) {
                return;
            }
            foreach (var persoon in blok) {
                geladenGewicht += BronGewicht.Schat(persoon);
            }
            // Weight is checked only after a whole run, so at least one run always comes through,
            // even if it alone exceeds the limit.
            if (geladenGewicht >= BronGrenzen.GrootstePagina) {
                return;
            }
            i += lengte;
        }
    }
}
