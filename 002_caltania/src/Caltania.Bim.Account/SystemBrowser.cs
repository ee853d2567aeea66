namespace Caltania.Bim.Account;

using System;
using System.ComponentModel;
using System.Diagnostics;

/// <summary>Opens an address in the user's default browser: the shell on Windows, xdg-open elsewhere.</summary>
public sealed class SystemBrowser : ISystemBrowser, Caltania.Bim.Findings.IWebLauncher
{
    void Caltania.Bim.Findings.IWebLauncher.Open(Uri address) => Open(address);

    public bool Open(Uri address)
    {
        if (!address.IsAbsoluteUri || address.Scheme != Uri.UriSchemeHttps && address.Scheme != Uri.UriSchemeHttp)
            return false;

        ProcessStartInfo start = Environment.OSVersion.Platform == PlatformID.Win32NT
            ? new ProcessStartInfo(address.AbsoluteUri) { UseShellExecute = true }
            : new ProcessStartInfo("xdg-open", "\"" + address.AbsoluteUri + "\"") { UseShellExecute = false };
        try
        {
            using Process? started = Process.Start(start);
            return started is not null || start.UseShellExecute;
        }
        catch (Win32Exception)
        {
            return false;
        }
    }
}
