using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Alrevex.Import.Tekst;

/// <summary>
/// Probeert tekstwaarden als coördinaat (graden) te interpreteren: als decimale graden, met ingesloten orientatie (bv 52N 6O), zonder
/// graadsteken en als DDMMSS.
/// </summary>
public static partial class TekstCoordinaatWaarden
{
    /// <summary>
    /// Cache van patronen voor <see cref="GraadMinuutLetterPatroon"/>, met het paar orientatieletters als sleutel.
    /// </summary>
    private static readonly ConcurrentDictionary<(char Positief, char Negatief), Regex> GraadMinuutLetterPatronen = new();

    /// <summary>
    /// Probeert de tekst als coördinaat te interpreteren: eerst met orientatieletter, dan als DDMMSS,
    /// dan als decimale graden.
    /// </summary>
    /// <param name="tekst">De tekst.</param>
    /// <param name="positief">Orientatie voor het noorden en oosten.</param>
    /// <param name="negatief">Orientatie voor het zuiden en westen.</param>
    /// <param name="maximum">De maximumwaarde van de graden (bijvoorbeeld 180 voor longitude en 90 voor latitude).</param>
    /// <param name="omkerenTeken">Of het teken van gevonden decimale graden omgekeerd moet worden.</param>
    /// <param name="graden">De gevonden waarde in graden, of 0 als er niets gevonden is.</param>
    /// <returns>Of de tekst als coördinaat geïnterpreteerd kan worden.</returns>
    public static bool Probeer(string tekst, char positief, char negatief, double maximum, bool omkerenTeken, out double graden)
    {
        graden = 0;
        string opgeschoond = tekst.Trim();
        if (opgeschoond.Length == 0)
        {
            return false;
        }
        // The order matters. The letter form rejects 6–7 digit strings so that DDMMSS gets them,
        // and decimal degrees are tried last.
        if (ProbeerGraadMinuutLetter(opgeschoond, positief, negatief, maximum, out graden))
        {
            return true;
        }
        if (ProbeerDdmmss(opgeschoond, positief, negatief, maximum, out graden))
        {
            return true;
        }
        // omkerenTeken applies only here. The letter and DDMMSS forms carry their own sign.
        if (ProbeerDecimaleGraden(opgeschoond, maximum, out graden))
        {
            if (omkerenTeken)
            {
                graden = -graden;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Probeert de tekst als decimale graden te interpreteren (met komma of punt, optioneel een teken vooraf).
    /// Cijferreeksen zonder scheidingsteken (bv '520000') worden los geprobeerd via <see cref="ProbeerDdmmss"/>.
    /// </summary>
    /// <param name="tekst">De tekst.</param>
    /// <param name="maximum">De maximale absolute waarde in graden.</param>
    /// <param name="graden">De waarde als het gevonden is; anders 0.</param>
    /// <returns>Of het gelukt is om tekst te interpreteren.</returns>
    public static bool ProbeerDecimaleGraden(string tekst, double maximum, out double graden)
    {
        graden = 0;
        string opgeschoond = tekst.Trim();
        if (opgeschoond.Length == 0)
        {
            return false;
        }
        // The pattern rejects exponents, group separators and NaN or Infinity, which
        // NumberStyles.Float would otherwise accept, e.g. "1e2".
        if (!DecimaalGetalPatroon().IsMatch(opgeschoond))
        {
            return false;
        }
        // A decimal comma is accepted: "52,37" parses as 52.37.
        if (!double.TryParse(opgeschoond.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out graden))
        {
            return false;
        }
        // A value of exactly maximum is allowed, so "90" is a valid latitude.
        return Math.Abs(graden) <= maximum;
    }

    /// <summary>
    /// Probeert de tekst te interpreteren als graden met optioneel minuten en seconden, met of zonder graad-, minuut- en
    /// secondeteken (bijvoorbeeld 52°21'13"N of 6°44'25"O), en precies één orientatieletter voor, tussen of achter.
    /// </summary>
    /// <param name="tekst">De tekst.</param>
    /// <param name="positief">Orientatie voor het noorden en oosten.</param>
    /// <param name="negatief">Orientatie voor het zuiden en westen.</param>
    /// <param name="maximum">De maximumwaarde in graden (bijvoorbeeld 180 voor longitude en 90 voor latitude).</param>
    /// <param name="graden">De waarde; of 0 als het niet gelukt is.</param>
    /// <returns>Of de tekst geïnterpreteerd kon worden.</returns>
    public static bool ProbeerGraadMinuutLetter(string tekst, char positief, char negatief, double maximum, out double graden)
    {
        graden = 0;
        string opgeschoond = tekst.Trim();

        if (opgeschoond.Length == 0)
        {
            return false;
        }

        // Zes of zeven cijfers aaneen zijn DDMMSS: die blijven voor ProbeerDdmmss.
        if (DdmmssPatroon().IsMatch(opgeschoond))
        {
            return false;
        }

        Match match = GraadMinuutLetterPatroon(positief, negatief).Match(opgeschoond);
        if (!match.Success)
        {
            return false;
        }

        // Exactly one letter is required. A bare number falls through to the later forms, and two
        // letters are rejected.
        List<Group> letterGroepen = new Group[]
        {
            match.Groups["letterVoor"],
            match.Groups["letterTussen"],
            match.Groups["letterNa"],
        }.Where(g => g.Success && g.Value.Length > 0).ToList();

        if (letterGroepen.Count != 1)
        {
            return false;
        }

        char letter = letterGroepen[0].Value[0];

        // The groups allow at most 3 and 2 digits, so these parses cannot overflow.
        if (!int.TryParse(match.Groups["graad"].Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int graad))
        {
            return false;
        }

        string minuutTekst = match.Groups["minuut"].Value;
        string secondeTekst = match.Groups["seconde"].Value;
        int minuut = minuutTekst.Length > 0 ? int.Parse(minuutTekst, CultureInfo.InvariantCulture) : 0;
        int seconde = secondeTekst.Length > 0 ? int.Parse(secondeTekst, CultureInfo.InvariantCulture) : 0;

        if (graad < 0 || minuut is < 0 or > 59 || seconde is < 0 or > 59)
        {
            return false;
        }

        // Example: 52°21'13"N gives 52 + 21/60 + 13/3600 ≈ 52.3536.
        graden = graad + minuut / 60.0 + seconde / 3600.0;
        // The letter is compared case-insensitively. The positive letter keeps the value positive.
        if (char.ToUpperInvariant(letter) == char.ToUpperInvariant(negatief))
        {
            graden = -graden;
        }

        return Math.Abs(graden) <= maximum;
    }

    /// <summary>
    /// Probeert de tekst als DDMMSS of DDDMMSS te interpreteren (bijvoorbeeld 524700, 0060000, 485215N), met optioneel een
    /// orientatieletter achteraan. De laatste vier cijfers zijn de minuten en seconden, de rest de graden.
    /// </summary>
    /// <param name="tekst">De tekst.</param>
    /// <param name="positief">Orientatie voor het noorden en oosten.</param>
    /// <param name="negatief">Orientatie voor het zuiden en westen.</param>
    /// <param name="maximum">De maximumwaarde in graden (bijvoorbeeld 180 voor longitude en 90 voor latitude).</param>
    /// <param name="graden">De waarde; of 0 als het niet lukt.</param>
    /// <returns>Of de tekst als DDMMSS geïnterpreteerd kan worden binnen het opgegeven maximum.</returns>
    public static bool ProbeerDdmmss(string tekst, char positief, char negatief, double maximum, out double graden)
    {
        graden = 0;
        string opgeschoond = tekst.Trim();

        Match match = DdmmssPatroon().Match(opgeschoond);
        if (!match.Success)
        {
            return false;
        }

        string cijfers = match.Groups["cijfers"].Value;
        string letterTekst = match.Groups["letter"].Value;
        int lengte = cijfers.Length;
        if (lengte is not (6 or 7))
        {
            return false;
        }

        // The last four digits are minutes and seconds. "524700" gives 52 + 47/60 ≈ 52.7833, and
        // "0060000" gives 6.0.
        int indexMinuut = lengte - 4;
        int indexSeconde = lengte - 2;
        int graad = int.Parse(cijfers[..indexMinuut], CultureInfo.InvariantCulture);
        int minuut = int.Parse(cijfers[indexMinuut..indexSeconde], CultureInfo.InvariantCulture);
        int seconde = int.Parse(cijfers[indexSeconde..], CultureInfo.InvariantCulture);
        if (minuut is < 0 or > 59 || seconde is < 0 or > 59)
        {
            return false;
        }

        graden = graad + minuut / 60.0 + seconde / 3600.0;
        // A leading minus negates the value, and a negative letter negates it again.
        if (match.Groups["teken"].Value == "-")
        {
            graden = -graden;
        }
        if (letterTekst.Length > 0)
        {
            if (char.ToUpperInvariant(letterTekst[0]) == char.ToUpperInvariant(negatief))
            {
                graden = -graden;
            }
            else if (char.ToUpperInvariant(letterTekst[0]) != char.ToUpperInvariant(positief))
            {
                return false;
            }
        }

        return Math.Abs(graden) <= maximum;
    }

    [GeneratedRegex(@"^[+-]?\d+([.,]\d+)?$")]
    private static partial Regex DecimaalGetalPatroon();

    /// <summary>
    /// Haalt een patroon op uit <see cref="GraadMinuutLetterPatronen"/> dan wel maakt deze aan en retourneert deze.
    /// </summary>
    /// <param name="positief">Orientatie voor het noorden en oosten.</param>
    /// <param name="negatief">Orientatie voor het zuiden en westen.</param>
    /// <returns>Het patroon.</returns>
    private static Regex GraadMinuutLetterPatroon(char positief, char negatief)
    {
        // The pattern depends on the letter pair and is built at runtime, so it is cached per
        // pair.
        return GraadMinuutLetterPatronen.GetOrAdd((positief, negatief), sleutel => MaakGraadMinuutLetterPatroon(sleutel.Positief, sleutel.Negatief));
    }

    /// <summary>
    /// Maakt een nieuw patroon met de gegeven orientatieletters, in hoofd- en kleine letters.
    /// </summary>
    /// <param name="positief">Orientatie voor het noorden en oosten.</param>
    /// <param name="negatief">Orientatie voor het zuiden en westen.</param>
    /// <returns>Het patroon.</returns>
    private static Regex MaakGraadMinuutLetterPatroon(char positief, char negatief)
    {
        // Both cases of both letters are listed, so only the letters match case-insensitively.
        string alleLetters = $"{char.ToUpperInvariant(positief)}{char.ToUpperInvariant(negatief)}{
            char.ToLowerInvariant(positief)}{char.ToLowerInvariant(negatief)}";
        string letterTeken = "[" + Regex.Escape(alleLetters) + "]";
        // °, o and O are all accepted as the degree mark. Minutes and seconds are optional.
        return new Regex(
            $@"^(?<letterVoor>{letterTeken})?\s*(?<graad>\d{{1,3}})\s*(?<letterTussen>{letterTeken})?" +
            $@"\s*[°oO]?\s*(?<minuut>\d{{1,2}})?\s*[:'’]?\s*(?<seconde>\d{{1,2}})?\s*[""”]?" +
            $@"\s*(?<letterNa>{letterTeken})?$");
    }

    [GeneratedRegex(@"^(?<teken>[+-])?(?<cijfers>\d{6,7})\s*(?<letter>[A-Za-z])?$")]
    private static partial Regex DdmmssPatroon();
}
