namespace Caltania.Auth;

/// <summary>What the browser brought back to the loopback address: the authorization code.</summary>
public sealed record SignInAnswer(string Code);
