using Alrevex.Import.Bron;
using Alrevex.Import.Meldingen;
using Alrevex.Import.Uitwissel;
using GeoTimeZone;
using NodaTime;

namespace Alrevex.Import.Astroscoop;

/// <summary>
/// Het resultaat van het opzoeken van een tijdzone. OffsetVolgensBron is wat
/// Astroscoop heeft opgeslagen, OffsetVolgensZone is wat de zone op dat
/// moment aangeeft.
/// </summary>
public sealed record TijdzoneUitkomst(
    string TijdzoneId, TimeSpan OffsetVolgensZone, TimeSpan OffsetVolgensBron)
{
    /// <summary>
    /// True als de offset van de zone afwijkt van de opgeslagen offset.
    /// </summary>
    public bool WijktAf => OffsetVolgensZone != OffsetVolgensBron;
}

/// <summary>
/// Bepaalt met een coördinaat de tijdzone en welke offset die zone op dat
/// moment hoort te hebben.
/// </summary>
public sealed class TijdzoneBepaler
{
    public const string TerugvalZone = "UTC";

    /// <summary>
    /// Returns null when no zone id is found for the coordinate or when the provider does not know
    /// that id. BepaalZone then uses TerugvalZone.
    /// </summary>
    public TijdzoneUitkomst? Bepaal(
        double breedtegraad, double lengtegraad,
        DateTime lokaleTijd, TimeSpan offsetVolgensAstroscoop)
    {
        var zoneId = ZoekZoneId(breedtegraad, lengtegraad);
        if (zoneId is null)
            return null;

        var zone = UitgebreideTzdbBron.Provider.GetZoneOrNull(zoneId);
        if (zone is null)
            return null;

        // The value is read as a wall-clock time in the found zone, whatever Kind the caller's
        // DateTime carries.
        var lokaal = LocalDateTime.FromDateTime(DateTime.SpecifyKind(lokaleTijd, DateTimeKind.Unspecified));
        // Lenient resolution never throws. A local time that falls in a gap is moved forward, and
        // one that falls in an overlap takes the earlier offset, so a skipped or repeated hour
        // still gives an offset.
        var offset = lokaal.InZoneLeniently(zone).Offset.ToTimeSpan();
        return new TijdzoneUitkomst(zoneId, offset, offsetVolgensAstroscoop);
    }

    /// <summary>
    /// De zone van een persoon of kaart met coördinaten en een plaatselijke tijd. Zonder zone volgt
    /// TijdzoneNietGevonden en de terugvalzone; wijkt de afwijking uit de bron af van die van de zone, dan
    /// TijdzoneWijktAf.
    /// </summary>
    public string BepaalZone(BronPersoon persoon, double breedtegraad, double lengtegraad, DateTime lokaleTijd,
        Action<Melding> meld)
    {
        // A missing source offset counts as zero here. The mismatch melding below is suppressed
        // when Afwijking is null, so zero never causes a false TijdzoneWijktAf.
        var uitkomst = Bepaal(breedtegraad, lengtegraad, lokaleTijd, persoon.Afwijking ?? TimeSpan.Zero);
        var zone = uitkomst?.TijdzoneId ?? TerugvalZone;
        if (uitkomst is null)
        {
            meld(new Melding(MeldingSoort.TijdzoneNietGevonden, persoon.VolledigeNaam, zone, persoon.Id));
        }
        else if (persoon.Afwijking is not null && uitkomst.WijktAf)
        {
            meld(new Melding(
                MeldingSoort.TijdzoneWijktAf,
                persoon.VolledigeNaam,
                $"{zone} {CexfTijdHelper.FormatteerOffset(uitkomst.OffsetVolgensZone)} ≠ {CexfTijdHelper.FormatteerOffset(uitkomst.OffsetVolgensBron)}",
                persoon.Id));
        }

        return zone;
    }

    private static string? ZoekZoneId(double breedtegraad, double lengtegraad)
    {
        try
        {
            var resultaat = TimeZoneLookup.GetTimeZone(breedtegraad, lengtegraad);
            // An empty or whitespace result is treated the same as finding no zone.
            return string.IsNullOrWhiteSpace(resultaat.Result) ? null : resultaat.Result;
        }
        catch (ArgumentException)
        {
            // Een breedtegraad buiten -90 tot 90 of een lengtegraad buiten
            // -180 tot 180.
            return null;
        }
    }
}
