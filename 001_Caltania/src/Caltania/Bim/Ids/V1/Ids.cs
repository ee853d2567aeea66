/*
 * Declares the enums that describe IDS checking: where an IDS file comes from, how a file,
 * condition and requirement ended, what was found on an element, and the kinds of property sets,
 * properties, relations, materials and units. Each member carries its protobuf number and an
 * OriginalName used by protobuf JSON. Zero is Unspecified in every enum, so a field that was never
 * set is told apart from a real choice. A number not listed here can still arrive when parsing and
 * is kept as a cast integer, so a switch over these enums needs a default branch.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Caltania.Bim.Ids.V1 {

  /// <summary>
  /// Plan and Local are the two sources listed; any other stored number falls outside this enum.
  /// </summary>
  public enum IdsSource {
    [pbr::OriginalName("IDS_SOURCE_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("IDS_SOURCE_PLAN")] Plan = 1,
    [pbr::OriginalName("IDS_SOURCE_LOCAL")] Local = 2,
  }

  /// <summary>
  /// A file is either Checked or Refused; Unspecified means neither status was set.
  /// </summary>
  public enum IdsFileStatus {
    [pbr::OriginalName("IDS_FILE_STATUS_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("IDS_FILE_STATUS_CHECKED")] Checked = 1,
    [pbr::OriginalName("IDS_FILE_STATUS_REFUSED")] Refused = 2,
  }

  /// <summary>
  /// Keeps Invalid apart from Unsupported, so a condition that could not be evaluated is reported
  /// separately from one that is badly formed.
  /// </summary>
  public enum ConditionStatus {
    [pbr::OriginalName("CONDITION_STATUS_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("CONDITION_STATUS_CHECKED")] Checked = 1,
    [pbr::OriginalName("CONDITION_STATUS_INVALID")] Invalid = 2,
    [pbr::OriginalName("CONDITION_STATUS_UNSUPPORTED")] Unsupported = 3,
  }

  /// <summary>
  /// The largest enum in this file, numbered 0 to 11 without gaps; a new kind has to take an unused
  /// number, not one already given here.
  /// </summary>
  public enum FoundKind {
    [pbr::OriginalName("FOUND_KIND_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("FOUND_KIND_VALUE")] Value = 1,
    [pbr::OriginalName("FOUND_KIND_EMPTY_VALUE")] EmptyValue = 2,
    [pbr::OriginalName("FOUND_KIND_NO_VALUE")] NoValue = 3,
    /// <summary>
    /// Values 3 to 5 are separate steps, a missing value, a missing property set and a missing
    /// property, so each can be reported on its own.
    /// </summary>
    [pbr::OriginalName("FOUND_KIND_NO_PROPERTY_SET")] NoPropertySet = 4,
    [pbr::OriginalName("FOUND_KIND_NO_PROPERTY")] NoProperty = 5,
    [pbr::OriginalName("FOUND_KIND_DATA_TYPE")] DataType = 6,
    [pbr::OriginalName("FOUND_KIND_CLASS")] Class = 7,
    [pbr::OriginalName("FOUND_KIND_PREDEFINED_TYPE")] PredefinedType = 8,
    [pbr::OriginalName("FOUND_KIND_SYSTEM")] System = 9,
    [pbr::OriginalName("FOUND_KIND_NOT_COMPARABLE")] NotComparable = 10,
    /// <summary>
    /// Prohibited comes last at 11; appending keeps every earlier number as it is on the wire.
    /// </summary>
    [pbr::OriginalName("FOUND_KIND_PROHIBITED")] Prohibited = 11,
  }

  /// <summary>
  /// Empty is its own outcome, so a requirement without data is not counted as Match or Mismatch.
  /// </summary>
  public enum RequirementOutcome {
    [pbr::OriginalName("REQUIREMENT_OUTCOME_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("REQUIREMENT_OUTCOME_MATCH")] Match = 1,
    [pbr::OriginalName("REQUIREMENT_OUTCOME_MISMATCH")] Mismatch = 2,
    [pbr::OriginalName("REQUIREMENT_OUTCOME_EMPTY")] Empty = 3,
    [pbr::OriginalName("REQUIREMENT_OUTCOME_UNSUPPORTED")] Unsupported = 4,
  }

  /// <summary>
  /// QuantitySet has its own value, separate from PropertySet, so the two kinds of set can be told
  /// apart.
  /// </summary>
  public enum PropertySetKind {
    [pbr::OriginalName("PROPERTY_SET_KIND_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("PROPERTY_SET_KIND_PROPERTY_SET")] PropertySet = 1,
    [pbr::OriginalName("PROPERTY_SET_KIND_QUANTITY_SET")] QuantitySet = 2,
    [pbr::OriginalName("PROPERTY_SET_KIND_PREDEFINED")] Predefined = 3,
    [pbr::OriginalName("PROPERTY_SET_KIND_EXTENDED")] Extended = 4,
  }

  /// <summary>
  /// Eleven values including Unspecified, numbered 0 to 10; the OriginalName strings are what JSON
  /// carries, so renaming a C# member leaves serialized names unchanged.
  /// </summary>
  public enum PropertyKind {
    [pbr::OriginalName("PROPERTY_KIND_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("PROPERTY_KIND_SINGLE_VALUE")] SingleValue = 1,
    [pbr::OriginalName("PROPERTY_KIND_ENUMERATED_VALUE")] EnumeratedValue = 2,
    [pbr::OriginalName("PROPERTY_KIND_LIST_VALUE")] ListValue = 3,
    [pbr::OriginalName("PROPERTY_KIND_BOUNDED_VALUE")] BoundedValue = 4,
    [pbr::OriginalName("PROPERTY_KIND_TABLE_VALUE")] TableValue = 5,
    [pbr::OriginalName("PROPERTY_KIND_REFERENCE_VALUE")] ReferenceValue = 6,
    [pbr::OriginalName("PROPERTY_KIND_COMPLEX")] Complex = 7,
    [pbr::OriginalName("PROPERTY_KIND_QUANTITY")] Quantity = 8,
    [pbr::OriginalName("PROPERTY_KIND_COMPLEX_QUANTITY")] ComplexQuantity = 9,
    [pbr::OriginalName("PROPERTY_KIND_PREDEFINED")] Predefined = 10,
  }

  /// <summary>
  /// Each relation listed has its own number from 1 to 7, so one value names exactly one relation.
  /// </summary>
  public enum RelationKind {
    [pbr::OriginalName("RELATION_KIND_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("RELATION_KIND_AGGREGATES")] Aggregates = 1,
    [pbr::OriginalName("RELATION_KIND_NESTS")] Nests = 2,
    [pbr::OriginalName("RELATION_KIND_CONTAINED_IN")] ContainedIn = 3,
    [pbr::OriginalName("RELATION_KIND_ASSIGNED_TO_GROUP")] AssignedToGroup = 4,
    [pbr::OriginalName("RELATION_KIND_VOIDS")] Voids = 5,
    [pbr::OriginalName("RELATION_KIND_FILLS")] Fills = 6,
    [pbr::OriginalName("RELATION_KIND_ADHERES")] Adheres = 7,
  }

  /// <summary>
  /// Material and List sit alongside the three set kinds as values 1 to 5.
  /// </summary>
  public enum MaterialKind {
    [pbr::OriginalName("MATERIAL_KIND_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("MATERIAL_KIND_MATERIAL")] Material = 1,
    [pbr::OriginalName("MATERIAL_KIND_LIST")] List = 2,
    [pbr::OriginalName("MATERIAL_KIND_LAYER_SET")] LayerSet = 3,
    [pbr::OriginalName("MATERIAL_KIND_PROFILE_SET")] ProfileSet = 4,
    [pbr::OriginalName("MATERIAL_KIND_CONSTITUENT_SET")] ConstituentSet = 5,
  }

  /// <summary>
  /// Other (4) is the catch-all value listed for units that are not Si, ConversionBased or Derived.
  /// </summary>
  public enum UnitKind {
    [pbr::OriginalName("UNIT_KIND_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("UNIT_KIND_SI")] Si = 1,
    [pbr::OriginalName("UNIT_KIND_CONVERSION_BASED")] ConversionBased = 2,
    [pbr::OriginalName("UNIT_KIND_DERIVED")] Derived = 3,
    [pbr::OriginalName("UNIT_KIND_OTHER")] Other = 4,
  }

}

#endregion Designer generated code
