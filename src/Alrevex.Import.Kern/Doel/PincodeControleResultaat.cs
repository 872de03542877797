using System;

namespace Alrevex.Import.Doel;

/// <summary>
/// Het resultaat van een pincodecontrole op een map:
/// de status en, bij een blokkade, het
/// tijdstip tot wanneer die geldt.
/// </summary>
public sealed record PincodeControleResultaat(
    PincodeControleStatus Status,
    DateTime? VergrendeldTot = null)
{
    /// Een geslaagde controle.
    public static PincodeControleResultaat Juist { get; } = new(PincodeControleStatus.Juist);
}

/// <summary>
/// Het resultaat van een controle op het master-wachtwoord:
/// de status en, bij een blokkade, het
/// tijdstip tot wanneer die geldt. Een apart resultaat,
/// los van de per-map-pincodecontrole.
/// </summary>
public sealed record MasterControleResultaat(
    MasterControleStatus Status,
    DateTime? VergrendeldTot = null)
{
    /// <summary>
    /// Shared instance for a successful check. VergrendeldTot is left null.
    /// </summary>
    public static MasterControleResultaat Juist { get; } =
        new(MasterControleStatus.Juist);
}
