namespace Alrevex.Import.Plan;

/// <summary>Een schijfrol met te weinig ruimte: wat nodig is en wat vrij is.</summary>
/// <param name="Pad">Het pad waar de ruimte te kort is.</param>
public sealed record SchijfruimteTekort(SchijfRol Rol, string Pad, long NodigBytes, long VrijBytes);
