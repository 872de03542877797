using System;

namespace Alrevex.Import.Doel;

/// <summary>
/// De ene rij van de master_wachtwoord-tabel (RFC v1.25
/// §2.5). master_mislukt en master_vergrendeld_tot houden
/// de mislukte pogingen en de blokkade bij (RFC §6.5).
/// </summary>
public sealed record MasterWachtwoordRij(
    string Hash,
    string Salt,
    int Iteraties,
    int MasterMislukt,
    DateTime? MasterVergrendeldTot);
