using Alrevex.Import.Bron;

namespace Alrevex.Import.Plan;

/// <summary>De gegevens van een ouderkaart zoals die bij het plannen van een persoon worden opgegeven.</summary>
internal sealed record OuderKaartInvoer(int Index, int Volgnummer, string Label, BronKaartVerwijzing Ouder1,
    BronKaartVerwijzing Ouder2, bool ZelfBerekend);
