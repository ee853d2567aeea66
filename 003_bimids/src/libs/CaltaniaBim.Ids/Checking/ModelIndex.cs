/*
 * Builds two lookup dictionaries over a model's elements once, in the constructor, and answers
 * queries against them. Key lookup keeps the first element seen for each key, while class buckets
 * keep every element in model order. On top of these it resolves an element's type, follows typed
 * relations to other indexed elements, derives a name from attributes of the type or the element,
 * and walks containment relations up to a spatial container. Elements reads the model's list on
 * each call, while the dictionaries reflect only what was present at construction.
 */
using System;
using System.Collections.Generic;
using Caltania.Bim.Ids.Checking;
using Caltania.Bim.Ids.V1;
using Resources;

namespace App.Validation;

/// <summary>Indexes the elements of a model by key and by IFC class.</summary>
internal sealed class ModelIndex
{
    /// <summary>
    /// Bounds FindSpatialContainer to 64 steps, so a cycle in the relations ends with null instead
    /// of looping forever.
    /// </summary>
    private const int MaxContainerDepth = 64;

    /// <summary>
    /// With duplicate keys, the first element wins, because later ones are skipped by the
    /// ContainsKey test.
    /// </summary>
    private readonly Dictionary<string, ElementView> _byKey = new Dictionary<string, ElementView>(StringComparer.Ordinal);
    /// <summary>
    /// Class names match ordinally, so "IFCWALL" and "IfcWall" fall into separate buckets.
    /// </summary>
    private readonly Dictionary<string, List<ElementView>> _byClass = new Dictionary<string, List<ElementView>>(StringComparer.Ordinal);

    public ModelIndex(ModelView model)
    {
        Model = model;
        IfcSchema = model.IfcSchema;
        // The comparison ignores case; CandidateElements relies on this flag to decide between a
        // class bucket and a full scan.
        IsDefaultSchema = string.Equals(model.IfcSchema, StringTable.LookupString544(), StringComparison.OrdinalIgnoreCase);
        UnitResolver = new UnitResolver(model);
        foreach (var element in model.Elements)
        {
            if (!_byKey.ContainsKey(element.Key))
            {
                _byKey[element.Key] = element;
            }
            if (!_byClass.TryGetValue(element.IfcClass, out var list))
            {
                _byClass[element.IfcClass] = list = new List<ElementView>();
            }
            list.Add(element);
        }
    }

    public ModelView Model { get; }

    public string IfcSchema { get; }

    public bool IsDefaultSchema { get; }

    public UnitResolver UnitResolver { get; }

    public IReadOnlyList<ElementView> Elements => Model.Elements;

    /// <summary>
    /// An unknown class gets a new empty list on each call, and that list is not stored in the
    /// index.
    /// </summary>
    public IReadOnlyList<ElementView> ElementsByClass(string ifcClass)
    {
        if (!_byClass.TryGetValue(ifcClass, out var list))
        {
            return new List<ElementView>();
        }
        return list;
    }

    public ElementView? ElementByKey(string key)
    {
        // An empty key returns null without a dictionary lookup.
        if (key.Length <= 0 || !_byKey.TryGetValue(key, out var element))
        {
            return null;
        }
        return element;
    }

    /// <summary>
    /// An occurrence resolves through its TypeKey, which may be null when nothing is indexed under
    /// it, and a type object resolves to itself; ResolveTypeReference differs only by returning
    /// null for type objects.
    /// </summary>
    public ElementView? ResolveType(ElementView element)
    {
        if (!element.IsTypeObject)
        {
            return ElementByKey(element.TypeKey);
        }
        return element;
    }

    public ElementView? ResolveTypeReference(ElementView element)
    {
        if (!element.IsTypeObject)
        {
            return ElementByKey(element.TypeKey);
        }
        return null;
    }

    /// <summary>
    /// Only the first relation of the given kind is followed; if its target is not indexed the
    /// result is null, even when a later relation of that kind exists.
    /// </summary>
    public ElementView? RelatedElement(ElementView element, RelationKind kind)
    {
        foreach (var relation in element.Relations)
        {
            if (relation.Kind == kind)
            {
                return ElementByKey(relation.TargetKey);
            }
        }
        return null;
    }

    /// <summary>
    /// Uses the first attribute with the exact name and returns its text only when the value's
    /// oneof case is Text, otherwise null.
    /// </summary>
    public static string? AttributeText(ElementView element, string name)
    {
        foreach (var attribute in element.Attributes)
        {
            if (string.Equals(attribute.Name, name, StringComparison.Ordinal))
            {
                var value = attribute.Value;
                var isText = value != null && value.KindCase == ValueView.KindOneofCase.Text;
                return isText ? attribute.Value.Text : null;
            }
        }
        return null;
    }

    /// <summary>
    /// Counts an attribute as present whatever its value, including a null one.
    /// </summary>
    public static bool HasAttribute(ElementView element, string name)
    {
        foreach (var attribute in element.Attributes)
        {
            if (string.Equals(attribute.Name, name, StringComparison.Ordinal))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The type's primary name attribute is tried first, then one of two fallback attributes when
    /// it is empty or equals a reserved value. A non-empty result other than a second reserved
    /// value is returned; otherwise the element's own name or its fallback attribute is used.
    /// </summary>
    public string? ResolveName(ElementView element)
    {
        var type = ResolveType(element);
        if (type != null)
        {
            var typeName = AttributeText(type, StringTable.LookupString545());
            if (string.IsNullOrEmpty(typeName) || typeName == StringTable.LookupString533())
            {
                typeName = HasAttribute(type, StringTable.LookupString546())
                    ? AttributeText(type, StringTable.LookupString546())
                    : AttributeText(type, StringTable.LookupString547());
            }
            if (!string.IsNullOrEmpty(typeName) && typeName != StringTable.LookupString548())
            {
                return typeName;
            }
        }
        var name = AttributeText(element, StringTable.LookupString545());
        if (string.IsNullOrEmpty(name) || name == StringTable.LookupString533())
        {
            name = AttributeText(element, StringTable.LookupString549());
        }
        return name;
    }

    /// <summary>
    /// Follows the same attribute order as ResolveName but answers with fixed rules. A reserved
    /// type name, or a non-empty fallback type name, gives true; any other non-empty type name
    /// gives false. Otherwise, the element's reserved name gives true, or an empty name together
    /// with a non-empty fallback attribute.
    /// </summary>
    public bool HasName(ElementView element)
    {
        var type = ResolveType(element);
        if (type != null)
        {
            var typeName = AttributeText(type, StringTable.LookupString545());
            if (typeName == StringTable.LookupString533())
            {
                return true;
            }
            if (string.IsNullOrEmpty(typeName))
            {
                typeName = HasAttribute(type, StringTable.LookupString546())
                    ? AttributeText(type, StringTable.LookupString546())
                    : AttributeText(type, StringTable.LookupString547());
                if (!string.IsNullOrEmpty(typeName))
                {
                    return true;
                }
            }
            if (!string.IsNullOrEmpty(typeName) && typeName != StringTable.LookupString548())
            {
                return false;
            }
        }
        var name = AttributeText(element, StringTable.LookupString545());
        if (name == StringTable.LookupString533())
        {
            return true;
        }
        return string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(AttributeText(element, StringTable.LookupString549()));
    }

    /// <summary>
    /// Relation kinds are tried in this fixed order, and the first one that reaches an indexed
    /// element wins.
    /// </summary>
    public ElementView? FindContainer(ElementView element)
    {
        return RelatedElement(element, RelationKind.ContainedInSpatialStructure)
            ?? RelatedElement(element, RelationKind.Aggregates)
            ?? RelatedElement(element, RelationKind.Nests)
            ?? RelatedElement(element, RelationKind.FillsElement)
            ?? RelatedElement(element, RelationKind.VoidsElement)
            ?? RelatedElement(element, RelationKind.ProjectsElement);
    }

    /// <summary>
    /// Example: an element with no spatial relation but aggregated into an assembly is stepped to
    /// that assembly by FindContainer, and the assembly's spatial container is returned on the next
    /// step.
    /// </summary>
    public ElementView? FindSpatialContainer(ElementView element)
    {
        var current = element;
        for (var depth = 0; current != null && depth < MaxContainerDepth; current = FindContainer(current), depth++)
        {
            var container = RelatedElement(current, RelationKind.ContainedInSpatialStructure);
            if (container != null)
            {
                return container;
            }
        }
        return null;
    }
}
