using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Caltania.Bim.Ids.V1;
using Resources;

namespace Caltania.Bim.Ids.Cad;

/// <summary>
/// Realises a CAD model as an <c>ModelView</c>. The CAD source's vocabulary is records + categories +
/// layer tags, so the target classes, predefined types, property sets and property names come
/// from the <see cref="CadMapping">mapping data</see>.
///
/// The resulting classed document holds each element with its attributes, property sets, classification
/// references and material, plus the project → site → storey → element assembly-part chain.
/// </summary>
public static class CadModelViewBuilder
{
    /// <summary>The schema the classed document declares by default.</summary>
    public const string Schema = "IFC4";

    /// <summary>
    /// Builds the ModelView for a CAD model: the project, site and storey, the levels and the systems,
    /// plus the elements with the mapped attributes, property sets and classification references on each.
    /// </summary>
    public static ModelView Build(IReadOnlyList<CadElement> elements, CadMapping mapping, CadSpatial spatial,
        CadProvenance? provenance = null, string schema = Schema)
    {
        var model = new ModelView { IfcSchema = schema };

        // project → site → storey: the assembly-part relations that let scoped requirements reach the
        // elements.
        string siteKey = spatial.ProjectKey + "-site", storeyKey = spatial.ProjectKey + "-storey";
        // The site and storey keys derive from the project key, so project "P1" gives "P1-site"
        // and "P1-storey". Each level below is parented to that storey, not to the site.
        model.Elements.Add(Spatial(spatial.ProjectKey, "IFCPROJECT", spatial.ProjectName, parent: null));
        var site = Spatial(siteKey, "IFCSITE", string.Empty, parent: spatial.ProjectKey);
        var storey = Spatial(storeyKey, "IFCBUILDINGSTOREY", string.Empty, parent: siteKey);

        // the project's own declared information rides on the site and storey as their property sets.
        var projectInfo = spatial.ProjectInformation;
        if (projectInfo is not null)
        {
            // No type is passed, so no type fallback applies. Site and storey receive property
            // sets only here, before being added to the model.
            RealiseProperties(site, projectInfo, type: null, "IFCSITE", mapping, provenance);
            RealiseProperties(storey, projectInfo, type: null, "IFCBUILDINGSTOREY", mapping, provenance);
            provenance?.SetElement(siteKey, "IFCSITE", projectInfo, null);
            provenance?.SetElement(storeyKey, "IFCBUILDINGSTOREY", projectInfo, null);
        }

        model.Elements.Add(site);
        model.Elements.Add(storey);

        var levelKeys = new HashSet<string>(StringComparer.Ordinal);
        foreach (var level in spatial.Levels)
        {
            // every CAD level is realised as an IFCBUILDINGSTOREY in the same assembly chain.
            var levelElement = Spatial(level.Key, "IFCBUILDINGSTOREY", level.Name, parent: storeyKey);
            levelElement.LocalId = level.LocalId;                 // CAD source id (clean round trip)
            levelElement.Attributes.Add(new AttributeView
            {
                Name = "Elevation",
                Value = new ValueView { DataType = "IfcElevationOf", Real = level.ElevationMetres },
            });
            model.Elements.Add(levelElement);
            levelKeys.Add(level.Key);
        }

        // systems → the groups their member elements are assigned to.
        var systemKeys = new HashSet<string>(StringComparer.Ordinal);
        foreach (var system in spatial.Systems)
        {
            var group = new ElementView
            {
                Key = system.Key,
                LocalId = system.LocalId,                         // CAD source id (clean round trip)
                IfcClass = "IFCSYSTEM",
            };
            group.Attributes.Add(Text("Name", "string", system.Name));
            // An empty predefined type adds no attribute rather than an empty label.
            if (system.PredefinedType.Length > 0)
            {
                group.Attributes.Add(new AttributeView
                {
                    Name = "PredefinedType",
                    Value = new ValueView { DataType = "ifcLabel", Text = system.PredefinedType },
                });
            }
            model.Elements.Add(group);
            systemKeys.Add(system.Key);
        }

        // type objects first, so an instance can reference an already added type.
        var added = new HashSet<string>(StringComparer.Ordinal);
        // Every element is indexed by key, instances included, and the first of any duplicate keys
        // is kept. Lookups for both TypeKey and HostKey go through this map.
        var typeByKey = elements.GroupBy(e => e.Key, StringComparer.Ordinal)
            .ToDictionary(g => g.Key, g => g.First(), StringComparer.Ordinal);
        // Types must be added first: an instance's TypeKey is kept only if the type is already in
        // the added set.
        foreach (var element in elements.Where(e => e.IsType))
        {
            var schemaKind = ElementSchema(element, mapping);
            // A null class skips the element. A repeated key is dropped, so only the first element
            // with a given key is realised.
            if (schemaKind is null || !added.Add(element.Key)) continue;
            model.Elements.Add(Realise(element, schemaKind, mapping, typeKey: null, type: null, provenance));
        }
        foreach (var element in elements.Where(element => !element.IsType))
        {
            var schemaKind = ElementSchema(element, mapping);
            if (schemaKind is null || !added.Add(element.Key)) continue;
            // TypeKey is emptied when the type was not realised, so no reference points at a
            // missing element.
            var typeKey = element.TypeKey.Length > 0 && added.Contains(element.TypeKey) && typeByKey.ContainsKey(element.TypeKey)
                ? element.TypeKey : null;
            // The type is still passed when it was not realised, so property rules can fall back
            // to its values.
            var view = Realise(element, schemaKind, mapping, typeKey, element.TypeKey.Length > 0 && typeByKey.TryGetValue(element.TypeKey, out var t) ? t : null, provenance);
            if (levelKeys.Contains(element.LevelKey))
            {
                view.Relations.Add(new RelationView          // the assembly-part chain from the spatial tree
                {
                    Kind = RelationKind.ContainedIn,
                    TargetKey = element.LevelKey,
                });
            }
            // each of the element's systems that was realised → a group assignment.
            foreach (var systemKey in element.SystemKeys.Where(systemKeys.Contains))
            {
                view.Relations.Add(new RelationView { Kind = RelationKind.AssignedToGroup, TargetKey = systemKey });
            }
            // a hosted element: an opening voids the host, and this element fills the opening.
            if (element.HostKey.Length > 0 && typeByKey.ContainsKey(element.HostKey)
                && (schemaKind.IfcClass() == StringTable.ResourceString1249() || schemaKind.IfcClass() == StringTable.ResourceString1250()))
            {
                // The opening key derives from the element key, e.g. "D1" gives "D1-opening". It
                // is added to the model before the element that fills it.
                var opening = new ElementView { Key = element.Key + "-opening", IfcClass = "IFCOPENINGELEMENT" };
                opening.Relations.Add(new RelationView { Kind = RelationKind.Voids, TargetKey = element.HostKey });
                model.Elements.Add(opening);
                view.Relations.Add(new RelationView { Kind = RelationKind.Fills, TargetKey = opening.Key });
            }
            model.Elements.Add(view);
        }
        return model;
    }

    private sealed class ClassAssignment(string ifcClass, string predefinedType, bool uncertain)
    {
        public string IfcClass() => ifcClass;
        public string PredefinedType() => predefinedType;
        public bool IsUncertain() => uncertain;
    }

    /// <summary>
    /// Precedence: extracted export class, then a class override parameter, then the reader class,
    /// then the category rule. A null result leaves the element out of the model.
    /// </summary>
    private static ClassAssignment? ElementSchema(CadElement element, CadMapping mapping)
    {
        // an extracted export class carries the class directly and wins over the mapping.
        if (element.Export is { } schema)
        {
            if (element.IsType)
            {
                // A type whose export carries no type class is skipped.
                return schema.TypeClass.Length == 0 ? null
                    : new ClassAssignment(schema.TypeClass, schema.TypePredefinedType, element.ExportUncertain);
            }
            return new ClassAssignment(schema.IfcClass, schema.PredefinedType, element.ExportUncertain);
        }
        var classOverride = element.IsType ? mapping.TypeClassOverride : mapping.ClassOverride;
        var predefinedOverride = element.IsType ? mapping.TypePredefinedOverride : mapping.PredefinedOverride;
        var ifcOverride = FirstText(element, classOverride);
        if (!string.IsNullOrWhiteSpace(ifcOverride))
        {
            // The override is "Class.Predefined", e.g. "IfcWall.Standard" gives IFCWALL /
            // STANDARD, or IFCWALLTYPE for a type. Any parts after the second are ignored. A
            // trailing dot yields an empty predefined type and bypasses the predefined override.
            var parts = ifcOverride.Trim().Split('.');
            var predefined = parts.Length > 1 ? parts[1] : FirstText(element, predefinedOverride) ?? string.Empty;
            var ifcClass = parts[0].ToUpperInvariant();
            if (element.IsType && !ifcClass.EndsWith("TYPE", StringComparison.Ordinal)) ifcClass += "TYPE";
            // Overridden classes are always marked uncertain.
            return new ClassAssignment(ifcClass, predefined.Trim().ToUpperInvariant(), true);
        }
        var rule = mapping.ClassOf(element.Category);
        if (element.ExportClass.Length > 0)
        {
            // a reader-populated class: the values come from the reader; a type also needs the
            // category's type class.
            var raw = element.ExportClass.ToUpperInvariant();
            if (element.IsType)
            {
                // A type needs a category rule with a type class even though the class text comes
                // from the reader. "IfcDoor" becomes "IFCDOORTYPE".
                if (rule is null || rule.TypeClass.Length == 0) return null;
                raw = raw.EndsWith("TYPE", StringComparison.Ordinal) ? raw : raw + "TYPE";
            }
            return new ClassAssignment(raw, element.ExportPredefinedType.ToUpperInvariant(), uncertain: false);
        }
        // With no category rule, or a rule without a class, the element is skipped.
        if (rule is null || rule.IfcClass.Length == 0) return null;
        if (element.IsType)
        {
            return rule.TypeClass.Length == 0 ? null : new ClassAssignment(rule.TypeClass, rule.TypePredefinedType, rule.Weak);
        }
        return new ClassAssignment(rule.IfcClass, rule.PredefinedType, rule.Weak);
    }

    private static ElementView Realise(CadElement element, ClassAssignment schemaKind, CadMapping mapping, string? typeKey, CadElement? type, CadProvenance? provenance)
    {
        provenance?.SetElement(element.Key, schemaKind.IfcClass(), element, type);
        var view = new ElementView
        {
            Key = element.Key,
            LocalId = element.LocalId,                            // CAD source id (clean round trip)
            IfcClass = schemaKind.IfcClass(),                            // the SCHEMA class, never the user word
            TypeKey = typeKey ?? string.Empty,
            IsTypeObject = element.IsType,
            ClassUncertain = schemaKind.IsUncertain(),
            Category = element.Category,                                  // the source's own grouping fact
        };

        foreach (var rule in mapping.Attributes)
        {
            // Per attribute name, the first rule that yields a typed value wins. A rule whose
            // source is empty leaves the name open for later rules.
            if (!rule.AppliesTo(schemaKind.IfcClass(), element.IsType) || view.Attributes.Any(a => string.Equals(a.Name, rule.Attribute, StringComparison.Ordinal))) continue;
            if (FirstSourcedValue(element, rule.Sources) is not { } value || ValueView(value.Value, rule.DataType) is not { } typed) continue;
            view.Attributes.Add(new AttributeView
            {
                Name = rule.Attribute,
                Value = typed,
            });
            provenance?.SetAttributeValue(view.Key, rule.Attribute, value.Source, ResolveSource(rule.Sources, value.Source), element.IsType);
        }
        // This is added after the mapped attributes, outside their name check.
        if (schemaKind.PredefinedType().Length > 0) view.Attributes.Add(Text("PredefinedType", "ifcLabel", schemaKind.PredefinedType()));
        RealiseProperties(view, element, type, schemaKind.IfcClass(), mapping, provenance);

        foreach (var rule in mapping.Classifications)
        {
            if (FirstText(element, rule.Sources) is not { } code) continue;
            // A code that is empty after stripping adds no classification.
            if (StripIdUri(code) is not { Length: > 0 } normalised) continue;
            view.Classifications.Add(new ClassificationView { System = rule.System, HasSystem = true, Codes = { normalised } });
        }

        if (element.Material is { } extracted) view.Material = Material(extracted);
        return view;
    }

    /// <summary>
    /// The property rules → property sets + properties, declared with their source. Per rule the
    /// element's own first populated source wins; when it has none and the rule allows it, the type's
    /// own value is used — declared as read from the type.
    /// </summary>
    private static void RealiseProperties(ElementView view, CadElement element, CadElement? type, string schemaClass, CadMapping mapping, CadProvenance? provenance)
    {
        // Seeding with the view's existing sets keeps one set per name across calls.
        var byName = new Dictionary<string, PropertySetView>(StringComparer.Ordinal);
        foreach (var set in view.PropertySets) byName[set.Name] = set;

        foreach (var rule in mapping.Properties)
        {
            if (!rule.AppliesTo(schemaClass, element.IsType)) continue;
            var chosen = FirstSourcedValue(element, rule.Sources);
            // A type's values count as read from the type even without fallback.
            var fromType = element.IsType;
            // Fallback applies only when the element itself holds none of the rule's sources.
            if (chosen is null && rule.TypeFallback && type is not null)
            {
                chosen = FirstSourcedValue(type, rule.Sources); // the type's own value
                fromType = true;
            }
            if (chosen is not { } value || ValueView(value.Value, rule.DataType) is not { } typed) continue;
            if (!byName.TryGetValue(rule.PropertySet, out var set))
            {
                set = new PropertySetView
                {
                    Name = rule.PropertySet,
                    Kind = rule.PropertySet.StartsWith("Qto_", StringComparison.Ordinal) ? PropertySetKind.QuantitySet : PropertySetKind.PropertySet,
                };
                byName[rule.PropertySet] = set;
                view.PropertySets.Add(set);
            }
            // Within a set, the first rule for a property name wins.
            if (set.Properties.Any(p => string.Equals(p.Name, rule.Property, StringComparison.Ordinal))) continue;
            set.Properties.Add(new PropertyView
            {
                Name = rule.Property,
                Kind = set.Kind == PropertySetKind.QuantitySet ? PropertyKind.Quantity : PropertyKind.SingleValue,
                DeclaredType = set.Kind == PropertySetKind.QuantitySet ? typed.DataType : string.Empty,
                Values = { typed },
            });
            provenance?.SetPropertyValue(view.Key, rule.PropertySet, rule.Property, value.Source, fromType);
        }
    }

    private static ElementView Spatial(string key, string ifcClass, string name, string? parent)
    {
        var element = new ElementView { Key = key, IfcClass = ifcClass };
        if (name.Length > 0) element.Attributes.Add(Text("Name", "string", name));
        if (parent is not null) element.Relations.Add(new RelationView { Kind = RelationKind.Aggregates, TargetKey = parent });
        return element;
    }

    private static AttributeView Text(string name, string dataType, string text) =>
        new AttributeView { Name = name, Value = new ValueView { DataType = dataType, Text = text } };

    private static MaterialView Material(CadMaterial material)
    {
        var view = new MaterialView
        {
            Kind = material.Kind switch
            {
                CadMaterialKind.List => MaterialKind.List,
                CadMaterialKind.Layers => MaterialKind.LayerSet,
                CadMaterialKind.Constituents => MaterialKind.ConstituentSet,
                _ => MaterialKind.Material,
            },
            SetName = material.SetName,
        };
        foreach (var part in material.Parts)
            view.Parts.Add(new MaterialPartView
            {
                PartName = part.PartName,
                PartCategory = part.PartCategory,
                MaterialName = part.MaterialName,
                MaterialCategory = part.MaterialCategory,
            });
        return view;
    }

    /// <summary>
    /// Of the sources in order, the first one a parameter of the element holds a value for.
    /// </summary>
    /// <returns>
    /// <c>null</c> when no declared source holds a value; otherwise the value and the
    /// <see cref="CadSource"/> it came from, for the provenance layer.
    /// </returns>
    private static (CadValue Value, CadSource Source)? FirstSourcedValue(CadElement element, IReadOnlyList<CadSource> sources)
    {
        // Source order sets the priority, not parameter order. A matching parameter without a
        // value does not stop the search.
        foreach (var source in sources)
        {
            foreach (var parameter in element.Parameters)
            {
                if (!parameter.Is(source)) continue;
                if (parameter.Value.HasValue) return (parameter.Value, source);
            }
        }
        return null;
    }

    /// <summary>
    /// When the winning source is a guard, the last non-guard source of the guard's kind declared before
    /// the winner — the declaration the guard displaced.
    /// </summary>
    /// <returns>The displaced declaration, or <c>null</c> when the winner is no guard or none preceded it.</returns>
    private static CadSource? ResolveSource(IReadOnlyList<CadSource> sources, CadSource winner)
    {
        // The search stops at the winner, matched by kind and value. Of the non-guard Status
        // sources before it, the last one is kept: for [S1, S2, G] with winner G, the result is
        // S2.
        if (!IsGuard(winner)) return null;
        CadSource? displaced = null;
        foreach (var source in sources)
        {
            if (source.Kind == winner.Kind && string.Equals(source.Value, winner.Value, StringComparison.Ordinal)) break;
            if (source.Kind == CadSourceKind.Status && !IsGuard(source)) displaced = source;
        }
        return displaced;
    }

    private static bool IsGuard(CadSource source) =>
        source.Kind == CadSourceKind.Status && source.Value.StartsWith(StringTable.ResourceString74(), StringComparison.Ordinal);

    /// <summary>The first value any of the sources holds on the element.</summary>
    private static CadValue? FirstValue(CadElement element, IReadOnlyList<CadSource> sources)
    {
        foreach (var source in sources)
        {
            foreach (var parameter in element.Parameters)
            {
                if (!parameter.Is(source)) continue;
                if (parameter.Value.HasValue) return parameter.Value;
            }
        }
        return null;
    }

    /// <summary>
    /// Only a text first value counts. A non-text first value gives null, and later sources are not
    /// tried.
    /// </summary>
    private static string? FirstText(CadElement element, IReadOnlyList<CadSource> sources) =>
        FirstValue(element, sources) is { Kind: CadValueKind.Text } value ? value.Text : null;

    /// <summary>
    /// Shapes a CAD value for its declared data type (when none is declared, the value's measure, else
    /// its kind's type): text types carry the value as invariant text, the others the native value.
    /// </summary>
    private static ValueView? ValueView(CadValue value, string declaredType)
    {
        // With no declared type, the value's measure is used, else a name derived from its kind.
        if (declaredType.Length == 0) declaredType = value.Measure.Length > 0 ? value.Measure : TypeNameOf(value.Kind);
        switch (value.Kind)
        {
            case CadValueKind.Text:
                return new ValueView { DataType = declaredType, Text = value.Text };
            case CadValueKind.Real when IsTextType(declaredType):
                // G15 with the invariant culture gives culture-independent text, e.g. 2.5 becomes
                // "2.5".
                return new ValueView { DataType = declaredType, Text = value.Real.ToString("G15", CultureInfo.InvariantCulture) };
            case CadValueKind.Real:
                return new ValueView { DataType = declaredType, Real = value.Real };
            case CadValueKind.Integer when IsTextType(declaredType):
                return new ValueView { DataType = declaredType, Text = value.Integer.ToString(CultureInfo.InvariantCulture) };
            case CadValueKind.Integer when declaredType == StringTable.ResourceString1256() || declaredType == StringTable.ResourceString1257():
                // Any non-zero integer maps to true.
                return new ValueView { DataType = declaredType, Boolean = value.Integer != 0 };
            case CadValueKind.Integer when declaredType == StringTable.ResourceString1258() || declaredType == StringTable.ResourceString1259():
                return new ValueView { DataType = declaredType, Integer = value.Integer };
            case CadValueKind.Integer:
                // Integers under any other type are carried as reals.
                return new ValueView { DataType = declaredType, Real = value.Integer };
            case CadValueKind.Boolean:
                return new ValueView { DataType = declaredType, Boolean = value.Boolean };
            default:
                // Other kinds yield null, and callers then skip the rule.
                return null;
        }
    }

    private static string TypeNameOf(CadValueKind kind) => kind switch
    {
        CadValueKind.Real    => StringTable.ResourceString1260(),
        CadValueKind.Integer => StringTable.ResourceString1258(),
        CadValueKind.Boolean => StringTable.ResourceString1256(),
        _                    => StringTable.ResourceString1245(),
    };

    /// <summary>Declared types whose values are carried as text.</summary>
    private static bool IsTextType(string declared) =>
        declared == StringTable.ResourceString1245()
        || declared == StringTable.ResourceString1261()
        || declared == StringTable.ResourceString1262()
        || declared == StringTable.ResourceString1263()
        || declared == StringTable.ResourceString1264()
        || declared == StringTable.ResourceString1265()
        || declared == StringTable.ResourceString1266();

    private static string StripIdUri(string value)
    {
        const string tag = ".net";
        // The input is trimmed before the tag check. When no ']' past index 1 follows, the trimmed
        // text is returned.
        var text = value.Trim();
        if (text.StartsWith(tag, StringComparison.Ordinal))
        {
            var close = text.IndexOf(']');
            if (close > 1) return text.Substring(1, close - 1).Trim();
        }
        return text;
    }
}
