namespace Caltania.Bim.Host.Ids;

/// <summary>
///   <para>"导出 IDS"的配置入口，只用来登记方案的版本。</para>
/// </summary>
public interface IIdsExportVersionTarget
{
	/// <summary>
	///   <para>登记测的方案。</para>
	/// </summary>
	/// <param name="versionId">方案的版本标识。</param>
	void UseVersion(string versionId);
}
