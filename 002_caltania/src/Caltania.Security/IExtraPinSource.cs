using System.Collections.Generic;

namespace Caltania.Security;

/// <summary>Pins that are added to the compiled-in set, never taken from it.</summary>
public interface IExtraPinSource
{
    IReadOnlyList<SpkiPin> Read();
}
