/*
 * Parses the requirements list and turns each requirement back into a Python dictionary.
 * ParseRequirements compares the schema value with a string-table entry and throws through
 * CreateError on a mismatch. It then builds one Requirement per "requirements" entry in a local
 * function that opens each entry as its own record and ends with EnsureAllRead.
 */
using System.Collections.Generic;
using System.Linq;
using Caltania.Rules.Engine.Py;
using Annotations3;

namespace Caltania.Rules.Engine.Market;

/// <summary>
/// One requirement the model encodes — the document, edition and clause it comes from, whether it is
/// binding, the quoted excerpt with its SHA-256, and an editor note.
/// </summary>
public sealed class Requirement
{
    public string Key { get; internal set; } = string.Empty;
    public string Document { get; internal set; } = string.Empty;
    public string Edition { get; internal set; } = string.Empty;
    public string Clause { get; internal set; } = string.Empty;
    public bool Binding { get; internal set; }
    public string Quote { get; internal set; } = string.Empty;
    public string QuoteSha256 { get; internal set; } = string.Empty;
    public string Note { get; internal set; } = string.Empty;

    internal static IReadOnlyList< Requirement> ParseRequirements(PyValue v, string origin)
    {
        var m = RecordReader.Open(v, origin);
        if (m.GetString("schema", null, null, 0, int.MaxValue) != Resources.StringTable.ahQ())
        {
            throw m.CreateError("reading_schema", "requirements-v1/requirements.json");
        }
        // ToList builds every requirement before the outer EnsureAllRead runs, so an error inside
        // an entry surfaces first.
        var out_ = m.GetList("requirements", true, 0).Select((e, i) => Build(e, i)).ToList();
        m.EnsureAllRead();
        return out_;

        Requirement Build(PyValue x, int i)
        {
            var d = RecordReader.Open(x, origin + "/requirements" + i.ToString());
            var r = new Requirement
            {
                Key = d.GetString("key", null, Resources.StringTable.ResourceString4134(), 0, int.MaxValue),
                Document = d.GetString("document", null, null, 0, int.MaxValue),
                Edition = d.GetString("edition", null, null, 0, int.MaxValue),
                Clause = d.GetString("clause", null, Resources.StringTable.ResourceString4135(), 0, int.MaxValue),
                Binding = d.GetBool("binding", null),
                Quote = d.GetString("quote", null, null, 1, int.MaxValue),
                QuoteSha256 = d.GetString("quote_sha256", null, Resources.StringTable.ahW(), 0, int.MaxValue),
                Note = d.GetString("note", "", null, 0, int.MaxValue)
            };
            d.EnsureAllRead();
            return r;
        }
    }

    /// <summary>
    /// As a Python value, every field present.
    /// </summary>
    internal PyValue ToPyValue()
    {
        // Uses the same eight keys Build reads, so a dictionary written here carries every key
        // ParseRequirements expects inside each list entry; it is wrapped with PyValue.Dict,
        // whereas Variant.ToPyDict returns the bare PyDict.
        var d = new PyDict();
        d.Set("key", PyValue.Str(Key));
        d.Set("document", PyValue.Str(Document));
        d.Set("edition", PyValue.Str(Edition));
        d.Set("clause", PyValue.Str(Clause));
        d.Set("binding", PyValue.Bool(Binding));
        d.Set("quote", PyValue.Str(Quote));
        d.Set("quote_sha256", PyValue.Str(QuoteSha256));
        d.Set("note", PyValue.Str(Note));
        return PyValue.Dict(d);
    }
}
