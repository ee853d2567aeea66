/*
 * Holds the immutable outcome of a model read for IDS checks. A success carries the view, timing,
 * change flag and optional provenance and name. A failure carries only an error code. The private
 * constructor leaves the two factories as the only way to create one.
 */
using Caltania.Bim.Ids.V1;
using Caltania.Bim.Ids.Cad;

namespace Caltania.Bim.Host.Ids
{
    public sealed class IdsModelRead
    {
        private IdsModelRead(ModelView? view, string? errorCode, bool modelChanged, long durationMs, CadProvenance? provenance = null, string? modelName = null)
        { ModelName = modelName; Provenance = provenance; View = view; ErrorCode = errorCode; ModelChanged = modelChanged; DurationMs = durationMs; }

        public ModelView? View { get; }
        public string? ErrorCode { get; }
        public bool ModelChanged { get; }
        public long DurationMs { get; }
        public CadProvenance? Provenance { get; }
        public string? ModelName { get; }

        public static IdsModelRead Read(ModelView view, bool modelChanged, long durationMs, CadProvenance? provenance = null, string? modelName = null) =>
            new(view, null, modelChanged, durationMs, provenance, modelName);
        /// <summary>
        /// A failure has a null view, ModelChanged false and zero duration.
        /// </summary>
        public static IdsModelRead Failed(string code) => new(null, code, false, 0);
    }
}
