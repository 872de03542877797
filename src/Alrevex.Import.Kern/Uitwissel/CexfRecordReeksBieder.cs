using System.Collections;
using Alrevex.Import.Bron;

namespace Alrevex.Import.Uitwissel;

/// <summary>
/// Geeft de ruwe json van elk element van de array waar de stroom op staat (<c>[</c>), element voor
/// element, met losse halve surrogaten al vervangen (<see cref="CexfVoorbewerkteStroom"/>). De opbouw is in
/// de eerste doorgang al getoetst (<see cref="CexfKopscan"/>); hier worden alleen de grenzen van de elementen gezocht.
/// </summary>
/// <param name="bron">De stroom, op het begin van de array.</param>
/// <param name="overslaan">Hoeveel elementen vooraf overgeslagen worden.</param>
/// <param name="aantal">Het hoogste aantal elementen dat gegeven wordt.</param>
/// <param name="ct">Om het lezen afbreekbaar te maken.</param>
/// <param name="buffer">Het leesbuffer.</param>
/// <param name="grootsteRecord">De grootste lengte van een element in bytes.</param>
internal sealed class CexfRecordReeksBieder(
    Stream bron, int overslaan, int aantal, CancellationToken ct, int buffer, long grootsteRecord) : IEnumerable<byte[]>
{
    /// <summary>
    /// Nothing is read until enumeration starts. Each enumeration continues from the stream's
    /// current position and never rewinds it.
    /// </summary>
    public IEnumerator<byte[]> GetEnumerator()
    {
        using var voorbewerkt = new CexfVoorbewerkteStroom(bron, buffer, leaveOpen: true);
        var lezer = new Lezer(voorbewerkt, buffer);
        int b = lezer.VolgendeNietWit();
        // Any first byte other than '[', including end of stream, yields no elements and raises no
        // error.
        if (b != '[')
        {
            yield break;
        }

        int gegeven = 0;
        int index = 0;
        // With aantal of zero or less, nothing is read past the '['.
        while (gegeven < aantal)
        {
            ct.ThrowIfCancellationRequested();
            b = lezer.VolgendeNietWit();
            // An empty array ends the sequence here, and so does a ']' right after a comma.
            if (b is -1 or ']')
            {
                yield break;
            }

            byte[] element = lezer.Element((byte)b, out int afsluiter, grootsteRecord);
            // Skipped elements are still read in full and still count against the size limit.
            if (index++ >= overslaan)
            {
                gegeven++;
                yield return element;
            }

            if (afsluiter is -1 or ']')
            {
                yield break;
            }
        }
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    /// <summary>Leest bytes en knipt er de elementen uit.</summary>
    private sealed class Lezer(Stream stroom, int grootte)
    {
        /// <summary>
        /// The buffer is at least 256 bytes, whatever size is asked for.
        /// </summary>
        private readonly byte[] _buffer = new byte[Math.Max(grootte, 256)];
        private int _gevuld;
        private int _plek;

        private int Volgende()
        {
            if (_plek == _gevuld)
            {
                _gevuld = stroom.Read(_buffer, 0, _buffer.Length);
                _plek = 0;
                if (_gevuld == 0)
                {
                    return -1;
                }
            }

            return _buffer[_plek++];
        }

        public int VolgendeNietWit()
        {
            int b;
            do
            {
                b = Volgende();
            }
            while (b is ' ' or '\t' or '\r' or '\n');

            return b;
        }

        /// <summary>Het element dat met <paramref name="eerste"/> begint, tot de komma of <c>]</c> op het eigen niveau.</summary>
        public byte[] Element(byte eerste, out int afsluiter, long grens)
        {
            var uit = new MemoryStream();
            uit.WriteByte(eerste);
            // A scalar element starts at depth 0 and ends at the first comma or closing bracket on
            // that level.
            int diepte = eerste is (byte)'{' or (byte)'[' ? 1 : 0;
            bool tekst = eerste == '"';
            bool escape = false;
            while (true)
            {
                int b = Volgende();
                if (b == -1)
                {
                    afsluiter = -1;
                    break;
                }

                // Brackets and commas inside a string are ignored. A backslash skips the next
                // byte, so \" does not end the string.
                if (tekst)
                {
                    if (escape)
                    {
                        escape = false;
                    }
                    else if (b == '\\')
                    {
                        escape = true;
                    }
                    else if (b == '"')
                    {
                        tekst = false;
                    }
                }
                else if (b == '"')
                {
                    tekst = true;
                }
                else if (b is '{' or '[')
                {
                    diepte++;
                }
                else if (b is '}' or ']')
                {
                    // A closing bracket at depth 0 is the array's own ']'. It is returned as
                    // afsluiter and not written to the element.
                    if (diepte == 0)
                    {
                        afsluiter = b;
                        break;
                    }

                    diepte--;
                }
                else if (b == ',' && diepte == 0)
                {
                    afsluiter = b;
                    break;
                }

                uit.WriteByte((byte)b);
                // The limit is checked after every byte: an element of exactly grens bytes passes,
                // and one byte more throws.
                if (uit.Length > grens)
                {
                    throw new BronLeesFoutException(BronLeesFoutSoort.RecordTeGroot,
                        "Het .cexf-bestand bevat een persoon of map die te groot is om te lezen.",
                        BronGrenzen.NaarMibOmhoog(uit.Length), grens / BronGrenzen.Mib);
                }
            }

            // Witruimte na een getal of letterwoord hoort niet bij het element.
            byte[] ruw = uit.ToArray();
            // Leading whitespace was already skipped by VolgendeNietWit, so only the trailing end
            // needs trimming.
            int lengte = ruw.Length;
            while (lengte > 0 && ruw[lengte - 1] is (byte)' ' or (byte)'\t' or (byte)'\r' or (byte)'\n')
            {
                lengte--;
            }

            return lengte == ruw.Length ? ruw : ruw[..lengte];
        }
    }
}
