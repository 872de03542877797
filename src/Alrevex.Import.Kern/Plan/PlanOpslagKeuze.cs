/*
 * Numbers three plan-storage choices: Auto, Geheugen and Schijf.
 */
namespace Alrevex.Import.Plan;

public enum PlanOpslagKeuze
{
    Auto = 0,
    Geheugen = 1,
    Schijf = 2,
}
