using System.Globalization;
using System.Reflection;
using Caltania.Localization;
using Resources;

namespace Caltania.Bim.Presentation;

/// <summary>
/// Copy for the Revit panel, in one language.
/// </summary>
public sealed class UiStrings
{
    /// <summary>
    /// The language is fixed at construction. Every lookup, Has and Culture use it, so showing
    /// another language means building another instance.
    /// </summary>
    private readonly LanguageCode language;

    /// <summary>The keyed table this container reads.</summary>
    private static readonly EmbeddedStringTable table = new EmbeddedStringTable(typeof(UiStrings).Assembly,
        StringTable.ResourceString1949());

    /// <summary>Builds the container for one language.</summary>
    /// <param name="language">The language this instance renders.</param>
    public UiStrings(LanguageCode language)
    {
        this.language = language;
    }

    /// <summary>This panel's own language.</summary>
    public LanguageCode Language { get => this.language; }

    /// <summary>This container's rendering culture, used by <see cref="Format"/>.</summary>
    public CultureInfo Culture => this.language.ToCulture();

    /// <summary>The text of one key, or the key itself when the table has no translation for it.</summary>
    /// <param name="key">The stable key — see <see cref="UiKeys"/>.</param>
    /// <remarks>
    /// Showing the key rather than nothing is deliberate: a missing line is then visible to
    /// whoever is testing, instead of being a button with no name.
    /// </remarks>
    public string this[string key] => table.Find(key, language) ?? key;

    /// <summary>Whether the table has a text for this key.</summary>
    /// <param name="key">The key to look up.</param>
    public bool Has(string key) => table.Find(key, language) is not null;

    /// <summary>Formats one template under this container's rendering culture.</summary>
    /// <param name="key">The key of a format template.</param>
    /// <param name="args">The arguments the template expects, in the template's own order.</param>
    public string Format(string key, params object[] args) => string.Format(Culture, this[key], args);

    /// <summary>The file-dialog filter of each report format.</summary>
    public string FilterCsv => this[nameof(FilterCsv)];

    /// <summary>
    /// As with FilterCsv, the key is the property's own name taken through nameof. Renaming the
    /// property changes the key the table is searched with.
    /// </summary>
    public string FilterHtml => this[nameof(FilterHtml)];

    public string FilterJson => this[nameof(FilterJson)];

    public string FilterPdf => this[nameof(FilterPdf)];

    // The keys of the IDS workbook, the IDS condition texts and the pattern describer, each its own name.
    public const string ConditionLength = "ConditionLength";
    /// <summary>
    /// A key used through Format must have a template with no more placeholders than the arguments
    /// passed, or string.Format throws. A missing key falls back to its own text, which has no
    /// braces, so Format then returns the bare key.
    /// </summary>
    public const string ConditionLine = "ConditionLine";
    public const string ConditionMatchesPattern = "ConditionMatchesPattern";
    public const string ConditionMaxExclusive = "ConditionMaxExclusive";
    public const string ConditionMaxInclusive = "ConditionMaxInclusive";
    public const string ConditionMaxLength = "ConditionMaxLength";
    public const string ConditionMinExclusive = "ConditionMinExclusive";
    public const string ConditionMinInclusive = "ConditionMinInclusive";
    public const string ConditionMinLength = "ConditionMinLength";
    public const string ConditionMustBe = "ConditionMustBe";
    public const string ConditionOneOf = "ConditionOneOf";
    public const string ConditionPatternDescribed = "ConditionPatternDescribed";
    public const string ConditionPatternWithExample = "ConditionPatternWithExample";
    /// <summary>
    /// These keys share one table with UiKeys and sit beside near-twins there, such as
    /// IdsColElementId and IdsXlsxElementId. The values differ, so each needs its own entry, and no
    /// value here may repeat one in UiKeys.
    /// </summary>
    public const string IdsApplicabilityLabel = "IdsApplicabilityLabel";
    public const string IdsColElementId = "IdsColElementId";
    public const string IdsColFile = "IdsColFile";
    public const string IdsColFound = "IdsColFound";
    public const string IdsColFoundIn = "IdsColFoundIn";
    public const string IdsColGuid = "IdsColGuid";
    public const string IdsColIfcClass = "IdsColIfcClass";
    public const string IdsColKey = "IdsColKey";
    public const string IdsColName = "IdsColName";
    public const string IdsColRequirement = "IdsColRequirement";
    public const string IdsColRequirementRule = "IdsColRequirementRule";
    public const string IdsColumnHasNoValue = "IdsColumnHasNoValue";
    public const string IdsCountApplicable = "IdsCountApplicable";
    public const string IdsCountFailing = "IdsCountFailing";
    public const string IdsCoverField = "IdsCoverField";
    public const string IdsCoverSheet = "IdsCoverSheet";
    public const string IdsCoverValue = "IdsCoverValue";
    public const string IdsFileDigest = "IdsFileDigest";
    public const string IdsGuardUndetermined = "IdsGuardUndetermined";
    public const string IdsGuidSetWord = "IdsGuidSetWord";
    public const string IdsLotPart = "IdsLotPart";
    public const string IdsNoMapping = "IdsNoMapping";
    public const string IdsNothingApplicable = "IdsNothingApplicable";
    public const string IdsOverviewSheet = "IdsOverviewSheet";
    public const string IdsParameterEmpty = "IdsParameterEmpty";
    public const string IdsPropertySetWord = "IdsPropertySetWord";
    public const string IdsSchemeSetWord = "IdsSchemeSetWord";
    public const string IdsSourceOnElement = "IdsSourceOnElement";
    public const string IdsSourceOnType = "IdsSourceOnType";
    public const string IdsSpecification = "IdsSpecification";
    public const string IdsSpecificationFallback = "IdsSpecificationFallback";
    public const string IdsTypePropertySetWord = "IdsTypePropertySetWord";
    /// <summary>
    /// These keys are separate from IdsXlsxPass and its siblings in UiKeys. Each set is filled on
    /// its own.
    /// </summary>
    public const string IdsVerdictFail = "IdsVerdictFail";
    public const string IdsVerdictPass = "IdsVerdictPass";
    public const string IdsVerdictUncertain = "IdsVerdictUncertain";
    public const string IdsVerdictUndetermined = "IdsVerdictUndetermined";
    public const string PatternAnyCharacter = "PatternAnyCharacter";
    public const string PatternAnyOf = "PatternAnyOf";
    public const string PatternAtLeast = "PatternAtLeast";
    /// <summary>
    /// This key and PatternBadPropertyEscape through PatternUnsupportedEscape have no counterpart
    /// among the IdsPat keys in UiKeys. Their texts exist only under these keys.
    /// </summary>
    public const string PatternBadCharClass = "PatternBadCharClass";
    public const string PatternBadPropertyEscape = "PatternBadPropertyEscape";
    public const string PatternBadRepeatBrace = "PatternBadRepeatBrace";
    public const string PatternBetween = "PatternBetween";
    public const string PatternCategoryA = "PatternCategoryA";
    public const string PatternCategoryB = "PatternCategoryB";
    public const string PatternDanglingQuantifier = "PatternDanglingQuantifier";
    public const string PatternDigit = "PatternDigit";
    public const string PatternEmptyCharClass = "PatternEmptyCharClass";
    public const string PatternEscapedRangeEnd = "PatternEscapedRangeEnd";
    public const string PatternExactly = "PatternExactly";
    public const string PatternLetter = "PatternLetter";
    public const string PatternNot = "PatternNot";
    public const string PatternOneOrMore = "PatternOneOrMore";
    public const string PatternOptional = "PatternOptional";
    public const string PatternOr = "PatternOr";
    public const string PatternRepeatTooLarge = "PatternRepeatTooLarge";
    public const string PatternThen = "PatternThen";
    public const string PatternTrailingBackslash = "PatternTrailingBackslash";
    public const string PatternUnbalancedParen = "PatternUnbalancedParen";
    public const string PatternUnsupportedEscape = "PatternUnsupportedEscape";
    public const string PatternWhitespace = "PatternWhitespace";
    public const string PatternWordCharacter = "PatternWordCharacter";
    public const string PatternZeroOrMore = "PatternZeroOrMore";
    public const string RunModelLabel = "RunModelLabel";
    public const string RunTimeLabel = "RunTimeLabel";
    public const string Verdict = "Verdict";
    public const string VersionLabel = "VersionLabel";

    /// <summary>The keyed table every container reads.</summary>
    internal static EmbeddedStringTable GetStringTable() => table;
}
