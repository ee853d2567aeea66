using Caltania.Bim.Inventory.V2;

namespace Caltania.Bim.Host.Inventory {
    /// <summary>
    /// Collected items plus why none came back.
    /// </summary>
    public sealed record Collected<TSection>(TSection Section, int Count, string NotCollectedReason = null)
        where TSection : IInventorySection;
}
