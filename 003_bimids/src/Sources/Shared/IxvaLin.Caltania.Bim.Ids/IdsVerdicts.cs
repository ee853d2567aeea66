/*
 * Turns IDS check results into verdicts at three levels: a single requirement outcome, a
 * specification, and a whole document. The document overload calls the specification overload for
 * each index-paired specification. That overload in turn maps each element's outcomes through the
 * outcome overload using each requirement's cardinality. OfRequirement applies the specification
 * rules to one requirement column. At document level, Invalid outranks Fail, which outranks
 * Unsupported, which outranks Pass.
 */
namespace Caltania.Bim.Ids;

public static class IdsVerdicts
{
    /// <summary>
    /// Matched fails only for Prohibited, Unmatched passes only for Prohibited, and Unknown fails
    /// only for Required; any other outcome value gives Unsupported.
    /// </summary>
    public static IdsVerdict Of(
        Bim.Ids.V1.RequirementOutcome outcome,
        IdsCardinality cardinality) => outcome switch
    {
        Bim.Ids.V1.RequirementOutcome.Matched => cardinality == IdsCardinality.Prohibited ? IdsVerdict.Fail : IdsVerdict.Pass,
        Bim.Ids.V1.RequirementOutcome.Unmatched => cardinality == IdsCardinality.Prohibited ? IdsVerdict.Pass : IdsVerdict.Fail,
        Bim.Ids.V1.RequirementOutcome.Unknown => cardinality == IdsCardinality.Required ? IdsVerdict.Fail : IdsVerdict.Pass,
        _ => IdsVerdict.Unsupported
    };

    public static IdsVerdict Of(
        IdsSpecification specification,
        Bim.Ids.V1.SpecificationResult result)
    {
        // An Invalid status on the applicability or on any requirement is returned before every
        // other check, including the applicability test below.
        if (result.Applicability.Status == Bim.Ids.V1.ConditionStatus.Invalid)
            return IdsVerdict.Invalid;
        foreach (var requirement in result.Requirements)
        {
            if (requirement.Status == Bim.Ids.V1.ConditionStatus.Invalid)
                return IdsVerdict.Invalid;
        }
        // Any other applicability status, Checked included, gives Unsupported before cardinality
        // or outcomes are looked at.
        if (result.Applicability.Status != Bim.Ids.V1.ConditionStatus.Matched)
            return IdsVerdict.Unsupported;

        var unsupported = false;
        if (specification.Cardinality == IdsCardinality.Required
            && result.ApplicableCount == 0)
        {
            return IdsVerdict.Fail;
        }
        // A Prohibited specification is decided by the applicable count alone, and its requirement
        // outcomes are not examined.
        if (specification.Cardinality == IdsCardinality.Prohibited)
        {
            return result.ApplicableCount > 0
                ? IdsVerdict.Fail
                : IdsVerdict.Pass;
        }

        // Outcomes are paired by index with the specification's requirements, up to the shorter of
        // the two lists. The first Fail returns at once, while Unsupported is only remembered and
        // reported if no Fail follows.
        foreach (var element in result.Elements)
        {
            for (var i = 0; i < element.Outcomes.Count
                && i < specification.Requirements.Count; i++)
            {
                var verdict = Of(
                    element.Outcomes[i],
                    specification.Requirements[i].Cardinality);
                if (verdict == IdsVerdict.Fail) return IdsVerdict.Fail;
                unsupported |= verdict == IdsVerdict.Unsupported;
            }
        }

        return unsupported ? IdsVerdict.Unsupported : IdsVerdict.Pass;
    }

    public static IdsVerdict Of(
        IdsDocument? document,
        Bim.Ids.V1.IdsResults results)
    {
        if (document is null
            || results.FileStatus != Bim.Ids.V1.IdsFileStatus.Ok)
        {
            return IdsVerdict.Invalid;
        }

        // Specifications are paired by position up to the shorter list, so an empty pairing ends
        // as Pass.
        var verdicts = new List<IdsVerdict>();
        for (var i = 0;
            i < results.Specifications.Count
            && i < document.Specifications.Count;
            i++)
        {
            verdicts.Add(Of(document.Specifications[i], results.Specifications[i]));
        }

        if (verdicts.Contains(IdsVerdict.Invalid)) return IdsVerdict.Invalid;
        if (verdicts.Contains(IdsVerdict.Fail)) return IdsVerdict.Fail;
        return verdicts.Contains(IdsVerdict.Unsupported)
            ? IdsVerdict.Unsupported
            : IdsVerdict.Pass;
    }

    public static IdsVerdict OfRequirement(
        IdsSpecification specification,
        Bim.Ids.V1.SpecificationResult result,
        int requirement)
    {
        // Bounds are checked against result.Requirements only, so the specification must have at
        // least as many requirements for the indexing below.
        if (requirement < 0 || requirement >= result.Requirements.Count)
            throw new ArgumentOutOfRangeException(nameof(requirement));
        if (result.Requirements[requirement].Status
            == Bim.Ids.V1.ConditionStatus.Invalid)
        {
            return IdsVerdict.Invalid;
        }
        // Unlike the whole-specification overload, this one also requires the requirement's own
        // status to be Matched.
        if (result.Requirements[requirement].Status
                != Bim.Ids.V1.ConditionStatus.Matched
            || result.Applicability.Status
                != Bim.Ids.V1.ConditionStatus.Matched)
        {
            return IdsVerdict.Unsupported;
        }
        if (specification.Cardinality == IdsCardinality.Required
            && result.ApplicableCount == 0)
        {
            return IdsVerdict.Fail;
        }
        // Only a Fail verdict for this requirement's outcome changes the result; elements with too
        // few outcomes are skipped.
        foreach (var element in result.Elements)
        {
            if (requirement < element.Outcomes.Count
                && Of(
                    element.Outcomes[requirement],
                    specification.Requirements[requirement].Cardinality)
                    == IdsVerdict.Fail)
            {
                return IdsVerdict.Fail;
            }
        }
        return IdsVerdict.Pass;
    }
}
