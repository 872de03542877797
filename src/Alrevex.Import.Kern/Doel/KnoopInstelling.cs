namespace Alrevex.Import.Doel;

/// <summary>
/// Knoop-instellingen als CEXF-tokens.
/// </summary>
/// <param name="LunarNode"><c>"mean"</c> of <c>"true"</c>.</param>
/// <param name="BlackMoon"><c>"mean-apogee"</c> of <c>"osculating-apogee"</c>.</param>
public sealed record KnoopInstelling(string LunarNode, string BlackMoon);
