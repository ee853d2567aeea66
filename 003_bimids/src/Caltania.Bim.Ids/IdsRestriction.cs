/*
 * Holds an IDS value's `<xs:restriction>` facets in two layers. The literal facet strings are
 * fixed at construction. Parsed and compiled forms are filled in afterwards through the internal
 * setters: decimal bounds, compiled pattern matchers, digit counts and integer length bounds. The
 * `SetParsed*` and `SetCompiledPatterns` aliases write the same fields as the plain setters, so
 * either name may be used. `HasNumericFacets` and `HasLengthFacets` look only at the literal
 * strings, so they answer correctly before any parsing has run.
 */
using System;
using System.Collections.Generic;
using Caltania.Bim;
using BigDecimal = App.Xml.DecimalNumber;
using DfaMatcher = App.Xml.CharDfa;

namespace Caltania.Bim.Ids;

/// <summary>
/// The parseable facets of an IDS facet value's
/// <c>&lt;xs:restriction&gt;</c>. Numeric and length bounds are the schema's
/// literal strings.
/// </summary>
public sealed class IdsRestriction : IdsValue {
    /// <summary>
    /// Literal facet text exactly as read. The numeric and length members use an empty string when
    /// the facet is absent.
    /// </summary>
    private readonly string baseType;
    private readonly IReadOnlyList<string> enumeration;
    private readonly IReadOnlyList<string> patterns;
    private readonly string minInclusive;
    private readonly string minExclusive;
    private readonly string maxInclusive;
    private readonly string maxExclusive;
    private readonly string length;
    private readonly string minLength;
    private readonly string maxLength;
    private readonly IReadOnlyList<string> otherFacets;
    /// <summary>
    /// Parsed numeric bounds. They stay null until a setter stores a value, and a setter may store
    /// null again.
    /// </summary>
    private BigDecimal? minInclusiveBound;
    private BigDecimal? minExclusiveBound;
    private BigDecimal? maxInclusiveBound;
    private BigDecimal? maxExclusiveBound;
    /// <summary>
    /// Starts as an empty array rather than null, so `GetRules` can be enumerated before any
    /// patterns are compiled.
    /// </summary>
    private IReadOnlyList<DfaMatcher> rules = Array.Empty<DfaMatcher>();
    /// <summary>
    /// The digit counts start at -1 and keep that value until a setter stores one.
    /// </summary>
    private int totalDigits = -1;
    private int fractionDigits = -1;
    private int significantDigits = -1;

    /// <summary>
    /// Stores every argument by reference without checks, so a list passed here is shared with the
    /// caller. Null strings would later make `HasNumericFacets` or `HasLengthFacets` throw, because
    /// they read `.Length`.
    /// </summary>
    internal IdsRestriction(string baseType, IReadOnlyList<string> enumeration,
        IReadOnlyList<string> patterns, string minInclusive, string minExclusive,
        string maxInclusive, string maxExclusive, string length, string minLength,
        string maxLength, IReadOnlyList<string> otherFacets) {
        this.baseType = baseType;
        this.enumeration = enumeration;
        this.patterns = patterns;
        this.minInclusive = minInclusive;
        this.minExclusive = minExclusive;
        this.maxInclusive = maxInclusive;
        this.maxExclusive = maxExclusive;
        this.length = length;
        this.minLength = minLength;
        this.maxLength = maxLength;
        this.otherFacets = otherFacets;
    }

    /// <summary>The <c>base</c> attribute's lexical QName, or empty.</summary>
    public string BaseType { get => baseType; }

    /// <summary><c>xs:enumeration</c> values.</summary>
    public IReadOnlyList<string> Enumeration { get => enumeration; }

    /// <summary><c>xs:pattern</c> sources.</summary>
    public IReadOnlyList<string> Patterns { get => patterns; }

    /// <summary>The <c>xs:minInclusive</c> bound, or empty.</summary>
    public string MinInclusive { get => minInclusive; }

    /// <summary>The <c>xs:minExclusive</c> bound, or empty.</summary>
    public string MinExclusive { get => minExclusive; }

    /// <summary>The <c>xs:maxInclusive</c> bound, or empty.</summary>
    public string MaxInclusive { get => maxInclusive; }

    /// <summary>The <c>xs:maxExclusive</c> bound, or empty.</summary>
    public string MaxExclusive { get => maxExclusive; }

    /// <summary>The <c>xs:length</c> bound, or empty.</summary>
    public string Length { get => length; }

    /// <summary>The <c>xs:minLength</c> bound, or empty.</summary>
    public string MinLength { get => minLength; }

    /// <summary>The <c>xs:maxLength</c> bound, or empty.</summary>
    public string MaxLength { get => maxLength; }

    /// <summary>Every other restriction child, in document order.</summary>
    public IReadOnlyList<string> OtherFacets { get => otherFacets; }

    internal IReadOnlyList<DfaMatcher> GetRules() {
        return rules;
    }

    /// <summary>
    /// Replaces the whole matcher list. No copy is made, so later changes the caller makes to the
    /// same list remain visible through `GetRules`.
    /// </summary>
    internal void SetRules(IReadOnlyList<DfaMatcher> value) {
        rules = value;
    }

    internal BigDecimal? GetMinInclusiveBound() {
        return minInclusiveBound;
    }

    internal void SetMinInclusiveBound(BigDecimal? value) {
        minInclusiveBound = value;
    }

    internal BigDecimal? GetMinExclusiveBound() {
        return minExclusiveBound;
    }

    internal void SetMinExclusiveBound(BigDecimal? value) {
        minExclusiveBound = value;
    }

    internal BigDecimal? GetMaxInclusiveBound() {
        return maxInclusiveBound;
    }

    internal void SetMaxInclusiveBound(BigDecimal? value) {
        maxInclusiveBound = value;
    }

    internal BigDecimal? GetMaxExclusiveBound() {
        return maxExclusiveBound;
    }

    internal void SetMaxExclusiveBound(BigDecimal? value) {
        maxExclusiveBound = value;
    }

    internal int GetTotalDigits() {
        return totalDigits;
    }

    internal void SetTotalDigits(int value) {
        totalDigits = value;
    }

    internal int GetFractionDigits() {
        return fractionDigits;
    }

    internal void SetFractionDigits(int value) {
        fractionDigits = value;
    }

    internal int GetSignificantDigits() {
        return significantDigits;
    }

    internal void SetSignificantDigits(int value) {
        significantDigits = value;
    }

    /// <summary>
    /// The integer length bounds also start at -1, and only the `SetParsed*` length setters change
    /// them.
    /// </summary>
    private int lengthBound = -1;
    private int minLengthBound = -1;
    private int maxLengthBound = -1;

    // The names the App.Xml parser and matcher use for the parsed facets.
    internal void SetParsedMinInclusive(BigDecimal? value) => SetMinInclusiveBound(value);
    /// <summary>
    /// Forwards to the plain bound setter, so both names read and write one shared field.
    /// </summary>
    internal void SetParsedMinExclusive(BigDecimal? value) => SetMinExclusiveBound(value);
    internal void SetParsedMaxInclusive(BigDecimal? value) => SetMaxInclusiveBound(value);
    internal void SetParsedMaxExclusive(BigDecimal? value) => SetMaxExclusiveBound(value);
    internal void SetParsedLength(int value) => lengthBound = value;
    internal void SetParsedMinLength(int value) => minLengthBound = value;
    internal void SetParsedMaxLength(int value) => maxLengthBound = value;
    /// <summary>
    /// Stores the caller's `List` itself as the rules, not a copy of it.
    /// </summary>
    internal void SetCompiledPatterns(List<DfaMatcher> value) => SetRules(value);
    internal int GetLengthBound() => lengthBound;
    internal int GetMinLengthBound() => minLengthBound;
    internal int GetMaxLengthBound() => maxLengthBound;

    /// <summary>Whether any numeric bound is declared.</summary>
    internal bool HasNumericFacets() {
        // Checks the literal strings, not the parsed bounds. A facet declared as `"0"` therefore
        // counts as present even before it is parsed.
        return MinInclusive.Length > 0 || MinExclusive.Length > 0 || MaxInclusive.Length > 0 || MaxExclusive.Length > 0;
    }

    /// <summary>Whether any length bound is declared.</summary>
    internal bool HasLengthFacets() {
        // Like `HasNumericFacets`, this tests the literal text. A declared length of `"0"` counts
        // as present.
        return Length.Length > 0 || MinLength.Length > 0 || MaxLength.Length > 0;
    }
}
