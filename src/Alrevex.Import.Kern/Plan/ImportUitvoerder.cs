using System;
using System.Threading;
using Alrevex.Import.Doel;
using Alrevex.Import.Teksten;

namespace Alrevex.Import.Plan;

public sealed record ImportVerslag(
    ImportUitkomst Uitkomst,
    string Toelichting,
    BackupResultaat? Backup = null,
    SchrijfResultaat? Geschreven = null,
    string? Integriteit = null,
    SchijfRol? VolleSchijf = null)
{
    public bool IsGeslaagd => Uitkomst == ImportUitkomst.Voltooid;
}

/// <summary>
/// Voert één invoer uit tot één verslag. De stappen zijn: het HOOFDPROGRAMMA-slot, de controle van
/// de schijfruimte, het aanmaken of controleren van het doel, de back-up van een bestaande database
/// en het schrijven. Gaat er iets mis, dan geeft het verslag een heldere toelichting.
/// <para/>
/// De invoer begint niet terwijl Alrevex draait: Alrevex beheert de database. Zie
/// <see cref="HoofdprogrammaSlot"/>; het slot blijft vastgehouden tot de invoer klaar is.
/// </summary>
public sealed class ImportUitvoerder
{
    private DatabaseSchrijver _schrijver;
    private string _backupMap;
    private IVrijeRuimte? _ruimte;
    private string? _werkMap;

    public ImportUitvoerder(DatabaseSchrijver schrijver, string backupMap, IVrijeRuimte? ruimte = null, string? werkMap = null)
    {
        _schrijver = schrijver;
        _backupMap = backupMap;
        _ruimte = ruimte;
        // Zonder werkmap geldt de werkmap van het doel.
        _werkMap = werkMap;
    }

    /// <param name="tijdstipUtc">
    /// Het uitvoeringstijdstip: de back-up wordt ermee gemaakt. Het komt expres van buiten, zodat een
    /// proef het vast kan leggen.
    /// </param>
    /// <param name="voortgang">
    /// Waarheen de invoer bij het schrijven haar stand meldt (fase, eenheid, gedaan, totaal — zie
    /// <see cref="ImportVoortgang"/>). <see langword="null"/> doet er niets mee.
    /// </param>
    /// <param name="bronBytes">
    /// Hoeveel ruimte de bron inneemt, of <c>0</c>. Samen met de werkmap en de database legt deze laag
    /// vóór het schrijven na of er genoeg schijfruimte is (<see cref="Schijfruimte"/>).
    /// </param>
    public ImportVerslag Voer(IPlanPaginas plan, DateTime tijdstipUtc, CancellationToken ct = default,
        IImportTeksten? teksten = null, IProgress<ImportVoortgang>? voortgang = null, long bronBytes = 0)
    {
        ArgumentNullException.ThrowIfNull(plan);
        var taal = teksten ?? new TekstenNl();
        // A cancellation before the lock returns before anything is touched.
        if (ct.IsCancellationRequested)
            return new ImportVerslag(ImportUitkomst.Geannuleerd, taal.ImportGeannuleerd(null));

        // The using keeps the lock until this method returns, so it covers the writing too.
        using var slot = HoofdprogrammaSlot.Probeer();
        if (!slot.IsVerkregen)
            return new ImportVerslag(ImportUitkomst.AlrevexDraait, taal.SlotToelichting(slot.Uitkomst, "Alrevex"));

        // The space check comes before creating, backing up or writing, so a shortfall changes
        // nothing on disk.
        var tekort = Schijfruimte.Controleer(bronBytes, _werkMap ?? AlrevexDoel.WerkMap(), _schrijver.DatabasePad, _ruimte ?? new SchijfVrijeRuimte());
        if (tekort != null)
            return new ImportVerslag(ImportUitkomst.OnvoldoendeSchijfruimte,
                taal.SchijfruimteTekort(tekort.Rol, tekort.Pad, tekort.NodigBytes, tekort.VrijBytes));

        var aanwezig = DatabaseAanmaker.ControleerAanwezigheid(_schrijver.DatabasePad);
        if (aanwezig == DatabaseAanwezigheid.WordtAangemaakt)
        {
            // Ontbreekt de database, dan wordt eerst een lege aangemaakt.
            try { DatabaseAanmaker.MaakVersDatabaseBestand(_schrijver.DatabasePad); }
            catch (Exception ex) when (ex is IOException or InvalidOperationException or UnauthorizedAccessException)
            {
                return new ImportVerslag(ImportUitkomst.AanmakenMislukt, taal.AanmakenMislukt(_schrijver.DatabasePad, ex.Message));
            }
        }

        // Of het doel geschikt is, blijkt hier vóór de back-up en het schrijven.
        try { _schrijver.ControleerGeschiktheid(); }
        catch (DoelDatabaseFoutException ex) { return new ImportVerslag(ImportUitkomst.DoelNietGeschikt, taal.DoelDatabaseFoutRegel(ex)); }

        // De back-up: van een database die er al was, komt vóór het schrijven een terugkeerpunt in de back-upmap.
        BackupResultaat? backup = null;
        // Only a database that already existed gets a backup. A freshly created one has none, and
        // its backup path stays null in the report.
        if (aanwezig == DatabaseAanwezigheid.BestaatAl)
        {
            try { backup = DatabaseBackup.Maak(_schrijver.DatabasePad, _backupMap, tijdstipUtc); }
            catch (Exception ex) when (ex is IOException or InvalidOperationException or UnauthorizedAccessException)
            {
                return new ImportVerslag(ImportUitkomst.BackupMislukt, taal.BackupMislukt(ex.Message));
            }
        }

        SchrijfResultaat geschreven;
        // Failures from here on report the backup path, so the user can return to it.
        try { geschreven = _schrijver.Schrijf(plan, voortgang, ct); }
        catch (OperationCanceledException)
        {
            return new ImportVerslag(ImportUitkomst.Geannuleerd, taal.ImportGeannuleerd(backup?.Pad), Backup: backup);
        }
        catch (SchijfVolException ex)
        {
            return new ImportVerslag(ImportUitkomst.SchijfVol, taal.SchijfVolTijdensSchrijven(backup?.Pad, ex.Rol), Backup: backup, VolleSchijf: ex.Rol);
        }
        catch (Exception ex)
        {
            return new ImportVerslag(ImportUitkomst.SchrijvenMislukt, taal.SchrijvenMislukt(ex.Message, backup?.Pad), Backup: backup);
        }

        // De controle achteraf: de uitkomst gaat mee in het verslag.
        var integriteit = _schrijver.ControleerIntegriteit();
        return new ImportVerslag(ImportUitkomst.Voltooid, taal.ImportVoltooid(geschreven.Personen, geschreven.Horoscopen, geschreven.Mappen, backup?.Pad), Backup: backup, Geschreven: geschreven, Integriteit: integriteit);
    }
}
