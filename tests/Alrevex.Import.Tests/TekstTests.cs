using System.Text;
using Alrevex.Import.Tekst;

namespace Alrevex.Import.Tests;

public class TekstTests
{
    private const string PuntkommaBestand =
        "Voornaam;Achternaam;Datum;Tijd;Tijdzone;Plaats;Land;Breedtegraad;Lengtegraad;Map;Notities\r\n" +
        "Zoë;de Vries;1980-03-01;12:30;+1;Amsterdam;Nederland;52N22;4E54;Familie;Eerste kind\r\n" +
        "Jan;Jansen;onbekend;08:15;+01:00;Utrecht;Nederland;52.09;5.12;Familie;\r\n" +
        "Anna;Müller;15 juni 1975;3:45 pm;2;Zürich;Zwitserland;47°22'N;8°33'E;Vrienden;\"Zei \"\"hoi\"\"; daarna weg\"\r\n";

    private const string KommaBestand =
        "Renée,Dubois,03/04/1962,14:05,1,Liège,50.63,5.57\n" +
        "José,García,05/06/1970,06:30,-5,Bogotá,4.71,-74.07\n" +
        "Françoise,Hébert,11/12/1985,2359,0,Gent,51.05,3.72\n";

    private static TekstVerkenning Verken(byte[] bytes, out TekstTekensetVerkenning tekenset)
    {
        using var stroom = new MemoryStream(bytes);
        tekenset = TekstTekensetHerkenner.HerkenStroom(stroom);
        stroom.Position = 0;
        return TekstBronVerkenner.VerkenStroom(stroom);
    }

    private static TekstDatumKolomVerkenning VerkenDatums(TekstVerkenning verkenning, int kolom) =>
        TekstDatumVerkenner.Verken(verkenning.Voorbeeldregels
            .Skip(verkenning.VoorgesteldeKopregel ? 1 : 0)
            .Select(r => kolom < r.Count ? r[kolom] : string.Empty)
            .ToList());

    [Fact]
    public void VerkenningStelIndelingTekensetEnDatumvraagVoor()
    {
        var a = Verken(new UTF8Encoding(true).GetPreamble().Concat(Encoding.UTF8.GetBytes(PuntkommaBestand)).ToArray(), out var tekensetA);
        Assert.IsType<UTF8Encoding>(tekensetA.Tekenset);
        Assert.Equal(new TekstIndeling.Gescheiden(';'), a.VoorgesteldeIndeling);
        Assert.True(a.IndelingIsZeker);
        Assert.True(a.VoorgesteldeKopregel);
        Assert.Equal(11, a.KolomAantal);
        Assert.Equal("Voornaam", a.Voorbeeldregels[0][0]);
        Assert.Equal("Zei \"hoi\"; daarna weg", a.Voorbeeldregels[3][10]);
        Assert.False(VerkenDatums(a, 2).MoetBevestigen);

        var b = Verken(TekstTekensetHerkenner.Windows1252.GetBytes(KommaBestand), out var tekensetB);
        Assert.Equal(1252, tekensetB.Tekenset.CodePage);
        Assert.True(tekensetB.IsAanname);
        Assert.Equal(new TekstIndeling.Gescheiden(','), b.VoorgesteldeIndeling);
        Assert.False(b.VoorgesteldeKopregel);
        Assert.Equal("Renée", b.Voorbeeldregels[0][0]);
        var datums = VerkenDatums(b, 2);
        Assert.True(datums.MoetBevestigen);
        Assert.Equal(TekstDatumZekerheid.NietTeBepalen, datums.Zekerheid);
    }
}
