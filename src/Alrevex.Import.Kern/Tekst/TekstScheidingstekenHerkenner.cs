namespace Alrevex.Import.Tekst;

/// <summary>Leest uit regels het vermoedelijke scheidingsteken van een tekstbestand.</summary>
public static class TekstScheidingstekenHerkenner
{
    /// <summary>De kandidaat-scheidingstekens.</summary>
    private static readonly char[] Kandidaten = [',', ';', '\t'];

    /// <summary>De telling voor een verkenner, die de regels van een bestand één voor één ziet.</summary>
    public sealed class Teller
    {
        // Per kandidaat hoe vaak elk kolomaantal voorkwam, en de volgorde waarin de aantallen
        // voor het eerst zijn voorgekomen, zodat een gelijke stand een vaste uitkomst krijgt in
        // plaats van de volgorde van een hash-opsomming.
        private readonly Dictionary<int, int>[] _frequenties =
        [
            new Dictionary<int, int>(),
            new Dictionary<int, int>(),
            new Dictionary<int, int>(),
        ];
        private readonly List<int>[] _volgorde = [new(), new(), new()];
        /// <summary>
        /// Index i refers to the same candidate in this array, _frequenties and _volgorde. The
        /// latter two are written out for exactly three, so a new candidate needs an entry in each.
        /// </summary>
        private readonly TekstIndeling.Gescheiden[] _indelingen =
            Kandidaten.Select(k => new TekstIndeling.Gescheiden(k, '"')).ToArray();
        private int _aantal;

        /// <summary>Telt de kolommen van een regel bij de kandidaat-indelingen.</summary>
        public void Voeg(string regel)
        {
            ArgumentNullException.ThrowIfNull(regel);
            // Blank and whitespace-only lines are skipped before counting, so they neither count
            // as a line nor lower the certainty.
            if (string.IsNullOrWhiteSpace(regel))
            {
                return;
            }
            _aantal++;
            for (var i = 0; i < _indelingen.Length; i++)
            {
                var kolommen = TekstRegelOntleder.Ontleed(regel, _indelingen[i]).Count;
                if (_frequenties[i].TryGetValue(kolommen, out var oud))
                {
                    _frequenties[i][kolommen] = oud + 1;
                }
                else
                {
                    _frequenties[i][kolommen] = 1;
                    _volgorde[i].Add(kolommen);
                }
            }
        }

        /// <summary>
        /// Het resultaat: het scheidingsteken waarvan de vaakst voorkomende kolomindeling het vaakst
        /// voorkwam; gaven alle getelde regels die indeling, dan wordt het zeker geacht. Splitst
        /// geen kandidaat in kolommen, dan is er geen aanwijzing.
        /// </summary>
        public TekstScheidingstekenVerkenning Resultaat()
        {
            if (_aantal == 0)
            {
                return new TekstScheidingstekenVerkenning(null, false);
            }
            // Bij gelijke stand wint de hogere kolomindeling. Een kandidaat die nooit in kolommen
            // splitst kan nooit winnen.
            (char kandidaat, int kolommen, int vaak)? beste = null;
            for (var i = 0; i < Kandidaten.Length; i++)
            {
                var topKolommen = 0;
                var topAantal = 0;
                foreach (var kolommen in _volgorde[i])
                {
                    var aantal = _frequenties[i][kolommen];
                    // Strict greater-than with first-seen order: among equally frequent column
                    // counts, the earliest seen one wins.
                    if (aantal > topAantal)
                    {
                        topKolommen = kolommen;
                        topAantal = aantal;
                    }
                }
                // A top count of one column means the candidate never split the lines.
                if (topKolommen <= 1)
                {
                    continue;
                }
                // With equal count and equal columns, the earlier candidate wins, so comma before
                // semicolon before tab.
                if (beste is null || topAantal > beste.Value.vaak ||
                    (topAantal == beste.Value.vaak && topKolommen > beste.Value.kolommen))
                {
                    beste = (Kandidaten[i], topKolommen, topAantal);
                }
            }
            return beste is null
                ? new TekstScheidingstekenVerkenning(null, false)
                : new TekstScheidingstekenVerkenning(beste.Value.kandidaat, beste.Value.vaak == _aantal);
        }
    }
}
