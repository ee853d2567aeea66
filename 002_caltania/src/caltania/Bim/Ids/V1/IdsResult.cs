using System.Collections.Generic;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;

namespace Caltania.Bim.Ids.V1;

/// <summary>
///   <para>对照条件的判定。</para>
/// </summary>
public enum ConditionStatus
{
	/// <summary>
	/// This is the zero value and the proto3 default for an unset field. It stands apart from
	/// Checked, Invalid and Unsupported, which are 1 to 3.
	/// </summary>
	[OriginalName("CONDITION_STATUS_UNSPECIFIED")]
	Unspecified,
	/// <summary>
	///   <para>已检查。</para>
	/// </summary>
	[OriginalName("CONDITION_STATUS_CHECKED")]
	Checked,
	/// <summary>
	///   <para>IDS XML 有误。</para>
	/// </summary>
	[OriginalName("CONDITION_STATUS_INVALID")]
	Invalid,
	/// <summary>
	///   <para>检查机不支持。</para>
	/// </summary>
	[OriginalName("CONDITION_STATUS_UNSUPPORTED")]
	Unsupported
}

/// <summary>
///   <para>各条件的判定结果。</para>
/// </summary>
public enum RequirementOutcome
{
	/// <summary>
	/// Unsupported is 4 here but 3 in ConditionStatus. The two enums share names, not numbers, so
	/// never cast one into the other.
	/// </summary>
	[OriginalName("REQUIREMENT_OUTCOME_UNSPECIFIED")]
	Unspecified,
	/// <summary>
	///   <para>符合。</para>
	/// </summary>
	[OriginalName("REQUIREMENT_OUTCOME_MATCH")]
	Match,
	/// <summary>
	///   <para>不符合。</para>
	/// </summary>
	[OriginalName("REQUIREMENT_OUTCOME_MISMATCH")]
	Mismatch,
	/// <summary>
	///   <para>为空。</para>
	/// </summary>
	[OriginalName("REQUIREMENT_OUTCOME_EMPTY")]
	Empty,
	/// <summary>
	///   <para>检查机不支持此条件。</para>
	/// </summary>
	[OriginalName("REQUIREMENT_OUTCOME_UNSUPPORTED")]
	Unsupported
}

/// <summary>
///   <para>财产所在的位置。</para>
/// </summary>
public enum PropertySetKind
{
	/// <summary>
	/// Members are numbered by position, from Unspecified 0 to Extended 4, and travel as those
	/// numbers. A new member belongs at the end.
	/// </summary>
	[OriginalName("PROPERTY_SET_KIND_UNSPECIFIED")]
	Unspecified,
	/// <summary>
	///   <para>IfcPropertySet。</para>
	/// </summary>
	[OriginalName("PROPERTY_SET_KIND_PROPERTY_SET")]
	PropertySet,
	/// <summary>
	///   <para>IfcElementQuantity。</para>
	/// </summary>
	[OriginalName("PROPERTY_SET_KIND_QUANTITY_SET")]
	QuantitySet,
	/// <summary>
	///   <para>预定义财产集。</para>
	/// </summary>
	[OriginalName("PROPERTY_SET_KIND_PREDEFINED")]
	Predefined,
	/// <summary>
	///   <para>扩展财产集。</para>
	/// </summary>
	[OriginalName("PROPERTY_SET_KIND_EXTENDED")]
	Extended
}

/// <summary>
///   <para>实体之间的所属关系。</para>
/// </summary>
public enum RelationKind
{
	[OriginalName("RELATION_KIND_UNSPECIFIED")]
	Unspecified,
	/// <summary>
	///   <para>IfcRelAggregates。</para>
	/// </summary>
	[OriginalName("RELATION_KIND_AGGREGATES")]
	Aggregates,
	/// <summary>
	///   <para>IfcRelNests。</para>
	/// </summary>
	[OriginalName("RELATION_KIND_NESTS")]
	Nests,
	/// <summary>
	///   <para>IfcRelContainedInSpatialStructure。</para>
	/// </summary>
	[OriginalName("RELATION_KIND_CONTAINED_IN")]
	ContainedIn,
	/// <summary>
	///   <para>IfcRelAssignsToGroup。</para>
	/// </summary>
	[OriginalName("RELATION_KIND_ASSIGNED_TO_GROUP")]
	AssignedToGroup,
	/// <summary>
	///   <para>IfcRelVoidsElement。</para>
	/// </summary>
	[OriginalName("RELATION_KIND_VOIDS")]
	Voids,
	/// <summary>
	///   <para>IfcRelFillsElement。</para>
	/// </summary>
	[OriginalName("RELATION_KIND_FILLS")]
	Fills,
	/// <summary>
	///   <para>IfcRelAdheresToElement。</para>
	/// </summary>
	[OriginalName("RELATION_KIND_ADHERES")]
	Adheres
}

/// <summary>
///   <para>材料的种类。</para>
/// </summary>
public enum MaterialKind
{
	/// <summary>
	/// Material is 1 here but 0 in CadMaterialKind, and ProfileSet has no CAD counterpart. Convert
	/// between the two member by member, not by number.
	/// </summary>
	[OriginalName("MATERIAL_KIND_UNSPECIFIED")]
	Unspecified,
	[OriginalName("MATERIAL_KIND_MATERIAL")]
	Material,
	[OriginalName("MATERIAL_KIND_LIST")]
	List,
	[OriginalName("MATERIAL_KIND_LAYER_SET")]
	LayerSet,
	[OriginalName("MATERIAL_KIND_PROFILE_SET")]
	ProfileSet,
	[OriginalName("MATERIAL_KIND_CONSTITUENT_SET")]
	ConstituentSet
}

/// <summary>
///   <para>IDS 文件本身的处理状态。</para>
/// </summary>
public enum IdsFileStatus
{
	[OriginalName("IDS_FILE_STATUS_UNSPECIFIED")]
	Unspecified,
	/// <summary>
	///   <para>处理并返回了判定。</para>
	/// </summary>
	[OriginalName("IDS_FILE_STATUS_CHECKED")]
	Checked,
	/// <summary>
	///   <para>没有处理。</para>
	/// </summary>
	[OriginalName("IDS_FILE_STATUS_REFUSED")]
	Refused
}

/// <summary>
///   <para>检查用的 IDS 的出处。</para>
/// </summary>
public enum IdsSource
{
	/// <summary>
	/// Unspecified 0 is what an unset source reads as, so it means neither Plan nor Local.
	/// </summary>
	[OriginalName("IDS_SOURCE_UNSPECIFIED")]
	Unspecified,
	/// <summary>
	///   <para>服务器下发的检查方案。</para>
	/// </summary>
	[OriginalName("IDS_SOURCE_PLAN")]
	Plan,
	/// <summary>
	///   <para>本机的 IDS。</para>
	/// </summary>
	[OriginalName("IDS_SOURCE_LOCAL")]
	Local
}

/// <summary>
///   <para>财产的类型。</para>
/// </summary>
public enum PropertyKind
{
	/// <summary>
	/// There are eleven members, 0 to 10. Predefined is 10 here but 3 in PropertySetKind, so the
	/// two are not interchangeable.
	/// </summary>
	[OriginalName("PROPERTY_KIND_UNSPECIFIED")]
	Unspecified,
	[OriginalName("PROPERTY_KIND_SINGLE_VALUE")]
	SingleValue,
	[OriginalName("PROPERTY_KIND_ENUMERATED_VALUE")]
	EnumeratedValue,
	[OriginalName("PROPERTY_KIND_LIST_VALUE")]
	ListValue,
	[OriginalName("PROPERTY_KIND_BOUNDED_VALUE")]
	BoundedValue,
	[OriginalName("PROPERTY_KIND_TABLE_VALUE")]
	TableValue,
	[OriginalName("PROPERTY_KIND_REFERENCE_VALUE")]
	ReferenceValue,
	[OriginalName("PROPERTY_KIND_COMPLEX")]
	Complex,
	[OriginalName("PROPERTY_KIND_QUANTITY")]
	Quantity,
	[OriginalName("PROPERTY_KIND_COMPLEX_QUANTITY")]
	ComplexQuantity,
	[OriginalName("PROPERTY_KIND_PREDEFINED")]
	Predefined
}

/// <summary>
///   <para>找到的值的情况。</para>
/// </summary>
public enum FoundKind
{
	/// <summary>
	/// NoValue is 3 and NoPropertySet is 4. These positions are what is sent, so keep the order
	/// when adding kinds.
	/// </summary>
	[OriginalName("FOUND_KIND_UNSPECIFIED")]
	Unspecified,
	[OriginalName("FOUND_KIND_VALUE")]
	Value,
	[OriginalName("FOUND_KIND_EMPTY_VALUE")]
	EmptyValue,
	[OriginalName("FOUND_KIND_NO_VALUE")]
	NoValue,
	[OriginalName("FOUND_KIND_NO_PROPERTY_SET")]
	NoPropertySet,
	[OriginalName("FOUND_KIND_NO_PROPERTY")]
	NoProperty,
	/// <summary>
	///   <para>数据类型不合。</para>
	/// </summary>
	[OriginalName("FOUND_KIND_DATA_TYPE")]
	DataType,
	/// <summary>
	///   <para>类不合。</para>
	/// </summary>
	[OriginalName("FOUND_KIND_CLASS")]
	Class,
	/// <summary>
	///   <para>PredefinedType 不合。</para>
	/// </summary>
	[OriginalName("FOUND_KIND_PREDEFINED_TYPE")]
	PredefinedType,
	[OriginalName("FOUND_KIND_SYSTEM")]
	System,
	[OriginalName("FOUND_KIND_NOT_COMPARABLE")]
	NotComparable,
	[OriginalName("FOUND_KIND_PROHIBITED")]
	Prohibited
}
