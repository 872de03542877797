using Alrevex.Import.Uitwissel;

using Avalonia.Controls;

namespace Alrevex.Import.Wizard.Views;

/// <summary>Opent een webadres via de starter van het venster waarin <paramref name="control"/> staat.</summary>
public sealed class AvaloniaLinkOpener(Control control) : IExterneLinkOpener
{
    public async Task<bool> OpenAsync(string url)
    {
        // Returns false without trying when the control is not in a window or the text is not an
        // absolute URI.
        if (TopLevel.GetTopLevel(control) is not { } venster
            || !Uri.TryCreate(url, UriKind.Absolute, out var adres))
        {
            return false;
        }

        return await venster.Launcher.LaunchUriAsync(adres);
    }
}
