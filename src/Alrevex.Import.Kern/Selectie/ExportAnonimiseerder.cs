using System.Globalization;
using Alrevex.Import.Bron;
using Alrevex.Import.Doel;
using Alrevex.Import.Meldingen;

namespace Alrevex.Import.Selectie;

/// <summary>Maakt een anonieme kopie van de bron: dezelfde kaarten, zodat de ontwikkelaar een
/// probleem kan nabootsen zonder dat iemand een echte bron hoeft te sturen.</summary>
/// <remarks>
/// Deelt de selecteerder-invoer ( <see cref="BronSelecteerder.Plan" /> ) met een gewone
/// selectie: zonder opdracht komt elke map, boom, persoon, horoscoop en melding uit de
/// invoer; alleen de teksten en namen worden hier vervangen door plaatshouders. De kale
/// levensdata blijven staan zoals ze zijn.
///
/// Wat hier wegvalt:
/// <list type="bullet">
/// <item>Voornaam, tussenvoegsels en achternaam worden plaatshouders ("Persoon" en een
///   oplopend volgnummer); in het label van een horoscoop wordt de persoonsnaam
///   vervangen.</item>
/// <item>De <i>vraag</i> die een horoscoop oplost wordt gewist.</item>
/// <item>Notities van personen en horoscopen;</item>
/// <item>het radixopschrift van een persoon, dat de persoonsnaam kan dragen.</item>
/// </list>
/// </remarks>
public static class ExportAnonimiseerder
{
    /// <summary>De neutrale naam voor de persoon met het gegeven volgnummer: "Persoon 1",
    /// "Persoon 2", ...</summary>
    internal static string NeutraleNaam(int volgnummer) =>
        "Persoon " + volgnummer.ToString(CultureInfo.InvariantCulture);

    /// <summary>De neutrale titel voor de map met het gegeven volgnummer: "Map 1", "Map 2", ...
    /// Spiegelt <see cref="NeutraleNaam" /> voor personen.</summary>
    internal static string NeutraleMapNaam(int volgnummer) =>
        "Map " + volgnummer.ToString(CultureInfo.InvariantCulture);

    /// <summary>De inhoud zonder alles wat niemand behalve de houder hoeft te zien.</summary>
    /// <param name="inhoud">De volledige inhoud uit een bron die al is ingelezen.</param>
    /// <exception cref="ArgumentNullException"><paramref name="inhoud" /> is <c>null</c>.</exception>
    public static BronInhoud Anonimiseer(BronInhoud inhoud)
    {
        ArgumentNullException.ThrowIfNull(inhoud);
        var paginas = inhoud.Paginas();
        using var index = SelectieIndex.Bouw(paginas);
        // Without a request every folder, person, chart and message comes along; only names and
        // free texts change below.
        using var plan = BronSelecteerder.Plan(paginas, index, toegankelijkheid: null, opdracht: null);
        // Passing true here is the only difference from a plain selection in
        // BronSelecteerder.Selecteer.
        return new GeselecteerdeBronInhoud(paginas, index, plan, namenVervangen: true).NaarBronInhoud();
    }

    /// <summary>De persoon zonder zijn naam en notities; een plaatshouder met het volgnummer
    /// houdt de personen onderling te onderscheiden.</summary>
    internal static BronPersoon AnonimiseerPersoon(BronPersoon persoon, int volgnummer) =>
        persoon with
        {
            Voornaam = "Persoon",
            Tussenvoegsels = null,
            Achternaam = volgnummer.ToString(CultureInfo.InvariantCulture),
            Notities = null,
            RadixDetails = persoon.RadixDetails is { } d
                ? d with { Notities = null, RadixLabel = null }
                : null,
        };

    /// <summary>De horoscoop zonder de naam die de bron erin verwerkt en zonder notities.</summary>
    /// <param name="horoscoop">De te anonimiseren horoscoop.</param>
    /// <param name="volgnummerVanPersoon">Het neutrale volgnummer van de persoon die deze
    /// horoscoop draagt; voor een uurhoek wordt daaruit het standaardlabel opnieuw
    /// opgebouwd.</param>
    /// <param name="namen">De naamvervanger van deze selectie; als het label een
    /// persoonsnaam bevat, wordt die daarin vervangen.</param>
    internal static BronHoroscoop AnonimiseerHoroscoop(
        BronHoroscoop horoscoop,
        int volgnummerVanPersoon,
        NaamVervanger namen)
    {
        // De vraag die deze horoscoop oplost kan namen bevatten en valt daarom weg, net als
        // de notities.
        var details = horoscoop.Details is { } d ? d with { Notities = null, Vraag = null } : null;
        // An hour-angle label is rebuilt rather than searched for names. For example, person
        // number 3 gets "Uurhoek 3", whatever the old label said.
        if (horoscoop.Soort == BronHoroscoopSoort.Uurhoek)
        {
            // Het label van een uurhoek wordt opnieuw opgebouwd uit het volgnummer van de persoon.
            string label = "Uurhoek " + volgnummerVanPersoon.ToString(CultureInfo.InvariantCulture);
            return horoscoop with
            {
                Label = label,
                Details = details,
            };
        }
        // Het label kan de persoonsnaam bevatten; die wordt hier vervangen.
        string origineelLabel = horoscoop.Label;
        // An empty label is left as it is and never passed to the name replacer.
        string neutraalLabel = origineelLabel.Length > 0
            ? namen.Vervang(origineelLabel)
            : origineelLabel;
        return horoscoop with
        {
            Label = neutraalLabel,
            Details = details,
        };
    }
}
