/*
 * Checks the user-facing texts and how the language is chosen. Every language in Taal.Talen must
 * give a non-empty message line and kind name for each MeldingSoort, and no two languages may give
 * the same one. The non-public static KiesVoorOs is called through reflection while LC_ALL is
 * briefly overridden, to check how locale strings map to language codes.
 */
using System.Reflection;
using Alrevex.Import.Meldingen;
using Alrevex.Import.Teksten;

namespace Alrevex.Import.Tests;

public class TekstenTests
{
    // Detail "0", "1" en meer kiezen in een aantal meldingen elk een eigen zin.
    [Theory]
    [InlineData("0")]
    [InlineData("1")]
    [InlineData("2")]
    public void ElkeTaalBeschrijftElkeMeldingSoortInEigenTekst(string detail)
    {
        var talen = Taal.Talen;
        // The order is fixed here, so adding, removing or reordering a language fails this
        // assertion.
        Assert.Equal(["nl", "en", "de", "fr"], talen.Select(t => t.TaalCode));

        foreach (var soort in Enum.GetValues<MeldingSoort>())
        {
            var melding = new Melding(soort, "Persgrp", detail, 7, "1234");
            var regels = talen.Select(t => t.MeldingRegel(melding)).ToList();
            var namen = talen.Select(t => t.MeldingSoortNaam(soort)).ToList();

            Assert.All(regels.Concat(namen), tekst => Assert.False(string.IsNullOrWhiteSpace(tekst), $"{soort}: lege tekst"));
            // With four languages this needs four distinct strings, so any two languages sharing a
            // sentence fails.
            Assert.True(regels.Distinct().Count() == talen.Count, $"{soort}: twee talen geven dezelfde meldingsregel");
            Assert.True(namen.Distinct().Count() == talen.Count, $"{soort}: twee talen geven dezelfde naam");
        }

        // FictieveVragensteller.IsVasteNotitie herkent de notitie in elke taal: ze moeten verschillen.
        Assert.Equal(talen.Count, talen.Select(t => t.FictieveVragenstellerNotitie).Distinct().Count());
    }

    /// <summary>
    /// A locale without its own texts, such as Spanish, is expected to fall back to "en".
    /// </summary>
    [Theory]
    [InlineData("fr_FR.UTF-8", "fr")]
    [InlineData("fr", "fr")]
    [InlineData("de_DE.UTF-8", "de")]
    [InlineData("es_ES.UTF-8", "en")]
    public void TaalKiestDeTaalVanHetBesturingssysteem(string lcAll, string verwacht)
    {
        // GetMethod returns null if the method is renamed or its binding changes, and the Invoke
        // below then throws instead of asserting.
        var kiesVoorOs = typeof(Taal).GetMethod("KiesVoorOs", BindingFlags.NonPublic | BindingFlags.Static)!;
        // LC_ALL is process-wide, so the previous value is saved and restored in finally to keep
        // other tests from seeing the override.
        var vorige = Environment.GetEnvironmentVariable("LC_ALL");
        Environment.SetEnvironmentVariable("LC_ALL", lcAll);
        try
        {
            var gekozen = (IImportTeksten)kiesVoorOs.Invoke(null, null)!;
            Assert.Equal(verwacht, gekozen.TaalCode);
            if (verwacht == "fr")
                Assert.IsType<TekstenFr>(gekozen);
        }
        finally
        {
            Environment.SetEnvironmentVariable("LC_ALL", vorige);
        }
    }
}
