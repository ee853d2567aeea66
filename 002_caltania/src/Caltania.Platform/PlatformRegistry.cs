using System.Reflection;

namespace Caltania.Platform;

/// <summary>
/// The platforms a build knows. An assembly names the one it is built for in its
/// <c>[AssemblyMetadata("CaltaniaPlatform", id)]</c> attribute.
/// </summary>
public sealed class PlatformRegistry
{
    internal const string MetadataKey = "CaltaniaPlatform";

    private readonly IReadOnlyList<PlatformProfile> platforms;

    public PlatformRegistry(IReadOnlyList<PlatformProfile> platforms) => this.platforms = platforms;

    /// <summary>The platform <paramref name="assembly"/> is built for; throws when it names none that is known.</summary>
    public PlatformProfile ForAssembly(Assembly assembly)
    {
        var id = assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
            .FirstOrDefault(attribute => attribute.Key == MetadataKey)?.Value;
        return platforms.FirstOrDefault(platform => platform.Id.Value == id)
            ?? throw new KeyNotFoundException("No platform for assembly " + assembly.GetName().Name + ": " + id);
    }
}
