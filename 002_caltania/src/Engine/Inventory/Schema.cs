using System;
using System.Collections.Generic;
using System.Linq;
using Caltania.Rules.Engine.Py;

namespace Caltania.Rules.Engine.Inventory;

/// <summary>A level of a pack's inventory type vocabulary.</summary>
public sealed class FieldType
{
    /// <summary>
    /// For an array kind, Item must be non-null, because Element follows Item down through each
    /// array level.
    /// </summary>
    internal FieldType(
        string kind,
        bool nullable,
        FieldType? item,
        string? record,
        IReadOnlyList<string>? choices)
    {
        this.Kind = kind;
        this.Nullable = nullable;
        this.Item = item;
        this.Record = record;
        this.Choices = choices;
    }

    public string Kind { get; }

    public bool Nullable { get; }

    public FieldType? Item { get; }

    public string? Record { get; }

    public IReadOnlyList<string>? Choices { get; }

    /// <summary>The leaf at the bottom of array wrappers; self otherwise.</summary>
    public FieldType Element => this.Kind == Resources.StringTable.ArrayKind() ? this.Item!.Element : this;
}

/// <summary>A field of a pack's inventory records.</summary>
public sealed class FieldDef
{
    /// <summary>
    /// Alias is null when the field has no alternative name. Default is null when no default value
    /// was given.
    /// </summary>
    internal FieldDef(string name, string? @alias, FieldType type, PyValue? defaultValue)
    {
        this.Name = name;
        this.Alias = @alias;
        this.Type = type;
        this.Default = defaultValue;
    }

    public string Name { get; }

    /// <summary>The field's alternative name, if any.</summary>
    public string? Alias { get; }

    public FieldType Type { get; }

    public PyValue? Default { get; }
}

/// <summary>A pack catalog list assembled by concatenation.</summary>
public sealed class DerivedList
{
    /// <summary>
    /// Record names the record type for the list's entries. Concat holds the names of the lists
    /// joined, in the given order.
    /// </summary>
    internal DerivedList(string name, IReadOnlyList<string> concat, string record)
    {
        this.Name = name;
        this.Concat = concat;
        this.Record = record;
    }

    public string Name { get; }

    public IReadOnlyList<string> Concat { get; }

    public string Record { get; }
}

/// <summary>A pack catalog record's layout, with its fields indexed by name.</summary>
public sealed class RecordType
{
    internal RecordType(string name, IReadOnlyList<FieldDef> fields, IReadOnlyList<DerivedList> derived)
    {
        this.Name = name;
        this.Fields = fields;
        this.Derived = derived;
        // Field names must be unique: ToDictionary throws on a duplicate. The names are compared
        // ordinally, so names that differ only in case count as separate fields.
        this.ByName = fields.ToDictionary(f => f.Name, StringComparer.Ordinal);
    }

    public string Name { get; }

    public IReadOnlyList<FieldDef> Fields { get; }

    public IReadOnlyList<DerivedList> Derived { get; }

    public IReadOnlyDictionary<string, FieldDef> ByName { get; }
}

/// <summary>A schema list.</summary>
public sealed class SectionDef
{
    internal SectionDef(string key, string file, string type)
    {
        this.Key = key;
        this.File = file;
        this.Type = type;
    }

    public string Key { get; }

    public string File { get; }

    public string Type { get; }
}

/// <summary>A schema measure.</summary>
public sealed class NamedMeasure
{
    internal NamedMeasure(
        string name,
        string section,
        string list,
        string key,
        string value,
        string link,
        IReadOnlyList<MeasureBase>? bases = null)
    {
        this.Name = name;
        this.Section = section;
        this.List = list;
        this.Key = key;
        this.Value = value;
        this.Link = link;
        // A null bases argument becomes an empty list, so Base is never null.
        this.Base = bases ?? Array.Empty<MeasureBase>();
    }

    public string Name { get; }

    public string Section { get; }

    public string List { get; }

    public string Key { get; }

    public string Value { get; }

    public string Link { get; }

    /// <summary>The measure's support facets; empty when none were given.</summary>
    public IReadOnlyList<MeasureBase> Base { get; }
}

/// <summary>One column of a measure's support facet.</summary>
public sealed class MeasureBase
{
    internal MeasureBase(IReadOnlyList<string> lists, string? @where)
    {
        this.Lists = lists;
        this.Where = @where;
    }

    public IReadOnlyList<string> Lists { get; }

    public string? Where { get; }
}

/// <summary>A rule pack declaration that does not resolve against the library catalog.</summary>
public sealed class InventorySchemaException : Exception
{
    public InventorySchemaException(string message)
        : base(message)
    {
    }

    public InventorySchemaException()
    {
    }

    public InventorySchemaException(string message, Exception inner)
        : base(message, inner)
    {
    }
}
