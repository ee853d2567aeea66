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
