/*
 * Evaluates one IDS specification against an indexed model and builds its result. Check copies the
 * requirement statuses and settles the applicability status first. It then gathers candidate
 * elements, keeps those that match every applicability facet, and scores each requirement for each
 * element through the shared IdsValidator. When a found-values collector is supplied, failing
 * requirements also record what was found on the element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caltania.Bim.Ids;
using Caltania.Bim.Ids.V1;
using Resources;

namespace App.Xml;

internal sealed class SpecificationChecker
{
	private ModelIndex _model;

	private IdsLimits _limits;

	private IdsFoundValues? _found;

	private readonly IdsValidator _validator;

	public SpecificationChecker(ModelIndex model, IdsLimits limits, IdsFoundValues? found = null)
	{
		_model = model;
		_limits = limits;
		_found = found;
		_validator = new IdsValidator(_model);
	}

	public SpecificationResult Check(IdsSpecification s)
	{
		SpecificationResult specificationResult = new SpecificationResult
		{
			Index = s.Index,
			SchemaMatches = s.IfcVersions.Contains(_model.IfcSchema, StringComparer.OrdinalIgnoreCase)
		};
		foreach (IdsFacet requirement in s.Requirements)
		{
			specificationResult.Requirements.Add(new ConditionState
			{
				Status = requirement.Status,
				Reason = requirement.Reason
			});
		}
		ConditionStatus status = s.ApplicabilityStatus;
		string text = s.ApplicabilityReason;
		// A specification whose entity facet matches any name in the IfcTables set is marked
		// Unsupported before any element is examined.
		if (status == ConditionStatus.Checked && HasUnsupportedEntity(s))
		{
			status = ConditionStatus.Unsupported;
			text = StringTable.rw();
		}
		specificationResult.Applicability = new ConditionState
		{
			Status = status,
			Reason = text
		};
		// Any status other than Checked returns with no elements and with ApplicableCount left at
		// its default.
		if (status != ConditionStatus.Checked)
		{
			return specificationResult;
		}
		List<ElementView> list = new List<ElementView>();
		foreach (ElementView element in GetCandidates(s))
		{
			if (!IsApplicable(s, element))
			{
				continue;
			}
			// One applicable element whose class is in the IfcTables set makes the whole
			// specification Unsupported and discards the elements already collected.
			if (IfcTables.IsSupportedEntity(element.IfcClass))
			{
				specificationResult.Applicability = new ConditionState
				{
					Status = ConditionStatus.Unsupported,
					Reason = StringTable.rw()
				};
				return specificationResult;
			}
			list.Add(element);
		}
		specificationResult.ApplicableCount = list.Count;
		int? maxOccurs = s.MaxOccurs;
		int num = 0;
		// This is true only when MaxOccurs is set to zero; a null MaxOccurs gives false. A
		// prohibited specification reports every requirement as Unsupported without running the
		// validator.
		bool prohibited = (maxOccurs.GetValueOrDefault() == num) & maxOccurs.HasValue;
		foreach (ElementView item in list)
		{
			// The cap counts emitted results, not applicable elements, so ApplicableCount can
			// exceed Elements.Count through truncation or through elements skipped below for
			// having no key.
			if (specificationResult.Elements.Count >= _limits.MaxElementsPerSpecification)
			{
				specificationResult.ElementsTruncated = true;
				break;
			}
			string? text2 = GetResultKey(item);
			if (text2 == null)
			{
				continue;
			}
			// A class or category that fails the identifier check is blanked, not dropped; for
			// example, "IfcWall" fails the uppercase-only check and becomes empty.
			ElementResult elementResult = new ElementResult
			{
				Key = text2,
				ClassUncertain = item.ClassUncertain,
				IfcClass = (IsValidIdentifier(item.IfcClass, isUpperIdentifier: true) ? item.IfcClass : string.Empty),
				Category = (IsValidIdentifier(item.Category, isUpperIdentifier: false) ? item.Category : string.Empty)
			};
			ElementFound? elementFound = null;
			for (int index = 0; index < s.Requirements.Count; index++)
			{
				IdsFacet requirement = s.Requirements[index];
				RequirementOutcome outcome = requirement.Status != ConditionStatus.Checked || prohibited
					? RequirementOutcome.Unsupported
					: _validator.CheckFacet(requirement, item);
				elementResult.Outcomes.Add(outcome);
				if (_found != null && IdsVerdicts.Of(outcome, requirement.Cardinality) == IdsVerdict.Fail)
				{
					FoundValue? foundValue = _validator.GetFoundValue(requirement, item, outcome);
					if (foundValue != null)
					{
						foundValue.Requirement = index;
						// ElementFound is created on the first recorded value, so an element with
						// no recordable failing requirement adds nothing to the collector.
						if (elementFound == null)
						{
							elementFound = new ElementFound
							{
								Specification = s.Index,
								Key = text2
							};
						}
						elementFound.Found.Add(foundValue);
					}
				}
			}
			specificationResult.Elements.Add(elementResult);
			if (elementFound != null)
			{
				_found!.Elements.Add(elementFound);
			}
		}
		return specificationResult;
	}

	private IEnumerable<ElementView> GetCandidates(IdsSpecification spec)
	{
		// An empty applicability list makes the specification apply to nothing, even though
		// IsApplicable would accept every element.
		if (spec.Applicability.Count == 0)
		{
			return Array.Empty<ElementView>();
		}
		// For a non-default schema with a plain entity name, only elements of exactly that class
		// are scanned; otherwise every element is scanned and the facets filter them.
		if (!_model.IsDefaultSchema)
		{
			IdsEntityFacet? idsEntityFacet = spec.Applicability.OfType<IdsEntityFacet>().FirstOrDefault();
			IdsSimpleValue? idsSimpleValue;
			if (idsEntityFacet != null && (idsSimpleValue = idsEntityFacet.Name as IdsSimpleValue) != null)
			{
				return _model.GetElementsByClass(idsSimpleValue.Text);
			}
		}
		return _model.Elements;
	}

	private bool IsApplicable(IdsSpecification spec, ElementView element)
	{
		foreach (IdsFacet applicability in spec.Applicability)
		{
			if (_validator.CheckFacet(applicability, element) != RequirementOutcome.Match)
			{
				return false;
			}
		}
		return true;
	}

	private static bool HasUnsupportedEntity(IdsSpecification spec)
	{
		foreach (IdsEntityFacet item in spec.Applicability.OfType<IdsEntityFacet>())
		{
			foreach (string item2 in IfcTables.GetSupportedEntities())
			{
				if (IdsMatcher.MatchesText(item.Name, item2))
				{
					return true;
				}
			}
		}
		return false;
	}

	private static string? GetResultKey(ElementView element)
	{
		if (IsValidKey(element.Key))
		{
			return element.Key;
		}
		// A Key that fails validation falls back to a prefixed LocalId; if LocalId is empty or the
		// prefixed form is invalid, the element gets no key and Check skips it.
		string text = StringTable.lJ() + element.LocalId;
		if (element.LocalId.Length <= 0 || !IsValidKey(text))
		{
			return null;
		}
		return text;
	}

	private static bool IsValidKey(string value)
	{
		int length = value.Length;
		// A key must be 1 to 128 ASCII letters, digits or listed punctuation marks; for example,
		// "a b" fails on the space.
		if (length > 128 || length == 0)
		{
			return false;
		}
		foreach (char c in value)
		{
			bool allowed = (c >= 'A' && c <= 'Z')
				|| (c >= 'a' && c <= 'z')
				|| (c >= '0' && c <= '9')
				|| c == '{' || c == '}' || c == '_' || c == ':'
				|| c == '#' || c == '$' || c == '-' || c == '.';
			if (!allowed)
			{
				return false;
			}
		}
		return true;
	}

	private static bool IsValidIdentifier(string value, bool isUpperIdentifier)
	{
		// Unlike IsValidKey, this check passes an empty value, so an empty class or category is
		// kept as it is.
		if (value.Length > 128)
		{
			return false;
		}
		foreach (char c in value)
		{
			bool allowed = isUpperIdentifier
				? (c >= 'A' && c <= 'Z') || c == '_' || (c >= '0' && c <= '9')
				: (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || c == '_' || (c >= '0' && c <= '9') || c == '-' || c == '.';
			if (!allowed)
			{
				return false;
			}
		}
		return true;
	}
}
