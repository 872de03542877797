/*
 * Supplies every Dutch text the import wizard shows, as the `nl` implementation of
 * `IImportTeksten`. Fixed labels are expression-bodied properties; the methods build sentences
 * from counts, paths and enum values. Numbers go through the `nl-NL` culture in `Cultuur`, and the
 * singular or plural choice goes through the two private `Meervoud` helpers. `MeldingRegel` turns
 * a `Melding` into a full sentence from its `Soort`, `Onderwerp`, `Detail`, `Aanvulling` and
 * `BronPersoonId`, while `MeldingSoortNaam` gives a short label for each kind. Each enum switch
 * here throws `SwitchExpressionException` for a value without its own arm, so a new enum member
 * needs an arm in every switch over that enum, or it fails at run time.
 */
using System;
using System.Globalization;
using Alrevex.Import.Doel;
using Alrevex.Import.Meldingen;
using Alrevex.Import.Plan;
using Alrevex.Import.Tekst;

namespace Alrevex.Import.Teksten;

/// <summary>Nederlandse teksten van de importassistent.</summary>
public sealed class TekstenNl : IImportTeksten
{
    /// <summary>De cultuur voor getallen, decimale komma's en datums; <c>nl-NL</c>.</summary>
    public CultureInfo Cultuur { get; } = CultureInfo.GetCultureInfo("nl-NL");

    /// <summary>De taalcode: <c>nl</c>.</summary>
    public string TaalCode => "nl";

    /// <summary>De taalnaam: <c>Nederlands</c>.</summary>
    public string TaalNaam => "Nederlands";

    /// <summary>
    /// Picks the singular only when the count is exactly 1; zero and negative counts take the
    /// plural, which matches Dutch usage. For example, `BronGevonden(1, 0, 2)` yields "1 persoon, 0
    /// mappen en 2 afgeleide horoscopen gevonden". The count itself is not written here; callers
    /// put it in front of the word.
    /// </summary>
    private static string Meervoud(int aantal, string enkelvoud, string meervoud)
        => aantal == 1 ? enkelvoud : meervoud;

    /// <summary>
    /// De naam van een tabel zoals een gebruiker hem in Astroscoop kent. De namen uit de bron —
    /// <c>Persgrp</c>, <c>Person</c>, <c>PersnHor</c> — zeggen niets.
    /// </summary>
    private static string AstroscoopTabelNaam(string tabel) => tabel switch
    {
        "Persgrp" => "mappen",
        "Person" => "personen",
        "PersnHor" => "horoscopen",
        _ => tabel ?? "?"
    };

    /// <summary>
    /// Overload for counts that arrive as text, mostly in `Melding.Detail`. It uses an exact string
    /// comparison with "1", so "01", " 1" or null all take the plural. Example: for
    /// `ExportQuickchartAfgekapt`, a `Detail` of "1" gives "1 veld … was … is afgekapt", and "3"
    /// gives "3 velden … waren … zijn afgekapt".
    /// </summary>
    private static string Meervoud(string aantal, string enkelvoud, string meervoud)
        => aantal == "1" ? enkelvoud : meervoud;

    // --- Venster en stappen ---

    /// <inheritdoc />
    public string VensterTitel => "Alrevex: gegevens importeren";

    // --- Gedeeld ---

    /// <inheritdoc />
    public string TzdbOntbreekt => "De tijdzonedatabase (resources/tzdb.nzd) ontbreekt naast dit programma of is niet te lezen. Het programma gebruikt " +
                                  "nu de ingebouwde tijdzonegegevens, waarin de geschiedenis van oudere tijdzones (vóór 1970) minder volledig is, " +
                                  "zodat oude geboortetijden anders kunnen uitkomen. Installeer het programma opnieuw met het bestand van de " +
                                  "downloadpagina.";

    /// <inheritdoc />
    public string RapportTzdbIngebouwd => "Let op: de tijdzonedatabase (resources/tzdb.nzd) ontbrak of was niet te lezen. Deze import gebruikte de " +
                                          "ingebouwde tijdzonegegevens, waarin de geschiedenis van oudere tijdzones (vóór 1970) minder volledig is.";

    /// <inheritdoc />
    public string KopScheiding => ": ";

    /// <summary>
    /// Shared header for every step of the wizard. The step number and total are inserted as the
    /// caller passes them, with no culture formatting and no check that the number is within the
    /// total. For example, `StapBron(2, 5)` gives "Stap 2 van 5: kies het bestand".
    /// </summary>
    private static string Stap(int nummer, int totaal, string titel) => $"Stap {nummer} van {totaal}: {titel}";

    /// <inheritdoc />
    public string StapProgramma(int nummer, int totaal) => Stap(nummer, totaal, "waar kom je vandaan?");

    /// <inheritdoc />
    public string ProgrammaUitleg => "Kies het programma waar je gegevens nu in staan. Dan weet je meteen welk bestand je moet zoeken, en kijken we " +
                              "alleen naar de formaten die daarbij horen.";

    /// <inheritdoc />
    public string ProgrammaNaam(string sleutel) => sleutel switch
    {
        "astroscoop" => "Astroscoop",
        "via-quickchart" => "Een programma dat Quick*Chart exporteert",
        "via-cexf" => "Een programma dat CEXF (Alrevex EXchange Format) exporteert",
        "via-aaf" => "Een programma dat AAF (Astrologisches Austauschformat) exporteert",
        _ => "Ik weet het niet"
    };

    /// <inheritdoc />
    public string ProgrammaToelichting(string sleutel) => sleutel switch
    {
        "astroscoop" => "Astroscoop van Pieter Jansen, uitgegeven door Uitgeverij Zonnewijzer. We zoeken Data.mdb zelf op; die staat bij je persoonlijke " +
                        "gegevens, niet in de installatiemap. Mappen, personen en afgeleide horoscopen komen allemaal mee.",
        "via-quickchart" => "Solar Fire, Astrolog en Planetdance kunnen naar Quick*Chart schrijven. Zoek in je programma naar Exporteren of " +
                            "Quick*Chart; je krijgt een bestand met de extensie .qck. Mappen en afgeleide horoscopen kent Quick*Chart niet.",
        "via-cexf" => "Zo wissel je gegevens uit tussen twee Alrevex-installaties, en met elk ander programma dat het CEXF-formaat exporteert. Vraag " +
                      "om een export en kies hier het bestand dat je krijgt. Het formaat kan naast personen ook mappen en afgeleide horoscopen dragen, " +
                      "maar dat is optioneel: wat er precies in zit hangt af van wat het exporterende programma heeft ingevuld. Alrevex vult ze allemaal.",
        "via-aaf" => "AAF wordt onder meer ondersteund door Astrolog, SolaNova en AstroWorx; Astro.com kan het alleen exporteren. Zoek in je programma " +
                     "naar Exporteren, Uitwisselen of AAF. Je krijgt dan één tekstbestand met personen en geboortegegevens. Mappen en afgeleide " +
                     "horoscopen kent AAF niet.",
        _ => "Kies dan gewoon je bestand; we proberen het formaat aan de inhoud te herkennen. Is het geen van de bekende formaten maar wel platte tekst " +
             "of CSV, dan kun je zelf aangeven wat elke kolom betekent. Lukt zelfs dat niet, kijk dan of je programma naar Quick*Chart, CEXF of AAF kan " +
             "exporteren."
    };

    /// <inheritdoc />
    public string BestandUitleg(string sleutel) => sleutel switch
    {
        "astroscoop" => "Data.mdb staat onder %APPDATA% in een map met de naam van je Astroscoop-versie, bijvoorbeeld ‘Astroscoop voor Windows 7’. " +
                        "Níét in de installatiemap. Er wordt alleen uitgelezen. Het bestand blijft ongewijzigd.",
        "via-quickchart" => "Kies het .qck-bestand dat je geëxporteerd hebt. Er wordt alleen uitgelezen. Gebruik je Planetdance, dan zit deze export " +
                            "goed verstopt: Open → rechtermuisknop op een naam → Applicatie → Import Export → QuickChart. Open daar het menu " +
                            "Exporteer en kies eerst Export Source (je Planetdance-databank), dan Export Destination (waar je opslaat, met .qck " +
                            "achter de bestandsnaam), en klik daarna op Execute. De items in dat menu staan in het Engels, ook als Planetdance " +
                            "verder Nederlands is (nagelopen in 2026).",
        "via-cexf" => "Kies het .cexf-bestand dat je gekregen hebt. Er wordt alleen uitgelezen.",
        "via-aaf" => "Kies het AAF-bestand dat je geëxporteerd hebt. Er wordt alleen uitgelezen. Kom je van Astro.com, dan staat de AAF-tekst op je " +
                     "profielpagina onder ‘Stored Astro Data’; plak die eerst in een tekstbestand en bewaar het als .aaf.",
        _ => "Kies het bestand waaruit je wilt importeren; we proberen het formaat aan de inhoud te herkennen. Is het platte tekst of CSV, dan kun je op " +
             "het volgende scherm zelf aangeven wat elke kolom betekent. Er wordt alleen uitgelezen."
    };

    /// <inheritdoc />
    public string StapBron(int nummer, int totaal) => Stap(nummer, totaal, "kies het bestand");

    /// <inheritdoc />
    public string StapToewijzing(int nummer, int totaal) => Stap(nummer, totaal, "wijs de kolommen toe");

    /// <inheritdoc />
    public string StapAnalyse(int nummer, int totaal) => Stap(nummer, totaal, "controleer wat er geïmporteerd wordt");

    /// <inheritdoc />
    public string StapPincodes(int nummer, int totaal) => Stap(nummer, totaal, "mappen met een pincode");

    /// <inheritdoc />
    public string StapVragensteller(int nummer, int totaal) => Stap(nummer, totaal, "wie stelde de vraag");

    /// <inheritdoc />
    public string StapDoel(int nummer, int totaal) => Stap(nummer, totaal, "kies de doeldatabase");

    /// <inheritdoc />
    public string PincodesUitleg => "Op deze mappen zat een pincode. Die is niet meegekomen, en dat is met opzet: een code van vier cijfers valt " +
                                    "terug te rekenen uit elke versleutelde vorm die je meestuurt, dus zou meesturen erop neerkomen dat de code " +
                                    "zelf in het bestand staat. Geef hier een nieuwe code op, of laat het veld leeg als de map open mag staan. " +
                                    "Je kunt het later in Alrevex altijd nog aanpassen.";

    /// <inheritdoc />
    public string PincodeMapKop => "Map";

    /// <inheritdoc />
    public string PincodeNieuweKop => "Nieuwe pincode";

    /// <inheritdoc />
    public string PincodeWatermerk => "4 cijfers, of leeg laten";

    /// <inheritdoc />
    public string PincodeOnvolledig => "Een pincode bestaat uit 4 cijfers.";

    /// <inheritdoc />
    public string VragenstellerUitleg => "Deze uurhoeken hebben geen vragensteller in het bestand. In Alrevex hangt een uurhoek aan een persoon, " +
                                         "want die persoon is de vragensteller. Kies per uurhoek wie de vraag stelde: een bestaande persoon, een " +
                                         "nieuwe persoon of sla de uurhoek over. Een nieuwe persoon krijgt geen echte geboortegegevens maar een " +
                                         "fictieve radix (1 januari 1800, 12:00 uur, Amsterdam), zodat Alrevex de uurhoek kan bewaren. Er wordt " +
                                         "nooit stilzwijgend een persoon gekozen.";

    /// <inheritdoc />
    public string VragenstellerBestaande => "Bestaande persoon";

    /// <inheritdoc />
    public string VragenstellerNieuwe => "Nieuwe persoon";

    /// <inheritdoc />
    public string VragenstellerOverslaan => "Overslaan (niet importeren)";

    /// <inheritdoc />
    public string VragenstellerKiesWatermerk => "Kies een persoon";

    /// <inheritdoc />
    public string VragenstellerNaamWatermerk => "Naam van de vragensteller";

    /// <inheritdoc />
    public string VragenstellerVoorAlleVolgende => "Voor alle volgende uurhoeken dezelfde vragensteller";

    /// <inheritdoc />
    public string VragenstellerUitDezeImport => "uit deze import";

    /// <inheritdoc />
    public string VragenstellerZoekLabel => "Zoek een persoon op naam";

    /// <inheritdoc />
    public string VragenstellerZoekMeer(int aantal) => string.Format(Cultuur,
        "Alleen de eerste {0} personen staan in de lijst. Typ meer van de naam om te verfijnen.", aantal.ToString("N0", Cultuur));

    /// <inheritdoc />
    public string VragenstellerZoekGeenResultaat => "Er is geen persoon met deze naam.";

    /// <inheritdoc />
    public string VragenstellerAllesVoorgesteld => "Neem voor alle uurhoeken zonder keuze het voorstel over";

    /// <inheritdoc />
    public string VragenstellerVeelUurhoeken(long aantal) => string.Format(Cultuur,
        "Dit bestand heeft {0} losse uurhoeken. Bij zoveel is er geen voorstel per uurhoek ingevuld: kies per uurhoek, of neem het " +
        "voorstel (dezelfde naam als een bestaande persoon, anders een nieuwe persoon met die naam) voor alle uurhoeken zonder keuze over.",
        aantal.ToString("N0", Cultuur));

    /// <inheritdoc />
    public string VragenstellerNogTeKiezen(long aantal) => string.Format(Cultuur,
        aantal == 1 ? "{0} uurhoek heeft nog geen keuze." : "{0} uurhoeken hebben nog geen keuze.", aantal.ToString("N0", Cultuur));

    /// <inheritdoc />
    public string VragenstellerOnvolledig => "Kies een persoon of vul een naam in.";

    /// <inheritdoc />
    public string FictieveVragenstellerNotitieTitel => "Fictieve geboortegegevens";

    /// <inheritdoc />
    public string FictieveVragenstellerNotitie =>
        "Fictieve geboortegegevens: deze persoon is alleen vastgelegd als vragensteller van een uurhoek.";

    /// <inheritdoc />
    public string StapUitvoeren(int nummer, int totaal) => Stap(nummer, totaal, "importeren");

    /// <inheritdoc />
    public string Vorige => "Vorige";

    /// <inheritdoc />
    public string Volgende => "Volgende";

    /// <inheritdoc />
    public string Importeren => "Importeren";

    /// <inheritdoc />
    public string Sluiten => "Sluiten";

    /// <inheritdoc />
    public string Bladeren => "Bladeren…";

    /// <inheritdoc />
    public string CexfInformatieLink => "Over het CEXF-formaat";

    /// <inheritdoc />
    public string CexfInformatieOpenenMislukt(string url) => "De link kon niet geopend worden. Open " + url + " zelf in je browser.";

    /// <inheritdoc />
    public string BronUitleg => "Kies het bestand waaruit je wilt importeren. Ondersteund: Astroscoop (Data.mdb), Quick*Chart (.qck), CEXF (.cexf) en AAF (.aaf). " +
                           "Er wordt alleen uitgelezen. Het bestand blijft ongewijzigd.";

    /// <inheritdoc />
    public string BronWatermerk => "Pad naar het bronbestand";

    /// <inheritdoc />
    public string BronNogGeenBestand => "Nog geen bestand gekozen.";

    /// <inheritdoc />
    public string BronAutomatischGevondenGekozen(string programmaNaam, string pad)
        => $"Dit bestand is automatisch gevonden op de gebruikelijke plek van {programmaNaam}: {pad}. Klopt het niet? Kies dan zelf een ander " +
           $"bestand.";

    /// <inheritdoc />
    public string BronAutomatischGevondenOnbekend(string programmaNaam, string pad)
        => $"Er stond een {programmaNaam}-bestand op de gebruikelijke plek, dus dat is alvast " +
           $"ingevuld: {pad}. Is dit niet wat je zoekt, bijvoorbeeld een oude installatie die je " +
           $"vergeten was? Kies dan zelf een ander bestand.";

    /// <inheritdoc />
    public string BronNietHerkend => "Dit bestand wordt niet herkend als een van de ondersteunde formaten, en lijkt ook geen leesbare tekst te zijn.";

    /// <inheritdoc />
    public string BronRecordTeGroot(long lengteMiB, long grensMiB)
        => $"Dit bestand wordt niet gelezen: één persoon of map is te groot ({lengteMiB} MiB; de grens is {grensMiB} MiB per persoon of map). Er is niets " +
           $"geïmporteerd.";

    /// <inheritdoc />
    public string BronRegelTeGroot(long grensMiB)
        => $"Dit bestand wordt niet gelezen: één regel is te lang (de grens is {grensMiB} MiB tekst per regel). Er is niets geïmporteerd.";

    /// <inheritdoc />
    public string BronBestandNietLeesbaar(string reden) => "Kon het bestand niet lezen: " + reden;

    /// <inheritdoc />
    public string BronBestandGeheugenTekort => "Dit bestand past niet in het beschikbare geheugen.";

    /// <inheritdoc />
    public string BronWerkbestandNietTeMaken(string reden) => "Het tijdelijke werkbestand kon niet worden gemaakt of beschreven (" + reden + "). Controleer of er ruimte op de schijf is en of de " +
           "map voor tijdelijke bestanden beschreven mag worden. Er is niets ingelezen.";

    /// <inheritdoc />
    public string BronBestandGewijzigd => "Het bestand is veranderd terwijl het gelezen werd. Er is niets ingelezen. Wacht tot het programma dat het bijwerkt klaar is " +
           "en kies het bestand opnieuw.";

    /// <inheritdoc />
    public string BronBestandOnverwachteFout(string reden) => "Het lezen is onverwacht mislukt (" + reden + "). Er is niets geïmporteerd. Probeer het opnieuw of kies een ander bestand.";

    /// <inheritdoc />
    public string PlanOnverwachteFout(string reden) => "Het plan voor de import kon niet worden gemaakt (" + reden + "). Er is niets geïmporteerd. Ga terug naar de bronstap en probeer het opnieuw.";

    /// <inheritdoc />
    public string BronTekstHerkend => "Dit bestand is geen van de bekende vaste formaten, maar ziet eruit als platte tekst of CSV. Op het volgende scherm " +
                                "geef je aan wat elke kolom betekent.";

    /// <inheritdoc />
    public string BronGevonden(int personen, int mappen, int horoscopen)
        => $"{personen} {Meervoud(personen, "persoon", "personen")}, {mappen} {Meervoud(mappen, "map", "mappen")} en {horoscopen} afgeleide " +
           $"{Meervoud(horoscopen, "horoscoop", "horoscopen")} gevonden";

    /// <inheritdoc />
    public string BronWaarvanVerweesd(int aantal) => $" (waarvan {aantal} verweesd)";

    /// <inheritdoc />
    public string ToewijzingUitleg => "Dit bestand kon niet aan een vast formaat herkend worden, maar ziet eruit als platte tekst. Hieronder staan de " +
                                "eerste regels; vertel per kolom wat erin staat, dan lezen we de rest zelf.";

    /// <inheritdoc />
    public string ToewijzingVoorbeeldKop => "Zo ziet je bestand eruit";

    /// <inheritdoc />
    public string ToewijzingTekensetKop => "Tekenset";

    /// <inheritdoc />
    public string ToewijzingTekensetAanname(string tekenset) => "We gokken op " + tekenset + "; er is geen zekerheid. Klopt een accent of umlaut hieronder niet, kies dan " +
                                 "de andere optie.";

    /// <inheritdoc />
    public string ToewijzingTekensetZeker(string tekenset) => "Herkend als " + tekenset + ".";

    /// <inheritdoc />
    public string ToewijzingTekensetHandmatig(string herkend, string gekozen) => $"We herkenden {herkend}, maar deze keuze staat nu handmatig op {gekozen}.";

    /// <inheritdoc />
    public string ToewijzingTekensetUtf8 => "UTF-8";

    /// <inheritdoc />
    public string ToewijzingTekensetWindows1252 => "Windows-1252 (ANSI)";

    /// <inheritdoc />
    public string ToewijzingScheidingstekenKop => "Scheidingsteken";

    /// <inheritdoc />
    public string ToewijzingKomma => "Komma (,)";

    /// <inheritdoc />
    public string ToewijzingPuntkomma => "Puntkomma (;)";

    /// <inheritdoc />
    public string ToewijzingTab => "Tab";

    /// <inheritdoc />
    public string ToewijzingVasteBreedte => "Vaste breedte";

    /// <inheritdoc />
    public string ToewijzingVasteBreedteWatermerk => "Kolombreedtes, bijvoorbeeld 20,10,8,8";

    /// <inheritdoc />
    public string ToewijzingVasteBreedteUitleg => "Geef de breedte van elke kolom in tekens op, gescheiden door een komma, in dezelfde volgorde als in het bestand.";

    /// <inheritdoc />
    public string ToewijzingScheidingstekenOnzeker
        => "Niet elke regel geeft hetzelfde aantal kolommen met dit scheidingsteken; controleer de voorbeeldregels hieronder.";

    /// <inheritdoc />
    public string ToewijzingKopregelLabel => "De eerste regel is een kopregel (kolomnamen, geen gegevens)";

    /// <inheritdoc />
    public string ToewijzingKopregelToelichting => "Dit is een gok op basis van de eerste regel; pas hem aan als hij niet klopt.";

    /// <inheritdoc />
    public string ToewijzingKolomZonderKop(int nummer) => $"Kolom {nummer}";

    /// <inheritdoc />
    public string ToewijzingOmkerenTekenLabel => "Teken omdraaien (west-positief in plaats van Alrevexs oost-positieve conventie)";

    /// <inheritdoc />
    public string ToewijzingDatumVolgordeKop => "Datumvolgorde";

    /// <inheritdoc />
    public string ToewijzingDatumEenOvergebleven => "Er blijft op basis van je steekproef al maar één volgorde over, maar dat is geen garantie voor de rest " +
                                       "van het bestand; bevestig de juiste.";

    /// <inheritdoc />
    public string ToewijzingDatumNietTeBepalen => "We kunnen de volgorde niet afleiden uit je bestand; kies zelf welke hieronder klopt.";

    /// <inheritdoc />
    public string ToewijzingDatumVolgordeNaam(TekstDatumVolgorde volgorde) => volgorde switch
    {
        TekstDatumVolgorde.DagMaandJaar => "Dag-maand-jaar (Europees)",
        TekstDatumVolgorde.MaandDagJaar => "Maand-dag-jaar (Amerikaans)",
        TekstDatumVolgorde.JaarMaandDag => "Jaar-maand-dag (ISO)",
        _ => throw new System.Runtime.CompilerServices.SwitchExpressionException(volgorde)
    };

    /// <inheritdoc />
    public string ToewijzingDatumOnleesbaar => "niet leesbaar";

    /// <inheritdoc />
    public string ToewijzingAantalPersonen(int aantal) => $"Met deze toewijzing {Meervoud(aantal, "wordt", "worden")} {aantal} " +
                                   $"{Meervoud(aantal, "persoon", "personen")} gelezen.";

    /// <inheritdoc />
    public string ToewijzingGeenPersonen => "Met deze toewijzing kan nog geen enkele persoon gelezen worden. Controleer de kolomtoewijzing hierboven.";

    /// <inheritdoc />
    public string ToewijzingMeldingenKop => "Meldingen";

    /// <inheritdoc />
    public string TekstVeldSoortNaam(TekstVeldSoort soort) => soort switch
    {
        TekstVeldSoort.Negeren => "Negeren",
        TekstVeldSoort.Naam => "Naam (volledig)",
        TekstVeldSoort.Voornaam => "Voornaam",
        TekstVeldSoort.Tussenvoegsels => "Tussenvoegsels",
        TekstVeldSoort.Achternaam => "Achternaam",
        TekstVeldSoort.Datum => "Geboortedatum",
        TekstVeldSoort.Tijd => "Geboortetijd",
        TekstVeldSoort.Tijdzone => "Tijdzone-afwijking",
        TekstVeldSoort.Plaats => "Geboorteplaats",
        TekstVeldSoort.Land => "Land",
        TekstVeldSoort.Map => "Map",
        TekstVeldSoort.Submap => "Submap",
        TekstVeldSoort.Breedtegraad => "Breedtegraad",
        TekstVeldSoort.Lengtegraad => "Lengtegraad",
        TekstVeldSoort.Notities => "Notities",
        _ => throw new System.Runtime.CompilerServices.SwitchExpressionException(soort)
    };

    /// <inheritdoc />
    public string Mappenstructuur => "Mappenstructuur";

    /// <inheritdoc />
    public string DoelMapKop => "Map voor de geïmporteerde personen";

    /// <inheritdoc />
    public string GeenMappenUitleg => "Dit bronformaat kent geen mappen. Alle personen komen in één map terecht; in Alrevex kun je ze daarna verplaatsen.";

    /// <inheritdoc />
    public string BoomOvernemen => "Boom overnemen zoals in Astroscoop";

    /// <inheritdoc />
    public string OnderEenNieuweMap => "Alles onder één nieuwe map";

    /// <inheritdoc />
    public string DiepteUitleg => "Alrevex ondersteunt mappen met één niveau submappen. Een omhullende map wordt daarom zelf de hoofdmap.";

    /// <inheritdoc />
    public string AfgeleideMeenemen => "Ook afgeleide horoscopen importeren (solaar, lunaar, ingres, harmonisch, directies)";

    /// <inheritdoc />
    public string VoorbeeldKop => "Zo komt het eruit te zien";

    /// <inheritdoc />
    public string WaarschuwingenKop => "Waarschuwingen";

    /// <inheritdoc />
    public string BestaatAl => "bestaat al, wordt hergebruikt";

    /// <inheritdoc />
    public string PersonenAchtervoegsel(int aantal) => Meervoud(aantal, "persoon", "personen");

    /// <inheritdoc />
    public string Samenvatting(int personen, int horoscopen, int radices, int afgeleid, int nieuweMappen)
        => $"{personen} {Meervoud(personen, "persoon", "personen")} · {horoscopen} " +
           $"{Meervoud(horoscopen, "horoscoop", "horoscopen")} " +
           $"({radices} {Meervoud(radices, "radix", "radices")} + {afgeleid} afgeleide) · {nieuweMappen} nieuwe " +
           $"{Meervoud(nieuweMappen, "map", "mappen")}";

    /// <inheritdoc />
    public string SamenvattingHergebruikt(int aantal) => $", {aantal} hergebruikt";

    /// <inheritdoc />
    public string SamenvattingBerekend(int aantal)
        => $" · {aantal} {Meervoud(aantal, "moment", "momenten")} zelf berekend";

    /// <inheritdoc />
    public string DoelUitleg => "De gegevens worden toegevoegd aan de database van Alrevex. Bestaande personen en mappen blijven staan.";

    /// <inheritdoc />
    public string DoelWatermerk => "Pad naar astrologie.db";

    /// <inheritdoc />
    public string DoelGeschikt => "De database is geschikt. Er wordt eerst automatisch een backup gemaakt.";

    /// <inheritdoc />
    public string DoelWordtAangemaakt(string pad)
        => "Er is nog geen database gevonden op dit pad. Er wordt een nieuwe, lege database aangemaakt op: " + pad + ". Er wordt geen backup gemaakt. " +
           "In een lege database valt nog niets te beschermen.";

    /// <inheritdoc />
    public string AlrevexDraaitNiet => "Alrevex draait niet: de weg is vrij.";

    /// <inheritdoc />
    public string TijdensImportGeslotenUitleg
        => "Tijdens de import is Alrevex niet te openen. Dat is opzet: er wordt in dezelfde database geschreven.";

    /// <inheritdoc />
    public string OpnieuwControleren => "Opnieuw controleren";

    /// <inheritdoc />
    public string SlotToelichting(SlotUitkomst uitkomst, string? procesNaam) => uitkomst switch
    {
        SlotUitkomst.Verkregen => string.Empty,
        SlotUitkomst.AlrevexDraait => "Alrevex draait op dit moment. Sluit het programma en probeer het opnieuw: importeren terwijl de database " +
                                         "in gebruik is, is niet veilig.",
        SlotUitkomst.AlrevexProcesGevonden => "Er draait een proces met de naam ‘" + procesNaam + "’. Sluit Alrevex en probeer het opnieuw.",
        _ => throw new System.Runtime.CompilerServices.SwitchExpressionException(uitkomst)
    };

    /// <inheritdoc />
    public string DoelDatabaseFoutRegel(DoelDatabaseFoutException fout) => fout.Soort switch
    {
        DoelDatabaseFoutSoort.NietGevonden => "Er is geen database gevonden op " + fout.Pad + ".",
        DoelDatabaseFoutSoort.OnbekendSchema => $"De database heeft schemaversie {fout.AangetroffenSchemaVersie}; " +
                                       $"dit importprogramma is gemaakt voor versie {fout.VerwachteSchemaVersie}. Werk Alrevex of het " +
                                       $"importprogramma bij: importeren tegen een onbekend schema is niet veilig.",
        DoelDatabaseFoutSoort.TabelOntbreekt => "Tabel ‘" + fout.Tabel + "’ ontbreekt. Is dit wel een Alrevex-database?",
        DoelDatabaseFoutSoort.KolommenOntbreken => $"Tabel ‘{fout.Tabel}’ mist de kolom(men) " +
                                     string.Join(", ", fout.OntbrekendeKolommen!) + ". " +
                                     "Het schema van Alrevex is gewijzigd; werk het importprogramma bij.",
        _ => throw new System.Runtime.CompilerServices.SwitchExpressionException(fout.Soort)
    };

    /// <inheritdoc />
    public string ImportVoltooid(int personen, int horoscopen, int nieuweMappen, string? backupPad)
        => $"{personen} {Meervoud(personen, "persoon", "personen")}, " +
           $"{horoscopen} {Meervoud(horoscopen, "horoscoop", "horoscopen")} " +
           $"en {nieuweMappen} nieuwe {Meervoud(nieuweMappen, "map", "mappen")} geïmporteerd." +
           (backupPad is not null ? " Backup: " + backupPad : " Er is een nieuwe database aangemaakt; er bestond nog niets om een backup van te maken.");

    /// <inheritdoc />
    public string AanmakenMislukt(string pad, string foutmelding)
        => $"Er is geen bestaande Alrevex-database gevonden op {pad}, en er kon ook geen nieuwe " +
           $"aangemaakt worden. {foutmelding}";

    /// <inheritdoc />
    public string BackupMislukt(string foutmelding) => "De backup kon niet gemaakt worden, dus er is niets geïmporteerd. " + foutmelding;

    /// <inheritdoc />
    public string SchrijvenMislukt(string foutmelding, string? backupPad)
        => "Het schrijven is mislukt en volledig teruggedraaid; de database is onveranderd. " + foutmelding +
           (backupPad is not null ? " Mocht er toch iets niet kloppen, dan staat de backup klaar op " + backupPad + "." : string.Empty);

    /// <inheritdoc />
    public string ImportGeannuleerd(string? backupPad)
        => "De import is geannuleerd en volledig teruggedraaid; de database is onveranderd." +
           (backupPad is not null ? " De backup van vóór de import staat nog klaar op " + backupPad + "." : string.Empty);

    /// <inheritdoc />
    public string SchijfruimteTekort(SchijfRol rol, string pad, long nodigBytes, long vrijBytes)
    {
        // Only `SchijfRol.Werkbestand` gets the temporary-work-file wording; every other role
        // value falls through to the database wording. In both cases the path sits in parentheses.
        var waar = rol == SchijfRol.Werkbestand
            ? "Er is te weinig vrije schijfruimte voor het tijdelijke werkbestand (" + pad + ")"
            : "Er is te weinig vrije schijfruimte voor de database (" + pad + ")";

        // Appends the needed size first, then the free size, each formatted by
        // `Groottetekst.Formatteer` with the same `nl-NL` culture. The sentence ends by saying
        // that nothing was imported, so this text is only meant for a check made before any
        // writing.
        return waar + $": er is {Groottetekst.Formatteer(nodigBytes, Cultuur)} nodig en er is {Groottetekst.Formatteer(vrijBytes, Cultuur)} vrij. " +
               "Maak ruimte vrij en probeer het opnieuw; er is niets geïmporteerd.";
    }

    /// <inheritdoc />
    public string DoelVrijeRuimte(long vrijBytes, long nodigBytes)
        => $"Vrije ruimte op de schijf van de database: {Groottetekst.Formatteer(vrijBytes, Cultuur)}. Nodig voor deze import: " +
           $"{Groottetekst.Formatteer(nodigBytes, Cultuur)}.";

    /// <inheritdoc />
    public string SchijfVolTijdensSchrijven(string? backupPad, SchijfRol rol)
        => (rol == SchijfRol.Werkbestand
               ? "De schijf met het tijdelijke werkbestand van de import is tijdens het schrijven vol geraakt. Het schrijven is volledig teruggedraaid; " +
                 "de database is onveranderd. Maak ruimte vrij op die schijf en probeer het opnieuw."
               : "De schijf is tijdens het schrijven vol geraakt. Het schrijven is volledig teruggedraaid; de database is onveranderd. " +
                 "Maak ruimte vrij en probeer het opnieuw.") +
           (backupPad is not null ? " De backup van vóór de import staat nog klaar op " + backupPad + "." : string.Empty);

    // --- Uitvoeren ---

    /// <inheritdoc />
    public string Annuleren => "Annuleren";

    /// <inheritdoc />
    public string BezigLezen => "Bestand lezen…";

    /// <inheritdoc />
    public string BezigVerkennen => "Tekstbestand verkennen…";

    /// <inheritdoc />
    public string BezigVoorvertonen => "Voorvertoning maken…";

    /// <inheritdoc />
    public string BezigPlannen => "Importplan maken…";

    /// <inheritdoc />
    public string BezigToekennen => "Voorbereiden…";

    /// <inheritdoc />
    public string BezigSchrijven => "Schrijven…";

    /// <inheritdoc />
    public string VoortgangPersonen(long gedaan, long totaal)
        => string.Format(Cultuur, totaal == 1 ? "{0} van {1} persoon" : "{0} van {1} personen", gedaan.ToString("N0", Cultuur), totaal.ToString("N0", Cultuur));

    /// <inheritdoc />
    public string BronLezenGeannuleerd => "Het lezen is geannuleerd. Kies het bestand opnieuw om verder te gaan.";

    /// <inheritdoc />
    public string PlanGeannuleerd => "De analyse is geannuleerd. Wijzig een keuze om opnieuw te analyseren, of ga terug.";

    /// <inheritdoc />
    public string BezigMetImporteren => "Bezig met importeren…";

    /// <inheritdoc />
    public string BezigUitleg => "Eerst wordt er een backup gemaakt, daarna wordt alles in één keer weggeschreven.";

    /// <inheritdoc />
    public string SluitWachtOpImport => "Het venster sluit zodra de import klaar of geannuleerd is.";

    /// <inheritdoc />
    public string SluitWachtOpRapport => "Het venster sluit zodra het rapport is opgeslagen of het opslaan is geannuleerd.";

    /// <inheritdoc />
    public string SluitWachtOpWerk => "Het venster sluit zodra het werk is gestopt.";

    /// <inheritdoc />
    public string RapportOpslaan => "Rapport opslaan…";

    /// <inheritdoc />
    public string RapportTitel(DateTime moment) => "Import: " + moment.ToString("dddd d MMMM yyyy, HH:mm", Cultuur);

    /// <inheritdoc />
    public string RapportBron => "Bron";

    /// <inheritdoc />
    public string RapportDoel => "Doel";

    /// <inheritdoc />
    public string RapportUitkomst => "Uitkomst";

    /// <inheritdoc />
    public string UitkomstNaam(ImportUitkomst uitkomst) => uitkomst switch
    {
        ImportUitkomst.Voltooid => "Voltooid",
        ImportUitkomst.AlrevexDraait => "Alrevex draait",
        ImportUitkomst.DoelNietGeschikt => "Doeldatabase niet geschikt",
        ImportUitkomst.AanmakenMislukt => "Aanmaken van nieuwe database mislukt",
        ImportUitkomst.BackupMislukt => "Backup mislukt",
        ImportUitkomst.SchrijvenMislukt => "Schrijven mislukt",
        ImportUitkomst.Geannuleerd => "Geannuleerd",
        ImportUitkomst.OnvoldoendeSchijfruimte => "Te weinig schijfruimte",
        ImportUitkomst.SchijfVol => "Schijf vol",
        _ => throw new System.Runtime.CompilerServices.SwitchExpressionException(uitkomst)
    };

    /// <inheritdoc />
    public string RapportAangemaakt => "AANGEMAAKT";

    /// <inheritdoc />
    public string RapportNieuweMappen => "nieuwe mappen";

    /// <inheritdoc />
    public string RapportPersonen => "personen";

    /// <inheritdoc />
    public string RapportHoroscopen => "horoscopen";

    /// <inheritdoc />
    public string RapportBackup => "BACKUP";

    /// <inheritdoc />
    public string RapportBackupUitleg => "Terug te zetten via Bestand → Backup en herstel in Alrevex.";

    /// <inheritdoc />
    public string RapportMeldingenAfgekapt(int getoond, long totaal)
        => string.Format(Cultuur, "  … en nog {0} " + (totaal - getoond == 1 ? "melding" : "meldingen") +
                  ". Kies Rapport opslaan om alle {1} meldingen in een bestand te krijgen.",
            (totaal - getoond).ToString("N0", Cultuur), totaal.ToString("N0", Cultuur));

    /// <inheritdoc />
    public string RapportWaarschuwingen(int aantal) => $"WAARSCHUWINGEN ({aantal})";

    /// <inheritdoc />
    public string OnverwachteFout => "Er is iets onverwachts misgegaan en de import is afgebroken.";

    /// <inheritdoc />
    public string KiesBronbestand => "Kies het bronbestand";

    /// <inheritdoc />
    public string KiesDatabase => "Kies de database van Alrevex";

    // --- Bestandskeuze en meldingen ---

    /// <inheritdoc />
    public string OndersteundeBronbestanden => "Ondersteunde bronbestanden";

    /// <inheritdoc />
    public string AlrevexDatabase => "Alrevex-database";

    /// <inheritdoc />
    public string AlleBestanden => "Alle bestanden";

    /// <inheritdoc />
    public string Tekstbestand => "Tekstbestand";

    /// <inheritdoc />
    public string MeldingRegel(Melding m) => m.Soort switch
    {
        MeldingSoort.SpookrecordOvergeslagen => "Een leeg maprecord is overgeslagen: restant van een verwijderde map.",
        MeldingSoort.AstroscoopRijOvergeslagen => $"Eén rij in tabel ‘{AstroscoopTabelNaam(m.Onderwerp!)}’ kon niet gelezen worden " +
                                       $"({m.Detail}) en is overgeslagen; de rest van de tabel is gewoon geïmporteerd.",
        MeldingSoort.AstroscoopAyanamsaOnbekend => $"‘{m.Onderwerp}’ (persoon {m.BronPersoonId}) is siderisch berekend, maar Astroscoop " +
                                         "bewaart niet welke ayanamsa daarbij gebruikt is; Lahiri is aangenomen. Controleer deze kaart.",
        MeldingSoort.OngeldigeCoordinaat => m.Onderwerp + ": onbruikbare coördinaten (" + m.Detail + "); niet geïmporteerd.",
        MeldingSoort.NegatieveCoordinaat => m.Onderwerp + " ligt op het zuidelijk halfrond of op westerlengte (" + m.Detail +
                                    "). Controleer deze kaart: het onderzochte bronbestand bevatte alleen noord en oost, dus de " +
                                    "tekenafspraak is niet met gegevens bevestigd.",
        MeldingSoort.ExportMappenVervallen => $"Dit formaat kent geen mappen, dus de indeling in {m.Detail} " +
                                   $"{Meervoud(m.Detail, "map", "mappen")} gaat niet mee. " +
                                   $"De personen zelf komen er allemaal in.",
        MeldingSoort.ExportAfgeleideVervallen => $"Dit formaat kent alleen geboortegegevens, dus {m.Detail} afgeleide " +
                                   $"{Meervoud(m.Detail, "horoscoop", "horoscopen")} " +
                                   $"(solaren, directies, composieten) gaan niet mee.",
        MeldingSoort.ExportTekenNietInTekenset => $"‘{m.Onderwerp}’ bevat tekens die niet in de tekenset van dit formaat passen " +
                                       $"(‘{m.Detail}’); die zijn vervangen door een vraagteken. " +
                                       "AAF is Latin-1 en kan bijvoorbeeld geen Cyrillisch of Chinees schrift dragen.",
        MeldingSoort.ExportTekenVervangen => "Bij ‘" + m.Onderwerp + "’ stond een tab of een regeleinde in een veld; dat is vervangen door een " +
                                  "spatie, anders zou het de opbouw van het bestand breken. Vrijwel altijd gaat het om een notitie van " +
                                  "meerdere regels.",
        MeldingSoort.CexfParameterOntbreekt => $"‘{m.Onderwerp}’ mist de parameter ‘{m.Detail}’ die deze kaartsoort bepaalt; de kaart " +
                                  "is overgeslagen. Zonder dat gegeven valt de kaart niet te herbouwen, en zelf een waarde kiezen zou " +
                                  "een kaart opleveren waar niemand om vroeg.",
        MeldingSoort.CexfVeldLeeg => $"‘{m.Onderwerp}’ heeft een leeg ‘{m.Detail}’-veld terwijl daar inhoud hoort te staan; " +
                          "dit record is overgeslagen. Leeg is iets anders dan weggelaten: weglaten mag, leeg laten betekent dat er " +
                          "iets misging bij het schrijven.",
        MeldingSoort.CexfNotitieLeeg => "Een notitie bij ‘" + m.Onderwerp + "’ had geen titel én geen tekst; die is overgeslagen. Eén van de twee " +
                             "mag ontbreken, samen niet.",
        MeldingSoort.CexfOudersAantalOnjuist => $"‘{m.Onderwerp}’ heeft {m.Detail} gekoppelde kaarten, wat niet klopt met wat dit " +
                                    "kaarttype toestaat; de kaart is overgeslagen. Welke er bedoeld waren valt niet te achterhalen, " +
                                    "en gokken zou een kaart opleveren die klopt noch te herkennen is.",
        MeldingSoort.CexfLeeftijdTeGrof => $"‘{m.Onderwerp}’ draagt een leeftijd met te weinig decimalen ({m.Detail}); de kaart is " +
                                 "overgeslagen. Er is al afgerond voordat wij hem kregen, en dat valt hier niet meer te herstellen.",
        MeldingSoort.CexfLeeftijdOngeldig => $"‘{m.Onderwerp}’: de parameter ‘age’ is negatief of geen getal (‘{m.Detail}’); de kaart is " +
                                  "overgeslagen. Een leeftijd is niet-negatief en de richting zit in ‘direction’, niet in het teken.",
        MeldingSoort.CexfOudersNietVanToepassing => $"‘{m.Onderwerp}’ draagt {m.Detail} gekoppelde kaarten, maar dit kaarttype kent geen koppelingen; " +
                                       "de kaart is overgenomen, de koppelingen niet.",
        MeldingSoort.CexfPuntOnbekend => $"‘{m.Onderwerp}’: de parameter ‘point’ heeft een onbekende waarde (‘{m.Detail}’); de kaart is " +
                              "overgeslagen. Voor een onbekend punt bestaat geen standaard om op terug te vallen.",
        MeldingSoort.CexfRekenparameterNietVastgelegd => $"‘{m.Onderwerp}’: niet vastgelegd, of een waarde buiten het register: {m.Detail}; Alrevex rekent " +
                                       "hiervoor op zijn eigen manier.",
        MeldingSoort.CexfHuizenSysteemOnbekend => $"‘{m.Onderwerp}’: ‘houseSystem’ heeft een onbekende waarde (‘{m.Detail}’); behandeld alsof " +
                                    "het veld ontbrak.",
        MeldingSoort.CexfWortelSleutelOnbekend => "Het bestand draagt op het hoogste niveau sleutels die versie 1 niet kent (‘" + m.Detail +
                                     "’); die zijn genegeerd, de rest is gewoon gelezen.",
        MeldingSoort.CexfSleutelsNietBewaard => m.Detail == "1"
            ? "1 kaart droeg onbekende sleutels in ‘parameters’ of ‘extensions’; Alrevex kan die niet bewaren, ze zijn niet meegenomen."
            : m.Detail + " kaarten droegen onbekende sleutels in ‘parameters’ of ‘extensions’; Alrevex kan die niet bewaren, ze zijn niet meegenomen.",
        MeldingSoort.CexfRecordOnleesbaar => $"‘{m.Onderwerp}’ kon niet gelezen worden ({m.Detail}); dit record is overgeslagen, de rest van " +
                                  "het bestand is gewoon verwerkt.",
        MeldingSoort.CexfSubjectIdDubbel => $"‘{m.Onderwerp}’ heeft een subject-id dat al eerder in het bestand voorkomt ({m.Detail}); dit subject " +
                               "is overgeslagen en het eerste met dat id is aangehouden. Verwijzingen naar dat id wijzen daardoor nergens heen.",
        MeldingSoort.CexfSequenceDubbel => $"‘{m.Onderwerp}’ heeft twee kaarten met sequence {m.Detail}; de latere is overgeslagen en de eerste " +
                                "is aangehouden. Verwijzingen naar dat nummer wijzen daardoor nergens heen.",
        MeldingSoort.CexfWaardeOngeldig => $"‘{m.Onderwerp}’: ‘{m.Detail}’ heeft een waarde die het formaat niet toestaat; dit record is overgeslagen.",
        MeldingSoort.CexfGeslachtGenegeerd => m.Detail == "1"
            ? "1 subject droeg een geslacht (‘sex’); Alrevex kan dat niet bewaren, het is niet meegenomen."
            : m.Detail + " subjects droegen een geslacht (‘sex’); Alrevex kan dat niet bewaren, het is niet meegenomen.",
        MeldingSoort.CexfGeslachtOpNietPersoon => "‘" + m.Onderwerp + "’ is geen persoon maar draagt wel een geslacht (‘sex’); dat is genegeerd.",
        MeldingSoort.CexfBronNietBewaard => m.Detail == "1"
            ? "1 kaart droeg een bronvermelding (‘source’); Alrevex kan die niet bewaren, ze is niet meegenomen."
            : m.Detail + " kaarten droegen een bronvermelding (‘source’); Alrevex kan die niet bewaren, ze zijn niet meegenomen.",
        MeldingSoort.CexfJaarBuitenBereik => $"‘{m.Onderwerp}’ ligt in het jaar {m.Detail}; Alrevex kan geen jaren vóór 1 dragen, de kaart is overgeslagen.",
        MeldingSoort.CexfVolgnummerBuitenBereik => $"‘{m.Onderwerp}’ heeft volgnummer {m.Detail}; Alrevex kan geen volgnummers boven " +
                                     $"2147483647 dragen, de kaart is overgeslagen.",
        MeldingSoort.CexfMapOuderHersteld => $"De bovenliggende map van ‘{m.Onderwerp}’ ({m.Detail}) bestaat niet of leidt terug naar de map zelf; " +
                                  "de map staat nu op het hoogste niveau.",
        MeldingSoort.CexfVerwijzingOngeldig => $"‘{m.Onderwerp}’: een gekoppelde kaart mist een veld of heeft een ongeldig nummer ({m.Detail}); die verwijzing is overgeslagen.",
        MeldingSoort.CexfEigenRekenwijzeGebruikt => $"‘{m.Onderwerp}’: Alrevex kan dit niet per kaart bewaren of zo rekenen ({m.Detail}); de kaart is " +
                                      "geïmporteerd en gerekend met je eigen instellingen van Alrevex.",
        MeldingSoort.CexfKaartAlsTransit => $"‘{m.Onderwerp}’: kaartsoort ‘{m.Detail}’ heeft geen tegenhanger in Alrevex; de kaart is " +
                                  "geïmporteerd als transit op het moment en de plaats uit het bestand." +
                                  (string.IsNullOrEmpty(m.Aanvulling) ? "" : " Alrevex kan dit ook niet per kaart bewaren of zo rekenen (" + m.Aanvulling + "); het is " +
                                   "gerekend met je eigen instellingen van Alrevex."),
        MeldingSoort.ExportCompositeHuizenOnleesbaar => "Je instelling voor de huizen van een composiet kon niet gelezen worden; ‘houses’ is niet geschreven.",
        MeldingSoort.CexfZodiacSysteemOnbekend => $"‘{m.Onderwerp}’: ‘zodiacSystem’ heeft een onbekende waarde (‘{m.Detail}’); de kaart is " +
                                   "geïmporteerd en tropisch gerekend.",
        MeldingSoort.CexfAyanamsaOnbekend => $"‘{m.Onderwerp}’: de ayanamsa ‘{m.Detail}’ is onbekend; de kaart is geïmporteerd en met lahiri gerekend, de standaard van Alrevex.",
        MeldingSoort.CexfKnoopVariantOnbekend => $"‘{m.Onderwerp}’: ‘{m.Detail}’ staat niet in het register; behandeld alsof het veld ontbrak, de kaart is gewoon geïmporteerd.",
        MeldingSoort.CexfInformatiefLidGenegeerd =>
            $"‘{m.Onderwerp}’: ‘{m.Detail}’ is leeg of ongeldig en is genegeerd, alsof het ontbrak; het record is gewoon geïmporteerd.",
        MeldingSoort.CexfKnoopVariantGenegeerd => m.Detail == "1"
            ? "1 kaart droeg een knoop- of Zwarte Maan-variant die afwijkt van je globale instelling; Alrevex bewaart die niet per kaart, de kaart is getekend met je globale instelling."
            : m.Detail + " kaarten droegen een knoop- of Zwarte Maan-variant die afwijkt van je globale instelling; Alrevex bewaart die niet per kaart, ze zijn getekend met je globale instelling.",
        MeldingSoort.ExportZonneboogHuizenOnleesbaar => "Je instelling voor de huizen van een zonneboogkaart kon niet gelezen worden; ‘houses’ is bij zonneboogkaarten niet geschreven.",
        MeldingSoort.ExportGedirigeerdMcOnleesbaar => "Je instelling voor de gedirigeerde MC kon niet gelezen worden; ‘angles’ is bij primaire directies niet geschreven.",
        MeldingSoort.ExportKnoopInstellingOnleesbaar => "Je instelling voor de knopen en de Zwarte Maan kon niet gelezen worden; ‘lunarNode’ en ‘blackMoon’ zijn niet geschreven.",
        MeldingSoort.CexfSurrogaatVervangen => "Het bestand bevat " + m.Detail + " losse surrogaat(en) in een \\u-reeks; Alrevex kan die niet bewaren en heeft ze vervangen door U+FFFD.",
        MeldingSoort.AafSubrecordOvergeslagen => $"‘{m.Onderwerp}’: het AAF-bestand bevat een afgeleide kaart ({m.Detail}). " +
                                      "Afgeleide kaarten uit AAF worden nog niet geïmporteerd; dat " +
                                      "subrecord is overgeslagen en de gegevens van de persoon zelf " +
                                      "zijn ongewijzigd gelezen.",
        MeldingSoort.CexfLosseUurhoekAfgeleideOvergeslagen =>
            m.Detail == "1"
                ? "‘" + m.Onderwerp + "’ is een losse uurhoek (zonder vragensteller) en draagt 1 afgeleide kaart; die is overgeslagen, want Alrevex kan een afgeleide kaart niet aan een uurhoek zonder persoon hangen. De uurhoek zelf is wel gelezen."
                : $"‘{m.Onderwerp}’ is een losse uurhoek (zonder vragensteller) en draagt {m.Detail} afgeleide kaarten; die zijn overgeslagen, want Alrevex kan afgeleide kaarten niet aan een uurhoek zonder persoon hangen. De uurhoek zelf is wel gelezen.",
        MeldingSoort.CexfTijdStandaardOnbekend =>
            $"‘{m.Onderwerp}’: de tijdstandaard ‘{m.Detail}’ (‘time.standard’) is onbekend; die is genegeerd. Het moment zelf (‘utc’) is ongewijzigd gebruikt.",
        MeldingSoort.GemiddeldePlaatselijkeTijd =>
            m.Onderwerp + " staat op gemiddelde plaatselijke tijd (LMT). Het tijdsverschil is uit de lengtegraad berekend (vier minuten per graad); de tijdvereffening telt niet mee. Controleer deze kaart.",
        MeldingSoort.CexfLmtAfwijkendVanPlaats =>
            $"‘{m.Onderwerp}’: de gemiddelde plaatselijke tijd in het bestand wijkt af van die van de " +
            $"plaats van de kaart (bestand ≠ plaats: {m.Detail}); Alrevex rekent die zelf uit de lengtegraad. " +
            "Het moment (‘utc’) is ongewijzigd, de getoonde klok kan afwijken.",
        MeldingSoort.CexfDstNietBewaard => m.Detail == "1"
            ? "1 kaart droeg een zomertijddeel (‘dstOffset’); Alrevex kan dat niet bewaren, het is niet meegenomen."
            : m.Detail + " kaarten droegen een zomertijddeel (‘dstOffset’); Alrevex kan dat niet bewaren, het is niet meegenomen.",
        MeldingSoort.CexfTijdStandaardNietBewaard => m.Detail == "1"
            ? "1 kaart gaf de tijd op ware plaatselijke tijd (‘lat’); Alrevex bewaart alleen zonetijd en gemiddelde plaatselijke tijd. Het moment (‘utc’) is ongewijzigd."
            : m.Detail + " kaarten gaven de tijd op ware plaatselijke tijd (‘lat’); Alrevex bewaart alleen zonetijd en gemiddelde plaatselijke tijd. Het moment (‘utc’) is ongewijzigd.",
        MeldingSoort.UurhoekZonderVragensteller => "De uurhoek ‘" + m.Onderwerp + "’ is niet geïmporteerd: er is geen vragensteller gekozen.",
        MeldingSoort.UurhoekOvergeslagen => "De uurhoek ‘" + m.Onderwerp + "’ is overgeslagen, op jouw keuze.",
        MeldingSoort.VragenstellerNietBeschikbaar => "De uurhoek ‘" + m.Onderwerp + "’ is niet geïmporteerd: de gekozen vragensteller is niet beschikbaar (de persoon is zelf niet geïmporteerd, of staat in een map die niet ontgrendeld is).",
        MeldingSoort.FictieveVragenstellerAangemaakt =>
            $"‘{m.Onderwerp}’ is aangemaakt als vragensteller van {m.Detail} uurhoek(en), met fictieve " +
            $"geboortegegevens (1 januari 1800, 12:00 uur, Amsterdam). Een notitie bij de kaart zegt dat.",
        MeldingSoort.FictieveVragenstellerNietGeexporteerd =>
            "‘" + m.Onderwerp + "’ is alleen vastgelegd als vragensteller met fictieve geboortegegevens en is niet meegenomen: dit formaat kent geen losse uurhoek, en de fictieve gegevens gaan nooit mee.",
        MeldingSoort.UurhoekAlAanwezigOvergeslagen => $"De uurhoek ‘{m.Onderwerp}’ staat al bij ‘{m.Detail}’ en is niet nogmaals geschreven.",
        MeldingSoort.CexfLidOnbekend =>
            $"‘{m.Onderwerp}’ bevat een lid dat het formaat niet kent (‘{m.Detail}’). Het record is gelezen, het lid is niet bewaard.",
        MeldingSoort.CexfPrecisieAfgerond => $"‘{m.Onderwerp}’: ‘{m.Detail}’ had meer cijfers dan Alrevex kan bewaren en is afgerond.",
        MeldingSoort.TijdOnbekendMomentVervangen =>
            m.Onderwerp + ": het aangeleverde tijdstip (‘" + m.Detail + "’) was niet 12:00 uur en is vervangen door 12:00 uur.",
        MeldingSoort.ExportQuickchartBeperkt =>
            "Quick*Chart bewaart alleen naam, geboortemoment en plaats. Notities, mappen, afgeleide horoscopen en rekeninstellingen gaan niet mee. Een uurhoek gaat als losse kaart mee, met zijn label als naam.",
        MeldingSoort.ExportQuickchartTekensVervangen =>
            $"{m.Detail} {Meervoud(m.Detail, "teken", "tekens")} in namen of plaatsen pasten niet in " +
            $"Windows-1252, de tekenset van dit formaat, en {Meervoud(m.Detail, "is", "zijn")} " +
            "vervangen door een vraagteken.",
        MeldingSoort.ExportQuickchartAfgekapt =>
            $"{m.Detail} {Meervoud(m.Detail, "veld", "velden")} (naam of plaats) {Meervoud(m.Detail, "was", "waren")} te lang voor de vaste " +
            $"kolommen (23 tekens voor de naam, 25 voor de plaats) en {Meervoud(m.Detail, "is", "zijn")} afgekapt.",
        MeldingSoort.ExportQuickchartTijdBijgesteld =>
            $"Bij {m.Detail} {Meervoud(m.Detail, "kaart", "kaarten")} paste de tijdzone-afwijking niet in hele minuten of de lengte " +
            "niet in hele boogseconden. De wandklok is een aantal seconden bijgesteld (hoogstens 30), zodat het UTC-moment exact gelijk blijft.",
        MeldingSoort.ExportQuickchartTijdOnbekend =>
            $"‘{m.Onderwerp}’ heeft een onbekende geboortetijd, maar Quick*Chart kent geen onbekende tijd. " +
            $"In het bestand staat {m.Detail} uur, alsof die tijd bekend is.",
        MeldingSoort.ExportJaarBuitenBereik =>
            $"‘{m.Onderwerp}’ valt in het jaar {m.Detail}; dit formaat kent alleen de jaren 1 tot en met 9999. Deze kaart is overgeslagen.",
        MeldingSoort.ExportKaartZonderPlaats => $"‘{m.Onderwerp}’ van {m.Detail} heeft geen plaats (breedte en lengte) en is niet geëxporteerd.",
        MeldingSoort.VragenstellerInMeerdereMappen => $"‘{m.Onderwerp}’ komt als vragensteller in {m.Detail} mappen voor en is daarom " +
                                       $"als {m.Detail} personen aangemaakt, één per map.",
        MeldingSoort.MapWasBeveiligd =>
            "Op ‘" + m.Onderwerp + "’ zat een pincode. Die reist niet mee: een code van vier cijfers valt uit een meegestuurde versleuteling terug te rekenen, dus zou meesturen neerkomen op de code zelf meesturen. Je kunt straks een nieuwe pincode opgeven.",
        MeldingSoort.PincodeGezetOpBestaandeMap =>
            "‘" + m.Onderwerp + "’ bestond al in Alrevex en had nog geen pincode; de ingetikte code is erop gezet.",
        MeldingSoort.PincodeNietOvergenomenAlBeveiligd =>
            "Een bestaande map bleek intussen al een eigen pincode te hebben; die blijft ongewijzigd. De ingetikte code tijdens dit importeren is niet gebruikt — de map is dus nog steeds beveiligd, alleen met de code die er al op stond.",
        MeldingSoort.PersoonAlAanwezigOvergeslagen => m.Detail == "1"
            ? "‘" + m.Onderwerp + "’ stond al in Alrevex; de geboortekaart van deze persoon is niet opnieuw aangemaakt."
            : $"‘{m.Onderwerp}’ stond al in Alrevex; deze persoon en de {m.Detail} horoscopen " +
              "die bij hem horen (incl. geboortekaart) zijn niet opnieuw aangemaakt.",
        MeldingSoort.OuderVerwijzingOnvindbaarBijSchrijven =>
            $"‘{m.Onderwerp}’ verwijst naar een ouderkaart ({m.Detail}) die niet in deze import is " +
            $"teruggevonden; de koppeling is niet gelegd, in plaats van te gokken naar de verkeerde kaart.",
        MeldingSoort.OntdubbelingBeperktTotOnbeveiligdeMappen =>
            "Het controleren op al aanwezige personen gebeurt alleen in mappen zonder pincode; beveiligde mappen zijn daarbij overgeslagen.",
        MeldingSoort.NieuweMapLeegOvergeslagen => "‘" + m.Onderwerp + "’ is niet aangemaakt: de map bleef leeg (geen personen, geen submappen, geen pincode).",
        MeldingSoort.OnleesbaarMoment => m.Onderwerp + ": het geboortemoment is niet om te rekenen; niet geïmporteerd.",
        MeldingSoort.WarePlaatselijkeTijd => m.Onderwerp + " staat op ware plaatselijke tijd. Het opgeslagen tijdsverschil is aangehouden; controleer deze kaart.",
        MeldingSoort.WarePlaatselijkeTijdUitLengtegraad => m.Onderwerp + " staat op ware plaatselijke tijd (LAT). Het tijdsverschil is uit de lengtegraad berekend (vier minuten per graad), als gemiddelde plaatselijke tijd; de tijdvereffening telt niet mee. Controleer deze kaart.",
        MeldingSoort.OffsetOnleesbaar => m.Onderwerp + ": de tijdzone-afwijking ‘" + m.Detail + "’ is niet te lezen. De tijd is behandeld alsof de afwijking nul was (UTC); controleer deze kaart.",
        MeldingSoort.SubmapZonderMap => "‘" + m.Onderwerp + "’ stond alleen in de submap-kolom, zonder bijbehorende map op die rij; hij is daarom als " +
                            "gewone map op het hoogste niveau geplaatst.",
        MeldingSoort.DubbeleMapId => $"‘{m.Onderwerp}’ had een dubbel map-Id ({m.Detail}) in het bronbestand en is " +
                          $"overgeslagen; de eerst gevonden map met dat Id is aangehouden.",
        MeldingSoort.OnbekendeMap => m.Onderwerp + " verwijst naar een map die niet in het bestand voorkomt" +
                          (m.Detail is null ? "" : " (" + m.Detail + ")") +
                          "; komt op het hoogste niveau of in de vangnetmap.",
        MeldingSoort.MapPlatgeslagen => $"Map ‘{m.Onderwerp}’ zat drie niveaus diep; Alrevex ondersteunt er twee. " +
                             $"Hij is onder ‘{m.Detail}’ geplaatst.",
        MeldingSoort.BestaandeMapHergebruikt => "Map ‘" + m.Onderwerp + "’ bestaat al in Alrevex; de personen worden eraan toegevoegd in plaats van dat er een tweede map met dezelfde naam komt.",
        MeldingSoort.BestaandeMapOntoegankelijk => "Een bestaande map was niet toegankelijk (pincode-beveiligd); er is in plaats daarvan een nieuwe map aangemaakt.",
        MeldingSoort.MapKetenTeLang => "De mappenboom rond ‘" + m.Onderwerp + "’ is ongewoon diep; vanaf hier is de rest van de keten niet verder gevolgd, " +
                           "dus komt deze map op het hoogste niveau te staan.",
        MeldingSoort.PersoonZonderGeboortegegevens => m.Onderwerp + " heeft geen bruikbare geboortedatum of -plaats en is niet geïmporteerd. " +
                                        "Alrevex verwacht bij elke persoon een radix.",
        MeldingSoort.TijdOnbekend => m.Onderwerp + " heeft geen geboortetijd; 12:00 uur aangehouden en gemarkeerd als onbekend.",
        MeldingSoort.TijdzoneNietGevonden => $"Voor {m.Onderwerp} is geen tijdzone bij de coördinaten gevonden; ‘{m.Detail}’ " +
                                  "aangehouden. Het geboortemoment zelf klopt.",
        MeldingSoort.TijdzoneWijktAf => m.Onderwerp + ": de tijdzone geeft een andere afwijking dan het bronbestand (" + m.Detail + "). " +
                             "Het moment uit de bron is aangehouden; controleer deze kaart.",
        MeldingSoort.MogelijkDubbelePersoon => "‘" + m.Onderwerp + "’ komt meerdere keren voor in de bron (nummers " + m.Detail +
                                    (string.IsNullOrEmpty(m.Aanvulling) ? "" : " en nog " + AantalTekst.Formatteer(m.Aanvulling, Cultuur) + " andere") +
                                    "). Alle exemplaren worden geïmporteerd; voeg ze in Alrevex eventueel zelf samen.",
        MeldingSoort.VerweesdeHoroscoop => $"‘{m.Onderwerp}’ hoort bij persoon {m.BronPersoonId}, die niet meer in het bestand " +
                                       "staat; overgeslagen.",
        MeldingSoort.AfgeleideVerlorenBijOntbrekendeRadix => m.Detail switch
        {
            "0" => $"‘{m.Onderwerp}’ heeft geen bruikbare radix en is niet geïmporteerd; eventuele notities " +
                   $"bij deze persoon gaan daardoor ook niet mee.",
            "1" => $"‘{m.Onderwerp}’ heeft geen bruikbare radix en is niet geïmporteerd; daardoor gaat ook 1 " +
                   $"afgeleide horoscoop van deze persoon niet mee, en eventuele notities evenmin.",
            _ => $"‘{m.Onderwerp}’ heeft geen bruikbare radix en is niet geïmporteerd; daardoor gaan " +
                 $"ook {m.Detail} afgeleide horoscopen van deze persoon niet mee, en eventuele " +
                 $"notities evenmin."
        },
        MeldingSoort.OuderKaartOnvindbaar => $"‘{m.Onderwerp}’ verwijst naar een ouderkaart (nummer {m.Detail}) die niet in de " +
                                  "uitwisseling zit; de kaart zelf is overgenomen, maar zonder die koppeling.",
        MeldingSoort.HoroscoopOvergeslagen => $"‘{m.Onderwerp}’ van {m.Detail} heeft geen bruikbaar moment of jaartal en " +
                                  "is overgeslagen.",
        MeldingSoort.MomentZelfBerekend => $"‘{m.Onderwerp}’: de bron bewaart hier alleen het jaar, dus het exacte moment is " +
                               $"berekend ({m.Detail}).",
        MeldingSoort.CexfVersieNieuwer => "Dit .cexf-bestand is geschreven met formaatversie " + m.Detail + ", nieuwer dan wat dit programma kent. " +
                               "Er wordt zoveel mogelijk gelezen; volledige trouw is niet gegarandeerd.",
        MeldingSoort.CexfSubjectOvergeslagen => $"‘{m.Onderwerp}’ heeft geen of meerdere kaarten op sequence 0 ({m.Detail}) en is overgeslagen.",
        MeldingSoort.CexfSubjectSoortGenegeerd => m.Detail == "1"
            ? "1 subject had een ‘kind’ anders dan ‘person’; die informatie is bij deze import niet bewaard."
            : m.Detail + " subjecten hadden een ‘kind’ anders dan ‘person’; die informatie is bij deze import niet bewaard.",
        MeldingSoort.CexfKaartsoortOvergeslagen => $"‘{m.Onderwerp}’: kaartsoort ‘{m.Detail}’ is onbekend, of is een geldige " +
                                       ".cexf-sleutel zonder Alrevex-tegenhanger; deze kaart is overgeslagen.",
        MeldingSoort.CexfModifierExtensieOnbekend => $"‘{m.Onderwerp}’: draagt een onbekende betekenisveranderende uitbreiding " +
                                       $"(‘{m.Detail}’); deze kaart is overgeslagen.",
        MeldingSoort.CexfTijdInconsistent => $"‘{m.Onderwerp}’ ({m.Detail}): de opgeslagen tijd is intern tegenstrijdig " +
                                   "(utc + afwijking komt niet overeen met de lokale tijd); deze kaart is overgeslagen.",
        MeldingSoort.CexfRolOnbekend => $"‘{m.Onderwerp}’: een gekoppelde kaart heeft een onbekende rol (‘{m.Detail}’) en is " +
                            "niet als ouder meegenomen.",
        MeldingSoort.CexfRichtingOngeldig => $"‘{m.Onderwerp}’: de parameter ‘direction’ ontbreekt of heeft een onbekende waarde " +
                                  $"(‘{m.Detail}’); deze kaart is overgeslagen in plaats van stilzwijgend als ‘direct’ " +
                                  "behandeld.",
        MeldingSoort.CexfHuizenSysteemOpgelegd => m.Detail == "1"
            ? "Huizensysteem toegevoegd aan 1 kaart, standaard ‘" + m.Onderwerp + "’. Alrevex bewaart dit niet per kaart, " +
                "het is bij ons een globale instelling."
            : $"Huizensysteem toegevoegd aan {m.Detail} kaarten, standaard ‘{m.Onderwerp}’. " +
                $"Alrevex bewaart dit niet per kaart, het is bij ons een globale instelling.",
        MeldingSoort.CexfHuizenSysteemAfwijking => $"‘{m.Onderwerp}’ kreeg huizensysteem ‘{m.Detail}’, afwijkend van de standaard voor " +
                                      "deze export.",
        MeldingSoort.AfwijkingGenormaliseerd => $"‘{m.Onderwerp}’ had een afwijking met secondenprecisie (‘{m.Detail}’); Alrevex " +
                                  "bewaart hele minuten en heeft naar zuiver UTC genormaliseerd. Het moment zelf blijft exact.",
        MeldingSoort.CexfHuizenSysteemGenegeerd => m.Detail == "1"
            ? "1 kaart droeg een huizensysteem dat Alrevex niet per kaart kan bewaren; die is getekend met je " +
                "globale huizensysteem-instelling."
            : m.Detail +
                " kaarten droegen een huizensysteem dat Alrevex niet per kaart kan bewaren; ze zijn " +
                "getekend met je globale huizensysteem-instelling.",
        MeldingSoort.CexfTijdOnbekendGenegeerd => "‘" + m.Onderwerp + "’: ‘time.unknown’ kon niet bewaard worden voor deze afgeleide kaart.",
        MeldingSoort.CexfZodiacOnbekend => $"‘{m.Onderwerp}’: onbekende waarde (‘{m.Detail}’); teruggevallen op de standaard.",
        MeldingSoort.CexfNotitieFormaatOnbekend => $"Notitie ‘{m.Onderwerp}’ heeft een onbekend tekstformaat (‘{m.Detail}’); de tekst is " +
                                        "ongewijzigd overgenomen, geen opmaaktag is aangeraakt.",
        MeldingSoort.CexfAlrevexEigenVeldGebruikt => m.Detail == "1"
            ? "Het Alrevex-eigen veld ‘" + m.Onderwerp + "’ is gebruikt op 1 kaart; een ander programma zal dit waarschijnlijk niet herkennen."
            : $"Het Alrevex-eigen veld ‘{m.Onderwerp}’ is gebruikt op {m.Detail} kaarten; een " +
                $"ander programma zal dit waarschijnlijk niet herkennen.",
        MeldingSoort.CexfNotitieLeegOvergeslagen => "‘" + m.Onderwerp + "’: een notitie had geen titel en geen tekst; ze is overgeslagen.",
        MeldingSoort.ExportOuderKoppelingOntbreekt => "‘" + m.Onderwerp + "’ heeft geen volledige ouderkoppeling meer — bijvoorbeeld doordat een gekoppelde persoon in Alrevex is verwijderd — en gaat zo, zonder die koppeling (of met nog maar de helft ervan), mee in de export. De kaart zelf blijft geldig, met haar eigen geboortemoment en coördinaten.",
        MeldingSoort.MapNietOntgrendeldOvergeslagen => "‘" + m.Onderwerp + "’ is overgeslagen: deze map is niet ontgrendeld voor deze export.",
        MeldingSoort.OuderInOntoegankelijkeMapOvergeslagen => "‘" + m.Onderwerp + "’ is overgeslagen: een ouder zit in een map die niet ontgrendeld is voor deze export.",
        _ => throw new System.Runtime.CompilerServices.SwitchExpressionException(m.Soort)
    };

    /// <inheritdoc />
    public string MeldingSoortNaam(MeldingSoort soort) => soort switch
    {
        MeldingSoort.SpookrecordOvergeslagen => "leeg record overgeslagen",
        MeldingSoort.AstroscoopRijOvergeslagen => "rij overgeslagen",
        MeldingSoort.AstroscoopAyanamsaOnbekend => "ayanamsa aangenomen",
        MeldingSoort.OngeldigeCoordinaat => "onbruikbare coördinaten",
        MeldingSoort.NegatieveCoordinaat => "zuidelijke of westelijke ligging",
        MeldingSoort.OnleesbaarMoment => "onleesbaar geboortemoment",
        MeldingSoort.WarePlaatselijkeTijd => "ware plaatselijke tijd",
        MeldingSoort.WarePlaatselijkeTijdUitLengtegraad => "ware plaatselijke tijd uit de lengtegraad",
        MeldingSoort.OffsetOnleesbaar => "tijdzone-afwijking onleesbaar",
        MeldingSoort.SubmapZonderMap => "submap zonder map",
        MeldingSoort.DubbeleMapId => "dubbel map-Id",
        MeldingSoort.OnbekendeMap => "onbekende map",
        MeldingSoort.ExportMappenVervallen => "mappen gaan niet mee",
        MeldingSoort.ExportAfgeleideVervallen => "afgeleide horoscopen gaan niet mee",
        MeldingSoort.ExportTekenNietInTekenset => "teken past niet in de tekenset",
        MeldingSoort.ExportTekenVervangen => "tab of regeleinde vervangen",
        MeldingSoort.CexfParameterOntbreekt => "bepalende parameter ontbreekt",
        MeldingSoort.CexfVeldLeeg => "leeg verplicht veld",
        MeldingSoort.CexfNotitieLeeg => "lege notitie",
        MeldingSoort.CexfOudersAantalOnjuist => "verkeerd aantal gekoppelde kaarten",
        MeldingSoort.CexfLeeftijdTeGrof => "leeftijd te grof afgerond",
        MeldingSoort.CexfLeeftijdOngeldig => "leeftijd ongeldig",
        MeldingSoort.CexfOudersNietVanToepassing => "koppelingen bij kaarttype zonder koppelingen",
        MeldingSoort.CexfPuntOnbekend => "punt onbekend",
        MeldingSoort.CexfRekenparameterNietVastgelegd => "rekenparameter niet vastgelegd",
        MeldingSoort.CexfHuizenSysteemOnbekend => "huizensysteem onbekend",
        MeldingSoort.CexfWortelSleutelOnbekend => "onbekende sleutel in het bestand",
        MeldingSoort.CexfSleutelsNietBewaard => "onbekende sleutels niet bewaard",
        MeldingSoort.CexfRecordOnleesbaar => "record onleesbaar",
        MeldingSoort.CexfSubjectIdDubbel => "dubbel subject-id",
        MeldingSoort.CexfSequenceDubbel => "dubbele sequence",
        MeldingSoort.CexfWaardeOngeldig => "ongeldige waarde",
        MeldingSoort.CexfGeslachtGenegeerd => "geslacht niet bewaard",
        MeldingSoort.CexfGeslachtOpNietPersoon => "geslacht bij niet-persoon",
        MeldingSoort.CexfBronNietBewaard => "bronvermelding niet bewaard",
        MeldingSoort.CexfJaarBuitenBereik => "jaar buiten bereik",
        MeldingSoort.CexfVolgnummerBuitenBereik => "volgnummer buiten bereik",
        MeldingSoort.CexfMapOuderHersteld => "bovenliggende map hersteld",
        MeldingSoort.CexfVerwijzingOngeldig => "ongeldige verwijzing",
        MeldingSoort.CexfEigenRekenwijzeGebruikt => "eigen instelling gebruikt",
        MeldingSoort.CexfKaartAlsTransit => "kaart als transit geïmporteerd",
        MeldingSoort.ExportCompositeHuizenOnleesbaar => "composiethuizen niet gelezen",
        MeldingSoort.CexfZodiacSysteemOnbekend => "zodiaksysteem onbekend (tropisch gerekend)",
        MeldingSoort.CexfAyanamsaOnbekend => "ayanamsa onbekend (lahiri gerekend)",
        MeldingSoort.CexfKnoopVariantOnbekend => "knoop- of Zwarte Maan-variant onbekend",
        MeldingSoort.CexfInformatiefLidGenegeerd => "ongeldig gegeven genegeerd",
        MeldingSoort.CexfKnoopVariantGenegeerd => "knoop- of Zwarte Maan-variant niet per kaart bewaard",
        MeldingSoort.ExportZonneboogHuizenOnleesbaar => "zonneboog-huizeninstelling niet gelezen",
        MeldingSoort.ExportGedirigeerdMcOnleesbaar => "gedirigeerde-MC-instelling niet gelezen",
        MeldingSoort.ExportKnoopInstellingOnleesbaar => "knoopinstelling niet gelezen",
        MeldingSoort.CexfSurrogaatVervangen => "losse surrogaat vervangen",
        MeldingSoort.AafSubrecordOvergeslagen => "afgeleide kaart overgeslagen",
        MeldingSoort.CexfLosseUurhoekAfgeleideOvergeslagen => "afgeleide kaarten van losse uurhoek overgeslagen",
        MeldingSoort.CexfTijdStandaardOnbekend => "tijdstandaard onbekend",
        MeldingSoort.GemiddeldePlaatselijkeTijd => "gemiddelde plaatselijke tijd",
        MeldingSoort.CexfLmtAfwijkendVanPlaats => "gemiddelde plaatselijke tijd wijkt af",
        MeldingSoort.CexfDstNietBewaard => "zomertijddeel niet bewaard",
        MeldingSoort.CexfTijdStandaardNietBewaard => "tijdstandaard niet bewaard",
        MeldingSoort.UurhoekZonderVragensteller => "uurhoek zonder vragensteller",
        MeldingSoort.UurhoekOvergeslagen => "uurhoek overgeslagen",
        MeldingSoort.VragenstellerNietBeschikbaar => "vragensteller niet beschikbaar",
        MeldingSoort.FictieveVragenstellerAangemaakt => "vragensteller met fictieve geboortegegevens",
        MeldingSoort.FictieveVragenstellerNietGeexporteerd => "fictieve vragensteller niet meegenomen",
        MeldingSoort.UurhoekAlAanwezigOvergeslagen => "uurhoek al aanwezig",
        MeldingSoort.CexfLidOnbekend => "onbekend lid niet bewaard",
        MeldingSoort.CexfPrecisieAfgerond => "waarde afgerond",
        MeldingSoort.TijdOnbekendMomentVervangen => "tijdstip vervangen door 12:00 uur",
        MeldingSoort.ExportQuickchartBeperkt => "Quick*Chart bewaart alleen naam, moment en plaats",
        MeldingSoort.ExportQuickchartTekensVervangen => "teken vervangen door vraagteken",
        MeldingSoort.ExportQuickchartAfgekapt => "veld afgekapt",
        MeldingSoort.ExportQuickchartTijdBijgesteld => "wandklok enkele seconden bijgesteld",
        MeldingSoort.ExportQuickchartTijdOnbekend => "onbekende geboortetijd als bekende tijd geschreven",
        MeldingSoort.ExportJaarBuitenBereik => "jaar buiten bereik",
        MeldingSoort.ExportKaartZonderPlaats => "kaart zonder plaats",
        MeldingSoort.VragenstellerInMeerdereMappen => "vragensteller in meerdere mappen",
        MeldingSoort.MapWasBeveiligd => "map met pincode",
        MeldingSoort.PincodeGezetOpBestaandeMap => "pincode gezet op bestaande map",
        MeldingSoort.PincodeNietOvergenomenAlBeveiligd => "pincode niet overgenomen (map al beveiligd)",
        MeldingSoort.PersoonAlAanwezigOvergeslagen => "persoon al aanwezig",
        MeldingSoort.OuderVerwijzingOnvindbaarBijSchrijven => "ouderkoppeling niet gelegd",
        MeldingSoort.OntdubbelingBeperktTotOnbeveiligdeMappen => "ontdubbeling beperkt tot onbeveiligde mappen",
        MeldingSoort.NieuweMapLeegOvergeslagen => "lege map niet aangemaakt",
        MeldingSoort.MapPlatgeslagen => "map platgeslagen",
        MeldingSoort.BestaandeMapHergebruikt => "bestaande map hergebruikt",
        MeldingSoort.BestaandeMapOntoegankelijk => "bestaande map niet toegankelijk",
        MeldingSoort.MapKetenTeLang => "mappenketen te lang",
        MeldingSoort.PersoonZonderGeboortegegevens => "persoon zonder geboortegegevens",
        MeldingSoort.TijdOnbekend => "geboortetijd onbekend",
        MeldingSoort.TijdzoneNietGevonden => "tijdzone niet gevonden",
        MeldingSoort.TijdzoneWijktAf => "tijdzone wijkt af",
        MeldingSoort.MogelijkDubbelePersoon => "mogelijk dubbele persoon",
        MeldingSoort.VerweesdeHoroscoop => "horoscoop zonder persoon",
        MeldingSoort.AfgeleideVerlorenBijOntbrekendeRadix => "afgeleide horoscopen verloren",
        MeldingSoort.OuderKaartOnvindbaar => "ouderkaart niet gevonden",
        MeldingSoort.HoroscoopOvergeslagen => "horoscoop overgeslagen",
        MeldingSoort.MomentZelfBerekend => "moment zelf berekend",
        MeldingSoort.CexfVersieNieuwer => "cexf-versie nieuwer",
        MeldingSoort.CexfSubjectOvergeslagen => "subject overgeslagen",
        MeldingSoort.CexfSubjectSoortGenegeerd => "onderwerpsoort genegeerd",
        MeldingSoort.CexfKaartsoortOvergeslagen => "kaartsoort overgeslagen",
        MeldingSoort.CexfModifierExtensieOnbekend => "betekenisveranderende uitbreiding onbekend",
        MeldingSoort.CexfTijdInconsistent => "tijd tegenstrijdig",
        MeldingSoort.CexfRolOnbekend => "onbekende rol",
        MeldingSoort.CexfRichtingOngeldig => "richting ongeldig",
        MeldingSoort.CexfHuizenSysteemOpgelegd => "huizensysteem opgelegd",
        MeldingSoort.CexfHuizenSysteemAfwijking => "huizensysteem afwijkend",
        MeldingSoort.AfwijkingGenormaliseerd => "afwijking genormaliseerd naar UTC",
        MeldingSoort.CexfTijdOnbekendGenegeerd => "tijd-onbekend-vlag genegeerd",
        MeldingSoort.CexfZodiacOnbekend => "zodiaksysteem onbekend",
        MeldingSoort.CexfHuizenSysteemGenegeerd => "huizensysteem genegeerd",
        MeldingSoort.CexfAlrevexEigenVeldGebruikt => "Alrevex-eigen veld gebruikt",
        MeldingSoort.CexfNotitieLeegOvergeslagen => "lege notitie overgeslagen",
        MeldingSoort.ExportOuderKoppelingOntbreekt => "ouderkoppeling ontbreekt",
        MeldingSoort.CexfNotitieFormaatOnbekend => "onbekend notitieformaat",
        MeldingSoort.MapNietOntgrendeldOvergeslagen => "map niet ontgrendeld",
        MeldingSoort.OuderInOntoegankelijkeMapOvergeslagen => "ouder in ontoegankelijke map",
        _ => throw new System.Runtime.CompilerServices.SwitchExpressionException(soort)
    };

    /// <inheritdoc />
    public string BezigRapportOpslaan => "Rapport wordt opgeslagen…";

    /// <inheritdoc />
    public string RapportOpslaanMislukt(string reden) => "Het rapport kon niet worden opgeslagen: " + reden;
}
