/*
 * Maps the source string of value parts to the inventory package's CodeSource by ordinal
 * comparison with three table strings, and falls back to Unspecified.
 */
using Caltania.Bim.Inventory.V2;
using Caltania.Privacy.Fields;
using Resources;

namespace Caltania.Bim.Privacy;

public static class Parts
{
	/// <summary>値パーツの出どころを棚卸パッケージのコード出典に写す。</summary>
	public static CodeSource SourceOf(FieldParts parts)
	{
		var source = parts.Source;
		if (source == StringTable.ResourceString766()) return CodeSource.Bureau;
		if (source == StringTable.ResourceString767()) return CodeSource.Whole;
		if (source == StringTable.ResourceString768()) return CodeSource.Phrase;
		return CodeSource.Unspecified;
	}
}
