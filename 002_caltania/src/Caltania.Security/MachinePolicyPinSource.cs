using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using Caltania.Diagnostics;
using Microsoft.Win32;

namespace Caltania.Security;

/// <summary>
/// Reads extra SPKI pins from a machine-wide (HKLM) policy value — the only place
/// those pins may come from. HKCU is excluded on purpose: it is the same profile
/// that holds the license, so a pin planted there would let that profile bless
/// its own forged key. Pins are additive and can never remove the compiled-in set.
/// </summary>
public sealed class MachinePolicyPinSource : IExtraPinSource
{
    public const string ValueName = "ExtraPins";
    private readonly string _policyKeyPath;
    private readonly Log _securityLog;
    private readonly Func<string, object?> _readMachineValue;

    public MachinePolicyPinSource(string policyKeyPath, Log securityLog)
        : this(policyKeyPath, securityLog, ReadMachineValue)
    { }

    // Seam for tests: the reader is swappable without touching the registry path itself.
    internal MachinePolicyPinSource(string policyKeyPath, Log securityLog, Func<string, object?> readMachineValue)
    {
        if (string.IsNullOrEmpty(policyKeyPath))
            throw new ArgumentException(SecurityMessages.PolicyKeyPathEmpty, nameof(policyKeyPath));
        _policyKeyPath = policyKeyPath;
        _securityLog = securityLog;
        _readMachineValue = readMachineValue;
    }

    public IReadOnlyList<SpkiPin> Read()
    {
        object? raw;
        // An unreadable key yields no extra pins rather than an error, leaving the caller with
        // whatever other pins it has.
        try { raw = _readMachineValue(_policyKeyPath); }
        catch (Exception ex) when (ex is SecurityException or UnauthorizedAccessException or IOException)
        {
            return Array.Empty<SpkiPin>();
        }

        // REG_MULTI_SZ → string[]; a lone REG_SZ is split the same way so an
        // admin can use either shape. Anything else is ignored wholesale.
        var candidates = raw switch
        {
            string[] multi => multi,
            string single => single.Split(_sd, StringSplitOptions.RemoveEmptyEntries),
            _ => Array.Empty<string>(),
        };

        var pins = new List<SpkiPin>();
        for (int index = 0; index < candidates.Length; index++)
        {
            // Entries from either value shape may carry surrounding whitespace. After trimming, a
            // blank entry is skipped without a warning.
            string text = candidates[index].Trim();
            if (text.Length == 0) continue;
            try { pins.Add(SpkiPin.Parse(text)); }
            catch (FormatException)
            {
                // Only the position is logged, not the text. One bad entry is skipped and the
                // remaining ones still load.
                _securityLog.Warn(SecurityEvents.PolicyPinInvalid, SecurityMessages.PolicyPinInvalid, ("Index", index));
            }
        }

        // Nothing is logged when no pins load, whether the value is absent or every entry was
        // invalid.
        if (pins.Count > 0)
            _securityLog.Info(SecurityEvents.PolicyPinsLoaded, SecurityMessages.PolicyPinsLoaded, ("Count", pins.Count));

        return pins;
    }

    // The production value source: the 64-bit HKLM view, opened read-only.
    private static object? ReadMachineValue(string policyKeyPath)
    {
        // The 64-bit view is fixed, so a 32-bit process reads the same key as a 64-bit one instead
        // of the redirected node.
        using var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
        using RegistryKey? policyKey = hklm.OpenSubKey(policyKeyPath, writable: false);
        return policyKey?.GetValue(ValueName);
    }

    /// <summary>
    /// For example, "a;b, c" splits into three entries. RemoveEmptyEntries drops the gap left by ",
    /// ".
    /// </summary>
    private static readonly char[] _sd = new[] { ';', ',', ' ', '\t', '\r', '\n' };
}
