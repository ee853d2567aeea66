/*
 * Validates a pattern against a restricted regex dialect, expands named references inside pattern
 * text, and estimates how many characters a parsed pattern can match. Check runs a RegexParser
 * over the text to build a small tree of nodes; while parsing, the parser records RegexViolation
 * entries, and it numbers capturing groups as it goes. VisitNode then walks the finished tree for
 * repetition shapes and adds a reason for each one it finds. Size, which both the walk and the
 * parser use, works out minimum and maximum match lengths. Expand is separate: it rewrites
 * references found by TokenRegex, recursing into fragments and failing on cycles or unknown names.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Caltania.Foundation;
using Resources;

namespace Caltania.Privacy.Packs;

/// <summary>
/// Checks, expands and compiles patterns written in the regex subset that drives pack field checks.
/// A hand-written recursive-descent parser reports malformed or unsupported input as
/// <see cref="RegexViolation"/> entries instead of throwing.
/// </summary>
public static partial class RegexSubset
{
    /// <summary>
    /// Sentinel for "no upper bound", used both as a quantifier's maximum count and as the maximum
    /// width returned by Size; every arithmetic step on maxima checks for it first so it never
    /// takes part in a sum or product.
    /// </summary>
    private const int UnboundedQuantifierMax = -1;

    /// <summary>
    /// Parses <paramref name="source"/> and reports every construct outside the supported subset.
    /// </summary>
    public static RegexCheck Check(string source)
    {
        // A null pattern is parsed as the empty string, so Check never throws on null input and
        // simply yields whatever the empty pattern produces.
        var parser = new RegexParser(source ?? string.Empty);
        var root = parser.ParsePattern();
        var reasons = new List<string>();
        // The tree walk runs only after the whole pattern has been parsed, so its reasons follow
        // every syntax violation in the list.
        VisitNode(root, reasons);
        foreach (var reason in reasons)
        {
            // Tree nodes carry no source positions, so each reason from the walk is recorded at
            // offset 0 under a single code, with the reason text as its detail.
            parser.AddViolation(StringTable.ResourceString2941(), 0, reason);
        }

        // The code list is the distinct violation codes in ordinal order; for example, codes B, A
        // and B become [A, B]. The parser's group count and the full violation list, duplicates
        // included, travel alongside it.
        return new RegexCheck(
            parser.GetViolations()
                .Select(static violation => violation.Code)
                .Distinct()
                .OrderBy(static code => code, StringComparer.Ordinal)
                .ToArray(),
            parser.CurrentGroup,
            parser.GetViolations());
    }

    /// <summary>
    /// The three codes listed here are the ones the parser uses for malformed syntax, for
    /// named-group openers such as (?&lt; or (?P&lt;, and for named references such as (?P= or \k.
    /// </summary>
    public static readonly IReadOnlyCollection<string> HardViolations =
        new[] { StringTable.ResourceString2965(), StringTable.ResourceString2966(), StringTable.ResourceString2967() };

    /// <summary>
    /// Finds the reference tokens that Expand replaces; the one-second timeout makes a runaway
    /// match throw RegexMatchTimeoutException instead of hanging.
    /// </summary>
    private static readonly Regex TokenRegex =
        new Regex(StringTable.ResourceString1056(), RegexOptions.CultureInvariant, TimeSpan.FromSeconds(1));

    /// <summary>
    /// Replaces the fragment and value references in <paramref name="source"/> with their expansions.
    /// </summary>
    public static Result<string> Expand(
        string source,
        IReadOnlyDictionary<string, JsonNode> fragments,
        IReadOnlyDictionary<string, string>? values = null)
    {
        // Starts with an empty chain of fragments being expanded; the private overload extends
        // that chain on each recursion.
        return Expand(source, fragments, values, Array.Empty<string>());
    }

    /// <summary>
    /// Copies the source to the output token by token. Each match either inserts a caller-supplied
    /// value or recursively expands a named fragment. The expanding list holds the fragment names
    /// currently open on the recursion stack, which is how cycles are detected.
    /// </summary>
    private static Result<string> Expand(
        string source,
        IReadOnlyDictionary<string, JsonNode> fragments,
        IReadOnlyDictionary<string, string>? values,
        IReadOnlyList<string> expanding)
    {
        var output = new StringBuilder();
        var offset = 0;

        foreach (Match match in TokenRegex.Matches(source))
        {
            // Copies the literal text between the previous token (or the start) and this match,
            // then moves offset past the match so that the tail can be appended after the loop.
            output.Append(source, offset, match.Index - offset);
            offset = match.Index + match.Length;

            var kind = match.Groups[2].Value;
            // A non-empty first group marks a value reference. It needs a values dictionary
            // containing the name in group 2; with no dictionary, or the name missing, expansion
            // fails.
            if (match.Groups[1].Length > 0)
            {
                if (values is null || !values.TryGetValue(kind, out var literal))
                {
                    return Result.Fail<string>(
                        StringTable.ResourceString2942(),
                        StringTable.ResourceString2943() + kind + StringTable.ResourceString2944());
                }

                // Values are inserted verbatim and not scanned again, so a reference inside a
                // value stays literal.
                output.Append(literal);
                continue;
            }

            // Rejects a fragment that is already being expanded higher up. For example, if
            // fragment a uses b and b uses a, the chain is [a, b] when a is met again, and
            // expansion fails with that name.
            if (expanding.Contains(kind, StringComparer.Ordinal))
            {
                return Result.Fail<string>(StringTable.ResourceString2942(), StringTable.ResourceString2945() + kind);
            }

            if (!fragments.TryGetValue(kind, out var fragment))
            {
                return Result.Fail<string>(StringTable.ResourceString2942(), StringTable.ResourceString2946() + kind);
            }

            // The fragment's body is one property read as a string; if that is absent, the items
            // of another property are joined with a separator, and a non-string item contributes
            // an empty string.
            var body = fragment[StringTable.ResourceString785()].AsString()
                       ?? string.Join(
                           StringTable.ResourceString966(),
                           fragment[StringTable.ResourceString2947()].Items.Select(static item => item.AsString() ?? string.Empty));
            // Recurses with a copy of the chain plus this name, so sibling references to the same
            // fragment are still allowed and only a true cycle fails. Any failure from deeper down
            // is passed back unchanged.
            if (!Expand(body, fragments, values, expanding.Append(kind).ToArray()).TryGetValue(out var expanded, out var expandError))
            {
                return (Result<string>)expandError;
            }

            output.Append(expanded);
        }

        // Appends whatever follows the last token; with no matches at all, this copies the whole
        // source.
        output.Append(source, offset, source.Length - offset);
        return Result.Ok(output.ToString());
    }

    /// <summary>
    /// Checks and compiles <paramref name="source"/> for the requested <paramref name="use"/>.
    /// </summary>
    public static Result<Regex> Compile(
        string source,
        string flags,
        IEnumerable<string>? legacy,
        string use,
        TimeSpan timeout,
        bool cultureInvariant = true)
    {
        // Forwards to the fuller overload, passing null as its final argument.
        return Compile(source, flags, legacy, use, timeout, cultureInvariant, null);
    }

    /// <summary>
    /// Returns the minimum and maximum number of characters <paramref name="node"/> can match;
    /// a maximum of <see cref="UnboundedQuantifierMax"/> means unbounded.
    /// </summary>
    private static (int Min, int Max) Size(RegexNode node)
    {
        // Widths combine bottom up. For ab* the sequence is a (1,1) plus b* (0, unbounded), giving
        // (1, unbounded); for (ab|c) the alternation gives (1,2).
        switch (node)
        {
            case WidthNode width:
                return (width.Width, width.Width);

            case EmptyNode:
                // Empty nodes stand for backreferences and (?P= references, whose length depends
                // on earlier captures, so they are counted as anything from zero to unbounded.
                return (0, UnboundedQuantifierMax);

            case SequenceNode sequence:
                var sequenceMin = 0;
                var sequenceMax = 0;
                foreach (var item in sequence.Items)
                {
                    var (itemMin, itemMax) = Size(item);
                    sequenceMin += itemMin;
                    // Once any item is unbounded, the sequence maximum stays unbounded for the
                    // rest of the loop, while minima keep adding up.
                    sequenceMax = sequenceMax == UnboundedQuantifierMax || itemMax == UnboundedQuantifierMax
                        ? UnboundedQuantifierMax
                        : sequenceMax + itemMax;
                }

                return (sequenceMin, sequenceMax);

            case AlternationNode alternation:
                // ParseAlternation always creates at least one branch, so Min and Max here never
                // run on an empty list.
                var widths = alternation.Branches.Select(static branch => Size(branch)).ToList();
                var alternationMin = widths.Min(static width => width.Min);
                var alternationMax = widths.Any(static width => width.Max == UnboundedQuantifierMax)
                    ? UnboundedQuantifierMax
                    : widths.Max(static width => width.Max);
                return (alternationMin, alternationMax);

            case GroupNode group:
                var name = group.Name;
                // These names are the kinds the parser gives to groups opened with (?=, (?!, (?<=
                // and (?<!, which consume no characters whatever their body is.
                if (name == StringTable.ResourceString2954()
                    || name == StringTable.ResourceString2955()
                    || name == StringTable.ResourceString2956()
                    || name == StringTable.ResourceString2957())
                {
                    return (0, 0);
                }

                // This is the kind given to a group opened with (?(, whose width is treated as
                // fully open.
                if (name == StringTable.ResourceString2958())
                {
                    return (0, UnboundedQuantifierMax);
                }

                return Size(group.Body);

            case QuantifierNode quantifier:
                var (innerMin, innerMax) = Size(quantifier.InnerNode);
                // An example: (ab){2,3} has inner width (2,2), so the result is (4,6); ? over an
                // unbounded inner gives (0, unbounded).
                var quantifiedMax = quantifier.MaxCount == UnboundedQuantifierMax || innerMax == UnboundedQuantifierMax
                    ? UnboundedQuantifierMax
                    : quantifier.MaxCount * innerMax;
                return (quantifier.MinCount * innerMin, quantifiedMax);

            default:
                // Every node class defined below is handled above, so this is reached only by a
                // node type not listed there.
                throw new InvalidOperationException(StringTable.ResourceString2959());
        }
    }

    /// <summary>
    /// Depth-first walk that collects a reason for repetition shapes. It recurses into every child,
    /// so nested cases are found at any depth; width and empty nodes have no children and are
    /// ignored.
    /// </summary>
    private static void VisitNode(RegexNode node, List<string> reasons)
    {
        switch (node)
        {
            case QuantifierNode quantifier:
                // Only quantifiers that can repeat more than once matter here; ? and {0,1} are
                // skipped, but their insides are still walked.
                if (quantifier.MaxCount == UnboundedQuantifierMax || quantifier.MaxCount > 1)
                {
                    // A repeated body that can match nothing, such as (a*)* or (|a)+, gets this
                    // reason. Backreferences also land here because their minimum width is 0.
                    if (Size(quantifier.InnerNode).Min == 0)
                    {
                        reasons.Add(StringTable.ResourceString2960());
                    }
                    else if (quantifier.InnerNode is GroupNode innerGroup
                             && (innerGroup.Name == StringTable.ResourceString2961()
                                 || innerGroup.Name == StringTable.ResourceString2962()
                                 || innerGroup.Name == StringTable.ResourceString2963())
                             && innerGroup.Body.Branches.All(static branch =>
                                 branch.Items.Count == 1
                                 && branch.Items[0] is QuantifierNode inner
                                 && (inner.MaxCount == UnboundedQuantifierMax || inner.MaxCount > 1)))
                    {
                        // Reached when a repeated group (plain, (?: or (?>) has only branches that
                        // are themselves a single repeating quantifier, as in (a+)+ or (?:a+|b+)*;
                        // a branch with two items, such as (a+b)+, does not match this shape.
                        reasons.Add(StringTable.ResourceString2964());
                    }
                }

                VisitNode(quantifier.InnerNode, reasons);
                break;

            case SequenceNode sequence:
                foreach (var item in sequence.Items)
                {
                    VisitNode(item, reasons);
                }

                break;

            case AlternationNode alternation:
                foreach (var branch in alternation.Branches)
                {
                    VisitNode(branch, reasons);
                }

                break;

            case GroupNode group:
                // Group kinds are not distinguished here, so lookarounds and conditionals are
                // searched just like plain groups.
                VisitNode(group.Body, reasons);
                break;
        }
    }

    /// <summary>
    /// Base of the parse tree; nodes hold only what Size and VisitNode need, and no source offsets.
    /// </summary>
    private abstract class RegexNode
    {
    }

    /// <summary>
    /// A leaf of fixed width: 1 for a character, dot or class, and 0 for anchors, boundaries,
    /// comments and inline option groups.
    /// </summary>
    private sealed class WidthNode : RegexNode
    {
        public WidthNode(int width)
        {
            Width = width;
        }

        public int Width { get; }
    }

    /// <summary>
    /// A leaf whose width is unknown to the parser, produced for backreferences and (?P=
    /// references.
    /// </summary>
    private sealed class EmptyNode : RegexNode
    {
    }

    private sealed class SequenceNode : RegexNode
    {
        public SequenceNode(List<RegexNode> items)
        {
            Items = items;
        }

        public List<RegexNode> Items { get; }
    }

    /// <summary>
    /// Every parsed alternation holds at least one branch, even for an empty pattern or ().
    /// </summary>
    private sealed class AlternationNode : RegexNode
    {
        public AlternationNode(List<SequenceNode> branches)
        {
            Branches = branches;
        }

        public List<SequenceNode> Branches { get; }
    }

    /// <summary>
    /// Name holds the group kind taken from the opener, not a user-given group name.
    /// </summary>
    private sealed class GroupNode : RegexNode
    {
        public GroupNode(string name, AlternationNode body)
        {
            Name = name;
            Body = body;
        }

        public string Name { get; }

        public AlternationNode Body { get; }
    }

    /// <summary>
    /// MaxCount is UnboundedQuantifierMax for *, + and {n,}; counts too large for int arrive as
    /// int.MaxValue.
    /// </summary>
    private sealed class QuantifierNode : RegexNode
    {
        public QuantifierNode(int minCount, int maxCount, RegexNode innerNode)
        {
            MinCount = minCount;
            MaxCount = maxCount;
            InnerNode = innerNode;
        }

        public int MinCount { get; }

        public int MaxCount { get; }

        public RegexNode InnerNode { get; }
    }

    private sealed partial class RegexParser
    {
        /// <summary>
        /// position is the next unread index. closedGroups holds the numbers of capturing groups
        /// whose body has been fully parsed, which is what backreferences are checked against.
        /// </summary>
        private string pattern;
        private readonly HashSet<int> closedGroups;
        private int position;
        private readonly List<RegexViolation> violations;

        public RegexParser(string pattern)
        {
            this.pattern = pattern;
            closedGroups = new HashSet<int>();
            violations = new List<RegexViolation>();
        }

        /// <summary>
        /// Number of capturing groups opened so far; it also numbers each new capturing group,
        /// starting at 1.
        /// </summary>
        public int CurrentGroup { get; private set; }

        /// <summary>
        /// Returns the live list, so callers that add to it, such as Check, change the parser's own
        /// record.
        /// </summary>
        public List<RegexViolation> GetViolations()
        {
            return violations;
        }

        public void AddViolation(string code, int start, string detail = "")
        {
            GetViolations().Add(new RegexViolation(code, start, detail));
        }

        /// <summary>
        /// Returns '\0' past the end. Callers that need to tell a real NUL apart from the end pair
        /// this with AtEnd.
        /// </summary>
        private char Peek(int ahead = 0)
        {
            var index = position + ahead;
            if (index >= pattern.Length)
            {
                return '\0';
            }

            return pattern[index];
        }

        /// <summary>
        /// True when the index is at or past the end; ParseEscape can leave position one beyond the
        /// length, and this still reports the end.
        /// </summary>
        private bool AtEnd(int ahead = 0)
        {
            return position + ahead >= pattern.Length;
        }

        public AlternationNode ParsePattern()
        {
            var alternation = ParseAlternation();
            // Anything ParseAlternation did not consume, for example an unmatched ')', is reported
            // at that index together with the character found there.
            if (position < pattern.Length)
            {
                AddViolation(StringTable.ResourceString2965(), position, StringTable.ResourceString4069() + pattern[position]);
            }

            return alternation;
        }

        private AlternationNode ParseAlternation()
        {
            var branches = new List<SequenceNode> { ParseSequence() };
            // Each '|' at this nesting level starts a new branch, so a|b|c gives three branches
            // and a trailing | adds an empty one.
            while (!AtEnd() && Peek() == '|')
            {
                position++;
                branches.Add(ParseSequence());
            }

            return new AlternationNode(branches);
        }

        /// <summary>
        /// Reads a brace quantifier starting at start without moving position. It returns null when
        /// the text is not a quantifier at all, so the caller can fall back.
        /// </summary>
        private (string Min, bool HasComma, string Max, int End)? ParseBraces(int start)
        {
            if (start >= pattern.Length || pattern[start] != '{')
            {
                return null;
            }

            var cursor = start + 1;
            var min = ReadDigits(ref cursor);
            var hasComma = false;
            var max = StringTable.ResourceString930();
            if (cursor < pattern.Length && pattern[cursor] == ',')
            {
                hasComma = true;
                cursor++;
                max = ReadDigits(ref cursor);
            }

            if (cursor >= pattern.Length || pattern[cursor] != '}')
            {
                return null;
            }

            // Braces with no digits, such as {} or {,}, are not a quantifier. {,5} passes here,
            // and ParseQuantifier reports its missing minimum.
            if (min.Length == 0 && (!hasComma || max.Length == 0))
            {
                return null;
            }

            // End points just past the closing brace; ParseQuantifier moves position there only
            // after validating the counts.
            return (min, hasComma, max, cursor + 1);
        }

        private string ReadDigits(ref int cursor)
        {
            var start = cursor;
            while (cursor < pattern.Length && pattern[cursor] >= '0' && pattern[cursor] <= '9')
            {
                cursor++;
            }

            return pattern.Substring(start, cursor - start);
        }

        /// <summary>
        /// Reads an optional quantifier after an atom; null means there is none, and position is
        /// then left unchanged.
        /// </summary>
        private (int Min, int Max)? ParseQuantifier()
        {
            if (AtEnd())
            {
                return null;
            }

            var symbol = Peek();
            int min;
            int max;
            if (symbol is '*' or '+' or '?')
            {
                position++;
                (min, max) = symbol switch
                {
                    '*' => (0, UnboundedQuantifierMax),
                    '+' => (1, UnboundedQuantifierMax),
                    _ => (0, 1)
                };
            }
            else if (symbol == '{')
            {
                var parsed = ParseBraces(position);
                if (!parsed.HasValue)
                {
                    return null;
                }

                var braces = parsed.Value;
                if (braces.Min.Length == 0)
                {
                    // A brace form with no minimum, such as {,5}, is reported, then treated as
                    // {0,5}.
                    AddViolation(StringTable.ResourceString4072(), position, pattern.Substring(position, braces.End - position));
                }

                min = braces.Min.Length > 0 ? ParseCount(braces.Min) : 0;
                // The counts are worked out like this: {3} gives (3,3), {3,} gives (3, unbounded)
                // and {2,5} gives (2,5).
                max = !braces.HasComma
                    ? min
                    : braces.Max.Length > 0 ? ParseCount(braces.Max) : UnboundedQuantifierMax;
                // Reversed bounds such as {5,2} are reported as a syntax violation but are still
                // returned as parsed.
                if (max != UnboundedQuantifierMax && max < min)
                {
                    AddViolation(StringTable.ResourceString2965(), position, StringTable.ResourceString4073());
                }

                position = braces.End;
            }
            else
            {
                return null;
            }

            // A lazy suffix ? is accepted silently, while a possessive suffix + is reported; both
            // are consumed so they are not read as a new atom.
            if (!AtEnd() && Peek() == '?')
            {
                position++;
            }
            else if (!AtEnd() && Peek() == '+')
            {
                AddViolation(StringTable.ResourceString3076(), position, StringTable.ResourceString930());
                position++;
            }

            return (min, max);
        }

        /// <summary>
        /// Accepts only plain digits; values that overflow int, such as 99999999999, come back as
        /// int.MaxValue instead of failing.
        /// </summary>
        private static int ParseCount(string digits)
        {
            if (!int.TryParse(digits, NumberStyles.None, CultureInfo.InvariantCulture, out var value))
            {
                return int.MaxValue;
            }

            return value;
        }

        /// <summary>
        /// Parses one atom at position and always advances it. The result is null when nothing
        /// usable was read, such as a stray quantifier or a broken escape.
        /// </summary>
        private RegexNode? ParseAtom()
        {
            var symbol = Peek();
            var start = position;
            switch (symbol)
            {
                case '(':
                    return ParseGroup();
                case '[':
                    return ParseClass();
                case '\\':
                    return ParseEscape();
                case '.':
                    position++;
                    return new WidthNode(1);
                case '$':
                case '^':
                    position++;
                    // ^ and $ consume no characters.
                    return new WidthNode(0);
                case '*':
                case '+':
                case '?':
                    // A quantifier with nothing before it to repeat, as in *a, is reported and
                    // skipped.
                    AddViolation(StringTable.ResourceString2965(), start, StringTable.ResourceString4074());
                    position++;
                    return null;
                case '{':
                    // A '{' that did not parse as a quantifier is reported, then treated as a
                    // one-character literal.
                    AddViolation(StringTable.ResourceString4075(), start, StringTable.ResourceString930());
                    position++;
                    return new WidthNode(1);
                default:
                    position++;
                    return new WidthNode(1);
            }
        }

        /// <summary>
        /// Moves position just past the next terminator. If there is none, the problem is reported
        /// and position goes to the end; for example, (?&lt;na with no '&gt;' consumes the rest of
        /// the pattern.
        /// </summary>
        private void SkipPast(char terminator)
        {
            var found = pattern.IndexOf(terminator, position);
            if (found < 0)
            {
                AddViolation(StringTable.ResourceString2965(), position, StringTable.ResourceString4076() + terminator);
                found = pattern.Length;
            }

            position = Math.Min(found + 1, pattern.Length);
        }

        /// <summary>
        /// Parses a group starting at '('. It reports unsupported openers, picks the group kind,
        /// parses the body, and expects a closing ')'. Some openers, such as comments, (?P= and
        /// inline options with no body, return early without parsing any body.
        /// </summary>
        private RegexNode ParseGroup()
        {
            var start = position;
            position++;
            var kind = StringTable.ResourceString2961();
            // Without a '?', the group keeps the default kind and is numbered as a capturing group
            // below.
            if (Peek() == '?' && !AtEnd())
            {
                var marker = Peek(1);
                if (marker == ':')
                {
                    kind = StringTable.ResourceString2962();
                    position += 2;
                }
                else if (marker is '!' or '=')
                {
                    kind = marker == '=' ? StringTable.ResourceString2954() : StringTable.ResourceString2955();
                    position += 2;
                }
                else if (marker == '<' && !AtEnd(2) && Peek(2) is '!' or '=')
                {
                    kind = Peek(2) == '=' ? StringTable.ResourceString2956() : StringTable.ResourceString2957();
                    position += 3;
                }
                else if (marker == 'P' && !AtEnd(2) && Peek(2) == '<')
                {
                    // (?P<name> is reported, its name is skipped, and the kind stays the
                    // plain-group kind, so the body is parsed and numbered like a plain capture.
                    AddViolation(StringTable.ResourceString2966(), start, StringTable.ResourceString930());
                    position += 3;
                    SkipPast('>');
                }
                else if (marker == 'P' && !AtEnd(2) && Peek(2) == '=')
                {
                    // (?P=name) is reported and consumed up to its ')', with no body parsed.
                    AddViolation(StringTable.ResourceString2967(), start, StringTable.ResourceString930());
                    position += 3;
                    SkipPast(')');
                    return new EmptyNode();
                }
                else if (marker is '\'' or '<')
                {
                    // (?<name> and (?'name' are handled like (?P<name>: reported, name skipped,
                    // and numbered as a capture.
                    AddViolation(StringTable.ResourceString2966(), start, StringTable.ResourceString930());
                    position += 2;
                    SkipPast(marker == '<' ? '>' : '\'');
                }
                else if (marker == '#')
                {
                    // A (?#...) comment is reported and skipped up to the first ')', and it counts
                    // as zero width.
                    AddViolation(StringTable.ResourceString3073(), start, StringTable.ResourceString930());
                    position += 2;
                    SkipPast(')');
                    return new WidthNode(0);
                }
                else if (marker == '>')
                {
                    // (?> is reported but still parsed, under its own kind, which VisitNode treats
                    // like a plain group.
                    AddViolation(StringTable.ResourceString3072(), start, StringTable.ResourceString930());
                    kind = StringTable.ResourceString2963();
                    position += 2;
                }
                else if (marker == '(')
                {
                    // For (?(, the condition is skipped up to its first ')' and the remaining body
                    // is parsed under the conditional kind, which Size treats as unbounded.
                    AddViolation(StringTable.ResourceString2958(), start, StringTable.ResourceString930());
                    position += 2;
                    SkipPast(')');
                    kind = StringTable.ResourceString2958();
                }
                else
                {
                    // Tries inline options such as (?i) or (?im-s:; cursor starts after '?', and
                    // letters optionally followed by '-' and more letters are read.
                    var cursor = position + 1;
                    var enabled = ReadLetters(ref cursor);
                    string? disabled = null;
                    if (cursor < pattern.Length && pattern[cursor] == '-')
                    {
                        cursor++;
                        disabled = ReadLetters(ref cursor);
                    }

                    if (cursor < pattern.Length && pattern[cursor] is ')' or ':')
                    {
                        var terminator = pattern[cursor];
                        position = cursor + 1;
                        if (terminator == ')')
                        {
                            // A bare option group like (?i) is always reported and parsed as zero
                            // width, with no body.
                            AddViolation(StringTable.ResourceString3075(), start, StringTable.ResourceString4077());
                            return new WidthNode(0);
                        }

                        // A scoped form such as (?i:...) passes only with one or more of i, m and
                        // s and no '-' part; (?x:...) or (?i-m:...) is reported, but the body is
                        // still parsed.
                        if (disabled != null
                            || enabled.Length == 0
                            || enabled.Any(static option => option is not ('i' or 'm' or 's')))
                        {
                            AddViolation(StringTable.ResourceString3075(), start, pattern.Substring(start + 1, cursor - start));
                        }

                        kind = StringTable.ResourceString2962();
                    }
                    else
                    {
                        // Anything else after (? is reported. Only the '?' is skipped, and the
                        // rest is parsed as the body of a non-capturing group.
                        AddViolation(StringTable.ResourceString2965(), start, StringTable.ResourceString4078());
                        position++;
                        kind = StringTable.ResourceString2962();
                    }
                }
            }

            int? groupNumber = null;
            // Only the default kind is numbered, so group numbers follow the order of opening
            // parentheses among plain and named captures.
            if (kind == StringTable.ResourceString2961())
            {
                CurrentGroup++;
                groupNumber = CurrentGroup;
            }

            var body = ParseAlternation();
            // A missing ')' is reported against the group's start; the group is still built from
            // what was parsed.
            if (AtEnd() || Peek() != ')')
            {
                AddViolation(StringTable.ResourceString2965(), start, StringTable.ResourceString4079());
            }
            else
            {
                position++;
            }

            if (groupNumber.HasValue)
            {
                // The number is recorded only after the body is parsed, so a backreference inside
                // its own group is reported: (a)\1 passes, while (a\1) does not.
                closedGroups.Add(groupNumber.Value);
            }

            if (kind == StringTable.ResourceString2956() || kind == StringTable.ResourceString2957())
            {
                // Bodies of (?<= and (?<! must have one fixed width. (?<=ab|cd) is (2,2) and
                // passes; (?<=ab|c) is (1,2) and is reported, as is any unbounded body.
                var (min, max) = Size(body);
                if (max == UnboundedQuantifierMax || min != max)
                {
                    AddViolation(StringTable.ResourceString4080(), start, StringTable.ResourceString930());
                }
            }

            return new GroupNode(kind, body);
        }

        /// <summary>
        /// Reads ASCII letters only, so option letters outside a–z and A–Z end the run.
        /// </summary>
        private string ReadLetters(ref int cursor)
        {
            var start = cursor;
            while (cursor < pattern.Length
                   && ((pattern[cursor] >= 'a' && pattern[cursor] <= 'z') || (pattern[cursor] >= 'A' && pattern[cursor] <= 'Z')))
            {
                cursor++;
            }

            return pattern.Substring(start, cursor - start);
        }

        /// <summary>
        /// Parses an escape at a backslash, always consuming at least two characters. Unsupported
        /// escapes are reported, and the method returns a node of the matching width or null.
        /// </summary>
        private RegexNode? ParseEscape()
        {
            var start = position;
            // A trailing backslash is reported; position then goes one past the end, which AtEnd
            // still treats as the end.
            if (AtEnd(1))
            {
                position += 2;
                AddViolation(StringTable.ResourceString2965(), start, StringTable.ResourceString4081());
                return null;
            }

            var symbol = Peek(1);
            position += 2;
            // Backreferences start with 1–9. The 0 case falls through to ParseEscapedChar, which
            // reports it as an unknown letter-or-digit escape.
            if (symbol >= '1' && symbol <= '9')
            {
                var end = position;
                // Reads at most two digits in total, so \12 refers to group 12, and in \123 the 3
                // is parsed afterwards as a literal.
                while (end < pattern.Length && pattern[end] >= '0' && pattern[end] <= '9' && end - (start + 1) < 2)
                {
                    end++;
                }

                var number = ParseCount(pattern.Substring(start + 1, end - start - 1));
                position = end;
                if (!closedGroups.Contains(number))
                {
                    AddViolation(
                        StringTable.ResourceString4082(),
                        start,
                        StringTable.ResourceString3354() + number.ToString(CultureInfo.InvariantCulture));
                }

                return new EmptyNode();
            }

            // \d, \D, \s and \S pass as one character. The others in this switch are reported with
            // their own code but keep their usual width.
            switch (symbol)
            {
                case 'D':
                case 'S':
                case 'd':
                case 's':
                    return new WidthNode(1);
                case 'W':
                case 'w':
                    AddViolation(StringTable.ResourceString3062(), start, StringTable.ResourceString3354() + symbol);
                    return new WidthNode(1);
                case 'B':
                case 'b':
                    AddViolation(StringTable.ResourceString3063(), start, StringTable.ResourceString3354() + symbol);
                    return new WidthNode(0);
                case 'A':
                case 'G':
                    AddViolation(StringTable.ResourceString3066(), start, StringTable.ResourceString3354() + symbol);
                    return new WidthNode(0);
                case 'Z':
                case 'z':
                    AddViolation(StringTable.ResourceString3065(), start, StringTable.ResourceString3354() + symbol);
                    return new WidthNode(0);
                case 'P':
                case 'p':
                    // The detail is the full property text, for example \p{L}, read by
                    // ReadPropertyName.
                    AddViolation(StringTable.ResourceString3064(), start, ReadPropertyName());
                    return new WidthNode(1);
                case 'k':
                    AddViolation(StringTable.ResourceString2967(), start, StringTable.ResourceString930());
                    // \k is always reported; a name in <>, '' or {} is skipped so it is not parsed
                    // as literals.
                    if (!AtEnd() && Peek() is '\'' or '<' or '{')
                    {
                        var opener = Peek();
                        position++;
                        SkipPast(opener == '<' ? '>' : opener == '\'' ? '\'' : '}');
                    }

                    return new EmptyNode();
            }

            // Any remaining escape is one character if ParseEscapedChar accepts it; otherwise it
            // was already reported there, and null is returned.
            if (ParseEscapedChar(symbol, start).HasValue)
            {
                return new WidthNode(1);
            }

            return null;
        }

        /// <summary>
        /// Expects position at '{' right after \p or \P. It returns the text from the backslash
        /// through the closing '}', or reports a missing brace and returns a fixed placeholder.
        /// </summary>
        private string ReadPropertyName()
        {
            if (AtEnd() || Peek() != '{')
            {
                AddViolation(StringTable.ResourceString2965(), position, StringTable.ResourceString4083());
                return StringTable.ResourceString4084();
            }

            var start = position;
            position++;
            SkipPast('}');
            // The start - 2 reaches back over the backslash and letter that ParseEscape already
            // consumed.
            return pattern.Substring(start - 2, position - start + 2);
        }

        /// <summary>
        /// Returns the code point a single-character escape stands for, or null after reporting it.
        /// \n gives 10, and \x41 parses its two hex digits.
        /// </summary>
        private int? ParseEscapedChar(char symbol, int start)
        {
            if (symbol == 'u')
            {
                return ParseHex(4, start, StringTable.ResourceString4085());
            }

            if (symbol == 'x')
            {
                return ParseHex(2, start, StringTable.ResourceString4086());
            }

            switch (symbol)
            {
                case 'n':
                    return 10;
                case 't':
                    return 9;
                case 'r':
                    return 13;
                case 'f':
                    return 12;
                case 'v':
                    return 11;
                case 'a':
                    return 7;
                default:
                    // Unknown letter or digit escapes, such as \q or \0, are reported. Punctuation
                    // escapes such as \. stand for the character itself.
                    if (char.IsLetterOrDigit(symbol))
                    {
                        AddViolation(StringTable.ResourceString3984(), start, StringTable.ResourceString3354() + symbol);
                        return null;
                    }

                    return symbol;
            }
        }

        /// <summary>
        /// Requires exactly length characters, all of them hex digits. On failure, position stays
        /// after the escape letter, so the following characters are parsed as ordinary text.
        /// </summary>
        private int? ParseHex(int length, int start, string detail)
        {
            if (position + length <= pattern.Length
                && int.TryParse(pattern.Substring(position, length), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out var value)
                && pattern.Substring(position, length).All(Uri.IsHexDigit))
            {
                position += length;
                return value;
            }

            AddViolation(StringTable.ResourceString3984(), start, detail);
            return null;
        }

        /// <summary>
        /// Parses a bracket class and always returns width 1. It checks ranges and reports nested
        /// or set-operation syntax; the class content is otherwise not kept.
        /// </summary>
        private WidthNode ParseClass()
        {
            var start = position;
            position++;
            if (!AtEnd() && Peek() == '^')
            {
                // A leading ^ is consumed, so a ']' right after it still counts as the first
                // member.
                position++;
            }

            var first = true;
            int? previous = null;
            while (true)
            {
                if (position >= pattern.Length)
                {
                    AddViolation(StringTable.ResourceString2965(), start, StringTable.ResourceString4087());
                    break;
                }

                var symbol = Peek();
                // A ']' in first position is a literal member, so []a] is one class containing ']'
                // and 'a'.
                if (symbol == ']' && !first)
                {
                    position++;
                    break;
                }

                first = false;
                // Each two-character sequence here is compared with a fixed set of pairs, and any
                // match is reported under the same code as nested classes.
                if (position + 1 < pattern.Length)
                {
                    var pair = pattern.Substring(position, 2);
                    if (pair == StringTable.ResourceString4088()
                        || pair == StringTable.ResourceString4089()
                        || pair == StringTable.ResourceString4090()
                        || pair == StringTable.ResourceString4091())
                    {
                        AddViolation(StringTable.ResourceString4092(), position, pair);
                    }
                }

                if (symbol == '[')
                {
                    AddViolation(StringTable.ResourceString4092(), position, StringTable.ResourceString4093());
                }

                // A '-' followed by '[' is reported under that same code.
                if (symbol == '-' && Peek(1) == '[' && !AtEnd(1))
                {
                    AddViolation(StringTable.ResourceString4092(), position, StringTable.ResourceString4094());
                }

                int? code;
                bool escaped;
                if (symbol == '\\')
                {
                    var escape = AtEnd(1) ? '\0' : Peek(1);
                    var escapeStart = position;
                    position += 2;
                    // Shorthand classes are accepted but clear previous, so they can't begin a
                    // range such as \d-z.
                    if (escape is 'D' or 'S' or 'd' or 's')
                    {
                        previous = null;
                        continue;
                    }

                    if (escape is 'W' or 'w')
                    {
                        AddViolation(StringTable.ResourceString3062(), escapeStart, StringTable.ResourceString3354() + escape);
                        previous = null;
                        continue;
                    }

                    if (escape is 'P' or 'p')
                    {
                        AddViolation(StringTable.ResourceString3064(), escapeStart, ReadPropertyName());
                        previous = null;
                        continue;
                    }

                    if (escape == 'b')
                    {
                        AddViolation(StringTable.ResourceString3984(), escapeStart, StringTable.ResourceString4095());
                        previous = null;
                        continue;
                    }

                    // A backslash at the very end of the pattern is reported; the loop then ends
                    // on the next pass, where the unterminated class is reported too.
                    if (escape == '\0' && escapeStart + 1 >= pattern.Length)
                    {
                        AddViolation(StringTable.ResourceString2965(), escapeStart, StringTable.ResourceString4081());
                        previous = null;
                        continue;
                    }

                    // An escape that ParseEscapedChar rejects clears previous after that method
                    // has reported it.
                    code = ParseEscapedChar(escape, escapeStart);
                    if (!code.HasValue)
                    {
                        previous = null;
                        continue;
                    }

                    escaped = true;
                }
                else
                {
                    code = symbol;
                    escaped = false;
                    position++;
                }

                // An unescaped '-' after a member, and not just before ']', starts a range, so in
                // [a-] the '-' is a literal.
                if (code == '-' && !escaped && previous.HasValue && !AtEnd() && Peek() != ']')
                {
                    var upper = ParseRangeEnd();
                    if (upper.HasValue)
                    {
                        // Ranges must ascend: [z-a] compares 97 with 122 and is reported.
                        if (upper < previous)
                        {
                            AddViolation(StringTable.ResourceString2965(), position, StringTable.ResourceString4096());
                        }

                        // A finished range clears previous, so in [a-c-e] the second '-' is a
                        // literal.
                        previous = null;
                        continue;
                    }
                }

                previous = code;
            }

            return new WidthNode(1);
        }

        /// <summary>
        /// Reads the upper end of a range and returns its code point, or null so that the caller
        /// keeps the '-' as a literal member.
        /// </summary>
        private int? ParseRangeEnd()
        {
            var symbol = Peek();
            if (symbol == '\\')
            {
                var escape = AtEnd(1) ? '\0' : Peek(1);
                var escapeStart = position;
                position += 2;
                // A trailing backslash or a shorthand class can't end a range, so it is reported
                // and null is returned.
                if (escape is '\0' or 'D' or 'P' or 'S' or 'W' or 'd' or 'p' or 's' or 'w')
                {
                    AddViolation(StringTable.ResourceString2965(), escapeStart, StringTable.ResourceString4097());
                    return null;
                }

                return ParseEscapedChar(escape, escapeStart);
            }

            position++;
            return symbol;
        }
    }
}
