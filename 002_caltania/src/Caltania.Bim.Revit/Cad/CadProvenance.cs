using System;
using System.Collections.Generic;
using System.Linq;
using Resources;

namespace Caltania.Bim.Ids.Cad
{
    /// <summary>
    /// What the exporter actually wrote, faced against what the mapping table says should have been
    /// written.
    ///
    /// <para>One instance describes one CAD file: the elements it carries and, where the exporter was
    /// able to say, which source produced each value.</para>
    /// </summary>
    public sealed class CadProvenance
    {
        /// <summary>The computed source names that stand for a whole set rather than one parameter.</summary>
        public const string ElementPropertiesParameter = "$Properties";
        public const string TypePropertiesParameter = "$TypeProperties";
        public const string SchemeParameter = "$Scheme";
        public const string GuidParameter = "$IfcGuid";

        private readonly CadMapping _mapping;
        private readonly Func<string, string> _builtInLabel;
        private readonly string _systemParameter;
        private readonly string _cadName;

        private readonly Dictionary<(string key, string set, string property), (CadSource source, bool typeLevel)> _properties
            = new Dictionary<(string, string, string), (CadSource, bool)>();

        private readonly Dictionary<string, (string category, CadElement element, CadElement type)> _elements
            = new Dictionary<string, (string, CadElement, CadElement)>(StringComparer.Ordinal);

        // (key, attribute) → (source, legacy source, from the type side?)
        private readonly Dictionary<(string key, string attribute), (CadSource source, CadSource? legacy, bool fromType)> _attributes
            = new Dictionary<(string, string), (CadSource, CadSource?, bool)>();

        /// <summary>
        /// builtInLabel may be left null, and then built-in source names are reported as stored;
        /// systemParameter is only kept and returned.
        /// </summary>
        public CadProvenance(string cadName, CadMapping mapping,
            Func<string, string> builtInLabel = null, string systemParameter = "")
        {
            _cadName = cadName;
            _mapping = mapping;
            _builtInLabel = builtInLabel;
            _systemParameter = systemParameter;
        }

        /// <summary>The system parameter name given at construction.</summary>
        public string SystemParameter => _systemParameter;

        public string CadName => _cadName;

        /// <summary>
        /// A second call for the same key replaces the earlier entry, so the last classification
        /// recorded wins.
        /// </summary>
        internal void SetElement(string key, string category, CadElement element, CadElement type)
        {
            _elements[key] = (category, element, type);
        }

        /// <summary>
        /// Last write wins for a (key, set, property) triple; no duplicate is ever reported.
        /// </summary>
        internal void SetPropertyValue(string key, string set, string property, CadSource source, bool typeLevel)
        {
            _properties[(key, set, property)] = (source, typeLevel);
        }

        internal void SetAttributeValue(string key, string attribute, CadSource value, CadSource? legacy, bool fromType)
        {
            _attributes[(key, attribute)] = (value, legacy, fromType);
        }

        /// <summary>How an attribute of a classified element was written from its source.</summary>
        public CadParameterSource DescribeAttribute(string key, string attribute)
        {
            // A recorded write always takes precedence over whatever the mapping says, even when
            // the mapping has no rule for it.
            if (_attributes.TryGetValue((key, attribute), out var attr))
            {
                return new CadParameterSource(CadParameterStatus.Written, Name(attr.source), attr.fromType,
                    attr.legacy.HasValue ? Name(attr.legacy.Value) : string.Empty);
            }

            // A key never passed to SetElement counts as unclassified and yields null, not
            // NoMapping.
            if (!_elements.TryGetValue(key, out var node))
            {
                return null;
            }

            // The first matching rule in mapping order decides, so the order of the mapping's
            // attribute rules matters.
            var rule = _mapping.Attributes.FirstOrDefault(r =>
                string.Equals(r.Attribute, attribute, StringComparison.Ordinal)
                && r.AppliesTo(node.category, node.element.IsType));
            // A rule with no sources still yields Empty, just with an empty source name.
            return rule != null
                ? new CadParameterSource(CadParameterStatus.Empty,
                    rule.Sources.Count > 0 ? Name(rule.Sources[0]) : string.Empty, node.element.IsType, StringTable.iX())
                : new CadParameterSource(CadParameterStatus.NoMapping, string.Empty, false, StringTable.iX());
        }

        /// <summary>How a property of a classified element was written from its source. Null if unclassified.</summary>
        public CadParameterSource Describe(string key, string propertySet, string property)
        {
            // The element's own write is checked first, so it hides any value inherited from its
            // type.
            if (_properties.TryGetValue((key, propertySet, property), out var written))
            {
                return new CadParameterSource(CadParameterStatus.Written, Name(written.source), written.typeLevel,
                    StringTable.iX());
            }

            // Unknown keys yield null here too, before any rule or parameter lookup.
            if (!_elements.TryGetValue(key, out var node))
            {
                return null;
            }

            var element = node.element;
            // Attributions roll up from their types.
            if (node.type != null
                && _properties.TryGetValue((node.type.Key, propertySet, property), out var inherited))
            {
                // A value found on the type is always reported as type-level, whatever typeLevel
                // was recorded for it.
                return new CadParameterSource(CadParameterStatus.Written, Name(inherited.source), true, StringTable.iX());
            }

            // The first rule in mapping order wins. The second branch lets an instance with a type
            // also match a type-scoped rule keyed by its category plus the StringTable suffix.
            var rule = _mapping.Properties.FirstOrDefault(r =>
                string.Equals(r.PropertySet, propertySet, StringComparison.Ordinal)
                && string.Equals(r.Property, property, StringComparison.Ordinal)
                // An instance that has a type may also take the type's own rule.
                && (r.AppliesTo(node.category, element.IsType)
                    || (!element.IsType && node.type != null && r.AppliesTo(node.category + StringTable.Mc(), true))));
            if (rule != null)
            {
                // Reported as type-level when the rule is type-scoped or the element is itself a
                // type.
                return new CadParameterSource(CadParameterStatus.Empty,
                    rule.Sources.Count > 0 ? Name(rule.Sources[0]) : string.Empty,
                    rule.Scope == CadScope.Type || element.IsType, StringTable.iX());
            }

            // No rule for this category, but the element carries the name as a parameter anyway.
            if (HasParameter(element, property))
            {
                // The property name itself stands in as the source, since no rule names one.
                return new CadParameterSource(CadParameterStatus.NoMappingButParameter, property, element.IsType,
                    StringTable.iX());
            }
            // The instance's own parameter is tried before its type's, and a hit on the type is
            // reported as type-level.
            if (node.type != null && HasParameter(node.type, property))
            {
                return new CadParameterSource(CadParameterStatus.NoMappingButParameter, property, true, StringTable.iX());
            }
            return new CadParameterSource(CadParameterStatus.NoMapping, string.Empty, false, StringTable.iX());
        }

        /// <summary>The element an occurrence references, or null.</summary>
        public string PartOf(string key)
        {
            // An empty PartOfLocalId is turned into null, so callers see one "no parent" value for
            // both unknown keys and elements with no parent.
            return _elements.TryGetValue(key, out var node) && node.element.PartOfLocalId.Length > 0
                ? node.element.PartOfLocalId
                : null;
        }

        private static bool HasParameter(CadElement element, string property)
        {
            // A parameter only counts when it holds a value; a name with no value does not stop
            // the NoMapping result.
            return element.Parameters.Any(p =>
                p.Value.HasValue && string.Equals(p.Name, property, StringComparison.Ordinal));
        }

        private string Name(CadSource source)
        {
            // Only built-in sources without the StringTable prefix go through the label function;
            // every other source is returned unchanged.
            if (source.Kind == CadSourceKind.BuiltIn && !source.Value.StartsWith(StringTable.ResourceString74(), StringComparison.Ordinal))
            {
                var label = _builtInLabel?.Invoke(source.Value);
                // Falls back to the raw value when there is no label function or it returns null
                // or empty.
                return string.IsNullOrEmpty(label) ? source.Value : label;
            }
            return source.Value;
        }
    }
}
