/*
 * Turns a JSON pack node into a RegexPack that holds its settings, an ordered list of PatternRule
 * entries and a replacement table. Parse stops at the first invalid field and returns a failed
 * Result. At use time, Resolve may normalize the text through the Redactor, then applies options
 * for the pack's codes. ResolveAll either returns the whole resolved text when a probe matches, or
 * builds strings from finder matches with Render. The constructor is private, so every instance
 * comes from a successful Parse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Caltania.Foundation;
using Resources;

namespace Caltania.Privacy.Rules;

// A parsed regex pack: its settings, its patterns and its replacement table.
internal sealed class RegexPack
{
	private readonly string sourceName;

	private readonly string mode;

	private readonly string scope;

	private readonly string action;

	private readonly IReadOnlyList<string> codes;

	private readonly IReadOnlyList<PatternRule> rules;

	private readonly IReadOnlyDictionary<string, string> replacements;

	private RegexPack(string sourceName, string mode, string scope, string action, IReadOnlyList<string> codes, IReadOnlyList<PatternRule> rules, IReadOnlyDictionary<string, string> replacements)
	{
		this.sourceName = sourceName;
		this.mode = mode;
		this.scope = scope;
		this.action = action;
		this.codes = codes;
		this.rules = rules;
		this.replacements = replacements;
	}

	internal string SourceName => sourceName;

	internal string Mode => mode;

	internal string Scope => scope;

	internal string Action => action;

	internal IReadOnlyList<string> Codes => codes;

	internal IReadOnlyList<PatternRule> Rules => rules;

	internal IReadOnlyDictionary<string, string> Replacements => replacements;

	internal static Result<RegexPack> Parse(string source, JsonNode node, IReadOnlyDictionary<string, JsonNode> shared, TimeSpan timeout)
	{
		// A missing setting takes its default. The check below then accepts only two values for
		// each setting.
		string mode = node[StringTable.Jf()].AsString() ?? StringTable.ha();
		string scope = node[StringTable.Jh()].AsString() ?? StringTable.ha();
		string action = node[StringTable.JI()].AsString() ?? StringTable.HN();
		if ((mode != StringTable.JG() && mode != StringTable.ha())
			|| (scope != StringTable.ha() && scope != StringTable.ResourceString92())
			|| (action != StringTable.HN() && action != StringTable.Jo()))
		{
			return Result.Fail<RegexPack>(StringTable.acF(), source);
		}

		IReadOnlyList<string> codes = RuleCatalog.ReadStringList(node[StringTable.Ji()]);
		// A read that yields null fails the pack only when the field is present. An absent field
		// (default Kind) gives an empty code list.
		if (codes == null && node[StringTable.Ji()].Kind == default)
		{
			codes = Array.Empty<string>();
		}

		if (codes == null || codes.Any(code => code != StringTable.KH() && code != StringTable.KC()))
		{
			return Result.Fail<RegexPack>(StringTable.acF(), source + StringTable.acf());
		}

		var rules = new List<PatternRule>();
		foreach (JsonNode entry in node[StringTable.JJ()].Items)
		{
			string matching = entry[StringTable.JK()].AsString() ?? StringTable.iX();
			string options = entry[StringTable.Jj()].AsString() ?? StringTable.iX();
			// Both regexes are compiled from the same pattern text. The finder uses the entry's
			// matching value and the probe uses a fixed one. On the first compile failure the
			// parse stops and keeps that failure's code, with the source name put before its
			// detail.
			if (!Redactor.CompilePattern(entry[StringTable.hc()].AsString(), options, matching, shared, timeout).TryGetValue(out Regex finder, out Failure failure)
				|| !Redactor.CompilePattern(entry[StringTable.hc()].AsString(), options, StringTable.JN(), shared, timeout).TryGetValue(out Regex probe, out failure))
			{
				return Result.Fail<RegexPack>(failure.Code, source + StringTable.ResourceString20() + failure.Detail);
			}

			var segments = new List<TextSegment>();
			foreach (JsonNode part in entry[StringTable.ResourceString92()].Items)
			{
				string text = part[StringTable.JL()].AsString();
				if (text != null)
				{
					// A literal segment has group 0 and no flag, so Render appends its text
					// unchanged.
					segments.Add(new TextSegment(text, 0, false, StringTable.iX()));
				}
				else
				{
					int? group = part[StringTable.Jl()].AsInt();
					// A segment without text must name a group of at least 1. A missing group or
					// one below 1 fails the whole pack.
					if (group.HasValue && group.Value >= 1)
					{
						segments.Add(new TextSegment(null, group.Value, part[StringTable.Je()].AsBool().GetValueOrDefault(), part[StringTable.JM()].AsString() ?? StringTable.iX()));
						continue;
					}

					return Result.Fail<RegexPack>(StringTable.acF(), source + StringTable.acG());
				}
			}

			// Under one scope value every entry needs at least one segment. Under the other,
			// entries must have none.
			if ((scope == StringTable.ResourceString92()) != (segments.Count > 0))
			{
				return Result.Fail<RegexPack>(StringTable.acF(), source + StringTable.acg());
			}

			// A segment that names a group above the finder's highest group number is rejected.
			// For example, a finder with groups 0, 1 and 2 fails a segment pointing at group 3.
			int maxGroup = finder.GetGroupNumbers().Max();
			if (segments.Any(segment => segment.Text == null && segment.GetIndex() > maxGroup))
			{
				return Result.Fail<RegexPack>(StringTable.acF(), source + StringTable.acH());
			}

			rules.Add(new PatternRule(finder, probe, matching, segments));
		}

		if (rules.Count == 0)
		{
			return Result.Fail<RegexPack>(StringTable.acF(), source + StringTable.ach());
		}

		var replacements = new Dictionary<string, string>(StringComparer.Ordinal);
		// Keys are compared ordinally, and a later duplicate key overwrites an earlier one. A
		// value that is not a string becomes the default string.
		foreach (KeyValuePair<string, JsonNode> pair in node[StringTable.Je()].Properties)
		{
			replacements[pair.Key] = pair.Value.AsString() ?? StringTable.iX();
		}

		return Result.Ok<RegexPack>(new RegexPack(source, mode, scope, action, codes, rules, replacements));
	}

	internal string Resolve(Redactor redactor, string text)
	{
		// Normalization is skipped only when the mode equals the first accepted value. Options are
		// applied in both cases.
		return redactor.ApplyOptions(Mode == StringTable.JG() ? text : redactor.Normalize(text), Codes);
	}

	internal IReadOnlyList<string> ResolveAll(Redactor redactor, string text)
	{
		// In the default scope the result is the resolved text itself, so there is at most one
		// element.
		if (Scope == StringTable.ha())
		{
			string first = MatchFirst(redactor, text);
			if (first == null)
			{
				return Array.Empty<string>();
			}

			return [first];
		}

		string resolved = Resolve(redactor, text);
		// Under this action, rules are tried in order, and only the first rule that matches
		// renders a single string.
		if (Action == StringTable.Jo())
		{
			foreach (PatternRule rule in Rules)
			{
				Match match = rule.Find(resolved).FirstOrDefault();
				if (match != null)
				{
					return [Render(rule, match)];
				}
			}

			return Array.Empty<string>();
		}

		var hits = new List<(int Index, int Rule, string Text)>();
		for (int i = 0; i < Rules.Count; i++)
		{
			foreach (Match match in Rules[i].Find(resolved))
			{
				hits.Add((match.Index, i, Render(Rules[i], match)));
			}
		}

		var results = new List<string>();
		// Hits are sorted by position, then rule order, then ordinal text, and repeated texts keep
		// only their first place. For example, rules 1 and 0 that both render "a" at index 3 give
		// one "a", ranked as rule 0.
		foreach (var hit in hits.OrderBy(h => h.Index).ThenBy(h => h.Rule).ThenBy(h => h.Text, StringComparer.Ordinal))
		{
			if (!results.Contains(hit.Text, StringComparer.Ordinal))
			{
				results.Add(hit.Text);
			}
		}

		return results;
	}

	internal string MatchFirst(Redactor redactor, string text)
	{
		string resolved = Resolve(redactor, text);
		foreach (PatternRule rule in Rules)
		{
			if (rule.Probe.IsMatch(resolved))
			{
				// The whole resolved text is returned, not the matched part. Null means no probe
				// matched.
				return resolved;
			}
		}

		return null;
	}

	internal bool MatchesExactly(Redactor redactor, string text)
	{
		IReadOnlyList<string> results = ResolveAll(redactor, text);
		// The single result is compared with the raw input. It is true only if resolution left the
		// text unchanged.
		return results.Count == 1 && results[0] == text;
	}

	internal bool Matches(string input)
	{
		// The probes run on the input as given, with no normalization or options.
		return Rules.Any(rule => rule.Probe.IsMatch(input));
	}

	private string Render(PatternRule rule, Match match)
	{
		var buf = new StringBuilder();
		foreach (TextSegment segment in rule.Segments)
		{
			if (segment.Text != null)
			{
				buf.Append(segment.Text);
			}
			else
			{
				Group group = match.Groups[segment.GetIndex()];
				// An optional group that did not take part in the match adds nothing, not even its
				// label.
				if (group.Success)
				{
					string value = group.Value;
					// A replacement is used only for flagged segments whose captured value is an
					// exact ordinal key.
					if (segment.GetFlagged() && Replacements.TryGetValue(value, out string replacement))
					{
						value = replacement;
					}

					buf.Append(segment.GetLabel()).Append(value);
				}
			}
		}

		return buf.ToString();
	}
}

// One pattern's authored block.
internal sealed class PatternRule(Regex finder, Regex probe, string matching, IReadOnlyList<TextSegment> segments)
{
	private readonly Regex finder = finder;

	private readonly string matching = matching;

	private readonly Regex probe = probe;

	private readonly IReadOnlyList<TextSegment> segments = segments;

	internal Regex Probe => probe;

	internal IReadOnlyList<TextSegment> Segments => segments;

	internal IEnumerable<Match> Find(string input)
	{
		// For one matching value, every non-overlapping match is returned. Otherwise at most the
		// first match is returned.
		if (matching == StringTable.Jm())
		{
			return finder.Matches(input).Cast<Match>();
		}

		Match match = finder.Match(input);
		if (!match.Success)
		{
			return Array.Empty<Match>();
		}

		return [match];
	}
}
