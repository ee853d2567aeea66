using System;
using System.Collections.Generic;

namespace Caltania.Bim.Ids.Cad;

/// <summary>
/// One exchanged parameter on an element, kept whole: its built-in name, its
/// name, its GUID and its value, so it can be matched against every kind of
/// source.
/// </summary>
public sealed class CadParameter
{
    public CadParameter(string builtIn, string name, string guid, CadValue value)
    {
        BuiltIn = builtIn;
        Name = name;
        Guid = guid;
        Value = value;
    }

    /// <summary>The built-in parameter name; empty when there is none.</summary>
    public string BuiltIn { get; }

    public string Name { get; }

    public string Guid { get; }

    public CadValue Value { get; }

    /// <summary>
    /// An empty own value never matches, even an empty source value.
    /// </summary>
    public bool Is(CadSource source) => source.Kind switch
    {
        CadSourceKind.BuiltIn => BuiltIn.Length > 0 && string.Equals(BuiltIn, source.Value, StringComparison.Ordinal),
        CadSourceKind.Name => Name.Length > 0 && string.Equals(Name, source.Value, StringComparison.Ordinal),
        CadSourceKind.Guid => Guid.Length > 0 && string.Equals(Guid, source.Value, StringComparison.OrdinalIgnoreCase),
        _ => false,
    };
}

/// <summary>One part of a material set or layer set, as the files name it.</summary>
public sealed class CadMaterialPart
{
    public CadMaterialPart(string partName, string partCategory, string materialName, string materialCategory)
    {
        PartName = partName;
        PartCategory = partCategory;
        MaterialName = materialName;
        MaterialCategory = materialCategory;
    }

    public string PartName { get; }

    public string PartCategory { get; }

    public string MaterialName { get; }

    public string MaterialCategory { get; }
}

/// <summary>A material set given to an element.</summary>
public sealed class CadMaterial
{
    public CadMaterial(CadMaterialKind kind, string setName, IReadOnlyList<CadMaterialPart> parts)
    {
        Kind = kind;
        SetName = setName;
        // The list is kept as given, not copied, so later changes to it show through.
        Parts = parts;
    }

    public CadMaterialKind Kind { get; }

    public string SetName { get; }

    /// <summary>The parts, in the order they were given.</summary>
    public IReadOnlyList<CadMaterialPart> Parts { get; }
}
