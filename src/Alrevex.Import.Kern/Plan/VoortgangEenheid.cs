/*
 * Progress is counted either in bytes (0) or in persons (1).
 */
namespace Alrevex.Import.Plan;

public enum VoortgangEenheid
{
    Bytes = 0,
    Personen = 1,
}
