namespace Alrevex.Import.Bron;

/// <summary>
/// Verwijst naar één specifieke kaart binnen een persoon (identificeerbaar door PersoonID + Volgnummer).
/// </summary>
public sealed record BronKaartVerwijzing(int PersoonId, int Volgnummer)
{
    /// <summary>
    /// Volgnummer van de radix (basis-geboortekaart).
    /// </summary>
    public const int RadixVolgnummer = 0;
}
