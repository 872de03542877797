namespace Alrevex.Import.Selectie;

using System;
using System.Collections.Generic;

using Alrevex.Import.Bron;
using Alrevex.Import.Doel;
using Alrevex.Import.Meldingen;

/// <summary>
/// De uitkomst van het filteren van een hele databron op toegang, zonder een bestemming te raken.
/// </summary>
/// <param name="Inhoud">De gefilterde inhoud.</param>
/// <param name="Meldingen">De meldingen over wat op toegang afviel.</param>
public sealed record ExportToegangsFilterResultaat(
    BronInhoud Inhoud,
    IReadOnlyList<Melding> Meldingen
);

/// <summary>
/// De uitkomst van een <see cref="BronSelectieOpdracht"/> na het filteren op toegang, zonder export.
/// </summary>
/// <param name="Inhoud">De gekozen inhoud.</param>
/// <param name="Meegetrokken">Wie erbij komt als ouder van een gekozen horoscoop, met die horoscoop.</param>
/// <param name="ToegangsMeldingen">Wie afvielen op toegang, en waarom.</param>
public sealed record ExportSelectieMetToegangResultaat(
    BronInhoud Inhoud,
    IReadOnlyList<MeegetrokkenPersoon> Meegetrokken,
    IReadOnlyList<Melding> ToegangsMeldingen
);

/// <summary>
/// Filtert een databron op toegangsbevoegdheden.
/// </summary>
public static class ExportToegangsFilter {
    /// <summary>
    /// Filtert de inhoud op de mappen die toegankelijk zijn.
    /// </summary>
    /// <param name="inhoud">De hele inhoud.</param>
    /// <param name="toegankelijkheid">Wat de gebruiker mag zien.</param>
    public static ExportToegangsFilterResultaat Filter(BronInhoud inhoud, MapToegankelijkheid toegankelijkheid) {
        ArgumentNullException.ThrowIfNull(inhoud);
        ArgumentNullException.ThrowIfNull(toegankelijkheid);

        var bron = inhoud.Paginas();
        using var index = SelectieIndex.Bouw(bron);
        // With no request the plan keeps everything that passes the access rules.
        using var plan = BronSelecteerder.Plan(bron, index, toegankelijkheid, opdracht: null);
        var inhoudResultaat = new GeselecteerdeBronInhoud(bron, index, plan, namenVervangen: false);
        // Messages are read from the plan while index and plan are still open; both are disposed
        // when the method returns.
        var meldingen = plan.AlleToegangsMeldingen(bron);
        return new ExportToegangsFilterResultaat(inhoudResultaat.NaarBronInhoud(), meldingen);
    }

    /// <summary>
    /// Filtert en selecteert in één keer, zonder export.
    /// </summary>
    /// <param name="inhoud">De hele inhoud.</param>
    /// <param name="toegankelijkheid">Wat de gebruiker mag zien.</param>
    /// <param name="opdracht">Wat de gebruiker wil hebben.</param>
    public static ExportSelectieMetToegangResultaat FilterEnSelecteer(
        BronInhoud inhoud,
        MapToegankelijkheid toegankelijkheid,
        BronSelectieOpdracht opdracht
    ) {
        ArgumentNullException.ThrowIfNull(inhoud);
        ArgumentNullException.ThrowIfNull(toegankelijkheid);
        ArgumentNullException.ThrowIfNull(opdracht);

        var bron = inhoud.Paginas();
        using var index = SelectieIndex.Bouw(bron);
        // The same plan serves both the content and the two lists below, so they describe one
        // consistent selection.
        using var plan = BronSelecteerder.Plan(bron, index, toegankelijkheid, opdracht);
        var inhoudResultaat = new GeselecteerdeBronInhoud(bron, index, plan, namenVervangen: false);
        var inhoudBron = inhoudResultaat.NaarBronInhoud();
        var meegetrokken = plan.AlleMeegetrokken(bron);
        var toegangsMeldingen = plan.AlleToegangsMeldingen(bron);
        return new ExportSelectieMetToegangResultaat(inhoudBron, meegetrokken, toegangsMeldingen);
    }

    /// <summary>
    /// Meldt alleen de wortels van verwijderde deelbomen; een verwijderde map waarvan de ouder
    /// ook verwijderd is, wordt niet apart gemeld.
    /// </summary>
    internal static void MeldWortelsVanVerwijderdeDeelbomen(
        IReadOnlyList<BronMap> mappen,
        HashSet<int> verwijderdeMapIds,
        List<Melding> meldingen
    ) {
        // Messages come out in the order of the folder list.
        foreach (var map in mappen) {
            if (!verwijderdeMapIds.Contains(map.Id)) {
                continue;
            }
            // If both folder A and its child B are removed, only A is reported. A removed folder
            // whose parent is kept, or that has no parent, is always reported.
            if (map.OuderId is { } ouder && verwijderdeMapIds.Contains(ouder)) {
                continue;
            }

            meldingen.Add(ToegangsMelding.MapNietOntgrendeld(ToegangsOnderwerp.VanVerwijderdeMap(map)));
        }
    }
}
