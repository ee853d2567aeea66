using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Caltania.Rules.Engine.Py;

namespace Caltania.Rules.Engine.Inventory;

/// <summary>A model's inventory as the rules read it: one JSON document per schema section, keyed by its file.</summary>
public sealed class ModelInventory
{
    public const string Malformed = "malformed";
    public const string WrongVersion = "wrong-version";
    public const string WrongSection = "wrong-section";
    public const string WrongModel = "wrong-model";

    private readonly Dictionary<string, PyValue> sections;

    private ModelInventory(string modelId, Dictionary<string, PyValue> sections)
    {
        ModelId = modelId;
        this.sections = sections;
    }

    /// <summary>The model every section names.</summary>
    public string ModelId { get; }

    /// <summary>The collected section with this key; null where the section is absent or was not collected.</summary>
    public PyValue? Section(string key) => sections.TryGetValue(key, out var section) ? section : null;

    /// <summary>Reads the section files against the schema's header: version, section, model and status keys.</summary>
    /// <exception cref="InventoryException">A file is not JSON, or its header does not fit the schema.</exception>
    public static ModelInventory Load(InventorySchema schema, IReadOnlyDictionary<string, string> files)
    {
        if (schema == null) throw new ArgumentNullException(nameof(schema));
        if (files == null) throw new ArgumentNullException(nameof(files));
        var header = schema.Header;
        var collected = new Dictionary<string, PyValue>(StringComparer.Ordinal);
        string? model = null;
        foreach (var section in schema.Sections)
        {
            if (!files.TryGetValue(section.File, out var text))
                continue;
            PyValue root;
            try { root = PyJson.Parse(Encoding.UTF8.GetBytes(text)); }
            catch (PyJsonException e) { throw new InventoryException(Malformed, section.File + ": " + e.Message); }
            if (root.Kind != PyKind.Dict)
                throw new InventoryException(Malformed, section.File);
            var d = root.AsDict;
            if (!d.TryGet(header.VersionKey, out var version) || version.Kind != PyKind.Str || !schema.Versions.Contains(version.AsStr))
                throw new InventoryException(WrongVersion, section.File);
            if (!d.TryGet(header.SectionKey, out var name) || name.Kind != PyKind.Str || name.AsStr != section.File)
                throw new InventoryException(WrongSection, section.File);
            if (!d.TryGet(header.ModelField, out var id) || id.Kind != PyKind.Str || (model != null && model != id.AsStr))
                throw new InventoryException(WrongModel, section.File);
            model = id.AsStr;
            if (d.TryGet(header.StatusField, out var status) && status.Kind == PyKind.Str && status.AsStr == header.Collected)
                collected[section.Key] = root;
        }
        return new ModelInventory(model ?? "", collected);
    }
}
