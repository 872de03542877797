using System.Text;
using Alrevex.Import.Bron;

namespace Alrevex.Import.Tekst;

/// <summary>
/// De losse regels uit een tekstbestand, eentje per keer en per blok uit het bestand
/// gelezen. Een tekstbestand kan willekeurig groot zijn; het hele bestand in het geheugen
/// houden mag niet. De regels komen zonder hun regeleinde: CR, LF en CRLF zijn alle drie
/// één.
/// </summary>
public sealed class TekstRegelStroom
{
    /// <summary>Zo groot is het blok uit het bestand, als niets anders wordt gezegd.</summary>
    public const int StandaardBlokGrootte = 32 * 1024;

    private readonly Stream _stroom;
    private readonly long _grootsteRegel;
    private readonly CancellationToken _ct;
    private readonly Decoder _decoder;
    private readonly byte[] _bytes;
    /// <summary>
    /// Not readonly, because VulBuffer doubles this buffer when the decoder needs more room.
    /// </summary>
    private char[] _tekens;
    private int _positie;
    private int _gevuld;
    private bool _crOpen;     // een regel eindigt in CR; kijken we al of er een LF volgt
    private bool _einde;      // de stroom is uitgelezen
    private bool _begonnen;   // er zijn al tekens uit de stroom gekomen
    private readonly StringBuilder _huidig = new();

    private TekstRegelStroom(Stream stroom, Encoding tekenset, int blokGrootte, long grootsteRegel, CancellationToken ct)
    {
        _stroom = stroom;
        _grootsteRegel = grootsteRegel;
        _ct = ct;
        _decoder = tekenset.GetDecoder();
        _bytes = new byte[blokGrootte];
        _tekens = new char[Math.Max(blokGrootte, 16)];
    }

    /// <summary>
    /// De regels uit een tekststroom, lui gelezen terwijl er wordt opgesomd.
    /// </summary>
    public static IEnumerable<string> LeesRegels(
        Stream stroom,
        Encoding tekenset,
        int blokGrootte = StandaardBlokGrootte,
        long grootsteRegel = BronGrenzen.GrootsteTekstregel,
        CancellationToken ct = default)
    {
        ArgumentNullException.ThrowIfNull(stroom);
        ArgumentNullException.ThrowIfNull(tekenset);
        ArgumentOutOfRangeException.ThrowIfLessThan(blokGrootte, 1);
        ArgumentOutOfRangeException.ThrowIfLessThan(grootsteRegel, 1);
        // The arguments are checked here, outside the iterator, so a bad argument throws when
        // LeesRegels is called.
        return Opsomming(new TekstRegelStroom(stroom, tekenset, blokGrootte, grootsteRegel, ct));
    }

    private static IEnumerable<string> Opsomming(TekstRegelStroom lezer)
    {
        while (true)
        {
            var regel = lezer.VolgendeRegel();
            if (regel == null)
            {
                yield break;
            }
            yield return regel;
        }
    }

    /// <summary>De volgende regel zonder zijn regeleinde, of <c>null</c> bij het einde.</summary>
    private string? VolgendeRegel()
    {
        while (true)
        {
            if (_positie >= _gevuld && !VulBuffer())
            {
                // A last line without a line end is still returned. A stream that ends on a line
                // end gives no trailing empty line, and an empty stream gives no lines.
                return _huidig.Length == 0 ? null : Neem();
            }
            // VulBuffer can report more to come with no characters, for example when the block
            // ended inside a multi-byte sequence that the decoder holds back.
            if (_positie >= _gevuld)
            {
                continue;
            }
            if (_crOpen)
            {
                // Het vorige blok eindigde op een CR: volgt hier een LF, dan hoort die bij
                // hetzelfde regeleinde.
                _crOpen = false;
                // The line before the CR was already returned. Only a following LF is skipped
                // here; any other character starts the next line.
                if (_tekens[_positie] == '\n')
                {
                    _positie++;
                }
                continue;
            }
            var eind = _tekens.AsSpan(_positie, _gevuld - _positie).IndexOfAny('\r', '\n');
            if (eind < 0)
            {
                // Geen regeleinde met dit blok in zicht: het hele stuk is deel van de regel.
                // De buitenlus herlaadt het buffer en loopt opnieuw.
                ControleerLengte(_gevuld - _positie);
                _huidig.Append(_tekens, _positie, _gevuld - _positie);
                _positie = _gevuld;
                continue;
            }
            ControleerLengte(eind);
            _huidig.Append(_tekens, _positie, eind);
            var regeleinde = _tekens[_positie + eind];
            // The +1 skips the CR or LF itself.
            _positie += eind + 1;
            if (regeleinde == '\r')
            {
                // Een CR, mogelijk het eerste deel van CRLF. Is dat laatste in het blok al te
                // zien, dan valt het weg. Zo niet pas bij het volgende blok, want het kan over
                // het einde van het blok heen vallen.
                if (_positie < _gevuld)
                {
                    if (_tekens[_positie] == '\n')
                    {
                        _positie++;
                    }
                }
                else
                {
                    _crOpen = true;
                }
            }
            return Neem();
        }
    }

    // Een regel die langer wordt dan toegestaan wordt afgekeurd in plaats van verder in het
    // geheugen opgebouwd.
    private void ControleerLengte(int erbij)
    {
        if ((long)_huidig.Length + erbij > _grootsteRegel)
        {
            throw RegelTeGroot(_grootsteRegel);
        }
    }

    internal static BronLeesFoutException RegelTeGroot(long grootsteRegel) =>
        new(BronLeesFoutSoort.RegelTeGroot,
            $"Een regel in het bestand is langer dan {grootsteRegel} tekens.",
            0L, grootsteRegel / BronGrenzen.Mib);

    private string Neem()
    {
        var regel = _huidig.ToString();
        _huidig.Clear();
        return regel;
    }

    /// <summary>Vult het buffer uit het bestand. Geeft <c>false</c> als het bestand uit is.</summary>
    private bool VulBuffer()
    {
        _positie = 0;
        _gevuld = 0;
        // Cancellation is checked once per block read, and also once the stream is empty.
        _ct.ThrowIfCancellationRequested();
        if (_einde)
        {
            return false;
        }
        var aantal = _stroom.Read(_bytes, 0, _bytes.Length);
        if (aantal == 0)
        {
            _einde = true;
        }
        // The decoder is flushed only when the stream is empty, so a multi-byte character that is
        // split across two blocks is kept until the next block.
        var spoelen = aantal == 0;
        var gelezen = 0;
        while (true)
        {
            // Characters are written after those already decoded in this call, and the loop
            // continues with the bytes the decoder has not used yet.
            _decoder.Convert(_bytes, gelezen, aantal - gelezen, _tekens, _gevuld, _tekens.Length - _gevuld,
                spoelen, out var verbruikt, out var geschreven, out var compleet);
            gelezen += verbruikt;
            _gevuld += geschreven;
            if (compleet)
            {
                break;
            }
            // Te weinig ruimte voor de tekens: het buffer vergroten en opnieuw proberen.
            Array.Resize(ref _tekens, _tekens.Length * 2);
        }
        // Een BOM aan het begin van de stroom hoort niet bij de eerste regel.
        if (!_begonnen && _gevuld > 0)
        {
            _begonnen = true;
            // Only the very first decoded character is checked, so U+FEFF later in the file stays
            // as text.
            if (_tekens[0] == '\uFEFF')
            {
                _positie = 1;
            }
        }
        // True with no characters means bytes were read but nothing could be decoded yet.
        return _gevuld > 0 || !_einde;
    }
}
