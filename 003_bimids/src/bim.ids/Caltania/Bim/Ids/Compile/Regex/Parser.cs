/*
 * Turns a pattern string into a tree of AlternationNode, ConcatNode, RepeatNode and LiteralNode by
 * recursive descent over its code points. Parse creates a parser whose position cursor is shared
 * by every method. ParseAlternation splits on '|', and ParseConcatenation collects items up to '|'
 * or ')'. ParseRepeat adds at most one quantifier to an atom, and ParseAtom handles groups,
 * bracket classes, dot, escapes and single characters. Bracket classes go through ParseClass and
 * ParseClassItems, which build CodePointRanges by union, inversion and subtraction. Each syntax
 * error throws PatternException, and Parse also fails if input remains after the top-level
 * alternation.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Annotations;

#nullable disable
namespace App.Validation
{
    internal sealed class PatternParser
    {
        /// <summary>
        /// Largest count accepted in a brace quantifier; ParseNumber checks the same value as the
        /// literal 1000.
        /// </summary>
        public const int MaxRepeat = 1000;

        /// <summary>
        /// The pattern as Unicode code points, built once in the constructor; all reads go through
        /// position.
        /// </summary>
        private readonly int[] codePoints;

        /// <summary>
        /// Index of the next unread code point. Methods advance it as they consume input, so the
        /// order of calls decides what each one sees.
        /// </summary>
        private int position;

        private PatternParser(string pattern)
        {
            List<int> points = new List<int>(pattern.Length);
            for (int index = 0; index < pattern.Length; index++)
            {
                // A valid high/low surrogate pair becomes one code point, so a character above
                // U+FFFF counts as a single atom. A lone surrogate is kept as its own value.
                if (char.IsHighSurrogate(pattern[index]) && index + 1 < pattern.Length && char.IsLowSurrogate(pattern[index + 1]))
                {
                    points.Add(char.ConvertToUtf32(pattern[index], pattern[index + 1]));
                    index++;
                }
                else
                {
                    points.Add((int)pattern[index]);
                }
            }

            codePoints = points.ToArray();
        }

        /// <summary>
        /// An empty pattern yields an empty ConcatNode, which matches only empty text.
        /// </summary>
        public static PatternNode Parse(string pattern)
        {
            PatternParser parser = new PatternParser(pattern);
            PatternNode root = parser.ParseAlternation();
            // ParseAlternation stops at an unmatched top-level ')', as in "a)b". That leaves input
            // unread, and the pattern is rejected here.
            if (!parser.AtEnd())
            {
                throw Error();
            }
            return root;
        }

        private bool AtEnd()
        {
            return position >= codePoints.Length;
        }

        /// <summary>
        /// Returns -1 past the end. -1 never equals a code point, so callers can compare the result
        /// without a bounds check.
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
        /// Has no end check; each caller confirms that input remains before calling it.
        /// </summary>
        private int Next()
        {
            return codePoints[position++];
        }

        private static PatternException Error()
        {
            return new PatternException(Resources.StringTable.LookupString530());
        }

        /// <summary>
        /// Splits on '|' (124). A single branch is returned unwrapped. An empty branch, as in "a|",
        /// becomes an empty ConcatNode and matches empty text.
        /// </summary>
        private PatternNode ParseAlternation()
        {
            List<PatternNode> options = new List<PatternNode>
            {
                this.ParseConcatenation()
            };
            while (this.Peek() == 124)
            {
                position++;
                options.Add(this.ParseConcatenation());
            }
            if (options.Count != 1)
            {
                return new AlternationNode(options);
            }
            return options[0];
        }

        /// <summary>
        /// Collects repeat items until the end, '|' (124) or ')' (41). The ')' is left unconsumed
        /// for the enclosing group in ParseAtom. One item is returned alone; zero or several are
        /// wrapped in a ConcatNode.
        /// </summary>
        private PatternNode ParseConcatenation()
        {
            List<PatternNode> parts = new List<PatternNode>();
            while (!this.AtEnd() && this.Peek() != 124 && this.Peek() != 41)
            {
                parts.Add(this.ParseRepeat());
            }
            if (parts.Count != 1)
            {
                return new ConcatNode(parts);
            }
            return parts[0];
        }

        /// <summary>
        /// Applies at most one quantifier. A second one, as in "a**", reaches ParseAtom as an atom
        /// and is rejected there.
        /// </summary>
        private PatternNode ParseRepeat()
        {
            PatternNode atom = this.ParseAtom();
            switch (this.Peek())
            {
                default:
                    return atom;
                // '?' (63) gives 0..1, '*' (42) gives 0..unbounded and '+' (43) gives
                // 1..unbounded, with -1 meaning no upper limit.
                case 63:
                    position++;
                    return new RepeatNode(atom, 0, 1);
                case 42:
                    position++;
                    return new RepeatNode(atom, 0, -1);
                case 43:
                    position++;
                    return new RepeatNode(atom, 1, -1);
                // '{' (123) starts {n}, {n,} or {n,m}: "{3}" gives 3..3, "{2,}" gives 2..-1 and
                // "{2,5}" gives 2..5. "{,5}" fails in ParseNumber because no digit follows the
                // brace.
                case 123:
                    position++;
                    {
                        int min = this.ParseNumber();
                        int max = min;
                        if (this.Peek() == 44)
                        {
                            position++;
                            max = ((this.Peek() == 125) ? (-1) : this.ParseNumber());
                        }
                        // Requires the closing '}' and, unless unbounded, max >= min, so "{5,2}"
                        // and "{2" are both errors.
                        if (this.Peek() != 125 || (max != -1 && max < min))
                        {
                            throw Error();
                        }
                        position++;
                        return new RepeatNode(atom, min, max);
                    }
            }
        }

        /// <summary>
        /// Reads a run of ASCII digits (48-57) and requires at least one.
        /// </summary>
        private int ParseNumber()
        {
            int begin = position;
            while (true)
            {
                int current = this.Peek();
                if (current < 48 || current > 57)
                {
                    break;
                }

                position++;
            }
            if (position == begin)
            {
                throw Error();
            }
            char[] digits = new char[position - begin];
            for (int index = 0; index < digits.Length; index++)
            {
                digits[index] = (char)codePoints[begin + index];
            }
            // NumberStyles.None allows digits only, with no sign or spaces. A value above 1000, or
            // one too large for int, throws the limit message rather than the syntax one, so
            // "{1001}" fails here.
            if (!int.TryParse(new string(digits), NumberStyles.None, CultureInfo.InvariantCulture, out var value) || value > 1000)
            {
                throw new PatternException(Resources.StringTable.LookupString143());
            }
            return value;
        }

        private PatternNode ParseAtom()
        {
            int current = this.Next();
            switch (current)
            {
                // '(' parses a full alternation and then needs a matching ')'. The group captures
                // nothing and returns its inner node, so "(ab)" and "ab" give the same tree.
                case 40:
                    {
                        PatternNode inner = this.ParseAlternation();
                        if (this.Peek() != 41)
                        {
                            throw Error();
                        }

                        position++;
                        return inner;
                    }
                case 91:
                    return new LiteralNode(this.ParseClass());
                case 46:
                    // '.' becomes the inverse of the set holding 10 and 13 (line feed and carriage
                    // return).
                    return new LiteralNode(CodePointRanges.FromPairs(new int[4] { 10, 10, 13, 13 }).Invert());
                case 92:
                    {
                        return new LiteralNode(this.ParseEscape(out _));
                    }
                // Quantifiers, closing brackets and '|' cannot start an atom, which rejects stray
                // or stacked quantifiers such as "*a" and "a+*".
                case 41:
                case 42:
                case 43:
                case 63:
                case 93:
                case 123:
                case 124:
                case 125:
                    throw Error();
                default:
                    // Any other code point matches only itself.
                    return new LiteralNode(CodePointRanges.Single(current));
            }
        }

        /// <summary>
        /// Called after the backslash has been consumed. literal is set to the escaped code point
        /// when the escape stands for one character, and stays -1 for multi-character classes.
        /// ParseClassItems uses this to decide whether the escape may be a range endpoint.
        /// </summary>
        private CodePointRanges ParseEscape(out int literal)
        {
            literal = -1;
            if (this.AtEnd())
            {
                throw Error();
            }
            int current = this.Next();
            switch (current)
            {
                // Other printable ASCII (33-126) that is neither a letter nor a digit escapes to
                // itself, e.g. \!. Unknown letters, digits, space, control characters and
                // non-ASCII code points are errors.
                default:
                    if (current > 32 && current < 127
                        && !((current >= 65 && current <= 90) || (current >= 97 && current <= 122) || (current >= 48 && current <= 57)))
                    {
                        literal = current;
                        return CodePointRanges.Single(current);
                    }
                    throw Error();
                // \n, \r and \t give line feed (10), carriage return (13) and tab (9).
                case 110:
                    literal = 10;
                    return CodePointRanges.Single(10);
                case 114:
                    literal = 13;
                    return CodePointRanges.Single(13);
                case 116:
                    literal = 9;
                    return CodePointRanges.Single(9);
                // Escaped metacharacters such as \( or \| stand for themselves.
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
                    literal = current;
                    return CodePointRanges.Single(current);
                // The letter escapes s, i, c, d and w return sets from NameCharacterClasses, and
                // their uppercase forms return the inverse. All of these leave literal at -1.
                case 115:
                    return NameCharacterClasses.Whitespace;
                case 83:
                    return NameCharacterClasses.Whitespace.Invert();
                case 105:
                    return NameCharacterClasses.NameStartChars;
                case 73:
                    return NameCharacterClasses.NameStartChars.Invert();
                case 99:
                    return NameCharacterClasses.NameChars;
                case 67:
                    return NameCharacterClasses.NameChars.Invert();
                case 100:
                    return NameCharacterClasses.GetNameStartSet();
                case 68:
                    return NameCharacterClasses.GetNameStartSet().Invert();
                case 119:
                    return NameCharacterClasses.GetNameSet();
                case 87:
                    return NameCharacterClasses.GetNameSet().Invert();
                // \p{...} reads a named property or block, and \P{...} returns that set inverted.
                case 112:
                    return this.ParsePropertyClass();
                case 80:
                    return this.ParsePropertyClass().Invert();
            }
        }

        /// <summary>
        /// Expects '{' right after p or P and reads the name up to '}'. A missing brace, or a name
        /// containing non-ASCII code points, is an error.
        /// </summary>
        private CodePointRanges ParsePropertyClass()
        {
            if (this.Peek() != 123)
            {
                throw Error();
            }
            position++;
            int begin = position;
            while (!this.AtEnd() && this.Peek() != 125)
            {
                position++;
            }
            if (this.AtEnd())
            {
                throw Error();
            }
            List<char> chars = new List<char>();
            for (int index = begin; index < position; index++)
            {
                int point = codePoints[index];
                if (point > 127)
                {
                    throw Error();
                }

                chars.Add((char)point);
            }
            position++;
            string name = new string(chars.ToArray());
            // A name starting with the string-table prefix may hold only ASCII letters, digits and
            // '-'. Everything after its first two characters is looked up as a block, and an
            // unknown block throws its own message.
            if (name.StartsWith(Resources.StringTable.LookupString531(), StringComparison.Ordinal))
            {
                string text = name;
                for (int i = 0; i < text.Length; i++)
                {
                    char c = text[i];
                    if (!((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '-'))
                    {
                        throw Error();
                    }
                }
                return NameCharacterClasses.GetBlock(name.Substring(2)) ?? throw new PatternException(Resources.StringTable.LookupString532());
            }
            // Any other name must be a known category name.
            if (!NameCharacterClasses.IsKnownName(name))
            {
                throw Error();
            }
            return NameCharacterClasses.GetCategoryForName(name);
        }

        /// <summary>
        /// Called after '[' has been consumed. A leading '^' inverts the items, and an optional
        /// '-[...]' part then recurses; the nested call consumes its own ']'. For "[a-z-[aeiou]]",
        /// the items are a-z, the inner class aeiou is subtracted, and the outer ']' is consumed
        /// last.
        /// </summary>
        private CodePointRanges ParseClass()
        {
            int first = this.Peek();
            if (first == 94)
            {
                position++;
            }
            CodePointRanges ranges = this.ParseClassItems();
            if (first == 94)
            {
                ranges = ranges.Invert();
            }

            // Subtraction happens after inversion, so "[^a-[b]]" means everything except a, minus
            // b.
            if (this.Peek() == 45 && this.Peek(1) == 91)
            {
                position += 2;
                CodePointRanges subtracted = this.ParseClass();
                ranges = ranges.Subtract(subtracted);
            }
            if (this.Peek() != 93)
            {
                throw Error();
            }

            position++;
            return ranges;
        }

        /// <summary>
        /// Reads items until ']' or the start of a '-[' subtraction and returns their union.
        /// Reaching the end of the pattern first is an error.
        /// </summary>
        private CodePointRanges ParseClassItems()
        {
            CodePointRanges ranges = CodePointRanges.Empty;
            bool first = true;
            while (true)
            {
                if (this.AtEnd())
                {
                    throw Error();
                }

                int current = this.Peek();
                // A ']' that comes right away means an empty class such as "[]" or "[^]" and is
                // rejected. After at least one item, it ends the items and is left unconsumed for
                // ParseClass.
                if (current == 93)
                {
                    if (!first)
                    {
                        break;
                    }
                    throw Error();
                }
                // '-[' ends the items only after at least one item, leaving it for ParseClass to
                // read as a subtraction.
                if (current == 45 && this.Peek(1) == 91 && !first)
                {
                    break;
                }

                // An unescaped '[' is not allowed inside a class.
                if (current == 91)
                {
                    throw Error();
                }

                int low;
                if (current == 92)
                {
                    position++;
                    CodePointRanges escaped = this.ParseEscape(out var literal);
                    // A multi-character escape such as \s joins the set but cannot start a range.
                    if (literal < 0)
                    {
                        ranges = ranges.Union(escaped);
                        first = false;
                        continue;
                    }
                    low = literal;
                }
                else
                {
                    position++;
                    low = current;
                }

                // A '-' forms a range only when something other than ']', '[' or the end follows
                // it. In "[a-]" the '-' is read as a literal on the next pass, while "[a-z]" gives
                // the range 97..122.
                if (this.Peek() == 45 && this.Peek(1) != 93 && this.Peek(1) != 91 && this.Peek(1) != -1)
                {
                    position++;
                    int high;
                    if (this.Peek() == 92)
                    {
                        position++;
                        // A range end written as an escape must stand for a single character, so
                        // \s as an upper bound is rejected.
                        this.ParseEscape(out high);
                        if (high < 0)
                        {
                            throw Error();
                        }
                    }
                    else
                    {
                        // An unescaped '[' cannot end a range.
                        high = this.Next();
                        if (high == 91)
                        {
                            throw Error();
                        }
                    }
                    // Reversed ranges such as "[z-a]" are errors.
                    if (high < low)
                    {
                        throw Error();
                    }

                    ranges = ranges.Union(CodePointRanges.Create(low, high));
                }
                else
                {
                    ranges = ranges.Union(CodePointRanges.Single(low));
                }
                first = false;
            }
            return ranges;
        }
    }
}
