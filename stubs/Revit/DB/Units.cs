// Revit's plain stand-in, not Revit: only what the add-in calls.
using System.Globalization;

namespace Autodesk.Revit.DB;

public class ForgeTypeId : IEquatable<ForgeTypeId>
{
    public ForgeTypeId(string typeId) { TypeId = typeId; }

    public string TypeId { get; }

    public bool Equals(ForgeTypeId? other) => other is not null && other.TypeId == TypeId;

    public override bool Equals(object? obj) => Equals(obj as ForgeTypeId);

    public override int GetHashCode() => TypeId.GetHashCode();

    public override string ToString() => TypeId;

    public static bool operator ==(ForgeTypeId? a, ForgeTypeId? b) => a is null ? b is null : a.Equals(b);

    public static bool operator !=(ForgeTypeId? a, ForgeTypeId? b) => !(a == b);

    // A model file names a spec or a unit by its member name here (Length, Millimeters); the id follows Revit's form.
    internal static ForgeTypeId Spec(string name) =>
        name == nameof(SpecTypeId.Boolean.YesNo) ? SpecTypeId.Boolean.YesNo : new ForgeTypeId("autodesk.spec.aec:" + Camel(name) + "-2.0.0");

    internal static ForgeTypeId Unit(string name) => new("autodesk.unit.unit:" + Camel(name) + "-1.0.1");

    private static string Camel(string name) => name.Length == 0 ? name : char.ToLowerInvariant(name[0]) + name.Substring(1);
}

public static class SpecTypeId
{
    public static ForgeTypeId AirFlow { get; } = ForgeTypeId.Spec(nameof(AirFlow));
    public static ForgeTypeId Angle { get; } = ForgeTypeId.Spec(nameof(Angle));
    public static ForgeTypeId Area { get; } = ForgeTypeId.Spec(nameof(Area));
    public static ForgeTypeId DuctSize { get; } = ForgeTypeId.Spec(nameof(DuctSize));
    public static ForgeTypeId Flow { get; } = ForgeTypeId.Spec(nameof(Flow));
    public static ForgeTypeId HvacTemperature { get; } = ForgeTypeId.Spec(nameof(HvacTemperature));
    public static ForgeTypeId Length { get; } = ForgeTypeId.Spec(nameof(Length));
    public static ForgeTypeId Mass { get; } = ForgeTypeId.Spec(nameof(Mass));
    public static ForgeTypeId PipeSize { get; } = ForgeTypeId.Spec(nameof(PipeSize));
    public static ForgeTypeId PipingTemperature { get; } = ForgeTypeId.Spec(nameof(PipingTemperature));
    public static ForgeTypeId Volume { get; } = ForgeTypeId.Spec(nameof(Volume));

    public static class Boolean
    {
        public static ForgeTypeId YesNo { get; } = new("autodesk.spec:spec.bool-1.0.0");
    }
}

public static class UnitTypeId
{
    public static ForgeTypeId Celsius { get; } = ForgeTypeId.Unit(nameof(Celsius));
    public static ForgeTypeId CubicMeters { get; } = ForgeTypeId.Unit(nameof(CubicMeters));
    public static ForgeTypeId Kelvin { get; } = ForgeTypeId.Unit(nameof(Kelvin));
    public static ForgeTypeId Kilograms { get; } = ForgeTypeId.Unit(nameof(Kilograms));
    public static ForgeTypeId LitersPerSecond { get; } = ForgeTypeId.Unit(nameof(LitersPerSecond));
    public static ForgeTypeId Meters { get; } = ForgeTypeId.Unit(nameof(Meters));
    public static ForgeTypeId Millimeters { get; } = ForgeTypeId.Unit(nameof(Millimeters));
    public static ForgeTypeId Radians { get; } = ForgeTypeId.Unit(nameof(Radians));
    public static ForgeTypeId SquareMeterKelvinsPerWatt { get; } = ForgeTypeId.Unit(nameof(SquareMeterKelvinsPerWatt));
    public static ForgeTypeId SquareMeters { get; } = ForgeTypeId.Unit(nameof(SquareMeters));
    public static ForgeTypeId WattsPerSquareMeterKelvin { get; } = ForgeTypeId.Unit(nameof(WattsPerSquareMeterKelvin));
}

/// <summary>Internal units are Revit's: feet, square and cubic feet, cubic feet per second, kelvin, radians, kilograms.</summary>
public static class UnitUtils
{
    private const double Foot = 0.3048;

    // unit → (factor, offset): shown = internal * factor + offset
    private static readonly Dictionary<ForgeTypeId, (double Factor, double Offset)> Scales = new()
    {
        [UnitTypeId.Millimeters] = (Foot * 1000, 0),
        [UnitTypeId.Meters] = (Foot, 0),
        [UnitTypeId.SquareMeters] = (Foot * Foot, 0),
        [UnitTypeId.CubicMeters] = (Foot * Foot * Foot, 0),
        [UnitTypeId.LitersPerSecond] = (Foot * Foot * Foot * 1000, 0),
        [UnitTypeId.Celsius] = (1, -273.15),
        [UnitTypeId.Kelvin] = (1, 0),
        [UnitTypeId.Kilograms] = (1, 0),
        [UnitTypeId.Radians] = (1, 0),
        [UnitTypeId.WattsPerSquareMeterKelvin] = (1, 0),
        [UnitTypeId.SquareMeterKelvinsPerWatt] = (1, 0),
    };

    public static double ConvertFromInternalUnits(double value, ForgeTypeId unitTypeId) =>
        value * Scale(unitTypeId).Factor + Scale(unitTypeId).Offset;

    public static double ConvertToInternalUnits(double value, ForgeTypeId unitTypeId) =>
        (value - Scale(unitTypeId).Offset) / Scale(unitTypeId).Factor;

    public static bool IsMeasurableSpec(ForgeTypeId specTypeId) => specTypeId.TypeId.Length > 0 && specTypeId != SpecTypeId.Boolean.YesNo;

    private static (double Factor, double Offset) Scale(ForgeTypeId unit) =>
        Scales.TryGetValue(unit, out var scale) ? scale
            : throw new Exceptions.ArgumentException(string.Format(CultureInfo.InvariantCulture, "The stand-in has no conversion for unit {0}.", unit.TypeId));
}

public class Units
{
    private readonly Dictionary<ForgeTypeId, FormatOptions> formats;

    internal Units(Dictionary<ForgeTypeId, FormatOptions> formats) { this.formats = formats; }

    public FormatOptions GetFormatOptions(ForgeTypeId specTypeId) =>
        formats.TryGetValue(specTypeId, out var options) ? options : throw new Exceptions.ArgumentException("The model file gives no unit for " + specTypeId.TypeId + ".");
}

public class FormatOptions
{
    private readonly ForgeTypeId unit;

    internal FormatOptions(ForgeTypeId unit) { this.unit = unit; }

    public ForgeTypeId GetUnitTypeId() => unit;
}

public static class LabelUtils
{
    // A built-in parameter's label is the name that the models opened so far give it.
    internal static readonly Dictionary<BuiltInParameter, string> Labels = new();

    public static string GetLabelFor(BuiltInParameter builtInParameter)
    {
        lock (Labels)
        {
            return Labels.TryGetValue(builtInParameter, out var label) ? label : builtInParameter.ToString();
        }
    }
}
