/*
 * Persists the per-machine licence private key as 64 lowercase hex characters in a
 * platform-specific secret store under the settings folder, and keeps a separate plain-text file
 * holding the last grant time in Unix seconds. Create draws 32 random bytes and saves them before
 * returning keys, while Forget removes both the secret and the grant file. File errors are logged
 * or turned into null rather than thrown.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Caltania.Diagnostics;
using Caltania.Bim.Rules;
using Caltania.Security;
using Resources;
namespace Caltania.Bim.Host.Norms;
public static class LicenceKeyStore
{
    public const string DevVariable = "CALTANIA_DEV_LICENSE_KEY";
    private static SecretStore OpenStore(string settingsFolder, string platform, Log log) =>
        new(Path.Combine(settingsFolder, StringTable.kc()), StringTable.kD() + platform, log);
    public static LicenceKeys? Load(string settingsFolder, string platform, Log log,
        Func<string, string?>? read = null)
    {
        var hex = OpenStore(settingsFolder, platform, log).Load();
        // Anything other than exactly 64 characters, or any non-hex pair, yields null, so a
        // damaged store behaves like no key at all.
        if (hex is not { Length: 64 } || ParseHex(hex) is not { } privateKey) return null;
        return new LicenceKeys(privateKey);
    }
    public static bool Save(string settingsFolder, string platform, byte[] privateKey, Log log)
    {
        if (privateKey is not { Length: 32 }) throw new ArgumentException("A licence key is 32 bytes.", nameof(privateKey));
        // Each byte becomes two lowercase digits, so 32 bytes give the 64 characters Load expects;
        // for example 0x0A becomes "0a".
        var hex = string.Concat(Array.ConvertAll(privateKey, static b => b.ToString("x2", CultureInfo.InvariantCulture)));
        return OpenStore(settingsFolder, platform, log).Save(hex).TryGetValue(out _, out _);
    }
    public static LicenceKeys? Create(string settingsFolder, string platform, Log log)
    {
        var raw = PackCrypto.Random(32);
        try
        {
            if (!Save(settingsFolder, platform, raw, log))
            {
                log.Warn(LicenceKey, "No licence key: the accessor could not be written", []);
                return null;
            }

            log.Info(LicenceKey, "Created a new licence key for this machine", []);
            return new LicenceKeys(raw);
        }
        finally { System.Array.Clear(raw, 0, raw.Length); }
    }
    public static void Forget(string settingsFolder, string platform, Log log)
    {
        OpenStore(settingsFolder, platform, log).Erase();
        // File.Delete does not throw when the file is missing, so only I/O or permission failures
        // reach the warning.
        try { File.Delete(GrantPath(settingsFolder)); }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
        { log.Warn(LicenceKey, "The licence grant clock could not be removed", [("error", exception.GetType().Name)]); }
    }
    public static DateTimeOffset? LastGrant(string settingsFolder)
    {
        try
        {
            var path = GrantPath(settingsFolder);
            if (!File.Exists(path)) return null;
            return long.TryParse(File.ReadAllText(path).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var seconds)
                ? DateTimeOffset.FromUnixTimeSeconds(seconds)
                : null;
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException or ArgumentOutOfRangeException) { return null; }
    }
    public static void MarkGrant(string settingsFolder, DateTimeOffset at, Log log)
    {
        try
        {
            // WriteAllText does not create folders, so the store's subfolder is made first; a
            // grant 90 seconds past the Unix epoch is written as "90".
            Directory.CreateDirectory(Path.Combine(settingsFolder, StringTable.kc()));
            File.WriteAllText(GrantPath(settingsFolder), at.ToUnixTimeSeconds().ToString(CultureInfo.InvariantCulture));
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
        { log.Warn(LicenceKey, "A licence grant could not be recorded", [("error", exception.GetType().Name)]); }
    }
    private static string GrantPath(string settingsFolder) => Path.Combine(settingsFolder, StringTable.kc(), StringTable.kg());
    private static byte[]? ParseHex(string hex)
    {
        try
        {
            var bytes = new byte[hex.Length / 2];
            for (var i = 0; i < bytes.Length; i++) bytes[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
            return bytes;
        }
        catch (FormatException) { return null; }
    }
    public static readonly LogEvent LicenceKey = new(1015, StringTable.kH());
}
