namespace Caltania.Security;

/// <summary>The server's routes, relative to the product's AppUrl.</summary>
public static class RouteTable
{
    /// <summary>Where the licensed norm pack is asked for (a RulePackRequest, answered by a RulePackGrant).</summary>
    public static readonly ServerRoute PackManifest = new("v1/rules/pack");
}

/// <summary>One route of the server, relative to the product's AppUrl.</summary>
public sealed record ServerRoute(string Value);
