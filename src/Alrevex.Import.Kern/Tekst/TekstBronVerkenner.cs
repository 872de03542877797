using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Alrevex.Import.Bron;

namespace Alrevex.Import.Tekst;

/// <summary>
/// Verkent een tekstbestand: tekenset, scheidingsteken, aantal velden, of er een kopregel is en of alle regels evenlang zijn.
/// </summary>
public static class TekstBronVerkenner
{
    /// <summary>
    /// Het aantal voorbeeldregels dat ontleed en teruggegeven wordt.
    /// </summary>
    public const int VoorbeeldAantal = 20;

    /// <summary>
    /// Gokt op basis van de voorbeeldregels of de eerste regel een kopregel is.
    /// </summary>
    /// <remarks>
    /// Een kolom die in de eerste regel geen cijfers bevat maar in een latere regel wel, wijst op een kopregel.
    /// </remarks>
    /// <param name="regels">De geparste inhoud van het bestand.</param>
    /// <returns>Of het bestand vermoedelijk een kopregel bevat of niet.</returns>
    private static bool GokKopregel(IReadOnlyList<IReadOnlyList<string>> regels)
    {
        // The caller passes at least two rows. Example: "Naam;Jaar" followed by "x;1901" gives
        // true, because column 1 gains digits.
        IReadOnlyList<string> regel = regels[0];
        for (int veldNr = 0; veldNr < regel.Count; veldNr++)
        {
            // An empty first-row field also counts as having no digits.
            if (!regel[veldNr].Any(char.IsDigit))
            {
                /* Dit veld bevat in de eerste regel geen cijfers.
                 * Controleer de volgende regels op cijfers in dezelfde kolom. */
                for (int i = 1; i < regels.Count; i++)
                {
                    // A later row that is shorter than this column is skipped, not treated as a
                    // mismatch.
                    if (veldNr < regels[i].Count)
                    {
                        if (regels[i][veldNr].Any(char.IsDigit))
                        {
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Verkent een stroom (bijvoorbeeld een bestand). De stroom moet zoekbaar zijn: de verkenning leest het meer dan één keer.
    /// </summary>
    /// <remarks>
    /// Deze methode leest de bron hoogstens drie keer door.
    /// <list type="bullet">
    /// <item>De eerste keer wordt de tekenset bepaald, tenzij die in de opties is opgegeven.</item>
    /// <item>De tweede keer worden de scheidingstekens geteld en de regellengtes vergeleken.</item>
    /// <item>De derde keer worden de voorbeeldregels ontleed, waaruit het aantal kolommen en de kopregel volgen.</item>
    /// </list>
    /// </remarks>
    /// <param name="stroom">De stroom om te verkennen (een zoekbare stroom).</param>
    /// <param name="opties">Optionele opties om de verkenning te sturen, zoals een afwijkende tekenset.</param>
    /// <param name="blokGrootte">Het aantal bytes dat per keer uit de stroom gelezen wordt.</param>
    /// <param name="grootsteRegel">De grootst toegestane regel, als een enkele regel hier langer is dan wordt een uitzondering gegooid.</param>
    /// <param name="ct">Een optioneel annuleringstoken.</param>
    /// <returns>De gevonden instellingen.</returns>
    /// <exception cref="ArgumentNullException">Als de stroom <see langword="null"/> is.</exception>
    /// <exception cref="ArgumentException">Als de stroom niet zoekbaar is.</exception>
    /// <exception cref="OperationCanceledException">Als het annuleringstoken geannuleerd wordt.</exception>
    public static TekstVerkenning VerkenStroom(
        Stream stroom, TekstVerkenOpties? opties = null, int blokGrootte = TekstRegelStroom.StandaardBlokGrootte, long grootsteRegel = BronGrenzen.GrootsteTekstregel,
        CancellationToken ct = default)
    {
        ArgumentNullException.ThrowIfNull(stroom);
        if (!stroom.CanRead || !stroom.CanSeek)
        {
            throw new ArgumentException("De stroom moet leesbaar en zoekbaar zijn: de verkenning leest het bestand meer dan één keer.", nameof(stroom));
        }
        opties ??= new TekstVerkenOpties();
        // Every pass starts again from this position, not from 0, so a stream positioned by the
        // caller is respected.
        long startpositie = stroom.Position;

        /* Eerste keer: bepaal de tekenset, tenzij die is opgegeven. */
        Encoding codering;
        bool isAanname;
        // An encoding given by the caller is never marked as an assumption.
        if (opties.Tekenset is { } afwijkend)
        {
            codering = afwijkend;
            isAanname = false;
        }
        else
        {
            TekstTekensetVerkenning voorgesteld = TekstTekensetHerkenner.HerkenStroom(stroom, blokGrootte, ct);
            codering = voorgesteld.Tekenset;
            isAanname = voorgesteld.IsAanname;
        }
        // Encoding detection consumed the stream, so it must be rewound before the second pass.
        stroom.Position = startpositie;

        /* Tweede keer: bepaal het scheidingsteken en of de regels evenlang zijn. Beide gebeuren in dezelfde keer:
         * het tellen van scheidingstekens en het meten van regellengtes vereisen geen eerdere uitkomsten. */
        int aantalRegels = 0;
        bool isEvenLang = true;
        int eersteLengte = 0;
        // The counter exists only when no separator is forced. The teller! after the loop relies
        // on this.
        TekstScheidingstekenHerkenner.Teller? teller =
            opties.Scheidingsteken is null ? new TekstScheidingstekenHerkenner.Teller() : null;
        TekstIndeling.Gescheiden? indelingVoorHerkenning = opties.Scheidingsteken is { } ingesteld
            ? new TekstIndeling.Gescheiden(ingesteld)
            : null;
        /* Bij een opgegeven scheidingsteken worden de verschillende veldaantallen per regel verzameld, tot er meer dan één gezien is;
         * het scheidingsteken geldt als zeker zolang alle regels evenveel velden hebben. */
        HashSet<int> aantallenGezien = new();
        foreach (string regel in TekstRegelStroom.LeesRegels(stroom, codering, blokGrootte, grootsteRegel, ct))
        {
            // Whitespace-only lines are neither counted nor measured.
            if (string.IsNullOrWhiteSpace(regel))
            {
                continue;
            }
            aantalRegels++;
            if (aantalRegels == 1)
            {
                // Lengths are in characters of physical lines. Quoted fields that span lines are
                // not merged in this pass.
                eersteLengte = regel.Length;
            }
            else if (regel.Length != eersteLengte)
            {
                isEvenLang = false;
            }
            teller?.Voeg(regel);
            // Parsing stops once two different field counts are seen; more would not change the
            // outcome.
            if (indelingVoorHerkenning is not null && aantallenGezien.Count <= 1)
            {
                aantallenGezien.Add(TekstRegelOntleder.Ontleed(regel, indelingVoorHerkenning).Count);
            }
        }
        char? scheidingsteken;
        bool isScheidingstekenZeker;
        if (opties.Scheidingsteken is { } afgedwongen)
        {
            scheidingsteken = afgedwongen;
            // A file with no lines leaves the set empty, so the forced separator still counts as
            // certain.
            isScheidingstekenZeker = aantallenGezien.Count <= 1;
        }
        else
        {
            TekstScheidingstekenVerkenning gevonden = teller!.Resultaat();
            scheidingsteken = gevonden.Scheidingsteken;
            isScheidingstekenZeker = gevonden.IsZeker;
        }
        TekstIndeling.Gescheiden? indeling = scheidingsteken is { } teken
            ? new TekstIndeling.Gescheiden(teken)
            : null;
        // Rewound again, because the second pass read to the end.
        stroom.Position = startpositie;
        /* Derde keer: lees de niet-lege regels opnieuw, voeg regels samen die binnen aanhalingstekens over meerdere regels lopen
         * en ontleed de eerste voorbeeldregels. */
        IEnumerable<string> nietLegeRegels = TekstRegelStroom.LeesRegels(stroom, codering, blokGrootte, grootsteRegel, ct)
            .Where(r => !string.IsNullOrWhiteSpace(r));
        // Without a separator each line is one field and no lines are merged.
        IEnumerable<string> logischeRegels = indeling is null
            ? nietLegeRegels
            : TekstRegelOntleder.SamenvoegLogischeRegelsLui(nietLegeRegels, indeling, grootsteRegel);
        // Take stops reading after 20 logical rows, so the third pass does not read the whole
        // file.
        IReadOnlyList<IReadOnlyList<string>> voorbeeld = logischeRegels
            .Take(VoorbeeldAantal)
            .Select(r => indeling is null ? new List<string> { r } : TekstRegelOntleder.Ontleed(r, indeling))
            .ToList();

        /* Het aantal kolommen is het grootste aantal velden in de voorbeeldregels. */
        int aantalKolommen = voorbeeld.Count > 0 ? voorbeeld.Max(r => r.Count) : 0;
        // An explicit option wins. The guess needs at least two rows.
        bool heeftKopregel = opties.HeeftKopregel ?? (voorbeeld.Count >= 2 && GokKopregel(voorbeeld));

        // A fixed line length is reported only when there is at least one line and all lines are
        // equally long; otherwise it is null.
        return new TekstVerkenning(
            codering, isAanname, indeling, isScheidingstekenZeker, heeftKopregel, aantalRegels > 0 && isEvenLang,
            aantalRegels > 0 && isEvenLang ? eersteLengte : null, aantalKolommen, voorbeeld);
    }
}
