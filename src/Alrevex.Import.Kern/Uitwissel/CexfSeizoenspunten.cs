/*
 * Lists the four season points as string constants, with Alle keeping the fixed order aries,
 * cancer, libra, capricorn.
 */
using System.Collections.Generic;

namespace Alrevex.Import.Uitwissel;

/// <summary>
/// De geslotene seizoenspunten, in vaste volgorde.
/// </summary>
public static class CexfSeizoenspunten
{
    public const string Aries = "aries";
    public const string Cancer = "cancer";
    public const string Libra = "libra";
    public const string Capricorn = "capricorn";

    public static readonly IReadOnlyList<string> Alle = [Aries, Cancer, Libra, Capricorn];
}
