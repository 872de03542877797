using System;

namespace Alrevex.Import.Doel;

/// <summary>
/// De ene rij van de tabel BeveiligingInstellingen met het
/// masterwachtwoord. MasterMislukt en MasterVergrendeldTot houden
/// de mislukte pogingen en de blokkade bij.
/// </summary>
public sealed record MasterWachtwoordRij(
    string Hash,
    string Salt,
    int Iteraties,
    int MasterMislukt,
    DateTime? MasterVergrendeldTot);
