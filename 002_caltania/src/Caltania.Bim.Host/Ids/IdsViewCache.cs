/*
 * Caches a single model read with the document, mapping, schema version, probe set and per-pair
 * scope answers it was made for, stamped with a generation number. Invalidate bumps the generation
 * and drops the entry. Store discards reads whose captured generation is no longer current, so
 * callers take Generation before reading and pass it back. Before reading, ProbesToRead and
 * ScopeToRead widen the request to cover everything the cached entry covered. Find returns the
 * entry only when every key still matches, and records the reason for the outcome in LastMiss. The
 * entry reference is swapped under a lock, while the generation uses Interlocked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Caltania.Bim.Ids;
using Caltania.Bim.Ids.V1;

namespace Caltania.Bim.Host.Ids
{
    public sealed class IdsViewCache
    {
        // Grid and export must derive from the SAME sample.
        private long _generation;
        private readonly object _gate = new();
        private CacheEntry? _owned = null;
        private string _lastMiss = Strings.Cache_Empty;

        public void Invalidate()
        {
            // If a concurrent Store slips in an entry after this, that entry carries the old
            // generation, so lookups still treat it as stale.
            Interlocked.Increment(ref _generation);
            lock (_gate) _owned = null;
        }

        // Wraps scope so that each (class, property) pair it answers is recorded
        // in asked. When scope is null nothing is recorded.
        public static Func<string, string, bool>? Recording(
            Func<string, string, bool>? scope,
            out IDictionary<(string ClassName, string PropertyKey), bool>? asked)
        {
            if (scope is null) { asked = null; return null; }
            var record = new Dictionary<(string ClassName, string PropertyKey), bool>();
            asked = record;
            return (cls, key) =>
            {
                var k = (cls, key);
                // Each pair is asked of scope once, and later calls reuse that answer. The record
                // therefore keeps both true and false answers, and Find relies on the false ones.
                if (!record.TryGetValue(k, out var already))
                {
                    already = scope(cls, key);
                    record[k] = already;
                }
                return already;
            };
        }

        public string LastMiss
        {
            get => _lastMiss;
            private set => _lastMiss = value;
        }

        public long Generation => Interlocked.Read(ref _generation);

        public void Store(
            object? document, long generation, object? mapping, string? version,
            IEnumerable<string> probes,
            IDictionary<(string ClassName, string PropertyKey), bool>? asked,
            IdsModelRead? read)
        {
            // Failed reads have no view, so they are never cached.
            if (document is null || read?.View is null) return;
            if (generation != Generation) return;
            // Probes and answers are copied, so later changes to the caller's collections do not
            // alter the entry.
            lock (_gate)
                _owned = new CacheEntry(
                    document, generation, mapping, version,
                    new HashSet<string>(probes, StringComparer.Ordinal),
                    asked is null ? null : new Dictionary<(string ClassName, string PropertyKey), bool>(asked),
                    read);
        }

        // Combine the owned sample's exact probes with the current request so a
        // hit reuses one read for both grid and export.
        public IReadOnlyCollection<string> ProbesToRead(
            object? document, object? mapping, string? version,
            IEnumerable<string> probes)
        {
            CacheEntry? owned;
            lock (_gate) owned = _owned;
            var union = new HashSet<string>(probes, StringComparer.Ordinal);
            if (owned is not null && owned.Generation == Generation
                && Equals(owned.Document, document) && Equals(owned.Mapping, mapping)
                && string.Equals(owned.Version, version, StringComparison.Ordinal))
            {
                // For example, a request for {b} against a matching entry holding {a, b} reads {a,
                // b}.
                union.UnionWith(owned.Probes);
            }
            // Ordinal ordering gives equal sets the same sequence.
            return union.OrderBy(static s => s, StringComparer.Ordinal).ToList();
        }

        // When an owned sample exists, use it plus the caller scope. Cache miss
        // paths with no prior owned sample keep their original unfiltered behavior.
        public Func<string, string, bool>? ScopeToRead(
            object? document, object? mapping, string? version,
            Func<string, string, bool>? scope)
        {
            if (scope is null) return null;
            CacheEntry? baseline;
            lock (_gate) baseline = _owned;
            var owned = baseline?.Asked;
            // Without recorded answers, or when any key differs, the caller's scope is returned
            // unchanged.
            if (owned is null) return scope;
            if (baseline!.Generation != Generation
                || !Equals(baseline.Document, document)
                || !Equals(baseline.Mapping, mapping)
                || !string.Equals(baseline.Version, version, StringComparison.Ordinal))
            {
                return scope;
            }
            // A pair is read if the current scope wants it or the cached read used it. For
            // example, if the cached read used (Wall, Name) and the new scope wants only (Door,
            // Name), both pairs are read.
            return (cls, key) => scope(cls, key) || (owned.TryGetValue((cls, key), out var used) && used);
        }

        public IdsModelRead? Find(
            object? document, object? mapping, string? version,
            IEnumerable<string> probes,
            Func<string, string, bool>? scope)
        {
            CacheEntry? owned;
            lock (_gate) owned = _owned;
            // Checks run in order, and the first failing check names the miss. The requested
            // probes need only be a subset of the stored ones. When answers were recorded, a null
            // scope always misses. Otherwise, a miss occurs if any pair answered false before is
            // now wanted.
            var miss =
                owned is null ? Strings.Cache_Empty :
                owned.Generation != Generation ? Strings.Cache_Stale :
                !Equals(owned.Document, document) ? Strings.Cache_DocumentDiffers :
                !Equals(owned.Mapping, mapping) ? Strings.Cache_MappingDiffers :
                !string.Equals(owned.Version, version, StringComparison.Ordinal) ? Strings.Cache_SchemaMismatch :
                !probes.All(owned.Probes.Contains) ? Strings.Cache_MissingProbe :
                owned.Asked is { } asked
                    // The read skipped a pair the live selection now wants.
                    && (scope is null || asked.Any(pair => !pair.Value && scope(pair.Key.ClassName, pair.Key.PropertyKey)))
                    ? Strings.Cache_ScopeDiffers
                    : Strings.Cache_Hit;
            LastMiss = miss;
            // A hit implies the entry was non-null.
            return miss != Strings.Cache_Hit ? null : owned!.Read;
        }

        private sealed record CacheEntry(
            object Document, long Generation, object? Mapping, string? Version,
            HashSet<string> Probes,
            Dictionary<(string ClassName, string PropertyKey), bool>? Asked,
            IdsModelRead Read);
    }
}
