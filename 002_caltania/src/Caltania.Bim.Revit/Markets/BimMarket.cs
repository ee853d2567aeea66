using Caltania.Platform;

namespace Caltania.Bim.Markets;

/// <summary>
/// A BIM market: an ordinary <see cref="Platform.PlatformProfile"/>, named
/// only so the call sites read as what they are.
/// </summary>
public sealed record BimMarket(PlatformProfile Platform);
