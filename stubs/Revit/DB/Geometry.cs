// Revit's plain stand-in, not Revit: only what the add-in calls. Geometry is what the model file gives: <box min max>
// in millimetres, <point at>, <curve kind>, <solid volume pieces> in cubic metres, <mesh triangles>, <instance>.
using System.Collections;
using System.Globalization;
using System.Xml.Linq;

namespace Autodesk.Revit.DB;

public class XYZ
{
    public XYZ(double x, double y, double z)
    {
        X = x;
        Y = y;
        Z = z;
    }

    public double X { get; }

    public double Y { get; }

    public double Z { get; }
}

public class BoundingBoxXYZ
{
    public XYZ Min { get; set; } = new(0, 0, 0);

    public XYZ Max { get; set; } = new(0, 0, 0);
}

public class Location { }

public class LocationPoint : Location
{
    internal LocationPoint(XYZ point) { Point = point; }

    public XYZ Point { get; }
}

public class LocationCurve : Location
{
    internal LocationCurve(Curve curve) { Curve = curve; }

    public Curve Curve { get; }
}

public class Options { }

public abstract class GeometryObject { }

public abstract class Curve : GeometryObject { }

public class Line : Curve { }

public class Arc : Curve { }

public class Solid : GeometryObject
{
    internal Solid(double volume, int pieces)
    {
        Volume = volume;
        Pieces = pieces;
    }

    public double Volume { get; }

    internal int Pieces { get; }
}

public class Mesh : GeometryObject
{
    internal Mesh(int triangles) { NumTriangles = triangles; }

    public int NumTriangles { get; }
}

public class GeometryInstance : GeometryObject
{
    private readonly XElement data;

    internal GeometryInstance(XElement data) { this.data = data; }

    public GeometryElement GetInstanceGeometry() => new(data);
}

public class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
{
    private readonly List<GeometryObject> objects;

    internal GeometryElement(IEnumerable<GeometryObject> objects) { this.objects = objects.ToList(); }

    internal GeometryElement(XElement data) : this(data.Elements().Select(Read).OfType<GeometryObject>()) { }

    public IEnumerator<GeometryObject> GetEnumerator() => objects.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    private static GeometryObject? Read(XElement node) => node.Name.LocalName switch
    {
        "solid" => new Solid(UnitUtils.ConvertToInternalUnits(double.Parse(node.Attribute("volume")?.Value ?? "0", CultureInfo.InvariantCulture), UnitTypeId.CubicMeters),
            int.Parse(node.Attribute("pieces")?.Value ?? "1", CultureInfo.InvariantCulture)),
        "mesh" => new Mesh(int.Parse(node.Attribute("triangles")?.Value ?? "0", CultureInfo.InvariantCulture)),
        "instance" => new GeometryInstance(node),
        _ => null,
    };
}

public static class SolidUtils
{
    /// <summary>The solid's separate pieces (the model file's <c>pieces</c>), each with its share of the volume.</summary>
    public static IList<Solid> SplitVolumes(Solid solid) =>
        Enumerable.Range(0, solid.Pieces).Select(_ => new Solid(solid.Volume / solid.Pieces, 1)).ToList();
}
