using System;

namespace Alrevex.Import.Plan;

/// <summary>
/// De schijfruimte-vuistregel: de doeldatabase groeit behalve door de
/// gegevens zelf ook door de <em>indexen</em> (op Personen, Horoscopen en
/// Logboeknotities) — vuistregel: <see cref="Factor"/> maal de bronbestands-
/// grootte, prudent.
/// </summary>
public static class Schijfruimte
{
    /// <summary>Vuistregelfactor: de indexen kunnen (met een eventuele kopie
    /// tijdens de eerste import) bijna even groot worden als de gegevens zelf.</summary>
    public const int Factor = 2;

    /// <summary>
    /// Toetst de vereiste vrije ruimte aan wat er <em>daadwerkelijk</em> is, per
    /// volume. Het werkbestand en de doeldatabase leven vaak op
    /// VERSCHILLENDE volumes: beide worden onderzocht via de
    /// <see cref="IVrijeRuimte"/>-bron; een onleesbaar volume geldt niet als
    /// tekort (geen fout door ontbrekende informatie).
    /// </summary>
    /// <returns>
    /// <c>null</c> als de ruimte volstaat óf als het onderzoek onmogelijk is;
    /// anders het EERSTE tekort (eerst het werkbestand, dan de doeldatabase).
    /// </returns>
    public static SchijfruimteTekort? Controleer(
        long bestandsgrootte, string werkPad, string doelPad, IVrijeRuimte ruimte)
    {
        ArgumentNullException.ThrowIfNull(ruimte);
        // A size of zero or less skips the check altogether.
        if (bestandsgrootte <= 0)
            return null;

        // checked makes an overflow throw OverflowException instead of wrapping to a negative
        // requirement. Example: a 3 GB file requires 6 GB free.
        var vereist = checked(bestandsgrootte * Factor);
        // Each volume is compared with the full requirement on its own. When both paths share a
        // volume, the two needs are not added up.
        foreach (var (rol, pad) in new[]
        {
            (SchijfRol.Werkbestand, werkPad),
            (SchijfRol.Doeldatabase, doelPad),
        })
        {
            // Onbekend (null) geldt NIET als tekort: geen onderzoek,
            // geen blokkade. Alleen een BEKEND te klein volume houdt de import tegen.
            if (ruimte.VrijeBytes(pad) is { } beschikbaar && beschikbaar < vereist)
                return new SchijfruimteTekort(rol, pad, vereist, beschikbaar);
        }
        return null;
    }
}
