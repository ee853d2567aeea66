using Caltania.Bim.Presentation;

namespace Caltania.Bim.Localization
{
    /// <summary>
    /// The keys of the norms report's texts (PDF and workbook), each one of the pane's own keys in <see cref="UiKeys"/>,
    /// so the report reads in the pane's language and words.
    /// </summary>
    public static class AuditText
    {
        public const string NormsReport = UiKeys.ReportTitle;
        public const string DateTime = UiKeys.ReportCreated;
        public const string NormsTestKey = UiKeys.NormsPackTestKey;
        public const string NormsRulesChecked = UiKeys.LocalReportRulesVerified;
        public const string Violated = UiKeys.LocalReportCountViolated;
        public const string Review = UiKeys.LocalReportCountReview;
        public const string NoData = UiKeys.LocalReportCountNoData;
        public const string Passed = UiKeys.LocalReportCountOk;
        public const string NotChecked = UiKeys.OutcomeNotChecked;
        public const string NotCheckedReason = UiKeys.FindingsNotCheckedWhy;
        public const string NormsWarning = UiKeys.LocalReportWarningShort;
        public const string NormsReqResults = UiKeys.ReportFindingsHeader;
        public const string NormsNoResults = UiKeys.AuditNothingChecked;
        public const string NormsRequirement = UiKeys.NormLabel;
        public const string NormsMeasured = UiKeys.MeasuredLabel;
        public const string NormsRequired = UiKeys.RequiredLabel;
        public const string NormsMissing = UiKeys.MissingLabel;
        public const string NormsElementsHighlighted = UiKeys.ReportElementsInAppendix;
        public const string NormsHighlightedTitle = UiKeys.ReportElementsAppendix;
        public const string NormsStoredElements = UiKeys.ElementsMore;
        public const string NormsRulesHeader = UiKeys.ReportRulesHeader;
        public const string NormsBasis = UiKeys.ReportFooter;
        public const string Rule = UiKeys.ReportRuleColumn;
        public const string Audit = UiKeys.ReportGroupColumn;
        public const string Outcome = UiKeys.IdsXlsxResult;
        public const string Checked = UiKeys.FindingsCheckedSplit;
        public const string SelfCheckUnit = UiKeys.ReportUnitColumn;
        public const string Element = UiKeys.ElementsLabel;
        public const string ElementId = UiKeys.IdsXlsxElementId;
        public const string ScTableGuid = UiKeys.IdsXlsxGlobalId;
        public const string UniqueId = UiKeys.IdsXlsxUniqueId;

        public static class Revit
        {
            public const string Message = UiKeys.ReportMessageColumn;
        }
    }
}
