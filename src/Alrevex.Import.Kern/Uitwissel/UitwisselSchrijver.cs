/*
 * Writes the source content as a CEXF JSON document to a stream and returns messages for
 * everything it had to leave out. SchrijfNaarStroom first reads the optional practice settings
 * through their delegates, dropping any that fail or fall outside their register. It then assigns
 * output ids for folders and subjects with NieuweIds and writes the header, the folders and one
 * subject per person. Each subject writes its radix as sequence 0 through SchrijfKaart and its
 * derived horoscopes through SchrijfAfgeleide, which builds time, place, parents and parameters. A
 * person or chart lacking usable birth data, a place or a representable time is skipped with a
 * message rather than written as a partial record.
 */
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using Alrevex.Import.Bron;
using Alrevex.Import.Doel;
using Alrevex.Import.Meldingen;

namespace Alrevex.Import.Uitwissel;

/// <summary>
/// Schrijft een broninhoud als uitwisselbestand (<c>.cexf</c>): de mappen met hun beveiligingsvlag, per persoon
/// een onderwerp met de geboortekaart als volgnummer 0 en de afgeleide kaarten met hun ouders en notities.
/// </summary>
/// <remarks>
/// De instellingen van deze praktijk (huizen van composiet en zonneboog, de gedirigeerde MC, de knopen) worden
/// pas bij het schrijven opgevraagd; een instelling die niet te lezen is, wordt één keer gemeld en weggelaten.
/// </remarks>
public sealed class UitwisselSchrijver
{
    /// <summary>
    /// Setting delegates, called on each export; a null delegate means the matching field is never
    /// written.
    /// </summary>
    private readonly Func<string>? _compositeHuizen;
    private readonly Func<KnoopInstelling>? _knopen;
    private readonly Func<string>? _zonneboogHuizen;
    private readonly Func<string>? _gedirigeerdMc;

    public UitwisselSchrijver(
        Func<string>? compositeHuizen,
        Func<KnoopInstelling>? knopen,
        Func<string>? zonneboogHuizen,
        Func<string>? gedirigeerdMc)
    {
        _compositeHuizen = compositeHuizen;
        _knopen = knopen;
        _zonneboogHuizen = zonneboogHuizen;
        _gedirigeerdMc = gedirigeerdMc;
    }

    public IReadOnlyList<Melding> SchrijfNaarStroom(
        IBronInhoud inhoud,
        Stream doel,
        DateTimeOffset geexporteerdOp,
        string generator,
        UitwisselDoelgroep doelgroep,
        HuizenSysteemKeuze? huizenSysteem,
        CancellationToken ct)
    {
        ArgumentNullException.ThrowIfNull(inhoud);
        ArgumentNullException.ThrowIfNull(doel);

        var meldingen = new List<Melding>();
        // Each setting is read once per export. An unreadable value, or one outside its register,
        // adds one message and becomes null, which later leaves out the matching field or
        // parameter.
        var instellingen = new Instellingen(
            Lees(_compositeHuizen, CexfComposietHuizen.Alle, MeldingSoort.ExportCompositeHuizenOnleesbaar, meldingen),
            Lees(_zonneboogHuizen, CexfZonneboogHuizen.Alle, MeldingSoort.ExportZonneboogHuizenOnleesbaar, meldingen),
            Lees(_gedirigeerdMc, CexfGedirigeerdMc.Alle, MeldingSoort.ExportGedirigeerdMcOnleesbaar, meldingen),
            LeesKnopen(meldingen),
            huizenSysteem,
            doelgroep);

        // Oorspronkelijke id's gaan mee zolang ze als int passen en niet botsen; anders het bron-id.
        var mapIds = NieuweIds(inhoud.Mappen.Select(m => m.Id), inhoud.OorspronkelijkeMapIds);
        // Persons are materialized because ids are assigned from this list before the same list is
        // walked to write subjects.
        var personen = inhoud.AllePersonen(BronInhoudExtensies.StandaardPagina).ToList();
        var subjectIds = NieuweIds(personen.Select(p => p.Id), inhoud.OorspronkelijkeSubjectIds);

        using var json = new Utf8JsonWriter(doel, new JsonWriterOptions { Indented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
        json.WriteStartObject();
        json.WriteString("format", CexfFormaat.Sleutel);
        json.WriteNumber("version", CexfFormaat.HuidigeVersie);
        json.WriteString("generator", generator);
        // Written in UTC to whole seconds with a literal Z, for example 2000-01-02T03:04:05Z.
        json.WriteString("generatedAt",
            geexporteerdOp.UtcDateTime.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture));

        json.WritePropertyName("folders");
        json.WriteStartArray();
        foreach (var map in inhoud.Mappen)
        {
            // A parent id without an entry in mapIds is written as no parent.
            var ouder = map.OuderId is { } o && mapIds.TryGetValue(o, out var ouderId) ? ouderId : (int?)null;
            // A blank folder name is written as "?".
            JsonSerializer.Serialize(json,
                new CexfFolder(mapIds[map.Id], string.IsNullOrWhiteSpace(map.Naam) ? "?" : map.Naam, ouder, map.Beveiligd),
                CexfJsonContext.Default.CexfFolder);
        }

        json.WriteEndArray();

        json.WritePropertyName("subjects");
        json.WriteStartArray();
        foreach (var persoon in personen)
        {
            // Cancellation is checked before each person; if it fires, the stream holds a partly
            // written document.
            ct.ThrowIfCancellationRequested();
            SchrijfSubject(json, persoon, inhoud.HoroscopenVan(persoon.Id), mapIds, subjectIds, instellingen, meldingen);
        }

        json.WriteEndArray();
        json.WriteEndObject();
        json.Flush();
        return meldingen;
    }

    private static void SchrijfSubject(
        Utf8JsonWriter json,
        BronPersoon persoon,
        IReadOnlyList<BronHoroscoop> horoscopen,
        Dictionary<int, int> mapIds,
        Dictionary<int, int> subjectIds,
        Instellingen instellingen,
        List<Melding> meldingen)
    {
        var naam = persoon.VolledigeNaam;
        if (!persoon.HeeftBruikbareGeboortegegevens)
        {
            // With no birth time the person is reported as lacking birth data; otherwise as a
            // chart without a place, using the radix label or "radix".
            meldingen.Add(persoon.LokaleGeboorteTijd is null
                ? new Melding(MeldingSoort.PersoonZonderGeboortegegevens, naam, BronPersoonId: persoon.Id)
                : new Melding(MeldingSoort.ExportKaartZonderPlaats, persoon.RadixDetails?.RadixLabel ?? "radix", naam, persoon.Id));
            return;
        }

        var details = persoon.RadixDetails;
        // A missing offset is taken as zero. Tijd returns null when the UTC moment falls outside
        // the calendar, and the subject is then skipped with the birth year.
        var radixTijd = Tijd(persoon.LokaleGeboorteTijd!.Value, persoon.Afwijking ?? TimeSpan.Zero, details, persoon.TijdOnbekend);
        if (radixTijd is null)
        {
            meldingen.Add(new Melding(MeldingSoort.ExportJaarBuitenBereik, naam,
                persoon.LokaleGeboorteTijd.Value.Year.ToString(CultureInfo.InvariantCulture), persoon.Id));
            return;
        }

        json.WriteStartObject();
        // Every person has an entry here, because subjectIds was built from the same list.
        json.WriteNumber("id", subjectIds[persoon.Id]);
        json.WriteString("displayName", string.IsNullOrWhiteSpace(naam) ? "?" : naam);
        json.WriteString("kind", persoon.IsLosseUurhoek ? CexfSubjectKind.Horary : CexfSubjectKind.Person);
        SchrijfAlsGevuld(json, "givenName", persoon.Voornaam);
        SchrijfAlsGevuld(json, "namePrefix", persoon.Tussenvoegsels);
        SchrijfAlsGevuld(json, "familyName", persoon.Achternaam);
        // folderId is written only when the folder is among the written folders.
        if (persoon.MapId is { } mapId && mapIds.TryGetValue(mapId, out var folderId))
        {
            json.WriteNumber("folderId", folderId);
        }

        SchrijfAlsGevuld(json, "notes", persoon.Notities);

        json.WritePropertyName("charts");
        json.WriteStartArray();
        // Een losse uurhoek is zelf de kaart: met haar soort en haar vraag.
        SchrijfKaart(json, persoon.Id, 0, persoon.IsLosseUurhoek ? CexfChartType.SleutelVoor(BronHoroscoopSoort.Uurhoek) : null,
            details?.RadixLabel, radixTijd,
            new CexfLocation(persoon.Breedtegraad!.Value, persoon.Lengtegraad!.Value, Hoogte(details),
                Gevuld(persoon.GeboorteStad), Gevuld(persoon.GeboorteLand)),
            details, persoon.IsLosseUurhoek && !string.IsNullOrEmpty(details?.Vraag)
                ? new Dictionary<string, string> { [CexfChartParameterSleutels.Question] = details.Vraag }
                : null,
            instellingen);

        // Only sequences above 0 are written here, since sequence 0 is represented by the person's
        // radix.
        foreach (var horoscoop in horoscopen.Where(h => h.Volgnummer > 0))
        {
            SchrijfAfgeleide(json, horoscoop, naam, subjectIds, instellingen, meldingen);
        }

        json.WriteEndArray();
        json.WriteEndObject();
    }

    private static void SchrijfAfgeleide(
        Utf8JsonWriter json,
        BronHoroscoop horoscoop,
        string naam,
        Dictionary<int, int> subjectIds,
        Instellingen instellingen,
        List<Melding> meldingen)
    {
        var type = CexfChartType.SleutelVoor(horoscoop.Soort);
        // Synastry, composite and combine charts can be written without their own place or time,
        // since their parents define them.
        var heeftOuders = horoscoop.Soort is BronHoroscoopSoort.Synastrie or BronHoroscoopSoort.Composiet or BronHoroscoopSoort.Combine;

        CexfLocation? plaats = horoscoop.Breedtegraad is { } breedte && horoscoop.Lengtegraad is { } lengte
            ? new CexfLocation(breedte, lengte, Hoogte(horoscoop.Details), Gevuld(horoscoop.Stad), Gevuld(horoscoop.Land))
            : null;
        // Other charts without coordinates are skipped.
        if (plaats is null && !heeftOuders)
        {
            meldingen.Add(new Melding(MeldingSoort.ExportKaartZonderPlaats, horoscoop.Label, naam, horoscoop.PersoonId));
            return;
        }

        CexfTime? tijd = null;
        if (horoscoop.LokaalMoment is { } lokaal)
        {
            // De afwijking volgt uit het lokale moment en het UTC-moment; zonder UTC-moment is de tijd lokaal = UTC.
            var afwijking = horoscoop.MomentUtc is { } utc ? lokaal - utc.UtcDateTime : TimeSpan.Zero;
            tijd = Tijd(lokaal, afwijking, horoscoop.Details, onbekend: false);
            if (tijd is null)
            {
                meldingen.Add(new Melding(MeldingSoort.ExportJaarBuitenBereik, horoscoop.Label,
                    lokaal.Year.ToString(CultureInfo.InvariantCulture), horoscoop.PersoonId));
                return;
            }
        }
        else if (!heeftOuders)
        {
            meldingen.Add(new Melding(MeldingSoort.ExportKaartZonderPlaats, horoscoop.Label, naam, horoscoop.PersoonId));
            return;
        }

        List<CexfChartReference>? ouders = null;
        if (heeftOuders)
        {
            // Only parents whose person has an output id are kept. With fewer than two the chart
            // is still written with what remains, plus a message.
            ouders = new[] { horoscoop.Ouder1, horoscoop.Ouder2 }
                .Where(o => o is not null && subjectIds.ContainsKey(o.PersoonId))
                .Select(o => new CexfChartReference(subjectIds[o!.PersoonId], o.Volgnummer, CexfChartReferenceRoles.Parent))
                .ToList();
            if (ouders.Count < 2)
            {
                meldingen.Add(new Melding(MeldingSoort.ExportOuderKoppelingOntbreekt, horoscoop.Label, naam, horoscoop.PersoonId));
            }
        }

        SchrijfKaart(json, horoscoop.PersoonId, horoscoop.Volgnummer, type, horoscoop.Label, tijd, plaats,
            horoscoop.Details, Parameters(horoscoop, instellingen), instellingen, ouders);
    }

    private static void SchrijfKaart(
        Utf8JsonWriter json,
        int persoonId,
        int volgnummer,
        string? type,
        string? label,
        CexfTime? tijd,
        CexfLocation? plaats,
        KaartDetails? details,
        Dictionary<string, string>? parameters,
        Instellingen instellingen,
        List<CexfChartReference>? ouders = null)
    {
        json.WriteStartObject();
        json.WriteNumber("sequence", volgnummer);
        if (type is not null)
        {
            json.WriteString("type", type);
        }

        SchrijfAlsGevuld(json, "label", label);
        if (tijd is not null)
        {
            json.WritePropertyName("time");
            JsonSerializer.Serialize(json, tijd, CexfJsonContext.Default.CexfTime);
        }

        if (plaats is not null)
        {
            json.WritePropertyName("location");
            JsonSerializer.Serialize(json, plaats, CexfJsonContext.Default.CexfLocation);
        }

        // Without details the zodiac is the enum value 0. An ayanamsa is written only for sidereal
        // charts.
        var zodiac = (AlrevexZodiacSysteem)(details?.ZodiacSysteem ?? 0);
        json.WriteString("zodiacSystem", CexfAstronomieVertaling.SleutelVoor(zodiac));
        if (zodiac == AlrevexZodiacSysteem.Siderisch)
        {
            json.WriteString("ayanamsa", CexfAstronomieVertaling.SleutelVoor((AlrevexAyanamsa)details!.Ayanamsa));
        }

        // A house system is written only when the choice gives one for this (person, sequence)
        // pair.
        if (instellingen.HuizenSysteem?.VoorKaart(new BronKaartVerwijzing(persoonId, volgnummer)) is { } huizen)
        {
            json.WriteString("houseSystem", huizen);
        }

        // When the node setting was readable, both variants are written on every chart.
        if (instellingen.Knopen is { } knopen)
        {
            json.WriteString("lunarNode", knopen.LunarNode);
            json.WriteString("blackMoon", knopen.BlackMoon);
        }

        if (parameters is { Count: > 0 })
        {
            json.WritePropertyName("parameters");
            JsonSerializer.Serialize(json, parameters, CexfJsonContext.Default.DictionaryStringString);
        }

        if (details?.Notities is { Count: > 0 } notities)
        {
            json.WritePropertyName("notes");
            JsonSerializer.Serialize(json,
                notities.Select(n => new CexfNote(n.Titel, n.Tekst, n.AangemaaktOp, n.LaatstGewijzigdOp)).ToList(),
                CexfJsonContext.Default.ListCexfNote);
        }

        if (ouders is { Count: > 0 })
        {
            json.WritePropertyName("parents");
            JsonSerializer.Serialize(json, ouders, CexfJsonContext.Default.ListCexfChartReference);
        }

        // De heersersoverrides zijn eigen aan Alrevex en gaan alleen naar een andere Alrevex-installatie.
        if (instellingen.Doelgroep == UitwisselDoelgroep.AndereAlrevexInstallatie
            && details?.HeersersOverrideJson is { } overrides
            && ProbeerJson(overrides, out var data))
        {
            json.WritePropertyName("extensions");
            json.WriteStartObject();
            json.WritePropertyName(CexfExtensionKeys.AlrevexRulerOverrides);
            json.WriteStartObject();
            json.WriteNumber("schemaVersion", details.HeersersOverrideVersie ?? 1);
            json.WritePropertyName("data");
            data.WriteTo(json);
            json.WriteEndObject();
            json.WriteEndObject();
        }

        json.WriteEndObject();
    }

    /// <summary>De bepalende rekenparameters van een afgeleide kaart en de instellingen die bij haar soort horen.</summary>
    private static Dictionary<string, string>? Parameters(BronHoroscoop horoscoop, Instellingen instellingen)
    {
        var parameters = new Dictionary<string, string>(StringComparer.Ordinal);
        var details = horoscoop.Details;
        switch (horoscoop.Soort)
        {
            // The when-guards mean that a harmonic without a number, an ingress point outside 0 to
            // 3, or a horary without a question writes no parameter.
            case BronHoroscoopSoort.Harmonisch when horoscoop.Harmonische is { } nummer:
                parameters[CexfChartParameterSleutels.Number] = nummer.ToString(CultureInfo.InvariantCulture);
                break;
            case BronHoroscoopSoort.Ingres when horoscoop.Seizoenspunt is >= 0 and <= 3:
                parameters[CexfChartParameterSleutels.Point] = CexfSeizoenspunten.Alle[horoscoop.Seizoenspunt.Value];
                break;
            case BronHoroscoopSoort.Uurhoek when !string.IsNullOrEmpty(details?.Vraag):
                parameters[CexfChartParameterSleutels.Question] = details.Vraag;
                break;
            case BronHoroscoopSoort.PrimaireDirecties or BronHoroscoopSoort.SecundaireDirecties
                or BronHoroscoopSoort.ZonneboogDirecties or BronHoroscoopSoort.TertiaireDirecties
                or BronHoroscoopSoort.MinEenDirectie:
                var graden = details?.DirectieWaarde ?? 0;
                parameters[CexfChartParameterSleutels.Age] = Leeftijd(Math.Abs(graden));
                parameters[CexfChartParameterSleutels.Direction] = graden < 0 ? CexfDirecties.Converse : CexfDirecties.Direct;
                // Primary directions set the method before the Gebruikt checks, because Gebruikt
                // reads the parameters already in the dictionary.
                if (horoscoop.Soort == BronHoroscoopSoort.PrimaireDirecties)
                {
                    parameters[CexfChartParameterSleutels.Key] = AlrevexRekenwijze.Sleutel;
                    if (details?.DirectieMethode is { } methode && AlrevexRekenwijze.RegisterWaardeVoor(methode) is { } register)
                    {
                        parameters[CexfChartParameterSleutels.Method] = register;
                    }

                    // Aspecten en breedte alleen waar de methode ze gebruikt (CexfRekenparameters.Gebruikt).
                    if (CexfRekenparameters.Gebruikt(CexfChartType.PrimaryDirection, parameters, CexfChartParameterSleutels.Aspects))
                    {
                        parameters[CexfChartParameterSleutels.Aspects] = AlrevexRekenwijze.Aspecten;
                    }

                    if (CexfRekenparameters.Gebruikt(CexfChartType.PrimaryDirection, parameters, CexfChartParameterSleutels.Latitude))
                    {
                        parameters[CexfChartParameterSleutels.Latitude] = AlrevexRekenwijze.Breedte;
                    }

                    if (instellingen.GedirigeerdMc is { } mc)
                    {
                        parameters[CexfChartParameterSleutels.Angles] = mc;
                    }
                }
                else if (horoscoop.Soort != BronHoroscoopSoort.ZonneboogDirecties)
                {
                    // De progressies: Alrevex rekent de hoeken altijd op dezelfde manier.
                    parameters[CexfChartParameterSleutels.Angles] = AlrevexRekenwijze.Hoeken;
                }

                if (horoscoop.Soort == BronHoroscoopSoort.ZonneboogDirecties && instellingen.ZonneboogHuizen is { } zonneboog)
                {
                    parameters[CexfChartParameterSleutels.Houses] = zonneboog;
                }

                break;
            case BronHoroscoopSoort.Composiet when instellingen.CompositeHuizen is { } composiet:
                parameters[CexfChartParameterSleutels.Houses] = composiet;
                break;
        }

        // An empty set becomes null, so SchrijfKaart writes no parameters member.
        return parameters.Count > 0 ? parameters : null;
    }

    /// <summary>Een leeftijd zonder verlies; een gebroken leeftijd met minstens zes decimalen, want de lezer houdt minder
    /// voor al afgerond.</summary>
    private static string Leeftijd(double jaren)
    {
        // "R" gives the shortest text that reads back to the same double.
        var tekst = jaren.ToString("R", CultureInfo.InvariantCulture);
        var punt = tekst.IndexOf('.');
        // Whole numbers and exponent forms stay as they are. For example, 12.5 becomes "12.5"
        // padded with zeros to MinimaalAantalLeeftijdDecimalen decimals.
        return punt < 0 || tekst.Contains('E') || tekst.Length - punt - 1 >= UitwisselLezer.MinimaalAantalLeeftijdDecimalen
            ? tekst
            : tekst.PadRight(punt + 1 + UitwisselLezer.MinimaalAantalLeeftijdDecimalen, '0');
    }

    /// <summary>Het tijdstip van een kaart; <c>null</c> als het UTC-moment buiten het bereik van de kalender valt.</summary>
    private static CexfTime? Tijd(DateTime lokaal, TimeSpan afwijking, KaartDetails? details, bool onbekend)
    {
        try
        {
            // LMT charts and charts with an empty zone id are written without a time zone.
            var isLmt = details?.IsLmt ?? false;
            var tijd = CexfTijdHelper.Bouw(lokaal, afwijking, details?.TijdzoneId ?? "", onbekend,
                isLmt ? CexfTijdStandaarden.Lmt : null);
            return string.IsNullOrEmpty(tijd.TimeZone) || isLmt ? tijd with { TimeZone = null } : tijd;
        }
        catch (ArgumentOutOfRangeException)
        {
            // Bouw throws ArgumentOutOfRangeException when the moment is out of range; the callers
            // turn the null into a year message.
            return null;
        }
    }

    /// <summary>
    /// An altitude of 0 is treated as absent and not written.
    /// </summary>
    private static double? Hoogte(KaartDetails? details) => details?.Hoogte is { } h && h != 0 ? h : null;

    /// <summary>
    /// Whitespace-only text counts as absent, the same rule SchrijfAlsGevuld uses.
    /// </summary>
    private static string? Gevuld(string? tekst) => string.IsNullOrWhiteSpace(tekst) ? null : tekst;

    private static void SchrijfAlsGevuld(Utf8JsonWriter json, string naam, string? waarde)
    {
        if (!string.IsNullOrWhiteSpace(waarde))
        {
            json.WriteString(naam, waarde);
        }
    }

    private static bool ProbeerJson(string tekst, out JsonElement element)
    {
        try
        {
            using var document = JsonDocument.Parse(tekst);
            // Clone keeps the element usable after the document is disposed when this block ends.
            element = document.RootElement.Clone();
            return true;
        }
        catch (JsonException)
        {
            element = default;
            return false;
        }
    }

    /// <summary>Nieuwe id's per bron-id: het oorspronkelijke id als dat in een int past en nog vrij is, anders het bron-id.</summary>
    private static Dictionary<int, int> NieuweIds(IEnumerable<int> bronIds, IReadOnlyDictionary<int, long> oorspronkelijk)
    {
        // The ids are materialized because they are walked twice.
        var ids = bronIds.ToList();
        var resultaat = new Dictionary<int, int>();
        var bezet = new HashSet<int>();
        foreach (var id in ids)
        {
            // First pass: an original id is kept when it fits an int and is not yet taken; on a
            // collision, the earlier source id keeps it.
            if (oorspronkelijk.TryGetValue(id, out var oud) && oud is >= int.MinValue and <= int.MaxValue && bezet.Add((int)oud))
            {
                resultaat[id] = (int)oud;
            }
        }

        // Ids that are not placed count upward from the highest original id taken.
        var volgende = bezet.Count == 0 ? 0 : bezet.Max();
        foreach (var id in ids.Where(i => !resultaat.ContainsKey(i)))
        {
            // Second pass: the source id itself if free, otherwise the next free value. Example:
            // ids [1, 2] with original {1: 2} give 1 to 2; then 2 is taken, so 2 goes to 3.
            var nieuw = id;
            while (!bezet.Add(nieuw))
            {
                nieuw = ++volgende;
            }

            resultaat[id] = nieuw;
        }

        return resultaat;
    }

    /// <summary>Leest een instelling; een fout of een waarde buiten het register wordt gemeld en geeft <c>null</c>.</summary>
    private static string? Lees(Func<string>? instelling, IReadOnlyList<string> register, MeldingSoort soort, List<Melding> meldingen)
    {
        // Without a delegate the setting is left out without a message.
        if (instelling is null)
        {
            return null;
        }

        try
        {
            var waarde = instelling();
            if (register.Contains(waarde))
            {
                return waarde;
            }
        }
        catch (Exception fout) when (fout is not OperationCanceledException)
        {
        }

        meldingen.Add(new Melding(soort));
        return null;
    }

    private KnoopInstelling? LeesKnopen(List<Melding> meldingen)
    {
        if (_knopen is null)
        {
            return null;
        }

        try
        {
            var knopen = _knopen();
            // Both variants must be registered, or the whole node setting is dropped.
            if (CexfKnoopVarianten.Geregistreerd.Contains(knopen.LunarNode) && CexfZwarteMaanVarianten.Geregistreerd.Contains(knopen.BlackMoon))
            {
                return knopen;
            }
        }
        catch (Exception fout) when (fout is not OperationCanceledException)
        {
        }

        meldingen.Add(new Melding(MeldingSoort.ExportKnoopInstellingOnleesbaar));
        return null;
    }

    /// <summary>
    /// The settings read once at the start of an export, shared by every subject and chart it
    /// writes.
    /// </summary>
    private sealed record Instellingen(
        string? CompositeHuizen,
        string? ZonneboogHuizen,
        string? GedirigeerdMc,
        KnoopInstelling? Knopen,
        HuizenSysteemKeuze? HuizenSysteem,
        UitwisselDoelgroep Doelgroep);
}
