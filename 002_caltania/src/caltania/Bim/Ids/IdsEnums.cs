using System;

namespace Caltania.Bim.Ids;

/// <summary>
///   <para>核实结果。</para>
/// </summary>
public enum IdsVerdict
{
	/// <summary>
	///   <para>通过。</para>
	/// </summary>
	Pass,
	/// <summary>
	///   <para>没通过。</para>
	/// </summary>
	Fail,
	/// <summary>
	///   <para>无效。</para>
	/// </summary>
	Invalid,
	/// <summary>
	///   <para>不受支持。</para>
	/// </summary>
	Unsupported
}

/// <summary>
///   <para>块的出现次数。</para>
/// </summary>
public enum IdsCardinality
{
	/// <summary>
	///   <para>必须出现。</para>
	/// </summary>
	Required,
	/// <summary>
	///   <para>可以出现。</para>
	/// </summary>
	Optional,
	/// <summary>
	///   <para>不得出现。</para>
	/// </summary>
	Prohibited
}

/// <summary>
///   <para>兼容处理的选项。</para>
/// </summary>
[Flags]
public enum IdsCompatibility
{
	None = 0,
	ClassNameCase = 1,
	Product = 2
}

/// <summary>
///   <para>IDS 的面的种类。</para>
/// </summary>
public enum IdsFacetKind
{
	/// <summary>
	///   <para>实体类型。值是名称（例如 "IfcWall"）。</para>
	/// </summary>
	Entity,
	/// <summary>
	///   <para>所属关系。</para>
	/// </summary>
	PartOf,
	/// <summary>
	///   <para>分类。</para>
	/// </summary>
	Classification,
	/// <summary>
	///   <para>属性。键是名称。</para>
	/// </summary>
	Attribute,
	/// <summary>
	///   <para>财产。</para>
	/// </summary>
	Property,
	/// <summary>
	///   <para>材料。</para>
	/// </summary>
	Material
}
