/*
 * Offers the exchange format as an IExportFormaat under the key and extension "cexf". The
 * constructor only stores the audience, an optional house-system choice and optional callbacks.
 * Each Schrijf call builds a new UitwisselSchrijver from those callbacks and hands it the content,
 * the target stream, the current UTC time, the generator text and the stored settings, then
 * returns its messages.
 */
using Alrevex.Import.Bron;
using Alrevex.Import.Doel;
using Alrevex.Import.Meldingen;
using Alrevex.Import.Uitwissel;
using System.Reflection;

namespace Alrevex.Import.Export;

/// <summary>
/// Het exportformaat voor het uitwisselformaat (<c>.cexf</c>).
/// </summary>
public sealed class CexfExportFormaat : IExportFormaat
{
    /// <summary>
    /// By default the export is aimed at another Alrevex installation, and the house-system choice
    /// and callbacks are null.
    /// </summary>
    public CexfExportFormaat(
        UitwisselDoelgroep doelgroep = UitwisselDoelgroep.AndereAlrevexInstallatie,
        HuizenSysteemKeuze? huizenSysteem = null,
        Func<string>? compositeHuizen = null,
        Func<KnoopInstelling>? knopen = null,
        Func<string>? zonneboogHuizen = null,
        Func<string>? gedirigeerdMc = null)
    {
        _doelgroep = doelgroep;
        _huizenSysteem = huizenSysteem;
        _compositeHuizen = compositeHuizen;
        _knopen = knopen;
        _zonneboogHuizen = zonneboogHuizen;
        _gedirigeerdMc = gedirigeerdMc;
    }

    public string Sleutel => "cexf";

    public string Naam => "Alrevex EXchange Format (.cexf)";

    public string Extensie => "cexf";

    public IReadOnlyList<Melding> Schrijf(
        IBronInhoud inhoud,
        Stream doel,
        CancellationToken ct = default)
    {
        ArgumentNullException.ThrowIfNull(inhoud);
        ArgumentNullException.ThrowIfNull(doel);

        var schrijver = new UitwisselSchrijver(
            compositeHuizen: _compositeHuizen,
            knopen: _knopen,
            zonneboogHuizen: _zonneboogHuizen,
            gedirigeerdMc: _gedirigeerdMc);

        // The timestamp is taken at write time, so two writes through the same instance carry
        // different export times.
        return schrijver.SchrijfNaarStroom(
            inhoud,
            doel,
            geexporteerdOp: DateTimeOffset.UtcNow,
            generator: Generator,
            doelgroep: _doelgroep,
            huizenSysteem: _huizenSysteem,
            ct);
    }

    private readonly UitwisselDoelgroep _doelgroep;
    private readonly HuizenSysteemKeuze? _huizenSysteem;
    private readonly Func<string>? _compositeHuizen;
    private readonly Func<KnoopInstelling>? _knopen;
    private readonly Func<string>? _zonneboogHuizen;
    private readonly Func<string>? _gedirigeerdMc;

    private static string Generator =>
        "Alrevex Exchange " + (typeof(CexfExportFormaat).Assembly.GetName().Version?.ToString(3) ?? "1.0.0");
}
