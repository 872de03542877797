/*
 * Numbers three status values, 0 to 2, starting with Uitgebreid.
 */
namespace Alrevex.Import.Astroscoop;

public enum TzdbStatus
{
    Uitgebreid = 0,
    Ontbreekt = 1,
    Onleesbaar = 2,
}
