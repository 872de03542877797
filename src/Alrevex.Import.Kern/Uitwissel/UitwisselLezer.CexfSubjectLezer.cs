using System.Text.Json;

namespace Alrevex.Import.Uitwissel;

public sealed partial class UitwisselLezer
{
    /// <summary>
    /// Ontleedt een pagina ruwe subject-records: saneren, grote ids vervangen, voorbewerken en lezen
    /// (<see cref="LeesRecords"/>); onleesbare records gaan als melding naar de verwerking.
    /// </summary>
    private sealed class CexfSubjectLezer(Verwerking verwerking, CexfGroteGetallenPlan? plan, bool bekendeVersie)
    {
        /// <summary>
        /// begin is the index of this page's first record in the whole subjects array. Unlike
        /// folders, subjects pass their position and message list on to VoorbewerkSubject.
        /// </summary>
        public IReadOnlyList<CexfSubject> OntleedPagina(List<byte[]> pagina, int begin)
        {
            using JsonDocument document = JsonDocument.Parse(PaginaTekst("subjects", pagina));
            return LeesRecords(
                document.RootElement,
                "subjects",
                CexfJsonContext.Default.CexfSubject,
                verwerking.Buffer(MeldingStroom.E1),
                verwerking.Buffer(MeldingStroom.E2),
                ["id", "charts"],
                _ => null,
                (element, knoop, plek, meldingen, sanering) =>
                    VoorbewerkSubject(element, knoop, plek, meldingen, bekendeVersie, sanering),
                CexfInformatieveLeden.SaneerSubject,
                beginIndex: begin,
                vervang: plan is null ? null : plan.VervangSubject);
        }
    }
}
