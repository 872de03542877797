/*
 * Turns a delimited text stream into person records in an on-disk store. LeesStroom creates the
 * store and hands it to LeesNaarOpslag. LeesNaarOpslag builds a lazy pipeline: physical lines,
 * progress reports, blank-line filtering, logical-line merging and header skipping. LeesDataRegels
 * pulls that pipeline row by row and splits each row into fields. From them it derives name,
 * moment, time zone, coordinates, notes and folder, adds one BronPersoon per row, and flushes that
 * row's messages to the store before the next row. Once LeesNaarOpslag holds the store, any
 * exception disposes it before leaving.
 */
using Alrevex.Import.Bron;
using Alrevex.Import.Meldingen;
using Alrevex.Import.Plan;
using Alrevex.Import.Uitwissel;
using Microsoft.Data.Sqlite;

namespace Alrevex.Import.Tekst;

/// <summary>
/// De importbron achter een tekstbestand. De regels worden eenmaal gelezen en de personen gaan naar een werkbestand op schijf.
/// </summary>
public static class TekstBronLezer
{
    /// <summary>
    /// Leest de regels van de stroom naar een nieuw werkbestand in de werkmap.
    /// </summary>
    public static IBronInhoud LeesStroom(
        Stream stroom,
        TekstToewijzing toewijzing,
        int blokGrootte = TekstRegelStroom.StandaardBlokGrootte,
        string? werkWortel = null,
        int meldingDrempel = MeldingOpslag.StandaardDrempel,
        long grootsteRegel = BronGrenzen.GrootsteTekstregel,
        CancellationToken ct = default,
        IProgress<ImportVoortgang>? voortgang = null)
    {
        ArgumentNullException.ThrowIfNull(stroom);
        ArgumentNullException.ThrowIfNull(toewijzing);
        // Cancellation is checked before the working file is created, so a cancelled call creates
        // nothing on disk.
        ct.ThrowIfCancellationRequested();
        // Creation goes through Werkbestand.MaakOfLeesfout; from here the store belongs to
        // LeesNaarOpslag, which disposes it if reading fails.
        Werkbestand opslag = Werkbestand.MaakOfLeesfout(() => Werkbestand.InMap(werkWortel, meldingDrempel));
        return LeesNaarOpslag(stroom, toewijzing, blokGrootte, opslag, grootsteRegel, ct, voortgang);
    }

    /// <summary>
    /// Leest de regels van de stroom naar de gegeven opslag; bij een fout wordt die gesloten.
    /// </summary>
    internal static IBronInhoud LeesNaarOpslag(
        Stream stroom,
        TekstToewijzing toewijzing,
        int blokGrootte,
        ILeesOpslag opslag,
        long grootsteRegel = BronGrenzen.GrootsteTekstregel,
        CancellationToken ct = default,
        IProgress<ImportVoortgang>? voortgang = null)
    {
        ArgumentNullException.ThrowIfNull(stroom);
        ArgumentNullException.ThrowIfNull(toewijzing);
        ArgumentNullException.ThrowIfNull(opslag);
        try
        {
            // Progress is measured in bytes against the stream length, or against 0 when
            // TotaalBytes finds no length.
            var melder = new LeesVoortgangMelder(voortgang, VoortgangEenheid.Bytes, TotaalBytes(stroom));
            melder.Meld(0L, true);
            // Nothing is read here: the chain is lazy and runs only when LeesDataRegels enumerates
            // it, which is why the reading itself still falls inside this try. Each physical line
            // reports the stream position when progress is wanted and the stream can seek. Lines
            // that are empty after trimming are dropped before logical lines are merged under the
            // same size limit.
            IEnumerable<string> logischeRegels = TekstRegelOntleder.SamenvoegLogischeRegelsLui(
                TekstRegelStroom.LeesRegels(stroom, toewijzing.Tekenset, blokGrootte, grootsteRegel, ct)
                    .Select(r => { if (voortgang != null && stroom.CanSeek) { melder.Meld(stroom.Position, false); } return r; })
                    .Where(r => r.Trim().Length > 0),
                toewijzing.Indeling, grootsteRegel);
            // The header is skipped after blank lines are removed, so it is the first non-blank
            // logical line, not necessarily the first line of the file.
            IEnumerable<string> dataRegels = toewijzing.HeeftKopregel
                ? logischeRegels.Skip(1)
                : logischeRegels;
            IBronInhoud inhoud = LeesDataRegels(dataRegels, toewijzing, opslag);
            melder.Klaar();
            return inhoud;
        }
        catch (SqliteException fout)
        {
            opslag.Dispose();
            // SQLite errors are turned into a read error by Werkbestand.NaarLeesfout once the
            // store is closed.
            throw Werkbestand.NaarLeesfout(fout);
        }
        catch
        {
            // Any other exception is rethrown unchanged after the store is closed.
            opslag.Dispose();
            throw;
        }
    }

    /// <summary>
    /// De totale lengte van de stroom in bytes, of 0 voor een stroom zonder lengte.
    /// </summary>
    private static long TotaalBytes(Stream stroom)
    {
        try
        {
            // Length is asked only of seekable streams; one that still throws
            // NotSupportedException counts as having no length, giving 0.
            return stroom.CanSeek ? stroom.Length : 0L;
        }
        catch (NotSupportedException)
        {
            return 0L;
        }
    }

    /// <summary>
    /// Schrijft de regels uit naar een opslag.
    /// </summary>
    private static IBronInhoud LeesDataRegels(IEnumerable<string> dataRegels, TekstToewijzing toewijzing, ILeesOpslag opslag)
    {
        // Only the first mapping of each kind counts; a second Voornaam column, for example, is
        // ignored.
        TekstKolomToewijzing? voornaamKolom = toewijzing.VanSoort(TekstVeldSoort.Voornaam).FirstOrDefault();
        TekstKolomToewijzing? achternaamKolom = toewijzing.VanSoort(TekstVeldSoort.Achternaam).FirstOrDefault();
        TekstKolomToewijzing? naamKolom = toewijzing.VanSoort(TekstVeldSoort.Naam).FirstOrDefault();
        TekstKolomToewijzing? tussenvoegselsKolom = toewijzing.VanSoort(TekstVeldSoort.Tussenvoegsels).FirstOrDefault();
        TekstKolomToewijzing? datumKolom = toewijzing.VanSoort(TekstVeldSoort.Datum).FirstOrDefault();
        TekstKolomToewijzing? tijdKolom = toewijzing.VanSoort(TekstVeldSoort.Tijd).FirstOrDefault();
        TekstKolomToewijzing? tijdzoneKolom = toewijzing.VanSoort(TekstVeldSoort.Tijdzone).FirstOrDefault();
        TekstKolomToewijzing? plaatsKolom = toewijzing.VanSoort(TekstVeldSoort.Plaats).FirstOrDefault();
        TekstKolomToewijzing? landKolom = toewijzing.VanSoort(TekstVeldSoort.Land).FirstOrDefault();
        TekstKolomToewijzing? breedteKolom = toewijzing.VanSoort(TekstVeldSoort.Breedtegraad).FirstOrDefault();
        TekstKolomToewijzing? lengteKolom = toewijzing.VanSoort(TekstVeldSoort.Lengtegraad).FirstOrDefault();
        // Notes are the exception: every Notities column is kept, in mapping order.
        List<TekstKolomToewijzing> notitieKolommen = toewijzing.VanSoort(TekstVeldSoort.Notities).ToList();
        TekstKolomToewijzing? mapKolom = toewijzing.VanSoort(TekstVeldSoort.Map).FirstOrDefault();
        TekstKolomToewijzing? submapKolom = toewijzing.VanSoort(TekstVeldSoort.Submap).FirstOrDefault();

        // Messages are collected in two lists, field errors and folder errors, and handed to the
        // store after each row.
        var leesMeldingen = new List<Melding>();
        var mapMeldingen = new List<Melding>();
        var mapBouwer = new TekstMapBouwer();
        // volgnummer numbers data rows from 1 after blank lines and the header are gone; it is the
        // first BronPersoon argument and is passed to each Melding.
        int volgnummer = 0;

        foreach (string regel in dataRegels)
        {
            volgnummer++;
            IReadOnlyList<string> velden = TekstRegelOntleder.Ontleed(regel, toewijzing.Indeling);
            // Waarde gives the trimmed field of a mapped column, or an empty string when the
            // column is unmapped or the row too short. With three fields, a column at index 5
            // yields an empty string, so short rows do not throw.
            string Waarde(TekstKolomToewijzing? kolom) => kolom is not null && kolom.KolomIndex < velden.Count
                ? velden[kolom.KolomIndex].Trim()
                : string.Empty;

            (string voornaam, string? tussenvoegsels, string achternaam) = LeesNaam(
                Waarde(voornaamKolom), Waarde(achternaamKolom), Waarde(tussenvoegselsKolom),
                Waarde(naamKolom), voornaamKolom, achternaamKolom, naamKolom);
            // First and last name are joined with one space, skipping blank parts; the result
            // labels this row's messages and is not stored.
            string weergavenaam = string.Join(' ', new[] { voornaam, achternaam }.Where(d => !string.IsNullOrWhiteSpace(d)));
            if (weergavenaam.Length == 0)
            {
                // A row without a name is labelled, for the seventh data row, as Tekstregel 7.
                weergavenaam = $"Tekstregel {volgnummer}";
            }

            (DateTime? datum, bool geenTijd) = LeesMoment(Waarde(datumKolom), Waarde(tijdKolom), datumKolom, toewijzing.DatumVolgorde, weergavenaam, volgnummer, leesMeldingen);
            TimeSpan? tijdzone = LeesTijdzone(Waarde(tijdzoneKolom), tijdzoneKolom, weergavenaam, volgnummer, leesMeldingen);
            (double? breedte, double? lengte) = LeesCoordinaten(Waarde(breedteKolom), Waarde(lengteKolom), breedteKolom, lengteKolom, weergavenaam, volgnummer, leesMeldingen);
            var notitieDelen = notitieKolommen
                .Select(Waarde)
                .Where(v => v.Length > 0)
                .ToList();
            // The folder builder turns folder and subfolder text into a possibly null folder id
            // and reports problems in mapMeldingen; its folders go into the final result.
            int? mapId = mapBouwer.VoegToe(Waarde(mapKolom), Waarde(submapKolom), mapMeldingen);

            // Empty place and country become null; non-empty note fields from several columns are
            // joined with a line break.
            opslag.VoegPersoonToe(new BronPersoon(
                volgnummer, voornaam, tussenvoegsels, achternaam, mapId, datum, tijdzone, breedte, lengte,
                Waarde(plaatsKolom) is { Length: > 0 } p ? p : null,
                Waarde(landKolom) is { Length: > 0 } l ? l : null,
                notitieDelen.Count > 0 ? string.Join(Environment.NewLine, notitieDelen) : null,
                geenTijd, null, false));
            // Flushing after every row keeps the message lists short however long the file is.
            Spoel(opslag, MeldingStroom.TekstRij, leesMeldingen);
            Spoel(opslag, MeldingStroom.TekstMap, mapMeldingen);
        }

        return opslag.MaakInhoud(mapBouwer.Mappen, false, null, null);
    }

    /// <summary>
    /// Geeft de verzamelde meldingen door aan de opslag en maakt de lijst leeg.
    /// </summary>
    private static void Spoel(ILeesOpslag opslag, MeldingStroom stroom, List<Melding> meldingen)
    {
        // An empty list is not passed on, so rows without messages cause no store call.
        if (meldingen.Count == 0)
        {
            return;
        }
        opslag.Voeg(stroom, meldingen);
        meldingen.Clear();
    }

    /// <summary>
    /// Bepaalt voornaam, tussenvoegsels en achternaam uit de toegewezen naamkolommen.
    /// </summary>
    private static (string voornaam, string? tussenvoegsels, string achternaam) LeesNaam(string voornaam, string achternaam, string tussenvoegsels, string naam, TekstKolomToewijzing? voornaamKolom, TekstKolomToewijzing? achternaamKolom, TekstKolomToewijzing? naamKolom)
    {
        // Mapping either a first- or last-name column selects the split form, even if both fields
        // are empty on this row. In that case the whole-name column is ignored and an empty infix
        // becomes null.
        if (voornaamKolom is not null || achternaamKolom is not null)
        {
            return (voornaam, tussenvoegsels.Length > 0 ? tussenvoegsels : null, achternaam);
        }
        // Otherwise the whole name becomes the last name; with no name columns at all every part
        // is empty.
        return naamKolom is not null ? (string.Empty, null, naam) : (string.Empty, null, string.Empty);
    }

    /// <summary>
    /// Zet datum en tijd om tot het moment.
    /// </summary>
    private static (DateTime? datum, bool geenTijd) LeesMoment(string datumTekst, string tijdTekst, TekstKolomToewijzing? datumKolom, TekstDatumVolgorde? volgorde, string naam, int volgnummer, List<Melding> meldingen)
    {
        // Without a date column the row has no moment and no message.
        if (datumKolom is null)
        {
            return (null, true);
        }
        // An empty or unparseable date adds an OnleesbaarMoment message with the raw text and
        // leaves the moment empty.
        if (datumTekst.Length == 0 || !TekstDatumWaarden.Probeer(datumTekst, volgorde, out DateTime datum))
        {
            meldingen.Add(new Melding(MeldingSoort.OnleesbaarMoment, naam, datumTekst, volgnummer, null));
            return (null, true);
        }
        TimeSpan tijd = TimeSpan.Zero;
        // A missing or unparseable time is not reported: the parsed date is used as is and
        // geenTijd is true. A date with time 14:30 gives that date plus 14:30 and geenTijd false.
        bool metTijd = tijdTekst.Length > 0 && TekstTijdWaarden.Probeer(tijdTekst, out tijd);
        return (datum + (metTijd ? tijd : TimeSpan.Zero), !metTijd);
    }

    /// <summary>
    /// Leest de tijdzone als verschuiving.
    /// </summary>
    private static TimeSpan? LeesTijdzone(string tekst, TekstKolomToewijzing? kolom, string naam, int volgnummer, List<Melding> meldingen)
    {
        // An unmapped column or empty field gives no offset and no message.
        if (kolom is null || tekst.Length == 0)
        {
            return null;
        }
        // The column's OmkerenTeken flag goes to the parser; only text that fails to parse is
        // reported.
        if (TekstTijdzoneWaarden.Probeer(tekst, kolom.OmkerenTeken, out TimeSpan tijdzone))
        {
            return tijdzone;
        }
        meldingen.Add(new Melding(MeldingSoort.OffsetOnleesbaar, naam, tekst, volgnummer, null));
        return null;
    }

    /// <summary>
    /// Zet breedtegraad en lengtegraad om tot een coördinaat.
    /// </summary>
    private static (double? breedte, double? lengte) LeesCoordinaten(string breedteTekst, string lengteTekst, TekstKolomToewijzing? breedteKolom, TekstKolomToewijzing? lengteKolom, string naam, int volgnummer, List<Melding> meldingen)
    {
        // Only when both fields are empty are the coordinates left out without a message.
        if (breedteTekst.Length == 0 && lengteTekst.Length == 0)
        {
            return (null, null);
        }
        double breedte = 0d;
        double lengte = 0d;
        // Latitude is parsed with N and S and the limit 90, longitude with E and W and 180; an
        // unmapped column passes false for OmkerenTeken.
        bool breedteGoed = breedteTekst.Length > 0 && TekstCoordinaatWaarden.Probeer(breedteTekst, 'N', 'S', 90d, breedteKolom?.OmkerenTeken ?? false, out breedte);
        bool lengteGoed = lengteTekst.Length > 0 && TekstCoordinaatWaarden.Probeer(lengteTekst, 'E', 'W', 180d, lengteKolom?.OmkerenTeken ?? false, out lengte);
        if (breedteGoed && lengteGoed)
        {
            return (breedte, lengte);
        }
        // Both values must parse or neither is kept. With latitude 52.1 and an empty longitude,
        // the message text is 52.1 / and both come back null.
        meldingen.Add(new Melding(MeldingSoort.OngeldigeCoordinaat, naam, breedteTekst + " / " + lengteTekst, volgnummer, null));
        return (null, null);
    }
}
