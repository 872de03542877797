using Alrevex.Import.Bron;
using Alrevex.Import.Meldingen;

namespace Alrevex.Import.Uitwissel;

/// <summary>Tot welke leesstap een reeks meldingen hoort.</summary>
internal enum MeldingStroom
{
    /// <summary>
    /// Declaration order is the output order of messages, since both stores sort by this value.
    /// MeldingOpslag shifts it left 40 bits into the key.
    /// </summary>
    Kop,
    E1,
    E2,
    Surrogaat,
    Map,
    Stap4,
    Stap5a,
    Stap5b,
    Stap5c,
    Stap6,
    Tellers,
    Database,
    Bron,
    TekstRij,
    TekstMap,
}

/// <summary>Voor welk soort programma's een export bedoeld is.</summary>
public enum UitwisselDoelgroep
{
    AndereAlrevexInstallatie,

    AnderProgramma,
}

/// <summary>Een bron- of ouderverwijzing van een kaart zoals het bestand haar gaf; <see cref="Leeg"/>:
/// de rol was leeg maar aanwezig.</summary>
internal sealed record VerwijzingRegel(bool Leeg, string? Rol, int Subject, int Sequence);

/// <summary>De bron- en ouderverwijzingen van één kaart, die pas na het hele bestand getoetst worden.</summary>
internal sealed record VerwijzingProgramma(long HoroscoopIndex, string Label, int PersoonId,
    IReadOnlyList<VerwijzingRegel> Bronnen, IReadOnlyList<VerwijzingRegel> Ouders);

/// <summary>Houdt bij wat er uit een bronbestand is ingelezen.</summary>
internal interface ILeesOpslag : IDisposable
{
    /// <summary>Probeert <paramref name="id" /> toe te voegen; geeft
    /// <see langword="false" /> als die er al in zat.</summary>
    bool VoegSubjectIdToe(int id);

    void VoegOverlevendToe(int subject, int sequence);

    void VoegDubbelToe(int subject, int sequence);
    /// <summary>
    /// Call this once, after all keys are added and before IsBekend. Pairs reported as duplicate
    /// stop counting as known.
    /// </summary>
    void SluitSleutelsAf();

    bool IsBekend(int subject, int sequence);

    /// <summary>Voegt <paramref name="meldingen" /> van stroom <paramref name="stroom" /> toe.</summary>
    void Voeg(MeldingStroom stroom, IReadOnlyList<Melding> meldingen);

    IEnumerable<Melding> AlleMeldingen();
    void VoegProgrammaToe(VerwijzingProgramma programma);
    IEnumerable<VerwijzingProgramma> Programmas();

    void VoegPersoonToe(BronPersoon persoon);

    /// <summary>Voegt een horoscoop toe en geeft diens index terug.</summary>
    long VoegHoroscoopToe(BronHoroscoop horoscoop);

    void ZetOuders(long horoscoopIndex, BronKaartVerwijzing? ouder1, BronKaartVerwijzing? ouder2);

    /// <summary>Alle personen in leesvolgorde.</summary>
    IReadOnlyList<BronPersoon> Personen();

    /// <summary>Alle horoscopen in leesvolgorde.</summary>
    IReadOnlyList<BronHoroscoop> Horoscopen();

    IBronInhoud MaakInhoud(IReadOnlyList<BronMap> mappen, bool oudersExpliciet = false,
        IReadOnlyDictionary<int, long>? subjectIds = null, IReadOnlyDictionary<int, long>? mapIds = null);
}
