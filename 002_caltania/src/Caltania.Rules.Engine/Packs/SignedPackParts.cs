/*
 * The four byte-and-key parts of a pack envelope, as passed to RulePackGate.Open.
 */
namespace Caltania.Rules.Engine.Packs;

public sealed class SignedPackParts
{
    public string KeyId { get; set; } = "";
    public byte[] Header { get; set; } = [];
    public byte[] Signature { get; set; } = [];
    public byte[] Payload { get; set; } = [];
}
