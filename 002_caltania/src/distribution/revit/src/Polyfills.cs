/*
 * Defines a range value (Annotations4) made of two Position values, and a set of attribute
 * classes. A Position is an offset counted either from the start or from the end of a sequence,
 * packed into one int. Annotations4 pairs two Positions and resolves them against a concrete
 * length in GetOffsetAndLength, which turns the pair into an offset and a length and throws when
 * the result would be reversed or out of bounds. The attribute classes have no behaviour: each
 * only keeps its constructor arguments or settable properties and hands them back through getters.
 */
#nullable enable
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Resources;

/// <summary>
/// A start/end pair of Positions. Equality and hashing look only at the two stored Positions, and
/// nothing is checked until GetOffsetAndLength is given a length.
/// </summary>
[ExcludeFromCodeCoverage]
internal readonly struct Annotations4 : IEquatable<Annotations4>
{
    private readonly Position start;
    private readonly Position end;

    public Annotations4(Position start, Position end)
    {
        this.start = start;
        this.end = end;
    }

    /// <summary>
    /// Runs from offset 0 to zero-from-the-end, so resolving it against length 10 gives (0, 10).
    /// </summary>
    public static Annotations4 All => new Annotations4(Position.Start, Position.End);

    public Position Start()
    {
        return this.start;
    }

    public Position End()
    {
        return this.end;
    }

    public override bool Equals(object? value)
    {
        if (value is Annotations4 other)
        {
            // Positions are compared by their packed value, not by where they land. FromOffset(10)
            // and FromEnd(0) are therefore unequal even though both resolve to 10 for a length of
            // 10.
            if (other.Start().Equals(this.Start()))
            {
                return other.End().Equals(this.End());
            }
        }
        return false;
    }

    public bool Equals(Annotations4 other)
    {
        if (other.Start().Equals(this.Start()))
        {
            return other.End().Equals(this.End());
        }
        return false;
    }

    public override int GetHashCode()
    {
        // Combines the two Position hashes, which are the packed ints themselves, so from-start
        // and from-end ends hash differently.
        return HashCombiner.Combine(this.Start().GetHashCode(), this.End().GetHashCode());
    }

    public override string ToString()
    {
        return this.Start().ToString() + StringTable.ResourceString1() + this.End().ToString();
    }

    /// <summary>
    /// Keeps the given start and always runs to the end of whatever length is supplied later.
    /// </summary>
    public static Annotations4 FromStart(Position start)
    {
        return new Annotations4(start, Position.End);
    }

    /// <summary>
    /// Always begins at offset 0 and stops at the given end.
    /// </summary>
    public static Annotations4 ToEnd(Position end)
    {
        return new Annotations4(Position.Start, end);
    }

    /// <summary>
    /// Worked example: with length 10, a start of FromOffset(2) and an end of FromEnd(3), start is
    /// 2 and end is 10 - 3 = 7, so the result is (2, 5).
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public (int Offset, int Length) GetOffsetAndLength(int length)
    {
        int start;
        Position startPosition = this.Start();
        if (startPosition.IsFromEnd())
        {
            start = length - startPosition.GetOffset();
        }
        else
        {
            start = startPosition.GetOffset();
        }

        int end;
        Position endPosition = this.End();
        if (endPosition.IsFromEnd())
        {
            end = length - endPosition.GetOffset();
        }
        else
        {
            end = endPosition.GetOffset();
        }

        // The unsigned casts let one comparison catch both a negative value and a value that is
        // too large. For example, length 5 with FromEnd(7) gives end = -2, which becomes a huge
        // uint and throws. A negative start is likewise larger than any valid end.
        if ((uint)end > (uint)length || (uint)start > (uint)end)
        {
            RangeThrower.Throw();
        }

        return (start, end - start);
    }

    private static class HashCombiner
    {
        public static int Combine(int first, int second)
        {
            // Rotates first left by 5 bits, adds first, then XORs in second; + binds tighter than
            // ^, so the sum is taken before the XOR.
            return (first << 5 | (int)((uint)first >> 27)) + first ^ second;
        }
    }

    private static class RangeThrower
    {
        public static void Throw()
        {
            throw new ArgumentOutOfRangeException(StringTable.RangeArgumentName());
        }
    }
}

[ExcludeFromCodeCoverage]
internal readonly struct Position : IEquatable<Position>
{
    /// <summary>
    /// A non-negative value is an offset from the start. A negative value is the bitwise complement
    /// of an offset from the end, so FromEnd(0) is stored as -1 and FromEnd(3) as -4.
    /// </summary>
    private readonly int value;

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public Position(int value, bool fromEnd = false)
    {
        // Rejecting negatives here guarantees that the complement taken below is at most -1, so
        // the sign alone tells the two kinds apart.
        if (value < 0)
        {
            PositionThrower.Throw();
        }

        if (fromEnd)
        {
            this.value = ~value;
            return;
        }

        this.value = value;
    }

    /// <summary>
    /// Stores an already packed value unchecked; only the members below call it, with values they
    /// have validated or fixed.
    /// </summary>
    private Position(int value)
    {
        this.value = value;
    }

    public static Position Start => new Position(0);

    /// <summary>
    /// -1 is the complement of 0, so End means zero positions from the end.
    /// </summary>
    public static Position End => new Position(-1);

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static Position FromOffset(int offset)
    {
        if (offset < 0)
        {
            PositionThrower.Throw();
        }
        return new Position(offset);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static Position FromEnd(int offset)
    {
        if (offset < 0)
        {
            PositionThrower.Throw();
        }
        return new Position(~offset);
    }

    /// <summary>
    /// Undoes the complement, so FromEnd(3), stored as -4, reports 3.
    /// </summary>
    public int GetOffset()
    {
        if (this.value < 0)
        {
            return ~this.value;
        }
        return this.value;
    }

    public bool IsFromEnd()
    {
        return this.value < 0;
    }

    /// <summary>
    /// For a from-end value ~k, which equals -k-1, adding length + 1 gives length - k. With length
    /// 10 and FromEnd(3), -4 + 11 = 7. Unlike GetOffsetAndLength, this does no bounds check.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public int GetOffsetWithLength(int length)
    {
        int offset = this.value;
        if (this.IsFromEnd())
        {
            offset += length + 1;
        }
        return offset;
    }

    public override bool Equals(object? value)
    {
        return value is Position position && this.value == position.value;
    }

    public bool Equals(Position other)
    {
        return this.value == other.value;
    }

    public override int GetHashCode()
    {
        return this.value;
    }

    /// <summary>
    /// Goes through FromOffset, so converting a negative int throws instead of silently producing a
    /// from-end Position.
    /// </summary>
    public static implicit operator Position(int offset)
    {
        return FromOffset(offset);
    }

    public override string ToString()
    {
        if (this.IsFromEnd())
        {
            return this.FormatFromEnd();
        }
        // The value is known to be non-negative here, so the uint cast prints the same digits.
        return ((uint)this.GetOffset()).ToString();
    }

    private string FormatFromEnd()
    {
        // From-end positions are written as a table string followed by the offset.
        return StringTable.ResourceString0() + this.GetOffset().ToString();
    }

    private static class PositionThrower
    {
        public static void Throw()
        {
            throw new ArgumentOutOfRangeException(StringTable.PositionArgumentName(), StringTable.PositionRangeMessage());
        }
    }
}

/// <summary>
/// The target is fixed at construction, and Url is set as a named argument. The parameterless
/// constructor leaves both null.
/// </summary>
[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate, Inherited = false)]
[ExcludeFromCodeCoverage]
internal sealed class HelpLinkAttribute : Attribute
{
    private readonly string? target;
    private string? url;

    public HelpLinkAttribute()
    {
    }

    public HelpLinkAttribute(string? target)
    {
        this.target = target;
    }

    public string? GetTarget()
    {
        return this.target;
    }

    public string? Url
    {
        get { return this.url; }
        set { this.url = value; }
    }
}

[AttributeUsage(AttributeTargets.Module | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Event | AttributeTargets.Interface, Inherited = false)]
[ExcludeFromCodeCoverage]
internal sealed class ApiMarkerAttribute : Attribute
{
}

[AttributeUsage(AttributeTargets.Class, Inherited = false)]
[ExcludeFromCodeCoverage]
internal sealed class ClassOnlyAttribute : Attribute
{
}

/// <summary>
/// Holds one label string, returned unchanged by GetLabel.
/// </summary>
[AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false, Inherited = false)]
[ExcludeFromCodeCoverage]
internal sealed class ParameterLabelAttribute : Attribute
{
    private readonly string label;

    public ParameterLabelAttribute(string label)
    {
        this.label = label;
    }

    public string GetLabel()
    {
        return this.label;
    }
}

[AttributeUsage(AttributeTargets.Parameter, Inherited = true, AllowMultiple = false)]
[ExcludeFromCodeCoverage]
internal sealed class ParameterInheritedAttribute : Attribute
{
}

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
[ExcludeFromCodeCoverage]
internal sealed class MemberFlagAttribute : Attribute
{
}

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate, Inherited = false, AllowMultiple = false)]
[ExcludeFromCodeCoverage]
internal sealed class TypeReferenceAttribute : Attribute
{
    private readonly Type targetType;

    public TypeReferenceAttribute(Type targetType)
    {
        this.targetType = targetType;
    }

    public Type GetTargetType()
    {
        return this.targetType;
    }
}

[AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false, Inherited = false)]
[ExcludeFromCodeCoverage]
internal sealed class ParameterListAttribute : Attribute
{
    /// <summary>
    /// The single-string constructor wraps its value in a new one-element array. The params
    /// constructor keeps the caller's array, and GetValues returns that same array, so changes to
    /// it are visible to every reader.
    /// </summary>
    private readonly string[] values;

    public ParameterListAttribute(string value)
    {
        this.values = new string[] { value };
    }

    public ParameterListAttribute(params string[] arguments)
    {
        this.values = arguments;
    }

    public string[] GetValues()
    {
        return this.values;
    }
}

[AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
[ExcludeFromCodeCoverage]
internal sealed class OrdinalAttribute : Attribute
{
    private readonly int ordinal;

    /// <summary>
    /// Stores the ordinal as given, with no range check.
    /// </summary>
    public OrdinalAttribute(int ordinal)
    {
        this.ordinal = ordinal;
    }

    public int GetOrdinal()
    {
        return this.ordinal;
    }
}

[AttributeUsage(AttributeTargets.Method, Inherited = false)]
[ExcludeFromCodeCoverage]
internal sealed class MethodOnlyAttribute : Attribute
{
}

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface, Inherited = false)]
[ExcludeFromCodeCoverage]
internal sealed class TypeAliasAttribute : Attribute
{
    private readonly Type aliasTarget;
    private readonly string aliasName;

    /// <summary>
    /// Both values are stored as given, and neither is checked for null.
    /// </summary>
    public TypeAliasAttribute(Type aliasTarget, string aliasName)
    {
        this.aliasTarget = aliasTarget;
        this.aliasName = aliasName;
    }

    public Type GetAliasTarget()
    {
        return this.aliasTarget;
    }

    public string GetAliasName()
    {
        return this.aliasName;
    }
}

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
[ExcludeFromCodeCoverage]
internal sealed class ClassStructOnlyAttribute : Attribute
{
}

[EditorBrowsable(EditorBrowsableState.Never)]
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate, Inherited = false)]
[ExcludeFromCodeCoverage]
internal sealed class DisplayLabelAttribute : Attribute
{
    private readonly string displayLabel;

    public DisplayLabelAttribute(string displayLabel)
    {
        this.displayLabel = displayLabel;
    }

    public string GetDisplayLabel()
    {
        return this.displayLabel;
    }
}

/// <summary>
/// AllowMultiple lets several features be attached to one target. The two constants are the feature
/// names this code defines for use as featureValue.
/// </summary>
[AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
[ExcludeFromCodeCoverage]
internal sealed class FeatureAttribute : Attribute
{
    public const string RefStructsFeature = "RefStructs";
    public const string RequiredMembersFeature = "RequiredMembers";

    private readonly string featureValue;
    /// <summary>
    /// False unless set through the IsOptional named argument.
    /// </summary>
    private bool isOptional;

    public FeatureAttribute(string featureValue)
    {
        this.featureValue = featureValue;
    }

    public string GetFeatureValue()
    {
        return this.featureValue;
    }

    public bool IsOptional
    {
        get { return this.isOptional; }
        set { this.isOptional = value; }
    }
}

[AttributeUsage(AttributeTargets.Parameter, Inherited = false)]
[ExcludeFromCodeCoverage]
internal sealed class ParameterBoolAttribute : Attribute
{
    private readonly bool enabled;

    public ParameterBoolAttribute(bool enabled)
    {
        this.enabled = enabled;
    }

    public bool IsEnabled()
    {
        return this.enabled;
    }
}

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, Inherited = false)]
[ExcludeFromCodeCoverage]
internal sealed class DataMemberMarkerAttribute : Attribute
{
}

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.ReturnValue, Inherited = false)]
[ExcludeFromCodeCoverage]
internal sealed class ReturnMarkerAttribute : Attribute
{
}

[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, Inherited = false, AllowMultiple = true)]
[ExcludeFromCodeCoverage]
internal sealed class MemberNamesAttribute : Attribute
{
    private readonly string[] memberNames;

    /// <summary>
    /// Like ParameterListAttribute, the params overload keeps the caller's array, and
    /// GetMemberNames hands that same array back.
    /// </summary>
    public MemberNamesAttribute(string member)
    {
        this.memberNames = new string[] { member };
    }

    public MemberNamesAttribute(params string[] members)
    {
        this.memberNames = members;
    }

    public string[] GetMemberNames()
    {
        return this.memberNames;
    }
}

[AttributeUsage(AttributeTargets.Parameter, Inherited = false)]
[ExcludeFromCodeCoverage]
internal sealed class ParameterEnabledAttribute : Attribute
{
    private readonly bool enabled;

    public ParameterEnabledAttribute(bool enabled)
    {
        this.enabled = enabled;
    }

    public bool IsEnabled()
    {
        return this.enabled;
    }
}

[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, Inherited = false, AllowMultiple = true)]
[ExcludeFromCodeCoverage]
internal sealed class MemberGroupAttribute : Attribute
{
    /// <summary>
    /// The flag applies to the whole group of member names; AllowMultiple lets separate groups
    /// carry different flags.
    /// </summary>
    private readonly bool flag;
    private readonly string[] memberNames;

    public MemberGroupAttribute(bool flag, string member)
    {
        this.flag = flag;
        this.memberNames = new string[] { member };
    }

    public MemberGroupAttribute(bool flag, params string[] members)
    {
        this.flag = flag;
        this.memberNames = members;
    }

    public bool GetFlag()
    {
        return this.flag;
    }

    public string[] GetMemberNames()
    {
        return this.memberNames;
    }
}

[AttributeUsage(AttributeTargets.Parameter, Inherited = false)]
[ExcludeFromCodeCoverage]
internal sealed class ParameterRangeAttribute : Attribute
{
    /// <summary>
    /// Both bounds are untyped and stay null unless set as named arguments, and nothing checks that
    /// Min is not greater than Max.
    /// </summary>
    private object? min;
    private object? max;

    public object? Min
    {
        get { return this.min; }
        set { this.min = value; }
    }

    public object? Max
    {
        get { return this.max; }
        set { this.max = value; }
    }
}
