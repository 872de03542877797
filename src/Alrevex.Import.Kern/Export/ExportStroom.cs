/*
 * Holds 65536, the buffer size AafSchrijver passes to its StreamWriter.
 */
namespace Alrevex.Import.Export;

internal static class ExportStroom
{
    public const int Grens = 65536;
}
