/*
 * Builds a depersonalizer from a signed pack and then finds and masks spans of text with it.
 * Create reads the manifest's profile, category, mode, market and group sections, compiles each
 * enabled rule once, and compiles the keep literals and host strings from the options. Every check
 * runs before the private constructor, so a failure returns a Result and no partial object. After
 * that the instance is only read from. Find runs the rules whose category is masked, cuts
 * keep-literal text out of their spans, adds case-insensitive host-string hits and merges
 * overlaps. Clean writes each merged span as its category in square brackets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Caltania.Foundation;
using Caltania.Privacy.Rules;
using Resources;

namespace Caltania.Privacy.Packs;

/// <summary>
/// Matching and masking with signed patterns: the first-line router of the agent-to-LLM path
/// and the export tool (the same engine).
///
/// Client names and in-house hosts go in by <see cref="FirstLineOptions.HostStrings"/>, as literal
/// strings matched regardless of case; they are not compiled to regex, a client name can hold
/// symbols that are special in a pattern. Keep literals exempt the text they match from masking.
/// </summary>
public sealed class PackDepersonalizer
{
    /// <summary>The profile is the first_line per privacy gate D1.</summary>
    public const string Profile = "first_line";

    /// <summary>The default category under which host strings (client name, in-house domain) are
    /// masked.</summary>
    public const string FailClosedCategory = "D1";

    /// <summary>
    /// One compiled pack rule: the regex, the capture group whose text forms the span, and an
    /// optional digit check the captured text must pass.
    /// </summary>
    private sealed class CompiledRule2
    {
        public CompiledRule2(
            string id,
            string category,
            Regex pattern,
            int groupIndex,
            DigitCheck? check)
        {
            Id         = id;
            Category   = category;
            Pattern    = pattern;
            GroupIndex = groupIndex;
            Check      = check;
        }

        public string      Id         { get; }
        public string      Category   { get; }
        public Regex       Pattern    { get; }   // the group index defines the span
        public int         GroupIndex { get; }
        public DigitCheck? Check      { get; }
    }

    /// <summary>
    /// A rule's kind must be in both this list and the profile's allowed kinds; either list alone
    /// can reject it.
    /// </summary>
    private static readonly string[] SupportedKinds = { StringTable.RegexKind(), StringTable.WholeWordsKind() };

    private readonly IReadOnlyList<CompiledRule2> _rules;
    private readonly IReadOnlyList<TermMatcher> _keep;
    private readonly IReadOnlyList<HostString> _hostStrings;
    /// <summary>
    /// Categories masked in this call; Find skips any rule or host string whose category is not in
    /// this set.
    /// </summary>
    private readonly HashSet<string> _masked;

    // Pack identity: what depersonalization was performed with. The exporter fixes it in the
    // audit-export record to attribute the artifact to a specific pack.
    private readonly string _packVersion;
    private readonly string _packDigest;

    /// <summary>
    /// Only Create calls this, after every manifest and option check has passed.
    /// </summary>
    private PackDepersonalizer(
        PiiPack pack,
        string market,
        string mode,
        IReadOnlyList<CompiledRule2> rules,
        IReadOnlyList<TermMatcher> keep,
        IReadOnlyList<HostString> hostStrings,
        HashSet<string> masked)
    {
        _packVersion = pack.Version;
        _packDigest = pack.Digest;
        Market = market;
        Mode = mode;
        _rules = rules;
        _keep = keep;
        _hostStrings = hostStrings;
        _masked = masked;
    }

    public string Market { get; }

    public string Mode { get; }

    /// <summary>Version of the signed pack that the depersonalization was performed
    /// with; the exporter fixes it in the audit record.</summary>
    public string PackVersion => _packVersion;

    /// <summary>Manifest SHA-256 of the depersonalization pack.</summary>
    public string PackDigest => _packDigest;

    /// <summary>
    /// Rule ids in compile order, each id once, built as a new array on every read.
    /// </summary>
    public IReadOnlyList<string> RuleIds => _rules.Select(rule => rule.Id).ToArray();

    /// <summary>
    /// Categories that will actually be masked in this call: the mode's categories that the pack
    /// allows to be masked.
    /// </summary>
    public IReadOnlyCollection<string> Categories => _masked;

    /// <summary>
    /// Lazily pairs each compiled rule's id with its regex, in compile order.
    /// </summary>
    public IEnumerable<(string, Regex)> Expressions => _rules.Select(rule => (rule.Id, rule.Pattern));

    /// <summary>
    /// Composes a depersonalizer from a signed pack. Market and mode come from the parameters.
    /// </summary>
    /// <param name="pack">Pack whose version and digest are fixed in the audit-export record.</param>
    /// <param name="market">Market key in the pack.</param>
    /// <param name="mode">Mode key in the pack.</param>
    public static Result<PackDepersonalizer> Create(
        PiiPack pack,
        string market,
        string mode,
        FirstLineOptions? options = null)
    {
        // A null pack gives a failed Result instead of an exception.
        if (pack is null)
            return Result.Fail<PackDepersonalizer>(StringTable.PackMissingCode(), null);
        // Default options mean no host strings, no keep literals, a minimum host-string length of
        // 2 and the pack's own timeout.
        options ??= new FirstLineOptions();

        // all loading and validation - before constructing the object: a failure must not
        // leave a half-built depersonalizer
        var loaded = RuleCatalog.Open(pack);
        if (!loaded.TryGetValue(out var catalog, out var failure))
            return failure;

        var doc = catalog.GetManifest();
        var profilePolicy = doc[StringTable.ProfilesKey()][StringTable.ProfileName()];
        if (profilePolicy.Kind != JsonKind.Map)
            return Result.Fail<PackDepersonalizer>(
                StringTable.ProfileMismatchCode(),
                StringTable.ProfileName());
        var allowedKinds = RuleCatalog.ReadStringListOrEmpty(profilePolicy[StringTable.ProfileKindsKey()]);
        // The profile timeout is in milliseconds and falls back to 1000 ms when absent; a
        // RegexTimeout in the options overrides it.
        var matchTimeout = TimeSpan.FromMilliseconds(profilePolicy[StringTable.TimeoutMsKey()].AsInt() ?? 1000);
        if (options.RegexTimeout is { } customTimeout)
            matchTimeout = customTimeout;
        // Matching ignores case unless the profile sets the flag to false.
        var caseInsensitive = profilePolicy[StringTable.IgnoreCaseKey()].AsBool() ?? true;

        // allCategories is every category a rule or host string may name; allowed is the subset
        // the pack lets be masked.
        var allCategories = RuleCatalog.ReadStringListOrEmpty(doc[StringTable.CategoriesKey()][StringTable.AllCategoriesKey()]);
        var allowed       = RuleCatalog.ReadStringListOrEmpty(doc[StringTable.CategoriesKey()][StringTable.MaskableCategoriesKey()]);

        // A null mode or market selects the default key.
        var modeNode = doc[StringTable.ModesKey()][mode ?? StringTable.DefaultText()];
        if (modeNode.Kind != JsonKind.Map)
            return Result.Fail<PackDepersonalizer>(StringTable.ModeUnknownCode(), mode);

        // Masked categories are the mode's categories that are also maskable, e.g. mode A, B, C
        // with maskable A, C gives A, C. An empty result fails with the same code as an unknown
        // mode.
        var masked = new HashSet<string>(
            RuleCatalog.ReadStringListOrEmpty(modeNode[StringTable.CategoriesKey()]).Where(allowed.Contains),
            StringComparer.Ordinal);
        if (masked.Count == 0)
            return Result.Fail<PackDepersonalizer>(StringTable.ModeUnknownCode(), mode);

        // ReadStringList returns null when the market has no list for the profile, and that is
        // reported as an unknown market.
        var enabled = RuleCatalog.ReadStringList(doc[StringTable.MarketsKey()][market ?? StringTable.DefaultText()][StringTable.ProfileName()]);
        if (enabled is null)
            return Result.Fail<PackDepersonalizer>(StringTable.MarketUnknownCode(), market);

        var rules = new List<CompiledRule2>();
        var seen  = new HashSet<string>(StringComparer.Ordinal);    // same rule - once
        // Groups are walked in the market's order, and that sets the order of the rules.
        foreach (var group in enabled)
        {
            var defined = RuleCatalog.ReadStringList(doc[StringTable.GroupsKey()][group][StringTable.RulesKey()]);
            if (defined is null)
                return Result.Fail<PackDepersonalizer>(StringTable.GroupUnknownCode(), group);

            foreach (var id in defined)
            {
                // A rule listed by several groups is compiled once, at its first position.
                if (!seen.Add(id))
                    continue;
                // Any rule that fails to compile fails the whole Create.
                var rule = Compile(catalog, id, allowedKinds, allCategories, matchTimeout, caseInsensitive);
                if (!rule.TryGetValue(out var compiled, out failure))
                    return failure;
                rules.Add(compiled);
            }
        }

        // keep literals: text they match is exempt from masking
        var keep = new List<TermMatcher>();
        // Keep literals use the same timeout and case setting as the rules.
        foreach (var literal in options.Keep)
        {
            var entry = TermMatcher.Create(catalog, literal, matchTimeout, caseInsensitive);
            if (!entry.TryGetValue(out var compiled, out failure))
                return failure;
            keep.Add(compiled);
        }

        // host strings too short to be distinctive are dropped; an unknown category fails the call
        var hostStrings = new List<HostString>();
        foreach (var entry in options.HostStrings)
        {
            // Null, empty and short values are skipped without error; with the default minimum of
            // 2, a one-character value is dropped.
            if (string.IsNullOrEmpty(entry.Value) || entry.Value.Length < options.MinHostStringLength)
                continue;
            // The category only has to be known, not masked; a host string in an unmasked category
            // is kept but Find ignores it.
            if (!allCategories.Contains(entry.Category))
                return Result.Fail<PackDepersonalizer>(StringTable.CategoryUnknownCode(), StringTable.HostStringCategoryDetail());
            hostStrings.Add(entry);
        }

        return Result.Ok(new PackDepersonalizer(pack, market, mode, rules, keep, hostStrings, masked));
    }

    // Loads and compiles one rule of the pack.
    private static Result<CompiledRule2> Compile(
        RuleCatalog catalog,
        string ruleId,
        IReadOnlyList<string> allowedKinds,
        IReadOnlyList<string> knownCategories,
        TimeSpan matchTimeout,
        bool caseInsensitive)
    {
        // ResolveEntry yields the rule node and the named definitions used to expand its pattern.
        var rule = catalog.ResolveEntry(ruleId);
        if (!rule.TryGetValue(out var pair, out var failure))
            return failure;
        var (node, definitions) = pair;

        // A rule must list the profile itself, not only be enabled by a group.
        if (!RuleCatalog.ContainsString(node[StringTable.ProfilesKey()], StringTable.ProfileName()))
            return Result.Fail<CompiledRule2>(StringTable.ProfileMismatchCode(), ruleId);

        // A missing kind falls back to the default text, which must then pass both kind lists.
        var kind = node[StringTable.KindKey()].AsString() ?? StringTable.DefaultText();
        if (!allowedKinds.Contains(kind, StringComparer.Ordinal)
            || !SupportedKinds.Contains(kind, StringComparer.Ordinal))
        {
            return Result.Fail<CompiledRule2>(StringTable.KindRejectedCode(), ruleId + StringTable.ResourceString20() + kind);
        }

        var category = node[StringTable.CategoryKey()].AsString() ?? StringTable.DefaultText();
        if (!knownCategories.Contains(category, StringComparer.Ordinal))
            return Result.Fail<CompiledRule2>(StringTable.CategoryUnknownCode(), ruleId);

        // The pattern is expanded with the pack's definitions before it is compiled; errors from
        // either step keep their code but get the rule id added to the detail.
        var source = node[StringTable.RegexKey()].AsString() ?? StringTable.DefaultText();
        var expanded = RegexSubset.Expand(source, definitions, null);
        if (!expanded.TryGetValue(out var pattern, out failure))
            return Result.Fail<CompiledRule2>(failure.Code, ruleId + StringTable.ResourceString20() + failure.Detail);

        var samples = RuleCatalog.ReadStringListOrEmpty(node[StringTable.SamplesKey()]);

        // Only whole-words rules get their source wrapped by WholeWords during compilation.
        Func<string, string>? sourceTransform = kind == StringTable.WholeWordsKind()
            ? WholeWords
            : null;

        var regex = RegexSubset.Compile(
            pattern,
            node[StringTable.FlagsKey()].AsString() ?? StringTable.DefaultText(),
            samples,
            StringTable.RegexOwnerName(),
            matchTimeout,
            caseInsensitive,
            sourceTransform);
        if (!regex.TryGetValue(out var compiled, out failure))
            return Result.Fail<CompiledRule2>(failure.Code, ruleId + StringTable.ResourceString20() + failure.Detail);

        // Group 0 is the whole match. The index may not exceed the group count of the expanded
        // pattern, so a pattern with two groups accepts 0 to 2.
        var groupIndex = node[StringTable.GroupKey()].AsInt() ?? 0;
        if (groupIndex < 0 || groupIndex > RegexSubset.Check(pattern).Groups)
            return Result.Fail<CompiledRule2>(StringTable.GroupOutOfRangeCode(), ruleId);

        // A check is optional, but a named check the catalog cannot resolve fails the rule.
        DigitCheck? check = null;
        var checkName = node[StringTable.CheckKey()].AsString();
        if (checkName is not null)
        {
            if (!catalog.GetDigitCheck(checkName).TryGetValue(out check, out failure))
                return Result.Fail<CompiledRule2>(failure.Code, ruleId + StringTable.ResourceString20() + failure.Detail);
        }

        return Result.Ok(new CompiledRule2(ruleId, category, compiled, groupIndex, check));
    }

    /// <summary>Wraps a whole-words pattern between the fixed edge fragments.</summary>
    public static string WholeWords(string source)
    {
        // Plain concatenation; the edge fragments come from the string table.
        return StringTable.WholeWordsPrefix() + source + StringTable.WholeWordsSuffix();
    }

    public string? Clean(string? text)
    {
        return Clean(text, out _);
    }

    /// <summary>
    /// replaced counts merged spans, not raw matches. For "ab CD ef" with one span at 3 of length 2
    /// in category P, the result is "ab [P] ef" and replaced is 1.
    /// </summary>
    public string? Clean(string? text, out int replaced)
    {
        replaced = 0;
        if (string.IsNullOrEmpty(text))
            return text;

        var spans = Find(text);
        if (spans.Count == 0)
            return text;

        var builder = new StringBuilder(text.Length);
        var position = 0;
        // Find returns sorted spans that do not overlap, so position only moves forward.
        foreach (var span in spans)
        {
            builder.Append(text, position, span.Start - position);
            builder.Append('[').Append(span.Category).Append(']');
            position = span.End;
            replaced++;
        }
        builder.Append(text, position, text.Length - position);
        return builder.ToString();
    }

    public bool HasPersonalData(string? text)
    {
        // Runs the full Find, keep and host-string passes included.
        return !string.IsNullOrEmpty(text) && Find(text).Count > 0;
    }

    public IReadOnlyList<PiiSpan> Find(string text)
    {
        if (string.IsNullOrEmpty(text))
            return Array.Empty<PiiSpan>();

        var spans = new List<PiiSpan>();
        foreach (var rule in _rules)
        {
            if (!_masked.Contains(rule.Category))
                continue;
            // A timeout in any rule at once returns one span over the whole text, skipping the
            // other rules, keep literals and host strings; Clean then turns the whole text into a
            // single tag.
            try
            {
                foreach (Match match in rule.Pattern.Matches(text))
                {
                    var group = match.Groups[rule.GroupIndex];
                    // Unmatched or empty groups are skipped; an empty span would insert a tag
                    // without replacing any text.
                    if (!group.Success || group.Length == 0)
                        continue;
                    // The digit check sees only the captured group's text.
                    if (rule.Check is null || rule.Check.Passes(group.Value))
                        spans.Add(new PiiSpan(group.Index, group.Length, rule.Category, rule.Id));
                }
            }
            catch (RegexMatchTimeoutException)
            {
                // a rule that times out masks the whole text
                return [new PiiSpan(0, text.Length, StringTable.TimeoutCategory(), rule.Id)];
            }
        }

        // Keep literals trim only rule spans; host strings are added after this, so keep text does
        // not exempt them.
        if (_keep.Count > 0 && spans.Count > 0)
            spans = ApplyKeep(text, spans);

        foreach (var host in _hostStrings)
        {
            if (!_masked.Contains(host.Category))
                continue;
            // Search resumes one character after each hit, so overlapping hits are found: "aa" in
            // "aaa" hits at 0 and 1, and the merge joins them into 0 to 3.
            var index = text.IndexOf(host.Value, StringComparison.OrdinalIgnoreCase);
            while (index >= 0)
            {
                spans.Add(new PiiSpan(index, host.Value.Length, host.Category, StringTable.HostStringRule()));
                // Stops once the next start would pass the end of the text.
                index = index + 1 < text.Length
                    ? text.IndexOf(host.Value, index + 1, StringComparison.OrdinalIgnoreCase)
                    : -1;
            }
        }

        return MergeOverlaps(spans);
    }

    // Cuts the kept characters out of the spans; the remaining pieces lose their edge whitespace.
    private List<PiiSpan> ApplyKeep(string text, List<PiiSpan> spans)
    {
        // A character is kept if any keep matcher marks it.
        var kept = new bool[text.Length];
        foreach (var matcher in _keep)
            matcher.MarkMatches(text, kept);

        var result = new List<PiiSpan>(spans.Count);
        foreach (var span in spans)
        {
            var touched = false;
            // A span with no kept character passes through unchanged.
            for (var i = span.Start; i < span.End && !touched; i++)
                touched = kept[i];

            if (!touched)
            {
                result.Add(span);
                continue;
            }

            // The span splits into runs of characters that are not kept, and each run is trimmed
            // of edge whitespace. For "Acme Corp Ltd" with "Corp" kept, this gives "Acme" and
            // "Ltd".
            var position = span.Start;
            while (position < span.End)
            {
                while (position < span.End && kept[position])
                    position++;
                var start = position;
                while (position < span.End && !kept[position])
                    position++;
                var end = position;

                while (start < end && char.IsWhiteSpace(text[start]))
                    start++;
                while (end > start && char.IsWhiteSpace(text[end - 1]))
                    end--;

                // Runs that are empty or only whitespace are dropped.
                if (end > start)
                    result.Add(new PiiSpan(start, end - start, span.Category, span.Rule));
            }
        }
        return result;
    }

    /// <summary>
    /// Spans are sorted by start, longer first, and any span that starts before the last merged end
    /// is folded into it; spans that only touch stay separate.
    /// </summary>
    internal static IReadOnlyList<PiiSpan> MergeOverlaps(IEnumerable<PiiSpan> spans)
    {
        var merged = new List<PiiSpan>();
        foreach (var span in spans.OrderBy(item => item.Start).ThenByDescending(item => item.Length))
        {
            if (merged.Count > 0)
            {
                var last = merged[merged.Count - 1];
                if (span.Start < last.End)
                {
                    var end = Math.Max(last.End, span.End);
                    // The ordinal-smaller category wins and the earlier span's rule is kept, so
                    // [0,5) in B and [3,8) in A become [0,8) in A.
                    var category = string.CompareOrdinal(span.Category, last.Category) < 0 ? span.Category : last.Category;
                    merged[merged.Count - 1] = new PiiSpan(last.Start, end - last.Start, category, last.Rule);
                    continue;
                }
            }
            merged.Add(span);
        }
        return merged;
    }
}
