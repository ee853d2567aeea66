/*
 * Builds the set of trusted rule-pack public keys, indexed by key id, from a JSON list embedded in
 * the assembly that is read once, on first use. Keys picks entries by their use field, their
 * development status and an optional brand, and in development mode it also adds a fixed built-in
 * key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Caltania.Rules.Engine.Py;
using Caltania.Rules.Engine.Py;
using Resources;
namespace Caltania.Bim.Host.Norms;
public static class PackTrust
{
    public const string DevelopmentKeyId = "rfc8032-test-1";
    private const string DevelopmentPublicKeyHex = "d75a980182b10ab7d54bfed3c964073a0ee172f3daa62325af021a68f707511a";
    public const string KeysResource = "pack-keys/rule-pack-keys.json";
    private static readonly Lazy<IReadOnlyList<TrustedKey>> ListedKeys = new(static () => Read(typeof(PackTrust).Assembly.GetManifestResourceStream(KeysResource)));
    /// <summary>
    /// An id matching any of the three prefixes counts as a development key and is never accepted
    /// as an ordinary rule-pack key.
    /// </summary>
    public static bool IsDevelopmentKey(string keyId) => keyId.StartsWith("dev-", StringComparison.Ordinal)
        || keyId.StartsWith(DevelopmentKeyId, StringComparison.Ordinal)
        || keyId.StartsWith("caltania-registry-", StringComparison.Ordinal);
    public static IReadOnlyList<TrustedKey> Listed => ListedKeys.Value;
    public static IReadOnlyList<TrustedKey> Read(Stream? stream)
    {
        if (stream is null) return Array.Empty<TrustedKey>();
        using (stream)
        {
            var bytes = new byte[stream.Length];
            // Keeps reading until the buffer, sized to the stream's full length, is filled, since
            // one Read call may return fewer bytes.
            for (var read = 0; read < bytes.Length; read += stream.Read(bytes, read, bytes.Length - read)) { }
            var Entries = new List<TrustedKey>();
            foreach (var PyValue in PyJson.Parse(bytes).AsDict[StringTable.ka()].AsList)
            {
                var entry = PyValue.AsDict;
                // A missing brands field gives an empty list, which matches only when Keys is
                // called without a brand.
                var Brands = entry.TryGet("brands", out var brands)
                    ? brands.AsList.Select(static PyValue => PyValue.AsStr).ToList()
                    : new List<string>();
                Entries.Add(new(entry["key_id"].AsStr, entry["public_key"].AsStr, entry["use"].AsStr, Brands));
            }

            return Entries;
        }
    }
    public static IReadOnlyDictionary<string, byte[]> Keys(bool development, string? brand = null) =>
        Keys(development, brand, Listed);
    public static IReadOnlyDictionary<string, byte[]> Keys(bool development, string? brand, IReadOnlyList<TrustedKey> listed)
    {
        var Keys = new Dictionary<string, byte[]>(StringComparer.Ordinal);
        foreach (var key in listed)
        {
            // For example, an entry with use "rule-pack" and id "dev-a" is skipped in both modes,
            // while one with use "rule-pack-development" is taken only when development is true.
            var OfThis = key.Use == "rule-pack" && !IsDevelopmentKey(key.KeyId)
                         && (brand is null || key.Brands.Contains(brand));
            var DevelopmentOnly = development && key.Use == "rule-pack-development";
            // Only 64-character hex keys, that is 32 bytes, are kept, and a later entry with the
            // same id replaces an earlier one.
            if ((OfThis || DevelopmentOnly) && key.PublicKey.Length == 64)
                Keys[key.KeyId] = HexToBytes(key.PublicKey);
        }

        // Added last, so the built-in development key replaces any listed entry that shares its
        // id.
        if (development) Keys[DevelopmentKeyId] = HexToBytes(DevelopmentPublicKeyHex);

        return Keys;
    }
    public static bool IsDevelopmentBuild => false;
    private static byte[] HexToBytes(string hex)
    {
        return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(2 * i, 2), 16)).ToArray();
    }
    public record TrustedKey(string KeyId, string PublicKey, string Use, IReadOnlyList<string> Brands);
}
