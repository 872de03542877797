/*
 * Numbers three lock outcomes, with Verkregen as 0.
 */
namespace Alrevex.Import.Doel;

public enum SlotUitkomst
{
    Verkregen = 0,
    AlrevexDraait = 1,
    AlrevexProcesGevonden = 2,
}
