using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;

namespace Obligations.Spans;

internal static class TextHelpers
  {
    /// <summary>
    /// Holds regex escapes as text, not the characters themselves. It names the same set that
    /// IsWhiteSpace tests, so a change to one needs the same change to the other.
    /// </summary>
    public const string WhitespaceClass = " \\t\\n\\r\\f\\v\\x1c-\\x1f\\x85\\xa0\\u1680\\u2000-\\u200A\\u2028\\u2029\\u202F\\u205F\\u3000";

    /// <summary>
    /// This set is wider than char.IsWhiteSpace: it also treats 0x1C to 0x1F as whitespace. Every
    /// trim and split below depends on it.
    /// </summary>
    public static bool IsWhiteSpace(char chr)
    {
      return chr >= '\t' && chr <= '\r' || chr >= '\x1C' && chr <= ' ' || chr == '\x85' || chr == '\xA0' || chr == '\x1680' || chr >= '\x2000' && chr <= '\x200A' || chr == '\x2028' || chr == '\x2029' || chr == '\x202F' || chr == '\x205F' || chr == '\x3000';
    }

    public static bool IsLetterChar(char chr) => char.IsLetter(chr);

    public static bool IsLetterOrNumber(char chr) => char.IsLetter(chr) || char.IsNumber(chr);

    /// <summary>
    /// GetDigitValue also accepts characters that have a digit value but are not decimal digits,
    /// such as superscript two, which IsDigitChar rejects.
    /// </summary>
    public static bool IsNumericDigit(char chr) => CharUnicodeInfo.GetDigitValue(chr) >= 0;

    public static bool IsDigitChar(char chr) => char.IsDigit(chr);

    /// <summary>
    /// Needs at least one uppercase letter and no lowercase or titlecase letter. Digits and
    /// punctuation are ignored, so "A1" is true while "123" and the empty string are false.
    /// </summary>
    public static bool IsAllUpper(string value)
    {
      bool flag1 = false;
      foreach (char ch in value)
      {
        if (char.IsLower(ch) || CharUnicodeInfo.GetUnicodeCategory(ch) == UnicodeCategory.TitlecaseLetter)
          return false;
        if (char.IsUpper(ch))
          flag1 = true;
      }
      return flag1;
    }

    /// <summary>
    /// Mirror of IsAllUpper: "a1" is true, while "123" and the empty string are false.
    /// </summary>
    public static bool IsAllLower(string value)
    {
      bool flag = false;
      foreach (char ch in value)
      {
        if (char.IsUpper(ch) || CharUnicodeInfo.GetUnicodeCategory(ch) == UnicodeCategory.TitlecaseLetter)
          return false;
        if (char.IsLower(ch))
          flag = true;
      }
      return flag;
    }

    public static bool IsUpperChar(char chr) => char.IsUpper(chr);

    public static bool IsLowerChar(char chr) => char.IsLower(chr);

    public static string ToLower(string value) => value.ToLowerInvariant();

    /// <summary>
    /// Lowercases first, then turns each listed punctuation character into a space. One character
    /// is replaced by one, so word positions stay comparable across the text.
    /// </summary>
    public static string NormalizeLower(string value)
    {
      StringBuilder stringBuilder = new StringBuilder(value.ToLowerInvariant());
      foreach (char ch in " .,;#&()[]{}|\\/+*-_?!\"-'=")
        stringBuilder.Replace(ch, ' ');
      return stringBuilder.ToString();
    }

    /// <summary>
    /// Only the first character is raised and the rest is lowered, so "mcDONALD" becomes
    /// "Mcdonald". The empty string comes back unchanged.
    /// </summary>
    public static string ToTitleCase(string value) => value.Length != 0 ? char.ToUpperInvariant(value[0]).ToString() + value.Substring(1).ToLowerInvariant() : value;

    /// <summary>
    /// A negative index counts from the end and both indexes are clamped into the string. For
    /// "abcdef", (-2, 100) gives "ef"; when the end is not past the start the result is empty.
    /// </summary>
    public static string Slice(string value, int start, int endExclusive)
    {
      int startIndex = NormalizeIndex(value, start);
      int num = NormalizeIndex(value, endExclusive);
      return num <= startIndex ? string.Empty : value.Substring(startIndex, num - startIndex);
    }

    public static string SliceFrom(string value, int start) => Slice(value, start, value.Length);

    private static int NormalizeIndex(string value, int index)
    {
      if (index < 0) index += value.Length;
      // Clamps after the end-relative shift, so -10 on a length of 6 becomes -4 and then 0.
      return index < 0 ? 0 : index > value.Length ? value.Length : index;
    }

    public static string TrimWhitespace(string value) => TrimTrailingWhitespace(TrimLeadingWhitespace(value));

    public static string TrimLeadingWhitespace(string value)
    {
      int num = 0;
      while (num < value.Length && TextHelpers.IsWhiteSpace(value[num]))
        ++num;
      return value.Substring(num);
    }

    public static string TrimTrailingWhitespace(string value)
    {
      int num = value.Length;
      while (num > 0 && TextHelpers.IsWhiteSpace(value[num - 1]))
        --num;
      return value.Substring(0, num);
    }

    /// <summary>
    /// The second argument is a set of single characters, not a substring; any mix of them is
    /// removed from both ends.
    /// </summary>
    public static string TrimChars(string value, string characters) => TrimEndChars(TrimStartChars(value, characters), characters);

    public static string TrimStartChars(string value, string characters)
    {
      int num = 0;
      while (num < value.Length && characters.IndexOf(value[num]) >= 0)
        ++num;
      return value.Substring(num);
    }

    public static string TrimEndChars(string value, string characters)
    {
      int num = value.Length;
      while (num > 0 && characters.IndexOf(value[num - 1]) >= 0)
        --num;
      return value.Substring(0, num);
    }

    /// <summary>
    /// Runs of whitespace never produce empty entries. An empty or all-whitespace input gives an
    /// empty list.
    /// </summary>
    public static List<string> SplitWords(string input)
    {
      List<string> stringList = new List<string>();
      int index = 0;
      while (index < input.Length)
      {
        while (index < input.Length && TextHelpers.IsWhiteSpace(input[index]))
          ++index;
        int num = index;
        while (index < input.Length && !TextHelpers.IsWhiteSpace(input[index]))
          ++index;
        if (index > num)
          stringList.Add(input.Substring(num, index - num));
      }
      return stringList;
    }

    /// <summary>
    /// Same scan as SplitWords, but it answers (start, exclusive end) pairs into the input. Both
    /// loops must stay identical, or words and spans stop lining up.
    /// </summary>
    public static List<(int, int)> FindWordSpans(string input)
    {
      List<(int, int)> valueTupleList = new List<(int, int)>();
      int index = 0;
      while (index < input.Length)
      {
        while (index < input.Length && TextHelpers.IsWhiteSpace(input[index]))
          ++index;
        int start = index;
        while (index < input.Length && !TextHelpers.IsWhiteSpace(input[index]))
          ++index;
        if (index > start)
          valueTupleList.Add((start, index));
      }
      return valueTupleList;
    }

    /// <summary>
    /// Drops leading and trailing whitespace and turns every inner run into one space.
    /// </summary>
    public static string CollapseWhitespace(string value) => string.Join(" ", TextHelpers.SplitWords(value));

    /// <summary>
    /// The empty string counts as all whitespace.
    /// </summary>
    public static bool IsAllWhitespace(string value)
    {
      foreach (char c in value)
      {
        if (!TextHelpers.IsWhiteSpace(c))
          return false;
      }
      return true;
    }

    public static bool StartsWithOrdinal(string value, string prefix) => value.StartsWith(prefix, StringComparison.Ordinal);

    public static bool EndsWithOrdinal(string value, string suffix) => value.EndsWith(suffix, StringComparison.Ordinal);

    /// <summary>
    /// Ordinal comparison. An empty suffix in the list matches any value.
    /// </summary>
    public static bool EndsWithAny(string value, IEnumerable<string> suffixes)
    {
      foreach (string suffix in suffixes)
      {
        if (value.EndsWith(suffix, StringComparison.Ordinal))
          return true;
      }
      return false;
    }

    public static string EscapeSpecialChars(string input)
    {
      // Capacity is for the worst case, where every character gets a backslash.
      StringBuilder stringBuilder = new StringBuilder(input.Length * 2);
      foreach (char ch in input)
      {
        if (" .,;#&()[]{}|\\/+*-_?!\"'=".IndexOf(ch) >= 0)
          stringBuilder.Append('\\');
        stringBuilder.Append(ch);
      }
      return stringBuilder.ToString();
    }
  }

/// <summary>
/// Wraps the list without copying it, so later changes to the list show through. Every member that
/// would change it throws NotSupportedException.
/// </summary>
internal sealed class ReadOnlyListAdapter<T> : 
  IEnumerable,
  ICollection,
  IList,
  IEnumerable<T>,
  IReadOnlyCollection<T>,
  IReadOnlyList<T>,
  ICollection<T>,
  IList<T>
{
  private readonly List<T> _items;

  public ReadOnlyListAdapter(List<T> value) => _items = value;

  IEnumerator IEnumerable.GetEnumerator() => ((IEnumerable) _items).GetEnumerator();

  int ICollection.Count => _items.Count;

  bool ICollection.IsSynchronized => false;

  /// <summary>
  /// The adapter is its own sync root; the wrapped list is not exposed through it.
  /// </summary>
  object ICollection.SyncRoot => this;

  void ICollection.CopyTo(Array array, int index) => ((ICollection) _items).CopyTo(array, index);

  object IList.this[int index]
  {
    get => _items[index];
    set => throw new NotSupportedException();
  }

  bool IList.IsFixedSize => true;

  bool IList.IsReadOnly => true;

  int IList.Add(object value) => throw new NotSupportedException();

  void IList.Clear() => throw new NotSupportedException();

  bool IList.Contains(object value) => ((IList) _items).Contains(value);

  int IList.IndexOf(object value) => ((IList) _items).IndexOf(value);

  void IList.Insert(int index, object value) => throw new NotSupportedException();

  void IList.Remove(object value) => throw new NotSupportedException();

  void IList.RemoveAt(int index) => throw new NotSupportedException();

  IEnumerator<T> IEnumerable<T>.GetEnumerator() => ((IEnumerable<T>) _items).GetEnumerator();

  int IReadOnlyCollection<T>.Count => _items.Count;

  T IReadOnlyList<T>.this[int index] => _items[index];

  int ICollection<T>.Count => _items.Count;

  bool ICollection<T>.IsReadOnly => true;

  void ICollection<T>.Add(T item) => throw new NotSupportedException();

  void ICollection<T>.Clear() => throw new NotSupportedException();

  bool ICollection<T>.Contains(T item) => _items.Contains(item);

  void ICollection<T>.CopyTo(T[] array, int arrayIndex) => _items.CopyTo(array, arrayIndex);

  bool ICollection<T>.Remove(T item) => throw new NotSupportedException();

  T IList<T>.this[int index]
  {
    get => _items[index];
    set => throw new NotSupportedException();
  }

  int IList<T>.IndexOf(T item) => _items.IndexOf(item);

  void IList<T>.Insert(int index, T item) => throw new NotSupportedException();

  void IList<T>.RemoveAt(int index) => throw new NotSupportedException();
}

/// <summary>
/// Represents an index into a sequence, counted from the beginning or from the end.
/// </summary>
[ExcludeFromCodeCoverage]
internal readonly struct SliceIndex : IEquatable<SliceIndex>
{
    /// <summary>
    /// A from-start index is stored as-is, and a from-end index n as ~n (always negative). That is
    /// why 0 and ^0 stay distinct and why equality and hashing compare the raw field.
    /// </summary>
    private readonly int _value;

    /// <summary>
    /// Construct an object using a value and indication of whether it is from the beginning or end.
    /// </summary>
    /// <param name="value">
    /// The index value. It must be non-negative. For from-end indexes, value 0 means "end of sequence".
    /// </param>
    /// <param name="fromEnd">Indicates whether the index is from the beginning or from the end.</param>
    /// <exception cref="ArgumentOutOfRangeException">
    /// The value is negative.
    /// </exception>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public SliceIndex(int value, bool fromEnd = false)
    {
        if (value < 0)
        {
            IndexThrowHelper.ThrowOutOfRange();
        }

        if (fromEnd)
        {
            // ~value maps ^0 to -1, ^1 to -2, and so on.
            _value = ~value;
        }
        else
        {
            _value = value;
        }
    }

    /// <summary>
    /// Takes the raw stored form; only callers that have already encoded the value may use it.
    /// </summary>
    private SliceIndex(int value) => _value = value;

    /// <summary>
    /// Gets an index representing the first element.
    /// </summary>
    public static SliceIndex get_Start() => new SliceIndex(value: 0);

    /// <summary>
    /// Gets an index representing one past the end of a sequence.
    /// </summary>
    public static SliceIndex get_End() => new SliceIndex(value: ~0);

    /// <summary>
    /// Create a <see cref="SliceIndex"/> counted from the start of the sequence.
    /// </summary>
    /// <param name="value">The index value. It must be non-negative.</param>
    /// <returns>An instance of <see cref="SliceIndex"/> that is from start.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static SliceIndex FromStart(int value)
    {
        if (value < 0)
        {
            IndexThrowHelper.ThrowOutOfRange();
        }

        return new SliceIndex(unchecked(value));
    }

    /// <summary>
    /// Create a <see cref="SliceIndex"/> counted from the end of the sequence.
    /// </summary>
    /// <param name="value">The index value. It must be non-negative, where a value of 0 means "end of sequence".
    /// </param>
    /// <returns>An instance of <see cref="SliceIndex"/> that is from end.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static SliceIndex FromEnd(int value)
    {
        if (value < 0)
        {
            IndexThrowHelper.ThrowOutOfRange();
        }

        return new SliceIndex(unchecked(~value));
    }

    /// <summary>Returns the index value.</summary>
    public int GetValue()
    {
        // Undoes the complement for from-end indexes, so ^3 answers 3.
        if (_value < 0)
        {
            return ~_value;
        }
        else
        {
            return _value;
        }
    }

    /// <summary>Indicates whether the index is from the start or the end.</summary>
    public bool IsFromEnd() => _value < 0;

    /// <summary>
    /// Calculates the offset from the start of the sequence using the specified length.
    /// For a from-end index ^n the result is <c>length - n</c>; otherwise it is the index value.
    /// The caller is responsible for ensuring the length is valid for the sequence.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public int GetOffsetForLength(int length)
    {
        int offset = _value;
        if (IsFromEnd())
        {
            // The stored form is ~n = -n - 1, so adding length + 1 yields length - n. For ^2 with
            // length 10: -3 + 11 = 8.
            offset += length + 1;
        }
        return offset;
    }

    /// <summary>Converts from <see cref="System.Int32" /> to a <see cref="SliceIndex"/> using <see cref="FromStart"/>.</summary>
    public static implicit operator SliceIndex(int value) => FromStart(value);

    /// <summary>Indicates whether the current object is equal to another object of the same type.</summary>
    /// <param name="value">An object to compare with this index.</param>
    /// <returns>True if the two objects are equal; otherwise, false.</returns>
    public override bool Equals(object? value) => value is SliceIndex && _value == ((SliceIndex)value)._value;

    /// <summary>Indicates whether the current object is equal to another object of the same type.</summary>
    /// <param name="other">An object to compare with this object.</param>
    /// <returns>True if the two objects are equal; otherwise, false.</returns>
    public bool Equals(SliceIndex other) => _value == other._value;

    /// <summary>Returns the hash code for this instance.</summary>
    public override int GetHashCode() => _value;

    /// <summary>Converts the value of the current <see cref="SliceIndex"/> object to its equivalent string representation.</summary>
    /// <returns>The string representation of the value of this instance.</returns>
    public override string ToString() => IsFromEnd() ? ToStringFromEnd() : ((uint)GetValue()).ToString();

    private string ToStringFromEnd() => "^" + GetValue().ToString();

    private static class IndexThrowHelper
    {
        public static void ThrowOutOfRange() =>
            throw new ArgumentOutOfRangeException("value", "The index value must be non-negative.");
    }
}

/// <summary>Represent a range that has start and end indexes.</summary>
[ExcludeFromCodeCoverage]
internal readonly struct SliceRange : IEquatable<SliceRange>
{
    /// <summary>Represent the inclusive start index of the Range.</summary>
    public SliceIndex Start { get; }

    /// <summary>Represent the exclusive end index of the Range.</summary>
    public SliceIndex End { get; }

    /// <summary>Construct a Range object using the start and end indexes.</summary>
    /// <param name="start">Represent the inclusive start index of the range.</param>
    /// <param name="end">Represent the exclusive end index of the range.</param>
    public SliceRange(SliceIndex start, SliceIndex end)
    {
        Start = start;
        End = end;
    }

    /// <summary>Indicates whether the current Range object is equal to another object of the same type.</summary>
    /// <param name="value">An object to compare with this object</param>
    public override bool Equals(object? value)
    {
        return value is SliceRange r &&
            r.Start.Equals(Start) &&
            r.End.Equals(End);
    }

    /// <summary>Indicates whether the current Range object is equal to another object of the same type.</summary>
    /// <param name="other">An object to compare with this object</param>
    public bool Equals(SliceRange other) => other.Start.Equals(Start) && other.End.Equals(End);

    /// <summary>Returns the hash code for this instance.</summary>
    public override int GetHashCode()
    {
        return HashCombiner.Combine(Start.GetHashCode(), End.GetHashCode());
    }

    /// <summary>Converts the value of the current Range object to its equivalent string representation.</summary>
    public override string ToString()
    {
        return Start.ToString() + ".." + End.ToString();
    }

    /// <summary>Create a Range object starting from start index to the end of the collection.</summary>
    public static SliceRange StartingAt(SliceIndex start) => new SliceRange(start, SliceIndex.get_End());

    /// <summary>Create a Range object starting from first element to the end.</summary>
    public static SliceRange EndingAt(SliceIndex end) => new SliceRange(SliceIndex.get_Start(), end);

    /// <summary>Create a Range object starting from first element in the collection to the end of the collection.</summary>
    public static SliceRange get_All() => new SliceRange(SliceIndex.get_Start(), SliceIndex.get_End());

    /// <summary>Calculate the start offset and length of range object using a collection length.</summary>
    /// <param name="length">The length of the collection that the range will be used with. length has to be a non-negative value.</param>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public (int Offset, int Length) GetOffsetAndLength(int length)
    {
        // For length 10 and 2..^3: start 2, end 7, result (2, 5).
        int start;
        SliceIndex s = this.Start;
        if (s.IsFromEnd())
        {
            start = length - s.GetValue();
        }
        else
        {
            start = s.GetValue();
        }

        int end;
        SliceIndex e = this.End;
        if (e.IsFromEnd())
        {
            end = length - e.GetValue();
        }
        else
        {
            end = e.GetValue();
        }

        // The unsigned casts make a negative start or end look huge, so one comparison rejects
        // negatives, an end past length and a start after the end.
        if ((uint)end > (uint)length || (uint)start > (uint)end)
        {
            RangeThrowHelper.ThrowInvalidRange();
        }

        return (start, end - start);
    }

    private static class HashCombiner
    {
        /// <summary>
        /// Rotates h1 left by 5 bits and adds h1 before mixing in h2, so swapping Start and End
        /// usually changes the hash.
        /// </summary>
        public static int Combine(int h1, int h2)
        {
            int rotated = (h1 << 5) | (int)((uint)h1 >> 27);
            return (rotated + h1) ^ h2;
        }
    }

    private static class RangeThrowHelper
    {
        public static void ThrowInvalidRange() =>
            throw new ArgumentOutOfRangeException("length");
    }
}
