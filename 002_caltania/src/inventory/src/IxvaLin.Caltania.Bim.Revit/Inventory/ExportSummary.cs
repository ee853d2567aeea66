/*
 * Immutable record of an export run's outcome, with a factory for the failed case.
 */
using System;
using System.Collections.Generic;

namespace Caltania.Bim.Inventory
{
    public sealed record ExportSummary(
        string? ErrorCode,
        IReadOnlyList<SectionSummary> Sections,
        long DurationMs,
        bool ModelChanged,
        string? RunId,
        IReadOnlyDictionary<string, string>? Names = null,
        bool ProjectCodeWithheld = false,
        string? ModelName = null)
    {
        /// <summary>
        /// The failed shape has no sections, zero duration, an unchanged model and no run id.
        /// </summary>
        public static ExportSummary Failed(string errorCode) =>
            new(errorCode, Array.Empty<SectionSummary>(), 0, false, null);
    }
}
