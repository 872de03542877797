/*
 * Turns raw Astroscoop content into one BronInhoud of folders, persons and horoscopes, plus a
 * shared list of notices. Decodeer decodes the groups, then builds a per-person sidereal-radix
 * lookup, then decodes persons with that lookup, then decodes horoscopes. Every step appends to
 * the same notice list, so notices come out in that order, after any notices already in the raw
 * content. Values that cannot be converted become null, mostly with a notice, and rows that cannot
 * be placed are skipped.
 */
using System.Globalization;
using Alrevex.Import.Bron;
using Alrevex.Import.Doel;
using Alrevex.Import.Meldingen;

namespace Alrevex.Import.Astroscoop;

/// <summary>
/// Decodeert de ruwe Astroscoop-structuren in een gemeenschappelijk <see cref="BronInhoud"/>.
/// Deze klasse zet alleen om: wat zij niet kan plaatsen, meldt zij of laat zij weg.
/// </summary>
public static class AstroscoopDecoder
{
    public static BronInhoud Decodeer(AstroscoopInhoud ruw)
    {
        ArgumentNullException.ThrowIfNull(ruw);

        // The collection expression builds a new list, so later additions do not touch
        // ruw.Meldingen, and a null list counts as empty.
        List<Melding> meldingen = [.. ruw.Meldingen ?? []];
        List<BronMap> mappen = DecodeerMappen(ruw.Groepen, meldingen);
        // This must come before DecodeerPersonen, which reads the lookup to give a person sidereal
        // radix details.
        Dictionary<int, bool> radixSiderisch = BepaalRadixSiderisch(ruw.Horoscopen);
        List<BronPersoon> personen = DecodeerPersonen(ruw.Personen, radixSiderisch, meldingen);
        List<BronHoroscoop> horoscopen = DecodeerHoroscopen(ruw.Horoscopen, meldingen);

        return new BronInhoud(
            Mappen: mappen,
            Personen: personen,
            Horoscopen: horoscopen,
            Meldingen: meldingen);
    }

    /// <summary>
    /// Bepaalt per persoon of de eerste radixhoroscoop een siderische dierenriem gebruikt.
    /// </summary>
    private static Dictionary<int, bool> BepaalRadixSiderisch(IReadOnlyList<AstroscoopHoroscoop> horoscopen)
    {
        Dictionary<int, bool> uitkomst = new Dictionary<int, bool>();
        foreach (AstroscoopHoroscoop rij in horoscopen)
        {
            if (rij.Soort == (short)AstroscoopHoroscoopSoort.Radix)
            {
                // TryAdd keeps only the first radix row per person. For example, if person 7 has a
                // tropical radix row and then a sidereal one, the lookup holds false for 7.
                uitkomst.TryAdd(rij.PersoonId, rij.SiderischeDierenriem);
            }
        }

        return uitkomst;
    }

    private static List<BronMap> DecodeerMappen(
        IReadOnlyList<AstroscoopGroep> groepen,
        List<Melding> meldingen)
    {
        List<BronMap> uitkomst = [];
        foreach (AstroscoopGroep groep in groepen)
        {
            if (groep.IsSpookrecord)
            {
                // The skipped row adds a notice with no name or id.
                meldingen.Add(new Melding(MeldingSoort.SpookrecordOvergeslagen));
                continue;
            }

            // Id is non-null and nonzero here, and Naam is not blank, because IsSpookrecord
            // filtered out those rows. An OuderId of 0 becomes null, which places the folder at
            // the top level.
            uitkomst.Add(new BronMap(
                Id: groep.Id!.Value,
                Naam: groep.Naam.Trim(),
                OuderId: groep.OuderId != 0 ? groep.OuderId : null));
        }

        return uitkomst;
    }

    private static List<BronPersoon> DecodeerPersonen(
        IReadOnlyList<AstroscoopPersoon> personen,
        Dictionary<int, bool> radixSiderisch,
        List<Melding> meldingen)
    {
        List<BronPersoon> uitkomst = [];
        foreach (AstroscoopPersoon bron in personen)
        {
            (double? breedtegraad, double? lengtegraad) = DecodeerCoordinaat(bron, meldingen);
            (DateTime? geboortemoment, TimeSpan? gmtOffset) = DecodeerMoment(bron, meldingen);

            if (bron.WarePlaatselijkeTijd)
            {
                // True local time is only reported; the moment is still decoded as if it were
                // ordinary local time.
                meldingen.Add(new Melding(MeldingSoort.WarePlaatselijkeTijd, bron.VolledigeNaam, BronPersoonId: bron.Id));
            }

            KaartDetails? details = null;
            // Persons without a radix row get false from GetValueOrDefault and keep null details.
            // A sidereal radix gives sidereal details with Ayanamsa 0 and a notice, because the
            // ayanamsa is not known.
            if (radixSiderisch.GetValueOrDefault(bron.Id))
            {
                meldingen.Add(new Melding(MeldingSoort.AstroscoopAyanamsaOnbekend, bron.VolledigeNaam, BronPersoonId: bron.Id));
                details = new KaartDetails(ZodiacSysteem: (int)AlrevexZodiacSysteem.Siderisch, Ayanamsa: 0);
            }

            uitkomst.Add(new BronPersoon(
                Id: bron.Id,
                Voornaam: bron.Voornaam ?? string.Empty,
                Tussenvoegsels: bron.Tussenvoegsels ?? string.Empty,
                Achternaam: bron.Achternaam ?? string.Empty,
                MapId: bron.GroepId is > 0 ? bron.GroepId : null,
                LokaleGeboorteTijd: geboortemoment,
                Afwijking: gmtOffset,
                Lengtegraad: lengtegraad,
                Breedtegraad: breedtegraad,
                GeboorteStad: bron.GeboorteStad ?? string.Empty,
                GeboorteLand: bron.GeboorteLand ?? string.Empty,
                Notities: BouwNotities(bron),
                RadixDetails: details));
        }

        return uitkomst;
    }

    private static (double? Breedtegraad, double? Lengtegraad) DecodeerCoordinaat(
        AstroscoopPersoon bron,
        List<Melding> meldingen)
    {
        // If either raw value is missing, both coordinates are null and no notice is added.
        if (bron.Noord is not int noordDdmmss || bron.Oost is not int oostDdmmss)
        {
            return (null, null);
        }

        // If either conversion fails, both coordinates are dropped, and the notice carries the two
        // raw integers as "north / east".
        if (!AstroscoopConversie.ProbeerBreedtegraad(noordDdmmss, out double breedte)
            || !AstroscoopConversie.ProbeerLengtegraad(oostDdmmss, out double lengte))
        {
            meldingen.Add(new Melding(
                MeldingSoort.OngeldigeCoordinaat,
                bron.VolledigeNaam,
                $"{noordDdmmss} / {oostDdmmss}",
                bron.Id));
            return (null, null);
        }

        // Negative raw values are still kept. The notice only reports them, with the converted
        // degrees to four decimals.
        if (noordDdmmss < 0 || oostDdmmss < 0)
        {
            meldingen.Add(new Melding(
                MeldingSoort.NegatieveCoordinaat,
                bron.VolledigeNaam,
                $"{breedte:F4}, {lengte:F4}",
                bron.Id));
        }

        return (breedte, lengte);
    }

    private static (DateTime? Moment, TimeSpan? GmtOffset) DecodeerMoment(
        AstroscoopPersoon bron,
        List<Melding> meldingen)
    {
        // A person without a local Julian day gets no moment and no offset, and no notice is
        // added.
        if (bron.LokaleJuliaanseDag is not double lokaleJd)
        {
            return (null, null);
        }

        // A missing GMT delta counts as zero days. If the time or the offset cannot be read, both
        // are dropped together with one notice.
        double dagen = bron.GmtDeltaDagen ?? 0;
        if (!AstroscoopConversie.ProbeerLokaleTijd(lokaleJd, out DateTime moment)
            || !AstroscoopConversie.ProbeerOffset(dagen, bron.Zomertijd, out TimeSpan offset))
        {
            meldingen.Add(new Melding(MeldingSoort.OnleesbaarMoment, bron.VolledigeNaam, BronPersoonId: bron.Id));
            return (null, null);
        }

        return (moment, offset);
    }

    private static string? BouwNotities(AstroscoopPersoon bron)
    {
        List<string> gedeeltes = [];

        if (!string.IsNullOrWhiteSpace(bron.Opmerking))
        {
            gedeeltes.Add(bron.Opmerking.Trim());
        }

        // Postcode and town are joined by a space after blanks are removed. Each part is trimmed,
        // and null or empty parts are dropped. For example, Adres " Main 1 ", Postcode "1234",
        // Woonplaats null and Land "" give the lines "Main 1" and "1234".
        List<string> adresregel = new[] { bron.Adres, string.Join(' ', new[] { bron.Postcode, bron.Woonplaats }.Where(d => !string.IsNullOrWhiteSpace(d))), bron.Land, bron.Telefoon }
            .Select(d => d?.Trim())
            .Where(d => !string.IsNullOrEmpty(d))
            .ToList()!;
        if (adresregel.Count > 0)
        {
            // An empty line separates the trimmed remark from the address lines, but only when
            // both are present.
            if (gedeeltes.Count > 0)
            {
                gedeeltes.Add(string.Empty);
            }

            gedeeltes.AddRange(adresregel);
        }

        // Returns null rather than an empty string when there is neither a remark nor any address
        // part.
        return gedeeltes.Count == 0 ? null : string.Join(Environment.NewLine, gedeeltes);
    }

    private static List<BronHoroscoop> DecodeerHoroscopen(
        IReadOnlyList<AstroscoopHoroscoop> horoscopen,
        List<Melding> meldingen)
    {
        List<BronHoroscoop> uitkomst = [];
        // Rows are counted before the type check, so skipped rows with a house system count too.
        // One notice at the end carries the total.
        int huizensysteemRijen = 0;
        foreach (AstroscoopHoroscoop rij in horoscopen)
        {
            if (rij.Huizensysteem is not null)
            {
                huizensysteemRijen++;
            }

            BronHoroscoopSoort? soort = NaarSoort(rij.Soort);
            if (soort is null)
            {
                // Rows whose type has no arm in NaarSoort are skipped without a notice, and that
                // includes radix rows. A radix row's sidereal flag only reaches the output through
                // the person's RadixDetails.
                continue;
            }

            // A blank name falls back to the enum name, for example "Lunaar".
            string label = string.IsNullOrWhiteSpace(rij.Naam) ? soort.Value.ToString() : rij.Naam.Trim();

            KaartDetails? details = BouwKaartDetails(rij, label, meldingen);
            uitkomst.Add(new BronHoroscoop(
                PersoonId: rij.PersoonId,
                Volgnummer: rij.Nummer,
                Label: label,
                Soort: soort.Value,
                LokaalMoment: LokaalMoment(rij, soort.Value),
                Jaar: rij.Jaar is > 0 ? rij.Jaar : null,
                Seizoenspunt: rij.SeizoenPunt,
                Harmonische: rij.Harmonische is > 0 ? rij.Harmonische : null,
                Breedtegraad: EigenCoordinaat(rij.Noord, AstroscoopConversie.ProbeerBreedtegraad),
                Lengtegraad: EigenCoordinaat(rij.Oost, AstroscoopConversie.ProbeerLengtegraad),
                Stad: rij.Stad,
                Land: rij.Land,
                Details: details));
        }

        if (huizensysteemRijen > 0)
        {
            meldingen.Add(new Melding(
                MeldingSoort.CexfHuizenSysteemGenegeerd,
                Detail: huizensysteemRijen.ToString(CultureInfo.InvariantCulture)));
        }

        return uitkomst;
    }

    /// <summary>
    /// De Astroscoopkolommen bevatten geen ayanamsa. Voor een siderische horoscoop wordt daarom een melding
    /// gemaakt; de ayanamsa zelf blijft leeg.
    /// </summary>
    private static KaartDetails? BouwKaartDetails(
        AstroscoopHoroscoop rij,
        string label,
        List<Melding> meldingen)
    {
        if (!rij.SiderischeDierenriem)
        {
            // A non-sidereal row gets an empty KaartDetails, not null.
            return new KaartDetails();
        }

        meldingen.Add(new Melding(MeldingSoort.AstroscoopAyanamsaOnbekend, label, BronPersoonId: rij.PersoonId));
        return new KaartDetails(ZodiacSysteem: (int)AlrevexZodiacSysteem.Siderisch, Ayanamsa: 0);
    }

    private static double? EigenCoordinaat(int? ddmmss, CoordinaatOmrekening omrekening)
    {
        // Unlike DecodeerCoordinaat, a raw 0 is treated as "no own coordinate" here. A failed
        // conversion also yields null, with no notice.
        if (ddmmss is null or 0)
        {
            return null;
        }

        return omrekening(ddmmss.Value, out double graden) ? graden : null;
    }

    /// <summary>
    /// Solaar-, ingres- en harmonische horoscopen krijgen geen lokaal moment; voor de overige soorten
    /// wordt het lokale tijdstip uit de juliaanse dag omgerekend.
    /// </summary>
    private static DateTime? LokaalMoment(AstroscoopHoroscoop rij, BronHoroscoopSoort soort)
    {
        if (soort is BronHoroscoopSoort.Solaar or BronHoroscoopSoort.Ingres or BronHoroscoopSoort.Harmonisch)
        {
            return null;
        }

        if (rij.Moment is not double lokaleJd)
        {
            return null;
        }

        // A Julian day that cannot be converted yields null without a notice.
        return AstroscoopConversie.ProbeerLokaleTijd(lokaleJd, out DateTime lokaal) ? lokaal : null;
    }

    /// <summary>
    /// This lets EigenCoordinaat take either the latitude or the longitude conversion.
    /// </summary>
    private delegate bool CoordinaatOmrekening(int ddmmss, out double graden);

    /// <summary>
    /// A null type, or a value without an arm here, maps to null, and the caller then skips the
    /// row.
    /// </summary>
    private static BronHoroscoopSoort? NaarSoort(short? soort) => (AstroscoopHoroscoopSoort?)soort switch
    {
        AstroscoopHoroscoopSoort.Solaar => BronHoroscoopSoort.Solaar,
        AstroscoopHoroscoopSoort.Lunaar => BronHoroscoopSoort.Lunaar,
        AstroscoopHoroscoopSoort.Ingres => BronHoroscoopSoort.Ingres,
        AstroscoopHoroscoopSoort.Harmonisch => BronHoroscoopSoort.Harmonisch,
        AstroscoopHoroscoopSoort.PrimaireDirecties => BronHoroscoopSoort.PrimaireDirecties,
        AstroscoopHoroscoopSoort.SecundaireDirecties => BronHoroscoopSoort.SecundaireDirecties,
        AstroscoopHoroscoopSoort.ZonneboogDirecties => BronHoroscoopSoort.ZonneboogDirecties,
        _ => null,
    };
}
