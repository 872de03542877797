/*
 * Supplies the English wording for the import tool: labels, step titles, explanations, progress
 * lines, errors and report messages. Each is a property or method that returns a fixed sentence or
 * splices counts, paths and reasons into one. Plural wording goes through the two Meervoud
 * overloads and step headings through Stap. Large counts, dates and byte sizes are formatted with
 * the en-GB culture held in Cultuur, while plain interpolated values follow the current culture.
 * MeldingRegel turns a Melding into a full sentence, and MeldingSoortNaam gives the short label
 * for the same kind. Apart from Cultuur no state is held, so members can be called in any order.
 */
namespace Alrevex.Import.Teksten
{
    /// <summary>
    /// English implementation of IImportTeksten. The string-keyed switches fall back to a general
    /// text for an unknown key. The enum-keyed switches have no discard arm: date order, field
    /// kind, lock outcome, database error kind, import outcome and message kind. A value without an
    /// arm there throws SwitchExpressionException at run time, so extending one of those enums
    /// means adding an arm here too.
    /// </summary>
    public sealed class TekstenEn : IImportTeksten
    {
        /// <summary>
        /// Language code and display name of this text set, both constant strings.
        /// </summary>
        public string TaalCode => "en";
        public string TaalNaam => "English";
        /// <summary>
        /// Chooses the singular only when the count is exactly 1. Zero and negative counts take the
        /// plural, so Meervoud(0, "person", "people") gives "people", and BronGevonden reports "0
        /// folders".
        /// </summary>
        private static string Meervoud(int aantal, string enkelvoud, string meervoud) =>
            aantal == 1 ? enkelvoud : meervoud;

        /// <summary>
        /// Overload for counts that arrive as text, mainly Melding.Detail in MeldingRegel. It
        /// compares ordinally with the literal "1", so only that exact text is singular. "01", "
        /// 1", "1.0" and null all select the plural.
        /// </summary>
        private static string Meervoud(string aantal, string enkelvoud, string meervoud) =>
            aantal == "1" ? enkelvoud : meervoud;

        /// <summary>
        /// Turns the table names that MeldingRegel may report for AstroscoopRijOvergeslagen into
        /// English nouns, matched case-sensitively: "Persgrp" becomes "folders" and "PersnHor"
        /// becomes "charts". Any other name is shown unchanged, and null becomes "?". The caller's
        /// null-forgiving operator on m.Onderwerp does not stop a null at run time, so that arm can
        /// be reached.
        /// </summary>
        private static string AstroscoopTabelNaam(string tabel) => tabel switch
        {
            "Persgrp" => "folders",
            "Person" => "people",
            "PersnHor" => "charts",
            _ => tabel ?? "?",
        };

        /// <summary>
        /// Window title shown for the import tool.
        /// </summary>
        public string VensterTitel => "Alrevex: import data";

        /// <summary>
        /// Notice for when the time zone database next to the program cannot be used. It explains
        /// that the built-in data is weaker for zones before 1970 and tells the user how to get the
        /// file back.
        /// </summary>
        public string TzdbOntbreekt =>
            "The time zone database (resources/tzdb.nzd) is missing next to this program " +
            "or cannot be read. The program is now using the built-in time zone data, which " +
            "has a less complete history for older time zones (before 1970), so old birth times may come out " +
            "differently. Install the program again with the file from the download page.";
        /// <summary>
        /// States the same fallback as TzdbOntbreekt for a single import, in the past tense and
        /// without the reinstall advice, so the two texts should change together.
        /// </summary>
        public string RapportTzdbIngebouwd =>
            "Note: the time zone database (resources/tzdb.nzd) was missing or could not be read. " +
            "This import used the built-in time zone data, which has a less complete history for " +
            "older time zones (before 1970).";

        /// <summary>
        /// Separator placed between a heading and the text after it, trailing space included.
        /// </summary>
        public string KopScheiding => ": ";

        /// <summary>
        /// Common shape for every step heading: Stap(2, 5, "choose the file") gives "Step 2 of 5:
        /// choose the file". The numbers come from the caller, so this class fixes neither the
        /// order nor the count of steps. They are interpolated with the current culture, not
        /// Cultuur, which makes no difference for small integers.
        /// </summary>
        private static string Stap(int nummer, int totaal, string titel) =>
            $"Step {nummer} of {totaal}: {titel}";

        /// <summary>
        /// Heading for the step that asks which program the data comes from.
        /// </summary>
        public string StapProgramma(int nummer, int totaal) =>
            Stap(nummer, totaal, "where are you coming from?");

        /// <summary>
        /// Explains why the source program is chosen before the file; the promise to consider only
        /// matching formats is wording only and is not enforced in this class.
        /// </summary>
        public string ProgrammaUitleg =>
            "Choose the program your data is in now. That way you know straight away which file to look for, " +
            "and we only consider the formats that go with it.";

        public string ProgrammaNaam(string sleutel) => sleutel switch
        {
            "astroscoop" => "Astroscoop",
            "via-quickchart" => "A program that exports Quick*Chart",
            "via-cexf" => "A program that exports CEXF (Alrevex EXchange Format)",
            "via-aaf" => "A program that exports AAF (Astrologisches Austauschformat)",
            _ => "I don't know",
        };

        /// <summary>
        /// Longer explanation per program key, with the same keys and fallback as ProgrammaNaam. A
        /// key added there also needs an entry here and in BestandUitleg, or it silently gets the
        /// unknown-program text. The fallback describes the route for unknown files: recognition by
        /// content, then manual column mapping for text or CSV, then export to a known format.
        /// </summary>
        public string ProgrammaToelichting(string sleutel) => sleutel switch
        {
            "astroscoop" =>
                "Astroscoop by Hendrik Blom, published by Uitgeverij Schors. " +
                "We locate Data.mdb for you; it sits with your personal data, not in the installation folder. " +
                "Folders, people and derived charts all come across.",
            "via-quickchart" =>
                "Solar Fire, Astrolog and Planetdance can write Quick*Chart. Look in your program for " +
                "Export or Quick*Chart; you get a file ending in .qck. " +
                "Quick*Chart has no folders and no derived charts.",
            "via-cexf" =>
                "This is how you exchange data between two Alrevex installations, and with any other " +
                "program that exports the CEXF format. Ask for an export and choose the file you get here. " +
                "Besides people, the format can also carry folders and derived charts, but that is optional: " +
                "what actually ends up in the file depends on what the exporting program filled in. " +
                "Alrevex fills in all of them.",
            "via-aaf" =>
                "AAF is supported by Astrolog, SolaNova and AstroWorx among others; Astro.com can only " +
                "export it. Look in your program for Export, Exchange or AAF. You get a single text file " +
                "with people and birth data. AAF has no folders and no derived charts.",
            _ =>
                "Then simply choose your file; we try to recognise the format from its contents. " +
                "If it is none of the known formats but is plain text or CSV, you can specify what each column means " +
                "yourself. If even that fails, check whether your program can export to Quick*Chart, CEXF or AAF.",
        };

        /// <summary>
        /// Hint shown with the file choice for the same program keys. The %APPDATA% in the first
        /// text is literal wording for the user and is not expanded. Every text, the fallback
        /// included, tells the user that the file is only read from.
        /// </summary>
        public string BestandUitleg(string sleutel) => sleutel switch
        {
            "astroscoop" =>
                "Data.mdb sits under %APPDATA% in a folder named after your Astroscoop version, " +
                "for example ‘Astroscoop voor Windows 7’. Not in the installation folder. It is only read from. " +
                "The file is left untouched.",
            "via-quickchart" =>
                "Choose the .qck file you exported. It is only read from. In Planetdance this export is well hidden: " +
                "Open → right-click a name → Application → Import Export → QuickChart. Open the export menu " +
                "there and pick Export Source (your Planetdance database) first, then Export Destination " +
                "(where to save it, with .qck after the file name), and click Execute. Those menu items stay " +
                "in English even when Planetdance itself is in another language (checked in 2026).",
            "via-cexf" =>
                "Choose the .cexf file you were given. It is only read from.",
            "via-aaf" =>
                "Choose the AAF file you exported. It is only read from. Coming from Astro.com? " +
                "The AAF text sits on your profile page under ‘Stored Astro Data’; paste it into " +
                "a text file first and save it as .aaf.",
            _ =>
                "Choose the file you want to import from; we try to recognise the format from its contents. " +
                "If it is plain text or CSV, the next screen lets you specify what each column means. " +
                "It is only read from.",
        };

        /// <summary>
        /// Heading for choosing the source file.
        /// </summary>
        public string StapBron(int nummer, int totaal) =>
            Stap(nummer, totaal, "choose the file");

        /// <summary>
        /// Heading for the column-mapping step used for plain text files.
        /// </summary>
        public string StapToewijzing(int nummer, int totaal) =>
            Stap(nummer, totaal, "map the columns");

        /// <summary>
        /// Heading for reviewing what the import will do before anything is written.
        /// </summary>
        public string StapAnalyse(int nummer, int totaal) =>
            Stap(nummer, totaal, "review what will be imported");

        /// <summary>
        /// Heading for setting new PINs on folders whose PIN was not carried over.
        /// </summary>
        public string StapPincodes(int nummer, int totaal) =>
            Stap(nummer, totaal, "folders with a PIN");

        /// <summary>
        /// Heading for assigning a querent to horary charts that arrive without one.
        /// </summary>
        public string StapVragensteller(int nummer, int totaal) =>
            Stap(nummer, totaal, "who asked the question");

        /// <summary>
        /// Heading for the target step; DoelGeschikt, DoelWordtAangemaakt and DoelDatabaseFoutRegel
        /// word the states of the chosen database.
        /// </summary>
        public string StapDoel(int nummer, int totaal) =>
            Stap(nummer, totaal, "choose the target database");

        /// <summary>
        /// Explains why folder PINs are never imported. The same argument appears in the
        /// MapWasBeveiligd message in MeldingRegel, so a change to the reasoning belongs in both
        /// texts. An empty field leaves the folder without a PIN.
        /// </summary>
        public string PincodesUitleg =>
            "These folders had a PIN on them. It did not come across, and that is deliberate: " +
            "a four-digit code can be worked back out of any encrypted form you send with it, so carrying " +
            "it would amount to putting the code itself in the file. Set a new code here, or leave the field empty " +
            "if the folder can stay open. You can always change it later in Alrevex.";
        /// <summary>
        /// Column headings of the PIN table: the folder and its new code.
        /// </summary>
        public string PincodeMapKop => "Folder";
        public string PincodeNieuweKop => "New PIN";
        /// <summary>
        /// The watermark and the error text both state the four-digit rule; this class only words
        /// it and does no checking.
        /// </summary>
        public string PincodeWatermerk => "4 digits, or leave empty";
        public string PincodeOnvolledig => "A PIN is 4 digits.";

        /// <summary>
        /// Explains why every horary chart needs a querent and what a new querent gets. The
        /// fictitious birth data named here is repeated word for word in the
        /// FictieveVragenstellerAangemaakt message, so the two must stay identical.
        /// </summary>
        public string VragenstellerUitleg =>
            "These horary charts have no querent in the file. In Alrevex a horary chart belongs to a person, " +
            "because that person is the querent. For each chart, choose who asked the question: an existing " +
            "person, a new person, or skip the chart. " +
            "A new person gets no real birth data but a fictitious birth chart " +
            "(1 January 1800, 12:00, Amsterdam), so that Alrevex can store the horary chart. " +
            "A person is never chosen silently.";
        /// <summary>
        /// The three choices per horary chart: an existing person, a new person, or skip the chart.
        /// </summary>
        public string VragenstellerBestaande => "Existing person";
        public string VragenstellerNieuwe => "New person";
        public string VragenstellerOverslaan => "Skip (do not import)";
        public string VragenstellerKiesWatermerk => "Choose a person";
        public string VragenstellerNaamWatermerk => "Name of the querent";
        /// <summary>
        /// Label for the option that gives every following horary chart the same querent.
        /// </summary>
        public string VragenstellerVoorAlleVolgende => "Same querent for all following horary charts";
        /// <summary>
        /// Short qualifier with no leading space or brackets, so the caller supplies the
        /// surrounding punctuation.
        /// </summary>
        public string VragenstellerUitDezeImport => "from this import";
        public string VragenstellerZoekLabel => "Search for a person by name";
        /// <summary>
        /// Notice for a capped search list. Here aantal is the cap, formatted with N0 in Cultuur,
        /// so 1000 shows as "1,000". The sentence is plural whatever the number.
        /// </summary>
        public string VragenstellerZoekMeer(int aantal) =>
            string.Format(Cultuur,
                "Only the first {0} people are in the list. Type more of the name to narrow it down.",
                aantal.ToString("N0", Cultuur));
        /// <summary>
        /// Shown when the name search finds nobody.
        /// </summary>
        public string VragenstellerZoekGeenResultaat => "There is no person with this name.";
        /// <summary>
        /// Button text for applying the suggested querent to every horary chart still without a
        /// choice; VragenstellerVeelUurhoeken spells out what that suggestion is.
        /// </summary>
        public string VragenstellerAllesVoorgesteld =>
            "Accept the suggestion for all horary charts without a choice";
        /// <summary>
        /// Message for a file with many loose horary charts. The long count is formatted with N0,
        /// so 25000 shows as "25,000". The wording is always plural. It defines the suggestion: a
        /// person with the same name if one exists, otherwise a new person with that name.
        /// </summary>
        public string VragenstellerVeelUurhoeken(long aantal) =>
            string.Format(Cultuur,
                "This file has {0} loose horary charts. With so many, no suggestion has been filled in " +
                "per chart: choose per chart, or accept the suggestion (the same name as an existing " +
                "person, otherwise a new person with that name) for all charts without a choice.",
                aantal.ToString("N0", Cultuur));
        /// <summary>
        /// Counter of horary charts still open. Only exactly 1 takes the singular sentence: 1 gives
        /// "1 horary chart has no choice yet", 0 gives "0 horary charts have no choice yet", and
        /// 1200 gives "1,200 horary charts have no choice yet".
        /// </summary>
        public string VragenstellerNogTeKiezen(long aantal) =>
            string.Format(Cultuur,
                aantal == 1
                    ? "{0} horary chart has no choice yet."
                    : "{0} horary charts have no choice yet.",
                aantal.ToString("N0", Cultuur));
        /// <summary>
        /// Error for a horary chart that has neither a chosen person nor a typed name.
        /// </summary>
        public string VragenstellerOnvolledig => "Choose a person or enter a name.";
        /// <summary>
        /// Title and text of the note attached to a querent created with fictitious data; the
        /// FictieveVragenstellerAangemaakt message tells the user that such a note exists.
        /// </summary>
        public string FictieveVragenstellerNotitieTitel => "Fictitious birth data";
        public string FictieveVragenstellerNotitie =>
            "Fictitious birth data: this person was only recorded as the querent of a horary chart.";

        /// <summary>
        /// Heading for the step in which the import runs.
        /// </summary>
        public string StapUitvoeren(int nummer, int totaal) =>
            Stap(nummer, totaal, "importing");

        /// <summary>
        /// Wizard navigation buttons; Bladeren ends in a single ellipsis character, not three dots.
        /// </summary>
        public string Vorige => "Back";
        public string Volgende => "Next";
        public string Importeren => "Import";
        public string Sluiten => "Close";
        public string Bladeren => "Browse…";
        /// <summary>
        /// Link text to information about the CEXF format.
        /// </summary>
        public string CexfInformatieLink => "About the CEXF format";
        /// <summary>
        /// Fallback when the link cannot be opened; the url is inserted as given so the user can
        /// copy it.
        /// </summary>
        public string CexfInformatieOpenenMislukt(string url) =>
            "The link could not be opened. Open " + url + " in your browser yourself.";

        /// <summary>
        /// General source-file explanation that lists each supported format with its file name or
        /// extension; it should be kept in step with the program keys above when a format is added.
        /// </summary>
        public string BronUitleg =>
            "Choose the file you want to import from. Supported: Astroscoop (Data.mdb), Quick*Chart (.qck), " +
            "CEXF (.cexf) and AAF (.aaf). It is only read from. The file is left untouched.";
        /// <summary>
        /// Watermark for the path field and the text shown before any file has been picked.
        /// </summary>
        public string BronWatermerk => "Path to the source file";
        public string BronNogGeenBestand => "No file chosen yet.";
        /// <summary>
        /// Two wordings for a file found at a program's usual location, each taking the program's
        /// display name and the path. This one presents the file as found;
        /// BronAutomatischGevondenOnbekend hedges that it may come from a forgotten old
        /// installation. The caller decides which applies.
        /// </summary>
        public string BronAutomatischGevondenGekozen(string programmaNaam, string pad) =>
            $"This file was found automatically at the usual location for {programmaNaam}: {pad}. " +
            "Not the right one? Choose another file yourself.";
        public string BronAutomatischGevondenOnbekend(string programmaNaam, string pad) =>
            $"There was a {programmaNaam} file at its usual location, so that has been filled in: {pad}. " +
            "Not what you're looking for, perhaps an old installation you had forgotten " +
            "about? Choose another file yourself.";

        /// <summary>
        /// Shown when a file matches no supported format and is not readable text either, so
        /// neither a fixed reader nor column mapping can take it.
        /// </summary>
        public string BronNietHerkend =>
            "This file is not recognised as any of the supported formats, and does not look like readable text " +
            "either.";

        /// <summary>
        /// Size-limit error for one record. Both values are whole MiB and are interpolated without
        /// number formatting, so 2048 shows as "2048" with no thousands separator.
        /// </summary>
        public string BronRecordTeGroot(long lengteMiB, long grensMiB) =>
            $"This file was not read: one person or folder is too large ({lengteMiB} MiB; the limit is {grensMiB} MiB per person or folder). Nothing was imported.";

        /// <summary>
        /// Line-length limit error; unlike the record limit it reports only the limit, not the
        /// actual length.
        /// </summary>
        public string BronRegelTeGroot(long grensMiB) =>
            $"This file was not read: one line is too long (the limit is {grensMiB} MiB of text per line). Nothing was imported.";

        /// <summary>
        /// Prefixes the reason text; no full stop is added, so the reason brings its own closing
        /// punctuation.
        /// </summary>
        public string BronBestandNietLeesbaar(string reden) => "Could not read the file: " + reden;

        /// <summary>
        /// Shown when the file is too large for available memory.
        /// </summary>
        public string BronBestandGeheugenTekort =>
            "This file does not fit in the available memory.";

        /// <summary>
        /// Work-file failure with the reason in brackets, pointing to free disk space and write
        /// access to the temporary folder as the things to check.
        /// </summary>
        public string BronWerkbestandNietTeMaken(string reden) =>
            "The temporary work file could not be created or written (" + reden + "). Check that the disk " +
            "has free space and that the folder for temporary files is writable. Nothing was read in.";

        /// <summary>
        /// Shown when the source changed during reading; it asks the user to wait for the other
        /// program and choose the file again.
        /// </summary>
        public string BronBestandGewijzigd =>
            "The file changed while it was being read. Nothing was read in. Wait until the program that " +
            "updates it has finished, then choose the file again.";

        /// <summary>
        /// Unexpected read failure with the reason in brackets; like the other source errors it
        /// states that nothing was imported.
        /// </summary>
        public string BronBestandOnverwachteFout(string reden) =>
            "Reading failed unexpectedly (" + reden + "). Nothing was imported. Try again or choose a different file.";

        /// <summary>
        /// Failure while building the import plan; it sends the user back to the source step.
        /// </summary>
        public string PlanOnverwachteFout(string reden) =>
            "The import plan could not be made (" + reden + "). Nothing was imported. " +
            "Go back to the source step and try again.";

        /// <summary>
        /// Shown when a file falls back to plain text or CSV, announcing the column-mapping screen.
        /// </summary>
        public string BronTekstHerkend =>
            "This file is none of the known fixed formats, but it looks like plain text or CSV. The next screen " +
            "lets you specify what each column means.";

        /// <summary>
        /// Summary after reading, with a separate plural per count: (1, 0, 2) gives "Found 1
        /// person, 0 folders and 2 derived charts". There is no closing full stop, so
        /// BronWaarvanVerweesd can be appended.
        /// </summary>
        public string BronGevonden(int personen, int mappen, int horoscopen) =>
            $"Found {personen} {Meervoud(personen, "person", "people")}, " +
            $"{mappen} {Meervoud(mappen, "folder", "folders")} and " +
            $"{horoscopen} derived {Meervoud(horoscopen, "chart", "charts")}";

        /// <summary>
        /// Suffix for BronGevonden that begins with a space: 3 gives " (3 of them orphaned)". The
        /// wording stays plural even for 1.
        /// </summary>
        public string BronWaarvanVerweesd(int aantal) => $" ({aantal} of them orphaned)";

        /// <summary>
        /// Introduction of the mapping screen, which shows the first lines of the file and asks
        /// what each column holds.
        /// </summary>
        public string ToewijzingUitleg =>
            "This file could not be matched to a fixed format, but it looks like plain text. Below are the " +
            "first few lines; tell us what each column holds, and we will read the rest ourselves.";
        /// <summary>
        /// Headings for the sample lines and the character-set choice.
        /// </summary>
        public string ToewijzingVoorbeeldKop => "This is what your file looks like";
        public string ToewijzingTekensetKop => "Character set";

        /// <summary>
        /// Note for a guessed character set. The name is inserted as given, and the user is told
        /// how to spot a wrong guess.
        /// </summary>
        public string ToewijzingTekensetAanname(string tekenset) =>
            "We're guessing " + tekenset + "; there is no certainty. If an accent or umlaut below looks wrong, " +
            "choose the other option.";

        /// <summary>
        /// Note for a character set that was recognised with certainty.
        /// </summary>
        public string ToewijzingTekensetZeker(string tekenset) => "Recognised as " + tekenset + ".";

        /// <summary>
        /// Note after a manual override, naming both the recognised set and the chosen set.
        /// </summary>
        public string ToewijzingTekensetHandmatig(string herkend, string gekozen) =>
            $"We recognised {herkend}, but this choice is now manually set to {gekozen}.";

        /// <summary>
        /// Display names of the two character sets that can be chosen for text files.
        /// </summary>
        public string ToewijzingTekensetUtf8 => "UTF-8";
        public string ToewijzingTekensetWindows1252 => "Windows-1252 (ANSI)";
        /// <summary>
        /// Delimiter choices. Fixed width takes a list of column widths instead of a delimiter
        /// character.
        /// </summary>
        public string ToewijzingScheidingstekenKop => "Delimiter";
        public string ToewijzingKomma => "Comma (,)";
        public string ToewijzingPuntkomma => "Semicolon (;)";
        public string ToewijzingTab => "Tab";
        public string ToewijzingVasteBreedte => "Fixed width";
        /// <summary>
        /// Example of the width list in the comma-separated form that ToewijzingVasteBreedteUitleg
        /// asks for.
        /// </summary>
        public string ToewijzingVasteBreedteWatermerk => "Column widths, for example 20,10,8,8";

        /// <summary>
        /// Tells the user to give column widths in characters, comma-separated, in file order.
        /// </summary>
        public string ToewijzingVasteBreedteUitleg =>
            "Give the width of each column in characters, separated by a comma, in the same order as in the file.";

        /// <summary>
        /// Warning that the chosen delimiter splits the lines into differing numbers of columns.
        /// </summary>
        public string ToewijzingScheidingstekenOnzeker =>
            "Not every line gives the same number of columns with this delimiter; check the sample lines below.";
        /// <summary>
        /// Checkbox label for a header row, with a note that its preset value is a guess from the
        /// first line.
        /// </summary>
        public string ToewijzingKopregelLabel => "The first line is a header row (column names, not data)";

        public string ToewijzingKopregelToelichting =>
            "This is a guess based on the first line; adjust it if it is wrong.";

        /// <summary>
        /// Fallback name for a column without header text. The number is shown as passed, so
        /// whether columns count from 1 is up to the caller.
        /// </summary>
        public string ToewijzingKolomZonderKop(int nummer) => $"Column {nummer}";
        /// <summary>
        /// Label for the sign-reversal option. Alrevex counts longitude as positive to the east, so
        /// a source that counts west as positive needs the sign flipped.
        /// </summary>
        public string ToewijzingOmkerenTekenLabel =>
            "Reverse the sign (west-positive instead of Alrevex's own east-positive convention)";
        /// <summary>
        /// Date-order heading and notes: one for when the sample leaves a single order that still
        /// needs confirming, and one for when no order can be deduced.
        /// </summary>
        public string ToewijzingDatumVolgordeKop => "Date order";

        public string ToewijzingDatumEenOvergebleven =>
            "Only one order remains based on your sample, but that is not a guarantee for the rest of the file; " +
            "please confirm the right one.";

        public string ToewijzingDatumNietTeBepalen =>
            "We cannot work out the order from your file; choose the correct one below yourself.";

        /// <summary>
        /// Name per date order. There are three arms and no discard, so a new TekstDatumVolgorde
        /// value throws SwitchExpressionException here until it gets an arm.
        /// </summary>
        public string ToewijzingDatumVolgordeNaam(Tekst.TekstDatumVolgorde volgorde) => volgorde switch
        {
            Tekst.TekstDatumVolgorde.DagMaandJaar => "Day-month-year (European)",
            Tekst.TekstDatumVolgorde.MaandDagJaar => "Month-day-year (American)",
            Tekst.TekstDatumVolgorde.JaarMaandDag => "Year-month-day (ISO)",
        };

        /// <summary>
        /// Placeholder shown in place of a value that cannot be read as a date.
        /// </summary>
        public string ToewijzingDatumOnleesbaar => "unreadable";

        /// <summary>
        /// Live count under the mapping. Noun and verb both go through Meervoud so they agree: 1
        /// gives "1 person is read" and 3 gives "3 people are read". Zero would give "0 people are
        /// read"; ToewijzingGeenPersonen is a separate text for that situation.
        /// </summary>
        public string ToewijzingAantalPersonen(int aantal) =>
            $"With this mapping, {aantal} {Meervoud(aantal, "person", "people")} " +
            $"{Meervoud(aantal, "is", "are")} read.";

        /// <summary>
        /// Text for a mapping that yields no person yet, sending the user back to the column
        /// choices.
        /// </summary>
        public string ToewijzingGeenPersonen =>
            "With this mapping, no person can be read yet. Check the column mapping above.";

        /// <summary>
        /// Heading above the messages raised while reading with the current mapping.
        /// </summary>
        public string ToewijzingMeldingenKop => "Messages";

        /// <summary>
        /// Dropdown label per column meaning. A name can come whole (Naam) or in parts, and
        /// Tijdzone means an offset, not a zone name. There is no discard arm, so a new
        /// TekstVeldSoort value needs a label here.
        /// </summary>
        public string TekstVeldSoortNaam(Tekst.TekstVeldSoort soort) => soort switch
        {
            Tekst.TekstVeldSoort.Negeren => "Ignore",
            Tekst.TekstVeldSoort.Naam => "Name (full)",
            Tekst.TekstVeldSoort.Voornaam => "First name",
            Tekst.TekstVeldSoort.Tussenvoegsels => "Name prefix",
            Tekst.TekstVeldSoort.Achternaam => "Last name",
            Tekst.TekstVeldSoort.Datum => "Birth date",
            Tekst.TekstVeldSoort.Tijd => "Birth time",
            Tekst.TekstVeldSoort.Tijdzone => "Time zone offset",
            Tekst.TekstVeldSoort.Plaats => "Birth place",
            Tekst.TekstVeldSoort.Land => "Country",
            Tekst.TekstVeldSoort.Map => "Folder",
            Tekst.TekstVeldSoort.Submap => "Subfolder",
            Tekst.TekstVeldSoort.Breedtegraad => "Latitude",
            Tekst.TekstVeldSoort.Lengtegraad => "Longitude",
            Tekst.TekstVeldSoort.Notities => "Notes",
        };

        /// <summary>
        /// Headings for the folder settings on the review step.
        /// </summary>
        public string Mappenstructuur => "Folder structure";
        public string DoelMapKop => "Folder for the imported people";

        /// <summary>
        /// Explains that a source without folders puts everyone in one folder.
        /// </summary>
        public string GeenMappenUitleg =>
            "This source format has no folders. Everyone ends up in a single folder; you can move them afterwards in " +
            "Alrevex.";

        /// <summary>
        /// The two folder options: keep the source tree, or place everything under one new folder.
        /// </summary>
        public string BoomOvernemen => "Keep the folder tree as in Astroscoop";
        public string OnderEenNieuweMap => "Put everything under one new folder";

        /// <summary>
        /// Explains flattening: only one level of subfolders exists, so a deeper tree loses its
        /// outer level. The MapPlatgeslagen message reports each folder that this moves.
        /// </summary>
        public string DiepteUitleg =>
            "Alrevex supports folders with one level of subfolders. An enclosing folder therefore " +
            "becomes the top folder itself.";

        /// <summary>
        /// Option label for importing derived charts; the list in brackets names the kinds covered.
        /// </summary>
        public string AfgeleideMeenemen => "Also import derived charts (solar, lunar, ingress, harmonic, directions)";
        /// <summary>
        /// Headings for the preview and the warnings list.
        /// </summary>
        public string VoorbeeldKop => "This is how it will look";
        public string WaarschuwingenKop => "Warnings";
        /// <summary>
        /// Suffix for a folder that already exists; it starts in lowercase so it can follow a name.
        /// </summary>
        public string BestaatAl => "already exists, will be reused";
        /// <summary>
        /// Plural noun only, without the number: 1 gives "person", anything else "people".
        /// </summary>
        public string PersonenAchtervoegsel(int aantal) => Meervoud(aantal, "person", "people");

        /// <summary>
        /// Review summary joined with middle dots. (1, 3, 1, 2, 0) gives "1 person · 3 charts (1
        /// birth chart + 2 derived) · 0 new folders". The chart total is printed as passed; nothing
        /// here checks that it equals birth charts plus derived.
        /// </summary>
        public string Samenvatting(int personen, int horoscopen, int radices, int afgeleid, int nieuweMappen) =>
            $"{personen} {Meervoud(personen, "person", "people")} · " +
            $"{horoscopen} {Meervoud(horoscopen, "chart", "charts")} " +
            $"({radices} {Meervoud(radices, "birth chart", "birth charts")} + {afgeleid} derived) · " +
            $"{nieuweMappen} new {Meervoud(nieuweMappen, "folder", "folders")}";

        /// <summary>
        /// Addition to Samenvatting that begins with a comma: 4 gives ", 4 reused".
        /// </summary>
        public string SamenvattingHergebruikt(int aantal) => $", {aantal} reused";

        /// <summary>
        /// Addition that begins with " · ": 1 gives " · 1 moment calculated here", 2 gives " · 2
        /// moments calculated here".
        /// </summary>
        public string SamenvattingBerekend(int aantal) =>
            $" · {aantal} {Meervoud(aantal, "moment", "moments")} calculated here";

        /// <summary>
        /// States that the import adds data and leaves existing people and folders in place.
        /// </summary>
        public string DoelUitleg =>
            "The data is added to the Alrevex database. Existing people and folders are left in place.";
        /// <summary>
        /// Watermark for the target path and the text for a database that passed the checks.
        /// </summary>
        public string DoelWatermerk => "Path to astrologie.db";
        public string DoelGeschikt => "The database is suitable. A backup will be made automatically first.";

        /// <summary>
        /// Shown when the target path has no database yet. The path is followed by a full stop, and
        /// the text explains why no backup is made.
        /// </summary>
        public string DoelWordtAangemaakt(string pad) =>
            "No database was found at this path yet. A new, empty database will be created at: " + pad +
            ". No backup is made. There is nothing to protect yet in an empty database.";

        /// <summary>
        /// Result of the running-program check when the path is clear.
        /// </summary>
        public string AlrevexDraaitNiet => "Alrevex is not running: you are clear to go.";

        /// <summary>
        /// Explains why the program cannot be opened during the import: the same database is being
        /// written.
        /// </summary>
        public string TijdensImportGeslotenUitleg =>
            "Alrevex cannot be opened while importing. That is deliberate: " +
            "the same database is being written to.";

        /// <summary>
        /// Button text for repeating the running-program check.
        /// </summary>
        public string OpnieuwControleren => "Check again";

        /// <summary>
        /// Text for the result of the database lock check. Verkregen returns an empty string.
        /// procesNaam appears only for AlrevexProcesGevonden and is ignored otherwise. There is no
        /// discard arm, so an unlisted SlotUitkomst throws.
        /// </summary>
        public string SlotToelichting(Doel.SlotUitkomst uitkomst, string procesNaam) => uitkomst switch
        {
            Doel.SlotUitkomst.Verkregen => string.Empty,
            Doel.SlotUitkomst.AlrevexDraait =>
                "Alrevex is currently running. Close the program and try again: importing while the database " +
                "is in use is not safe.",
            Doel.SlotUitkomst.AlrevexProcesGevonden =>
                "A process named ‘" + procesNaam + "’ is running. Close Alrevex and try again.",
        };

        /// <summary>
        /// One line per kind of target-database error, each reading only the exception fields that
        /// belong to its kind. NietGevonden uses Pad, OnbekendSchema uses the found and expected
        /// schema versions, and the table errors use Tabel and OntbrekendeKolommen. The ! on
        /// OntbrekendeKolommen only silences the nullable warning, so that list must be filled
        /// whenever the kind is KolommenOntbreken.
        /// </summary>
        public string DoelDatabaseFoutRegel(Doel.DoelDatabaseFoutException fout) => fout.Soort switch
        {
            Doel.DoelDatabaseFoutSoort.NietGevonden => "No database was found at " + fout.Pad + ".",
            Doel.DoelDatabaseFoutSoort.OnbekendSchema =>
                $"The database has schema version {fout.AangetroffenSchemaVersie}; this import " +
                $"program is built for version {fout.VerwachteSchemaVersie}. Update Alrevex or " +
                "the import program: importing against an unknown schema is not safe.",
            Doel.DoelDatabaseFoutSoort.TabelOntbreekt =>
                "Table ‘" + fout.Tabel + "’ is missing. Is this really a Alrevex database?",
            Doel.DoelDatabaseFoutSoort.KolommenOntbreken =>
                $"Table ‘{fout.Tabel}’ is missing the column(s) {string.Join(", ", fout.OntbrekendeKolommen!)}. " +
                "Alrevex's schema has changed; update the import program.",
        };

        /// <summary>
        /// Final result line. With backupPad set, the sentence ends with " Backup: " and the path.
        /// With null it says a new database was created instead. (2, 5, 1, null) gives "Imported 2
        /// people, 5 charts and 1 new folder. A new database was created; there was nothing yet to
        /// make a backup of."
        /// </summary>
        public string ImportVoltooid(int personen, int horoscopen, int nieuweMappen, string? backupPad) =>
            $"Imported {personen} {Meervoud(personen, "person", "people")}, " +
            $"{horoscopen} {Meervoud(horoscopen, "chart", "charts")} and " +
            $"{nieuweMappen} new {Meervoud(nieuweMappen, "folder", "folders")}." +
            (backupPad != null ? " Backup: " + backupPad : " A new database was created; there was nothing yet to make a backup of.");

        /// <summary>
        /// Used when no database was found and creating a new one also failed; the error text is
        /// appended as given.
        /// </summary>
        public string AanmakenMislukt(string pad, string foutmelding) =>
            $"No existing Alrevex database was found at {pad}, and a new one could not be " +
            $"created either. {foutmelding}";

        /// <summary>
        /// Backup failure; it stresses that nothing was imported and appends the error text.
        /// </summary>
        public string BackupMislukt(string foutmelding) =>
            "The backup could not be made, so nothing was imported. " + foutmelding;

        /// <summary>
        /// Write failure after a full rollback. The pointer to the backup is added only when
        /// backupPad is not null.
        /// </summary>
        public string SchrijvenMislukt(string foutmelding, string? backupPad) =>
            "Writing failed and was fully rolled back; the database is unchanged. " + foutmelding +
            (backupPad != null ? " If anything still looks wrong, the backup is ready at " + backupPad + "." : string.Empty);

        /// <summary>
        /// Cancellation after a full rollback, with the same optional backup sentence as
        /// SchrijvenMislukt.
        /// </summary>
        public string ImportGeannuleerd(string? backupPad) =>
            "The import was cancelled and fully rolled back; the database is unchanged." +
            (backupPad != null ? " The backup made before the import is still available at " + backupPad + "." : string.Empty);

        /// <summary>
        /// Disk-space error raised before anything is written. Both sizes go through
        /// Groottetekst.Formatteer with Cultuur, and the sentence lists the needed amount before
        /// the free amount, in the same order as the parameters.
        /// </summary>
        public string SchijfruimteTekort(Plan.SchijfRol rol, string pad, long nodigBytes, long vrijBytes)
        {
            // Werkbestand selects the temporary-work-file wording; every other SchijfRol gets the
            // database wording.
            var waarvoor = rol == Plan.SchijfRol.Werkbestand
                ? "There is too little free disk space for the temporary work file (" + pad + ")"
                : "There is too little free disk space for the database (" + pad + ")";
            // Both clauses end with the same advice and the statement that nothing has been
            // imported.
            return waarvoor + $": {Groottetekst.Formatteer(nodigBytes, Cultuur)} is needed and " +
                $"{Groottetekst.Formatteer(vrijBytes, Cultuur)} is free. Free up some space and try again; " +
                "nothing has been imported.";
        }

        /// <summary>
        /// Free-space line for the target step. Its parameter order is free then needed, the
        /// reverse of SchijfruimteTekort. Both are long, so swapped arguments still compile and
        /// print the wrong figures.
        /// </summary>
        public string DoelVrijeRuimte(long vrijBytes, long nodigBytes) =>
            $"Free space on the database's disk: {Groottetekst.Formatteer(vrijBytes, Cultuur)}. " +
            $"Needed for this import: {Groottetekst.Formatteer(nodigBytes, Cultuur)}.";

        /// <summary>
        /// The disk filled up during writing. The rol value picks two of the sentences: Werkbestand
        /// names the temporary work file and asks to free space on that disk, while any other role
        /// gets the general wording. The rollback sentence is always present, and the backup
        /// sentence only when backupPad is not null.
        /// </summary>
        public string SchijfVolTijdensSchrijven(string? backupPad, Plan.SchijfRol rol) =>
            (rol == Plan.SchijfRol.Werkbestand
                ? "The disk with the import's temporary working file filled up while writing. "
                : "The disk filled up while writing. ") +
            "Writing was fully rolled back; the database is unchanged. " +
            (rol == Plan.SchijfRol.Werkbestand
                ? "Free up some space on that disk and try again."
                : "Free up some space and try again.") +
            (backupPad != null ? " The backup made before the import is still available at " + backupPad + "." : string.Empty);

        /// <summary>
        /// Cancel button and the busy texts for each long-running phase, each ending in an ellipsis
        /// character.
        /// </summary>
        public string Annuleren => "Cancel";
        public string BezigLezen => "Reading the file…";
        public string BezigVerkennen => "Exploring the text file…";
        public string BezigVoorvertonen => "Preparing the preview…";
        public string BezigPlannen => "Preparing the import plan…";
        public string BezigToekennen => "Preparing…";
        public string BezigSchrijven => "Writing…";
        /// <summary>
        /// Progress line. The plural follows the total, not the progress: (1, 1) gives "1 of 1
        /// person" and (1, 3) gives "1 of 3 people". Both numbers use N0, so (1500, 20000) gives
        /// "1,500 of 20,000 people".
        /// </summary>
        public string VoortgangPersonen(long gedaan, long totaal) =>
            string.Format(Cultuur,
                totaal == 1 ? "{0} of {1} person" : "{0} of {1} people",
                gedaan.ToString("N0", Cultuur),
                totaal.ToString("N0", Cultuur));
        /// <summary>
        /// Cancellation notes for reading and for planning, each telling the user how to start that
        /// phase again.
        /// </summary>
        public string BronLezenGeannuleerd => "Reading was cancelled. Choose the file again to continue.";
        public string PlanGeannuleerd => "The analysis was cancelled. Change a setting to analyse again, or go back.";
        /// <summary>
        /// Busy text during the import itself.
        /// </summary>
        public string BezigMetImporteren => "Importing…";
        /// <summary>
        /// Explains the order of the import: the backup first, then one single write step.
        /// </summary>
        public string BezigUitleg =>
            "A backup is made first, after which everything is written in a single step.";
        /// <summary>
        /// Texts for a close request while work is still running, one per kind of work the window
        /// waits for.
        /// </summary>
        public string SluitWachtOpImport => "The window will close as soon as the import has finished or been cancelled.";
        public string SluitWachtOpRapport => "The window will close as soon as the report has been saved or saving has been cancelled.";
        public string SluitWachtOpWerk => "The window will close as soon as the work has stopped.";
        /// <summary>
        /// Button text for saving the report.
        /// </summary>
        public string RapportOpslaan => "Save report…";

        /// <summary>
        /// Report title. The custom format with Cultuur gives English weekday and month names, the
        /// day without a leading zero and a 24-hour clock. The DateTime is shown as passed, with no
        /// time zone conversion.
        /// </summary>
        public string RapportTitel(DateTime moment) =>
            "Import: " + moment.ToString("dddd d MMMM yyyy, HH:mm", Cultuur);

        /// <summary>
        /// Section headings of the report.
        /// </summary>
        public string RapportBron => "Source";
        public string RapportDoel => "Target";
        public string RapportUitkomst => "Result";

        /// <summary>
        /// Short name per ImportUitkomst for the report's result line; there is no discard arm, so
        /// each new outcome needs an entry.
        /// </summary>
        public string UitkomstNaam(Plan.ImportUitkomst uitkomst) => uitkomst switch
        {
            Plan.ImportUitkomst.Voltooid => "Completed",
            Plan.ImportUitkomst.AlrevexDraait => "Alrevex is running",
            Plan.ImportUitkomst.DoelNietGeschikt => "Target database not suitable",
            Plan.ImportUitkomst.AanmakenMislukt => "Creating the new database failed",
            Plan.ImportUitkomst.BackupMislukt => "Backup failed",
            Plan.ImportUitkomst.SchrijvenMislukt => "Writing failed",
            Plan.ImportUitkomst.Geannuleerd => "Cancelled",
            Plan.ImportUitkomst.OnvoldoendeSchijfruimte => "Not enough disk space",
            Plan.ImportUitkomst.SchijfVol => "Disk full",
        };

        /// <summary>
        /// Report labels. CREATED and BACKUP are in capitals, like the heading from
        /// RapportWaarschuwingen; the lowercase ones follow a number.
        /// </summary>
        public string RapportAangemaakt => "CREATED";
        public string RapportNieuweMappen => "new folders";
        public string RapportPersonen => "people";
        public string RapportHoroscopen => "charts";
        public string RapportBackup => "BACKUP";
        /// <summary>
        /// Tells where in Alrevex a backup can be restored; the arrow separates menu levels.
        /// </summary>
        public string RapportBackupUitleg => "Restore via File → Backup and restore in Alrevex.";

        /// <summary>
        /// Tail line for when the report shows fewer messages than exist, where the remainder is
        /// totaal minus getoond. (200, 1201) gives "  … and 1,001 more messages. Choose Save report
        /// to get all 1,201 messages in a file.", and a remainder of 1 gives "message". The word is
        /// joined into the format string before string.Format runs, and the two leading spaces
        /// indent the line under the list.
        /// </summary>
        public string RapportMeldingenAfgekapt(int getoond, long totaal) =>
            string.Format(Cultuur,
                "  … and {0} more " + (totaal - getoond == 1 ? "message" : "messages") + ". Choose Save report to get all {1} messages in a file.",
                (totaal - getoond).ToString("N0", Cultuur),
                totaal.ToString("N0", Cultuur));

        /// <summary>
        /// Warnings heading with the count in brackets, interpolated without number formatting.
        /// </summary>
        public string RapportWaarschuwingen(int aantal) => $"WARNINGS ({aantal})";

        /// <summary>
        /// Generic text for an import aborted by an unexpected error.
        /// </summary>
        public string OnverwachteFout =>
            "Something unexpected went wrong and the import was aborted.";

        /// <summary>
        /// File-dialog titles and filter names for the source file and the database.
        /// </summary>
        public string KiesBronbestand => "Choose the source file";
        public string KiesDatabase => "Choose the Alrevex database";
        public string OndersteundeBronbestanden => "Supported source files";
        public string AlrevexDatabase => "Alrevex database";
        public string AlleBestanden => "All files";
        public string Tekstbestand => "Text file";

        /// <summary>
        /// Builds the full sentence for one message by switching on m.Soort. Onderwerp usually
        /// names a person, chart or folder, and Detail carries a count, id or raw value as text.
        /// Where Detail is a count, the arm tests for "1" or uses the string Meervoud.
        /// AfgeleideVerlorenBijOntbrekendeRadix also has its own wording for "0". OnbekendeMap
        /// drops its bracket when Detail is null. CexfKaartAlsTransit and MogelijkDubbelePersoon
        /// add a clause only when Aanvulling is non-empty. There is no discard arm, so an unlisted
        /// kind throws SwitchExpressionException.
        /// </summary>
        public string MeldingRegel(Meldingen.Melding m) => m.Soort switch
        {
            Meldingen.MeldingSoort.SpookrecordOvergeslagen =>
                "An empty folder record was skipped: a leftover from a deleted folder.",
            Meldingen.MeldingSoort.AstroscoopRijOvergeslagen =>
                $"One row in table ‘{AstroscoopTabelNaam(m.Onderwerp!)}’ could not be read ({m.Detail}) " +
                "and was skipped; the rest of the table was imported normally.",
            Meldingen.MeldingSoort.AstroscoopAyanamsaOnbekend =>
                $"‘{m.Onderwerp}’ (person {m.BronPersoonId}) was calculated in sidereal mode, but " +
                "Astroscoop does not store which ayanamsa was used; Lahiri was assumed. Check this chart.",
            Meldingen.MeldingSoort.OngeldigeCoordinaat =>
                m.Onderwerp + ": unusable coordinates (" + m.Detail + "); not imported.",
            Meldingen.MeldingSoort.NegatieveCoordinaat =>
                m.Onderwerp + " lies in the southern hemisphere or at western longitude (" + m.Detail +
                "). Please check this chart: the source file examined contained only north and east, so the " +
                "sign convention could not be confirmed against data.",
            Meldingen.MeldingSoort.PersoonAlAanwezigOvergeslagen =>
                m.Detail == "1"
                    ? "‘" + m.Onderwerp + "’ already existed in Alrevex; this person's birth chart was not created again."
                    : $"‘{m.Onderwerp}’ already existed in Alrevex; this person and the {m.Detail} " +
                      "charts belonging to them (including the birth chart) were not created again.",
            Meldingen.MeldingSoort.OuderVerwijzingOnvindbaarBijSchrijven =>
                $"‘{m.Onderwerp}’ refers to a parent chart ({m.Detail}) that could not be found in " +
                "this import; the link was not made, rather than guessing the wrong chart.",
            Meldingen.MeldingSoort.OntdubbelingBeperktTotOnbeveiligdeMappen =>
                "Checking for people who are already present only covers folders without a PIN; " +
                "PIN-protected folders were skipped for this check.",
            Meldingen.MeldingSoort.NieuweMapLeegOvergeslagen =>
                "‘" + m.Onderwerp + "’ was not created: the folder stayed empty (no people, no subfolders, no PIN).",
            Meldingen.MeldingSoort.OnleesbaarMoment => m.Onderwerp + ": the birth moment cannot be converted; not imported.",
            Meldingen.MeldingSoort.WarePlaatselijkeTijd =>
                m.Onderwerp + " is set to true local time. The stored offset has been kept; please check this chart.",
            Meldingen.MeldingSoort.WarePlaatselijkeTijdUitLengtegraad =>
                m.Onderwerp + " is set to local apparent time (LAT). The offset was calculated from the longitude (four " +
                "minutes per degree), as local mean time; the equation of time is not applied. Please check this chart.",
            Meldingen.MeldingSoort.OffsetOnleesbaar =>
                m.Onderwerp + ": the time zone offset ‘" + m.Detail + "’ could not be read. The time was treated as " +
                "if the offset were zero (UTC); please check this chart.",
            Meldingen.MeldingSoort.SubmapZonderMap =>
                "‘" + m.Onderwerp + "’ appeared only in the sub-folder column, without a matching folder on that row; it has therefore been placed as an ordinary folder at the top level.",
            Meldingen.MeldingSoort.DubbeleMapId =>
                $"‘{m.Onderwerp}’ had a duplicate folder Id ({m.Detail}) in the source file and was " +
                "skipped; the first folder found with that Id was kept.",
            Meldingen.MeldingSoort.OnbekendeMap =>
                m.Onderwerp + " refers to a folder that is not in the file" + (m.Detail == null ? "" : " (" + m.Detail + ")") +
                "; it goes to the top level or the fallback folder.",
            Meldingen.MeldingSoort.MapPlatgeslagen =>
                $"Folder ‘{m.Onderwerp}’ was three levels deep; Alrevex supports two. " +
                $"It has been placed under ‘{m.Detail}’.",
            Meldingen.MeldingSoort.ExportMappenVervallen =>
                $"This format has no folders, so the arrangement into {m.Detail} {Meervoud(m.Detail, "folder", "folders")} does not " +
                $"come along. Everyone in them does.",
            Meldingen.MeldingSoort.ExportAfgeleideVervallen =>
                $"This format carries birth data only, so {m.Detail} derived {Meervoud(m.Detail, "chart", "charts")} (returns, " +
                "directions, composites) do not come along.",
            Meldingen.MeldingSoort.ExportTekenNietInTekenset =>
                $"‘{m.Onderwerp}’ contains characters that do not fit this format's character set " +
                $"(‘{m.Detail}’); those were replaced with a question mark. AAF is Latin-1 and " +
                "cannot carry Cyrillic or Chinese script, for example.",
            Meldingen.MeldingSoort.ExportTekenVervangen =>
                "‘" + m.Onderwerp + "’ had a tab or a line break inside a field; that was replaced with a space, " +
                "since it would otherwise break the structure of the file. In practice this is nearly always a note " +
                "spanning several lines.",
            Meldingen.MeldingSoort.CexfParameterOntbreekt =>
                $"‘{m.Onderwerp}’ is missing the ‘{m.Detail}’ parameter that defines this chart type; " +
                "the chart was skipped. Without it the chart cannot be rebuilt, and picking a value would " +
                "produce a chart nobody asked for.",
            Meldingen.MeldingSoort.CexfVeldLeeg =>
                $"‘{m.Onderwerp}’ has an empty ‘{m.Detail}’ field where content belongs; this record " +
                "was skipped. Empty is not the same as omitted: leaving a field out is allowed, leaving it blank " +
                "means something went wrong while writing.",
            Meldingen.MeldingSoort.CexfNotitieLeeg =>
                "A note on ‘" + m.Onderwerp + "’ had neither a title nor any text and was skipped. Either one may be " +
                "missing, but not both.",
            Meldingen.MeldingSoort.CexfOudersAantalOnjuist =>
                $"‘{m.Onderwerp}’ has {m.Detail} linked charts, which does not match what this chart " +
                "type allows; the chart was skipped. Which of them were meant cannot be recovered, and guessing " +
                "would produce a chart that is neither correct nor recognisable.",
            Meldingen.MeldingSoort.CexfLeeftijdTeGrof =>
                $"‘{m.Onderwerp}’ carries an age with too few decimals ({m.Detail}); the chart was " +
                "skipped. It was already rounded before it reached us, and that cannot be undone here.",
            Meldingen.MeldingSoort.CexfLeeftijdOngeldig =>
                $"‘{m.Onderwerp}’: the ‘age’ parameter is negative or not a number (‘{m.Detail}’); the chart was " +
                "skipped. An age is non-negative and the direction lives in ‘direction’, not in the sign.",
            Meldingen.MeldingSoort.CexfOudersNietVanToepassing =>
                $"‘{m.Onderwerp}’ carries {m.Detail} linked charts, but this chart type has no links; the chart " +
                "was kept, the links were not.",
            Meldingen.MeldingSoort.CexfPuntOnbekend =>
                $"‘{m.Onderwerp}’: the ‘point’ parameter has an unrecognised value (‘{m.Detail}’); the chart was " +
                "skipped. There is no default to fall back on for an unknown point.",
            Meldingen.MeldingSoort.CexfRekenparameterNietVastgelegd =>
                $"‘{m.Onderwerp}’: not recorded, or a value outside the register: {m.Detail}; Alrevex calculates " +
                "this its own way.",
            Meldingen.MeldingSoort.CexfHuizenSysteemOnbekend =>
                $"‘{m.Onderwerp}’: ‘houseSystem’ has an unrecognised value (‘{m.Detail}’); treated as if the " +
                "field were absent.",
            Meldingen.MeldingSoort.CexfWortelSleutelOnbekend =>
                "The file carries top-level keys that version 1 does not define (‘" + m.Detail + "’); they were " +
                "ignored and the rest was read as normal.",
            Meldingen.MeldingSoort.CexfSleutelsNietBewaard =>
                (m.Detail == "1"
                    ? "1 chart carried unrecognised keys in ‘parameters’ or ‘extensions’; Alrevex cannot " +
                      "store those, so they were not carried over."
                    : m.Detail + " charts carried unrecognised keys in ‘parameters’ or ‘extensions’; Alrevex " +
                      "cannot store those, so they were not carried over."),
            Meldingen.MeldingSoort.CexfRecordOnleesbaar =>
                $"‘{m.Onderwerp}’ could not be read ({m.Detail}); this record was skipped and the rest of the " +
                "file was processed as normal.",
            Meldingen.MeldingSoort.CexfSubjectIdDubbel =>
                $"‘{m.Onderwerp}’ has a subject id that already appeared earlier in the file ({m.Detail}); this " +
                "subject was skipped and the first one with that id was kept. References to that id therefore " +
                "point nowhere.",
            Meldingen.MeldingSoort.CexfSequenceDubbel =>
                $"‘{m.Onderwerp}’ has two charts with sequence {m.Detail}; the later one was skipped and the first " +
                "was kept. References to that number therefore point nowhere.",
            Meldingen.MeldingSoort.CexfWaardeOngeldig =>
                $"‘{m.Onderwerp}’: ‘{m.Detail}’ has a value the format does not allow; this record was skipped.",
            Meldingen.MeldingSoort.CexfGeslachtGenegeerd =>
                (m.Detail == "1"
                    ? "1 subject carried a sex (‘sex’); Alrevex cannot store it, so it was not carried over."
                    : m.Detail + " subjects carried a sex (‘sex’); Alrevex cannot store it, so it was not carried over."),
            Meldingen.MeldingSoort.CexfGeslachtOpNietPersoon =>
                $"‘{m.Onderwerp}’ is not a person but carries a sex (‘sex’); it was ignored.",
            Meldingen.MeldingSoort.CexfBronNietBewaard =>
                (m.Detail == "1"
                    ? "1 chart carried a source (‘source’); Alrevex cannot store it, so it was not carried over."
                    : m.Detail + " charts carried a source (‘source’); Alrevex cannot store it, so it was not carried over."),
            Meldingen.MeldingSoort.CexfJaarBuitenBereik =>
                $"‘{m.Onderwerp}’ lies in the year {m.Detail}; Alrevex cannot hold years before 1, so " +
                "the chart was skipped.",
            Meldingen.MeldingSoort.CexfVolgnummerBuitenBereik =>
                $"‘{m.Onderwerp}’ has sequence {m.Detail}; Alrevex cannot hold a sequence above 2147483647, " +
                "so the chart was skipped.",
            Meldingen.MeldingSoort.CexfMapOuderHersteld =>
                $"The parent folder of ‘{m.Onderwerp}’ ({m.Detail}) does not exist or leads back to the folder " +
                "itself; the folder now sits at the top level.",
            Meldingen.MeldingSoort.CexfVerwijzingOngeldig =>
                $"‘{m.Onderwerp}’: a linked chart lacks a field or has an invalid number ({m.Detail}); " +
                "that reference was skipped.",
            Meldingen.MeldingSoort.CexfEigenRekenwijzeGebruikt =>
                $"‘{m.Onderwerp}’: Alrevex cannot store or calculate this per chart ({m.Detail}); the chart was " +
                "imported and calculated with your own Alrevex settings.",
            Meldingen.MeldingSoort.CexfKaartAlsTransit =>
                $"‘{m.Onderwerp}’: the chart type ‘{m.Detail}’ has no counterpart in Alrevex; the chart was " +
                "imported as a transit at the moment and place in the file." +
                (string.IsNullOrEmpty(m.Aanvulling) ? "" : " Alrevex also cannot store or calculate this per chart (" + m.Aanvulling + "); it was calculated with your own Alrevex settings."),
            Meldingen.MeldingSoort.ExportCompositeHuizenOnleesbaar =>
                "Your setting for the houses of a composite could not be read; ‘houses’ was not written.",
            Meldingen.MeldingSoort.CexfZodiacSysteemOnbekend =>
                $"‘{m.Onderwerp}’: ‘zodiacSystem’ has an unrecognised value (‘{m.Detail}’); the chart was " +
                "imported and calculated as tropical.",
            Meldingen.MeldingSoort.CexfAyanamsaOnbekend =>
                $"‘{m.Onderwerp}’: the ayanamsa ‘{m.Detail}’ is unrecognised; the chart was imported and " +
                "calculated with lahiri, the Alrevex default.",
            Meldingen.MeldingSoort.CexfKnoopVariantOnbekend =>
                $"‘{m.Onderwerp}’: ‘{m.Detail}’ is not in the register; treated as if the field were absent, " +
                "the chart was imported as normal.",
            Meldingen.MeldingSoort.CexfInformatiefLidGenegeerd =>
                $"‘{m.Onderwerp}’: ‘{m.Detail}’ is empty or invalid and was ignored, as if it were absent; " +
                "the record was imported as normal.",
            Meldingen.MeldingSoort.CexfKnoopVariantGenegeerd =>
                (m.Detail == "1"
                    ? "1 chart carried a node or Black Moon variant that differs from your global setting; " +
                      "Alrevex keeps none per chart, so the chart was drawn with your global setting."
                    : m.Detail + " charts carried a node or Black Moon variant that differs from your global " +
                      "setting; Alrevex keeps none per chart, so they were drawn with your global setting."),
            Meldingen.MeldingSoort.ExportZonneboogHuizenOnleesbaar =>
                "Your setting for the houses of a solar arc chart could not be read; ‘houses’ was not written " +
                "on solar arc charts.",
            Meldingen.MeldingSoort.ExportGedirigeerdMcOnleesbaar =>
                "Your setting for the directed MC could not be read; ‘angles’ was not written on primary " +
                "directions.",
            Meldingen.MeldingSoort.ExportKnoopInstellingOnleesbaar =>
                "Your setting for the nodes and the Black Moon could not be read; ‘lunarNode’ and ‘blackMoon’ " +
                "were not written.",
            Meldingen.MeldingSoort.CexfSurrogaatVervangen =>
                "The file contains " + m.Detail + " lone surrogate(s) in a \\u escape; Alrevex cannot store " +
                "those and replaced them with U+FFFD.",
            Meldingen.MeldingSoort.AafSubrecordOvergeslagen =>
                $"‘{m.Onderwerp}’: the AAF file contains a derived chart ({m.Detail}). " +
                "Derived charts from AAF are not imported yet; that subrecord was skipped and the person's " +
                "own data was read unchanged.",
            Meldingen.MeldingSoort.CexfLosseUurhoekAfgeleideOvergeslagen =>
                m.Detail == "1"
                    ? "‘" + m.Onderwerp + "’ is a standalone horary chart (no querent) and carries 1 derived chart; " +
                      "it was skipped, because Alrevex cannot attach a derived chart to a horary chart without a person. " +
                      "The horary chart itself was read."
                    : $"‘{m.Onderwerp}’ is a standalone horary chart (no querent) and carries {m.Detail} derived charts; " +
                      "they were skipped, because Alrevex cannot attach derived charts to a horary chart without a person. " +
                      "The horary chart itself was read.",
            Meldingen.MeldingSoort.CexfTijdStandaardOnbekend =>
                $"‘{m.Onderwerp}’: the time standard ‘{m.Detail}’ (‘time.standard’) is not recognised; it " +
                "was ignored. The moment itself (‘utc’) was used unchanged.",
            Meldingen.MeldingSoort.GemiddeldePlaatselijkeTijd =>
                m.Onderwerp + " is on local mean time (LMT). The offset was calculated from the longitude (four " +
                "minutes per degree); the equation of time is not applied. Please check this chart.",
            Meldingen.MeldingSoort.CexfLmtAfwijkendVanPlaats =>
                $"‘{m.Onderwerp}’: the local mean time in the file differs from that of the chart's place " +
                $"(file ≠ place: {m.Detail}); Alrevex calculates it itself from the longitude. The moment " +
                "(‘utc’) is unchanged, but the clock shown may differ.",
            Meldingen.MeldingSoort.CexfDstNietBewaard =>
                (m.Detail == "1"
                    ? "1 chart carried a summer-time part (‘dstOffset’); Alrevex cannot store it, so it was not carried over."
                    : m.Detail + " charts carried a summer-time part (‘dstOffset’); Alrevex cannot store it, so it was not carried over."),
            Meldingen.MeldingSoort.CexfTijdStandaardNietBewaard =>
                (m.Detail == "1"
                    ? "1 chart gave its time in local apparent time (‘lat’); Alrevex stores only zone time and local mean time. The moment (‘utc’) is unchanged."
                    : m.Detail + " charts gave their time in local apparent time (‘lat’); Alrevex stores only zone time and local mean time. The moment (‘utc’) is unchanged."),
            Meldingen.MeldingSoort.UurhoekZonderVragensteller =>
                "The horary chart ‘" + m.Onderwerp + "’ was not imported: no querent was chosen.",
            Meldingen.MeldingSoort.UurhoekOvergeslagen =>
                "The horary chart ‘" + m.Onderwerp + "’ was skipped, as you chose.",
            Meldingen.MeldingSoort.VragenstellerNietBeschikbaar =>
                "The horary chart ‘" + m.Onderwerp + "’ was not imported: the chosen querent is not available (that person was not imported themselves, or is in a folder that is not unlocked).",
            Meldingen.MeldingSoort.FictieveVragenstellerAangemaakt =>
                $"‘{m.Onderwerp}’ was created as the querent of {m.Detail} horary chart(s), with fictitious " +
                "birth data (1 January 1800, 12:00, Amsterdam). A note on the chart says so.",
            Meldingen.MeldingSoort.FictieveVragenstellerNietGeexporteerd =>
                "‘" + m.Onderwerp + "’ was only recorded as a querent with fictitious birth data and was left out: this format has no stand-alone horary chart, and the fictitious data never leave Alrevex.",
            Meldingen.MeldingSoort.UurhoekAlAanwezigOvergeslagen =>
                $"The horary chart ‘{m.Onderwerp}’ is already under ‘{m.Detail}’ and was not written again.",
            Meldingen.MeldingSoort.CexfLidOnbekend =>
                $"‘{m.Onderwerp}’ contains a member the format does not define (‘{m.Detail}’). " +
                "The record was read, the member was not kept.",
            Meldingen.MeldingSoort.CexfPrecisieAfgerond =>
                $"‘{m.Onderwerp}’: ‘{m.Detail}’ had more digits than Alrevex can store and was rounded.",
            Meldingen.MeldingSoort.TijdOnbekendMomentVervangen =>
                m.Onderwerp + ": the supplied time (‘" + m.Detail + "’) was not 12:00 and was replaced by 12:00.",
            Meldingen.MeldingSoort.ExportQuickchartBeperkt =>
                "Quick*Chart stores only name, birth moment and place. Notes, folders, derived charts and " +
                "calculation settings are not carried over. A horary chart is written as a separate chart, " +
                "with its label as the name.",
            Meldingen.MeldingSoort.ExportQuickchartTekensVervangen =>
                $"{m.Detail} {Meervoud(m.Detail, "character", "characters")} in names or places did not fit Windows-1252, the character set of " +
                $"this format, and {Meervoud(m.Detail, "was", "were")} replaced by a question mark.",
            Meldingen.MeldingSoort.ExportQuickchartAfgekapt =>
                $"{m.Detail} {Meervoud(m.Detail, "field", "fields")} (name or place) {Meervoud(m.Detail, "was", "were")} too long for the fixed columns " +
                $"(23 characters for the name, 25 for the place) and {Meervoud(m.Detail, "was", "were")} truncated.",
            Meldingen.MeldingSoort.ExportQuickchartTijdBijgesteld =>
                $"For {m.Detail} {Meervoud(m.Detail, "chart", "charts")} the time zone offset did not fit in whole minutes, or the longitude in " +
                "whole arc seconds. The clock time was adjusted by a number of seconds (at most 30) " +
                "so the UTC moment stays exactly the same.",
            Meldingen.MeldingSoort.ExportQuickchartTijdOnbekend =>
                $"‘{m.Onderwerp}’ has an unknown birth time, but Quick*Chart has no way to mark a time as unknown. " +
                $"The file contains {m.Detail}, as if that time were known.",
            Meldingen.MeldingSoort.ExportJaarBuitenBereik =>
                $"‘{m.Onderwerp}’ falls in the year {m.Detail}; this format only knows the years 1 to 9999. " +
                "This chart was skipped.",
            Meldingen.MeldingSoort.ExportKaartZonderPlaats =>
                $"‘{m.Onderwerp}’ of {m.Detail} has no place (latitude and longitude) and was not exported.",
            Meldingen.MeldingSoort.VragenstellerInMeerdereMappen =>
                $"‘{m.Onderwerp}’ occurs as a querent in {m.Detail} folders and has therefore been created as {m.Detail} people, one per folder.",
            Meldingen.MeldingSoort.MapWasBeveiligd =>
                "Folder ‘" + m.Onderwerp + "’ had a PIN on it. The lock does not travel with the file: a four-digit " +
                "code can be worked back out of any encrypted form sent along with it, so carrying it would " +
                "amount to carrying the code itself. You can set a new PIN in a moment.",
            Meldingen.MeldingSoort.PincodeGezetOpBestaandeMap =>
                "‘" + m.Onderwerp + "’ already existed in Alrevex and had no PIN yet; the code you typed was set on it.",
            Meldingen.MeldingSoort.PincodeNietOvergenomenAlBeveiligd =>
                "An existing folder turned out to already have its own PIN, which was left unchanged. " +
                "The code you typed during this import was not used — the folder is therefore still protected, just with the code it already had.",
            Meldingen.MeldingSoort.BestaandeMapHergebruikt =>
                "Folder ‘" + m.Onderwerp + "’ already exists in Alrevex; the people are added to it instead of creating a second folder with the same name.",
            Meldingen.MeldingSoort.BestaandeMapOntoegankelijk =>
                "An existing folder was not accessible (PIN-protected); a new folder was created instead.",
            Meldingen.MeldingSoort.MapKetenTeLang =>
                "The folder tree around ‘" + m.Onderwerp + "’ is unusually deep; the rest of the chain was not followed further from here, so this folder ends up at the top level.",
            Meldingen.MeldingSoort.PersoonZonderGeboortegegevens =>
                m.Onderwerp + " has no usable birth date or place and was not imported. Alrevex expects a birth chart for every person.",
            Meldingen.MeldingSoort.TijdOnbekend =>
                m.Onderwerp + " has no birth time; 12:00 was used and the time is marked as unknown.",
            Meldingen.MeldingSoort.TijdzoneNietGevonden =>
                $"No time zone was found for {m.Onderwerp} at these coordinates; ‘{m.Detail}’ " +
                "was used. The birth moment itself is correct.",
            Meldingen.MeldingSoort.TijdzoneWijktAf =>
                m.Onderwerp + ": the time zone gives a different offset than the source file (" + m.Detail + "). The moment from the source was kept; please check this chart.",
            Meldingen.MeldingSoort.MogelijkDubbelePersoon =>
                "‘" + m.Onderwerp + "’ occurs more than once in the source (numbers " + m.Detail + (string.IsNullOrEmpty(m.Aanvulling) ? "" : " and " + AantalTekst.Formatteer(m.Aanvulling, Cultuur) + " more") + "). All copies are imported; merge them yourself in Alrevex if you wish.",
            Meldingen.MeldingSoort.VerweesdeHoroscoop =>
                $"‘{m.Onderwerp}’ belongs to person {m.BronPersoonId}, who is no longer in the file; " +
                "skipped.",
            Meldingen.MeldingSoort.AfgeleideVerlorenBijOntbrekendeRadix => $"‘{m.Onderwerp}’ has no usable birth chart and was not imported; " + (m.Detail switch { "0" => "any notes for this person are therefore not carried over either.", "1" => "as a result 1 derived chart for this person is not carried over either, and neither are any notes.", _ => $"as a result {m.Detail} derived charts for this person are not carried over either, and neither are any notes." }),
            Meldingen.MeldingSoort.OuderKaartOnvindbaar =>
                $"‘{m.Onderwerp}’ refers to a parent chart (number {m.Detail}) that is not included " +
                "in the exchange; the chart itself has been imported, just without that link.",
            Meldingen.MeldingSoort.HoroscoopOvergeslagen =>
                $"‘{m.Onderwerp}’ of {m.Detail} has no usable moment or year and was skipped.",
            Meldingen.MeldingSoort.MomentZelfBerekend =>
                $"‘{m.Onderwerp}’: the source only stores the year here, so the exact moment " +
                $"was calculated ({m.Detail}).",
            Meldingen.MeldingSoort.CexfVersieNieuwer =>
                "This .cexf file was written with format version " + m.Detail + ", newer than what this program knows. " +
                "As much as possible is read; full fidelity is not guaranteed.",
            Meldingen.MeldingSoort.CexfSubjectOvergeslagen =>
                $"‘{m.Onderwerp}’ has no chart, or more than one chart, at sequence 0 ({m.Detail}) and was skipped.",
            Meldingen.MeldingSoort.CexfSubjectSoortGenegeerd =>
                (m.Detail == "1"
                    ? "1 subject had a ‘kind’ other than ‘person’; that information was not preserved on import."
                    : m.Detail + " subjects had a ‘kind’ other than ‘person’; that information was not preserved on import."),
            Meldingen.MeldingSoort.CexfKaartsoortOvergeslagen =>
                $"‘{m.Onderwerp}’: chart type ‘{m.Detail}’ is unknown, or is a valid .cexf key with no " +
                "Alrevex counterpart; this chart was skipped.",
            Meldingen.MeldingSoort.CexfModifierExtensieOnbekend =>
                $"‘{m.Onderwerp}’: carries an unrecognised meaning-changing extension " +
                $"(‘{m.Detail}’); this chart was skipped.",
            Meldingen.MeldingSoort.CexfTijdInconsistent =>
                $"‘{m.Onderwerp}’ ({m.Detail}): the stored time is internally inconsistent " +
                "(utc + offset does not match the local time); this chart was skipped.",
            Meldingen.MeldingSoort.CexfRolOnbekend =>
                $"‘{m.Onderwerp}’: a linked chart has an unrecognised role (‘{m.Detail}’) and was not " +
                "taken up as a parent.",
            Meldingen.MeldingSoort.CexfRichtingOngeldig =>
                $"‘{m.Onderwerp}’: the ‘direction’ parameter is missing or has an unrecognised value " +
                $"(‘{m.Detail}’); this chart was skipped rather than silently treated as ‘direct’.",
            Meldingen.MeldingSoort.CexfHuizenSysteemOpgelegd =>
                (m.Detail == "1"
                    ? "House system added to 1 chart, default ‘" + m.Onderwerp +
                      "’. Alrevex does not store this per chart, it is a global setting for us."
                    : "House system added to " + m.Detail + " charts, default ‘" + m.Onderwerp +
                      "’. Alrevex does " + "not store this per chart, it is a global setting for us."),
            Meldingen.MeldingSoort.CexfHuizenSysteemAfwijking =>
                $"‘{m.Onderwerp}’ received house system ‘{m.Detail}’, deviating from the default for " +
                "this export.",
            Meldingen.MeldingSoort.AfwijkingGenormaliseerd =>
                $"‘{m.Onderwerp}’ had a second-precision offset (‘{m.Detail}’); Alrevex stores whole " +
                "minutes and normalised it to pure UTC. The moment itself remains exact.",
            Meldingen.MeldingSoort.CexfHuizenSysteemGenegeerd =>
                (m.Detail == "1"
                    ? "1 chart carried a house system that Alrevex cannot store per chart; it was " +
                      "drawn using your global house-system setting."
                    : "" + m.Detail + " charts carried a house system that Alrevex cannot store per chart; " +
                      "they were " + "drawn using your global house-system setting."),
            Meldingen.MeldingSoort.CexfTijdOnbekendGenegeerd =>
                "‘" + m.Onderwerp + "’: ‘time.unknown’ could not be preserved for this derived chart.",
            Meldingen.MeldingSoort.CexfZodiacOnbekend =>
                $"‘{m.Onderwerp}’: unrecognised value (‘{m.Detail}’); fell back to the default.",
            Meldingen.MeldingSoort.CexfNotitieFormaatOnbekend =>
                $"Note ‘{m.Onderwerp}’ has an unrecognised text format (‘{m.Detail}’); the text was " +
                "copied unchanged, no formatting tag was touched.",
            Meldingen.MeldingSoort.CexfAlrevexEigenVeldGebruikt =>
                m.Detail == "1"
                    ? "The Alrevex-specific field ‘" + m.Onderwerp + "’ was used on 1 chart; another " +
                      "program will probably not recognise this."
                    : $"The Alrevex-specific field ‘{m.Onderwerp}’ was used on {m.Detail} charts; another " +
                      "program will probably not recognise this.",
            Meldingen.MeldingSoort.CexfNotitieLeegOvergeslagen =>
                "‘" + m.Onderwerp + "’: a note had neither a title nor text; it was skipped.",
            Meldingen.MeldingSoort.ExportOuderKoppelingOntbreekt =>
                "‘" + m.Onderwerp + "’ no longer has a complete parent link — for example because a " +
                "linked person was deleted in Alrevex — so it is exported without that link " +
                "(or with only half of it). The chart itself remains valid, with its own birth " +
                "moment and coordinates.",
            Meldingen.MeldingSoort.MapNietOntgrendeldOvergeslagen =>
                "‘" + m.Onderwerp + "’ was skipped: this folder is not unlocked for this export.",
            Meldingen.MeldingSoort.OuderInOntoegankelijkeMapOvergeslagen =>
                "‘" + m.Onderwerp + "’ was skipped: a parent is in a folder that is not unlocked for this export.",
        };

        /// <summary>
        /// Short label per message kind, for lists where the full sentence from MeldingRegel is too
        /// long. There is no discard arm, so a new MeldingSoort needs an arm here as well as in
        /// MeldingRegel. CexfJaarBuitenBereik and ExportJaarBuitenBereik share the label "year out
        /// of range", so the label alone does not tell them apart.
        /// </summary>
        public string MeldingSoortNaam(Meldingen.MeldingSoort soort) => soort switch
        {
            Meldingen.MeldingSoort.SpookrecordOvergeslagen => "empty record skipped",
            Meldingen.MeldingSoort.AstroscoopRijOvergeslagen => "row skipped",
            Meldingen.MeldingSoort.AstroscoopAyanamsaOnbekend => "ayanamsa assumed",
            Meldingen.MeldingSoort.OngeldigeCoordinaat => "unusable coordinates",
            Meldingen.MeldingSoort.NegatieveCoordinaat => "southern or western location",
            Meldingen.MeldingSoort.OnleesbaarMoment => "unreadable birth moment",
            Meldingen.MeldingSoort.WarePlaatselijkeTijd => "true local time",
            Meldingen.MeldingSoort.WarePlaatselijkeTijdUitLengtegraad => "true local time from the longitude",
            Meldingen.MeldingSoort.OffsetOnleesbaar => "time zone offset unreadable",
            Meldingen.MeldingSoort.SubmapZonderMap => "sub-folder without folder",
            Meldingen.MeldingSoort.DubbeleMapId => "duplicate folder id",
            Meldingen.MeldingSoort.OnbekendeMap => "unknown folder",
            Meldingen.MeldingSoort.ExportMappenVervallen => "folders do not travel",
            Meldingen.MeldingSoort.ExportAfgeleideVervallen => "derived charts do not travel",
            Meldingen.MeldingSoort.ExportTekenNietInTekenset => "character outside the character set",
            Meldingen.MeldingSoort.ExportTekenVervangen => "tab or line break replaced",
            Meldingen.MeldingSoort.CexfParameterOntbreekt => "defining parameter missing",
            Meldingen.MeldingSoort.CexfVeldLeeg => "empty required field",
            Meldingen.MeldingSoort.CexfNotitieLeeg => "empty note",
            Meldingen.MeldingSoort.CexfOudersAantalOnjuist => "wrong number of linked charts",
            Meldingen.MeldingSoort.CexfLeeftijdTeGrof => "age rounded too coarsely",
            Meldingen.MeldingSoort.CexfLeeftijdOngeldig => "age invalid",
            Meldingen.MeldingSoort.CexfOudersNietVanToepassing => "links on a chart type without links",
            Meldingen.MeldingSoort.CexfPuntOnbekend => "point unrecognised",
            Meldingen.MeldingSoort.CexfRekenparameterNietVastgelegd => "calculation parameter not recorded",
            Meldingen.MeldingSoort.CexfHuizenSysteemOnbekend => "house system unrecognised",
            Meldingen.MeldingSoort.CexfWortelSleutelOnbekend => "unrecognised key in the file",
            Meldingen.MeldingSoort.CexfSleutelsNietBewaard => "unrecognised keys not stored",
            Meldingen.MeldingSoort.CexfRecordOnleesbaar => "record unreadable",
            Meldingen.MeldingSoort.CexfSubjectIdDubbel => "duplicate subject id",
            Meldingen.MeldingSoort.CexfSequenceDubbel => "duplicate sequence",
            Meldingen.MeldingSoort.CexfWaardeOngeldig => "invalid value",
            Meldingen.MeldingSoort.CexfGeslachtGenegeerd => "sex not stored",
            Meldingen.MeldingSoort.CexfGeslachtOpNietPersoon => "sex on a non-person",
            Meldingen.MeldingSoort.CexfBronNietBewaard => "source not stored",
            Meldingen.MeldingSoort.CexfJaarBuitenBereik => "year out of range",
            Meldingen.MeldingSoort.CexfVolgnummerBuitenBereik => "sequence out of range",
            Meldingen.MeldingSoort.CexfMapOuderHersteld => "parent folder repaired",
            Meldingen.MeldingSoort.CexfVerwijzingOngeldig => "invalid reference",
            Meldingen.MeldingSoort.CexfEigenRekenwijzeGebruikt => "own setting used",
            Meldingen.MeldingSoort.CexfKaartAlsTransit => "chart imported as a transit",
            Meldingen.MeldingSoort.ExportCompositeHuizenOnleesbaar => "composite houses not read",
            Meldingen.MeldingSoort.CexfZodiacSysteemOnbekend => "zodiac system unrecognised (calculated as tropical)",
            Meldingen.MeldingSoort.CexfAyanamsaOnbekend => "ayanamsa unrecognised (calculated with lahiri)",
            Meldingen.MeldingSoort.CexfKnoopVariantOnbekend => "node or Black Moon variant unrecognised",
            Meldingen.MeldingSoort.CexfInformatiefLidGenegeerd => "invalid detail ignored",
            Meldingen.MeldingSoort.CexfKnoopVariantGenegeerd => "node or Black Moon variant not kept per chart",
            Meldingen.MeldingSoort.ExportZonneboogHuizenOnleesbaar => "solar arc houses setting not read",
            Meldingen.MeldingSoort.ExportGedirigeerdMcOnleesbaar => "directed MC setting not read",
            Meldingen.MeldingSoort.ExportKnoopInstellingOnleesbaar => "node setting not read",
            Meldingen.MeldingSoort.CexfSurrogaatVervangen => "lone surrogate replaced",
            Meldingen.MeldingSoort.AafSubrecordOvergeslagen => "derived chart skipped",
            Meldingen.MeldingSoort.CexfLosseUurhoekAfgeleideOvergeslagen => "derived charts of standalone horary skipped",
            Meldingen.MeldingSoort.CexfTijdStandaardOnbekend => "time standard not recognised",
            Meldingen.MeldingSoort.GemiddeldePlaatselijkeTijd => "local mean time",
            Meldingen.MeldingSoort.CexfLmtAfwijkendVanPlaats => "local mean time differs",
            Meldingen.MeldingSoort.CexfDstNietBewaard => "summer-time part not stored",
            Meldingen.MeldingSoort.CexfTijdStandaardNietBewaard => "time standard not stored",
            Meldingen.MeldingSoort.UurhoekZonderVragensteller => "horary chart without querent",
            Meldingen.MeldingSoort.UurhoekOvergeslagen => "horary chart skipped",
            Meldingen.MeldingSoort.VragenstellerNietBeschikbaar => "querent not available",
            Meldingen.MeldingSoort.FictieveVragenstellerAangemaakt => "querent with fictitious birth data",
            Meldingen.MeldingSoort.FictieveVragenstellerNietGeexporteerd => "fictitious querent left out",
            Meldingen.MeldingSoort.UurhoekAlAanwezigOvergeslagen => "horary chart already present",
            Meldingen.MeldingSoort.CexfLidOnbekend => "unknown member not kept",
            Meldingen.MeldingSoort.CexfPrecisieAfgerond => "value rounded",
            Meldingen.MeldingSoort.TijdOnbekendMomentVervangen => "time replaced by 12:00",
            Meldingen.MeldingSoort.ExportQuickchartBeperkt => "Quick*Chart keeps only name, moment and place",
            Meldingen.MeldingSoort.ExportQuickchartTekensVervangen => "character replaced by a question mark",
            Meldingen.MeldingSoort.ExportQuickchartAfgekapt => "field truncated",
            Meldingen.MeldingSoort.ExportQuickchartTijdBijgesteld => "clock time adjusted by a few seconds",
            Meldingen.MeldingSoort.ExportQuickchartTijdOnbekend => "unknown birth time written as a known time",
            Meldingen.MeldingSoort.ExportJaarBuitenBereik => "year out of range",
            Meldingen.MeldingSoort.ExportKaartZonderPlaats => "chart without a place",
            Meldingen.MeldingSoort.VragenstellerInMeerdereMappen => "querent in several folders",
            Meldingen.MeldingSoort.MapWasBeveiligd => "folder with a PIN",
            Meldingen.MeldingSoort.PincodeGezetOpBestaandeMap => "PIN set on existing folder",
            Meldingen.MeldingSoort.PincodeNietOvergenomenAlBeveiligd => "PIN not applied (folder already protected)",
            Meldingen.MeldingSoort.PersoonAlAanwezigOvergeslagen => "person already present",
            Meldingen.MeldingSoort.OuderVerwijzingOnvindbaarBijSchrijven => "parent link not made",
            Meldingen.MeldingSoort.OntdubbelingBeperktTotOnbeveiligdeMappen => "deduplication limited to unprotected folders",
            Meldingen.MeldingSoort.NieuweMapLeegOvergeslagen => "empty folder not created",
            Meldingen.MeldingSoort.MapPlatgeslagen => "folder flattened",
            Meldingen.MeldingSoort.BestaandeMapHergebruikt => "existing folder reused",
            Meldingen.MeldingSoort.BestaandeMapOntoegankelijk => "existing folder not accessible",
            Meldingen.MeldingSoort.MapKetenTeLang => "folder chain too long",
            Meldingen.MeldingSoort.PersoonZonderGeboortegegevens => "person without birth data",
            Meldingen.MeldingSoort.TijdOnbekend => "birth time unknown",
            Meldingen.MeldingSoort.TijdzoneNietGevonden => "time zone not found",
            Meldingen.MeldingSoort.TijdzoneWijktAf => "time zone differs",
            Meldingen.MeldingSoort.MogelijkDubbelePersoon => "possible duplicate person",
            Meldingen.MeldingSoort.VerweesdeHoroscoop => "chart without a person",
            Meldingen.MeldingSoort.AfgeleideVerlorenBijOntbrekendeRadix => "derived charts lost",
            Meldingen.MeldingSoort.OuderKaartOnvindbaar => "parent chart not found",
            Meldingen.MeldingSoort.HoroscoopOvergeslagen => "chart skipped",
            Meldingen.MeldingSoort.MomentZelfBerekend => "moment calculated here",
            Meldingen.MeldingSoort.CexfVersieNieuwer => "cexf version newer",
            Meldingen.MeldingSoort.CexfSubjectOvergeslagen => "subject skipped",
            Meldingen.MeldingSoort.CexfSubjectSoortGenegeerd => "subject kind ignored",
            Meldingen.MeldingSoort.CexfKaartsoortOvergeslagen => "chart type skipped",
            Meldingen.MeldingSoort.CexfModifierExtensieOnbekend => "modifier extension unrecognised",
            Meldingen.MeldingSoort.CexfTijdInconsistent => "time inconsistent",
            Meldingen.MeldingSoort.CexfRolOnbekend => "unknown role",
            Meldingen.MeldingSoort.CexfRichtingOngeldig => "direction invalid",
            Meldingen.MeldingSoort.CexfHuizenSysteemOpgelegd => "house system imposed",
            Meldingen.MeldingSoort.CexfHuizenSysteemAfwijking => "house system deviates",
            Meldingen.MeldingSoort.AfwijkingGenormaliseerd => "offset normalised to UTC",
            Meldingen.MeldingSoort.CexfTijdOnbekendGenegeerd => "unknown-time flag ignored",
            Meldingen.MeldingSoort.CexfZodiacOnbekend => "zodiac value unrecognised",
            Meldingen.MeldingSoort.CexfHuizenSysteemGenegeerd => "house system ignored",
            Meldingen.MeldingSoort.CexfAlrevexEigenVeldGebruikt => "Alrevex-specific field used",
            Meldingen.MeldingSoort.CexfNotitieLeegOvergeslagen => "empty note skipped",
            Meldingen.MeldingSoort.ExportOuderKoppelingOntbreekt => "parent link missing",
            Meldingen.MeldingSoort.CexfNotitieFormaatOnbekend => "unknown note format",
            Meldingen.MeldingSoort.MapNietOntgrendeldOvergeslagen => "folder not unlocked",
            Meldingen.MeldingSoort.OuderInOntoegankelijkeMapOvergeslagen => "parent in inaccessible folder",
        };

        /// <summary>
        /// Busy text while the report is being saved.
        /// </summary>
        public string BezigRapportOpslaan => "Saving the report…";

        /// <summary>
        /// Report-save failure; the reason is appended after the colon as given.
        /// </summary>
        public string RapportOpslaanMislukt(string reden) =>
            "The report could not be saved: " + reden;

        /// <summary>
        /// Culture for every number, date and size that this class formats explicitly: N0 with
        /// en-GB turns 1234567 into "1,234,567". It is set once per instance from GetCultureInfo.
        /// Values placed in plain interpolated strings without a format do not use it and follow
        /// the current culture instead.
        /// </summary>
        public System.Globalization.CultureInfo Cultuur { get; } =
            System.Globalization.CultureInfo.GetCultureInfo("en-GB");
    }
}
