/*
 * Declares internal attribute classes that only carry data. The ones that take constructor
 * arguments keep them in readonly fields and return them through getter methods marked
 * SpecialName, with no other behavior. AttributeUsage limits where each attribute can be placed
 * and whether it may repeat. None is inherited by derived types, and all are excluded from code
 * coverage.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Diagnostics.CodeAnalysis;

namespace Obligations.Spans
{
    /// <summary>
    /// EditorBrowsableState.Never hides the attribute from editor completion. It may target many
    /// kinds of members, but only once per target, because AllowMultiple defaults to false.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate, Inherited = false)]
    [ExcludeFromCodeCoverage]
    sealed class FeatureAttribute : System.Attribute
    {
        readonly string name;
        public FeatureAttribute(string name)
        {
            this.name = name;
        }

        [SpecialName]
        public string GetName()
        {
            return name;
        }
    }

    /// <summary>
    /// AllowMultiple = true lets one target carry several instances, for example one per name
    /// string.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.All, AllowMultiple = true, Inherited = false)]
    [ExcludeFromCodeCoverage]
    sealed class CompilerFeatureRequiredAttribute : System.Attribute
    {
        readonly string name;
        public CompilerFeatureRequiredAttribute(string name)
        {
            this.name = name;
        }

        [SpecialName]
        public string GetName()
        {
            return name;
        }

        /// <summary>
        /// IsOptional is settable, so it can be given as a named argument where the attribute is
        /// applied, and it is false unless set.
        /// </summary>
        public bool IsOptional { get; set; }

        /// <summary>
        /// These constants supply ready-made name strings for the constructor argument.
        /// </summary>
        public const string RefStructsFeature = "RefStructs";

        public const string RequiredMembersFeature = "RequiredMembers";
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface, Inherited = false)]
    [ExcludeFromCodeCoverage]
    sealed class TypedNameAttribute : System.Attribute
    {
        private readonly System.Type targetType;
        private readonly string name;

        /// <summary>
        /// Pairs a type with a name, and neither is checked for null.
        /// </summary>
        public TypedNameAttribute(Type targetType, string name)
        {
            this.targetType = targetType;
            this.name = name;
        }

        [SpecialName]
        public Type GetTargetType() { return targetType; }

        [SpecialName]
        public string GetName() { return name; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Property | AttributeTargets.Field,
                    Inherited = false, AllowMultiple = false)]
    [ExcludeFromCodeCoverage]
    sealed class PropertyMarkerAttribute : System.Attribute
    {
        /// <summary>
        /// Marker attributes like this one carry no data, so only their presence on a target
        /// matters.
        /// </summary>
        public PropertyMarkerAttribute() { }
    }

    [AttributeUsage(System.AttributeTargets.Parameter, AllowMultiple = false, Inherited = false)]
    [ExcludeFromCodeCoverage]
    sealed class ParameterNamesAttribute : System.Attribute
    {
        readonly string[] arguments;
        /// <summary>
        /// Wraps a single value in a one-element array. A call with exactly one string binds here
        /// rather than to the params form.
        /// </summary>
        public ParameterNamesAttribute(string argument) { arguments = [argument]; }
        /// <summary>
        /// The array is kept as passed, so GetValues returns that same instance, and a call with no
        /// arguments yields an empty array.
        /// </summary>
        public ParameterNamesAttribute(params string[] arguments) { this.arguments = arguments; }

        [SpecialName]
        public string[] GetValues() { return arguments; }
    }

    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    [ExcludeFromCodeCoverage]
    sealed class MethodMarkerAttribute : System.Attribute
    {
        public MethodMarkerAttribute() { }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
    [ExcludeFromCodeCoverage]
    sealed class ClassMarkerAttribute : System.Attribute
    {
        public ClassMarkerAttribute() { }
    }
}
