/*
 * Opens the fixed CEXF web address through a supplied opener and reports success as a bool. A
 * missing opener or a false result logs a warning. Any exception other than cancellation is logged
 * as an error and yields false, while cancellation propagates to the caller.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Alrevex.Import.Uitwissel
{
    /// <summary>
    /// Het webadres van CEXF en het openen daarvan, zonder ontleden of import.
    /// </summary>
    public static class CexfInformatie
    {
        public const string Url = "https://kaartbureau.example/cexf/";

        public static async Task<bool> OpenAsync(IExterneLinkOpener? opener)
        {
            if (opener is null)
            {
                Trace.TraceWarning("[Cexf] Geen opener beschikbaar om " + Url + " te openen.");
                return false;
            }

            try
            {
                if (await opener.OpenAsync(Url))
                {
                    return true;
                }

                Trace.TraceWarning("[Cexf] Het besturingssysteem kon " + Url + " niet openen.");
                return false;
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                Trace.TraceError("[Cexf] " + Url + " openen mislukte: " + ex);
                return false;
            }
        }
    }
}
