using System.Collections.Generic;

namespace Caltania.Bim.Host.Ids;

/// <summary>
///   <para>"导出 IDS"的配置入口。</para>
/// </summary>
public interface IIdsExportMappingTarget
{
	/// <summary>
	///   <para>用这次导出的归属配置。</para>
	/// </summary>
	/// <param name="mapping">归属配置，可为空。</param>
	/// <param name="probes">要测的条件的代码。</param>
	void Use(IdsExportMapping? mapping, IReadOnlyCollection<string> probes);
}
