/*
 * Provides the German texts for the import wizard and its report. Fixed labels are
 * expression-bodied properties. Parameterised messages are methods that splice counts, paths,
 * reasons, enum values, exception fields or Melding fields into German sentences. Singular and
 * plural forms are chosen by the two private Meervoud helpers. Numbers that need thousands
 * grouping, and the sizes and counts passed to Groottetekst and AantalTekst, use the de-DE culture
 * held in Cultuur; plain interpolated numbers follow the current thread culture instead. None of
 * the switches over an enum has a discard arm, so an enum value without its own arm throws
 * SwitchExpressionException at runtime.
 */
using System;
using System.Globalization;
using Alrevex.Import.Doel;
using Alrevex.Import.Meldingen;
using Alrevex.Import.Plan;
using Alrevex.Import.Tekst;

namespace Alrevex.Import.Teksten;

/// <summary>
/// German implementation of IImportTeksten. Its only state is the read-only Cultuur, set once when
/// the object is built, so the other members can be called in any order after construction and give
/// the same text for the same arguments.
/// </summary>
public sealed class TekstenDe : IImportTeksten {
	/// <summary>
	/// Two-letter language code, paired with the "de-DE" culture in Cultuur; changing one without
	/// the other would mix languages in number and date formatting.
	/// </summary>
	public string TaalCode => "de";
	/// <summary>
	/// Language name written in German itself, as it would appear in a language picker.
	/// </summary>
	public string TaalNaam => "Deutsch";

	/// <summary>
	/// Picks the singular form only when the count is exactly 1; zero and negative counts take the
	/// plural, matching German usage. Example: Meervoud(0, "Person", "Personen") gives "Personen",
	/// and Meervoud(1, …) gives "Person". Some nouns, such as "Ordner", pass the same word twice
	/// because German uses one form for both.
	/// </summary>
	private static string Meervoud(int aantal, string enkelvoud, string meervoud)
		=> aantal == 1 ? enkelvoud : meervoud;

	/// <summary>
	/// Overload for counts that arrive as text, such as Melding.Detail in the Quick*Chart export
	/// messages. The test is a plain string equality with "1", so "01", " 1", "1.0" or null all
	/// choose the plural; the count must be written without padding or leading zeros to get the
	/// singular.
	/// </summary>
	private static string Meervoud(string aantal, string enkelvoud, string meervoud)
		=> aantal == "1" ? enkelvoud : meervoud;

	/// <summary>
	/// Translates the three source table names Persgrp, Person and PersnHor into German plural
	/// nouns for the skipped-row message. Any other table name is shown unchanged, and null becomes
	/// "?" so the sentence never contains an empty pair of quotes.
	/// </summary>
	private static string AstroscoopTabelNaam(string tabel) => tabel switch {
		"Persgrp" => "Ordnern",
		"Person" => "Personen",
		"PersnHor" => "Horoskopen",
		_ => tabel ?? "?"
	};

	/// <summary>
	/// Window title; the program name comes before the colon.
	/// </summary>
	public string VensterTitel => "Alrevex: Daten importieren";
	/// <summary>
	/// Present-tense warning shown while the program runs, telling the user that the built-in time
	/// zone data are in use and how to restore the database file. RapportTzdbIngebouwd below
	/// carries the same fact in the past tense, for the saved report.
	/// </summary>
	public string TzdbOntbreekt => "Die Zeitzonendatenbank (resources/tzdb.nzd) fehlt neben diesem Programm oder ist nicht lesbar. Das Programm verwendet jetzt die eingebauten Zeitzonendaten, deren Geschichte älterer Zeitzonen (vor 1970) weniger vollständig ist, sodass alte Geburtszeiten anders ausfallen können. Installieren Sie das Programm erneut mit der Datei von der Download-Seite.";
	/// <summary>
	/// Report version of the missing time zone database notice. It begins with "Hinweis:" and has
	/// no reinstall advice, because it records what a completed import used.
	/// </summary>
	public string RapportTzdbIngebouwd => "Hinweis: Die Zeitzonendatenbank (resources/tzdb.nzd) fehlte oder war nicht lesbar. Dieser Import verwendete die eingebauten Zeitzonendaten, deren Geschichte älterer Zeitzonen (vor 1970) weniger vollständig ist.";

	/// <summary>
	/// Separator between a heading and its value: a colon and one space. Callers take it from the
	/// language object instead of writing it into their own strings.
	/// </summary>
	public string KopScheiding => ": ";

	/// <summary>
	/// Shared format for all step headings. Example: Stap(2, 5, "Datei wählen") gives "Schritt 2
	/// von 5: Datei wählen". The numbers go through plain interpolation, so they use the current
	/// thread culture, not Cultuur. The step titles start with a lower-case letter because they
	/// follow the colon.
	/// </summary>
	private static string Stap(int nummer, int totaal, string titel)
		=> $"Schritt {nummer} von {totaal}: {titel}";

	/// <summary>
	/// Each Stap… member fixes only the title. Number and total come from the caller, so the same
	/// step can show a different number when other steps are left out.
	/// </summary>
	public string StapProgramma(int nummer, int totaal) => Stap(nummer, totaal, "woher kommen Ihre Daten?");
	/// <summary>
	/// Introduces the program choice. The text promises that only the matching formats are
	/// considered once a program is chosen.
	/// </summary>
	public string ProgrammaUitleg => "Wählen Sie das Programm, in dem Ihre Daten derzeit liegen. So wissen Sie gleich, welche Datei Sie suchen müssen, und wir berücksichtigen nur die dazu passenden Formate.";
	public string ProgrammaNaam(string sleutel) => sleutel switch {
		"astroscoop" => "Astroscoop",
		"via-quickchart" => "Ein Programm, das Quick*Chart exportiert",
		"via-cexf" => "Ein Programm, das CEXF (Alrevex EXchange Format) exportiert",
		"via-aaf" => "Ein Programm, das AAF (Astrologisches Austauschformat) exportiert",
		_ => "Ich weiß es nicht"
	};

	/// <summary>
	/// Longer explanation per program key, with the same key set and fallback as ProgrammaNaam. The
	/// fallback text describes content-based detection and the manual column mapping for plain text
	/// or CSV. The texts also state which sources carry folders and derived charts, which should
	/// match what the readers actually import.
	/// </summary>
	public string ProgrammaToelichting(string sleutel) => sleutel switch {
		"astroscoop" => "Astroscoop von Hendrik Maas, herausgegeben von Uitgeverij Schors. Wir suchen Data.mdb selbst; sie liegt bei Ihren persönlichen Daten, nicht im Installationsordner. Ordner, Personen und abgeleitete Horoskope werden alle übernommen.",
		"via-quickchart" => "Solar Fire, Astrolog und Planetdance können Quick*Chart-Dateien schreiben. Suchen Sie in Ihrem Programm nach Exportieren oder Quick*Chart; Sie erhalten eine Datei mit der Endung .qck. Ordner und abgeleitete Horoskope kennt Quick*Chart nicht.",
		"via-cexf" => "So tauschen Sie Daten zwischen zwei Alrevex-Installationen und mit jedem anderen Programm aus, das das CEXF-Format exportiert. Fragen Sie nach einem Export und wählen Sie hier die erhaltene Datei. Das Format kann neben Personen auch Ordner und abgeleitete Horoskope tragen, aber das ist optional: Was genau enthalten ist, hängt davon ab, was das exportierende Programm ausgefüllt hat. Alrevex füllt alles aus.",
		"via-aaf" => "AAF wird unter anderem von Astrolog, SolaNova und AstroWorx unterstützt; Astro.com kann es nur exportieren. Suchen Sie in Ihrem Programm nach Exportieren, Austauschen oder AAF. Sie erhalten dann eine einzelne Textdatei mit Personen und Geburtsdaten. Ordner und abgeleitete Horoskope kennt AAF nicht.",
		_ => "Wählen Sie dann einfach Ihre Datei; wir versuchen, das Format am Inhalt zu erkennen. Ist es keines der bekannten Formate, aber reiner Text oder CSV, können Sie selbst angeben, was jede Spalte bedeutet. Gelingt selbst das nicht, prüfen Sie, ob Ihr Programm nach Quick*Chart, CEXF oder AAF exportieren kann."
	};

	/// <summary>
	/// File-picking hint per program key, using the same keys and fallback. Every branch ends by
	/// stating that the file is only read; the source program's branch also points to %APPDATA%
	/// rather than the install folder.
	/// </summary>
	public string BestandUitleg(string sleutel) => sleutel switch {
		"astroscoop" => "Data.mdb liegt unter %APPDATA% in einem Ordner mit dem Namen Ihrer Astroscoop-Version, zum Beispiel „Astroscoop voor Windows 7“. Nicht im Installationsordner. Es wird nur gelesen. Die Datei bleibt unverändert.",
		"via-quickchart" => "Wählen Sie die exportierte .qck-Datei. Es wird nur gelesen. Verwenden Sie Planetdance, ist dieser Export gut versteckt: Open → Rechtsklick auf einen Namen → Application → Import Export → QuickChart. Öffnen Sie dort das Menü zum Exportieren und wählen Sie zuerst Export Source (Ihre Planetdance-Datenbank), dann Export Destination (Speicherort, mit .qck hinter dem Dateinamen), und klicken Sie danach auf Execute. Die Menüleiste ist übersetzt, die Einträge darunter bleiben englisch (Stand 2026).",
		"via-cexf" => "Wählen Sie die erhaltene .cexf-Datei. Es wird nur gelesen.",
		"via-aaf" => "Wählen Sie die exportierte AAF-Datei. Es wird nur gelesen. Kommen Sie von Astro.com, steht der AAF-Text auf Ihrer Profilseite unter „Stored Astro Data“; fügen Sie ihn zunächst in eine Textdatei ein und speichern Sie sie als .aaf.",
		_ => "Wählen Sie die Datei, aus der importiert werden soll; wir versuchen, das Format am Inhalt zu erkennen. Handelt es sich um reinen Text oder CSV, können Sie im nächsten Schritt selbst angeben, was jede Spalte bedeutet. Es wird nur gelesen."
	};

	/// <summary>
	/// Title of the file-selection step; PlanOnverwachteFout quotes it as „Datei wählen“, so both
	/// must change together.
	/// </summary>
	public string StapBron(int nummer, int totaal) => Stap(nummer, totaal, "Datei wählen");
	/// <summary>
	/// Title of the column-mapping step, used for plain-text or CSV sources that match no fixed
	/// format.
	/// </summary>
	public string StapToewijzing(int nummer, int totaal) => Stap(nummer, totaal, "Spalten zuordnen");
	/// <summary>
	/// Title of the step that shows what will be imported before anything is written.
	/// </summary>
	public string StapAnalyse(int nummer, int totaal) => Stap(nummer, totaal, "prüfen, was importiert wird");
	/// <summary>
	/// Title of the step where new PINs are set for folders that were protected in the source.
	/// </summary>
	public string StapPincodes(int nummer, int totaal) => Stap(nummer, totaal, "Ordner mit PIN");
	/// <summary>
	/// Title of the step where a questioner is chosen for horary charts that have none in the file.
	/// </summary>
	public string StapVragensteller(int nummer, int totaal) => Stap(nummer, totaal, "wer die Frage stellte");
	/// <summary>
	/// Title of the step where the target database is chosen.
	/// </summary>
	public string StapDoel(int nummer, int totaal) => Stap(nummer, totaal, "Zieldatenbank wählen");

	/// <summary>
	/// Explains why source PINs are not carried over: a four-digit code can be recovered from any
	/// encrypted form that travels with the data. Leaving the field empty keeps the folder open.
	/// MeldingSoort.MapWasBeveiligd repeats the same reasoning per folder, so the two texts should
	/// agree.
	/// </summary>
	public string PincodesUitleg => "Diese Ordner waren mit einer PIN geschützt. Sie wurde nicht übernommen, und das ist Absicht: Ein vierstelliger Code lässt sich aus jeder verschlüsselten Form, die mitgeschickt wird, zurückrechnen — ihn mitzuschicken liefe also darauf hinaus, den Code selbst in der Datei zu speichern. Vergeben Sie hier einen neuen Code, oder lassen Sie das Feld leer, wenn der Ordner offen bleiben darf. Sie können das später in Alrevex jederzeit ändern.";
	/// <summary>
	/// Column heading for the folder names in the PIN table.
	/// </summary>
	public string PincodeMapKop => "Ordner";
	/// <summary>
	/// Column heading for the new PIN entry in the PIN table.
	/// </summary>
	public string PincodeNieuweKop => "Neue PIN";
	/// <summary>
	/// Placeholder text in an empty PIN field; it states the four-digit rule and that the field may
	/// stay empty.
	/// </summary>
	public string PincodeWatermerk => "4 Ziffern oder leer lassen";
	/// <summary>
	/// Message for a PIN that is not complete; it restates the four-digit length.
	/// </summary>
	public string PincodeOnvolledig => "Eine PIN besteht aus 4 Ziffern.";

	/// <summary>
	/// Explains that a horary chart needs a person as questioner, and lists the three choices:
	/// existing person, new person or skip. The fictitious birth data for a new person (1 January
	/// 1800, 12:00, Amsterdam) are written out here and again in the
	/// FictieveVragenstellerAangemaakt message, so both texts must change if those data change.
	/// </summary>
	public string VragenstellerUitleg => "Diese Stundenhoroskope haben in der Datei keinen Fragesteller. In Alrevex gehört ein Stundenhoroskop zu einer Person, denn diese Person ist der Fragesteller. Wählen Sie für jedes Stundenhoroskop, wer die Frage stellte: eine vorhandene Person, eine neue Person, oder überspringe das Horoskop. Eine neue Person erhält keine echten Geburtsdaten, sondern ein fiktives Geburtshoroskop (1. Januar 1800, 12:00 Uhr, Amsterdam), damit Alrevex das Stundenhoroskop speichern kann. Es wird nie stillschweigend eine Person gewählt.";
	/// <summary>
	/// Choice label: use a person who already exists.
	/// </summary>
	public string VragenstellerBestaande => "Vorhandene Person";
	/// <summary>
	/// Choice label: create a new person as questioner.
	/// </summary>
	public string VragenstellerNieuwe => "Neue Person";
	/// <summary>
	/// Choice label: do not import this horary chart.
	/// </summary>
	public string VragenstellerOverslaan => "Überspringen (nicht importieren)";
	/// <summary>
	/// Placeholder text for the person picker.
	/// </summary>
	public string VragenstellerKiesWatermerk => "Person wählen";
	/// <summary>
	/// Placeholder text for the name field of a new questioner.
	/// </summary>
	public string VragenstellerNaamWatermerk => "Name des Fragestellers";
	/// <summary>
	/// Checkbox label for using the same questioner for all following horary charts.
	/// </summary>
	public string VragenstellerVoorAlleVolgende => "Für alle folgenden Stundenhoroskope derselbe Fragesteller";
	/// <summary>
	/// Tag that marks people coming from the current import rather than from the database.
	/// </summary>
	public string VragenstellerUitDezeImport => "aus diesem Import";
	/// <summary>
	/// Label of the search field in the person picker.
	/// </summary>
	public string VragenstellerZoekLabel => "Person nach Namen suchen";
	/// <summary>
	/// The limit is formatted with "N0" under de-DE before it is inserted, so 1000 appears as
	/// "1.000". string.Format receives the already formatted text, so its own culture argument has
	/// no further effect on the number.
	/// </summary>
	public string VragenstellerZoekMeer(int aantal)
		=> string.Format(Cultuur, "Nur die ersten {0} Personen stehen in der Liste. Geben Sie weitere Buchstaben des Namens ein, um die Suche einzugrenzen.", aantal.ToString("N0", Cultuur));
	/// <summary>
	/// Shown when the name search finds no person.
	/// </summary>
	public string VragenstellerZoekGeenResultaat => "Es gibt keine Person mit diesem Namen.";
	/// <summary>
	/// Button text that applies the suggested questioner to every horary chart that has no choice
	/// yet.
	/// </summary>
	public string VragenstellerAllesVoorgesteld => "Den Vorschlag für alle Stundenhoroskope ohne Auswahl übernehmen";
	/// <summary>
	/// Count of standalone horary charts, grouped with "N0" under de-DE, for example 25000 as
	/// "25.000". The text tells the user that no suggestion is filled in per chart at this size,
	/// and what the bulk suggestion means: an existing person with the same name, otherwise a new
	/// person with that name.
	/// </summary>
	public string VragenstellerVeelUurhoeken(long aantal)
		=> string.Format(Cultuur, "Diese Datei enthält {0} eigenständige Stundenhoroskope. Bei so vielen wird nicht für jedes Horoskop ein Vorschlag eingetragen: Wählen Sie pro Horoskop, oder übernehmen Sie den Vorschlag (eine vorhandene Person mit demselben Namen, sonst eine neue Person mit diesem Namen) für alle Horoskope ohne Auswahl.", aantal.ToString("N0", Cultuur));
	/// <summary>
	/// Chooses between two whole format strings rather than one noun, because the verb stays the
	/// same but the noun changes. Only a count of exactly 1 is singular; 0 gives "Für 0
	/// Stundenhoroskope …".
	/// </summary>
	public string VragenstellerNogTeKiezen(long aantal)
		=> string.Format(Cultuur, aantal == 1 ? "Für {0} Stundenhoroskop wurde noch nichts gewählt." : "Für {0} Stundenhoroskope wurde noch nichts gewählt.", aantal.ToString("N0", Cultuur));
	/// <summary>
	/// Validation text for a row where no person is chosen and no name is typed.
	/// </summary>
	public string VragenstellerOnvolledig => "Wählen Sie eine Person oder geben Sie einen Namen ein.";
	/// <summary>
	/// Title of the note attached to a person with fictitious birth data.
	/// </summary>
	public string FictieveVragenstellerNotitieTitel => "Fiktive Geburtsdaten";
	/// <summary>
	/// Body of that note; it begins with the title text again, so the note still makes sense when
	/// only the body is shown.
	/// </summary>
	public string FictieveVragenstellerNotitie => "Fiktive Geburtsdaten: Diese Person wurde nur als Fragesteller eines Stundenhoroskops erfasst.";
	/// <summary>
	/// Title of the step that shows the running import.
	/// </summary>
	public string StapUitvoeren(int nummer, int totaal) => Stap(nummer, totaal, "Import läuft");

	/// <summary>
	/// Navigation button that goes back one step.
	/// </summary>
	public string Vorige => "Zurück";
	/// <summary>
	/// Navigation button that goes forward one step.
	/// </summary>
	public string Volgende => "Weiter";
	/// <summary>
	/// Button that starts the import.
	/// </summary>
	public string Importeren => "Importieren";
	/// <summary>
	/// Button that closes the window.
	/// </summary>
	public string Sluiten => "Schließen";

	/// <summary>
	/// Browse button; it ends in an ellipsis because it opens a dialog.
	/// </summary>
	public string Bladeren => "Durchsuchen…";
	/// <summary>
	/// Text of the link to information about the CEXF format.
	/// </summary>
	public string CexfInformatieLink => "Über das CEXF-Format";
	/// <summary>
	/// Shown when the link cannot be opened. The url is inserted as given, so the user can copy it
	/// by hand.
	/// </summary>
	public string CexfInformatieOpenenMislukt(string url) => "Der Link konnte nicht geöffnet werden. Öffnen Sie " + url + " selbst in Ihrem Browser.";

	/// <summary>
	/// General source hint that lists the supported file types with their extensions. The list must
	/// be kept in step with the formats named in ProgrammaNaam and ProgrammaToelichting.
	/// </summary>
	public string BronUitleg => "Wählen Sie die Datei, aus der importiert werden soll. Unterstützt: Astroscoop (Data.mdb), Quick*Chart (.qck), CEXF (.cexf) und AAF (.aaf). Es wird nur gelesen. Die Datei bleibt unverändert.";
	/// <summary>
	/// Placeholder text in the source path field.
	/// </summary>
	public string BronWatermerk => "Pfad zur Quelldatei";
	/// <summary>
	/// Shown while no source file has been chosen.
	/// </summary>
	public string BronNogGeenBestand => "Noch keine Datei ausgewählt.";

	/// <summary>
	/// Used when a file was found and chosen automatically at the program's usual location. The
	/// program name and path are inserted as given, and the user is invited to choose another file.
	/// </summary>
	public string BronAutomatischGevondenGekozen(string programmaNaam, string pad)
		=> $"Diese Datei wurde automatisch am üblichen Ort von {programmaNaam} gefunden: {pad}. " +
		   "Stimmt das nicht? Dann wählen Sie selbst eine andere Datei.";

	/// <summary>
	/// Variant for a file of that program found at the usual location and filled in; it asks
	/// whether it might be a forgotten old installation. Program name and path are inserted
	/// unchanged, with the path before the question.
	/// </summary>
	public string BronAutomatischGevondenOnbekend(string programmaNaam, string pad)
		=> $"Am üblichen Ort lag eine {programmaNaam}-Datei; sie wurde daher schon eingetragen: {pad}. Ist " +
		   "das nicht das Gesuchte, vielleicht eine vergessene alte Installation? " +
		   "Dann wählen Sie selbst eine andere Datei.";

	/// <summary>
	/// Detection failed completely: no known format, and the content does not look like readable
	/// text.
	/// </summary>
	public string BronNietHerkend => "Diese Datei lässt sich keinem der unterstützten Formate zuordnen und sieht auch nicht wie lesbarer Text aus.";
	/// <summary>
	/// Both sizes are already whole MiB values from the caller and are inserted without conversion.
	/// The message names the per-person or per-folder limit and states that nothing was imported.
	/// </summary>
	public string BronRecordTeGroot(long lengteMiB, long grensMiB)
		=> $"Diese Datei wird nicht gelesen: Eine Person oder ein Ordner ist zu groß ({lengteMiB} MiB; die Grenze liegt bei {grensMiB} MiB pro Person oder Ordner). Es wurde nichts importiert.";
	/// <summary>
	/// Same rule for a single text line that is too long; only the limit is shown, not the actual
	/// length.
	/// </summary>
	public string BronRegelTeGroot(long grensMiB)
		=> $"Diese Datei wird nicht gelesen: Eine Zeile ist zu lang (die Grenze liegt bei {grensMiB} MiB Text pro Zeile). Es wurde nichts importiert.";
	/// <summary>
	/// Prefix for a read error; the reason is appended unchanged after the colon.
	/// </summary>
	public string BronBestandNietLeesbaar(string reden) => "Die Datei konnte nicht gelesen werden: " + reden;
	/// <summary>
	/// Shown when the file does not fit in the available memory.
	/// </summary>
	public string BronBestandGeheugenTekort => "Diese Datei passt nicht in den verfügbaren Arbeitsspeicher.";

	/// <summary>
	/// The reason is placed in brackets inside the sentence, followed by advice about free disk
	/// space and a writable temp folder.
	/// </summary>
	public string BronWerkbestandNietTeMaken(string reden)
		=> "Die temporäre Arbeitsdatei konnte nicht erstellt oder beschrieben werden (" + reden + "). " +
		   "Prüfen Sie, ob auf dem Datenträger noch Speicherplatz frei ist und ob der Ordner für temporäre " +
		   "Dateien beschreibbar ist. Es wurde nichts eingelesen.";

	/// <summary>
	/// Shown when the file changed while it was being read; the user is told to wait and choose the
	/// file again. Nothing was read in.
	/// </summary>
	public string BronBestandGewijzigd => "Die Datei wurde geändert, während sie gelesen wurde. Es wurde nichts eingelesen. Warten Sie, bis das Programm, das sie aktualisiert, fertig ist, und wählen Sie die Datei dann erneut.";
	/// <summary>
	/// Catch-all read failure; the reason is placed in brackets, and the text states that nothing
	/// was imported.
	/// </summary>
	public string BronBestandOnverwachteFout(string reden) => "Das Lesen ist unerwartet fehlgeschlagen (" + reden + "). Es wurde nichts importiert. Versuchen Sie es erneut oder wählen Sie eine andere Datei.";
	/// <summary>
	/// Planning failure. It quotes the title of the file-selection step, so that step title and
	/// this text must change together.
	/// </summary>
	public string PlanOnverwachteFout(string reden) => "Der Importplan konnte nicht erstellt werden (" + reden + "). Es wurde nichts importiert. Gehen Sie zurück zum Schritt „Datei wählen“ und versuchen Sie es erneut.";

	/// <summary>
	/// Shown when the file matches no fixed format but looks like plain text or CSV, which leads
	/// into the column-mapping step.
	/// </summary>
	public string BronTekstHerkend => "Diese Datei entspricht keinem der bekannten festen Formate, sieht aber wie reiner Text oder CSV aus. Im nächsten Schritt geben Sie an, was jede Spalte bedeutet.";

	/// <summary>
	/// Counts are interpolated without grouping, so 12345 shows as "12345", unlike the "N0" texts
	/// elsewhere. Example: BronGevonden(1, 0, 2) gives "1 Person, 0 Ordner und 2 abgeleitete
	/// Horoskope gefunden".
	/// </summary>
	public string BronGevonden(int personen, int mappen, int horoscopen)
		=> $"{personen} {Meervoud(personen, "Person", "Personen")}, {mappen} {Meervoud(mappen, "Ordner", "Ordner")} und {horoscopen} {Meervoud(horoscopen, "abgeleitetes Horoskop", "abgeleitete Horoskope")} gefunden";

	/// <summary>
	/// Starts with a space and is a bracketed clause, so it only reads correctly when appended to
	/// another count text.
	/// </summary>
	public string BronWaarvanVerweesd(int aantal) => $" (davon {aantal} verwaist)";

	/// <summary>
	/// Introduction to the column-mapping step: the first lines of the file are shown, and the user
	/// says what each column holds.
	/// </summary>
	public string ToewijzingUitleg => "Diese Datei ließ sich keinem festen Format zuordnen, sieht aber wie reiner Text aus. Unten stehen die ersten Zeilen; sagen Sie uns pro Spalte, was darin steht, dann lesen wir den Rest selbst.";
	/// <summary>
	/// Heading above the preview of the first lines.
	/// </summary>
	public string ToewijzingVoorbeeldKop => "So sieht Ihre Datei aus";
	/// <summary>
	/// Heading for the character-set choice.
	/// </summary>
	public string ToewijzingTekensetKop => "Zeichensatz";
	/// <summary>
	/// Used when the character set was guessed; the text asks the user to switch if accents or
	/// umlauts look wrong. The set name is inserted as given.
	/// </summary>
	public string ToewijzingTekensetAanname(string tekenset) => "Wir vermuten " + tekenset + "; das ist nicht sicher. Wirkt ein Akzent oder Umlaut unten falsch, wählen Sie die andere Option.";
	/// <summary>
	/// Used when the character set was detected with certainty.
	/// </summary>
	public string ToewijzingTekensetZeker(string tekenset) => "Erkannt als " + tekenset + ".";
	/// <summary>
	/// Used once the user has overridden the detected character set; it shows both names so the
	/// manual choice stays visible.
	/// </summary>
	public string ToewijzingTekensetHandmatig(string herkend, string gekozen)
		=> $"Wir haben {herkend} erkannt, aber diese Auswahl ist jetzt manuell auf {gekozen} eingestellt.";
	/// <summary>
	/// Display name for UTF-8.
	/// </summary>
	public string ToewijzingTekensetUtf8 => "UTF-8";
	/// <summary>
	/// Display name for Windows-1252, with the common ANSI alias in brackets.
	/// </summary>
	public string ToewijzingTekensetWindows1252 => "Windows-1252 (ANSI)";
	/// <summary>
	/// Heading for the delimiter choice.
	/// </summary>
	public string ToewijzingScheidingstekenKop => "Trennzeichen";
	/// <summary>
	/// Delimiter option comma; the character itself is shown in brackets.
	/// </summary>
	public string ToewijzingKomma => "Komma (,)";
	/// <summary>
	/// Delimiter option semicolon; the character itself is shown in brackets.
	/// </summary>
	public string ToewijzingPuntkomma => "Semikolon (;)";
	/// <summary>
	/// Delimiter option tab.
	/// </summary>
	public string ToewijzingTab => "Tabulator";
	/// <summary>
	/// Option for fixed-width columns instead of a delimiter.
	/// </summary>
	public string ToewijzingVasteBreedte => "Feste Breite";
	/// <summary>
	/// The example "20,10,8,8" shows the expected input: one width in characters per column,
	/// separated by commas.
	/// </summary>
	public string ToewijzingVasteBreedteWatermerk => "Spaltenbreiten, zum Beispiel 20,10,8,8";
	/// <summary>
	/// Explains that the widths are given in characters, separated by commas, in the same order as
	/// the columns in the file.
	/// </summary>
	public string ToewijzingVasteBreedteUitleg => "Geben Sie die Breite jeder Spalte in Zeichen an, durch Komma getrennt, in derselben Reihenfolge wie in der Datei.";
	/// <summary>
	/// Warning shown when the chosen delimiter gives lines with different numbers of columns.
	/// </summary>
	public string ToewijzingScheidingstekenOnzeker => "Nicht jede Zeile ergibt mit diesem Trennzeichen dieselbe Spaltenzahl; prüfen Sie die Beispielzeilen unten.";
	/// <summary>
	/// Checkbox label for treating the first line as a header.
	/// </summary>
	public string ToewijzingKopregelLabel => "Die erste Zeile ist eine Kopfzeile (Spaltennamen, keine Daten)";
	/// <summary>
	/// Notes that the header checkbox was guessed from the first line and may need correcting.
	/// </summary>
	public string ToewijzingKopregelToelichting => "Dies ist eine Vermutung anhand der ersten Zeile; korrigieren Sie sie, falls sie nicht stimmt.";
	/// <summary>
	/// Fallback column title when there is no header; the number is inserted as given, for example
	/// "Spalte 3".
	/// </summary>
	public string ToewijzingKolomZonderKop(int nummer) => $"Spalte {nummer}";

	/// <summary>
	/// Label for each field kind in the column dropdowns. "Tijdzone" is named as an offset
	/// ("Abweichung") because the column holds a difference from UTC, not a zone name. A new
	/// TekstVeldSoort needs an arm here, or it throws.
	/// </summary>
	public string TekstVeldSoortNaam(TekstVeldSoort soort) => soort switch {
		TekstVeldSoort.Negeren => "Ignorieren",
		TekstVeldSoort.Naam => "Name (vollständig)",
		TekstVeldSoort.Voornaam => "Vorname",
		TekstVeldSoort.Tussenvoegsels => "Namenszusatz",
		TekstVeldSoort.Achternaam => "Nachname",
		TekstVeldSoort.Datum => "Geburtsdatum",
		TekstVeldSoort.Tijd => "Geburtszeit",
		TekstVeldSoort.Tijdzone => "Zeitzonen-Abweichung",
		TekstVeldSoort.Plaats => "Geburtsort",
		TekstVeldSoort.Land => "Land",
		TekstVeldSoort.Map => "Ordner",
		TekstVeldSoort.Submap => "Unterordner",
		TekstVeldSoort.Breedtegraad => "Breitengrad",
		TekstVeldSoort.Lengtegraad => "Längengrad",
		TekstVeldSoort.Notities => "Notizen"
	};

	/// <summary>
	/// Checkbox label that flips the sign of a coordinate column: west-positive instead of
	/// Alrevex's own east-positive convention.
	/// </summary>
	public string ToewijzingOmkerenTekenLabel => "Vorzeichen umkehren (west-positiv statt Alrevexs eigener ost-positiver Konvention)";

	/// <summary>
	/// Heading for the date-order choice.
	/// </summary>
	public string ToewijzingDatumVolgordeKop => "Datumsreihenfolge";
	/// <summary>
	/// Shown when only one date order is left after checking the file, but it still has to be
	/// confirmed.
	/// </summary>
	public string ToewijzingDatumEenOvergebleven => "Anhand Ihrer Datei bleibt nur eine Reihenfolge übrig; sicher ist das aber noch nicht — bitte bestätigen Sie sie.";
	/// <summary>
	/// Shown when the file does not decide the date order and the user must choose.
	/// </summary>
	public string ToewijzingDatumNietTeBepalen => "Wir können die Reihenfolge nicht aus Ihrer Datei ableiten; wählen Sie unten selbst die richtige.";
	/// <summary>
	/// Names the three date orders; each label has the order and a region or standard name in
	/// brackets to help the user choose.
	/// </summary>
	public string ToewijzingDatumVolgordeNaam(TekstDatumVolgorde volgorde) => volgorde switch {
		TekstDatumVolgorde.DagMaandJaar => "Tag-Monat-Jahr (europäisch)",
		TekstDatumVolgorde.MaandDagJaar => "Monat-Tag-Jahr (amerikanisch)",
		TekstDatumVolgorde.JaarMaandDag => "Jahr-Monat-Tag (ISO)"
	};
	/// <summary>
	/// Short marker for a sample value that cannot be read as a date.
	/// </summary>
	public string ToewijzingDatumOnleesbaar => "nicht lesbar";

	/// <summary>
	/// Meervoud is applied twice, to the verb and to the noun. Example: 1 gives "Mit dieser
	/// Zuordnung wird 1 Person gelesen.", and 3 gives "… werden 3 Personen gelesen.".
	/// </summary>
	public string ToewijzingAantalPersonen(int aantal)
		=> $"Mit dieser Zuordnung {Meervoud(aantal, "wird", "werden")} {aantal} {Meervoud(aantal, "Person", "Personen")} gelesen.";
	/// <summary>
	/// Separate text for the case where the mapping yields no person at all, pointing back to the
	/// column mapping above.
	/// </summary>
	public string ToewijzingGeenPersonen => "Mit dieser Zuordnung kann noch keine einzige Person gelesen werden. Prüfen Sie die Spaltenzuordnung oben.";
	/// <summary>
	/// Heading above the messages of the mapping step.
	/// </summary>
	public string ToewijzingMeldingenKop => "Meldungen";

	/// <summary>
	/// Heading for the folder structure section.
	/// </summary>
	public string Mappenstructuur => "Ordnerstruktur";
	/// <summary>
	/// Heading for the choice of folder that receives the imported people.
	/// </summary>
	public string DoelMapKop => "Ordner für die importierten Personen";
	/// <summary>
	/// Explains that a source without folders puts all people in one folder, which can be
	/// rearranged in Alrevex later.
	/// </summary>
	public string GeenMappenUitleg => "Dieses Quellformat kennt keine Ordner. Alle Personen landen in einem einzigen Ordner; in Alrevex können Sie sie danach verschieben.";
	/// <summary>
	/// Option that keeps the source's folder tree.
	/// </summary>
	public string BoomOvernemen => "Baumstruktur wie in Astroscoop übernehmen";
	/// <summary>
	/// Option that puts everything under one new folder.
	/// </summary>
	public string OnderEenNieuweMap => "Alles unter einem neuen Ordner";
	/// <summary>
	/// Explains the one-level subfolder limit: an enclosing folder becomes a top-level folder
	/// itself.
	/// </summary>
	public string DiepteUitleg => "Alrevex unterstützt Ordner mit einer Ebene Unterordner. Ein umschließender Ordner wird deshalb selbst zum obersten Ordner.";
	/// <summary>
	/// Checkbox label for importing derived charts; the kinds are listed in brackets.
	/// </summary>
	public string AfgeleideMeenemen => "Auch abgeleitete Horoskope importieren (Solar, Lunar, Ingress, Harmonische, Direktionen)";
	/// <summary>
	/// Heading above the preview.
	/// </summary>
	public string VoorbeeldKop => "So wird es aussehen";
	/// <summary>
	/// Heading above the warnings.
	/// </summary>
	public string WaarschuwingenKop => "Warnungen";
	/// <summary>
	/// Suffix after a folder name in the preview when that folder already exists and will be
	/// reused.
	/// </summary>
	public string BestaatAl => "existiert bereits, wird weiterverwendet";

	/// <summary>
	/// Returns only the noun for a count that is shown elsewhere, for example "Personen" after "3".
	/// </summary>
	public string PersonenAchtervoegsel(int aantal) => Meervoud(aantal, "Person", "Personen");

	/// <summary>
	/// Example: Samenvatting(1, 3, 1, 2, 0) gives "1 Person · 3 Horoskope (1 Radix + 2 abgeleitete)
	/// · 0 neue Ordner". "abgeleitete" is fixed and not run through Meervoud.
	/// </summary>
	public string Samenvatting(int personen, int horoscopen, int radices, int afgeleid, int nieuweMappen)
		=> $"{personen} {Meervoud(personen, "Person", "Personen")} · {horoscopen} {Meervoud(horoscopen, "Horoskop", "Horoskope")} " +
		   $"({radices} {Meervoud(radices, "Radix", "Radizes")} + {afgeleid} abgeleitete) · {nieuweMappen} neue {Meervoud(nieuweMappen, "Ordner", "Ordner")}";

	/// <summary>
	/// Starts with ", " so it only reads correctly when appended to the folder part of the summary.
	/// </summary>
	public string SamenvattingHergebruikt(int aantal) => $", {aantal} weiterverwendet";

	/// <summary>
	/// Starts with " · " so it continues the summary line. Example: 1 gives " · 1 Zeitpunkt selbst
	/// berechnet".
	/// </summary>
	public string SamenvattingBerekend(int aantal)
		=> $" · {aantal} {Meervoud(aantal, "Zeitpunkt", "Zeitpunkte")} selbst berechnet";

	/// <summary>
	/// Explains that data are added to the database and existing people and folders stay.
	/// </summary>
	public string DoelUitleg => "Die Daten werden der Alrevex-Datenbank hinzugefügt. Bestehende Personen und Ordner bleiben erhalten.";
	/// <summary>
	/// Placeholder text for the database path field.
	/// </summary>
	public string DoelWatermerk => "Pfad zu astrologie.db";
	/// <summary>
	/// Shown when the target database is suitable; it announces that a backup is made first.
	/// </summary>
	public string DoelGeschikt => "Die Datenbank ist geeignet. Zuerst wird automatisch ein Backup erstellt.";

	/// <summary>
	/// Shown when no database exists at the path. It announces a new empty database at that path
	/// and explains why no backup is made.
	/// </summary>
	public string DoelWordtAangemaakt(string pad)
		=> "An diesem Pfad wurde noch keine Datenbank gefunden. Es wird eine neue, leere Datenbank angelegt unter: " + pad +
		   ". Es wird kein Backup erstellt. In einer leeren Datenbank gibt es noch nichts zu schützen.";

	/// <summary>
	/// Shown when Alrevex is not running and the import may continue.
	/// </summary>
	public string AlrevexDraaitNiet => "Alrevex läuft nicht: Sie können fortfahren.";

	/// <summary>
	/// Explains that Alrevex cannot be opened during the import because the import writes to the
	/// same database.
	/// </summary>
	public string TijdensImportGeslotenUitleg => "Während des Imports lässt sich Alrevex nicht öffnen. Das ist Absicht: Es wird in dieselbe Datenbank geschrieben.";

	/// <summary>
	/// Button that repeats the check.
	/// </summary>
	public string OpnieuwControleren => "Erneut prüfen";

	/// <summary>
	/// Verkregen maps to an empty string, so the caller has nothing to show once access is
	/// obtained. procesNaam appears only in the AlrevexProcesGevonden text, in German quotes. A
	/// SlotUitkomst value without an arm throws.
	/// </summary>
	public string SlotToelichting(SlotUitkomst uitkomst, string procesNaam) => uitkomst switch {
		SlotUitkomst.Verkregen => string.Empty,
		SlotUitkomst.AlrevexDraait => "Alrevex läuft gerade. Schließen Sie das Programm und versuchen Sie es erneut: in eine Datenbank zu importieren, während sie in Benutzung ist, ist nicht sicher.",
		SlotUitkomst.AlrevexProcesGevonden => "Es läuft ein Prozess namens „" + procesNaam + "“. Schließen Sie Alrevex und versuchen Sie es erneut."
	};

	/// <summary>
	/// Builds the text from the exception's own fields according to its Soort. NietGevonden uses
	/// Pad; OnbekendSchema uses both schema versions; TabelOntbreekt uses Tabel; KolommenOntbreken
	/// uses Tabel and joins OntbrekendeKolommen with ", ". Example: columns a and b in table X give
	/// "In Tabelle „X“ fehlen die Spalte(n) a, b.".
	/// </summary>
	public string DoelDatabaseFoutRegel(DoelDatabaseFoutException fout) => fout.Soort switch {
		DoelDatabaseFoutSoort.NietGevonden => "Unter " + fout.Pad + " wurde keine Datenbank gefunden.",
		DoelDatabaseFoutSoort.OnbekendSchema => "Die Datenbank hat Schemaversion " + fout.AangetroffenSchemaVersie + "; dieses " +
			"Importprogramm ist für Version " + fout.VerwachteSchemaVersie + " gebaut. " +
			"Aktualisieren Sie Alrevex oder das Importprogramm: ein Import in eine Datenbank mit unbekanntem Schema ist nicht sicher.",
		DoelDatabaseFoutSoort.TabelOntbreekt => "Tabelle „" + fout.Tabel + "“ fehlt. Ist dies wirklich eine Alrevex-Datenbank?",
		DoelDatabaseFoutSoort.KolommenOntbreken => "In Tabelle „" + fout.Tabel + "“ fehlen die Spalte(n) " +
			string.Join(", ", fout.OntbrekendeKolommen) + ". Das Schema von Alrevex hat sich geändert; aktualisieren Sie das Importprogramm."
	};

	/// <summary>
	/// A null backupPad selects the sentence about a new database, since a new database has nothing
	/// to back up. Otherwise the path follows "Backup: ". Example: (2, 5, 1, path) gives "2
	/// Personen, 5 Horoskope und 1 neue Ordner importiert. Backup: path".
	/// </summary>
	public string ImportVoltooid(int personen, int horoscopen, int nieuweMappen, string? backupPad)
		=> $"{personen} {Meervoud(personen, "Person", "Personen")}, {horoscopen} {Meervoud(horoscopen, "Horoskop", "Horoskope")} und " +
		   $"{nieuweMappen} neue {Meervoud(nieuweMappen, "Ordner", "Ordner")} importiert." +
		   (backupPad != null ? " Backup: " + backupPad : " Es wurde eine neue Datenbank angelegt; es gab noch nichts, wovon ein Backup gemacht werden konnte.");

	/// <summary>
	/// The path and the underlying error text are inserted unchanged; the error text comes last.
	/// </summary>
	public string AanmakenMislukt(string pad, string foutmelding)
		=> "Unter " + pad + " wurde keine bestehende Alrevex-Datenbank gefunden, und es konnte auch " +
		   "keine neue angelegt werden. " + foutmelding;

	/// <summary>
	/// The error text follows the statement that nothing was imported.
	/// </summary>
	public string BackupMislukt(string foutmelding) => "Das Backup konnte nicht erstellt werden, daher wurde nichts importiert. " + foutmelding;

	/// <summary>
	/// The error text follows the rollback statement. The backup hint is added only when backupPad
	/// is not null.
	/// </summary>
	public string SchrijvenMislukt(string foutmelding, string? backupPad)
		=> "Das Schreiben ist fehlgeschlagen und wurde vollständig rückgängig gemacht; die Datenbank ist unverändert. " +
		   foutmelding + (backupPad != null ? " Sollte trotzdem etwas nicht stimmen, steht das Backup unter " + backupPad + " bereit." : string.Empty);

	/// <summary>
	/// Same pattern as SchrijvenMislukt: rollback statement first, backup hint only when backupPad
	/// is not null.
	/// </summary>
	public string ImportGeannuleerd(string? backupPad)
		=> "Der Import wurde abgebrochen und vollständig rückgängig gemacht; die Datenbank ist unverändert." +
		   (backupPad != null ? " Das vor dem Import erstellte Backup steht weiterhin unter " + backupPad + " bereit." : string.Empty);

	/// <summary>
	/// SchijfRol.Werkbestand selects the temporary-work-file wording, and every other role gets the
	/// database wording. Both sizes go through Groottetekst.Formatteer with Cultuur, so they share
	/// that formatting.
	/// </summary>
	public string SchijfruimteTekort(SchijfRol rol, string pad, long nodigBytes, long vrijBytes)
		=> (rol == SchijfRol.Werkbestand
				? "Auf dem Datenträger ist zu wenig freier Speicherplatz für die temporäre Arbeitsdatei (" + pad + ")"
				: "Auf dem Datenträger ist zu wenig freier Speicherplatz für die Datenbank (" + pad + ")") +
			": Benötigt werden " + Groottetekst.Formatteer(nodigBytes, Cultuur) + ", frei sind nur " +
			Groottetekst.Formatteer(vrijBytes, Cultuur) + ". Geben Sie Speicherplatz frei und versuchen Sie es erneut; es wurde nichts importiert.";

	/// <summary>
	/// Shows free space and required space on the database disk, both formatted through
	/// Groottetekst with Cultuur; free space comes first, although the parameter order is
	/// (vrijBytes, nodigBytes).
	/// </summary>
	public string DoelVrijeRuimte(long vrijBytes, long nodigBytes)
		=> "Freier Speicherplatz auf dem Datenträger der Datenbank: " + Groottetekst.Formatteer(vrijBytes, Cultuur) +
			". Für diesen Import benötigt: " + Groottetekst.Formatteer(nodigBytes, Cultuur) + ".";

	/// <summary>
	/// The role chooses which disk filled up. The backup hint is appended only when backupPad is
	/// not null. The parameter order here (backupPad, rol) differs from SchijfruimteTekort.
	/// </summary>
	public string SchijfVolTijdensSchrijven(string? backupPad, SchijfRol rol)
		=> (rol == SchijfRol.Werkbestand
				? "Der Datenträger mit der temporären Arbeitsdatei des Imports ist beim Schreiben voll geworden. Das Schreiben wurde vollständig rückgängig gemacht; die Datenbank ist unverändert. Geben Sie auf diesem Datenträger Speicherplatz frei und versuchen Sie es erneut."
				: "Der Datenträger ist beim Schreiben voll geworden. Das Schreiben wurde vollständig rückgängig gemacht; die Datenbank ist unverändert. Geben Sie Speicherplatz frei und versuchen Sie es erneut.") +
			(backupPad != null ? " Das vor dem Import erstellte Backup steht weiterhin unter " + backupPad + " bereit." : string.Empty);

	/// <summary>
	/// Cancel button.
	/// </summary>
	public string Annuleren => "Abbrechen";
	/// <summary>
	/// Status text while the file is being read; the busy texts end in an ellipsis.
	/// </summary>
	public string BezigLezen => "Datei wird gelesen…";
	/// <summary>
	/// Status text while a text file is being examined.
	/// </summary>
	public string BezigVerkennen => "Textdatei wird untersucht…";
	/// <summary>
	/// Status text while the preview is being built.
	/// </summary>
	public string BezigVoorvertonen => "Vorschau wird erstellt…";
	/// <summary>
	/// Status text while the import plan is being built.
	/// </summary>
	public string BezigPlannen => "Importplan wird erstellt…";
	/// <summary>
	/// Status text during preparation.
	/// </summary>
	public string BezigToekennen => "Vorbereitung…";
	/// <summary>
	/// Status text while writing.
	/// </summary>
	public string BezigSchrijven => "Schreiben…";

	/// <summary>
	/// The singular is chosen from totaal alone, not from gedaan. Example: (0, 1) gives "0 von 1
	/// Person", and (1200, 3000) gives "1.200 von 3.000 Personen" through "N0" under de-DE.
	/// </summary>
	public string VoortgangPersonen(long gedaan, long totaal)
		=> string.Format(Cultuur, totaal == 1 ? "{0} von {1} Person" : "{0} von {1} Personen",
			gedaan.ToString("N0", Cultuur), totaal.ToString("N0", Cultuur));

	/// <summary>
	/// Shown after reading was cancelled; choosing the file again continues.
	/// </summary>
	public string BronLezenGeannuleerd => "Das Lesen wurde abgebrochen. Wählen Sie die Datei erneut aus, um fortzufahren.";
	/// <summary>
	/// Shown after the analysis was cancelled; changing a setting starts a new analysis.
	/// </summary>
	public string PlanGeannuleerd => "Die Analyse wurde abgebrochen. Ändern Sie eine Einstellung, um erneut zu analysieren, oder gehen Sie zurück.";
	/// <summary>
	/// Heading while the import is running.
	/// </summary>
	public string BezigMetImporteren => "Import läuft…";
	/// <summary>
	/// Explains the order: backup first, then everything written in one step.
	/// </summary>
	public string BezigUitleg => "Zuerst wird ein Backup erstellt, danach wird alles in einem Schritt geschrieben.";
	/// <summary>
	/// Shown when closing has to wait for the import to finish or be cancelled.
	/// </summary>
	public string SluitWachtOpImport => "Das Fenster wird geschlossen, sobald der Import abgeschlossen oder abgebrochen ist.";
	/// <summary>
	/// Shown when closing has to wait for the report to be saved or its saving to be cancelled.
	/// </summary>
	public string SluitWachtOpRapport => "Das Fenster wird geschlossen, sobald der Bericht gespeichert oder das Speichern abgebrochen ist.";
	/// <summary>
	/// Shown when closing has to wait for any other running work.
	/// </summary>
	public string SluitWachtOpWerk => "Das Fenster wird geschlossen, sobald der Vorgang beendet ist.";

	/// <summary>
	/// Button that saves the report; RapportMeldingenAfgekapt quotes it without the ellipsis as
	/// „Bericht speichern“.
	/// </summary>
	public string RapportOpslaan => "Bericht speichern…";
	/// <summary>
	/// The date uses the custom pattern under de-DE, so weekday and month appear as German names
	/// and the time uses the 24-hour clock. The DateTime is formatted as passed, with no time zone
	/// conversion.
	/// </summary>
	public string RapportTitel(DateTime moment) => "Import: " + moment.ToString("dddd, d. MMMM yyyy, HH:mm", Cultuur);
	/// <summary>
	/// Report section heading for the source.
	/// </summary>
	public string RapportBron => "Quelle";
	/// <summary>
	/// Report section heading for the target.
	/// </summary>
	public string RapportDoel => "Ziel";
	/// <summary>
	/// Report section heading for the outcome.
	/// </summary>
	public string RapportUitkomst => "Ergebnis";

	/// <summary>
	/// Short outcome name for the report, one arm per ImportUitkomst value; a new value without an
	/// arm throws.
	/// </summary>
	public string UitkomstNaam(ImportUitkomst uitkomst) => uitkomst switch {
		ImportUitkomst.Voltooid => "Abgeschlossen",
		ImportUitkomst.AlrevexDraait => "Alrevex läuft",
		ImportUitkomst.DoelNietGeschikt => "Zieldatenbank nicht geeignet",
		ImportUitkomst.AanmakenMislukt => "Anlegen der neuen Datenbank fehlgeschlagen",
		ImportUitkomst.BackupMislukt => "Backup fehlgeschlagen",
		ImportUitkomst.SchrijvenMislukt => "Schreiben fehlgeschlagen",
		ImportUitkomst.Geannuleerd => "Abgebrochen",
		ImportUitkomst.OnvoldoendeSchijfruimte => "Zu wenig Speicherplatz",
		ImportUitkomst.SchijfVol => "Datenträger voll"
	};

	/// <summary>
	/// Upper-case marker in the report for a newly created database.
	/// </summary>
	public string RapportAangemaakt => "ANGELEGT";
	/// <summary>
	/// Report label for the number of new folders.
	/// </summary>
	public string RapportNieuweMappen => "neue Ordner";
	/// <summary>
	/// Report label for the number of people.
	/// </summary>
	public string RapportPersonen => "Personen";
	/// <summary>
	/// Report label for the number of charts.
	/// </summary>
	public string RapportHoroscopen => "Horoskope";
	/// <summary>
	/// Upper-case report heading for the backup.
	/// </summary>
	public string RapportBackup => "BACKUP";
	/// <summary>
	/// Report note on where the backup can be restored in Alrevex.
	/// </summary>
	public string RapportBackupUitleg => "Wiederherstellbar über Datei → Sicherung und Wiederherstellung in Alrevex.";

	/// <summary>
	/// The hidden count is totaal minus getoond, computed as long, and only exactly 1 takes the
	/// singular. The noun is joined into the format string before formatting. Example: (200, 1201)
	/// gives "  … und 1.001 weitere Meldungen. … alle 1.201 Meldungen …". The two leading spaces
	/// indent the line under the listed messages.
	/// </summary>
	public string RapportMeldingenAfgekapt(int getoond, long totaal)
		=> string.Format(Cultuur, "  … und {0} weitere " + (totaal - getoond == 1 ? "Meldung" : "Meldungen") + ". Wählen Sie „Bericht speichern“, um alle {1} Meldungen in einer Datei zu erhalten.",
			(totaal - getoond).ToString("N0", Cultuur), totaal.ToString("N0", Cultuur));

	/// <summary>
	/// Upper-case heading with the warning count in brackets.
	/// </summary>
	public string RapportWaarschuwingen(int aantal) => $"WARNUNGEN ({aantal})";

	/// <summary>
	/// Catch-all message for an unexpected failure that stopped the import.
	/// </summary>
	public string OnverwachteFout => "Es ist etwas Unerwartetes schiefgegangen, und der Import wurde abgebrochen.";

	/// <summary>
	/// Title of the dialog for choosing the source file.
	/// </summary>
	public string KiesBronbestand => "Quelldatei wählen";
	/// <summary>
	/// Title of the dialog for choosing the database.
	/// </summary>
	public string KiesDatabase => "Alrevex-Datenbank wählen";
	/// <summary>
	/// Filter name for the supported source files in the file dialog.
	/// </summary>
	public string OndersteundeBronbestanden => "Unterstützte Quelldateien";
	/// <summary>
	/// Filter name for Alrevex databases in the file dialog.
	/// </summary>
	public string AlrevexDatabase => "Alrevex-Datenbank";
	/// <summary>
	/// Filter name for all files in the file dialog.
	/// </summary>
	public string AlleBestanden => "Alle Dateien";
	/// <summary>
	/// Filter name for text files in the file dialog.
	/// </summary>
	public string Tekstbestand => "Textdatei";

	/// <summary>
	/// Turns one Melding into a full German sentence according to its Soort. Onderwerp is usually
	/// the name of a person, chart or folder, and Detail carries a number, value or name. Several
	/// kinds that sum up many records compare Detail with "1" to choose singular or plural.
	/// AfgeleideVerlorenBijOntbrekendeRadix separates "0", "1" and more. Aanvulling is appended
	/// only when it is not null or empty. OnbekendeMap omits the bracket when Detail is null. A
	/// MeldingSoort without an arm throws SwitchExpressionException.
	/// </summary>
	public string MeldingRegel(Melding m) => m.Soort switch {
		MeldingSoort.SpookrecordOvergeslagen => "Ein leerer Ordnereintrag wurde übersprungen: Überbleibsel eines gelöschten Ordners.",
		MeldingSoort.AstroscoopRijOvergeslagen => $"Eine Zeile in Tabelle „{AstroscoopTabelNaam(m.Onderwerp)}“ ließ sich nicht lesen " +
			$"({m.Detail}) und wurde übersprungen; der Rest der Tabelle wurde normal importiert.",
		MeldingSoort.AstroscoopAyanamsaOnbekend => $"„{m.Onderwerp}“ (Person {m.BronPersoonId}) wurde siderisch berechnet, aber " +
			"Astroscoop speichert nicht, welche Ayanamsa dabei verwendet wurde; Lahiri wurde angenommen. Bitte diese Karte prüfen.",
		MeldingSoort.OngeldigeCoordinaat => m.Onderwerp + ": unbrauchbare Koordinaten (" + m.Detail + "); nicht importiert.",
		MeldingSoort.NegatieveCoordinaat => m.Onderwerp + " liegt auf der Südhalbkugel oder auf westlicher Länge (" + m.Detail +
			"). Prüfen Sie dieses Horoskop: Die untersuchte Quelldatei enthielt nur Nord und Ost, sodass sich die Vorzeichenkonvention nicht anhand von Daten bestätigen ließ.",
		MeldingSoort.PersoonAlAanwezigOvergeslagen => m.Detail == "1"
			? "„" + m.Onderwerp + "“ existierte bereits in Alrevex; das Geburtshoroskop dieser Person wurde nicht erneut angelegt."
			: $"„{m.Onderwerp}“ existierte bereits in Alrevex; diese Person und die {m.Detail} zugehörigen Horoskope (einschließlich Geburtshoroskop) wurden " +
				"nicht erneut angelegt.",
		MeldingSoort.OuderVerwijzingOnvindbaarBijSchrijven => $"„{m.Onderwerp}“ verweist auf ein übergeordnetes Horoskop ({m.Detail}), das in " +
			"diesem Import nicht gefunden wurde; die Verknüpfung wurde nicht hergestellt, statt auf das falsche Horoskop zu raten.",
		MeldingSoort.OntdubbelingBeperktTotOnbeveiligdeMappen => "Der Abgleich mit bereits vorhandenen Personen erfasst nur Ordner ohne PIN; PIN-geschützte Ordner wurden dabei übersprungen.",
		MeldingSoort.NieuweMapLeegOvergeslagen => "„" + m.Onderwerp + "“ wurde nicht angelegt: der Ordner blieb leer (keine Personen, keine Unterordner, keine PIN).",
		MeldingSoort.OnleesbaarMoment => m.Onderwerp + ": der Geburtszeitpunkt lässt sich nicht umrechnen; nicht importiert.",
		MeldingSoort.WarePlaatselijkeTijd => m.Onderwerp + " steht auf wahrer Ortszeit. Die gespeicherte Zeitverschiebung wurde beibehalten; prüfen Sie dieses Horoskop.",
		MeldingSoort.WarePlaatselijkeTijdUitLengtegraad => m.Onderwerp + " steht auf wahrer Ortszeit (LAT). Die Zeitdifferenz wurde aus der geografischen Länge berechnet (vier Minuten pro Grad), als mittlere Ortszeit; die Zeitgleichung wird nicht berücksichtigt. Bitte dieses Horoskop prüfen.",
		MeldingSoort.OffsetOnleesbaar => m.Onderwerp + ": die Zeitzonen-Abweichung „" + m.Detail + "“ ließ sich nicht lesen. Die Zeit wurde behandelt, als wäre die Abweichung null (UTC); prüfen Sie dieses Horoskop.",
		MeldingSoort.SubmapZonderMap => "„" + m.Onderwerp + "“ stand nur in der Unterordner-Spalte, ohne zugehörigen Ordner in dieser Zeile; er wurde daher als gewöhnlicher Ordner auf oberster Ebene angelegt.",
		MeldingSoort.DubbeleMapId => $"„{m.Onderwerp}“ hatte in der Quelldatei eine doppelte Ordner-Id ({m.Detail}) und " +
			"wurde übersprungen; der zuerst gefundene Ordner mit dieser Id wurde beibehalten.",
		MeldingSoort.OnbekendeMap => m.Onderwerp + " verweist auf einen Ordner, der nicht in der Datei vorkommt" + (m.Detail == null ? "" : " (" + m.Detail + ")") +
			"; landet auf oberster Ebene oder im Auffangordner.",
		MeldingSoort.MapPlatgeslagen => $"Ordner „{m.Onderwerp}“ lag drei Ebenen tief; Alrevex unterstützt zwei. " +
			$"Er wurde unter „{m.Detail}“ eingeordnet.",
		MeldingSoort.ExportMappenVervallen => "Dieses Format kennt keine Ordner, daher wird die Einteilung in " + m.Detail + " Ordner nicht übernommen. Die Personen selbst kommen alle mit.",
		MeldingSoort.ExportAfgeleideVervallen => "Dieses Format kennt nur Geburtsdaten, daher werden " + m.Detail + " abgeleitete Horoskope (Solare, Direktionen, Composite) nicht übernommen.",
		MeldingSoort.ExportTekenNietInTekenset => $"„{m.Onderwerp}“ enthält Zeichen, die nicht in den Zeichensatz dieses Formats " +
			$"passen („{m.Detail}“); die wurden durch ein Fragezeichen ersetzt. AAF ist " +
			"Latin-1 und kann zum Beispiel keine kyrillische oder chinesische Schrift tragen.",
		MeldingSoort.ExportTekenVervangen => "Bei „" + m.Onderwerp + "“ stand ein Tabulator oder ein Zeilenumbruch in einem Feld; das wurde durch ein Leerzeichen ersetzt, sonst würde es den Aufbau der Datei zerstören. Fast immer handelt es sich dabei um eine mehrzeilige Notiz.",
		MeldingSoort.CexfParameterOntbreekt => $"„{m.Onderwerp}“ fehlt der Parameter „{m.Detail}“, der diese Horoskopart bestimmt; " +
			"das Horoskop wurde übersprungen. Ohne diese Angabe lässt sich das Horoskop nicht rekonstruieren, und selbst einen Wert zu wählen würde ein Horoskop ergeben, um das niemand gebeten hat.",
		MeldingSoort.CexfVeldLeeg => $"„{m.Onderwerp}“ hat ein leeres „{m.Detail}“-Feld, wo Inhalt stehen sollte; dieser " +
			"Datensatz wurde übersprungen. Leer ist etwas anderes als weggelassen: Weglassen ist erlaubt, leer lassen bedeutet, dass beim Schreiben etwas schiefging.",
		MeldingSoort.CexfNotitieLeeg => "Eine Notiz zu „" + m.Onderwerp + "“ hatte weder Titel noch Text; sie wurde übersprungen. Eines von beiden darf fehlen, beide zugleich nicht.",
		MeldingSoort.CexfOudersAantalOnjuist => $"„{m.Onderwerp}“ hat {m.Detail} verknüpfte Horoskope, was nicht zu dem passt, was " +
			"diese Horoskopart zulässt; das Horoskop wurde übersprungen. Welche gemeint waren, lässt sich nicht mehr feststellen, und Raten würde ein Horoskop ergeben, das weder stimmt noch wiederzuerkennen ist.",
		MeldingSoort.CexfLeeftijdTeGrof => $"„{m.Onderwerp}“ trägt ein Alter mit zu wenigen Nachkommastellen ({m.Detail}); das " +
			"Horoskop wurde übersprungen. Es wurde bereits gerundet, bevor es bei uns ankam, und das lässt sich hier nicht mehr rückgängig machen.",
		MeldingSoort.CexfLeeftijdOngeldig => $"„{m.Onderwerp}“: der Parameter „age“ ist negativ oder keine Zahl („{m.Detail}“); das Horoskop wurde " +
			"übersprungen. Ein Alter ist nicht negativ, die Richtung steht in „direction“, nicht im Vorzeichen.",
		MeldingSoort.CexfOudersNietVanToepassing => $"„{m.Onderwerp}“ trägt {m.Detail} verknüpfte Horoskope, aber dieser Horoskoptyp kennt keine " +
			"Verknüpfungen; das Horoskop wurde übernommen, die Verknüpfungen nicht.",
		MeldingSoort.CexfPuntOnbekend => $"„{m.Onderwerp}“: der Parameter „point“ hat einen unbekannten Wert („{m.Detail}“); das Horoskop wurde " +
			"übersprungen. Für einen unbekannten Punkt gibt es keinen Standardwert.",
		MeldingSoort.CexfRekenparameterNietVastgelegd => $"„{m.Onderwerp}“: nicht festgelegt oder ein Wert außerhalb des Registers: {m.Detail}; Alrevex " +
			"rechnet hierfür auf seine eigene Weise.",
		MeldingSoort.CexfHuizenSysteemOnbekend => $"„{m.Onderwerp}“: „houseSystem“ hat einen unbekannten Wert („{m.Detail}“); behandelt, als fehle " +
			"das Feld.",
		MeldingSoort.CexfWortelSleutelOnbekend => "Die Datei enthält Schlüssel auf oberster Ebene, die Version 1 nicht kennt („" + m.Detail + "“); sie wurden ignoriert, der Rest wurde normal gelesen.",
		MeldingSoort.CexfSleutelsNietBewaard => (m.Detail == "1" ? "1 Horoskop trug unbekannte Schlüssel in „parameters“ oder „extensions“; Alrevex kann diese nicht speichern, sie wurden nicht übernommen." : m.Detail + " Horoskope trugen unbekannte Schlüssel in „parameters“ oder „extensions“; Alrevex kann diese nicht speichern, sie wurden nicht übernommen."),
		MeldingSoort.CexfRecordOnleesbaar => $"„{m.Onderwerp}“ konnte nicht gelesen werden ({m.Detail}); dieser Datensatz wurde übersprungen, " +
			"der Rest der Datei wurde normal verarbeitet.",
		MeldingSoort.CexfSubjectIdDubbel => $"„{m.Onderwerp}“ hat eine Subject-Id, die schon früher in der Datei vorkam ({m.Detail}); dieses " +
			"Subject wurde übersprungen, das erste mit dieser Id wurde beibehalten. Verweise auf diese Id führen daher ins Leere.",
		MeldingSoort.CexfSequenceDubbel => $"„{m.Onderwerp}“ hat zwei Horoskope mit sequence {m.Detail}; das spätere wurde übersprungen, das erste " +
			"beibehalten. Verweise auf diese Nummer führen daher ins Leere.",
		MeldingSoort.CexfWaardeOngeldig => $"„{m.Onderwerp}“: „{m.Detail}“ hat einen Wert, den das Format nicht erlaubt; dieser Datensatz wurde übersprungen.",
		MeldingSoort.CexfGeslachtGenegeerd => m.Detail == "1" ? "1 Subject trug ein Geschlecht („sex“); Alrevex kann es nicht speichern, es wurde nicht übernommen." : (m.Detail + " Subjects trugen ein Geschlecht („sex“); Alrevex kann es nicht speichern, es wurde nicht übernommen."),
		MeldingSoort.CexfGeslachtOpNietPersoon => "„" + m.Onderwerp + "“ ist keine Person, trägt aber ein Geschlecht („sex“); es wurde ignoriert.",
		MeldingSoort.CexfBronNietBewaard => (m.Detail == "1" ? "1 Horoskop trug eine Quellenangabe („source“); Alrevex kann sie nicht speichern, sie wurde nicht übernommen." : m.Detail + " Horoskope trugen eine Quellenangabe („source“); Alrevex kann sie nicht speichern, sie wurden nicht übernommen."),
		MeldingSoort.CexfJaarBuitenBereik => $"„{m.Onderwerp}“ liegt im Jahr {m.Detail}; Alrevex kann keine Jahre vor 1 darstellen, das Horoskop wurde übersprungen.",
		MeldingSoort.CexfVolgnummerBuitenBereik => $"„{m.Onderwerp}“ hat die Sequenz {m.Detail}; Alrevex kann keine Sequenz über 2147483647 darstellen, das Horoskop wurde übersprungen.",
		MeldingSoort.CexfMapOuderHersteld => $"Der übergeordnete Ordner von „{m.Onderwerp}“ ({m.Detail}) existiert nicht oder führt auf den Ordner selbst zurück; der Ordner liegt jetzt auf oberster Ebene.",
		MeldingSoort.CexfVerwijzingOngeldig => $"„{m.Onderwerp}“: einem verknüpften Horoskop fehlt ein Feld oder es hat eine ungültige Nummer ({m.Detail}); dieser Verweis wurde übersprungen.",
		MeldingSoort.CexfEigenRekenwijzeGebruikt => $"„{m.Onderwerp}“: Alrevex kann das nicht pro Horoskop speichern oder so berechnen ({m.Detail}); das " +
			"Horoskop wurde importiert und mit Ihren eigenen Alrevex-Einstellungen berechnet.",
		MeldingSoort.CexfKaartAlsTransit => $"„{m.Onderwerp}“: die Horoskopart „{m.Detail}“ hat in Alrevex keine Entsprechung; das Horoskop wurde " +
			"als Transit zum Zeitpunkt und Ort aus der Datei importiert." +
			(string.IsNullOrEmpty(m.Aanvulling) ? "" : " Alrevex kann außerdem das nicht pro Horoskop speichern oder so berechnen (" + m.Aanvulling + "); es wurde mit Ihren eigenen Alrevex-Einstellungen berechnet."),
		MeldingSoort.ExportCompositeHuizenOnleesbaar => "Ihre Einstellung für die Häuser eines Komposits konnte nicht gelesen werden; „houses“ wurde nicht geschrieben.",
		MeldingSoort.CexfZodiacSysteemOnbekend => $"„{m.Onderwerp}“: „zodiacSystem“ hat einen unbekannten Wert („{m.Detail}“); das Horoskop wurde " +
			"importiert und tropisch berechnet.",
		MeldingSoort.CexfAyanamsaOnbekend => $"„{m.Onderwerp}“: die Ayanamsa „{m.Detail}“ ist unbekannt; das Horoskop wurde importiert und mit Lahiri " +
			"berechnet, dem Standard von Alrevex.",
		MeldingSoort.CexfKnoopVariantOnbekend => $"„{m.Onderwerp}“: „{m.Detail}“ steht nicht im Register; behandelt, als fehlte das Feld, das Horoskop wurde normal importiert.",
		MeldingSoort.CexfInformatiefLidGenegeerd => $"„{m.Onderwerp}“: „{m.Detail}“ ist leer oder ungültig und wurde ignoriert, als fehlte es; der Datensatz wurde normal importiert.",
		MeldingSoort.CexfKnoopVariantGenegeerd => (m.Detail == "1" ? "1 Horoskop trug eine Knoten- oder Schwarzmond-Variante, die von Ihrer globalen Einstellung abweicht; Alrevex speichert sie nicht pro Horoskop, das Horoskop wurde mit Ihrer globalen Einstellung gezeichnet." : m.Detail + " Horoskope trugen eine Knoten- oder Schwarzmond-Variante, die von Ihrer globalen Einstellung abweicht; Alrevex speichert sie nicht pro Horoskop, sie wurden mit Ihrer globalen Einstellung gezeichnet."),
		MeldingSoort.ExportZonneboogHuizenOnleesbaar => "Ihre Einstellung für die Häuser eines Sonnenbogen-Horoskops konnte nicht gelesen werden; „houses“ wurde bei Sonnenbogen-Horoskopen nicht geschrieben.",
		MeldingSoort.ExportGedirigeerdMcOnleesbaar => "Ihre Einstellung für den gerichteten MC konnte nicht gelesen werden; „angles“ wurde bei Primärdirektionen nicht geschrieben.",
		MeldingSoort.ExportKnoopInstellingOnleesbaar => "Ihre Einstellung für die Knoten und den Schwarzmond konnte nicht gelesen werden; „lunarNode“ und „blackMoon“ wurden nicht geschrieben.",
		MeldingSoort.CexfSurrogaatVervangen => "Die Datei enthält " + m.Detail + " einzelne(s) Surrogat(e) in einer \\u-Sequenz; Alrevex kann sie nicht speichern und hat sie durch U+FFFD ersetzt.",
		MeldingSoort.AafSubrecordOvergeslagen => $"„{m.Onderwerp}“: Die AAF-Datei enthält ein abgeleitetes Horoskop ({m.Detail}). Abgeleitete Horoskope aus AAF werden noch nicht importiert; dieser Subdatensatz wurde übersprungen, die Daten der Person selbst wurden unverändert gelesen.",
		MeldingSoort.CexfLosseUurhoekAfgeleideOvergeslagen => (m.Detail == "1" ? "„" + m.Onderwerp + "“ ist ein eigenständiges Stundenhoroskop (ohne Fragesteller) und trägt 1 abgeleitetes Horoskop; es wurde übersprungen, denn Alrevex kann ein abgeleitetes Horoskop nicht an ein Stundenhoroskop ohne Person hängen. Das Stundenhoroskop selbst wurde gelesen." : "„" + m.Onderwerp + "“ ist ein eigenständiges Stundenhoroskop (ohne Fragesteller) und trägt " + m.Detail + " abgeleitete Horoskope; sie wurden übersprungen, denn Alrevex kann abgeleitete Horoskope nicht an ein Stundenhoroskop ohne Person hängen. Das Stundenhoroskop selbst wurde gelesen."),
		MeldingSoort.CexfTijdStandaardOnbekend => $"„{m.Onderwerp}“: Der Zeitstandard „{m.Detail}“ („time.standard“) ist unbekannt; er wurde ignoriert. " +
			"Der Zeitpunkt selbst („utc“) wurde unverändert verwendet.",
		MeldingSoort.GemiddeldePlaatselijkeTijd => m.Onderwerp + " steht auf mittlerer Ortszeit (LMT). Die Zeitdifferenz wurde aus der geografischen Länge berechnet (vier Minuten pro Grad); die Zeitgleichung wird nicht berücksichtigt. " +
			"Bitte dieses Horoskop prüfen.",
		MeldingSoort.CexfLmtAfwijkendVanPlaats => $"„{m.Onderwerp}“: Die mittlere Ortszeit in der Datei weicht von der des Horoskoports ab (Datei ≠ Ort: {m.Detail}); " +
			"Alrevex berechnet sie selbst aus der geografischen Länge. Der Zeitpunkt („utc“) ist unverändert, die angezeigte Uhrzeit kann abweichen.",
		MeldingSoort.CexfDstNietBewaard => (m.Detail == "1" ? "1 Horoskop enthielt einen Sommerzeitanteil („dstOffset“); Alrevex kann ihn nicht speichern, er wurde nicht übernommen." : m.Detail + " Horoskope enthielten einen Sommerzeitanteil („dstOffset“); Alrevex kann ihn nicht speichern, er wurde nicht übernommen."),
		MeldingSoort.CexfTijdStandaardNietBewaard => (m.Detail == "1" ? "1 Horoskop gab die Zeit in wahrer Ortszeit („lat“) an; Alrevex speichert nur Zonenzeit und mittlere Ortszeit. Der Zeitpunkt („utc“) ist unverändert." : m.Detail + " Horoskope gaben die Zeit in wahrer Ortszeit („lat“) an; Alrevex speichert nur Zonenzeit und mittlere Ortszeit. Der Zeitpunkt („utc“) ist unverändert."),
		MeldingSoort.UurhoekZonderVragensteller => "Das Stundenhoroskop „" + m.Onderwerp + "“ wurde nicht importiert: Es wurde kein Fragesteller gewählt.",
		MeldingSoort.UurhoekOvergeslagen => "Das Stundenhoroskop „" + m.Onderwerp + "“ wurde auf Ihre Wahl hin übersprungen.",
		MeldingSoort.VragenstellerNietBeschikbaar => "Das Stundenhoroskop „" + m.Onderwerp + "“ wurde nicht importiert: Der gewählte Fragesteller ist nicht verfügbar (die Person wurde selbst nicht importiert oder liegt in einem Ordner, der nicht entsperrt ist).",
		MeldingSoort.FictieveVragenstellerAangemaakt => $"„{m.Onderwerp}“ wurde als Fragesteller von {m.Detail} Stundenhoroskop(en) angelegt, mit fiktiven " +
			"Geburtsdaten (1. Januar 1800, 12:00 Uhr, Amsterdam). Eine Notiz beim Horoskop weist darauf hin.",
		MeldingSoort.FictieveVragenstellerNietGeexporteerd => "„" + m.Onderwerp + "“ war nur als Fragesteller mit fiktiven Geburtsdaten erfasst und wurde weggelassen: Dieses Format kennt kein einzelnes Stundenhoroskop, und die fiktiven Daten verlassen Alrevex nie.",
		MeldingSoort.UurhoekAlAanwezigOvergeslagen => "Das Stundenhoroskop „" + m.Onderwerp + "“ gehört schon zu „" + m.Detail + "“ und wurde nicht erneut geschrieben.",
		MeldingSoort.CexfLidOnbekend => $"„{m.Onderwerp}“ enthält ein Feld, das das Format nicht kennt („{m.Detail}“). Der Eintrag wurde gelesen, das Feld nicht gespeichert.",
		MeldingSoort.CexfPrecisieAfgerond => $"„{m.Onderwerp}“: „{m.Detail}“ hatte mehr Stellen, als Alrevex speichern kann, und wurde gerundet.",
		MeldingSoort.TijdOnbekendMomentVervangen => m.Onderwerp + ": Die angegebene Uhrzeit („" + m.Detail + "“) war nicht 12:00 Uhr und wurde durch 12:00 Uhr ersetzt.",
		MeldingSoort.ExportQuickchartBeperkt => "Quick*Chart speichert nur Name, Geburtsmoment und Ort. Notizen, Ordner, abgeleitete Horoskope und Berechnungseinstellungen werden nicht übernommen. Ein Stundenhoroskop wird als eigene Karte geschrieben, mit seiner Bezeichnung als Name.",
		MeldingSoort.ExportQuickchartTekensVervangen => $"{m.Detail} {Meervoud(m.Detail, "Zeichen", "Zeichen")} in Namen oder Orten {Meervoud(m.Detail, "passte", "passten")} nicht in Windows-1252, den Zeichensatz " +
			$"dieses Formats, und {Meervoud(m.Detail, "wurde", "wurden")} durch ein Fragezeichen ersetzt.",
		MeldingSoort.ExportQuickchartAfgekapt => $"{m.Detail} {Meervoud(m.Detail, "Angabe", "Angaben")} (Name oder Ort) {Meervoud(m.Detail, "war", "waren")} zu lang für die festen Spalten " +
			$"(23 Zeichen für den Namen, 25 für den Ort) und {Meervoud(m.Detail, "wurde", "wurden")} gekürzt.",
		MeldingSoort.ExportQuickchartTijdBijgesteld => $"Bei {m.Detail} {Meervoud(m.Detail, "Karte", "Karten")} passte die Zeitzonenabweichung nicht in ganze Minuten oder die Länge nicht in " +
			"ganze Bogensekunden. Die Wanduhrzeit wurde um einige Sekunden angepasst (höchstens 30), damit der UTC-Moment exakt gleich bleibt.",
		MeldingSoort.ExportQuickchartTijdOnbekend => $"„{m.Onderwerp}“ hat eine unbekannte Geburtszeit, doch Quick*Chart kennt keine unbekannte Zeit. " +
			$"In der Datei steht {m.Detail} Uhr, als wäre diese Zeit bekannt.",
		MeldingSoort.ExportJaarBuitenBereik => $"„{m.Onderwerp}“ liegt im Jahr {m.Detail}; dieses Format kennt nur die Jahre 1 bis 9999. " +
			"Diese Karte wurde übersprungen.",
		MeldingSoort.ExportKaartZonderPlaats => $"„{m.Onderwerp}“ von {m.Detail} hat keinen Ort (Breite und Länge) und wurde nicht exportiert.",
		MeldingSoort.VragenstellerInMeerdereMappen => $"„{m.Onderwerp}“ kommt als Fragesteller in {m.Detail} Ordnern vor und wurde daher {m.Detail}-mal als Person angelegt, einmal pro Ordner.",
		MeldingSoort.MapWasBeveiligd => "„" + m.Onderwerp + "“ war mit einer PIN geschützt. Die reist nicht mit: Ein vierstelliger Code lässt sich aus einer mitgeschickten Verschlüsselung zurückrechnen, ihn mitzuschicken liefe also darauf hinaus, den Code selbst mitzuschicken. Sie können gleich eine neue PIN vergeben.",
		MeldingSoort.PincodeGezetOpBestaandeMap => "„" + m.Onderwerp + "“ existierte bereits in Alrevex und hatte noch keine PIN; der eingegebene Code wurde dafür vergeben.",
		MeldingSoort.PincodeNietOvergenomenAlBeveiligd => "Ein bestehender Ordner hatte inzwischen bereits eine eigene PIN; die bleibt unverändert. Der während dieses Imports eingegebene Code wurde nicht verwendet — der Ordner bleibt also weiterhin geschützt, nur mit dem Code, der bereits vergeben war.",
		MeldingSoort.BestaandeMapHergebruikt => "Ordner „" + m.Onderwerp + "“ existiert bereits in Alrevex; die Personen werden ihm hinzugefügt, statt dass ein zweiter Ordner mit demselben Namen entsteht.",
		MeldingSoort.BestaandeMapOntoegankelijk => "Ein bestehender Ordner war nicht zugänglich (PIN-geschützt); stattdessen wurde ein neuer Ordner angelegt.",
		MeldingSoort.MapKetenTeLang => "Der Ordnerbaum rund um „" + m.Onderwerp + "“ ist ungewöhnlich tief; der Rest der Kette wurde ab hier nicht weiterverfolgt, sodass dieser Ordner auf oberster Ebene landet.",
		MeldingSoort.PersoonZonderGeboortegegevens => m.Onderwerp + " hat kein brauchbares Geburtsdatum oder keinen brauchbaren Geburtsort und wurde nicht importiert. Alrevex erwartet bei jeder Person ein Geburtshoroskop.",
		MeldingSoort.TijdOnbekend => m.Onderwerp + " hat keine Geburtszeit; 12:00 Uhr wurde angenommen und als unbekannt markiert.",
		MeldingSoort.TijdzoneNietGevonden => $"Für {m.Onderwerp} wurde bei diesen Koordinaten keine Zeitzone gefunden; " +
			$"„{m.Detail}“ wurde angenommen. Der Geburtszeitpunkt selbst stimmt.",
		MeldingSoort.TijdzoneWijktAf => $"{m.Onderwerp}: die Zeitzone ergibt eine andere Abweichung als die Quelldatei " +
			$"({m.Detail}). Der Zeitpunkt aus der Quelle wurde beibehalten; prüfen Sie dieses " +
			"Horoskop.",
		MeldingSoort.MogelijkDubbelePersoon => "„" + m.Onderwerp + "“ kommt in der Quelle mehrfach vor (Nummern " + m.Detail +
			(string.IsNullOrEmpty(m.Aanvulling) ? "" : " und " + AantalTekst.Formatteer(m.Aanvulling, Cultuur) + " weitere") +
			"). Alle Exemplare werden importiert; führen Sie sie in Alrevex bei Bedarf selbst zusammen.",
		MeldingSoort.VerweesdeHoroscoop => $"„{m.Onderwerp}“ gehört zu Person {m.BronPersoonId}, die nicht mehr in der Datei " +
			"steht; übersprungen.",
		MeldingSoort.AfgeleideVerlorenBijOntbrekendeRadix => m.Detail switch {
			"0" => $"„{m.Onderwerp}“ hat kein brauchbares Geburtshoroskop und wurde nicht importiert; eventuelle Notizen zu dieser Person entfallen dadurch ebenfalls.",
			"1" => $"„{m.Onderwerp}“ hat kein brauchbares Geburtshoroskop und wurde nicht importiert; dadurch entfällt auch 1 abgeleitetes Horoskop dieser Person, ebenso eventuelle Notizen.",
			_ => $"„{m.Onderwerp}“ hat kein brauchbares Geburtshoroskop und wurde nicht " +
				$"importiert; dadurch entfallen auch {m.Detail} abgeleitete Horoskope dieser " +
				"Person, ebenso eventuelle Notizen."
		},
		MeldingSoort.OuderKaartOnvindbaar => $"„{m.Onderwerp}“ verweist auf ein übergeordnetes Horoskop (Nummer {m.Detail}), das " +
			"nicht in dieser Austauschdatei enthalten ist; das Horoskop selbst wurde übernommen, nur ohne diese Verknüpfung.",
		MeldingSoort.HoroscoopOvergeslagen => $"„{m.Onderwerp}“ von {m.Detail} hat keinen brauchbaren Zeitpunkt und keine " +
			"Jahreszahl und wurde übersprungen.",
		MeldingSoort.MomentZelfBerekend => $"„{m.Onderwerp}“: die Quelle speichert hier nur das Jahr, daher wurde der genaue " +
			$"Zeitpunkt selbst berechnet ({m.Detail}).",
		MeldingSoort.CexfVersieNieuwer => $"Diese .cexf-Datei wurde mit Formatversion {m.Detail} geschrieben, neuer als das, was dieses Programm kennt. Es wird so viel wie möglich gelesen; dass alles originalgetreu übernommen wird, ist nicht garantiert.",
		MeldingSoort.CexfSubjectOvergeslagen => $"„{m.Onderwerp}“ hat kein oder mehr als ein Horoskop bei sequence 0 ({m.Detail}) " +
			"und wurde übersprungen.",
		MeldingSoort.CexfSubjectSoortGenegeerd => (m.Detail == "1" ? "1 Subjekt hatte ein „kind“ ungleich „person“; diese Information wurde beim Import nicht übernommen." : m.Detail + " Subjekte hatten ein „kind“ ungleich „person“; diese Information wurde beim Import nicht übernommen."),
		MeldingSoort.CexfKaartsoortOvergeslagen => $"„{m.Onderwerp}“: Horoskopart „{m.Detail}“ ist unbekannt oder ein gültiger " +
			".cexf-Schlüssel ohne Alrevex-Gegenstück; dieses Horoskop wurde übersprungen.",
		MeldingSoort.CexfModifierExtensieOnbekend => $"„{m.Onderwerp}“: trägt eine unbekannte bedeutungsverändernde Erweiterung " +
			$"(„{m.Detail}“); dieses Horoskop wurde übersprungen.",
		MeldingSoort.CexfTijdInconsistent => $"„{m.Onderwerp}“ ({m.Detail}): die gespeicherte Zeit ist intern widersprüchlich " +
			"(UTC + Abweichung stimmt nicht mit der Ortszeit überein); dieses Horoskop wurde übersprungen.",
		MeldingSoort.CexfRolOnbekend => $"„{m.Onderwerp}“: ein verknüpftes Horoskop hat eine unbekannte Rolle " +
			$"(„{m.Detail}“) und wurde nicht als übergeordnetes Horoskop übernommen.",
		MeldingSoort.CexfRichtingOngeldig => $"„{m.Onderwerp}“: der Parameter „direction“ fehlt oder hat einen unbekannten Wert " +
			$"(„{m.Detail}“); dieses Horoskop wurde übersprungen, statt stillschweigend als " +
			"„direct“ behandelt zu werden.",
		MeldingSoort.CexfHuizenSysteemOpgelegd => (m.Detail == "1" ? "Häusersystem zu 1 Horoskop hinzugefügt, Standard „" + m.Onderwerp + "“. Alrevex speichert dies nicht pro Horoskop, bei uns ist es eine globale Einstellung." : ("Häusersystem zu " + m.Detail + " Horoskopen hinzugefügt, Standard „" + m.Onderwerp + "“. Alrevex speichert dies nicht pro Horoskop, bei uns ist es eine globale Einstellung.")),
		MeldingSoort.CexfHuizenSysteemAfwijking => $"„{m.Onderwerp}“ erhielt Häusersystem „{m.Detail}“, abweichend vom Standard " +
			"dieses Exports.",
		MeldingSoort.AfwijkingGenormaliseerd => $"„{m.Onderwerp}“ hatte eine Abweichung mit Sekundengenauigkeit („{m.Detail}“); " +
			"Alrevex speichert volle Minuten und hat auf reines UTC normalisiert. Der Zeitpunkt selbst bleibt exakt.",
		MeldingSoort.CexfHuizenSysteemGenegeerd => (m.Detail == "1" ? "1 Horoskop trug ein Häusersystem, das Alrevex nicht pro Horoskop speichern kann; es wurde mit Ihrer globalen Häusersystem-Einstellung gezeichnet." : m.Detail + " Horoskope trugen ein Häusersystem, das Alrevex nicht pro Horoskop speichern kann; sie wurden mit Ihrer globalen Häusersystem-Einstellung gezeichnet."),
		MeldingSoort.CexfTijdOnbekendGenegeerd => "„" + m.Onderwerp + "“: „time.unknown“ konnte für dieses abgeleitete Horoskop nicht gespeichert werden.",
		MeldingSoort.CexfZodiacOnbekend => $"„{m.Onderwerp}“: unbekannter Wert („{m.Detail}“); es wurde der Standardwert " +
			"verwendet.",
		MeldingSoort.CexfNotitieFormaatOnbekend => $"Notiz „{m.Onderwerp}“ hat ein unbekanntes Textformat („{m.Detail}“); der Text " +
			"wurde unverändert übernommen, kein Formatierungs-Tag wurde angefasst.",
		MeldingSoort.CexfAlrevexEigenVeldGebruikt => (m.Detail == "1" ? "Das Alrevex-eigene Feld „" + m.Onderwerp + "“ wurde bei 1 Horoskop verwendet; ein anderes Programm wird das vermutlich nicht erkennen." : ("Das Alrevex-eigene Feld „" + m.Onderwerp + "“ wurde bei " + m.Detail + " Horoskopen " + "verwendet; ein anderes Programm wird das vermutlich nicht erkennen.")),
		MeldingSoort.CexfNotitieLeegOvergeslagen => "„" + m.Onderwerp + "“: eine Notiz hatte weder Titel noch Text; sie wurde übersprungen.",
		MeldingSoort.ExportOuderKoppelingOntbreekt => "„" + m.Onderwerp + "“ hat keine vollständige übergeordnete Verknüpfung mehr — zum Beispiel weil eine verknüpfte Person in Alrevex gelöscht wurde — und wird so, ohne diese Verknüpfung (oder nur mit der Hälfte davon), exportiert. Das Horoskop selbst bleibt gültig, mit seinem eigenen Geburtsmoment und seinen Koordinaten.",
		MeldingSoort.MapNietOntgrendeldOvergeslagen => "„" + m.Onderwerp + "“ wurde übersprungen: dieser Ordner ist für diesen Export nicht entsperrt.",
		MeldingSoort.OuderInOntoegankelijkeMapOvergeslagen => "„" + m.Onderwerp + "“ wurde übersprungen: ein Elternteil befindet sich in einem Ordner, der für diesen Export nicht entsperrt ist."
	};

	/// <summary>
	/// Short name per MeldingSoort, the counterpart of MeldingRegel; every kind needs an arm in
	/// both switches, or the missing one throws. Two kinds, CexfJaarBuitenBereik and
	/// ExportJaarBuitenBereik, share the same label.
	/// </summary>
	public string MeldingSoortNaam(MeldingSoort soort) => soort switch {
		MeldingSoort.SpookrecordOvergeslagen => "leerer Datensatz übersprungen",
		MeldingSoort.AstroscoopRijOvergeslagen => "Zeile übersprungen",
		MeldingSoort.AstroscoopAyanamsaOnbekend => "Ayanamsa angenommen",
		MeldingSoort.OngeldigeCoordinaat => "unbrauchbare Koordinaten",
		MeldingSoort.NegatieveCoordinaat => "südliche oder westliche Lage",
		MeldingSoort.OnleesbaarMoment => "unlesbarer Geburtszeitpunkt",
		MeldingSoort.WarePlaatselijkeTijd => "wahre Ortszeit",
		MeldingSoort.WarePlaatselijkeTijdUitLengtegraad => "wahre Ortszeit aus der Länge",
		MeldingSoort.OffsetOnleesbaar => "Zeitzonen-Abweichung unlesbar",
		MeldingSoort.SubmapZonderMap => "Unterordner ohne Ordner",
		MeldingSoort.DubbeleMapId => "doppelte Ordner-Id",
		MeldingSoort.OnbekendeMap => "unbekannter Ordner",
		MeldingSoort.ExportMappenVervallen => "Ordner werden nicht übernommen",
		MeldingSoort.ExportAfgeleideVervallen => "abgeleitete Horoskope werden nicht übernommen",
		MeldingSoort.ExportTekenNietInTekenset => "Zeichen passt nicht in den Zeichensatz",
		MeldingSoort.ExportTekenVervangen => "Tabulator oder Zeilenumbruch ersetzt",
		MeldingSoort.CexfParameterOntbreekt => "bestimmender Parameter fehlt",
		MeldingSoort.CexfVeldLeeg => "leeres Pflichtfeld",
		MeldingSoort.CexfNotitieLeeg => "leere Notiz",
		MeldingSoort.CexfOudersAantalOnjuist => "falsche Anzahl verknüpfter Horoskope",
		MeldingSoort.CexfLeeftijdTeGrof => "Alter zu grob gerundet",
		MeldingSoort.CexfLeeftijdOngeldig => "Alter ungültig",
		MeldingSoort.CexfOudersNietVanToepassing => "Verknüpfungen bei Typ ohne Verknüpfungen",
		MeldingSoort.CexfPuntOnbekend => "Punkt unbekannt",
		MeldingSoort.CexfRekenparameterNietVastgelegd => "Rechenparameter nicht festgelegt",
		MeldingSoort.CexfHuizenSysteemOnbekend => "Häusersystem unbekannt",
		MeldingSoort.CexfWortelSleutelOnbekend => "unbekannter Schlüssel in der Datei",
		MeldingSoort.CexfSleutelsNietBewaard => "unbekannte Schlüssel nicht gespeichert",
		MeldingSoort.CexfRecordOnleesbaar => "Datensatz nicht lesbar",
		MeldingSoort.CexfSubjectIdDubbel => "doppelte Subject-Id",
		MeldingSoort.CexfSequenceDubbel => "doppelte sequence",
		MeldingSoort.CexfWaardeOngeldig => "ungültiger Wert",
		MeldingSoort.CexfGeslachtGenegeerd => "Geschlecht nicht gespeichert",
		MeldingSoort.CexfGeslachtOpNietPersoon => "Geschlecht bei Nicht-Person",
		MeldingSoort.CexfBronNietBewaard => "Quellenangabe nicht gespeichert",
		MeldingSoort.CexfJaarBuitenBereik => "Jahr außerhalb des Bereichs",
		MeldingSoort.CexfVolgnummerBuitenBereik => "Sequenz außerhalb des Bereichs",
		MeldingSoort.CexfMapOuderHersteld => "übergeordneter Ordner korrigiert",
		MeldingSoort.CexfVerwijzingOngeldig => "ungültiger Verweis",
		MeldingSoort.CexfEigenRekenwijzeGebruikt => "eigene Einstellung verwendet",
		MeldingSoort.CexfKaartAlsTransit => "Horoskop als Transit importiert",
		MeldingSoort.ExportCompositeHuizenOnleesbaar => "Komposithäuser nicht gelesen",
		MeldingSoort.CexfZodiacSysteemOnbekend => "Tierkreissystem unbekannt (tropisch berechnet)",
		MeldingSoort.CexfAyanamsaOnbekend => "Ayanamsa unbekannt (mit Lahiri berechnet)",
		MeldingSoort.CexfKnoopVariantOnbekend => "Knoten- oder Schwarzmond-Variante unbekannt",
		MeldingSoort.CexfInformatiefLidGenegeerd => "ungültige Angabe ignoriert",
		MeldingSoort.CexfKnoopVariantGenegeerd => "Knoten- oder Schwarzmond-Variante nicht pro Horoskop gespeichert",
		MeldingSoort.ExportZonneboogHuizenOnleesbaar => "Häusereinstellung des Sonnenbogens nicht gelesen",
		MeldingSoort.ExportGedirigeerdMcOnleesbaar => "Einstellung des gerichteten MC nicht gelesen",
		MeldingSoort.ExportKnoopInstellingOnleesbaar => "Knoteneinstellung nicht gelesen",
		MeldingSoort.CexfSurrogaatVervangen => "einzelnes Surrogat ersetzt",
		MeldingSoort.AafSubrecordOvergeslagen => "abgeleitetes Horoskop übersprungen",
		MeldingSoort.CexfLosseUurhoekAfgeleideOvergeslagen => "abgeleitete Horoskope eines eigenständigen Stundenhoroskops übersprungen",
		MeldingSoort.CexfTijdStandaardOnbekend => "Zeitstandard unbekannt",
		MeldingSoort.GemiddeldePlaatselijkeTijd => "mittlere Ortszeit",
		MeldingSoort.CexfLmtAfwijkendVanPlaats => "mittlere Ortszeit weicht ab",
		MeldingSoort.CexfDstNietBewaard => "Sommerzeitanteil nicht gespeichert",
		MeldingSoort.CexfTijdStandaardNietBewaard => "Zeitstandard nicht gespeichert",
		MeldingSoort.UurhoekZonderVragensteller => "Stundenhoroskop ohne Fragesteller",
		MeldingSoort.UurhoekOvergeslagen => "Stundenhoroskop übersprungen",
		MeldingSoort.VragenstellerNietBeschikbaar => "Fragesteller nicht verfügbar",
		MeldingSoort.FictieveVragenstellerAangemaakt => "Fragesteller mit fiktiven Geburtsdaten",
		MeldingSoort.FictieveVragenstellerNietGeexporteerd => "fiktiver Fragesteller weggelassen",
		MeldingSoort.UurhoekAlAanwezigOvergeslagen => "Stundenhoroskop bereits vorhanden",
		MeldingSoort.CexfLidOnbekend => "unbekanntes Feld nicht gespeichert",
		MeldingSoort.CexfPrecisieAfgerond => "Wert gerundet",
		MeldingSoort.TijdOnbekendMomentVervangen => "Uhrzeit durch 12:00 Uhr ersetzt",
		MeldingSoort.ExportQuickchartBeperkt => "Quick*Chart speichert nur Name, Moment und Ort",
		MeldingSoort.ExportQuickchartTekensVervangen => "Zeichen durch Fragezeichen ersetzt",
		MeldingSoort.ExportQuickchartAfgekapt => "Angabe gekürzt",
		MeldingSoort.ExportQuickchartTijdBijgesteld => "Uhrzeit um einige Sekunden angepasst",
		MeldingSoort.ExportQuickchartTijdOnbekend => "unbekannte Geburtszeit als bekannte Zeit geschrieben",
		MeldingSoort.ExportJaarBuitenBereik => "Jahr außerhalb des Bereichs",
		MeldingSoort.ExportKaartZonderPlaats => "Karte ohne Ort",
		MeldingSoort.VragenstellerInMeerdereMappen => "Fragesteller in mehreren Ordnern",
		MeldingSoort.MapWasBeveiligd => "Ordner mit PIN",
		MeldingSoort.PincodeGezetOpBestaandeMap => "PIN für bestehenden Ordner vergeben",
		MeldingSoort.PincodeNietOvergenomenAlBeveiligd => "PIN nicht übernommen (Ordner bereits geschützt)",
		MeldingSoort.PersoonAlAanwezigOvergeslagen => "Person bereits vorhanden",
		MeldingSoort.OuderVerwijzingOnvindbaarBijSchrijven => "übergeordnete Verknüpfung nicht hergestellt",
		MeldingSoort.OntdubbelingBeperktTotOnbeveiligdeMappen => "Abgleich auf ungeschützte Ordner beschränkt",
		MeldingSoort.NieuweMapLeegOvergeslagen => "leerer Ordner nicht angelegt",
		MeldingSoort.MapPlatgeslagen => "Ordnerebene zusammengelegt",
		MeldingSoort.BestaandeMapHergebruikt => "bestehender Ordner weiterverwendet",
		MeldingSoort.BestaandeMapOntoegankelijk => "bestehender Ordner nicht zugänglich",
		MeldingSoort.MapKetenTeLang => "Ordnerkette zu lang",
		MeldingSoort.PersoonZonderGeboortegegevens => "Person ohne Geburtsdaten",
		MeldingSoort.TijdOnbekend => "Geburtszeit unbekannt",
		MeldingSoort.TijdzoneNietGevonden => "Zeitzone nicht gefunden",
		MeldingSoort.TijdzoneWijktAf => "Zeitzone weicht ab",
		MeldingSoort.MogelijkDubbelePersoon => "mögliche doppelte Person",
		MeldingSoort.VerweesdeHoroscoop => "Horoskop ohne Person",
		MeldingSoort.AfgeleideVerlorenBijOntbrekendeRadix => "abgeleitete Horoskope verloren",
		MeldingSoort.OuderKaartOnvindbaar => "übergeordnetes Horoskop nicht gefunden",
		MeldingSoort.HoroscoopOvergeslagen => "Horoskop übersprungen",
		MeldingSoort.MomentZelfBerekend => "Zeitpunkt selbst berechnet",
		MeldingSoort.CexfVersieNieuwer => "CEXF-Version neuer",
		MeldingSoort.CexfSubjectOvergeslagen => "Subjekt übersprungen",
		MeldingSoort.CexfSubjectSoortGenegeerd => "Subjektart ignoriert",
		MeldingSoort.CexfKaartsoortOvergeslagen => "Horoskopart übersprungen",
		MeldingSoort.CexfModifierExtensieOnbekend => "bedeutungsverändernde Erweiterung unbekannt",
		MeldingSoort.CexfTijdInconsistent => "Zeit widersprüchlich",
		MeldingSoort.CexfRolOnbekend => "unbekannte Rolle",
		MeldingSoort.CexfRichtingOngeldig => "Richtung ungültig",
		MeldingSoort.CexfHuizenSysteemOpgelegd => "Häusersystem ergänzt",
		MeldingSoort.CexfHuizenSysteemAfwijking => "Häusersystem abweichend",
		MeldingSoort.AfwijkingGenormaliseerd => "Abweichung auf UTC normalisiert",
		MeldingSoort.CexfTijdOnbekendGenegeerd => "Zeit-unbekannt-Kennzeichen ignoriert",
		MeldingSoort.CexfZodiacOnbekend => "Tierkreissystem unbekannt",
		MeldingSoort.CexfHuizenSysteemGenegeerd => "Häusersystem ignoriert",
		MeldingSoort.CexfAlrevexEigenVeldGebruikt => "Alrevex-eigenes Feld verwendet",
		MeldingSoort.CexfNotitieLeegOvergeslagen => "leere Notiz übersprungen",
		MeldingSoort.ExportOuderKoppelingOntbreekt => "übergeordnete Verknüpfung fehlt",
		MeldingSoort.CexfNotitieFormaatOnbekend => "unbekanntes Notizformat",
		MeldingSoort.MapNietOntgrendeldOvergeslagen => "Ordner nicht entsperrt",
		MeldingSoort.OuderInOntoegankelijkeMapOvergeslagen => "übergeordnete Person in nicht zugänglichem Ordner"
	};

	/// <summary>
	/// Status text while the report is being saved.
	/// </summary>
	public string BezigRapportOpslaan => "Bericht wird gespeichert…";
	/// <summary>
	/// Report save failure; the reason is appended unchanged after the colon.
	/// </summary>
	public string RapportOpslaanMislukt(string reden) => "Der Bericht konnte nicht gespeichert werden: " + reden;

	/// <summary>
	/// Culture for all "N0" numbers, the report date and the Groottetekst and AantalTekst calls.
	/// CultureInfo.GetCultureInfo returns a read-only culture, so sharing it across calls cannot
	/// change its settings. Interpolated $"" texts do not use it.
	/// </summary>
	public CultureInfo Cultuur { get; } = CultureInfo.GetCultureInfo("de-DE");
}
