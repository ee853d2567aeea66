using System;
using System.Collections.Generic;

namespace Caltania.Bim.Presentation.Ids
{
    /// <summary>
    /// How the TEP fill pass resolved: a written file, an error code, or cancelled.
    /// </summary>
    public sealed class TepFillOutcome
    {
        private readonly string path;
        private readonly string errorCode;
        private readonly int filled;
        private readonly int kept;
        private readonly int skipped;
        private readonly IReadOnlyList<string> notWritten;
        private TepFillOutcome(string path, string errorCode, int filled, int kept, int skipped, IReadOnlyList<string> notWritten)
        {
            this.path = path;
            this.errorCode = errorCode;
            this.filled = filled;
            this.kept = kept;
            this.skipped = skipped;
            this.notWritten = notWritten;
        }
        /// <summary>
        /// Path the file was written to, null for a cancel or an error.
        /// </summary>
        public string Path
        {
            get { return this.path; }
        }
        /// <summary>
        /// User friendly error code when the write failed, null otherwise.
        /// </summary>
        public string ErrorCode
        {
            get { return this.errorCode; }
        }
        /// <summary>
        /// True when the pass was cancelled: nothing written and no error.
        /// </summary>
        public bool Cancelled
        {
            // There is no separate flag; cancel is inferred. Saved with a null path, or Failed
            // with a null code, would therefore read as cancelled.
            get { return Path == null && ErrorCode == null; }
        }
        public int Filled
        {
            get { return this.filled; }
        }
        public int Kept
        {
            get { return this.kept; }
        }
        public int Skipped
        {
            get { return this.skipped; }
        }
        /// <summary>
        /// Entries the pass could not write. Empty for error and cancel.
        /// </summary>
        public IReadOnlyList<string> NotWritten
        {
            get { return notWritten; }
        }
        /// <summary>
        /// All counts are zero and NotWritten is empty, matching Failed. Only Saved can carry
        /// non-zero counts.
        /// </summary>
        public static TepFillOutcome Cancel()
        {
            return new TepFillOutcome(null, null, 0, 0, 0, Array.Empty<string>());
        }
        public static TepFillOutcome Failed(string code)
        {
            return new TepFillOutcome(null, code, 0, 0, 0, Array.Empty<string>());
        }
        /// <summary>
        /// Path must be non-null or Cancelled becomes true. The counts and notWritten are stored
        /// unchecked and uncopied.
        /// </summary>
        public static TepFillOutcome Saved(string path, int filled, int kept, int skipped, IReadOnlyList<string> notWritten)
        {
            return new TepFillOutcome(path, null, filled, kept, skipped, notWritten);
        }
    }
}
