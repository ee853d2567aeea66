namespace Caltania.Auth;

/// <summary>Why a sign-in did not end with a key.</summary>
public static class SignInKeys
{
	/// <summary>The user closed, refused or never finished the browser step.</summary>
	public const string Cancelled = "auth/cancelled";

	/// <summary>The sign-in service could not be reached, or did not answer as it should.</summary>
	public const string Unreachable = "auth/unreachable";

	/// <summary>The redirect carried another state than the one this sign-in sent.</summary>
	public const string StateMismatch = "auth/state-mismatch";
}
