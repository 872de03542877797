using System.Text;
using Alrevex.Import.Bron;

namespace Alrevex.Import.Tekst;

/// <summary>
/// De ontleding van losse regels: aan het scheidingsteken of aan de breedtes van een
/// indeling in vaste kolombreedten.
/// </summary>
public static class TekstRegelOntleder
{
    /// <summary>
    /// Splitst een regel in haar velden volgens de indeling: bij gescheiden het
    /// scheidingsteken (niet binnen aanhalingstekens), bij
    /// vaste breedte de kolommen. Het resultaat volgt de kolomvolgorde.
    /// </summary>
    public static IReadOnlyList<string> Ontleed(string regel, TekstIndeling indeling) =>
        indeling switch
        {
            TekstIndeling.Gescheiden gescheiden => OntleedGescheiden(regel, gescheiden),
            TekstIndeling.VasteBreedte vast => OntleedVasteBreedte(regel, vast),
            _ => throw new ArgumentOutOfRangeException(nameof(indeling), indeling, "Onbekende TekstIndeling."),
        };

    /// <summary>
    /// Voegt fysieke regels over regeleinden binnen aanhalingstekens samen tot <em>logische</em>
    /// regels: een logische regel eindigt pas als het aantal ongedubbelde aanhalingstekens erin
    /// die een veld openen of sluiten even is. Bij vaste breedte is elke fysieke regel zelf één
    /// logische regel — de stroom wordt ongewijzigd teruggegeven. Een logische regel groter dan
    /// <paramref name="grootsteRegel"/> wordt afgekeurd.
    /// </summary>
    public static IEnumerable<string> SamenvoegLogischeRegelsLui(
        IEnumerable<string> fysiekeRegels,
        TekstIndeling indeling,
        long grootsteRegel = BronGrenzen.GrootsteTekstregel)
    {
        ArgumentNullException.ThrowIfNull(fysiekeRegels);
        ArgumentNullException.ThrowIfNull(indeling);
        // Vaste breedte: geen aanhalingstekens, een regel is altijd een record; we geven de
        // stroom ongemoeid door.
        if (indeling is not TekstIndeling.Gescheiden gescheiden)
        {
            // The sequence is passed through as it is, without being read, and the limit is not
            // checked, because fixed width never uses it.
            return fysiekeRegels;
        }
        ArgumentOutOfRangeException.ThrowIfLessThan(grootsteRegel, 1L);
        // The iterator is a separate method, so the argument checks above throw at call time and
        // not at the first enumeration.
        return LuiSamenvoegen(fysiekeRegels, gescheiden.Aanhalingsteken, gescheiden.Scheidingsteken, grootsteRegel);
    }

    private static IEnumerable<string> LuiSamenvoegen(IEnumerable<string> fysiekeRegels, char aanhalingsteken, char scheidingsteken, long grootsteRegel)
    {
        StringBuilder? inAanbouw = null;
        var oneven = false;
        foreach (var fysiek in fysiekeRegels)
        {
            // De aanbouw telt mee met de `\n` die bij het aanhangen erbij komt, zodat een logische
            // regel gegarandeerd niet groter wordt dan de limiet.
            if ((inAanbouw == null ? 0L : inAanbouw.Length + 1L) + fysiek.Length > grootsteRegel)
            {
                throw TekstRegelStroom.RegelTeGroot(grootsteRegel);
            }
            if (inAanbouw == null)
            {
                inAanbouw = new StringBuilder(fysiek);
            }
            else
            {
                inAanbouw.Append('\n').Append(fysiek);
            }
            // The current state goes in because a quote can only open a field from outside quotes.
            // An odd count of boundaries flips the state.
            if (HeeftOnevenAantalOngedubbeldeAanhalingstekens(fysiek, aanhalingsteken, scheidingsteken, oneven))
            {
                oneven = !oneven;
            }
            // The logical line is complete only when the quotes are balanced; until then the next
            // physical line is appended after a '\n'.
            if (!oneven)
            {
                var logisch = inAanbouw.ToString();
                inAanbouw = null;
                yield return logisch;
            }
        }
        // Een niet-afgeronde rest (een aanhalingsteken nooit afgesloten) wordt als laatste
        // logische regel meegegeven.
        if (inAanbouw != null)
        {
            yield return inAanbouw.ToString();
        }
    }

    /// <remarks>
    /// Zoals in <see cref="OntleedGescheiden"/> opent een aanhalingsteken alleen aan het begin van een veld;
    /// <paramref name="binnen"/> zegt of de regel binnen aanhalingstekens begint.
    /// </remarks>
    private static bool HeeftOnevenAantalOngedubbeldeAanhalingstekens(string tekst, char aanhalingsteken, char scheidingsteken, bool binnen)
    {
        var aantal = 0;
        var i = 0;
        while (i < tekst.Length)
        {
            if (tekst[i] == aanhalingsteken)
            {
                // A doubled quote counts as an escape only inside a quoted field.
                if (binnen && i + 1 < tekst.Length && tekst[i + 1] == aanhalingsteken)
                {
                    i += 2; // een gedubbeld aanhalingsteken is geen grens
                    continue;
                }
                // Outside quotes, a quote counts only at the start of the line or right after the
                // separator. Inside quotes, any single quote closes the field.
                if (binnen || i == 0 || tekst[i - 1] == scheidingsteken)
                {
                    aantal++;
                    binnen = !binnen;
                }
            }
            i++;
        }
        return aantal % 2 != 0;
    }

    private static IReadOnlyList<string> OntleedGescheiden(string regel, TekstIndeling.Gescheiden indeling)
    {
        var velden = new List<string>();
        var huidig = new StringBuilder();
        var inAanhalingsteken = false;
        var i = 0;
        while (i < regel.Length)
        {
            var teken = regel[i];
            if (inAanhalingsteken)
            {
                if (teken == indeling.Aanhalingsteken)
                {
                    if (i + 1 < regel.Length && regel[i + 1] == indeling.Aanhalingsteken)
                    {
                        huidig.Append(indeling.Aanhalingsteken);
                        i += 2;
                    }
                    else
                    {
                        // After the closing quote, any further characters go into the same field
                        // until the next separator: "a"b,c gives "ab" and "c".
                        inAanhalingsteken = false;
                        i++;
                    }
                }
                else
                {
                    huidig.Append(teken);
                    i++;
                }
            }
            else if (teken == indeling.Aanhalingsteken && huidig.Length == 0)
            {
                // Begint een veld met een aanhalingsteken, dan staat het tussen aanhalingstekens: de
                // rest van het veld is letterlijk, het aanhalingsteken zelf valt weg. Een aanhalingsteken ná
                // andere tekst blijft een gewoon teken.
                inAanhalingsteken = true;
                i++;
            }
            else if (teken == indeling.Scheidingsteken)
            {
                // The separator is taken literally only outside quotes; inside quotes it reaches
                // the field through the branch above.
                velden.Add(huidig.ToString());
                huidig.Clear();
                i++;
            }
            else
            {
                huidig.Append(teken);
                i++;
            }
        }
        // The last field is always added, so an empty line gives one empty field and "a," gives
        // two fields.
        velden.Add(huidig.ToString());
        return velden;
    }

    private static IReadOnlyList<string> OntleedVasteBreedte(string regel, TekstIndeling.VasteBreedte indeling)
    {
        var velden = new List<string>(indeling.KolomBreedtes.Count);
        var positie = 0;
        foreach (var breedte in indeling.KolomBreedtes)
        {
            // Short lines are padded with empty fields. With widths [3, 4], "abcde" gives "abc"
            // and "de", and "ab" gives "ab" and "".
            velden.Add(positie >= regel.Length
                ? string.Empty
                : regel.Substring(positie, Math.Min(positie + breedte, regel.Length) - positie).Trim());
            positie += breedte;
        }
        return velden;
    }
}
