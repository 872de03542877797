/*
 * Numbers four season points, 0 to 3.
 */
namespace Alrevex.Import.Astroscoop;

public enum Seizoenspunt
{
    Lentepunt = 0,
    Zomerpunt = 1,
    Herfstpunt = 2,
    Winterpunt = 3,
}
