using System.Text.Json.Serialization;
using System.Collections.Generic;

namespace Alrevex.Import.Uitwissel;

/// <summary>
/// Een verwijzing uit <c>parents</c> van een CEXF-kaart naar een andere kaart.
/// </summary>
public sealed record CexfChartReference(
    [property: JsonPropertyName("subject")] int Subject,
    [property: JsonPropertyName("sequence")] int Sequence,
    [property: JsonPropertyName("role")] string Role)
{
    /// <summary>De namen van de leden die bij het inlezen niet werden herkend.</summary>
    [JsonIgnore]
    public IReadOnlyList<string>? OnbekendeLeden { get; init; }
}

/// <summary>
/// De gesloten rollen van een verwijzing uit <c>parents</c>.
/// </summary>
public static class CexfChartReferenceRoles
{
    /// <summary>
    /// This string doubles as the JSON text of the role, so changing it changes which inputs match.
    /// </summary>
    public const string Parent = "parent";

    public const string Source = "source";

    /// <summary>
    /// Both roles in a fixed order. A role string outside this list is neither of the two known
    /// roles.
    /// </summary>
    public static readonly IReadOnlyList<string> Alle = [Parent, Source];
}
