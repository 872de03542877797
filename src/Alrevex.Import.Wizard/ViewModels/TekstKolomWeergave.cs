using CommunityToolkit.Mvvm.ComponentModel;
using Alrevex.Import.Tekst;
using Alrevex.Import.Uurhoek;

namespace Alrevex.Import.ViewModels;

/// <summary>Eén keuze in een veldsoort-pulldown van een tekstkolom.</summary>
/// <param name="Soort">De veldsoort.</param>
/// <param name="Naam">De zichtbare naam.</param>
public sealed record VeldSoortKeuze(TekstVeldSoort Soort, string Naam);

/// <summary>
/// Het weergave-model van één tekstkolom op de kolomstap: naam, veldsoort,
/// omkeerteken en voorbeeldwaarden. Bewerkbaar, daarom geen record.
/// </summary>
public sealed partial class TekstKolomWeergave : ObservableObject
{
    private readonly IReadOnlyList<VeldSoortKeuze> _veldSoortOpties;

    /// <param name="index">Het nulgebaseerde kolomnummer.</param>
    /// <param name="kop">De kolomnaam zoals hij in het bestand staat.</param>
    /// <param name="voorbeeldwaarden">Voorbeeldwaarden uit de datarijen.</param>
    /// <param name="soort">De voorgestelde veldsoort.</param>
    /// <param name="veldSoortOpties">De keuzes in de pulldown.</param>
    public TekstKolomWeergave(
        int index,
        string kop,
        IReadOnlyList<string> voorbeeldwaarden,
        TekstVeldSoort soort,
        IReadOnlyList<VeldSoortKeuze> veldSoortOpties)
    {
        Index = index;
        Kop = kop;
        Voorbeeldwaarden = voorbeeldwaarden;
        // Assigns the backing field so that no change notifications are raised while the object is
        // still being built.
        _soort = soort;
        _veldSoortOpties = veldSoortOpties;
    }

    /// <summary>Het nulgebaseerde kolomnummer.</summary>
    public int Index { get; }

    /// <summary>De kolomnaam zoals hij in het bestand staat.</summary>
    public string Kop { get; }

    /// <summary>Voorbeeldwaarden uit de datarijen.</summary>
    public IReadOnlyList<string> Voorbeeldwaarden { get; }

    /// <summary>Alle keuzes in de pulldown.</summary>
    public IReadOnlyList<VeldSoortKeuze> VeldSoortOpties => _veldSoortOpties;

    /// <summary>
    /// De veldsoort, bewerkbaar per kolom. Een andere soort kan het
    /// omkeerteken onzichtbaar maken: daarom de berekende eigenschap hieronder.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ToontOmkerenTeken))]
    [NotifyPropertyChangedFor(nameof(GekozenOptie))]
    private TekstVeldSoort _soort;

    /// <summary>
    /// Of het omkeerteken zichtbaar is: alleen bij de veldsoorten tijdzone,
    /// breedtegraad en lengtegraad (die de lezer omkeert).
    /// </summary>
    public bool ToontOmkerenTeken =>
        Soort is TekstVeldSoort.Tijdzone or TekstVeldSoort.Breedtegraad or TekstVeldSoort.Lengtegraad;

    /// <summary>Of het teken van de waarden in deze kolom wordt omgekeerd.</summary>
    [ObservableProperty]
    private bool _omkerenTeken;

    /// <summary>De gekozen keuze in de pulldown, gezocht op <see cref="Soort"/>.</summary>
    public VeldSoortKeuze? GekozenOptie
    {
        // This is null when no option carries the current Soort. The pulldown then shows no
        // selection, but Soort keeps its value.
        get => _veldSoortOpties.FirstOrDefault(o => o.Soort == Soort);
        set
        {
            // A null selection is ignored, so this setter can change the veldsoort but never clear
            // it.
            if (value is not null)
            {
                // Going through Soort raises change notifications for ToontOmkerenTeken and
                // GekozenOptie, through the attributes on _soort.
                Soort = value.Soort;
            }
        }
    }
}

/// <summary>Eén keuze van de datumvolgorde-pulldown.</summary>
public sealed partial class TekstDatumVolgordeWeergave : ObservableObject
{
    /// <param name="volgorde">De datumvolgorde.</param>
    /// <param name="label">De zichtbare naam.</param>
    /// <param name="voorbeeld">Een voorbeeldwaarde in deze volgorde.</param>
    public TekstDatumVolgordeWeergave(
        TekstDatumVolgorde volgorde,
        string label,
        string voorbeeld)
    {
        Volgorde = volgorde;
        Label = label;
        Voorbeeld = voorbeeld;
    }

    /// <summary>De datumvolgorde.</summary>
    public TekstDatumVolgorde Volgorde { get; }

    /// <summary>De zichtbare naam.</summary>
    public string Label { get; }

    /// <summary>Een voorbeeldwaarde in deze volgorde.</summary>
    public string Voorbeeld { get; }

    /// <summary>Of deze volgorde gekozen is.</summary>
    [ObservableProperty]
    private bool _isGekozen;
}

/// <summary>
/// Een alleen-lezen lijst van vragenstellerrijen die elke rij pas opvraagt
/// als die nodig is: alleen het aantal en de rij op een index. Zonder schrijfkant.
/// </summary>
public sealed class VragenstellerLijst :
    IReadOnlyList<VragenstellerRij>,
    System.Collections.IList,
    System.Collections.Specialized.INotifyCollectionChanged
{
    /// <summary>
    /// Neither delegate is cached. Every Count, indexer or enumeration call asks the source again,
    /// so results follow the source as it is at that moment.
    /// </summary>
    private readonly Func<int> _aantal;
    private readonly Func<int, VragenstellerRij> _haalRij;

    /// <param name="aantal">Geeft het aantal rijen.</param>
    /// <param name="haalRij">Geeft de rij op een nulgebaseerde index.</param>
    public VragenstellerLijst(Func<int> aantal, Func<int, VragenstellerRij> haalRij)
    {
        _aantal = aantal;
        _haalRij = haalRij;
    }

    /// <summary>Meldt een wijziging van de lijst.</summary>
    public event System.Collections.Specialized.NotifyCollectionChangedEventHandler? CollectionChanged;

    /// <summary>Het aantal rijen.</summary>
    public int Count => _aantal();

    /// <summary>De rij op een nulgebaseerde index.</summary>
    public VragenstellerRij this[int index]
    {
        get
        {
            ArgumentOutOfRangeException.ThrowIfNegative(index);
            // Count is evaluated afresh here, so the bound is the source's size at the moment of
            // access.
            ArgumentOutOfRangeException.ThrowIfGreaterThanOrEqual(index, Count);
            return _haalRij(index);
        }
    }

    /// <summary>Meldt dat de rijen opnieuw gelezen moeten worden.</summary>
    public void Reset() =>
        CollectionChanged?.Invoke(this, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(
            System.Collections.Specialized.NotifyCollectionChangedAction.Reset));

    /// <summary>Alle rijen, van nul tot het aantal.</summary>
    public IEnumerator<VragenstellerRij> GetEnumerator()
    {
        // The size is read once at the start. Rows added or removed during the enumeration do not
        // change how many indices are fetched.
        var totaal = Count;
        for (var i = 0; i < totaal; i++)
        {
            yield return _haalRij(i);
        }
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() =>
        GetEnumerator();

    /// <summary>
    /// To IList callers the list is read-only and fixed-size: every mutating member below throws
    /// NotSupportedException. Changes are announced only through Reset.
    /// </summary>
    bool System.Collections.IList.IsReadOnly => true;
    bool System.Collections.IList.IsFixedSize => true;
    bool System.Collections.ICollection.IsSynchronized => false;
    object System.Collections.ICollection.SyncRoot => this;

    object? System.Collections.IList.this[int index]
    {
        get => this[index];
        set => throw new NotSupportedException();
    }

    int System.Collections.IList.Add(object? value) => throw new NotSupportedException();

    void System.Collections.IList.Clear() => throw new NotSupportedException();

    bool System.Collections.IList.Contains(object? value) =>
        value is VragenstellerRij rij && IndexVan(rij) >= 0;

    int System.Collections.IList.IndexOf(object? value) =>
        value is VragenstellerRij rij ? IndexVan(rij) : -1;

    void System.Collections.IList.Insert(int index, object? value) => throw new NotSupportedException();

    void System.Collections.IList.Remove(object? value) => throw new NotSupportedException();

    void System.Collections.IList.RemoveAt(int index) => throw new NotSupportedException();

    /// <summary>
    /// Fetches every row through _haalRij. An array too short for Count rows from index onward
    /// makes SetValue throw partway through the copy.
    /// </summary>
    void System.Collections.ICollection.CopyTo(Array array, int index)
    {
        foreach (var rij in this)
        {
            array.SetValue(rij, index++);
        }
    }

    /// <summary>
    /// A row counts as present only if fetching its own Index returns the very same instance. An
    /// equal row at another instance, or an Index outside 0..Count-1, gives -1.
    /// </summary>
    private int IndexVan(VragenstellerRij rij)
    {
        var index = rij.Index;
        // The range check runs before the cast, so the narrowed Index always fits; for example,
        // Index 5 with Count 3 gives -1 without fetching.
        return index < 0 || index >= Count || !ReferenceEquals(_haalRij((int)index), rij) ? -1 : (int)index;
    }
}

/// <summary>
/// Een keuzemogelijkheid in de vragenstellerkeuzelijst: een vragensteller
/// uit de database of uit de bron van deze import.
/// </summary>
public sealed partial class VragenstellerKandidaat : ObservableObject
{
    /// <param name="keuze">De te bewaren keuze.</param>
    /// <param name="naam">De vragenstellernaam zoals hij in de bron staat.</param>
    /// <param name="uitImport">
    /// `true` voor een naam die deze import in zijn bron tegenkwam, buiten de
    /// database.
    /// </param>
    public VragenstellerKandidaat(VragenstellerKeuze keuze, string naam, bool uitImport)
    {
        Keuze = keuze;
        Naam = naam;
        UitImport = uitImport;
        // Until Ververs is called, the visible text is the bare name, even for a name from the
        // import.
        _weergave = naam;
    }

    /// <summary>De te bewaren keuze.</summary>
    public VragenstellerKeuze Keuze { get; }

    /// <summary>De vragenstellernaam zoals hij in de bron staat.</summary>
    public string Naam { get; }

    /// <summary>Of de naam uit deze import komt, buiten de database.</summary>
    public bool UitImport { get; }

    /// <summary>De zichtbare tekst van de pulldown.</summary>
    [ObservableProperty]
    private string _weergave;

    /// <summary>
    /// Zet de zichtbare tekst: de bronnaam, bij een naam uit deze import met
    /// de gegeven tekst erachter.
    /// </summary>
    /// <param name="uitDezeImport">De tekst voor 'uit deze import'.</param>
    public void Ververs(string uitDezeImport) =>
        Weergave = UitImport ? $"{Naam} ({uitDezeImport})" : Naam;
}
