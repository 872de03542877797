/*
 * Numbers six ayanamsa choices, 0 to 5, with Lahiri as 0.
 */
namespace Alrevex.Import.Doel;

public enum AlrevexAyanamsa
{
    Lahiri = 0,
    Raman = 1,
    Krishnamurti = 2,
    FaganBradley = 3,
    DeLuce = 4,
    UshaShashi = 5,
}
