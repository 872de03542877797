using System.Text.Json;
using System.Text.Json.Serialization;

namespace Alrevex.Import.Uitwissel;

/// <summary>Het document op het hoogste niveau van een CEXF-uitwisselingsbestand.</summary>
/// <param name="Format">Het formaat van het bestand (<c>cexf</c>).</param>
/// <param name="Version">De versie van het bestandsformaat.</param>
/// <param name="GeneratedAt">Het optionele tijdstip waarop het bestand is geschreven.</param>
/// <param name="Generator">De optionele producent van het bestand.</param>
/// <param name="Folders">De optionele verzameling mappen in dit bestand.</param>
/// <param name="Subjects">De optionele onderwerpen in dit bestand.</param>
public sealed record CexfDocument(
    [property: JsonPropertyName("format")] string Format,
    [property: JsonPropertyName("version")] long Version,
    [property: JsonPropertyName("generatedAt")] DateTimeOffset? GeneratedAt = null,
    [property: JsonPropertyName("generator")] string? Generator = null,
    [property: JsonPropertyName("folders")] IReadOnlyList<CexfFolder>? Folders = null,
    [property: JsonPropertyName("subjects")] IReadOnlyList<CexfSubject>? Subjects = null);

/// <summary>Een map binnen het bestand waarin onderwerpen worden gegroepeerd.</summary>
/// <param name="Id">Het integer id van de map.</param>
/// <param name="Name">De naam van de map.</param>
/// <param name="ParentId">Het id van de bovenliggende map (leeg voor wortelmappen).</param>
/// <param name="Protected">Of de map beveiligd is (<c>protected</c>).</param>
public sealed record CexfFolder(
    [property: JsonPropertyName("id")] int Id,
    [property: JsonPropertyName("name")] string Name,
    [property: JsonPropertyName("parentId")] int? ParentId = null,
    [property: JsonPropertyName("protected")] bool? Protected = null)
{
    /// <summary>De onbekende leden, gerapporteerd door de lees-pijplijn voor diagnostiek.</summary>
    [JsonIgnore]
    public IReadOnlyList<string>? OnbekendeLeden { get; init; }

    /// <summary>De genegeerde leden, gerapporteerd door de lees-pijplijn voor diagnostiek.</summary>
    [JsonIgnore]
    public IReadOnlyList<string>? GenegeerdeLeden { get; init; }
}

/// <summary>Eén onderwerp in het CEXF-bestand.</summary>
/// <param name="Id">Het integer id van het onderwerp.</param>
/// <param name="DisplayName">De weergavenaam van het onderwerp.</param>
/// <param name="Charts">De charts van dit onderwerp, nul of meer.</param>
/// <param name="Kind">De soort van het onderwerp, optioneel.</param>
/// <param name="GivenName">De voornaam, optioneel.</param>
/// <param name="NamePrefix">Het tussenvoegsel, optioneel.</param>
/// <param name="FamilyName">De achternaam, optioneel.</param>
/// <param name="FolderId">Het id van de map (leeg voor een onderwerp zonder map).</param>
/// <param name="Notes">De vrije aantekeningen, optioneel.</param>
/// <param name="Sex">Het geslacht van de persoon, optioneel.</param>
/// <param name="Extensions">De optionele uitbreidingen van het onderwerp.</param>
public sealed record CexfSubject(
    [property: JsonPropertyName("id")] int Id,
    [property: JsonPropertyName("displayName")] string DisplayName,
    [property: JsonPropertyName("charts")] IReadOnlyList<CexfChart> Charts,
    [property: JsonPropertyName("kind")] string? Kind = null,
    [property: JsonPropertyName("givenName")] string? GivenName = null,
    [property: JsonPropertyName("namePrefix")] string? NamePrefix = null,
    [property: JsonPropertyName("familyName")] string? FamilyName = null,
    [property: JsonPropertyName("folderId")] int? FolderId = null,
    [property: JsonPropertyName("notes")] string? Notes = null,
    [property: JsonPropertyName("sex")] string? Sex = null,
    [property: JsonPropertyName("extensions")] IReadOnlyDictionary<string, JsonElement>? Extensions = null)
{
    /// <summary>De onbekende leden, gerapporteerd door de lees-pijplijn voor diagnostiek.</summary>
    [JsonIgnore]
    public IReadOnlyList<string>? OnbekendeLeden { get; init; }

    /// <summary>De genegeerde leden, gerapporteerd door de lees-pijplijn voor diagnostiek.</summary>
    [JsonIgnore]
    public IReadOnlyList<string>? GenegeerdeLeden { get; init; }
}

/// <summary>De bekende onderwerpsoort-tokens.</summary>
public static class CexfSubjectKind
{
    /// <summary>De bekende token voor een persoon.</summary>
    public const string Person = "person";
    /// <summary>De bekende token voor een evenement.</summary>
    public const string Event = "event";
    /// <summary>De bekende token voor een land.</summary>
    public const string Country = "country";
    /// <summary>De bekende token voor een organisatie.</summary>
    public const string Organization = "organization";
    /// <summary>De bekende token voor een horaire vraag.</summary>
    public const string Horary = "horary";

    /// <summary>De volledige bekende waardenreeks.</summary>
    public static readonly IReadOnlyList<string> Alle = [Person, Event, Country, Organization, Horary];

    /// <summary>Of de waarde een van de bekende soort-tokens is, hoofdlettergevoelig.</summary>
    /// <param name="kind">De soort uit het bestand.</param>
    public static bool IsBekend(string? kind) => kind is not null && Alle.Contains(kind);
}

/// <summary>De bekende `sex`-waarden.</summary>
public static class CexfGeslachten
{
    /// <summary>De bekende token voor een man.</summary>
    public const string Male = "male";
    /// <summary>De bekende token voor een vrouw.</summary>
    public const string Female = "female";

    /// <summary>De volledige bekende waardenreeks.</summary>
    public static readonly IReadOnlyList<string> Alle = [Male, Female];
}
