/*
 * Reads the three tables of a Jet database into raw group, person and horoscope records held in
 * memory. LeesAllesAsync runs the synchronous LeesAlles on the thread pool. LeesAlles first checks
 * the file header with IsJetDatabase, then opens one ODBC connection whose driver depends on the
 * operating system, and reads the tables one after another through LeesTabel, each with a lambda
 * that maps a row by column position. Rows that fail to convert become messages in one shared
 * list, which is returned with the rows. A table that cannot be queried or a connection that will
 * not open raises AstroscoopLeesFoutException instead.
 */
using System.Data;
using System.Data.Odbc;
using System.Globalization;
using System.Text;
using Alrevex.Import.Meldingen;

namespace Alrevex.Import.Astroscoop;

/// <summary>
/// Leest de tabellen van <see cref="AstroscoopTabellen"/> uit Data.mdb, een Jet-database, via ODBC: op Linux met
/// het stuurprogramma van mdbtools, op Windows met dat van Microsoft Access. De kolommen worden op positie gelezen,
/// in de volgorde van de parameters van de records; het Linux-stuurprogramma geeft geen bruikbare kolomnamen en
/// geeft lege tekst als NULL.
/// </summary>
public sealed class AstroscoopTabelLezer(string pad) : IAstroscoopBron
{
    /// <summary>Het begin van elk Jet-bestand (Jet 3 en Jet 4), na vier bytes.</summary>
    private static readonly byte[] JetHandtekening = Encoding.ASCII.GetBytes("Standard Jet DB");

    public string Pad { get; } = pad;

    /// <exception cref="AstroscoopLeesFoutException">Het bestand is geen Jet-database of er ontbreekt een tabel.</exception>
    public Task<AstroscoopInhoud> LeesAllesAsync(CancellationToken ct = default) => Task.Run(() => LeesAlles(ct), ct);

    /// <summary>
    /// True als het bestand met de handtekening van een Jet-database begint.
    /// </summary>
    public static bool IsJetDatabase(string pad)
    {
        if (!File.Exists(pad))
        {
            return false;
        }

        // I/O and permission errors are treated as "not a Jet file", so Herkent can be called on
        // any path without throwing; FileShare.ReadWrite lets the check run while another program
        // has the file open for writing.
        try
        {
            using FileStream bestand = new(pad, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            // The buffer holds the four leading bytes plus the signature, because the signature
            // starts at offset 4; the first four bytes are read but not compared.
            byte[] kop = new byte[4 + JetHandtekening.Length];
            // With throwOnEndOfStream false, a file shorter than the buffer returns fewer bytes
            // instead of throwing, so it counts as not a Jet database.
            return bestand.ReadAtLeast(kop, kop.Length, throwOnEndOfStream: false) == kop.Length
                   && kop.AsSpan(4).SequenceEqual(JetHandtekening);
        }
        catch (IOException)
        {
            return false;
        }
        catch (UnauthorizedAccessException)
        {
            return false;
        }
    }

    /// <summary>
    /// Runs on a worker thread; the token given to Task.Run only stops a task that has not started
    /// yet, so LeesTabel also checks it for every row.
    /// </summary>
    private AstroscoopInhoud LeesAlles(CancellationToken ct)
    {
        // The header is checked again here because LeesAllesAsync can be called on any path, not
        // only one that Herkent accepted.
        if (!IsJetDatabase(Pad))
        {
            throw new AstroscoopLeesFoutException("dit is geen Astroscoop-database (geen Jet-bestand zoals Data.mdb).");
        }

        // One list collects the skipped-row messages of all three tables and travels into the
        // result, so the caller sees them.
        List<Melding> meldingen = [];
        using OdbcConnection verbinding = Open();

        // Each lambda reads columns by position, in the order of the record's parameters; a NULL
        // in the third group column becomes 0.
        List<AstroscoopGroep> groepen = LeesTabel(verbinding, AstroscoopTabellen.Groepen, meldingen, ct, r => new AstroscoopGroep(
            Getal<int>(r, 0), Tekst(r, 1), Getal<int>(r, 2) ?? 0));

        // Only column 0 is required; when it is empty, Verplicht throws FormatException, which
        // LeesTabel turns into a skipped-row message.
        List<AstroscoopPersoon> personen = LeesTabel(verbinding, AstroscoopTabellen.Personen, meldingen, ct, r => new AstroscoopPersoon(
            Verplicht<int>(r, 0), Tekst(r, 1), Tekst(r, 2), Tekst(r, 3), Getal<int>(r, 4),
            Tekst(r, 5), Tekst(r, 6), Tekst(r, 7), Tekst(r, 8),
            Getal<int>(r, 9), Getal<int>(r, 10), Getal<double>(r, 11), Getal<short>(r, 12),
            Vlag(r, 13), Vlag(r, 14), Getal<double>(r, 15),
            Tekst(r, 16), Tekst(r, 17), Tekst(r, 18), Tekst(r, 19), Tekst(r, 20), Tekst(r, 21)));

        // Columns 0 to 2 are required. Text columns 3, 9 and 10 become empty strings when NULL,
        // because the Linux driver returns empty text as NULL.
        List<AstroscoopHoroscoop> horoscopen = LeesTabel(verbinding, AstroscoopTabellen.Horoscopen, meldingen, ct, r => new AstroscoopHoroscoop(
            Verplicht<short>(r, 0), Verplicht<int>(r, 1), Verplicht<short>(r, 2), Tekst(r, 3) ?? string.Empty,
            Getal<short>(r, 4), Getal<double>(r, 5), Getal<short>(r, 6),
            Getal<short>(r, 7), Getal<short>(r, 8),
            Tekst(r, 9) ?? string.Empty, Tekst(r, 10) ?? string.Empty, Getal<int>(r, 11), Getal<int>(r, 12),
            Vlag(r, 13),
            Getal<short>(r, 14)));

        return new AstroscoopInhoud(groepen, personen, horoscopen, meldingen);
    }

    private OdbcConnection Open()
    {
        OdbcConnectionStringBuilder bouwer = new()
        {
            Driver = OperatingSystem.IsWindows() ? "Microsoft Access Driver (*.mdb, *.accdb)" : "MDBTools",
        };
        // DBQ is the ODBC keyword for the database file; it goes through the indexer because the
        // builder offers only Driver and Dsn as typed properties.
        bouwer["DBQ"] = Pad;

        OdbcConnection verbinding = new(bouwer.ConnectionString);
        try
        {
            verbinding.Open();
            return verbinding;
        }
        catch (OdbcException fout)
        {
            // The caller never receives a connection that failed to open, so it is disposed here.
            // The wrapped exception is one of the two types that AstroscoopBron.LeesAsync turns
            // into a BronLeesFoutException.
            verbinding.Dispose();
            throw new AstroscoopLeesFoutException("de Jet-database kon niet geopend worden. " + fout.Message, fout);
        }
    }

    /// <summary>
    /// Leest alle rijen van een tabel. Een rij die niet te lezen is wordt gemeld en overgeslagen.
    /// </summary>
    private static List<T> LeesTabel<T>(
        OdbcConnection verbinding,
        string tabel,
        List<Melding> meldingen,
        CancellationToken ct,
        Func<IDataRecord, T> maak)
    {
        using OdbcCommand opdracht = verbinding.CreateCommand();
        // SELECT * keeps the table's own column order, which the mapping lambdas rely on; in every
        // call shown, the table name comes from AstroscoopTabellen.
        opdracht.CommandText = "SELECT * FROM " + tabel;

        OdbcDataReader lezer;
        try
        {
            lezer = opdracht.ExecuteReader();
        }
        catch (OdbcException fout)
        {
            // Every OdbcException raised while executing the query is reported as a missing table,
            // whatever its cause.
            throw new AstroscoopLeesFoutException($"de tabel ‘{tabel}’ ontbreekt.", fout);
        }

        // The reader is put under using only after ExecuteReader succeeds, so it is disposed on
        // every path once it exists.
        using (lezer)
        {
            List<T> rijen = [];
            int nummer = 0;
            while (lezer.Read())
            {
                // Cancellation throws out of LeesAlles, and all rows read so far are dropped.
                ct.ThrowIfCancellationRequested();
                // Every row read is counted, skipped ones included, so the number in a message is
                // the row's position in the table: if the third row fails, the message says "rij
                // 3".
                nummer++;
                try
                {
                    // Only conversion, range, column-index and ODBC errors are caught; any other
                    // exception ends the whole read. IndexOutOfRangeException occurs when a table
                    // has fewer columns than the lambda reads.
                    rijen.Add(maak(lezer));
                }
                catch (Exception fout) when (fout is InvalidCastException or FormatException or OverflowException
                                                 or IndexOutOfRangeException or OdbcException)
                {
                    meldingen.Add(new Melding(
                        MeldingSoort.AstroscoopRijOvergeslagen,
                        tabel,
                        $"rij {nummer.ToString(CultureInfo.InvariantCulture)}: {fout.Message}"));
                }
            }

            return rijen;
        }
    }

    /// <summary>
    /// Convert.ChangeType turns whatever type the driver returns into T. A value out of T's range
    /// throws OverflowException and non-numeric text throws FormatException; LeesTabel catches
    /// both.
    /// </summary>
    private static T? Getal<T>(IDataRecord rij, int kolom) where T : struct =>
        rij.IsDBNull(kolom) ? null : (T)Convert.ChangeType(rij.GetValue(kolom), typeof(T), CultureInfo.InvariantCulture);

    /// <summary>
    /// The column number in the message is 1-based: an empty column 0 gives "kolom 1 is leeg".
    /// </summary>
    private static T Verplicht<T>(IDataRecord rij, int kolom) where T : struct =>
        Getal<T>(rij, kolom) ?? throw new FormatException($"kolom {(kolom + 1).ToString(CultureInfo.InvariantCulture)} is leeg");

    private static string? Tekst(IDataRecord rij, int kolom) =>
        rij.IsDBNull(kolom) ? null : Convert.ToString(rij.GetValue(kolom), CultureInfo.InvariantCulture);

    /// <summary>
    /// NULL counts as false. Convert.ToBoolean treats a nonzero number as true and parses "True" or
    /// "False" text; any other text throws FormatException.
    /// </summary>
    private static bool Vlag(IDataRecord rij, int kolom) =>
        !rij.IsDBNull(kolom) && Convert.ToBoolean(rij.GetValue(kolom), CultureInfo.InvariantCulture);
}
