/*
 * Implements IPlanOpslag on a single PlanSqlite wrapped in Beveiligd. Each single-result member
 * gets access through Betreed, calls the PlanSqlite method of the same name and releases the
 * access when its using ends. The members that return sequences (Meldingen, OuderKaarten,
 * BijBestaande) go through Doorloop instead. Instances come only from Maak, and Dispose passes
 * disposal on to the PlanSqlite.
 */
using Alrevex.Import.Meldingen;
using Alrevex.Import.Uitwissel;

namespace Alrevex.Import.Plan;

/// <summary>
/// Bestandsgebaseerde <see cref="IPlanOpslag"/> op SQLite. Elke aanroep loopt via een beveiligde toegang
/// tot de onderliggende opslag.
/// </summary>
internal sealed class SqlitePlanOpslag : IPlanOpslag, IDisposable
{
    /// <summary>
    /// The only route to the PlanSqlite; no member keeps its own reference to it.
    /// </summary>
    private readonly Beveiligd<PlanSqlite> _opslag;

    private SqlitePlanOpslag(PlanSqlite opslag)
    {
        _opslag = new Beveiligd<PlanSqlite>(opslag);
    }

    public static SqlitePlanOpslag Maak(string wortel) => new(PlanSqlite.Maak(wortel));

    /// <summary>
    /// Checks IsOpgeruimd after entering. On a disposed store it releases the access before
    /// throwing ObjectDisposedException, so the failed call holds nothing.
    /// </summary>
    private Beveiligd<PlanSqlite>.Toegang Betreed()
    {
        var toegang = _opslag.Betreed();
        if (toegang.Waarde.IsOpgeruimd)
        {
            toegang.Dispose();
            throw new ObjectDisposedException(nameof(SqlitePlanOpslag));
        }

        return toegang;
    }

    /// <summary>
    /// De modus van de tijdelijke opslag van de onderliggende database.
    /// </summary>
    internal long TijdelijkeOpslagModus
    {
        get
        {
            using var toegang = Betreed();
            return toegang.Waarde.TijdelijkeOpslagModus();
        }
    }

    /// <summary>
    /// A volg of -1L is passed on unchanged; its meaning lies with PlanSqlite.
    /// </summary>
    public void VoegMelding(PlanStroom stroom, Melding melding, long volg = -1L)
    {
        using var toegang = Betreed();
        toegang.Waarde.VoegMelding(stroom, melding, volg);
    }

    /// <summary>
    /// Returns the Doorloop sequence directly rather than reading inside Betreed, so it skips the
    /// IsOpgeruimd check there.
    /// </summary>
    public IEnumerable<Melding> Meldingen(PlanStroom stroom) =>
        _opslag.Doorloop(o => o.Meldingen(stroom));

    public void WisMeldingen(PlanStroom stroom)
    {
        using var toegang = Betreed();
        toegang.Waarde.WisMeldingen(stroom);
    }

    public long VoegGeplandePersoonToe(int bronId, string naam, IReadOnlyCollection<int> volgnummers,
        int? grootsteVolgnummerZonderOuders, IReadOnlyList<OuderKaartInvoer> ouderKaarten)
    {
        using var toegang = Betreed();
        return toegang.Waarde.VoegGeplandePersoonToe(bronId, naam, volgnummers, grootsteVolgnummerZonderOuders, ouderKaarten);
    }

    public bool IsGepland(int persoonId, int volgnummer)
    {
        using var toegang = Betreed();
        return toegang.Waarde.IsGepland(persoonId, volgnummer);
    }

    public IEnumerable<OuderKaart> OuderKaarten() => _opslag.Doorloop(o => o.OuderKaarten());

    public void MarkeerOngeldig(long volgorde, int index)
    {
        using var toegang = Betreed();
        toegang.Waarde.MarkeerOngeldig(volgorde, index);
    }

    public bool IsOngeldig(long volgorde, int index)
    {
        using var toegang = Betreed();
        return toegang.Waarde.IsOngeldig(volgorde, index);
    }

    public long? EerstGeplandeVolgorde(int bronId)
    {
        using var toegang = Betreed();
        return toegang.Waarde.EerstGeplandeVolgorde(bronId);
    }

    public int? GrootsteVolgnummerVanEerste(int bronId)
    {
        using var toegang = Betreed();
        return toegang.Waarde.GrootsteVolgnummerVanEerste(bronId);
    }

    public void VoegToewijzingToe(int doelBronId, GeplandeHoroscoop kaart)
    {
        using var toegang = Betreed();
        toegang.Waarde.VoegToewijzingToe(doelBronId, kaart);
    }

    public IReadOnlyList<GeplandeHoroscoop> Toewijzingen(int doelBronId)
    {
        using var toegang = Betreed();
        return toegang.Waarde.Toewijzingen(doelBronId);
    }

    public void VoegBijBestaandeToe(GeplandeUurhoekBijBestaande uurhoek)
    {
        using var toegang = Betreed();
        toegang.Waarde.VoegBijBestaandeToe(uurhoek);
    }

    public IEnumerable<GeplandeUurhoekBijBestaande> BijBestaande() => _opslag.Doorloop(o => o.BijBestaande());

    public void VoegNieuweKaartToe(int sleutelNummer, GeplandeHoroscoop kaart)
    {
        using var toegang = Betreed();
        toegang.Waarde.VoegNieuweKaartToe(sleutelNummer, kaart);
    }

    public IReadOnlyList<GeplandeHoroscoop> NieuweKaarten(int sleutelNummer)
    {
        using var toegang = Betreed();
        return toegang.Waarde.NieuweKaarten(sleutelNummer);
    }

    public void Dispose()
    {
        // Uses _opslag.Betreed directly, not the checking Betreed, so Dispose itself does not
        // throw ObjectDisposedException when called again.
        using var toegang = _opslag.Betreed();
        toegang.Waarde.Dispose();
    }
}
