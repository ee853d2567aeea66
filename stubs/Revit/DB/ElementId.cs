// Revit's plain stand-in, not Revit: only what the add-in calls.
namespace Autodesk.Revit.DB;

public class ElementId : IEquatable<ElementId>
{
    public static ElementId InvalidElementId { get; } = new ElementId(-1L);

    public ElementId(long id) { Value = id; }

    public ElementId(BuiltInCategory id) : this((long)id) { }

    public long Value { get; }

    public bool Equals(ElementId? other) => other is not null && other.Value == Value;

    public override bool Equals(object? obj) => Equals(obj as ElementId);

    public override int GetHashCode() => Value.GetHashCode();

    public override string ToString() => Value.ToString(System.Globalization.CultureInfo.InvariantCulture);

    public static bool operator ==(ElementId? a, ElementId? b) => a is null ? b is null : a.Equals(b);

    public static bool operator !=(ElementId? a, ElementId? b) => !(a == b);
}
