/*
 * Turns a UTF-8 IDS XML document into a model of specifications, facets and value restrictions,
 * and checks it against IdsLimits along the way. ParseDocument rejects a whole document only for
 * size, XML, root-structure and count problems, returning a null document with an error code.
 * Below that level, ParseSpecification, ParseFacet, ParseValue and ParseRestriction record
 * problems as a status on the affected facet instead of aborting. One PatternCache is shared
 * through a document parse so each distinct pattern text is compiled once, failures included.
 * LineOf and MaxLine give each specification and facet its start and end line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml;
using System.Xml.Linq;
using Caltania.Bim.Ids;
using Caltania.Bim.Ids.V1;

namespace App.Xml;

internal static class IdsDocumentParser
{
    public const string IdsNamespaceUri = "http://standards.buildingsmart.org/IDS";
    public const string XmlSchemaNamespaceUri = "http://www.w3.org/2001/XMLSchema";

    private static readonly XNamespace Ids = "http://standards.buildingsmart.org/IDS";
    private static readonly XNamespace Xs = "http://www.w3.org/2001/XMLSchema";

    /// <summary>
    /// An empty ErrorCode means success. Checks run cheapest first: byte size, XML load, root and
    /// specifications structure, then counts, and only then facet parsing. A caller-supplied sha256
    /// is used as given; otherwise it is computed from the bytes.
    /// </summary>
    public static (IdsDocument? Document, string ErrorCode) ParseDocument(byte[] utf8, IdsLimits limits, string? sha256 = null)
    {
        if (utf8.Length > limits.MaxFileBytes)
        {
            return (null, "ids_too_large");
        }

        XDocument xml;
        try
        {
            // With DTDs prohibited, a document containing a doctype throws XmlException and maps
            // to ids_xml_parse. The character cap is four times the byte limit, and the long cast
            // keeps the multiplication from overflowing int.
            var settings = new XmlReaderSettings
            {
                DtdProcessing = DtdProcessing.Prohibit,
                XmlResolver = null,
                IgnoreComments = true,
                IgnoreProcessingInstructions = true,
                MaxCharactersInDocument = (long)limits.MaxFileBytes * 4,
                CloseInput = true
            };
            using var stream = new MemoryStream(utf8, writable: false);
            using var reader = XmlReader.Create(stream, settings);
            xml = XDocument.Load(reader, LoadOptions.PreserveWhitespace | LoadOptions.SetLineInfo);
        }
        catch (XmlException)
        {
            return (null, "ids_xml_parse");
        }

        var root = xml.Root;
        // Names are compared with their namespace, so an <ids> root without the IDS namespace
        // fails as ids_grammar.
        if (root is null || root.Name != Ids + "ids")
        {
            return (null, "ids_grammar");
        }

        var specsElement = root.Element(Ids + "specifications");
        if (specsElement is null)
        {
            return (null, "ids_grammar");
        }

        var specElements = specsElement.Elements(Ids + "specification").ToList();
        if (specElements.Count == 0)
        {
            return (null, "ids_grammar");
        }

        if (specElements.Count > limits.MaxSpecifications)
        {
            return (null, "ids_limit");
        }

        // Every child element of each requirements element is counted, whatever its name, and a
        // specification with no requirements counts as 0. This cap is enforced before any facet is
        // parsed.
        var totalRequirements = specElements.Sum(element => element.Element(Ids + "requirements")?.Elements().Count() ?? 0);
        if (totalRequirements > limits.MaxRequirements)
        {
            return (null, "ids_requirement_limit");
        }

        // A missing info or title element yields an empty title rather than an error.
        var documentTitle = root.Element(Ids + "info")?.Element(Ids + "title")?.Value ?? string.Empty;

        var state = new PatternCache(limits);
        var specifications = new List<IdsSpecification>(specElements.Count);
        for (var index = 0; index < specElements.Count; index++)
        {
            specifications.Add(ParseSpecification(specElements[index], index, state));
        }

        return (new IdsDocument(sha256 ?? ComputeSha256Hex(utf8), documentTitle, specifications), string.Empty);
    }

    /// <summary>
    /// Wraps the fragment in an element that declares the IDS default namespace and the xs prefix,
    /// so a bare fragment such as
    /// &lt;value&gt;&lt;simpleValue&gt;5&lt;/simpleValue&gt;&lt;/value&gt; resolves its names. The
    /// result is null with an empty code when the fragment has no IDS value element. Each call uses
    /// a fresh PatternCache.
    /// </summary>
    internal static (IdsValue? Value, string ErrorCode) ParseValue(string valueXml, IdsLimits limits)
    {
        var wrapped = "<wrap xmlns=\"" + Ids.NamespaceName + "\" xmlns:xs=\"" + Xs.NamespaceName + "\">" + valueXml + "</wrap>";
        XElement wrapper;
        try
        {
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            using var reader = XmlReader.Create(new StringReader(wrapped), settings);
            wrapper = XElement.Load(reader, LoadOptions.PreserveWhitespace);
        }
        catch (XmlException)
        {
            return (null, "ids_xml_parse");
        }

        var valueErrorCode = string.Empty;
        var value = ParseValue(wrapper, "value", new PatternCache(limits), ref valueErrorCode);
        return (value, valueErrorCode);
    }

    /// <summary>
    /// Produces lowercase hex, two characters per byte, so 64 characters for SHA-256.
    /// </summary>
    public static string ComputeSha256Hex(byte[] utf8)
    {
        using var shaProvider = SHA256.Create();
        var hash = shaProvider.ComputeHash(utf8);
        return string.Concat(hash.Select(value => value.ToString("x2", CultureInfo.InvariantCulture)));
    }

    /// <summary>
    /// Returns 0 when the node carries no line information.
    /// </summary>
    private static int LineOf(XObject node)
    {
        if (node is IXmlLineInfo lineInfo && lineInfo.HasLineInfo())
        {
            return lineInfo.LineNumber;
        }

        return 0;
    }

    /// <summary>
    /// Takes the largest line among the element, every descendant node and every attribute in the
    /// subtree, so a multi-line element reports the last line on which any of its content starts.
    /// </summary>
    private static int MaxLine(XElement element)
    {
        var maxLine = LineOf(element);
        foreach (var descendant in element.DescendantNodes())
        {
            var line = LineOf(descendant);
            if (line > maxLine)
            {
                maxLine = line;
            }
        }

        foreach (var attribute in element.DescendantsAndSelf().SelectMany(e => e.Attributes()))
        {
            var line = LineOf(attribute);
            if (line > maxLine)
            {
                maxLine = line;
            }
        }

        return maxLine;
    }

    /// <summary>
    /// An absent attribute and an empty one both come back as an empty string, and callers treat
    /// them the same.
    /// </summary>
    private static string Attribute(XElement element, string name)
    {
        return (string?)element.Attribute(name) ?? string.Empty;
    }

    private static IdsSpecification ParseSpecification(XElement element, int ordinal, PatternCache state)
    {
        // Splits on XML whitespace and drops empties, e.g. "IFC2X3  IFC4" becomes ["IFC2X3",
        // "IFC4"].
        var ifcVersions = Attribute(element, "ifcVersion").Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).ToList();

        var applicabilityElement = element.Element(Ids + "applicability");
        var minOccurrences = 1;
        int? maxOccurrences = 1;
        // A missing applicability element counts as an occurrence error, while min and max keep
        // their default of 1.
        var invalidOccurrences = applicabilityElement is null;
        var applicability = new List<IdsFacet>();
        if (applicabilityElement is not null)
        {
            // "unbounded" yields null here, and ?? turns it into 1, so minOccurs="unbounded" ends
            // up as 1. A null maxOccurs on the next line means unbounded.
            minOccurrences = ParseOccurrences(Attribute(applicabilityElement, "minOccurs"), 1, ref invalidOccurrences) ?? 1;
            maxOccurrences = ParseOccurrences(Attribute(applicabilityElement, "maxOccurs"), 1, ref invalidOccurrences);
            foreach (var facetElement in applicabilityElement.Elements())
            {
                applicability.Add(ParseFacet(facetElement, isRequirement: false, state));
            }
        }

        var requirementsElement = element.Element(Ids + "requirements");
        var requirements = new List<IdsFacet>();
        if (requirementsElement is not null)
        {
            foreach (var facetElement in requirementsElement.Elements())
            {
                requirements.Add(ParseFacet(facetElement, isRequirement: true, state));
            }
        }

        // Occurrence errors have no facet of their own, so an empty entity facet marked Invalid is
        // put at the front of applicability to carry the error.
        if (invalidOccurrences)
        {
            var unknownOccurrences = new IdsEntityFacet(new IdsSimpleValue(string.Empty), null, string.Empty, LineOf(element), LineOf(element));
            unknownOccurrences.SetStatus(ConditionStatus.Invalid, "ids_grammar");
            applicability.Insert(0, unknownOccurrences);
        }

        return new IdsSpecification(ordinal, Attribute(element, "name"), Attribute(element, "description"), Attribute(element, "identifier"), Attribute(element, "instructions"), ifcVersions, minOccurrences, maxOccurrences, applicability, requirements, LineOf(element), MaxLine(element));
    }

    /// <summary>
    /// An empty attribute text gives the default and "unbounded" gives null. Any negative result
    /// from ValueParser sets the flag and returns the default. The flag is only ever set to true
    /// here, never cleared, so one bad attribute marks the whole specification.
    /// </summary>
    private static int? ParseOccurrences(string text, int defaultValue, ref bool invalid)
    {
        if (text.Length == 0)
        {
            return defaultValue;
        }

        if (text == "unbounded")
        {
            return null;
        }

        var parsed = ValueParser.ParseNonNegativeInt(text);
        if (parsed < 0)
        {
            invalid = true;
            return defaultValue;
        }

        return parsed;
    }

    /// <summary>
    /// Applicability facets are always Required. For a requirement, an unknown cardinality text
    /// records ids_grammar but still returns Required.
    /// </summary>
    private static IdsCardinality ParseCardinality(XElement element, bool isRequirement, ref string errorCode)
    {
        if (!isRequirement)
        {
            return IdsCardinality.Required;
        }

        switch (Attribute(element, "cardinality"))
        {
            case "" or "required":
                return IdsCardinality.Required;
            case "optional":
                return IdsCardinality.Optional;
            case "prohibited":
                return IdsCardinality.Prohibited;
            default:
                errorCode = "ids_grammar";
                return IdsCardinality.Required;
        }
    }

    /// <summary>
    /// errorCode is shared by every sub-parse of this facet, and grammar errors overwrite whatever
    /// was recorded before them. The string named cardinality holds the instructions attribute text
    /// and is passed alongside resolvedCardinality.
    /// </summary>
    private static IdsFacet ParseFacet(XElement element, bool isRequirement, PatternCache state)
    {
        var errorCode = string.Empty;
        var lineNumber = LineOf(element);
        var lineNumberEnd = MaxLine(element);
        var cardinality = Attribute(element, "instructions");
        var resolvedCardinality = ParseCardinality(element, isRequirement, ref errorCode);

        IdsFacet facet;
        // An element outside the IDS namespace becomes an empty entity facet carrying ids_grammar,
        // so it keeps its line span in the output.
        if (element.Name.Namespace != Ids)
        {
            facet = new IdsEntityFacet(new IdsSimpleValue(string.Empty), null, cardinality, lineNumber, lineNumberEnd);
            errorCode = "ids_grammar";
        }
        else
        {
            switch (element.Name.LocalName)
            {
                // Entity facets take no resolvedCardinality, so a cardinality attribute on an
                // entity is only checked for validity.
                case "entity":
                    facet = ParseEntity(element, cardinality, lineNumber, lineNumberEnd, state, ref errorCode);
                    break;

                case "attribute":
                    facet = new IdsAttributeFacet(
                        ParseRequiredValue(element, "name", state, ref errorCode),
                        ParseValue(element, "value", state, ref errorCode),
                        resolvedCardinality,
                        cardinality,
                        lineNumber,
                        lineNumberEnd);
                    break;

                case "property":
                    facet = new IdsPropertyFacet(
                        ParseRequiredValue(element, "propertySet", state, ref errorCode),
                        ParseRequiredValue(element, "baseName", state, ref errorCode),
                        ParseValue(element, "value", state, ref errorCode),
                        Attribute(element, "dataType"),
                        Attribute(element, "uri"),
                        resolvedCardinality,
                        cardinality,
                        lineNumber,
                        lineNumberEnd);
                    break;

                case "classification":
                    facet = new IdsClassificationFacet(
                        ParseValue(element, "value", state, ref errorCode),
                        ParseValue(element, "system", state, ref errorCode),
                        Attribute(element, "uri"),
                        resolvedCardinality,
                        cardinality,
                        lineNumber,
                        lineNumberEnd);
                    break;

                case "material":
                    facet = new IdsMaterialFacet(
                        ParseValue(element, "value", state, ref errorCode),
                        Attribute(element, "uri"),
                        resolvedCardinality,
                        cardinality,
                        lineNumber,
                        lineNumberEnd);
                    break;

                // A missing nested entity gets an empty placeholder spanning the partOf lines. A
                // present one is parsed with its own line span and with empty instructions.
                case "partOf":
                {
                    var entityElement = element.Element(Ids + "entity");
                    IdsEntityFacet partOfEntity;
                    if (entityElement is null)
                    {
                        partOfEntity = new IdsEntityFacet(new IdsSimpleValue(string.Empty), null, string.Empty, lineNumber, lineNumberEnd);
                        errorCode = "ids_grammar";
                    }
                    else
                    {
                        partOfEntity = ParseEntity(entityElement, string.Empty, LineOf(entityElement), MaxLine(entityElement), state, ref errorCode);
                    }

                    var relation = Attribute(element, "relation");
                    // An empty relation is accepted; any other value must equal one of the five
                    // IdsPartOfFacet constants.
                    if (relation.Length > 0 && relation is not (IdsPartOfFacet.Aggregates or IdsPartOfFacet.AssignsToGroup or IdsPartOfFacet.ContainedInSpatialStructure or IdsPartOfFacet.Nests or IdsPartOfFacet.VoidsOrFills))
                    {
                        errorCode = "ids_grammar";
                    }

                    facet = new IdsPartOfFacet(partOfEntity, relation, resolvedCardinality, cardinality, lineNumber, lineNumberEnd);
                    break;
                }

                default:
                    facet = new IdsEntityFacet(new IdsSimpleValue(string.Empty), null, cardinality, lineNumber, lineNumberEnd);
                    errorCode = "ids_grammar";
                    break;
            }
        }

        // Only codes beginning with ids_limit become Unsupported. Every other code, e.g.
        // ids_restriction_unsupported or ids_pattern_too_long, becomes Invalid.
        if (errorCode.Length > 0)
        {
            facet.SetStatus(
                errorCode.StartsWith("ids_limit", StringComparison.Ordinal) ? ConditionStatus.Unsupported : ConditionStatus.Invalid,
                errorCode);
        }

        return facet;
    }

    /// <summary>
    /// name is required and predefinedType is optional (null when absent).
    /// </summary>
    private static IdsEntityFacet ParseEntity(XElement element, string cardinality, int lineNumber, int lineNumberEnd, PatternCache state, ref string errorCode)
    {
        return new IdsEntityFacet(
            ParseRequiredValue(element, "name", state, ref errorCode),
            ParseValue(element, "predefinedType", state, ref errorCode),
            cardinality,
            lineNumber,
            lineNumberEnd);
    }

    /// <summary>
    /// An absent child element is a grammar error and yields an empty simple value.
    /// Malformed-but-present children are already reported by ParseValue.
    /// </summary>
    private static IdsValue ParseRequiredValue(XElement parent, string facetName, PatternCache state, ref string errorCode)
    {
        var value = ParseValue(parent, facetName, state, ref errorCode);
        if (value is null)
        {
            errorCode = "ids_grammar";
            return new IdsSimpleValue(string.Empty);
        }

        return value;
    }

    /// <summary>
    /// Returns null only when the named child is absent. Otherwise it needs exactly one child
    /// element: an IDS simpleValue (its text) or an xs:restriction. Two children, no children or
    /// another element name give ids_grammar and an empty simple value.
    /// </summary>
    private static IdsValue? ParseValue(XElement parent, string facetName, PatternCache state, ref string errorCode)
    {
        var facetElement = parent.Element(Ids + facetName);
        if (facetElement is null)
        {
            return null;
        }

        var valueChildren = facetElement.Elements().ToList();
        if (valueChildren.Count != 1)
        {
            errorCode = "ids_grammar";
            return new IdsSimpleValue(string.Empty);
        }

        var valueElement = valueChildren[0];
        if (valueElement.Name == Ids + "simpleValue")
        {
            return new IdsSimpleValue(valueElement.Value);
        }

        if (valueElement.Name == Xs + "restriction")
        {
            return ParseRestriction(valueElement, state, ref errorCode);
        }

        errorCode = "ids_grammar";
        return new IdsSimpleValue(string.Empty);
    }

    private static IdsRestriction ParseRestriction(XElement element, PatternCache state, ref string errorCode)
    {
        // Any prefix is dropped without checking its namespace, e.g. "xs:string" becomes "string"
        // and "foo:string" does too.
        var baseName = Attribute(element, "base");
        var baseNameColon = baseName.IndexOf(':');
        if (baseNameColon >= 0)
        {
            baseName = baseName.Substring(baseNameColon + 1);
        }

        var patterns = new List<string>();
        var enumerations = new List<string>();
        var otherFacets = new Dictionary<string, string>(StringComparer.Ordinal);
        var unknownFacets = new List<string>();
        foreach (var child in element.Elements())
        {
            // Children outside the XML Schema namespace record ids_grammar and are otherwise
            // skipped.
            if (child.Name.Namespace != Xs)
            {
                errorCode = "ids_grammar";
                continue;
            }

            var value = Attribute(child, "value");
            switch (child.Name.LocalName)
            {
                case "pattern":
                    patterns.Add(value);
                    break;

                case "enumeration":
                    enumerations.Add(value);
                    break;

                // A repeated bound or length facet records ids_grammar, and the last value wins,
                // e.g. two maxLength elements 5 then 8 leave "8".
                case "minInclusive" or "minExclusive" or "maxInclusive" or "maxExclusive" or "length" or "minLength" or "maxLength":
                    if (otherFacets.ContainsKey(child.Name.LocalName))
                    {
                        errorCode = "ids_grammar";
                    }

                    otherFacets[child.Name.LocalName] = value;
                    break;

                // Unrecognised XML Schema facets such as totalDigits are kept by name on the
                // restriction rather than dropped.
                default:
                    unknownFacets.Add(child.Name.LocalName);
                    break;
            }
        }

        var restriction = new IdsRestriction(
            baseName,
            enumerations,
            patterns,
            FacetValue("minInclusive"),
            FacetValue("minExclusive"),
            FacetValue("maxInclusive"),
            FacetValue("maxExclusive"),
            FacetValue("length"),
            FacetValue("minLength"),
            FacetValue("maxLength"),
            unknownFacets);

        // Unsupported is reported only when no earlier error exists, so a grammar error takes
        // precedence.
        if (unknownFacets.Count > 0 && errorCode.Length == 0)
        {
            errorCode = "ids_restriction_unsupported";
        }

        // From here on each parser sets its code only if none is recorded yet, so the first value
        // error is the one reported.
        restriction.SetParsedMinInclusive(ParseInclusive(restriction.MinInclusive, ref errorCode));
        restriction.SetParsedMinExclusive(ParseInclusive(restriction.MinExclusive, ref errorCode));
        restriction.SetParsedMaxInclusive(ParseInclusive(restriction.MaxInclusive, ref errorCode));
        restriction.SetParsedMaxExclusive(ParseInclusive(restriction.MaxExclusive, ref errorCode));
        restriction.SetParsedLength(ParseNonNegativeInteger(restriction.Length, ref errorCode));
        restriction.SetParsedMinLength(ParseNonNegativeInteger(restriction.MinLength, ref errorCode));
        restriction.SetParsedMaxLength(ParseNonNegativeInteger(restriction.MaxLength, ref errorCode));

        // Failed compilations are cached too, so a repeated bad pattern reports the same code
        // without recompiling. Only successful patterns are added, so the compiled list can be
        // shorter than patterns.
        var compiled = new List<CharDfa>(patterns.Count);
        foreach (var expression in patterns)
        {
            if (!state.Patterns.TryGetValue(expression, out var result))
            {
                result = CompilePattern(expression, state.GetLimits());
                state.Patterns[expression] = result;
            }

            if (result.Pattern is null)
            {
                if (errorCode.Length == 0)
                {
                    errorCode = result.ErrorCode;
                }
            }
            else
            {
                compiled.Add(result.Pattern);
            }
        }

        restriction.SetCompiledPatterns(compiled);
        return restriction;

        // A facet that was not given reads as an empty string, which the bound and length parsers
        // treat as absent.
        string FacetValue(string key)
        {
            return otherFacets.TryGetValue(key, out var found) ? found : string.Empty;
        }
    }

    /// <summary>
    /// The length cap counts UTF-16 characters and is checked before compiling. A syntax error's
    /// ErrorText becomes the error code.
    /// </summary>
    private static (CharDfa? Pattern, string ErrorCode) CompilePattern(string expression, IdsLimits limits)
    {
        if (expression.Length > limits.MaxPatternLength)
        {
            return (null, "ids_pattern_too_long");
        }

        try
        {
            return (CharDfa.Compile(expression), string.Empty);
        }
        catch (PatternSyntaxException syntaxError)
        {
            return (null, syntaxError.ErrorText);
        }
    }

    /// <summary>
    /// Used for all four bounds, inclusive and exclusive alike. Empty text means absent (null), and
    /// text that does not parse or parses to NaN gives null with ids_invalid_restriction.
    /// </summary>
    private static DecimalNumber? ParseInclusive(string text, ref string errorCode)
    {
        if (text.Length == 0)
        {
            return null;
        }

        if (DecimalNumber.TryParse(text, out var parsed) && !parsed.IsNaN)
        {
            return parsed;
        }

        if (errorCode.Length == 0)
        {
            errorCode = "ids_invalid_restriction";
        }

        return null;
    }

    /// <summary>
    /// Returns -1 for absent text. For invalid text it passes on ValueParser's negative result and
    /// records ids_invalid_restriction if no error exists yet.
    /// </summary>
    private static int ParseNonNegativeInteger(string text, ref string errorCode)
    {
        if (text.Length == 0)
        {
            return -1;
        }

        var parsed = ValueParser.ParseNonNegativeInt(text);
        if (parsed < 0 && errorCode.Length == 0)
        {
            errorCode = "ids_invalid_restriction";
        }

        return parsed;
    }

    /// <summary>
    /// Holds the limits and the pattern memo for one parse, keyed by exact pattern text with
    /// ordinal comparison.
    /// </summary>
    private sealed class PatternCache
    {
        private readonly IdsLimits limits;

        public Dictionary<string, (CharDfa? Pattern, string ErrorCode)> Patterns { get; } = new(StringComparer.Ordinal);

        public PatternCache(IdsLimits limits)
        {
            this.limits = limits;
        }

        public IdsLimits GetLimits()
        {
            return limits;
        }
    }
}
