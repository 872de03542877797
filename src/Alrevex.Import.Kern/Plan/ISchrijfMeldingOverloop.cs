/*
 * Accepts messages one by one through Voeg and offers Wis to clear them.
 */
using Alrevex.Import.Meldingen;

namespace Alrevex.Import.Plan;

public interface ISchrijfMeldingOverloop
{
    void Voeg(Melding melding);

    void Wis();
}
