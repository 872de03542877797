using System.Data.Odbc;
using Alrevex.Import.Bron;
using Alrevex.Import.Meldingen;

namespace Alrevex.Import.Astroscoop;

/// <summary>
/// De database van Astroscoop, Data.mdb. We herkennen hem aan de inhoud: een Jet-database. De mappen, personen en
/// horoscopen worden in het geheugen gelezen; per persoon met coördinaten en een geboortemoment zoeken we de
/// tijdzone op.
/// </summary>
public sealed class AstroscoopBron : IImportBron
{
    private const string Bestandsnaam = "Data.mdb";

    private readonly TijdzoneBepaler _tijdzones = new();

    public string Sleutel => "astroscoop";
    public string Naam => "Astroscoop";
    public IReadOnlyList<string> Extensies { get; } = ["mdb"];

    public bool Herkent(string pad) => AstroscoopTabelLezer.IsJetDatabase(pad);

    /// <summary>
    /// Leest de drie tabellen, decodeert ze en vult de tijdzones in.
    /// </summary>
    /// <exception cref="BronLeesFoutException">Het bestand is geen Jet-database of mist een tabel.</exception>
    public async Task<BronInhoud> LeesAsync(string pad, CancellationToken ct = default)
    {
        AstroscoopInhoud ruw;
        try
        {
            ruw = await new AstroscoopTabelLezer(pad).LeesAllesAsync(ct).ConfigureAwait(false);
        }
        catch (Exception fout) when (fout is AstroscoopLeesFoutException or OdbcException)
        {
            // Only reader and ODBC failures become a BronLeesFoutException; cancellation and any
            // other exception pass through unchanged.
            throw new BronLeesFoutException(BronLeesFoutSoort.NietLeesbaar,
                "Kon de Astroscoop-database niet lezen: " + fout.Message, reden: fout.Message, oorzaak: fout);
        }

        // Decoding comes first, so the time zone lookup works on degrees and local times rather
        // than on the raw DDMMSS and Julian-day columns.
        return BepaalTijdzones(AstroscoopDecoder.Decodeer(ruw));
    }

    /// <summary>
    /// Data.mdb in elke map onder %APPDATA% waarvan de naam met ‘Astroscoop’ begint, zoals
    /// ‘Astroscoop voor Windows 7’.
    /// </summary>
    public IEnumerable<string> VermoedelijkeBestanden()
    {
        string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        if (string.IsNullOrEmpty(appData) || !Directory.Exists(appData))
        {
            return [];
        }

        try
        {
            // ToList runs the enumeration inside the try, so IO and access errors during the
            // listing are caught here. The paths are returned without checking that a Data.mdb
            // exists in each folder.
            return Directory.EnumerateDirectories(appData, "Astroscoop*")
                .Select(map => Path.Combine(map, Bestandsnaam))
                .ToList();
        }
        catch (IOException)
        {
            return [];
        }
        catch (UnauthorizedAccessException)
        {
            return [];
        }
    }

    /// <summary>
    /// Zet per persoon met coördinaten en een geboortemoment de tijdzone in de radixdetails. Wijkt de afwijking
    /// van die zone af van wat Astroscoop bewaarde, dan volgt een melding; het moment uit de bron blijft staan.
    /// </summary>
    private BronInhoud BepaalTijdzones(BronInhoud inhoud)
    {
        List<Melding> meldingen = [.. inhoud.Meldingen];
        List<BronPersoon> personen = [];
        foreach (BronPersoon persoon in inhoud.Personen)
        {
            // All four values must be present, the offset included, even though the offset is not
            // passed on; persons lacking any of them are kept unchanged.
            if (persoon is not { Breedtegraad: double breedte, Lengtegraad: double lengte, LokaleGeboorteTijd: DateTime lokaal, Afwijking: TimeSpan })
            {
                personen.Add(persoon);
                continue;
            }

            // Warnings from the zone lookup go into the same list as the decoder's warnings.
            string zone = _tijdzones.BepaalZone(persoon, breedte, lengte, lokaal, meldingen.Add);
            // Existing radix details, such as the sidereal setting from the decoder, are kept;
            // only TijdzoneId is replaced.
            personen.Add(persoon with { RadixDetails = (persoon.RadixDetails ?? new KaartDetails()) with { TijdzoneId = zone } });
        }

        return inhoud with { Personen = personen, Meldingen = meldingen };
    }
}
