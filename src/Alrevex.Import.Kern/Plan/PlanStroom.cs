/*
 * Numbers five internal plan streams, 0 to 4, used as message groups.
 */
namespace Alrevex.Import.Plan;

internal enum PlanStroom
{
    Dubbel = 0,
    Persoon = 1,
    Valideer = 2,
    Schrijf = 3,
    Uurhoek = 4,
}
