namespace Caltania.Bim.Ids.Cad;

/// <summary>
///   <para>材料的种类。</para>
/// </summary>
public enum CadMaterialKind
{
	/// <summary>
	/// This enum has no Unspecified member, so default(CadMaterialKind) is Material. In
	/// MaterialKind, Material is 1 instead.
	/// </summary>
	Material,
	List,
	Layers,
	Constituents
}

/// <summary>
///   <para>参数所在的范围。</para>
/// </summary>
public enum CadScope
{
	Instance,
	Type,
	Any
}

/// <summary>
///   <para>参数的来源。</para>
/// </summary>
public enum CadSourceKind
{
	/// <summary>
	///   <para>内建参数。</para>
	/// </summary>
	BuiltIn,
	/// <summary>
	///   <para>按名称找。</para>
	/// </summary>
	Name,
	/// <summary>
	///   <para>按 GUID 找。</para>
	/// </summary>
	Guid,
	/// <summary>
	///   <para>A status the adapter works out rather than reads.</para>
	/// </summary>
	Status
}

/// <summary>
///   <para>参数值的类型。</para>
/// </summary>
public enum CadValueKind
{
	/// <summary>
	/// None is 0, so an unset value reads as None.
	/// </summary>
	None,
	Text,
	Real,
	Integer,
	Boolean
}

/// <summary>
///   <para>导出时幕墙的种类。</para>
/// </summary>
public enum ExportCurtainKind
{
	None,
	Wall,
	Roof
}
