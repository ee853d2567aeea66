/*
 * Builds a value normalizer from a JSON definition and applies it. Create checks three header
 * values, reads three code-point tables, and compiles ordered replacement steps plus four
 * standalone patterns through CompilePattern, stopping at the first failure. Tokenize runs a raw
 * value through NFKC, the two tables, the steps in order and the trim set, then splits it into a
 * TokenizedText whose keywords FindNumber searches. Normalize, ApplyOptions and IsValid each use
 * one of the remaining tables or patterns on its own.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Caltania.Foundation;
using Caltania.Privacy.Fields;
using Caltania.Privacy.Packs;
using Resources;

namespace Caltania.Privacy.Rules
{
	/// <summary>The loaded, compiled normalizer definition.</summary>
	sealed class Redactor
	{
		readonly IReadOnlyDictionary<int, string> characterMap;

		readonly IReadOnlyDictionary<int, string> codePointMap;

		readonly IReadOnlyList<(Regex Pattern, string Token)> steps;

		readonly char[] trimChars;

		readonly Regex validPattern;

		readonly Regex keywordPattern;

		readonly Regex numberPattern;

		readonly Regex labelPattern;

		readonly IReadOnlyDictionary<int, string> optionMap;

		Redactor(
			IReadOnlyDictionary<int, string> characterMap,
			IReadOnlyDictionary<int, string> codePointMap,
			IReadOnlyList<(Regex Pattern, string Token)> steps,
			char[] trimChars,
			Regex validPattern,
			Regex keywordPattern,
			Regex numberPattern,
			Regex labelPattern,
			IReadOnlyDictionary<int, string> optionMap
		)
		{
			this.characterMap = characterMap;
			this.codePointMap = codePointMap;
			this.steps = steps;
			this.trimChars = trimChars;
			this.validPattern = validPattern;
			this.keywordPattern = keywordPattern;
			this.numberPattern = numberPattern;
			this.labelPattern = labelPattern;
			this.optionMap = optionMap;
		}

		/// <summary>
		/// Compiles the pack's rule section plus the resolved shared tables.
		///
		/// <para>
		/// Every pattern is compiled through <see
		/// cref="T:Caltania.Privacy.Packs.RegexSubset" /> with the given timeout.
		/// </para>
		/// </summary>
		internal static Result<Redactor> Create(
			JsonNode definition,
			IReadOnlyDictionary<string, JsonNode> fragments,
			TimeSpan timeout
		)
		{
			// If any one of the three header values differs from its expected constant, the whole
			// definition is rejected before anything is compiled.
			if (
				definition[StringTable.jX()].AsString() != StringTable.jx()
				|| definition[StringTable.KH()].AsString() != StringTable.aDA()
				|| definition[StringTable.ha()][StringTable.jX()].AsString() != StringTable.jx()
			)
			{
				return Result.Fail<Redactor>(
					StringTable.aDa(),
					StringTable.aDB()
				);
			}
			IReadOnlyDictionary<int, string> characterMap;
			Failure failure;
			IReadOnlyDictionary<int, string> codePointMap;
			IReadOnlyDictionary<int, string> optionMap;
			// Short-circuits, so failure holds the error from the first table that fails and later
			// tables are not read.
			if (
				!ReadTable(definition[StringTable.jY()]).TryGetValue(out characterMap, out failure)
				|| !ReadTable(definition[StringTable.jy()]).TryGetValue(out codePointMap, out failure)
				|| !ReadTable(definition[StringTable.KC()][StringTable.Kc()]).TryGetValue(out optionMap, out failure)
			)
			{
				return failure;
			}
			List<(Regex, string)> steps = new List<(Regex, string)>();
			// Steps keep definition order, and Tokenize feeds each step the previous step's
			// output, so reordering them changes results.
			foreach (JsonNode step in definition[StringTable.jZ()].Items)
			{
				string token = step[StringTable.jy()].AsString();
				if (token == null)
				{
					return Result.Fail<Redactor>(StringTable.aDa(), StringTable.aDb());
				}
				Regex stepPattern;
				// A step without its own second value gets the same default that the four patterns
				// below use.
				if (!CompilePattern(step[StringTable.hc()].AsString(), step[StringTable.Jj()].AsString() ?? StringTable.iX(), StringTable.Jm(), fragments, timeout).TryGetValue(out stepPattern, out failure))
				{
					return failure;
				}
				steps.Add((stepPattern, token));
			}
			// When the definition gives no trim string, a default from the string table is used;
			// each of its characters becomes a trim character.
			char[] trimChars = (definition[StringTable.jz()].AsString() ?? StringTable.ResourceString21()).ToCharArray();
			Regex validPattern;
			Regex keywordPattern;
			Regex numberPattern;
			Regex labelPattern;
			if (
				!CompilePattern(definition[StringTable.KA()].AsString(), StringTable.iX(), StringTable.Jn(), fragments, timeout).TryGetValue(out validPattern, out failure)
				|| !CompilePattern(definition[StringTable.Ka()].AsString(), StringTable.iX(), StringTable.Jm(), fragments, timeout).TryGetValue(out keywordPattern, out failure)
				|| !CompilePattern(definition[StringTable.KB()].AsString(), StringTable.iX(), StringTable.JN(), fragments, timeout).TryGetValue(out numberPattern, out failure)
				|| !CompilePattern(definition[StringTable.ha()][StringTable.Kb()].AsString(), StringTable.iX(), StringTable.Jm(), fragments, timeout).TryGetValue(out labelPattern, out failure)
			)
			{
				return failure;
			}
			return Result.Ok(new Redactor(characterMap, codePointMap, steps, trimChars, validPattern, keywordPattern, numberPattern, labelPattern, optionMap));
		}

		/// <summary>Expands and compiles one pattern leaf.</summary>
		internal static Result<Regex> CompilePattern(string source, string replacement, string options, IReadOnlyDictionary<string, JsonNode> fragments, TimeSpan timeout)
		{
			// A missing or empty source is rejected here, since an empty pattern would match at
			// every position.
			if (string.IsNullOrEmpty(source))
			{
				return Result.Fail<Regex>(StringTable.aDa(), StringTable.aDC());
			}
			// Fragment references are expanded first, then the expanded text is compiled with the
			// given options and timeout.
			if (!RegexSubset.Expand(source, fragments, null).TryGetValue(out string expanded, out Failure failure))
			{
				return failure;
			}
			return RegexSubset.Compile(expanded, replacement, null, options, timeout, true);
		}

		/// <summary>
		/// Reads a JSON object as a single-code-point keyed table, rejecting multi-code
		/// point keys and non-string values.
		/// </summary>
		static Result<IReadOnlyDictionary<int, string>> ReadTable(JsonNode node)
		{
			Dictionary<int, string> table = new Dictionary<int, string>();
			foreach (KeyValuePair<string, JsonNode> entry in node.Properties)
			{
				// Each key must decode to exactly one code point: a key such as "ab" gives two and
				// fails the whole table, as does any non-string value.
				int[] codePoints = UnicodeText.B(entry.Key).ToArray();
				string value;
				if (codePoints.Length != 1 || (value = entry.Value.AsString()) == null)
				{
					return Result.Fail<IReadOnlyDictionary<int, string>>(
						StringTable.aDa(),
						StringTable.aDc()
					);
				}
				// If two keys decode to the same code point, the later entry overwrites the
				// earlier one.
				table[codePoints[0]] = value;
			}
			return Result.Ok<IReadOnlyDictionary<int, string>>(table);
		}

		/// <summary>Normalizes display text for the label match.</summary>
		internal string Normalize(string text)
		{
			// Trims only the space character, not the wider trimChars set that Tokenize uses.
			return labelPattern.Replace(UnicodeText.Nfkc(text), StringTable.ResourceString21()).Trim(' ');
		}

		/// <summary>Applies the ordered steps to a raw element value.</summary>
		internal TokenizedText Tokenize(string value)
		{
			string text = UnicodeText.A(UnicodeText.Nfkc(value), characterMap);
			// An empty code-point map skips the rebuild entirely.
			if (codePointMap.Count > 0)
			{
				StringBuilder builder = new StringBuilder(text.Length);
				foreach (int codePoint in UnicodeText.B(text))
				{
					string mapped;
					builder.Append(codePointMap.TryGetValue(codePoint, out mapped) ? mapped : UnicodeText.a(codePoint));
				}
				text = builder.ToString();
			}
			foreach (var (pattern, token) in steps)
			{
				// The evaluator returns the token as literal text, so substitution syntax such as
				// $1 inside a token is not expanded.
				text = pattern.Replace(text, (Match _) => token);
			}
			text = text.Trim(trimChars);
			// Splitting on single spaces and dropping empty parts collapses runs: "a  b " yields
			// ["a","b"].
			string[] tokens = text.Split(' ').Where(part => part.Length > 0).ToArray();
			// Keywords and the rest split the tokens between them, each kept in original order;
			// only the rest is joined into Text.
			string[] keywords = tokens.Where(new Func<string, bool>(IsKeyword)).ToArray();
			IEnumerable<string> rest = tokens.Where(IsNotKeyword);
			return new TokenizedText(string.Join(StringTable.ResourceString21(), rest), tokens, keywords);
		}

		internal int? FindNumber(TokenizedText text)
		{
			foreach (string keyword in text.Keywords)
			{
				int number;
				// The first keyword that both matches numberPattern and parses is returned.
				// AllowLeadingSign accepts "-12" but not "1,000", and a value outside int range
				// fails TryParse, so the next keyword is tried.
				if (numberPattern.IsMatch(keyword) && int.TryParse(keyword, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out number))
				{
					return number;
				}
			}
			// Null when no keyword qualifies, including when the keyword list is empty.
			return null;
		}

		internal string ApplyOptions(string text, IReadOnlyList<string> options)
		{
			// Options apply in list order, each to the previous result; unrecognized options are
			// skipped and a repeated option is applied again.
			foreach (string option in options)
			{
				if (option == StringTable.KH())
				{
					text = UnicodeText.A(text, characterMap);
				}
				else
				{
					if (!(option == StringTable.KC()))
					{
						continue;
					}
					StringBuilder builder = new StringBuilder(text.Length);
					foreach (int codePoint in UnicodeText.B(text))
					{
						string mapped;
						builder.Append(optionMap.TryGetValue(codePoint, out mapped) ? mapped : UnicodeText.a(codePoint));
					}
					text = builder.ToString();
				}
			}
			return text;
		}

		internal bool IsValid(string text)
		{
			// IsMatch succeeds on a match anywhere in the text unless the pattern itself anchors.
			return validPattern.IsMatch(text);
		}

		bool IsKeyword(string token)
		{
			return keywordPattern.IsMatch(token);
		}

		bool IsNotKeyword(string token)
		{
			return !keywordPattern.IsMatch(token);
		}
	}
}
