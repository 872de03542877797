/*
 * Supplies the French wording of the import and export program: fixed labels, step titles,
 * explanations and report headings, plus methods that put counts, paths, sizes and message details
 * into sentences. Counts pick singular or plural through the two Meervoud helpers, under the
 * French rule that 0 and 1 are singular; counts passed through string.Format are first formatted
 * with "N0" in Cultuur, the fr-FR culture. MeldingRegel turns a Melding into a full sentence from
 * its Onderwerp, Detail, Aanvulling and BronPersoonId, and MeldingSoortNaam gives a short label
 * per kind. Switches without a discard arm throw SwitchExpressionException for a value they do not
 * list.
 */
using System;
using System.Globalization;
using Alrevex.Import.Doel;
using Alrevex.Import.Meldingen;
using Alrevex.Import.Plan;
using Alrevex.Import.Tekst;

namespace Alrevex.Import.Teksten;

/// <summary>
/// Holds no state besides Cultuur; each member builds its text from literals and its arguments on
/// every call.
/// </summary>
public sealed class TekstenFr : IImportTeksten {
	/// <summary>
	/// The ISO 639-1 code of French; TaalNaam is the language's name written in French itself.
	/// </summary>
	public string TaalCode => "fr";
	public string TaalNaam => "Français";

	// In het Frans staan 0 en 1 in het enkelvoud.
	private static string Meervoud(long aantal, string enkelvoud, string meervoud)
		=> aantal <= 1 ? enkelvoud : meervoud;

	/// <summary>
	/// Overload for counts that arrive as text, such as Melding.Detail: only the exact strings "0"
	/// and "1" are singular, so "2", "12", "01", an empty string or null all take the plural form.
	/// </summary>
	private static string Meervoud(string aantal, string enkelvoud, string meervoud)
		=> aantal is "0" or "1" ? enkelvoud : meervoud;

	/// <summary>
	/// Maps the three source table names to French nouns for the skipped-row message; any other
	/// name is shown as it stands, and null as "?".
	/// </summary>
	private static string AstroscoopTabelNaam(string tabel) => tabel switch {
		"Persgrp" => "dossiers",
		"Person" => "personnes",
		"PersnHor" => "thèmes",
		_ => tabel ?? "?"
	};

	/// <summary>
	/// Byte counts go to Groottetekst with this object's culture and its Frans setting;
	/// SchijfruimteTekort and DoelVrijeRuimte use it for both needed and free space.
	/// </summary>
	private string Grootte(long bytes) => Groottetekst.Formatteer(bytes, Cultuur, Groottetekst.Frans);

	/// <summary>
	/// French typography puts a space before a colon, which the window title, KopScheiding and Stap
	/// all follow.
	/// </summary>
	public string VensterTitel => "Alrevex : importer des données";
	/// <summary>
	/// Tells the user that resources/tzdb.nzd next to the program is missing or unreadable, that
	/// built-in time zone data with a less complete history of old zones (before 1970) is used
	/// instead, so old birth times may come out differently, and that reinstalling brings the file
	/// back.
	/// </summary>
	public string TzdbOntbreekt => "La base de données des fuseaux horaires (resources/tzdb.nzd) est absente à côté de ce programme ou illisible. Le programme utilise maintenant les données de fuseaux horaires intégrées, dont l’historique des anciens fuseaux (avant 1970) est moins complet, de sorte que d’anciennes heures de naissance peuvent donner un autre résultat. Réinstallez le programme avec le fichier de la page de téléchargement.";
	/// <summary>
	/// The report counterpart of TzdbOntbreekt, in the past tense and without the reinstall advice.
	/// </summary>
	public string RapportTzdbIngebouwd => "Remarque : la base de données des fuseaux horaires (resources/tzdb.nzd) était absente ou illisible. Cette importation a utilisé les données de fuseaux horaires intégrées, dont l’historique des anciens fuseaux (avant 1970) est moins complet.";

	/// <summary>
	/// Separator between a heading and its text, with the French space before the colon.
	/// </summary>
	public string KopScheiding => " : ";

	/// <summary>
	/// Every step title goes through here, so numbering and punctuation always match: StapBron(2,
	/// 5) gives "Étape 2 sur 5 : choisir le fichier".
	/// </summary>
	private static string Stap(int nummer, int totaal, string titel)
		=> $"Étape {nummer} sur {totaal} : {titel}";

	public string StapProgramma(int nummer, int totaal) => Stap(nummer, totaal, "d’où viennent vos données ?");
	/// <summary>
	/// Explains that naming the program tells the user at once which file to look for and narrows
	/// the formats kept.
	/// </summary>
	public string ProgrammaUitleg => "Choisissez le programme dans lequel se trouvent actuellement vos données. Vous saurez ainsi tout de suite quel fichier chercher, et nous ne retenons que les formats qui vont avec.";
	public string ProgrammaNaam(string sleutel) => sleutel switch {
		"astroscoop" => "Astroscoop",
		"via-quickchart" => "Un programme qui exporte en Quick*Chart",
		"via-cexf" => "Un programme qui exporte en CEXF (Alrevex EXchange Format)",
		"via-aaf" => "Un programme qui exporte en AAF (Astrologisches Austauschformat)",
		_ => "Je ne sais pas"
	};

	/// <summary>
	/// Same keys as ProgrammaNaam; the fallback says the format is guessed from the content, that
	/// plain text or CSV columns can be assigned by hand, and which export formats to try if that
	/// fails too.
	/// </summary>
	public string ProgrammaToelichting(string sleutel) => sleutel switch {
		"astroscoop" => "Astroscoop de Pieter Jansen, publié par Uitgeverij Zonnewijzer. Nous cherchons Data.mdb nous-mêmes ; il se trouve avec vos données personnelles, pas dans le dossier d’installation. Dossiers, personnes et thèmes dérivés sont tous repris.",
		"via-quickchart" => "Solar Fire, Astrolog et Planetdance savent écrire en Quick*Chart. Cherchez dans votre programme Exporter ou Quick*Chart ; vous obtenez un fichier portant l’extension .qck. Quick*Chart ne connaît ni dossiers ni thèmes dérivés.",
		"via-cexf" => "C’est ainsi que vous échangez des données entre deux installations d’Alrevex, et avec tout autre programme qui exporte au format CEXF. Demandez une exportation et choisissez ici le fichier obtenu. Outre les personnes, le format peut aussi porter des dossiers et des thèmes dérivés, mais c’est facultatif : ce qu’il contient exactement dépend de ce que le programme exportateur a rempli. Alrevex remplit tout.",
		"via-aaf" => "AAF est pris en charge entre autres par Astrolog, SolaNova et AstroWorx ; Astro.com sait seulement l’exporter. Cherchez dans votre programme Exporter, Échanger ou AAF. Vous obtenez alors un seul fichier texte avec les personnes et leurs données de naissance. AAF ne connaît ni dossiers ni thèmes dérivés.",
		_ => "Choisissez alors simplement votre fichier ; nous essayons de reconnaître le format à son contenu. S’il ne s’agit d’aucun des formats connus mais de texte brut ou de CSV, vous pouvez indiquer vous-même ce que signifie chaque colonne. Si même cela échoue, vérifiez si votre programme peut exporter en Quick*Chart, CEXF ou AAF."
	};

	/// <summary>
	/// Same keys again, now about which file to pick; each branch says the file is only read, and
	/// the fallback points to the column-assignment screen for plain text or CSV.
	/// </summary>
	public string BestandUitleg(string sleutel) => sleutel switch {
		"astroscoop" => "Data.mdb se trouve sous %APPDATA%, dans un dossier portant le nom de votre version d’Astroscoop, par exemple « Astroscoop voor Windows 7 ». Pas dans le dossier d’installation. Le fichier est seulement lu. Il reste inchangé.",
		"via-quickchart" => "Choisissez le fichier .qck que vous avez exporté. Il est seulement lu. Dans Planetdance, cette exportation est bien cachée : Open → clic droit sur un nom → Application → Import Export → QuickChart. Ouvrez-y le menu d’exportation et choisissez d’abord Export Source (votre base Planetdance), puis Export Destination (l’emplacement d’enregistrement, avec .qck après le nom du fichier), puis cliquez sur Execute. Ces éléments de menu restent en anglais même lorsque Planetdance est dans une autre langue (vérifié en 2026).",
		"via-cexf" => "Choisissez le fichier .cexf que vous avez reçu. Il est seulement lu.",
		"via-aaf" => "Choisissez le fichier AAF que vous avez exporté. Il est seulement lu. Vous venez d’Astro.com ? Le texte AAF se trouve sur votre page de profil sous « Stored Astro Data » ; collez-le d’abord dans un fichier texte et enregistrez-le avec l’extension .aaf.",
		_ => "Choisissez le fichier à importer ; nous essayons de reconnaître le format à son contenu. S’il s’agit de texte brut ou de CSV, l’écran suivant vous permet d’indiquer vous-même ce que signifie chaque colonne. Le fichier est seulement lu."
	};

	/// <summary>
	/// The caller passes number and total, so a step can be left out without any renumbering in
	/// these texts.
	/// </summary>
	public string StapBron(int nummer, int totaal) => Stap(nummer, totaal, "choisir le fichier");
	public string StapToewijzing(int nummer, int totaal) => Stap(nummer, totaal, "attribuer les colonnes");
	public string StapAnalyse(int nummer, int totaal) => Stap(nummer, totaal, "vérifier ce qui sera importé");
	public string StapPincodes(int nummer, int totaal) => Stap(nummer, totaal, "dossiers avec un code PIN");
	public string StapVragensteller(int nummer, int totaal) => Stap(nummer, totaal, "qui a posé la question");
	/// <summary>
	/// Last of the setup steps: choosing the target database.
	/// </summary>
	public string StapDoel(int nummer, int totaal) => Stap(nummer, totaal, "choisir la base de données cible");

	/// <summary>
	/// Explains why PIN codes are not carried over: a four-digit code can be recovered from any
	/// hashed form sent with it, so sending that form would amount to storing the code itself. The
	/// user sets a new code or leaves the field empty, and can change it later.
	/// </summary>
	public string PincodesUitleg => "Ces dossiers étaient protégés par un code PIN. Il n’a pas été repris, et c’est voulu : un code à quatre chiffres se retrouve à partir de n’importe quelle forme chiffrée envoyée avec lui, si bien que le transmettre reviendrait à enregistrer le code lui-même dans le fichier. Définissez ici un nouveau code, ou laissez le champ vide si le dossier peut rester ouvert. Vous pourrez toujours le modifier plus tard dans Alrevex.";
	public string PincodeMapKop => "Dossier";
	public string PincodeNieuweKop => "Nouveau code PIN";
	/// <summary>
	/// Watermark and validation text agree: exactly four digits, or empty.
	/// </summary>
	public string PincodeWatermerk => "4 chiffres, ou laisser vide";
	public string PincodeOnvolledig => "Un code PIN se compose de 4 chiffres.";

	/// <summary>
	/// Explains that a horary chart without a consultant needs one, since such a chart belongs to a
	/// person: an existing person, a new person with fixed fictitious birth data, or skip the
	/// chart. The same fictitious data reappears in FictieveVragenstellerAangemaakt, and nobody is
	/// picked behind the user's back.
	/// </summary>
	public string VragenstellerUitleg => "Ces thèmes horaires n’ont pas de consultant dans le fichier. Dans Alrevex, un thème horaire appartient à une personne, car cette personne est le consultant. Pour chaque thème, choisissez qui a posé la question : une personne existante, une nouvelle personne, ou ignorez le thème. Une nouvelle personne ne reçoit pas de vraies données de naissance mais un thème natal fictif (1er janvier 1800, 12:00, Amsterdam), afin qu’Alrevex puisse enregistrer le thème horaire. Aucune personne n’est jamais choisie à votre insu.";
	public string VragenstellerBestaande => "Personne existante";
	public string VragenstellerNieuwe => "Nouvelle personne";
	/// <summary>
	/// The three choices per horary chart: existing person, new person, or skip without importing.
	/// </summary>
	public string VragenstellerOverslaan => "Ignorer (ne pas importer)";
	public string VragenstellerKiesWatermerk => "Choisir une personne";
	public string VragenstellerNaamWatermerk => "Nom du consultant";
	/// <summary>
	/// Label of the option that applies the chosen consultant to all following horary charts.
	/// </summary>
	public string VragenstellerVoorAlleVolgende => "Même consultant pour tous les thèmes horaires suivants";
	/// <summary>
	/// Suffix for persons that come from this import rather than from the target database.
	/// </summary>
	public string VragenstellerUitDezeImport => "de cette importation";
	public string VragenstellerZoekLabel => "Rechercher une personne par son nom";
	/// <summary>
	/// The list limit is formatted with "N0" before string.Format, so 1000 shows with the French
	/// thousands separator; the sentence is always plural.
	/// </summary>
	public string VragenstellerZoekMeer(int aantal)
		=> string.Format(Cultuur, "Seules les {0} premières personnes figurent dans la liste. Tapez davantage de lettres du nom pour affiner la recherche.", aantal.ToString("N0", Cultuur));
	/// <summary>
	/// Shown when the name search finds nobody.
	/// </summary>
	public string VragenstellerZoekGeenResultaat => "Aucune personne ne porte ce nom.";
	/// <summary>
	/// Accepts the proposal for every horary chart that still has no choice.
	/// </summary>
	public string VragenstellerAllesVoorgesteld => "Accepter la proposition pour tous les thèmes horaires sans choix";
	/// <summary>
	/// Always plural, with the count grouped by "N0"; it describes the bulk proposal: an existing
	/// person of the same name, else a new person of that name.
	/// </summary>
	public string VragenstellerVeelUurhoeken(long aantal)
		=> string.Format(Cultuur, "Ce fichier contient {0} thèmes horaires isolés. Avec un tel nombre, aucune proposition n’a été remplie pour chaque thème : choisissez thème par thème, ou acceptez la proposition (une personne existante du même nom, sinon une nouvelle personne de ce nom) pour tous les thèmes sans choix.", aantal.ToString("N0", Cultuur));
	/// <summary>
	/// The pattern is chosen on the raw count, then the count is formatted: 1 gives "1 thème
	/// horaire n’a pas encore de choix.", 3 gives "3 thèmes horaires n’ont pas encore de choix.".
	/// </summary>
	public string VragenstellerNogTeKiezen(long aantal)
		=> string.Format(Cultuur, Meervoud(aantal, "{0} thème horaire n’a pas encore de choix.", "{0} thèmes horaires n’ont pas encore de choix."), aantal.ToString("N0", Cultuur));
	/// <summary>
	/// Validation text when neither a person is picked nor a name typed.
	/// </summary>
	public string VragenstellerOnvolledig => "Choisissez une personne ou saisissez un nom.";
	/// <summary>
	/// Title and body of the note put on a fictitious consultant, the note mentioned in
	/// FictieveVragenstellerAangemaakt.
	/// </summary>
	public string FictieveVragenstellerNotitieTitel => "Données de naissance fictives";
	public string FictieveVragenstellerNotitie => "Données de naissance fictives : cette personne n’a été enregistrée que comme consultant d’un thème horaire.";
	public string StapUitvoeren(int nummer, int totaal) => Stap(nummer, totaal, "importation en cours");

	/// <summary>
	/// Wizard buttons: previous, next, import, close.
	/// </summary>
	public string Vorige => "Précédent";
	public string Volgende => "Suivant";
	public string Importeren => "Importer";
	public string Sluiten => "Fermer";

	/// <summary>
	/// Labels ending in "…" use the single ellipsis character, as do the Bezig texts below.
	/// </summary>
	public string Bladeren => "Parcourir…";
	public string CexfInformatieLink => "À propos du format CEXF";
	/// <summary>
	/// The URL is inserted as it stands, so the user can open it by hand when launching it fails.
	/// </summary>
	public string CexfInformatieOpenenMislukt(string url) => "Le lien n’a pas pu être ouvert. Ouvrez vous-même " + url + " dans votre navigateur.";

	/// <summary>
	/// Lists the four accepted source formats with their file names or extensions and repeats that
	/// the file is only read and stays unchanged.
	/// </summary>
	public string BronUitleg => "Choisissez le fichier à importer. Formats pris en charge : Astroscoop (Data.mdb), Quick*Chart (.qck), CEXF (.cexf) et AAF (.aaf). Le fichier est seulement lu. Il reste inchangé.";
	public string BronWatermerk => "Chemin du fichier source";
	/// <summary>
	/// Shown while no source file has been picked.
	/// </summary>
	public string BronNogGeenBestand => "Aucun fichier choisi pour l’instant.";

	/// <summary>
	/// The file was found automatically at the usual place of the named program; the path follows
	/// the colon so the user can check it before going on.
	/// </summary>
	public string BronAutomatischGevondenGekozen(string programmaNaam, string pad)
		=> $"Ce fichier a été trouvé automatiquement à l’emplacement habituel de {programmaNaam} : {pad}. " +
		   "Ce n’est pas le bon ? Choisissez vous-même un autre fichier.";

	/// <summary>
	/// Variant for a file found at the usual place that may belong to a forgotten old installation;
	/// it asks the user to pick another file in that case.
	/// </summary>
	public string BronAutomatischGevondenOnbekend(string programmaNaam, string pad)
		=> $"Un fichier {programmaNaam} se trouvait à l’emplacement habituel ; il a donc déjà été indiqué : {pad}. " +
		   "Ce n’est pas celui que vous cherchez, peut-être une ancienne installation oubliée ? " +
		   "Choisissez alors vous-même un autre fichier.";

	/// <summary>
	/// The file matches no supported format and does not look like readable text either.
	/// </summary>
	public string BronNietHerkend => "Ce fichier ne correspond à aucun des formats pris en charge et ne ressemble pas non plus à du texte lisible.";
	/// <summary>
	/// The MiB values are interpolated without a format, so no thousands grouping appears: 2048
	/// stays "2048"; the sentence ends with nothing having been imported.
	/// </summary>
	public string BronRecordTeGroot(long lengteMiB, long grensMiB)
		=> $"Ce fichier n’a pas été lu : une personne ou un dossier est trop volumineux ({lengteMiB} Mio ; la limite est de {grensMiB} Mio par personne ou dossier). Rien n’a été importé.";
	/// <summary>
	/// Same unformatted interpolation, for the limit of text per line.
	/// </summary>
	public string BronRegelTeGroot(long grensMiB)
		=> $"Ce fichier n’a pas été lu : une ligne est trop longue (la limite est de {grensMiB} Mio de texte par ligne). Rien n’a été importé.";
	/// <summary>
	/// The reason follows the colon as it stands.
	/// </summary>
	public string BronBestandNietLeesbaar(string reden) => "Le fichier n’a pas pu être lu : " + reden;
	public string BronBestandGeheugenTekort => "Ce fichier ne tient pas dans la mémoire disponible.";

	/// <summary>
	/// The reason goes in parentheses, followed by advice to check free disk space and the
	/// temporary folder; nothing has been read.
	/// </summary>
	public string BronWerkbestandNietTeMaken(string reden)
		=> "Le fichier de travail temporaire n’a pas pu être créé ou écrit (" + reden + "). " +
		   "Vérifiez qu’il reste de l’espace libre sur le disque et que le dossier des fichiers temporaires " +
		   "est accessible en écriture. Rien n’a été lu.";

	/// <summary>
	/// Asks the user to wait until the program updating the file has finished, then pick it again.
	/// </summary>
	public string BronBestandGewijzigd => "Le fichier a été modifié pendant sa lecture. Rien n’a été lu. Attendez que le programme qui le met à jour ait terminé, puis choisissez de nouveau le fichier.";
	/// <summary>
	/// Both this and PlanOnverwachteFout put the reason in parentheses; the plan failure sends the
	/// user back to the file step.
	/// </summary>
	public string BronBestandOnverwachteFout(string reden) => "La lecture a échoué de manière inattendue (" + reden + "). Rien n’a été importé. Réessayez ou choisissez un autre fichier.";
	public string PlanOnverwachteFout(string reden) => "Le plan d’importation n’a pas pu être établi (" + reden + "). Rien n’a été importé. Revenez à l’étape « choisir le fichier » et réessayez.";

	/// <summary>
	/// Shown when the content looks like plain text or CSV, announcing the column-assignment step.
	/// </summary>
	public string BronTekstHerkend => "Ce fichier ne correspond à aucun des formats fixes connus, mais ressemble à du texte brut ou à du CSV. À l’étape suivante, vous indiquez ce que signifie chaque colonne.";

	/// <summary>
	/// Each count agrees on its own: 1, 0 and 5 give "1 personne trouvée, 0 dossier et 5 thèmes
	/// dérivés"; the counts are interpolated without grouping.
	/// </summary>
	public string BronGevonden(int personen, int mappen, int horoscopen)
		=> $"{personen} {Meervoud(personen, "personne trouvée", "personnes trouvées")}, {mappen} {Meervoud(mappen, "dossier", "dossiers")} et {horoscopen} {Meervoud(horoscopen, "thème dérivé", "thèmes dérivés")}";

	/// <summary>
	/// Starts with a space and an opening parenthesis so it can follow a count directly: 2 gives "
	/// (dont 2 orphelins)".
	/// </summary>
	public string BronWaarvanVerweesd(int aantal) => $" (dont {aantal} {Meervoud(aantal, "orphelin", "orphelins")})";

	/// <summary>
	/// Introduces the column-assignment screen: the first lines are shown and the user says what
	/// each column holds.
	/// </summary>
	public string ToewijzingUitleg => "Ce fichier ne correspond à aucun format fixe, mais ressemble à du texte brut. Ci-dessous figurent les premières lignes ; dites-nous ce que contient chaque colonne, et nous lirons le reste nous-mêmes.";
	public string ToewijzingVoorbeeldKop => "Voici à quoi ressemble votre fichier";
	public string ToewijzingTekensetKop => "Jeu de caractères";
	/// <summary>
	/// The charset name is inserted as it stands; the text asks the user to switch if an accent or
	/// diaeresis looks wrong.
	/// </summary>
	public string ToewijzingTekensetAanname(string tekenset) => "Nous supposons " + tekenset + " ; ce n’est pas certain. Si un accent ou un tréma ci-dessous paraît incorrect, choisissez l’autre option.";
	public string ToewijzingTekensetZeker(string tekenset) => "Reconnu comme " + tekenset + ".";
	/// <summary>
	/// Both names are inserted: the recognised one first, then the one now set by hand.
	/// </summary>
	public string ToewijzingTekensetHandmatig(string herkend, string gekozen)
		=> $"Nous avons reconnu {herkend}, mais ce choix est maintenant réglé manuellement sur {gekozen}.";
	/// <summary>
	/// Charset names stay untranslated.
	/// </summary>
	public string ToewijzingTekensetUtf8 => "UTF-8";
	public string ToewijzingTekensetWindows1252 => "Windows-1252 (ANSI)";
	/// <summary>
	/// Choices for the separator: comma, semicolon, tab or fixed widths.
	/// </summary>
	public string ToewijzingScheidingstekenKop => "Séparateur";
	public string ToewijzingKomma => "Virgule (,)";
	public string ToewijzingPuntkomma => "Point-virgule (;)";
	public string ToewijzingTab => "Tabulation";
	public string ToewijzingVasteBreedte => "Largeur fixe";
	/// <summary>
	/// The commas here separate widths, whatever separator is chosen above.
	/// </summary>
	public string ToewijzingVasteBreedteWatermerk => "Largeurs des colonnes, par exemple 20,10,8,8";
	public string ToewijzingVasteBreedteUitleg => "Indiquez la largeur de chaque colonne en caractères, séparées par une virgule, dans le même ordre que dans le fichier.";
	/// <summary>
	/// Warns that with this separator not all lines give the same number of columns.
	/// </summary>
	public string ToewijzingScheidingstekenOnzeker => "Avec ce séparateur, toutes les lignes ne donnent pas le même nombre de colonnes ; vérifiez les lignes d’exemple ci-dessous.";
	/// <summary>
	/// The header-line guess is based on the first line only, which is why the second text asks for
	/// correction.
	/// </summary>
	public string ToewijzingKopregelLabel => "La première ligne est une ligne d’en-tête (noms de colonnes, pas des données)";
	public string ToewijzingKopregelToelichting => "C’est une supposition fondée sur la première ligne ; corrigez-la si elle est fausse.";
	/// <summary>
	/// Fallback heading for a column without one, numbered as passed in.
	/// </summary>
	public string ToewijzingKolomZonderKop(int nummer) => $"Colonne {nummer}";

	/// <summary>
	/// One French label per field kind; with no discard arm, a new TekstVeldSoort member throws
	/// here until it gets its own arm.
	/// </summary>
	public string TekstVeldSoortNaam(TekstVeldSoort soort) => soort switch {
		TekstVeldSoort.Negeren => "Ignorer",
		TekstVeldSoort.Naam => "Nom (complet)",
		TekstVeldSoort.Voornaam => "Prénom",
		TekstVeldSoort.Tussenvoegsels => "Particule",
		TekstVeldSoort.Achternaam => "Nom de famille",
		TekstVeldSoort.Datum => "Date de naissance",
		TekstVeldSoort.Tijd => "Heure de naissance",
		TekstVeldSoort.Tijdzone => "Décalage horaire",
		TekstVeldSoort.Plaats => "Lieu de naissance",
		TekstVeldSoort.Land => "Pays",
		TekstVeldSoort.Map => "Dossier",
		TekstVeldSoort.Submap => "Sous-dossier",
		TekstVeldSoort.Breedtegraad => "Latitude",
		TekstVeldSoort.Lengtegraad => "Longitude",
		TekstVeldSoort.Notities => "Notes"
	};

	/// <summary>
	/// Label for flipping a coordinate's sign, for files that count west as positive instead of
	/// east.
	/// </summary>
	public string ToewijzingOmkerenTekenLabel => "Inverser le signe (ouest positif au lieu de la convention est positif propre à Alrevex)";

	public string ToewijzingDatumVolgordeKop => "Ordre de la date";
	/// <summary>
	/// Two states of the date order: one order remains but still needs confirming, or none can be
	/// derived and the user must pick.
	/// </summary>
	public string ToewijzingDatumEenOvergebleven => "D’après votre fichier, un seul ordre reste possible ; ce n’est pas encore une certitude — veuillez le confirmer.";
	public string ToewijzingDatumNietTeBepalen => "Nous ne pouvons pas déduire l’ordre de votre fichier ; choisissez vous-même le bon ci-dessous.";
	/// <summary>
	/// Only the three listed orders have a name; any other value throws SwitchExpressionException.
	/// </summary>
	public string ToewijzingDatumVolgordeNaam(TekstDatumVolgorde volgorde) => volgorde switch {
		TekstDatumVolgorde.DagMaandJaar => "Jour-mois-année (européen)",
		TekstDatumVolgorde.MaandDagJaar => "Mois-jour-année (américain)",
		TekstDatumVolgorde.JaarMaandDag => "Année-mois-jour (ISO)"
	};
	/// <summary>
	/// Placeholder shown instead of a date that cannot be read.
	/// </summary>
	public string ToewijzingDatumOnleesbaar => "illisible";

	/// <summary>
	/// The verb agrees with the count: 1 gives "1 personne est lue", 4 gives "4 personnes sont
	/// lues"; 0 would also take the singular.
	/// </summary>
	public string ToewijzingAantalPersonen(int aantal)
		=> $"Avec cette attribution, {aantal} {Meervoud(aantal, "personne est lue", "personnes sont lues")}.";
	/// <summary>
	/// Shown when the current assignment yields nobody.
	/// </summary>
	public string ToewijzingGeenPersonen => "Avec cette attribution, aucune personne ne peut encore être lue. Vérifiez l’attribution des colonnes ci-dessus.";
	public string ToewijzingMeldingenKop => "Messages";

	public string Mappenstructuur => "Structure des dossiers";
	public string DoelMapKop => "Dossier pour les personnes importées";
	/// <summary>
	/// A format without folders puts everybody in one folder; the persons can be moved afterwards.
	/// </summary>
	public string GeenMappenUitleg => "Ce format source ne connaît pas de dossiers. Toutes les personnes arrivent dans un seul dossier ; vous pourrez ensuite les déplacer dans Alrevex.";
	public string BoomOvernemen => "Reprendre l’arborescence comme dans Astroscoop";
	public string OnderEenNieuweMap => "Tout placer sous un nouveau dossier";
	/// <summary>
	/// States the depth rule: one level of subfolders, so an enclosing folder itself becomes the
	/// top level.
	/// </summary>
	public string DiepteUitleg => "Alrevex prend en charge les dossiers avec un niveau de sous-dossiers. Un dossier englobant devient donc lui-même le dossier de premier niveau.";
	/// <summary>
	/// Lists the derived chart kinds taken along: solar and lunar returns, ingresses, harmonics and
	/// directions.
	/// </summary>
	public string AfgeleideMeenemen => "Importer aussi les thèmes dérivés (révolutions solaires et lunaires, ingress, harmoniques, directions)";
	public string VoorbeeldKop => "Voici à quoi cela ressemblera";
	public string WaarschuwingenKop => "Avertissements";
	/// <summary>
	/// Masculine agreement, fitting "dossier".
	/// </summary>
	public string BestaatAl => "existe déjà, sera réutilisé";

	/// <summary>
	/// Only the noun after a count: 1 gives "personne", 2 gives "personnes".
	/// </summary>
	public string PersonenAchtervoegsel(int aantal) => Meervoud(aantal, "personne", "personnes");

	/// <summary>
	/// Each count agrees on its own: 3 persons, 5 charts of which 3 natal and 2 derived, and 1 new
	/// folder give "3 personnes · 5 thèmes (3 thèmes natals + 2 dérivés) · 1 nouveau dossier".
	/// </summary>
	public string Samenvatting(int personen, int horoscopen, int radices, int afgeleid, int nieuweMappen)
		=> $"{personen} {Meervoud(personen, "personne", "personnes")} · {horoscopen} {Meervoud(horoscopen, "thème", "thèmes")} " +
		   $"({radices} {Meervoud(radices, "thème natal", "thèmes natals")} + {afgeleid} {Meervoud(afgeleid, "dérivé", "dérivés")}) · {nieuweMappen} {Meervoud(nieuweMappen, "nouveau dossier", "nouveaux dossiers")}";

	/// <summary>
	/// Starts with a comma so it can follow the folder count of Samenvatting: 2 gives ", 2
	/// réutilisés".
	/// </summary>
	public string SamenvattingHergebruikt(int aantal) => $", {aantal} {Meervoud(aantal, "réutilisé", "réutilisés")}";

	/// <summary>
	/// Starts with the same middle dot as Samenvatting and ends in "ici": 1 gives " · 1 moment
	/// calculé ici".
	/// </summary>
	public string SamenvattingBerekend(int aantal)
		=> $" · {aantal} {Meervoud(aantal, "moment calculé", "moments calculés")} ici";

	/// <summary>
	/// Data is added; existing persons and folders are kept.
	/// </summary>
	public string DoelUitleg => "Les données sont ajoutées à la base de données Alrevex. Les personnes et dossiers existants sont conservés.";
	public string DoelWatermerk => "Chemin de astrologie.db";
	/// <summary>
	/// Accepted target; a backup will be made first.
	/// </summary>
	public string DoelGeschikt => "La base de données convient. Une sauvegarde sera d’abord faite automatiquement.";

	/// <summary>
	/// No database at the path: the path is inserted and the text explains why no backup is made.
	/// </summary>
	public string DoelWordtAangemaakt(string pad)
		=> "Aucune base de données n’a encore été trouvée à ce chemin. Une nouvelle base de données vide sera créée à : " + pad +
		   ". Aucune sauvegarde n’est faite. Dans une base de données vide, il n’y a encore rien à protéger.";

	public string AlrevexDraaitNiet => "Alrevex n’est pas ouvert : vous pouvez continuer.";

	/// <summary>
	/// The import writes to the same database the program uses, so the program may not be open
	/// meanwhile.
	/// </summary>
	public string TijdensImportGeslotenUitleg => "Alrevex ne peut pas être ouvert pendant l’importation. C’est voulu : on écrit dans la même base de données.";

	public string OpnieuwControleren => "Vérifier de nouveau";

	/// <summary>
	/// Verkregen gives an empty string, so no explanation shows; for a found process the name goes
	/// between French quotes, and a null name leaves them empty. Other values throw, as there is no
	/// discard arm.
	/// </summary>
	public string SlotToelichting(SlotUitkomst uitkomst, string? procesNaam) => uitkomst switch {
		SlotUitkomst.Verkregen => string.Empty,
		SlotUitkomst.AlrevexDraait => "Alrevex est actuellement ouvert. Fermez le programme et réessayez : importer dans une base de données en cours d’utilisation n’est pas sûr.",
		SlotUitkomst.AlrevexProcesGevonden => "Un processus nommé « " + procesNaam + " » est en cours d’exécution. Fermez Alrevex et réessayez."
	};

	/// <summary>
	/// Each kind uses its own exception fields: the path, the found and expected schema versions,
	/// the table, or the missing columns joined with ", ".
	/// </summary>
	public string DoelDatabaseFoutRegel(DoelDatabaseFoutException fout) => fout.Soort switch {
		DoelDatabaseFoutSoort.NietGevonden => "Aucune base de données n’a été trouvée à " + fout.Pad + ".",
		DoelDatabaseFoutSoort.OnbekendSchema => "La base de données a la version de schéma " + fout.AangetroffenSchemaVersie + " ; ce " +
			"programme d’importation est conçu pour la version " + fout.VerwachteSchemaVersie + ". " +
			"Mettez à jour Alrevex ou le programme d’importation : importer dans une base de données au schéma inconnu n’est pas sûr.",
		DoelDatabaseFoutSoort.TabelOntbreekt => "La table « " + fout.Tabel + " » est absente. S’agit-il vraiment d’une base de données Alrevex ?",
		DoelDatabaseFoutSoort.KolommenOntbreken => "Dans la table « " + fout.Tabel + " », il manque la ou les colonnes " +
			string.Join(", ", fout.OntbrekendeKolommen) + ". Le schéma d’Alrevex a changé ; mettez à jour le programme d’importation."
	};

	/// <summary>
	/// A null backup path means a new database was created: 2 persons, 3 charts and 0 new folders
	/// give "2 personnes, 3 thèmes et 0 nouveau dossier importés." followed by either the backup
	/// path or the new-database sentence.
	/// </summary>
	public string ImportVoltooid(int personen, int horoscopen, int nieuweMappen, string? backupPad)
		=> $"{personen} {Meervoud(personen, "personne", "personnes")}, {horoscopen} {Meervoud(horoscopen, "thème", "thèmes")} et " +
		   $"{nieuweMappen} {Meervoud(nieuweMappen, "nouveau dossier", "nouveaux dossiers")} importés." +
		   (backupPad != null ? " Sauvegarde : " + backupPad : " Une nouvelle base de données a été créée ; il n’y avait encore rien à sauvegarder.");

	/// <summary>
	/// Path and error text are inserted unchanged.
	/// </summary>
	public string AanmakenMislukt(string pad, string foutmelding)
		=> "Aucune base de données Alrevex existante n’a été trouvée à " + pad + ", et il n’a pas non plus été possible " +
		   "d’en créer une nouvelle. " + foutmelding;

	/// <summary>
	/// The error text follows the statement that nothing was imported.
	/// </summary>
	public string BackupMislukt(string foutmelding) => "La sauvegarde n’a pas pu être faite, rien n’a donc été importé. " + foutmelding;

	/// <summary>
	/// Without a backup path the backup hint is dropped; the rest says the write was fully undone
	/// and the database is unchanged.
	/// </summary>
	public string SchrijvenMislukt(string foutmelding, string? backupPad)
		=> "L’écriture a échoué et a été entièrement annulée ; la base de données est inchangée. " +
		   foutmelding + (backupPad != null ? " Si quelque chose semble tout de même incorrect, la sauvegarde est disponible à " + backupPad + "." : string.Empty);

	/// <summary>
	/// Same optional backup sentence as SchrijvenMislukt, after the statement that the import was
	/// stopped and undone.
	/// </summary>
	public string ImportGeannuleerd(string? backupPad)
		=> "L’importation a été interrompue et entièrement annulée ; la base de données est inchangée." +
		   (backupPad != null ? " La sauvegarde faite avant l’importation reste disponible à " + backupPad + "." : string.Empty);

	/// <summary>
	/// SchijfRol.Werkbestand names the temporary work file; any other role names the database.
	/// Needed and free bytes both go through Grootte.
	/// </summary>
	public string SchijfruimteTekort(SchijfRol rol, string pad, long nodigBytes, long vrijBytes)
		=> (rol == SchijfRol.Werkbestand
				? "Il n’y a pas assez d’espace libre sur le disque pour le fichier de travail temporaire (" + pad + ")"
				: "Il n’y a pas assez d’espace libre sur le disque pour la base de données (" + pad + ")") +
			" : il faut " + Grootte(nodigBytes) + " et seulement " + Grootte(vrijBytes) +
			" sont libres. Libérez de l’espace et réessayez ; rien n’a été importé.";

	/// <summary>
	/// Free and needed space on the database disk, each through Grootte.
	/// </summary>
	public string DoelVrijeRuimte(long vrijBytes, long nodigBytes)
		=> "Espace libre sur le disque de la base de données : " + Grootte(vrijBytes) +
			". Nécessaire pour cette importation : " + Grootte(nodigBytes) + ".";

	/// <summary>
	/// The role picks which disk is said to have filled up; the backup sentence follows only when a
	/// backup path exists.
	/// </summary>
	public string SchijfVolTijdensSchrijven(string? backupPad, SchijfRol rol)
		=> (rol == SchijfRol.Werkbestand
				? "Le disque contenant le fichier de travail temporaire de l’importation s’est rempli pendant l’écriture. L’écriture a été entièrement annulée ; la base de données est inchangée. Libérez de l’espace sur ce disque et réessayez."
				: "Le disque s’est rempli pendant l’écriture. L’écriture a été entièrement annulée ; la base de données est inchangée. Libérez de l’espace et réessayez.") +
			(backupPad != null ? " La sauvegarde faite avant l’importation reste disponible à " + backupPad + "." : string.Empty);

	public string Annuleren => "Annuler";
	/// <summary>
	/// Progress labels for reading, exploring, previewing, planning, assigning and writing.
	/// </summary>
	public string BezigLezen => "Lecture du fichier…";
	public string BezigVerkennen => "Examen du fichier texte…";
	public string BezigVoorvertonen => "Préparation de l’aperçu…";
	public string BezigPlannen => "Préparation du plan d’importation…";
	public string BezigToekennen => "Préparation…";
	public string BezigSchrijven => "Écriture…";

	/// <summary>
	/// The plural follows the total, not the progress: 0 of 1 gives "0 sur 1 personne", 2 of 5
	/// gives "2 sur 5 personnes"; both numbers are grouped by "N0".
	/// </summary>
	public string VoortgangPersonen(long gedaan, long totaal)
		=> string.Format(Cultuur, Meervoud(totaal, "{0} sur {1} personne", "{0} sur {1} personnes"),
			gedaan.ToString("N0", Cultuur), totaal.ToString("N0", Cultuur));

	/// <summary>
	/// Both cancellation texts say how to continue: pick the file again, or change a setting or go
	/// back.
	/// </summary>
	public string BronLezenGeannuleerd => "La lecture a été interrompue. Choisissez de nouveau le fichier pour continuer.";
	public string PlanGeannuleerd => "L’analyse a été interrompue. Modifiez un réglage pour relancer l’analyse, ou revenez en arrière.";
	public string BezigMetImporteren => "Importation en cours…";
	/// <summary>
	/// Explains the order: a backup first, then everything written in one step.
	/// </summary>
	public string BezigUitleg => "Une sauvegarde est d’abord faite, puis tout est écrit en une seule étape.";
	/// <summary>
	/// The three close-wait texts differ by what the window waits for: the import, saving the
	/// report, or stopping other work.
	/// </summary>
	public string SluitWachtOpImport => "La fenêtre se fermera dès que l’importation sera terminée ou interrompue.";
	public string SluitWachtOpRapport => "La fenêtre se fermera dès que le rapport sera enregistré ou que l’enregistrement sera interrompu.";
	public string SluitWachtOpWerk => "La fenêtre se fermera dès que le travail sera arrêté.";

	public string RapportOpslaan => "Enregistrer le rapport…";
	/// <summary>
	/// Day and month names come from Cultuur and appear in French, with a 24-hour clock.
	/// </summary>
	public string RapportTitel(DateTime moment) => "Importation : " + moment.ToString("dddd d MMMM yyyy, HH:mm", Cultuur);
	public string RapportBron => "Source";
	public string RapportDoel => "Cible";
	public string RapportUitkomst => "Résultat";

	/// <summary>
	/// A label per import outcome; an outcome not listed throws, as there is no discard arm.
	/// </summary>
	public string UitkomstNaam(ImportUitkomst uitkomst) => uitkomst switch {
		ImportUitkomst.Voltooid => "Terminée",
		ImportUitkomst.AlrevexDraait => "Alrevex est ouvert",
		ImportUitkomst.DoelNietGeschikt => "Base de données cible inadaptée",
		ImportUitkomst.AanmakenMislukt => "Échec de la création de la nouvelle base de données",
		ImportUitkomst.BackupMislukt => "Échec de la sauvegarde",
		ImportUitkomst.SchrijvenMislukt => "Échec de l’écriture",
		ImportUitkomst.Geannuleerd => "Interrompue",
		ImportUitkomst.OnvoldoendeSchijfruimte => "Espace disque insuffisant",
		ImportUitkomst.SchijfVol => "Disque plein"
	};

	/// <summary>
	/// Report headings in capitals, like RapportBackup and RapportWaarschuwingen.
	/// </summary>
	public string RapportAangemaakt => "CRÉÉ";
	public string RapportNieuweMappen => "nouveaux dossiers";
	public string RapportPersonen => "personnes";
	public string RapportHoroscopen => "thèmes";
	public string RapportBackup => "SAUVEGARDE";
	/// <summary>
	/// Tells the user where in the program a backup can be restored.
	/// </summary>
	public string RapportBackupUitleg => "Restaurable via Fichier → Sauvegarde et restauration dans Alrevex.";

	/// <summary>
	/// The plural follows the number of hidden messages, not the total: 200 shown of 203 gives "  …
	/// et 3 autres messages." and then "les 203 messages"; both numbers are grouped by "N0", and
	/// the two leading spaces indent the line.
	/// </summary>
	public string RapportMeldingenAfgekapt(int getoond, long totaal)
		=> string.Format(Cultuur, "  … et {0} " + Meervoud(totaal - getoond, "autre message", "autres messages") + ". Choisissez « Enregistrer le rapport » pour obtenir les {1} messages dans un fichier.",
			(totaal - getoond).ToString("N0", Cultuur), totaal.ToString("N0", Cultuur));

	/// <summary>
	/// The count is interpolated without grouping inside the parentheses.
	/// </summary>
	public string RapportWaarschuwingen(int aantal) => $"AVERTISSEMENTS ({aantal})";

	/// <summary>
	/// Shown when an unexpected problem stopped the import.
	/// </summary>
	public string OnverwachteFout => "Un problème inattendu est survenu et l’importation a été interrompue.";

	/// <summary>
	/// Titles of the file dialogs and names of their file filters.
	/// </summary>
	public string KiesBronbestand => "Choisir le fichier source";
	public string KiesDatabase => "Choisir la base de données Alrevex";
	public string OndersteundeBronbestanden => "Fichiers sources pris en charge";
	public string AlrevexDatabase => "Base de données Alrevex";
	public string AlleBestanden => "Tous les fichiers";
	public string Tekstbestand => "Fichier texte";

	public string MeldingRegel(Melding m) => m.Soort switch {
		MeldingSoort.SpookrecordOvergeslagen => "Une entrée de dossier vide a été ignorée : un reste d’un dossier supprimé.",
		MeldingSoort.AstroscoopRijOvergeslagen => $"Une ligne de la table « {AstroscoopTabelNaam(m.Onderwerp)} » n’a pas pu être lue " +
			$"({m.Detail}) et a été ignorée ; le reste de la table a été importé normalement.",
		MeldingSoort.AstroscoopAyanamsaOnbekend => $"« {m.Onderwerp} » (personne {m.BronPersoonId}) a été calculé en mode sidéral, mais " +
			"Astroscoop n’enregistre pas quel ayanamsa a été utilisé ; Lahiri a été supposé. Vérifiez ce thème.",
		MeldingSoort.OngeldigeCoordinaat => m.Onderwerp + " : coordonnées inutilisables (" + m.Detail + ") ; non importé.",
		MeldingSoort.NegatieveCoordinaat => m.Onderwerp + " se trouve dans l’hémisphère sud ou en longitude ouest (" + m.Detail +
			"). Vérifiez ce thème : le fichier source examiné ne contenait que le nord et l’est, si bien que la convention de signe n’a pas pu être confirmée par des données.",
		MeldingSoort.PersoonAlAanwezigOvergeslagen => m.Detail == "1"
			? "« " + m.Onderwerp + " » existait déjà dans Alrevex ; le thème natal de cette personne n’a pas été recréé."
			: $"« {m.Onderwerp} » existait déjà dans Alrevex ; cette personne et les {m.Detail} thèmes qui lui appartiennent (thème natal compris) n’ont " +
				"pas été recréés.",
		MeldingSoort.OuderVerwijzingOnvindbaarBijSchrijven => $"« {m.Onderwerp} » renvoie à un thème parent ({m.Detail}) introuvable dans " +
			"cette importation ; le lien n’a pas été établi, plutôt que de deviner le mauvais thème.",
		MeldingSoort.OntdubbelingBeperktTotOnbeveiligdeMappen => "La recherche de personnes déjà présentes ne porte que sur les dossiers sans code PIN ; les dossiers protégés par un code PIN ont été ignorés pour cette recherche.",
		MeldingSoort.NieuweMapLeegOvergeslagen => "« " + m.Onderwerp + " » n’a pas été créé : le dossier est resté vide (aucune personne, aucun sous-dossier, aucun code PIN).",
		MeldingSoort.OnleesbaarMoment => m.Onderwerp + " : le moment de naissance ne peut pas être converti ; non importé.",
		MeldingSoort.WarePlaatselijkeTijd => m.Onderwerp + " est en temps vrai local. Le décalage enregistré a été conservé ; vérifiez ce thème.",
		MeldingSoort.WarePlaatselijkeTijdUitLengtegraad => m.Onderwerp + " est en temps vrai local (LAT). Le décalage a été calculé à partir de la longitude (quatre minutes par degré), en temps moyen local ; l'équation du temps n'est pas prise en compte. Vérifiez ce thème.",
		MeldingSoort.OffsetOnleesbaar => m.Onderwerp + " : le décalage horaire « " + m.Detail + " » n’a pas pu être lu. L’heure a été traitée comme si le décalage était nul (UTC) ; vérifiez ce thème.",
		MeldingSoort.SubmapZonderMap => "« " + m.Onderwerp + " » figurait seulement dans la colonne des sous-dossiers, sans dossier correspondant sur cette ligne ; il a donc été créé comme dossier ordinaire au premier niveau.",
		MeldingSoort.DubbeleMapId => $"« {m.Onderwerp} » avait un identifiant de dossier en double ({m.Detail}) dans le fichier source et " +
			"a été ignoré ; le premier dossier trouvé avec cet identifiant a été conservé.",
		MeldingSoort.OnbekendeMap => m.Onderwerp + " renvoie à un dossier absent du fichier" + (m.Detail == null ? "" : " (" + m.Detail + ")") +
			" ; il va au premier niveau ou dans le dossier de repli.",
		MeldingSoort.MapPlatgeslagen => $"Le dossier « {m.Onderwerp} » était à trois niveaux de profondeur ; Alrevex en prend en charge deux. " +
			$"Il a été placé sous « {m.Detail} ».",
		MeldingSoort.ExportMappenVervallen => $"Ce format ne connaît pas de dossiers, le classement en {m.Detail} {Meervoud(m.Detail, "dossier", "dossiers")} n’est donc pas repris. Les personnes elles-mêmes sont toutes reprises.",
		MeldingSoort.ExportAfgeleideVervallen => $"Ce format ne porte que les données de naissance, {m.Detail} {Meervoud(m.Detail, "thème dérivé", "thèmes dérivés")} (révolutions, directions, composites) ne {Meervoud(m.Detail, "est", "sont")} donc pas repris.",
		MeldingSoort.ExportTekenNietInTekenset => $"« {m.Onderwerp} » contient des caractères qui n’entrent pas dans le jeu de caractères de ce format " +
			$"(« {m.Detail} ») ; ils ont été remplacés par un point d’interrogation. AAF est en " +
			"Latin-1 et ne peut pas porter, par exemple, d’écriture cyrillique ou chinoise.",
		MeldingSoort.ExportTekenVervangen => "« " + m.Onderwerp + " » contenait une tabulation ou un saut de ligne dans un champ ; il a été remplacé par une espace, sans quoi il casserait la structure du fichier. Il s’agit presque toujours d’une note sur plusieurs lignes.",
		MeldingSoort.CexfParameterOntbreekt => $"Il manque à « {m.Onderwerp} » le paramètre « {m.Detail} » qui définit ce type de thème ; " +
			"le thème a été ignoré. Sans lui, le thème ne peut pas être reconstruit, et choisir nous-mêmes une valeur donnerait un thème que personne n’a demandé.",
		MeldingSoort.CexfVeldLeeg => $"« {m.Onderwerp} » a un champ « {m.Detail} » vide là où un contenu est attendu ; cet " +
			"enregistrement a été ignoré. Vide n’est pas la même chose qu’omis : omettre un champ est permis, le laisser vide signifie qu’un problème est survenu à l’écriture.",
		MeldingSoort.CexfNotitieLeeg => "Une note de « " + m.Onderwerp + " » n’avait ni titre ni texte ; elle a été ignorée. L’un des deux peut manquer, mais pas les deux.",
		MeldingSoort.CexfOudersAantalOnjuist => $"« {m.Onderwerp} » a {m.Detail} thèmes liés, ce qui ne correspond pas à ce que " +
			"ce type de thème admet ; le thème a été ignoré. On ne peut plus savoir lesquels étaient visés, et deviner donnerait un thème ni juste ni reconnaissable.",
		MeldingSoort.CexfLeeftijdTeGrof => $"« {m.Onderwerp} » porte un âge avec trop peu de décimales ({m.Detail}) ; le " +
			"thème a été ignoré. Il avait déjà été arrondi avant de nous parvenir, et cela ne peut plus être défait ici.",
		MeldingSoort.CexfLeeftijdOngeldig => $"« {m.Onderwerp} » : le paramètre « age » est négatif ou n’est pas un nombre (« {m.Detail} ») ; le thème a été " +
			"ignoré. Un âge n’est pas négatif, le sens figure dans « direction », pas dans le signe.",
		MeldingSoort.CexfOudersNietVanToepassing => $"« {m.Onderwerp} » porte {m.Detail} thèmes liés, mais ce type de thème ne connaît pas de " +
			"liens ; le thème a été repris, les liens non.",
		MeldingSoort.CexfPuntOnbekend => $"« {m.Onderwerp} » : le paramètre « point » a une valeur inconnue (« {m.Detail} ») ; le thème a été " +
			"ignoré. Il n’existe pas de valeur par défaut pour un point inconnu.",
		MeldingSoort.CexfRekenparameterNietVastgelegd => $"« {m.Onderwerp} » : non enregistré, ou une valeur hors du registre : {m.Detail} ; Alrevex " +
			"calcule cela à sa propre façon.",
		MeldingSoort.CexfHuizenSysteemOnbekend => $"« {m.Onderwerp} » : « houseSystem » a une valeur inconnue (« {m.Detail} ») ; traité comme si " +
			"le champ était absent.",
		MeldingSoort.CexfWortelSleutelOnbekend => "Le fichier contient des clés de premier niveau que la version 1 ne définit pas (« " + m.Detail + " ») ; elles ont été ignorées, le reste a été lu normalement.",
		MeldingSoort.CexfSleutelsNietBewaard => (m.Detail == "1" ? "1 thème portait des clés inconnues dans « parameters » ou « extensions » ; Alrevex ne peut pas les enregistrer, elles n’ont pas été reprises." : m.Detail + " thèmes portaient des clés inconnues dans « parameters » ou « extensions » ; Alrevex ne peut pas les enregistrer, elles n’ont pas été reprises."),
		MeldingSoort.CexfRecordOnleesbaar => $"« {m.Onderwerp} » n’a pas pu être lu ({m.Detail}) ; cet enregistrement a été ignoré, " +
			"le reste du fichier a été traité normalement.",
		MeldingSoort.CexfSubjectIdDubbel => $"« {m.Onderwerp} » a un identifiant de sujet déjà apparu plus tôt dans le fichier ({m.Detail}) ; ce " +
			"sujet a été ignoré, le premier avec cet identifiant a été conservé. Les renvois à cet identifiant ne mènent donc nulle part.",
		MeldingSoort.CexfSequenceDubbel => $"« {m.Onderwerp} » a deux thèmes avec la sequence {m.Detail} ; le second a été ignoré, le premier " +
			"conservé. Les renvois à ce numéro ne mènent donc nulle part.",
		MeldingSoort.CexfWaardeOngeldig => $"« {m.Onderwerp} » : « {m.Detail} » a une valeur que le format n’autorise pas ; cet enregistrement a été ignoré.",
		MeldingSoort.CexfGeslachtGenegeerd => m.Detail == "1" ? "1 sujet portait un sexe (« sex ») ; Alrevex ne peut pas l’enregistrer, il n’a pas été repris." : (m.Detail + " sujets portaient un sexe (« sex ») ; Alrevex ne peut pas l’enregistrer, il n’a pas été repris."),
		MeldingSoort.CexfGeslachtOpNietPersoon => "« " + m.Onderwerp + " » n’est pas une personne mais porte un sexe (« sex ») ; il a été ignoré.",
		MeldingSoort.CexfBronNietBewaard => (m.Detail == "1" ? "1 thème portait une source (« source ») ; Alrevex ne peut pas l’enregistrer, elle n’a pas été reprise." : m.Detail + " thèmes portaient une source (« source ») ; Alrevex ne peut pas l’enregistrer, elles n’ont pas été reprises."),
		MeldingSoort.CexfJaarBuitenBereik => $"« {m.Onderwerp} » se situe en l’an {m.Detail} ; Alrevex ne peut pas représenter les années antérieures à 1, le thème a été ignoré.",
		MeldingSoort.CexfVolgnummerBuitenBereik => $"« {m.Onderwerp} » a la sequence {m.Detail} ; Alrevex ne peut pas représenter une sequence supérieure à 2147483647, le thème a été ignoré.",
		MeldingSoort.CexfMapOuderHersteld => $"Le dossier parent de « {m.Onderwerp} » ({m.Detail}) n’existe pas ou ramène au dossier lui-même ; le dossier se trouve maintenant au premier niveau.",
		MeldingSoort.CexfVerwijzingOngeldig => $"« {m.Onderwerp} » : il manque un champ à un thème lié ou son numéro n’est pas valide ({m.Detail}) ; ce renvoi a été ignoré.",
		MeldingSoort.CexfEigenRekenwijzeGebruikt => $"« {m.Onderwerp} » : Alrevex ne peut pas enregistrer ni calculer cela thème par thème ({m.Detail}) ; le " +
			"thème a été importé et calculé avec vos propres réglages d’Alrevex.",
		MeldingSoort.CexfKaartAlsTransit => $"« {m.Onderwerp} » : le type de thème « {m.Detail} » n’a pas d’équivalent dans Alrevex ; le thème a été " +
			"importé comme transit au moment et au lieu indiqués dans le fichier." +
			(string.IsNullOrEmpty(m.Aanvulling) ? "" : " Alrevex ne peut pas non plus enregistrer ni calculer cela thème par thème (" + m.Aanvulling + ") ; il a été calculé avec vos propres réglages d’Alrevex."),
		MeldingSoort.ExportCompositeHuizenOnleesbaar => "Votre réglage des maisons d’un composite n’a pas pu être lu ; « houses » n’a pas été écrit.",
		MeldingSoort.CexfZodiacSysteemOnbekend => $"« {m.Onderwerp} » : « zodiacSystem » a une valeur inconnue (« {m.Detail} ») ; le thème a été " +
			"importé et calculé en tropical.",
		MeldingSoort.CexfAyanamsaOnbekend => $"« {m.Onderwerp} » : l’ayanamsa « {m.Detail} » est inconnu ; le thème a été importé et calculé avec Lahiri, " +
			"la valeur par défaut d’Alrevex.",
		MeldingSoort.CexfKnoopVariantOnbekend => $"« {m.Onderwerp} » : « {m.Detail} » ne figure pas dans le registre ; traité comme si le champ était absent, le thème a été importé normalement.",
		MeldingSoort.CexfInformatiefLidGenegeerd => $"« {m.Onderwerp} » : « {m.Detail} » est vide ou invalide et a été ignoré, comme s’il était absent ; l’enregistrement a été importé normalement.",
		MeldingSoort.CexfKnoopVariantGenegeerd => (m.Detail == "1" ? "1 thème portait une variante de nœud ou de Lune noire différente de votre réglage global ; Alrevex n’en enregistre aucune par thème, le thème a été dessiné avec votre réglage global." : m.Detail + " thèmes portaient une variante de nœud ou de Lune noire différente de votre réglage global ; Alrevex n’en enregistre aucune par thème, ils ont été dessinés avec votre réglage global."),
		MeldingSoort.ExportZonneboogHuizenOnleesbaar => "Votre réglage des maisons d’un thème d’arc solaire n’a pas pu être lu ; « houses » n’a pas été écrit pour les thèmes d’arc solaire.",
		MeldingSoort.ExportGedirigeerdMcOnleesbaar => "Votre réglage du MC dirigé n’a pas pu être lu ; « angles » n’a pas été écrit pour les directions primaires.",
		MeldingSoort.ExportKnoopInstellingOnleesbaar => "Votre réglage des nœuds et de la Lune noire n’a pas pu être lu ; « lunarNode » et « blackMoon » n’ont pas été écrits.",
		MeldingSoort.CexfSurrogaatVervangen => "Le fichier contient " + m.Detail + " substitut(s) isolé(s) dans une séquence \\u ; Alrevex ne peut pas les enregistrer et les a remplacés par U+FFFD.",
		MeldingSoort.AafSubrecordOvergeslagen => $"« {m.Onderwerp} » : le fichier AAF contient un thème dérivé ({m.Detail}). Les thèmes dérivés venant d’AAF ne sont pas encore importés ; ce sous-enregistrement a été ignoré, les données de la personne elle-même ont été lues sans changement.",
		MeldingSoort.CexfLosseUurhoekAfgeleideOvergeslagen => (m.Detail == "1" ? "« " + m.Onderwerp + " » est un thème horaire isolé (sans consultant) et porte 1 thème dérivé ; il a été ignoré, car Alrevex ne peut pas rattacher un thème dérivé à un thème horaire sans personne. Le thème horaire lui-même a été lu." : "« " + m.Onderwerp + " » est un thème horaire isolé (sans consultant) et porte " + m.Detail + " thèmes dérivés ; ils ont été ignorés, car Alrevex ne peut pas rattacher de thèmes dérivés à un thème horaire sans personne. Le thème horaire lui-même a été lu."),
		MeldingSoort.CexfTijdStandaardOnbekend => $"« {m.Onderwerp} » : le standard horaire « {m.Detail} » (« time.standard ») est inconnu ; il a été ignoré. " +
			"Le moment lui-même (« utc ») a été utilisé sans changement.",
		MeldingSoort.GemiddeldePlaatselijkeTijd => m.Onderwerp + " est en temps moyen local (LMT). Le décalage a été calculé à partir de la longitude (quatre minutes par degré) ; l’équation du temps n’est pas appliquée. " +
			"Vérifiez ce thème.",
		MeldingSoort.CexfLmtAfwijkendVanPlaats => $"« {m.Onderwerp} » : le temps moyen local du fichier diffère de celui du lieu du thème (fichier ≠ lieu : {m.Detail}) ; " +
			"Alrevex le calcule lui-même à partir de la longitude. Le moment (« utc ») est inchangé, l’heure affichée peut différer.",
		MeldingSoort.CexfDstNietBewaard => (m.Detail == "1" ? "1 thème contenait une part d’heure d’été (« dstOffset ») ; Alrevex ne peut pas l’enregistrer, elle n’a pas été reprise." : m.Detail + " thèmes contenaient une part d’heure d’été (« dstOffset ») ; Alrevex ne peut pas l’enregistrer, elle n’a pas été reprise."),
		MeldingSoort.CexfTijdStandaardNietBewaard => (m.Detail == "1" ? "1 thème donnait l’heure en temps vrai local (« lat ») ; Alrevex n’enregistre que l’heure du fuseau et le temps moyen local. Le moment (« utc ») est inchangé." : m.Detail + " thèmes donnaient l’heure en temps vrai local (« lat ») ; Alrevex n’enregistre que l’heure du fuseau et le temps moyen local. Le moment (« utc ») est inchangé."),
		MeldingSoort.UurhoekZonderVragensteller => "Le thème horaire « " + m.Onderwerp + " » n’a pas été importé : aucun consultant n’a été choisi.",
		MeldingSoort.UurhoekOvergeslagen => "Le thème horaire « " + m.Onderwerp + " » a été ignoré, selon votre choix.",
		MeldingSoort.VragenstellerNietBeschikbaar => "Le thème horaire « " + m.Onderwerp + " » n’a pas été importé : le consultant choisi n’est pas disponible (cette personne n’a pas été importée elle-même, ou se trouve dans un dossier non déverrouillé).",
		MeldingSoort.FictieveVragenstellerAangemaakt => $"« {m.Onderwerp} » a été créé comme consultant de {m.Detail} thème(s) horaire(s), avec des données " +
			"de naissance fictives (1er janvier 1800, 12:00, Amsterdam). Une note sur le thème l’indique.",
		MeldingSoort.FictieveVragenstellerNietGeexporteerd => "« " + m.Onderwerp + " » n’était enregistré que comme consultant avec des données de naissance fictives et a été omis : ce format ne connaît pas de thème horaire isolé, et les données fictives ne quittent jamais Alrevex.",
		MeldingSoort.UurhoekAlAanwezigOvergeslagen => "Le thème horaire « " + m.Onderwerp + " » appartient déjà à « " + m.Detail + " » et n’a pas été réécrit.",
		MeldingSoort.CexfLidOnbekend => $"« {m.Onderwerp} » contient un champ que le format ne définit pas (« {m.Detail} »). L’entrée a été lue, le champ n’a pas été conservé.",
		MeldingSoort.CexfPrecisieAfgerond => $"« {m.Onderwerp} » : « {m.Detail} » avait plus de chiffres qu’Alrevex ne peut en enregistrer et a été arrondi.",
		MeldingSoort.TijdOnbekendMomentVervangen => m.Onderwerp + " : l’heure indiquée (« " + m.Detail + " ») n’était pas 12:00 et a été remplacée par 12:00.",
		MeldingSoort.ExportQuickchartBeperkt => "Quick*Chart n’enregistre que le nom, le moment de naissance et le lieu. Les notes, dossiers, thèmes dérivés et réglages de calcul ne sont pas repris. Un thème horaire est écrit comme un thème à part, avec son libellé comme nom.",
		MeldingSoort.ExportQuickchartTekensVervangen => $"{m.Detail} {Meervoud(m.Detail, "caractère", "caractères")} dans des noms ou des lieux {Meervoud(m.Detail, "n’entrait", "n’entraient")} pas dans Windows-1252, le jeu de caractères " +
			$"de ce format, et {Meervoud(m.Detail, "a été remplacé", "ont été remplacés")} par un point d’interrogation.",
		MeldingSoort.ExportQuickchartAfgekapt => $"{m.Detail} {Meervoud(m.Detail, "donnée", "données")} (nom ou lieu) {Meervoud(m.Detail, "était trop longue", "étaient trop longues")} pour les colonnes fixes " +
			$"(23 caractères pour le nom, 25 pour le lieu) et {Meervoud(m.Detail, "a été tronquée", "ont été tronquées")}.",
		MeldingSoort.ExportQuickchartTijdBijgesteld => $"Pour {m.Detail} {Meervoud(m.Detail, "thème", "thèmes")}, le décalage horaire ne tenait pas en minutes entières ou la longitude en " +
			"secondes d’arc entières. L’heure locale a été ajustée de quelques secondes (30 au plus) afin que le moment UTC reste exactement le même.",
		MeldingSoort.ExportQuickchartTijdOnbekend => $"« {m.Onderwerp} » a une heure de naissance inconnue, mais Quick*Chart ne connaît pas d’heure inconnue. " +
			$"Le fichier indique {m.Detail}, comme si cette heure était connue.",
		MeldingSoort.ExportJaarBuitenBereik => $"« {m.Onderwerp} » se situe en l’an {m.Detail} ; ce format ne connaît que les années 1 à 9999. " +
			"Ce thème a été ignoré.",
		MeldingSoort.ExportKaartZonderPlaats => $"« {m.Onderwerp} » de {m.Detail} n’a pas de lieu (latitude et longitude) et n’a pas été exporté.",
		MeldingSoort.VragenstellerInMeerdereMappen => $"« {m.Onderwerp} » apparaît comme consultant dans {m.Detail} dossiers et a donc été créé {m.Detail} fois comme personne, une fois par dossier.",
		MeldingSoort.MapWasBeveiligd => "« " + m.Onderwerp + " » était protégé par un code PIN. Celui-ci ne voyage pas avec le fichier : un code à quatre chiffres se retrouve à partir de toute forme chiffrée envoyée avec lui, le transmettre reviendrait donc à transmettre le code lui-même. Vous pourrez définir un nouveau code PIN dans un instant.",
		MeldingSoort.PincodeGezetOpBestaandeMap => "« " + m.Onderwerp + " » existait déjà dans Alrevex et n’avait pas encore de code PIN ; le code saisi lui a été attribué.",
		MeldingSoort.PincodeNietOvergenomenAlBeveiligd => "Un dossier existant avait entre-temps déjà son propre code PIN ; celui-ci reste inchangé. Le code saisi pendant cette importation n’a pas été utilisé — le dossier reste donc protégé, simplement avec le code qu’il avait déjà.",
		MeldingSoort.BestaandeMapHergebruikt => "Le dossier « " + m.Onderwerp + " » existe déjà dans Alrevex ; les personnes y sont ajoutées au lieu de créer un second dossier du même nom.",
		MeldingSoort.BestaandeMapOntoegankelijk => "Un dossier existant n’était pas accessible (protégé par un code PIN) ; un nouveau dossier a été créé à la place.",
		MeldingSoort.MapKetenTeLang => "L’arborescence autour de « " + m.Onderwerp + " » est inhabituellement profonde ; le reste de la chaîne n’a pas été suivi au-delà, si bien que ce dossier arrive au premier niveau.",
		MeldingSoort.PersoonZonderGeboortegegevens => m.Onderwerp + " n’a pas de date ou de lieu de naissance utilisable et n’a pas été importé. Alrevex attend un thème natal pour chaque personne.",
		MeldingSoort.TijdOnbekend => m.Onderwerp + " n’a pas d’heure de naissance ; 12:00 a été supposé et l’heure est marquée comme inconnue.",
		MeldingSoort.TijdzoneNietGevonden => $"Aucun fuseau horaire n’a été trouvé pour {m.Onderwerp} à ces coordonnées ; " +
			$"« {m.Detail} » a été supposé. Le moment de naissance lui-même est correct.",
		MeldingSoort.TijdzoneWijktAf => $"{m.Onderwerp} : le fuseau horaire donne un autre décalage que le fichier source " +
			$"({m.Detail}). Le moment de la source a été conservé ; vérifiez ce " +
			"thème.",
		MeldingSoort.MogelijkDubbelePersoon => "« " + m.Onderwerp + " » apparaît plusieurs fois dans la source (numéros " + m.Detail +
			(string.IsNullOrEmpty(m.Aanvulling) ? "" : " et " + AantalTekst.Formatteer(m.Aanvulling, Cultuur) + " autres") +
			"). Tous les exemplaires sont importés ; fusionnez-les vous-même dans Alrevex si vous le souhaitez.",
		MeldingSoort.VerweesdeHoroscoop => $"« {m.Onderwerp} » appartient à la personne {m.BronPersoonId}, qui ne figure plus dans le fichier ; " +
			"ignoré.",
		MeldingSoort.AfgeleideVerlorenBijOntbrekendeRadix => m.Detail switch {
			"0" => $"« {m.Onderwerp} » n’a pas de thème natal utilisable et n’a pas été importé ; les éventuelles notes de cette personne sont donc perdues elles aussi.",
			"1" => $"« {m.Onderwerp} » n’a pas de thème natal utilisable et n’a pas été importé ; de ce fait, 1 thème dérivé de cette personne est perdu lui aussi, ainsi que les éventuelles notes.",
			_ => $"« {m.Onderwerp} » n’a pas de thème natal utilisable et n’a pas été " +
				$"importé ; de ce fait, {m.Detail} thèmes dérivés de cette " +
				"personne sont perdus eux aussi, ainsi que les éventuelles notes."
		},
		MeldingSoort.OuderKaartOnvindbaar => $"« {m.Onderwerp} » renvoie à un thème parent (numéro {m.Detail}) qui " +
			"ne figure pas dans ce fichier d’échange ; le thème lui-même a été importé, simplement sans ce lien.",
		MeldingSoort.HoroscoopOvergeslagen => $"« {m.Onderwerp} » de {m.Detail} n’a ni moment utilisable ni " +
			"année et a été ignoré.",
		MeldingSoort.MomentZelfBerekend => $"« {m.Onderwerp} » : la source n’enregistre ici que l’année, le moment exact " +
			$"a donc été calculé ici ({m.Detail}).",
		MeldingSoort.CexfVersieNieuwer => $"Ce fichier .cexf a été écrit avec la version de format {m.Detail}, plus récente que celle que connaît ce programme. Le plus possible est lu ; une reprise entièrement fidèle n’est pas garantie.",
		MeldingSoort.CexfSubjectOvergeslagen => $"« {m.Onderwerp} » n’a aucun thème, ou plus d’un thème, à la sequence 0 ({m.Detail}) " +
			"et a été ignoré.",
		MeldingSoort.CexfSubjectSoortGenegeerd => (m.Detail == "1" ? "1 sujet avait un « kind » autre que « person » ; cette information n’a pas été conservée à l’importation." : m.Detail + " sujets avaient un « kind » autre que « person » ; cette information n’a pas été conservée à l’importation."),
		MeldingSoort.CexfKaartsoortOvergeslagen => $"« {m.Onderwerp} » : le type de thème « {m.Detail} » est inconnu ou est une clé " +
			".cexf valide sans équivalent dans Alrevex ; ce thème a été ignoré.",
		MeldingSoort.CexfModifierExtensieOnbekend => $"« {m.Onderwerp} » : porte une extension inconnue qui change le sens " +
			$"(« {m.Detail} ») ; ce thème a été ignoré.",
		MeldingSoort.CexfTijdInconsistent => $"« {m.Onderwerp} » ({m.Detail}) : l’heure enregistrée est contradictoire " +
			"(utc + décalage ne correspond pas à l’heure locale) ; ce thème a été ignoré.",
		MeldingSoort.CexfRolOnbekend => $"« {m.Onderwerp} » : un thème lié a un rôle inconnu " +
			$"(« {m.Detail} ») et n’a pas été repris comme thème parent.",
		MeldingSoort.CexfRichtingOngeldig => $"« {m.Onderwerp} » : le paramètre « direction » est absent ou a une valeur inconnue " +
			$"(« {m.Detail} ») ; ce thème a été ignoré plutôt que d’être traité en silence comme " +
			"« direct ».",
		MeldingSoort.CexfHuizenSysteemOpgelegd => (m.Detail == "1" ? "Système de maisons ajouté à 1 thème, par défaut « " + m.Onderwerp + " ». Alrevex ne l’enregistre pas par thème, c’est chez nous un réglage global." : ("Système de maisons ajouté à " + m.Detail + " thèmes, par défaut « " + m.Onderwerp + " ». Alrevex ne l’enregistre pas par thème, c’est chez nous un réglage global.")),
		MeldingSoort.CexfHuizenSysteemAfwijking => $"« {m.Onderwerp} » a reçu le système de maisons « {m.Detail} », différent de celui par défaut " +
			"de cette exportation.",
		MeldingSoort.AfwijkingGenormaliseerd => $"« {m.Onderwerp} » avait un décalage précis à la seconde (« {m.Detail} ») ; " +
			"Alrevex enregistre des minutes entières et l’a normalisé en UTC pur. Le moment lui-même reste exact.",
		MeldingSoort.CexfHuizenSysteemGenegeerd => (m.Detail == "1" ? "1 thème portait un système de maisons qu’Alrevex ne peut pas enregistrer par thème ; il a été dessiné avec votre réglage global de système de maisons." : m.Detail + " thèmes portaient un système de maisons qu’Alrevex ne peut pas enregistrer par thème ; ils ont été dessinés avec votre réglage global de système de maisons."),
		MeldingSoort.CexfTijdOnbekendGenegeerd => "« " + m.Onderwerp + " » : « time.unknown » n’a pas pu être conservé pour ce thème dérivé.",
		MeldingSoort.CexfZodiacOnbekend => $"« {m.Onderwerp} » : valeur inconnue (« {m.Detail} ») ; la valeur par défaut a été " +
			"utilisée.",
		MeldingSoort.CexfNotitieFormaatOnbekend => $"La note « {m.Onderwerp} » a un format de texte inconnu (« {m.Detail} ») ; le texte " +
			"a été repris tel quel, aucune balise de mise en forme n’a été touchée.",
		MeldingSoort.CexfAlrevexEigenVeldGebruikt => (m.Detail == "1" ? "Le champ propre à Alrevex « " + m.Onderwerp + " » a été utilisé sur 1 thème ; un autre programme ne le reconnaîtra probablement pas." : ("Le champ propre à Alrevex « " + m.Onderwerp + " » a été utilisé sur " + m.Detail + " thèmes ; " + "un autre programme ne le reconnaîtra probablement pas.")),
		MeldingSoort.CexfNotitieLeegOvergeslagen => "« " + m.Onderwerp + " » : une note n’avait ni titre ni texte ; elle a été ignorée.",
		MeldingSoort.ExportOuderKoppelingOntbreekt => "« " + m.Onderwerp + " » n’a plus de lien parent complet — par exemple parce qu’une personne liée a été supprimée dans Alrevex — et est donc exporté sans ce lien (ou avec seulement la moitié). Le thème lui-même reste valable, avec son propre moment de naissance et ses coordonnées.",
		MeldingSoort.MapNietOntgrendeldOvergeslagen => "« " + m.Onderwerp + " » a été ignoré : ce dossier n’est pas déverrouillé pour cette exportation.",
		MeldingSoort.OuderInOntoegankelijkeMapOvergeslagen => "« " + m.Onderwerp + " » a été ignoré : un parent se trouve dans un dossier qui n’est pas déverrouillé pour cette exportation."
	};

	/// <summary>
	/// Short French label per message kind, for lists where the full MeldingRegel sentence is too
	/// long; a kind without an arm throws here too.
	/// </summary>
	public string MeldingSoortNaam(MeldingSoort soort) => soort switch {
		MeldingSoort.SpookrecordOvergeslagen => "entrée vide ignorée",
		MeldingSoort.AstroscoopRijOvergeslagen => "ligne ignorée",
		MeldingSoort.AstroscoopAyanamsaOnbekend => "ayanamsa supposé",
		MeldingSoort.OngeldigeCoordinaat => "coordonnées inutilisables",
		MeldingSoort.NegatieveCoordinaat => "position sud ou ouest",
		MeldingSoort.OnleesbaarMoment => "moment de naissance illisible",
		MeldingSoort.WarePlaatselijkeTijd => "temps vrai local",
		MeldingSoort.WarePlaatselijkeTijdUitLengtegraad => "temps vrai local d'après la longitude",
		MeldingSoort.OffsetOnleesbaar => "décalage horaire illisible",
		MeldingSoort.SubmapZonderMap => "sous-dossier sans dossier",
		MeldingSoort.DubbeleMapId => "identifiant de dossier en double",
		MeldingSoort.OnbekendeMap => "dossier inconnu",
		MeldingSoort.ExportMappenVervallen => "dossiers non repris",
		MeldingSoort.ExportAfgeleideVervallen => "thèmes dérivés non repris",
		MeldingSoort.ExportTekenNietInTekenset => "caractère hors du jeu de caractères",
		MeldingSoort.ExportTekenVervangen => "tabulation ou saut de ligne remplacé",
		MeldingSoort.CexfParameterOntbreekt => "paramètre déterminant absent",
		MeldingSoort.CexfVeldLeeg => "champ obligatoire vide",
		MeldingSoort.CexfNotitieLeeg => "note vide",
		MeldingSoort.CexfOudersAantalOnjuist => "nombre incorrect de thèmes liés",
		MeldingSoort.CexfLeeftijdTeGrof => "âge arrondi trop grossièrement",
		MeldingSoort.CexfLeeftijdOngeldig => "âge non valide",
		MeldingSoort.CexfOudersNietVanToepassing => "liens sur un type sans liens",
		MeldingSoort.CexfPuntOnbekend => "point inconnu",
		MeldingSoort.CexfRekenparameterNietVastgelegd => "paramètre de calcul non enregistré",
		MeldingSoort.CexfHuizenSysteemOnbekend => "système de maisons inconnu",
		MeldingSoort.CexfWortelSleutelOnbekend => "clé inconnue dans le fichier",
		MeldingSoort.CexfSleutelsNietBewaard => "clés inconnues non enregistrées",
		MeldingSoort.CexfRecordOnleesbaar => "enregistrement illisible",
		MeldingSoort.CexfSubjectIdDubbel => "identifiant de sujet en double",
		MeldingSoort.CexfSequenceDubbel => "sequence en double",
		MeldingSoort.CexfWaardeOngeldig => "valeur non valide",
		MeldingSoort.CexfGeslachtGenegeerd => "sexe non enregistré",
		MeldingSoort.CexfGeslachtOpNietPersoon => "sexe sur une non-personne",
		MeldingSoort.CexfBronNietBewaard => "source non enregistrée",
		MeldingSoort.CexfJaarBuitenBereik => "année hors limites",
		MeldingSoort.CexfVolgnummerBuitenBereik => "sequence hors limites",
		MeldingSoort.CexfMapOuderHersteld => "dossier parent corrigé",
		MeldingSoort.CexfVerwijzingOngeldig => "renvoi non valide",
		MeldingSoort.CexfEigenRekenwijzeGebruikt => "réglage propre utilisé",
		MeldingSoort.CexfKaartAlsTransit => "thème importé comme transit",
		MeldingSoort.ExportCompositeHuizenOnleesbaar => "maisons du composite non lues",
		MeldingSoort.CexfZodiacSysteemOnbekend => "système zodiacal inconnu (calculé en tropical)",
		MeldingSoort.CexfAyanamsaOnbekend => "ayanamsa inconnu (calculé avec Lahiri)",
		MeldingSoort.CexfKnoopVariantOnbekend => "variante de nœud ou de Lune noire inconnue",
		MeldingSoort.CexfInformatiefLidGenegeerd => "donnée non valide ignorée",
		MeldingSoort.CexfKnoopVariantGenegeerd => "variante de nœud ou de Lune noire non enregistrée par thème",
		MeldingSoort.ExportZonneboogHuizenOnleesbaar => "réglage des maisons de l’arc solaire non lu",
		MeldingSoort.ExportGedirigeerdMcOnleesbaar => "réglage du MC dirigé non lu",
		MeldingSoort.ExportKnoopInstellingOnleesbaar => "réglage des nœuds non lu",
		MeldingSoort.CexfSurrogaatVervangen => "substitut isolé remplacé",
		MeldingSoort.AafSubrecordOvergeslagen => "thème dérivé ignoré",
		MeldingSoort.CexfLosseUurhoekAfgeleideOvergeslagen => "thèmes dérivés d’un thème horaire isolé ignorés",
		MeldingSoort.CexfTijdStandaardOnbekend => "standard horaire inconnu",
		MeldingSoort.GemiddeldePlaatselijkeTijd => "temps moyen local",
		MeldingSoort.CexfLmtAfwijkendVanPlaats => "temps moyen local différent",
		MeldingSoort.CexfDstNietBewaard => "part d’heure d’été non enregistrée",
		MeldingSoort.CexfTijdStandaardNietBewaard => "standard horaire non enregistré",
		MeldingSoort.UurhoekZonderVragensteller => "thème horaire sans consultant",
		MeldingSoort.UurhoekOvergeslagen => "thème horaire ignoré",
		MeldingSoort.VragenstellerNietBeschikbaar => "consultant non disponible",
		MeldingSoort.FictieveVragenstellerAangemaakt => "consultant aux données de naissance fictives",
		MeldingSoort.FictieveVragenstellerNietGeexporteerd => "consultant fictif omis",
		MeldingSoort.UurhoekAlAanwezigOvergeslagen => "thème horaire déjà présent",
		MeldingSoort.CexfLidOnbekend => "champ inconnu non conservé",
		MeldingSoort.CexfPrecisieAfgerond => "valeur arrondie",
		MeldingSoort.TijdOnbekendMomentVervangen => "heure remplacée par 12:00",
		MeldingSoort.ExportQuickchartBeperkt => "Quick*Chart ne garde que le nom, le moment et le lieu",
		MeldingSoort.ExportQuickchartTekensVervangen => "caractère remplacé par un point d’interrogation",
		MeldingSoort.ExportQuickchartAfgekapt => "donnée tronquée",
		MeldingSoort.ExportQuickchartTijdBijgesteld => "heure ajustée de quelques secondes",
		MeldingSoort.ExportQuickchartTijdOnbekend => "heure de naissance inconnue écrite comme connue",
		MeldingSoort.ExportJaarBuitenBereik => "année hors limites",
		MeldingSoort.ExportKaartZonderPlaats => "thème sans lieu",
		MeldingSoort.VragenstellerInMeerdereMappen => "consultant dans plusieurs dossiers",
		MeldingSoort.MapWasBeveiligd => "dossier avec un code PIN",
		MeldingSoort.PincodeGezetOpBestaandeMap => "code PIN défini sur un dossier existant",
		MeldingSoort.PincodeNietOvergenomenAlBeveiligd => "code PIN non appliqué (dossier déjà protégé)",
		MeldingSoort.PersoonAlAanwezigOvergeslagen => "personne déjà présente",
		MeldingSoort.OuderVerwijzingOnvindbaarBijSchrijven => "lien parent non établi",
		MeldingSoort.OntdubbelingBeperktTotOnbeveiligdeMappen => "dédoublonnage limité aux dossiers non protégés",
		MeldingSoort.NieuweMapLeegOvergeslagen => "dossier vide non créé",
		MeldingSoort.MapPlatgeslagen => "niveau de dossier aplati",
		MeldingSoort.BestaandeMapHergebruikt => "dossier existant réutilisé",
		MeldingSoort.BestaandeMapOntoegankelijk => "dossier existant inaccessible",
		MeldingSoort.MapKetenTeLang => "chaîne de dossiers trop longue",
		MeldingSoort.PersoonZonderGeboortegegevens => "personne sans données de naissance",
		MeldingSoort.TijdOnbekend => "heure de naissance inconnue",
		MeldingSoort.TijdzoneNietGevonden => "fuseau horaire introuvable",
		MeldingSoort.TijdzoneWijktAf => "fuseau horaire divergent",
		MeldingSoort.MogelijkDubbelePersoon => "personne peut-être en double",
		MeldingSoort.VerweesdeHoroscoop => "thème sans personne",
		MeldingSoort.AfgeleideVerlorenBijOntbrekendeRadix => "thèmes dérivés perdus",
		MeldingSoort.OuderKaartOnvindbaar => "thème parent introuvable",
		MeldingSoort.HoroscoopOvergeslagen => "thème ignoré",
		MeldingSoort.MomentZelfBerekend => "moment calculé ici",
		MeldingSoort.CexfVersieNieuwer => "version CEXF plus récente",
		MeldingSoort.CexfSubjectOvergeslagen => "sujet ignoré",
		MeldingSoort.CexfSubjectSoortGenegeerd => "type de sujet ignoré",
		MeldingSoort.CexfKaartsoortOvergeslagen => "type de thème ignoré",
		MeldingSoort.CexfModifierExtensieOnbekend => "extension modifiant le sens inconnue",
		MeldingSoort.CexfTijdInconsistent => "heure contradictoire",
		MeldingSoort.CexfRolOnbekend => "rôle inconnu",
		MeldingSoort.CexfRichtingOngeldig => "sens non valide",
		MeldingSoort.CexfHuizenSysteemOpgelegd => "système de maisons ajouté",
		MeldingSoort.CexfHuizenSysteemAfwijking => "système de maisons différent",
		MeldingSoort.AfwijkingGenormaliseerd => "décalage normalisé en UTC",
		MeldingSoort.CexfTijdOnbekendGenegeerd => "indicateur d’heure inconnue ignoré",
		MeldingSoort.CexfZodiacOnbekend => "valeur de zodiaque inconnue",
		MeldingSoort.CexfHuizenSysteemGenegeerd => "système de maisons ignoré",
		MeldingSoort.CexfAlrevexEigenVeldGebruikt => "champ propre à Alrevex utilisé",
		MeldingSoort.CexfNotitieLeegOvergeslagen => "note vide ignorée",
		MeldingSoort.ExportOuderKoppelingOntbreekt => "lien parent manquant",
		MeldingSoort.CexfNotitieFormaatOnbekend => "format de note inconnu",
		MeldingSoort.MapNietOntgrendeldOvergeslagen => "dossier non déverrouillé",
		MeldingSoort.OuderInOntoegankelijkeMapOvergeslagen => "parent dans un dossier inaccessible"
	};

	/// <summary>
	/// Shown while the report is saved; RapportOpslaanMislukt appends the reason after the colon.
	/// </summary>
	public string BezigRapportOpslaan => "Enregistrement du rapport…";
	public string RapportOpslaanMislukt(string reden) => "Le rapport n’a pas pu être enregistré : " + reden;

	/// <summary>
	/// Set once per instance; CultureInfo.GetCultureInfo returns a cached read-only fr-FR culture.
	/// It drives the "N0" grouping, the names in RapportTitel, Grootte and AantalTekst.Formatteer.
	/// </summary>
	public CultureInfo Cultuur { get; } = CultureInfo.GetCultureInfo("fr-FR");
}
