/*
 * Builds one report header line: the label padded to a column width, then the separator and the
 * value.
 */
namespace Alrevex.Import.Teksten;

public static class RapportKop
{
    public static string Regel(string label, int breedte, string scheiding, string waarde)
    {
        ArgumentNullException.ThrowIfNull(label);
        ArgumentNullException.ThrowIfNull(scheiding);
        if (scheiding.Length > 0 && scheiding[0] == '\u00a0')
        {
            var sterkeScheiding = scheiding.TrimEnd(' ');
            return (label + sterkeScheiding).PadRight(breedte + scheiding.Length - 1) + ' ' + waarde;
        }

        return label.PadRight(breedte) + scheiding + waarde;
    }
}
