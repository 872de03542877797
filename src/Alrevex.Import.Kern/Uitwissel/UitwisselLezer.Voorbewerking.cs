/*
 * Prepares one subject's JSON before it is read into a record and repairs folder parents
 * afterwards. VoorbewerkSubject edits the mutable JsonObject knoop but checks required chart
 * fields against the read-only JsonElement subject. It normalises integer members, rejects charts
 * with missing or malformed time fields and gives them placeholder values, and removes incomplete
 * parent references. It also collects unknown and ignored members per chart and note. When
 * anything changed, it re-parses knoop and returns a function that attaches the collected data to
 * the read record by chart position. HerstelMapOuders clears parents that do not exist and cuts
 * one link per folder cycle.
 */
using System.Data;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using Alrevex.Import.Bron;
using Alrevex.Import.Meldingen;

namespace Alrevex.Import.Uitwissel;

/// <summary>
/// Leest een Alrevex-uitwisselbestand in het CEXF-formaat.
/// </summary>
public sealed partial class UitwisselLezer : IImportBron
{
    /// <summary>
    /// Bewerkt het subject voor, vóór het gelezen wordt. Leden met gehele getallen worden genormaliseerd. Kaarten met
    /// ontbrekende of ongeldige tijdvelden krijgen een afwijzing en tijdelijke waarden. Onvolledige verwijzingen naar
    /// ouders worden verwijderd. Onbekende en genegeerde leden worden per kaart bewaard.
    /// Geeft het (zo nodig aangepaste) subject terug, samen met de nabewerking voor het gelezen record.
    /// </summary>
    private static (JsonElement Subject, Func<CexfSubject, CexfSubject>? Nabewerking) VoorbewerkSubject(
        JsonElement subject, JsonObject knoop, string plek, List<Melding> meldingen, bool bekendeVersie, CexfSanering? sanering)
    {
        // The results of both calls are OR-ed into gewijzigd, which later decides whether knoop
        // must be re-parsed into a new element.
        bool gewijzigd = NormaliseerGeheel(knoop, "id");
        gewijzigd |= NormaliseerGeheel(knoop, "folderId");
        // Without a charts array there is no per-chart work, so the original element is kept
        // unless id or folderId normalisation changed knoop.
        if (!subject.TryGetProperty("charts", out JsonElement kaartenRauw) || kaartenRauw.ValueKind != JsonValueKind.Array)
        {
            if (!gewijzigd)
            {
                return (subject, null);
            }

            // Clone is required because the using declaration disposes the document at the end of
            // this scope, and a RootElement that is not cloned would become unusable.
            using var genormaliseerd = JsonDocument.Parse(knoop.ToJsonString());
            return (genormaliseerd.RootElement.Clone(), null);
        }

        // Keyed by position in the charts array. Non-object entries get no entry, so the
        // post-processing passes the record's chart at that position through unchanged.
        var voorbewerkingen = new Dictionary<int, KaartVoorbewerking>();
        List<string>? subjectLeden = null;
        // Unknown members are collected only for a known file version, at subject, chart, note and
        // parent level alike.
        if (bekendeVersie)
        {
            var subjectOnbekend = OnbekendeLedenVan(knoop, BekendeSubjectLeden).ToList();
            if (subjectOnbekend.Count > 0)
            {
                subjectLeden = subjectOnbekend;
            }
        }

        // Relies on knoop holding the same charts array that was just found in subject.
        var kaartKnopen = knoop["charts"]!.AsArray();
        for (int index = 0; index < kaartKnopen.Count; index++)
        {
            if (kaartKnopen[index] is not JsonObject kaart)
            {
                continue;
            }

            var vb = new KaartVoorbewerking();
            voorbewerkingen[index] = vb;
            // Ignored members come from the sanering lists by chart index; a missing or empty list
            // leaves Genegeerd null.
            if (sanering is not null && index < sanering.Kaarten.Count && sanering.Kaarten[index].Count > 0)
            {
                vb.Genegeerd = sanering.Kaarten[index];
            }
            gewijzigd |= NormaliseerGeheel(kaart, "sequence");
            gewijzigd |= NormaliseerGeheel(kaart["time"] as JsonObject, "dstOffset");
            if (kaart["parents"] is JsonArray parentsKnoop)
            {
                foreach (var ouderknoop in parentsKnoop.OfType<JsonObject>())
                {
                    gewijzigd |= NormaliseerGeheel(ouderknoop, "subject");
                    gewijzigd |= NormaliseerGeheel(ouderknoop, "sequence");
                }
            }

            // The check reads the original element kaartenRauw[index], not the node edited above,
            // so it sees the chart as it stood in the input.
            string? ontbrekend = OntbrekendKaartVeld(kaartenRauw[index]);
            if (ontbrekend is not null)
            {
                // De kaart wordt afgewezen. Ontbrekende onderdelen krijgen tijdelijke waarden, zodat de kaart toch gelezen
                // kan worden; een ontbrekend volgnummer krijgt een herkenbare plaatsvervanger.
                vb.Afwijzing = new CexfKaartAfwijzing(MeldingSoort.CexfRecordOnleesbaar, $"‘{ontbrekend}’ ontbreekt");
                // int.MinValue serves as a recognisable placeholder, and VolgnummerOntbreekt marks
                // that the number is not real.
                if (ontbrekend == "sequence")
                {
                    kaart["sequence"] = int.MinValue;
                    vb.VolgnummerOntbreekt = true;
                    gewijzigd = true;
                }

                // Only a string utc is replaced; a utc of another JSON type is left as it is.
                if (kaart["time"] is JsonObject tijdKnoop && tijdKnoop["utc"] is JsonValue utcKnoop
                    && utcKnoop.GetValueKind() == JsonValueKind.String)
                {
                    tijdKnoop["utc"] = "2000-01-01T00:00:00Z";
                    gewijzigd = true;
                }

                // The rejection is kept in vb, but time checks, parent repair and unknown-member
                // collection are skipped for this chart.
                continue;
            }

            if (kaart["time"] is JsonObject tijdObject)
            {
                // Missing fields and fields that are not strings are skipped, so they cause no
                // rejection here.
                foreach (string veld in new[] { "utc", "localTime", "utcOffset" })
                {
                    if (tijdObject[veld] is not JsonValue tijdVeld || !tijdVeld.TryGetValue<string>(out string? tijdTekst))
                    {
                        continue;
                    }

                    if (veld == "utcOffset")
                    {
                        // The offset is only matched against its pattern; no year is read from it.
                        if (!CexfTijdHelper.VolgtOffsetPatroon(tijdTekst))
                        {
                            vb.Afwijzing = new CexfKaartAfwijzing(MeldingSoort.CexfWaardeOngeldig, $"time.{veld}");
                        }
                        // Stops checking the remaining fields once the offset is rejected.
                        if (vb.Afwijzing is not null)
                        {
                            break;
                        }
                        continue;
                    }

                    // Both a parsable year and the right pattern are required. Failing either
                    // rejects the chart as an invalid value and ends the field loop.
                    int? jaar = ProbeerJaar(tijdTekst);
                    bool goedePatroon = veld == "utc"
                        ? CexfTijdHelper.VolgtUtcPatroon(tijdTekst)
                        : CexfTijdHelper.VolgtLokaleTijdPatroon(tijdTekst);
                    if (jaar is null || !goedePatroon)
                    {
                        vb.Afwijzing = new CexfKaartAfwijzing(MeldingSoort.CexfWaardeOngeldig, $"time.{veld}");
                        break;
                    }

                    // A year below 1 is recorded, not rejected. Only the first such year is kept,
                    // so if utc and localTime both give year 0, JaarBuitenBereik is "0" from utc.
                    // Such a year skips the calendar check.
                    if (jaar < 1)
                    {
                        if (vb.JaarBuitenBereik is null)
                        {
                            vb.JaarBuitenBereik = jaar.Value.ToString(CultureInfo.InvariantCulture);
                        }
                    }
                    else if (veld == "utc" && !CexfTijdHelper.IsGeldigeKalenderTijd(tijdTekst))
                    {
                        // A utc that fails the calendar check is recorded as TijdAfwijzing rather
                        // than Afwijzing, and the loop goes on to the other fields.
                        vb.TijdAfwijzing = new CexfKaartAfwijzing(MeldingSoort.CexfTijdInconsistent, "utc");
                    }
                }

                // Ligt het jaar buiten het bereik, dan moeten de drie tijdvelden onderling kloppen; anders is de tijd
                // inconsistent.
                if (vb.Afwijzing is null && vb.TijdAfwijzing is null && vb.JaarBuitenBereik is not null
                    && tijdObject["utc"] is JsonValue wereldKnoop && wereldKnoop.TryGetValue<string>(out string? wereldtijd)
                    && tijdObject["localTime"] is JsonValue lokaalKnoop && lokaalKnoop.TryGetValue<string>(out string? lokaleTijd)
                    && tijdObject["utcOffset"] is JsonValue offsetKnoop && offsetKnoop.TryGetValue<string>(out string? offset)
                    && !CexfTijdHelper.IsJuisteTijdBuitenBereik(wereldtijd, lokaleTijd, offset))
                {
                    // This check runs only when all three fields are strings; if one is missing,
                    // no inconsistency is recorded for the out-of-range year.
                    vb.TijdAfwijzing = new CexfKaartAfwijzing(MeldingSoort.CexfTijdInconsistent, "utc");
                }

                // Bij een afwijzing of een jaar buiten het bereik krijgt de UTC-tijd een tijdelijke waarde.
                if ((vb.Afwijzing is not null || vb.TijdAfwijzing is not null || vb.JaarBuitenBereik is not null)
                    && tijdObject["utc"] is JsonValue utcKnoop && utcKnoop.GetValueKind() == JsonValueKind.String)
                {
                    tijdObject["utc"] = "2000-01-01T00:00:00Z";
                    gewijzigd = true;
                }
            }

            // Onvolledige verwijzingen naar ouders worden verwijderd en met een melding vastgelegd.
            if (kaart["parents"] is JsonArray parentsVoorHerstel)
            {
                // The loop runs backwards, so RemoveAt(p) does not shift entries that have not
                // been visited yet. Inserting at 0 keeps the messages in forward order: bad
                // parents at 2 and then 0 give [message 0, message 2].
                for (int p = parentsVoorHerstel.Count - 1; p >= 0; p--)
                {
                    if (parentsVoorHerstel[p] is not JsonObject ouderknoop)
                    {
                        continue;
                    }

                    gewijzigd |= NormaliseerGeheel(ouderknoop, "subject");
                    gewijzigd |= NormaliseerGeheel(ouderknoop, "sequence");
                    // A parent with a member of the wrong type is not removed here.
                    if (HeeftLidVanVerkeerdType(ouderknoop))
                    {
                        continue;
                    }

                    string? gebrek = null;
                    foreach (string sleutel in new[] { "subject", "sequence", "role" })
                    {
                        if (!ouderknoop.ContainsKey(sleutel))
                        {
                            gebrek = $"‘{sleutel}’ ontbreekt";
                            break;
                        }
                    }
                    // The negative check runs only when all three keys are present and sequence
                    // reads as a long; a value of -1, for example, removes the reference.
                    if (gebrek is null && ouderknoop["sequence"] is JsonValue volgnummerKnoop
                        && volgnummerKnoop.TryGetValue<long>(out long volgnummerWaarde) && volgnummerWaarde < 0)
                    {
                        gebrek = "sequence onder 0";
                    }

                    if (gebrek is not null)
                    {
                        vb.RefMeldingen.Insert(0, new Melding(MeldingSoort.CexfVerwijzingOngeldig, $"{plek}.charts[{index}]", gebrek));
                        parentsVoorHerstel.RemoveAt(p);
                        gewijzigd = true;
                    }
                }
            }

            // Onbekende en genegeerde leden van verwijzingen, notities en de kaart zelf per kaart bewaren.
            foreach (JsonNode? parentKnoop in kaart["parents"] as JsonArray ?? new JsonArray())
            {
                // One entry per parent that is left after removal, null when nothing is unknown,
                // the version is unknown or the entry is not an object. This keeps Verwijzingen
                // aligned with the parents array.
                List<string>? verwijzingLeden = bekendeVersie && parentKnoop is JsonObject parentObject
                    ? OnbekendeLedenVan(parentObject, BekendeVerwijzingLeden).ToList()
                    : null;
                vb.Verwijzingen.Add(verwijzingLeden is { Count: > 0 } ? verwijzingLeden : null);
            }

            if (kaart["notes"] is JsonArray notitieKnopen)
            {
                // notitieIndex counts only object notes and indexes sanering.Notities, while
                // vb.Notities gets an entry for every note, including a (null, null) pair for
                // non-objects.
                int notitieIndex = 0;
                foreach (JsonNode? notitieKnoop in notitieKnopen)
                {
                    if (notitieKnoop is not JsonObject notitieObject)
                    {
                        vb.Notities.Add((null, null));
                        continue;
                    }

                    var onbekend = bekendeVersie ? OnbekendeLedenVan(notitieObject, BekendeNotitieLeden).ToList() : [];
                    List<string>? genegeerd = sanering is not null && index < sanering.Notities.Count
                        && notitieIndex < sanering.Notities[index].Count && sanering.Notities[index][notitieIndex].Count > 0
                        ? sanering.Notities[index][notitieIndex]
                        : null;
                    vb.Notities.Add((onbekend.Count > 0 ? onbekend : null, genegeerd));
                    notitieIndex++;
                }
            }

            if (bekendeVersie)
            {
                // Members of the chart and of its time, location, source and customAyanamsa
                // objects are gathered into one list, each nested name carrying its prefix.
                var onbekendeLeden = OnbekendeLedenVan(kaart, BekendeKaartLeden).ToList();
                if (kaart["time"] is JsonObject tijdLeden)
                {
                    onbekendeLeden.AddRange(OnbekendeLedenVan(tijdLeden, BekendeTijdLeden, "time."));
                }
                if (kaart["location"] is JsonObject plaatsObject)
                {
                    onbekendeLeden.AddRange(OnbekendeLedenVan(plaatsObject, BekendePlaatsLeden, "location."));
                }
                if (kaart["source"] is JsonObject bronObject)
                {
                    onbekendeLeden.AddRange(OnbekendeLedenVan(bronObject, BekendeBronLeden, "source."));
                }
                if (kaart["customAyanamsa"] is JsonObject eigenObject)
                {
                    onbekendeLeden.AddRange(OnbekendeLedenVan(eigenObject, BekendeEigenAyanamsaLeden, "customAyanamsa."));
                }
                if (onbekendeLeden.Count > 0)
                {
                    vb.Leden = onbekendeLeden;
                }
            }
        }

        // VolgnummerOntbreekt is not tested here, but setting the sequence placeholder always sets
        // gewijzigd, so such a chart still reaches the post-processing.
        bool voorbewerkingNodig = voorbewerkingen.Values.Any(v => v.Afwijzing is not null || v.TijdAfwijzing is not null
            || v.JaarBuitenBereik is not null || v.Leden is not null || v.Genegeerd is not null
            || v.Notities.Any(n => n.Onbekend is not null || n.Genegeerd is not null)
            || v.Verwijzingen.Any(w => w is not null));
        // Subject-level ignored members come from sanering.Eigen and are used only when that list
        // is non-empty.
        List<string>? subjectGenegeerd = sanering?.Eigen is { Count: > 0 } eigen ? eigen : null;
        // Nothing was collected or changed, so the original element is returned without
        // post-processing.
        if (!voorbewerkingNodig && !gewijzigd && subjectLeden is null && subjectGenegeerd is null)
        {
            return (subject, null);
        }

        // The returned function captures voorbewerkingen and the subject lists. It always
        // overwrites OnbekendeLeden and GenegeerdeLeden, also with null, and applies each chart's
        // preprocessing by its position i in record.Charts.
        using var bewerkt = JsonDocument.Parse(knoop.ToJsonString());
        return (bewerkt.RootElement.Clone(), record => record with
        {
            OnbekendeLeden = subjectLeden,
            GenegeerdeLeden = subjectGenegeerd,
            Charts = record.Charts.Select((kaart, i) => voorbewerkingen.TryGetValue(i, out var vb) ? PasKaartVoorbewerkingToe(kaart, vb) : kaart).ToList()
        });
    }

    /// <summary>
    /// Zet de ouder van een map op ‘geen ouder’ wanneer die ouder niet bestaat of wanneer de map een cyclus
    /// doorbreekt, met een melding per herstelde map.
    /// </summary>
    private static List<BronMap> HerstelMapOuders(List<BronMap> mappen, List<Melding> meldingen)
    {
        // ToDictionary throws on a duplicate folder Id, so Ids must be unique; the values are
        // changed below while the keys stay fixed.
        var ouderVan = mappen.ToDictionary(m => m.Id, m => m.OuderId);
        // The cycle maps are worked out on the unchanged parents before any parent is cleared.
        var teHerstellen = EersteMapPerCyclus(mappen, ouderVan);

        foreach (var m in mappen)
        {
            // A folder is skipped when it has no parent, or when its parent exists and it is not a
            // chosen cycle point. For example, a folder with parent 7 and no folder 7 is cleared,
            // with "7" in the message.
            if (ouderVan[m.Id] is not int o || (ouderVan.ContainsKey(o) && !teHerstellen.Contains(m.Id)))
            {
                continue;
            }

            ouderVan[m.Id] = null;
            meldingen.Add(new Melding(MeldingSoort.CexfMapOuderHersteld, m.Naam, o.ToString(CultureInfo.InvariantCulture)));
        }

        // Each folder is rebuilt with its possibly cleared parent, and list order is kept.
        return mappen.Select(m => m with { OuderId = ouderVan[m.Id] }).ToList();
    }

    /// <summary>
    /// Per cyclus de map die als eerste in de lijst staat; daar wordt de cyclus doorbroken.
    /// </summary>
    private static HashSet<int> EersteMapPerCyclus(List<BronMap> mappen, Dictionary<int, int?> ouderVan)
    {
        // rij maps each Id to its list position, so the earliest folder of a cycle can be chosen.
        var rij = new Dictionary<int, int>(mappen.Count);
        for (int i = 0; i < mappen.Count; i++)
        {
            rij[mappen[i].Id] = i;
        }

        // Value 1 marks an Id on the path being walked and 2 an Id already finished; an absent Id
        // is unvisited.
        var stand = new Dictionary<int, byte>(mappen.Count);
        var teHerstellen = new HashSet<int>();
        foreach (var m in mappen)
        {
            if (stand.ContainsKey(m.Id))
            {
                continue;
            }

            var pad = new List<int>();
            int? vervolgens = m.Id;
            // The parent chain is followed until it hits a null parent, an Id that is not a
            // folder, or a visited Id.
            while (vervolgens is int s && ouderVan.ContainsKey(s))
            {
                if (stand.TryGetValue(s, out byte gevonden))
                {
                    // Reaching an Id still on the current path closes a cycle from pad.IndexOf(s)
                    // to the end. For folders 1→3, 3→2 and 2→1 listed in that order, the path
                    // [1,3,2] returns to 1, and folder 1, at position 0, is chosen.
                    if (gevonden == 1)
                    {
                        int bovenste = s;
                        for (int j = pad.IndexOf(s); j < pad.Count; j++)
                        {
                            if (rij[pad[j]] < rij[bovenste])
                            {
                                bovenste = pad[j];
                            }
                        }
                        teHerstellen.Add(bovenste);
                    }
                    // A finished Id (value 2) means the rest of the chain was walked before, and
                    // any cycle there was already recorded.
                    break;
                }

                stand[s] = 1;
                pad.Add(s);
                vervolgens = ouderVan[s];
            }

            // Marking the path finished stops later start folders from walking it again.
            foreach (int klaar in pad)
            {
                stand[klaar] = 2;
            }
        }

        return teHerstellen;
    }

    /// <summary>
    /// Rangorde van een meldingsoort bij het ordenen van meldingen: een lagere rang komt eerst, de overige soorten
    /// achteraan.
    /// </summary>
    private static int RijRang(MeldingSoort soort) => soort switch
    {
        MeldingSoort.CexfKaartsoortOvergeslagen => 1,
        MeldingSoort.CexfGeslachtOpNietPersoon => 2,
        MeldingSoort.CexfRekenparameterNietVastgelegd => 5,
        MeldingSoort.CexfTijdOnbekendGenegeerd => 10,
        MeldingSoort.CexfZodiacSysteemOnbekend => 11,
        MeldingSoort.CexfAyanamsaOnbekend => 12,
        MeldingSoort.CexfHuizenSysteemOnbekend => 13,
        MeldingSoort.CexfOudersNietVanToepassing => 16,
        MeldingSoort.CexfEigenRekenwijzeGebruikt or MeldingSoort.CexfKaartAlsTransit => 17,
        MeldingSoort.CexfTijdStandaardOnbekend => 19,
        MeldingSoort.CexfKnoopVariantOnbekend => 20,
        MeldingSoort.CexfLidOnbekend => 30,
        MeldingSoort.CexfInformatiefLidGenegeerd => 31,
        _ => 40,
    };

    /// <summary>
    /// OrderBy is a stable sort, so messages with the same rank keep their original order.
    /// </summary>
    private static IEnumerable<Melding> InRijvolgorde(List<Melding> meldingen) => meldingen.OrderBy(m => RijRang(m.Soort));

    /// <summary>
    /// Het volgnummer zoals het in het bronbestand stond. Voor de melding.
    /// </summary>
    private static string VolgnummerUitBestand(CexfGroteIds? groteIds, int subject, int sequence) =>
        (groteIds?.VolgnummerOorspronkelijk is { } o && o.TryGetValue((subject, sequence), out long waarde) ? waarde : sequence)
        .ToString(CultureInfo.InvariantCulture);

    /// <summary>
    /// Het subject-id zoals het in het bronbestand stond. Voor de melding.
    /// </summary>
    private static string SubjectUitBestand(CexfGroteIds? groteIds, int subject) =>
        (groteIds?.Subjects is { } s && s.TryGetValue(subject, out long waarde) ? waarde : subject)
        .ToString(CultureInfo.InvariantCulture);
}
