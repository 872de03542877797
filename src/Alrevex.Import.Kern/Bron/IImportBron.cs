using Alrevex.Import.Plan;

namespace Alrevex.Import.Bron;

/// <summary>
/// Een bron waaruit geïmporteerd kan worden.
/// </summary>
public interface IImportBron
{
    /// <summary>
    /// De sleutel van de bron.
    /// </summary>
    string Sleutel { get; }

    /// <summary>
    /// De naam van de bron.
    /// </summary>
    string Naam { get; }

    /// <summary>
    /// De bestandsextensies die deze bron leest.
    /// </summary>
    IReadOnlyList<string> Extensies { get; }

    /// <summary>
    /// Of deze bron het bestand herkent.
    /// </summary>
    /// <param name="pad">Het pad van het bestand.</param>
    bool Herkent(string pad);

    /// <summary>
    /// Leest het hele bestand in het geheugen in.
    /// </summary>
    /// <param name="pad">Het pad van het bestand.</param>
    /// <param name="ct">Annuleringstoken.</param>
    /// <exception cref="BronLeesFoutException"/>
    Task<BronInhoud> LeesAsync(string pad,
        CancellationToken ct = default);

    /// <summary>
    /// Leest het bestand als <see cref="IBronInhoud"/>; standaard via
    /// <see cref="LeesAsync"/> in het geheugen.
    /// </summary>
    public async Task<IBronInhoud> LeesPaginasAsync(string pad,
        IProgress<ImportVoortgang>? voortgang,
        CancellationToken ct = default) =>
        new GeheugenBronInhoud(await LeesAsync(pad, ct).ConfigureAwait(false));

    /// <summary>
    /// De bestanden die vermoedelijk bij deze bron horen; standaard geen.
    /// </summary>
    public IEnumerable<string> VermoedelijkeBestanden() => [];
}

/// <summary>
/// Fout bij het lezen van een bron.
/// </summary>
public sealed class BronLeesFoutException : Exception
{
    /// <summary>
    /// Leaves Soort at its default value, both MiB values at 0 and Reden null.
    /// </summary>
    public BronLeesFoutException(string bericht) : base(bericht)
    {
    }

    /// <summary>
    /// The cause may be null; it is passed on as the inner exception.
    /// </summary>
    public BronLeesFoutException(string bericht, Exception? oorzaak) : base(bericht, oorzaak)
    {
    }

    /// <summary>
    /// Een fout van een bepaalde soort, met de lengte en de grens in MiB.
    /// </summary>
    /// <param name="bericht">De foutmelding.</param>
    /// <param name="oorzaak">De onderliggende fout.</param>
    public BronLeesFoutException(
        BronLeesFoutSoort soort, string bericht,
        long lengteMiB = 0, long grensMiB = 0,
        string? reden = null,
        Exception? oorzaak = null) : base(bericht, oorzaak)
    {
        // Stored as given; nothing checks that either MiB value is non-negative or that the length
        // exceeds the limit.
        Soort      = soort;
        LengteMiB  = lengteMiB;
        GrensMiB   = grensMiB;
        Reden      = reden;
    }

    /// <summary>
    /// Stays at the enum's default value when one of the two message-only constructors is used.
    /// </summary>
    public BronLeesFoutSoort Soort { get; }
    /// <summary>
    /// Both MiB values default to 0, so an explicitly passed 0 cannot be told apart from an omitted
    /// one.
    /// </summary>
    public long LengteMiB { get; }
    public long GrensMiB { get; }
    /// <summary>
    /// Null unless a reason is passed to the full constructor.
    /// </summary>
    public string? Reden { get; }
}

/// <summary>
/// De bekende bronnen.
/// </summary>
public sealed class BronRegister(IEnumerable<IImportBron> bronnen)
{
    /// <summary>
    /// Alle bronnen.
    /// </summary>
    public IReadOnlyList<IImportBron> Bronnen { get; } = [.. bronnen];

    /// <summary>
    /// De eerste bron die het bestand herkent, of <c>null</c>.
    /// </summary>
    public IImportBron? VoorBestand(string pad) =>
        Bronnen.FirstOrDefault(b => b.Herkent(pad));

    /// <summary>
    /// De bron met deze sleutel (hoofdletterongevoelig), of <c>null</c>.
    /// </summary>
    public IImportBron? MetSleutel(string sleutel) =>
        Bronnen.FirstOrDefault(b =>
            string.Equals(b.Sleutel, sleutel, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// Alle extensies van alle bronnen, zonder dubbele.
    /// </summary>
    public IReadOnlyList<string> AlleExtensies =>
        [.. Bronnen.SelectMany(b => b.Extensies).Distinct(
            StringComparer.OrdinalIgnoreCase)];
}
