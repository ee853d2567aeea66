/*
 * Implements ICheckBackend by forwarding each call to one of two collaborators. Sign-in state and
 * sign-in go to the SignInFlow, and check plans and check runs go to the RemoteCheck. Results come
 * back unchanged.
 */
namespace Caltania.Bim.Account;

using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Caltania.Bim.Addin.V1;
using Caltania.Bim.Findings.V2;
using Caltania.Bim.Ids.V1;
using Caltania.Foundation;

/// <summary>ICheckBackend from SignInFlow plus RemoteCheck.</summary>
public sealed class ServerCheckBackend : ICheckBackend
{
	SignInFlow signIn;
	RemoteCheck check;

	public ServerCheckBackend(SignInFlow signIn, RemoteCheck check)
	{
		this.signIn = signIn;
		this.check = check;
	}

	public bool IsSignedIn => signIn.IsSignedIn;

	public Task<Result<bool>> SignInAsync(CancellationToken cancellation) => signIn.SignInAsync(cancellation);

	public Task<Result<CheckPlan>> GetCheckPlanAsync(CancellationToken cancellation) => check.GetCheckPlanAsync(cancellation);

	/// <summary>
	/// The optional idsResults list is passed through as given, including null.
	/// </summary>
	public Task<Result<FindingsReport>> CheckAsync(string runId, IProgress<CheckStage>? stage, CancellationToken cancellation, IReadOnlyList<IdsResults>? idsResults = null) =>
		check.CheckAsync(runId, stage, cancellation, idsResults);
}
