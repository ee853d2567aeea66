using Caltania.Bim.Markets;

namespace Caltania.Bim.Host.Identity
{
    /// <summary>The market the Moscow TEP belongs to: filling it is offered only in this market's build.</summary>
    public static class Market
    {
        public static string Country => BimMarkets.Russia.Platform.Country;
    }
}
