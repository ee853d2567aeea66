/*
 * Turns lengths into display text and defines two small value-compared choice types, one for UI
 * language and one for norms country. Format takes the inch path when the unit matches a resource
 * string; that path builds a reduced eighths fraction through Eighths and may add rounded
 * millimetres. Any other unit gets a culture-formatted number with the unit appended. Each choice
 * class holds two fields fixed after construction, and two instances are equal exactly when both
 * fields match, so equal instances also hash alike.
 */
#nullable enable
namespace Caltania.Bim.Presentation
{
	using Caltania.Localization;
	using System;
	using System.Globalization;

	/// <summary>Locale-correct display text for a length, given the
	///  display unit symbol. Inches are shown as a reduced eighths
	///  fraction, optionally followed by the rounded millimetres.</summary>
	public static class QuantityText
	{
		/// <summary>Inch unit symbol.</summary>
		public const string Inch = "in";

		/// <summary>One inch, in millimetres (exact).</summary>
		private const double MillimetresPerInch = 25.4;

		/// <summary>Denominator of the inch fraction.</summary>
		private const int Denominator = 8;

		/// <summary>Formats <paramref name="value"/> with the display
		///  unit symbol <paramref name="unit"/>, using <paramref name="culture"/>
		///  for the number. Inches are written as eighths, with the
		///  millimetres appended when <paramref name="millimetres"/> is set.</summary>
		/// <param name="value">Length in the display unit.</param>
		/// <param name="unit">Currently selected display unit symbol.</param>
		/// <param name="culture">Current UI language culture.</param>
		/// <param name="millimetres">Whether to append millimetres to inches.</param>
		public static string Format(double value, string unit, CultureInfo culture, bool millimetres = true)
		{
			// The inch path is taken only when unit ordinally matches the resource string, so a
			// symbol that differs in case goes down the plain-number path.
			if (string.Equals(unit, global::Resources.StringTable.ResourceString57(), global::System.StringComparison.Ordinal))
			{
				string text = Eighths(value);
				if (!millimetres)
				{
					return text + global::Resources.StringTable.ResourceString21() + unit;
				}
				// Millimetres are rounded half away from zero, so 0.5 in gives 12.7 and then 13;
				// the number is written with the given culture.
				string text2 = System.Math.Round(value * 25.4, MidpointRounding.AwayFromZero).ToString(global::Resources.StringTable.ResourceString1417(), culture);
				return text + global::Resources.StringTable.ResourceString21() + unit + global::Resources.StringTable.ResourceString1917() + text2 + global::Resources.StringTable.ResourceString1918();
			}
			// The separator and unit are appended only when unit is non-empty; a null unit fails
			// the comparison above and then throws here at unit.Length.
			return value.ToString(global::Resources.StringTable.ResourceString1919(), culture) + ((unit.Length > 0) ? (global::Resources.StringTable.ResourceString21() + unit) : string.Empty);
		}

		/// <summary>Invariant-culture eighths fraction of <paramref name="value"/>,
		///  reduced to lowest terms, with a sign when negative.</summary>
		/// <param name="value">A length in inches.</param>
		public static string Eighths(double value)
		{
			// Rounds the magnitude to the nearest eighth, with halves going up, and applies the
			// sign afterwards, so rounding is symmetric: 2.3 gives floor(18.4 + 0.5) = 18 eighths,
			// and 0.0625 gives exactly 1.
			long num = (long)System.Math.Floor(System.Math.Abs(value) * 8.0 + 0.5);
			long num2 = num / 8;
			long num3 = num % 8;
			long num4 = 8L;
			// Halves numerator and denominator while the numerator is even, giving lowest terms:
			// 18 eighths leaves remainder 2, which becomes 1 over 4. A zero remainder is excluded
			// because halving zero would loop forever.
			while (num3 != 0L && num3 % 2 == 0L)
			{
				num3 /= 2;
				num4 /= 2;
			}
			CultureInfo invariant = CultureInfo.InvariantCulture;
			string text = num3.ToString(invariant) + global::Resources.StringTable.ResourceString85() + num4.ToString(invariant);
			// Gives the whole number alone when there is no fraction, the fraction alone when the
			// whole part is zero, and otherwise whole, separator, fraction; 18 eighths becomes 2
			// followed by 1 over 4.
			string text3 = (num3 == 0) ? num2.ToString(invariant) : ((num2 == 0) ? text : (num2.ToString(invariant) + global::Resources.StringTable.ResourceString21() + text));
			// The sign prefix is added only when the rounded value is non-zero, so -0.03 rounds to
			// 0 eighths and prints unsigned.
			if (value < 0.0 && num != 0)
			{
				return global::Resources.StringTable.ResourceString877() + text3;
			}
			return text3;
		}
	}

	/// <summary>UI-language choice with its self-declared name.</summary>
	public sealed class LanguageChoice : IEquatable<LanguageChoice>
	{
		/// <summary>
		/// Both fields are readonly and written only by constructors and init accessors, so an
		/// instance never changes once built.
		/// </summary>
		private readonly LanguageCode code;

		private readonly string endonym;

		public LanguageChoice(LanguageCode Code, string Endonym)
		{
			code = Code;
			endonym = Endonym;
		}

		/// <summary>
		/// Equality also requires the same runtime type; the class is sealed, so this always
		/// compares the same type with itself.
		/// </summary>
		private global::System.Type EqualityContract => typeof(LanguageChoice);

		public LanguageCode Code
		{
			get
			{
				return code;
			}
			init
			{
				code = value;
			}
		}

		public string Endonym
		{
			get
			{
				return endonym;
			}
			init
			{
				endonym = value;
			}
		}

		/// <summary>
		/// The endonym is returned, so the language appears under its own name wherever the choice
		/// becomes text.
		/// </summary>
		public override string ToString()
		{
			return Endonym;
		}

		public static bool operator !=(LanguageChoice? left, LanguageChoice? right)
		{
			return !(left == right);
		}

		public static bool operator ==(LanguageChoice? left, LanguageChoice? right)
		{
			// The same reference, including both null, counts as equal; otherwise a null left side
			// is unequal, and a non-null left defers to Equals, which handles a null right.
			if ((object?)left != right)
			{
				if ((object?)left != null)
				{
					return left.Equals(right);
				}
				return false;
			}
			return true;
		}

		public override int GetHashCode()
		{
			// Mixes the type, code and endonym hashes with the multiplier -1521134295, so
			// instances equal under Equals always hash alike.
			return (global::System.Collections.Generic.EqualityComparer<global::System.Type>.Default.GetHashCode(EqualityContract) * -1521134295 + global::System.Collections.Generic.EqualityComparer<LanguageCode>.Default.GetHashCode(code)) * -1521134295 + global::System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(endonym);
		}

		public override bool Equals(object? obj)
		{
			return Equals(obj as LanguageChoice);
		}

		public bool Equals(LanguageChoice? other)
		{
			// A reference-equal instance matches at once; otherwise code and endonym must both
			// match, the endonym by ordinal string equality.
			if ((object)this != other)
			{
				if ((object?)other != null && EqualityContract == other.EqualityContract && global::System.Collections.Generic.EqualityComparer<LanguageCode>.Default.Equals(code, other.code))
				{
					return global::System.Collections.Generic.EqualityComparer<string>.Default.Equals(endonym, other.endonym);
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// Copies both fields through the private copy constructor, giving an equal but separate
		/// instance.
		/// </summary>
		public LanguageChoice Clone()
		{
			return new LanguageChoice(this);
		}

		private LanguageChoice(LanguageChoice original)
		{
			code = original.code;
			endonym = original.endonym;
		}

		public void Deconstruct(out LanguageCode Code, out string Endonym)
		{
			Code = this.Code;
			Endonym = this.Endonym;
		}
	}

	/// <summary>Norms country choice: market key and display name.</summary>
	public sealed class NormsCountryChoice : IEquatable<NormsCountryChoice>
	{
		/// <summary>
		/// Uses the same immutable two-field pattern as LanguageChoice, with market and name set
		/// once.
		/// </summary>
		private readonly string market;

		private readonly string name;

		public NormsCountryChoice(string Market, string Name)
		{
			market = Market;
			name = Name;
		}

		private global::System.Type EqualityContract => typeof(NormsCountryChoice);

		public string Market
		{
			get
			{
				return market;
			}
			init
			{
				market = value;
			}
		}

		public string Name
		{
			get
			{
				return name;
			}
			init
			{
				name = value;
			}
		}

		/// <summary>
		/// Text shown through ToString is the display name, not the market key.
		/// </summary>
		public override string ToString()
		{
			return Name;
		}

		public static bool operator !=(NormsCountryChoice? left, NormsCountryChoice? right)
		{
			return !(left == right);
		}

		public static bool operator ==(NormsCountryChoice? left, NormsCountryChoice? right)
		{
			if ((object?)left != right)
			{
				if ((object?)left != null)
				{
					return left.Equals(right);
				}
				return false;
			}
			return true;
		}

		public override int GetHashCode()
		{
			// Mixes the type, market and name hashes in the same way as LanguageChoice.
			return (global::System.Collections.Generic.EqualityComparer<global::System.Type>.Default.GetHashCode(EqualityContract) * -1521134295 + global::System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(market)) * -1521134295 + global::System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(name);
		}

		public override bool Equals(object? obj)
		{
			return Equals(obj as NormsCountryChoice);
		}

		public bool Equals(NormsCountryChoice? other)
		{
			if ((object)this != other)
			{
				// Equal only when market and name both match ordinally, so two entries with one
				// market but different names are unequal.
				if ((object?)other != null && EqualityContract == other.EqualityContract && global::System.Collections.Generic.EqualityComparer<string>.Default.Equals(market, other.market))
				{
					return global::System.Collections.Generic.EqualityComparer<string>.Default.Equals(name, other.name);
				}
				return false;
			}
			return true;
		}

		public NormsCountryChoice Clone()
		{
			return new NormsCountryChoice(this);
		}

		private NormsCountryChoice(NormsCountryChoice original)
		{
			market = original.market;
			name = original.name;
		}

		/// <summary>
		/// Splits a choice into market and name for deconstruction assignments.
		/// </summary>
		public void Deconstruct(out string Market, out string Name)
		{
			Market = this.Market;
			Name = this.Name;
		}
	}
}
