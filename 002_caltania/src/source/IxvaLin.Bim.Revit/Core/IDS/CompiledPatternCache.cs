/*
 * Compiles a pattern string into a deterministic automaton over Unicode code points and tests
 * whole strings against it. Compile hands the parsed tree to NfaBuilder, whose Emit creates
 * numbered states joined by range and epsilon edges. Build then runs subset construction: each
 * distinct sorted set of NFA states becomes one DFA state, numbered in discovery order, and state
 * 0 is the closure of the NFA start. Each DFA state keeps sorted, non-overlapping code point
 * ranges mapped to target states, and Matches walks these one code point at a time. MaxNfaStates
 * and MaxDfaStates cap the work by throwing PatternSyntaxException.
 */
#nullable enable
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Resources;
using Syntax;

namespace App.Xml
{
	internal sealed class CharDfa
	{
		/// <summary>
		/// A state is only an index into the two parallel edge lists, so NewState must grow both
		/// together to keep them aligned.
		/// </summary>
		private sealed class NfaBuilder
		{
			private readonly List<List<(RangeSet mask, int node)>> rangeEdges = new List<List<(RangeSet mask, int node)>>();

			private readonly List<List<int>> epsilonEdges = new List<List<int>>();

			public List<List<(RangeSet mask, int node)>> RangeEdges => rangeEdges;

			private int NewState()
			{
				// Counted repeats emit a fresh body copy per count, so nesting multiplies states;
				// this check stops construction at MaxNfaStates.
				if (RangeEdges.Count >= MaxNfaStates)
				{
					throw new PatternSyntaxException(StringTable.OE());
				}
				RangeEdges.Add(new List<(RangeSet mask, int node)>());
				epsilonEdges.Add(new List<int>());
				return RangeEdges.Count - 1;
			}

			private void AddEpsilon(int from, int to)
			{
				epsilonEdges[from].Add(to);
			}

			/// <summary>
			/// Returns the start and accept state of the fragment for node; fragments are joined
			/// only by epsilon edges, never by sharing states.
			/// </summary>
			public (int, int) Emit(PatternNode node)
			{
				if (node is SetNode setNode)
				{
					int start = NewState();
					int accept = NewState();
					// An empty set gets no edge, so accept is unreachable and the fragment matches
					// nothing.
					if (!setNode.Set.IsEmpty)
					{
						RangeEdges[start].Add((setNode.Set, accept));
					}
					return (start, accept);
				}
				if (node is SequenceNode sequenceNode)
				{
					int start = NewState();
					int current = start;
					foreach (PatternNode item in sequenceNode.Items)
					{
						(int, int) part = Emit(item);
						int partStart = part.Item1;
						int partAccept = part.Item2;
						AddEpsilon(current, partStart);
						current = partAccept;
					}
					// With no items, start doubles as accept, so an empty sequence matches the
					// empty string.
					return (start, current);
				}
				if (node is AlternationNode alternationNode)
				{
					int start = NewState();
					int accept = NewState();
					foreach (PatternNode item in alternationNode.Options)
					{
						(int, int) part = Emit(item);
						int partStart = part.Item1;
						int partAccept = part.Item2;
						AddEpsilon(start, partStart);
						AddEpsilon(partAccept, accept);
					}
					return (start, accept);
				}
				if (node is RepeatNode repeatNode)
				{
					int start = NewState();
					int current = start;
					// The body is re-emitted for every count; e.g. bounds 2 and 4 emit it four
					// times, as two chained required copies followed by two optional ones.
					for (int i = 0; i < repeatNode.MinCount; i++)
					{
						(int, int) body = Emit(repeatNode.Body);
						int bodyStart = body.Item1;
						int bodyAccept = body.Item2;
						AddEpsilon(current, bodyStart);
						current = bodyAccept;
					}
					int accept = NewState();
					// A negative MaxCount means unbounded: one extra body copy hangs off a loop
					// state that can re-enter the body or exit to accept.
					if (repeatNode.MaxCount < 0)
					{
						int loop = NewState();
						AddEpsilon(current, loop);
						(int, int) body = Emit(repeatNode.Body);
						int bodyStart = body.Item1;
						int bodyAccept = body.Item2;
						AddEpsilon(loop, bodyStart);
						AddEpsilon(bodyAccept, loop);
						AddEpsilon(loop, accept);
						return (start, accept);
					}
					for (int j = repeatNode.MinCount; j < repeatNode.MaxCount; j++)
					{
						// Each optional copy is preceded by an epsilon edge that skips to accept,
						// so bounds 2 and 4 allow stopping after two, three or four copies; when
						// MaxCount equals MinCount, only the final edge below reaches accept.
						AddEpsilon(current, accept);
						(int, int) body = Emit(repeatNode.Body);
						int bodyStart = body.Item1;
						int bodyAccept = body.Item2;
						AddEpsilon(current, bodyStart);
						current = bodyAccept;
					}
					AddEpsilon(current, accept);
					return (start, accept);
				}
				throw new PatternSyntaxException(StringTable.rp());
			}

			/// <summary>
			/// Walks the epsilon edges depth-first. The result is sorted so that equal state sets
			/// give identical arrays, which Build needs for its dictionary lookup and its binary
			/// search.
			/// </summary>
			public int[] EpsilonClosure(IEnumerable<int> states)
			{
				HashSet<int> closure = new HashSet<int>();
				Stack<int> pending = new Stack<int>();
				foreach (int state in states)
				{
					if (closure.Add(state))
					{
						pending.Push(state);
					}
				}
				while (pending.Count > 0)
				{
					foreach (int next in epsilonEdges[pending.Pop()])
					{
						if (closure.Add(next))
						{
							pending.Push(next);
						}
					}
				}
				int[] result = closure.ToArray();
				System.Array.Sort(result);
				return result;
			}
		}

		/// <summary>
		/// Compares state sets by content, so StateIndex finds an existing DFA state for an equal
		/// set.
		/// </summary>
		private sealed class IntArrayComparer : IEqualityComparer<int[]>
		{
			public static readonly IntArrayComparer Instance = new IntArrayComparer();

			public bool Equals(int[]? x, int[]? y)
			{
				if (x == null || y == null || x.Length != y.Length)
				{
					return false;
				}
				for (int i = 0; i < x.Length; i++)
				{
					if (x[i] != y[i])
					{
						return false;
					}
				}
				return true;
			}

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

		[StructLayout(LayoutKind.Auto)]
		private struct DfaBuildState
		{
			public Dictionary<int[], int> StateIndex;

			public List<int[]> StateSets;
		}

		public const int MaxNfaStates = 20000;

		public const int MaxDfaStates = 2000;

		/// <summary>
		/// For each DFA state: inclusive ranges sorted by start, plus the state each range leads
		/// to; a code point outside every range has no transition.
		/// </summary>
		private readonly int[][] rangeStarts;

		private readonly int[][] rangeEnds;

		private readonly int[][] rangeTargets;

		private readonly bool[] accepting;

		public int StateCount => accepting.Length;

		private CharDfa(int[][] starts, int[][] ends, int[][] targets, bool[] acceptingStates)
		{
			rangeStarts = starts;
			rangeEnds = ends;
			rangeTargets = targets;
			accepting = acceptingStates;
		}

		public static CharDfa Compile(string pattern)
		{
			PatternNode root = PatternParser.Parse(pattern);
			NfaBuilder builder = new NfaBuilder();
			(int nfaStart, int nfaAccept) tuple = builder.Emit(root);
			int nfaStart = tuple.nfaStart;
			int nfaAccept = tuple.nfaAccept;
			return Build(builder, nfaStart, nfaAccept);
		}

		public bool Matches(string text)
		{
			// State 0 is the start, so empty text is accepted only if that state accepts. A
			// surrogate pair counts as one code point, and an unpaired surrogate is looked up by
			// its code unit value.
			int state = 0;
			for (int i = 0; i < text.Length; i++)
			{
				int codePoint = text[i];
				if (char.IsHighSurrogate(text[i]) && i + 1 < text.Length && char.IsLowSurrogate(text[i + 1]))
				{
					codePoint = char.ConvertToUtf32(text[i], text[i + 1]);
					i++;
				}
				state = Next(state, codePoint);
				if (state < 0)
				{
					return false;
				}
			}
			// The whole text must be consumed, so this is a full-string match rather than a
			// search.
			return accepting[state];
		}

		/// <summary>
		/// Binary search leaves high at the last range whose start is at most codePoint. Example
		/// with starts {48, 65} and ends {57, 90}: 70 gives high 1 and fits, 60 gives high 0 but
		/// exceeds 57, and 40 gives high -1, so the last two return -1.
		/// </summary>
		private int Next(int state, int codePoint)
		{
			int[] starts = rangeStarts[state];
			int low = 0;
			int high = starts.Length - 1;
			while (low <= high)
			{
				int middle = (low + high) >> 1;
				if (starts[middle] <= codePoint)
				{
					low = middle + 1;
				}
				else
				{
					high = middle - 1;
				}
			}
			if (high < 0 || codePoint > rangeEnds[state][high])
			{
				return -1;
			}
			return rangeTargets[state][high];
		}

		/// <summary>
		/// The loop re-reads StateSets.Count on every pass, so any sets AddState appends are
		/// processed later. Because of this, the per-state arrays line up with the DFA numbers.
		/// </summary>
		private static CharDfa Build(NfaBuilder nfa, int nfaStart, int nfaAccept)
		{
			DfaBuildState buildState = new DfaBuildState
			{
				StateIndex = new Dictionary<int[], int>(IntArrayComparer.Instance),
				StateSets = new List<int[]>()
			};
			List<int[]> allStarts = new List<int[]>();
			List<int[]> allEnds = new List<int[]>();
			List<int[]> allTargets = new List<int[]>();
			List<bool> allAccepting = new List<bool>();
			AddState(nfa.EpsilonClosure(new ScalarValue.ReadOnlyListWrapper<int>(nfaStart)), ref buildState);
			for (int i = 0; i < buildState.StateSets.Count; i++)
			{
				List<(RangeSet mask, int node)> edges = new List<(RangeSet mask, int node)>();
				foreach (int nfaState in buildState.StateSets[i])
				{
					edges.AddRange(nfa.RangeEdges[nfaState]);
				}
				// Each range adds its start and end+1. This cuts the code points into pieces on
				// which every mask is wholly in or wholly out, so testing one point per piece is
				// enough.
				List<int> bounds = new List<int>();
				foreach (var edge in edges)
				{
					RangeSet mask = edge.mask;
					for (int j = 0; j < mask.RangeCount; j++)
					{
						bounds.Add(mask.GetStart(j));
						bounds.Add(mask.GetEnd(j) + 1);
					}
				}
				bounds.Sort();
				List<int> starts = new List<int>();
				List<int> ends = new List<int>();
				List<int> targets = new List<int>();
				// Example: masks 97..122 and 109..112 give bounds 97, 109, 113, 123 and pieces
				// 97..108, 109..112 and 113..122. Duplicate bounds make empty pieces, which are
				// skipped, and pieces in gaps reach no edge.
				for (int k = 0; k + 1 < bounds.Count; k++)
				{
					int low = bounds[k];
					int high = bounds[k + 1] - 1;
					if (high < low)
					{
						continue;
					}
					List<int> reached = new List<int>();
					foreach (var edge in edges)
					{
						if (edge.mask.Contains(low))
						{
							reached.Add(edge.node);
						}
					}
					if (reached.Count != 0)
					{
						int target = AddState(nfa.EpsilonClosure(reached), ref buildState);
						int last = starts.Count - 1;
						// Adjacent pieces that lead to the same DFA state merge into one range,
						// which shortens the arrays Next searches.
						if (last >= 0 && targets[last] == target && ends[last] + 1 == low)
						{
							ends[last] = high;
							continue;
						}
						starts.Add(low);
						ends.Add(high);
						targets.Add(target);
					}
				}
				allStarts.Add(starts.ToArray());
				allEnds.Add(ends.ToArray());
				allTargets.Add(targets.ToArray());
				// BinarySearch is valid because EpsilonClosure returns sorted arrays.
				allAccepting.Add(System.Array.BinarySearch(buildState.StateSets[i], nfaAccept) >= 0);
			}
			return new CharDfa(allStarts.ToArray(), allEnds.ToArray(), allTargets.ToArray(), allAccepting.ToArray());
		}

		/// <summary>
		/// Returns the existing number for a set already seen; only new sets count toward
		/// MaxDfaStates.
		/// </summary>
		private static int AddState(int[] nfaStates, ref DfaBuildState buildState)
		{
			if (buildState.StateIndex.TryGetValue(nfaStates, out var index))
			{
				return index;
			}
			if (buildState.StateSets.Count >= MaxDfaStates)
			{
				throw new PatternSyntaxException(StringTable.OE());
			}
			buildState.StateIndex[nfaStates] = buildState.StateSets.Count;
			buildState.StateSets.Add(nfaStates);
			return buildState.StateSets.Count - 1;
		}
	}
}
