// Revit's plain stand-in, not Revit: only what the add-in calls. A parameter is one <param> of an element in the model
// file: name, bip (built-in id: name or number), guid (shared), storage, value, unit, spec.
using System.Globalization;
using System.Xml.Linq;

namespace Autodesk.Revit.DB;

public class Parameter
{
    private readonly Element owner;
    private readonly XElement data;

    internal Parameter(Element owner, XElement data)
    {
        this.owner = owner;
        this.data = data;
        if (data.Attribute("bip") is { } bip)
        {
            BuiltIn = (BuiltInParameter)Enum.Parse(typeof(BuiltInParameter), bip.Value);
        }
        ForgeTypeId? spec = data.Attribute("spec") is { } s ? ForgeTypeId.Spec(s.Value) : null;
        Unit = data.Attribute("unit") is { } u ? ForgeTypeId.Unit(u.Value) : null;
        StorageType = data.Attribute("storage") is { } storage ? (StorageType)Enum.Parse(typeof(StorageType), storage.Value)
            : spec == SpecTypeId.Boolean.YesNo ? StorageType.Integer
            : Unit is not null ? StorageType.Double
            : StorageType.String;
        Definition = new Definition(data.Attribute("name")?.Value ?? BuiltIn?.ToString() ?? string.Empty, spec ?? new ForgeTypeId(string.Empty));
    }

    internal BuiltInParameter? BuiltIn { get; }

    private ForgeTypeId? Unit { get; }

    private string? Value => data.Attribute("value")?.Value;

    public Definition Definition { get; }

    public StorageType StorageType { get; }

    public bool HasValue => Value is not null;

    public bool IsShared => data.Attribute("guid") is not null;

    public Guid GUID => IsShared ? Guid.Parse(data.Attribute("guid")!.Value) : throw new InvalidOperationException("Not a shared parameter.");

    public ForgeTypeId GetUnitTypeId() => Unit ?? throw new Exceptions.ArgumentException("The parameter has no unit.");

    /// <summary>In internal units: the file's value is in the parameter's unit.</summary>
    public double AsDouble()
    {
        double value = StorageType == StorageType.Double && Value is { } text ? double.Parse(text, CultureInfo.InvariantCulture) : 0.0;
        return Unit is null ? value : UnitUtils.ConvertToInternalUnits(value, Unit);
    }

    public int AsInteger() => StorageType == StorageType.Integer && Value is { } text ? int.Parse(text, CultureInfo.InvariantCulture) : 0;

    public string? AsString() => StorageType == StorageType.String ? Value : null;

    public ElementId AsElementId() =>
        StorageType == StorageType.ElementId && Value is { } text ? new ElementId(long.Parse(text, CultureInfo.InvariantCulture)) : ElementId.InvalidElementId;

    /// <summary>The value as written in the file; an element id shows the element's name.</summary>
    public string? AsValueString() => StorageType == StorageType.ElementId ? owner.Document.GetElement(AsElementId())?.Name : Value;
}

public class Definition
{
    private readonly ForgeTypeId dataType;

    internal Definition(string name, ForgeTypeId dataType)
    {
        Name = name;
        this.dataType = dataType;
    }

    public string Name { get; }

    public ForgeTypeId GetDataType() => dataType;
}
