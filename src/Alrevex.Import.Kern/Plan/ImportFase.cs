/*
 * Numbers four import phases, 0 to 3, from Lezen to Schrijven.
 */
namespace Alrevex.Import.Plan;

public enum ImportFase
{
    Lezen = 0,
    Droogloop = 1,
    Toekennen = 2,
    Schrijven = 3,
}
