using System.Runtime.CompilerServices;
using Alrevex.Import.Bron;

namespace Alrevex.Import.Uitwissel;

/// <summary>
/// Leest een array van een .cexf-bestand één item per keer.
/// </summary>
internal static class CexfArrayLezer
{
    /// <summary>
    /// Roept <paramref name="actie"/> aan voor elk item van het array met dit sleutelpad, elk als een
    /// eigen JSON-tekst. Het item is geldig zolang de actie duurt.
    /// </summary>
    public static void LeesItems(Stream bron, string pad, CexfVoorbewerkteStroom voor, JsonStroomLezer.ElementActie actie)
    {
        Exception? vanActie = null;
        voor.BegivLus(document => { }, 0);
        string[] sleutels = JsonStroomPaden.Splits(pad);
        CexfBaseArrayGrootte.BewerkArray(bron, sleutels);
        JsonStroomLezer.Lees(bron, sleutels,
            raw =>
            {
                if (voor.Utf8Ongeldig)
                    throw Gewijzigd("de tekst is geen geldig UTF-8", null);
                try
                {
                    actie(raw);
                }
                catch (Exception ex)
                {
                    vanActie = ex;
                    throw;
                }
            },
            warning: null,
            controle: voor.Lus,
            controlePeriode: voor.LusPeriode);
    }

    private static BronLeesFoutException Gewijzigd(string reden, Exception? oorzaak) =>
        new(BronLeesFoutSoort.Gewijzigd, $"Het .cexf-bestand is veranderd terwijl het gelezen werd: {reden}", oorzaak: oorzaak);
}
