/*
 * Defines a tagged single value that holds text, a double, a long or a boolean, with ScalarKind
 * telling which, plus two adapters that show an array or one item as a read-only list.
 */
namespace App.Xml;

/// <summary>
/// What a <see cref="ScalarValue"/> holds.
/// </summary>
internal enum ScalarKind : byte
{
    Text = 0,
    Number = 1,
    Integer = 2,
    Boolean = 3,
}

/// <summary>
/// A single typed value: text, a floating-point number, an integer or a boolean.
/// </summary>
internal readonly struct ScalarValue
{
    /// <summary>
    /// Only the field matching Kind carries data; the factories fill the others with an empty
    /// string, 0 or false.
    /// </summary>
    private ScalarValue(ScalarKind kind, string text, double number, long integer, bool flag)
    {
        Kind = kind;
        Text = text;
        Number = number;
        Integer = integer;
        Flag = flag;
    }

    public ScalarKind Kind { get; }

    public string Text { get; }

    public double Number { get; }

    public long Integer { get; }

    public bool Flag { get; }

    public static ScalarValue FromText(string text)
    {
        return new ScalarValue(ScalarKind.Text, text, 0d, 0L, false);
    }

    public static ScalarValue FromNumber(double number)
    {
        // Non-text kinds store an empty string in Text, so reading Text for them gives empty text,
        // not the number.
        return new ScalarValue(ScalarKind.Number, string.Empty, number, 0L, false);
    }

    public static ScalarValue FromInteger(long integer)
    {
        return new ScalarValue(ScalarKind.Integer, string.Empty, 0d, integer, false);
    }

    public static ScalarValue FromBoolean(bool flag)
    {
        return new ScalarValue(ScalarKind.Boolean, string.Empty, 0d, 0L, flag);
    }

    /// <summary>An array seen as a read-only list.</summary>
    internal sealed class ArraySequence<T> : IReadOnlyList<T>
    {
        /// <summary>
        /// The array is held by reference, so later writes to it show through the list.
        /// </summary>
        private readonly T[] items;

        public ArraySequence(T[] items)
        {
            this.items = items;
        }

        public int Count => items.Length;

        public T this[int index] => items[index];

        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)items).GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>One item seen as a read-only list.</summary>
    internal sealed class ReadOnlyListWrapper<T> : IReadOnlyList<T>
    {
        private readonly T item;

        public ReadOnlyListWrapper(T item)
        {
            this.item = item;
        }

        public int Count => 1;

        /// <summary>
        /// Only index 0 exists; any other index throws.
        /// </summary>
        public T this[int index] => index == 0 ? item : throw new ArgumentOutOfRangeException(nameof(index));

        public IEnumerator<T> GetEnumerator()
        {
            // Yields the single item exactly once, matching Count.
            yield return item;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
