namespace Alrevex.Import.Plan;

/// <summary>
/// Een ouderkaart die bij een geplande persoon hoort.
/// <list type="bullet">
///   <item><paramref name="Volgorde"/> de volgorde waarin de persoon gepland is.</item>
///   <item><paramref name="BronId"/> het id van de persoon in de bron.</item>
/// </list>
/// </summary>
internal sealed record OuderKaart(long Volgorde, int BronId, string PersoonNaam, OuderKaartInvoer Kaart);
