using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;
using Alrevex.Import.Uurhoek;

namespace Alrevex.Import.ViewModels;

public sealed partial class VragenstellerRij : ObservableObject
{
    public VragenstellerRij(int bronId, string titel, string vraag, bool heeftVolgende, long index = -1)
    {
        Index = index;
        Kandidaten = new ObservableCollection<VragenstellerKandidaat>();
        BronId = bronId;
        Titel = titel;
        Vraag = vraag;
        HeeftVolgende = heeftVolgende;
        _soort = VragenstellerSoort.Nieuwe;
        _nieuweNaam = string.Empty;
    }

    public long Index { get; }

    public ObservableCollection<VragenstellerKandidaat> Kandidaten { get; }

    public int BronId { get; }

    public string Titel { get; }

    public string Vraag { get; }

    public bool HeeftVraag => !string.IsNullOrWhiteSpace(Vraag);

    public bool HeeftVolgende { get; }

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsBestaande), nameof(IsNieuwe), nameof(IsOverslaan), nameof(IsBruikbaar))]
    private VragenstellerSoort _soort;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsBruikbaar))]
    private VragenstellerKandidaat? _gekozenKandidaat;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsBruikbaar))]
    private string _nieuweNaam;

    [ObservableProperty]
    private bool _voorAlleVolgende;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsBewerkbaar))]
    private bool _isOvergenomen;

    public bool IsBewerkbaar => !IsOvergenomen;

    public bool IsBestaande
    {
        get => Soort == VragenstellerSoort.Bestaande;
        set { if (value) Soort = VragenstellerSoort.Bestaande; }
    }

    public bool IsNieuwe
    {
        get => Soort == VragenstellerSoort.Nieuwe;
        set { if (value) Soort = VragenstellerSoort.Nieuwe; }
    }

    public bool IsOverslaan
    {
        get => Soort == VragenstellerSoort.Overslaan;
        set { if (value) Soort = VragenstellerSoort.Overslaan; }
    }

    public bool IsBruikbaar => Soort switch
    {
        VragenstellerSoort.Bestaande => GekozenKandidaat is not null,
        VragenstellerSoort.Nieuwe => !string.IsNullOrWhiteSpace(NieuweNaam),
        _ => true
    };

    public VragenstellerKeuze? NaarKeuze() => Soort switch
    {
        VragenstellerSoort.Bestaande => GekozenKandidaat?.Keuze,
        VragenstellerSoort.Nieuwe when !string.IsNullOrWhiteSpace(NieuweNaam)
            => new NieuweVragensteller(NieuweNaam.Trim()),
        VragenstellerSoort.Overslaan => new UurhoekOverslaan(),
        _ => null
    };
}
