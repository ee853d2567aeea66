using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Caltania.Diagnostics;
using Caltania.Foundation;

namespace Caltania.Security;

/// <summary>
/// A small secret — the last-run license token — protected with DPAPI bound to
/// the current user and stored in the given folder.
///
/// The file is a four-byte marker, a 32-byte random salt and the DPAPI blob; the
/// salt followed by the product entropy is the DPAPI entropy. DPAPI protects
/// against other accounts, not against this one — code already running as the
/// user can open the file too.
///
/// A file without the marker is from the older format, protected with the
/// product entropy alone; it is read once and re-sealed in the current format.
/// </summary>
public sealed class SecretStore
{
    private readonly string _folder;
    private readonly string _entropy;
    private readonly Log _securityLog;
    private const string FileName = "key.bin";

    public SecretStore(string folder, string productEntropy, Log securityLog)
    {
        _folder = folder;
        _entropy = productEntropy;
        _securityLog = securityLog;
    }

    // Marker at the start of every current-format file; a file that does not
    // carry it is legacy data.
    private static readonly byte[] _magic = Encoding.ASCII.GetBytes("AGK2");
    private const int _saltLength = 32;

    private string Path_ => System.IO.Path.Combine(_folder, FileName);

    public Result<bool> Save(string secret)
    {
        try
        {
            byte[] salt = new byte[_saltLength];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(salt);

            // A fresh salt on every save means the same secret never produces the same blob twice.
            byte[] protectedBytes = ProtectedData.Protect(Encoding.UTF8.GetBytes(secret), Entropy(salt), DataProtectionScope.CurrentUser);
            // Layout: marker (4) | salt (32) | DPAPI blob (the rest). Load reads it back with the
            // same offsets.
            byte[] blob = new byte[_magic.Length + _saltLength + protectedBytes.Length];
            Buffer.BlockCopy(_magic, 0, blob, 0, _magic.Length);
            Buffer.BlockCopy(salt, 0, blob, _magic.Length, _saltLength);
            Buffer.BlockCopy(protectedBytes, 0, blob, _magic.Length + _saltLength, protectedBytes.Length);

            // This creates the folder on first save. It does nothing if the folder already exists.
            Directory.CreateDirectory(_folder);
            File.WriteAllBytes(Path_, blob);
            return Result.Ok(true);
        }
        catch (CryptographicException)
        {
            _securityLog.Warn(SecurityEvents.SecretProtectFailed, SecurityMessages.SecretProtectFailed);
            return Result.Fail<bool>(SecurityMessages.SecretSaveFailed);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            return Result.Fail<bool>(SecurityMessages.SecretSaveFailed, ex.GetType().Name);
        }
    }

    // null when nothing is stored (first run) or it cannot be read — either way the
    // caller has no token to send.
    public string? Load()
    {
        byte[] blob;
        try
        {
            if (!File.Exists(Path_))
                return null;
            blob = File.ReadAllBytes(Path_);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            return null;
        }

        if (HasMagic(blob))
        {
            var salt = new byte[_saltLength];
            // A marked file shorter than 36 bytes gets an empty blob here rather than a negative
            // length. Unprotect then logs it and returns null.
            var protectedBytes = new byte[Math.Max(0, blob.Length - _magic.Length - _saltLength)];
            if (protectedBytes.Length > 0)
            {
                Buffer.BlockCopy(blob, _magic.Length, salt, 0, _saltLength);
                Buffer.BlockCopy(blob, _magic.Length + _saltLength, protectedBytes, 0, protectedBytes.Length);
            }
            return Unprotect(protectedBytes, Entropy(salt));
        }

        // Pre-magic file: the old binding, with the product entropy alone.
        string? legacy = Unprotect(blob, Encoding.UTF8.GetBytes(_entropy));
        // The legacy token is returned even when re-sealing fails. The old file then stays and is
        // migrated again on the next load.
        if (legacy != null && Save(legacy).IsSuccess) // best effort: re-sealed, or left in the old format
            _securityLog.Info(SecurityEvents.SecretMigrated, SecurityMessages.SecretMigrated);
        return legacy;
    }

    public void Erase()
    {
        try
        {
            if (File.Exists(Path_))
                File.Delete(Path_);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            // Nothing useful to do: a file this software cannot delete is not an
            // error to hand back to the caller.
        }
    }

    // Every failure is the same null: the caller treats it as "no token".
    private string? Unprotect(byte[] protectedBytes, byte[] entropy)
    {
        try
        {
            // An empty blob never reaches DPAPI and ends in the same warning and null as a failed
            // unprotect.
            if (protectedBytes.Length > 0)
                return Encoding.UTF8.GetString(ProtectedData.Unprotect(protectedBytes, entropy, DataProtectionScope.CurrentUser));
        }
        catch (CryptographicException)
        {
            // Different entropy, different user, or garbage — no outcome differs.
        }
        _securityLog.Warn(SecurityEvents.SecretUnprotectFailed, SecurityMessages.SecretUnprotectFailed);
        return null;
    }

    private byte[] Entropy(byte[] salt)
    {
        return salt.Concat(Encoding.UTF8.GetBytes(_entropy)).ToArray();
    }

    private static bool HasMagic(byte[] blob)
    {
        // A file shorter than the marker, or one that does not start with it, is treated as
        // legacy.
        return blob.Length >= _magic.Length && blob.Take(_magic.Length).SequenceEqual(_magic);
    }
}
