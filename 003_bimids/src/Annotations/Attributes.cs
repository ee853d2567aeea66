/*
 * Declares internal attribute classes that only hold metadata. StringList keeps a string array and
 * Ordinal keeps an integer, while EditorHidden, PropertyFlag and AllTargetsMarker carry no data.
 * None of them acts on its own; each only stores its constructor arguments for code that reads
 * them.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace Annotations;

[AttributeUsage( AttributeTargets.Parameter, AllowMultiple = false, Inherited = false )]
[ExcludeFromCodeCoverage]
[AllTargetsMarker]
internal sealed class StringListAttribute : Attribute
{
    /// <summary>
    /// Holds whatever array the chosen constructor produced, and Values returns this same array
    /// instance.
    /// </summary>
    private readonly string[] values;

    public StringListAttribute( string value )
    {
        values = new string[] { value };
    }

    /// <summary>
    /// With no arguments the params form yields an empty array, so Values has zero entries.
    /// </summary>
    public StringListAttribute( params string[] arguments )
    {
        values = arguments;
    }

    public string[] Values
    {
        get { return values; }
    }
}

[AttributeUsage( AttributeTargets.Parameter, Inherited = false )]
[EditorBrowsable( EditorBrowsableState.Never )]
[ExcludeFromCodeCoverage]
[AllTargetsMarker]
internal sealed class EditorHiddenAttribute : Attribute
{
    public EditorHiddenAttribute()
    {
    }
}

[AttributeUsage( AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = false, Inherited = false )]
[ExcludeFromCodeCoverage]
[AllTargetsMarker]
internal sealed class OrdinalAttribute : Attribute
{
    private readonly int value;

    public OrdinalAttribute( int value )
    {
        this.value = value;
    }

    public int Value
    {
        get { return value; }
    }
}

[AttributeUsage( AttributeTargets.Parameter, Inherited = true, AllowMultiple = false )]
[ExcludeFromCodeCoverage]
[AllTargetsMarker]
internal sealed class PropertyFlagAttribute : Attribute
{
    public PropertyFlagAttribute()
    {
    }
}

/// <summary>
/// Applies to every target kind, and it is applied to itself as well as to the other four
/// attributes here.
/// </summary>
[AllTargetsMarker]
[AttributeUsage( AttributeTargets.All )]
[ExcludeFromCodeCoverage]
internal sealed class AllTargetsMarkerAttribute : Attribute
{
    public AllTargetsMarkerAttribute()
    {
    }
}
