/*
 * Converts Revit element data into plain values for the inventory model, looking parameters up on
 * an element and optionally on its type. Missing parameters and parameters with no value are
 * handled the same way. Lengths and points are converted from Revit internal units to millimeters
 * and rounded. Shared parameters are turned into records tagged with their source (instance or
 * type) and ordered by GUID within each source. The collectors call these helpers for ids, text,
 * flags and element queries.
 */
#nullable enable
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Caltania.Bim.Host.Inventory;
using Caltania.Bim.Inventory.V2;
using Autodesk.Revit.DB;
using Resources;
using BoundingBox = Caltania.Bim.Inventory.V2.BoundingBox;
using Point = Caltania.Bim.Inventory.V2.Point;

namespace Annotations;

internal static class ElementValues
{
	/// <summary>
	/// Formats with the invariant culture so the id text does not depend on the machine's locale.
	/// </summary>
	public static string FormatElementId(ElementId id)
	{
		return id.Value.ToString(CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Converts from Revit internal units using UnitUtils; there is no rounding here.
	/// </summary>
	public static double ToMillimeters(double internalValue)
	{
		return UnitUtils.ConvertFromInternalUnits(internalValue, UnitTypeId.Millimeters);
	}

	public static double ToSquareMeters(double internalValue)
	{
		return UnitUtils.ConvertFromInternalUnits(internalValue, UnitTypeId.SquareMeters);
	}

	/// <summary>
	/// Returns null for a null id, the invalid id, or an id that no longer resolves to an element.
	/// </summary>
	public static string? GetElementUniqueId(Document doc, ElementId? id)
	{
		if (id == null || id == ElementId.InvalidElementId)
		{
			return null;
		}
		return doc.GetElement(id)?.UniqueId;
	}

	/// <summary>
	/// A parameter that exists but has no value is treated as absent, so callers only ever receive
	/// parameters that hold a value.
	/// </summary>
	public static Parameter? FindParameter(Element? element, BuiltInParameter parameterId)
	{
		Parameter? parameter = element?.get_Parameter(parameterId);
		if (parameter != null)
		{
			if (!parameter.HasValue)
			{
				return null;
			}
			return parameter;
		}
		return null;
	}

	/// <summary>
	/// Candidates are tried in order, each on the instance first and then on the type, so for
	/// candidates A and B the order is A on instance, A on type, B on instance, B on type.
	/// Parameters that are not stored as doubles are skipped.
	/// </summary>
	public static double? FindMillimetersValue(Element element, Element? type, params BuiltInParameter[] candidates)
	{
		foreach (BuiltInParameter candidate in candidates)
		{
			// The type may be null; FindParameter handles a null owner.
			Element?[] owners = new Element?[2] { element, type };
			foreach (Element? owner in owners)
			{
				Parameter? parameter = FindParameter(owner, candidate);
				if (parameter != null && parameter.StorageType == StorageType.Double)
				{
					return ToMillimeters(parameter.AsDouble());
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the raw internal-unit double without conversion; integers are widened and any other
	/// storage type gives null.
	/// </summary>
	public static double? GetNumericValue(Element? element, BuiltInParameter parameterId)
	{
		Parameter? parameter = FindParameter(element, parameterId);
		if (parameter == null)
		{
			return null;
		}
		if (parameter.StorageType == StorageType.Double)
		{
			return parameter.AsDouble();
		}
		if (parameter.StorageType == StorageType.Integer)
		{
			return (double)parameter.AsInteger();
		}
		return null;
	}

	public static string? GetTextValue(Element? element, BuiltInParameter parameterId)
	{
		Parameter? parameter = FindParameter(element, parameterId);
		if (parameter == null)
		{
			return null;
		}
		// String parameters give their stored text; other storage types give Revit's formatted
		// display string.
		string? text = ((parameter.StorageType == StorageType.String) ? parameter.AsString() : parameter.AsValueString());
		if (!string.IsNullOrWhiteSpace(text))
		{
			return text;
		}
		return null;
	}

	public static string? GetTextValueWithFallback(Element instance, Element? type, BuiltInParameter parameterId)
	{
		// The type's value is used only when the instance value is missing or blank.
		return GetTextValue(instance, parameterId) ?? GetTextValue(type, parameterId);
	}

	public static bool HasTextValue(Element element, BuiltInParameter parameterId)
	{
		return !string.IsNullOrWhiteSpace(GetTextValue(element, parameterId));
	}

	public static Point? ToPointMm(XYZ? point)
	{
		Point result;
		if (point != null)
		{
			result = new Point();
			// Each coordinate is rounded to one decimal; if Numbers.Rounded yields null, the
			// coordinate falls back to 0.0 instead of dropping the point.
			double? rounded = Numbers.Rounded(ToMillimeters(point.X), 1);
			result.XMm = rounded ?? 0.0;
			rounded = Numbers.Rounded(ToMillimeters(point.Y), 1);
			result.YMm = rounded ?? 0.0;
			rounded = Numbers.Rounded(ToMillimeters(point.Z), 1);
			result.ZMm = rounded ?? 0.0;
			return result;
		}
		return null;
	}

	public static BoundingBox? GetBoundingBoxMm(Element element)
	{
		// Passing null asks for the element's model bounding box rather than one tied to a view;
		// Revit may return null.
		BoundingBoxXYZ box = element.get_BoundingBox(null);
		BoundingBox result;
		if (box != null)
		{
			result = new BoundingBox
			{
				Min = ToPointMm(box.Min),
				Max = ToPointMm(box.Max)
			};
			return result;
		}
		return null;
	}

	public static IEnumerable<SharedParameter> EnumerateSharedParameters(Element instance, Element? type)
	{
		(Element? Owner, ParameterSource Source)[] owners = new (Element?, ParameterSource)[2]
		{
			(instance, ParameterSource.Instance),
			(type, ParameterSource.Type)
		};
		foreach ((Element? owner, ParameterSource source) in owners)
		{
			if (owner == null)
			{
				continue;
			}
			IEnumerable<Parameter> parameters = owner.Parameters.Cast<Parameter>()
				.Where(p => p.IsShared && p.HasValue)
				.OrderBy(p => p.GUID);
			foreach (Parameter parameter in parameters)
			{
				double? value = null;
				string unit = string.Empty;
				if (parameter.StorageType == StorageType.Double)
				{
					ForgeTypeId dataType = parameter.Definition.GetDataType();
					// Lengths go to millimeters and are labelled with a resource string; other
					// measurable specs use the parameter's own unit and its TypeId as the label.
					if (dataType == SpecTypeId.Length)
					{
						value = ToMillimeters(parameter.AsDouble());
						unit = StringTable.ResourceString53();
					}
					else if (UnitUtils.IsMeasurableSpec(dataType))
					{
						ForgeTypeId unitType = parameter.GetUnitTypeId();
						value = UnitUtils.ConvertFromInternalUnits(parameter.AsDouble(), unitType);
						unit = unitType.TypeId;
					}
				}
				else if (parameter.StorageType == StorageType.Integer)
				{
					// Integers are kept unconverted, with an empty unit.
					value = parameter.AsInteger();
				}
				double? rounded = Numbers.Rounded(value, 4);
				// Strings, ids and non-measurable doubles leave the value null and are skipped
				// here. Values are rounded to four decimals.
				if (!rounded.HasValue)
				{
					continue;
				}
				yield return new SharedParameter
				{
					Guid = parameter.GUID.ToString(),
					Source = source,
					Value = rounded.Value,
					Unit = unit
				};
			}
		}
	}

	public static IEnumerable<T> CollectElements<T>(Document doc, BuiltInCategory category) where T : Element
	{
		// Only instances are returned because element types are excluded; OfType then keeps just
		// those of type T.
		return new FilteredElementCollector(doc).OfCategory(category).WhereElementIsNotElementType().OfType<T>();
	}
}
