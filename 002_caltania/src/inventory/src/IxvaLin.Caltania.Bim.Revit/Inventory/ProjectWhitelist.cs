/*
 * Pulls a YYYY-MM month out of free-form date text. It tries exact day formats first, then a
 * month-year pattern anywhere in the text, then a year-month at the start, and the first that
 * succeeds wins.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Caltania.Bim.Inventory
{
    public static class ProjectWhitelist
    {
        private static readonly string[] SnapshotFormats =
        {
            "d-MMM-yyyy", "dd-MMM-yyyy", "d/M/yyyy", "dd/MM/yyyy", "yyyy-MM-dd",
        };

        private static readonly Regex YearMonth =
            new(@"^(?:19|20)\d{2}[-/.](?:0[1-9]|1[0-2])(?=$|[-/.])",
                RegexOptions.CultureInvariant, TimeSpan.FromSeconds(1));

        private static readonly Regex MonthYear =
            new(@"(0[1-9]|1[0-2])[-/.]((?:19|20)\d{2})(?=$|[-/.])",
                RegexOptions.CultureInvariant, TimeSpan.FromSeconds(1));

        /// <summary>
        /// The <c>YYYY-MM</c> item of a date a model carries, or <c>null</c>
        /// when there is none.
        /// </summary>
        public static string? IssueMonth(string? value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return null;

            // Trimming matters because DateTimeStyles.None rejects surrounding spaces and
            // YearMonth is anchored at the start.
            var text = value.Trim();

            // With the invariant culture, month names are English, so "5-Mar-2021" gives
            // "2021-03"; a bare "2021-03" fails here and falls through.
            if (DateTime.TryParseExact(text, SnapshotFormats,
                    CultureInfo.InvariantCulture, DateTimeStyles.None, out var parsed))
                return parsed.ToString("yyyy-MM", CultureInfo.InvariantCulture);

            // Matches anywhere, so "Issue 03/2021" gives "2021-03"; the lookahead stops a year
            // followed by more digits from matching.
            var ym = MonthYear.Match(text);
            if (ym.Success)
                return ym.Groups[2].Value + "-" +
                       int.Parse(ym.Groups[1].Value, CultureInfo.InvariantCulture)
                          .ToString("00", CultureInfo.InvariantCulture);

            var iso = YearMonth.Match(text);
            // The year sits at 0-3, a separator at 4 and the month at 5-6, so "2021.03" becomes
            // "2021-03".
            return iso.Success ? iso.Value.Substring(0, 4) + "-" + iso.Value.Substring(5, 2) : null;
        }

    }
}
