/*
 * Reads a .cexf exchange file in several passes over one source stream and builds a paged source
 * content backed by a working store. The first pass scans the header and reports byte progress. If
 * the header says so, a second pass builds the big-number plan. Folder records are then read and
 * parsed page by page, and the whole folder list is handed over before subject pages are streamed
 * into the store. The source control object is shared by every pass: each pass ends with
 * ControleerKlaar, and a file-state snapshot taken before reading is checked again once the
 * content exists. The static helpers check parent and source references, notes, whitespace-only
 * fields and chart details, and add messages to lists the caller passes in.
 */
using System.Globalization;
using System.Text.Json;
using Alrevex.Import.Astroscoop;
using Alrevex.Import.Bron;
using Alrevex.Import.Doel;
using Alrevex.Import.Meldingen;
using Microsoft.Data.Sqlite;

namespace Alrevex.Import.Uitwissel;

/// <summary>
/// Leest een <c>.cexf</c>-bestand (Alrevex Exchange Format, versie 1) en maakt daarvan
/// het neutrale beeld <see cref="BronInhoud"/>.
/// </summary>
/// <remarks>
/// Lezen gebeurt in twee fasen: eerst wordt het hele bestand éénmaal gescand voor de kop en,
/// waar nodig, de grote getallen (zie <see cref="CexfGroteGetallenPlan"/>); daarna worden de
/// mappen en subjects pagina voor pagina ontleed en in een werkopslag gezet.
/// </remarks>
public sealed partial class UitwisselLezer : IImportBron
{
    /// <summary>
    /// Maximum number of records per page, used for both folder and subject pages.
    /// </summary>
    internal int Paginagrootte { get; init; } = Werkbestand.StandaardPaginagrootte;
    /// <summary>
    /// Byte threshold for subject pages only; folder pages are limited by record count alone.
    /// </summary>
    internal long PaginaBytes { get; init; } = Werkbestand.StandaardPaginaBytes;
    /// <summary>
    /// When set, it replaces the on-disk working store made by Werkbestand.InMap.
    /// </summary>
    internal Func<ILeesOpslag>? OpslagMaker { get; init; }
    internal string? WerkWortel { get; init; }
    internal int MeldingDrempel { get; init; } = MeldingOpslag.StandaardDrempel;
    /// <summary>
    /// Called after each parsed page with the running page count of the current section; folders
    /// and subjects each count from 1.
    /// </summary>
    internal Action<int>? NaPagina { get; init; }
    internal Func<string, Stream>? OpenBestand { get; init; }
    /// <summary>
    /// Passed to CexfBronControle as its block size.
    /// </summary>
    internal int BlokGrootte { get; init; } = CexfBlokindeling.BlokGrootte;
    /// <summary>
    /// Set only at the end of a successful LeesInOpslag; a read that fails keeps the previous
    /// value.
    /// </summary>
    internal LeesStatistiek? LaatsteStatistiek { get; private set; }

    /// <summary>
    /// Het aantal records dat tijdens de laatste leesbeurt ontleed is. Alleen voor
    /// diagnose/testen; de echte import gebruikt dit getal niet.
    /// </summary>
    internal int LaatsteRecordOntledingen { get; private set; }

    /// <summary>Werkopslag op schijf, tenzij een alternatieve maker is opgegeven (geheugen in tests); een SQLite-fout wordt een leesfout.</summary>
    private ILeesOpslag MaakBestandsopslagOfLeesfout()
        => Werkbestand.MaakOfLeesfout(() => OpslagMaker?.Invoke() ?? Werkbestand.InMap(WerkWortel, MeldingDrempel));

    /// <summary>
    /// Same as the overload below, without progress reporting.
    /// </summary>
    public Task<IBronInhoud> LeesPaginasAsync(string pad, CancellationToken ct = default)
        => LeesPaginasAsync(pad, null, ct);

    /// <summary>
    /// Runs the synchronous Lees on the thread pool; the token goes both to Task.Run, so an already
    /// cancelled token prevents the start, and to Lees itself.
    /// </summary>
    public async Task<IBronInhoud> LeesPaginasAsync(string pad,
        IProgress<Plan.ImportVoortgang>? voortgang, CancellationToken ct = default)
        => await Task.Run<IBronInhoud>(() => Lees(pad, voortgang, ct), ct).ConfigureAwait(false);

    /// <summary>
    /// The paged content is disposed when the lambda returns, so only the object built by
    /// NaarBronInhoud survives and the working store is released.
    /// </summary>
    public async Task<BronInhoud> LeesAsync(string pad, CancellationToken ct = default)
        => await Task.Run(() =>
        {
            using IBronInhoud inhoud = Lees(pad, null, ct);
            // Conversion must happen here, inside the using scope, while the store is still open.
            return inhoud.NaarBronInhoud();
        }, ct).ConfigureAwait(false);

    /// <summary>
    /// Leest het bestand synchroon, in pagina's, en houdt het werk op schijf.
    /// </summary>
    private IBronInhoud Lees(string pad, IProgress<Plan.ImportVoortgang>? voortgang, CancellationToken ct)
    {
        // Fails with a read error that names the path before any stream or store is created.
        if (!File.Exists(pad))
        {
            throw new BronLeesFoutException("Bestand niet gevonden: " + pad);
        }

        using Stream bron = OpenBronbestand(pad);
        var standVooraf = BestandsStand.Van(pad);
        var controle = new CexfBronControle(bron, BlokGrootte);

        // Eerst één scan over de hele stroom; er wordt nog geen record ontleed.
        CexfKop kop = null!;
        // Total is the stream length, or 0 when the length cannot be known in advance (see
        // LengteOf).
        var bytesMelder = new LeesVoortgangMelder(voortgang, Plan.VoortgangEenheid.Bytes, LengteOf(bron));
        bytesMelder.Meld(0);
        // kop is assigned inside the lambda; if the scan throws, LeesBron rethrows and kop is
        // never used.
        LeesBron(() =>
        {
            using CexfBronControle.RegistreerStroom registratie = controle.Registreer(bron);
            // Wraps the registered stream so that every byte the scan reads is reported to
            // bytesMelder.
            using var teller = new VoortgangStroom(registratie, bytesMelder);
            kop = CexfKopscan.Scan(teller, HerkentBufferBytes, HerkentBufferBytes, ct, GrootsteRecord);
            // The header scan may stop early; reading to the end makes this single pass cover the
            // whole stream.
            registratie.LeesTotHetEinde();
        });
        bytesMelder.Klaar();
        (CexfDocument kopDocument, List<Melding> kopMeldingen) = BeoordeelKop(kop);

        // Ordinal comparison, so a header saying "CEXF" or "Cexf" is rejected as well.
        if (!string.Equals(kopDocument.Format, "cexf", StringComparison.Ordinal))
        {
            throw new BronLeesFoutException($"Dit is geen .cexf-bestand (format='{kopDocument.Format}').");
        }

        // Zo nodig daarna de grote getallen vooraf inlezen.
        CexfGroteGetallenPlan? plan = null;
        // The big-number plan is built only when the header asks for it; controle.Open gives a
        // stream positioned at the requested offset.
        if (kop.HeeftGroteGetallen)
        {
            LeesBron(() => plan = CexfGroteGetallenPlan.Bouw(kop, off => controle.Open(off), HerkentBufferBytes, HerkentBufferBytes, ct));
            controle.ControleerKlaar();
        }

        // Without a plan, the Geen value is used, so later code can always pass groteIds along.
        CexfGroteIds groteIds = plan?.Ids ?? CexfGroteIds.Geen;

        // Dan de werkopslag op schijf, tenzij een andere maker is opgegeven.
        ILeesOpslag opslag = MaakBestandsopslagOfLeesfout();
        // Tracks whether ownership of the store has moved to the returned content; the finally
        // block disposes the store only while that has not happened.
        var opgeslagen = false;
        try
        {
            // Any exception from here, including one from LeesInOpslag, leaves opgeslagen false,
            // so the store is disposed in finally.
            IBronInhoud result = LeesInOpslag(controle, ct, kop, kopDocument, kopMeldingen, plan, groteIds, opslag, voortgang);
            try
            {
                // Fails if the file changed between the snapshot and now, so content read from a
                // changing file is not returned.
                standVooraf.ControleerOngewijzigd(pad, ".cexf");
            }
            catch
            {
                // Set before disposing result, because result owns the store; this keeps finally
                // from disposing the store a second time.
                opgeslagen = true; // de inhoud bezit de opslag al
                result.Dispose();
                throw;
            }

            opgeslagen = true;
            return result;
        }
        catch (SqliteException ex)
        {
            // SQLite errors from store work are turned into the import's read error.
            throw Werkbestand.NaarLeesfout(ex);
        }
        finally
        {
            if (!opgeslagen)
            {
                opslag.Dispose();
            }
        }
    }

    /// <summary>
    /// Leest eerst de mappen en daarna de subjects pagina voor pagina in de opslag.
    /// </summary>
    private IBronInhoud LeesInOpslag(CexfBronControle controle, CancellationToken ct, CexfKop kop,
        CexfDocument kopDocument, IReadOnlyList<Melding> kopMeldingen, CexfGroteGetallenPlan? plan, CexfGroteIds groteIds,
        ILeesOpslag opslag, IProgress<Plan.ImportVoortgang>? voortgang = null)
    {
        // Subject progress counts persons against the header's subject count.
        var subjectMelder = new LeesVoortgangMelder(voortgang, Plan.VoortgangEenheid.Personen, kop.AantalSubjects);
        subjectMelder.Meld(0);
        var verwerking = new Verwerking(this, opslag, groteIds);
        // Header messages go to processing first, with a version warning ahead of the scan's own
        // messages.
        verwerking.Kopmeldingen(KopMeldingen(kopDocument.Version, kopMeldingen));

        // Versions above 1 still parse; the folder and subject readers get false here, and
        // KopMeldingen adds a warning. For example, version 2 gives CexfVersieNieuwer with the
        // text "2".
        bool bekendeVersie = kopDocument.Version <= 1;
        var mappenPaginas = 0;
        var subjectPaginas = 0;
        var ontledingen = 0;
        var mapLezer = new CexfFolderLezer(verwerking, plan, bekendeVersie);
        var subjectLezer = new CexfSubjectLezer(verwerking, plan, bekendeVersie);

        var mappen = new List<CexfFolder>();
        if (kop.FoldersBegin >= 0)
        {
            var pagina = new List<byte[]>();
            var begin = 0;
            LeesBron(() =>
            {
                controle.LeesOpnieuw(kop.FoldersBegin, s =>
                {
                    // Yields raw records from the folder section, up to the header's folder count.
                    foreach (byte[] record in new CexfRecordReeksBieder(s, 0, (int)kop.AantalMappen, ct, HerkentBufferBytes, GrootsteRecord))
                    {
                        pagina.Add(record);
                        // Folder pages close on record count only; begin is the index of the
                        // page's first record in the whole section.
                        if (pagina.Count == Paginagrootte)
                        {
                            mappen.AddRange(mapLezer.OntleedPagina(pagina, begin));
                            begin += pagina.Count;
                            pagina.Clear();
                            mappenPaginas++;
                            // A full page always holds exactly Paginagrootte records, so this
                            // equals pagina.Count.
                            ontledingen += Paginagrootte;
                            NaPagina?.Invoke(mappenPaginas);
                        }
                    }
                });
            });
            // The pass is checked as complete before the remaining partial page is parsed.
            controle.ControleerKlaar();
            VerwerkLaatsteMappen();

            void VerwerkLaatsteMappen()
            {
                // Handles the last partial page. With Paginagrootte 100 and 250 folders, pages of
                // 100, 100 and 50 give three pages and 250 parsed records.
                if (pagina.Count > 0)
                {
                    mappen.AddRange(mapLezer.OntleedPagina(pagina, begin));
                    mappenPaginas++;
                    ontledingen += pagina.Count;
                    NaPagina?.Invoke(mappenPaginas);
                }
            }
        }

        // All folders are handed over in one call, before any subject page is processed.
        verwerking.Mappen(mappen);

        if (kop.SubjectsBegin >= 0)
        {
            var pagina = new List<byte[]>();
            long bytesInPagina = 0;
            var begin = 0;
            LeesBron(() =>
            {
                controle.LeesOpnieuw(kop.SubjectsBegin, s =>
                {
                    foreach (byte[] record in new CexfRecordReeksBieder(s, 0, kop.AantalSubjects, ct, HerkentBufferBytes, GrootsteRecord))
                    {
                        pagina.Add(record);
                        bytesInPagina += record.LongLength;
                        // Een pagina is vol bij het maximale aantal records of bytes.
                        if (pagina.Count == Paginagrootte || bytesInPagina >= PaginaBytes)
                        {
                            // Unlike folders, each subject page is passed to processing at once
                            // and not kept in memory.
                            verwerking.Pagina(subjectLezer.OntleedPagina(pagina, begin));
                            begin += pagina.Count;
                            ontledingen += pagina.Count;
                            pagina.Clear();
                            // The byte count restarts with each page, just as the record list
                            // does.
                            bytesInPagina = 0;
                            subjectPaginas++;
                            NaPagina?.Invoke(subjectPaginas);
                            subjectMelder.Meld(begin);
                        }
                    }
                });
            });
            controle.ControleerKlaar();
            VerwerkLaatsteSubjects();

            void VerwerkLaatsteSubjects()
            {
                // Parses the leftover records that never filled a page; begin already points past
                // every full page.
                if (pagina.Count > 0)
                {
                    verwerking.Pagina(subjectLezer.OntleedPagina(pagina, begin));
                    subjectPaginas++;
                    ontledingen += pagina.Count;
                    NaPagina?.Invoke(subjectPaginas);
                }
            }
        }
        subjectMelder.Klaar();

        LaatsteStatistiek = new LeesStatistiek(mappenPaginas, subjectPaginas);
        LaatsteRecordOntledingen = ontledingen;
        // The header's surrogate data is used only at this closing step.
        return verwerking.Afronden(kop.Surrogaten);
    }

    /// <summary>De stroomlengte (bytes op schijf) — 0 als die vooraf niet bekend is.</summary>
    private static long LengteOf(Stream stroom)
    {
        // Streams that cannot seek, or that throw NotSupportedException from Length, give 0, which
        // means an unknown total for progress.
        try { return stroom.CanSeek ? stroom.Length : 0; }
        catch (NotSupportedException) { return 0; }
    }

    private static List<Melding> KopMeldingen(long versie, IReadOnlyList<Melding> meldingen)
    {
        var result = new List<Melding>();
        // Only a version above 1 adds a message; that message comes before the header messages
        // that are passed in.
        if (versie > 1)
        {
            result.Add(new Melding(MeldingSoort.CexfVersieNieuwer, null, versie.ToString(CultureInfo.InvariantCulture)));
        }

        result.AddRange(meldingen);
        return result;
    }

    private static void LeesBron(Action lees)
    {
        try
        {
            lees();
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            throw NietLeesbaar(ex);
        }
    }

    private static bool SneuveltOpAantalOuders(BronHoroscoop horoscoop, IReadOnlyList<CexfChartReference> parents, List<Melding> meldingen)
    {
        // Parent rules apply only to synastry, composite and combine charts; for other kinds this
        // reports nothing and returns false.
        if (horoscoop.Soort is not (BronHoroscoopSoort.Synastrie or BronHoroscoopSoort.Composiet
            or BronHoroscoopSoort.Combine))
        {
            return false;
        }

        // A "source" role among the parents is invalid for these kinds, whatever the parent count
        // is.
        if (parents.Any(ouder => string.Equals(ouder.Role, "source", StringComparison.Ordinal)))
        {
            meldingen.Add(new Melding(MeldingSoort.CexfWaardeOngeldig, horoscoop.Label, "parents.role", horoscoop.PersoonId));
            return true;
        }

        // Only exact, case-sensitive "parent" roles count; blank or other roles are not included.
        var aantal = parents.Count(ouder => string.Equals(ouder.Role, "parent", StringComparison.Ordinal));
        if (aantal <= MaximaalAantalOuders)
        {
            return false;
        }

        // Reports the actual count when it is above the allowed maximum; true tells the caller the
        // chart falls on this check.
        meldingen.Add(new Melding(MeldingSoort.CexfOudersAantalOnjuist, horoscoop.Label, aantal.ToString(CultureInfo.InvariantCulture), horoscoop.PersoonId));
        return true;
    }

    private static void MeldLegeRollen(BronHoroscoop horoscoop, IReadOnlyList<CexfChartReference> parents, List<Melding> meldingen)
    {
        if (horoscoop.Soort is not (BronHoroscoopSoort.Synastrie or BronHoroscoopSoort.Composiet
            or BronHoroscoopSoort.Combine))
        {
            return;
        }
        // One message per parent whose role is present but consists only of whitespace; a null
        // role gives no message.
        foreach (CexfChartReference c in parents.Where(p => IsLeegMaarAanwezig(p.Role)))
        {
            meldingen.Add(new Melding(MeldingSoort.CexfVeldLeeg, horoscoop.Label, "parents.role", horoscoop.PersoonId));
        }
    }

    private static void MeldLegeBronnen(BronHoroscoop horoscoop, IReadOnlyList<CexfChartReference> bronnen, List<Melding> meldingen)
    {
        // Same as MeldLegeRollen but for source references, and for any chart kind.
        foreach (CexfChartReference c in bronnen.Where(b => IsLeegMaarAanwezig(b.Role)))
        {
            meldingen.Add(new Melding(MeldingSoort.CexfVeldLeeg, horoscoop.Label, "parents.role", horoscoop.PersoonId));
        }
    }

    private static void ToetsBronnenLokaal(BronHoroscoop horoscoop, IReadOnlyList<CexfChartReference> bronnen, KaartUitvoer uitvoer)
    {
        foreach (CexfChartReference c in bronnen)
        {
            // References with a blank role are skipped; null roles count as not blank and are
            // checked.
            if (!IsLeegMaarAanwezig(c.Role))
            {
                MeldOnbekendeLeden(c.OnbekendeLeden, horoscoop.Label, horoscoop.PersoonId, uitvoer.OuderLeden);
            }
        }
    }

    private static void ToetsBronnenGlobaal(VerwijzingProgramma programma, ILeesOpslag opslag, List<Melding> meldingen, CexfGroteIds groteIds)
    {
        // Checks references against the (subject, sequence) pairs the store knows; blank
        // references are skipped.
        foreach (VerwijzingRegel c in programma.Bronnen)
        {
            if (c.Leeg)
            {
                continue;
            }
            if (!string.Equals(c.Rol, "source", StringComparison.Ordinal))
            {
                meldingen.Add(new Melding(MeldingSoort.CexfRolOnbekend, programma.Label, c.Rol, programma.PersoonId));
            }
            else if (!opslag.IsBekend(c.Subject, c.Sequence))
            {
                // Identifiers are shown in their file form through groteIds, so big numbers appear
                // as written in the file.
                meldingen.Add(new Melding(MeldingSoort.OuderKaartOnvindbaar, programma.Label, $"subject {SubjectUitBestand(groteIds, c.Subject)}, sequence {VolgnummerUitBestand(groteIds, c.Subject, c.Sequence)}", programma.PersoonId));
            }
        }
    }

    private static bool KoppelOudersLokaal(BronHoroscoop horoscoop, IReadOnlyList<CexfChartReference> parents, KaartUitvoer uitvoer)
    {
        // No parents gives false with no message, for every chart kind.
        if (parents.Count == 0)
        {
            return false;
        }
        if (horoscoop.Soort is not (BronHoroscoopSoort.Synastrie or BronHoroscoopSoort.Composiet
            or BronHoroscoopSoort.Combine))
        {
            // Parents on a chart kind that takes none are noted in Accept with their count and are
            // otherwise ignored.
            uitvoer.Accept.Add(new Melding(MeldingSoort.CexfOudersNietVanToepassing, horoscoop.Label, parents.Count.ToString(CultureInfo.InvariantCulture), horoscoop.PersoonId));
            return false;
        }
        foreach (CexfChartReference c in parents)
        {
            if (!IsLeegMaarAanwezig(c.Role))
            {
                MeldOnbekendeLeden(c.OnbekendeLeden, horoscoop.Label, horoscoop.PersoonId, uitvoer.OuderLeden);
            }
        }
        // True means parents apply to this chart; resolving them happens in KoppelOudersGlobaal.
        return true;
    }

    private static (BronKaartVerwijzing? Ouder1, BronKaartVerwijzing? Ouder2) KoppelOudersGlobaal(VerwijzingProgramma programma, ILeesOpslag opslag, List<Melding> meldingen, CexfGroteIds groteIds)
    {
        BronKaartVerwijzing? ouder1 = null;
        BronKaartVerwijzing? ouder2 = null;
        // Counts every non-blank "parent" reference, found or not, so a parent keeps its position.
        // Parents [not found, found] give (null, second reference).
        var aantal = 0;
        foreach (VerwijzingRegel c in programma.Ouders)
        {
            if (c.Leeg)
            {
                continue;
            }
            if (!string.Equals(c.Rol, "parent", StringComparison.Ordinal))
            {
                meldingen.Add(new Melding(MeldingSoort.CexfRolOnbekend, programma.Label, c.Rol, programma.PersoonId));
                continue;
            }
            BronKaartVerwijzing? verwijzing = null;
            // A reference is made only for pairs the store knows; others are reported and leave
            // that slot null.
            if (opslag.IsBekend(c.Subject, c.Sequence))
            {
                verwijzing = new BronKaartVerwijzing(c.Subject, c.Sequence);
            }
            else
            {
                meldingen.Add(new Melding(MeldingSoort.OuderKaartOnvindbaar, programma.Label, $"subject {SubjectUitBestand(groteIds, c.Subject)}, sequence {VolgnummerUitBestand(groteIds, c.Subject, c.Sequence)}", programma.PersoonId));
            }
            // A third parent onwards is checked and reported, but it fills no slot.
            switch (aantal)
            {
                case 0:
                    ouder1 = verwijzing;
                    break;
                case 1:
                    ouder2 = verwijzing;
                    break;
            }
            aantal++;
        }
        return (ouder1, ouder2);
    }

    /// <summary>
    /// Alle verwijzingen als regels, met leegheidsvlag, rol, subject en volgnummer.
    /// </summary>
    private static List<VerwijzingRegel> NaarVerwijzingRegels(IReadOnlyList<CexfChartReference> verwijzingen)
        => verwijzingen.Select(v => new VerwijzingRegel(IsLeegMaarAanwezig(v.Role), v.Role, v.Subject, v.Sequence)).ToList();

    /// <summary>
    /// De sleutels van de onbekende modifier-extensies, gescheiden door komma's, of
    /// <c>null</c> als er geen zijn.
    /// </summary>
    private static string? OnbekendeModifierExtensieSleutels(CexfChart chart)
    {
        IReadOnlyDictionary<string, JsonElement>? extensions = chart.ModifierExtensions;
        // Keys are joined with ", " in dictionary order; an empty or null dictionary gives null.
        return extensions is { Count: > 0 } ? string.Join(", ", extensions.Keys) : null;
    }

    /// <summary>
    /// Bouwt de details van een kaart; <c>null</c> als er niets te bewaren is.
    /// </summary>
    private static KaartDetails? BouwKaartDetails(CexfChart chart, BronHoroscoopSoort? soort, string? radixLabel, CexfSubject subject, List<Melding> meldingen, List<Melding> noten, Leescontext context)
    {
        var graden = 0.0;
        string? vraag = null;
        string? methode = null;
        // Only direction kinds and the hour-angle kind read parameters; without parameters an
        // empty dictionary stands in.
        if (soort is BronHoroscoopSoort.PrimaireDirecties or BronHoroscoopSoort.SecundaireDirecties
            or BronHoroscoopSoort.ZonneboogDirecties or BronHoroscoopSoort.TertiaireDirecties
            or BronHoroscoopSoort.MinEenDirectie or BronHoroscoopSoort.Uurhoek)
        {
            IReadOnlyDictionary<string, string> parameters = chart.Parameters ?? new Dictionary<string, string>();
            if (soort is not BronHoroscoopSoort.Uurhoek)
            {
                // For direction kinds, "age" and "direction" are read by indexer, so these keys
                // are expected to be present.
                var leeftijdTekst = parameters["age"];
                var leeftijd = double.Parse(leeftijdTekst, NumberStyles.Float, CultureInfo.InvariantCulture);
                if (HeeftPrecisieVerlies(leeftijdTekst))
                {
                    meldingen.Add(new Melding(MeldingSoort.CexfPrecisieAfgerond, chart.Label ?? chart.Type, "parameters.age", subject.Id));
                }

                // A converse direction negates the age. Age "30.5" with direction "converse" gives
                // degrees −30.5; any other direction value gives 30.5.
                graden = parameters["direction"] == "converse" ? -leeftijd : leeftijd;
                // The method key is translated only for primary directions.
                if (soort == BronHoroscoopSoort.PrimaireDirecties && parameters.TryGetValue("method", out var methodeSleutel))
                {
                    methode = AlrevexRekenwijze.AlrevexMethodeVoor(methodeSleutel);
                }
            }
            else
            {
                parameters.TryGetValue("question", out vraag);
            }
        }

        // A null kind means the radix chart; only derived charts are checked for computation
        // parameters that were not recorded.
        if (soort.HasValue)
        {
            List<string>? nietVastgelegd = NietVastgelegdeRekenparameters(chart);
            if (nietVastgelegd is { Count: > 0 })
            {
                meldingen.Add(new Melding(MeldingSoort.CexfRekenparameterNietVastgelegd, chart.Label ?? chart.Type, string.Join(", ", nietVastgelegd), subject.Id));
            }
        }

        // Radix charts are named by the subject's display name, derived charts by their chart
        // name.
        MeldEigenRekenwijze(chart, soort is null ? subject.DisplayName : KaartNaam(chart), subject, meldingen, context);
        MeldKnoopVarianten(chart, soort is null ? subject.DisplayName : KaartNaam(chart), subject, meldingen, context);
        (AlrevexZodiacSysteem zodiacSysteem, AlrevexAyanamsa ayanamsa) = VerwerkAstronomie(chart, soort, radixLabel, subject, meldingen);
        (string? rulerOverridesJson, int? rulerOverridesAlrevexSchemaVersie) = VerwerkAlrevexRulerOverridesExtensie(chart);

        // Under local mean time the time zone is dropped, and IsLmt carries the information
        // instead.
        var isLmt = chart.Time?.Standard == "lmt";
        var result = new KaartDetails(isLmt ? null : chart.Time?.TimeZone, chart.Location?.Altitude,
            vraag, graden, methode, rulerOverridesJson, rulerOverridesAlrevexSchemaVersie, BouwBronNotities(chart.Notes, subject, noten, context.Nu), radixLabel, (int)zodiacSysteem, (int)ayanamsa, IsLmt: isLmt);
        // An empty details object becomes null, so nothing is stored for it.
        return result.IsLeeg ? null : result;
    }

    /// <summary>
    /// Leest de extensie <c>nl.alrevex.rulerOverrides</c>: de ruwe JSON van <c>data</c> en de
    /// schemaversie, of <c>(null, null)</c> als die ontbreekt of niet te lezen is.
    /// </summary>
    private static (string? RulerOverridesJson, int? RulerOverridesAlrevexSchemaVersie) VerwerkAlrevexRulerOverridesExtensie(CexfChart chart)
    {
        IReadOnlyDictionary<string, JsonElement>? extensions = chart.Extensions;
        if (extensions is null || !extensions.TryGetValue("nl.alrevex.rulerOverrides", out JsonElement extensie))
        {
            return (null, null);
        }

        try
        {
            CexfAlrevexRulerOverridesWaarde? waarde = JsonSerializer.Deserialize(extensie, CexfJsonContext.Default.CexfAlrevexRulerOverridesWaarde);
            // Undefined means "data" was absent in the extension object; that case, like invalid
            // JSON, gives (null, null).
            return waarde is null || waarde.Data.ValueKind == JsonValueKind.Undefined
                ? (null, null)
                : (waarde.Data.GetRawText(), waarde.SchemaVersion);
        }
        catch (JsonException)
        {
            return (null, null);
        }
    }

    private static (AlrevexZodiacSysteem, AlrevexAyanamsa) VerwerkAstronomie(CexfChart chart, BronHoroscoopSoort? soort, string? radixLabel, CexfSubject subject, List<Melding> meldingen)
    {
        // Zonder bruikbaar element geldt de standaardwaarde.
        AlrevexZodiacSysteem zodiacSysteem = CexfAstronomieVertaling.SysteemVoor(chart.ZodiacSystem).GetValueOrDefault();
        AlrevexAyanamsa ayanamsa = CexfAstronomieVertaling.AyanamsaVoor(chart.Ayanamsa).GetValueOrDefault();
        return (zodiacSysteem, ayanamsa);
    }

    private static string KaartOmschrijving(CexfChart chart, BronHoroscoopSoort? soort, string? radixLabel)
    {
        string? label;
        if (soort is null)
        {
            // Radix charts use the given label or "radix"; other charts fall back from label to
            // type to "?".
            label = radixLabel ?? "radix";
        }
        else
        {
            label = chart.Label;
            label ??= chart.Type ?? "?";
        }
        return label;
    }

    /// <summary>
    /// Zet de notities om; lege notities worden gemeld en overgeslagen. <c>null</c> als er
    /// daarna niets overblijft.
    /// </summary>
    private static List<BronNotitie>? BouwBronNotities(IReadOnlyList<CexfNote>? notes, CexfSubject subject, List<Melding> meldingen, DateTimeOffset nu)
    {
        // Null or empty input gives null, not an empty list.
        if (notes is not { Count: > 0 })
        {
            return null;
        }

        var nietLeeg = new List<CexfNote>(notes.Count);
        foreach (CexfNote note in notes)
        {
            // Only a note whose title and text are both null counts as empty; empty strings still
            // count as content.
            if (note.Title is null && note.Text is null)
            {
                meldingen.Add(new Melding(MeldingSoort.CexfNotitieLeeg, subject.DisplayName, null, subject.Id));
                continue;
            }
            MeldOnbekendeLeden(note.OnbekendeLeden, note.Title ?? subject.DisplayName, subject.Id, meldingen);
            MeldGenegeerdeLeden(note.GenegeerdeLeden, note.Title ?? subject.DisplayName, subject.Id, meldingen);
            // Een onbekend formaat wordt alleen gemeld; de notitie blijft.
            if (note.Format is not null && !CexfNoteFormaten.Alle.Contains(note.Format))
            {
                meldingen.Add(new Melding(MeldingSoort.CexfNotitieFormaatOnbekend, note.Title, note.Format, subject.Id));
            }
            nietLeeg.Add(note);
        }
        if (nietLeeg.Count == 0)
        {
            return null;
        }

        // Null title or text becomes an empty string, and a missing creation time becomes the
        // supplied nu.
        return nietLeeg.Select(n => new BronNotitie(n.Title ?? string.Empty, n.Text ?? string.Empty, n.CreatedAt ?? nu, n.UpdatedAt)).ToList();
    }

    private static bool IsLeegMaarAanwezig(string? waarde)
    {
        if (waarde is null)
        {
            return false;
        }
        // null gives false; "" gives true, because All is true on an empty string; "  " gives
        // true; " a" gives false.
        return waarde.All(IsWitruimte);
    }

    /// <summary>
    /// Of een teken als witruimte telt: de Unicode-witruimte, inclusief tab en regeleinden.
    /// </summary>
    internal static bool IsWitruimte(char teken) => teken switch
    {
        '\u0009' or '\u000A' or '\u000B' or '\u000C' or '\u000D' // tab … nieuw-regel
            or '\u0020' or '\u0085' or '\u00A0' or '\u1680'       // spatie, NEL, no-break space
            or '\u2000' or '\u2001' or '\u2002' or '\u2003' or '\u2004' or '\u2005' or '\u2006'
            or '\u2007' or '\u2008' or '\u2009' or '\u200A'       // en/em-spaties
            or '\u2028' or '\u2029' or '\u202F' or '\u205F' or '\u3000' => true,
        _ => false,
    };

    private static string? EersteLegeVeld(params (string Veld, string? Waarde)[] velden)
    {
        // Returns the name of the first field whose value is present but blank; null values are
        // passed over. (("a", null), ("b", " ")) gives "b".
        foreach ((var veld, string? waarde) in velden)
        {
            if (IsLeegMaarAanwezig(waarde))
            {
                return veld;
            }
        }
        return null;
    }

    private static (string GivenName, string FamilyName) NaarNaamdelen(CexfSubject subject)
    {
        var givenName = subject.GivenName ?? string.Empty;
        var familyName = subject.FamilyName;
        // When both name parts are null or empty, the display name becomes the family name. Given
        // "", family null and display "X" give ("", "X").
        if (string.IsNullOrEmpty(givenName) && string.IsNullOrEmpty(familyName))
        {
            familyName = subject.DisplayName;
        }

        return (givenName, familyName ?? string.Empty);
    }

    /// <summary>
    /// Only exact lowercase keys match; "Aries" or an unknown key gives null.
    /// </summary>
    private static Seizoenspunt? SleutelNaarSeizoenspunt(string sleutel) => sleutel switch
    {
        "aries" => Seizoenspunt.Lentepunt,
        "cancer" => Seizoenspunt.Zomerpunt,
        "libra" => Seizoenspunt.Herfstpunt,
        "capricorn" => Seizoenspunt.Winterpunt,
        _ => null,
    };

    /// <summary>
    /// Beoordeelt de kop: leest het kopdocument uit het skelet van de gescande kop
    /// (zie <see cref="CexfKopscan"/>).
    /// </summary>
    internal static (CexfDocument Kop, List<Melding> Meldingen) BeoordeelKop(CexfKop kop)
    {
        // The document is disposed on return, so whatever LeesKopDocument returns must not depend
        // on elements of this document.
        ArgumentNullException.ThrowIfNull(kop);
        using JsonDocument document = JsonDocument.Parse(CexfKopscan.Skelet(kop));
        return LeesKopDocument(document.RootElement);
    }
}
