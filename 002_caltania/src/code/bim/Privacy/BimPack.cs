/*
 * Collects the assembly's embedded resources that carry the prefix into a map from relative path
 * to bytes, reads the pack digest from assembly metadata, and passes both to PackLoader. Embedded
 * caches the result of the first load of the defining assembly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Caltania.Foundation;
using Caltania.Privacy.Packs;

namespace Caltania.Bim.Privacy;

/// <summary>アセンブリに埋め込んだ PII パックを読み込む入口。
/// 埋め込みリソースをパック内相対パスごとに集め、マニフェストの digest と合わせて PackLoader でパックを組む。</summary>
public static class BimPack
{
	/// <summary>埋め込みリソース名の接頭辞（以降がパック内相対パス）。</summary>
	public const string ResourcePrefix = "depersonalization/";

	/// <summary>パック digest を載せるアセンブリメタデータの鍵。</summary>
	public const string DigestKey = "DepersonalizationDigest";

	/// <summary>
	/// Lazy runs Load at most once, even when first reached from several threads, and keeps a
	/// failed Result as well, so a failure is never retried.
	/// </summary>
	private static readonly Lazy<Result<PiiPack>> PackResult = new(() => Load(typeof(BimPack).Assembly));

	/// <summary>アセンブリ同梱のパック——初回参照で一度だけロードし、結果（失敗を含む）を保持する。</summary>
	public static Result<PiiPack> Embedded => PackResult.Value;

	/// <summary>アセンブリ同梱の埋め込みパスを列挙する（名前順、接頭辞は落とした相対パス）。</summary>
	public static IReadOnlyList<string> EmbeddedPaths(Assembly assembly) =>
		assembly.GetManifestResourceNames()
			.Where(k => k.StartsWith(ResourcePrefix, StringComparison.Ordinal))
			.Select(k => k.Substring(ResourcePrefix.Length))
			.OrderBy(k => k, StringComparer.Ordinal)
			.ToList();

	/// <summary>指定アセンブリの同梱パックから PII パックを組む。
	/// リソースが読めない、またはマニフェストに digest が無ければ失敗を返す。</summary>
	public static Result<PiiPack> Load(Assembly assembly)
	{
		var files = new Dictionary<string, byte[]>(StringComparer.Ordinal);
		foreach (var path in EmbeddedPaths(assembly))
		{
			using var stream = assembly.GetManifestResourceStream(ResourcePrefix + path);
			// A null stream ends the whole load with that relative path as the argument, and no
			// partial pack is built.
			if (stream == null) return Result.Fail<PiiPack>(BimErrors.ModelContentRejected, path);
			using var buffer = new MemoryStream();
			stream.CopyTo(buffer);
			files[path] = buffer.ToArray();
		}
		var digest = assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
			.FirstOrDefault(k => k.Key == DigestKey)?.Value;
		// A missing entry and an empty value both fail here. When several metadata entries share
		// DigestKey, FirstOrDefault keeps only the first one.
		if (string.IsNullOrEmpty(digest)) return Result.Fail<PiiPack>(BimErrors.PackSealInvalid);
		return PackLoader.Load(files, digest);
	}
}
