using System;

namespace Alrevex.Import.Doel;

/// <summary>
/// Eén rij van de beveiligingsmappen: een map met optionele
/// ouder, optionele pincode-hash en de teller van mislukte
/// pogingen met de bijbehorende blokkade.
/// </summary>
public sealed record BeveiligingsMapRij(
    int Id,
    string Naam,
    int? ParentMapId,
    string PincodeHash,
    int PincodeMislukt,
    DateTime? PincodeVergrendeldTot);
