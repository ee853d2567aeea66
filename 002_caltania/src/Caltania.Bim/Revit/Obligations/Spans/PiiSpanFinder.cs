using System.Collections.Generic;
using System.Linq;

using Caltania.Foundation;
using Caltania.Privacy.Engine;
using Resources;

namespace Obligations.Spans;

/// <summary>
/// Finds term spans in text.
///
/// Compiles the pack's pattern and builds the term set from its word
/// groups. For each word, the first rule that applies to it adds the
/// word's suffix variants. A match counts only when its value is in
/// that set.
/// </summary>
internal sealed class TermMatcher
{
    private readonly PyPattern pattern;
    private readonly HashSet<string> exclusions;

    public TermMatcher(EnginePack pack, JsonNode spec)
    {
        pattern = pack.CompileBare(spec[StringTable.ResourceString3225()].AsString() ?? throw new PackException(StringTable.ResourceString3226()), StringTable.ResourceString930());

        // Ordinal comparison, so a term matches only with exact case and characters.
        HashSet<string> terms = new HashSet<string>(System.StringComparer.Ordinal);
        foreach (JsonNode group in spec[StringTable.ResourceString2560()].Items)
        {
            foreach (JsonNode wordNode in group[StringTable.ResourceString2779()].Items)
            {
                // A fresh context per word, because the predicate it caches is bound to this
                // instance and reads its word.
                MatchContext context = new MatchContext();
                context.word = wordNode.AsString() ?? StringTable.ResourceString930();
                // The bare word always counts, whether or not a rule adds variants.
                _ = terms.Add(context.word);
                // Only the first applicable rule adds variants. A rule without a condition list
                // applies to every word.
                JsonNode? rule = group[StringTable.ResourceString3227()].Items.FirstOrDefault(context.MatchesAnyChild);
                if (rule is not null)
                {
                    int? strip = rule[StringTable.ResourceString3228()].AsInt();
                    // A missing strip count keeps the whole word, and a count longer than the word
                    // leaves an empty stem. For "walked" with strip 2 and suffix "ing", the stem
                    // "walk" gives "walking".
                    string stem = context.word.Substring(0, System.Math.Max(0, context.word.Length - (strip ?? 0)));
                    foreach (JsonNode suffix in rule[StringTable.ResourceString3229()].Items)
                    {
                        _ = terms.Add(stem + suffix.AsString());
                    }
                }
            }
        }
        exclusions = terms;
    }

    /// <summary>The term set built from the pack.</summary>
    public HashSet<string> GetExclusions() => exclusions;

    /// <summary>
    /// Returns the <c>[start, end)</c> spans of every match whose
    /// matched value is in the term set.
    /// </summary>
    public List<(int Start, int End)> FindMatchSpans(string text)
    {
        List<(int Start, int End)> spans = new List<(int Start, int End)>();
        foreach (PyMatch match in pattern.FindIter(text, 0, int.MaxValue))
        {
            if (GetExclusions().Contains(match.Value(0) ?? StringTable.ResourceString930()))
            {
                spans.Add(match.Span(0));
            }
        }
        return spans;
    }

    private sealed class MatchContext
    {
        public string word;
        public System.Func<JsonNode, bool> predicate;

        internal bool MatchesAnyChild(JsonNode node)
        {
            if (node[StringTable.ResourceString4108()].Kind != JsonKind.Null)
            {
                // Any condition that ends the word makes the rule apply. The test delegate is
                // created once per context and reused.
                return node[StringTable.ResourceString4108()].Items.Any(predicate ??= this.MatchesValue);
            }
            return true;
        }

        internal bool MatchesValue(JsonNode node) => TextHelpers.EndsWithOrdinal(word, node.AsString() ?? StringTable.ResourceString930());
    }
}
