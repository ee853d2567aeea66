using System.Collections.Generic;

namespace Caltania.Bim.Privacy;

/// <summary>パッケージを走査した結果（項目と走査中の問題）。</summary>
public sealed record PackageWalk(IReadOnlyList<PackageItem> Items, IReadOnlyList<string> Problems);
