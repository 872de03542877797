/*
 * Numbers eight read-error kinds 0 to 7, with Algemeen as 0.
 */
namespace Alrevex.Import.Bron;

public enum BronLeesFoutSoort
{
    Algemeen = 0,
    RecordTeGroot = 1,
    RegelTeGroot = 2,
    NietLeesbaar = 3,
    Geheugen = 4,
    Gewijzigd = 5,
    Werkbestand = 6,
    Onverwacht = 7,
}
