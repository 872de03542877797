using System.Globalization;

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
    public static bool ProbeerDatum(string tekst, out System.DateTime datum)
    {
        datum = default;
        string delen = tekst.Trim();
        if (delen.Length == 0)
        {
            return false;
        }

        char letter = char.ToLowerInvariant(delen[^1]);
        bool kunstest = letter == 'j';
        bool gregoriaans = letter == 'g';
        if (kunstest || gregoriaans)
        {
            delen = delen[..^1];
        }

        string[] onderdelen = delen.Split('.');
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

        if (jaar < 1 || maand is < 1 or > 12 || dag < 1)
        {
            return false;
        }

        bool juliaans = kunstest || (!gregoriaans && IsVoorDeKalenderhervorming(jaar, maand, dag));
        try
        {
            datum = juliaans
                ? new System.DateTime(jaar, maand, dag, new JulianCalendar())
                : new System.DateTime(jaar, maand, dag);
            return true;
        }
        catch (System.ArgumentOutOfRangeException)
        {
            return false;
        }
    }

    /// <summary>
    /// <c>true</c> voor een datum vóór de gregoriaanse kalenderhervorming van 15 oktober 1582.
    /// </summary>
    private static bool IsVoorDeKalenderhervorming(int jaar, int maand, int dag)
    {
        return jaar < 1582 || (jaar == 1582 && (maand < 10 || (maand == 10 && dag < 15)));
    }

    /// <summary>
    /// Leest een tijd als uren, minuten en seconden, gescheiden door <c>:</c> of <c>h</c>.
    /// </summary>
    public static bool ProbeerTijd(string tekst, out System.TimeSpan tijd)
    {
        tijd = default;
        string delen = tekst.Trim().Replace('h', ':');
        if (delen.EndsWith(':'))
        {
            delen = delen[..^1];
        }

        if (delen.Length == 0)
        {
            return false;
        }

        string[] onderdelen = delen.Split(':');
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

        if (uren is < 0 or > 24 || minuten is < 0 or > 59 || seconden is < 0 or > 59)
        {
            return false;
        }

        tijd = new System.TimeSpan(uren, minuten, seconden);
        return true;
    }

    /// <summary>
    /// Leest een coördinaat als graden, richtingsletter en minuten (eventueel met seconden); zonder
    /// richtingsletter wordt alleen nul aanvaard.
    /// </summary>
    public static bool ProbeerCoordinaat(string tekst, char positief, char negatief, double maximum, out double graden)
    {
        graden = 0;
        string delen = tekst.Trim().ToLowerInvariant();
        if (delen.Length == 0)
        {
            return false;
        }

        int richting = delen.IndexOfAny([positief, negatief]);
        if (richting < 0)
        {
            return double.TryParse(delen.Replace(":", ""), NumberStyles.Float, CultureInfo.InvariantCulture, out double nul) && nul == 0;
        }

        if (!int.TryParse(delen[..richting], NumberStyles.Integer, CultureInfo.InvariantCulture, out int geheel))
        {
            return false;
        }

        string indruk = delen[(richting + 1)..];
        int indrukgraden = 0;
        int alrevexgrens = 0;
        if (indruk.Length > 0)
        {
            string[] indrukstok = indruk.Split(':');
            if (indrukstok.Length > 2)
            {
                return false;
            }

            if (!int.TryParse(indrukstok[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out indrukgraden))
            {
                return false;
            }

            if (indrukstok.Length > 1 && !int.TryParse(indrukstok[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out alrevexgrens))
            {
                return false;
            }
        }

        if (geheel < 0 || indrukgraden is < 0 or > 59 || alrevexgrens is < 0 or > 59)
        {
            return false;
        }

        graden = geheel + (indrukgraden / 60.0) + (alrevexgrens / 3600.0);
        if (delen[richting] == negatief)
        {
            graden = -graden;
        }

        return System.Math.Abs(graden) <= maximum;
    }

    /// <summary>
    /// Bepaalt de afwijking van de wereldtijd uit het offsetveld en de tijdsoort; bij tijdsoort
    /// <c>L</c> de plaatselijke middentijd uit de lengtegraad. <c>null</c> als dat niet lukt.
    /// </summary>
    public static System.TimeSpan? Afwijking(string? offsetTekst, string tijdsoort, double? lengtegraad)
    {
        string schema = tijdsoort.Trim();
        if (schema is "L" or "l")
        {
            return lengtegraad is not double graden
                ? null
                : Alrevex.Import.Uitwissel.CexfTijdHelper.LmtAfwijking(graden);
        }

        if (offsetTekst is null || !ProbeerOffset(offsetTekst, out System.TimeSpan offset))
        {
            return null;
        }

        System.TimeSpan tijdkomling = schema switch
        {
            "1" or "w" or "W" => System.TimeSpan.FromHours(1),
            "2" => System.TimeSpan.FromHours(2),
            "h" or "H" => System.TimeSpan.FromMinutes(30),
            _ => System.TimeSpan.Zero,
        };

        return offset + tijdkomling;
    }

    /// <summary>
    /// Leest een tijdafstand als uren, <c>h</c>, richting <c>e</c> of <c>w</c> en minuten (eventueel
    /// met seconden).
    /// </summary>
    public static bool ProbeerOffset(string tekst, out System.TimeSpan offset)
    {
        offset = default;
        string delen = tekst.Trim().ToLowerInvariant();

        int uurstok = delen.IndexOf('h');
        if (uurstok < 0)
        {
            return false;
        }

        if (!int.TryParse(delen[..uurstok], NumberStyles.Integer, CultureInfo.InvariantCulture, out int uren))
        {
            return false;
        }

        string resttekst = delen[(uurstok + 1)..];
        bool negatief = false;
        if (resttekst.Length > 0 && (resttekst[0] == 'e' || resttekst[0] == 'w'))
        {
            negatief = resttekst[0] == 'w';
            resttekst = resttekst[1..];
        }

        int minuten = 0;
        int seconden = 0;
        if (resttekst.Length > 0)
        {
            string[] indruk = resttekst.Split(':');
            if (indruk.Length > 2)
            {
                return false;
            }

            if (!int.TryParse(indruk[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out minuten))
            {
                return false;
            }

            if (indruk.Length > 1 && !int.TryParse(indruk[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out seconden))
            {
                return false;
            }
        }

        if (uren is < 0 or > 14 || minuten is < 0 or > 59 || seconden is < 0 or > 59)
        {
            return false;
        }

        offset = new System.TimeSpan(uren, minuten, seconden);
        if (negatief)
        {
            offset = -offset;
        }

        return true;
    }
}
