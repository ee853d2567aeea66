using Caltania.Bim.Ids.V1;

namespace Caltania.Bim.Ids
{
    /// <summary>
    /// Configurable resource limits for loading and checking IDS files.
    /// </summary>
    public sealed class IdsLimits
    {
        /// <summary>Maximum file size: 1 MiB.</summary>
        public int MaxFileBytes { get; set; } = 1_048_576;
        /// <summary>Maximum specifications per file.</summary>
        public int MaxSpecifications { get; set; } = 500;
        /// <summary>Maximum requirement facets per file.</summary>
        public int MaxRequirements { get; set; } = 2000;
        /// <summary>Maximum pattern length in a value restriction.</summary>
        public int MaxPatternLength { get; set; } = 4096;
        /// <summary>Maximum element count per specification.</summary>
        public int MaxElementsPerSpecification { get; set; } = 100_000;

        /// <summary>The default limit set.</summary>
        public static readonly IdsLimits Default = new IdsLimits();
    }
}
