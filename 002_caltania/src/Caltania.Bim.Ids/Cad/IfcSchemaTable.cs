using System.Collections.Generic;

namespace Caltania.Bim.Ids.Cad;

/// <summary>
/// An IFC entity, reduced to what export classification needs.
/// </summary>
public sealed class IfcEntityInfo
{
    public IfcEntityInfo(string name, string? supertype, bool isAbstract, IReadOnlyList<string> predefinedTypes)
    {
        Name = name;
        Supertype = supertype;
        IsAbstract = isAbstract;
        PredefinedTypes = predefinedTypes;
    }

    public string Name { get; }

    public string? Supertype { get; }

    public bool IsAbstract { get; }

    public IReadOnlyList<string> PredefinedTypes { get; }
}

/// <summary>
/// The entities of one IFC schema that export classification reads: each entity's supertype, whether it is abstract,
/// and its PredefinedType values. The tables ship with the add-in as embedded resources, one per schema.
/// </summary>
public sealed class IfcSchemaTable
{
    private const string ResourcePrefix = "Caltania.Bim.Revit.Ids.Cad.";

    private static readonly Dictionary<string, IfcSchemaTable> Loaded = new(StringComparer.OrdinalIgnoreCase);

    private readonly Dictionary<string, IfcEntityInfo> entities = new(StringComparer.OrdinalIgnoreCase);

    private IfcSchemaTable(TextReader reader)
    {
        string? line;
        while ((line = reader.ReadLine()) != null)
        {
            if (line.Length == 0 || line[0] == '#')
                continue;

            var fields = line.Split('\t');
            // Tab-separated name, supertype ("-" for a root), "ABSTRACT" flag and an optional
            // comma list of PredefinedTypes. A repeated name replaces the earlier entry.
            entities[fields[0]] = new IfcEntityInfo(fields[0], fields[1] == "-" ? null : fields[1], fields[2] == "ABSTRACT",
                fields.Length > 3 && fields[3].Length > 0 ? fields[3].Split(',') : Array.Empty<string>());
        }
    }

    /// <summary>The table of a schema (IFC2X3 or IFC4).</summary>
    public static IfcSchemaTable For(string schema)
    {
        // Each schema is read once and cached. Keys ignore case, so "ifc4" and "IFC4" share one
        // table.
        lock (Loaded)
        {
            if (!Loaded.TryGetValue(schema, out var table))
            {
                using var stream = typeof(IfcSchemaTable).Assembly.GetManifestResourceStream(ResourcePrefix + schema.ToUpperInvariant() + ".txt")
                                   ?? throw new InvalidOperationException("No IFC entity table for the schema " + schema + ".");
                using var reader = new StreamReader(stream, System.Text.Encoding.UTF8);
                Loaded[schema] = table = new IfcSchemaTable(reader);
            }

            return table;
        }
    }

    /// <summary>The entity by name, in any case, or null.</summary>
    public IfcEntityInfo? Find(string name) => entities.TryGetValue(name, out var entity) ? entity : null;

    /// <summary>The entity and then its supertypes, up to the root.</summary>
    public IEnumerable<IfcEntityInfo> Ancestry(string name)
    {
        // An unknown name yields nothing, so IsSubTypeOf is false for it. The walk stops at a
        // missing supertype.
        for (var entity = Find(name); entity != null; entity = entity.Supertype == null ? null : Find(entity.Supertype))
            yield return entity;
    }

    /// <summary>Whether <paramref name="name"/> is a subtype of <paramref name="supertype"/>; unless strict, the entity itself counts.</summary>
    public bool IsSubTypeOf(string name, string supertype, bool strict) =>
        Ancestry(name).Skip(strict ? 1 : 0).Any(e => string.Equals(e.Name, supertype, StringComparison.OrdinalIgnoreCase));

    /// <summary>Whether the entity is a type object (IfcTypeObject or one of its subtypes).</summary>
    public bool IsTypeEntity(string name) => IsSubTypeOf(name, "IfcTypeObject", false);

    /// <summary>The entity's PredefinedType value that matches <paramref name="predefinedType"/> in any case, or null.</summary>
    public string? ValidPredefinedType(string? predefinedType, string name)
    {
        if (string.IsNullOrWhiteSpace(predefinedType) || Find(name) is not { } entity)
            return null;

        // The input is trimmed and the table's own spelling is returned, so " x " matches a listed
        // "X" and "X" comes back.
        return entity.PredefinedTypes.FirstOrDefault(p => string.Equals(p, predefinedType!.Trim(), StringComparison.OrdinalIgnoreCase));
    }
}
