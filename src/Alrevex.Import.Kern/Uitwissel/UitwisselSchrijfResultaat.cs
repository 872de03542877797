/*
 * Bundles a CexfDocument with a read-only list of Melding entries as one record value.
 */
using System.Collections.Generic;
using Alrevex.Import.Meldingen;

namespace Alrevex.Import.Uitwissel;

public sealed record UitwisselSchrijfResultaat(CexfDocument Document, IReadOnlyList<Melding> Meldingen);
