/*
 * Reads the fact list a rule set declares. The record's schema value must equal a string-table
 * entry before any fact is read. Each entry of "facts" then becomes one FactDef through the local
 * Build, which opens that entry as its own record and calls EnsureAllRead only after all of its
 * keys are fetched.
 */
using System.Collections.Generic;
using System.Linq;
using Caltania.Rules.Engine.Py;
using Annotations3;

namespace Caltania.Rules.Engine.Market;

/// <summary>
/// One categorical fact a rule's when_conditions may reference — its value list, and whether it is numeric.
/// </summary>
public sealed class FactDef
{
    public string Key { get; internal set; } = string.Empty;
    public string Label { get; internal set; } = string.Empty;
    public IReadOnlyList<string> Values { get; internal set; } = System.Array.Empty<string>();
    public bool Numeric { get; internal set; }

    internal static IReadOnlyList<FactDef> ParseFactDefs(PyValue v, string origin)
    {
        var p = RecordReader.Open(v, origin);
        if (p.GetString("schema", null, null, 0, int.MaxValue) != Resources.StringTable.ahm())
        {
            throw p.CreateError("reading_schema", "reading.py::reading_schema=1:schema v1 of reading.py::reading");
        }
        var out_ = p.GetList("facts", true, 0).Select((e, i) => Build(e, i)).ToList();
        p.EnsureAllRead();
        return out_;

        FactDef Build(PyValue m, int i)
        {
            // Origin gets "/facts" and the index with no separator, so origin "f" and i = 3 give
            // "f/facts3".
            var d = RecordReader.Open(m, origin + "/facts" + i.ToString());
            var f = new FactDef
            {
                Key = d.GetString("key", null, null, 0, int.MaxValue),
                Label = d.GetString("label", null, null, 0, int.MaxValue),
                Values = d.GetStrings("values", false, 0),
                Numeric = d.GetBool("numeric", false)
            };
            d.EnsureAllRead();
            return f;
        }
    }
}
