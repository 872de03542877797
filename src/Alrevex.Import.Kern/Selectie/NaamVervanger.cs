namespace Alrevex.Import.Selectie;

using System;
using System.Collections.Generic;

/// <summary>
/// Vervangt echte namen in tekst door neutrale namen.
/// </summary>
internal sealed class NaamVervanger {
    /// <summary>
    /// De tekens waaruit neutrale namen bestaan.
    /// </summary>
    private const string NeutraalAlfabet = "Persoon 0123456789";

    private readonly string[] _namen;
    private readonly string[] _neutraal;

    /// <summary>
    /// Het tekenmasker van elke naam, in dezelfde volgorde als <see cref="_namen"/>.
    /// </summary>
    private readonly TekenMasker[] _maskers;

    /// <summary>
    /// Het tekenmasker van <see cref="NeutraalAlfabet"/>, omdat eerdere vervangingen die tekens
    /// in de tekst kunnen brengen.
    /// </summary>
    private readonly TekenMasker _neutraleTekens;

    /// <summary>
    /// Maakt de vervanger.
    /// </summary>
    /// <param name="paren">Echte naam met neutrale naam.</param>
    public NaamVervanger(IReadOnlyList<(string Echt, string Neutraal)> paren) {
        var namen = new List<string>(paren.Count);
        var neutraal = new List<string>(paren.Count);
        var maskers = new List<TekenMasker>(paren.Count);
        foreach (var (naam, anoniem) in paren) {
            // Een lege naam zou Replace laten mislukken.
            if (string.IsNullOrEmpty(naam)) {
                continue;
            }
            namen.Add(naam);
            neutraal.Add(anoniem);
            maskers.Add(TekenMasker.Van(naam));
        }
        // Empty names were skipped, so Aantal can be smaller than the number of pairs passed in.
        _namen = [.. namen];
        _neutraal = [.. neutraal];
        _maskers = [.. maskers];
        _neutraleTekens = TekenMasker.Van(NeutraalAlfabet);
    }

    /// <summary>
    /// Het aantal namen dat vervangen kan worden.
    /// </summary>
    public int Aantal => _namen.Length;

    /// <summary>
    /// Vervangt elke bekende naam in de tekst door zijn neutrale naam.
    /// </summary>
    /// <param name="tekst">De tekst zoals de databron ze aanlevert.</param>
    /// <remarks>
    /// Een naam wordt alleen gezocht als al zijn tekens in de tekst of in het neutrale alfabet
    /// voorkomen.
    /// </remarks>
    public string Vervang(string tekst) {
        // The neutral alphabet is added because an earlier replacement can bring in characters the
        // original text lacked. A name that only appears after that replacement must not be
        // skipped.
        var beschikbaar = TekenMasker.Van(tekst).Met(_neutraleTekens);
        var uit = tekst;
        // Names are replaced in list order, and each later name is searched in the output of the
        // earlier ones.
        for (var i = 0; i < _namen.Length; i++) {
            // The mask is only a quick pre-check that avoids a scan: if a character is missing,
            // Replace could not match anyway. Passing does not mean the name occurs.
            if (_maskers[i].PastIn(beschikbaar)) {
                uit = uit.Replace(_namen[i], _neutraal[i], StringComparison.Ordinal);
            }
        }
        return uit;
    }

    /// <summary>
    /// De verzameling tekens van een tekst.
    /// <para>
    /// Tekens tot en met 255 krijgen elk een bit in vier <see cref="ulong"/>'s; voor alle
    /// andere tekens samen is er één vlag.
    /// </para>
    /// </summary>
    private readonly struct TekenMasker {
        private readonly ulong _lat0;
        private readonly ulong _lat1;
        private readonly ulong _lat2;
        private readonly ulong _lat3;
        private readonly bool _buitenLatin1;

        public TekenMasker(ulong lat0, ulong lat1, ulong lat2, ulong lat3, bool buitenLatin1) {
            _lat0 = lat0;
            _lat1 = lat1;
            _lat2 = lat2;
            _lat3 = lat3;
            _buitenLatin1 = buitenLatin1;
        }

        /// <summary>
        /// De verzameling tekens van een naam of alfabet.
        /// </summary>
        /// <param name="tekst">De naam of het alfabet.</param>
        public static TekenMasker Van(string tekst) {
            ulong lat0 = 0;
            ulong lat1 = 0;
            ulong lat2 = 0;
            ulong lat3 = 0;
            var buitenLatin1 = false;
            foreach (var teken in tekst) {
                // All characters above 255 share one flag, so the test is coarse for them but
                // never skips a real match.
                if (teken > byte.MaxValue) {
                    buitenLatin1 = true;
                    continue;
                }
                // For example, 'A' (65) gives 65 >> 6 = 1 and 65 & 63 = 1, so bit 1 of _lat1 is
                // set.
                var bit = 1UL << (teken & 63);
                switch (teken >> 6) {
                case 0: lat0 |= bit; break;
                case 1: lat1 |= bit; break;
                case 2: lat2 |= bit; break;
                default: lat3 |= bit; break;
                }
            }
            return new TekenMasker(lat0, lat1, lat2, lat3, buitenLatin1);
        }

        /// <summary>
        /// De vereniging met een andere verzameling.
        /// </summary>
        public TekenMasker Met(TekenMasker ander)
            => new(_lat0 | ander._lat0, _lat1 | ander._lat1, _lat2 | ander._lat2, _lat3 | ander._lat3, _buitenLatin1 || ander._buitenLatin1);

        /// <summary>
        /// Of alle tekens van deze naam in <paramref name="beschikbaar"/> voorkomen.
        /// </summary>
        public bool PastIn(TekenMasker beschikbaar)
            => (_lat0 & ~beschikbaar._lat0) is 0
            && (_lat1 & ~beschikbaar._lat1) is 0
            && (_lat2 & ~beschikbaar._lat2) is 0
            && (_lat3 & ~beschikbaar._lat3) is 0
            && (!_buitenLatin1 || beschikbaar._buitenLatin1);
    }
}
