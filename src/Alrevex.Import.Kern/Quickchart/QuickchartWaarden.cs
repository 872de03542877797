using System;
using System.Globalization;
using Alrevex.Import.Uitwissel;

namespace Alrevex.Import.Quickchart;

/// <summary>
/// Leest de waarden van de vaste velden van een Quick*Chart-regel: maand, tijd, datum, afwijking
/// en coördinaat.
/// </summary>
public static class QuickchartWaarden
{
    /// <summary>De breedte van een regel: tot en met het plaatsveld (kolom 75-99).</summary>
    public const int Regellengte = 100;

    /// <summary>
    /// Index + 1 is the month number.
    /// </summary>
    private static readonly string[] Maanden =
        ["Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec"];

    /// <summary>Een volle regel, eventueel met één teken erachter.</summary>
    public static bool IsGeldigeRegellengte(int lengte) => lengte is Regellengte or Regellengte + 1;

    /// <summary>
    /// Leest een coördinaat als graden, richtingsletter, minuten en seconden: <c>004E54'00</c>,
    /// <c>52N22'00</c>. <paramref name="negatief"/> geeft een negatieve waarde.
    /// </summary>
    public static bool ProbeerCoordinaat(string tekst, char positief, char negatief, int maximum, out double graden)
    {
        graden = 0;
        string t = tekst.Trim().ToUpperInvariant();
        // The first of either letter found decides the direction.
        int richting = t.IndexOfAny([char.ToUpperInvariant(positief), char.ToUpperInvariant(negatief)]);
        // richting 0 or -1 means no direction letter, or no degrees before it. NumberStyles.None
        // accepts digits only, with no sign, spaces or decimal point.
        if (richting <= 0
            || !int.TryParse(t[..richting], NumberStyles.None, CultureInfo.InvariantCulture, out int geheel))
        {
            return false;
        }

        string[] rest = t[(richting + 1)..].Split('\'');
        if (rest.Length > 2
            || !int.TryParse(rest[0], NumberStyles.None, CultureInfo.InvariantCulture, out int minuten))
        {
            return false;
        }

        int seconden = 0;
        // Seconds are optional: "52N22" and "52N22'" both read as 52°22'.
        if (rest.Length == 2 && rest[1].Length > 0
            && !int.TryParse(rest[1], NumberStyles.None, CultureInfo.InvariantCulture, out seconden))
        {
            return false;
        }

        if (minuten > 59 || seconden > 59)
        {
            return false;
        }

        // Example: 52N22'00 gives 52 + 22/60 ≈ 52.3667, and 004E54'00 gives 4.9.
        graden = geheel + minuten / 60.0 + seconden / 3600.0;
        // The limit is checked before the sign is applied, so 90S00'01 fails just like 90N00'01.
        if (graden > maximum)
        {
            graden = 0;
            return false;
        }

        if (t[richting] == char.ToUpperInvariant(negatief))
        {
            graden = -graden;
        }

        return true;
    }

    /// <summary>Leest een Engelse maandafkorting (<c>Jan</c> … <c>Dec</c>) als 1 … 12.</summary>
    public static bool ProbeerMaand(string tekst, out int maand)
    {
        // FindIndex returns -1 when nothing matches, giving 0 and false.
        maand = Array.FindIndex(Maanden, m => m.Equals(tekst.Trim(), StringComparison.OrdinalIgnoreCase)) + 1;
        return maand > 0;
    }

    /// <summary>Leest een tijd als <c>hh:mm[:ss] AM|PM</c>; zonder AM/PM als 24-uurstijd.</summary>
    public static bool ProbeerTijd(string tekst, out TimeSpan tijd)
    {
        tijd = default;
        string t = tekst.Trim().ToUpperInvariant();
        int? middag = null;
        if (t.EndsWith("AM", StringComparison.Ordinal) || t.EndsWith("PM", StringComparison.Ordinal))
        {
            middag = t.EndsWith("PM", StringComparison.Ordinal) ? 12 : 0;
            t = t[..^2].TrimEnd();
        }

        string[] delen = t.Split(':');
        if (delen.Length is < 2 or > 3
            || !int.TryParse(delen[0], NumberStyles.None, CultureInfo.InvariantCulture, out int uren)
            || !int.TryParse(delen[1], NumberStyles.None, CultureInfo.InvariantCulture, out int minuten))
        {
            return false;
        }

        int seconden = 0;
        if (delen.Length == 3 && !int.TryParse(delen[2], NumberStyles.None, CultureInfo.InvariantCulture, out seconden))
        {
            return false;
        }

        if (middag is { } erbij)
        {
            // With AM/PM only hours 1-12 are valid.
            if (uren is < 1 or > 12)
            {
                return false;
            }

            // 12 AM becomes 0, 12 PM stays 12, and 1 PM becomes 13.
            uren = uren % 12 + erbij;
        }

        if (uren > 23 || minuten > 59 || seconden > 59)
        {
            return false;
        }

        tijd = new TimeSpan(uren, minuten, seconden);
        return true;
    }

    /// <summary>Maakt een (gregoriaanse) datum; <c>false</c> als die niet bestaat.</summary>
    public static bool ProbeerDatum(int dag, int maand, int jaar, out DateTime datum)
    {
        datum = default;
        // The ranges are checked first because DaysInMonth throws outside them.
        if (jaar is < 1 or > 9999 || maand is < 1 or > 12 || dag < 1 || dag > DateTime.DaysInMonth(jaar, maand))
        {
            return false;
        }

        datum = new DateTime(jaar, maand, dag);
        return true;
    }

    /// <summary>Of de zone plaatselijke tijd is: gemiddelde (LMT) of ware (LAT).</summary>
    public static bool IsPlaatselijkeTijd(string zone) =>
        zone.Trim().ToUpperInvariant() is "LMT" or "LAT";

    /// <summary>De afwijking van plaatselijke tijd: vier minuten per graad, oost positief.</summary>
    public static TimeSpan AfwijkingUitLengtegraad(double lengtegraad) => CexfTijdHelper.LmtAfwijking(lengtegraad);

    /// <summary>
    /// Leest het afwijkingsveld <c>±hh:mm</c>. In het bestand is west positief; de uitkomst is, als
    /// <see cref="Bron.BronPersoon.Afwijking"/>, oost positief.
    /// </summary>
    public static bool ProbeerAfwijking(string tekst, out TimeSpan afwijking)
    {
        afwijking = default;
        string t = tekst.Trim();
        // Without a sign the value counts as west, like '+'.
        bool west = true;
        if (t.StartsWith('+') || t.StartsWith('-'))
        {
            west = t[0] == '+';
            t = t[1..];
        }

        string[] delen = t.Split(':');
        // Hours may run up to 14 and minutes up to 59. The sign is already removed, so
        // NumberStyles.None rejects a second one.
        if (delen.Length != 2
            || !int.TryParse(delen[0], NumberStyles.None, CultureInfo.InvariantCulture, out int uren)
            || !int.TryParse(delen[1], NumberStyles.None, CultureInfo.InvariantCulture, out int minuten)
            || uren > 14 || minuten > 59)
        {
            return false;
        }

        afwijking = new TimeSpan(uren, minuten, 0);
        if (west)
        {
            // Example: "+05:00" (west) gives -5 hours, and "-01:00" gives +1 hour.
            afwijking = -afwijking;
        }

        return true;
    }
}
