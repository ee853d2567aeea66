/*
 * Turns IDS value conditions into plain-language text for display. Describe words a simple value
 * or a restriction, and Line pulls the value out of a property, attribute, classification or
 * material facet and builds a line only when that value is a restriction. A restriction becomes a
 * list of clauses: its enumeration, each pattern, then its limits. For each pattern, Pattern uses
 * PatternDescriber to word its shape, and Example uses ExampleGenerator to build a candidate value
 * that is then checked with Regex. Both parsers walk the pattern text with their own mutable
 * cursor and report unsupported input with FormatException, which the public wrappers turn into
 * null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Caltania.Bim.Ids;
using Resources;

namespace Caltania.Bim.Presentation.Ids;

/// <summary>
/// Builds plain-language descriptions of IDS value conditions for the non-technical user.
/// </summary>
public static class IdsConditionWords
{
    /// <summary>
    /// A simple value becomes a "must be" sentence and a restriction becomes its joined clauses;
    /// null or any other IdsValue subtype falls to the discard arm and gives an empty string.
    /// </summary>
    public static string Describe(IdsValue? value, UiStrings strings) => value switch
    {
        IdsSimpleValue simple => strings.Format(UiStrings.ConditionMustBe, simple.Text),
        IdsRestriction restriction => DescribeRestriction(restriction, strings),
        _ => string.Empty,
    };

    /// <summary>
    /// The full condition line for a citation: what value(s) the model element's value must satisfy,
    /// as a single sentence fragment. Empty for facets whose value is not a restriction.
    /// </summary>
    public static string Line(IdsFacet facet, UiStrings strings)
    {
        // Only these four facet kinds supply a value here; any other facet gives null, which then
        // fails the restriction test below.
        var value = facet switch
        {
            IdsPropertyFacet property => property.Value,
            IdsAttributeFacet attribute => attribute.Value,
            IdsClassificationFacet classification => classification.Value,
            IdsMaterialFacet material => material.Value,
            _ => null,
        };
        // Simple values and null values give an empty line here, even though Describe could word a
        // simple value.
        if (value is not IdsRestriction)
        {
            return string.Empty;
        }

        var description = Describe(value, strings);
        // A restriction with no enumeration, patterns or limits describes as empty, so the line is
        // empty rather than a ConditionLine wrapped around nothing.
        return description is { Length: > 0 } ? strings.Format(UiStrings.ConditionLine, description) : string.Empty;
    }

    /// <summary>
    /// Clauses are added in a fixed order: the enumeration, then each pattern in its stored order,
    /// then the seven limits. They are joined with the clause separator, so a restriction with
    /// nothing set gives an empty string.
    /// </summary>
    private static string DescribeRestriction(IdsRestriction restriction, UiStrings strings)
    {
        var parts = new List<string>();
        if (restriction.Enumeration.Count > 0)
        {
            // Each enumerated item is wrapped in the literal quote marks and joined with the list
            // separator, so items A and B form a single "one of" clause.
            parts.Add(strings.Format(
                UiStrings.ConditionOneOf,
                string.Join(
                    StringTable.ListSeparator(),
                    restriction.Enumeration.Select(item => StringTable.LiteralOpen() + item + StringTable.LiteralClose()))));
        }

        // Each pattern gets one of three wordings: the raw pattern when it has no describable
        // shape, the shape with an example when one can be generated, or the raw pattern with its
        // shape otherwise.
        foreach (var pattern in restriction.Patterns)
        {
            var shape = Pattern(pattern, strings);
            string part;
            // Pattern returns null on failure, and this test treats null and empty the same way.
            if (shape is not { Length: > 0 })
            {
                part = strings.Format(UiStrings.ConditionMatchesPattern, pattern);
            }
            else
            {
                // An example is attempted only for patterns whose shape could be described.
                var example = Example(pattern);
                part = example != null
                    ? strings.Format(UiStrings.ConditionPatternWithExample, shape, example)
                    : strings.Format(UiStrings.ConditionPatternDescribed, pattern, shape);
            }

            parts.Add(part);
        }

        // A limit is stored as text, and an empty string means the limit is absent and adds no
        // clause.
        AddLimit(parts, restriction.MinInclusive, UiStrings.ConditionMinInclusive, strings);
        AddLimit(parts, restriction.MinExclusive, UiStrings.ConditionMinExclusive, strings);
        AddLimit(parts, restriction.MaxInclusive, UiStrings.ConditionMaxInclusive, strings);
        AddLimit(parts, restriction.MaxExclusive, UiStrings.ConditionMaxExclusive, strings);
        AddLimit(parts, restriction.Length, UiStrings.ConditionLength, strings);
        AddLimit(parts, restriction.MinLength, UiStrings.ConditionMinLength, strings);
        AddLimit(parts, restriction.MaxLength, UiStrings.ConditionMaxLength, strings);
        return string.Join(StringTable.ClauseSeparator(), parts);
    }

    /// <summary>
    /// Formats one limit clause with the given resource key when the value text is non-empty.
    /// </summary>
    private static void AddLimit(List<string> parts, string value, string formatKey, UiStrings strings)
    {
        if (value.Length > 0)
        {
            parts.Add(strings.Format(formatKey, value));
        }
    }

    /// <summary>
    /// A plain-language rendering of an IDS pattern's shape, or null when the pattern cannot be
    /// described or the description would be unexpectedly long to show.
    ///
    /// Leading <c>^</c> and trailing <c>$</c> anchors are dropped because IDS treats them as implicit.
    /// </summary>
    public static string? Pattern(string pattern, UiStrings strings)
    {
        // The pattern is trimmed of whitespace, then every leading caret and trailing dollar is
        // removed, because TrimStart and TrimEnd strip repeats. Any FormatException thrown by the
        // describer is turned into null.
        try
        {
            var translator = new PatternDescriber(
                pattern.Trim().TrimStart('^').TrimEnd('$'),
                strings);
            var shape = translator.DescribeAlternatives();
            // Null is returned when the describer stopped before the end of the text, when the
            // shape is empty, or when it is longer than 400 characters. For example, "a)b" stops
            // at the unmatched ")" with text left over.
            if (!translator.IsAtEnd || shape.Length == 0 || shape.Length > 400)
            {
                return null;
            }

            return shape;
        }
        catch (FormatException)
        {
            return null;
        }
    }

    /// <summary>
    /// A value that matches <paramref name="pattern"/>, or null when one cannot be produced.
    ///
    /// Star and plus are always bounded, and the candidate is confirmed against the pattern
    /// before it is shown.
    /// </summary>
    public static string? Example(string pattern)
    {
        // A null pattern gives no example, unlike Pattern, which would throw on null.
        if (pattern is null)
        {
            return null;
        }

        // Trimmed the same way as in Pattern, so both see the same text and the regex check below
        // uses it.
        var trimmed = pattern.Trim().TrimStart('^').TrimEnd('$');
        try
        {
            var example = new ExampleGenerator(trimmed).ReadExample();
            // Candidates that are empty, longer than 40 characters, or start or end with
            // whitespace are dropped. For example, "a\s" generates "a " and is rejected because
            // trimming changes its length.
            if (example.Length == 0 || example.Length > 40 || example.Trim().Length != example.Length)
            {
                return null;
            }

            // The candidate must match the whole pattern. The non-capturing group keeps an
            // alternation inside the \A and \Z anchors, and the one-second timeout bounds the
            // check. Since .NET reads the pattern here, any construct the generator approximates
            // wrongly is filtered out.
            return Regex.IsMatch(example, @"\A(?:" + trimmed + @")\Z", RegexOptions.None, TimeSpan.FromSeconds(1))
                ? example
                : null;
        }
        catch (Exception ex) when (ex is FormatException or ArgumentException or RegexMatchTimeoutException or IndexOutOfRangeException)
        {
            return null;
        }
    }

    // ------------------------------------------------------------------
    // Example generation
    // ------------------------------------------------------------------

    /// <summary>
    /// Builds a short candidate match for a pattern: the first alternative of every alternation,
    /// the first member of every class, the smallest repeat count of every quantifier, and every
    /// literal passed through unchanged.
    /// </summary>
    private sealed class ExampleGenerator
    {
        /// <summary>
        /// Successive digit requests cycle through this text, so "\d\d\d" yields "123" and the
        /// eleventh digit wraps back to "1".
        /// </summary>
        private const string Digits = "1234567890";
        private readonly string _pattern;
        /// <summary>
        /// Shared cursor into the pattern, advanced by every parse method and rewound by
        /// ParseAlternation when an atom is repeated.
        /// </summary>
        private int _index;
        /// <summary>
        /// Count of digits handed out so far, used as the index into Digits.
        /// </summary>
        private int _rotation;

        public ExampleGenerator(string pattern)
        {
            _pattern = pattern;
        }

        /// <summary>
        /// Only the first alternative's text is returned. Later alternatives are still parsed to
        /// move the cursor to the closing ")" or the end, so their syntax errors still throw. For
        /// example, "a|b" yields "a".
        /// </summary>
        public string ReadExample()
        {
            var result = ParseAlternation();
            while (_index < _pattern.Length && _pattern[_index] == '|')
            {
                _index++;
                ParseAlternation();
            }

            return result;
        }

        /// <summary>
        /// Each atom is parsed once to find where its quantifier starts. The cursor and digit
        /// rotation are then rewound and the atom is re-parsed as many times as the quantifier's
        /// minimum. For "\d{3}", the count is 3, the rotation restarts for each repeat, and the
        /// result is "123". A count of zero leaves the atom out entirely.
        /// </summary>
        private string ParseAlternation()
        {
            var sb = new StringBuilder();
            // The loop stops at "|" or ")" so that ReadExample or the enclosing group handles
            // them.
            while (_index < _pattern.Length && _pattern[_index] != '|' && _pattern[_index] != ')')
            {
                var atomStart = _index;
                var rotationBefore = _rotation;
                ParseAtom();
                var count = ReadQuantifier();
                var afterAtom = _index;
                _rotation = rotationBefore;
                for (var i = 0; i < count; i++)
                {
                    _index = atomStart;
                    sb.Append(ParseAtom());
                }

                // The replays leave the cursor just after the atom, before its quantifier, so it
                // is moved past the quantifier again. Otherwise the quantifier would be read as
                // the next atom.
                _index = afterAtom;
            }

            return sb.ToString();
        }

        /// <summary>
        /// How many occurrences of the preceding atom the example holds: the smallest count the
        /// trailing quantifier allows.
        /// </summary>
        private int ReadQuantifier()
        {
            // No quantifier at the end of the text means one occurrence.
            if (_index >= _pattern.Length)
            {
                return 1;
            }

            switch (_pattern[_index])
            {
                // Star and question mark allow zero, so the atom is omitted. Plus needs one
                // occurrence.
                case '*':
                case '?':
                    _index++;
                    return 0;
                case '+':
                    _index++;
                    return 1;
                // Only the minimum before any comma is used, so "{2,5}" gives 2. "{,5}" parses an
                // empty string and throws FormatException, and NumberStyles.None rejects signs.
                case '{':
                    var close = _pattern.IndexOf('}', _index);
                    if (close < 0)
                    {
                        throw new FormatException(UiStrings.PatternBadRepeatBrace);
                    }

                    var minimum = int.Parse(
                        _pattern.Substring(_index + 1, close - _index - 1).Split(',')[0].Trim(),
                        System.Globalization.NumberStyles.None,
                        System.Globalization.CultureInfo.InvariantCulture);
                    _index = close + 1;
                    // A minimum above 20 throws, so Example returns null for such patterns.
                    if (minimum > 20)
                    {
                        throw new FormatException(UiStrings.PatternRepeatTooLarge);
                    }
                    return minimum;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// Returns the next digit in the cycle and advances the rotation.
        /// </summary>
        private string NextDigit() => Digits[_rotation++ % Digits.Length].ToString();

        /// <summary>
        /// Returns the text of one occurrence of the atom at the cursor and moves the cursor past
        /// it, stopping before any quantifier.
        /// </summary>
        private string ParseAtom()
        {
            var c = _pattern[_index++];
            switch (c)
            {
                case '(':
                    // A "(?:" prefix is skipped so that non-capturing groups are handled like
                    // plain groups.
                    if (_index + 1 < _pattern.Length && _pattern[_index] == '?' && _pattern[_index + 1] == ':')
                    {
                        _index += 2;
                    }

                    // The group yields its first alternative's text, and the closing ")" must
                    // follow or the pattern is rejected.
                    var inner = ReadExample();
                    if (_index >= _pattern.Length || _pattern[_index] != ')')
                    {
                        throw new FormatException(UiStrings.PatternUnbalancedParen);
                    }

                    _index++;
                    return inner;
                case '[':
                    return ParseCharacterClass();
                case '.':
                    return "x";
                case '\\':
                    return ParseEscape();
                // Any other character, including a quantifier character that appears where an atom
                // is expected, is copied as literal text, and the regex check in Example decides
                // whether the result is kept.
                default:
                    return c.ToString();
            }
        }

        /// <summary>
        /// Shorthand classes map to fixed representative characters: \d gives a rotating digit, \s
        /// gives a space, \D, \S and \w give "x", and \W gives "-". Any other escaped character is
        /// returned as itself, so "\." gives ".".
        /// </summary>
        private string ParseEscape()
        {
            if (_index >= _pattern.Length)
            {
                throw new FormatException(UiStrings.PatternTrailingBackslash);
            }

            var c = _pattern[_index++];
            switch (c)
            {
                case 'd':
                    return NextDigit();
                case 's':
                    return " ";
                case 'D':
                case 'S':
                case 'w':
                    return "x";
                case 'W':
                    return "-";
                case 'P':
                case 'p':
                    // The character right after p or P is skipped without being checked, and the
                    // category name runs from there up to the next "}".
                    var close = _pattern.IndexOf('}', _index);
                    if (close < 0)
                    {
                        throw new FormatException(UiStrings.PatternBadPropertyEscape);
                    }

                    var category = _pattern.Substring(_index + 1, close - _index - 1);
                    _index = close + 1;
                    if (c == 'P')
                    {
                        // A negated digit category gives "x", and any other negated category gives
                        // a space.
                        return category == StringTable.DigitCategory() || category == StringTable.AlternateDigitCategory() ? "x" : " ";
                    }

                    if (category == StringTable.LetterCategory())
                    {
                        return "x";
                    }

                    // A letter category gives "x", a digit category gives a rotating digit, and
                    // anything else gives "-".
                    return category == StringTable.DigitCategory() || category == StringTable.AlternateDigitCategory()
                        ? NextDigit()
                        : "-";
                default:
                    return c.ToString();
            }
        }

        /// <summary>
        /// A character that is a member of the class is selected; what it stood for is never
        /// consulted.
        /// </summary>
        private string ParseCharacterClass()
        {
            // Only the first member is kept, and range ends are skipped, so "[a-z]" gives "a". A
            // negated class always gives "x". A "]" placed directly after the opening bracket, or
            // after "^", counts as a member, not as the end.
            var negated = _index < _pattern.Length && _pattern[_index] == '^';
            if (negated)
            {
                _index++;
            }

            string? first = null;
            var seenFirst = false;
            while (_index < _pattern.Length && (_pattern[_index] != ']' || !seenFirst))
            {
                seenFirst = true;
                string candidate;
                if (_pattern[_index] == '\\')
                {
                    _index++;
                    candidate = ParseEscape();
                }
                else
                {
                    candidate = _pattern[_index++].ToString();
                }

                // A "-" followed by anything other than "]" starts a range, and both the dash and
                // the range end are consumed here.
                if (_index + 1 < _pattern.Length && _pattern[_index] == '-' && _pattern[_index + 1] != ']')
                {
                    _index += 2;
                }

                first ??= candidate;
            }

            // Running off the end of the text means the class was never closed.
            if (_index >= _pattern.Length)
            {
                throw new FormatException(UiStrings.PatternBadCharClass);
            }

            _index++;
            if (negated)
            {
                return "x";
            }

            if (first is null)
            {
                throw new FormatException(UiStrings.PatternEmptyCharClass);
            }

            // When the chosen member is a single space, a digit from the rotation is returned
            // instead, and the regex check decides whether that candidate is kept.
            if (first is (@"\n" or " "))
            {
                return NextDigit();
            }

            return first;
        }
    }

    // ------------------------------------------------------------------
    // Pattern description
    // ------------------------------------------------------------------

    /// <summary>
    /// Renders an IDS pattern in plain language: alternatives, groups, character classes, escapes
    /// and quantifiers each use a configured fragment from <see cref="UiStrings"/>, and runs of
    /// literal characters are quoted together. Any construct it cannot describe is rejected with a
    /// <see cref="FormatException"/> rather than guessed.
    /// </summary>
    private sealed class PatternDescriber
    {
        private readonly string _pattern;
        private readonly UiStrings _strings;
        /// <summary>
        /// Cursor into the pattern. Pattern reads IsAtEnd afterwards to reject text that
        /// DescribeAlternatives left unparsed.
        /// </summary>
        private int _index;

        public PatternDescriber(string pattern, UiStrings strings)
        {
            _pattern = pattern;
            _strings = strings;
        }

        public bool IsAtEnd => _index >= _pattern.Length;

        /// <summary>
        /// Each "|"-separated sequence is described, and the results are joined with the configured
        /// "or" fragment. A ")" ends the alternatives and is left for the enclosing group to check.
        /// </summary>
        public string DescribeAlternatives()
        {
            var alternatives = new List<string> { DescribeSequence() };
            while (!IsAtEnd && _pattern[_index] == '|')
            {
                _index++;
                alternatives.Add(DescribeSequence());
            }

            return string.Join(_strings[UiStrings.PatternOr], alternatives);
        }

        /// <summary>
        /// Adjacent unquantified literal characters are collected into one quoted run. A quantified
        /// atom or any non-literal atom flushes the run first, so order is kept. For "ab\d", the
        /// parts are quoted "ab" and then the digit wording, joined with the "then" fragment. For
        /// "ab+", the parts are quoted "a" and then one-or-more of quoted "b".
        /// </summary>
        private string DescribeSequence()
        {
            var parts = new List<string>();
            var text = new StringBuilder();
            while (!IsAtEnd && _pattern[_index] != '|' && _pattern[_index] != ')')
            {
                var (description, isLiteral, literal) = ReadAtom();
                // The quantifier is read straight after the atom, so it wraps only that atom's
                // description.
                var quantified = DescribeQuantifier(description);
                if (isLiteral && quantified == null)
                {
                    text.Append(literal);
                }
                else
                {
                    FlushLiteral();
                    parts.Add(quantified ?? description);
                }
            }

            FlushLiteral();
            return string.Join(_strings[UiStrings.PatternThen], parts);

            // The run is cleared after it is added, so each run is emitted only once.
            void FlushLiteral()
            {
                if (text.Length > 0)
                {
                    parts.Add(StringTable.LiteralOpen() + text + StringTable.LiteralClose());
                }

                text.Clear();
            }
        }

        /// <summary>
        /// Returns the atom's wording, whether it is a plain literal, and its raw character. A
        /// quantifier character in atom position throws, which catches forms such as "*a" or "a**".
        /// </summary>
        private (string Description, bool IsLiteral, string Literal) ReadAtom()
        {
            var c = _pattern[_index++];
            switch (c)
            {
                case '(':
                    if (_index + 1 < _pattern.Length && _pattern[_index] == '?' && _pattern[_index + 1] == ':')
                    {
                        _index += 2;
                    }

                    var inner = DescribeAlternatives();
                    if (IsAtEnd || _pattern[_index] != ')')
                    {
                        throw new FormatException(UiStrings.PatternUnbalancedParen);
                    }

                    _index++;
                    // A group recurses into DescribeAlternatives, and its wording is wrapped in
                    // the group brackets.
                    return (StringTable.GroupOpen() + inner + StringTable.ResourceString111(), false, string.Empty);
                case '[':
                    return (DescribeCharacterClass(), false, string.Empty);
                case '.':
                    return (_strings[UiStrings.PatternAnyCharacter], false, string.Empty);
                case '\\':
                    // An escaped ordinary character such as "\." is treated as a literal, so it
                    // can join a quoted run. Shorthand escapes are not literals.
                    var description = DescribeEscape(out var literal);
                    if (literal == null)
                    {
                        return (description, false, string.Empty);
                    }

                    return (StringTable.LiteralOpen() + literal + StringTable.LiteralClose(), true, literal);
                case '*':
                case '+':
                case '?':
                case '{':
                    throw new FormatException(UiStrings.PatternDanglingQuantifier);
                default:
                    return (StringTable.LiteralOpen() + c + StringTable.LiteralClose(), true, c.ToString());
            }
        }

        /// <summary>
        /// The literal out-parameter stays null for shorthand and category escapes and is set to
        /// the character for any other escape. \n, \r and \t are rejected. \p and \P need a "{" and
        /// one of the four recognised category names, and anything else throws.
        /// </summary>
        private string DescribeEscape(out string? literal)
        {
            literal = null;
            if (IsAtEnd)
            {
                throw new FormatException(UiStrings.PatternTrailingBackslash);
            }

            var c = _pattern[_index++];
            switch (c)
            {
                case 'd':
                    return _strings[UiStrings.PatternDigit];
                case 'D':
                    return _strings.Format(UiStrings.PatternNot, _strings[UiStrings.PatternDigit]);
                case 's':
                    return _strings[UiStrings.PatternWhitespace];
                case 'S':
                    return _strings.Format(UiStrings.PatternNot, _strings[UiStrings.PatternWhitespace]);
                case 'w':
                    return _strings[UiStrings.PatternWordCharacter];
                case 'W':
                    return _strings.Format(UiStrings.PatternNot, _strings[UiStrings.PatternWordCharacter]);
                case 'P':
                case 'p':
                    if (IsAtEnd || _pattern[_index] != '{')
                    {
                        throw new FormatException(UiStrings.PatternBadPropertyEscape);
                    }

                    var close = _pattern.IndexOf('}', _index);
                    if (close < 0)
                    {
                        throw new FormatException(UiStrings.PatternBadPropertyEscape);
                    }

                    var category = _pattern.Substring(_index + 1, close - _index - 1);
                    _index = close + 1;
                    string categoryText;
                    if (category == StringTable.CategoryNameA())
                    {
                        categoryText = _strings[UiStrings.PatternCategoryA];
                    }
                    else if (category == StringTable.CategoryNameB())
                    {
                        categoryText = _strings[UiStrings.PatternCategoryB];
                    }
                    else if (category == StringTable.LetterCategory())
                    {
                        categoryText = _strings[UiStrings.PatternLetter];
                    }
                    else if (category == StringTable.DigitCategory() || category == StringTable.AlternateDigitCategory())
                    {
                        categoryText = _strings[UiStrings.PatternDigit];
                    }
                    else
                    {
                        throw new FormatException(UiStrings.PatternBadPropertyEscape);
                    }

                    // Uppercase P negates the category wording.
                    if (c != 'p')
                    {
                        return _strings.Format(UiStrings.PatternNot, categoryText);
                    }

                    return categoryText;
                case 'n':
                case 'r':
                case 't':
                    throw new FormatException(UiStrings.PatternUnsupportedEscape);
                default:
                    literal = c.ToString();
                    return literal;
            }
        }

        /// <summary>
        /// Each member is worded, with ranges where present, and the members are joined with the
        /// list separator. The list is then wrapped as "not" for a negated class or as "any of"
        /// otherwise. An escaped shorthand such as \d keeps its own wording, while an escaped
        /// ordinary character can start a range.
        /// </summary>
        private string DescribeCharacterClass()
        {
            var negated = !IsAtEnd && _pattern[_index] == '^';
            if (negated)
            {
                _index++;
            }

            var items = new List<string>();
            var first = true;
            while (!IsAtEnd && (_pattern[_index] != ']' || first))
            {
                first = false;
                string item;
                if (_pattern[_index] == '\\')
                {
                    _index++;
                    item = DescribeEscape(out var literal);
                    if (literal != null)
                    {
                        item = DescribeRange(literal);
                    }
                }
                else
                {
                    item = DescribeRange(_pattern[_index++].ToString());
                }

                items.Add(item);
            }

            if (IsAtEnd)
            {
                throw new FormatException(UiStrings.PatternBadCharClass);
            }

            _index++;
            var list = string.Join(StringTable.ListSeparator(), items);
            return _strings.Format(negated ? UiStrings.PatternNot : UiStrings.PatternAnyOf, list);
        }

        /// <summary>
        /// "a-z" becomes quoted "a", the range separator and "z". In "a-]", the dash is not
        /// consumed here and becomes its own member on the next pass.
        /// </summary>
        private string DescribeRange(string start)
        {
            if (_index + 1 < _pattern.Length && _pattern[_index] == '-' && _pattern[_index + 1] != ']')
            {
                _index++;
                var end = _pattern[_index++];
                if (end == '\\')
                {
                    throw new FormatException(UiStrings.PatternEscapedRangeEnd);
                }

                return StringTable.LiteralOpen() + start + StringTable.RangeSeparator() + end + StringTable.LiteralClose();
            }

            return StringTable.LiteralOpen() + start + StringTable.LiteralClose();
        }

        /// <summary>
        /// Consumes and words a trailing quantifier, or returns null so the caller can merge a
        /// literal into a run. "{3}" means exactly three, "{2,}" at least two, and "{2,5}" between
        /// two and five. Counts that are not plain digits throw FormatException.
        /// </summary>
        private string? DescribeQuantifier(string atom)
        {
            if (IsAtEnd)
            {
                return null;
            }

            switch (_pattern[_index])
            {
                case '?':
                    _index++;
                    return _strings.Format(UiStrings.PatternOptional, atom);
                case '*':
                    _index++;
                    return _strings.Format(UiStrings.PatternZeroOrMore, atom);
                case '+':
                    _index++;
                    return _strings.Format(UiStrings.PatternOneOrMore, atom);
                case '{':
                    var close = _pattern.IndexOf('}', _index);
                    if (close < 0)
                    {
                        throw new FormatException(UiStrings.PatternBadRepeatBrace);
                    }

                    var bounds = _pattern.Substring(_index + 1, close - _index - 1).Split(',');
                    _index = close + 1;
                    if (bounds.Length == 1)
                    {
                        return _strings.Format(UiStrings.PatternExactly, atom, ParseCount(bounds[0]));
                    }

                    if (bounds[1].Trim().Length == 0)
                    {
                        return _strings.Format(UiStrings.PatternAtLeast, atom, ParseCount(bounds[0]));
                    }

                    return _strings.Format(UiStrings.PatternBetween, atom, ParseCount(bounds[0]), ParseCount(bounds[1]));
                default:
                    return null;
            }
        }

        /// <summary>
        /// Surrounding whitespace is trimmed, and then only plain digits are accepted, so "-1" or
        /// "+2" throw FormatException.
        /// </summary>
        internal static int ParseCount(string value) =>
            int.Parse(
                value.Trim(),
                System.Globalization.NumberStyles.None,
                System.Globalization.CultureInfo.InvariantCulture);
    }
}
