/*
 * Hands out one random 32-byte key per model id, kept only in a concurrent in-memory map, so the
 * keys are lost when the process ends.
 */
using System;
using System.Collections.Concurrent;
using System.Security.Cryptography;

namespace Caltania.Bim.Privacy;

/// <summary>モデルごとの指紋鍵をメモリ上だけで保持する（初回要求時に乱数で生成）。</summary>
public sealed class MemoryFingerprintKeys : IFingerprintKeys
{
	public const int KeySize = 32;

	private readonly ConcurrentDictionary<string, byte[]> keys = new(StringComparer.Ordinal);

	/// <summary>
	/// A null id maps to the same key as the empty string.
	/// </summary>
	public byte[] KeyFor(string modelId) => keys.GetOrAdd(modelId ?? string.Empty, _ => NewKey());

	public static byte[] NewKey()
	{
		var key = new byte[KeySize];
		using var random = RandomNumberGenerator.Create();
		random.GetBytes(key);
		return key;
	}
}
