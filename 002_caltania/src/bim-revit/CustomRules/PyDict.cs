namespace Caltania.Rules.Engine.Py;

// Mutable and PyValue holds the reference itself, with identity equality and no content
// equality override.
public sealed class PyDict
{
    /// <summary>
    /// keyOrder and entries always hold the same key set: a key goes into keyOrder only when
    /// entries does not have it yet, so each key appears once.
    /// </summary>
    private readonly System.Collections.Generic.List<string> keyOrder = new();

    private readonly System.Collections.Generic.Dictionary<string, PyValue> entries =
        new(System.StringComparer.Ordinal);

    public int Count => keyOrder.Count;

    // keys in insertion order, as a Python dict keeps them
    public System.Collections.Generic.IReadOnlyList<string> Keys => keyOrder;

    /// <summary>
    /// A missing key throws KeyNotFoundException, as Dictionary does. Use TryGet when absence is
    /// expected.
    /// </summary>
    public PyValue this[string key] => entries[key];

    public bool TryGet(string key, out PyValue value)
    {
        if (entries.TryGetValue(key, out var existing))
        {
            value = existing;
            return true;
        }

        value = PyValue.None;
        return false;
    }

    public bool ContainsKey(string key) => entries.ContainsKey(key);
    /// <summary>
    /// Overwriting a key keeps its original position in Keys. Only a new key is appended.
    /// </summary>
    public void Set(string key, PyValue value)
    {
        if (!entries.ContainsKey(key))
            keyOrder.Add(key);
        entries[key] = value;
    }
}
