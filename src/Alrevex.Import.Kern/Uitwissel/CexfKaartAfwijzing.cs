using Alrevex.Import.Meldingen;

namespace Alrevex.Import.Uitwissel;

/// <summary>Waarom een kaart uit een .cexf-bestand is afgewezen: de melding en haar toelichting.</summary>
public sealed record CexfKaartAfwijzing(MeldingSoort Soort, string Detail);
