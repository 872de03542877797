using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Alrevex.Import.Bron;
using Alrevex.Import.Meldingen;

namespace Alrevex.Import.Uitwissel;

/// <summary>
/// De lezer voor het cexf-uitwisselingsbestand. De mappen en de subjects worden
/// paginagewijs gelezen, gecontroleerd en naar de opslag gespiegeld.
/// </summary>
public sealed partial class UitwisselLezer : IImportBron
{
    /// <summary>
    /// Verwerkt een pagina met subjects, rij voor rij: de invarianten eerst, dan de
    /// persoon, de horoscopen en de programma's naar de opslag. Na de laatste pagina
    /// rondt <see cref="Afronden"/> de bestandsbrede stappen af.
    /// </summary>
    private sealed partial class Verwerking
    {
        public void Pagina(IReadOnlyList<CexfSubject> subjects)
        {
            List<Melding> buffer4 = Buffer(MeldingStroom.Stap4);
            List<Melding> buffer5a = Buffer(MeldingStroom.Stap5a);
            List<Melding> buffer5c = Buffer(MeldingStroom.Stap5c);
            List<Melding> buffer6 = Buffer(MeldingStroom.Stap6);

            foreach (CexfSubject subject in subjects)
            {
                // Een dubbele subject-id is een fout, en de subject wordt verder niet
                // verwerkt: alleen wie eerst kwam is bewaard.
                if (!_opslag.VoegSubjectIdToe(subject.Id))
                {
                    // This goes straight to the step 4 stream, since the subject is never
                    // processed and its own buffer does not exist yet.
                    buffer4.Add(new Melding(
                        MeldingSoort.CexfSubjectIdDubbel,
                        subject.DisplayName,
                        subject.Id.ToString(CultureInfo.InvariantCulture),
                        subject.Id));
                    continue;
                }

                // De meldingen van de subject eerst in een eigen buffer: ze worden alleen
                // afgegeven wanneer de subject geen resultaat oplevert.
                List<Melding> buffer5 = [];
                SubjectResultaat? resultaat = VerwerkSubject(subject, buffer4, _context, _groteIds, buffer5);

                // Duplicate sequence numbers are stored even when the subject yields no result.
                foreach (int volgnummer in resultaat?.DubbeleVolgnummers ?? [])
                    _opslag.VoegDubbelToe(subject.Id, volgnummer);

                // Zonder kop geen persoon en geen kaarten, en dus ook niets om te spiegelen.
                if (resultaat == null)
                {
                    buffer5c.AddRange(buffer5);
                    continue;
                }

                _opslag.VoegPersoonToe(resultaat.Persoon);

                // Cards are handled in Volgorde order here, but horoscopes are stored below in
                // Volgnummer order, so the two orders need not agree.
                List<KaartUitvoer> kaarten = [.. resultaat.Kaarten.OrderBy(k => k.Volgorde)];

                foreach (KaartUitvoer kaart in kaarten)
                {
                    buffer5a.AddRange(kaart.VerwijzingRegels);

                    // Zonder horoscoop komen de verwijzingen alleen bij een radix mee.
                    if (kaart.Horoscoop == null)
                    {
                        if (kaart.IsRadix)
                            buffer5a.AddRange(kaart.Verwijzingen);
                        continue;
                    }

                    // Een horoscoop waarvan het aantal ouders kapot is, valt af: niets ervan
                    // wordt bewaard.
                    if (SneuveltOpAantalOuders(kaart.Horoscoop, kaart.Parents, buffer5a))
                    {
                        // The mark makes every later step skip this card. Its VerwijzingRegels
                        // were already added above and stay in the output.
                        kaart.Gevallen = true;
                        continue;
                    }

                    buffer5a.AddRange(kaart.Verwijzingen);

                    MeldLegeRollen(kaart.Horoscoop, kaart.Parents, buffer5a);

                    MeldLegeBronnen(kaart.Horoscoop, kaart.Bronnen, buffer5a);
                }

                // Keyed by instance, not by value equality, so two cards that compare equal still
                // each keep their own index.
                Dictionary<KaartUitvoer, long> programmaIndexen = new(ReferenceEqualityComparer.Instance);

                // Een losse uurhoek krijgt geen overlevenden en geen horoscopen.
                if (!resultaat.Persoon.IsLosseUurhoek)
                {
                    // The subject itself counts as a survivor with sequence 0, before its
                    // horoscopes.
                    _opslag.VoegOverlevendToe(subject.Id, sequence: 0);

                    // Storing in Volgnummer order fixes the order of the horoscope rows and
                    // survivors, independent of the card order.
                    foreach (KaartUitvoer kaart in resultaat.Kaarten
                        .Where(k => k.Horoscoop != null)
                        .OrderBy(k => k.Horoscoop!.Volgnummer))
                    {
                        if (kaart.Gevallen)
                            continue;

                        programmaIndexen[kaart] = _opslag.VoegHoroscoopToe(kaart.Horoscoop!);
                        _opslag.VoegOverlevendToe(kaart.Horoscoop!.PersoonId, kaart.Horoscoop.Volgnummer);
                    }
                }

                foreach (KaartUitvoer kaart in kaarten
                    .Where(k => k.Horoscoop != null && !k.Gevallen))
                {
                    BronHoroscoop horoscoop = kaart.Horoscoop!;

                    // Eerst de bronnen en de ouders lokaal toetsen; alleen een kaart met
                    // bronnen of ouders gaat als programma naar de opslag.
                    ToetsBronnenLokaal(horoscoop, kaart.Bronnen, kaart);
                    // Parents are only included in the program when local linking succeeded.
                    bool opOuders = KoppelOudersLokaal(horoscoop, kaart.Parents, kaart);

                    if (kaart.Bronnen.Count == 0 && !opOuders)
                        continue; // zonder bronnen en ouders geen programma.

                    // A card of a loose hour angle has no stored horoscope and goes in with index
                    // -1; Afronden then checks its sources and parents but sets no parents.
                    _opslag.VoegProgrammaToe(new VerwijzingProgramma(
                        programmaIndexen.TryGetValue(kaart, out long index) ? index : -1,
                        horoscoop.Label,
                        horoscoop.PersoonId,
                        NaarVerwijzingRegels(kaart.Bronnen),
                        opOuders ? NaarVerwijzingRegels(kaart.Parents) : []));
                }

                // De meldingen alleen over de kaarten die niet zijn afgevallen.
                List<KaartUitvoer> overlevenden = [.. kaarten.Where(k => !k.Gevallen)];

                // Eerst de accepts van de subject zelf, dan die van de kaarten.
                buffer5c.AddRange(InRijvolgorde(resultaat.SubjectAccept));

                // The output is grouped by kind over all cards: first every accept, then every
                // parent member, then the notes, not card by card.
                foreach (KaartUitvoer kaart in overlevenden)
                    buffer5c.AddRange(InRijvolgorde(kaart.Accept));

                foreach (KaartUitvoer kaart in overlevenden)
                    buffer5c.AddRange(kaart.OuderLeden);

                foreach (KaartUitvoer kaart in overlevenden)
                    buffer6.AddRange(kaart.Noten);
            }

            // Eén opslag van de invoegingen van de pagina, niet één per tabel per subject.
            Spoel();
        }

        public IBronInhoud Afronden(int surrogaten)
        {
            // Flush what is still buffered, so every insertion is in the store before the keys are
            // closed and the programs are read.
            Spoel();

            // Alle sleutels liggen er, dus pas nu worden ze afgesloten.
            _opslag.SluitSleutelsAf();

            // Pas nu alle programma's bekend zijn, worden de bronnen en ouders globaal getoetst.
            List<Melding> buffer5b = Buffer(MeldingStroom.Stap5b);

            foreach (VerwijzingProgramma programma in _opslag.Programmas())
            {
                ToetsBronnenGlobaal(programma, _opslag, buffer5b, _groteIds);

                // A program without parents only gets its sources checked.
                if (programma.Ouders.Count == 0)
                    continue;

                (BronKaartVerwijzing? ouder1, BronKaartVerwijzing? ouder2) = KoppelOudersGlobaal(programma, _opslag, buffer5b, _groteIds);

                if (programma.HoroscoopIndex >= 0)
                    _opslag.ZetOuders(programma.HoroscoopIndex, ouder1, ouder2);
            }

            // De tellingen achteraan, na het hele bestand.
            List<Melding> tellers = Buffer(MeldingStroom.Tellers);

            Tel(tellers, _context.HuizenSysteemGenegeerdAantal, MeldingSoort.CexfHuizenSysteemGenegeerd);
            Tel(tellers, _context.KnoopVariantGenegeerdAantal, MeldingSoort.CexfKnoopVariantGenegeerd);
            Tel(tellers, _context.SubjectSoortGenegeerdAantal, MeldingSoort.CexfSubjectSoortGenegeerd);
            Tel(tellers, _context.SleutelsNietBewaardAantal, MeldingSoort.CexfSleutelsNietBewaard);
            Tel(tellers, _context.GeslachtGenegeerdAantal, MeldingSoort.CexfGeslachtGenegeerd);
            Tel(tellers, _context.BronNietBewaardAantal, MeldingSoort.CexfBronNietBewaard);
            Tel(tellers, _context.DstNietBewaardAantal, MeldingSoort.CexfDstNietBewaard);
            Tel(tellers, _context.TijdStandaardNietBewaardAantal, MeldingSoort.CexfTijdStandaardNietBewaard);
            // The surrogate count goes to its own stream, not to the counters.
            Tel(Buffer(MeldingStroom.Surrogaat), surrogaten, MeldingSoort.CexfSurrogaatVervangen);

            // Flush the step 5b messages and the counters before the content is built.
            Spoel();

            // The lists of large ids are only passed when they hold entries; empty or absent lists
            // become null.
            return _opslag.MaakInhoud(
                _mappen,
                oudersExpliciet: true,
                _groteIds is { Subjects.Count: > 0 } ? _groteIds.Subjects : null,
                _groteIds is { Mappen.Count: > 0 } ? _groteIds.Mappen : null);
        }

        private static void Tel(List<Melding> stroom, int aantal, MeldingSoort soort)
        {
            // A count of zero or less produces no message.
            if (aantal > 0)
                stroom.Add(new Melding(soort, null, aantal.ToString(CultureInfo.InvariantCulture)));
        }
    }
}

/// <summary>
/// Hoeveel mappen- en subjectpaginas er gelezen zijn.
/// </summary>
/// <param name="MappenPaginas">Het aantal gelezen mappenpaginas.</param>
/// <param name="SubjectPaginas">Het aantal gelezen subjectpaginas.</param>
internal sealed record LeesStatistiek(int MappenPaginas, int SubjectPaginas);
