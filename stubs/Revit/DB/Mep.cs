// Revit's plain stand-in, not Revit: only what the add-in calls. A curve names its system (<element system="..">); a
// family instance's <connector domain flow(L/s) connected system> entries make its MEP model; a system's elements are
// the curves and connectors that name it; an insulation names the curve it covers (host).
using System.Collections;
using System.Globalization;
using System.Xml.Linq;
using Autodesk.Revit.DB.Electrical;

namespace Autodesk.Revit.DB
{
    public class MEPCurve : HostObject
    {
        public MEPSystem? MEPSystem => Doc.GetElement(Ref("system")) as MEPSystem;

        public ConnectorManager ConnectorManager => new(this);
    }

    public class MEPModel
    {
        private readonly FamilyInstance owner;

        internal MEPModel(FamilyInstance owner) { this.owner = owner; }

        public ConnectorManager ConnectorManager => new(owner);

        public ISet<ElectricalSystem> GetElectricalSystems() =>
            new HashSet<ElectricalSystem>(ConnectorManager.Connectors.Cast<Connector>().Select(c => c.MEPSystem).OfType<ElectricalSystem>());
    }

    public class ConnectorManager
    {
        private readonly Element owner;

        internal ConnectorManager(Element owner) { this.owner = owner; }

        public ConnectorSet Connectors => new(owner.Data.Elements("connector").Select(c => new Connector(owner, c)).ToList());

        public ConnectorSet UnusedConnectors => new(Connectors.Cast<Connector>().Where(c => !c.IsConnected).ToList());
    }

    public class ConnectorSet : IEnumerable
    {
        private readonly List<Connector> connectors;

        internal ConnectorSet(List<Connector> connectors) { this.connectors = connectors; }

        public int Size => connectors.Count;

        public IEnumerator GetEnumerator() => connectors.GetEnumerator();
    }

    public class Connector
    {
        private readonly Element owner;
        private readonly XElement data;

        internal Connector(Element owner, XElement data)
        {
            this.owner = owner;
            this.data = data;
        }

        /// <summary>
        /// A connector without a domain attribute reads as DomainHvac. This Domain has no undefined
        /// member, unlike Revit's.
        /// </summary>
        public Domain Domain => (Domain)Enum.Parse(typeof(Domain), data.Attribute("domain")?.Value ?? nameof(Domain.DomainHvac));

        /// <summary>In cubic feet per second; the file gives litres per second.</summary>
        public double Flow => UnitUtils.ConvertToInternalUnits(double.Parse(data.Attribute("flow")?.Value ?? "0", CultureInfo.InvariantCulture), UnitTypeId.LitersPerSecond);

        public bool IsConnected => data.Attribute("connected") is { } connected && bool.Parse(connected.Value);

        public MEPSystem? MEPSystem =>
            data.Attribute("system") is { } id ? owner.Document.GetElement(new ElementId(long.Parse(id.Value, CultureInfo.InvariantCulture))) as MEPSystem : null;
    }

    public class MEPSystem : Element
    {
        public FamilyInstance? BaseEquipment => Doc.GetElement(Ref("base")) as FamilyInstance;

        public bool IsMultipleNetwork => Flag("multipleNetwork");

        public ElementSet Elements => new(Doc.Elements.Where(e => e is MEPCurve curve && curve.Attr("system") == Attr("id")
            || e.Data.Elements("connector").Any(c => c.Attribute("system")?.Value == Attr("id"))).ToList());
    }

    public class MEPSystemType : ElementType
    {
        public string Abbreviation => Attr("abbreviation") ?? string.Empty;
    }

    public class InsulationLiningBase : Element
    {
        public static ICollection<ElementId> GetInsulationIds(Document document, ElementId hostElementId) =>
            new FilteredElementCollector(document).OfClass(typeof(InsulationLiningBase)).Where(e => e.Ref("host") == hostElementId).Select(e => e.Id).ToList();
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public enum DuctSystemType { UndefinedSystemType, SupplyAir, ReturnAir, ExhaustAir }

    public class Duct : MEPCurve { }

    public class Space : SpatialElement { }

    public class MechanicalSystem : MEPSystem
    {
        public bool IsWellConnected => Flag("wellConnected");

        public DuctSystemType SystemType => Attr("systemType") is { } type ? (DuctSystemType)Enum.Parse(typeof(DuctSystemType), type) : DuctSystemType.UndefinedSystemType;
    }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public enum PipeSystemType { UndefinedSystemType, SupplyHydronic, ReturnHydronic, DomesticHotWater, DomesticColdWater, Sanitary }

    public class Pipe : MEPCurve { }

    public class PipingSystem : MEPSystem
    {
        public bool IsWellConnected => Flag("wellConnected");

        public PipeSystemType SystemType => Attr("systemType") is { } type ? (PipeSystemType)Enum.Parse(typeof(PipeSystemType), type) : PipeSystemType.UndefinedSystemType;
    }

    public class PipingSystemType : MEPSystemType
    {
        /// <summary>In kelvin; the file gives degrees Celsius (fluidTemperature).</summary>
        public double FluidTemperature => Measure("fluidTemperature", UnitTypeId.Celsius);
    }
}

namespace Autodesk.Revit.DB.Electrical
{
    public enum ElectricalSystemType { UndefinedSystemType, PowerCircuit, Data }

    public class ElectricalSystem : MEPSystem
    {
        public ElectricalSystemType SystemType =>
            Attr("systemType") is { } type ? (ElectricalSystemType)Enum.Parse(typeof(ElectricalSystemType), type) : ElectricalSystemType.UndefinedSystemType;
    }
}
