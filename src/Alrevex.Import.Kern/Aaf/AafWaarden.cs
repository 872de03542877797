/*
 * Turns the text of AAF fields into .NET values: dates with Julian or Gregorian calendar choice,
 * clock times, signed degree coordinates and offsets from universal time. Each Probeer method
 * trims its input, splits it on fixed separators and parses the parts with the invariant culture.
 * It then range-checks them and returns false on malformed text instead of throwing. The out value
 * is meaningful only when true comes back. Afwijking builds on ProbeerOffset and adds a
 * summer-time amount picked by a time-kind code, or returns null. No state is shared between the
 * methods.
 */
using System.Globalization;
using Alrevex.Import.Uitwissel;

namespace Alrevex.Import.Aaf;

/// <summary>
/// Leest de waarden van AAF-velden: datum, tijd, coördinaat en afwijking.
/// </summary>
public static class AafWaarden
{
    /// <summary>
    /// Leest een datum als dag.maand.jaar, met eventueel een <c>j</c> (juliaans) of <c>g</c>
    /// (gregoriaans) erachter; zonder die letter geldt vóór 15 oktober 1582 de juliaanse kalender.
    /// </summary>
    public static bool ProbeerDatum(string tekst, out DateTime datum)
    {
        datum = default;
        string schoon = tekst.Trim();
        if (schoon.Length == 0)
        {
            return false;
        }

        // The last character decides the calendar, and it is stripped only when it is j or g, so
        // "1.2.1500" keeps its final digit.
        char letter = char.ToLowerInvariant(schoon[^1]);
        bool juliaansOpgegeven = letter == 'j';
        bool gregoriaans = letter == 'g';
        if (juliaansOpgegeven || gregoriaans)
        {
            schoon = schoon[..^1];
        }

        string[] onderdelen = schoon.Split('.');
        if (onderdelen.Length != 3)
        {
            return false;
        }

        if (!int.TryParse(onderdelen[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out int dag)
            || !int.TryParse(onderdelen[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out int maand)
            || !int.TryParse(onderdelen[2], NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out int jaar))
        {
            return false;
        }

        // The year may carry a sign but must be at least 1. The upper bound for the day is left to
        // the DateTime constructor below.
        if (jaar < 1 || maand is < 1 or > 12 || dag < 1)
        {
            return false;
        }

        // Without a letter, the reform date decides. For example, "14.10.1582" counts as Julian
        // and becomes the Gregorian DateTime of 24 October 1582, while "14.10.1582g" stays 14
        // October.
        bool juliaans = juliaansOpgegeven || (!gregoriaans && IsVoorDeKalenderhervorming(jaar, maand, dag));
        try
        {
            datum = juliaans
                ? new DateTime(jaar, maand, dag, new JulianCalendar())
                : new DateTime(jaar, maand, dag);
            return true;
        }
        catch (ArgumentOutOfRangeException)
        {
            return false;
        }
    }

    /// <summary>
    /// <c>true</c> voor een datum vóór de gregoriaanse kalenderhervorming van 15 oktober 1582.
    /// </summary>
    private static bool IsVoorDeKalenderhervorming(int jaar, int maand, int dag)
    {
        // Compares year first, then month, then day, so 14 October 1582 and every earlier date
        // give true.
        return jaar < 1582 || (jaar == 1582 && (maand < 10 || (maand == 10 && dag < 15)));
    }

    /// <summary>
    /// Leest een tijd als uren, minuten en seconden, gescheiden door <c>:</c> of <c>h</c>.
    /// </summary>
    public static bool ProbeerTijd(string tekst, out TimeSpan tijd)
    {
        tijd = default;
        // A lowercase h counts as a separator, so "14h30" equals "14:30". A trailing separator, as
        // in "14h", is dropped, leaving hours only.
        string schoon = tekst.Trim().Replace('h', ':');
        if (schoon.EndsWith(':'))
        {
            schoon = schoon[..^1];
        }

        if (schoon.Length == 0)
        {
            return false;
        }

        string[] onderdelen = schoon.Split(':');
        // Split always yields at least one part, so in practice only more than three parts are
        // rejected here.
        if (onderdelen.Length is < 1 or > 3)
        {
            return false;
        }

        if (!int.TryParse(onderdelen[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out int uren))
        {
            return false;
        }

        int minuten = 0;
        int seconden = 0;
        if (onderdelen.Length > 1 && !int.TryParse(onderdelen[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out minuten))
        {
            return false;
        }

        if (onderdelen.Length > 2 && !int.TryParse(onderdelen[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out seconden))
        {
            return false;
        }

        // Hours up to 24 pass, so "24:00" yields a TimeSpan of one whole day.
        if (uren is < 0 or > 24 || minuten is < 0 or > 59 || seconden is < 0 or > 59)
        {
            return false;
        }

        tijd = new TimeSpan(uren, minuten, seconden);
        return true;
    }

    /// <summary>
    /// Leest een coördinaat als graden, richtingsletter en minuten (eventueel met seconden); zonder
    /// richtingsletter wordt alleen nul aanvaard.
    /// </summary>
    public static bool ProbeerCoordinaat(string tekst, char positief, char negatief, double maximum, out double graden)
    {
        graden = 0;
        // The text is lowercased before the search, so the direction letters passed in must be
        // lowercase to match.
        string schoon = tekst.Trim().ToLowerInvariant();
        if (schoon.Length == 0)
        {
            return false;
        }

        int richting = schoon.IndexOfAny([positief, negatief]);
        if (richting < 0)
        {
            // Without a direction letter only zero is accepted. Colons are removed first, so
            // "0:00" parses as 0.
            return double.TryParse(schoon.Replace(":", ""), NumberStyles.Float, CultureInfo.InvariantCulture, out double nul) && nul == 0;
        }

        if (!int.TryParse(schoon[..richting], NumberStyles.Integer, CultureInfo.InvariantCulture, out int geheel))
        {
            return false;
        }

        string resttekst = schoon[(richting + 1)..];
        int minuten = 0;
        int seconden = 0;
        if (resttekst.Length > 0)
        {
            string[] onderdelen = resttekst.Split(':');
            if (onderdelen.Length > 2)
            {
                return false;
            }

            if (!int.TryParse(onderdelen[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out minuten))
            {
                return false;
            }

            if (onderdelen.Length > 1 && !int.TryParse(onderdelen[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out seconden))
            {
                return false;
            }
        }

        // The degree part must not be negative. The sign comes only from the direction letter.
        if (geheel < 0 || minuten is < 0 or > 59 || seconden is < 0 or > 59)
        {
            return false;
        }

        // Example: "4w53:30" with negatief w gives 4 + 53/60 + 30/3600 = 4.8917, then negated to
        // -4.8917.
        graden = geheel + minuten / 60.0 + seconden / 3600.0;
        if (schoon[richting] == negatief)
        {
            graden = -graden;
        }

        // The sign is applied before this check, so the maximum bounds both directions. On false,
        // graden still holds the computed value.
        return Math.Abs(graden) <= maximum;
    }

    /// <summary>
    /// Bepaalt de afwijking van de wereldtijd uit het offsetveld en de tijdsoort; bij tijdsoort
    /// <c>L</c> de plaatselijke middentijd uit de lengtegraad. <c>null</c> als dat niet lukt.
    /// </summary>
    public static TimeSpan? Afwijking(string? offsetTekst, string tijdsoort, double? lengtegraad)
    {
        string soort = tijdsoort.Trim();
        // For kind L the offset text is ignored. The result comes from
        // CexfTijdHelper.LmtAfwijking, or is null when no longitude is given.
        if (soort is "L" or "l")
        {
            return lengtegraad is not double graden
                ? null
                : CexfTijdHelper.LmtAfwijking(graden);
        }

        if (offsetTekst is null || !ProbeerOffset(offsetTekst, out TimeSpan offset))
        {
            return null;
        }

        // Example: offset "1he" with kind "1" gives 1 h + 1 h = 2 h. Codes not listed add nothing.
        TimeSpan zomertijd = soort switch
        {
            "1" or "w" or "W" => TimeSpan.FromHours(1),
            "2" => TimeSpan.FromHours(2),
            "h" or "H" => TimeSpan.FromMinutes(30),
            _ => TimeSpan.Zero,
        };

        return offset + zomertijd;
    }

    /// <summary>
    /// Leest een tijdafstand als uren, <c>h</c>, richting <c>e</c> of <c>w</c> en minuten (eventueel
    /// met seconden).
    /// </summary>
    public static bool ProbeerOffset(string tekst, out TimeSpan offset)
    {
        offset = default;
        string schoon = tekst.Trim().ToLowerInvariant();

        int uurletter = schoon.IndexOf('h');
        if (uurletter < 0)
        {
            return false;
        }

        if (!int.TryParse(schoon[..uurletter], NumberStyles.Integer, CultureInfo.InvariantCulture, out int uren))
        {
            return false;
        }

        string resttekst = schoon[(uurletter + 1)..];
        bool negatief = false;
        // The e or w after h is optional, and without it the offset is positive. For example,
        // "5hw30" gives minus 5:30.
        if (resttekst.Length > 0 && (resttekst[0] == 'e' || resttekst[0] == 'w'))
        {
            negatief = resttekst[0] == 'w';
            resttekst = resttekst[1..];
        }

        int minuten = 0;
        int seconden = 0;
        if (resttekst.Length > 0)
        {
            string[] onderdelen = resttekst.Split(':');
            if (onderdelen.Length > 2)
            {
                return false;
            }

            if (!int.TryParse(onderdelen[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out minuten))
            {
                return false;
            }

            if (onderdelen.Length > 1 && !int.TryParse(onderdelen[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out seconden))
            {
                return false;
            }
        }

        // "-5h" parses to -5 hours and is rejected here, because only the w letter may make an
        // offset negative.
        if (uren is < 0 or > 14 || minuten is < 0 or > 59 || seconden is < 0 or > 59)
        {
            return false;
        }

        offset = new TimeSpan(uren, minuten, seconden);
        if (negatief)
        {
            offset = -offset;
        }

        return true;
    }
}
