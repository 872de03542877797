/*
 * Tests Werkbestand, a store backed by an SQLite file inside a fresh temporary subdirectory.
 * Persons and horoscopes are added, and IBronInhoud then reads them back through paging, map
 * filtering, searching, loose hour-angle handling and duplicate-name grouping. Other tests cover
 * the per-page byte limit, the order in which stored meldingen come back per stream, and the key
 * and card-reference tables. The last test covers disposal and how IO and SQLite failures become
 * read errors.
 */
using Alrevex.Import.Bron;
using Alrevex.Import.Doel;
using Alrevex.Import.Meldingen;
using Alrevex.Import.Plan;
using Alrevex.Import.Uitwissel;
using Microsoft.Data.Sqlite;

namespace Alrevex.Import.Tests;

public class WerkbestandTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own root, which Dispose
    /// deletes recursively.
    /// </summary>
    private readonly string _wortel = Directory.CreateTempSubdirectory("werk-").FullName;

    public void Dispose() => Directory.Delete(_wortel, true);

    /// <summary>
    /// Sets only the id, name, map and loose-hour-angle flag, leaving every other field empty or
    /// null.
    /// </summary>
    private static BronPersoon Persoon(int id, string naam, int? map = null, bool los = false) =>
        new(id, "", "", naam, map, null, null, null, null, "", "", IsLosseUurhoek: los);

    [Fact]
    public void PaginasEnZoekenGaanOverEchtePersonen()
    {
        Werkbestand opslag = Werkbestand.InMap(_wortel, MeldingOpslag.StandaardDrempel);
        // Persons 11 and 14 are loose hour angles, while 10, 12 and 14 share a name in different
        // casing, which the search and duplicate checks depend on.
        opslag.VoegPersoonToe(Persoon(10, "Jan Jansen", map: 1));
        opslag.VoegPersoonToe(Persoon(11, "Vraag", los: true));
        opslag.VoegPersoonToe(Persoon(12, "jan jansen"));
        opslag.VoegPersoonToe(Persoon(13, "Émile Zola", map: 1));
        opslag.VoegPersoonToe(Persoon(14, "JAN JANSEN", los: true));
        opslag.VoegHoroscoopToe(new BronHoroscoop(10, 1, "Solaar", BronHoroscoopSoort.Solaar));
        long index = opslag.VoegHoroscoopToe(new BronHoroscoop(11, 1, "Uurhoek", BronHoroscoopSoort.Uurhoek));
        opslag.ZetOuders(index, new BronKaartVerwijzing(10, 0), null);

        using IBronInhoud inhoud = opslag.MaakInhoud([new BronMap(1, "Map", null)]);
        // Both counts include the loose entries: five persons, two horoscopes.
        Assert.Equal((5, 2), (inhoud.AantalPersonen, inhoud.AantalHoroscopen));
        // Offset 2 in insertion order skips 10 and the loose 11, giving 12 and 13.
        Assert.Equal([12, 13], inhoud.Personen(2, 2).Select(p => p.Id));
        Assert.Empty(inhoud.Personen(5, 10));

        Assert.Equal([10, 13], inhoud.PersonenInMap(1, 0, 10).Select(k => k.Id));
        // A null map selects persons without a map, but loose 11 and 14 are left out, so only 12
        // remains.
        Assert.Equal([12], inhoud.PersonenInMap(null, 0, 10).Select(k => k.Id));
        Assert.Equal([13], inhoud.PersonenInMap(1, 1, 10).Select(k => k.Id));
        // The query is trimmed and matched case-insensitively, and the loose 14 is excluded even
        // though its name matches.
        Assert.Equal([10, 12], inhoud.ZoekKandidaten(" JANSEN ", 5, default).Select(k => k.Id));
        Assert.Equal([12], inhoud.ZoekPersonen("jan", 5, k => k.Id != 10, default).Select(k => k.Id));
        // Lowercase "émile" still finds "Émile", so case folding covers accented letters.
        Assert.Equal([13], inhoud.ZoekKandidaten("émile", 5, default).Select(k => k.Id));
        // An empty query matches everyone, but the limit of 1 caps the result.
        Assert.Single(inhoud.ZoekKandidaten("", 1, default));
        Assert.Equal(new PersoonKop(10, "Jan Jansen"), inhoud.EerstePersoonMetNaam("jan JANSEN "));
        // A name held only by a loose person gives no match.
        Assert.Null(inhoud.EerstePersoonMetNaam("Vraag"));

        Assert.Equal(2, inhoud.TelLosseUurhoeken());
        Assert.Equal([14], inhoud.LosseUurhoeken(1, 5).Select(p => p.Id));
        // With one item per page, each block starts at one of the loose persons, 11 then 14.
        Assert.Equal([11, 14], inhoud.LosseUurhoekPaginas(1).Select(b => b.Blok[0].Id));
        Assert.False(inhoud.IsEchtePersoon(11));
        Assert.True(inhoud.IsEchtePersoon(12));
        // The horoscope owned by loose person 11 counts as having no person.
        Assert.Equal("Uurhoek", Assert.Single(inhoud.HoroscopenZonderPersoon()).Label);
        // Offset 1 reaches the second horoscope, whose parents were set through the index
        // VoegHoroscoopToe returned.
        Assert.Equal(new BronKaartVerwijzing(10, 0), inhoud.Horoscopen(1, 1)[0].Ouder1);

        // Alleen de echte personen met dezelfde naam vormen een groep.
        Assert.Equal([0L, 2L], Assert.Single(inhoud.NaamGroepenPerHash()).Select(p => p.Plaats));
        MogelijkeDubbele dubbel = Assert.Single(inhoud.MogelijkeDubbelen());
        Assert.Equal("10, 12", dubbel.Ids);
    }

    [Fact]
    public void PaginaBytesBeperktEenPaginaTotMinstensEenRecord()
    {
        using Werkbestand opslag = Werkbestand.InMap(_wortel, 1000);
        for (int i = 0; i < 4; i++)
        {
            opslag.VoegPersoonToe(Persoon(i, "Persoon " + i));
        }

        // Even a one-byte limit returns one record, so a page is never empty.
        opslag.PaginaBytes = 1;
        Assert.Single(opslag.PersonenPagina(0, 3));
        opslag.PaginaBytes = Werkbestand.StandaardPaginaBytes;
        Assert.Equal(3, opslag.PersonenPagina(0, 3).Count);
    }

    [Fact]
    public void MeldingenKomenPerStroomInVolgordeTerug()
    {
        using Werkbestand opslag = Werkbestand.InMap(_wortel, 2);
        opslag.Voeg(MeldingStroom.Tellers, [new Melding(MeldingSoort.CexfSurrogaatVervangen, "t1")]);
        opslag.Voeg(MeldingStroom.Stap4, [new Melding(MeldingSoort.CexfSubjectIdDubbel, "a"), new Melding(MeldingSoort.CexfSubjectIdDubbel, "b")]);
        opslag.Voeg(MeldingStroom.Kop, [new Melding(MeldingSoort.CexfVersieNieuwer, "k", "2", 7, "x")]);
        opslag.Voeg(MeldingStroom.Stap4, [new Melding(MeldingSoort.CexfSubjectIdDubbel, "c")]);

        // Streams come back as Kop, Stap4, Tellers whatever order they were added in, and within
        // Stap4 the insertion order a, b, c is kept.
        Assert.Equal(["k", "a", "b", "c", "t1"], opslag.AlleMeldingen().Select(m => m.Onderwerp));
        // All five fields of a melding come back equal.
        Assert.Equal(new Melding(MeldingSoort.CexfVersieNieuwer, "k", "2", 7, "x"), opslag.AlleMeldingen().First());
    }

    [Fact]
    public void SleutelsEnVerwijzingen()
    {
        using Werkbestand opslag = Werkbestand.InMap(_wortel, 1000);
        Assert.True(opslag.VoegSubjectIdToe(1));
        // Adding an id that is already present returns false.
        Assert.False(opslag.VoegSubjectIdToe(1));
        opslag.VoegOverlevendToe(1, 0);
        opslag.VoegOverlevendToe(1, 2);
        opslag.VoegDubbelToe(1, 2);
        opslag.SluitSleutelsAf();
        Assert.True(opslag.IsBekend(1, 0));
        // (1,2) was stored as a survivor but also as a duplicate, and after SluitSleutelsAf it is
        // not reported as known.
        Assert.False(opslag.IsBekend(1, 2));

        opslag.VoegProgrammaToe(new VerwijzingProgramma(3, "Combine", 1, [], [new VerwijzingRegel(false, "parent", 2, 0)]));
        Assert.Equal("parent", Assert.Single(Assert.Single(opslag.Programmas()).Ouders).Rol);

        opslag.ZetKaartVerwijzing(40, new BronKaartVerwijzing(1, 2));
        Assert.Equal(new BronKaartVerwijzing(1, 2), opslag.ProbeerKaartVerwijzing(40));
        // An unknown card number gives null, not an exception.
        Assert.Null(opslag.ProbeerKaartVerwijzing(41));
        opslag.MarkeerKaartMetNotities(40);
        Assert.True(opslag.HeeftNotities(40));
        Assert.False(opslag.HeeftNotities(41));
        opslag.VoegTeKoppelenToe(0, 40, null);
        Assert.Equal([(0L, (int?)40, (int?)null)], opslag.TeKoppelen());
    }

    [Fact]
    public void FoutenWordenLeesfouten()
    {
        Werkbestand opslag = Werkbestand.InMap(_wortel, 1000);
        // InMap creates exactly one subdirectory holding werk.db, and Dispose removes it
        // completely.
        string map = Assert.Single(Directory.GetDirectories(_wortel));
        Assert.True(File.Exists(Path.Combine(map, "werk.db")));
        opslag.Dispose();
        Assert.False(Directory.Exists(map));
        Assert.Throws<ObjectDisposedException>(() => opslag.VoegPersoonToe(Persoon(1, "Na")));

        var fout = Assert.Throws<BronLeesFoutException>(() =>
            Werkbestand.MaakOfLeesfout<Werkbestand>(() => throw new IOException("geen plaats")));
        Assert.Equal((BronLeesFoutSoort.Werkbestand, "geen plaats"), (fout.Soort, fout.Reden));

        // SQLite error code 13 (database or disk full) maps to a disk-full error for the work
        // file, while code 11 (corrupt database) maps to a general read error.
        var vol = Assert.IsType<SchijfVolException>(Werkbestand.NaarLeesfout(new SqliteException("vol", 13)));
        Assert.Equal(SchijfRol.Werkbestand, vol.Rol);
        Assert.IsType<BronLeesFoutException>(Werkbestand.NaarLeesfout(new SqliteException("kapot", 11)));
    }
}
