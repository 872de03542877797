/*
 * Exposes a source path and reads its whole content asynchronously, with cancellation.
 */
namespace Alrevex.Import.Astroscoop;

public interface IAstroscoopBron
{
    string Pad { get; }

    Task<AstroscoopInhoud> LeesAllesAsync(CancellationToken ct = default);
}
