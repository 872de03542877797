/*
 * Numbers three ways to handle folder structure, 0 to 2.
 */
namespace Alrevex.Import.Plan;

public enum MapStructuur
{
    BoomOvernemen = 0,
    Plat = 1,
    OnderEenNieuweMap = 2,
}
