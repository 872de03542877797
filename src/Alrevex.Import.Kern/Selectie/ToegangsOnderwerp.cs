/*
 * Builds the subject text used in access-code messages: a removed folder's root name, or a parent
 * chart's person name followed by "#" and the chart's sequence number. ToegangsMelding wraps that
 * text into one of two message kinds.
 */
using System.Globalization;
using Alrevex.Import.Bron;
using Alrevex.Import.Meldingen;

namespace Alrevex.Import.Selectie;

/// <summary>Wat een overgeslagen map of ouderkaart in een importmelding heet.</summary>
internal readonly struct ToegangsOnderwerp
{
    private ToegangsOnderwerp(string tekst) => Tekst = tekst;

    internal string Tekst { get; }

    internal static ToegangsOnderwerp VanVerwijderdeMap(BronMap wortel) =>
        new(wortel.Naam);

    internal static ToegangsOnderwerp VanKaart(
        IBronInhoud inhoud,
        SelectieIndex index,
        OuderKaart kaart)
    {
        // When the index has no place for the person id, the name becomes "?", giving for example
        // "? #3".
        var heeftNaam = index.ProbeerPlaats(kaart.PersoonId, out var plaats);
        var naam = heeftNaam
            ? inhoud.Personen(plaats, 1)[0].VolledigeNaam
            : "?";
        // The invariant culture keeps the sequence number free of culture-specific formatting.
        return new ToegangsOnderwerp(
            naam + " #" + kaart.Volgnummer.ToString(CultureInfo.InvariantCulture));
    }
}

/// <summary>De meldingen rond de toegangscodes.</summary>
internal static class ToegangsMelding
{
    internal static Melding MapNietOntgrendeld(ToegangsOnderwerp onderwerp) =>
        new(
            MeldingSoort.MapNietOntgrendeldOvergeslagen,
            onderwerp.Tekst,
            Detail: null,
            BronPersoonId: null);

    /// <summary>
    /// Unlike MapNietOntgrendeld, this message also carries the source person id.
    /// </summary>
    internal static Melding OuderInOntoegankelijkeMap(
        ToegangsOnderwerp onderwerp,
        int bronPersoonId) =>
        new(
            MeldingSoort.OuderInOntoegankelijkeMapOvergeslagen,
            onderwerp.Tekst,
            Detail: null,
            BronPersoonId: bronPersoonId);
}
