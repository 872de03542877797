using Alrevex.Import.Doel;

namespace Alrevex.Import.Uitwissel;

/// <summary>
/// Vertaalt tussen CEXF's waardesleutels en de eigen zodiac- en ayanamsa-waarden.
/// </summary>
public static class CexfAstronomieVertaling
{
    /// <remarks>
    /// Een onbekend systeem valt terug op <see cref="CexfZodiacSystemen.Tropical"/>.
    /// </remarks>
    public static string SleutelVoor(AlrevexZodiacSysteem systeem) => systeem switch
    {
        AlrevexZodiacSysteem.Tropisch => CexfZodiacSystemen.Tropical,
        AlrevexZodiacSysteem.Siderisch => CexfZodiacSystemen.Sidereal,
        _ => CexfZodiacSystemen.Tropical,
    };

    /// <summary>
    /// De omgekeerde tabel: CEXF's zodiacsleutel wordt een zodiacsysteem. Onbekende sleutels,
    /// ook de draconische, geven <c>null</c>.
    /// </summary>
    public static AlrevexZodiacSysteem? SysteemVoor(string sleutel) => sleutel switch
    {
        CexfZodiacSystemen.Tropical => AlrevexZodiacSysteem.Tropisch,
        CexfZodiacSystemen.Sidereal => AlrevexZodiacSysteem.Siderisch,
        _ => null,
    };

    /// <summary>De CEXF-sleutel van een ayanamsa; een onbekende waarde valt terug op
    /// <see cref="CexfAyanamsas.Lahiri"/>.</summary>
    public static string SleutelVoor(AlrevexAyanamsa ayanamsa) => ayanamsa switch
    {
        AlrevexAyanamsa.Lahiri => CexfAyanamsas.Lahiri,
        AlrevexAyanamsa.Raman => CexfAyanamsas.Raman,
        AlrevexAyanamsa.Krishnamurti => CexfAyanamsas.Krishnamurti,
        AlrevexAyanamsa.FaganBradley => CexfAyanamsas.FaganBradley,
        AlrevexAyanamsa.DeLuce => CexfAyanamsas.DeLuce,
        AlrevexAyanamsa.UshaShashi => CexfAyanamsas.UshaShashi,
        _ => CexfAyanamsas.Lahiri,
    };

    /// <summary>
    /// De omgekeerde tabel: alleen de zes sleutels uit <see cref="CexfAyanamsas.Alle"/> hebben een
    /// ayanamsa; andere sleutels geven <c>null</c>.
    /// </summary>
    public static AlrevexAyanamsa? AyanamsaVoor(string sleutel) => sleutel switch
    {
        CexfAyanamsas.Lahiri => AlrevexAyanamsa.Lahiri,
        CexfAyanamsas.Raman => AlrevexAyanamsa.Raman,
        CexfAyanamsas.Krishnamurti => AlrevexAyanamsa.Krishnamurti,
        CexfAyanamsas.FaganBradley => AlrevexAyanamsa.FaganBradley,
        CexfAyanamsas.DeLuce => AlrevexAyanamsa.DeLuce,
        CexfAyanamsas.UshaShashi => AlrevexAyanamsa.UshaShashi,
        _ => null,
    };
}
