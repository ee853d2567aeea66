using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;

namespace Caltania.Bim.Account;

/// <summary>
///   <para>检查运行所处的阶段。</para>
/// </summary>
public enum CheckStage
{
	/// <summary>
	///   <para>上传模型快照。</para>
	/// </summary>
	Uploading,
	/// <summary>
	///   <para>服务器执行合规检查。</para>
	/// </summary>
	Checking
}

/// <summary>
///   <para>检查机需要账号时用到的入口。</para>
/// </summary>
public interface ICheckBackend
{
	/// <summary>
	///   <para>当前是否已有可用的账号。</para>
	/// </summary>
	bool IsSignedIn { get; }

	/// <summary>
	///   <para>开始账号流程。</para>
	/// </summary>
	/// <param name="cancellation">
	///   <para>取消本次操作。</para>
	/// </param>
	Task<Caltania.Foundation.Result<bool>> SignInAsync(CancellationToken cancellation);

	/// <summary>
	///   <para>取得这个账号下实际可用的检查方案。</para>
	/// </summary>
	/// <param name="cancellation">
	///   <para>取消本次操作。</para>
	/// </param>
	Task<Caltania.Foundation.Result<Caltania.Bim.Addin.V1.CheckPlan>> GetCheckPlanAsync(CancellationToken cancellation);

	/// <summary>
	///   <para>把一次检查提交到服务器并等结论回来。</para>
	/// </summary>
	/// <param name="runId">
	///   <para>本次检查的标识。</para>
	/// </param>
	/// <param name="stage">
	///   <para>报告当前处于上传还是检查，可为空。</para>
	/// </param>
	/// <param name="cancellation">
	///   <para>取消本次操作。</para>
	/// </param>
	/// <param name="idsResults">
	///   <para>本地核对 IDS 的结果，随这次检查一并交上去。</para>
	/// </param>
	/// <returns>检查报告。</returns>
	Task<Caltania.Foundation.Result<Caltania.Bim.Findings.V2.FindingsReport>> CheckAsync(string runId, IProgress<CheckStage>? stage, CancellationToken cancellation, IReadOnlyList<Caltania.Bim.Ids.V1.IdsResults>? idsResults = null);
}
