/*
 * Evaluates inventory rules against Python-style values (PyValue) taken from one inventory section
 * and returns a RuleOutput with findings plus checked and ok counts. EvaluateByKind first gets the
 * section items through SelectSection, then hands them to the threshold, presence, unique,
 * warnings or count evaluator according to rule.Kind. For threshold rules, each in-scope item is
 * measured (MeasureValue) and judged against the applicable variants of a parameter (Judge,
 * Classify). Items with identical outcome keys are merged into pending findings, which are then
 * built into Finding objects with formatted quantities and norm references. Conditions are
 * tri-state: null means undecided, and most callers count it as false.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Numerics;
using Resources;
using Caltania.Rules.Engine;
using Caltania.Rules.Engine.Inventory;
using Caltania.Rules.Engine.Market;
using Caltania.Rules.Engine.Py;

namespace Annotations3;

/// <summary>
/// Holds no mutable state of its own; everything that varies per run comes in through RuleRun.
/// </summary>
static class RuleEvaluator
{
	public const string Pass = "pass";

	public const string Fail = "fail";

	public const string Split = "split";

	public const string Unknown = "unknown";

	public const string NoVariant = "no-variant";

	private const string SeverityKey = "severity";

	private const string TextKey = "text";

	private const string Ellipsis = "…";

	/// <summary>
	/// Walks a dot-separated path through nested dicts. It returns None as soon as a step reaches
	/// None, a non-dict or a missing key, so a bad path gives None instead of an exception.
	/// Example: "a.b" on {"a": {"b": 3}} yields 3, while on {"a": 5} it yields None because 5 is
	/// not a dict. An empty path splits into one empty part, so the lookup uses that empty key.
	/// </summary>
	public static PyValue Lookup(PyValue source, string path)
	{
		PyValue current = source;
		string[] parts = path.Split('.');
		foreach (string part in parts)
		{
			if (current.IsNone)
			{
				return PyValue.None;
			}
			PyValue next;
			if (current.Kind != PyKind.Dict || !current.AsDict.TryGet(part, out next))
			{
				return PyValue.None;
			}
			current = next;
		}
		return current;
	}

	/// <summary>
	/// None, a string that is empty after PyText.Strip, and an empty list are blank. Numbers, bools
	/// and dicts are never blank, even an empty dict, so 0 and False count as present.
	/// </summary>
	private static bool IsBlank(PyValue value)
	{
		return value.Kind switch
		{
			PyKind.None => true, 
			PyKind.Str => PyText.Strip(value.AsStr).Length == 0, 
			PyKind.List => value.AsList.Count == 0, 
			_ => false, 
		};
	}

	/// <summary>
	/// Returns true or false when the operator applies. It returns null when the value cannot be
	/// judged (None for most operators, a non-list for the list-size pair, an unorderable pair for
	/// the ordering operators) or when the token is not recognised. Only the blankness pair and the
	/// list-size pair are tested before the None guard, so only they can yield a result for None.
	/// </summary>
	public static bool? EvaluateOperator(string op, PyValue value, PyValue expected)
	{
		if (op == StringTable.aFt())
		{
			return IsBlank(value);
		}
		if (op == StringTable.aFU())
		{
			return !IsBlank(value);
		}
		// Both accept only lists. The first is true for an empty list and the second for a
		// non-empty one. Any other kind, None included, gives null rather than false.
		if (op == StringTable.Nw() || op == StringTable.aFu())
		{
			if (value.Kind != PyKind.List)
			{
				return null;
			}
			return op == StringTable.Nw() ? (value.AsList.Count == 0) : (value.AsList.Count > 0);
		}
		// Every operator below this point sees a non-None value.
		if (value.IsNone)
		{
			return null;
		}
		// True only for a real Bool holding true; an Int 1 or a non-empty string gives false, not
		// null.
		if (op == StringTable.JQ())
		{
			return value.Kind == PyKind.Bool && value.AsBool;
		}
		if (op == StringTable.Jp())
		{
			return value.Kind == PyKind.Bool && !value.AsBool;
		}
		if (op == StringTable.aFV())
		{
			return PyValue.PyEquals(value, PyValue.Int(BigInteger.Zero));
		}
		if (op == StringTable.aFv())
		{
			// When PyCompare cannot order the value against integer 0, IsGreater returns null and
			// this operator throws. The four ordering operators below return null in the same
			// situation.
			return IsGreater(value, PyValue.Int(BigInteger.Zero)) ?? throw PyException.A(StringTable.aFz());
		}
		if (op == StringTable.aFW())
		{
			return PyValue.PyEquals(value, expected);
		}
		if (op == StringTable.aFw())
		{
			return !PyValue.PyEquals(value, expected);
		}
		// Argument order is reversed on purpose for Contains: expected is the container and the
		// looked-up value is the item, so this tests value-in-expected. Contains can throw for
		// some kinds.
		if (op == StringTable.ResourceString57())
		{
			return Contains(expected, value);
		}
		if (op == StringTable.aFZ())
		{
			return !Contains(expected, value);
		}
		if (op == StringTable.aFX() || op == StringTable.aFx() || op == StringTable.aFY() || op == StringTable.aFy())
		{
			// PyCompare has two special results. A null result becomes an undecided null, while
			// int.MinValue makes all four ordering operators false.
			int? order = PyValue.PyCompare(value, expected);
			if (!order.HasValue)
			{
				return null;
			}
			if (order.Value == int.MinValue)
			{
				return false;
			}
			if (op == StringTable.aFX())
			{
				return order.Value < 0;
			}
			if (op == StringTable.aFx())
			{
				return order.Value <= 0;
			}
			if (op == StringTable.aFY())
			{
				return order.Value > 0;
			}
			return order.Value >= 0;
		}
		// An unrecognised operator yields null, which callers using GetValueOrDefault treat as
		// false.
		return null;
	}

	/// <summary>
	/// Maps PyCompare the same way the ordering operators do. IsGreater returns null when PyCompare
	/// gives null, false when it gives int.MinValue, and otherwise whether left is greater.
	/// </summary>
	private static bool? IsGreater(PyValue left, PyValue right)
	{
		int? order = PyValue.PyCompare(left, right);
		if (!order.HasValue)
		{
			return null;
		}
		if (order.Value == int.MinValue)
		{
			return false;
		}
		return order.Value > 0;
	}

	/// <summary>
	/// A container that is not Truthy returns false before the kind switch, so an empty string
	/// container does not throw even for a non-string item. Lists match any element by PyEquals.
	/// Dicts match only string keys, and any other item kind gives false. Non-empty containers of
	/// any other kind throw.
	/// </summary>
	private static bool Contains(PyValue container, PyValue item)
	{
		if (!container.Truthy)
		{
			return false;
		}
		switch (container.Kind)
		{
		case PyKind.List:
			return container.AsList.Any((PyValue element) => PyValue.PyEquals(element, item));
		case PyKind.Str:
			if (item.Kind != PyKind.Str)
			{
				throw PyException.A(StringTable.afA());
			}
			// Ordinal, case-sensitive substring test, so "ab" is found in "xaby" but not in
			// "xAby".
			return container.AsStr.IndexOf(item.AsStr, StringComparison.Ordinal) >= 0;
		case PyKind.Dict:
			if (item.Kind == PyKind.Str)
			{
				return container.AsDict.ContainsKey(item.AsStr);
			}
			return false;
		default:
			throw PyException.A(StringTable.afa());
		}
	}

	/// <summary>
	/// A Fact is checked first, so it wins when both Fact and Field are set. When Op is missing,
	/// the StringTable.iX() token is used. Judge passes a null item, so field conditions then read
	/// None, and any operator that checks for None returns null.
	/// </summary>
	public static bool? EvaluateCondition(Condition condition, PyValue item, RuleRun run)
	{
		if (condition.Fact != null)
		{
			return EvaluateOperator(condition.Op ?? StringTable.iX(), run.Fact(condition.Fact), condition.Value);
		}
		if (condition.Field != null)
		{
			return EvaluateOperator(condition.Op ?? StringTable.iX(), (item == null) ? PyValue.None : Lookup(item, condition.Field), condition.Value);
		}
		// A condition with neither fact nor field is undecided.
		return null;
	}

	/// <summary>
	/// Only the offset path of MeasureValue uses this. A present but non-numeric offset throws
	/// instead of returning null.
	/// </summary>
	private static double ToDouble(PyValue value)
	{
		if (!value.IsNumber)
		{
			throw PyException.A(StringTable.afB());
		}
		return value.AsDouble;
	}

	/// <summary>
	/// A named measure resolves the item's Link field to a level and computes level − origin, plus
	/// an optional offset field. Example: levels {"L2": 6.0}, origin 0.5, link "L2" and offset 0.3
	/// give 5.8 before AcceptMeasure. Without a named measure, a plain field is read. Either path
	/// ends in AcceptMeasure, which may still return null.
	/// </summary>
	public static double? MeasureValue(MeasureDef measure, PyValue item, RuleRun run)
	{
		if (measure.Named != null)
		{
			NamedMeasure namedMeasure = run.Market().Schema.NamedMeasures[measure.Named];
			var (levels, origin) = run.Levels(namedMeasure);
			PyValue link = Lookup(item, namedMeasure.Link);
			// A link that is not a string, an unknown level key, or a missing origin means no
			// measurement (null), not an error.
			if (link.Kind != PyKind.Str || !levels.TryGetValue(link.AsStr, out var level) || !origin.HasValue)
			{
				return null;
			}
			double value = level - origin.Value;
			if (measure.OffsetField != null)
			{
				PyValue offset = Lookup(item, measure.OffsetField);
				// A None offset leaves the item unmeasured rather than treating the offset as
				// zero.
				if (offset.IsNone)
				{
					return null;
				}
				value += ToDouble(offset);
			}
			return AcceptMeasure(measure, value);
		}
		PyValue field = Lookup(item, measure.Field ?? StringTable.iX());
		// Only Int and Float kinds are measured; any other kind returns null.
		if (!(field.Kind is PyKind.Int or PyKind.Float))
		{
			return null;
		}
		return AcceptMeasure(measure, field.AsDouble);
	}

	/// <summary>
	/// Filters the value before converting it to base units. An Accept of StringTable.aFv(), the
	/// token that EvaluateOperator treats as greater-than-zero, rejects values ≤ 0.
	/// StringTable.afb() rejects values &lt; 0, and PlausibleMin rejects anything below it.
	/// Example: with the aFv token, a value of 0.0 gives null. Units.ToBase can also return null.
	/// </summary>
	private static double? AcceptMeasure(MeasureDef measure, double value)
	{
		if (measure.Accept == StringTable.aFv() && value <= 0.0)
		{
			return null;
		}
		if (measure.Accept == StringTable.afb() && value < 0.0)
		{
			return null;
		}
		if (measure.PlausibleMin.HasValue && value < measure.PlausibleMin.Value)
		{
			return null;
		}
		return Units.ToBase(value, measure.Unit);
	}

	/// <summary>
	/// Converts the variant limit into base units; a failed conversion becomes 0.0 through
	/// GetValueOrDefault.
	/// </summary>
	public static double VariantValue(Variant variant)
	{
		return Units.ToBase(variant.Value, variant.Unit).GetValueOrDefault();
	}

	/// <summary>
	/// Decides whether the measured value meets the limit using a 1e-6 tolerance. JW variants need
	/// measured ≥ limit, and all others need measured ≤ limit. A non-strict phrase widens the check
	/// by 1e-6 in the value's favour, and the strict phrase narrows it by 1e-6. Example: with an
	/// upper limit of 2.0, a non-strict check accepts 2.0000005, while a strict check rejects
	/// 1.9999995 because it needs &lt; 1.999999.
	/// </summary>
	private static string Classify(Variant variant, double measured, string bound)
	{
		double limit = VariantValue(variant);
		bool strict = variant.Phrase == StringTable.afC();
		bool satisfied = ((!(variant.Compare == StringTable.JW())) ? ((!strict) ? (measured <= limit + 1E-06) : (measured < limit - 1E-06)) : ((!strict) ? (measured >= limit - 1E-06) : (measured > limit + 1E-06)));
		// Under bound afc(), a JW variant can only end as Nn() or ResourceString24(), and other
		// variants as ResourceString24() or NN(). KH() mirrors this mapping. Any other bound maps
		// satisfied to NN() and unsatisfied to Nn().
		if (bound == StringTable.afc())
		{
			if (variant.Compare == StringTable.JW())
			{
				if (!satisfied)
				{
					return StringTable.Nn();
				}
				return StringTable.ResourceString24();
			}
			if (!satisfied)
			{
				return StringTable.ResourceString24();
			}
			return StringTable.NN();
		}
		if (bound == StringTable.KH())
		{
			if (variant.Compare == StringTable.JW())
			{
				if (!satisfied)
				{
					return StringTable.ResourceString24();
				}
				return StringTable.NN();
			}
			if (!satisfied)
			{
				return StringTable.Nn();
			}
			return StringTable.ResourceString24();
		}
		if (!satisfied)
		{
			return StringTable.Nn();
		}
		return StringTable.NN();
	}

	/// <summary>
	/// Sorts by one signed key: the limit for non-JW variants and the negated limit for JW ones.
	/// Example: non-JW limits 3 and 1 plus a JW limit 2 give keys 3, 1 and −2, so the order is JW
	/// 2, then 1, then 3. OrderBy is stable, so equal keys keep their input order.
	/// </summary>
	public static List<Variant> SortVariants(IEnumerable<Variant> variants)
	{
		return variants.OrderBy((Variant variant) => (!(variant.Compare == StringTable.JW())) ? VariantValue(variant) : (0.0 - VariantValue(variant))).ToList();
	}

	/// <summary>
	/// A variant is applicable unless one of its When conditions is definitely false. Conditions
	/// run with no item, so only facts can decide them. Undecided fact names are collected. If no
	/// variant applies, the verdict is afD(). If all applicable variants classify to the same
	/// label, that label wins with a deciding variant from the sorted list. Otherwise the verdict
	/// is afd() with the distinct undecided facts. Example: labels NN() and Nn() together give
	/// afd().
	/// </summary>
	public static Verdict Judge(Param param, double measured, string bound, RuleRun run)
	{
		List<Variant> applicable = new List<Variant>();
		List<string> undecidedFacts = new List<string>();
		foreach (Variant variant in param.Variants)
		{
			List<bool?> results = variant.When.Select((Condition condition) => EvaluateCondition(condition, null, run)).ToList();
			if (!results.Any((bool? result) => result == false))
			{
				applicable.Add(variant);
				for (int i = 0; i < variant.When.Count; i++)
				{
					if (!results[i].HasValue)
					{
						string fact = variant.When[i].Fact;
						// Undecided field conditions and empty fact names are not reported as
						// missing facts.
						if (fact != null && fact.Length > 0)
						{
							undecidedFacts.Add(fact);
						}
					}
				}
			}
		}
		if (applicable.Count == 0)
		{
			return new Verdict(StringTable.afD(), null, Array.Empty<Variant>(), null);
		}
		HashSet<string> labels = new HashSet<string>(applicable.Select((Variant variant) => Classify(variant, measured, bound)), StringComparer.Ordinal);
		List<string> missingFacts = undecidedFacts.Distinct(StringComparer.Ordinal).ToList();
		List<Variant> sorted = SortVariants(applicable);
		if (labels.Count == 1 && labels.Contains(StringTable.NN()))
		{
			// NN() and ResourceString24() take the first sorted variant, while Nn() takes the
			// last.
			return new Verdict(StringTable.NN(), sorted[0], applicable);
		}
		if (labels.Count == 1 && labels.Contains(StringTable.Nn()))
		{
			return new Verdict(StringTable.Nn(), sorted[sorted.Count - 1], applicable);
		}
		if (labels.Count == 1 && labels.Contains(StringTable.ResourceString24()))
		{
			return new Verdict(StringTable.ResourceString24(), sorted[0], applicable);
		}
		// Missing facts are attached only to this disagreement verdict; unanimous verdicts drop
		// them.
		return new Verdict(StringTable.afd(), null, applicable, missingFacts);
	}

	/// <summary>
	/// ANDs the conditions and stops at the first definite failure, returning an empty missing
	/// list. A measure condition that cannot be measured does not fail; its Missing names are added
	/// and evaluation goes on. That is how ok=true can come with a non-empty missing list, which
	/// EvaluateRule turns into a no-data finding. Plain conditions treat null as failure.
	/// </summary>
	public static (bool ok, IReadOnlyList<string> missing) EvaluateConditions(IReadOnlyList<Condition> conditions, PyValue item, RuleRun run)
	{
		List<string> missing = new List<string>();
		foreach (Condition condition in conditions)
		{
			if (condition.Measure != null)
			{
				double? measured = MeasureValue(condition.Measure, item, run);
				if (!measured.HasValue)
				{
					missing.AddRange(condition.Missing);
					continue;
				}
				// Measured conditions are judged against the variants of condition.Param. Only
				// Nn() and afD() exclude the item, so NN(), ResourceString24() and afd() keep it
				// in scope.
				string label = Judge(run.Market().Params[condition.Param ?? StringTable.iX()], measured.Value, condition.Measure.Bound, run).GetLabel();
				if (label == StringTable.Nn() || label == StringTable.afD())
				{
					return (ok: false, missing: Array.Empty<string>());
				}
			}
			else if (!EvaluateCondition(condition, item, run).GetValueOrDefault())
			{
				return (ok: false, missing: Array.Empty<string>());
			}
		}
		return (ok: true, missing: missing);
	}

	/// <summary>
	/// Collects the Ref of each variant of every parameter named in the scope conditions, with null
	/// refs kept. EvaluateRule requires all of these to be in state agd() before a passing item
	/// counts as ok.
	/// </summary>
	private static List<string> ScopeRefs(Rule rule, RuleRun run)
	{
		List<string> refs = new List<string>();
		if (rule.Scope != null)
		{
			foreach (Condition condition in rule.Scope.Where)
			{
				if (condition.Param != null)
				{
					refs.AddRange(run.Market().Params[condition.Param].Variants.Select((Variant variant) => variant.Ref));
				}
			}
		}
		return refs;
	}

	/// <summary>
	/// Builds an ordinal dictionary; a later pair with the same key overwrites an earlier one.
	/// </summary>
	private static Dictionary<string, string> Map(params (string key, string value)[] pairs)
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>(StringComparer.Ordinal);
		foreach (var (key, value) in pairs)
		{
			dictionary[key] = value;
		}
		return dictionary;
	}

	/// <summary>
	/// Each placeholder name found in the label text is looked up as a path on the item. If any
	/// value is blank and LabelBare exists, LabelBare is rendered without values. Otherwise Label
	/// is rendered, with None shown as StringTable.iX() and other values, blank ones included, as
	/// PyStr.
	/// </summary>
	public static string RenderLabel(Rule rule, PyValue item, RuleRun run)
	{
		Texts texts = run.Texts();
		if (rule.Label == null)
		{
			return StringTable.iX();
		}
		Dictionary<string, PyValue> placeholders = PyText.Placeholders(texts.Get(rule.Label)).ToDictionary((string name) => name, (string name) => Lookup(item, name), StringComparer.Ordinal);
		if (placeholders.Values.Any(IsBlank) && rule.LabelBare != null)
		{
			return texts.Render(rule.LabelBare);
		}
		return texts.Render(rule.Label, placeholders.ToDictionary((KeyValuePair<string, PyValue> pair) => pair.Key, delegate(KeyValuePair<string, PyValue> pair)
		{
			PyValue value = pair.Value;
			return (!value.IsNone) ? value.PyStr() : StringTable.iX();
		}, StringComparer.Ordinal));
	}

	/// <summary>
	/// Only the first run.MaxElements() items are considered, and items whose identity key is None
	/// are skipped. The list can therefore be shorter than the cap, and Finding.Count, computed
	/// elsewhere, can exceed its length.
	/// </summary>
	public static IReadOnlyList<ElementRef> BuildElements(Rule rule, IReadOnlyList<PyValue> items, RuleRun run)
	{
		InventorySchema.IdentityDef identity = run.Market().Schema.Identity;
		List<ElementRef> elements = new List<ElementRef>();
		foreach (PyValue item in items.Take(run.MaxElements()))
		{
			PyValue key = Lookup(item, identity.Key);
			if (!key.IsNone)
			{
				PyValue number = Lookup(item, identity.Number);
				elements.Add(new ElementRef(key.PyStr(), number.IsNone ? StringTable.iX() : number.PyStr(), RenderLabel(rule, item, run)));
			}
		}
		return elements;
	}

	private static NormRef MakeNorm(RuleRun run, string reference)
	{
		if (reference == null)
		{
			return null;
		}
		var (code, label) = run.Market().RequirementLabel(reference);
		return new NormRef(code, label);
	}

	/// <summary>
	/// Fact keys known to the market are rendered through their label. Unknown keys are rendered as
	/// given. Duplicates after rendering are dropped, keeping first-occurrence order.
	/// </summary>
	private static IReadOnlyList<string> RenderMissing(RuleRun run, IEnumerable<string> facts)
	{
		List<string> rendered = new List<string>();
		foreach (string fact in facts)
		{
			string label = (run.Market().Facts.TryGetValue(fact, out var factDef) ? factDef.Label : fact);
			rendered.Add(run.Texts().Render(label));
		}
		return rendered.Distinct(StringComparer.Ordinal).ToList();
	}

	private static string FormatQuantity(Param param, int digits, RuleRun run, double? value, bool withCompanion = false)
	{
		if (!value.HasValue)
		{
			return StringTable.iX();
		}
		return run.Texts().Quantity(value.Value, param.DisplayUnit, digits, withCompanion);
	}

	/// <summary>
	/// Adds decimals until the measured value no longer prints the same as zero or as the
	/// requirement. When measured equals required within 1e-6, the plain text is returned at once.
	/// Example: with Digits 1, if 2.04 and a required 2.0 print alike, it retries at 2 digits,
	/// stops when the texts differ, and leaves digits at 3. Because of the trailing increment, the
	/// companion format uses digits − 1.
	/// </summary>
	private static string FormatMeasured(Param param, RuleRun run, double? measured, double? required)
	{
		if (!measured.HasValue)
		{
			return StringTable.iX();
		}
		string text = FormatQuantity(param, param.Digits, run, measured);
		// For reciprocal display units the zero comparison is not made, and the iX text goes into
		// the set instead.
		string zeroText = (Units.Of(param.DisplayUnit).Reciprocal ? StringTable.iX() : FormatQuantity(param, param.Digits, run, Units.ToBase(0.0, param.DisplayUnit).GetValueOrDefault()));
		HashSet<string> ambiguous = new HashSet<string>(StringComparer.Ordinal) { zeroText };
		if (required.HasValue)
		{
			ambiguous.Add(FormatQuantity(param, param.Digits, run, required));
		}
		if (required.HasValue && Math.Abs(measured.Value - required.Value) <= 1E-06)
		{
			return text;
		}
		int digits = param.Digits + 1;
		// Stops at 6 digits or for a near-zero value, so the text may still match an entry in the
		// set.
		while (ambiguous.Contains(text) && Math.Abs(measured.Value) > 1E-06 && digits <= 6)
		{
			text = FormatQuantity(param, digits, run, measured);
			digits++;
		}
		if (Units.Of(param.DisplayUnit).Companion != null)
		{
			return FormatQuantity(param, digits - 1, run, measured, withCompanion: true);
		}
		return text;
	}

	/// <summary>
	/// Converts a base value to the report unit and rounds it to one more decimal than Digits, so
	/// Digits 2 gives 3 decimals. Null means the value is missing or the unit cannot be converted.
	/// </summary>
	private static double? ToReportUnit(string unit, int digits, double? value)
	{
		if (!value.HasValue)
		{
			return null;
		}
		double? converted = Units.FromBase(value.Value, unit);
		if (!converted.HasValue)
		{
			return null;
		}
		return PyNumber.Round(converted.Value, digits + 1);
	}

	/// <summary>
	/// Each part is the compare word from the primary texts, or iX if it is unknown, joined with
	/// the formatted limit and stripped. A labelled variant also renders its label with placeholder
	/// ha() set to the first numeric When value, shown with 0 digits. The parts are joined with
	/// jI().
	/// </summary>
	private static string DescribeVariants(Param param, IReadOnlyList<Variant> variants, RuleRun run)
	{
		Texts texts = run.Texts();
		List<string> parts = new List<string>();
		foreach (Variant variant in variants)
		{
			string compareText = (texts.Primary.Compare.TryGetValue(variant.Compare, out var value) ? value : StringTable.iX());
			string text = PyText.Strip(compareText + StringTable.ResourceString21() + FormatQuantity(param, param.Digits, run, VariantValue(variant)));
			if (variant.Label != null)
			{
				PyValue conditionValue = variant.When.Select((Condition condition) => condition.Value).FirstOrDefault((PyValue candidate) => candidate.IsNumber);
				string number = ((conditionValue == null) ? StringTable.iX() : texts.Number(conditionValue.AsDouble, 0));
				text = text + StringTable.ResourceString21() + texts.Render(variant.Label, Map((StringTable.ha(), number)));
			}
			parts.Add(text);
		}
		return string.Join(StringTable.jI(), parts);
	}

	/// <summary>
	/// Any reason turns Fail into Review; other outcomes pass through unchanged.
	/// </summary>
	private static Outcome Demote(Outcome outcome, IReadOnlyList<string> reasons)
	{
		if (reasons.Count > 0 && outcome == Outcome.Fail)
		{
			return Outcome.Review;
		}
		return outcome;
	}

	/// <summary>
	/// Evaluates a threshold rule item by item. Each item goes through scope, measurement, verdict,
	/// filtering and then keying; items sharing a key are merged into one pending finding. The
	/// pending findings are then sorted and built into findings.
	/// </summary>
	public static RuleOutput EvaluateRule(Rule rule, IReadOnlyList<PyValue> items, RuleRun run)
	{
		ThresholdSpec threshold = rule.Threshold;
		MarketPack marketPack = run.Market();
		Param param = marketPack.Params[threshold.Param];
		// Both collections hold the same PendingFinding objects. The dictionary deduplicates by
		// key, and the list keeps first-seen order for the later stable sort.
		Dictionary<string, PendingFinding> findingsByKey = new Dictionary<string, PendingFinding>(StringComparer.Ordinal);
		List<PendingFinding> hits = new List<PendingFinding>();
		int checkedCount = 0;
		int okCount = 0;
		List<string> missingDependencyRefs = ScopeRefs(rule, run);
		foreach (PyValue item in items)
		{
			// A non-empty scopeMissing means the item is in scope but a scope measure could not be
			// taken.
			var (inScope, scopeMissing) = EvaluateConditions(rule.Scope.Where, item, run);
			if (!inScope)
			{
				continue;
			}
			// certain needs a CertainIf list whose conditions are all true, with null counting as
			// false. Without CertainIf, certain is false.
			bool certain = threshold.CertainIf != null && threshold.CertainIf.All((Condition condition) => EvaluateCondition(condition, item, run).GetValueOrDefault());
			double? measured = MeasureValue(threshold.Measure, item, run);
			if (!measured.HasValue)
			{
				// Unmeasured items are dropped unless ReportNoMeasure is set. When CertainIf
				// exists it must also hold, while rules without CertainIf report every such item.
				// All of them merge under the single key afE().
				if (!threshold.ReportNoMeasure || (!certain && threshold.CertainIf != null))
				{
					continue;
				}
				string noMeasureText = rule.Text(StringTable.afE());
				AddFinding(StringTable.afE(), new PendingFinding(Outcome.NoData, noMeasureText, StringTable.afE(), null, null, Array.Empty<string>(), RenderMissing(run, rule.MissingOf(StringTable.afE()))), item);
				continue;
			}
			// checkedCount counts measured, in-scope items, including those later dropped for
			// afD().
			checkedCount++;
			Verdict verdict = Judge(param, measured.Value, threshold.Measure.Bound, run);
			// Ready only when every ref of the verdict's variants and every scope ref is in state
			// agd().
			bool refsReady = verdict.GetVariants().Select((Variant variant) => variant.Ref).Concat(missingDependencyRefs).ToList()
				.All((string reference) => marketPack.RefState(reference) == StringTable.agd());
			string label = verdict.GetLabel();
			// A passing item never creates a finding. It counts as ok only with PassIsOk, ready
			// refs, a rule status other than afe() and no scope gaps.
			if (label == StringTable.NN())
			{
				if (threshold.PassIsOk && refsReady && rule.Status != StringTable.afe() && scopeMissing.Count == 0)
				{
					okCount++;
				}
				continue;
			}
			if (label == StringTable.afD())
			{
				continue;
			}
			// An uncertain item is reported only when its label is listed in ReportUncertain.
			if (!certain && !threshold.ReportUncertain.Contains(label))
			{
				continue;
			}
			if (label == StringTable.ResourceString24() && threshold.OnUnknown == StringTable.afF())
			{
				continue;
			}
			// Each reason is appended to the message later and makes Demote turn Fail into Review.
			List<string> reasons = new List<string>();
			Variant deciding = verdict.Deciding;
			if (deciding != null && !deciding.Binding)
			{
				reasons.Add(StringTable.aff());
			}
			if (!refsReady)
			{
				reasons.Add(StringTable.afG());
			}
			if (rule.Status == StringTable.afe())
			{
				reasons.Add(StringTable.afg());
			}
			string status;
			Outcome outcome;
			string text;
			List<string> missingFacts;
			// Missing scope data overrides the verdict: the finding becomes NoData with the afH()
			// text.
			if (scopeMissing.Count > 0)
			{
				status = StringTable.afH();
				outcome = Outcome.NoData;
				text = rule.Text(StringTable.afH());
				missingFacts = scopeMissing.ToList();
			}
			else if (label == StringTable.Nn())
			{
				status = StringTable.Nn();
				// A certain Nn() is a Fail with the VJ() text. An uncertain one is Advisory and
				// carries the rule's lA() missing facts.
				outcome = (certain ? Outcome.Fail : Outcome.Advisory);
				text = rule.Text(certain ? StringTable.VJ() : StringTable.Nn());
				missingFacts = (certain ? new List<string>() : rule.MissingOf(StringTable.lA()).ToList());
			}
			else if (label == StringTable.afd())
			{
				status = StringTable.afd();
				outcome = (certain ? OutcomeCodes.ParseOutcome(threshold.OnSplit) : Outcome.Advisory);
				text = rule.Text(StringTable.afd());
				missingFacts = verdict.GetMissingFacts().Concat(param.SplitMissing).ToList();
				if (!certain)
				{
					missingFacts.AddRange(rule.MissingOf(StringTable.lA()));
				}
			}
			else
			{
				status = StringTable.ResourceString24();
				outcome = OutcomeCodes.ParseOutcome(threshold.OnUnknown);
				text = rule.Text(StringTable.ResourceString24());
				missingFacts = rule.MissingOf(StringTable.ResourceString24()).ToList();
				if (!certain)
				{
					missingFacts.AddRange(rule.MissingOf(StringTable.lA()));
				}
			}
			// A Fail with no other reason gets afh() when Ceiling is not VJ(), which Demote then
			// lowers to Review. A Fail therefore survives only when Ceiling is VJ() and there are
			// no reasons.
			if (outcome == Outcome.Fail && rule.Ceiling != StringTable.VJ() && reasons.Count == 0)
			{
				reasons.Add(StringTable.afh());
			}
			outcome = Demote(outcome, reasons);
			// The value becomes part of the key only when the message shows it through YA(). Then
			// items with different rounded values form separate findings; otherwise they merge.
			bool showsValue = PyText.Placeholders(marketPack.Texts.Get(text)).Contains(StringTable.YA());
			string key = string.Join(StringTable.aDO(), new string[5]
			{
				status,
				certain ? StringTable.nI() : StringTable.ng(),
				OutcomeCodes.Code(outcome),
				showsValue ? PyNumber.Repr(Units.RoundToPrecision(measured.Value)) : StringTable.Iw(),
				string.Join(StringTable.afI(), reasons)
			});
			AddFinding(key, new PendingFinding(outcome, text, status, verdict, showsValue ? measured : null, reasons, RenderMissing(run, missingFacts)), item);
		}
		// Sorts by status and then by shown value, with a hidden value counting as 0. The sort is
		// stable, so ties keep first-seen order.
		List<PendingFinding> ordered = hits.OrderBy((PendingFinding pending) => pending.GetStatus(), PyText.Ordinal).ThenBy((PendingFinding pending) => pending.GetValue().GetValueOrDefault()).ToList();
		List<Finding> findings = ordered.Select((PendingFinding pending) => BuildThresholdFinding(rule, param, pending, run)).ToList();
		return new RuleOutput
		{
			Findings = findings,
			Checked = checkedCount,
			Ok = okCount
		};
		// The first pending finding for a key is kept, and later ones only add their item. Its
		// outcome, text and missing facts therefore come from the first item seen for that key.
		void AddFinding(string findingKey, PendingFinding pending, PyValue element)
		{
			if (!findingsByKey.TryGetValue(findingKey, out var existing))
			{
				findingsByKey[findingKey] = pending;
				hits.Add(pending);
				existing = pending;
			}
			existing.GetValues().Add(element);
		}
	}

	/// <summary>
	/// The reference is the deciding variant's, else the first applicable variant's, else the first
	/// non-null variant ref of the parameter. There is no required value for afd() or when no
	/// variant decided. Reasons are rendered after the main message and appended to it. Reciprocal
	/// report units hide the measured value, the required value and the unit.
	/// </summary>
	private static Finding BuildThresholdFinding(Rule rule, Param param, PendingFinding pending, RuleRun run)
	{
		Texts texts = run.Texts();
		Verdict judged = pending.Judged;
		Variant deciding = judged?.Deciding;
		string reference = deciding?.Ref;
		if (reference == null && judged != null && judged.GetVariants().Count > 0)
		{
			reference = judged.GetVariants()[0].Ref;
		}
		reference = reference ?? param.Variants.Select((Variant variant) => variant.Ref).FirstOrDefault((string value) => value != null);
		double? required;
		if (deciding == null || pending.GetStatus() == StringTable.afd())
		{
			required = null;
		}
		else
		{
			required = VariantValue(deciding);
		}
		// Fills placeholders YA() with the measured value, He() with the required value, LG() with
		// the item count, aFb() with the variant list and afi() with the scope limit.
		Dictionary<string, string> values = Map((StringTable.YA(), FormatMeasured(param, run, pending.GetValue(), required)), (StringTable.He(), FormatQuantity(param, param.Digits, run, required)), (StringTable.LG(), pending.GetValues().Count.ToString(CultureInfo.InvariantCulture)), (StringTable.aFb(), (judged != null) ? DescribeVariants(param, judged.GetVariants(), run) : StringTable.iX()), (StringTable.afi(), ScopeLimit(rule, run)));
		string message = texts.Render(pending.GetMessage(), values);
		foreach (string reason in pending.GetReasons())
		{
			message = message + StringTable.ResourceString21() + texts.Render(reason);
		}
		string unit = param.ReportUnit ?? param.DisplayUnit;
		bool showValues = !Units.Of(unit).Reciprocal;
		Finding finding = new Finding
		{
			RuleId = rule.Id,
			Outcome = pending.GetOutcome(),
			Title = texts.Render(rule.Title),
			Message = message,
			Norm = MakeNorm(run, reference)
		};
		finding.Measured = showValues ? ToReportUnit(unit, param.Digits, pending.GetValue()) : null;
		finding.Required = showValues ? ToReportUnit(unit, param.Digits, required) : null;
		finding.Unit = (showValues ? (texts.Primary.Units.TryGetValue(unit, out var unitText) ? unitText : unit) : StringTable.iX());
		finding.Elements = BuildElements(rule, pending.GetValues(), run);
		// Count is at least 1, even for a merged finding with no items.
		finding.Count = Math.Max(pending.GetValues().Count, 1);
		finding.Missing = pending.GetMissing();
		return finding;
	}

	/// <summary>
	/// Uses the first scope condition that names a parameter and formats that parameter's first
	/// sorted variant. The parameter must have at least one variant, or the indexing throws.
	/// </summary>
	private static string ScopeLimit(Rule rule, RuleRun run)
	{
		if (rule.Scope == null)
		{
			return StringTable.iX();
		}
		foreach (Condition condition in rule.Scope.Where)
		{
			if (condition.Param != null)
			{
				Param param = run.Market().Params[condition.Param];
				return FormatQuantity(param, param.Digits, run, VariantValue(SortVariants(param.Variants)[0]));
			}
		}
		return StringTable.iX();
	}

	/// <summary>
	/// Builds findings for the non-threshold kinds. Only a rule status of afe() and the ceiling
	/// rule add reasons here. LG() is set after Map, so it overrides any value passed under that
	/// key. The norm comes from the first rule ref.
	/// </summary>
	private static Finding MakeFinding(Rule rule, Outcome outcome, string textKey, RuleRun run, IReadOnlyList<PyValue> elements, int count, string missingCase, params (string key, string value)[] values)
	{
		Texts texts = run.Texts();
		List<string> reasons = new List<string>();
		if (rule.Status == StringTable.afe())
		{
			reasons.Add(StringTable.afg());
		}
		if (outcome == Outcome.Fail && rule.Ceiling != StringTable.VJ() && reasons.Count == 0)
		{
			reasons.Add(StringTable.afh());
		}
		Dictionary<string, string> placeholders = Map(values);
		placeholders[StringTable.LG()] = count.ToString(CultureInfo.InvariantCulture);
		string message = texts.Render(textKey, placeholders);
		foreach (string reason in reasons)
		{
			message = message + StringTable.ResourceString21() + texts.Render(reason);
		}
		return new Finding
		{
			RuleId = rule.Id,
			Outcome = Demote(outcome, reasons),
			Title = texts.Render(rule.Title),
			Message = message,
			Norm = ((rule.Refs.Count > 0) ? MakeNorm(run, rule.Refs[0]) : null),
			Elements = BuildElements(rule, elements, run),
			Count = Math.Max(count, 1),
			Missing = RenderMissing(run, rule.MissingOf(missingCase ?? StringTable.iX()))
		};
	}

	/// <summary>
	/// Keeps the items for which all conditions are true, with null counting as false; an empty
	/// condition list keeps every item.
	/// </summary>
	private static List<PyValue> Filter(IReadOnlyList<Condition> conditions, IReadOnlyList<PyValue> items, RuleRun run)
	{
		return items.Where((PyValue item) => conditions.All((Condition condition) => EvaluateCondition(condition, item, run).GetValueOrDefault())).ToList();
	}

	/// <summary>
	/// Under the HN() mode an item is a defect only if all defect conditions hold; otherwise any
	/// one is enough. With an empty Defect list, the HN() mode marks every considered item as a
	/// defect and the other mode marks none. Unknown conditions are checked against all items, not
	/// only those considered.
	/// </summary>
	public static RuleOutput EvaluatePresence(Rule rule, IReadOnlyList<PyValue> items, RuleRun run)
	{
		PresenceSpec presence = rule.Presence;
		List<PyValue> considered = Filter(presence.Consider, items, run);
		bool defectAll = presence.DefectMode == StringTable.HN();
		List<PyValue> defects = considered.Where((PyValue item) => (!defectAll) ? presence.Defect.Any((Condition condition) => EvaluateCondition(condition, item, run).GetValueOrDefault()) : presence.Defect.All((Condition condition) => EvaluateCondition(condition, item, run).GetValueOrDefault())).ToList();
		List<Finding> findings = new List<Finding>();
		if (defects.Count > 0)
		{
			// Sums SumField over the defects when it is set; otherwise the ng() text is used.
			string sum = ((presence.SumField != null) ? SumText(defects.Select((PyValue item) => Lookup(item, presence.SumField))) : StringTable.ng());
			findings.Add(MakeFinding(rule, OutcomeCodes.ParseOutcome(presence.Outcome), rule.Text(StringTable.afJ()), run, defects, defects.Count, StringTable.afJ(), (StringTable.afj(), considered.Count.ToString(CultureInfo.InvariantCulture)), (StringTable.afK(), sum)));
		}
		if (presence.Unknown.Count > 0)
		{
			List<PyValue> unknown = items.Where((PyValue item) => presence.Unknown.All((Condition condition) => EvaluateCondition(condition, item, run).GetValueOrDefault())).ToList();
			if (unknown.Count > 0)
			{
				findings.Add(MakeFinding(rule, Outcome.NoData, rule.Text(StringTable.ResourceString24()), run, unknown, unknown.Count, StringTable.ResourceString24(), (StringTable.afj(), items.Count.ToString(CultureInfo.InvariantCulture))));
			}
		}
		return new RuleOutput
		{
			Findings = findings,
			Checked = considered.Count,
			Ok = considered.Count - defects.Count
		};
	}

	/// <summary>
	/// Sums like Python. A falsy value counts as integer 0, and any other non-number throws. The
	/// sum stays a BigInteger until the first float, then continues as a double. Example: [2, None,
	/// 1.5, 3] goes 2, 2, 3.5 and ends at 6.5, printed with Repr; an all-int input prints through
	/// IntText.
	/// </summary>
	private static string SumText(IEnumerable<PyValue> values)
	{
		BigInteger intSum = BigInteger.Zero;
		double? floatSum = null;
		foreach (PyValue item in values)
		{
			PyValue value = ((!item.Truthy) ? PyValue.Int(BigInteger.Zero) : item);
			if (!value.IsNumber)
			{
				throw PyException.A(StringTable.afk());
			}
			if (value.Kind == PyKind.Float || floatSum.HasValue)
			{
				floatSum = (floatSum ?? ((double)intSum)) + value.AsDouble;
			}
			else
			{
				intSum += value.AsInt;
			}
		}
		return (floatSum.HasValue ? PyNumber.Repr(floatSum.GetValueOrDefault()) : PyNumber.IntText(intSum));
	}

	/// <summary>
	/// Float keys are rendered with Texts.Number at 0 digits. Other non-None values become stripped
	/// PyStr, and None becomes iX.
	/// </summary>
	private static string KeyText(PyValue value, RuleRun run)
	{
		if (value.Kind == PyKind.Float)
		{
			return run.Texts().Number(value.AsDouble, 0);
		}
		if (!value.IsNone)
		{
			return PyText.Strip(value.PyStr());
		}
		return StringTable.iX();
	}

	/// <summary>
	/// With ToleranceParam set, items whose first key field is numeric are sorted and grouped as a
	/// chain. An item joins the current group when it is closer than the tolerance to the previous
	/// item, not to the group's first item. Example: with tolerance 1.0, the values 0, 0.8 and 1.6
	/// form one group, and 2.6 starts a new one because 1.0 is not &lt; 1.0. Without a tolerance,
	/// items are grouped by the exact joined KeyText parts.
	/// </summary>
	public static RuleOutput EvaluateUnique(Rule rule, IReadOnlyList<PyValue> items, RuleRun run)
	{
		UniqueSpec unique = rule.Unique;
		List<PyValue> considered = Filter(unique.Consider, items, run);
		List<List<PyValue>> groups = new List<List<PyValue>>();
		if (unique.ToleranceParam != null)
		{
			double tolerance = VariantValue(run.Market().Params[unique.ToleranceParam].Variants[0]);
			// Items with a non-numeric first key field are left out of grouping but still count in
			// Checked and Ok.
			List<PyValue> sorted = considered.Where((PyValue item) => Lookup(item, unique.Key[0]).IsNumber).OrderBy((PyValue item) => Lookup(item, unique.Key[0]), PyValueComparer.Instance).ToList();
			List<PyValue> current = new List<PyValue>();
			string keyUnit = unique.KeyUnit ?? StringTable.iX();
			foreach (PyValue item in sorted)
			{
				double value = Units.ToBase(Lookup(item, unique.Key[0]).AsDouble, keyUnit).GetValueOrDefault();
				if (current.Count > 0)
				{
					double previous = Units.ToBase(Lookup(current[current.Count - 1], unique.Key[0]).AsDouble, keyUnit).GetValueOrDefault();
					if (Math.Abs(value - previous) < tolerance)
					{
						current.Add(item);
						continue;
					}
					groups.Add(current);
				}
				current = new List<PyValue>();
				current.Add(item);
			}
			if (current.Count > 0)
			{
				groups.Add(current);
			}
		}
		else
		{
			Dictionary<string, (IReadOnlyList<string> key, List<PyValue> members)> byKey = new Dictionary<string, (IReadOnlyList<string>, List<PyValue>)>(StringComparer.Ordinal);
			foreach (PyValue item in considered)
			{
				List<string> keyParts = unique.Key.Select((string field) => KeyText(Lookup(item, field), run)).ToList();
				string key = string.Join(StringTable.aDO(), keyParts);
				if (!byKey.TryGetValue(key, out var found))
				{
					found = (key: keyParts, members: new List<PyValue>());
					byKey[key] = found;
				}
				found.members.Add(item);
			}
			// Groups are ordered by their key parts through SequenceComparer, so findings come out
			// in key order.
			groups = byKey.Values.OrderBy(((IReadOnlyList<string> key, List<PyValue> members) entry) => entry.key, SequenceComparer.Instance).Select(((IReadOnlyList<string> key, List<PyValue> members) entry) => entry.members).ToList();
		}
		List<List<PyValue>> duplicates = groups.Where((List<PyValue> members) => members.Count > 1).ToList();
		// Each group with more than one member becomes one finding. Its ha() value comes from the
		// first member's ValueField.
		List<Finding> findings = duplicates.Select((List<PyValue> members) => MakeFinding(rule, OutcomeCodes.ParseOutcome(unique.Outcome), rule.Text(StringTable.agH()), run, members, members.Count, StringTable.agH(), (StringTable.ha(), KeyText(Lookup(members[0], unique.ValueField), run)))).ToList();
		// Ok subtracts every member of a duplicate group, floored at 0.
		int duplicateCount = duplicates.Sum((List<PyValue> members) => members.Count);
		return new RuleOutput
		{
			Findings = findings,
			Checked = considered.Count,
			Ok = Math.Max(considered.Count - duplicateCount, 0)
		};
	}

	/// <summary>
	/// Counts items by warning plus stripped detail and keeps first-appearance order. Results are
	/// ranked by descending count, then by (warning, detail). A detail longer than TextLimit keeps
	/// its first TextLimit − 1 characters followed by Wr(); with a limit of 10, a 15-character
	/// detail keeps 9. Checked is the section's count field and Ok is always 0.
	/// </summary>
	public static RuleOutput EvaluateWarnings(Rule rule, IReadOnlyList<PyValue> items, RuleRun run, PyValue section)
	{
		WarningsSpec warnings = rule.Warnings;
		Texts texts = run.Texts();
		Dictionary<string, (string warning, string detail, int occurrences)> tallies = new Dictionary<string, (string warning, string detail, int occurrences)>(StringComparer.Ordinal);
		List<string> order = new List<string>();
		foreach (PyValue item in items)
		{
			string warning = Lookup(item, StringTable.afL()).PyStr();
			PyValue detailValue = Lookup(item, StringTable.hA());
			string detail = (detailValue.Truthy ? PyText.Strip(detailValue.PyStr()) : StringTable.iX());
			string key = warning + StringTable.aDO() + detail;
			if (tallies.TryGetValue(key, out var tally))
			{
				tallies[key] = (tally.warning, tally.detail, tally.occurrences + 1);
			}
			else
			{
				tallies[key] = (warning, detail, 1);
				order.Add(key);
			}
		}
		List<(string warning, string detail, int occurrences)> ranked = order.Select((string orderKey) => tallies[orderKey]).OrderByDescending(((string warning, string detail, int occurrences) entry) => entry.occurrences).ThenBy(((string warning, string detail, int occurrences) entry) => (IReadOnlyList<string>)new string[2] { entry.warning, entry.detail }, SequenceComparer.Instance).ToList();
		List<Finding> findings = new List<Finding>();
		foreach (var (warningText, detailText, occurrences) in ranked)
		{
			string shown = ((PyText.Length(detailText) <= warnings.TextLimit) ? detailText : (PyText.Head(detailText, warnings.TextLimit - 1) + StringTable.Wr()));
			Outcome outcome = OutcomeCodes.ParseOutcome(warnings.OutcomeFor(warningText));
			findings.Add(MakeFinding(rule, outcome, rule.Text(StringTable.afl()), run, Array.Empty<PyValue>(), occurrences, null, (StringTable.afL(), warningText), (StringTable.hA(), (shown.Length > 0) ? shown : texts.Render(rule.Text(StringTable.afM())))));
		}
		PyValue countValue = Lookup(section, warnings.CountField);
		// A falsy count becomes 0; the explicit BigInteger-to-int conversion throws when the value
		// does not fit.
		int total = (countValue.Truthy ? ((int)countValue.AsInt) : 0);
		// A count larger than the number of listed items adds a finding whose count is the
		// difference.
		if (total > items.Count)
		{
			findings.Add(MakeFinding(rule, OutcomeCodes.ParseOutcome(warnings.TruncatedOutcome), rule.Text(StringTable.afm()), run, Array.Empty<PyValue>(), total - items.Count, StringTable.afm(), (StringTable.afN(), items.Count.ToString(CultureInfo.InvariantCulture)), (StringTable.afj(), total.ToString(CultureInfo.InvariantCulture))));
		}
		return new RuleOutput
		{
			Findings = findings,
			Checked = total,
			Ok = 0
		};
	}

	/// <summary>
	/// Reports only when there are no items; a non-empty list returns a default RuleOutput.
	/// </summary>
	public static RuleOutput EvaluateCount(Rule rule, IReadOnlyList<PyValue> items, RuleRun run)
	{
		CountSpec count = rule.Count;
		if (items.Count > 0)
		{
			return new RuleOutput();
		}
		return new RuleOutput
		{
			Findings = new Finding[1] { MakeFinding(rule, OutcomeCodes.ParseOutcome(count.Outcome), rule.Text(StringTable.Nw()), run, Array.Empty<PyValue>(), 1, StringTable.Nw(), Array.Empty<(string, string)>()) }
		};
	}

	/// <summary>
	/// A missing section gives (null, null), which EvaluateByKind reports as not checked. Only
	/// paths that resolve to lists add items. Non-threshold kinds apply their non-measure scope
	/// conditions here, while threshold rules apply the full scope later in EvaluateRule.
	/// </summary>
	public static (PyValue section, List<PyValue> items) SelectSection(Rule rule, RuleRun run)
	{
		PyValue section = run.Inventory().Section(rule.Scope.Section);
		if (section == null)
		{
			return (section: null, items: null);
		}
		List<PyValue> items = new List<PyValue>();
		foreach (string path in rule.Scope.Items)
		{
			PyValue found = Lookup(section, path);
			if (found.Kind == PyKind.List)
			{
				items.AddRange(found.AsList);
			}
		}
		if (rule.Kind != StringTable.afn())
		{
			items = items.Where((PyValue item) => rule.Scope.Where.Where((Condition condition) => condition.Measure == null).All((Condition condition) => EvaluateCondition(condition, item, run).GetValueOrDefault())).ToList();
		}
		return (section: section, items: items);
	}

	/// <summary>
	/// The xb() kind and a missing section return a NotCheckedReason; the missing-section text
	/// names the section file through Lr(). Any kind that is not matched falls through to
	/// EvaluateCount.
	/// </summary>
	public static RuleOutput EvaluateByKind(Rule rule, RuleRun run)
	{
		Texts texts = run.Texts();
		if (rule.Kind == StringTable.xb())
		{
			return new RuleOutput
			{
				NotCheckedReason = texts.Render(rule.NotCollectedReason)
			};
		}
		var (section, items) = SelectSection(rule, run);
		if (items == null)
		{
			string file = run.Market().Schema.SectionByKey(rule.Scope.Section).File;
			return new RuleOutput
			{
				NotCheckedReason = texts.Render(StringTable.afO(), Map((StringTable.Lr(), file)))
			};
		}
		return rule.Kind switch
		{
			string kind when kind == StringTable.afn() => EvaluateRule(rule, items, run), 
			string kind when kind == StringTable.afo() => EvaluatePresence(rule, items, run), 
			string kind when kind == StringTable.afP() => EvaluateUnique(rule, items, run), 
			string kind when kind == StringTable.afp() => EvaluateWarnings(rule, items, run, section), 
			_ => EvaluateCount(rule, items, run), 
		};
	}

	/// <summary>
	/// Threshold variant refs come before rule refs, and only the first ref is rendered, with afQ()
	/// as code and label. Without any ref, rule.Norm is rendered if present.
	/// </summary>
	public static string DescribeNorm(Rule rule, RuleRun run)
	{
		MarketPack marketPack = run.Market();
		List<string> refs = new List<string>();
		if (rule.Threshold != null)
		{
			refs.AddRange(from variant in marketPack.Params[rule.Threshold.Param].Variants
				where variant.Ref != null
				select variant.Ref);
		}
		refs.AddRange(rule.Refs);
		if (refs.Count > 0)
		{
			var (code, label) = marketPack.RequirementLabel(refs[0]);
			return run.Texts().Render(StringTable.afQ(), Map((StringTable.lb(), code), (StringTable.xz(), label)));
		}
		if (rule.Norm == null)
		{
			return StringTable.iX();
		}
		return run.Texts().Render(rule.Norm);
	}

	/// <summary>
	/// Rule refs come first and are not null-filtered, then the threshold and scope variant refs.
	/// Duplicates are dropped, keeping first-occurrence order.
	/// </summary>
	public static IReadOnlyList<string> CollectRefs(Rule rule, MarketPack marketPack)
	{
		List<string> refs = new List<string>(rule.Refs);
		if (rule.Threshold != null)
		{
			refs.AddRange(from variant in marketPack.Params[rule.Threshold.Param].Variants
				where variant.Ref != null
				select variant.Ref);
		}
		if (rule.Scope != null)
		{
			foreach (Condition condition in rule.Scope.Where)
			{
				if (condition.Param != null)
				{
					refs.AddRange(from variant in marketPack.Params[condition.Param].Variants
						where variant.Ref != null
						select variant.Ref);
				}
			}
		}
		return refs.Distinct(StringComparer.Ordinal).ToList();
	}

	/// <summary>
	/// Immutable result of Judge. Deciding is null for the afD() and afd() verdicts, and missing
	/// facts default to an empty array.
	/// </summary>
	public sealed class Verdict
	{
		private readonly string label;

		private readonly Variant deciding;

		private readonly IReadOnlyList<Variant> variants;

		private readonly IReadOnlyList<string> missingFacts;

		public Verdict(string label, Variant deciding, IReadOnlyList<Variant> variants, IReadOnlyList<string> missingFacts = null)
		{
			this.label = label;
			this.deciding = deciding;
			this.variants = variants;
			this.missingFacts = missingFacts ?? Array.Empty<string>();
		}

		public Variant Deciding
		{
			get
			{
				return deciding;
			}
		}

		public string GetLabel()
		{
			return label;
		}

		public IReadOnlyList<Variant> GetVariants()
		{
			return variants;
		}

		public IReadOnlyList<string> GetMissingFacts()
		{
			return missingFacts;
		}
	}

	/// <summary>
	/// Stands for one merged outcome in EvaluateRule. Everything is read-only except values, to
	/// which AddFinding appends every matching item. value holds the measured base value only when
	/// the message shows it.
	/// </summary>
	private sealed class PendingFinding
	{
		private readonly Outcome outcome;

		private readonly string message;

		private readonly string status;

		private readonly Verdict judged;

		private readonly double? value;

		private readonly IReadOnlyList<string> reasons;

		private readonly IReadOnlyList<string> missing;

		private readonly List<PyValue> values;

		public PendingFinding(Outcome outcome, string message, string status, Verdict judged, double? value, IReadOnlyList<string> reasons, IReadOnlyList<string> missing)
		{
			this.outcome = outcome;
			this.message = message;
			this.status = status;
			this.judged = judged;
			this.value = value;
			this.reasons = reasons;
			this.missing = missing;
			values = new List<PyValue>();
		}

		public Verdict Judged
		{
			get
			{
				return judged;
			}
		}

		public Outcome GetOutcome()
		{
			return outcome;
		}

		public string GetMessage()
		{
			return message;
		}

		public string GetStatus()
		{
			return status;
		}

		public double? GetValue()
		{
			return value;
		}

		public IReadOnlyList<string> GetReasons()
		{
			return reasons;
		}

		public IReadOnlyList<string> GetMissing()
		{
			return missing;
		}

		public List<PyValue> GetValues()
		{
			return values;
		}
	}

	/// <summary>
	/// Compares element by element with PyText.Compare; when one list is a prefix of the other, the
	/// shorter sorts first, so ["a"] comes before ["a", "b"].
	/// </summary>
	private sealed class SequenceComparer : IComparer<IReadOnlyList<string>>
	{
		public static readonly SequenceComparer Instance = new SequenceComparer();

		public int Compare(IReadOnlyList<string> x, IReadOnlyList<string> y)
		{
			int shared = Math.Min(x.Count, y.Count);
			for (int index = 0; index < shared; index++)
			{
				int result = PyText.Compare(x[index], y[index]);
				if (result != 0)
				{
					return result;
				}
			}
			return x.Count.CompareTo(y.Count);
		}
	}

	private sealed class PyValueComparer : IComparer<PyValue>
	{
		public static readonly PyValueComparer Instance = new PyValueComparer();

		/// <summary>
		/// Returns the sign of PyCompare. A null or int.MinValue result counts as equal.
		/// </summary>
		public int Compare(PyValue x, PyValue y)
		{
			int? order = PyValue.PyCompare(x, y);
			if (order.HasValue && order.GetValueOrDefault() != int.MinValue)
			{
				return Math.Sign(order.Value);
			}
			return 0;
		}
	}
}
