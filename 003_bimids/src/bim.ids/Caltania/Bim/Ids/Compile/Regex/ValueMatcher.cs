/*
 * Compiles a pattern into a deterministic automaton and tests whole strings against it. Compile
 * parses the pattern, and NfaBuilder turns the tree into a nondeterministic automaton with
 * set-labelled and empty edges. Build then runs subset construction from the start state's epsilon
 * closure, giving each reached subset a dense id in the order it is found. Each resulting state
 * stores sorted, non-overlapping code point ranges with their target states, which IsMatch walks
 * by binary search from state 0. The caps on NFA states, DFA subsets and, through the parser,
 * repeat counts throw PatternException when exceeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using App.Validation;

namespace Annotations
{
    internal sealed class DfaMatcher
    {
        /// <summary>
        /// Cap on NFA states, checked as a literal in AddState. A repeat copies its inner fragment
        /// once per count, so nesting grows fast: (a{100}){100} needs about 20,200 states and
        /// throws.
        /// </summary>
        public const int MaxStates = 20000;

        /// <summary>
        /// Cap on DFA subsets, checked as a literal in GetOrAddSubset.
        /// </summary>
        public const int MaxSubsets = 2000;

        /// <summary>
        /// For each DFA state, the ascending range starts. rangeEnds and rangeTargets are parallel
        /// arrays holding each range's inclusive end and its target state.
        /// </summary>
        private readonly int[][] rangeStarts;

        private readonly int[][] rangeEnds;

        private readonly int[][] rangeTargets;

        /// <summary>
        /// Whether each DFA state contains the NFA accept state; its length is the state count.
        /// </summary>
        private readonly bool[] accepting;

        private DfaMatcher(int[][] starts, int[][] ends, int[][] targets, bool[] acceptingStates)
        {
            rangeStarts = starts;
            rangeEnds = ends;
            rangeTargets = targets;
            accepting = acceptingStates;
        }

        public int StateCount()
        {
            return accepting.Length;
        }

        /// <summary>
        /// The fragment's start seeds the first subset, and its end is the single NFA accept state.
        /// </summary>
        public static DfaMatcher Compile(string pattern)
        {
            PatternNode root = PatternParser.Parse(pattern);
            NfaBuilder builder = new NfaBuilder();
            var fragment = builder.BuildFragment(root);
            int start = fragment.Item1;
            int accept = fragment.Item2;
            return Build(builder, start, accept);
        }

        /// <summary>
        /// Matches the whole text, not a substring. It starts at state 0, the id of the start
        /// subset, and accepts only if the state after the last code point is accepting. Empty text
        /// just checks accepting[0].
        /// </summary>
        public bool IsMatch(string text)
        {
            var state = 0;
            for (var index = 0; index < text.Length; index++)
            {
                var codePoint = (int)text[index];
                // Surrogate pairs are decoded the same way as in the parser, so ranges above
                // U+FFFF line up with the input. A lone surrogate is stepped as its own value.
                if (char.IsHighSurrogate(text[index]) && index + 1 < text.Length && char.IsLowSurrogate(text[index + 1]))
                {
                    codePoint = char.ConvertToUtf32(text[index], text[index + 1]);
                    index++;
                }
                state = this.Step(state, codePoint);
                // -1 means there is no transition, so matching stops early.
                if (state < 0)
                {
                    return false;
                }
            }
            return accepting[state];
        }

        /// <summary>
        /// Finds the last range whose start is &lt;= codePoint by binary search; high ends on that
        /// index. With starts [48, 65] and ends [57, 90], 70 gives index 1 and 70 &lt;= 90, so
        /// range 1's target is returned. 60 gives index 0, but 60 &gt; 57, so -1 is returned.
        /// </summary>
        private int Step(int state, int codePoint)
        {
            var starts = rangeStarts[state];
            var low = 0;
            var high = starts.Length - 1;
            while (low <= high)
            {
                // Shift binds more loosely than +, so this is the midpoint (low + high) / 2.
                int middle = low + high >> 1;
                if (starts[middle] <= codePoint)
                {
                    low = middle + 1;
                }
                else
                {
                    high = middle - 1;
                }
            }
            // high < 0 means the code point lies below the first range.
            if (high < 0 || codePoint > rangeEnds[state][high])
            {
                return -1;
            }
            return rangeTargets[state][high];
        }

        /// <summary>
        /// table.Subsets grows while the loop runs, so the loop ends only once no new subset
        /// appears. Each subset's transitions are computed when the loop reaches its index.
        /// </summary>
        private static DfaMatcher Build(NfaBuilder builder, int start, int accept)
        {
            SubsetTable table = default(SubsetTable);
            table.SubsetIds = new Dictionary<int[], int>(IntArrayComparer.Instance);
            table.Subsets = new List<int[]>();
            List<int[]> allStarts = new List<int[]>();
            List<int[]> allEnds = new List<int[]>();
            List<int[]> allTargets = new List<int[]>();
            List<bool> allAccepting = new List<bool>();
            // The start closure is added first and gets id 0, which IsMatch relies on.
            GetOrAddSubset(builder.EpsilonClosure(new[] { start }), ref table);
            for (int subset = 0; subset < table.Subsets.Count; subset++)
            {
                // Pools the labelled edges of every NFA state in the subset.
                List<(CodePointRanges, int)> transitions = new List<(CodePointRanges, int)>();
                foreach (int state in table.Subsets[subset])
                {
                    transitions.AddRange(builder.States[state]);
                }
                // Collects each range's start and end + 1. Between two consecutive sorted bounds,
                // every edge's set either covers the whole interval or misses it, so testing the
                // interval's low end is enough.
                List<int> bounds = new List<int>();
                foreach ((CodePointRanges ranges, int _) in transitions)
                {
                    for (int range = 0; range < ranges.RangeCount(); range++)
                    {
                        bounds.Add(ranges.StartOf(range));
                        bounds.Add(ranges.EndOf(range) + 1);
                    }
                }
                bounds.Sort();
                List<int> starts = new List<int>();
                List<int> ends = new List<int>();
                List<int> targets = new List<int>();
                // For example, edges [a-z]->1 and [m-p]->2 give bounds 97, 109, 113 and 123. The
                // intervals are 97-108 {1}, 109-112 {1,2} and 113-122 {1}. The first and last
                // reach the same subset but are not adjacent, so they stay separate.
                for (int bound = 0; bound + 1 < bounds.Count; bound++)
                {
                    int low = bounds[bound];
                    int high = bounds[bound + 1] - 1;
                    // Duplicate bounds produce empty intervals, which are skipped here.
                    if (high >= low)
                    {
                        List<int> next = new List<int>();
                        foreach ((var ranges, int target) in transitions)
                        {
                            if (ranges.Contains(low))
                            {
                                next.Add(target);
                            }
                        }
                        // An interval covered by no edge gets no entry, which Step then reports as
                        // -1.
                        if (next.Count == 0)
                        {
                            continue;
                        }
                        int targetSubset = GetOrAddSubset(builder.EpsilonClosure(next), ref table);
                        int last = starts.Count - 1;
                        // Merges with the previous range when the two are contiguous and lead to
                        // the same subset, which keeps the table small.
                        if (last >= 0 && targets[last] == targetSubset && ends[last] + 1 == low)
                        {
                            ends[last] = high;
                        }
                        else
                        {
                            starts.Add(low);
                            ends.Add(high);
                            targets.Add(targetSubset);
                        }
                    }
                }
                allStarts.Add(starts.ToArray());
                allEnds.Add(ends.ToArray());
                allTargets.Add(targets.ToArray());
                // Closures are sorted, so a binary search can find the accept state.
                allAccepting.Add(Array.BinarySearch(table.Subsets[subset], accept) >= 0);
            }
            return new DfaMatcher(allStarts.ToArray(), allEnds.ToArray(), allTargets.ToArray(), allAccepting.ToArray());
        }

        /// <summary>
        /// Returns the id of an already-seen subset with equal content, or assigns the next dense
        /// id. Content equality works because closures are sorted arrays. Once 2000 subsets exist,
        /// any new one throws.
        /// </summary>
        private static int GetOrAddSubset(int[] subset, ref SubsetTable table)
        {
            int id;
            if (table.SubsetIds.TryGetValue(subset, out id))
            {
                return id;
            }
            if (table.Subsets.Count >= 2000)
            {
                throw new PatternException(Resources.StringTable.LookupString143());
            }
            table.SubsetIds[subset] = table.Subsets.Count;
            table.Subsets.Add(subset);
            return table.Subsets.Count - 1;
        }

        /// <summary>
        /// Builds a Thompson-style NFA: states holds each state's set-labelled edges and epsilons
        /// its empty edges, two lists kept index-aligned.
        /// </summary>
        private sealed class NfaBuilder
        {
            public List<List<ValueTuple<CodePointRanges, int>>> States
            {
                get
                {
                    return states;
                }
            }

            /// <summary>
            /// Adds the state to both lists so their indices match, and throws once 20000 states
            /// exist.
            /// </summary>
            private int AddState()
            {
                if (States.Count >= 20000)
                {
                    throw new PatternException(Resources.StringTable.LookupString143());
                }
                States.Add(new List<ValueTuple<CodePointRanges, int>>());
                epsilons.Add(new List<int>());
                return States.Count - 1;
            }

            private void AddEpsilon(int from, int to)
            {
                epsilons[from].Add(to);
            }

            /// <summary>
            /// Returns a fragment's start and end states. The returned end has no outgoing edges,
            /// so callers can attach empty edges to it freely.
            /// </summary>
            public ValueTuple<int, int> BuildFragment(PatternNode node)
            {
                switch (node)
                {
                    case LiteralNode literal:
                        int literalStart = AddState();
                        int literalEnd = AddState();
                        // An empty set gets no edge, so the fragment can never reach its end and
                        // matches nothing.
                        if (!literal.CharSet().IsEmpty())
                        {
                            States[literalStart].Add((literal.CharSet(), literalEnd));
                        }
                        return (literalStart, literalEnd);
                    // Chains the parts with empty edges from a fresh start. With no parts, start
                    // equals end and the fragment matches empty text.
                    case ConcatNode concat:
                        int concatStart = AddState();
                        int concatEnd = concatStart;
                        IReadOnlyList<PatternNode> parts = concat.Parts();
                        for (int i = 0; i < parts.Count; i++)
                        {
                            var part = BuildFragment(parts[i]);
                            int partStart = part.Item1;
                            int partEnd = part.Item2;
                            AddEpsilon(concatEnd, partStart);
                            concatEnd = partEnd;
                        }
                        return (concatStart, concatEnd);
                    // A fresh start and end are joined to every option by empty edges.
                    case AlternationNode alternation:
                        int alternationStart = AddState();
                        int alternationEnd = AddState();
                        IReadOnlyList<PatternNode> options = alternation.Options();
                        for (int i = 0; i < options.Count; i++)
                        {
                            var option = BuildFragment(options[i]);
                            int optionStart = option.Item1;
                            int optionEnd = option.Item2;
                            AddEpsilon(alternationStart, optionStart);
                            AddEpsilon(optionEnd, alternationEnd);
                        }
                        return (alternationStart, alternationEnd);
                    // Builds a separate copy of the inner fragment for each required repetition.
                    // It then adds either a loop (unbounded) or max - min optional copies, each
                    // preceded by an empty edge that skips to the end. For {2,4} this gives two
                    // chained copies and two optional ones, with bypass edges after copy 2 and
                    // copy 3 and a final edge after copy 4.
                    case RepeatNode repeat:
                        int repeatStart = AddState();
                        int current = repeatStart;
                        for (int i = 0; i < repeat.MinCount(); i++)
                        {
                            var copy = BuildFragment(repeat.Inner());
                            int copyStart = copy.Item1;
                            int copyEnd = copy.Item2;
                            AddEpsilon(current, copyStart);
                            current = copyEnd;
                        }
                        int repeatEnd = AddState();
                        // In the unbounded case, the loop state can enter the body, return to
                        // itself after it, or exit, which allows zero or more extra copies.
                        if (repeat.MaxCount() < 0)
                        {
                            int loop = AddState();
                            AddEpsilon(current, loop);
                            var body = BuildFragment(repeat.Inner());
                            int bodyStart = body.Item1;
                            int bodyEnd = body.Item2;
                            AddEpsilon(loop, bodyStart);
                            AddEpsilon(bodyEnd, loop);
                            AddEpsilon(loop, repeatEnd);
                            return (repeatStart, repeatEnd);
                        }
                        for (int i = repeat.MinCount(); i < repeat.MaxCount(); i++)
                        {
                            AddEpsilon(current, repeatEnd);
                            var optional = BuildFragment(repeat.Inner());
                            int optionalStart = optional.Item1;
                            int optionalEnd = optional.Item2;
                            AddEpsilon(current, optionalStart);
                            current = optionalEnd;
                        }
                        AddEpsilon(current, repeatEnd);
                        return (repeatStart, repeatEnd);
                    default:
                        throw new PatternException(Resources.StringTable.LookupString530());
                }
            }

            /// <summary>
            /// Depth-first search over empty edges, starting from and including the seeds; visited
            /// stops the cycles that repeat loops create. The result is sorted so that equal sets
            /// compare equal in IntArrayComparer and Build can binary-search it.
            /// </summary>
            public int[] EpsilonClosure(IEnumerable<int> seeds)
            {
                HashSet<int> visited = new HashSet<int>();
                Stack<int> pending = new Stack<int>();
                foreach (int seed in seeds)
                {
                    if (visited.Add(seed))
                    {
                        pending.Push(seed);
                    }
                }
                while (pending.Count > 0)
                {
                    List<int> targets = epsilons[pending.Pop()];
                    foreach (int target in targets)
                    {
                        if (visited.Add(target))
                        {
                            pending.Push(target);
                        }
                    }
                }
                int[] closure = visited.ToArray();
                Array.Sort(closure);
                return closure;
            }
            private readonly List<List<ValueTuple<CodePointRanges, int>>> states = new List<List<ValueTuple<CodePointRanges, int>>>();
            private readonly List<List<int>> epsilons = new List<List<int>>();
        }

        /// <summary>
        /// Compares subsets by content, so the dictionary finds an equal closure even when it was
        /// built as a new array. A null argument makes Equals return false.
        /// </summary>
        private sealed class IntArrayComparer : IEqualityComparer<int[]>
        {
            public static readonly IntArrayComparer Instance = new IntArrayComparer();

            public bool Equals(int[] x, int[] y)
            {
                if (x == null || y == null || x.Length != y.Length)
                {
                    return false;
                }
                for (int index = 0; index < x.Length; index++)
                {
                    if (x[index] != y[index]) {
                        return false;
                    }
                }
                return true;
            }

            /// <summary>
            /// An order-sensitive hash; arrays with equal elements in the same order hash the same,
            /// which keeps it consistent with Equals.
            /// </summary>
            public int GetHashCode(int[] obj)
            {
                int hash = 17;
                foreach (int value in obj)
                {
                    hash = hash * 31 + value;
                }
                return hash;
            }
        }

        /// <summary>
        /// Maps subsets to ids by content and ids back to subsets; it is passed by ref through
        /// GetOrAddSubset.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct SubsetTable
        {
            public Dictionary<int[], int> SubsetIds;

            public List<int[]> Subsets;
        }
    }
}
