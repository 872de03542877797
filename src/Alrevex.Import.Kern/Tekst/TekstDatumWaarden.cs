namespace Alrevex.Import.Tekst;

using System.Globalization;
using System.Text.RegularExpressions;

/// <summary>
/// Leest datums die als tekst in een kolom staan.
/// </summary>
/// <remarks>
/// Drie vormen worden herkend, alle zonder cultuur-afhankelijkheid: een
/// maandnaam ("31 mei 1408", "May 31, 2024"), ISO 8601 (<c>2024-06-15</c>) en
/// cijfers gescheiden door <c>/ - .</c>. Bij cijfers bepaalt de volgorde die
/// <see cref="TekstDatumVerkenner"/> uit de hele kolom heeft afgeleid.
/// </remarks>
public static partial class TekstDatumWaarden
{
    /// <summary>
    /// Keys match case-insensitively; a dot after an abbreviation such as "mrt." stays outside the
    /// captured month, so it never has to be a key.
    /// </summary>
    private static readonly Dictionary<string, int> Maandnamen =
        new(StringComparer.OrdinalIgnoreCase)
        {
            ["jan"] = 1, ["january"] = 1, ["januari"] = 1,
            ["feb"] = 2, ["february"] = 2, ["februari"] = 2,
            ["mar"] = 3, ["march"] = 3, ["mrt"] = 3, ["maart"] = 3,
            ["apr"] = 4, ["april"] = 4,
            ["may"] = 5, ["mei"] = 5,
            ["jun"] = 6, ["june"] = 6, ["juni"] = 6,
            ["jul"] = 7, ["july"] = 7, ["juli"] = 7,
            ["aug"] = 8, ["august"] = 8, ["augustus"] = 8,
            ["sep"] = 9, ["sept"] = 9, ["september"] = 9,
            ["oct"] = 10, ["october"] = 10, ["okt"] = 10, ["oktober"] = 10,
            ["nov"] = 11, ["november"] = 11,
            ["dec"] = 12, ["december"] = 12,
        };

    /// <summary>Haalt een datum uit <paramref name="tekst"/>; de tijd blijft buiten beeld.</summary>
    /// <param name="volgorde">
    /// Nodig voor cijferdatums; zonder levert een cijferdatum <see langword="false"/> op.
    /// </param>
    public static bool Probeer(string tekst, TekstDatumVolgorde? volgorde, out DateTime datum)
    {
        datum = default;
        // The value is trimmed once here; a blank value never reaches the patterns.
        var schoon = tekst.Trim();
        if (schoon.Length == 0)
            return false;

        // De volgorde gaat over maand, dag en jaar van cijferdatums; een
        // maandnaam staat er los van en gaat altijd voor.
        return ProbeerMetMaandnaam(schoon, out datum)
            || ProbeerIso(schoon, out datum)
            || (volgorde is { } v && ProbeerNumeriekMetVolgorde(schoon, v, out datum));
    }

    /// <summary>Herkent een maandnaam; onbekend geeft <see langword="false"/>.</summary>
    public static bool ProbeerMetMaandnaam(string tekst, out DateTime datum)
    {
        datum = default;

        // Day-first is tried before month-first. The patterns are not anchored, so a date inside
        // longer text also matches.
        var match = DagEerstPatroon().Match(tekst);
        string maand;
        int dag;
        int jaar;
        if (match.Success)
        {
            maand = match.Groups["maand"].Value;
            // The groups hold only one or two digits and exactly four digits, so int.Parse cannot
            // fail here.
            dag = int.Parse(match.Groups["dag"].Value, CultureInfo.InvariantCulture);
            jaar = int.Parse(match.Groups["jaar"].Value, CultureInfo.InvariantCulture);
        }
        else
        {
            match = MaandnaamEerstPatroon().Match(tekst);
            if (!match.Success)
                return false;
            maand = match.Groups["maand"].Value;
            dag = int.Parse(match.Groups["dag"].Value, CultureInfo.InvariantCulture);
            jaar = int.Parse(match.Groups["jaar"].Value, CultureInfo.InvariantCulture);
        }

        // An unknown month word gives false, and so does an impossible day such as "31 feb 2024".
        return Maandnamen.TryGetValue(maand, out var m) && ProbeerBouwen(jaar, m, dag, out datum);
    }

    /// <summary><c>2024-06-15</c>, de ISO 8601-vorm.</summary>
    public static bool ProbeerIso(string tekst, out DateTime datum)
    {
        datum = default;
        // "2024-06-15" also fits the three-number pattern, so callers that care about order must
        // try this form first.
        var match = IsoPatroon().Match(tekst);
        if (!match.Success)
            return false;

        var jaar = int.Parse(match.Groups["jaar"].Value, CultureInfo.InvariantCulture);
        var maand = int.Parse(match.Groups["maand"].Value, CultureInfo.InvariantCulture);
        var dag = int.Parse(match.Groups["dag"].Value, CultureInfo.InvariantCulture);
        return ProbeerBouwen(jaar, maand, dag, out datum);
    }

    /// <summary>
    /// Cijfers gescheiden door <c>/ - .</c>, uitgelegd volgens de volgorde
    /// die de verkenner uit de kolom heeft afgeleid.
    /// </summary>
    public static bool ProbeerNumeriekMetVolgorde(
        string tekst, TekstDatumVolgorde volgorde, out DateTime datum)
    {
        datum = default;
        // Trimmed again because this method is also called directly, not only through Probeer.
        var schoon = tekst.Trim();

        int jaar;
        int maand;
        int dag;
        // A value with separators never falls through to the concatenated form, even when its
        // numbers give no valid date.
        if (ProbeerDrieGetallen(schoon, out var eerste, out var tweede, out var derde))
        {
            // Geordend naar (jaar, maand, dag).
            (jaar, maand, dag) = Herschik(eerste, tweede, derde, volgorde);
        }
        else if (!ProbeerAaneengeschrevenGetallen(schoon, volgorde, out jaar, out maand, out dag))
        {
            return false;
        }

        // The century rule applies after reordering, so it works on the year whatever its
        // position; a four-digit year such as 1408 is left as it is.
        jaar = MetEeuwgrens(jaar);
        return ProbeerBouwen(jaar, maand, dag, out datum);
    }

    /// <summary>
    /// a, b and c are in the order of the text. With DagMaandJaar, "31/05/1408" becomes (1408, 5,
    /// 31).
    /// </summary>
    private static (int jaar, int maand, int dag) Herschik(
        int a, int b, int c, TekstDatumVolgorde volgorde) => volgorde switch
        {
            TekstDatumVolgorde.DagMaandJaar => (c, b, a),
            TekstDatumVolgorde.MaandDagJaar => (c, a, b),
            TekstDatumVolgorde.JaarMaandDag => (a, b, c),
            _ => throw new ArgumentOutOfRangeException(
                nameof(volgorde), volgorde, "Onbekende TekstDatumVolgorde."),
        };

    /// <summary>
    /// Een jaar van twee cijfers is 19xx vanaf 70 en 20xx daaronder.
    /// </summary>
    private static int MetEeuwgrens(int jaar) =>
        jaar is >= 0 and < 100 ? jaar + (jaar >= 70 ? 1900 : 2000) : jaar;

    /// <summary>
    /// Drie getallen van één tot vier cijfers, gescheiden door <c>/ - .</c>.
    /// </summary>
    internal static bool ProbeerDrieGetallen(string tekst, out int a, out int b, out int c)
    {
        a = b = c = 0;
        // Each group has at most four digits, so int.Parse cannot overflow. The match is not
        // anchored, so extra text around the numbers is ignored.
        var match = DrieGetallenPatroon().Match(tekst);
        if (!match.Success)
            return false;

        a = int.Parse(match.Groups["a"].Value, CultureInfo.InvariantCulture);
        b = int.Parse(match.Groups["b"].Value, CultureInfo.InvariantCulture);
        c = int.Parse(match.Groups["c"].Value, CultureInfo.InvariantCulture);
        return true;
    }

    /// <summary>Zes of acht cijfers aaneen: JJJJMMDD, DDMMJJJJ of MMDDJJJJ.</summary>
    private static bool ProbeerAaneengeschrevenGetallen(
        string tekst, TekstDatumVolgorde volgorde,
        out int jaar, out int maand, out int dag)
    {
        jaar = maand = dag = 0;
        // Six digits give a two-digit year and eight digits a four-digit year. With DagMaandJaar,
        // "150624" gives day 15, month 6 and year 24, which MetEeuwgrens turns into 2024.
        if (tekst.Length is not (6 or 8) || !tekst.All(char.IsAsciiDigit))
            return false;

        static int Getal(string d, int begin, int lengte) =>
            int.Parse(d.AsSpan(begin, lengte), NumberStyles.Integer, CultureInfo.InvariantCulture);

        // JJJJ is vier of twee cijfers; de rest volgt uit de lengte.
        var jaarLengte = tekst.Length - 4;
        switch (volgorde)
        {
            case TekstDatumVolgorde.JaarMaandDag:
                jaar = Getal(tekst, 0, jaarLengte);
                maand = Getal(tekst, jaarLengte, 2);
                dag = Getal(tekst, jaarLengte + 2, 2);
                break;
            case TekstDatumVolgorde.DagMaandJaar:
                dag = Getal(tekst, 0, 2);
                maand = Getal(tekst, 2, 2);
                jaar = Getal(tekst, 4, jaarLengte);
                break;
            case TekstDatumVolgorde.MaandDagJaar:
                maand = Getal(tekst, 0, 2);
                dag = Getal(tekst, 2, 2);
                jaar = Getal(tekst, 4, jaarLengte);
                break;
            default:
                throw new ArgumentOutOfRangeException(
                    nameof(volgorde), volgorde, "Onbekende TekstDatumVolgorde.");
        }

        return true;
    }

    private static bool ProbeerBouwen(int jaar, int maand, int dag, out DateTime datum)
    {
        datum = default;
        // The month is checked before DaysInMonth, which throws for a month outside 1–12.
        // DaysInMonth takes leap years into account, so 29 February passes only in a leap year. No
        // year can go above 9999, because every year comes from at most four digits.
        if (jaar < 1 || maand is < 1 or > 12 || dag < 1 ||
            dag > DateTime.DaysInMonth(jaar, maand))
        {
            return false;
        }

        datum = new DateTime(jaar, maand, dag);
        return true;
    }

    /// <summary>
    /// An optional dot and comma may follow the month word, as in "31 mei. 1408" or "31 May, 2024".
    /// </summary>
    [GeneratedRegex(@"(?<dag>\d{1,2})\s+(?<maand>[A-Za-zë]+)\.?,?\s+(?<jaar>\d{4})")]
    private static partial Regex DagEerstPatroon();

    [GeneratedRegex(@"(?<maand>[A-Za-zë]+)\.?\s+(?<dag>\d{1,2}),?\s+(?<jaar>\d{4})")]
    private static partial Regex MaandnaamEerstPatroon();

    [GeneratedRegex(@"(?<jaar>\d{4})-(?<maand>\d{1,2})-(?<dag>\d{1,2})")]
    private static partial Regex IsoPatroon();

    [GeneratedRegex(@"(?<a>\d{1,4})[/\-.](?<b>\d{1,4})[/\-.](?<c>\d{1,4})")]
    private static partial Regex DrieGetallenPatroon();
}
