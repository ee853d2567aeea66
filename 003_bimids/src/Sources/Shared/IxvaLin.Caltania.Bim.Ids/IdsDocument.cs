/*
 * Models an IDS document as read-only objects: a document holds a hash, an optional title and an
 * ordered list of specifications. Each specification holds its applicability facets and
 * requirement facets, and each facet holds the IdsValue objects it constrains. No public
 * constructors exist here, so instances are built inside this assembly and then only read. The one
 * exception is each facet's Status and Reason, which SetStatus updates after construction.
 * Specification and facet cardinalities are what IdsVerdicts reads when turning outcomes into
 * verdicts.
 */
namespace Caltania.Bim.Ids;

public sealed class IdsDocument
{
    /// <summary>
    /// Stored as passed in; nothing here computes it or checks it against the content.
    /// </summary>
    private readonly string _sha256;
    private readonly string? _title;
    private readonly IReadOnlyList<IdsSpecification> _specifications;

    internal IdsDocument(
        string sha256,
        string? title,
        IReadOnlyList<IdsSpecification> specifications)
    {
        _sha256 = sha256;
        _title = title;
        _specifications = specifications;
    }

    public string Sha256 => _sha256;
    public string? Title => _title;
    public IReadOnlyList<IdsSpecification> Specifications => _specifications;
    /// <summary>
    /// Adds up Requirements.Count over every specification, so an empty document gives 0; it is
    /// recomputed on each read.
    /// </summary>
    public int RequirementCount => Specifications.Sum(
        static specification => specification.Requirements.Count);
}

/// <summary>
/// Index is stored as given, MinOccurs and MaxOccurs decide Cardinality, and both facet lists keep
/// their order because IdsVerdicts pairs Requirements by index with each element's outcomes.
/// </summary>
public sealed class IdsSpecification
{
    private readonly int _index;
    private readonly string _name;
    private readonly string? _identifier;
    private readonly string? _description;
    private readonly string? _instructions;
    private readonly IReadOnlyList<string> _ifcVersions;
    private readonly int _minOccurs;
    /// <summary>
    /// Cardinality treats null the same as any nonzero value; only 0 changes the result.
    /// </summary>
    private readonly int? _maxOccurs;
    private readonly IReadOnlyList<IdsFacet> _applicability;
    private readonly IReadOnlyList<IdsFacet> _requirements;
    private readonly int _line;
    private readonly int _endLine;

    internal IdsSpecification(
        int index,
        string name,
        string? identifier,
        string? description,
        string? instructions,
        IReadOnlyList<string> ifcVersions,
        int minOccurs,
        int? maxOccurs,
        IReadOnlyList<IdsFacet> applicability,
        IReadOnlyList<IdsFacet> requirements,
        int line,
        int endLine)
    {
        _index = index;
        _name = name;
        _identifier = identifier;
        _description = description;
        _instructions = instructions;
        _ifcVersions = ifcVersions;
        _minOccurs = minOccurs;
        _maxOccurs = maxOccurs;
        _applicability = applicability;
        _requirements = requirements;
        _line = line;
        _endLine = endLine;
    }

    public int Index => _index;
    public string Name => _name;
    public string? Identifier => _identifier;
    public string? Description => _description;
    public string? Instructions => _instructions;
    public IReadOnlyList<string> IfcVersions => _ifcVersions;
    public int MinOccurs => _minOccurs;
    public int? MaxOccurs => _maxOccurs;
    /// <summary>
    /// Prohibited wins whenever MaxOccurs is 0, whatever MinOccurs is; otherwise MinOccurs decides.
    /// E.g. min 1, max null gives Required; min 0, max 0 gives Prohibited; min 0, max null gives
    /// Optional.
    /// </summary>
    public IdsCardinality Cardinality => _maxOccurs == 0
        ? IdsCardinality.Prohibited
        : _minOccurs > 0 ? IdsCardinality.Required : IdsCardinality.Optional;
    public IReadOnlyList<IdsFacet> Applicability => _applicability;
    public IReadOnlyList<IdsFacet> Requirements => _requirements;
    public int Line => _line;
    public int EndLine => _endLine;
    /// <summary>
    /// Takes the status of the first applicability facet, in list order, that is not Checked, or
    /// Checked when all facets are Checked or the list is empty; e.g. facets [Checked, Matched,
    /// Invalid] give Matched, not Invalid.
    /// </summary>
    public Bim.Ids.V1.ConditionStatus ApplicabilityStatus =>
        _applicability.FirstOrDefault(static facet
            => facet.Status != Bim.Ids.V1.ConditionStatus.Checked)?.Status
        ?? Bim.Ids.V1.ConditionStatus.Checked;
    /// <summary>
    /// Uses the same predicate as ApplicabilityStatus, so the reason comes from the same facet as
    /// long as no status changes between the two reads; empty when no facet qualifies.
    /// </summary>
    public string ApplicabilityReason =>
        _applicability.FirstOrDefault(static facet
            => facet.Status != Bim.Ids.V1.ConditionStatus.Checked)?.Reason
        ?? string.Empty;
}

/// <summary>
/// Kind and Cardinality are fixed by each subclass at construction, while Status and Reason start
/// as Checked and empty and change only through SetStatus.
/// </summary>
public abstract class IdsFacet
{
    private readonly IdsFacetKind _kind;
    private readonly IdsCardinality _cardinality;
    private readonly string? _instructions;
    private readonly int _line;
    private readonly int _endLine;
    private Bim.Ids.V1.ConditionStatus _status =
        Bim.Ids.V1.ConditionStatus.Checked;
    private string _reason = string.Empty;

    private protected IdsFacet(
        IdsFacetKind kind,
        IdsCardinality cardinality,
        string? instructions,
        int line,
        int endLine)
    {
        _kind = kind;
        _cardinality = cardinality;
        _instructions = instructions;
        _line = line;
        _endLine = endLine;
    }

    public IdsFacetKind Kind => _kind;
    public IdsCardinality Cardinality => _cardinality;
    public string? Instructions => _instructions;
    public int Line => _line;
    public int EndLine => _endLine;
    public Bim.Ids.V1.ConditionStatus Status
    {
        get => _status;
        private set => _status = value;
    }
    public string Reason
    {
        get => _reason;
        private set => _reason = value;
    }

    /// <summary>
    /// Invalid is final, so once it is set later calls are ignored. Repeating the current
    /// non-Checked status is also ignored, which keeps the first reason. Any other call overwrites
    /// both fields, including a move back to Checked. E.g. SetStatus(Matched, "a") then
    /// SetStatus(Matched, "b") keeps "a"; then SetStatus(Invalid, "c") sets Invalid with "c" for
    /// good.
    /// </summary>
    internal void SetStatus(Bim.Ids.V1.ConditionStatus status, string reason)
    {
        if (Status == Bim.Ids.V1.ConditionStatus.Invalid
            || (Status == status && Status != Bim.Ids.V1.ConditionStatus.Checked))
        {
            return;
        }
        Status = status;
        Reason = reason;
    }

    /// <summary>
    /// Each subclass returns the IdsValue objects it holds, in a fixed order and without nulls;
    /// plain string fields such as Uri are never part of the result.
    /// </summary>
    internal abstract IEnumerable<IdsValue> GetValues();
}

/// <summary>
/// Cardinality is always Required for this facet; the constructor gives callers no way to choose
/// it.
/// </summary>
public sealed class IdsEntityFacet : IdsFacet
{
    private readonly IdsValue _name;
    private readonly IdsValue? _predefinedType;

    internal IdsEntityFacet(
        IdsValue name,
        IdsValue? predefinedType,
        string? instructions,
        int line,
        int endLine)
        : base(
            IdsFacetKind.Entity,
            IdsCardinality.Required,
            instructions,
            line,
            endLine)
    {
        _name = name;
        _predefinedType = predefinedType;
    }

    public IdsValue Name => _name;
    public IdsValue? PredefinedType => _predefinedType;

    internal override IEnumerable<IdsValue> GetValues()
    {
        // PredefinedType is included only when present, after Name.
        return PredefinedType is null ? [Name] : [Name, PredefinedType];
    }
}

public sealed class IdsAttributeFacet : IdsFacet
{
    private readonly IdsValue _name;
    private readonly IdsValue? _value;

    internal IdsAttributeFacet(
        IdsValue name,
        IdsValue? value,
        IdsCardinality cardinality,
        string? instructions,
        int line,
        int endLine)
        : base(
            IdsFacetKind.Attribute,
            cardinality,
            instructions,
            line,
            endLine)
    {
        _name = name;
        _value = value;
    }

    public IdsValue Name => _name;
    public IdsValue? Value => _value;

    internal override IEnumerable<IdsValue> GetValues()
    {
        return Value is null ? [Name] : [Name, Value];
    }
}

public sealed class IdsPropertyFacet : IdsFacet
{
    private readonly IdsValue _propertySet;
    private readonly IdsValue _baseName;
    private readonly IdsValue? _value;
    private readonly string? _dataType;
    private readonly string? _uri;

    internal IdsPropertyFacet(
        IdsValue propertySet,
        IdsValue baseName,
        IdsValue? value,
        string? dataType,
        string? uri,
        IdsCardinality cardinality,
        string? instructions,
        int line,
        int endLine)
        : base(
            IdsFacetKind.Property,
            cardinality,
            instructions,
            line,
            endLine)
    {
        _propertySet = propertySet;
        _baseName = baseName;
        _value = value;
        _dataType = dataType;
        _uri = uri;
    }

    public IdsValue PropertySet => _propertySet;
    public IdsValue BaseName => _baseName;
    public IdsValue? Value => _value;
    public string? DataType => _dataType;
    public string? Uri => _uri;

    internal override IEnumerable<IdsValue> GetValues()
    {
        // PropertySet and BaseName are always present; Value is appended only when set.
        return Value is null
            ? [PropertySet, BaseName]
            : [PropertySet, BaseName, Value];
    }
}

public sealed class IdsClassificationFacet : IdsFacet
{
    private readonly IdsValue? _value;
    private readonly IdsValue? _system;
    private readonly string? _uri;

    internal IdsClassificationFacet(
        IdsValue? value,
        IdsValue? system,
        string? uri,
        IdsCardinality cardinality,
        string? instructions,
        int line,
        int endLine)
        : base(
            IdsFacetKind.Classification,
            cardinality,
            instructions,
            line,
            endLine)
    {
        _value = value;
        _system = system;
        _uri = uri;
    }

    public IdsValue? Value => _value;
    public IdsValue? System => _system;
    public string? Uri => _uri;

    internal override IEnumerable<IdsValue> GetValues()
    {
        // Both fields are optional, so the result is empty, a single value, or Value followed by
        // System.
        return new[] { Value, System }
            .Where(static value => value is not null)
            .Cast<IdsValue>();
    }
}

public sealed class IdsMaterialFacet : IdsFacet
{
    private readonly IdsValue? _value;
    private readonly string? _uri;

    internal IdsMaterialFacet(
        IdsValue? value,
        string? uri,
        IdsCardinality cardinality,
        string? instructions,
        int line,
        int endLine)
        : base(
            IdsFacetKind.Material,
            cardinality,
            instructions,
            line,
            endLine)
    {
        _value = value;
        _uri = uri;
    }

    public IdsValue? Value => _value;
    public string? Uri => _uri;

    internal override IEnumerable<IdsValue> GetValues()
    {
        // Empty when no value was given.
        return Value is null ? [] : [Value];
    }
}

public sealed class IdsPartOfFacet : IdsFacet
{
    /// <summary>
    /// Relation names as uppercase strings. VoidsOrFills packs two names into one space-separated
    /// string, so it equals neither name on its own.
    /// </summary>
    public const string Aggregates = "IFCRELAGGREGATES";
    public const string AssignsToGroup = "IFCRELASSIGNSTOGROUP";
    public const string ContainedInSpatialStructure =
        "IFCRELCONTAINEDINSPATIALSTRUCTURE";
    public const string Nests = "IFCRELNESTS";
    public const string VoidsOrFills =
        "IFCRELVOIDSELEMENT IFCRELFILLSELEMENT";

    private readonly IdsEntityFacet _entity;
    /// <summary>
    /// Stored as given; the constructor does not compare it with the constants above.
    /// </summary>
    private readonly string _relation;

    internal IdsPartOfFacet(
        IdsEntityFacet entity,
        string relation,
        IdsCardinality cardinality,
        string? instructions,
        int line,
        int endLine)
        : base(
            IdsFacetKind.PartOf,
            cardinality,
            instructions,
            line,
            endLine)
    {
        _entity = entity;
        _relation = relation;
    }

    public IdsEntityFacet Entity => _entity;
    public string Relation => _relation;

    internal override IEnumerable<IdsValue> GetValues()
    {
        // Delegates to the nested entity facet, so the relation string adds nothing to the values.
        return Entity.GetValues();
    }
}

/// <summary>
/// Has no members; the private protected constructor lets only classes in this assembly derive from
/// it.
/// </summary>
public abstract class IdsValue
{
    private protected IdsValue()
    {
    }
}

public sealed class IdsSimpleValue : IdsValue
{
    private readonly string _text;

    internal IdsSimpleValue(string text)
    {
        _text = text;
    }

    public string Text => _text;
}
