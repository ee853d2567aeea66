// Revit's plain stand-in, not Revit: only what the add-in calls. Attributes of an <element> that these classes read:
// width (mm), curtain, stackedOwner, curtainGrids, host, from, to, structuralType, usage, area (m²), number.
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.DB
{
    public class HostObject : Element { }

    public class WallType : HostObjAttributes
    {
        public WallKind Kind => Attr("kind") is { } kind ? (WallKind)Enum.Parse(typeof(WallKind), kind) : WallKind.Basic;

        public WallFunction Function => Attr("function") is { } function ? (WallFunction)Enum.Parse(typeof(WallFunction), function) : WallFunction.Interior;
    }

    /// <summary>
    /// GetDependentElements returns only the elements whose host names the wall, and a null filter
    /// throws here. Revit returns all dependents and takes null as no filter.
    /// </summary>
    public class Wall : HostObject
    {
        public WallType? WallType => Doc.GetElement(GetTypeId()) as WallType;

        /// <summary>The wall's width, else its type's.</summary>
        public double Width => Attr("width") is not null ? Measure("width", UnitTypeId.Millimeters) : WallType?.Measure("width", UnitTypeId.Millimeters) ?? 0.0;

        public CurtainGrid? CurtainGrid => Flag("curtain") ? new CurtainGrid() : null;

        public ElementId StackedWallOwnerId => Ref("stackedOwner");

        /// <summary>The elements hosted by the wall that pass the filter.</summary>
        public IList<ElementId> GetDependentElements(ElementFilter filter) =>
            Referencing("host").Where(filter.Passes).Select(e => e.Id).ToList();
    }

    public class CurtainGrid { }

    public class CurtainGridSet
    {
        internal CurtainGridSet(int size) { Size = size; }

        public int Size { get; }
    }

    public class CurtainSystem : Element { }

    public class Floor : HostObject { }

    public class RoofBase : HostObject
    {
        public CurtainGridSet CurtainGrids => new(int.Parse(Attr("curtainGrids") ?? "0", System.Globalization.CultureInfo.InvariantCulture));
    }

    public class FootPrintRoof : RoofBase { }

    public class ExtrusionRoof : RoofBase { }

    public class CurveElement : Element { }

    public class Opening : Element { }

    public class FamilyInstance : Element
    {
        public FamilySymbol? Symbol => Doc.GetElement(GetTypeId()) as FamilySymbol;

        public Element? Host => Doc.GetElement(Ref("host"));

        public Room? FromRoom => Doc.GetElement(Ref("from")) as Room;

        public Room? ToRoom => Doc.GetElement(Ref("to")) as Room;

        /// <summary>Present when the instance has connectors.</summary>
        public MEPModel? MEPModel => Data.Elements("connector").Any() ? new MEPModel(this) : null;

        public StructuralType StructuralType =>
            Attr("structuralType") is { } type ? (StructuralType)Enum.Parse(typeof(StructuralType), type) : StructuralType.NonStructural;

        public StructuralInstanceUsage StructuralUsage =>
            Attr("usage") is { } usage ? (StructuralInstanceUsage)Enum.Parse(typeof(StructuralInstanceUsage), usage) : StructuralInstanceUsage.Undefined;
    }

    public class SpatialElement : Element
    {
        public double Area => Measure("area", UnitTypeId.SquareMeters);

        public string Number => Attr("number") ?? string.Empty;
    }
}

namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType { NonStructural, Beam, Brace, Column, Footing }

    public enum StructuralInstanceUsage { Undefined = -1, Other, Girder, Joist, Purlin, Brace, HorizontalBracing, KickerBracing, TrussWeb, Automatic }
}

namespace Autodesk.Revit.DB.Architecture
{
    public class Room : SpatialElement { }

    /// <summary>Its runs, landings and supports are the elements whose <c>stairs</c> attribute names it.</summary>
    public class Stairs : Element
    {
        public ElementId MultistoryStairsId => Ref("multistory");

        public int NumberOfStories => int.Parse(Attr("stories") ?? "1", System.Globalization.CultureInfo.InvariantCulture);

        public ICollection<ElementId> GetStairsRuns() => Referencing("stairs").OfType<StairsRun>().Select(e => e.Id).ToList();

        public ICollection<ElementId> GetStairsSupports() =>
            Referencing("stairs").Where(e => e is not StairsRun and not StairsLanding).Select(e => e.Id).ToList();
    }

    public class StairsRun : Element
    {
        public double ActualRunWidth => Measure("width", UnitTypeId.Millimeters);

        public Stairs? GetStairs() => Doc.GetElement(Ref("stairs")) as Stairs;
    }

    public class StairsLanding : Element
    {
        public Stairs? GetStairs() => Doc.GetElement(Ref("stairs")) as Stairs;
    }

    public class Railing : Element
    {
        public ElementId HostId => Ref("host");
    }

    /// <summary>
    /// GetStairsPlacementLevels ignores its stairs argument and gives the same levels for any
    /// stairs, whereas Revit gives the levels of the stairs passed.
    /// </summary>
    public class MultistoryStairs : Element
    {
        /// <summary>The model file's <c>levels</c> of the multistory stairs.</summary>
        public ISet<ElementId> GetStairsPlacementLevels(Stairs stairs) => new HashSet<ElementId>(Ids("levels"));
    }
}
