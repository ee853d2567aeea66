/*
 * Marks which characters of a text a rule covers. Create resolves the rule from the catalog and
 * takes one of two paths: a pattern is expanded and compiled through RegexSubset, and otherwise
 * the terms are normalized by mode into a set and, for affix modes, also into a list. MarkMatches
 * then sets entries of a caller-supplied flag array for each regex match or for each text token
 * that matches a term. Entries are only ever set to true, never cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using Caltania.Foundation;
using Caltania.Privacy.Packs;

namespace Caltania.Privacy.Rules;

/// <summary>
/// Marks the characters of a text that a rule covers, either through
/// the rule's compiled pattern or through its list of terms compared
/// under the rule's mode.
/// </summary>
internal sealed class TermMatcher
{
    /// <summary>
    /// Create rejects any mode outside this list; caseless and caselessSuffix fall through to
    /// ApplyMode's default lowercasing.
    /// </summary>
    private static readonly string[] Modes =
    {
        "exact", "suffix", "caseless", "domain", "host", "prefix",
        "caselessSuffix", "cyrillic",
    };

    /// <summary>
    /// Exactly one of pattern and mode is set, depending on which constructor ran.
    /// </summary>
    private readonly Regex? pattern;
    private readonly string? mode;
    private readonly HashSet<string> terms = new(StringComparer.Ordinal);
    /// <summary>
    /// Holds the terms for suffix, prefix and caselessSuffix modes and stays empty for the rest.
    /// </summary>
    private readonly string[] affixes = Array.Empty<string>();

    private TermMatcher(string name, Regex pattern)
    {
        Name = name;
        this.pattern = pattern;
    }

    private TermMatcher(string name, string mode, IReadOnlyList<string> terms)
    {
        Name = name;
        this.mode = mode;
        // Terms go through the same ApplyMode used on text tokens, so both sides compare in one
        // form.
        var normalized = terms.Select(term => ApplyMode(mode, term)).ToArray();
        if (mode == "suffix" || mode == "prefix" || mode == "caselessSuffix")
        {
            affixes = normalized;
        }

        foreach (var term in normalized)
        {
            this.terms.Add(term);
        }

        // Text tokens never contain '-', since it is not a token character, so these hyphen-free
        // copies let a term such as my-site.com match the text mysite.com.
        if (mode == "domain")
        {
            foreach (var term in normalized)
            {
                this.terms.Add(term.Replace("-", ""));
            }
        }
    }

    internal string Name { get; }

    internal static Result<TermMatcher> Create(
        RuleCatalog catalog, string id, TimeSpan timeout, bool strict)
    {
        // A rule that cannot be resolved fails with invalid_term_rule and the catalog's failure
        // code.
        if (!catalog.ResolveRule(id).TryGetValue(out var entry, out var failure))
        {
            return Result.Fail<TermMatcher>(
                "invalid_term_rule", id + ": " + failure.Code);
        }

        var (rule, fragments) = entry;
        var source = rule["pattern"].AsString();
        // A pattern takes precedence over terms; only the subset dialect is accepted, expanded
        // with the rule's fragments before compiling with the given timeout and strictness.
        if (source != null)
        {
            if (rule["dialect"].AsString() != "subset")
            {
                return Result.Fail<TermMatcher>(
                    "invalid_term_rule", id + ": unsupported pattern dialect");
            }

            if (!RegexSubset.Expand(source, fragments, null)
                    .TryGetValue(out var expanded, out var expandFailure))
            {
                return Result.Fail<TermMatcher>(
                    expandFailure.Code, id + ": " + expandFailure.Detail);
            }

            var features = RuleCatalog.ReadStringListOrEmpty(rule["features"]);
            if (!RegexSubset.Compile(expanded, rule["flags"].AsString() ?? "",
                        features, "subset", timeout, strict)
                    .TryGetValue(out var regex, out var compileFailure))
            {
                return Result.Fail<TermMatcher>(
                    compileFailure.Code, id + ": " + compileFailure.Detail);
            }

            return Result.Ok(new TermMatcher(id, regex));
        }

        // Without a pattern, both a term list and a mode from Modes are required.
        var terms = RuleCatalog.ReadStringList(rule["terms"]);
        var mode = rule["mode"].AsString();
        if (terms == null || mode == null
            || !Modes.Contains(mode, StringComparer.Ordinal))
        {
            return Result.Fail<TermMatcher>(
                "invalid_term_rule", id + ": terms and a known mode are required");
        }

        return Result.Ok(new TermMatcher(id, mode, terms));
    }

    internal void MarkMatches(string text, bool[] marks)
    {
        // marks must be at least as long as text, since every matched index is written into it.
        if (pattern != null)
        {
            try
            {
                foreach (Match match in pattern.Matches(text))
                {
                    for (var i = match.Index; i < match.Index + match.Length; i++)
                    {
                        marks[i] = true;
                    }
                }
            }
            catch (RegexMatchTimeoutException)
            {
                // A timed-out scan keeps the marks it made so far.
            }

            return;
        }

        var position = 0;
        while (position < text.Length)
        {
            if (!IsTermChar(text[position]) || text[position] == '.')
            {
                position++;
                continue;
            }

            var start = position;
            while (position < text.Length && IsTermChar(text[position]))
            {
                position++;
            }

            if (Matches(text.Substring(start, position - start)))
            {
                for (var i = start; i < position; i++)
                {
                    marks[i] = true;
                }
            }
        }
    }

    private static bool IsTermChar(char ch)
        => char.IsLetterOrDigit(ch) || ch == '.';

    private bool Matches(string token)
    {
        // Trailing dots are dropped before comparing, although the marked range still covers them.
        var trimmed = token.TrimEnd('.');
        if (trimmed.Length == 0)
        {
            return false;
        }

        // mode is non-null here because this path only runs when no pattern was given.
        var candidate = ApplyMode(mode!, trimmed);
        switch (mode)
        {
            case "suffix":
            case "caselessSuffix":
                // Empty affixes are skipped, since every string both starts and ends with the
                // empty string.
                return affixes.Any(affix => affix.Length > 0
                    && candidate.EndsWith(affix, StringComparison.Ordinal));
            case "prefix":
                return affixes.Any(affix => affix.Length > 0
                    && candidate.StartsWith(affix, StringComparison.Ordinal));
            default:
                return terms.Contains(candidate);
        }
    }

    private static string ApplyMode(string mode, string term)
    {
        // exact, suffix and prefix keep case; domain and host lowercase and drop trailing dots;
        // cyrillic lowercases and folds ё into е; caseless modes only lowercase, all with
        // invariant culture.
        switch (mode)
        {
            case "exact":
            case "suffix":
            case "prefix":
                return term;
            case "domain":
            case "host":
                return term.ToLowerInvariant().TrimEnd('.');
            case "cyrillic":
                return term.ToLowerInvariant().Replace('ё', 'е');
            default:
                return term.ToLowerInvariant();
        }
    }
}
