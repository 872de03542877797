using System.Buffers;
using System.Security.Cryptography;
using Alrevex.Import.Bron;

namespace Alrevex.Import.Uitwissel;

/// <summary>
/// Controleert met een proefsom per blok dat een .cexf-bestand tussen twee doorgangen niet veranderd is.
/// </summary>
internal sealed class CexfBronControle
{
    /// <summary>
    /// 1 MiB per block; only the last block may be shorter.
    /// </summary>
    internal const int StandaardBlokGrootte = 1 << 20;
    /// <summary>
    /// This is filled only by RegistreerStroom. Entry i covers bytes i*BlokGrootte up to
    /// (i+1)*BlokGrootte, and later passes assume the first pass reached the end.
    /// </summary>
    private readonly List<byte[]> _hashes = [];
    private Exception? _fout;

    public CexfBronControle(Stream bron, int blokGrootte = StandaardBlokGrootte)
    {
        // With zero, BlokHasher.Voeg would take n = 0 on every pass and loop forever.
        if (blokGrootte <= 0)
            throw new ArgumentOutOfRangeException(nameof(blokGrootte));
        BlokGrootte = blokGrootte;
        Bron = bron;
    }

    internal int BlokGrootte { get; }

    internal Stream Bron { get; }

    /// <summary>Omhult de stroom van de eerste doorgang, die onderweg de proefsommen per blok vastlegt.</summary>
    public RegistreerStroom Registreer(Stream bron) => new(bron, this);

    /// <summary>
    /// Leest de bron opnieuw vanaf <paramref name="offset"/> en vergelijkt de gelezen blokken met de
    /// proefsommen van de eerste doorgang.
    /// </summary>
    public Stream Open(long offset) => new Stroom(this, offset);

    /// <summary>Leest de bron opnieuw vanaf <paramref name="offset"/> met <paramref name="lees"/>, en sluit de stroom daarna.</summary>
    public void LeesOpnieuw(long offset, Action<Stream> lees)
    {
        using Stream stroom = Open(offset);
        lees(stroom);
    }

    /// <summary>
    /// Gooit de eerste controlefout die bij het sluiten van een stroom werd onthouden;
    /// een ongewijzigd bestand geeft niets.
    /// </summary>
    public void ControleerKlaar()
    {
        Exception? fout = _fout;
        if (fout is null)
            return;
        // The error is cleared before it is thrown, so a second call stays silent.
        _fout = null;
        throw fout;
    }

    private void Onthoud(Exception fout)
    {
        // Only the first failure is kept; later ones are dropped until ControleerKlaar.
        _fout ??= fout;
    }

    private static BronLeesFoutException Gewijzigd(string reden) =>
        BestandsStand.Gewijzigd(".cexf", reden, null);

    /// <summary>Berekent een SHA-256-proefsom per blok van vaste grootte.</summary>
    private sealed class BlokHasher : IDisposable
    {
        private readonly IncrementalHash _hash;
        private readonly int _blokGrootte;

        public BlokHasher(int blokGrootte)
        {
            _blokGrootte = blokGrootte;
            _hash = IncrementalHash.CreateHash(HashAlgorithmName.SHA256);
        }

        /// <summary>Hoeveel bytes al in het lopende blok zitten; 0 na het sluiten van een blok.</summary>
        public int InBlok { get; private set; }

        /// <param name="blokKlaar">Wordt aangeroepen met de proefsom van elk vol blok.</param>
        public void Voeg(ReadOnlySpan<byte> data, Action<byte[]> blokKlaar)
        {
            while (!data.IsEmpty)
            {
                // Example with 1,048,576-byte blocks: InBlok 1,000,000 and a 100,000-byte chunk
                // give 48,576 bytes that close the block and 51,424 that start the next one.
                int n = Math.Min(data.Length, _blokGrootte - InBlok);
                _hash.AppendData(data[..n]);
                InBlok += n;
                data = data[n..];
                if (InBlok == _blokGrootte)
                    blokKlaar(Sluit());
            }
        }

        /// <summary>
        /// Sluit het lopende blok af en geeft zijn proefsom.
        /// </summary>
        public byte[] Sluit()
        {
            InBlok = 0;
            // Resetting lets the same hasher serve the next block.
            return _hash.GetHashAndReset();
        }

        public void Dispose() => _hash.Dispose();
    }

    /// <summary>Stroom van de eerste doorgang: geeft de bron door en legt de proefsommen vast.</summary>
    internal sealed class RegistreerStroom : Stream
    {
        private readonly Stream _binnen;
        private readonly CexfBronControle _controle;
        private readonly BlokHasher _hasher;
        private bool _einde;

        public RegistreerStroom(Stream binnen, CexfBronControle controle)
        {
            _binnen = binnen;
            _controle = controle;
            _hasher = new BlokHasher(controle.BlokGrootte);
        }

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

        public override int Read(Span<byte> buffer)
        {
            int n = _binnen.Read(buffer);
            // A read into an empty buffer also returns 0, so only a zero read into a non-empty
            // buffer marks the end.
            if (n > 0)
                _hasher.Voeg(buffer[..n], _controle._hashes.Add);
            else if (buffer.Length > 0)
                Eindig();
            return n;
        }

        /// <summary>
        /// Leest de rest van de bron, zodat ook het laatste blok een proefsom krijgt.
        /// </summary>
        public void LeesTotHetEinde()
        {
            // Without this, a caller that stops early leaves blocks without a hash, and a later
            // pass would report the file as longer.
            byte[] buffer = ArrayPool<byte>.Shared.Rent(64 * 1024);
            try
            {
                while (!_einde)
                {
                    if (Read(buffer) == 0)
                        break;
                }
            }
            finally
            {
                ArrayPool<byte>.Shared.Return(buffer);
            }
        }

        private void Eindig()
        {
            if (_einde)
                return;
            _einde = true;
            // A partial final block is hashed only here. An empty file registers no hashes.
            if (_hasher.InBlok > 0)
                _controle._hashes.Add(_hasher.Sluit());
        }

        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

        public override void SetLength(long value) => throw new NotSupportedException();

        public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _hasher.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>Latere doorgang: vergelijkt elk blok met de proefsom van de eerste doorgang.</summary>
    internal sealed class Stroom : Stream
    {
        private readonly CexfBronControle _controle;
        private readonly BlokHasher _hasher;
        private long _blokIndex;
        private bool _einde;

        // Gezet zodra een controlefout is gegooid; het afmaken bij het sluiten slaat dan over.
        private bool _afgebroken;

        public Stroom(CexfBronControle controle, long offset)
        {
            _controle = controle;
            _hasher = new BlokHasher(controle.BlokGrootte);
            long blok = controle.BlokGrootte;

            // Begin aan het begin van het blok waarin de offset valt, zodat ook het deel vóór de
            // offset in de proefsom van dat blok komt.
            long basis = offset / blok * blok;
            // Example: offset 2,500,000 gives basis 2,097,152 and block 2. The 402,848 bytes in
            // between are hashed but never returned.
            _blokIndex = offset / blok;
            // Every Stroom seeks and reads the shared Bron, so only one of them can be read at a
            // time.
            controle.Bron.Seek(basis, SeekOrigin.Begin);
            long over = offset - basis;
            if (over == 0)
                return;
            byte[] buffer = ArrayPool<byte>.Shared.Rent((int)Math.Min(over, 64 * 1024));
            try
            {
                while (over > 0)
                {
                    int n = controle.Bron.Read(buffer, 0, (int)Math.Min(over, buffer.Length));
                    // The source ended before reaching the requested offset.
                    if (n == 0)
                        throw Afbreken(Gewijzigd("het bestand is korter geworden"));
                    Voeg(buffer.AsSpan(0, n));
                    over -= n;
                }
            }
            finally
            {
                ArrayPool<byte>.Shared.Return(buffer);
            }
        }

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

        public override int Read(Span<byte> buffer)
        {
            int n = _controle.Bron.Read(buffer);
            if (n > 0)
                Voeg(buffer[..n]);
            else if (buffer.Length > 0)
                Eindig();
            return n;
        }

        private void Voeg(ReadOnlySpan<byte> data) =>
            _hasher.Voeg(data, BlokVol);

        private void BlokVol(byte[] hash)
        {
            long index = _blokIndex++;
            // More full blocks than the first pass registered.
            if (index >= _controle._hashes.Count)
                throw Afbreken(Gewijzigd("het bestand is langer geworden"));
            if (!hash.AsSpan().SequenceEqual(_controle._hashes[(int)index]))
                throw Afbreken(Gewijzigd($"de inhoud van blok {index} is anders dan bij de eerste doorgang"));
        }

        private void Eindig()
        {
            if (_einde)
                return;
            _einde = true;
            List<byte[]> hashes = _controle._hashes;
            if (_hasher.InBlok == 0)
            {
                // Alle blokken waren vol: er moeten er evenveel zijn als bij de eerste doorgang.
                if (_blokIndex != hashes.Count)
                    throw Afbreken(Gewijzigd("het bestand is korter geworden"));
                return;
            }

            // A partial block must be the last registered one, and it must match its hash.
            long index = _blokIndex;
            byte[] laatste = _hasher.Sluit();
            if (index != hashes.Count - 1)
                throw Afbreken(Gewijzigd("de lengte van het bestand is anders dan bij de eerste doorgang"));
            if (!laatste.AsSpan().SequenceEqual(hashes[(int)index]))
                throw Afbreken(Gewijzigd($"de inhoud van blok {index} is anders dan bij de eerste doorgang"));
        }

        private BronLeesFoutException Afbreken(BronLeesFoutException fout)
        {
            // Marking the stream lets Dispose skip VoltooiBlok, so no second error follows the one
            // already thrown.
            _afgebroken = true;
            return fout;
        }

        /// <remarks>
        /// Alleen in <see cref="Dispose"/>: leest het lopende blok af, zodat ook een stroom die vóór
        /// het einde gesloten wordt zijn laatst gelezen blok controleert.
        /// </remarks>
        private void VoltooiBlok()
        {
            if (_afgebroken || _einde)
                return;

            byte[] buffer = ArrayPool<byte>.Shared.Rent(64 * 1024);
            try
            {
                // Reading stops once the current block closes, so later blocks are not checked
                // from Dispose.
                while (!_einde && _hasher.InBlok > 0)
                {
                    int n = Math.Min(buffer.Length, _controle.BlokGrootte - _hasher.InBlok);
                    int gelezen = _controle.Bron.Read(buffer, 0, n);
                    // If the file ends mid-block, Eindig checks that partial block as the final
                    // one.
                    if (gelezen == 0)
                        Eindig();
                    else
                        Voeg(buffer.AsSpan(0, gelezen));
                }
            }
            finally
            {
                ArrayPool<byte>.Shared.Return(buffer);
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
            if (disposing)
            {
                try
                {
                    VoltooiBlok();
                }
                catch (BronLeesFoutException controleFout)
                {
                    // Errors during Dispose are kept rather than thrown, so the caller must call
                    // ControleerKlaar afterwards.
                    _controle.Onthoud(controleFout);
                }
                catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
                {
                    // Een leesfout bij het afmaken van het blok wordt genegeerd.
                }

                _hasher.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
