namespace Caltania.Bim.Account;

using System;

/// <summary>Where an instance signs in.</summary>
public sealed record SignInEndpoints(Uri Authorize, Uri Token)
{
	/// <summary>The client id baked into the add-in.</summary>
	public const string ClientId = "addin";
}
