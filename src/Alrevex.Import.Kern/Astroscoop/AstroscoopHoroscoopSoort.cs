/*
 * Numbers eight chart kinds 0 to 7, stored in a short.
 */
namespace Alrevex.Import.Astroscoop;

public enum AstroscoopHoroscoopSoort : short
{
    Radix = 0,
    Solaar = 1,
    Lunaar = 2,
    Ingres = 3,
    Harmonisch = 4,
    PrimaireDirecties = 5,
    SecundaireDirecties = 6,
    ZonneboogDirecties = 7,
}
