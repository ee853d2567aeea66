/*
 * Turns a parsed JSON document of the caltania-inventory-schema/1 form into an immutable schema
 * object, or throws InventorySchemaException at the first problem. ParseCore reads the parts in a
 * fixed order: versions, header, record types, sections, named measures, and then identity. It
 * checks record references only after every type is loaded. It then builds the instance and
 * validates each named measure against it, because that check relies on the instance methods
 * ItemType and HasField. The small AsDict, Get, Str and AsList helpers enforce the expected JSON
 * kinds and name the offending key or context in the error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caltania.Rules.Engine.Py;

namespace Caltania.Rules.Engine.Inventory;

/// <summary>
/// The loaded form of an caltania-inventory-schema/1 file.
/// Parse does the whole load -- schema check, field accumulation across extends,
/// derived lists, section types -- and validates the named measures.
/// </summary>
public sealed class InventorySchema
{
    /// <summary>
    /// Compared with the document's "schema" entry by exact ordinal string equality, so any
    /// difference in case or spacing rejects the file.
    /// </summary>
    public const string SchemaId = "caltania-inventory-schema/1";

    private readonly IReadOnlyList<string> versions;
    private readonly IdentityDef identity;
    private readonly HeaderDef header;
    private readonly IReadOnlyList<SectionDef> sections;
    private readonly IReadOnlyDictionary<string, RecordType> types;
    private readonly IReadOnlyDictionary<string, NamedMeasure> namedMeasures;

    private InventorySchema(IReadOnlyList<string> v, HeaderDef h, IReadOnlyList<SectionDef> s,
        IReadOnlyDictionary<string, RecordType> t, IReadOnlyDictionary<string, NamedMeasure> n,
        IdentityDef ident)
    {
        // The constructor is private, so Parse is the only way to obtain an instance, and every
        // instance has passed the checks in ParseCore.
        versions = v; header = h; sections = s; types = t; namedMeasures = n; identity = ident;
    }

    public IdentityDef Identity => identity;

    public IReadOnlyList<string> Versions => versions;
    public HeaderDef Header => header;
    public IReadOnlyList<SectionDef> Sections => sections;
    public IReadOnlyDictionary<string, RecordType> Types => types;
    public IReadOnlyDictionary<string, NamedMeasure> NamedMeasures => namedMeasures;

    /// <summary>
    /// Returns null when no section has the key. Duplicate keys are not rejected, so the earliest
    /// entry in the "sections" list wins.
    /// </summary>
    public SectionDef? SectionByKey(string key) => sections.FirstOrDefault(s => s.Key == key);

    /// <summary>Parses the schema JSON; throws InventorySchemaException on a wrong-tool
    /// file, a missing or mistyped entry, an extends of an unknown type, or invalid named
    /// measures.</summary>
    public static InventorySchema Parse(PyValue json)
    {
        // Any InvalidOperationException that escapes the load is rethrown as
        // InventorySchemaException with an "inventory schema" prefix, and the original is kept as
        // the inner exception.
        try { return ParseCore(json); }
        catch (System.InvalidOperationException e) { throw new InventorySchemaException($"inventory schema — {e.Message}", e); }
    }

    private static InventorySchema ParseCore(PyValue json)
    {
        var doc = AsDict(json, "inventory schema");
        if (Str(doc, "schema") != SchemaId) throw new InventorySchemaException("inventory schema — the file is not an caltania-inventory-schema/1 document");

        var versions = AsList(doc, "versions").Select(v => v.AsStr).ToList();

        var header = AsDict(Get(doc, "header"), "header");
        var headerDef = new HeaderDef(Str(header, "version_key"), Str(header, "section_key"), Str(header, "model"), Str(header, "platform"), Str(header, "status"), Str(header, "collected"));

        // Fields accumulate across the extends chain (record-level, deepest parent first);
        // derived lists are this type's own.
        var types = new Dictionary<string, RecordType>(StringComparer.Ordinal);
        var declTypes = AsDict(Get(doc, "types"), "types");
        // A type is built as its key is reached in this enumeration, and only types already built
        // can be found as a parent. A "base" must therefore name a type enumerated earlier, or the
        // load fails as an unknown record type.
        foreach (string typeKey in declTypes.Keys)
        {
            var decl = AsDict(declTypes[typeKey], typeKey);
            var fields = new List<FieldDef>();
            // A "base" entry is honoured only when it is a string. Any other kind is treated as
            // having no parent.
            if (decl.TryGet("base", out var ext) && ext.Kind == PyKind.Str)
            {
                if (!types.TryGetValue(ext.AsStr, out var parent))
                    throw new InventorySchemaException($"inventory schema — {typeKey} extends an unknown record type");
                // Copies the parent's accumulated field list, so the parent's own RecordType is
                // not changed by later overrides.
                fields.AddRange(parent.Fields);
            }
            // "fields" and "derived" are optional, and a missing entry behaves like an empty list.
            foreach (var fv in decl.TryGet("fields", out var fvs) ? fvs.AsList : (IReadOnlyList<PyValue>)System.Array.Empty<PyValue>())
            {
                var entry = AsDict(fv, typeKey);
                string name = Str(entry, "name");
                var fieldDef = new FieldDef(name, entry.TryGet("alias", out var ek) && ek.Kind == PyKind.Str ? ek.AsStr : null, ParseType(entry), entry.TryGet("default", out var fdocs) ? fdocs : null);
                // An override keeps the parent's position. For example, a parent with [id, name]
                // and a child declaring name and size gives [id, name (the child's definition),
                // size].
                int at = fields.FindIndex(f => f.Name == name);
                if (at >= 0) fields[at] = fieldDef; else fields.Add(fieldDef);   // re-declaration overrides (extends)
            }
            var derived = new List<DerivedList>();
            foreach (var dv in decl.TryGet("derived", out var dvs) ? dvs.AsList : (IReadOnlyList<PyValue>)System.Array.Empty<PyValue>())
            {
                var d = AsDict(dv, typeKey);
                derived.Add(new DerivedList(Str(d, "name"), AsList(d, "of").Select(v => v.AsStr).ToList(), Str(d, "record_type")));
            }
            types[typeKey] = new RecordType(typeKey, fields, derived);
        }

        var sections = new List<SectionDef>();
        foreach (var sv in AsList(doc, "sections"))
        {
            var entry = AsDict(sv, "sections");
            var section = new SectionDef(Str(entry, "key"), Str(entry, "file"), Str(entry, "datatype"));
            // A section's "datatype" must name a loaded record type. It becomes section.Type,
            // which ValidateNamedMeasure later resolves.
            if (!types.ContainsKey(section.Type)) throw new InventorySchemaException($"inventory schema — section {section.Key} references an unknown record type");
            sections.Add(section);
        }

        // Named measures: name -> { code, label, section, requires, base[lists, where], recurrence }.
        var namedMeasures = new Dictionary<string, NamedMeasure>(StringComparer.Ordinal);
        if (doc.TryGet("named_measures", out var nmv))
        {
            var nms = AsDict(nmv, "roomMeasures");
            foreach (string nk in nms.Keys)
            {
                var entry = AsDict(nms[nk], nk);
                var files = new List<MeasureBase>();
                // A measure without "base" gets an empty base list, and ValidateNamedMeasure then
                // skips it entirely.
                if (entry.TryGet("base", out var bv))
                    foreach (var fv in bv.AsList)
                    {
                        var f = AsDict(fv, nk + ".base");
                        var lists = AsList(f, "lists").Select(v => v.AsStr).ToList();
                        // An empty "lists" array is an error, while a missing "where" or a
                        // non-string "where" simply becomes null.
                        if (lists.Count == 0) throw new InventorySchemaException($"inventory schema — named measure {nk} base has no lists");
                        files.Add(new MeasureBase(lists, f.TryGet("where", out var fw) && fw.Kind == PyKind.Str ? fw.AsStr : null));
                    }
                namedMeasures[nk] = new NamedMeasure(nk, Str(entry, "section"), Str(entry, "list"), Str(entry, "key"), Str(entry, "value"), Str(entry, "link"), files);
            }
        }
        // Validate resolution now that every record type is known -- a quiet schema would
        // just match nothing and look wrong.
        foreach (var type in types.Values)
            foreach (var f in type.Fields)
                if (f.Type.Element.Record is string er && !types.ContainsKey(er))
                    throw new InventorySchemaException($"inventory schema — {type.Name} field {f.Name} references an unknown record type");

        var identity = AsDict(Get(doc, "identity"), "identity");
        var schemaObj = new InventorySchema(versions, headerDef, sections, types, namedMeasures,
            new IdentityDef(Str(identity, "key"), Str(identity, "number")));
        // Runs on the finished object because ItemType and HasField need the complete type table.
        // Each record reference was already confirmed above, so those lookups resolve.
        foreach (var measure in namedMeasures.Values)
            schemaObj.ValidateNamedMeasure(measure);
        return schemaObj;
    }

    private void ValidateNamedMeasure(NamedMeasure n)
    {
        // With no base there is nothing to resolve, so even the section is left unchecked.
        if (n.Base.Count == 0) return;
        var section = SectionByKey(n.Section);
        if (section is null || !types.TryGetValue(section.Type, out var root))
            throw new InventorySchemaException($"inventory schema — {n.Name} has an unknown section {n.Section}");
        foreach (var bf in n.Base)
            foreach (string list in bf.Lists)
            {
                var element = ItemType(root, list) ?? throw new InventorySchemaException($"inventory schema — {n.Name} has an unknown list {list}");
                // Every list in every base must expose the measure's Link path, and also its Where
                // path when one is set. The message names the first missing one. For example, if
                // Link is present and Where "room.floor" is absent, the message reports "lacks
                // room.floor".
                if (!HasField(element, n.Link) || (bf.Where is not null && !HasField(element, bf.Where)))
                    throw new InventorySchemaException($"inventory schema — {n.Name} list {list} lacks {(HasField(element, n.Link) ? bf.Where : n.Link)}");
            }
    }

    private static FieldType ParseType(PyDict field)
    {
        string kind = Str(field, "datatype");
        // "nullable" counts only when present and truthy. A missing entry means not optional.
        bool optional = field.TryGet("nullable", out var optV) && optV.Truthy;
        return kind switch
        {
            InventoryFieldKind.String or InventoryFieldKind.Word or InventoryFieldKind.Measure =>
                new FieldType(kind, optional, null, null, null),
            InventoryFieldKind.Enum =>
                new FieldType(kind, optional, null, null,
                    field.TryGet("choices", out var vals) && vals.Kind == PyKind.List && vals.AsList.Count > 0
                        ? vals.AsList.Select(v => v.AsStr).ToList() : null),
            InventoryFieldKind.Ref =>
                new FieldType(kind, optional, null, Str(field, "record"), null),
            InventoryFieldKind.List =>
                new FieldType(kind, optional,
                    ParseType(AsDict(Get(field, "item"), "list element")), null, null),
            _ => throw new InventorySchemaException($"inventory schema — unknown field kind {kind}"),
        };
    }

    /// <summary>
    /// The "at" argument labels the context in the error, while Get, Str and AsList name the
    /// missing or mistyped key itself.
    /// </summary>
    private static PyDict AsDict(PyValue v, string at)
    {
        if (v.Kind != PyKind.Dict) throw new InventorySchemaException($"inventory schema — {at} is not an object");
        return v.AsDict;
    }

    private static PyValue Get(PyDict d, string key) =>
        d.TryGet(key, out var v) ? v : throw new InventorySchemaException($"inventory schema — missing {key}");

    private static string Str(PyDict d, string key)
    {
        var v = Get(d, key);
        if (v.Kind != PyKind.Str) throw new InventorySchemaException($"inventory schema — {key} is not a string");
        return v.AsStr;
    }

    private static IReadOnlyList<PyValue> AsList(PyDict d, string key)
    {
        var v = Get(d, key);
        if (v.Kind != PyKind.List) throw new InventorySchemaException($"inventory schema — {key} is not a list");
        return v.AsList;
    }

    /// <summary>A list's element record type — the list itself or a derived list.</summary>
    public RecordType? ItemType(RecordType section, string list)
    {
        // A direct field takes precedence over a derived list with the same name. A direct field
        // whose element is not a record returns null rather than falling through to the derived
        // lists.
        if (section.ByName.TryGetValue(list, out var field))
            return field.Type.Element.Record is string er ? types[er] : null;
        var derivedList = section.Derived.FirstOrDefault(d => d.Name == list);
        return derivedList is not null ? types[derivedList.Record] : null;
    }

    /// <summary>A dotted path declared on the type, following record references.</summary>
    public bool HasField(RecordType type, string path)
    {
        RecordType? t = type;
        // Each segment is looked up on the current type, and the next segment moves into the
        // record that field's element refers to. For example, "room.floor" needs a "room" field
        // referring to a record that declares "floor". A path that continues past a non-record
        // field returns false.
        foreach (string part in path.Split('.'))
        {
            if (t is null || !t.ByName.TryGetValue(part, out var f)) return false;
            t = f.Type.Element.Record is string er ? types[er] : null;
        }
        return true;
    }

    /// <summary>
    /// Holds the two strings read from the document's required "identity" object, under its "key"
    /// and "number" entries.
    /// </summary>
    public sealed class IdentityDef
    {
        internal IdentityDef(string key, string number)
        {
            Key = key;
            Number = number;
        }

        public string Key { get; }
        public string Number { get; }
    }

    /// <summary>
    /// Holds the six strings read from the required "header" object, one per entry, and each of
    /// them must be present as a string.
    /// </summary>
    public sealed class HeaderDef
    {
        internal HeaderDef(
            string versionKey,
            string sectionKey,
            string modelField,
            string platformField,
            string statusField,
            string collected)
        {
            VersionKey = versionKey;
            SectionKey = sectionKey;
            ModelField = modelField;
            PlatformField = platformField;
            StatusField = statusField;
            Collected = collected;
        }

        public string VersionKey { get; }
        public string SectionKey { get; }
        public string ModelField { get; }
        public string PlatformField { get; }
        public string StatusField { get; }
        public string Collected { get; }
    }
}
