// ============================================================================
// Compatibility.cs — Attribute polyfills for .NET Framework 4.8
// ============================================================================

using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace CompilerFeatures {
    /// <summary>
    /// Repeatable, non-inherited attribute that carries a feature name; the two constants are names
    /// that can be passed to it.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
    [ExcludeFromCodeCoverage]
    internal sealed class FeatureRequiredAttribute : Attribute {
        public const string RefStructs = "RefStructs";
        public const string RequiredMembers = "RequiredMembers";

        private readonly string featureName;

        public FeatureRequiredAttribute(string featureName) {
            this.featureName = featureName;
        }

        public string GetFeatureName() {
            return featureName;
        }

        /// <summary>
        /// Set as a named argument, and false when it is left out.
        /// </summary>
        public bool IsOptional { get; set; }
    }
}

namespace Caltania.Ranges {
    /// <summary>
    /// Marker attribute with no data; Inherited = false means subclasses of a marked class do not
    /// report it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Module | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Event | AttributeTargets.Interface, Inherited = false)]
    [ExcludeFromCodeCoverage]
    internal sealed class InternalFlagAttribute : Attribute {
    }

    /// <summary>
    /// Carries one label string; EditorBrowsable Never hides the type from editor completion lists.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate, Inherited = false)]
    [ExcludeFromCodeCoverage]
    internal sealed class LabelAttribute : Attribute {
        private readonly string label;

        public LabelAttribute(string label) {
            this.label = label;
        }

        public string GetLabel() {
            return label;
        }
    }

    [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false, Inherited = false)]
    [ExcludeFromCodeCoverage]
    internal sealed class ValuesAttribute : Attribute {
        /// <summary>
        /// Holds the values; with the params constructor and no arguments, this is an empty array.
        /// </summary>
        private readonly string[] values;

        /// <summary>
        /// A call with exactly one string argument binds to this constructor, which wraps the value
        /// in a one-element array.
        /// </summary>
        public ValuesAttribute(string value) {
            values = new[] { value };
        }

        /// <summary>
        /// Stores the passed array itself rather than a copy.
        /// </summary>
        public ValuesAttribute(params string[] arguments) {
            values = arguments;
        }

        /// <summary>
        /// Returns the stored array itself, so a change made by a caller is visible to every later
        /// call.
        /// </summary>
        public string[] GetValues() {
            return values;
        }
    }

    /// <summary>
    /// Records a single name for the parameter it marks, and only one is allowed per parameter.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false, Inherited = false)]
    [ExcludeFromCodeCoverage]
    internal sealed class ParameterNameAttribute : Attribute {
        private readonly string parameterName;

        public ParameterNameAttribute(string parameterName) {
            this.parameterName = parameterName;
        }

        public string GetParameterName() {
            return parameterName;
        }
    }

    /// <summary>
    /// Records a Type for the marked declaration, which GetResultType reads back.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate, Inherited = false, AllowMultiple = false)]
    [ExcludeFromCodeCoverage]
    internal sealed class ResultTypeAttribute : Attribute {
        private readonly Type resultType;

        public ResultTypeAttribute(Type resultType) {
            this.resultType = resultType;
        }

        public Type GetResultType() {
            return resultType;
        }
    }

    /// <summary>
    /// Pairs a target type with a member name, stores both as given, and reads each back through
    /// its own getter.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface, Inherited = false)]
    [ExcludeFromCodeCoverage]
    internal sealed class TypeNameAttribute : Attribute {
        private readonly Type targetType;
        private readonly string memberName;

        public TypeNameAttribute(Type targetType, string memberName) {
            this.targetType = targetType;
            this.memberName = memberName;
        }

        public Type GetTargetType() {
            return targetType;
        }

        public string GetMemberName() {
            return memberName;
        }
    }

    /// <summary>
    /// Marker attribute for classes and structs, allowed at most once per type and not inherited.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
    [ExcludeFromCodeCoverage]
    internal sealed class ClassFlagAttribute : Attribute {
    }
}
