using System;
using System.Collections.Generic;
using Caltania.Bim.Ids.V1;

namespace Caltania.Bim.Ids
{
    /// <summary>
    /// The fail/pass/unsupported/invalid mapping in one place: per element cardinality and
    /// outcome, per specification over its elements, and per file over its specifications.
    /// </summary>
    public static class IdsVerdicts
    {
        /// <summary>
        /// One element, one requirement: match is pass for required and optional and fail for
        /// prohibited, mismatch is its mirror, empty fails required and passes optional and
        /// prohibited, and any other outcome is unsupported.
        /// </summary>
        public static IdsVerdict Of(RequirementOutcome outcome, IdsCardinality cardinality)
        {
            switch (outcome)
            {
                case RequirementOutcome.Match:
                    // Example: Match with Prohibited is Fail, and Match with Optional is Pass.
                    return cardinality == IdsCardinality.Prohibited ? IdsVerdict.Fail : IdsVerdict.Pass;
                case RequirementOutcome.Mismatch:
                    return cardinality == IdsCardinality.Prohibited ? IdsVerdict.Pass : IdsVerdict.Fail;
                case RequirementOutcome.Empty:
                    // Empty fails only Required. An absent value satisfies Optional and
                    // Prohibited.
                    return cardinality == IdsCardinality.Required ? IdsVerdict.Fail : IdsVerdict.Pass;
                default:
                    return IdsVerdict.Unsupported;
            }
        }

        /// <summary>
        /// A specification: invalid when its applicability or any requirement is invalid,
        /// unsupported when its applicability was not checked. Required fails with no applicable
        /// element and prohibited fails with any; otherwise every requirement must pass on every
        /// element, and an unsupported outcome turns an otherwise-passing specification
        /// unsupported.
        /// </summary>
        public static IdsVerdict Of(IdsSpecification specification, SpecificationResult result)
        {
            // The Invalid checks come first, so an invalid facet wins even when applicability was
            // not checked.
            if (result.Applicability.Status == ConditionStatus.Invalid) return IdsVerdict.Invalid;
            foreach (var state in result.Requirements)
            {
                if (state.Status == ConditionStatus.Invalid) return IdsVerdict.Invalid;
            }
            // This is tested before any count, so an unchecked applicability never fails on
            // cardinality.
            if (result.Applicability.Status != ConditionStatus.Checked) return IdsVerdict.Unsupported;

            bool unsupported = false;
            // Required with no applicable element fails without looking at requirement outcomes.
            if (specification.Cardinality == IdsCardinality.Required && result.ApplicableCount == 0)
            {
                return IdsVerdict.Fail;
            }
            // Prohibited is decided by the applicable count alone. Element outcomes are not
            // consulted.
            if (specification.Cardinality == IdsCardinality.Prohibited)
            {
                return result.ApplicableCount > 0 ? IdsVerdict.Fail : IdsVerdict.Pass;
            }
            foreach (var element in result.Elements)
            {
                // Outcomes and requirements are paired by position, and extra entries on either
                // side are ignored.
                for (int i = 0; i < element.Outcomes.Count && i < specification.Requirements.Count; i++)
                {
                    var verdict = Of(element.Outcomes[i], specification.Requirements[i].Cardinality);
                    // The first Fail returns immediately, so a Fail outranks Unsupported outcomes
                    // seen earlier or later.
                    if (verdict == IdsVerdict.Fail) return IdsVerdict.Fail;
                    unsupported |= verdict == IdsVerdict.Unsupported;
                }
            }
            return unsupported ? IdsVerdict.Unsupported : IdsVerdict.Pass;
        }

        /// <summary>
        /// The whole file: invalid if any specification is invalid, fail if any fails, otherwise
        /// unsupported when any specification is unsupported and pass when all pass. A missing
        /// document or results that were not checked map to invalid.
        /// </summary>
        public static IdsVerdict Of(IdsDocument document, IdsResults results)
        {
            // A refused or otherwise unchecked results document is Invalid even when a document
            // exists.
            if (document == null || results.FileStatus != IdsFileStatus.Checked) return IdsVerdict.Invalid;
            var verdicts = new List<IdsVerdict>();
            // The lists are paired by position up to the shorter one. With no specifications, the
            // file verdict is Pass.
            for (int i = 0; i < results.Specifications.Count && i < document.Specifications.Count; i++)
            {
                verdicts.Add(Of(document.Specifications[i], results.Specifications[i]));
            }
            // The priority is Invalid, then Fail, then Unsupported, then Pass.
            if (verdicts.Contains(IdsVerdict.Invalid)) return IdsVerdict.Invalid;
            if (verdicts.Contains(IdsVerdict.Fail)) return IdsVerdict.Fail;
            return verdicts.Contains(IdsVerdict.Unsupported) ? IdsVerdict.Unsupported : IdsVerdict.Pass;
        }

        /// <summary>
        /// One requirement across the applicable elements of a specification. An invalid
        /// requirement is invalid; an unchecked requirement or applicability is unsupported.
        /// Required over an empty applicable set fails; otherwise the requirement fails when it
        /// fails on any element and passes else. A <paramref name="requirement"/> index outside
        /// the result's requirements is a caller bug.
        /// </summary>
        public static IdsVerdict OfRequirement(IdsSpecification specification, SpecificationResult result,
            int requirement)
        {
            // The unsigned cast rejects negative indexes in the same comparison, since -1 becomes
            // 4294967295.
            if ((uint)requirement >= (uint)result.Requirements.Count)
            {
                throw new ArgumentOutOfRangeException("requirement");
            }
            if (result.Requirements[requirement].Status == ConditionStatus.Invalid) return IdsVerdict.Invalid;
            // Unsupported is decided before the Required count check, mirroring the specification
            // verdict.
            if (result.Requirements[requirement].Status != ConditionStatus.Checked
                || result.Applicability.Status != ConditionStatus.Checked)
            {
                return IdsVerdict.Unsupported;
            }
            if (specification.Cardinality == IdsCardinality.Required && result.ApplicableCount == 0)
            {
                return IdsVerdict.Fail;
            }
            foreach (var element in result.Elements)
            {
                // An element with too few outcomes is skipped for this requirement rather than
                // counted as a failure.
                if (requirement < element.Outcomes.Count
                    && Of(element.Outcomes[requirement], specification.Requirements[requirement].Cardinality)
                        == IdsVerdict.Fail)
                {
                    return IdsVerdict.Fail;
                }
            }
            return IdsVerdict.Pass;
        }
    }
}
