using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Alrevex.Import.Bron;
using Alrevex.Import.Meldingen;
using Alrevex.Import.Tijd;

namespace Alrevex.Import.Aaf;

/// <summary>
/// Ontleedt AAF, het tekstformaat van Astrolog. Een record is een serie
/// chunks: een regel met #, een chunk-id en een dubbele punt, gevolgd door
/// velden gescheiden door komma's.
///
/// - A93 bevat achternaam, voornaam, datum, tijd, plaats en land.
/// - B93 bevat de juliaanse dag, breedte, lengte, zone en zomertijd.
/// - SRC, VIA en COM zijn aantekeningen.
/// - Na een SUB-chunk volgen subrecords; die slaan we over en melden we.
/// </summary>
public static class AafOntleder
{
    private const char Scheidingsteken = ',';
    /// <summary>
    /// In AAF fields an asterisk marks an unknown value.
    /// </summary>
    private const string Onbekend = "*";

    /// <summary>
    /// De tekenset waarin AAF-bestanden worden gelezen.
    /// </summary>
    public static readonly Encoding Tekenset = Encoding.Latin1;

    /// <summary>
    /// Collects everything in memory. An AAF file yields only persons, with no folders or
    /// horoscopes.
    /// </summary>
    public static BronInhoud Ontleed(IEnumerable<string> regels)
    {
        if (regels is null)
            throw new ArgumentNullException(nameof(regels));

        var records = new List<BronPersoon>();
        var meldingen = new List<Melding>();
        // The list passed to the callback is cleared after each record, so its contents are copied
        // here.
        Ontleed(regels, records.Add, lijst => meldingen.AddRange(lijst));

        return new BronInhoud(
            [],
            records,
            [],
            meldingen,
            false,
            null,
            null);
    }

    /// <summary>
    /// Ontleedt record voor record en geeft elk persoonsrecord en zijn
    /// meldingen meteen door, zodat het geheugen niet met het bestand
    /// meegroeit.
    /// </summary>
    internal static void Ontleed(
        IEnumerable<string> regels,
        Action<BronPersoon> persoon,
        Action<IReadOnlyList<Melding>> meldingen)
    {
        ArgumentNullException.ThrowIfNull(regels);
        ArgumentNullException.ThrowIfNull(persoon);
        ArgumentNullException.ThrowIfNull(meldingen);

        var meldingenInRecord = new List<Melding>();

        // Stays null until the first A93, which is how chunks before it are dropped.
        AafRecord? huidig = null;
        var volgnummer = 0;
        foreach (var regel in regels)
        {
            if (!ProbeerChunk(regel, out var id, out var rest))
                continue;

            // Een A93-chunk begint een nieuw record; chunks vóór het eerste
            // A93 horen bij geen record en vallen weg.
            if (id == "A93")
            {
                Afsluiten(huidig);
                huidig = new AafRecord(++volgnummer);
            }

            huidig?.Voeg(id, rest);
        }

        // The last record has no A93 after it to close it, so it is closed here.
        Afsluiten(huidig);

        // Eerst de meldingen van het record, dan het persoonsrecord zelf.
        void Afsluiten(AafRecord? record)
        {
            if (record is null)
                return;

            // NaarPersoon fills meldingenInRecord, which is why the reports go out before the
            // person.
            var persoonRecord = record.NaarPersoon(meldingenInRecord);
            if (meldingenInRecord.Count > 0)
            {
                // The same list is cleared right after this call. A receiver that keeps the
                // reports must copy them.
                meldingen(meldingenInRecord);
                meldingenInRecord.Clear();
            }
            if (persoonRecord is not null)
                persoon(persoonRecord);
        }
    }

    /// <summary>
    /// Splitst een regel in zijn chunk-id en de rest. Een regel zonder
    /// chunk geeft false.
    /// </summary>
    private static bool ProbeerChunk(string regel, out string id, out string rest)
    {
        id = string.Empty;
        rest = string.Empty;

        // A chunk line needs a '#' and at least one more character.
        if (regel.Length < 2 || regel[0] != '#')
            return false;

        var dubbelePunt = regel.IndexOf(':');
        if (dubbelePunt < 1)
            return false;

        // For example, "#A93:Doe,John" gives id "A93" and rest "Doe,John". A bare "#:" gives an
        // empty id and returns false.
        id = regel[1..dubbelePunt].Trim();
        // The rest keeps its spaces; Velden trims each field separately.
        rest = regel[(dubbelePunt + 1)..];
        return id.Length > 0;
    }

    /// <summary>
    /// De velden van een chunk-rest, getrimd.
    /// </summary>
    private static string?[] Velden(string? rest)
        => (rest ?? string.Empty).Split(Scheidingsteken)
            .Select(veld => veld.Trim()).ToArray();

    /// <summary>
    /// Een veld, of <c>null</c> als het ontbreekt, leeg is of een asterisk bevat.
    /// </summary>
    private static string? Veld(string?[] velden, int index)
    {
        // An index past the end counts as a missing field, so short chunks are accepted.
        if (index >= velden.Length)
            return null;
        var waarde = velden[index];
        return string.IsNullOrEmpty(waarde) || waarde == Onbekend ? null : waarde;
    }

    /// <summary>
    /// De chunks van een enkel AAF-record, voor zover we ze gebruiken.
    /// </summary>
    private sealed class AafRecord
    {
        private readonly int _volgnummer;
        private readonly List<string> _aantekeningen = [];
        private readonly List<string> _subrecords = [];
        /// <summary>
        /// Empty until the chunk appears, so every Veld on a missing A93 or B93 is null.
        /// </summary>
        private string?[] _a93 = [];
        private string?[] _b93 = [];
        private bool _inSubrecord;

        public AafRecord(int volgnummer)
        {
            _volgnummer = volgnummer;
        }

        /// <summary>
        /// A repeated B93 overwrites the earlier one. Chunk ids are matched with exact case here,
        /// unlike SUB.
        /// </summary>
        public void Voeg(string id, string rest)
        {
            // Na een SUB-chunk horen de volgende chunks bij een subrecord;
            // die slaan we over, de SUB-id's worden bij het record gemeld.
            if (IsSubrecordId(id))
            {
                _subrecords.Add(id);
                _inSubrecord = true;
                return;
            }
            if (_inSubrecord)
                return;

            switch (id)
            {
                case "A93":
                    _a93 = Velden(rest);
                    break;
                case "B93":
                    _b93 = Velden(rest);
                    break;
                case "SRC":
                case "VIA":
                case "COM":
                    // Een lege aantekening of een asterisk nemen we niet op.
                    var aantekening = (rest ?? string.Empty).Trim();
                    if (aantekening.Length > 0 && aantekening != Onbekend)
                        _aantekeningen.Add(aantekening.Trim());
                    break;
            }
        }

        private static bool IsSubrecordId(string id)
        {
            // Een subrecord-id is SUB, een of meer cijfers en een underscore.
            const int voorvoegselLengte = 3;
            // For example, "SUB1_" and "sub23_x" qualify. "SUB_" and "SUBA_" do not, since at
            // least one digit must come before the underscore.
            if (!id.StartsWith("SUB", StringComparison.OrdinalIgnoreCase))
                return false;
            var liggendStreepje = id.IndexOf('_');
            if (liggendStreepje <= voorvoegselLengte)
                return false;
            return id[voorvoegselLengte..liggendStreepje]
                .All(char.IsAsciiDigit);
        }

        /// <summary>
        /// Het persoonsrecord dat dit AAF-record geeft. Overgeslagen
        /// subrecords en onleesbare waarden komen in <paramref name="meldingen"/>.
        /// </summary>
        public BronPersoon? NaarPersoon(List<Melding> meldingen)
        {
            // A93 puts the surname first and the first name second.
            var achternaam = Veld(_a93, 0) ?? string.Empty;
            var voornaam = Veld(_a93, 1) ?? string.Empty;
            // Empty parts are skipped, so a first name alone gives "Jan" with no stray space.
            var naam = string.Join(' ', new[] { voornaam, achternaam }
                .Where(deel => !string.IsNullOrWhiteSpace(deel)));
            // Een record zonder naam krijgt zijn volgnummer als naam.
            if (naam.Length == 0)
                naam = $"AAF-record {_volgnummer}";

            foreach (var subrecordId in _subrecords)
                meldingen.Add(new Melding(MeldingSoort.AafSubrecordOvergeslagen,
                    naam, subrecordId, _volgnummer, null));

            // Coordinates are read first because Moment needs the longitude for mean local time.
            var (breedte, lengte) = Coordinaten(naam, meldingen);
            var (moment, afwijking, geenTijdInBestand, gemiddeldeTijd) =
                Moment(naam, breedte, lengte, meldingen);

            return new BronPersoon(
                _volgnummer,
                voornaam,
                null,
                achternaam,
                null,
                moment,
                afwijking,
                breedte,
                lengte,
                Veld(_a93, 5),
                Veld(_a93, 6),
                _aantekeningen.Count > 0
                    ? string.Join(Environment.NewLine, _aantekeningen)
                    : null,
                geenTijdInBestand,
                gemiddeldeTijd
                    ? new KaartDetails(null, null, null, 0d, null, null, null, null, null, 0, 0, true)
                    : null,
                false);
        }

        /// <summary>
        /// De coördinaten uit B93, velden 1 en 2. Een ongeldige coördinaat
        /// wordt gemeld en levert geen coördinaten op.
        /// </summary>
        private (double? Breedte, double? Lengte) Coordinaten(string naam, List<Melding> meldingen)
        {
            var breedteTekst = Veld(_b93, 1);
            var lengteTekst = Veld(_b93, 2);
            // If either coordinate is missing, neither is used and nothing is reported.
            if (breedteTekst is null || lengteTekst is null)
                return (null, null);

            // If the latitude fails, the longitude is not tried. The report shows both texts.
            if (!AafWaarden.ProbeerCoordinaat(breedteTekst, 'n', 's', 90, out var breedte)
                || !AafWaarden.ProbeerCoordinaat(lengteTekst, 'e', 'w', 180, out var lengte))
            {
                meldingen.Add(new Melding(MeldingSoort.OngeldigeCoordinaat,
                    naam, $"{breedteTekst} / {lengteTekst}", _volgnummer, null));
                return (null, null);
            }

            return (breedte, lengte);
        }

        /// <summary>
        /// Het moment. Een bruikbare juliaanse dag in veld 0 van B93 wint;
        /// anders volgt het moment uit datum en tijd in A93, met de afwijking
        /// uit de zone en zomertijd in B93. Een record met L als zomertijd
        /// staat in gemiddelde plaatselijke tijd en wordt gemeld.
        /// </summary>
        private (DateTime? Moment, TimeSpan? Afwijking, bool GeenTijd, bool GemiddeldeTijd) Moment(
            string naam, double? breedte, double? lengte, List<Melding> meldingen)
        {
            // The parse result is ignored because this is only called after ProbeerTijd has
            // succeeded on the same text.
            TimeSpan Tijdstip(string tekst)
            {
                AafWaarden.ProbeerTijd(tekst, out var waarde);
                return waarde;
            }

            // A missing daylight-saving field counts as "0", which adds nothing.
            var zomertijd = Veld(_b93, 4) ?? "0";

            // L als zomertijd: gemiddelde plaatselijke tijd, en die wordt gemeld.
            bool GemiddeldeTijd()
            {
                var gemiddeld = zomertijd.Trim() is "L" or "l";
                if (gemiddeld)
                    meldingen.Add(new Melding(MeldingSoort.GemiddeldePlaatselijkeTijd, naam, null, _volgnummer, null));
                return gemiddeld;
            }

            var juliaanseTekst = Veld(_b93, 0);
            // A parsable, convertible Julian day takes precedence over the A93 date and time.
            if (juliaanseTekst is not null
                && double.TryParse(juliaanseTekst, NumberStyles.Float,
                    CultureInfo.InvariantCulture, out var juliaans)
                && JuliaanseDag.ProbeerNaarMoment(juliaans, out var juliaansMoment))
            {
                // De juliaanse dag is wereldtijd; zone en zomertijd uit B93 geven de plaatselijke tijd.
                if (AafWaarden.Afwijking(Veld(_b93, 3), zomertijd, lengte) is not { } juliaansAfwijking)
                    return (juliaansMoment, TimeSpan.Zero, false, false);
                // For example, 12:00 UT with zone "1he" and daylight-saving "0" gives 13:00 local
                // and an offset of +1 hour.
                return (juliaansMoment + juliaansAfwijking, juliaansAfwijking, false, GemiddeldeTijd());
            }

            var datumTekst = Veld(_a93, 3);
            if (datumTekst is null || !AafWaarden.ProbeerDatum(datumTekst, out var dag))
            {
                meldingen.Add(new Melding(MeldingSoort.OnleesbaarMoment,
                    naam, Veld(_a93, 3), _volgnummer, null));
                return (null, null, false, false);
            }

            // Zonder leesbare tijd rekenen we met middernacht.
            var tijdTekst = Veld(_a93, 4);
            // An unreadable time is flagged as no time in the file and counts as midnight.
            var geenTijd = tijdTekst is null || !AafWaarden.ProbeerTijd(tijdTekst, out _);
            var tijd = geenTijd
                ? TimeSpan.Zero
                : Tijdstip(tijdTekst!);

            // Unlike the Julian-day path, an unreadable offset here discards the whole moment.
            var afwijking = AafWaarden.Afwijking(Veld(_b93, 3), zomertijd, lengte);
            if (afwijking is null)
            {
                meldingen.Add(new Melding(MeldingSoort.OnleesbaarMoment,
                    naam, Veld(_b93, 3), _volgnummer, null));
                return (null, null, false, false);
            }

            // Both paths return local time, with the offset returned separately.
            return (dag + tijd, afwijking, geenTijd, GemiddeldeTijd());
        }
    }
}
