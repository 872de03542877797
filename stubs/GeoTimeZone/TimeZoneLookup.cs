// Stand-in for the GeoTimeZone package, which no registry here serves: only the members that
// TijdzoneBepaler calls. The zone is the IANA id of the nearest zone location in NodaTime's TZDB.
using NodaTime.TimeZones;

namespace GeoTimeZone;

public sealed record TimeZoneResult(string Result);

public static class TimeZoneLookup
{
    public static TimeZoneResult GetTimeZone(double latitude, double longitude)
    {
        if (double.IsNaN(latitude) || latitude < -90 || latitude > 90)
            throw new ArgumentException("Latitude must be between -90 and 90.", nameof(latitude));
        if (double.IsNaN(longitude) || longitude < -180 || longitude > 180)
            throw new ArgumentException("Longitude must be between -180 and 180.", nameof(longitude));

        var locaties = TzdbDateTimeZoneSource.Default.ZoneLocations
            ?? throw new InvalidOperationException("The TZDB holds no zone locations.");
        var dichtste = locaties.MinBy(l => Afstand(latitude, longitude, l.Latitude, l.Longitude));
        return new TimeZoneResult(dichtste?.ZoneId ?? "");
    }

    // Great-circle distance in radians (haversine).
    private static double Afstand(double lat1, double lon1, double lat2, double lon2)
    {
        const double r = Math.PI / 180;
        var dLat = (lat2 - lat1) * r;
        var dLon = (lon2 - lon1) * r;
        var a = Math.Pow(Math.Sin(dLat / 2), 2)
              + Math.Cos(lat1 * r) * Math.Cos(lat2 * r) * Math.Pow(Math.Sin(dLon / 2), 2);
        return 2 * Math.Asin(Math.Min(1, Math.Sqrt(a)));
    }
}
