using System.Text.Json;

namespace Alrevex.Import.Uitwissel;

public sealed partial class UitwisselLezer
{
    /// <summary>
    /// Ontleedt een pagina ruwe map-records: saneren, grote ids vervangen, voorbewerken en lezen
    /// (<see cref="LeesRecords"/>); onleesbare records gaan als melding naar de verwerking.
    /// </summary>
    private sealed class CexfFolderLezer(Verwerking verwerking, CexfGroteGetallenPlan? plan, bool bekendeVersie)
    {
        /// <summary>
        /// begin is the index of this page's first record in the whole folders array, so records
        /// keep their file position across pages. Without a plan, no large ids are replaced.
        /// </summary>
        public IEnumerable<CexfFolder> OntleedPagina(List<byte[]> pagina, int begin)
        {
            using JsonDocument document = JsonDocument.Parse(PaginaTekst("folders", pagina));
            return LeesRecords(
                document.RootElement,
                "folders",
                CexfJsonContext.Default.CexfFolder,
                verwerking.Buffer(MeldingStroom.E1),
                verwerking.Buffer(MeldingStroom.E2),
                ["id"],
                _ => null,
                (element, knoop, _, _, sanering) => VoorbewerkMap(element, knoop, bekendeVersie, sanering),
                CexfInformatieveLeden.SaneerMap,
                beginIndex: begin,
                vervang: plan is null ? null : plan.VervangMap);
        }
    }
}
