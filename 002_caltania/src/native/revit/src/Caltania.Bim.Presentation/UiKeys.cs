using System.Collections.Generic;
using Caltania.Bim.Markets;
using Resources;

namespace Caltania.Bim.Presentation;

/// <summary>
/// The stable keys of every user-facing string the add-in shows.
/// </summary>
public static class UiKeys
{
    // -- The ribbon ----------------------------------------------------------------

    /// <summary>The ribbon panel.</summary>
    public const string PanelName = "PanelName";

    /// <summary>The audit button on the ribbon.</summary>
    public const string CheckButton = "CheckButton";

    /// <summary>The audit button's tooltip title.</summary>
    public const string CheckButtonTooltip = "CheckButtonTooltip";

    /// <summary>The review pane's dockable title.</summary>
    public const string PaneTitle = "PaneTitle";

    /// <summary>The review pane's header line.</summary>
    public const string PaneHeader = "PaneHeader";

    /// <summary>The review pane's version line.</summary>
    public const string PaneVersion = "PaneVersion";

    /// <summary>Shown when the pane cannot be shown.</summary>
    public const string ErrorShowPane = "ErrorShowPane";

    /// <summary>The collect button on the ribbon.</summary>
    public const string CollectButton = "CollectButton";

    /// <summary>The collect button's tooltip title.</summary>
    public const string CollectButtonTooltip = "CollectButtonTooltip";

    /// <summary>The line shown while the model is being read.</summary>
    public const string CollectRunning = "CollectRunning";

    /// <summary>The headline over a completed collection.</summary>
    public const string CollectSummary = "CollectSummary";

    /// <summary>A section that was collected.</summary>
    public const string CollectSectionDone = "CollectSectionDone";

    /// <summary>A section that was not collected.</summary>
    public const string CollectSectionFailed = "CollectSectionFailed";

    /// <summary>A model's line when the model is unchanged.</summary>
    public const string CollectModelUnchanged = "CollectModelUnchanged";

    /// <summary>A model's line when the model has changed.</summary>
    public const string CollectModelChanged = "CollectModelChanged";

    /// <summary>The project code was withheld.</summary>
    public const string ProjectCodeWithheld = "ProjectCodeWithheld";

    /// <summary>The language selector's caption.</summary>
    public const string LanguageLabel = "LanguageLabel";

    /// <summary>Shown beside the language selector: the change applies after a restart.</summary>
    public const string LanguageRestartHint = "LanguageRestartHint";

    /// <summary>The headline when at least one check is <c>Violated</c>.</summary>
    public const string OutcomeViolated = "OutcomeViolated";

    /// <summary>The headline when at least one check is <c>NeedsReview</c>.</summary>
    public const string OutcomeReview = "OutcomeReview";

    /// <summary>The headline when at least one check could not be assessed for lack of data.</summary>
    public const string OutcomeNoData = "OutcomeNoData";

    /// <summary>The headline when every executed check is <c>Satisfied</c>.</summary>
    public const string OutcomeOk = "OutcomeOk";

    /// <summary>
    /// The headline when nothing was assessed. Not <see cref="OutcomeOk"/>: "no
    /// checks applicable" must never read as "all checks satisfied".
    /// </summary>
    public const string OutcomeNotChecked = "OutcomeNotChecked";

    /// <summary>The heading above the findings list.</summary>
    public const string FindingsHeader = "FindingsHeader";

    /// <summary>The count line above the findings list.</summary>
    public const string FindingsChecked = "FindingsChecked";

    /// <summary>Nothing has run yet.</summary>
    public const string FindingsEmpty = "FindingsEmpty";

    /// <summary>The audit ran but no checks completed.</summary>
    public const string FindingsFailed = "FindingsFailed";

    /// <summary>The label of the value a finding observed.</summary>
    public const string MeasuredLabel = "MeasuredLabel";

    /// <summary>The label of the threshold a finding was judged against.</summary>
    public const string RequiredLabel = "RequiredLabel";

    /// <summary>The norm-identity sub-line of one expanded finding.</summary>
    public const string NormLabel = "NormLabel";

    /// <summary>The label above a finding's element rows.</summary>
    public const string ElementsLabel = "ElementsLabel";

    /// <summary>An element row's overflow line.</summary>
    public const string ElementsMore = "ElementsMore";

    /// <summary>The label above a finding's missing fields.</summary>
    public const string MissingLabel = "MissingLabel";

    /// <summary>The per-finding jump to the elements in the model.</summary>
    public const string ShowInModel = "ShowInModel";

    /// <summary>The jump to all of a finding's elements in the model.</summary>
    public const string ShowAllInModel = "ShowAllInModel";

    /// <summary>The run summary's link into the web review.</summary>
    public const string OpenInWebApp = "OpenInWebApp";

    /// <summary>The heading above the consent decision.</summary>
    public const string ConsentHeader = "ConsentHeader";

    /// <summary>Why the decision is being asked.</summary>
    public const string ConsentText = "ConsentText";

    /// <summary>The same statement for the cabinet mode.</summary>
    public const string ConsentTextCabinet = "ConsentTextCabinet";

    /// <summary>Agreeing to delivery.</summary>
    public const string ConsentAgree = "ConsentAgree";

    /// <summary>Withdrawing from delivery.</summary>
    public const string ConsentWithdraw = "ConsentWithdraw";

    /// <summary>The decision could not be recorded.</summary>
    public const string ConsentSaveFailed = "ConsentSaveFailed";

    /// <summary>The whole-model scope filter.</summary>
    public const string AuditAll = "AuditAll";

    /// <summary>An audit that could not run. Distinct from a verdict: "cannot evaluate" is not "satisfied".</summary>
    public const string AuditUnavailableHeader = "AuditUnavailableHeader";

    /// <summary>There is no readable document to read.</summary>
    public const string AuditReasonDocuments = "AuditReasonDocuments";

    /// <summary>The audit is only planned.</summary>
    public const string AuditReasonPlanned = "AuditReasonPlanned";

    /// <summary>The sign-in command.</summary>
    public const string SignInButton = "SignInButton";

    /// <summary>The hint beside the sign-in button.</summary>
    public const string SignInHint = "SignInHint";

    /// <summary>Shown while waiting for the browser sign-in.</summary>
    public const string SignInWaiting = "SignInWaiting";

    /// <summary>Shown once the browser sign-in has finished.</summary>
    public const string SignInDone = "SignInDone";

    /// <summary>The label shown while the upload runs.</summary>
    public const string CheckUploading = "CheckUploading";

    /// <summary>The line shown while the audit is evaluated.</summary>
    public const string CheckRunning = "CheckRunning";

    /// <summary>The IDS command on the ribbon.</summary>
    public const string IdsCheckButton = "IdsCheckButton";

    /// <summary>The IDS command's tooltip title.</summary>
    public const string IdsCheckButtonTooltip = "IdsCheckButtonTooltip";

    /// <summary>The mapping command on the ribbon.</summary>
    public const string IdsMappingButton = "IdsMappingButton";

    /// <summary>The ribbon command that fills the indicator fields.</summary>
    public const string TepFillButton = "TepFillButton";

    /// <summary>Its tooltip.</summary>
    public const string TepFillTooltip = "TepFillTooltip";

    /// <summary>The line shown while the fill runs.</summary>
    public const string TepFillRunning = "TepFillRunning";

    /// <summary>The line shown when the fill is done.</summary>
    public const string TepFillDone = "TepFillDone";

    /// <summary>A value that was not written.</summary>
    public const string TepFillNotWritten = "TepFillNotWritten";

    /// <summary>An invalid fill.</summary>
    public const string TepFillInvalid = "TepFillInvalid";

    /// <summary>A failed fill.</summary>
    public const string TepFillFailed = "TepFillFailed";

    /// <summary>The dialog's title; its button text is the command's own <see cref="TepFillButton"/>.</summary>
    public const string TepFillDialogTitle = "TepFillDialogTitle";

    /// <summary>A mapping row for the built-in name.</summary>
    public const string IdsMapBuiltName = "IdsMapBuiltName";

    /// <summary>A mapping row for the built-in type name.</summary>
    public const string IdsMapBuiltTypeName = "IdsMapBuiltTypeName";

    /// <summary>A mapping row for the built-in element id.</summary>
    public const string IdsMapBuiltId = "IdsMapBuiltId";

    /// <summary>A mapping row for the built-in global id.</summary>
    public const string IdsMapBuiltGlobalId = "IdsMapBuiltGlobalId";

    /// <summary>The mapping command's tooltip title.</summary>
    public const string IdsMappingTooltip = "IdsMappingTooltip";

    /// <summary>The IDS export-version selector's caption.</summary>
    public const string IdsExportVersionLabel = "IdsExportVersionLabel";

    /// <summary>The IDS export-version selector's tooltip.</summary>
    public const string IdsExportVersionTooltip = "IdsExportVersionTooltip";

    /// <summary>A mapping row with a stacked part.</summary>
    public const string IdsMapStackedPart = "IdsMapStackedPart";

    /// <summary>No mapping chosen.</summary>
    public const string IdsMappingNone = "IdsMappingNone";

    /// <summary>The chosen mapping.</summary>
    public const string IdsMappingChosen = "IdsMappingChosen";

    /// <summary>The way back to the automatic mapping.</summary>
    public const string IdsMappingClear = "IdsMappingClear";

    /// <summary>Shown while the IDS check runs.</summary>
    public const string IdsRunning = "IdsRunning";

    /// <summary>The IDS audit's title.</summary>
    public const string IdsAuditTitle = "IdsAuditTitle";

    /// <summary>The note for a local run.</summary>
    public const string IdsNoteLocal = "IdsNoteLocal";

    /// <summary>The note for a planned run.</summary>
    public const string IdsNotePlan = "IdsNotePlan";

    /// <summary>The file was refused.</summary>
    public const string IdsFileRefused = "IdsFileRefused";

    /// <summary>One class came back in several spellings.</summary>
    public const string IdsCompatClassNameCase = "IdsCompatClassNameCase";

    /// <summary>The file's schema does not match.</summary>
    public const string IdsSchemaMismatch = "IdsSchemaMismatch";

    /// <summary>A specification with no name, titled by its position.</summary>
    public const string IdsSpecificationUnnamed = "IdsSpecificationUnnamed";

    /// <summary>Applicability.</summary>
    public const string IdsApplicability = "IdsApplicability";

    /// <summary>A specification that was not checked.</summary>
    public const string IdsNotChecked = "IdsNotChecked";

    /// <summary>No element is applicable.</summary>
    public const string IdsFindingNoneApplicable = "IdsFindingNoneApplicable";

    /// <summary>A prohibited element is present.</summary>
    public const string IdsFindingProhibitedPresent = "IdsFindingProhibitedPresent";

    /// <summary>A value that does not match.</summary>
    public const string IdsFindingMismatch = "IdsFindingMismatch";

    /// <summary>A mapped parameter present but empty.</summary>
    public const string IdsFindingEmpty = "IdsFindingEmpty";

    /// <summary>A prohibited value.</summary>
    public const string IdsFindingProhibited = "IdsFindingProhibited";

    /// <summary>An entity facet.</summary>
    public const string IdsSubjectEntity = "IdsSubjectEntity";

    /// <summary>A predefined-type facet.</summary>
    public const string IdsSubjectPredefined = "IdsSubjectPredefined";

    /// <summary>An attribute facet.</summary>
    public const string IdsSubjectAttribute = "IdsSubjectAttribute";

    /// <summary>A property facet.</summary>
    public const string IdsSubjectProperty = "IdsSubjectProperty";

    /// <summary>A classification facet.</summary>
    public const string IdsSubjectClassification = "IdsSubjectClassification";

    /// <summary>A material facet.</summary>
    public const string IdsSubjectMaterial = "IdsSubjectMaterial";

    /// <summary>A part-of facet.</summary>
    public const string IdsSubjectPartOf = "IdsSubjectPartOf";

    /// <summary>The tag for an optional row.</summary>
    public const string IdsOptional = "IdsOptional";

    /// <summary>The workbook's summary line.</summary>
    public const string IdsXlsxSummary = "IdsXlsxSummary";

    /// <summary>The checked file's name.</summary>
    public const string IdsXlsxFile = "IdsXlsxFile";

    /// <summary>The specification column.</summary>
    public const string IdsXlsxSpecification = "IdsXlsxSpecification";

    /// <summary>The applicable elements.</summary>
    public const string IdsXlsxApplicable = "IdsXlsxApplicable";

    /// <summary>The failing elements.</summary>
    public const string IdsXlsxFailing = "IdsXlsxFailing";

    /// <summary>The result column.</summary>
    public const string IdsXlsxResult = "IdsXlsxResult";

    /// <summary>The element id column.</summary>
    public const string IdsXlsxElementId = "IdsXlsxElementId";

    /// <summary>The unique id column.</summary>
    public const string IdsXlsxUniqueId = "IdsXlsxUniqueId";

    /// <summary>The global id column.</summary>
    public const string IdsXlsxGlobalId = "IdsXlsxGlobalId";

    /// <summary>The class column.</summary>
    public const string IdsXlsxClass = "IdsXlsxClass";

    /// <summary>The element's name column.</summary>
    public const string IdsXlsxName = "IdsXlsxName";

    /// <summary>The parameter column.</summary>
    public const string IdsXlsxParameter = "IdsXlsxParameter";

    /// <summary>The requirement column.</summary>
    public const string IdsXlsxRequirement = "IdsXlsxRequirement";

    /// <summary>The expected-value column.</summary>
    public const string IdsXlsxExpected = "IdsXlsxExpected";

    /// <summary>The found-value column.</summary>
    public const string IdsXlsxFound = "IdsXlsxFound";

    /// <summary>The Result column's words.</summary>
    public const string IdsXlsxPass = "IdsXlsxPass";

    /// <summary>See <see cref="IdsXlsxPass"/>.</summary>
    public const string IdsXlsxFail = "IdsXlsxFail";

    /// <summary>See <see cref="IdsXlsxPass"/>.</summary>
    public const string IdsXlsxReview = "IdsXlsxReview";

    /// <summary>See <see cref="IdsXlsxPass"/>.</summary>
    public const string IdsXlsxUnchecked = "IdsXlsxUnchecked";

    /// <summary>A parameter with no mapping.</summary>
    public const string IdsXlsxNoMapping = "IdsXlsxNoMapping";

    /// <summary>A finding's built value.</summary>
    public const string IdsFindingBuiltValue = "IdsFindingBuiltValue";

    /// <summary>A condition.</summary>
    public const string IdsCondition = "IdsCondition";

    /// <summary>An equality.</summary>
    public const string IdsCondEquals = "IdsCondEquals";

    /// <summary>A listed set.</summary>
    public const string IdsCondOneOf = "IdsCondOneOf";

    /// <summary>A pattern.</summary>
    public const string IdsCondPattern = "IdsCondPattern";

    /// <summary>A pattern's example.</summary>
    public const string IdsCondPatternExample = "IdsCondPatternExample";

    /// <summary>A pattern with no values beside it.</summary>
    public const string IdsCondPatternOnly = "IdsCondPatternOnly";

    /// <summary>The inclusive lower bound.</summary>
    public const string IdsCondMinInclusive = "IdsCondMinInclusive";

    /// <summary>The exclusive lower bound.</summary>
    public const string IdsCondMinExclusive = "IdsCondMinExclusive";

    /// <summary>The inclusive upper bound.</summary>
    public const string IdsCondMaxInclusive = "IdsCondMaxInclusive";

    /// <summary>The exclusive upper bound.</summary>
    public const string IdsCondMaxExclusive = "IdsCondMaxExclusive";

    /// <summary>An exact character count.</summary>
    public const string IdsCondLength = "IdsCondLength";

    /// <summary>At least this many characters.</summary>
    public const string IdsCondMinLength = "IdsCondMinLength";

    /// <summary>At most this many characters.</summary>
    public const string IdsCondMaxLength = "IdsCondMaxLength";

    /// <summary>A digit.</summary>
    public const string IdsPatDigit = "IdsPatDigit";

    /// <summary>A letter.</summary>
    public const string IdsPatLetter = "IdsPatLetter";

    /// <summary>An upper-case letter.</summary>
    public const string IdsPatUpper = "IdsPatUpper";

    /// <summary>A lower-case letter.</summary>
    public const string IdsPatLower = "IdsPatLower";

    /// <summary>The dot.</summary>
    public const string IdsPatAny = "IdsPatAny";

    /// <summary>Any whitespace.</summary>
    public const string IdsPatSpace = "IdsPatSpace";

    /// <summary>A word character.</summary>
    public const string IdsPatWord = "IdsPatWord";

    /// <summary>A one-of class.</summary>
    public const string IdsPatOneOf = "IdsPatOneOf";

    /// <summary>See <see cref="IdsPatOneOf"/>.</summary>
    public const string IdsPatNoneOf = "IdsPatNoneOf";

    /// <summary>A counted span.</summary>
    public const string IdsPatCount = "IdsPatCount";

    /// <summary>The unbounded case's word.</summary>
    public const string IdsPatAtLeast = "IdsPatAtLeast";

    /// <summary>The bounded case's two numbers.</summary>
    public const string IdsPatBetween = "IdsPatBetween";

    /// <summary>An optional piece.</summary>
    public const string IdsPatOptional = "IdsPatOptional";

    /// <summary>An unbounded span.</summary>
    public const string IdsPatMany = "IdsPatMany";

    /// <summary>A bounded span.</summary>
    public const string IdsPatSome = "IdsPatSome";

    /// <summary>The bar.</summary>
    public const string IdsPatOr = "IdsPatOr";

    /// <summary>What a choice's first alternative continues into.</summary>
    public const string IdsPatThen = "IdsPatThen";

    /// <summary>The mapping was written.</summary>
    public const string IdsMapWritten = "IdsMapWritten";

    /// <summary>A mapping row with nothing bound.</summary>
    public const string IdsMapEmpty = "IdsMapEmpty";

    /// <summary>
    /// The table is searched by the string value, not by the member name. The two match here only
    /// by convention. If a value is changed without changing its table entry, the raw key text
    /// appears on screen, because the UiStrings indexer falls back to the key.
    /// </summary>
    public const string IdsMapNone = "IdsMapNone";
    /// <summary>
    /// This key is separate from IdsMapNone and needs its own table entry. Filling one leaves the
    /// other showing its key.
    /// </summary>
    public const string IdsMapNoneButParameter = "IdsMapNoneButParameter";
    /// <summary>
    /// This key pairs with IdsMapType. Each needs its own entry in every language the table holds,
    /// or that side shows its raw key.
    /// </summary>
    public const string IdsMapInstance = "IdsMapInstance";
    public const string IdsMapType = "IdsMapType";

    /// <summary>A finding's no-mapping sentence.</summary>
    public const string IdsFindingNoMapping = "IdsFindingNoMapping";

    /// <summary>The observed value's caption.</summary>
    public const string IdsFoundValue = "IdsFoundValue";

    /// <summary>Present and empty.</summary>
    public const string IdsFoundEmptyValue = "IdsFoundEmptyValue";

    /// <summary>No value.</summary>
    public const string IdsFoundNoValue = "IdsFoundNoValue";

    /// <summary>No property set.</summary>
    public const string IdsFoundNoPropertySet = "IdsFoundNoPropertySet";

    /// <summary>No property.</summary>
    public const string IdsFoundNoProperty = "IdsFoundNoProperty";

    /// <summary>The found data type.</summary>
    public const string IdsFoundDataType = "IdsFoundDataType";

    /// <summary>The found class.</summary>
    public const string IdsFoundClass = "IdsFoundClass";

    /// <summary>The found predefined type.</summary>
    public const string IdsFoundPredefinedType = "IdsFoundPredefinedType";

    /// <summary>No predefined type.</summary>
    public const string IdsFoundPredefinedTypeNone = "IdsFoundPredefinedTypeNone";

    /// <summary>The found system.</summary>
    public const string IdsFoundSystem = "IdsFoundSystem";

    /// <summary>No system.</summary>
    public const string IdsFoundSystemNone = "IdsFoundSystemNone";

    /// <summary>The value could not be compared.</summary>
    public const string IdsFoundNotComparable = "IdsFoundNotComparable";

    /// <summary>
    /// These are const, so their text is copied into each assembly that reads them when that
    /// assembly is built. A changed value reaches such an assembly only after a rebuild. Until then
    /// it asks the table for the old key.
    /// </summary>
    public const string NormsModeCabinet = "NormsModeCabinet";
    /// <summary>
    /// Tooltip keys are separate from their captions, so NormsModeCabinetTooltip and
    /// NormsCountryTooltip each need an entry of their own.
    /// </summary>
    public const string NormsModeCabinetTooltip = "NormsModeCabinetTooltip";
    /// <summary>
    /// This is only the selector's caption. Each market's label key comes from ForCountry, which
    /// lower-cases the token, so "AB" is looked up as the prefix followed by "ab". A market added
    /// to Countries needs its entry under that form.
    /// </summary>
    public const string NormsCountryLabel = "NormsCountryLabel";
    public const string NormsCountryTooltip = "NormsCountryTooltip";
    /// <summary>
    /// This is a separate key from CheckRunning and IdsRunning. Each progress line is keyed on its
    /// own.
    /// </summary>
    public const string NormsLocalRunning = "NormsLocalRunning";
    public const string NormsSource = "NormsSource";
    public const string NormsSourceOpen = "NormsSourceOpen";
    /// <summary>
    /// NormsPackKey and NormsPackTestKey are separate keys, and NormsPackTestKeyShort is a third.
    /// Rewording one leaves the others as they are.
    /// </summary>
    public const string NormsPackKey = "NormsPackKey";
    public const string NormsPackTestKey = "NormsPackTestKey";
    /// <summary>
    /// The report keys from here to ReportFooter are each looked up independently. A key without a
    /// table entry prints its own text in the report.
    /// </summary>
    public const string ReportModel = "ReportModel";
    /// <summary>
    /// This key is separate from LocalReportSaveReport further down, and the two texts are kept
    /// apart in the table.
    /// </summary>
    public const string SaveReportButton = "SaveReportButton";
    public const string SaveReportDone = "SaveReportDone";
    public const string SaveReportFailed = "SaveReportFailed";
    public const string ReportTitle = "ReportTitle";
    public const string ReportCreated = "ReportCreated";
    public const string ReportFindingsHeader = "ReportFindingsHeader";
    public const string ReportRulesHeader = "ReportRulesHeader";
    /// <summary>
    /// These are column-heading keys. Adding a column means adding a key and an entry for it in
    /// every language.
    /// </summary>
    public const string ReportRuleColumn = "ReportRuleColumn";
    public const string ReportGroupColumn = "ReportGroupColumn";
    public const string ReportMessageColumn = "ReportMessageColumn";
    public const string ReportUnitColumn = "ReportUnitColumn";
    public const string ReportFooter = "ReportFooter";
    /// <summary>
    /// This key is separate from FindingsChecked, so its line can be worded on its own.
    /// </summary>
    public const string FindingsCheckedSplit = "FindingsCheckedSplit";
    /// <summary>
    /// This key is kept apart from every OutcomeOk key, in line with OutcomeNotChecked: a run that
    /// assessed nothing must not read as satisfied.
    /// </summary>
    public const string AuditNothingChecked = "AuditNothingChecked";
    /// <summary>
    /// This key is separate from ShowInModel and ShowAllInModel. Each jump command carries its own
    /// text.
    /// </summary>
    public const string ShowNextInModel = "ShowNextInModel";
    /// <summary>
    /// These success headlines are distinct from OutcomeOk. The OutcomeNotChecked rule holds for
    /// them too: neither may head a run in which nothing was assessed.
    /// </summary>
    public const string OutcomeOkNorms = "OutcomeOkNorms";
    public const string OutcomeOkModel = "OutcomeOkModel";
    /// <summary>
    /// NormsPackHeld, NormsOpenHeld and NormsPackNone are three separate keys. A missing entry
    /// falls back only to its own key text, never to one of the others.
    /// </summary>
    public const string NormsPackHeld = "NormsPackHeld";
    public const string NormsOpenHeld = "NormsOpenHeld";
    public const string NormsPackNone = "NormsPackNone";
    /// <summary>
    /// The About keys from here to AboutChecked are read one by one. A missing entry shows its key
    /// in that single row.
    /// </summary>
    public const string AboutItem = "AboutItem";
    public const string AboutValue = "AboutValue";
    public const string AboutModel = "AboutModel";
    public const string AboutCreated = "AboutCreated";
    public const string AboutBuild = "AboutBuild";
    public const string AboutPack = "AboutPack";
    public const string AboutChecked = "AboutChecked";
    public const string ReportNoRemarkColumn = "ReportNoRemarkColumn";
    /// <summary>
    /// This key is separate from FindingsHeader. Changing the heading in one leaves the other
    /// unchanged.
    /// </summary>
    public const string FindingsHeaderCountry = "FindingsHeaderCountry";
    /// <summary>
    /// NavigateShownOne, NavigateShown and NavigateNotFound are separate keys. The one-element text
    /// is not derived from the general one.
    /// </summary>
    public const string NavigateShownOne = "NavigateShownOne";
    /// <summary>
    /// This key is separate from IdsNotChecked, and both need entries of their own.
    /// </summary>
    public const string IdsNotCheckedOtherSchema = "IdsNotCheckedOtherSchema";
    /// <summary>
    /// This key is distinct from IdsFindingEmpty and from the IdsParameterEmpty key in UiStrings.
    /// All three resolve in the same table, so no value here may repeat one of those in UiStrings.
    /// </summary>
    public const string IdsXlsxParameterEmpty = "IdsXlsxParameterEmpty";
    /// <summary>
    /// IdsMapAttribute and IdsMapAttributeFallback are separate keys, and each needs its own entry.
    /// </summary>
    public const string IdsMapAttribute = "IdsMapAttribute";
    public const string IdsMapAttributeFallback = "IdsMapAttributeFallback";
    public const string IdsFindingsChecked = "IdsFindingsChecked";
    public const string SettingsHeader = "SettingsHeader";
    public const string NavigateShown = "NavigateShown";
    public const string NavigateNotFound = "NavigateNotFound";
    public const string NormsPackTestKeyShort = "NormsPackTestKeyShort";
    public const string RuleNoElements = "RuleNoElements";
    public const string FindingsNotCheckedWhy = "FindingsNotCheckedWhy";
    /// <summary>
    /// This key is separate from IdsMapEmpty, and the two texts are filled independently.
    /// </summary>
    public const string IdsMapEmptyFirst = "IdsMapEmptyFirst";
    /// <summary>
    /// This key is separate from IdsFindingNoneApplicable and from the IdsNothingApplicable key in
    /// UiStrings.
    /// </summary>
    public const string IdsXlsxNoneApplicable = "IdsXlsxNoneApplicable";

    /// <summary>The workbook's supporting sheet.</summary>
    public const string IdsXlsxAboutSheet = "IdsXlsxAboutSheet";

    /// <summary>The checked file's hash, for matching a workbook to its file.</summary>
    public const string IdsXlsxSha256 = "IdsXlsxSha256";

    /// <summary>The report's elements appendix.</summary>
    public const string ReportElementsAppendix = "ReportElementsAppendix";

    /// <summary>The reference to the elements appendix.</summary>
    public const string ReportElementsInAppendix = "ReportElementsInAppendix";

    /// <summary>The caption of the audit-ids reason.</summary>
    public const string IdsReasonAuditIds = "IdsReason_audit_ids";

    // -- Status, findings and the local report -------------------------------------

    public const string FindingsNavNone = "FindingsNavNone";
    /// <summary>
    /// Several keys below resemble keys defined earlier, such as StatusModelChanged beside
    /// CollectModelChanged. They are different keys. Each needs its own entry, and filling one
    /// never fills the other.
    /// </summary>
    public const string FindingsProgress = "FindingsProgress";
    public const string FindingsSaved = "FindingsSaved";
    public const string FindingsSaveFailed = "FindingsSaveFailed";
    public const string FindingsSingleView = "FindingsSingleView";
    /// <summary>
    /// This key is separate from IdsRunning.
    /// </summary>
    public const string IdsChecking = "IdsChecking";
    public const string IdsMappingSet = "IdsMappingSet";
    /// <summary>
    /// The IdsTep keys here are separate from the TepFill keys above. A translation of TepFillDone
    /// does not cover IdsTepFilled.
    /// </summary>
    public const string IdsTepFilled = "IdsTepFilled";
    public const string IdsTepFillFailed = "IdsTepFillFailed";
    public const string IdsTepFilling = "IdsTepFilling";
    public const string IdsTepFillSkipped = "IdsTepFillSkipped";
    public const string IdsTepNoProduct = "IdsTepNoProduct";
    /// <summary>
    /// The LocalReport keys from here to LocalReportWarningShort resolve one by one. That includes
    /// each count key from LocalReportCountNoData to LocalReportCountViolated.
    /// </summary>
    public const string LocalReportAll = "LocalReportAll";
    public const string LocalReportChecksByCriterion = "LocalReportChecksByCriterion";
    public const string LocalReportCountNoData = "LocalReportCountNoData";
    public const string LocalReportCountNormed = "LocalReportCountNormed";
    public const string LocalReportCountOk = "LocalReportCountOk";
    public const string LocalReportCountOtherRules = "LocalReportCountOtherRules";
    public const string LocalReportCountReview = "LocalReportCountReview";
    public const string LocalReportCountViolated = "LocalReportCountViolated";
    public const string LocalReportEmpty = "LocalReportEmpty";
    public const string LocalReportNotChecked = "LocalReportNotChecked";
    public const string LocalReportRuleNotChecked = "LocalReportRuleNotChecked";
    /// <summary>
    /// This key is separate from LocalReportRulesVerified.
    /// </summary>
    public const string LocalReportRulesVerified = "LocalReportRulesVerified";
    public const string LocalReportRulesVerifiedIds = "LocalReportRulesVerifiedIds";
    /// <summary>
    /// This key is separate from SaveReportButton.
    /// </summary>
    public const string LocalReportSaveReport = "LocalReportSaveReport";
    public const string LocalReportTitle = "LocalReportTitle";
    /// <summary>
    /// This key is separate from AuditUnavailableHeader. Like that key, its wording must stay apart
    /// from any verdict, because "cannot evaluate" is not "satisfied".
    /// </summary>
    public const string LocalReportUnavailableHeader = "LocalReportUnavailableHeader";
    public const string LocalReportValidationTitle = "LocalReportValidationTitle";
    public const string LocalReportViewAll = "LocalReportViewAll";
    public const string LocalReportViewDisabled = "LocalReportViewDisabled";
    public const string LocalReportWarningShort = "LocalReportWarningShort";
    public const string NormsTestNotice = "NormsTestNotice";
    public const string PluginGenerating = "PluginGenerating";
    /// <summary>
    /// PluginSignInBrowser and PluginUploading are separate from SignInWaiting and CheckUploading.
    /// </summary>
    public const string PluginSignInBrowser = "PluginSignInBrowser";
    public const string PluginUploading = "PluginUploading";
    public const string SaveChecklist = "SaveChecklist";
    /// <summary>
    /// This key is separate from CollectRunning.
    /// </summary>
    public const string StatusCollecting = "StatusCollecting";
    public const string StatusExtracted = "StatusExtracted";
    /// <summary>
    /// StatusModelChanged and StatusModelUnchanged are separate from CollectModelChanged and
    /// CollectModelUnchanged.
    /// </summary>
    public const string StatusModelChanged = "StatusModelChanged";
    public const string StatusModelUnchanged = "StatusModelUnchanged";
    /// <summary>
    /// This key is separate from ProjectCodeWithheld, and each needs its own entry.
    /// </summary>
    public const string StatusProjectCodeWithheld = "StatusProjectCodeWithheld";

    /// <summary>The keys of a standard's own error codes.</summary>
    public static IReadOnlyList<string> NormsErrorCodes { get; } =
    [
        StringTable.ResourceString1927(),
        StringTable.ResourceString1148(),
        StringTable.ResourceString1928(),
        StringTable.ResourceString1929(),
        StringTable.ResourceString1930(),
        StringTable.ResourceString1931(),
        StringTable.ResourceString1932(),
        StringTable.ResourceString1933(),
        StringTable.ResourceString1934(),
        StringTable.ResourceString1935(),
        StringTable.ResourceString1936(),
        StringTable.ResourceString1937(),
        StringTable.ResourceString1938(),
        StringTable.ResourceString1939(),
        StringTable.ResourceString1940(),
        StringTable.ResourceString1941(),
        StringTable.ResourceString1942(),
        StringTable.ResourceString1943(),
    ];

    /// <summary>The sections, in reading order.</summary>
    public static IReadOnlyList<string> Sections { get; } =
    [
        StringTable.ResourceString1944(),
        StringTable.ResourceString1945(),
        StringTable.ResourceString1946(),
        StringTable.ResourceString1947(),
    ];

    /// <summary>The market tokens that have a label.</summary>
    public static IReadOnlyList<string> Countries { get; } =
        [.. NormsMarkets.IxvaLin, .. NormsMarkets.RussiaAndKazakhstan];

    /// <summary>The key of one market token's label.</summary>
    /// <param name="market">A token from <see cref="Countries"/>.</param>
    public static string ForCountry(string market) => StringTable.ResourceString1923() + market.ToLowerInvariant();

    /// <summary>The key of a rule section's label.</summary>
    /// <param name="section">A section from <see cref="Sections"/>.</param>
    public static string ForSection(string section) => StringTable.ResourceString1924() + section;

    /// <summary>The key of one IDS reason's caption.</summary>
    /// <param name="code">An IDS reason code.</param>
    public static string ForIdsReason(string code) => StringTable.ResourceString1925() + code.Replace('.', '_').Replace('-', '_');

    /// <summary>The full set of IDS reason keys.</summary>
    public static IReadOnlyList<string> IdsReasonCodes { get; } =
    [
        StringTable.ResourceString1421(),
        StringTable.ResourceString1422(),
        StringTable.ResourceString1424(),
        StringTable.ResourceString1427(),
        StringTable.ResourceString1428(),
        StringTable.ResourceString1352(),
        StringTable.ResourceString1351(),
        StringTable.ResourceString1948(),
        StringTable.ResourceString1404(),
        StringTable.ResourceString1865(),
        StringTable.ResourceString1464(),
        StringTable.ResourceString1851(),
        StringTable.ResourceString1853(),
    ];

    /// <summary>The key of one of a standard's own error codes.</summary>
    /// <param name="code">The code verbatim.</param>
    /// <remarks>
    /// The code's own <c>/</c> and <c>-</c> are folded to <c>_</c> here and only here;
    /// the code itself is unchanged.
    /// </remarks>
    public static string ForError(string code) => StringTable.ResourceString1926() + code.Replace('/', '_').Replace('-', '_');
}
