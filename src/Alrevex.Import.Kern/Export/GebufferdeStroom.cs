namespace Alrevex.Import.Export;

/// <summary>Een schrijfstroom die schrijfacties in een buffer verzamelt voordat ze naar de binnenstroom gaan.</summary>
internal sealed class GebufferdeStroom : Stream
{
    public GebufferdeStroom(Stream binnen, int grootte)
    {
        _binnen = binnen;
        _buffer = new byte[grootte];
    }

    /// <summary>Schrijft de buffer door naar de binnenstroom en spoelt die door.</summary>
    public void Leeg()
    {
        if (_gevuld > 0)
        {
            _binnen.Write(_buffer, 0, _gevuld);
            _gevuld = 0;
        }

        _binnen.Flush();
    }

    public override void Write(byte[] buffer, int offset, int count) =>
        Write(buffer.AsSpan(offset, count));

    public override void Write(ReadOnlySpan<byte> buffer)
    {
        // A write as large as the whole buffer or larger gains nothing from copying, e.g. 4096
        // bytes into a 4096-byte buffer goes straight through after Leeg.
        if (buffer.Length >= _buffer.Length)
        {
            // Te groot voor de buffer: eerst legen, dan rechtstreeks doorschrijven.
            Leeg();
            _binnen.Write(buffer);
            return;
        }

        // Only the buffered bytes are written here, without flushing the inner stream. E.g. 4000
        // of 4096 filled plus a 200-byte write: 4000 go out, 200 are buffered.
        if (buffer.Length > _buffer.Length - _gevuld)
        {
            _binnen.Write(_buffer, 0, _gevuld);
            _gevuld = 0;
        }

        buffer.CopyTo(_buffer.AsSpan(_gevuld));
        _gevuld += buffer.Length;
    }

    /// <summary>
    /// A flush from a wrapping writer leaves data in the buffer, and Dispose is not overridden, so
    /// bytes reach the inner stream only through Write or Leeg.
    /// </summary>
    public override void Flush()
    {
        // Doorschrijven gebeurt alleen via Leeg().
    }

    public override bool CanRead => false;

    public override bool CanSeek => false;

    public override bool CanWrite => true;

    public override long Length => throw new NotSupportedException();

    public override long Position
    {
        get => throw new NotSupportedException();
        set => throw new NotSupportedException();
    }

    public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();

    public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

    public override void SetLength(long value) => throw new NotSupportedException();

    private readonly Stream _binnen;
    private readonly byte[] _buffer;
    private int _gevuld;
}
