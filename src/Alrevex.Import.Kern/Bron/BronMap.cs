namespace Alrevex.Import.Bron;

/// <summary>
/// Een map uit het bronbestand, met een optionele oudermap en de aanduiding of de map beveiligd is.
/// </summary>
public sealed record BronMap(int Id, string Naam, int? OuderId, bool Beveiligd = false);
