using Caltania.Rules.Engine.Inventory;
using Caltania.Rules.Engine.Market;

namespace Caltania.Rules.Engine.Packs;

/// <summary>The files, vocabulary digests and optional third-party schema carried inside the
/// pack body. When <see cref="Schema"/> is absent the gate falls back to the caller's schema.</summary>
public sealed class DecodedPayload
{
    public DecodedPayload(
        IReadOnlyDictionary<string, byte[]> files,
        IReadOnlyDictionary<string, string>? vocabularyDigests = null,
        InventorySchema? schema = null)
    {
        Files = files ?? throw new ArgumentNullException(nameof(files));
        VocabularyDigests = vocabularyDigests ?? new Dictionary<string, string>();
        Schema = schema;
    }

    public IReadOnlyDictionary<string, byte[]> Files { get; }
    public IReadOnlyDictionary<string, string> VocabularyDigests { get; }
    public InventorySchema? Schema { get; }
}

/// <summary>A market whose signature verified, whose buyer identity matched, and whose body
/// decrypted and decoded: the only thing the gate ever returns on success.</summary>
public sealed class OpenedRulePack
{
    internal OpenedRulePack(PackHeader header, MarketPack market)
    {
        Header = header;
        Market = market;
    }

    public PackHeader Header { get; }
    public MarketPack Market { get; }
}
