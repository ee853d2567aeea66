namespace Caltania.Bim.Ids;

/// <summary>
///   <para>IDS 的核实入口。</para>
/// </summary>
public interface IIdsAuditor
{
	/// <summary>
	///   <para>核实一份 IDS。</para>
	/// </summary>
	/// <param name="file">文件的内容。</param>
	IdsAuditReport Audit(byte[] file);
}
