/*
 * Declares four internal attribute types that only store what is passed to them. Marker and
 * ParameterMarker carry no data, Order holds one integer, and Feature holds a name plus an
 * optional flag.
 */
namespace Caltania.Ranges
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    [ExcludeFromCodeCoverage]
    internal sealed class MarkerAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    [ExcludeFromCodeCoverage]
    internal sealed class OrderAttribute : Attribute
    {
        public OrderAttribute(int order)
        {
            Order = order;
        }

        public int Order { get; }
    }

    [AttributeUsage(AttributeTargets.Parameter, Inherited = true, AllowMultiple = false)]
    [ExcludeFromCodeCoverage]
    internal sealed class ParameterMarkerAttribute : Attribute
    {
    }

    /// <summary>
    /// AllowMultiple lets one target carry several feature names, each as its own attribute
    /// instance.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
    [ExcludeFromCodeCoverage]
    internal sealed class FeatureAttribute : Attribute
    {
        public const string RefStructsFeature = "RefStructs";

        public const string RequiredMembersFeature = "RequiredMembers";

        public FeatureAttribute(string featureName)
        {
            FeatureName = featureName;
        }

        public string FeatureName { get; }

        /// <summary>
        /// Set as a named argument, e.g. [Feature(FeatureAttribute.RequiredMembersFeature,
        /// IsOptional = true)]; it is false unless set.
        /// </summary>
        public bool IsOptional { get; set; }
    }
}
