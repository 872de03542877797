using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace Alrevex.Import.Uitwissel
{
    internal static class CexfGroteGetallen
    {
        /// <summary>
        /// De hoogste integer die binary64 nog exact kan weergeven.
        /// </summary>
        internal const long Grens = 9_007_199_254_740_991L;

        internal static bool Past(long waarde) => waarde is >= int.MinValue and <= int.MaxValue;

        /// <summary>
        /// Used for a parent sequence whose subject reference is not a number, so no per-subject
        /// numbering applies: any readable sequence outside int range is clamped, e.g. 5000000000
        /// becomes 2147483647 and -5000000000 becomes -1, with no map back to the original. Returns
        /// false when the field is missing, not numeric or already fits.
        /// </summary>
        internal static bool VervangVolgnummerZonderDoel(JsonObject verwijzing)
        {
            if (!Waarde(verwijzing["sequence"], out var waarde) || Past(waarde))
            {
                return false;
            }

            verwijzing["sequence"] = Getal(waarde > 0 ? int.MaxValue : -1);
            return true;
        }

        /// <summary>
        /// Builds a number node by parsing invariant-culture text, so the result is a plain JSON
        /// number whatever the current culture.
        /// </summary>
        internal static JsonNode Getal(long waarde)
        {
            return JsonNode.Parse(waarde.ToString(CultureInfo.InvariantCulture))!;
        }

        /// <summary>
        /// Succeeds only for JSON number values, and the out value is 0 on failure. Integers in
        /// long range are read directly, even beyond Grens. Other number texts go to
        /// UitwisselLezer.ProbeerBinary64Geheel and are accepted only within ±Grens, where the cast
        /// to long is exact.
        /// </summary>
        internal static bool Waarde(JsonNode? knoop, out long waarde)
        {
            waarde = 0;
            if (knoop is not JsonValue jsonWaarde || jsonWaarde.GetValueKind() != JsonValueKind.Number)
            {
                return false;
            }

            if (jsonWaarde.TryGetValue(out waarde))
            {
                return true;
            }

            // Niet als long leesbaar: probeer het getal als geheel binary64.
            if (!UitwisselLezer.ProbeerBinary64Geheel(
                    jsonWaarde.ToJsonString(),
                    out var binary64)
                || Math.Abs(binary64) > Grens)
            {
                return false;
            }

            waarde = (long)binary64;
            return true;
        }

        internal sealed class TussenNummers
        {
            private readonly HashSet<long> _gebruikt = new();
            /// <summary>
            /// Values outside int range but within ±Grens; anything beyond Grens is ignored and
            /// never replaced.
            /// </summary>
            private readonly SortedSet<long> _groot = new();
            private readonly Dictionary<long, int> _toegewezen = new();
            private readonly bool _positief;

            public TussenNummers(bool positief = false) => _positief = positief;

            public void Zie(JsonNode? knoop)
            {
                if (!Waarde(knoop, out var waarde))
                {
                    return;
                }

                if (Past(waarde))
                {
                    _gebruikt.Add(waarde);
                }
                else if (waarde is >= -Grens and <= Grens)
                {
                    _groot.Add(waarde);
                }
            }

            public void Wijs()
            {
                if (_positief)
                {
                    // Negative big values are visited in ascending order, so the most negative one
                    // gets the first free slot counting down from -1.
                    long negatief = -1;
                    foreach (var waarde in _groot.Where(w => w < 0).ToList())
                    {
                        while (_gebruikt.Contains(negatief))
                        {
                            negatief--;
                        }

                        _toegewezen[waarde] = (int)negatief;
                        _gebruikt.Add(negatief);
                        negatief--;
                    }
                }

                // Counting goes down from int.MaxValue over big values in descending order.
                // Example without _positief, with 2147483647 already used and big values
                // -3000000000, 5000000000 and 6000000000: 6000000000 gets 2147483646, 5000000000
                // gets 2147483645 and -3000000000 gets 2147483644. With _positief, -3000000000
                // gets -1 instead, if -1 is free.
                long positief = int.MaxValue;
                foreach (var waarde in _groot.Reverse().Where(w => !_positief || w > 0))
                {
                    while (_gebruikt.Contains(positief))
                    {
                        positief--;
                    }

                    _toegewezen[waarde] = (int)positief;
                    _gebruikt.Add(positief);
                    positief--;
                }
            }

            public int? TussenVoor(long waarde) =>
                _toegewezen.TryGetValue(waarde, out var tussen) ? tussen : null;

            public bool Vervang(JsonObject doel, string veld)
            {
                if (!Waarde(doel[veld], out var waarde) || !_toegewezen.TryGetValue(waarde, out var tussen))
                {
                    return false;
                }

                doel[veld] = Getal(tussen);
                return true;
            }

            public IReadOnlyDictionary<int, long> TussenNaarOorspronkelijk() =>
                _toegewezen.ToDictionary(paar => paar.Value, paar => paar.Key);
        }
    }

    /// <summary>
    /// Wijst deterministisch vervangende int-waarden toe aan te grote ids en volgnummers.
    /// </summary>
    internal sealed class CexfGroteGetallenPlan
    {
        /// <summary>
        /// Shared empty collector returned for subjects without their own sequence numbering. It
        /// never sees values, so lookups on it find nothing and Vervang leaves fields alone.
        /// </summary>
        private static readonly CexfGroteGetallen.TussenNummers GeenVolgnummers = new(positief: true);
        private readonly CexfGroteGetallen.TussenNummers _subjectIds = new();
        private readonly CexfGroteGetallen.TussenNummers _mapIds = new();
        /// <summary>
        /// Per-subject sequence numbering keyed by the original subject id, created only for
        /// subjects that have a big sequence somewhere.
        /// </summary>
        private readonly Dictionary<long, CexfGroteGetallen.TussenNummers> _volgnummers = new();
        private readonly Dictionary<(int SubjectId, int Volgnummer), long> _groteVolgnummers = new();
        private readonly Dictionary<(int SubjectId, int Volgnummer), long> _volgnummerOorspronkelijk = new();

        private CexfGroteGetallenPlan()
        {
        }

        /// <summary>
        /// Builds a new record on each read. The subject and folder maps are freshly built
        /// inverses, while the two sequence maps are the live dictionaries, so _groteVolgnummers
        /// reflects only the VervangSubject calls made so far.
        /// </summary>
        public CexfGroteIds Ids => new(
            _subjectIds.TussenNaarOorspronkelijk(),
            _mapIds.TussenNaarOorspronkelijk(),
            _groteVolgnummers,
            _volgnummerOorspronkelijk);

        public static CexfGroteGetallenPlan Bouw(
            CexfKop kop,
            Func<long, Stream> openOpOffset,
            int voorbewerktBuffer = 64 * 1024,
            int jsonBuffer = 64 * 1024,
            CancellationToken ct = default)
        {
            var plan = new CexfGroteGetallenPlan();
            // Original ids of subjects whose own chart sequence, or a parent sequence pointing to
            // them, is big.
            var metGrootVolgnummer = new HashSet<long>();

            if (kop.FoldersBegin >= 0)
            {
                CexfArrayLezer.LeesElementen(
                    openOpOffset,
                    kop.FoldersBegin,
                    ruw =>
                    {
                        ct.ThrowIfCancellationRequested();
                        if (JsonNode.Parse(ruw) is JsonObject map)
                        {
                            plan.ZieMap(map);
                        }
                    },
                    voorbewerktBuffer,
                    jsonBuffer);
            }

            if (kop.SubjectsBegin >= 0)
            {
                CexfArrayLezer.LeesElementen(
                    openOpOffset,
                    kop.SubjectsBegin,
                    ruw =>
                    {
                        ct.ThrowIfCancellationRequested();
                        if (JsonNode.Parse(ruw) is JsonObject subject)
                        {
                            plan.ZieSubject(subject, metGrootVolgnummer);
                        }
                    },
                    voorbewerktBuffer,
                    jsonBuffer);
            }

            plan._subjectIds.Wijs();
            plan._mapIds.Wijs();

            if (metGrootVolgnummer.Count > 0 && kop.SubjectsBegin >= 0)
            {
                foreach (var id in metGrootVolgnummer)
                {
                    // Positive mode keeps each sequence's sign.
                    plan._volgnummers[id] = new(positief: true);
                }

                CexfArrayLezer.LeesElementen(
                    openOpOffset,
                    kop.SubjectsBegin,
                    ruw =>
                    {
                        ct.ThrowIfCancellationRequested();
                        if (JsonNode.Parse(ruw) is JsonObject subject)
                        {
                            plan.ZieVolgnummers(subject);
                        }
                    },
                    voorbewerktBuffer,
                    jsonBuffer);

                foreach (var getallen in plan._volgnummers.Values)
                {
                    getallen.Wijs();
                }
            }

            plan.LegVolgnummerOorspronkelijkVast();
            return plan;
        }

        /// <summary>
        /// Elements that are not objects are returned re-serialized but otherwise unchanged.
        /// </summary>
        public byte[] VervangMap(ReadOnlySpan<byte> ruw)
        {
            var knoop = JsonNode.Parse(ruw);
            if (knoop is JsonObject map)
            {
                VervangMap(map);
            }

            return NaarBytes(knoop);
        }

        /// <summary>
        /// The non-short-circuit | makes sure parentId is replaced even when id already was.
        /// </summary>
        public bool VervangMap(JsonObject map) =>
            _mapIds.Vervang(map, "id")
            | _mapIds.Vervang(map, "parentId");

        public byte[] VervangSubject(ReadOnlySpan<byte> ruw)
        {
            var knoop = JsonNode.Parse(ruw);
            if (knoop is JsonObject subject)
            {
                VervangSubject(subject);
            }

            return NaarBytes(knoop);
        }

        /// <summary>
        /// The original id is captured before id is overwritten, because per-subject sequence
        /// numbering is keyed by the original value.
        /// </summary>
        public bool VervangSubject(JsonObject subject)
        {
            var vervangen = false;
            var oorspronkelijkId = CexfGroteGetallen.Waarde(subject["id"], out var waarde) ? (long?)waarde : null;
            vervangen |= _subjectIds.Vervang(subject, "id");
            vervangen |= _mapIds.Vervang(subject, "folderId");

            if (subject["charts"] is not JsonArray charts) charts = new();

            foreach (var chart in charts.OfType<JsonObject>())
            {
                if (oorspronkelijkId is { } onderwerpId)
                {
                    // Runs before the sequence is replaced, so the original is still readable.
                    // subject["id"] now holds the replaced id, so the key matches what readers of
                    // the rewritten document see.
                    if (CexfGroteGetallen.Waarde(chart["sequence"], out var oorspronkelijk)
                        && oorspronkelijk is > int.MaxValue and <= CexfGroteGetallen.Grens
                        && subject["id"] is JsonValue subjectWaarde
                        && subjectWaarde.TryGetValue(out int subjectId)
                        && VolgnummersVan(onderwerpId).TussenVoor(oorspronkelijk) is { } tussen)
                    {
                        _groteVolgnummers[(subjectId, tussen)] = oorspronkelijk;
                    }

                    vervangen |= VolgnummersVan(onderwerpId).Vervang(chart, "sequence");
                }

                if (chart["parents"] is not JsonArray parents) parents = new();

                foreach (var parent in parents.OfType<JsonObject>())
                {
                    // Captures the referenced subject's original id before it is replaced, to find
                    // that subject's sequence numbering.
                    var bronId = CexfGroteGetallen.Waarde(parent["subject"], out waarde) ? (long?)waarde : null;
                    vervangen |= _subjectIds.Vervang(parent, "subject");
                    if (bronId is { } id)
                    {
                        vervangen |= VolgnummersVan(id).Vervang(parent, "sequence");
                    }
                    else
                    {
                        // Without a numeric subject reference there is no numbering to use, so a
                        // big sequence is clamped instead.
                        vervangen |= CexfGroteGetallen.VervangVolgnummerZonderDoel(parent);
                    }
                }
            }

            return vervangen;
        }

        /// <summary>
        /// A top-level JSON null parses to a null node and is written back as null.
        /// </summary>
        private static byte[] NaarBytes(JsonNode? knoop)
        {
            return Encoding.UTF8.GetBytes(knoop?.ToJsonString() ?? "null");
        }

        /// <summary>
        /// Subjects with no big sequence fall back to the shared empty collector.
        /// </summary>
        private CexfGroteGetallen.TussenNummers VolgnummersVan(long subjectId) =>
            _volgnummers.TryGetValue(subjectId, out var volgnummers)
                ? volgnummers
                : GeenVolgnummers;

        private void ZieMap(JsonObject map)
        {
            _mapIds.Zie(map["id"]);
            _mapIds.Zie(map["parentId"]);
        }

        private void ZieSubject(JsonObject subject, HashSet<long> metGrootVolgnummer)
        {
            _subjectIds.Zie(subject["id"]);
            _mapIds.Zie(subject["folderId"]);
            var subjectIdBestaat = CexfGroteGetallen.Waarde(subject["id"], out var subjectId);
            if (subject["charts"] is not JsonArray charts) charts = new();

            foreach (var chart in charts.OfType<JsonObject>())
            {
                if (subjectIdBestaat && IsGroot(chart["sequence"]))
                {
                    metGrootVolgnummer.Add(subjectId);
                }

                if (chart["parents"] is not JsonArray parents) parents = new();

                foreach (var parent in parents.OfType<JsonObject>())
                {
                    _subjectIds.Zie(parent["subject"]);
                    if (CexfGroteGetallen.Waarde(parent["subject"], out var bronId)
                        && IsGroot(parent["sequence"]))
                    {
                        metGrootVolgnummer.Add(bronId);
                    }
                }
            }
        }

        private void ZieVolgnummers(JsonObject subject)
        {
            var subjectIdBestaat = CexfGroteGetallen.Waarde(subject["id"], out var subjectId);
            if (subject["charts"] is not JsonArray charts) charts = new();

            foreach (var chart in charts.OfType<JsonObject>())
            {
                if (subjectIdBestaat && _volgnummers.TryGetValue(subjectId, out var volgnummers))
                {
                    volgnummers.Zie(chart["sequence"]);
                }

                if (chart["parents"] is not JsonArray parents) parents = new();

                foreach (var parent in parents.OfType<JsonObject>())
                {
                    if (CexfGroteGetallen.Waarde(parent["subject"], out var bronId)
                        && _volgnummers.TryGetValue(bronId, out var bron))
                    {
                        bron.Zie(parent["sequence"]);
                    }
                }
            }
        }

        /// <summary>
        /// Matches exactly the values TussenNummers keeps in its big set.
        /// </summary>
        private static bool IsGroot(JsonNode? knoop) =>
            CexfGroteGetallen.Waarde(knoop, out var waarde)
            && !CexfGroteGetallen.Past(waarde)
            && waarde is >= -CexfGroteGetallen.Grens and <= CexfGroteGetallen.Grens;

        /// <summary>
        /// Example: if 9000000000 is the only big subject id and no subject uses 2147483647, it
        /// becomes 2147483647. With chart sequences 2147483647 and 3000000000, the latter gets
        /// 2147483646, and the entry (2147483647, 2147483646) maps back to 3000000000. Subjects
        /// whose id is beyond Grens have no int id and are skipped.
        /// </summary>
        private void LegVolgnummerOorspronkelijkVast()
        {
            foreach (var (subjectId, volgnummers) in _volgnummers)
            {
                var passendId = CexfGroteGetallen.Past(subjectId)
                    ? (int)subjectId
                    : _subjectIds.TussenVoor(subjectId);
                if (passendId is not int tussenSubjectId)
                {
                    continue;
                }

                foreach (var (tussen, oorspronkelijk) in volgnummers.TussenNaarOorspronkelijk())
                {
                    _volgnummerOorspronkelijk[(tussenSubjectId, tussen)] = oorspronkelijk;
                }
            }
        }
    }
}
