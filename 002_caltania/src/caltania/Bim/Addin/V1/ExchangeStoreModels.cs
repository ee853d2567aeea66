using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;

namespace Caltania.Bim.Addin.V1;

/// <summary>
///   <para>一次检查所处的阶段。枚举值通过 API 传输。</para>
/// </summary>
public enum CheckState
{
	/// <summary>
	///   <para>未指定。</para>
	/// </summary>
	[OriginalName("CHECK_STATE_UNSPECIFIED")]
	Unspecified,
	/// <summary>
	///   <para>等候执行。</para>
	/// </summary>
	[OriginalName("CHECK_STATE_QUEUED")]
	Queued,
	/// <summary>
	///   <para>正在执行。</para>
	/// </summary>
	[OriginalName("CHECK_STATE_RUNNING")]
	Running,
	/// <summary>
	///   <para>已完成。</para>
	/// </summary>
	[OriginalName("CHECK_STATE_DONE")]
	Done,
	/// <summary>
	///   <para>执行失败。</para>
	/// </summary>
	[OriginalName("CHECK_STATE_FAILED")]
	Failed
}
