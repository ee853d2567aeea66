using System.Collections.Generic;

namespace Caltania.Bim.Ids.Cad;

/// <summary>
/// One CAD element: a Revit element or a Revit element-type. Spatial containers are NOT here — all Levels
/// Area Spaces in one shared place: an element locates itself through a
/// single containment reference (<see cref="LevelKey"/> or <see cref="HostKey"/>), exactly like
/// IfcRelContainedInSpatialStructure / IfcRelFillsElement. Everything export-agreed is baked on the
/// element before the domain is built (CONVENTIONS #1: no adapter calls inside the domain layer).
/// </summary>
public sealed class CadElement
{
    private readonly string _key;
    private readonly string _localId;
    private readonly string _category;
    private readonly bool _isType;

    /// <summary>
    /// No argument is checked here; the constructor stores the values as given, and every init-only
    /// string member defaults to empty until an initializer sets it.
    /// </summary>
    public CadElement(string key, string localId, string category)
    {
        _key = key;
        _localId = localId;
        _category = category;
    }

    public string Key => _key;

    public string LocalId => _localId;

    public string Category => _category;

    /// <summary>True for element-types (Revit ElementType instances).</summary>
    public bool IsType { get => _isType; init => _isType = value; }

    /// <summary>Key of the pervading element-type, recorded BY the adapter (the IFC writer chooses the reference direction
    /// IfcRelDefinesByType); empty for types themselves and unpaired elements.</summary>
    private readonly string _typeKey = string.Empty;
    /// <summary>
    /// An empty value means the element has no type, whether because it is itself a type or it is
    /// unpaired.
    /// </summary>
    public string TypeKey { get => _typeKey; init => _typeKey = value; }

    /// <summary>Free-text IfcBuildingElement class note consumed by the adapter, never parsed by this plugin
    /// (the SET-2 lever redirects the class from the "Export As" type parameter).</summary>
    private readonly string _exportClass = string.Empty;
    public string ExportClass { get => _exportClass; init => _exportClass = value; }

    /// <summary>Predefined-type note consumed by the adapter (Revit export companion, e.g. USER).</summary>
    private readonly string _exportPredefinedType = string.Empty;
    public string ExportPredefinedType { get => _exportPredefinedType; init => _exportPredefinedType = value; }

    /// <summary>The pre-computed export-layer hint (singular source of truth), or null when the adapter
    /// declared none. Set via settable property so the adapter can populate it after construction.</summary>
    private ExportClass? _export = null;
    /// <summary>
    /// Unlike the init-only members, this can change after construction, so a copy made by CopyAs
    /// keeps the value it had at copy time and misses later changes on the original.
    /// </summary>
    public ExportClass? Export { get => _export; set => _export = value; }

    /// <summary>True when the export hint was a heuristic 50/50 guess (to confirm in the exported file).
    /// Set via settable property so the adapter can populate it after construction.</summary>
    private bool _exportUncertain = false;
    /// <summary>
    /// Like Export, this is settable after construction, and CopyAs takes it at copy time only.
    /// </summary>
    public bool ExportUncertain { get => _exportUncertain; set => _exportUncertain = value; }

    /// <summary>The host element's local id when this element is a Revit part, else empty (IfcRelAggregates;
    /// the FILE-1 APPEND_PART side-channel is not modelled by this plugin).</summary>
    private readonly string _partOfLocalId = string.Empty;
    public string PartOfLocalId { get => _partOfLocalId; init => _partOfLocalId = value; }

    /// <summary>All element parameters (instance and type), Name included, values already measured/formatted
    /// on the Revit side (the CAD/BIM rule: engineering quantities travel as parameters).</summary>
    public List<CadParameter> Parameters { get; } = [];

    /// <summary>The primary material + its composition layers, or null when there is none.</summary>
    public CadMaterial? Material { get; set; }

    /// <summary>Containment LEG 1: the local id of the location element (an Area inside a Level),
    /// or empty. Written as an IfcRelContainedInSpatialStructure source (AXC-BIM-A5: Areas nest in
    /// Levels, never under IfcSite).</summary>
    private readonly string _levelKey = string.Empty;
    /// <summary>
    /// Empty means the element is not located through a level; nothing here checks this against
    /// HostKey.
    /// </summary>
    public string LevelKey { get => _levelKey; init => _levelKey = value; }

    /// <summary>Containment LEG 2: the local id of the host (the element will be written as an
    /// IfcRelFillsElement filling of the host's representative opening), or empty.</summary>
    private readonly string _hostKey = string.Empty;
    public string HostKey { get => _hostKey; init => _hostKey = value; }

    /// <summary>Local ids of the MEP piping systems this element belongs to (an element may belong to several).</summary>
    public List<string> SystemKeys { get; } = [];

    /// <summary>Copy of this element under a new key (used to key an occurrence per unit-type).</summary>
    public CadElement CopyAs(string key)
    {
        // The copy keeps this element's LocalId and Category, so the original and the copy share a
        // LocalId and differ only by Key.
        var copy = new CadElement(key, LocalId, Category)
        {
            IsType = IsType, TypeKey = TypeKey,
            ExportClass = this.ExportClass, ExportPredefinedType = ExportPredefinedType,
            Export = this.Export, ExportUncertain = this.ExportUncertain,
            PartOfLocalId = PartOfLocalId,
            LevelKey = LevelKey, HostKey = HostKey, Material = Material,
        };
        // Parameters and SystemKeys are get-only, so they are filled here instead of in the
        // initializer. The copy gets its own lists holding the same entries, so later adds or
        // removes on either element do not reach the other.
        copy.Parameters.AddRange(Parameters);
        copy.SystemKeys.AddRange(SystemKeys);
        return copy;
    }
}

/// <summary>A spatial container (Revit Level): written exactly once as an IfcBuildingStorey and referenced by
/// the <see cref="CadElement.LevelKey"/> of every Area on it (AXC-BIM-A1 / A5).</summary>
public sealed class CadLevel
{
    private readonly string _key;
    private readonly string _localId;
    private readonly string _name;

    public CadLevel(string key, string localId, string name, double elevationMetres)
    {
        _key = key;
        _localId = localId;
        _name = name;
        // No unit conversion happens here, so callers must already pass metres.
        ElevationMetres = elevationMetres;
    }

    public string Key => _key;

    public string LocalId => _localId;

    public string Name => _name;

    /// <summary>Level elevation in METRES (Revit's internal unit is feet; the Revit adapter converts).</summary>
    public double ElevationMetres { get; }
}

/// <summary>A piping system (IfcSystem + IfcRelAssignsToGroup, GROUP_RESIDUALSYSTEMS).</summary>
public sealed class CadSystem
{
    private readonly string _key;
    private readonly string _localId;
    private readonly string _name;
    private readonly string _predefinedType;

    public CadSystem(string key, string localId, string name, string predefinedType)
    {
        _key = key;
        _localId = localId;
        _name = name;
        _predefinedType = predefinedType;
    }

    public string Key => _key;

    public string LocalId => _localId;

    public string Name => _name;

    /// <summary>Free-text system class note consumed by the adapter (the Revit export companion, e.g. DOMESTICHOTWATER).</summary>
    public string PredefinedType => _predefinedType;
}

/// <summary>The shared-place container of all the spatial structure of one document: ONE Project,
/// its Levels, the piping Systems and the project design-information entity. Levels and Systems
/// are SHARED (CONVENTIONS: "Levels and Systems are document-scoped").
/// </summary>
public sealed class CadSpatial
{
    private readonly string _projectKey;
    private readonly string _projectName;

    /// <summary>
    /// Levels and Systems start empty and are filled by the caller after construction.
    /// </summary>
    public CadSpatial(string projectKey, string projectName)
    {
        _projectKey = projectKey;
        _projectName = projectName;
    }

    /// <summary>Local key of the project IfcProject entity.</summary>
    public string ProjectKey => _projectKey;

    public string ProjectName => _projectName;

    /// <summary>All Levels, shared across utilities.</summary>
    public List<CadLevel> Levels { get; } = [];

    /// <summary>All piping systems.</summary>
    public List<CadSystem> Systems { get; } = [];

    /// <summary>The project's ProjectInformation element, carrying the design metadata (OWNERHISTORY
    /// inputs: Project Name / Project Number / Organisation Name); null when the document has none.</summary>
    private CadElement? _projectInformation = null;
    /// <summary>
    /// Stays null until assigned and can be replaced at any time, so readers must handle a missing
    /// ProjectInformation.
    /// </summary>
    public CadElement? ProjectInformation { get => _projectInformation; set => _projectInformation = value; }
}
