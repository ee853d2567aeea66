/*
 * Parses a pattern string into the PatternNode tree that CharDfa compiles, using recursive descent
 * over code points. The constructor converts the string to code points once. ParseAlternation,
 * ParseSequence, ParseRepeat and ParseAtom then call down in order of precedence, all advancing
 * the shared position field. Character classes and escapes resolve straight to RangeSet values.
 * Malformed input throws PatternSyntaxException with the StringTable.rp message. Repeat counts
 * above MaxRepeat, or too large for an int, use the StringTable.OE message instead.
 */
#nullable enable
using System.Collections.Generic;
using System.Globalization;
using Resources;
using Syntax;

namespace App.Xml
{
	internal sealed class PatternParser
	{
		public const int MaxRepeat = 1000;

		private readonly int[] codePoints;

		private int position;

		public static PatternNode Parse(string pattern)
		{
			PatternParser parser = new PatternParser(pattern);
			PatternNode result = parser.ParseAlternation();
			// Code 41 at top level stops ParseSequence without being consumed, so it is caught
			// here.
			if (!parser.IsAtEnd)
			{
				throw SyntaxError();
			}
			return result;
		}

		private PatternParser(string pattern)
		{
			// A surrogate pair becomes one code point, while a lone surrogate keeps its code unit
			// value, the same way Matches reads text.
			List<int> list = new List<int>(pattern.Length);
			for (int i = 0; i < pattern.Length; i++)
			{
				if (char.IsHighSurrogate(pattern[i]) && i + 1 < pattern.Length && char.IsLowSurrogate(pattern[i + 1]))
				{
					list.Add(char.ConvertToUtf32(pattern[i], pattern[i + 1]));
					i++;
				}
				else
				{
					list.Add(pattern[i]);
				}
			}
			codePoints = list.ToArray();
		}

		private bool IsAtEnd => position >= codePoints.Length;

		/// <summary>
		/// Returns -1 past the end, so comparisons against any code simply fail there.
		/// </summary>
		private int Peek(int offset = 0)
		{
			if (position + offset >= codePoints.Length)
			{
				return -1;
			}
			return codePoints[position + offset];
		}

		/// <summary>
		/// Has no bounds check, so callers must make sure input remains.
		/// </summary>
		private int Next()
		{
			return codePoints[position++];
		}

		private static PatternSyntaxException SyntaxError()
		{
			return new PatternSyntaxException(StringTable.rp());
		}

		private PatternNode ParseAlternation()
		{
			List<PatternNode> list = new List<PatternNode> { ParseSequence() };
			// Code 124 separates alternatives. An empty alternative becomes an empty SequenceNode,
			// so a pattern ending in the separator also matches the empty string.
			while (Peek() == 124)
			{
				position++;
				list.Add(ParseSequence());
			}
			if (list.Count != 1)
			{
				return new AlternationNode(list);
			}
			return list[0];
		}

		private PatternNode ParseSequence()
		{
			List<PatternNode> list = new List<PatternNode>();
			while (!IsAtEnd && Peek() != 124 && Peek() != 41)
			{
				list.Add(ParseRepeat());
			}
			// A single item is returned unwrapped, and zero items give an empty SequenceNode.
			if (list.Count != 1)
			{
				return new SequenceNode(list);
			}
			return list[0];
		}

		private PatternNode ParseRepeat()
		{
			PatternNode atom = ParseAtom();
			// Only one quantifier is taken per atom; a second one reaches ParseAtom and fails
			// there.
			switch (Peek())
			{
			case 63:
				position++;
				return new RepeatNode(atom, 0, 1);
			case 42:
				position++;
				return new RepeatNode(atom, 0, -1);
			case 43:
				position++;
				return new RepeatNode(atom, 1, -1);
			// The counted form is a number, optionally followed by code 44 and then either another
			// number or nothing, which means unbounded (-1). Counts 3 and 1 fail because max is
			// below min.
			case 123:
			{
				position++;
				int min = ParseNumber();
				int max = min;
				if (Peek() == 44)
				{
					position++;
					max = ((Peek() == 125) ? (-1) : ParseNumber());
				}
				if (Peek() != 125 || (max != -1 && max < min))
				{
					throw SyntaxError();
				}
				position++;
				return new RepeatNode(atom, min, max);
			}
			default:
				return atom;
			}
		}

		private int ParseNumber()
		{
			int start = position;
			while (true)
			{
				int c = Peek();
				if (c < 48 || c > 57)
				{
					break;
				}
				position++;
			}
			if (position == start)
			{
				throw SyntaxError();
			}
			char[] digits = new char[position - start];
			for (int i = 0; i < digits.Length; i++)
			{
				digits[i] = (char)codePoints[start + i];
			}
			// NumberStyles.None accepts digits only; too large for int or above MaxRepeat throws
			// with the OE message.
			if (!int.TryParse(new string(digits), NumberStyles.None, CultureInfo.InvariantCulture, out var result) || result > MaxRepeat)
			{
				throw new PatternSyntaxException(StringTable.OE());
			}
			return result;
		}

		private PatternNode ParseAtom()
		{
			// Code 40 opens a group, parsed as a full alternation that must end with 41; 46
			// matches everything except 10 and 13. The listed quantifier and closing codes are
			// errors when they stand alone.
			int c = Next();
			switch (c)
			{
			case 40:
			{
				PatternNode result = ParseAlternation();
				if (Peek() != 41)
				{
					throw SyntaxError();
				}
				position++;
				return result;
			}
			case 91:
				return new SetNode(ParseCharClass());
			case 46:
				return new SetNode(RangeSet.FromBounds(new ScalarValue.ArraySequence<int>(new int[] { 10, 10, 13, 13 })).Complement());
			case 92:
				return new SetNode(ParseEscape(out _));
			case 41:
			case 42:
			case 43:
			case 63:
			case 93:
			case 123:
			case 124:
			case 125:
				throw SyntaxError();
			default:
				return new SetNode(RangeSet.Single(c));
			}
		}

		private RangeSet ParseEscape(out int literal)
		{
			// literal stays -1 for escapes that denote a whole class. It is set only for
			// single-code-point escapes, which ParseClassItems can then use as range endpoints.
			literal = -1;
			if (IsAtEnd)
			{
				throw SyntaxError();
			}
			int c = Next();
			switch (c)
			{
			// Three letter escapes map to the control codes 10, 13 and 9.
			case 110:
				literal = 10;
				return RangeSet.Single(10);
			case 114:
				literal = 13;
				return RangeSet.Single(13);
			case 116:
				literal = 9;
				return RangeSet.Single(9);
			case 40:
			case 41:
			case 42:
			case 43:
			case 45:
			case 46:
			case 63:
			case 91:
			case 92:
			case 93:
			case 94:
			case 123:
			case 124:
			case 125:
				literal = c;
				return RangeSet.Single(c);
			case 115:
				return XmlNameCharSets.WhitespaceChars;
			case 83:
				return XmlNameCharSets.WhitespaceChars.Complement();
			case 105:
				return XmlNameCharSets.NameStartChars;
			case 73:
				return XmlNameCharSets.NameStartChars.Complement();
			case 99:
				return XmlNameCharSets.NameChars;
			case 67:
				return XmlNameCharSets.NameChars.Complement();
			case 100:
				return XmlNameCharSets.FromCurrentNames();
			case 68:
				return XmlNameCharSets.FromCurrentNames().Complement();
			case 119:
				return XmlNameCharSets.FromCurrentNameCache();
			case 87:
				return XmlNameCharSets.FromCurrentNameCache().Complement();
			case 112:
				return ParseProperty();
			case 80:
				return ParseProperty().Complement();
			// Any other printable ASCII symbol (33 to 126, not a letter or digit) escapes to
			// itself, while unlisted letters and digits are errors.
			default:
			{
				bool isLetterOrDigit = (c >= 65 && c <= 90) || (c >= 97 && c <= 122) || (c >= 48 && c <= 57);
				if (c > 32 && c < 127 && !isLetterOrDigit)
				{
					literal = c;
					return RangeSet.Single(c);
				}
				throw SyntaxError();
			}
			}
		}

		private RangeSet ParseProperty()
		{
			if (Peek() != 123)
			{
				throw SyntaxError();
			}
			position++;
			// The name runs up to the next code 125, must exist before the end, and may contain
			// only ASCII.
			int start = position;
			while (!IsAtEnd && Peek() != 125)
			{
				position++;
			}
			if (IsAtEnd)
			{
				throw SyntaxError();
			}
			List<char> list = new List<char>();
			for (int i = start; i < position; i++)
			{
				int c = codePoints[i];
				if (c > 127)
				{
					throw SyntaxError();
				}
				list.Add((char)c);
			}
			position++;
			string name = new string(list.ToArray());
			// Prefixed names must consist only of ASCII letters, digits and hyphens. They are
			// looked up after their first two characters, and an unknown one throws with the rq
			// message.
			if (name.StartsWith(StringTable.rQ(), System.StringComparison.Ordinal))
			{
				for (int j = 0; j < name.Length; j++)
				{
					char c = name[j];
					bool valid = (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-';
					if (!valid)
					{
						throw SyntaxError();
					}
				}
				return XmlNameCharSets.ForSortedName(name.Substring(2)) ?? throw new PatternSyntaxException(StringTable.rq());
			}
			if (!XmlNameCharSets.IsKnownName(name))
			{
				throw SyntaxError();
			}
			return XmlNameCharSets.ForName(name);
		}

		private RangeSet ParseCharClass()
		{
			// An optional leading 94 negates the items before any subtraction is applied. A nested
			// class introduced by 45 then 91 closes its own 93, so the outer class still needs
			// one.
			bool negated = Peek() == 94;
			if (negated)
			{
				position++;
			}
			RangeSet set = ParseClassItems();
			if (negated)
			{
				set = set.Complement();
			}
			if (Peek() == 45 && Peek(1) == 91)
			{
				position += 2;
				set = set.Subtract(ParseCharClass());
			}
			if (Peek() != 93)
			{
				throw SyntaxError();
			}
			position++;
			return set;
		}

		private RangeSet ParseClassItems()
		{
			RangeSet result = RangeSet.Empty;
			bool first = true;
			// A 93 as the very first item is an error, so classes cannot be empty. 45 followed by
			// 91 after an item ends the loop so that a subtraction can be parsed.
			while (true)
			{
				if (IsAtEnd)
				{
					throw SyntaxError();
				}
				int c = Peek();
				if (c == 93)
				{
					if (!first)
					{
						break;
					}
					throw SyntaxError();
				}
				if (c == 45 && Peek(1) == 91 && !first)
				{
					break;
				}
				if (c == 91)
				{
					throw SyntaxError();
				}
				int low;
				if (c == 92)
				{
					position++;
					RangeSet escaped = ParseEscape(out var literal);
					// Class-wide escapes cannot be range endpoints, so they are unioned in
					// directly.
					if (literal >= 0)
					{
						low = literal;
					}
					else
					{
						result = result.Union(escaped);
						first = false;
						continue;
					}
				}
				else
				{
					position++;
					low = c;
				}
				// 45 forms a range only when something other than 93, 91 or the end follows;
				// otherwise the next pass takes it literally.
				if (Peek() == 45 && Peek(1) != 93 && Peek(1) != 91 && Peek(1) != -1)
				{
					position++;
					int high;
					if (Peek() == 92)
					{
						position++;
						// The returned set is discarded; only a single-code-point escape may serve
						// as the upper end.
						ParseEscape(out high);
						if (high < 0)
						{
							throw SyntaxError();
						}
					}
					else
					{
						high = Next();
						if (high == 91)
						{
							throw SyntaxError();
						}
					}
					// A reversed range, such as low 122 with high 97, is a syntax error.
					if (high < low)
					{
						throw SyntaxError();
					}
					result = result.Union(RangeSet.Create(low, high));
				}
				else
				{
					result = result.Union(RangeSet.Single(low));
				}
				first = false;
			}
			return result;
		}
	}
}
