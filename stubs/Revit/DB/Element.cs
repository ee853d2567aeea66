// Revit's plain stand-in, not Revit: only what the add-in calls. An element is one <element> of the model file; its
// members read that entry's attributes and children (see Document.cs and README.md).
using System.Collections;
using System.Globalization;
using System.Xml.Linq;

namespace Autodesk.Revit.DB;

public class Element
{
    internal Document Doc = null!;
    internal XElement Data = null!;
    private List<Parameter>? parameters;

    public Document Document => Doc;

    public ElementId Id => new(long.Parse(Attr("id")!, CultureInfo.InvariantCulture));

    public string UniqueId => Attr("uid") ?? Doc.Episode + "-" + Id.Value.ToString("x8", CultureInfo.InvariantCulture);

    public string Name => Attr("name") ?? string.Empty;

    public Category? Category => Attr("category") is { } id ? Doc.Category(id) : null;

    public ElementId LevelId => Ref("level");

    public ElementId OwnerViewId => Ref("view");

    public ElementId DemolishedPhaseId => Ref("demolished");

    public DesignOption? DesignOption => Doc.GetElement(Ref("option")) as DesignOption;

    public Location? Location => Data.Element("point") is { } point ? new LocationPoint(Xyz(point, "at"))
        : Data.Element("curve") is { } curve ? new LocationCurve(curve.Attribute("kind")?.Value == "Arc" ? new Arc() : new Line())
        : null;

    public ParameterSet Parameters => new(Params);

    public ElementId GetTypeId() => Ref("type");

    public ICollection<ElementId> GetMaterialIds(bool returnPaintMaterials) => Ids("materials");

    public Parameter? LookupParameter(string name) => Params.FirstOrDefault(p => p.Definition.Name == name);

    public Parameter? get_Parameter(BuiltInParameter parameterId) => Params.FirstOrDefault(p => p.BuiltIn == parameterId);

    public Parameter? get_Parameter(Guid guid) => Params.FirstOrDefault(p => p.IsShared && p.GUID == guid);

    public BoundingBoxXYZ? get_BoundingBox(View? view) =>
        Data.Element("box") is { } box ? new BoundingBoxXYZ { Min = Xyz(box, "min"), Max = Xyz(box, "max") } : null;

    /// <summary>The solids and meshes the model file gives, else one solid that fills the element's box.</summary>
    public GeometryElement? get_Geometry(Options options)
    {
        if (Data.Elements().Any(e => e.Name.LocalName is "solid" or "mesh" or "instance"))
        {
            return new GeometryElement(Data);
        }
        return get_BoundingBox(null) is { } box
            ? new GeometryElement(new[] { new Solid((box.Max.X - box.Min.X) * (box.Max.Y - box.Min.Y) * (box.Max.Z - box.Min.Z), 1) })
            : null;
    }

    private List<Parameter> Params => parameters ??= Data.Elements("param").Select(p => new Parameter(this, p)).ToList();

    internal string? Attr(string attribute) => Data.Attribute(attribute)?.Value;

    internal bool Flag(string attribute) => Attr(attribute) is { } value && bool.Parse(value);

    internal double Measure(string attribute, ForgeTypeId unit) =>
        Attr(attribute) is { } value ? UnitUtils.ConvertToInternalUnits(double.Parse(value, CultureInfo.InvariantCulture), unit) : 0.0;

    internal ElementId Ref(string attribute) =>
        Attr(attribute) is { } value ? new ElementId(long.Parse(value, CultureInfo.InvariantCulture)) : ElementId.InvalidElementId;

    internal List<ElementId> Ids(string attribute) =>
        (Attr(attribute) ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(id => new ElementId(long.Parse(id, CultureInfo.InvariantCulture))).ToList();

    /// <summary>The elements whose <paramref name="attribute"/> names this element.</summary>
    internal IEnumerable<Element> Referencing(string attribute) =>
        Doc.Elements.Where(e => e.Attr(attribute) == Attr("id"));

    private static XYZ Xyz(XElement node, string attribute)
    {
        double[] mm = (node.Attribute(attribute)?.Value ?? "0 0 0").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(v => UnitUtils.ConvertToInternalUnits(double.Parse(v, CultureInfo.InvariantCulture), UnitTypeId.Millimeters)).ToArray();
        return new XYZ(mm[0], mm[1], mm[2]);
    }
}

public class ElementType : Element
{
    public string FamilyName => Attr("family") ?? string.Empty;
}

public class FamilySymbol : ElementType { }

public class HostObjAttributes : ElementType
{
    public CompoundStructure? GetCompoundStructure() =>
        Data.Elements("layer").Any() ? new CompoundStructure(Data.Elements("layer").Select(l => new CompoundStructureLayer(l)).ToList()) : null;
}

public class CompoundStructure
{
    private readonly IList<CompoundStructureLayer> layers;

    internal CompoundStructure(IList<CompoundStructureLayer> layers) { this.layers = layers; }

    public IList<CompoundStructureLayer> GetLayers() => layers;
}

public class CompoundStructureLayer
{
    internal CompoundStructureLayer(XElement layer)
    {
        MaterialId = layer.Attribute("material") is { } id ? new ElementId(long.Parse(id.Value, CultureInfo.InvariantCulture)) : ElementId.InvalidElementId;
    }

    public ElementId MaterialId { get; }
}

public class Material : Element
{
    public string MaterialClass => Attr("materialClass") ?? string.Empty;
}

public class ProjectInfo : Element { }

public class DesignOption : Element
{
    public bool IsPrimary => Flag("primary");
}

public class Level : Element
{
    public double Elevation => Measure("elevation", UnitTypeId.Millimeters);
}

public class Category
{
    internal Category(ElementId id, string name, CategoryType type, Category? parent)
    {
        Id = id;
        Name = name;
        CategoryType = type;
        Parent = parent;
    }

    public ElementId Id { get; }

    public string Name { get; }

    public CategoryType CategoryType { get; }

    public Category? Parent { get; }
}

public class CategorySet { }

public class ElementSet : IEnumerable
{
    private readonly List<Element> elements;

    public ElementSet() : this(new List<Element>()) { }

    internal ElementSet(List<Element> elements) { this.elements = elements; }

    public int Size => elements.Count;

    public IEnumerator GetEnumerator() => elements.GetEnumerator();
}

public class ParameterSet : IEnumerable
{
    private readonly List<Parameter> parameters;

    internal ParameterSet(List<Parameter> parameters) { this.parameters = parameters; }

    public IEnumerator GetEnumerator() => parameters.GetEnumerator();
}

public static class ExportUtils
{
    /// <summary>A stable GUID per element, made from its unique id.</summary>
    public static Guid GetExportId(Document document, ElementId elementId)
    {
        using var md5 = System.Security.Cryptography.MD5.Create();
        return new Guid(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(document.GetElement(elementId)!.UniqueId)));
    }
}
