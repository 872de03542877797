/*
 * Returns the free bytes for a path as a nullable long.
 */
namespace Alrevex.Import.Plan;

public interface IVrijeRuimte
{
    long? VrijeBytes(string pad);
}
