/*
 * Loads a bundled tzdb.nzd file once and exposes it as a NodaTime provider, with a status that
 * tells where the data came from. If no file is found, or opening or parsing it throws, the
 * built-in NodaTime Tzdb provider is used and the status is Ontbreekt or Onleesbaar.
 */
using NodaTime;
using NodaTime.TimeZones;

namespace Alrevex.Import.Astroscoop;

/// <summary>
/// De meegeleverde tijdzoneverzameling, aangesloten op NodaTime.
/// </summary>
internal static class UitgebreideTzdbBron
{
    /// <summary>
    /// Lazy runs Laad only when Provider or Status is first read, and both then share that one
    /// result.
    /// </summary>
    private static readonly Lazy<TzdbLading> _lading = new(() => Laad(AppContext.BaseDirectory));

    public static IDateTimeZoneProvider Provider => _lading.Value.Provider;

    public static TzdbStatus Status => _lading.Value.Status;

    /// <summary>Laadt de meegeleverde verzameling, of valt terug op het ingebouwde TZDB.</summary>
    internal static TzdbLading Laad(string startMap)
    {
        var pad = ZoekPadOmhoogVan(startMap);

        if (pad is null)
        {
            return new TzdbLading(DateTimeZoneProviders.Tzdb, TzdbStatus.Ontbreekt);
        }

        try
        {
            using var stroom = File.OpenRead(pad);
            return new TzdbLading(new DateTimeZoneCache(TzdbDateTimeZoneSource.FromStream(stroom)), TzdbStatus.Uitgebreid);
        }
        catch
        {
            // Any exception while opening or parsing the file falls back to the built-in data
            // instead of failing.
            return new TzdbLading(DateTimeZoneProviders.Tzdb, TzdbStatus.Onleesbaar);
        }
    }

    /// <summary>
    /// Zoekt <c>resources/tzdb.nzd</c>, omhoog vanaf de gegeven map.
    /// </summary>
    private static string? ZoekPadOmhoogVan(string startMap)
    {
        // The Resources/resources folder beside the start map's parent is tried before the upward
        // walk.
        var direct = Path.GetFullPath(Path.Combine(startMap, "..", "Resources", "resources", "tzdb.nzd"));

        if (File.Exists(direct))
        {
            return direct;
        }

        var map = new DirectoryInfo(startMap);

        // Checks startMap itself and up to seven parents, eight directories in all, and stops
        // early at the file system root.
        for (var n = 0; map is not null && n < 8; map = map.Parent, n++)
        {
            var kandidaat = Path.Combine(map.FullName, "resources", "tzdb.nzd");

            if (File.Exists(kandidaat))
            {
                return kandidaat;
            }
        }

        return null;
    }
}

/// <summary>De lading die de statische eigenschappen vasthouden.</summary>
internal sealed record TzdbLading(IDateTimeZoneProvider Provider, TzdbStatus Status);
