#region
using Alrevex.Core.Huizen;
using Alrevex.Core.Kaarten;
using Alrevex.Core.Planeten;
using Alrevex.Core.Tekens;
using Alrevex.Import.Services;
using Alrevex.Import.Xml;
using Alrevex.Tools.Extensions;
using Microsoft.Data.Sqlite;
using NodaTime;
using SwissEphSharp;
#endregion


namespace Alrevex.Import.Bron;

/// <summary>
/// Verwijst naar één specifieke kaart binnen een persoon (identificeerbaar door PersoonID + Volgnummer).
/// </summary>
public sealed record BronKaartVerwijzing(int PersoonId, int Volgnummer)
{
    /// <summary>
    /// Volgnummer van de radix (basis-geboortekaart).
    /// </summary>
    public const int RadixVolgnummer = 0;
}
