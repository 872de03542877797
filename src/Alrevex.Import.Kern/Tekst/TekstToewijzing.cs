using System.Text;

namespace Alrevex.Import.Tekst;

/// <summary>De kolombetekenis: per bron-index (nul-gebaseerd) wat ermee gedaan wordt.</summary>
public sealed record TekstToewijzing(
    TekstIndeling Indeling,
    Encoding Tekenset,
    bool HeeftKopregel,
    IReadOnlyList<TekstKolomToewijzing> Kolommen,
    TekstDatumVolgorde? DatumVolgorde = null)
{
    /// <summary>De kolommen van de gevraagde soort.</summary>
    public IEnumerable<TekstKolomToewijzing> VanSoort(TekstVeldSoort soort) =>
        Kolommen.Where(k => k.Soort == soort);

    /// <summary>True als minimaal één kolom een map of submap is.</summary>
    public bool HeeftMapKolommen => Kolommen.Any(k => k.Soort is TekstVeldSoort.Map or TekstVeldSoort.Submap);
}
