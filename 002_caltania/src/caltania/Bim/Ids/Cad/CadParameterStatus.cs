namespace Caltania.Bim.Ids.Cad;

/// <summary>
///   <para>要求写回模型的参数，在本次导出中如何落实。</para>
/// </summary>
public enum CadParameterStatus
{
	/// <summary>
	///   <para>已写入。</para>
	/// </summary>
	Written,
	/// <summary>
	///   <para>没有值。</para>
	/// </summary>
	Empty,
	/// <summary>
	///   <para>没有可写的参数。</para>
	/// </summary>
	NoMapping,
	/// <summary>
	///   <para>没有归属配置，但有参数。</para>
	/// </summary>
	NoMappingButParameter
}
