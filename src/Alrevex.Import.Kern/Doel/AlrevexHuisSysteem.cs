/*
 * Numbers sixteen house systems with explicit values 0 to 15, Placidus first.
 */
namespace Alrevex.Import.Doel;

public enum AlrevexHuisSysteem
{
    Placidus = 0,
    Koch = 1,
    WholeSign = 2,
    Equal = 3,
    Campanus = 4,
    Regiomontanus = 5,
    Porphyry = 6,
    Alcabitius = 7,
    Morinus = 8,
    Meridian = 9,
    Azimuthal = 10,
    Polich_Page = 11,
    Krusinski = 12,
    Pullen_SD = 13,
    Pullen_SR = 14,
    Sripati = 15,
}
