using System.ComponentModel;

namespace Alrevex.Import.ViewModels;

/// <summary>Het werk achter een wizardvenster, zoals het venster het ziet bij het sluiten.</summary>
public interface IWizardWerk : INotifyPropertyChanged, IDisposable
{
    /// <summary>Loopt er werk?</summary>
    bool IsWerkBezig { get; }

    /// <summary>Breekt al het lopende werk af.</summary>
    void AnnuleerWerk();

    /// <summary>Breekt alleen het lichte werk af (lezen, verkennen, voorvertonen, plannen).</summary>
    void AnnuleerLichtWerk();

    /// <summary>Is het sluiten van het venster tegengehouden omdat er nog werk loopt?</summary>
    bool SluitenTegengehouden { get; set; }
}
