/*
 * Lists nine import outcomes numbered 0 to 8, with Voltooid as 0.
 */
namespace Alrevex.Import.Plan;

public enum ImportUitkomst
{
    Voltooid = 0,
    AlrevexDraait = 1,
    DoelNietGeschikt = 2,
    AanmakenMislukt = 3,
    BackupMislukt = 4,
    SchrijvenMislukt = 5,
    Geannuleerd = 6,
    OnvoldoendeSchijfruimte = 7,
    SchijfVol = 8,
}
