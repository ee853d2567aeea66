namespace Caltania.Bim.Account;

using Foundation;

using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

using Resources;

/// <summary>
/// Tells this device's report apart from everyone else's.
/// </summary>
public static class DeviceLabel
{
    /// <summary>The shape a host must have.</summary>
    static readonly Regex form=new(
        StringTable.HostPattern(),RegexOptions.CultureInvariant);

    /// <summary>Gets or creates the label operation.</summary>
    /// <param name="store">Persistent host settings store.</param>
    /// <param name="host">Host.</param>
    /// <returns>A string representation.</returns>
    public static String For(SettingsStore store,String host)
    {
        // A host that fails the pattern is refused before it can become part of a storage key or a
        // label prefix.
        if(!form.IsMatch(host))
        {
            throw new ArgumentException(StringTable.InvalidHostMessage(),
                StringTable.HostParameterName());
        }

        // One per host, not one per user: the same user on two machines is two
        // devices, which is exactly the distinction being reported.
        String key=StorageKey(host);

        String? existing=store.Read(key);

        // A stored value is reused only while it still parses as a label for this host. The prefix
        // check ignores case, matching the lower-cased key. A missing value or one left for
        // another host is replaced by a new one.
        if(IsLabelOf(existing,host))
        {
            return existing!;
        }

        String created=Create(host);
        store.Write(key,created);
        return created;
    }

    /// <summary>Generates a new value from local entropy and identity inputs.</summary>
    /// <param name="host">Host.</param>
    /// <returns>A string representation.</returns>
    public static String Create(String host)
    {
        // Only the suffix needs to be random. The host part is *defined* to be this
        // device, so randomising it would be corruption rather than entropy.
        Byte[] bytes=new Byte[2];

        using(RandomNumberGenerator random=RandomNumberGenerator.Create())
        {
            random.GetBytes(bytes);
        }

        // Sixteen bits is deliberately low - the label is for a human
        // identifying their own device, and collision-resistance here would
        // just be more characters to read out.
        UInt16 suffix=(UInt16)((bytes[0] << 8)|bytes[1]);

        // IsLabelOf accepts only host length plus five and skips exactly one character after the
        // host. So the separator and the formatted suffix must stay one and four characters, or
        // every stored label is regenerated.
        return host+StringTable.LabelSeparator()+
            suffix.ToString(StringTable.SuffixFormat(),CultureInfo.InvariantCulture);
    }

    /// <summary>Tests the condition.</summary>
    /// <param name="label">Human-readable label.</param>
    /// <param name="host">Host.</param>
    /// <returns>True when the condition holds.</returns>
    public static Boolean IsLabelOf(String? label,String host)
    {
        // The null test must come first. It short-circuits the length and substring checks, which
        // would throw on null.
        return label is not null&&
            label.Length==host.Length+5&&
            label.StartsWith(host+StringTable.LabelSeparator(),StringComparison.OrdinalIgnoreCase)&&
            Regex.IsMatch(label.Substring(host.Length+1),StringTable.SuffixPattern(),
                RegexOptions.CultureInvariant);
    }

    /// <summary>Runs the operation.</summary>
    /// <param name="host">Host.</param>
    /// <returns>A string representation.</returns>
    internal static String StorageKey(String host)
    {
        // Lower-cased so that two spellings of one host are not two settings.
        return StringTable.DeviceLabelKeyPrefix()+host.ToLowerInvariant();
    }
}
