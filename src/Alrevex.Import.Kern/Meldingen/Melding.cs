namespace Alrevex.Import.Meldingen;

/// <summary>Eén bevinding bij het importeren: de soort, met onderwerp en detail. De melders maken er geen
/// tekst van; de lezer kiest de taal.</summary>
public sealed record Melding(MeldingSoort Soort, string? Onderwerp = null, string? Detail = null, int? BronPersoonId = null, string? Aanvulling = null);

/// <summary>Meldingen van één soort: de eerste ervan en hoe vaak de soort voorkwam.</summary>
public sealed record MeldingGroep(MeldingSoort Soort, Melding Eerste, long Aantal);
