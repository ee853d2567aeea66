/*
 * Turns a Revit document into a CAD model view by using a parameter mapping. The mapping is parsed
 * once from an embedded resource, and export settings can extend it with user-defined property set
 * rules. BuildModelView walks the exporter's elements. It emits one CadElement per distinct type,
 * one per occurrence and extra copies for multi-story elements. It then gathers project
 * information, levels and MEP systems into a CadSpatial and hands everything to
 * CadModelViewBuilder. ParameterValueWriter resolves the mapping's sources once and then reads
 * their values from each element, type and the project information in turn.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Caltania.Bim.Host.Ids;
using Caltania.Bim.Ids.Cad;
using Caltania.Bim.Ids.V1;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Resources;

namespace Annotations;

/// <summary>
/// Builds the cad mapping for a document and turns the exportable elements,
/// their types, levels and systems into a model view.
/// </summary>
internal static class CadMappingBuilder {
  private const string ResourceName = "Caltania.Bim.Revit.Ids.ids-revit-map.txt";

  /// <summary>
  /// The mapping is parsed on first access and shared by every later call. If the resource stream
  /// is missing, the InvalidOperationException is cached by the Lazy and rethrown on each later
  /// access.
  /// </summary>
  private static readonly Lazy<CadMapping> DefaultMapping = new(() => {
    using (Stream stream = typeof(CadMappingBuilder).Assembly.GetManifestResourceStream(StringTable.ResourceString3738())
        ?? throw new InvalidOperationException(StringTable.ResourceString3739())) {
      using (var reader = new StreamReader(stream)) {
        return CadMapping.Parse(reader.ReadToEnd());
      }
    }
  });

  /// <summary>Built-in parameter names of the mapping with their display labels.</summary>
  public static IReadOnlyDictionary<string, string> BuildLabelMap(CadMapping mapping) {
    // The first source with a given value wins. Sources with the computed-value prefix, names that
    // are not BuiltInParameter members, and parameters with an empty label are all left out.
    var labels = new Dictionary<string, string>(StringComparer.Ordinal);
    foreach (CadSource source in mapping.Sources) {
      if (source.Kind == CadSourceKind.BuiltIn
          && !source.Value.StartsWith(StringTable.ResourceString74(), StringComparison.Ordinal)
          && !labels.ContainsKey(source.Value)
          && Enum.TryParse<BuiltInParameter>(source.Value, out var parameter)) {
        string label = GetParameterLabel(parameter);
        if (label != null && label.Length > 0) {
          labels[source.Value] = label;
        }
      }
    }
    return labels;
  }

  public static string GetParameterLabel(BuiltInParameter parameter) {
    // LabelUtils can throw for some parameters. Any exception becomes an empty label, which
    // BuildLabelMap then drops.
    try {
      return LabelUtils.GetLabelFor(parameter) ?? string.Empty;
    } catch (Exception) {
      return string.Empty;
    }
  }

  public static CadMapping GetDefaultMapping() {
    return DefaultMapping.Value;
  }

  /// <summary>
  /// Without export settings, the shared default is returned as is. Otherwise the default is
  /// combined with the parsed user rules, and a null PropertySets string gives an empty rule list.
  /// </summary>
  public static CadMapping CreateMapping(IdsExportMapping? export) {
    if (export == null) {
      return GetDefaultMapping();
    }

    string propertySets = export.PropertySets;
    List<CadPropertyRule> rules = propertySets == null
        ? new List<CadPropertyRule>()
        : UserDefinedPropertySets.Parse(propertySets);
    return GetDefaultMapping().With(rules);
  }

  public static ModelView BuildModelView(Document document, CadMapping mapping, IfcExportVersion version,
      string? layers, CadProvenance? provenance = null) {
    var writer = new ParameterValueWriter(mapping);
    var exporter = new ElementExporter(document, version, mapping, layers);
    var elements = new List<CadElement>();
    var types = new Dictionary<string, CadElement>(StringComparer.Ordinal);

    foreach (Element element in exporter.GetExportableElements()) {
      ElementId typeId = element.GetTypeId();
      // Elements with no type, or whose type id does not resolve to an ElementType, carry a null
      // type from here on.
      ElementType? type = typeId == ElementId.InvalidElementId ? null : document.GetElement(typeId) as ElementType;
      // A null classification means the element is not exported at all.
      ExportClass export = exporter.Classify(element, type, out bool uncertain);
      if (export == null) {
        continue;
      }

      Category category = element.Category;
      string categoryName = category != null ? GetCategoryName(category) : string.Empty;

      // A type is emitted only once per UniqueId and only when its export class names a type
      // class. It is added to the list just before its first occurrence.
      if (type != null && export.TypeClass.Length > 0 && !types.ContainsKey(type.UniqueId)) {
        var typeElement = new CadElement(type.UniqueId, ElementValues.FormatElementId(type.Id), categoryName) {
          IsType = true,
          Export = export,
          ExportUncertain = uncertain
        };
        // The type is passed as both the element and its type, so computed values such as the type
        // name resolve against the type itself.
        writer.ApplyParameters(typeElement, type, document, type);
        typeElement.Material = GetTypeMaterial(type, document);
        types[type.UniqueId] = typeElement;
        elements.Add(typeElement);
      }

      var occurrence = new CadElement(element.UniqueId, ElementValues.FormatElementId(element.Id), categoryName) {
        TypeKey = type?.UniqueId ?? string.Empty,
        Export = export,
        ExportUncertain = uncertain,
        LevelKey = ElementValues.GetElementUniqueId(document, element.LevelId) ?? string.Empty,
        HostKey = (element as FamilyInstance)?.Host?.UniqueId ?? string.Empty,
        PartOfLocalId = exporter.GetStackedOwnerName(element)
      };
      writer.ApplyParameters(occurrence, element, document, type);
      // Element material ids are consulted only when no material is already set on the occurrence.
      if (occurrence.Material == null) {
        occurrence.Material = GetElementMaterial(element, document);
      }
      foreach (string key in GetSystemKeys(element)) {
        occurrence.SystemKeys.Add(key);
      }
      elements.Add(occurrence);

      // Story copies start at 2 because the occurrence itself stands for the first story. A count
      // of 3 adds two copies whose keys end in "2" and "3" after the separator, and a count of 1
      // or less adds none.
      for (int story = 2; story <= exporter.GetStoryCount(element); story++) {
        elements.Add(occurrence.CopyAs(string.Concat(occurrence.Key, StringTable.ResourceString75(),
            story.ToString(CultureInfo.InvariantCulture))));
      }
    }

    // The spatial root is keyed by the project information's unique id, with a fixed fallback key
    // when the document has none.
    var spatial = new CadSpatial(document.ProjectInformation?.UniqueId ?? StringTable.ResourceString76(), string.Empty);
    ProjectInfo projectInfo = document.ProjectInformation;
    if (projectInfo != null) {
      var info = new CadElement(projectInfo.UniqueId, ElementValues.FormatElementId(projectInfo.Id),
          StringTable.ResourceString77());
      writer.ApplyParameters(info, projectInfo, document, null);
      spatial.ProjectInformation = info;
    }

    foreach (Level level in new FilteredElementCollector(document).OfClass(typeof(Level)).Cast<Level>()) {
      // Elevations are converted from internal units to meters, so 10 internal feet become 3.048.
      spatial.Levels.Add(new CadLevel(level.UniqueId, ElementValues.FormatElementId(level.Id), level.Name,
          UnitUtils.ConvertFromInternalUnits(level.Elevation, UnitTypeId.Meters)));
    }

    foreach (MEPSystem system in new FilteredElementCollector(document).OfClass(typeof(MEPSystem)).Cast<MEPSystem>()) {
      spatial.Systems.Add(new CadSystem(system.UniqueId, ElementValues.FormatElementId(system.Id), system.Name,
          GetSystemType(system)));
    }

    return CadModelViewBuilder.Build(elements, mapping, spatial, provenance, version.Schema);
  }

  private static string GetCategoryName(Category category) {
    // The built-in category name is preferred, and the category's display name is used only when
    // that name is empty.
    string name = ElementExporter.GetBuiltInCategoryName(category.Id);
    if (name.Length <= 0) {
      return category.Name;
    }
    return name;
  }

  // Unique ids of the systems the element belongs to, directly or through its connectors.
  private static IEnumerable<string> GetSystemKeys(Element element) {
    var seen = new HashSet<string>(StringComparer.Ordinal);

    if (element is MEPCurve curve) {
      MEPSystem system = curve.MEPSystem;
      if (system != null && seen.Add(system.UniqueId)) {
        yield return system.UniqueId;
      }
    }

    // Family instances report systems through each connector of their MEP model. Connectors that
    // are not in a system are skipped.
    if (element is FamilyInstance instance
        && instance.MEPModel is MEPModel model
        && model.ConnectorManager is ConnectorManager manager) {
      foreach (Connector connector in manager.Connectors.Cast<Connector>()) {
        MEPSystem system = connector.MEPSystem;
        if (system != null && seen.Add(system.UniqueId)) {
          yield return system.UniqueId;
        }
      }
    }
  }

  private static string GetSystemType(MEPSystem system) {
    // Mechanical and piping systems get distinct type strings, and any other system kind gets an
    // empty string.
    if (system is MechanicalSystem) {
      return StringTable.ResourceString78();
    }
    if (system is PipingSystem) {
      return StringTable.ResourceString79();
    }
    return string.Empty;
  }

  private static CadMaterial? GetTypeMaterial(ElementType type, Document document) {
    // Only host object types with a compound structure have layered materials. Every other type
    // yields null.
    if (!(type is HostObjAttributes host) || !(host.GetCompoundStructure() is CompoundStructure structure)) {
      return null;
    }

    var parts = new List<CadMaterialPart>();
    // One part is added per layer, in layer order. A layer whose material id does not resolve gets
    // empty name and class fields.
    foreach (CompoundStructureLayer layer in structure.GetLayers()) {
      var material = document.GetElement(layer.MaterialId) as Material;
      parts.Add(new CadMaterialPart(string.Empty, string.Empty, material?.Name ?? string.Empty,
          material?.MaterialClass ?? string.Empty));
    }

    if (parts.Count != 0) {
      return new CadMaterial(CadMaterialKind.Layers, type.Name, parts);
    }
    return null;
  }

  private static CadMaterial? GetElementMaterial(Element element, Document document) {
    // Passing false leaves out paint materials. Ids that do not resolve to a Material are dropped
    // before counting.
    List<CadMaterialPart> parts = element.GetMaterialIds(false)
        .Select(id => document.GetElement(id) as Material)
        .Where(material => material != null)
        .Select(material => new CadMaterialPart(string.Empty, string.Empty, material!.Name,
            material.MaterialClass ?? string.Empty))
        .ToList();

    // No materials gives null, exactly one gives a single Material, and two or more give a List.
    switch (parts.Count) {
      case 0:
        return null;
      case 1:
        return new CadMaterial(CadMaterialKind.Material, string.Empty, parts);
      default:
        return new CadMaterial(CadMaterialKind.List, string.Empty, parts);
    }
  }

  /// <summary>
  /// Resolves the mapping's sources into parameter lookups once, so that applying them to many
  /// elements does no repeated parsing.
  /// </summary>
  private sealed class ParameterValueWriter {
    private readonly List<(CadSource Source, BuiltInParameter? BuiltIn, Guid? SharedGuid)> _sources =
        new List<(CadSource Source, BuiltInParameter? BuiltIn, Guid? SharedGuid)>();

    public ParameterValueWriter(CadMapping mapping) {
      foreach (CadSource source in mapping.Sources) {
        BuiltInParameter? builtIn = null;
        Guid? sharedGuid = null;

        // Sources with the computed prefix keep a null built-in value and are evaluated by
        // ReadComputedValue. Unparsable built-in names and GUIDs are dropped silently, while name
        // sources are kept with both lookups null.
        if (source.Kind == CadSourceKind.BuiltIn
            && !source.Value.StartsWith(StringTable.ResourceString74(), StringComparison.Ordinal)) {
          if (!Enum.TryParse<BuiltInParameter>(source.Value, out var parameter)) {
            continue;
          }
          builtIn = parameter;
        }

        if (source.Kind == CadSourceKind.Guid) {
          if (!Guid.TryParse(source.Value, out var guid)) {
            continue;
          }
          sharedGuid = guid;
        }

        _sources.Add((source, builtIn, sharedGuid));
      }
    }

    public void ApplyParameters(CadElement target, Element element, Document document, ElementType? type) {
      // Values are added in mapping order, and sources without a value add nothing. Each parameter
      // fills exactly one of its three identifier fields, chosen by the source kind.
      foreach (var (source, builtIn, sharedGuid) in _sources) {
        CadValue value;
        if (source.Kind == CadSourceKind.BuiltIn
            && source.Value.StartsWith(StringTable.ResourceString74(), StringComparison.Ordinal)) {
          value = ReadComputedValue(source.Value, element, document, type);
        } else {
          Parameter parameter;
          switch (source.Kind) {
            case CadSourceKind.BuiltIn:
              // The null-forgiving access relies on the constructor having set a built-in value
              // for every non-computed BuiltIn source it kept.
              parameter = element.get_Parameter(builtIn!.Value);
              break;
            case CadSourceKind.Guid:
              parameter = element.get_Parameter(sharedGuid!.Value);
              break;
            default:
              // Name sources are matched by LookupParameter on the element only, not on its type.
              parameter = element.LookupParameter(source.Value);
              break;
          }
          value = ReadParameterValue(parameter);
        }

        if (value.HasValue) {
          target.Parameters.Add(new CadParameter(
              source.Kind == CadSourceKind.BuiltIn ? source.Value : string.Empty,
              source.Kind == CadSourceKind.Name ? source.Value : string.Empty,
              source.Kind == CadSourceKind.Guid ? source.Value : string.Empty,
              value));
        }
      }
    }

    private static CadValue ReadComputedValue(string name, Element element, Document document, ElementType? type) {
      // The name is compared against a fixed set of computed keys, and an unrecognised name yields
      // no value.
      if (name == StringTable.ResourceString2375()) {
        return CadValue.OfText(ElementValues.FormatElementId(element.Id), StringTable.ResourceString930());
      }

      if (name == StringTable.ResourceString2374()) {
        // A type element reports its own name, and an occurrence reports its type's name, which is
        // null when the occurrence has no type.
        return CadValue.OfText(element is ElementType ? element.Name : type?.Name, StringTable.ResourceString930());
      }

      if (name == StringTable.ResourceString2373()) {
        // The family name comes from the FamilySymbol when there is one, and from the generic
        // ElementType otherwise. The text joins family, type name and element id with a separator,
        // and the type name falls back to the element's own name.
        string family = (type as FamilySymbol)?.FamilyName ?? type?.FamilyName ?? string.Empty;
        string typeName = type?.Name ?? element.Name;
        return CadValue.OfText(string.Concat(new[] {
          family,
          StringTable.ResourceString2244(),
          typeName,
          StringTable.ResourceString2244(),
          ElementValues.FormatElementId(element.Id)
        }), StringTable.ResourceString930());
      }

      if (name == StringTable.ResourceString2376()) {
        // The element's export GUID is written in the compressed 22-character IFC form.
        return CadValue.OfText(IfcGuid.Compress(ExportUtils.GetExportId(document, element.Id)),
            StringTable.ResourceString930());
      }

      return CadValue.None;
    }

    private static CadValue ReadParameterValue(Parameter? parameter) {
      // Missing parameters and parameters without a value both produce no value, so no
      // CadParameter is added for them.
      if (parameter == null || !parameter.HasValue) {
        return CadValue.None;
      }

      switch (parameter.StorageType) {
        case StorageType.String:
          string text = parameter.AsString();
          // Empty strings count as absent rather than as an empty text value.
          if (!string.IsNullOrEmpty(text)) {
            return CadValue.OfText(text, StringTable.ResourceString930());
          }
          return CadValue.None;
        case StorageType.Integer:
          // Yes/No parameters become booleans, where any non-zero integer is true. Other integers
          // are passed through unchanged.
          if (parameter.Definition.GetDataType() == SpecTypeId.Boolean.YesNo) {
            return CadValue.OfBoolean(parameter.AsInteger() != 0, StringTable.ResourceString930());
          }
          return CadValue.OfInteger(parameter.AsInteger(), StringTable.ResourceString930());
        case StorageType.Double:
          ForgeTypeId dataType = parameter.Definition.GetDataType();
          double raw = parameter.AsDouble();
          // Length, area, volume, angle, mass and temperature values are converted from internal
          // units to meters, square meters, cubic meters, radians, kilograms and kelvin, each with
          // its own unit string.
          if (dataType == SpecTypeId.Length) {
            return CadValue.OfReal(UnitUtils.ConvertFromInternalUnits(raw, UnitTypeId.Meters),
                StringTable.ResourceString1243());
          }
          if (dataType == SpecTypeId.Area) {
            return CadValue.OfReal(UnitUtils.ConvertFromInternalUnits(raw, UnitTypeId.SquareMeters),
                StringTable.ResourceString1320());
          }
          if (dataType == SpecTypeId.Volume) {
            return CadValue.OfReal(UnitUtils.ConvertFromInternalUnits(raw, UnitTypeId.CubicMeters),
                StringTable.ResourceString1322());
          }
          if (dataType == SpecTypeId.Angle) {
            return CadValue.OfReal(UnitUtils.ConvertFromInternalUnits(raw, UnitTypeId.Radians),
                StringTable.ResourceString1326());
          }
          if (dataType == SpecTypeId.Mass) {
            return CadValue.OfReal(UnitUtils.ConvertFromInternalUnits(raw, UnitTypeId.Kilograms),
                StringTable.ResourceString1324());
          }
          if (dataType == SpecTypeId.HvacTemperature || dataType == SpecTypeId.PipingTemperature) {
            return CadValue.OfReal(UnitUtils.ConvertFromInternalUnits(raw, UnitTypeId.Kelvin),
                StringTable.ResourceString1339());
          }
          // Any other double spec keeps its raw internal value without conversion.
          return CadValue.OfReal(raw, StringTable.ResourceString930());
        default:
          // ElementId and None storage types produce no value.
          return CadValue.None;
      }
    }
  }
}
