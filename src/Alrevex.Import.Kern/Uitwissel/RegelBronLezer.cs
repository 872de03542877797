using Alrevex.Import.Bron;
using Microsoft.Data.Sqlite;

namespace Alrevex.Import.Uitwissel;

/// <summary>
/// Het gedeelde leespad van de regelbronnen (AAF, Quick*Chart): een werkbestand maken, het laten
/// vullen en er een <see cref="IBronInhoud"/> van maken.
/// </summary>
internal static class RegelBronLezer
{
    /// <summary>
    /// Maakt een werkbestand en laat <paramref name="vul"/> het vullen. Een lees- of schrijffout wordt een
    /// <see cref="BronLeesFoutException"/> met <paramref name="leesFoutTekst"/>; een bestand zonder
    /// personen een met <paramref name="geenRecordsTekst"/>.
    /// </summary>
    public static IBronInhoud Lees(string pad, string? werkWortel, int meldingDrempel,
        string leesFoutTekst, string geenRecordsTekst, Action<ILeesOpslag> vul)
    {
        ArgumentNullException.ThrowIfNull(vul);
        // Creation errors already arrive as a read error. From here on, every failure must dispose
        // the working file.
        Werkbestand opslag = Werkbestand.MaakOfLeesfout(() => Werkbestand.InMap(werkWortel, meldingDrempel));
        try
        {
            vul(opslag);
            // This is checked after filling, so a readable file with no persons is still an error.
            if (opslag.AantalPersonen == 0)
            {
                throw new BronLeesFoutException(geenRecordsTekst);
            }

            // On success the returned content owns the working file, so it is not disposed here.
            return opslag.MaakInhoud([]);
        }
        catch (SqliteException fout)
        {
            opslag.Dispose();
            throw Werkbestand.NaarLeesfout(fout);
        }
        catch (Exception fout) when (fout is IOException or UnauthorizedAccessException)
        {
            opslag.Dispose();
            // IO and access errors become NietLeesbaar, carrying the caller's text and the
            // underlying message.
            throw new BronLeesFoutException(BronLeesFoutSoort.NietLeesbaar, leesFoutTekst + ": " + fout.Message, 0, 0, fout.Message, fout);
        }
        catch
        {
            opslag.Dispose();
            throw;
        }
    }

    /// <summary>De regels van <paramref name="lezer"/>, lui gelezen; <paramref name="ct"/> wordt per regel getoetst.</summary>
    public static IEnumerable<string> Regels(TextReader lezer, CancellationToken ct)
    {
        ArgumentNullException.ThrowIfNull(lezer);
        string? regel;
        while ((regel = lezer.ReadLine()) is not null)
        {
            // Cancellation is checked before each line is yielded, so it takes effect between
            // lines. The reader is not disposed here.
            ct.ThrowIfCancellationRequested();
            yield return regel;
        }
    }
}
