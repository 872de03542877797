/*
 * Turns one parsed CEXF subject into a source person plus one output entry per chart, collecting
 * messages instead of throwing. VerwerkSubject picks the single radix and rejects the whole
 * subject if that radix fails KaartAfwijzing. Otherwise it builds the BronPersoon from the radix's
 * time and location, then walks every other chart in file order. Duplicate and rejected charts
 * still get a KaartUitvoer that carries their message, while the rest go through BouwHoroscoop.
 * BouwHoroscoop maps the chart type, falls back to a transit for known keys Alrevex has no kind
 * for, checks the parameters that define the kind, and reports members that are not kept. Counters
 * on the shared Leescontext add up across subjects, per-chart messages stay in each KaartUitvoer,
 * and the remaining helpers compare calculation parameters and node variants against their
 * registers and the current settings in that context.
 */
using System.Globalization;
using Alrevex.Import.Bron;
using Alrevex.Import.Meldingen;

namespace Alrevex.Import.Uitwissel;

/// <summary>
/// Zet één gelezen subject om: de radix wordt de persoon, elke bruikbare afgeleide kaart een horoscoop, met de
/// meldingen per kaart.
/// </summary>
public sealed partial class UitwisselLezer
{
    /// <summary>
    /// Zet het subject om in een persoon en zijn kaarten. <see langword="null"/> zonder bruikbare radix; de
    /// redenen staan dan in <paramref name="buffer5"/>.
    /// </summary>
    private static SubjectResultaat? VerwerkSubject(CexfSubject subject, List<Melding> buffer4, Leescontext context,
        CexfGroteIds groteIds, List<Melding> buffer5)
    {
        // A subject without a charts member is treated as an empty list, so it ends at the radix
        // check below with a count of 0.
        IReadOnlyList<CexfChart> charts = subject.Charts ?? [];
        // A chart whose sequence is flagged as missing never counts as the radix, even when its
        // Sequence value reads 0.
        List<CexfChart> radixen = [.. charts.Where(c => c.Sequence == 0 && !c.VolgnummerOntbreekt)];
        // Zero candidates and several candidates both skip the whole subject. The message carries
        // the count, so two charts claiming sequence 0 give "2".
        if (radixen.Count != 1)
        {
            buffer5.Add(new Melding(MeldingSoort.CexfSubjectOvergeslagen, subject.DisplayName,
                radixen.Count.ToString(CultureInfo.InvariantCulture), subject.Id));
            return null;
        }

        CexfChart radix = radixen[0];
        // The radix must pass the same rejection rules as a derived chart. If it fails, no person
        // is produced and the reason goes to buffer5, not to a chart's own list.
        if (KaartAfwijzing(radix, subject.DisplayName, subject, groteIds) is { } radixFout)
        {
            buffer5.Add(radixFout);
            return null;
        }

        // For a horary subject the radix itself is the horary chart, and any derived charts are
        // dropped further down.
        bool losseUurhoek = subject.Kind == CexfSubjectKind.Horary;
        List<Melding> subjectAccept = [];
        MeldOnbekendeLeden(subject.OnbekendeLeden, subject.DisplayName, subject.Id, subjectAccept);
        MeldGenegeerdeLeden(subject.GenegeerdeLeden, subject.DisplayName, subject.Id, subjectAccept);
        // Kinds other than person and horary are still imported as a person; they only raise a
        // counter.
        if (subject.Kind is not null and not CexfSubjectKind.Person && !losseUurhoek)
        {
            context.SubjectSoortGenegeerdAantal++;
        }

        // A sex value is never stored. On a non-person kind (horary included) it gives a message;
        // on a person, or when no kind is given, it is only counted.
        if (subject.Sex is not null)
        {
            if (subject.Kind is not null and not CexfSubjectKind.Person)
            {
                subjectAccept.Add(new Melding(MeldingSoort.CexfGeslachtOpNietPersoon, subject.DisplayName, null, subject.Id));
            }
            else
            {
                context.GeslachtGenegeerdAantal++;
            }
        }

        // De radix: de persoon zelf.
        var radixUitvoer = new KaartUitvoer(0, isRadix: true);
        // Reference messages attached to the parsed radix during reading are carried over to its
        // output.
        radixUitvoer.Verwijzingen.AddRange(radix.ReferentieMeldingen ?? []);
        MeldKaartLeden(radix, subject.DisplayName, subject, radixUitvoer.Accept, context);
        // The chart kind Uurhoek is passed only for a horary subject; for every other subject the
        // kind is left null.
        KaartDetails? radixDetails = BouwKaartDetails(radix, losseUurhoek ? BronHoroscoopSoort.Uurhoek : null, radix.Label,
            subject, radixUitvoer.Accept, radixUitvoer.Noten, context);
        (string voornaam, string achternaam) = NaarNaamdelen(subject);
        CexfTime? tijd = radix.Time;
        // The UTC offset is set only when its text parses; otherwise it is null. TijdOnbekend
        // falls back to false when the radix has no time at all.
        var persoon = new BronPersoon(
            subject.Id,
            voornaam,
            subject.NamePrefix ?? string.Empty,
            achternaam,
            subject.FolderId,
            LokaalMoment(tijd),
            tijd?.UtcOffset is { } offsetTekst && CexfTijdHelper.ProbeerOffset(offsetTekst, out TimeSpan offset) ? offset : null,
            radix.Location?.Latitude,
            radix.Location?.Longitude,
            radix.Location?.PlaceName ?? string.Empty,
            radix.Location?.Country ?? string.Empty,
            subject.Notes,
            tijd?.Unknown ?? false,
            radixDetails,
            losseUurhoek);

        // The radix output always sits at index 0 of kaarten, ahead of the derived charts.
        List<KaartUitvoer> kaarten = [radixUitvoer];
        List<int> dubbel = [];
        // Seeded with 0 so that the radix's sequence is already taken when derived sequences are
        // checked.
        HashSet<int> gezien = [0];
        // Every chart except the chosen radix, kept in file order.
        List<CexfChart> afgeleiden = [.. charts.Where(c => c != radix)];
        if (losseUurhoek)
        {
            if (afgeleiden.Count > 0)
            {
                subjectAccept.Add(new Melding(MeldingSoort.CexfLosseUurhoekAfgeleideOvergeslagen, subject.DisplayName,
                    afgeleiden.Count.ToString(CultureInfo.InvariantCulture), subject.Id));
            }

            // After the count has been reported, the derived charts are discarded, so a horary
            // subject yields only its radix.
            afgeleiden.Clear();
        }

        for (int i = 0; i < afgeleiden.Count; i++)
        {
            CexfChart kaart = afgeleiden[i];
            string naam = KaartNaam(kaart);
            // Index i + 1 keeps 0 for the radix. The output is added before any check, so skipped
            // charts keep their slot and their messages.
            var uitvoer = new KaartUitvoer(i + 1);
            kaarten.Add(uitvoer);
            uitvoer.Verwijzingen.AddRange(kaart.ReferentieMeldingen ?? []);

            // Charts without a sequence skip the duplicate check. A duplicate is reported in
            // buffer4 with the sequence as written in the file and is not built.
            if (!kaart.VolgnummerOntbreekt && !gezien.Add(kaart.Sequence))
            {
                dubbel.Add(kaart.Sequence);
                buffer4.Add(new Melding(MeldingSoort.CexfSequenceDubbel, subject.DisplayName,
                    VolgnummerUitBestand(groteIds, subject.Id, kaart.Sequence), subject.Id));
                continue;
            }

            // A rejected derived chart keeps its reason in its own Accept list; only a failing
            // radix drops the whole subject.
            if (KaartAfwijzing(kaart, naam, subject, groteIds) is { } fout)
            {
                uitvoer.Accept.Add(fout);
                continue;
            }

            BronHoroscoop? horoscoop = BouwHoroscoop(kaart, naam, subject, uitvoer, context);
            // A null result means BouwHoroscoop has already added the reason to the chart's
            // messages.
            if (horoscoop is null)
            {
                continue;
            }

            uitvoer.Horoscoop = horoscoop;
            // For synastry, composite and combine, every reference is kept as a parent.
            bool metOuders = horoscoop.Soort is BronHoroscoopSoort.Synastrie or BronHoroscoopSoort.Composiet
                or BronHoroscoopSoort.Combine;
            IReadOnlyList<CexfChartReference> verwijzingen = kaart.Parents ?? [];
            if (metOuders)
            {
                uitvoer.Parents = verwijzingen;
            }
            else
            {
                // For other kinds, references whose role is source, or empty but present, become
                // sources and all others become parents. The two filters are exact opposites, so
                // each reference lands in exactly one list.
                uitvoer.Bronnen = [.. verwijzingen.Where(v => v.Role == CexfChartReferenceRoles.Source || IsLeegMaarAanwezig(v.Role))];
                uitvoer.Parents = [.. verwijzingen.Where(v => !(v.Role == CexfChartReferenceRoles.Source || IsLeegMaarAanwezig(v.Role)))];
            }
        }

        // dubbel hands the caller the duplicate sequence numbers found in this subject.
        return new SubjectResultaat(persoon, kaarten, subjectAccept, dubbel);
    }

    /// <summary>
    /// De melding waarom de kaart niet gelezen kan worden (afwijzing van de voorbewerking, te groot volgnummer,
    /// jaar vóór 1, inconsistente tijd, onbekende modifier-extensie), of <see langword="null"/>.
    /// </summary>
    private static Melding? KaartAfwijzing(CexfChart kaart, string naam, CexfSubject subject, CexfGroteIds groteIds)
    {
        // The checks run in a fixed order and the first one that matches is the only reason
        // reported; a rejection from preprocessing hides all later ones.
        if (kaart.Afwijzing is { } afwijzing)
        {
            return new Melding(afwijzing.Soort, naam, afwijzing.Detail, subject.Id);
        }

        // Volgnummers maps (subject id, stored sequence) to the original long value of a sequence
        // too large to read. Comparing with true also covers a null dictionary.
        if (groteIds.Volgnummers?.TryGetValue((subject.Id, kaart.Sequence), out long groot) == true)
        {
            return new Melding(MeldingSoort.CexfVolgnummerBuitenBereik, naam, groot.ToString(CultureInfo.InvariantCulture), subject.Id);
        }

        // An out-of-range year is reported only when there is no time rejection; if both are
        // present, the time rejection below is the one given.
        if (kaart.JaarBuitenBereik is not null && kaart.TijdAfwijzing is null)
        {
            return new Melding(MeldingSoort.CexfJaarBuitenBereik, naam, kaart.JaarBuitenBereik, subject.Id);
        }

        if (kaart.TijdAfwijzing is { } tijdAfwijzing)
        {
            return new Melding(tijdAfwijzing.Soort, naam, tijdAfwijzing.Detail, subject.Id);
        }

        if (kaart.Time is { } tijd && !CexfTijdHelper.IsConsistent(tijd))
        {
            // The detail "utc" marks a time whose parts do not agree according to
            // CexfTijdHelper.IsConsistent.
            return new Melding(MeldingSoort.CexfTijdInconsistent, naam, "utc", subject.Id);
        }

        // The last check covers modifier-extension keys that are not known; the message lists
        // those keys.
        return OnbekendeModifierExtensieSleutels(kaart) is { } sleutels
            ? new Melding(MeldingSoort.CexfModifierExtensieOnbekend, naam, sleutels, subject.Id)
            : null;
    }

    /// <summary>Bouwt de horoscoop van een afgeleide kaart, of geeft <see langword="null"/> met een melding.</summary>
    private static BronHoroscoop? BouwHoroscoop(CexfChart kaart, string naam, CexfSubject subject, KaartUitvoer uitvoer,
        Leescontext context)
    {
        // A null kind means the type key has no Alrevex counterpart.
        BronHoroscoopSoort? soort = CexfChartType.SoortVoor(kaart.Type);
        TransitVervanger? vervanger = null;
        if (soort is null)
        {
            // Een geldige sleutel zonder Alrevex-tegenhanger, met een eigen moment en plaats: als transit.
            if (kaart.Type is null || !CexfChartType.Alle.Contains(kaart.Type) || kaart.Time is null || kaart.Location is null)
            {
                uitvoer.Accept.Add(new Melding(MeldingSoort.CexfKaartsoortOvergeslagen, naam, kaart.Type ?? "?", subject.Id));
                return null;
            }

            vervanger = new TransitVervanger(BronHoroscoopSoort.Transit, kaart.Type, kaart, naam);
            soort = vervanger.Soort;
        }

        // Missing parameters count as an empty dictionary, so the harmonic, ingress and direction
        // checks report them as missing.
        IReadOnlyDictionary<string, string> parameters = kaart.Parameters ?? new Dictionary<string, string>();
        int? harmonische = null;
        int? seizoenspunt = null;
        if (vervanger is null && !ToetsBepalendeParameters(kaart, soort.Value, parameters, naam, subject, uitvoer.Accept,
                ref harmonische, ref seizoenspunt))
        {
            return null;
        }

        // An unknown-time flag on a derived chart is reported but not kept; the chart is still
        // built.
        if (kaart.Time?.Unknown == true)
        {
            uitvoer.Accept.Add(new Melding(MeldingSoort.CexfTijdOnbekendGenegeerd, naam, null, subject.Id));
        }

        MeldKaartLeden(kaart, naam, subject, uitvoer.Accept, context);
        DateTime? lokaal = LokaalMoment(kaart.Time);
        KaartDetails? details = BouwKaartDetails(kaart, soort, null, subject, uitvoer.Accept, uitvoer.Noten, context);
        if (vervanger is not null)
        {
            // Wat Alrevex bij de vervangen kaart niet zo rekent, staat in de aanvulling van de transitmelding.
            Melding? eigen = uitvoer.Accept.Find(m => m.Soort == MeldingSoort.CexfEigenRekenwijzeGebruikt);
            if (eigen is not null)
            {
                uitvoer.Accept.Remove(eigen);
            }

            uitvoer.Accept.Add(new Melding(MeldingSoort.CexfKaartAlsTransit, naam, vervanger.Aanduiding, subject.Id, eigen?.Detail));
        }

        // The year is filled only for solar, lunar and ingress charts, taken from the local
        // moment; it is null when that moment is missing.
        return new BronHoroscoop(
            subject.Id,
            kaart.Sequence,
            kaart.Label ?? naam,
            soort.Value,
            lokaal,
            soort is BronHoroscoopSoort.Solaar or BronHoroscoopSoort.Lunaar or BronHoroscoopSoort.Ingres ? lokaal?.Year : null,
            seizoenspunt,
            harmonische,
            kaart.Location?.Latitude,
            kaart.Location?.Longitude,
            kaart.Location?.PlaceName,
            kaart.Location?.Country,
            kaart.Time?.Utc,
            details);
    }

    /// <summary>Toetst de parameters die de kaartsoort bepalen; <see langword="false"/> met een melding als de kaart valt.</summary>
    private static bool ToetsBepalendeParameters(CexfChart kaart, BronHoroscoopSoort soort,
        IReadOnlyDictionary<string, string> parameters, string naam, CexfSubject subject, List<Melding> meldingen,
        ref int? harmonische, ref int? seizoenspunt)
    {
        // A local helper that records the message and returns false, so each failing branch is a
        // single return.
        bool Fout(MeldingSoort melding, string? detail)
        {
            meldingen.Add(new Melding(melding, naam, detail, subject.Id));
            return false;
        }

        switch (soort)
        {
            case BronHoroscoopSoort.Harmonisch:
                if (!parameters.TryGetValue("number", out string? nummer))
                {
                    return Fout(MeldingSoort.CexfParameterOntbreekt, "number");
                }

                // The number must parse as an integer of at least 1; "0" or "-3" is reported as an
                // invalid parameters.number.
                if (!ProbeerGeheelTekst(nummer, out int getal) || getal < 1)
                {
                    return Fout(MeldingSoort.CexfWaardeOngeldig, "parameters.number");
                }

                harmonische = getal;
                return true;
            case BronHoroscoopSoort.Ingres:
                if (!parameters.TryGetValue("point", out string? punt))
                {
                    return Fout(MeldingSoort.CexfParameterOntbreekt, "point");
                }

                // The point must map to a season point. It is stored as the enum's integer value.
                if (SleutelNaarSeizoenspunt(punt) is not { } seizoen)
                {
                    return Fout(MeldingSoort.CexfPuntOnbekend, punt);
                }

                seizoenspunt = (int)seizoen;
                return true;
            case BronHoroscoopSoort.PrimaireDirecties or BronHoroscoopSoort.SecundaireDirecties
                or BronHoroscoopSoort.ZonneboogDirecties or BronHoroscoopSoort.TertiaireDirecties
                or BronHoroscoopSoort.MinEenDirectie:
                if (!parameters.TryGetValue("age", out string? leeftijd))
                {
                    return Fout(MeldingSoort.CexfParameterOntbreekt, "age");
                }

                // The age must be a finite, non-negative number in invariant format, so "NaN",
                // "-1" or "12,5" fall here.
                if (!double.TryParse(leeftijd, NumberStyles.Float, CultureInfo.InvariantCulture, out double jaren)
                    || !double.IsFinite(jaren) || jaren < 0)
                {
                    return Fout(MeldingSoort.CexfLeeftijdOngeldig, leeftijd);
                }

                // This counts the digits after the first '.', so "12.5" has 1. A fractional age
                // with fewer than MinimaalAantalLeeftijdDecimalen digits is rejected as too
                // coarse, while a whole value such as "12" or "12.0" passes.
                int puntIndex = leeftijd.IndexOf('.');
                int decimalen = puntIndex < 0 ? 0 : leeftijd[(puntIndex + 1)..].TakeWhile(char.IsAsciiDigit).Count();
                if (jaren != Math.Truncate(jaren) && decimalen < MinimaalAantalLeeftijdDecimalen)
                {
                    return Fout(MeldingSoort.CexfLeeftijdTeGrof, leeftijd);
                }

                // The direction must be present and in the register. If it is missing, the detail
                // is null.
                if (!parameters.TryGetValue("direction", out string? richting) || !CexfDirecties.Alle.Contains(richting))
                {
                    return Fout(MeldingSoort.CexfRichtingOngeldig, richting);
                }

                return true;
            default:
                // Other kinds have no parameters that define them.
                return true;
        }
    }

    /// <summary>De meldingen en tellers over de leden van een kaart die Alrevex niet bewaart.</summary>
    private static void MeldKaartLeden(CexfChart kaart, string naam, CexfSubject subject, List<Melding> meldingen, Leescontext context)
    {
        MeldOnbekendeLeden(kaart.OnbekendeLeden, naam, subject.Id, meldingen);
        MeldGenegeerdeLeden(kaart.GenegeerdeLeden, naam, subject.Id, meldingen);
        // The chart source and the DST offset are never stored; each presence raises a counter by
        // one.
        if (kaart.Source is not null)
        {
            context.BronNietBewaardAantal++;
        }

        if (kaart.Time?.DstOffset is not null)
        {
            context.DstNietBewaardAantal++;
        }

        // A zone or LMT standard, or none at all, passes silently. LAT is counted as not kept, and
        // any other value is reported with its text.
        switch (kaart.Time?.Standard)
        {
            case null or CexfTijdStandaarden.Zone or CexfTijdStandaarden.Lmt:
                break;
            case CexfTijdStandaarden.Lat:
                context.TijdStandaardNietBewaardAantal++;
                break;
            default:
                meldingen.Add(new Melding(MeldingSoort.CexfTijdStandaardOnbekend, naam, kaart.Time.Standard, subject.Id));
                break;
        }

        // A registered house system is counted as ignored; an unregistered one gets its own
        // message.
        if (kaart.HouseSystem is not null)
        {
            if (CexfHouseSystemen.Geregistreerd.Contains(kaart.HouseSystem))
            {
                context.HuizenSysteemGenegeerdAantal++;
            }
            else
            {
                meldingen.Add(new Melding(MeldingSoort.CexfHuizenSysteemOnbekend, naam, kaart.HouseSystem, subject.Id));
            }
        }

        // Zodiac system and ayanamsa are reported only when the translation does not recognize
        // them.
        if (kaart.ZodiacSystem is not null && CexfAstronomieVertaling.SysteemVoor(kaart.ZodiacSystem) is null)
        {
            meldingen.Add(new Melding(MeldingSoort.CexfZodiacSysteemOnbekend, naam, kaart.ZodiacSystem, subject.Id));
        }

        if (kaart.Ayanamsa is not null && CexfAstronomieVertaling.AyanamsaVoor(kaart.Ayanamsa) is null)
        {
            meldingen.Add(new Melding(MeldingSoort.CexfAyanamsaOnbekend, naam, kaart.Ayanamsa, subject.Id));
        }

        // Any extension other than the ruler overrides, or any parameter key outside
        // BekendeParameterSleutels, raises the counter once per chart, however many keys there
        // are.
        bool sleutelsWeg = kaart.Extensions?.Keys.Any(k => k != CexfExtensionKeys.AlrevexRulerOverrides) == true
                           || kaart.Parameters?.Keys.Any(k => !BekendeParameterSleutels.Contains(k)) == true;
        if (sleutelsWeg)
        {
            context.SleutelsNietBewaardAantal++;
        }
    }

    /// <summary>De lokale tijd van de kaart, of <see langword="null"/>.</summary>
    private static DateTime? LokaalMoment(CexfTime? tijd) =>
        tijd?.LocalTime is { } tekst && CexfTijdHelper.ProbeerLokaleTijd(tekst, out DateTime lokaal) ? lokaal : null;

    /// <summary>Eén <see cref="MeldingSoort.CexfLidOnbekend"/> per onbekend lid.</summary>
    private static void MeldOnbekendeLeden(IReadOnlyList<string>? leden, string? onderwerp, int? persoonId, List<Melding> doel)
    {
        // A null list adds nothing.
        foreach (string lid in leden ?? [])
        {
            doel.Add(new Melding(MeldingSoort.CexfLidOnbekend, onderwerp, lid, persoonId));
        }
    }

    /// <summary>Eén <see cref="MeldingSoort.CexfInformatiefLidGenegeerd"/> per genegeerd lid.</summary>
    private static void MeldGenegeerdeLeden(IReadOnlyList<string>? leden, string? onderwerp, int? persoonId, List<Melding> doel)
    {
        // A null list adds nothing.
        foreach (string lid in leden ?? [])
        {
            doel.Add(new Melding(MeldingSoort.CexfInformatiefLidGenegeerd, onderwerp, lid, persoonId));
        }
    }

    /// <summary>De naam van een kaart in meldingen: het label, anders het type.</summary>
    private static string KaartNaam(CexfChart kaart) => kaart.Label ?? kaart.Type ?? "?";

    /// <summary>Of de getal-tekst meer cijfers heeft dan een <see cref="double"/> bewaart.</summary>
    private static bool HeeftPrecisieVerlies(string tekst) =>
        double.TryParse(tekst, NumberStyles.Float, CultureInfo.InvariantCulture, out double waarde)
        && decimal.TryParse(tekst, NumberStyles.Float, CultureInfo.InvariantCulture, out decimal exact)
        && decimal.TryParse(waarde.ToString("R", CultureInfo.InvariantCulture), NumberStyles.Float,
            CultureInfo.InvariantCulture, out decimal bewaard)
        && exact != bewaard;

    /// <summary>
    /// De rekenparameters van het kaarttype die ontbreken of een waarde buiten hun register hebben;
    /// <see langword="null"/> als het type er geen kent.
    /// </summary>
    private static List<string>? NietVastgelegdeRekenparameters(CexfChart kaart)
    {
        // Without a type the result is null, which is different from an empty list meaning that
        // nothing is missing.
        if (kaart.Type is null)
        {
            return null;
        }

        // The chart state wraps the parameters and is passed by ref to OpSleutel, which supplies
        // the value for each key.
        Kaartstaat staat = new() { Parameters = kaart.Parameters };
        List<string> uit = [];
        foreach (CexfRekenparameters.Parameter parameter in CexfRekenparameters.VoorType(kaart.Type))
        {
            bool telt = CexfRekenparameters.Gebruikt(kaart.Type, kaart.Parameters, parameter.Sleutel);
            string? waarde = OpSleutel(parameter.Sleutel, telt, ref staat);
            // A parameter is listed only when it is in use for this type and combination and is
            // either missing or outside its register.
            if (telt && (waarde is null || !parameter.Register.Contains(waarde)))
            {
                uit.Add(parameter.Sleutel);
            }
        }

        return uit;
    }

    /// <summary>
    /// Meldt de vastgelegde rekenparameters die Alrevex niet per kaart bewaart of niet zo rekent
    /// (<see cref="AlrevexRekenwijze.Ondersteunt"/> tegen de eigen instellingen).
    /// </summary>
    private static void MeldEigenRekenwijze(CexfChart kaart, string naam, CexfSubject subject, List<Melding> meldingen,
        Leescontext context)
    {
        // Nothing is reported for a chart without a type or without parameters.
        if (kaart.Type is null || kaart.Parameters is not { Count: > 0 } parameters)
        {
            return;
        }

        // Composite and group-composite charts are compared with the composite house setting; all
        // other charts with the current house system.
        string? huizen = kaart.Type is CexfChartType.Composite or CexfChartType.GroupComposite
            ? context.HuidigeCompositeHuizen
            : context.HuidigHuizenSysteem;
        IEnumerable<CexfRekenparameters.Parameter> kolommen = CexfRekenparameters.VoorType(kaart.Type);
        // The anchor parameter is checked only when GebruiktAnker says the type and parameters use
        // it.
        if (CexfRekenparameters.GebruiktAnker(kaart.Type, parameters))
        {
            kolommen = kolommen.Append(CexfRekenparameters.Anker);
        }

        List<string> eigen = [];
        foreach (CexfRekenparameters.Parameter parameter in kolommen)
        {
            // A value is listed only if it is present, registered, in use, and not supported under
            // the current settings; unregistered values are not reported here.
            if (parameters.TryGetValue(parameter.Sleutel, out string? waarde)
                && parameter.Register.Contains(waarde)
                && CexfRekenparameters.Gebruikt(kaart.Type, parameters, parameter.Sleutel)
                && !AlrevexRekenwijze.Ondersteunt(parameter.Sleutel, waarde, huizen, kaart.Type,
                    context.HuidigeZonneboogHuizen, context.HuidigeGedirigeerdMc))
            {
                eigen.Add($"{parameter.Sleutel}: {waarde}");
            }
        }

        if (eigen.Count > 0)
        {
            // One message per chart, for example "method: x, aspects: y" joined with a comma.
            meldingen.Add(new Melding(MeldingSoort.CexfEigenRekenwijzeGebruikt, naam, string.Join(", ", eigen), subject.Id));
        }
    }

    /// <summary>
    /// Meldt knoop- en Zwarte Maan-varianten buiten het register, en telt de kaarten waarvan de variant van de
    /// eigen instelling afwijkt.
    /// </summary>
    private static void MeldKnoopVarianten(CexfChart kaart, string naam, CexfSubject subject, List<Melding> meldingen,
        Leescontext context)
    {
        // The breakdown collects unknown variants and a deviation flag through both ToetsVariant
        // calls.
        Kaartontleding ontleding = new();
        ToetsVariant("lunarNode", kaart.LunarNode, CexfKnoopVarianten.Geregistreerd, context.HuidigeKnopen?.LunarNode, ref ontleding);
        ToetsVariant("blackMoon", kaart.BlackMoon, CexfZwarteMaanVarianten.Geregistreerd, context.HuidigeKnopen?.BlackMoon, ref ontleding);
        foreach (string onbekend in ontleding.Onbekend)
        {
            meldingen.Add(new Melding(MeldingSoort.CexfKnoopVariantOnbekend, naam, onbekend, subject.Id));
        }

        // The counter rises once per chart, even when both the node and the Black Moon variant
        // differ.
        if (ontleding.WijktAf)
        {
            context.KnoopVariantGenegeerdAantal++;
        }
    }
}
