namespace Alrevex.Import.Bron;

/// <summary>
/// Groottegrenzen voor het lezen van bronbestanden.
/// </summary>
public static class BronGrenzen
{
    /// <summary>
    /// 32 MiB (2^25 bytes), used by GrootsteRecord when the process is not 64-bit.
    /// </summary>
    public const long GrootsteRecord32Bit = 33_554_432;
    /// <summary>
    /// 64 MiB (2^26 bytes), used by GrootsteRecord in a 64-bit process.
    /// </summary>
    public const long GrootsteRecord64Bit = 67_108_864;

    /// <summary>
    /// De grootste pagina: 8 MiB.
    /// </summary>
    public const long GrootstePagina = 8_388_608;

    /// <summary>
    /// Het grootste record: 32 MiB in een 32-bit proces, anders 64 MiB.
    /// </summary>
    public static long GrootsteRecord => Environment.Is64BitProcess ? GrootsteRecord64Bit : GrootsteRecord32Bit;

    /// <summary>
    /// De langste tekstregel: 16 MiB.
    /// </summary>
    public const long GrootsteTekstregel = 16_777_216;

    /// <summary>Eén mebibyte in bytes.</summary>
    public const long Mib = 1_048_576;

    /// <summary>
    /// <paramref name="bytes"/> naar boven afgerond in hele mebibytes.
    /// </summary>
    public static long NaarMibOmhoog(long bytes) => (bytes + Mib - 1) / Mib;
}
