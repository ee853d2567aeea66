/*
 * Represents a Python value as a PyKind tag with one backing field per kind, built only through
 * the static factories, so the field matching Kind is the one that holds data. The accessors and
 * Truthy read that field; PyEquals and PyCompare follow Python equality and ordering, comparing
 * bool, int and float by exact value and falling back to PyText.Compare for strings and recursion
 * for lists and dicts. PyStr and PyRepr render text, using PyNumber.Repr for floats and PyDict key
 * order for dicts.
 */
namespace Caltania.Rules.Engine.Py;

public sealed class PyValue
{
    /// <summary>
    /// Equals the int.MinValue that compareNumbers and compareDoubles return when a NaN is
    /// involved.
    /// </summary>
    internal const int MinIntSentinel = int.MinValue;

    /// <summary>
    /// Only the field matching Kind is set; the rest keep their defaults.
    /// </summary>
    private bool boolValue;
    private System.Numerics.BigInteger intValue;
    private double floatValue;
    private string strValue;
    private System.Collections.Generic.IReadOnlyList<PyValue> listItems;
    private PyDict dictValue;

    /// <summary>
    /// Bool() hands out these shared instances instead of creating new ones; EmptyList shares one
    /// empty array.
    /// </summary>
    public static readonly PyValue None = new(PyKind.None);
    public static readonly PyValue True = new(PyKind.Bool) { boolValue = true };
    public static readonly PyValue False = new(PyKind.Bool);
    public static readonly PyValue EmptyList = List(System.Array.Empty<PyValue>());

    private PyValue(PyKind kind)
    {
        Kind = kind;
    }

    public PyKind Kind { get; }

    public static PyValue Bool(bool value) => value ? True : False;

    public static PyValue Int(System.Numerics.BigInteger value) =>
        new(PyKind.Int) { intValue = value };

    public static PyValue Int(long value) => new(PyKind.Int) { intValue = value };

    public static PyValue Float(double value) => new(PyKind.Float) { floatValue = value };

    /// <summary>
    /// Null is refused so that a null strValue marks a non-str value for AsStr.
    /// </summary>
    public static PyValue Str(string value) =>
        new(PyKind.Str) { strValue = value ?? throw new System.ArgumentNullException(Resources.StringTable.ha()) };

    // the list is kept as given, not copied
    public static PyValue List(System.Collections.Generic.IReadOnlyList<PyValue> items) =>
        new(PyKind.List) { listItems = items };

    /// <summary>
    /// The PyDict is stored by reference, so later Set calls on it show through this value.
    /// </summary>
    public static PyValue Dict(PyDict dict) => new(PyKind.Dict) { dictValue = dict };

    public bool IsNone => Kind == PyKind.None;

    public bool IsNumber => Kind is PyKind.Bool or PyKind.Int or PyKind.Float;

    /// <summary>
    /// Only a Bool converts here; Truthy gives the truth value of any kind.
    /// </summary>
    public bool AsBool =>
        Kind == PyKind.Bool ? boolValue : throw new System.InvalidOperationException(Resources.StringTable.aGi());

    // bool is an int subtype in Python, so arithmetic on it is too
    public System.Numerics.BigInteger AsInt => Kind switch
    {
        PyKind.Bool => boolValue ? System.Numerics.BigInteger.One : System.Numerics.BigInteger.Zero,
        PyKind.Int => intValue,
        _ => throw new System.InvalidOperationException(Resources.StringTable.aGJ()),
    };

    /// <summary>
    /// Ints above 2^53 lose precision in the double conversion.
    /// </summary>
    public double AsDouble => Kind switch
    {
        PyKind.Float => floatValue,
        PyKind.Int => (double)intValue,
        PyKind.Bool => boolValue ? 1.0 : 0.0,
        _ => throw new System.InvalidOperationException(Resources.StringTable.aGj()),
    };

    /// <summary>
    /// Relies on Str() never storing null, so any other kind throws.
    /// </summary>
    public string AsStr => strValue ?? throw new System.InvalidOperationException(Resources.StringTable.aGK());

    public System.Collections.Generic.IReadOnlyList<PyValue> AsList =>
        listItems ?? throw new System.InvalidOperationException(Resources.StringTable.aGk());

    public PyDict AsDict => dictValue ?? throw new System.InvalidOperationException(Resources.StringTable.aGL());

    /// <summary>
    /// The final arm covers Dict, the only kind left.
    /// </summary>
    public bool Truthy => Kind switch
    {
        PyKind.None => false,
        PyKind.Bool => boolValue,
        PyKind.Int => !intValue.IsZero,
        PyKind.Float => floatValue != 0.0, // NaN is truthy: NaN != 0.0
        PyKind.Str => strValue.Length > 0,
        PyKind.List => listItems.Count > 0,
        _ => dictValue.Count > 0,
    };

    public static bool PyEquals(PyValue a, PyValue b)
    {
        // Numbers of any kind compare by value, so True, 1 and 1.0 are equal; a NaN yields
        // int.MinValue, not 0, so it never equals anything, itself included.
        if (a.IsNumber && b.IsNumber)
            return compareNumbers(a, b) == 0;
        if (a.Kind != b.Kind)
            return false;
        return a.Kind switch
        {
            PyKind.None => true,
            PyKind.Str => string.Equals(a.strValue, b.strValue, System.StringComparison.Ordinal),
            PyKind.List => a.listItems.Count == b.listItems.Count && System.Linq.Enumerable.All(
                System.Linq.Enumerable.Zip(a.listItems, b.listItems, PyEquals), x => x),
            PyKind.Dict => equalDicts(a.dictValue, b.dictValue),
            // Neither side is dealt with as number
            _ => false
        };
    }

    private static bool equalDicts(PyDict a, PyDict b)
    {
        // Keys are unique, so equal counts plus every key of a being found in b means the same key
        // set; insertion order does not matter.
        if (a.Count != b.Count)
            return false;
        foreach (var key in a.Keys)
        {
            if (!b.TryGet(key, out var other) || !PyEquals(a[key], other))
                return false;
        }

        return true;
    }

    // ordering of numbers with numbers, str with str and lists element by element; null where
    // Python would refuse the comparison, int.MinValue when a NaN is involved.
    public static System.Nullable<int> PyCompare(PyValue a, PyValue b)
    {
        if (a.IsNumber && b.IsNumber)
            return compareNumbers(a, b);
        if (a.Kind == PyKind.Str && b.Kind == PyKind.Str)
            return PyText.Compare(a.strValue, b.strValue);
        if (a.Kind == PyKind.List && b.Kind == PyKind.List)
        {
            // The first unequal pair decides through a recursive PyCompare, so an unorderable
            // element gives null; an equal prefix falls back to length, so [1] < [1, 2].
            var shared = System.Math.Min(a.listItems.Count, b.listItems.Count);
            for (var k = 0; k < shared; k++)
            {
                if (!PyEquals(a.listItems[k], b.listItems[k]))
                    return PyCompare(a.listItems[k], b.listItems[k]);
            }

            return a.listItems.Count.CompareTo(b.listItems.Count);
        }

        return null;
    }

    // int against float compares the exact values, not through a rounded double, as Python does.
    private static int compareNumbers(PyValue a, PyValue b)
    {
        // Bool and int both go through AsInt, so True compares as 1.
        if (a.Kind != PyKind.Float && b.Kind != PyKind.Float)
            return a.AsInt.CompareTo(b.AsInt);
        if (a.Kind == PyKind.Float && b.Kind == PyKind.Float)
            return compareDoubles(a.floatValue, b.floatValue);
        double floatValue;
        System.Numerics.BigInteger intValue;
        int sign;
        // The float-against-int result is multiplied by sign, which flips it when the float is on
        // the right, so the answer is always a against b.
        if (a.Kind == PyKind.Float)
        {
            floatValue = a.floatValue;
            intValue = b.AsInt;
            sign = 1;
        }
        else
        {
            floatValue = b.floatValue;
            intValue = a.AsInt;
            sign = -1;
        }

        // Returned without the sign factor, so a NaN on either side gives int.MinValue.
        if (double.IsNaN(floatValue))
            return int.MinValue; // NaN == whatever is false; ordered just as false
        if (double.IsPositiveInfinity(floatValue))
            return sign;
        if (double.IsNegativeInfinity(floatValue))
            return -sign;
        // the floor converts to BigInteger exactly; equal floors are settled by the
        // fractional part
        var floorF = System.Math.Floor(floatValue);
        // A double that is a whole number converts to BigInteger exactly. Comparing 2^53 as float
        // with the int 2^53 + 1 gives -1, where converting the int to double would give equal. For
        // -2.5 against -3, the floors tie and the fraction makes the float larger.
        var fl = new System.Numerics.BigInteger(floorF);
        var c = fl.CompareTo(intValue);
        if (c == 0 && floorF != floatValue)
            c = 1;
        return sign * c;
    }

    // int.MinValue when either side is NaN
    private static int compareDoubles(double a, double b)
    {
        if (double.IsNaN(a) || double.IsNaN(b))
            return int.MinValue;
        // double.CompareTo returns 0 for -0.0 against 0.0, as Python's equality does.
        return a.CompareTo(b);
    }

    // str() - the human form
    public string PyStr() => Kind switch
    {
        PyKind.None => Resources.StringTable.aGl(),
        PyKind.Bool => boolValue ? Resources.StringTable.JV() : Resources.StringTable.Ju(),
        PyKind.Int => PyNumber.IntText(intValue),
        PyKind.Float => PyNumber.Repr(floatValue),
        PyKind.Str => strValue,
        _ => PyRepr(),
    };

    // repr() — inside containers and in a format, what a Rule author types back
    public string PyRepr()
    {
        switch (Kind)
        {
            case PyKind.Str:
                // The aGM() replacement runs first, so text inserted by the Jd() replacement is
                // not rewritten by it.
                return Resources.StringTable.Jd()
                    + strValue.Replace(Resources.StringTable.aGM(), Resources.StringTable.Nx()).Replace(Resources.StringTable.Jd(), Resources.StringTable.aGm())
                    + Resources.StringTable.Jd();
            case PyKind.List:
                // Elements use PyRepr, so strings inside a list appear quoted.
                return Resources.StringTable.Hd()
                    + string.Join(Resources.StringTable.ii(), System.Linq.Enumerable.Select(listItems, v => v.PyRepr()))
                    + Resources.StringTable.HE();
            case PyKind.Dict:
                var builder = new System.Text.StringBuilder(Resources.StringTable.Js());
                var first = true;
                foreach (var key in dictValue.Keys)
                {
                    if (!first)
                        builder.Append(Resources.StringTable.ii());
                    first = false;
                    // Keys are rendered as quoted strings in PyDict insertion order.
                    builder.Append(Str(key).PyRepr()).Append(Resources.StringTable.ResourceString20()).Append(dictValue[key].PyRepr());
                }

                return builder.Append('}').ToString();
            default:
                // None, Bool, Int and Float have the same str and repr.
                return PyStr();
        }
    }

    public override string ToString() => PyRepr();
}
