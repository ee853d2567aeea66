/*
 * Decides whether two absolute URIs share scheme, host and port; relative URIs never match.
 * Uri.Port supplies the scheme's default port, so an explicit default port matches an omitted one.
 */
using System;

namespace Caltania.Foundation;

public static class UriOrigin
{
public static bool Same(Uri first, Uri second)
{
if (first is null) throw new ArgumentNullException(nameof(first));
if (second is null) throw new ArgumentNullException(nameof(second));
if (!first.IsAbsoluteUri || !second.IsAbsoluteUri) return false;
return string.Equals(first.Scheme, second.Scheme, StringComparison.OrdinalIgnoreCase)
&& string.Equals(Host(first), Host(second), StringComparison.Ordinal)
&& first.Port == second.Port;
}

/// <summary>
/// The ASCII host form, with any trailing dot dropped and lowercased, so "Host." equals "host".
/// </summary>
private static string Host(Uri value) => value.IdnHost.TrimEnd('.').ToLowerInvariant();
}
