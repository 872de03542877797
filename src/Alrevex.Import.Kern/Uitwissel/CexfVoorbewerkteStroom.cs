namespace Alrevex.Import.Uitwissel;

/// <summary>
/// Leesstroom die een .cexf-bestand voorbewerkt zonder de lengte te veranderen: een losse halve
/// surrogaat in een \u-escape binnen een json-string wordt \uFFFD (zoals <see cref="CexfSurrogaten.VervangLosse"/>),
/// en ongeldige UTF-8 wordt opgemerkt. De plaats van elke byte blijft dus die in het bestand.
/// </summary>
internal sealed class CexfVoorbewerkteStroom : Stream
{
    /// <summary>Het langste stuk dat samen beoordeeld moet worden: een escape-paar \uXXXX\uXXXX.</summary>
    private const int Uitloop = 12;

    private readonly Stream _bron;
    private readonly bool _leaveOpen;
    private byte[] _buffer;
    /// <summary>
    /// The three counters are positions in _buffer: bytes held, bytes assessed and ready to hand
    /// out, and bytes already handed out. So _uit &lt;= _klaar &lt;= _gevuld.
    /// </summary>
    private int _gevuld;
    private int _klaar;
    private int _uit;
    private bool _einde;
    /// <summary>
    /// This string state and the UTF-8 fields persist across Vul calls. Each byte is assessed once,
    /// even when a string or sequence crosses a refill.
    /// </summary>
    private bool _binnenTekst;

    // UTF-8: hoeveel vervolgbytes nog verwacht worden, en de grenzen van de eerstvolgende.
    private int _vervolg;
    private byte _onder = 0x80;
    private byte _boven = 0xBF;

    public CexfVoorbewerkteStroom(Stream bron, int buffer, bool leaveOpen)
    {
        _bron = bron;
        _leaveOpen = leaveOpen;
        // At least 24 bytes. After holding back 12 unassessed bytes, a full buffer still leaves at
        // least 12 to assess, so Read always makes progress.
        _buffer = new byte[Math.Max(buffer, Uitloop * 2)];
    }

    /// <summary>Het aantal losse halve surrogaten dat vervangen is.</summary>
    public int Surrogaten { get; private set; }

    /// <summary>Of de gelezen bytes ongeldige UTF-8 bevatten.</summary>
    public bool Utf8Ongeldig { get; private set; }

    public override bool CanRead => true;
    public override bool CanSeek => false;
    public override bool CanWrite => false;
    public override long Length => throw new NotSupportedException();

    public override long Position
    {
        get => throw new NotSupportedException();
        set => throw new NotSupportedException();
    }

    public override int Read(byte[] buffer, int offset, int count) => Read(buffer.AsSpan(offset, count));

    public override int Read(Span<byte> doel)
    {
        if (doel.IsEmpty)
        {
            return 0;
        }

        while (_uit == _klaar)
        {
            if (_einde && _klaar == _gevuld)
            {
                return 0;
            }

            Vul();
        }

        int n = Math.Min(doel.Length, _klaar - _uit);
        _buffer.AsSpan(_uit, n).CopyTo(doel);
        _uit += n;
        return n;
    }

    /// <summary>Schuift de onbeoordeelde rest naar voren, leest bij en beoordeelt zo ver als veilig kan.</summary>
    private void Vul()
    {
        int rest = _gevuld - _klaar;
        // The unassessed tail moves to the front, so an escape pair split by the previous read is
        // judged whole.
        Buffer.BlockCopy(_buffer, _klaar, _buffer, 0, rest);
        _gevuld = rest;
        _klaar = 0;
        _uit = 0;
        while (!_einde && _gevuld < _buffer.Length)
        {
            int n = _bron.Read(_buffer, _gevuld, _buffer.Length - _gevuld);
            if (n == 0)
            {
                _einde = true;
            }

            _gevuld += n;
        }

        _klaar = Beoordeel(_einde ? _gevuld : _gevuld - Uitloop);
        if (_einde)
        {
            _klaar = _gevuld;
            // A multi-byte sequence still open when the stream ends is truncated UTF-8.
            if (_vervolg > 0)
            {
                Utf8Ongeldig = true;
            }
        }
    }

    /// <summary>Beoordeelt de bytes vanaf het begin tot (ongeveer) <paramref name="grens"/>; geeft waar het stopte.</summary>
    private int Beoordeel(int grens)
    {
        int i = 0;
        while (i < grens)
        {
            byte teken = _buffer[i];
            // A backslash as the very last byte held has no partner yet, so it is judged as a
            // plain byte.
            if (_binnenTekst && teken == (byte)'\\' && i + 1 < _gevuld)
            {
                if (_buffer[i + 1] != (byte)'u' || !ProbeerCode(i, out int code))
                {
                    // Een andere escape: het volgende teken wordt gewoon beoordeeld.
                    Utf8(teken);
                    i++;
                    if (_buffer[i] != (byte)'u')
                    {
                        Utf8(_buffer[i]);
                        i++;
                    }

                    continue;
                }

                bool leidend = code is >= 0xD800 and <= 0xDBFF;
                bool laag = code is >= 0xDC00 and <= 0xDFFF;
                // A high half followed by a low half is kept as is. All 12 bytes are ASCII, so
                // UTF-8 tracking can skip them.
                if (leidend && ProbeerCode(i + 6, out int volgend) && volgend is >= 0xDC00 and <= 0xDFFF)
                {
                    i += 12;
                    continue;
                }

                if (leidend || laag)
                {
                    _buffer[i + 2] = (byte)'F';
                    _buffer[i + 3] = (byte)'F';
                    _buffer[i + 4] = (byte)'F';
                    _buffer[i + 5] = (byte)'D';
                    Surrogaten++;
                }

                i += 6;
                continue;
            }

            // Only quotes outside escapes toggle the string state. Escapes outside strings are not
            // rewritten.
            if (teken == (byte)'"')
            {
                _binnenTekst = !_binnenTekst;
            }

            Utf8(teken);
            i++;
        }

        return Math.Min(i, _gevuld);
    }

    /// <summary>Leest de vier hexcijfers van een \u-escape bij <paramref name="begin"/>.</summary>
    private bool ProbeerCode(int begin, out int code)
    {
        code = 0;
        // Fewer than six bytes held counts as no code.
        if (begin + 5 >= _gevuld || _buffer[begin] != (byte)'\\' || _buffer[begin + 1] != (byte)'u')
        {
            return false;
        }

        for (int k = 2; k < 6; k++)
        {
            int waarde = HexCijfer(_buffer[begin + k]);
            if (waarde < 0)
            {
                return false;
            }

            code = code * 16 + waarde;
        }

        return true;
    }

    private static int HexCijfer(byte c) => c switch
    {
        >= (byte)'0' and <= (byte)'9' => c - '0',
        >= (byte)'a' and <= (byte)'f' => c - 'a' + 10,
        >= (byte)'A' and <= (byte)'F' => c - 'A' + 10,
        _ => -1,
    };

    /// <summary>Volgt de UTF-8-opbouw byte voor byte (RFC 3629).</summary>
    private void Utf8(byte b)
    {
        if (_vervolg > 0)
        {
            // A byte outside the allowed range ends the sequence as invalid. The switch below then
            // judges it again as a possible lead byte.
            if (b < _onder || b > _boven)
            {
                Utf8Ongeldig = true;
                _vervolg = 0;
            }
            else
            {
                _vervolg--;
                // Only the first continuation byte can have narrowed bounds; later ones use
                // 80..BF.
                _onder = 0x80;
                _boven = 0xBF;
                return;
            }
        }

        // The narrowed bounds reject overlong forms (E0, F0), encoded surrogates (ED) and values
        // above U+10FFFF (F4).
        switch (b)
        {
            case < 0x80:
                return;
            case >= 0xC2 and <= 0xDF:
                _vervolg = 1;
                return;
            case 0xE0:
                _vervolg = 2;
                _onder = 0xA0;
                return;
            case 0xED:
                _vervolg = 2;
                _boven = 0x9F;
                return;
            case >= 0xE1 and <= 0xEF:
                _vervolg = 2;
                return;
            case 0xF0:
                _vervolg = 3;
                _onder = 0x90;
                return;
            case >= 0xF1 and <= 0xF3:
                _vervolg = 3;
                return;
            case 0xF4:
                _vervolg = 3;
                _boven = 0x8F;
                return;
            // This case covers stray continuation bytes 80..BF, the overlong leads C0 and C1, and
            // F5..FF.
            default:
                Utf8Ongeldig = true;
                return;
        }
    }

    public override void Flush()
    {
    }

    public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

    public override void SetLength(long value) => throw new NotSupportedException();

    public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();

    protected override void Dispose(bool disposing)
    {
        // The source stream is disposed only when this stream owns it.
        if (disposing && !_leaveOpen)
        {
            _bron.Dispose();
        }

        base.Dispose(disposing);
    }
}
