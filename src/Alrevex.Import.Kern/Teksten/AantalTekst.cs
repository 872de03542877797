using System.Globalization;

namespace Alrevex.Import.Teksten;

/// <summary>
/// Formatteert een aantal als aanvulling volgens de geselecteerde taal.
/// </summary>
/// <remarks>
/// <para>
/// Het aantal komt binnen als een invariant getal zonder
/// groeperingsscheidingsteken (<see cref="CultureInfo.InvariantCulture"/>:
/// <c>"69"</c>). Hier wordt dat getal
/// geformatteerd met een scheidingsteken voor de groeperingen
/// (<see cref="NumberFormatInfo.NumberGroupSeparator"/> op de geselecteerde cultuur,
/// bijvoorbeeld een punt in <c>nl</c> of <c>de</c>).
/// </para>
/// <para>
/// Een aanvulling die geen geheel getal is, komt ongewijzigd terug.
/// </para>
/// </remarks>
internal static class AantalTekst
{
    /// <summary>
    /// NumberStyles.None accepts digits only, so a sign, spaces, separators or a value above
    /// long.MaxValue makes parsing fail and returns the input unchanged.
    /// </summary>
    public static string Formatteer(string aanvulling, CultureInfo cultuur)
    {
        // Een bijvoegsel dat geen geheel getal is (bijvoorbeeld een mapnaam) ongemoeid.
        if (!long.TryParse(aanvulling, NumberStyles.None, CultureInfo.InvariantCulture, out var waarde))
            return aanvulling;

        // N0 adds grouping but no decimals: 1234567 becomes "1.234.567" under nl.
        return waarde.ToString("N0", cultuur); // groepering volgens de cultuur
    }
}
