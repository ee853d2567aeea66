/*
 * Reads a field catalog's analysis settings once and turns them into lookup tables and compiled
 * regular expressions, then runs text through them. The constructor fills the reference table
 * first, because every pattern it compiles goes through BuildPattern, which expands references
 * against that table. A bad form name, flag, reference or pattern throws FieldCatalogException
 * during construction. Analyze runs the full pipeline into a SearchPlan, while SanitizeLookup and
 * ApplyOperations are shorter pipelines over the same tables. Every match has a one-second
 * timeout, and a timeout empties a replacement result or counts as no match.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Annotations2
{
    /// <summary>
    /// Compiles a field catalog's text rules once, at construction, and applies
    /// them to search text.
    /// </summary>
    internal sealed class TextIndexer
    {
        private readonly NormalizationForm analyzeForm;
        private readonly NormalizationForm sanitizeForm;
        /// <summary>
        /// Named pattern fragments that ExpandReferences splices into catalog patterns. Keys
        /// compare ordinally.
        /// </summary>
        private readonly Dictionary<string, Caltania.Bim.Fields.Json.JsonValue> references =
            new Dictionary<string, Caltania.Bim.Fields.Json.JsonValue>(StringComparer.Ordinal);
        /// <summary>
        /// Keyed by a single character, as are characterMap and operationMap. A value may be longer
        /// or empty, so one character can become several or none.
        /// </summary>
        private readonly Dictionary<char, string> foldMap = new Dictionary<char, string>();
        private readonly Dictionary<char, string> characterMap = new Dictionary<char, string>();
        /// <summary>
        /// Kept in catalog order, because Analyze applies each rewrite to the output of the one
        /// before.
        /// </summary>
        private readonly List<(Regex Pattern, string Replacement)> replacements = new List<(Regex, string)>();
        private readonly string trimCharacters;
        private readonly Regex sanitizePattern;
        private readonly Regex wordPattern;
        private readonly Regex tokenPattern;
        private readonly Regex delimiterPattern;
        private readonly Dictionary<char, string> operationMap = new Dictionary<char, string>();

        public TextIndexer(Caltania.Bim.Fields.Json.JsonValue catalog)
        {
            // A missing definitions section falls back to a value parsed from the string table.
            // This loop must run before any BuildPattern call below.
            var definitions = catalog[Resources.StringTable.jW()] ?? Caltania.Bim.Fields.Json.JsonValue.Parse(Resources.StringTable.iu());
            foreach (var definition in definitions.Members) references[definition.Key] = definition.Value;

            var analysis = Caltania.Bim.Fields.FieldCatalog.ExpectMember(catalog, Resources.StringTable.jw());
            analyzeForm = ParseForm(analysis.Str(Resources.StringTable.jX(), Resources.StringTable.jx()));
            // Only the first character of each key is used, so a later key with the same first
            // character overwrites an earlier one. A non-text value becomes an empty string, which
            // deletes the character.
            foreach (var fold in (analysis[Resources.StringTable.jY()] ?? Caltania.Bim.Fields.Json.JsonValue.Parse(Resources.StringTable.iu())).Members)
                foldMap[fold.Key[0]] = fold.Value.Text ?? string.Empty;
            foreach (var mapping in (analysis[Resources.StringTable.jy()] ?? Caltania.Bim.Fields.Json.JsonValue.Parse(Resources.StringTable.iu())).Members)
                characterMap[mapping.Key[0]] = mapping.Value.Text ?? string.Empty;
            // Each rule gives a pattern, its flags and a replacement, with missing parts falling
            // back to string-table defaults. The pattern is compiled Bare.
            foreach (var rule in (analysis[Resources.StringTable.jZ()] ?? Caltania.Bim.Fields.Json.JsonValue.Parse(Resources.StringTable.Jk())).Items)
                replacements.Add((
                    BuildPattern(rule.Str(Resources.StringTable.hc(), Resources.StringTable.iX()), rule.Str(Resources.StringTable.Jj(), Resources.StringTable.iX()), PatternMode.Bare),
                    rule.Str(Resources.StringTable.jy(), Resources.StringTable.iX())));
            trimCharacters = analysis.Str(Resources.StringTable.jz(), Resources.StringTable.ResourceString21());
            // The three patterns differ only in mode: the word pattern is Anchored, the token
            // pattern is Bare and the delimiter pattern is Delimited.
            wordPattern = BuildPattern(analysis.Str(Resources.StringTable.KA(), Resources.StringTable.iX()), string.Empty, PatternMode.Anchored);
            tokenPattern = BuildPattern(analysis.Str(Resources.StringTable.Ka(), Resources.StringTable.iX()), string.Empty, PatternMode.Bare);
            delimiterPattern = BuildPattern(analysis.Str(Resources.StringTable.KB(), Resources.StringTable.iX()), string.Empty, PatternMode.Delimited);

            var sanitize = Caltania.Bim.Fields.FieldCatalog.ExpectMember(analysis, Resources.StringTable.ha());
            sanitizeForm = ParseForm(sanitize.Str(Resources.StringTable.jX(), Resources.StringTable.jx()));
            sanitizePattern = BuildPattern(sanitize.Str(Resources.StringTable.Kb(), Resources.StringTable.iX()), string.Empty, PatternMode.Bare);
            // Both lookups are null-conditional, so a missing outer or inner section yields the
            // default map. The outer key is the same table entry that ApplyOperations compares
            // operation names against.
            foreach (var operation in (analysis[Resources.StringTable.KC()]?[Resources.StringTable.Kc()] ?? Caltania.Bim.Fields.Json.JsonValue.Parse(Resources.StringTable.iu())).Members)
                operationMap[operation.Key[0]] = operation.Value.Text ?? string.Empty;
        }

        public Regex GetWordPattern() => wordPattern;

        public Regex GetTokenPattern() => tokenPattern;

        public Regex GetDelimiterPattern() => delimiterPattern;

        /// <summary>
        /// Compiles a pattern after expanding the catalog's field references, with
        /// a flag string such as <c>"i"</c> for case-insensitive, <c>"m"</c> for
        /// multi-line, <c>"s"</c> for single-line.
        /// </summary>
        public Regex BuildPattern(string source, string flags, PatternMode mode)
        {
            var expanded = this.ExpandReferences(source, new Stack<string>());
            string pattern;
            switch (mode)
            {
                case PatternMode.Anchored:
                    pattern = Resources.StringTable.KD() + expanded + Resources.StringTable.ResourceString111();
                    break;
                case PatternMode.Delimited:
                    pattern = Resources.StringTable.KD() + expanded + Resources.StringTable.Kd();
                    break;
                default:
                    pattern = expanded;
                    break;
            }
            var options = RegexOptions.CultureInvariant;
            // Each flag character adds one option, so "im" gives CultureInvariant, IgnoreCase and
            // Multiline. Empty flags leave only CultureInvariant, and a repeated flag changes
            // nothing because the options are OR-ed.
            foreach (var flag in flags)
            {
                options |= flag switch
                {
                    'i' => RegexOptions.IgnoreCase,
                    'm' => RegexOptions.Multiline,
                    's' => RegexOptions.Singleline,
                    _ => throw new Caltania.Bim.Fields.FieldCatalogException(
                        string.Format(Resources.StringTable.KE(), flag)),
                };
            }
            // Every compiled pattern carries MatchTimeout. A syntax error surfaces from the Regex
            // constructor as ArgumentException and is rethrown as FieldCatalogException with its
            // message appended.
            try
            {
                return new Regex(pattern, options, MatchTimeout);
            }
            catch (ArgumentException ex)
            {
                throw new Caltania.Bim.Fields.FieldCatalogException(Resources.StringTable.Ke() + ex.Message);
            }
        }

        private static readonly TimeSpan MatchTimeout = TimeSpan.FromSeconds(1);
        private static readonly Regex ReferencePattern = new Regex(Resources.StringTable.KI(), RegexOptions.CultureInvariant);

        /// <summary>
        /// Replaces each reference match with its definition, expanded recursively. Group 2 names
        /// the definition, and a non-empty group 1 is rejected outright.
        /// </summary>
        private string ExpandReferences(string source, Stack<string> expansionStack) => ReferencePattern.Replace(source, match =>
        {
            var name = match.Groups[2].Value;
            if (match.Groups[1].Value.Length > 0)
                throw new Caltania.Bim.Fields.FieldCatalogException(Resources.StringTable.aCp() + name + Resources.StringTable.aKu());
            // The stack holds the names being expanded on the current path, so a definition that
            // reaches itself throws instead of recursing forever. For example, expanding a, whose
            // body references b, whose body references a, finds a already on the stack.
            if (expansionStack.Contains(name))
                throw new Caltania.Bim.Fields.FieldCatalogException(Resources.StringTable.aKV() + name);
            if (!references.TryGetValue(name, out var definition))
                throw new Caltania.Bim.Fields.FieldCatalogException(Resources.StringTable.aCR() + name);
            // A definition supplies either a single pattern string or an array of parts joined
            // with a string-table separator.
            var body = definition.Has(Resources.StringTable.hc()) ? definition.Str(Resources.StringTable.hc(), Resources.StringTable.iX())
                : string.Join(Resources.StringTable.JP(), Caltania.Bim.Fields.FieldCatalog.ReadArray(definition[Resources.StringTable.aCr()]));
            // Pushed only around its own expansion and popped afterwards, so the same name used
            // twice side by side, rather than nested, expands both times.
            expansionStack.Push(name);
            var expanded = this.ExpandReferences(body, expansionStack);
            expansionStack.Pop();
            return expanded;
        });

        /// <summary>
        /// Accepts exactly the four names that UnicodeForms.NameOf produces. Anything else throws.
        /// </summary>
        private static NormalizationForm ParseForm(string name) => name switch
        {
            var value when value == Resources.StringTable.jx() => NormalizationForm.FormKC,
            var value when value == Resources.StringTable.KF() => NormalizationForm.FormC,
            var value when value == Resources.StringTable.Kf() => NormalizationForm.FormKD,
            var value when value == Resources.StringTable.KG() => NormalizationForm.FormD,
            _ => throw new Caltania.Bim.Fields.FieldCatalogException(Resources.StringTable.Kg() + name),
        };

        /// <summary>
        /// Normalises, folds, maps and rewrites a text, then splits it into tokens
        /// and sorts them by the token pattern.
        /// </summary>
        public SearchPlan Analyze(string text)
        {
            var normalized = Caltania.Bim.Fields.UnicodeForms.Normalize(text, analyzeForm);
            // Folding comes before character mapping and replacements, so their keys and patterns
            // see lower-cased input.
            normalized = this.FoldCase(normalized);
            if (characterMap.Count > 0)
            {
                var builder = new StringBuilder(normalized.Length);
                foreach (var character in normalized)
                    builder.Append(characterMap.TryGetValue(character, out var mapped) ? mapped : character.ToString());
                normalized = builder.ToString();
            }
            // If a replacement times out, ReplaceWith returns an empty string and every later step
            // works on that.
            foreach (var (pattern, replacement) in replacements) normalized = ReplaceWith(pattern, normalized, replacement);
            normalized = normalized.Trim(trimCharacters.ToCharArray());
            // Splits on the space character only, so other separators stay inside tokens unless an
            // earlier rule turned them into spaces. Empty pieces from runs of spaces are dropped,
            // so "a  b" gives ["a", "b"].
            var tokens = normalized.Split(' ').Where(token => token.Length > 0).ToList();
            // Each token is tested twice. A token whose match times out counts as not matching, so
            // it lands in remaining.
            var matching = tokens.Where(token => this.IsTokenMatch(token)).ToList();
            var remaining = tokens.Where(token => this.IsNotTokenMatch(token)).ToList();
            // The plan's include list is every token and its exclude list holds the matching ones.
            // Its query is the non-matching tokens joined with a string-table separator.
            return new SearchPlan(string.Join(Resources.StringTable.ResourceString21(), remaining), tokens, matching);
        }

        public string SanitizeLookup(string text)
        {
            var normalized = Caltania.Bim.Fields.UnicodeForms.Normalize(text, sanitizeForm);
            // Matches of the sanitize pattern are replaced with a string-table value, then only
            // space characters are trimmed. A timeout gives an empty string.
            return ReplaceWith(sanitizePattern, normalized, Resources.StringTable.ResourceString21()).Trim(' ');
        }

        public string ApplyOperations(string text, IEnumerable<string> operations)
        {
            // Operations apply in sequence, each to the previous result. An empty sequence returns
            // the text unchanged, and an unknown name throws.
            foreach (var operation in operations)
            {
                if (operation == Resources.StringTable.KH()) text = this.FoldCase(text);
                else if (operation == Resources.StringTable.KC())
                {
                    var builder = new StringBuilder(text.Length);
                    foreach (var character in text)
                        builder.Append(operationMap.TryGetValue(character, out var mapped) ? mapped : character.ToString());
                    text = builder.ToString();
                }
                else throw new Caltania.Bim.Fields.FieldCatalogException(Resources.StringTable.Kh() + operation);
            }
            return text;
        }

        /// <summary>
        /// Lower-cases per character, using the catalog's mappings first. A
        /// surrogate pair is lowered only when the result stays two characters long.
        /// </summary>
        public string FoldCase(string text)
        {
            var builder = new StringBuilder(text.Length);
            for (var index = 0; index < text.Length; index++)
            {
                var character = text[index];
                // A catalog mapping wins over every other rule, even for a high surrogate. In that
                // case its low surrogate is handled alone on the next pass.
                if (foldMap.TryGetValue(character, out var mapped)) builder.Append(mapped);
                else if (char.IsHighSurrogate(character) && index + 1 < text.Length && char.IsLowSurrogate(text[index + 1]))
                {
                    // Lowering the pair as a string handles characters outside the Basic
                    // Multilingual Plane. A result of any other length is discarded and the
                    // original pair kept.
                    var pair = text.Substring(index, 2);
                    var lowered = pair.ToLowerInvariant();
                    builder.Append(lowered.Length == 2 ? lowered : pair);
                    index++;
                }
                else builder.Append(char.ToLowerInvariant(character));
            }
            return builder.ToString();
        }

        internal static string ReplaceWith(Regex pattern, string text, string replacement)
        {
            try
            {
                // An evaluator inserts the replacement literally, so $ sequences in catalog
                // replacements are not read as group substitutions.
                return pattern.Replace(text, _ => replacement);
            }
            catch (RegexMatchTimeoutException)
            {
                return string.Empty;
            }
        }

        internal static bool IsMatchSafe(Regex pattern, string text)
        {
            try
            {
                return pattern.IsMatch(text);
            }
            catch (RegexMatchTimeoutException)
            {
                // A timeout counts as no match.
                return false;
            }
        }

        private bool IsTokenMatch(string token) => IsMatchSafe(this.GetTokenPattern(), token);

        private bool IsNotTokenMatch(string token) => !IsMatchSafe(this.GetTokenPattern(), token);

        /// <summary>Whether a character is a control separator or Unicode white space.</summary>
        public static bool IsSeparator(char character) => character is '\t' or '\n' or '\v' or '\f' or '\r'
            or '\u001C' or '\u001D' or '\u001E' or '\u001F' or ' ' or '\u0085'
            || CharUnicodeInfo.GetUnicodeCategory(character) is UnicodeCategory.LineSeparator
            or UnicodeCategory.ParagraphSeparator or UnicodeCategory.SpaceSeparator;

        /// <summary>
        /// Null, empty and all-separator text give false, while " a" gives true.
        /// </summary>
        public static bool ContainsNonSeparator(string text) => text != null && text.Any(character => !IsSeparator(character));

        /// <summary>
        /// Chooses how BuildPattern wraps an expanded pattern. Bare leaves it unchanged, while
        /// Anchored and Delimited share a string-table prefix and differ in suffix.
        /// </summary>
        internal enum PatternMode
        {
            Bare,
            Anchored,
            Delimited,
        }
    }

    /// <summary>The result of analysing a text: the query and its token lists.</summary>
    internal sealed class SearchPlan
    {
        private readonly string query;
        private readonly IReadOnlyList<string> includeTerms;
        private readonly IReadOnlyList<string> excludeTerms;

        /// <summary>
        /// Stores the lists as passed, without copying them.
        /// </summary>
        public SearchPlan(string query, IReadOnlyList<string> includeTerms, IReadOnlyList<string> excludeTerms)
        {
            this.query = query;
            this.includeTerms = includeTerms;
            this.excludeTerms = excludeTerms;
        }

        public string GetQuery() => query;
        public IReadOnlyList<string> GetIncludeTerms() => includeTerms;
        public IReadOnlyList<string> GetExcludeTerms() => excludeTerms;
    }
}
