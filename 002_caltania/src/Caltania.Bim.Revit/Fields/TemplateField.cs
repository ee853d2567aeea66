/*
 * Turns a catalog JSON document into compiled rules and uses them to map an input value to catalog
 * outputs. The constructor reads the document's settings, its alias map and its entries, and
 * builds two regexes per entry through the shared TextIndexer. Every lookup first normalizes the
 * value the same way. FindValues then does one of three things, depending on the resolver and
 * scope settings: a plain key check, a first-match expansion, or an all-matches expansion. Expand
 * builds each output from an entry's capture segments and the alias map. The rules list and the
 * alias map are filled only in the constructor and are only read afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Caltania.Bim.Fields;
using Caltania.Bim.Fields.Json;
using Wire;

namespace Annotations2;

internal sealed class TemplateField
{
    /// <summary>
    /// Helper kept for building each entry's regexes and for Normalize on every lookup.
    /// </summary>
    private readonly TextIndexer indexer;

    private readonly string name;

    /// <summary>
    /// Read from "matching" and defaulting to "literal"; only "pattern" or "literal" get past the
    /// constructor, and "pattern" skips SanitizeLookup in Normalize.
    /// </summary>
    private readonly string mode;

    /// <summary>
    /// Read from "resolver" and defaulting to "literal"; "literal" makes FindValues fall back to
    /// the key check instead of expanding captures.
    /// </summary>
    private readonly string pattern;

    /// <summary>
    /// Read from "scope" and defaulting to "singular"; "first" keeps only the first matching rule's
    /// first match, and any other value collects all matches.
    /// </summary>
    private readonly string format;

    private readonly IReadOnlyList<string> tags;

    /// <summary>
    /// One compiled rule per entry, in document order; that order breaks ties in FindValues and
    /// sets which rule "first" scope picks.
    /// </summary>
    private readonly List<TemplateField.Rule2> rules = new();

    /// <summary>
    /// Filled from "alias-map"; it maps capture text to its replacement, with keys compared
    /// ordinally, and a value whose Text is null becomes an empty string.
    /// </summary>
    private readonly Dictionary<string, string> aliases = new(StringComparer.Ordinal);

    /// <summary>The catalog's name.</summary>
    public string Name
    {
        get { return this.name; }
    }

    /// <summary>The matching method — <c>literal</c> or <c>pattern</c>.</summary>
    public string Mode
    {
        get { return this.mode; }
    }

    public string Pattern
    {
        get { return this.pattern; }
    }

    public string Format
    {
        get { return this.format; }
    }

    /// <summary>The supported fields declared by the catalog.</summary>
    public IReadOnlyList<string> Tags
    {
        get { return this.tags; }
    }

    /// <summary>
    /// Parses and validates a catalog document.
    /// </summary>
    /// <exception cref="FieldCatalogException">The document violates the contract.</exception>
    public TemplateField(string name, JsonValue document, TextIndexer indexer)
    {
        this.name = name;
        this.indexer = indexer;
        this.mode = document.Str("matching", "literal");
        string currentMode = this.Mode;
        bool knownMode = currentMode == "pattern" || currentMode == "literal";
        if (!knownMode)
        {
            throw new FieldCatalogException("field catalog '" + name + "' declares unknown matching '" + this.Mode);
        }

        this.pattern = document.Str("resolver", "literal");
        this.format = document.Str("scope", "singular");
        this.tags = FieldCatalog.ReadArray(document["supported-fields"]);
        // A missing alias-map is treated as an empty object, so no aliases are added.
        foreach (KeyValuePair<string, JsonValue> member in (document["alias-map"] ?? JsonValue.Parse("{}")).Members)
        {
            this.aliases[member.Key] = member.Value.Text ?? string.Empty;
        }

        // Entries are read through ExpectMember, unlike the optional members, which fall back to
        // defaults.
        foreach (JsonValue entry in FieldCatalog.ExpectMember(document, "entries").Items)
        {
            string code = entry.Str("code", "");
            string entryPattern = entry.Str("pattern", "");
            string method = entry.Str("method", "");
            List<TemplateField.Segment> segments = new List<TemplateField.Segment>();
            foreach (JsonValue capture in (entry["captures"] ?? JsonValue.Parse("[]")).Items)
            {
                // A capture with a "literal" key becomes fixed text; its group index is still
                // read, but Expand never looks at it.
                string? literal = capture.Has("literal") ? capture.Str("literal", "") : null;
                JsonValue group = capture["group"];
                // A missing or non-numeric group falls back to 0, which is the whole match; a
                // fractional number is truncated by the int cast.
                int groupIndex = group != null && group.Kind == JsonKind.Number ? (int)group.Number : 0;
                segments.Add(new TemplateField.Segment(literal, groupIndex, capture.Flag("alias-map"), capture.Str("prefix", "")));
            }

            // Chooses how the primary regex is built from the entry's method; an unknown method
            // aborts the whole catalog.
            TextIndexer.PatternMode patternMode;
            if (method == "pattern")
            {
                patternMode = TextIndexer.PatternMode.Bare;
            }
            else if (method == "prefix")
            {
                patternMode = TextIndexer.PatternMode.Delimited;
            }
            else if (method == "literal")
            {
                patternMode = TextIndexer.PatternMode.Anchored;
            }
            else
            {
                throw new FieldCatalogException("field catalog '" + name + "' has an entry with unknown method '" + method);
            }

            // The primary regex, built per method, drives expansion in FindValues; the secondary
            // one, always Delimited, is the one FindMatchingKey and HasRuleFor test.
            this.rules.Add(new TemplateField.Rule2(method, indexer.BuildPattern(code, entryPattern, patternMode), indexer.BuildPattern(code, entryPattern, TextIndexer.PatternMode.Delimited), segments));
        }
    }

    /// <summary>Prepares one value for matching against this catalog.</summary>
    private string Normalize(string value)
    {
        // Pattern-mode catalogs keep the raw value, and others sanitize it first; both then get
        // the indexer's operations for the declared tags.
        string text = ((this.Mode == "pattern") ? value : this.indexer.SanitizeLookup(value));
        return this.indexer.ApplyOperations(text, this.Tags);
    }

    /// <summary>The unique catalog code for <paramref name="value" />, or null when unmapped.</summary>
    public string? FindMatchingKey(string value)
    {
        string text = this.Normalize(value);
        foreach (TemplateField.Rule2 rule in this.rules)
        {
            // Rules are tried in order and the first secondary-regex hit ends the search; the
            // normalized text itself is returned, not an entry code.
            if (TextIndexer.IsMatchSafe(rule.SecondaryRegex, text))
            {
                return text;
            }
        }

        return null;
    }

    /// <summary>
    /// All distinct matched template outputs for one value, sorted deterministically.
    /// </summary>
    /// <remarks>
    /// A timed-out match yields no values.
    /// </remarks>
    public IReadOnlyList<string> FindValues(string value)
    {
        // With the literal resolver no captures are expanded, so the result holds at most the
        // single normalized key.
        if (this.Pattern == "literal")
        {
            string? text = this.FindMatchingKey(value);
            if (text != null)
            {
                return new string[1]
                {
                    text
                };
            }

            return Array.Empty<string>();
        }

        string text2 = this.Normalize(value);
        try
        {
            // The first rule in document order with any match wins, and only its first match is
            // expanded.
            if (this.Format == "first")
            {
                foreach (TemplateField.Rule2 rule in this.rules)
                {
                    IReadOnlyList<Match> readOnlyList = rule.FindMatches(text2);
                    if (readOnlyList.Count > 0)
                    {
                        return [this.Expand(rule, readOnlyList[0])];
                    }
                }

                return Array.Empty<string>();
            }

            // Each hit records its match position, its rule index and its expanded text, so the
            // order does not depend on the order the hits were collected.
            List<(int, int, string)> list = new List<(int, int, string)>();
            for (int i = 0; i < this.rules.Count; i++)
            {
                foreach (Match match in this.rules[i].FindMatches(text2))
                {
                    list.Add((match.Index, i, this.Expand(this.rules[i], match)));
                }
            }

            List<string> list2 = new List<string>();
            // Sorts by position, then rule index, then ordinal text; for example, hits (5,0,"A"),
            // (0,1,"B") and (5,1,"A") give the order "B", "A".
            foreach (var found in list.OrderBy(e => e.Item1)
                                      .ThenBy(e => e.Item2)
                                      .ThenBy(e => e.Item3, StringComparer.Ordinal))
            {
                // Keeps only the first occurrence of each output, so identical expansions from
                // several rules or positions appear once.
                if (!list2.Contains(found.Item3))
                {
                    list2.Add(found.Item3);
                }
            }

            return list2;
        }
        catch (RegexMatchTimeoutException)
        {
            // A timeout anywhere in the loops discards every partial result.
            return Array.Empty<string>();
        }
    }

    /// <summary><c>true</c> when <paramref name="value" /> already IS a unique catalog code.</summary>
    public bool IsExactMatch(string value)
    {
        IReadOnlyList<string> readOnlyList = this.FindValues(value);
        // The value's single output must equal the raw input; for example, input "AB" with outputs
        // ["AB"] gives true, while ["AB","CD"] or a normalized "ab" gives false.
        return readOnlyList.Count == 1 && readOnlyList[0] == value;
    }

    /// <summary>
    /// <c>true</c> when <paramref name="code" /> matches the output pattern of any entry.
    /// </summary>
    public bool HasRuleFor(string code)
    {
        // Tests the code as given, without Normalize, against each rule's secondary regex.
        return this.rules.Any(rule => TextIndexer.IsMatchSafe(rule.SecondaryRegex, code));
    }

    /// <summary>Builds the emitted code from one match by substituting the capture template.</summary>
    private string Expand(TemplateField.Rule2 rule, Match match)
    {
        // For example, segments [literal "X-", group 1 with prefix "L" and alias-map on], a group
        // 1 capture of "north" and the alias north→N produce "X-LN".
        StringBuilder stringBuilder = new StringBuilder();
        foreach (TemplateField.Segment segment in rule.Segments)
        {
            if (segment.Literal != null)
            {
                stringBuilder.Append(segment.Literal);
                continue;
            }

            Group group = match.Groups[segment.GroupIndex];
            // A group that took no part in the match adds nothing, not even its prefix.
            if (!group.Success)
            {
                continue;
            }

            string text = group.Value;
            // The alias is used only for segments flagged alias-map and only on an exact key hit;
            // otherwise the captured text is kept.
            if (segment.UseSubstitution && this.aliases.TryGetValue(text, out string alias))
            {
                text = alias;
            }

            // The segment's prefix is written before the captured or aliased text.
            stringBuilder.Append(segment.GroupName).Append(text);
        }

        return stringBuilder.ToString();
    }

    /// <summary>One compiled entry: its method, its two patterns, and its captures.</summary>
    private sealed class Rule2
    {
        /// <summary>
        /// Holds the entry's method string; FindMatches compares it with "pattern".
        /// </summary>
        private readonly string name;

        private readonly Regex primaryRegex;

        private readonly Regex secondaryRegex;

        private readonly IReadOnlyList<TemplateField.Segment> segments;

        public Rule2(string name, Regex primaryRegex, Regex secondaryRegex, IReadOnlyList<TemplateField.Segment> segments)
        {
            this.name = name;
            this.primaryRegex = primaryRegex;
            this.secondaryRegex = secondaryRegex;
            this.segments = segments;
        }

        public string Name
        {
            get { return this.name; }
        }

        public Regex PrimaryRegex
        {
            get { return this.primaryRegex; }
        }

        public Regex SecondaryRegex
        {
            get { return this.secondaryRegex; }
        }

        public IReadOnlyList<TemplateField.Segment> Segments
        {
            get { return this.segments; }
        }

        /// <summary>
        /// All occurrence matches for pattern entries; at most one match otherwise.
        /// </summary>
        public IReadOnlyList<Match> FindMatches(string input)
        {
            // Pattern entries return every non-overlapping match in the input; the other methods
            // return at most the first match.
            if (this.Name == "pattern")
            {
                return this.PrimaryRegex.Matches(input).Cast<Match>()
                    .ToList();
            }

            Match match = this.PrimaryRegex.Match(input);
            if (!match.Success)
            {
                return Array.Empty<Match>();
            }

            return new Match[1]
            {
                match
            };
        }
    }

    /// <summary>One text piece of the construction template — literal or one capture group.</summary>
    private sealed class Segment
    {
        /// <summary>
        /// When this is not null the segment is fixed text, and the group fields are ignored.
        /// </summary>
        private readonly string? literal;

        private readonly int groupIndex;

        private readonly bool useSubstitution;

        /// <summary>
        /// Read from the capture's "prefix" key, defaulting to an empty string.
        /// </summary>
        private readonly string groupName;

        /// <summary>
        /// The literal text, or <c>null</c> when the piece substitutes a capture group.
        /// </summary>
        public string? Literal
        {
            get
            {
                return this.literal;
            }
        }

        public int GroupIndex
        {
            get { return this.groupIndex; }
        }

        public bool UseSubstitution
        {
            get { return this.useSubstitution; }
        }

        public string GroupName
        {
            get { return this.groupName; }
        }

        public Segment(string? literal, int groupIndex, bool useSubstitution, string groupName)
        {
            this.literal = literal;
            this.groupIndex = groupIndex;
            this.useSubstitution = useSubstitution;
            this.groupName = groupName;
        }
    }
}
