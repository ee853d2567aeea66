using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Caltania.Foundation;
using Resources;

namespace Caltania.Privacy.Packs;

public static partial class RegexSubset
{
    /// <summary>
    /// Checks <paramref name="source"/> against the subset and compiles it. A violation fails the call unless its code
    /// is one of the <paramref name="legacy"/> features the rule declares (hard violations always fail).
    /// <paramref name="sourceTransform"/> wraps the checked source before it is compiled; a <paramref name="use"/> of
    /// fullmatch or match anchors it at both ends or at the start.
    /// </summary>
    public static Result<Regex> Compile(
        string source,
        string flags,
        IEnumerable<string>? legacy,
        string use,
        TimeSpan timeout,
        bool cultureInvariant,
        Func<string, string>? sourceTransform)
    {
        var allowed = new HashSet<string>(legacy ?? Array.Empty<string>(), StringComparer.Ordinal);
        var refused = Check(source).Violations
            .FirstOrDefault(violation => HardViolations.Contains(violation.Code) || !allowed.Contains(violation.Code));
        if (refused != null)
        {
            return Result.Fail<Regex>(refused.Code, use + ": " + refused.Detail + " at " + refused.Position);
        }

        var options = cultureInvariant ? RegexOptions.CultureInvariant : RegexOptions.None;
        foreach (var flag in flags ?? string.Empty)
        {
            var option = flag switch
            {
                'i' => RegexOptions.IgnoreCase,
                'm' => RegexOptions.Multiline,
                's' => RegexOptions.Singleline,
                _ => RegexOptions.None
            };
            if (option == RegexOptions.None)
            {
                return Result.Fail<Regex>("flags", use + ": " + flag);
            }

            options |= option;
        }

        try
        {
            var pattern = sourceTransform?.Invoke(source) ?? source;
            pattern = use == StringTable.JN() ? "\\A(?:" + pattern + ")\\z" : use == StringTable.Jn() ? "\\A(?:" + pattern + ")" : pattern;
            return Result.Ok(new Regex(pattern, options, timeout));
        }
        catch (ArgumentException e)
        {
            return Result.Fail<Regex>("syntax", use + ": " + e.Message);
        }
    }

    private sealed partial class RegexParser
    {
        private SequenceNode ParseSequence()
        {
            var items = new List<RegexNode>();
            while (!AtEnd() && Peek() != '|' && Peek() != ')')
            {
                var atom = ParseAtom();
                if (atom == null)
                {
                    continue;
                }

                var quantifier = ParseQuantifier();
                items.Add(quantifier is { } bounds ? new QuantifierNode(bounds.Min, bounds.Max, atom) : atom);
            }

            return new SequenceNode(items);
        }
    }
}
