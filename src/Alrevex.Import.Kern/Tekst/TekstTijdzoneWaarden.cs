using System.Globalization;
using System.Text.RegularExpressions;

namespace Alrevex.Import.Tekst;

/// <summary>
/// Herkent de afwijking ten opzichte van UTC in een tijdzonekolom. Die kan een uur:minuut(:seconde)
/// met teken zijn of een decimaal uurgetal.
/// </summary>
public static partial class TekstTijdzoneWaarden
{
    /// <param name="tekst">De ruwe celinhoud.</param>
    /// <param name="omkerenTeken">True om het teken van de herkende afwijking om te keren.</param>
    /// <param name="afwijking">De geslaagde afwijking; bij mislukking <c>default</c>.</param>
    public static bool Probeer(string tekst, bool omkerenTeken, out TimeSpan afwijking)
    {
        afwijking = default;
        var gesnoeid = tekst.Trim();
        if (gesnoeid.Length == 0) return false;

        // "5" and "+5" already match the hour-minute form, so the decimal form is only reached for
        // values like "5.5" or "-3,75".
        if (ProbeerUurMinuut(gesnoeid, out afwijking))
        {
            // The sign is reversed only after parsing, so "-5:30" with omkerenTeken gives plus
            // five and a half hours.
            if (omkerenTeken) afwijking = -afwijking;
            return true;
        }

        if (ProbeerDecimaalUur(gesnoeid, out afwijking))
        {
            if (omkerenTeken) afwijking = -afwijking;
            return true;
        }

        return false;
    }

    private static bool ProbeerUurMinuut(string tekst, out TimeSpan afwijking)
    {
        afwijking = default;
        var match = UurMinuutPatroon().Match(tekst);
        if (!match.Success) return false;

        var negatief = match.Groups["teken"].Value == "-";
        if (!int.TryParse(match.Groups["uur"].Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var uur))
            return false;
        var minuut = match.Groups["minuut"].Success ? int.Parse(match.Groups["minuut"].Value, CultureInfo.InvariantCulture) : 0;
        var seconde = match.Groups["seconde"].Success ? int.Parse(match.Groups["seconde"].Value, CultureInfo.InvariantCulture) : 0;

        // At most 14 hours either way, so "-14:00" is accepted and "15" is not.
        if (uur is < 0 or > 14 || minuut is < 0 or > 59 || seconde is < 0 or > 59) return false;

        afwijking = new TimeSpan(hours: uur, minutes: minuut, seconds: seconde);
        if (negatief) afwijking = -afwijking;
        return true;
    }

    /// <summary>Decimaal uurgetal, zoals 5.5; een komma telt als decimaalteken.</summary>
    private static bool ProbeerDecimaalUur(string tekst, out TimeSpan afwijking)
    {
        afwijking = default;
        // "5,5" becomes 5.5 and gives 5 hours 30 minutes; Float also lets through a leading sign
        // and an exponent.
        if (!double.TryParse(tekst.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var uren))
            return false;
        // "NaN" parses as a double, so it is rejected here; infinity fails the 14-hour limit.
        if (double.IsNaN(uren) || Math.Abs(uren) > 14) return false;
        afwijking = TimeSpan.FromHours(uren);
        return true;
    }

    [GeneratedRegex(@"^(?<teken>[+-])?(?<uur>\d{1,2})(:(?<minuut>\d{2})(:(?<seconde>\d{2}))?)?$")]
    private static partial Regex UurMinuutPatroon();
}
