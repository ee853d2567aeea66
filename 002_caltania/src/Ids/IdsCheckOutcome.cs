using System.Collections.Generic;

namespace Caltania.Bim.Presentation.Ids
{
    /// <summary>
    /// The result of one check pass over a set of IDS files:
    /// the per-file results for every file checked, whether the model changed during the pass,
    /// and the model those results describe.
    /// </summary>
    public sealed class IdsCheckOutcome
    {
        private readonly string errorCode;
        private readonly IReadOnlyList<IdsFileCheck> files;
        private readonly bool modelChanged;
        private readonly string modelName;
        private IdsCheckOutcome(string errorCode, IReadOnlyList<IdsFileCheck> files, bool modelChanged, string modelName = null)
        {
            this.modelName = modelName;
            this.errorCode = errorCode;
            this.files = files;
            this.modelChanged = modelChanged;
        }
        /// <summary>
        /// Null for a pass built by Checked, so a non-null value is the only sign the pass failed.
        /// </summary>
        public string ErrorCode
        {
            get { return this.errorCode; }
        }
        public IReadOnlyList<IdsFileCheck> Files
        {
            get { return files; }
        }
        /// <summary>
        /// True when the model changed during the pass.
        /// </summary>
        public bool ModelChanged
        {
            get { return modelChanged; }
        }
        /// <summary>
        /// Display name of the model the results were computed against, or null.
        /// </summary>
        public string ModelName
        {
            get { return this.modelName; }
        }
        /// <summary>
        /// Files is stored as passed, without a copy or a null check, so callers should hand in a
        /// list they will not change afterwards.
        /// </summary>
        public static IdsCheckOutcome Checked(IReadOnlyList<IdsFileCheck> files, bool modelChanged, string modelName = null)
        {
            return new IdsCheckOutcome(null, files, modelChanged, modelName);
        }
        /// <summary>
        /// A failed pass still exposes an empty Files list rather than null, reports no model
        /// change and has a null ModelName.
        /// </summary>
        public static IdsCheckOutcome Failed(string code)
        {
            return new IdsCheckOutcome(code, System.Array.Empty<IdsFileCheck>(), false);
        }
    }
}
