/*
 * Chooses between UTF-8 and Windows-1252 by reading the stream in blocks through a strict UTF-8
 * decoder. A BOM in the first three bytes ends the scan at once. Otherwise reading goes on to the
 * end of the stream, or stops early once decoding has failed and three start bytes have been
 * collected. The stream is read from its current position and is not rewound.
 */
using System.Text;

namespace Alrevex.Import.Tekst;

/// <summary>
/// Herkent de tekenset van een tekststroom. Een UTF-8-BOM of geldige UTF-8 geeft UTF-8. Anders wordt
/// Windows-1252 aangenomen.
/// </summary>
public static class TekstTekensetHerkenner
{
    /// <summary>
    /// Static initializers run in text order, so the provider is registered before Windows1252
    /// calls GetEncoding(1252); on .NET Core that call fails without the provider.
    /// </summary>
    private static readonly bool _codePagesGeregistreerd = RegistreerCodePagesProvider();

    public static Encoding Windows1252 { get; } = Encoding.GetEncoding(1252);

    private static bool RegistreerCodePagesProvider()
    {
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        return true;
    }

    public static TekstTekensetVerkenning HerkenStroom(Stream stroom, int blokGrootte = TekstRegelStroom.StandaardBlokGrootte, CancellationToken ct = default)
    {
        ArgumentNullException.ThrowIfNull(stroom);
        ArgumentOutOfRangeException.ThrowIfLessThan(blokGrootte, 1);

        var blok = new byte[blokGrootte];
        // At least 16 chars, and the inner Convert loop writes over this buffer until the whole
        // block is used; only validity matters, not the decoded text.
        var tekens = new char[Math.Max(blokGrootte, 16)];
        var decoder = new UTF8Encoding(encoderShouldEmitUTF8Identifier: false, throwOnInvalidBytes: true).GetDecoder();
        var begin = new byte[3];
        var aantalBegin = 0;
        var isGeldigUtf8 = true;
        bool einde;

        do
        {
            ct.ThrowIfCancellationRequested();
            var gelezen = stroom.Read(blok, 0, blok.Length);
            // The first three bytes are collected across blocks, so a BOM is still found when
            // blokGrootte is 1.
            for (var i = 0; i < gelezen && aantalBegin < 3; i++)
                begin[aantalBegin++] = blok[i];

            if (aantalBegin == 3 && begin[0] == 0xEF && begin[1] == 0xBB && begin[2] == 0xBF)
                return new TekstTekensetVerkenning(new UTF8Encoding(false), IsAanname: false, HadBom: true);

            // A read of zero bytes marks the end. The last Convert call then flushes, so a
            // multibyte sequence cut off at the end counts as invalid.
            einde = gelezen == 0;
            if (isGeldigUtf8)
            {
                try
                {
                    var verwerkt = 0;
                    bool klaar;
                    do
                    {
                        decoder.Convert(blok, verwerkt, gelezen - verwerkt, tekens, 0, tekens.Length, einde,
                            out var gebruikt, out _, out klaar);
                        verwerkt += gebruikt;
                    } while (!klaar);
                }
                catch (DecoderFallbackException)
                {
                    // After the first invalid byte, decoding stops, and reading goes on only until
                    // the three start bytes for the BOM check are in.
                    isGeldigUtf8 = false;
                }
            }
        } while (!einde && (isGeldigUtf8 || aantalBegin != 3));

        if (!isGeldigUtf8)
            return new TekstTekensetVerkenning(Windows1252, IsAanname: true, HadBom: false);

        return new TekstTekensetVerkenning(new UTF8Encoding(false), IsAanname: false, HadBom: false);
    }
}
