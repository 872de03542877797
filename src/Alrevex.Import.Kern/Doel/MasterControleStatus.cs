/*
 * Numbers four outcomes of the master check, 0 to 3.
 */
namespace Alrevex.Import.Doel;

public enum MasterControleStatus
{
    Juist = 0,
    Onjuist = 1,
    Vergrendeld = 2,
    GeenMasterIngesteld = 3,
}
