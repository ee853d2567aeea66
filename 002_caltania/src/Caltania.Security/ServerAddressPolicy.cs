using System;
using System.Linq;
using Caltania.Platform;

namespace Caltania.Security;

/// <summary>
/// Where the add-in may send: https, at the default port, to the product's own host or one of its allowed
/// hosts; or this machine itself (loopback), where a setting may point it at a local server. Nothing else,
/// whatever a setting or a server's answer names.
/// </summary>
public static class ServerAddressPolicy
{
    public static bool IsAllowed(Uri address, PlatformProfile platform)
    {
        if (!address.IsAbsoluteUri || address.UserInfo.Length > 0)
            return false;
        if (address.IsLoopback)
            return address.Scheme == Uri.UriSchemeHttp || address.Scheme == Uri.UriSchemeHttps;
        if (address.Scheme != Uri.UriSchemeHttps || !address.IsDefaultPort)
            return false;

        string host = address.IdnHost.TrimEnd('.');
        return string.Equals(host, platform.AppUrl.IdnHost, StringComparison.OrdinalIgnoreCase)
            || platform.AllowedHosts.Any(allowed => string.Equals(host, allowed, StringComparison.OrdinalIgnoreCase));
    }
}
