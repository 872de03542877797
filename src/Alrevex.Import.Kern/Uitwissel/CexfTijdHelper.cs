using System.Globalization;
using System.Text.RegularExpressions;

namespace Alrevex.Import.Uitwissel;

/// <summary>
/// Hulpfuncties voor de tijdstippen, offsets en lokale tijden in een .cexf-bestand.
/// </summary>
internal static class CexfTijdHelper
{
    /// <summary>Lokale tijd zonder fractie van seconden.</summary>
    private const string LokaleTijdFormaatZonderFractie = "yyyy-MM-ddTHH:mm:ss";

    /// <summary>Lokale tijd met tot zeven cijfers achter de seconden.</summary>
    private const string LokaleTijdFormaatMetFractie = "yyyy-MM-ddTHH:mm:ss.FFFFFFF";

    /// <summary>
    /// Bouwt een tijdstip uit een lokale tijd, de offset en de tijdzone; het moment in UTC is de lokale
    /// tijd min de offset.</summary>
    /// <param name="onbekend">Of de tijd onbekend is.</param>
    /// <param name="standaard">De tijdstandaard van het tijdstip (zoals <c>lmt</c>), of null.</param>
    public static CexfTime Bouw(DateTime lokaal, TimeSpan offset, string tijdzoneId, bool onbekend,
        string? standaard = null)
    {
        var hier = DateTime.SpecifyKind(lokaal, DateTimeKind.Unspecified);
        // Local 2000-01-01T12:00 with offset +02:00 gives 10:00 UTC. This throws if the
        // subtraction leaves the DateTime range.
        var utc = DateTime.SpecifyKind(hier - offset, DateTimeKind.Utc);
        var momentUtc = new DateTimeOffset(utc, TimeSpan.Zero);
        // FFFFFFF drops trailing zeros, so half a second is written as ":00.5".
        var formaat = hier.Ticks % TimeSpan.TicksPerSecond == 0 ? LokaleTijdFormaatZonderFractie : LokaleTijdFormaatMetFractie;
        return new CexfTime(
            momentUtc,
            tijdzoneId,
            hier.ToString(formaat, CultureInfo.InvariantCulture),
            FormatteerOffset(offset),
            onbekend,
            standaard);
    }

    /// <summary>Lokale gemiddelde tijd: vier minuten per lengtegraad, afgerond op hele seconden.</summary>
    public static TimeSpan LmtAfwijking(double lengtegraad)
    {
        // The % operator keeps the sign, so the result is folded into [-180, 180]. For example,
        // 190° becomes -170° and -190° becomes 170°.
        var lengte = lengtegraad % 360;
        if (lengte > 180) lengte -= 360;
        else if (lengte < -180) lengte += 360;
        // Each degree is 240 seconds: 15° gives one hour and -170° gives -11:20:00. A half second,
        // as at 0.00625°, rounds away from zero to 2 s.
        return TimeSpan.FromSeconds(Math.Round(lengte * 240, MidpointRounding.AwayFromZero));
    }

    /// <summary>Of de <paramref name="offset"/> een geheel aantal minuten is, zoals DateTimeOffset vereist.</summary>
    public static bool PastInDateTimeOffset(TimeSpan offset) => offset.Ticks % TimeSpan.TicksPerMinute == 0;

    /// <summary>Schrijft de offset als ±uu:mm, of als ±uu:mm:ss als er seconden zijn.</summary>
    public static string FormatteerOffset(TimeSpan offset)
    {
        // Zero is written with a plus sign. For example, -5:30 gives "-05:30" and +5:45:30 gives
        // "+05:45:30".
        var teken = offset < TimeSpan.Zero ? "-" : "+";
        var duur = offset.Duration();
        return duur.Seconds == 0
            ? $"{teken}{duur.Hours:D2}:{duur.Minutes:D2}"
            : $"{teken}{duur.Hours:D2}:{duur.Minutes:D2}:{duur.Seconds:D2}";
    }

    /// <summary>Of de tekst de vorm van een tijdstip in UTC heeft, eindigend op Z of +00:00.</summary>
    public static bool VolgtUtcPatroon(string tekst) => UtcVormPatroon.IsMatch(tekst);

#pragma warning disable SYSLIB1045
    /// <summary>
    /// The year is four digits with an optional minus, but never -0000. \z, unlike $, also rejects
    /// a trailing newline.
    /// </summary>
    private static readonly Regex UtcVormPatroon =
        new(@"^(-(?!0000)[0-9]{4}|[0-9]{4})-[0-9]{2}-[0-9]{2}T[0-9]{2}:[0-9]{2}:[0-9]{2}(\.[0-9]{1,7})?(Z|\+00:00)\z",
            RegexOptions.CultureInvariant);

    /// <summary>Of de tekst de vorm van een lokale tijd zonder offset heeft.</summary>
    public static bool VolgtLokaleTijdPatroon(string tekst) => LokaleTijdVormPatroon.IsMatch(tekst);
    private static readonly Regex LokaleTijdVormPatroon =
        new(@"^(-(?!0000)[0-9]{4}|[0-9]{4})-[0-9]{2}-[0-9]{2}T[0-9]{2}:[0-9]{2}:[0-9]{2}(\.[0-9]{1,7})?\z",
            RegexOptions.CultureInvariant);

    /// <summary>Of de tekst een tijdstip in UTC met een jaar zonder minteken is.</summary>
    public static bool VolgtMomentPatroon(string tekst) => MomentMetZonePatroon.IsMatch(tekst);
    /// <summary>
    /// Only years 0001 to 9999 match; a minus sign is not allowed.
    /// </summary>
    private static readonly Regex MomentMetZonePatroon =
        new(@"^(?!0000)[0-9]{4}-[0-9]{2}-[0-9]{2}T[0-9]{2}:[0-9]{2}:[0-9]{2}(\.[0-9]{1,7})?(Z|\+00:00)\z",
            RegexOptions.CultureInvariant);

    /// <summary>Of de tekst de vorm van een offset heeft.</summary>

    public static bool VolgtOffsetPatroon(string tekst) => OffsetVormPatroon.IsMatch(tekst);
    private static readonly Regex OffsetVormPatroon =
        new(@"^[+-][0-9]{2}:[0-9]{2}(:[0-9]{2})?\z",
            RegexOptions.CultureInvariant);
#pragma warning restore SYSLIB1045

    /// <summary>Of het tijdstip, zonder Z of +00:00, een bestaande kalendertijd is.</summary>
    public static bool IsGeldigeKalenderTijd(string tekst)
    {
        // Only one Z or +00:00 suffix is removed. The parse then limits years to the DateTime
        // range of 1 to 9999.
        var momentzonder = tekst.EndsWith('Z') ? tekst[..^1] : tekst.EndsWith("+00:00", StringComparison.Ordinal) ? tekst[..^6] : tekst;
        return ProbeerLokaleTijd(momentzonder, out _);
    }

    /// <summary>Leest een offset in de vorm ±uu:mm of ±uu:mm:ss van hoogstens 18 uur.</summary>
    public static bool ProbeerOffset(string tekst, out TimeSpan offset)
    {
        offset = TimeSpan.Zero;
        // The shortest valid form, "+hh:mm", is six characters.
        if (string.IsNullOrEmpty(tekst) || tekst.Length < 6) return false;
        int teken;
        switch (tekst[0])
        {
            case '+': teken = 1; break;
            case '-': teken = -1; break;
            default: return false;
        }

        var delen = tekst[1..].Split(':');
        if (delen.Length is < 2 or > 3) return false;
        // NumberStyles.None rejects signs and spaces, so "+-1:00" fails.
        if (!int.TryParse(delen[0], NumberStyles.None,
                CultureInfo.InvariantCulture, out var uur)) return false;
        if (!int.TryParse(delen[1], NumberStyles.None,
                CultureInfo.InvariantCulture, out var minuut)) return false;
        var seconde = 0;
        if (delen.Length == 3 && !int.TryParse(delen[2], NumberStyles.None,
                CultureInfo.InvariantCulture, out seconde)) return false;
        // Elk deel heeft precies twee cijfers.
        if (delen.Any(deel => deel.Length != 2) || minuut > 59 || seconde > 59) return false;
        var waarde = teken * new TimeSpan(uur, minuut, seconde);
        if (waarde.Duration() > GrootsteOffset) return false;
        offset = waarde;
        return true;
    }

    /// <summary>De grootste toegestane offset.</summary>
    private static readonly TimeSpan GrootsteOffset = TimeSpan.FromHours(18);

    /// <summary>Leest een lokale tijd met of zonder fractie van seconden.</summary>
    public static bool ProbeerLokaleTijd(string tekst, out DateTime lokaal) =>
        DateTime.TryParseExact(tekst, [LokaleTijdFormaatZonderFractie, LokaleTijdFormaatMetFractie],
            CultureInfo.InvariantCulture, DateTimeStyles.None, out lokaal);

    /// <summary>Het jaar van vier cijfers aan het begin van de tekst, met een eventueel minteken, of null.</summary>
    private static int? JaarVan(string tekst)
    {
        var start = tekst.StartsWith('-') ? 1 : 0;
        // "-0044-03-15T00:00:00" gives -44, and "2001-…" gives 2001.
        return tekst.Length >= start + 4
            && int.TryParse(tekst.AsSpan(start, 4), NumberStyles.None,
                CultureInfo.InvariantCulture, out var jaar)
            ? start == 1 ? -jaar : jaar : null;
    }

    /// <summary>
    /// Called here only with shifted years of 1 or more, so the result never starts with a minus.
    /// </summary>
    private static string MetJaar(string tekst, int jaar) =>
        jaar.ToString("D4", CultureInfo.InvariantCulture) + tekst[(tekst.StartsWith('-') ? 5 : 4)..];

    /// <summary>
    /// Of het moment in UTC, de lokale tijd en de offset bij elkaar passen, ook als een jaar buiten het
    /// bereik van DateTime valt: beide jaren worden daartoe met hetzelfde veelvoud van 400 jaar verschoven.</summary>
    public static bool IsJuisteTijdBuitenBereik(string utc, string localTime, string utcOffset)
    {
        if (!ProbeerOffset(utcOffset, out var offset)) return false;
        var utcBasis = utc.EndsWith('Z') ? utc[..^1] : utc.EndsWith("+00:00", StringComparison.Ordinal) ? utc[..^6] : utc;
        if (JaarVan(utcBasis) is not { } jaarUtc || JaarVan(localTime) is not { } jaarLokaal) return false;
        var vroegsteJaar = Math.Min(jaarUtc, jaarLokaal);
        // Whole 400-year cycles keep the Gregorian leap pattern, so the time differences stay the
        // same. For years -44 and -43, (1 + 44) / 400 = 0, so the shift is 400: years 356 and 357.
        var verschuiving = ((1 - vroegsteJaar) / 400 + 1) * 400;
        // A shift that pushes the later year past 9999 cannot be checked, e.g. years 1 and 9700.
        if (Math.Max(jaarUtc, jaarLokaal) + verschuiving > 9999) return false;
        if (!ProbeerLokaleTijd(MetJaar(utcBasis, jaarUtc + verschuiving), out var utcWaarde)) return false;
        if (!ProbeerLokaleTijd(MetJaar(localTime, jaarLokaal + verschuiving), out var lokaalWaarde)) return false;
        // Differences under one second count as matching, which absorbs rounding in fractions and
        // in LMT offsets.
        return (lokaalWaarde - offset - utcWaarde).Duration() < TimeSpan.FromSeconds(1);
    }

    /// <summary>Of de lokale tijd min de offset binnen een seconde gelijk is aan het moment in UTC.</summary>

    public static bool IsConsistent(CexfTime time)
    {
        if (!ProbeerOffset(time.UtcOffset, out var offset)) return false;
        if (!ProbeerLokaleTijd(time.LocalTime, out var lokaal)) return false;
        // Local 12:00 with offset +02:00 matches a UTC of 10:00; a UTC of 10:00:01 does not.
        return (lokaal - time.Utc.UtcDateTime - offset).Duration() < TimeSpan.FromSeconds(1);
    }
}
