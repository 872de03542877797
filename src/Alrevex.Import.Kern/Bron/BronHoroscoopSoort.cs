/*
 * Numbers eighteen chart kinds 0 to 17. Solaar is 0 here but 1 in AstroscoopHoroscoopSoort, so the
 * numbers of the two enums do not line up.
 */
namespace Alrevex.Import.Bron;

public enum BronHoroscoopSoort
{
    Solaar = 0,
    Lunaar = 1,
    Ingres = 2,
    Harmonisch = 3,
    PrimaireDirecties = 4,
    SecundaireDirecties = 5,
    ZonneboogDirecties = 6,
    Transit = 7,
    Synastrie = 8,
    Composiet = 9,
    Uurhoek = 10,
    Mundaan = 11,
    Combine = 12,
    TertiaireDirecties = 13,
    MinEenDirectie = 14,
    PrenataleSyzygie = 15,
    PrenataleLunatie = 16,
    PrenataleEclips = 17,
}
