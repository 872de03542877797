/*
 * Two zodiac systems: Tropisch is 0 and Siderisch is 1.
 */
namespace Alrevex.Import.Doel;

public enum AlrevexZodiacSysteem
{
    Tropisch = 0,
    Siderisch = 1,
}
