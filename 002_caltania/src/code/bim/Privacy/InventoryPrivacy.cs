/*
 * Builds a privacy context bound to one market from a PII pack. Create loads the field whitelist
 * and a parts table from the pack, checks that the market's country is listed, and builds a
 * first-line depersonalizer from any host strings. CheckPackage walks a package and checks each
 * item against the whitelist with the project-code consent, putting the item path in front of each
 * problem. Stamp writes the pack version, the digest and the per-field unknown counts into the
 * package. ForRun hands out readers for a single run that share this instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caltania.Bim.Inventory.V2;
using Caltania.Bim.Markets;
using Caltania.Foundation;
using Caltania.Privacy.Fields;
using Caltania.Privacy.Packs;
using Google.Protobuf;
using Resources;

namespace Caltania.Bim.Privacy;

/// <summary>パックの項目ホワイトリストと一行判定を市場ごとに束ね、棚卸パッケージの検査と刻印を行う。</summary>
public sealed class InventoryPrivacy
{
	public const string ProjectCodeConsent = "project_code";
	public const string FirstLineMode = "all";

	private readonly IReadOnlyDictionary<string, IReadOnlyCollection<string>> allowedParts;

	private InventoryPrivacy(FieldWhitelist whitelist, PackDepersonalizer firstLine, string market, IReadOnlyDictionary<string, IReadOnlyCollection<string>> allowedParts)
	{
		Whitelist = whitelist;
		FirstLine = firstLine;
		Market = market;
		this.allowedParts = allowedParts;
	}

	public FieldWhitelist Whitelist { get; }

	public PackDepersonalizer FirstLine { get; }

	public string Market { get; }

	public string DataVersion => Whitelist.PackVersion;

	public string DataDigest => Whitelist.PackDigest;

	public static Result<InventoryPrivacy> Create(PiiPack pack, BimMarket market, IEnumerable<string>? hostStrings = null)
	{
		if (pack == null) return Result.Fail<InventoryPrivacy>(StringTable.ResourceString760());
		var country = market.Platform.Country;
		// Either failure stops Create at once. failure is set by whichever TryGetValue failed and
		// is cast to the result type.
		if (!FieldWhitelist.Load(pack).TryGetValue(out var whitelist, out var failure)
			|| !pack.ReadJson(StringTable.ResourceString761()).TryGetValue(out var parts, out failure))
			return (Result<InventoryPrivacy>)failure;
		// The market platform's country must be one of the whitelist's markets, compared
		// ordinally; otherwise Create fails with the country as the argument.
		if (!whitelist.Markets.Contains(country, StringComparer.Ordinal))
			return Result.Fail<InventoryPrivacy>(StringTable.ResourceString762(), country);
		if (!PackDepersonalizer.Create(pack, country, FirstLineMode, new FirstLineOptions { HostStrings = (hostStrings ?? []).Select(value => new HostString(value)).ToArray() }).TryGetValue(out var guard, out failure))
			return (Result<InventoryPrivacy>)failure;
		return Result.Ok(new InventoryPrivacy(whitelist, guard, country, PackageFields.AllowedParts(parts)));
	}

	public ModelFields ForRun(byte[] modelKey, bool projectCodeAllowed) => new ModelFields(this, modelKey, projectCodeAllowed);

	public IReadOnlyList<string> CheckPackage(InventoryPackage package, bool projectCodeAllowed)
	{
		var walk = Read(package);
		var consent = new Dictionary<string, bool>(StringComparer.Ordinal) { [StringTable.ResourceString763()] = projectCodeAllowed };
		// Problems found during the walk come first, followed by the whitelist problems of each
		// item in walk order.
		var problems = new List<string>(walk.Problems);
		foreach (var item in walk.Items)
		{
			foreach (var problem in Whitelist.Check(item.Field, item.Parts, Market, consent, FirstLine.HasPersonalData))
				problems.Add(item.Path + StringTable.ResourceString20() + problem);
		}
		return problems;
	}

	public PackageWalk Read(IMessage package) => PackageFields.Read(package, Whitelist, allowedParts);

	public void Stamp(InventoryPackage package)
	{
		package.DataVersion = DataVersion;
		package.DataDigest = DataDigest;
		package.UnknownCounts.Clear();
		foreach (var count in FieldWhitelist.UnknownCounts(Read(package).Items.Select(item => new FieldItem(item.Field, item.Parts))))
			package.UnknownCounts.Add(new UnknownCount { Field = count.Key, Count = count.Value });
	}
}
