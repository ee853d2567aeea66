/*
 * Checks a set of pack files against their manifest and wraps them in a PiiPack only if every
 * check passes. Load reads the manifest through a provisional PiiPack that holds just the manifest
 * bytes. It then validates schema, kind, version and the file list, and recomputes the digest with
 * ComputeDigest to compare it with the stored digest and an optional pinned one. Finally it hashes
 * each supplied file with Sha256Hex and compares the result with the listed hash. The first
 * failure ends the load as a Result failure that carries a message and usually the offending path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Caltania.Foundation;
using Caltania.Privacy.Rules;
using Resources;

namespace Caltania.Privacy.Packs;

/// <summary>
/// Assembles a <see cref="PiiPack"/> from raw file bytes — pure: the caller supplies
/// the bytes, and this validates:
/// the manifest schema/version, the digest over the <i>listed</i> file hashes (covering
/// the content without listing the manifest inside it), and every listed file's hash.
/// Nothing of the pack is trusted before it passes.
/// </summary>
public static class PackLoader
{
    public const string Schema = "caltania-depersonalization/1";
    public const string Manifest = "pack.json";

    /// <summary>Files that are not listed in the manifest and are not taken into the pack.</summary>
    private static readonly HashSet<string> IntegrityFiles = new(StringComparer.Ordinal)
    {
        StringTable.IntegrityIndexPath(), StringTable.IntegrityListPath()
    };

    /// <summary>
    /// Checks run in a fixed order and the first failure is returned. When expectedDigest is given,
    /// it pins the pack to a known digest on top of the pack's own consistency check.
    /// </summary>
    public static Result<PiiPack> Load(IReadOnlyDictionary<string, byte[]> files,
        string? expectedDigest = null)
    {
        if (files is null)
        {
            return Result.Fail<PiiPack>(StringTable.ManifestMissingMessage(), null);
        }

        if (!files.TryGetValue(StringTable.ManifestPath(), out var manifestBytes))
        {
            return Result.Fail<PiiPack>(StringTable.ManifestMissingMessage(), null);
        }

        // read the manifest alone, before the digest check
        var provisional = new PiiPack(StringTable.EmptyText(), StringTable.EmptyText(), new Dictionary<string, string>(),
            new Dictionary<string, byte[]> { [StringTable.ManifestPath()] = manifestBytes });

        // ReadJson supplies strict UTF-8 decoding and JSON parsing, and it fails early if a schema
        // value is present but wrong.
        var parsed = provisional.ReadJson(StringTable.ManifestPath());
        if (!parsed.TryGetValue(out var manifest, out var failure))
        {
            return failure!;
        }

        // ReadJson skips its schema check when the key is absent, but here the value is compared
        // regardless, so the manifest itself must carry the expected schema.
        if (manifest[StringTable.SchemaKey()].AsString() != StringTable.PackSchema())
        {
            return Result.Fail<PiiPack>(StringTable.SchemaMismatchMessage(), StringTable.ManifestPath());
        }

        if (manifest[StringTable.KindKey()].AsString() != StringTable.PackKind())
        {
            return Result.Fail<PiiPack>(StringTable.KindMismatchMessage(), StringTable.ManifestPath());
        }

        // The version must be four dot-separated groups of digits with lengths 4, 2, 2 and at
        // least 1, so 1234.56.78.9 passes and 1234.5.78.9 fails.
        var version = manifest[StringTable.VersionKey()].AsString() ?? StringTable.EmptyText();
        if (!IsDottedVersion(version))
        {
            return Result.Fail<PiiPack>(StringTable.VersionInvalidMessage(), StringTable.ManifestPath());
        }

        var listed = new Dictionary<string, string>(StringComparer.Ordinal);
        // Each entry maps a relative path to its hash. An entry fails the load, named by its path,
        // if its value is not 64 lowercase hex characters or its path fails IsSafeRelativePath.
        foreach (var entry in manifest[StringTable.FilesKey()].Properties)
        {
            var value = entry.Value.AsString();
            if (value == null || !IsSha256Hex(value) || !IsSafeRelativePath(entry.Key))
            {
                return Result.Fail<PiiPack>(StringTable.FileEntryInvalidMessage(), entry.Key);
            }
            listed[entry.Key] = value;
        }

        // An empty list is refused, since a digest over no entries would cover no content at all.
        if (listed.Count == 0)
        {
            return Result.Fail<PiiPack>(StringTable.FileEntryInvalidMessage(), StringTable.FilesLabel());
        }

        var digest = manifest[StringTable.DigestKey()].AsString() ?? StringTable.EmptyText();
        // The digest is recomputed from the listed hashes alone, so a manifest that changes any
        // path or hash without updating its digest field is caught here.
        var computed = ComputeDigest(listed);
        if (!string.Equals(computed, digest, StringComparison.Ordinal))
        {
            return Result.Fail<PiiPack>(StringTable.DigestMismatchMessage(), StringTable.ManifestPath());
        }

        if (expectedDigest != null && !string.Equals(expectedDigest, digest, StringComparison.Ordinal))
        {
            return Result.Fail<PiiPack>(StringTable.ExpectedDigestMismatchMessage(), StringTable.ManifestPath());
        }

        // Every supplied file other than the manifest and the integrity files must be listed and
        // must match its hash. A null byte array counts as a hash mismatch.
        var contents = new Dictionary<string, byte[]>(StringComparer.Ordinal);
        foreach (var file in files)
        {
            if (file.Key == StringTable.ManifestPath() || IntegrityFiles.Contains(file.Key))
            {
                continue;
            }
            if (!listed.TryGetValue(file.Key, out var expectedHash))
            {
                return Result.Fail<PiiPack>(StringTable.UnlistedFileMessage(), file.Key);
            }
            if (file.Value is null
                || !string.Equals(Sha256Hex(file.Value), expectedHash, StringComparison.Ordinal))
            {
                return Result.Fail<PiiPack>(StringTable.FileHashMismatchMessage(), file.Key);
            }
            contents[file.Key] = file.Value;
        }

        // This second pass catches listed paths that were never supplied. Because the manifest and
        // integrity files are skipped above, listing any of them also fails here as missing.
        foreach (var path in listed.Keys)
        {
            if (!contents.ContainsKey(path))
            {
                return Result.Fail<PiiPack>(StringTable.MissingFileMessage(), path);
            }
        }

        // The manifest is added only after the checks so the pack can read it. Its own bytes are
        // not hashed; only its digest field ties it to the content.
        contents[StringTable.ManifestPath()] = manifestBytes;
        return Result.Ok(new PiiPack(version, digest, listed, contents));
    }

    /// <summary>The digest covers the listed file hashes, not the manifest — entries
    /// sorted by path with a tab separator, one per line.</summary>
    public static string ComputeDigest(IReadOnlyDictionary<string, string> listed)
    {
        // For example, entries b→h2 and a→h1 give the text "a\th1\nb\th2\n", and its UTF-8 bytes
        // are hashed. The ordinal sort makes the result independent of dictionary order.
        var builder = new StringBuilder();
        foreach (var path in listed.Keys.OrderBy(p => p, StringComparer.Ordinal))
        {
            builder.Append(path).Append('\t').Append(listed[path]).Append('\n');
        }
        return Sha256Hex(Encoding.UTF8.GetBytes(builder.ToString()));
    }

    public static string Sha256Hex(byte[] bytes)
    {
        // The hash object is disposed after its single ComputeHash call, and HexEncoder turns the
        // 32-byte result into text.
        using var sha = SHA256.Create();
        return HexEncoder.ToHex(sha.ComputeHash(bytes));
    }

    private static bool IsDottedVersion(string value)
    {
        var parts = value.Split('.');
        if (parts.Length != 4 || parts[0].Length != 4 || parts[1].Length != 2
            || parts[2].Length != 2 || parts[3].Length == 0)
        {
            return false;
        }
        return parts.All(p => p.All(c => c is >= '0' and <= '9'));
    }

    private static bool IsSha256Hex(string value)
    {
        // Only lowercase hex digits are accepted, so an uppercase hash in the manifest fails this
        // check.
        return value.Length == 64 && value.All(c => c is >= '0' and <= '9' or >= 'a' and <= 'f');
    }

    private static bool IsSafeRelativePath(string path)
    {
        // Rejects an empty path, any backslash or leading slash, and any empty segment, as in a//b
        // or a trailing slash. A segment equal to either of the two reserved values is also
        // rejected.
        return path.Length > 0
            && path.IndexOf('\\') < 0
            && path[0] != '/'
            && path.Split('/').All(segment => segment.Length > 0 && segment != StringTable.ReservedSegment() && segment != StringTable.ResourceString1());
    }
}
