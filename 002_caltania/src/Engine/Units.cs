using System;
using System.Collections.Generic;
using Caltania.Rules.Engine.Py;

namespace Caltania.Rules.Engine;

/// <summary>How a display unit is shown: as a reciprocal (1:n), in fractions of 1/<see cref="Fraction"/>, or with
/// a companion unit in brackets.</summary>
public sealed record Unit(string Quantity, double Factor, bool Reciprocal = false, int Fraction = 0, string? Companion = null);

/// <summary>A unit that the rule pack names and this build does not know.</summary>
public sealed class UnitException : Exception
{
    public UnitException(string message) : base(message)
    {
    }
}

/// <summary>The units the rule packs measure in, each converted to its quantity's base unit (m, m2, ratio, deg, pcs).</summary>
public static class Units
{
    private static readonly IReadOnlyDictionary<string, Unit> Table = new Dictionary<string, Unit>(StringComparer.Ordinal)
    {
        ["mm"] = new("length", 0.001),
        ["cm"] = new("length", 0.01),
        ["m"] = new("length", 1.0),
        ["in"] = new("length", 0.0254, Fraction: 8, Companion: "mm"),
        ["ft"] = new("length", 0.3048, Companion: "m"),
        ["m2"] = new("area", 1.0),
        ["ft2"] = new("area", 0.09290304, Companion: "m2"),
        ["%"] = new("slope", 0.01),
        ["ratio"] = new("slope", 1.0),
        ["1:n"] = new("slope", 1.0, Reciprocal: true),
        ["deg"] = new("angle", 1.0),
        ["pcs"] = new("count", 1.0),
    };

    public static bool IsKnown(string unit) => unit is not null && Table.ContainsKey(unit);

    public static Unit Of(string unit) =>
        unit is not null && Table.TryGetValue(unit, out var found) ? found : throw new UnitException("unknown unit " + unit);

    public static bool SameQuantity(string a, string b) => Of(a).Quantity == Of(b).Quantity;

    /// <summary>The value in the quantity's base unit; null where a reciprocal of zero has none.</summary>
    public static double? ToBase(double value, string unit)
    {
        var u = Of(unit);
        if (!u.Reciprocal)
            return value * u.Factor;
        return value == 0.0 ? null : u.Factor / value;
    }

    /// <summary>The base value in <paramref name="unit"/>; null where a reciprocal of zero has none.</summary>
    public static double? FromBase(double value, string unit)
    {
        var u = Of(unit);
        if (!u.Reciprocal)
            return value / u.Factor;
        return value == 0.0 ? null : u.Factor / value;
    }

    public static string FormatNumber(double value, int digits, string decimalSeparator) =>
        PyNumber.Fixed(value, Math.Max(digits, 0)).Replace(".", decimalSeparator);

    /// <summary>A whole number and a reduced fraction of 1/<paramref name="denominator"/>, as 7 1/2.</summary>
    public static string FormatFraction(double value, int denominator)
    {
        var negative = value < 0;
        var parts = (long)Math.Round(Math.Abs(value) * denominator, MidpointRounding.AwayFromZero);
        long whole = parts / denominator, numerator = parts % denominator, den = denominator;
        for (var g = Gcd(numerator, den); g > 1; g = Gcd(numerator, den))
        {
            numerator /= g;
            den /= g;
        }
        var text = numerator == 0 ? whole.ToString(System.Globalization.CultureInfo.InvariantCulture)
            : (whole == 0 ? "" : whole.ToString(System.Globalization.CultureInfo.InvariantCulture) + " ") + numerator + "/" + den;
        return negative && parts != 0 ? "-" + text : text;
    }

    public static string FormatReciprocal(double value, int digits, string decimalSeparator) =>
        FormatNumber(value, digits, decimalSeparator);

    /// <summary>Drops the noise that unit conversion leaves below a micrometre (1e-9 of the base unit).</summary>
    public static double RoundToPrecision(double value) => PyNumber.Round(value, 9);

    private static long Gcd(long a, long b) => b == 0 ? a : Gcd(b, a % b);
}
