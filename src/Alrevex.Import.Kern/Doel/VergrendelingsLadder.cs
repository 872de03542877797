namespace Alrevex.Import.Doel;

/// <summary>
/// Oplopende lockout na mislukte pincode- of masterwachtwoordpogingen.
/// </summary>
/// <remarks>
/// De tijd komt als parameter binnen in plaats van uit <c>DateTime.UtcNow</c>, zodat de aanroeper
/// de klok bepaalt. In productie geeft de aanroeper <see cref="TimeProvider.System"/> door.
/// </remarks>
public static class VergrendelingsLadder
{
    /// <param name="aantalMislukt">Het aantal opeenvolgende mislukte pogingen nadat dit net gebeurd is.</param>
    /// <returns><see langword="null"/> bij minder dan drie mislukte pogingen, anders het vergrendel-einde in UTC.</returns>
    public static DateTime? BerekenVergrendeldTot(int aantalMislukt, TimeProvider tijd)
    {
        // The null check comes first, so a missing provider throws even when the count would not
        // lock.
        ArgumentNullException.ThrowIfNull(tijd);
        var nu = tijd.GetUtcNow().UtcDateTime;
        // Zero, negative and counts up to two never lock. Example: a sixth failure at 12:00:00 UTC
        // locks until 12:05:00, a tenth until 13:00:00.
        if (aantalMislukt < 3)
        {
            return null;
        }
        // Drie tot vijf: dertig seconden. Zes tot negen: vijf minuten. Tien en meer: een uur.
        return aantalMislukt < 6
            ? nu.AddSeconds(30)
            : aantalMislukt < 10
                ? nu.AddMinutes(5)
                : nu.AddHours(1);
    }
}
