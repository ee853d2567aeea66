/*
 * Holds read-only rule records that map CAD data to IFC classes, property sets, attributes and
 * classification systems, along with the CadSource values these rules read from. A CadSource pairs
 * a kind with a value. TryParse builds one from "kind:value" text by comparing the kind against
 * names from Resources.StringTable. Property and attribute rules use the same scope-and-class test
 * to decide whether they apply to an IFC class as an occurrence or as a type.
 */
using System.Collections.Generic;
using System.Linq;

namespace Caltania.Bim.Ids.Cad;

public readonly struct CadSource(CadSourceKind kind, string value)
{
    private readonly CadSourceKind _kind = kind;

    public CadSourceKind Kind
    {
        get { return _kind; }
    }

    public string Value { get; } = value;

    /// <summary>
    /// Splits at the first colon only, so "k:a:b" gives kind "k" and value "a:b". It fails when
    /// there is no colon, when the kind is empty (colon at index 0) or when the value is empty
    /// (colon last). Kind text that matches none of the three names also fails, leaving source at
    /// its default.
    /// </summary>
    public static bool TryParse(string text, out CadSource source)
    {
        source = default;
        var separator = text.IndexOf(':');
        if (separator <= 0 || separator == text.Length - 1)
            return false;

        var value = text.Substring(separator + 1);
        var kind = text.Substring(0, separator);
        if (kind == Resources.StringTable.BuiltInKindName())
        {
            source = new CadSource(CadSourceKind.BuiltIn, value);
            return true;
        }
        if (kind == Resources.StringTable.NameKindName())
        {
            source = new CadSource(CadSourceKind.Name, value);
            return true;
        }
        if (kind == Resources.StringTable.GuidKindName())
        {
            source = new CadSource(CadSourceKind.Guid, value);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Any kind other than BuiltIn and Name gets the Guid prefix, including an undefined enum
    /// value.
    /// </summary>
    public override string ToString()
    {
        return (Kind switch
        {
            CadSourceKind.BuiltIn => Resources.StringTable.BuiltInPrefix(),
            CadSourceKind.Name => Resources.StringTable.NamePrefix(),
            _ => Resources.StringTable.GuidPrefix(),
        }) + Value;
    }
}

public sealed class CadClassRule(
    string category, string ifcClass, string typeClass, string predefinedType,
    bool weak, string? typePredefinedType = null)
{
    public string Category { get; } = category;
    public string IfcClass { get; } = ifcClass;
    public string TypeClass { get; } = typeClass;
    public string PredefinedType { get; } = predefinedType;
    /// <summary>
    /// Falls back to PredefinedType when no type-specific value is given.
    /// </summary>
    public string TypePredefinedType { get; } = typePredefinedType ?? predefinedType;
    public bool Weak { get; } = weak;
}

public sealed class CadPropertyRule(
    string propertySet, string property, string dataType, CadScope scope,
    IReadOnlyCollection<string> classes, IReadOnlyList<CadSource> sources,
    bool typeFallback = false)
{
    public bool TypeFallback { get; } = typeFallback;
    public string PropertySet { get; } = propertySet;
    public string Property { get; } = property;
    public string DataType { get; } = dataType;
    public CadScope Scope { get; } = scope;
    public IReadOnlyCollection<string> Classes { get; } = classes;
    public IReadOnlyList<CadSource> Sources { get; } = sources;

    /// <summary>
    /// Scope Any matches both cases, Type matches only when isType is true, and every other scope
    /// matches only when it is false. An empty Classes collection matches every IFC class.
    /// </summary>
    public bool AppliesTo(string ifcClass, bool isType)
    {
        return (Scope == CadScope.Any || (Scope == CadScope.Type) == isType)
            && (Classes.Count == 0 || Classes.Contains(ifcClass));
    }
}

public sealed class CadAttributeRule(
    string attribute,
    string dataType,
    CadScope scope,
    IReadOnlyList<CadSource> sources,
    IReadOnlyCollection<string>? classes = null)
{
    public string Attribute { get; } = attribute;
    public string DataType { get; } = dataType;
    public CadScope Scope { get; } = scope;
    public IReadOnlyList<CadSource> Sources { get; } = sources;
    /// <summary>
    /// A null classes argument becomes an empty array, which AppliesTo treats as matching every
    /// class.
    /// </summary>
    public IReadOnlyCollection<string> Classes { get; } = classes ?? System.Array.Empty<string>();

    public bool AppliesTo(string ifcClass, bool isType)
    {
        return (Scope == CadScope.Any || (Scope == CadScope.Type) == isType)
            && (Classes.Count == 0 || Classes.Contains(ifcClass));
    }
}

public sealed class CadClassificationRule(string system, IReadOnlyList<CadSource> sources)
{
    public string System { get; } = system;
    public IReadOnlyList<CadSource> Sources { get; } = sources;
}
