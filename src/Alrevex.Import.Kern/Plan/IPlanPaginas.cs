using System.Collections.Generic;
using System.Threading;

namespace Alrevex.Import.Plan;

/// <summary>Een nieuwe persoon in het plan: bron-id, naam, map en sleutelnummer.</summary>
internal sealed record NieuwePersoonPlan(int BronId, string Naam, int MapIndex, int SleutelNummer);

/// <summary>
/// Wat het plan aan de schrijver levert: de geplande mappen, het aantal personen, de pagina's
/// met nieuwe personen en de uurhoeken bij bestaande personen.
/// </summary>
public interface IPlanPaginas
{
    /// <summary>Alle geplande mappen: nieuw aan te maken, of samen te voegen met een bestaande map.</summary>
    IReadOnlyList<GeplandeMap> Mappen { get; }

    /// <summary>Het aantal personen in het hele plan.</summary>
    long AantalPersonen { get; }

    /// <summary>De nieuwe personen, pagina voor pagina.</summary>
    IEnumerable<IReadOnlyList<GeplandePersoon>> Paginas(CancellationToken ct = default);

    /// <summary>De uurhoeken die de invoer bij bestaande personen schrijft.</summary>
    IEnumerable<GeplandeUurhoekBijBestaande> UurhoekenBijBestaandePersonen();

    /// <summary>Waar meldingen bij het schrijven heen gaan; standaard nergens.</summary>
    public ISchrijfMeldingOverloop? SchrijfMeldingOverloop => null;
}
