using Alrevex.Import.Plan;

namespace Alrevex.Import.Bron;

/// <summary>
/// Meldt de voortgang van het lezen, hoogstens ongeveer tweehonderd keer
/// over het hele totaal.
/// </summary>
internal sealed class LeesVoortgangMelder
{
    private readonly IProgress<ImportVoortgang>? _voortgang;
    private readonly VoortgangEenheid _eenheid;
    private readonly long _totaal;
    private readonly long _stap;
    private long _laatst;

    public LeesVoortgangMelder(IProgress<ImportVoortgang>? voortgang,
                                VoortgangEenheid eenheid, long totaal)
    {
        _voortgang = voortgang;
        _eenheid   = eenheid;
        _totaal    = totaal;
        // A step is a two-hundredth of the total, at least 1: a total of 1000 gives a step of 5,
        // and any total under 400 gives a step of 1.
        _stap      = Math.Max(1, _totaal / 200);
        // -1 marks that nothing has been reported yet, so the first call always reports.
        _laatst    = -1;
    }

    /// <summary>
    /// Meldt de voortgang, tenzij die sinds de vorige melding minder dan
    /// één stap is gegroeid en <paramref name="altijd"/> niet gezet is.
    /// </summary>
    public void Meld(long gedaan, bool altijd = false)
    {
        if (_voortgang is null)
            return;

        gedaan = Math.Max(0, gedaan);

        // Without altijd, a value lower than the last report never gets through, because the
        // difference is negative.
        if (!altijd && _laatst >= 0 && gedaan - _laatst < _stap)
            return;

        _laatst = gedaan;
        _voortgang.Report(new ImportVoortgang(
            ImportFase.Lezen, _eenheid, gedaan, _totaal));
    }

    /// <summary>
    /// Meldt dat het lezen klaar is.
    /// </summary>
    public void Klaar() => Meld(_totaal, altijd: true);
}
