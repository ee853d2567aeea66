/*
 * Evaluates one IDS specification against an indexed model and builds a result with one entry per
 * recorded element. Check copies each requirement's status, may downgrade applicability to
 * Unsupported, gathers candidate elements and keeps those that pass every applicability facet. It
 * then runs each requirement on each kept element through a RequirementChecker built on the same
 * ModelIndex. When a found-values collector is supplied, failing outcomes are explained and
 * appended to it, grouped per element. Keys, class names and categories are filtered to fixed
 * character sets before they enter the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caltania.Bim.Ids;
using Caltania.Bim.Ids.V1;
using Annotations;
using Resources;

namespace App.Validation;

/// <summary>Checks one IDS specification against a model index.</summary>
internal sealed class SpecificationChecker
{
    /// <summary>
    /// Length cap shared by element keys and by class and category names; longer values are
    /// rejected.
    /// </summary>
    private const int MaxTokenLength = 128;

    private readonly ModelIndex _index;
    private readonly IdsLimits _limits;
    /// <summary>
    /// Optional collector; when null, ExplainFailure is never called and no failure details are
    /// gathered.
    /// </summary>
    private readonly IdsFoundValues? _found;
    private readonly RequirementChecker _evaluator;

    public SpecificationChecker(ModelIndex index, IdsLimits limits, IdsFoundValues? found = null)
    {
        _index = index;
        _limits = limits;
        _found = found;
        _evaluator = new RequirementChecker(_index);
    }

    public SpecificationResult Check(IdsSpecification spec)
    {
        // SchemaMatches compares the index schema against the listed versions case-insensitively;
        // it is recorded but does not stop the check.
        var result = new SpecificationResult
        {
            Index = spec.Index,
            SchemaMatches = spec.IfcVersions.Contains(_index.IfcSchema, StringComparer.OrdinalIgnoreCase),
        };

        // One state per requirement, in spec order, so the requirement states line up by position
        // with each element's Outcomes list.
        foreach (var facet in spec.Requirements)
        {
            result.Requirements.Add(new ConditionState { Status = facet.Status, Reason = facet.Reason });
        }

        var applicabilityStatus = spec.ApplicabilityStatus;
        var applicabilityReason = spec.ApplicabilityReason;
        // A Checked applicability becomes Unsupported when any entity facet name matches an entry
        // of the known-entry table.
        if (applicabilityStatus == ConditionStatus.Checked && UnbuildableEntity(spec))
        {
            applicabilityStatus = ConditionStatus.Unsupported;
            applicabilityReason = StringTable.LookupString550();
        }
        result.Applicability = new ConditionState { Status = applicabilityStatus, Reason = applicabilityReason };

        // When applicability is not Checked, the result is returned with no elements and
        // ApplicableCount left at its default.
        if (applicabilityStatus != ConditionStatus.Checked)
        {
            return result;
        }

        var applicable = new List<ElementView>();
        foreach (var element in CandidateElements(spec))
        {
            if (!ApplicabilityMatches(spec, element))
            {
                continue;
            }
            // A single applicable element whose class is in the known-entry table marks the whole
            // specification Unsupported, and every element gathered so far is dropped.
            if (ReferenceTables.IsKnownEntry(element.IfcClass))
            {
                result.Applicability = new ConditionState
                {
                    Status = ConditionStatus.Unsupported,
                    Reason = StringTable.LookupString550(),
                };
                return result;
            }
            applicable.Add(element);
        }
        // ApplicableCount counts all applicable elements, even those later cut by the element
        // limit or skipped for a bad key.
        result.ApplicableCount = applicable.Count;

        // When MaxOccurs is 0, every requirement on every element is recorded as Abstained instead
        // of being evaluated.
        var atLeastOneUnpermitted = spec.MaxOccurs == 0;

        foreach (var element in applicable)
        {
            // The cap counts only recorded elements; with a limit of 100 and 250 applicable
            // elements, 100 are kept and ElementsTruncated is set.
            if (result.Elements.Count >= _limits.MaxElementsPerSpecification)
            {
                result.ElementsTruncated = true;
                break;
            }
            // Elements with neither a well-formed key nor a usable synthesized one are left out of
            // the result entirely.
            var key = ElementKey(element);
            if (key is null)
            {
                continue;
            }

            // A class name with lowercase or other disallowed characters is stored as an empty
            // string; an empty name passes the check unchanged.
            var elementResult = new ElementResult
            {
                Key = key,
                ClassUncertain = element.ClassUncertain,
                IfcClass = IsWellFormedName(element.IfcClass, true) ? element.IfcClass : string.Empty,
                Category = IsWellFormedName(element.Category, false) ? element.Category : string.Empty,
            };
            ElementFound? elementFound = null;
            for (var index = 0; index < spec.Requirements.Count; index++)
            {
                // A requirement whose status is not Checked is not evaluated here.
                var requirement = spec.Requirements[index];
                var evaluateRequirement = requirement.Status == ConditionStatus.Checked && !atLeastOneUnpermitted;
                var outcome = evaluateRequirement ? _evaluator.Evaluate(requirement, element) : RequirementOutcome.Abstained;
                elementResult.Outcomes.Add(outcome);

                // Only outcomes whose verdict under the requirement's cardinality is Fail are
                // explained, and an explanation of null is dropped.
                if (_found is not null && IdsVerdicts.Of(outcome, requirement.Cardinality) == IdsVerdict.Fail)
                {
                    var found = _evaluator.ExplainFailure(requirement, element, outcome);
                    if (found is not null)
                    {
                        found.Requirement = index;
                        // One ElementFound is created on the first explained failure and reused
                        // for the element's later failures.
                        elementFound ??= new ElementFound { Specification = spec.Index, Key = key };
                        elementFound.Found.Add(found);
                    }
                }
            }
            result.Elements.Add(elementResult);
            // elementFound is only created when _found is non-null, which the null-forgiving
            // operator below relies on.
            if (elementFound is not null)
            {
                _found!.Elements.Add(elementFound);
            }
        }

        return result;
    }

    /// <summary>
    /// No applicability facets means no candidates, so such a specification yields zero applicable
    /// elements.
    /// </summary>
    private IEnumerable<ElementView> CandidateElements(IdsSpecification spec)
    {
        if (spec.Applicability.Count == 0)
        {
            return Array.Empty<ElementView>();
        }
        // Outside the default schema, the first entity facet with a simple name selects one class
        // bucket by exact, case-sensitive text; otherwise every element is scanned.
        if (!_index.IsDefaultSchema)
        {
            var entity = spec.Applicability.OfType<IdsEntityFacet>().FirstOrDefault();
            if (entity?.Name is IdsSimpleValue simple)
            {
                return _index.ElementsByClass(simple.Text);
            }
        }
        return _index.Elements;
    }

    /// <summary>
    /// Every facet must return Pass; any other outcome excludes the element.
    /// </summary>
    private bool ApplicabilityMatches(IdsSpecification spec, ElementView element)
    {
        foreach (var facet in spec.Applicability)
        {
            if (_evaluator.Evaluate(facet, element) != RequirementOutcome.Pass)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Compares each entity facet name with each known entry through IdsMatcher, so the cost grows
    /// with facets times entries.
    /// </summary>
    private static bool UnbuildableEntity(IdsSpecification spec)
    {
        foreach (var entity in spec.Applicability.OfType<IdsEntityFacet>())
        {
            foreach (var kind in ReferenceTables.KnownEntries)
            {
                if (IdsMatcher.Matches(entity.Name, kind))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Falls back to a string-table prefix plus LocalId; an empty LocalId, or a prefixed result
    /// that fails the key check, gives null.
    /// </summary>
    private static string? ElementKey(ElementView element)
    {
        if (IsWellFormedKey(element.Key))
        {
            return element.Key;
        }
        var synthesized = StringTable.LookupString551() + element.LocalId;
        return element.LocalId.Length > 0 && IsWellFormedKey(synthesized) ? synthesized : null;
    }

    /// <summary>
    /// Accepts 1 to 128 characters from letters, digits and _ { } : # $ - . only; a key containing
    /// a space, such as "a b", fails.
    /// </summary>
    private static bool IsWellFormedKey(string value)
    {
        if (value.Length > MaxTokenLength || value.Length == 0)
        {
            return false;
        }
        foreach (var c in value)
        {
            var allowed = (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9')
                || c == '_' || c == '{' || c == '}' || c == ':' || c == '#' || c == '$' || c == '-' || c == '.';
            if (!allowed)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Unlike keys, an empty value is accepted; class names allow only uppercase letters, digits
    /// and underscore, while categories also allow lowercase, hyphen and dot.
    /// </summary>
    private static bool IsWellFormedName(string value, bool ifcClass)
    {
        if (value.Length > MaxTokenLength)
        {
            return false;
        }
        foreach (var c in value)
        {
            var allowed = ifcClass
                ? (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '_'
                : (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '_' || c == '-' || c == '.';
            if (!allowed)
            {
                return false;
            }
        }
        return true;
    }
}
