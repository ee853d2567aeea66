/*
 * Key provider that returns no key for any request, so opening an encrypted pack fails.
 */
namespace Caltania.Rules.Engine.Packs;

public sealed class NoPackKeys : IPackKeyProvider
{
    public static readonly NoPackKeys Instance = new();
    public byte[]? GetPackKey(PackKeyRequest request) => null;
}
