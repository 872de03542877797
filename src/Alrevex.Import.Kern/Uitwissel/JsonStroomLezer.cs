using System.Text.Json;

namespace Alrevex.Import.Uitwissel;

/// <summary>
/// Leest json token voor token uit een stroom, met een buffer die alleen groeit voor een token dat er
/// niet in past. Een byte-order-mark aan het begin wordt overgeslagen.
/// </summary>
internal sealed class JsonStroomLezer(Stream bron, int bufferBytes, bool leaveOpen, long maxRecord)
{
    /// <summary>Krijgt elk token met de absolute plaats van zijn begin in de stroom; <see langword="false"/> stopt het lezen.</summary>
    public delegate bool TokenActie(ref Utf8JsonReader lezer, long offset);

    /// <summary>Of de stroom met een byte-order-mark begon.</summary>
    public bool HeeftBom { get; private set; }

    /// <summary>Leest tot het einde van de stroom of tot <paramref name="actie"/> <see langword="false"/> geeft.</summary>
    /// <exception cref="JsonException">De json is ongeldig.</exception>
    /// <exception cref="TokenTeGrootException">Een token past niet binnen de grens.</exception>
    public void Loop(TokenActie actie)
    {
        byte[] buffer = new byte[Math.Max(16, bufferBytes)];
        int gevuld = 0;
        long basis = 0; // de plaats in de stroom van buffer[0]
        bool einde = false;
        bool eerste = true;
        // The reader state carries nesting and an unfinished token from one buffer to the next.
        JsonReaderState staat = new(new JsonReaderOptions { MaxDepth = 256 });
        try
        {
            while (true)
            {
                // Vullen tot de buffer vol is of de stroom op.
                while (!einde && gevuld < buffer.Length)
                {
                    int n = bron.Read(buffer, gevuld, buffer.Length - gevuld);
                    if (n == 0)
                    {
                        einde = true;
                    }

                    gevuld += n;
                }

                int begin = 0;
                if (eerste)
                {
                    eerste = false;
                    // Only the first fill is checked, and a stream shorter than three bytes has no
                    // BOM.
                    if (gevuld >= 3 && buffer[0] == 0xEF && buffer[1] == 0xBB && buffer[2] == 0xBF)
                    {
                        HeeftBom = true;
                        begin = 3;
                    }
                }

                // isFinalBlock is true only at the end of the stream, so a truncated document
                // raises JsonException instead of waiting for more bytes.
                Utf8JsonReader lezer = new(buffer.AsSpan(begin, gevuld - begin), einde, staat);
                while (lezer.Read())
                {
                    // Offsets are relative to the whole stream, BOM included.
                    if (!actie(ref lezer, basis + begin + lezer.TokenStartIndex))
                    {
                        return;
                    }
                }

                if (einde)
                {
                    return;
                }

                // Adding begin makes the first shift drop the BOM bytes as well.
                int verbruikt = begin + (int)lezer.BytesConsumed;
                staat = lezer.CurrentState;
                int rest = gevuld - verbruikt;
                // The buffer doubles when no token fitted, or when an unfinished token fills more
                // than half of it. For example, a 16-byte buffer with 10 unread bytes grows to 32.
                // The limit is checked against the unread tail before each doubling.
                if (verbruikt == 0 || rest > buffer.Length / 2)
                {
                    // Het token past niet: de buffer groeit, tot de grens.
                    if (rest >= maxRecord)
                    {
                        throw new TokenTeGrootException(maxRecord);
                    }

                    Array.Resize(ref buffer, buffer.Length * 2);
                }

                Buffer.BlockCopy(buffer, verbruikt, buffer, 0, rest);
                basis += verbruikt;
                gevuld = rest;
            }
        }
        finally
        {
            // This runs on every exit, including an early stop by the action and exceptions.
            if (!leaveOpen)
            {
                bron.Dispose();
            }
        }
    }
}
