/*
 * Turns each listed AlrevexHuisSysteem member into its lowercase CEXF token string, where an
 * underscore or a word break becomes a hyphen (Polich_Page gives "polich-page", WholeSign gives
 * "whole-sign"), and throws for any value without an arm.
 */
namespace Alrevex.Import.Doel;

/// <summary>Alrevex → CEXF-tokens voor het huissysteem.</summary>
public static class AlrevexHuisSysteemVertaling
{
    /// <summary>Geeft het logische CEXF-token (<c>"placidus"</c>, <c>"koch"</c>, ...) voor
    /// <paramref name="systeem"/>.</summary>
    /// <exception cref="ArgumentOutOfRangeException">Als het systeem geen geregistreerd token
    /// heeft.</exception>
    public static string SleutelVoor(AlrevexHuisSysteem systeem)
    {
        // The discard arm catches both numeric casts that match no listed member and enum members
        // that have no arm here. GlobaalHuisSysteemLezer.Lees calls this only after Enum.IsDefined
        // has passed. A defined member left out of this switch therefore throws
        // ArgumentOutOfRangeException, and the catch filter in that reader does not handle it.
        return systeem switch
        {
            AlrevexHuisSysteem.Placidus      => "placidus",
            AlrevexHuisSysteem.Koch          => "koch",
            AlrevexHuisSysteem.WholeSign     => "whole-sign",
            AlrevexHuisSysteem.Equal         => "equal",
            AlrevexHuisSysteem.Campanus      => "campanus",
            AlrevexHuisSysteem.Regiomontanus => "regiomontanus",
            AlrevexHuisSysteem.Porphyry      => "porphyry",
            AlrevexHuisSysteem.Alcabitius    => "alcabitius",
            AlrevexHuisSysteem.Morinus       => "morinus",
            AlrevexHuisSysteem.Meridian      => "meridian",
            AlrevexHuisSysteem.Azimuthal     => "azimuthal",
            AlrevexHuisSysteem.Polich_Page   => "polich-page",
            AlrevexHuisSysteem.Krusinski     => "krusinski",
            AlrevexHuisSysteem.Pullen_SD     => "pullen-sd",
            AlrevexHuisSysteem.Pullen_SR     => "pullen-sr",
            AlrevexHuisSysteem.Sripati       => "sripati",
            _ => throw new ArgumentOutOfRangeException(
                nameof(systeem),
                systeem,
                "Onbekend AlrevexHuisSysteem — werk CexfHouseSystemen (Uitwissel/CexfConstanten.cs) en deze vertaling mee bij.")
        };
    }
}
