/*
 * Wraps a readable stream as a forward-only, read-only stream that keeps a running total of bytes
 * read and passes that total to the melder after every read, whichever Read or ReadAsync overload
 * the caller uses. Seeking, Length, writing and setting Position throw NotSupportedException.
 */
using Alrevex.Import.Bron;

namespace Alrevex.Import.Uitwissel;

/// <summary>
/// Een leesstroom die de gelezen bytes doorgeeft aan een <see cref="LeesVoortgangMelder"/>.
/// </summary>
internal sealed class VoortgangStroom(Stream binnen, LeesVoortgangMelder melder, bool openLaten = false) : Stream
{
    /// <summary>
    /// Bytes read so far; it is also the value Position returns.
    /// </summary>
    private long _gelezen;

    public override bool CanRead => binnen.CanRead;
    public override bool CanSeek => false;
    public override bool CanWrite => false;
    public override long Length => throw new NotSupportedException();

    public override long Position
    {
        get => _gelezen;
        set => throw new NotSupportedException();
    }

    public override int Read(byte[] buffer, int offset, int count) => Tel(binnen.Read(buffer, offset, count));

    public override int Read(Span<byte> buffer) => Tel(binnen.Read(buffer));

    public override async ValueTask<int> ReadAsync(Memory<byte> buffer, CancellationToken cancellationToken = default) =>
        Tel(await binnen.ReadAsync(buffer, cancellationToken).ConfigureAwait(false));

    /// <summary>
    /// Goes through the Memory overload so each read is counted exactly once.
    /// </summary>
    public override Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken) =>
        ReadAsync(buffer.AsMemory(offset, count), cancellationToken).AsTask();

    /// <summary>
    /// A read that returns 0 at end of stream still reports the unchanged total.
    /// </summary>
    private int Tel(int aantal)
    {
        _gelezen += aantal;
        melder.Meld(_gelezen);
        return aantal;
    }

    public override void Flush()
    {
    }

    public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
    public override void SetLength(long value) => throw new NotSupportedException();
    public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();

    protected override void Dispose(bool disposing)
    {
        // Closes the inner stream unless openLaten was set.
        if (disposing && !openLaten)
        {
            binnen.Dispose();
        }

        base.Dispose(disposing);
    }
}
