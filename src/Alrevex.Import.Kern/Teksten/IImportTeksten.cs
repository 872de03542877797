/*
 * Declares the contract through which the import window and its report get every visible text for
 * one language, so the interface holds no text itself and each implementation must supply a full
 * set. Fixed texts are read-only string properties. Texts that depend on run-time values are
 * methods that take those values (counts, paths, reasons, enum members or exception objects) and
 * return the finished sentence. Cultuur pairs each text set with the culture used to format
 * numbers and dates. The members are grouped in the order of the wizard steps, ending with closing
 * and the report.
 */
using Alrevex.Import.Tekst;

namespace Alrevex.Import.Teksten;

/// <summary>
/// Alle zichtbare tekst van het importvenster en van de rapportage eromheen, per taal.
/// </summary>
public interface IImportTeksten
{
    /// <summary>De taalcode van deze uitvoering, bij voorbeeld "nl".</summary>
    string TaalCode { get; }

    /// <summary>De naam van de taal in die taal zelf, bij voorbeeld "Nederlands".</summary>
    string TaalNaam { get; }

    /// <summary>Hoe in deze taal getallen en data eruitzien.</summary>
    System.Globalization.CultureInfo Cultuur { get; }

    string VensterTitel { get; }
    string TzdbOntbreekt { get; }
    string RapportTzdbIngebouwd { get; }

    string KopScheiding { get; }

    /// <summary>
    /// Each step heading receives its position and the total number of steps from the caller, so no
    /// language text fixes which position a step has. All eight Stap methods share this signature.
    /// </summary>
    string StapProgramma(int nummer, int totaal);
    string StapBron(int nummer, int totaal);
    string StapToewijzing(int nummer, int totaal);
    string StapAnalyse(int nummer, int totaal);
    string StapPincodes(int nummer, int totaal);
    string StapVragensteller(int nummer, int totaal);
    string StapDoel(int nummer, int totaal);
    string StapUitvoeren(int nummer, int totaal);

    // ---- stap pincodes ------------------------------------------------------

    string PincodesUitleg { get; }
    string PincodeMapKop { get; }
    string PincodeNieuweKop { get; }
    string PincodeWatermerk { get; }
    string PincodeOnvolledig { get; }

    // ---- vragensteller ------------------------------------------------------

    string VragenstellerUitleg { get; }
    string VragenstellerBestaande { get; }
    string VragenstellerNieuwe { get; }
    string VragenstellerOverslaan { get; }
    string VragenstellerKiesWatermerk { get; }
    string VragenstellerNaamWatermerk { get; }
    string VragenstellerVoorAlleVolgende { get; }
    string VragenstellerUitDezeImport { get; }
    string VragenstellerOnvolledig { get; }
    string VragenstellerZoekLabel { get; }
    string VragenstellerZoekMeer(int aantal);
    string VragenstellerZoekGeenResultaat { get; }
    string VragenstellerAllesVoorgesteld { get; }
    /// <summary>
    /// Unlike the int count of VragenstellerZoekMeer, these counts are long, so callers can pass
    /// totals beyond the int range without narrowing them.
    /// </summary>
    string VragenstellerVeelUurhoeken(long aantal);
    string VragenstellerNogTeKiezen(long aantal);
    string FictieveVragenstellerNotitieTitel { get; }
    string FictieveVragenstellerNotitie { get; }

    // ---- knoppen ------------------------------------------------------------

    string Vorige { get; }
    string Volgende { get; }
    string Importeren { get; }
    string Sluiten { get; }

    string Bladeren { get; }

    string CexfInformatieLink { get; }
    /// <summary>
    /// The address is passed in, so the failure text can show the link that could not be opened,
    /// for example one for which IExterneLinkOpener.OpenAsync returned false.
    /// </summary>
    string CexfInformatieOpenenMislukt(string url);

    // ---- stap programma -----------------------------------------------------

    string ProgrammaUitleg { get; }

    /// <summary>De naam waarmee een import-sleutel aan de gebruiker wordt voorgesteld.</summary>
    string ProgrammaNaam(string sleutel);

    /// <summary>
    /// Like ProgrammaNaam and BestandUitleg, this is looked up by the import key string, so an
    /// implementation needs a text for every key the program step offers.
    /// </summary>
    string ProgrammaToelichting(string sleutel);

    /// <summary>De regel onder het bestandsveld voor dit programma.</summary>
    string BestandUitleg(string sleutel);

    // ---- stap bron ----------------------------------------------------------

    string BronUitleg { get; }

    string BronWatermerk { get; }
    string BronNogGeenBestand { get; }
    string BronNietHerkend { get; }
    /// <summary>
    /// Both values arrive already expressed in MiB as long integers. The line variant below
    /// receives only the limit, not the actual length.
    /// </summary>
    string BronRecordTeGroot(long lengteMiB, long grensMiB);
    string BronRegelTeGroot(long grensMiB);
    /// <summary>
    /// The reason strings here and in the following failure texts are caller-supplied explanations
    /// that are embedded into the sentence, rather than exception objects.
    /// </summary>
    string BronBestandNietLeesbaar(string reden);
    string BronBestandGeheugenTekort { get; }
    string BronBestandGewijzigd { get; }
    string BronWerkbestandNietTeMaken(string reden);
    string BronBestandOnverwachteFout(string reden);
    string PlanOnverwachteFout(string reden);
    string BronAutomatischGevondenGekozen(string programmaNaam, string pad);
    string BronAutomatischGevondenOnbekend(string programmaNaam, string pad);
    /// <summary>
    /// Counts of persons, folders and horoscopes come in as int, while the progress text
    /// VoortgangPersonen uses long.
    /// </summary>
    string BronGevonden(int personen, int mappen, int horoscopen);
    string BronWaarvanVerweesd(int aantal);
    string BronTekstHerkend { get; }

    // ---- stap toewijzing ----------------------------------------------------

    string ToewijzingUitleg { get; }
    string ToewijzingVoorbeeldKop { get; }
    string ToewijzingTekensetKop { get; }

    /// <summary>De tekenset-regel als de tekenset alleen gegokt is.</summary>
    string ToewijzingTekensetAanname(string tekenset);

    /// <summary>De tekenset-regel als de tekenset zeker herkend is.</summary>
    string ToewijzingTekensetZeker(string tekenset);

    /// <summary>De regel die verschijnt zodra de herkende en de gekozen tekenset verschillen.</summary>
    string ToewijzingTekensetHandmatig(string herkend, string gekozen);

    /// <summary>De getoonde naam van de tekenset UTF-8.</summary>
    string ToewijzingTekensetUtf8 { get; }

    /// <summary>Idem, voor Windows-1252.</summary>
    string ToewijzingTekensetWindows1252 { get; }
    string ToewijzingScheidingstekenKop { get; }
    string ToewijzingKomma { get; }
    string ToewijzingPuntkomma { get; }
    string ToewijzingTab { get; }
    string ToewijzingVasteBreedte { get; }

    string ToewijzingVasteBreedteWatermerk { get; }

    string ToewijzingVasteBreedteUitleg { get; }

    string ToewijzingScheidingstekenOnzeker { get; }

    string ToewijzingKopregelLabel { get; }

    string ToewijzingKopregelToelichting { get; }

    /// <summary>
    /// Builds a heading for a column that has none, from the column number the caller passes.
    /// Whether that number counts from zero or one is decided by the caller.
    /// </summary>
    string ToewijzingKolomZonderKop(int nummer);

    /// <summary>De naam waarmee een soort veld aan de gebruiker wordt voorgesteld.</summary>
    string TekstVeldSoortNaam(TekstVeldSoort soort);
    string ToewijzingOmkerenTekenLabel { get; }

    /// <summary>
    /// Two of the three TekstDatumZekerheid values have a matching text here,
    /// EenVolgordeOvergebleven and NietTeBepalen. Ondubbelzinnig has no text of its own in this
    /// interface.
    /// </summary>
    string ToewijzingDatumVolgordeKop { get; }
    string ToewijzingDatumEenOvergebleven { get; }
    string ToewijzingDatumNietTeBepalen { get; }

    /// <summary>De naam van een datumvolgorde in het keuzemenu.</summary>
    string ToewijzingDatumVolgordeNaam(TekstDatumVolgorde volgorde);

    string ToewijzingDatumOnleesbaar { get; }

    /// <summary>
    /// ToewijzingGeenPersonen is a separate fixed text next to this count, so the caller decides
    /// which of the two is shown when the count is zero.
    /// </summary>
    string ToewijzingAantalPersonen(int aantal);
    string ToewijzingGeenPersonen { get; }
    string ToewijzingMeldingenKop { get; }
    string Mappenstructuur { get; }

    // ---- stap doel ----------------------------------------------------------

    string DoelMapKop { get; }
    string GeenMappenUitleg { get; }
    string BoomOvernemen { get; }
    string OnderEenNieuweMap { get; }
    string DiepteUitleg { get; }
    string AfgeleideMeenemen { get; }

    string VoorbeeldKop { get; }
    string WaarschuwingenKop { get; }
    string BestaatAl { get; }

    string PersonenAchtervoegsel(int aantal);

    /// <summary>
    /// De samenvatting van de droogloop: personen, horoscopen/radices,
    /// afgeleide kaarten en nieuwe mappen op één regel.
    /// </summary>
    string Samenvatting(int personen, int horoscopen, int radices, int afgeleid,
        int nieuweMappen);

    string SamenvattingHergebruikt(int aantal);
    string SamenvattingBerekend(int aantal);

    string DoelUitleg { get; }
    string DoelWatermerk { get; }
    string DoelGeschikt { get; }
    string DoelWordtAangemaakt(string pad);
    string AlrevexDraaitNiet { get; }

    // ---- stap uitvoeren ----------------------------------------------------

    string TijdensImportGeslotenUitleg { get; }
    string OpnieuwControleren { get; }

    /// <summary>
    /// procesNaam is nullable, so every implementation must also produce a sentence when no process
    /// name is known.
    /// </summary>
    string SlotToelichting(Doel.SlotUitkomst uitkomst, string? procesNaam);

    /// <summary>
    /// Receives the whole DoelDatabaseFoutException rather than a message string, so an
    /// implementation can choose which of its details to show.
    /// </summary>
    string DoelDatabaseFoutRegel(Doel.DoelDatabaseFoutException fout);

    /// <summary>
    /// backupPad may be null here and in SchrijvenMislukt, ImportGeannuleerd and
    /// SchijfVolTijdensSchrijven, so each of these texts needs a form without a backup path.
    /// </summary>
    string ImportVoltooid(int personen, int horoscopen, int nieuweMappen, string? backupPad);

    string AanmakenMislukt(string pad, string foutmelding);
    string BackupMislukt(string foutmelding);
    string SchrijvenMislukt(string foutmelding, string? backupPad);
    string ImportGeannuleerd(string? backupPad);

    /// <summary>
    /// Sizes arrive in bytes as long, unlike the MiB values of the source-size texts, so any
    /// conversion to a readable unit happens in the implementation. DoelVrijeRuimte takes the same
    /// two values in the reverse order, free before needed.
    /// </summary>
    string SchijfruimteTekort(Plan.SchijfRol rol, string pad, long nodigBytes, long vrijBytes);
    string DoelVrijeRuimte(long vrijBytes, long nodigBytes);

    /// <summary>De uitkomstregel wanneer het wegschrijven zelf op een volle schijf stuitte.</summary>
    string SchijfVolTijdensSchrijven(string? backupPad, Plan.SchijfRol rol);

    // ---- stap uitvoeren: toestanden ----------------------------------------

    string Annuleren { get; }
    string BezigLezen { get; }
    string BezigVerkennen { get; }

    string BezigVoorvertonen { get; }

    string BezigPlannen { get; }

    string BezigToekennen { get; }

    string BezigSchrijven { get; }
    /// <summary>
    /// Progress is passed as raw done and total counts. For example, 250 of 1000 arrives as gedaan
    /// 250 and totaal 1000, and any percentage must be derived inside the text.
    /// </summary>
    string VoortgangPersonen(long gedaan, long totaal);
    string BronLezenGeannuleerd { get; }
    string PlanGeannuleerd { get; }

    // ---- sluiten ------------------------------------------------------------

    string BezigMetImporteren { get; }
    string BezigUitleg { get; }
    string SluitWachtOpImport { get; }
    string SluitWachtOpRapport { get; }
    string SluitWachtOpWerk { get; }
    string RapportOpslaan { get; }

    // ---- rapport ------------------------------------------------------------

    string RapportTitel(DateTime moment);
    string RapportBron { get; }
    string RapportDoel { get; }
    string RapportUitkomst { get; }

    /// <summary>De naam van een uitkomst, voor de uitkomstregel van het rapport.</summary>
    string UitkomstNaam(Plan.ImportUitkomst uitkomst);
    string RapportAangemaakt { get; }
    string RapportNieuweMappen { get; }
    string RapportPersonen { get; }
    string RapportHoroscopen { get; }
    string RapportBackup { get; }
    string RapportBackupUitleg { get; }
    string RapportWaarschuwingen(int aantal);
    /// <summary>
    /// The shown count is int but the total is long. This lets a report state, say, that 500 of
    /// 120000 messages were listed when the total exceeds what was written.
    /// </summary>
    string RapportMeldingenAfgekapt(int getoond, long totaal);
    string OnverwachteFout { get; }

    string KiesBronbestand { get; }
    string KiesDatabase { get; }
    string OndersteundeBronbestanden { get; }
    string AlrevexDatabase { get; }
    string AlleBestanden { get; }
    string Tekstbestand { get; }

    /// <summary>
    /// Formats a complete Melding into one report line, while MeldingSoortNaam supplies only the
    /// name of a MeldingSoort.
    /// </summary>
    string MeldingRegel(Meldingen.Melding melding);
    string MeldingSoortNaam(Meldingen.MeldingSoort soort);
    string BezigRapportOpslaan { get; }
    /// <summary>
    /// Like the other failure texts, this takes the reason as a plain string and embeds it in the
    /// sentence.
    /// </summary>
    string RapportOpslaanMislukt(string reden);
}
