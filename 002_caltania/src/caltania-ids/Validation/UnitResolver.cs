using System;
using System.Collections.Generic;
using Caltania.Bim.Ids.V1;

namespace Caltania.Bim.Ids.Checking;

/// <summary>
/// Converts IFC measure values to SI with the units of one model view. A value's unit is a
/// 1-based index into <see cref="ModelView.Units"/>; 0 means the model's default unit of the
/// measure's unit type (<see cref="ModelView.DefaultUnits"/>), and a measure with no default
/// unit is taken as SI already.
/// </summary>
internal sealed class UnitResolver
{
	private static readonly Dictionary<string, string> s_unitTypes = new(StringComparer.OrdinalIgnoreCase)
	{
		["IFCLENGTHMEASURE"] = "LENGTHUNIT",
		["IFCPOSITIVELENGTHMEASURE"] = "LENGTHUNIT",
		["IFCNONNEGATIVELENGTHMEASURE"] = "LENGTHUNIT",
		["IFCAREAMEASURE"] = "AREAUNIT",
		["IFCVOLUMEMEASURE"] = "VOLUMEUNIT",
		["IFCPLANEANGLEMEASURE"] = "PLANEANGLEUNIT",
		["IFCPOSITIVEPLANEANGLEMEASURE"] = "PLANEANGLEUNIT",
		["IFCMASSMEASURE"] = "MASSUNIT",
		["IFCTIMEMEASURE"] = "TIMEUNIT",
		["IFCTHERMODYNAMICTEMPERATUREMEASURE"] = "THERMODYNAMICTEMPERATUREUNIT",
		["IFCELECTRICCURRENTMEASURE"] = "ELECTRICCURRENTUNIT",
		["IFCFORCEMEASURE"] = "FORCEUNIT",
		["IFCPRESSUREMEASURE"] = "PRESSUREUNIT",
		["IFCENERGYMEASURE"] = "ENERGYUNIT",
		["IFCPOWERMEASURE"] = "POWERUNIT",
		["IFCFREQUENCYMEASURE"] = "FREQUENCYUNIT",
		["IFCMASSDENSITYMEASURE"] = "MASSDENSITYUNIT",
		["IFCTHERMALTRANSMITTANCEMEASURE"] = "THERMALTRANSMITTANCEUNIT",
		["IFCVOLUMETRICFLOWRATEMEASURE"] = "VOLUMETRICFLOWRATEUNIT",
	};

	private static readonly Dictionary<string, double> s_prefixes = new(StringComparer.OrdinalIgnoreCase)
	{
		["EXA"] = 1e18, ["PETA"] = 1e15, ["TERA"] = 1e12, ["GIGA"] = 1e9, ["MEGA"] = 1e6, ["KILO"] = 1e3,
		["HECTO"] = 1e2, ["DECA"] = 1e1, ["DECI"] = 1e-1, ["CENTI"] = 1e-2, ["MILLI"] = 1e-3,
		["MICRO"] = 1e-6, ["NANO"] = 1e-9, ["PICO"] = 1e-12, ["FEMTO"] = 1e-15, ["ATTO"] = 1e-18,
	};

	private readonly ModelView model;

	public UnitResolver(ModelView model)
	{
		this.model = model;
	}

	/// <summary>Whether values of the IFC measure type carry a unit.</summary>
	public static bool HasUnit(string dataType) => s_unitTypes.ContainsKey(dataType);

	/// <summary>The value in SI units; unchanged when the measure has no unit or the unit is unknown.</summary>
	public double ToSi(double value, string dataType, int unit)
	{
		if (!s_unitTypes.TryGetValue(dataType, out var unitType))
		{
			return value;
		}

		var view = unit > 0 ? Find(unit) : DefaultUnit(unitType);
		if (view == null)
		{
			return value;
		}

		var offset = string.Equals(view.Name, "DEGREE_CELSIUS", StringComparison.OrdinalIgnoreCase) ? -273.15 : view.ConversionOffset;
		return (value - offset) * Factor(view, 0);
	}

	private UnitView? Find(int unit) => unit > 0 && unit <= model.Units.Count ? model.Units[unit - 1] : null;

	private UnitView? DefaultUnit(string unitType)
	{
		foreach (var index in model.DefaultUnits)
		{
			var view = Find(index);
			if (view != null && string.Equals(view.UnitType, unitType, StringComparison.OrdinalIgnoreCase))
			{
				return view;
			}
		}

		return null;
	}

	// The factor from the unit to its SI unit; units refer to units, so the depth is bounded.
	private double Factor(UnitView view, int depth)
	{
		if (depth > 8)
		{
			return 1d;
		}

		switch (view.Kind)
		{
			case UnitKind.Si:
				var prefix = s_prefixes.TryGetValue(view.Prefix, out var found) ? found : 1d;
				var power = view.Name.StartsWith("CUBIC_", StringComparison.OrdinalIgnoreCase) ? 3
					: view.Name.StartsWith("SQUARE_", StringComparison.OrdinalIgnoreCase) ? 2 : 1;
				// The SI unit of mass is the kilogram, whose IFC name is GRAM with the prefix KILO.
				var gram = string.Equals(view.Name, "GRAM", StringComparison.OrdinalIgnoreCase) ? 1e-3 : 1d;
				return Math.Pow(prefix, power) * gram;
			case UnitKind.ConversionBased:
				var basis = Find(view.ConversionUnit);
				return view.ConversionFactor * (basis == null ? 1d : Factor(basis, depth + 1));
			case UnitKind.Derived:
				var product = 1d;
				foreach (var element in view.Elements)
				{
					var part = Find(element.Unit);
					product *= Math.Pow(part == null ? 1d : Factor(part, depth + 1), element.Exponent);
				}

				return product;
			default:
				return 1d;
		}
	}
}
