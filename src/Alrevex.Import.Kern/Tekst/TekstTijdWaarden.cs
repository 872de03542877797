using System.Globalization;
using System.Text.RegularExpressions;

namespace Alrevex.Import.Tekst;

/// <summary>
/// De tijd-variant van <see cref="TekstDatumWaarden"/>. Herkent <c>hh:mm</c> met optionele seconden
/// en am/pm. Een aaneengeschreven uur en minuut zoals <c>0430</c> wordt ook herkend.
/// </summary>
public static partial class TekstTijdWaarden
{
    /// <param name="tekst">De ruwe celinhoud.</param>
    /// <param name="tijd">Het geslaagde tijdstip; bij mislukking <c>default</c>.</param>
    public static bool Probeer(string tekst, out TimeSpan tijd)
    {
        tijd = default;
        var gesnoeid = tekst.Trim();
        if (gesnoeid.Length == 0) return false;

        var match = TijdPatroon().Match(gesnoeid);
        // The colon form is tried first; the form written together, like "430", is only tried when
        // that fails.
        if (!match.Success) match = AaneengeschrevenTijdPatroon().Match(gesnoeid);
        if (!match.Success) return false;

        if (!int.TryParse(match.Groups["uur"].Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var uur))
            return false;
        // The patterns allow only digits in these groups, so Parse cannot fail here.
        var minuut = match.Groups["minuut"].Success ? int.Parse(match.Groups["minuut"].Value, CultureInfo.InvariantCulture) : 0;
        var seconde = match.Groups["seconde"].Success ? int.Parse(match.Groups["seconde"].Value, CultureInfo.InvariantCulture) : 0;

        var ampm = match.Groups["ampm"].Value;
        if (ampm.Length > 0)
        {
            var pm = ampm.StartsWith('p') || ampm.StartsWith('P');
            // With am/pm the hour must be 1 to 12: 12 am gives 0, 12 pm stays 12, 3 pm gives 15.
            if (uur is < 1 or > 12) return false;
            if (pm && uur != 12) uur += 12;
            else if (!pm && uur == 12) uur = 0;
        }

        if (uur is < 0 or > 24 || minuut is < 0 or > 59 || seconde is < 0 or > 59) return false;
        // 24:00 and 24:00:00 are accepted as a full day, but 24:01 is rejected.
        if (uur == 24 && (minuut > 0 || seconde > 0)) return false;

        tijd = new TimeSpan(uur, minuut, seconde);
        return true;
    }

    /// <summary>
    /// Also matches forms like "4:30 p.m." and "16:45:10".
    /// </summary>
    [GeneratedRegex(@"^(?<uur>\d{1,2}):(?<minuut>\d{2})(:(?<seconde>\d{2}))?\s*(?<ampm>[AaPp]\.?[Mm]\.?)?$")]
    private static partial Regex TijdPatroon();

    /// <summary>
    /// Aaneengeschreven uur en minuut met exact twee minuutcijfers (<c>430</c> of <c>0430</c> voor 04:30),
    /// eventueel gevolgd door A of P.
    /// </summary>
    [GeneratedRegex(@"^(?<uur>\d{1,2})(?<minuut>\d{2})(?<ampm>[APap])?$")]
    private static partial Regex AaneengeschrevenTijdPatroon();
}
