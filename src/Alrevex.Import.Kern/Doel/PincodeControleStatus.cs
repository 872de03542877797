/*
 * Numbers four outcomes of the pincode check, 0 to 3.
 */
namespace Alrevex.Import.Doel;

public enum PincodeControleStatus
{
    Juist = 0,
    Onjuist = 1,
    Vergrendeld = 2,
    GeenPincodeIngesteld = 3,
}
