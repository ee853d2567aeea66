/*
 * Builds a pack's check predicate from a JSON list of algorithm entries and applies it to values.
 * Parse turns each entry into a closure through one builder per algorithm name, and each builder
 * reads and checks its settings at parse time, so a bad setting becomes a failed Result instead of
 * an error during matching. Passes hands every closure the raw value together with its decimal
 * digits from ExtractDigits. The closures share the small helpers Num, Big, Slice and Positive,
 * and the date closure also captures DateLayout instances.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

using Caltania.Foundation;

namespace Caltania.Privacy.Packs;

/// <summary>
/// A check digit function usable through a pack's <c>check</c>
/// block. Each entry of the block's algorithm list builds one
/// predicate, and a value passes only when every predicate accepts it.
///
/// Each predicate sees the raw value and its decimal digits, with
/// every other character dropped.
/// </summary>
public sealed class DigitCheck
{
    /// <summary>
    /// Predicates in the order of the algorithm list; each receives the raw value first and its
    /// digit string second.
    /// </summary>
    private readonly IReadOnlyList<Func<string, string, bool>> _checks;

    private DigitCheck(string name, IReadOnlyList<Func<string, string, bool>> checks)
    {
        Name = name;
        _checks = checks;
    }

    public string Name { get; }

    /// <summary>
    /// Lists the same five names that Parse's switch accepts; any other algorithm value makes Parse
    /// fail with unknown_pack_algorithm.
    /// </summary>
    public static IReadOnlyCollection<string> Algorithms { get; } = new[]
        { "mod97", "luhn", "mod97Iban", "mod11Weight", "incremental" };

    /// <summary>
    /// Returns false at the first predicate that rejects, so later predicates do not run; a null
    /// value is treated as the empty string for both arguments.
    /// </summary>
    public bool Passes(string value)
    {
        var digits = ExtractDigits(value ?? "");
        foreach (var check in _checks)
        {
            if (!check(value ?? "", digits))
            {
                return false;
            }
        }

        return true;
    }

    public static Result<DigitCheck> Parse(string name, JsonNode check)
    {
        var checks = new List<Func<string, string, bool>>();
        // An empty entry list fails, because with no predicates Passes would accept every value.
        var items = check["algorithms"].Items;
        if (items.Count == 0)
        {
            return Result.Fail<DigitCheck>("invalid_pack_value", name);
        }
        foreach (var item in items)
        {
            var algorithm = item["algorithm"].AsString() ?? "";
            Func<string, string, bool>? predicate;
            // The builders throw FormatException with the offending key as its message, and that
            // key ends up in the invalid_pack_rule failure.
            try
            {
                predicate = algorithm switch
                {
                    "luhn" => Luhn(item),
                    "mod97" => Mod97(item),
                    "mod97Iban" => Mod97Iban(item),
                    "mod11Weight" => Mod11Weight(item),
                    "incremental" => Incremental(item),
                    _ => null,
                };
            }
            catch (FormatException e)
            {
                return Result.Fail<DigitCheck>(
                    "invalid_pack_rule", name + ": " + e.Message);
            }

            // The switch yields null for any name it does not know, including a missing algorithm,
            // which reads as the empty string.
            if (predicate is null)
            {
                return Result.Fail<DigitCheck>(
                    "unknown_pack_algorithm", name + ": " + algorithm);
            }

            checks.Add(predicate);
        }

        return Result.Ok(new DigitCheck(name, checks));
    }

    /// <summary>
    /// Keeps every character in the decimal-digit Unicode category, so non-ASCII digits such as
    /// Arabic-Indic ones are kept too, and Num later reads their numeric value.
    /// </summary>
    internal static string ExtractDigits(string value)
    {
        var sb = new StringBuilder(value.Length);
        foreach (var ch in value)
        {
            if (char.GetUnicodeCategory(ch) == UnicodeCategory.DecimalDigitNumber)
            {
                sb.Append(ch);
            }
        }

        return sb.ToString();
    }

    private static int Num(char ch)
        => CharUnicodeInfo.GetDecimalDigitValue(ch);

    /// <summary>
    /// Reads 1 to 18 digits into a long; 18 digits stay below long.MaxValue, so the loop cannot
    /// overflow, and an empty or longer string fails instead.
    /// </summary>
    private static bool Big(string digits, out long value)
    {
        value = 0;
        if (digits.Length == 0 || digits.Length > 18)
        {
            return false;
        }

        foreach (var ch in digits)
        {
            value = value * 10 + Num(ch);
        }

        return true;
    }

    private static int Int(JsonNode check, string key)
        => check[key].AsInt() ?? throw new FormatException(key);

    private static int[] Ints(JsonNode check, string key)
    {
        if (check[key].Kind != JsonKind.List)
        {
            throw new FormatException(key);
        }

        return check[key].Items
            .Select(item => item.AsInt() ?? throw new FormatException(key))
            .ToArray();
    }

    private static (int From, int To) Window(JsonNode check, string key)
    {
        var pair = Ints(check, key);
        if (pair.Length != 2)
        {
            throw new FormatException(key);
        }

        return (pair[0], pair[1]);
    }

    /// <summary>
    /// Remainder that is never negative: for value -3 and modulus 11, -3 % 11 is -3, plus 11 gives
    /// 8, and 8 % 11 stays 8.
    /// </summary>
    private static int Positive(long value, int modulus)
        => (int)(((value % modulus) + modulus) % modulus);

    /// <summary>
    /// Clamps both ends to the string so a window never throws: for "12345", (3, 10) yields "45"
    /// and (7, 9) yields the empty string, which Big then rejects.
    /// </summary>
    private static string Slice(string value, int from, int to)
    {
        from = Math.Max(0, Math.Min(from, value.Length));
        to = Math.Max(from, Math.Min(to, value.Length));
        return value.Substring(from, to - from);
    }

    private static Func<string, string, bool> Luhn(JsonNode check)
    {
        // Optional; when positive, only that many trailing digits are summed.
        var limit = check["doublingSkip"].AsInt();

        return (_, input) =>
        {
            if (limit is > 0 && input.Length > limit)
            {
                // Only the last digits up to the limit take part.
                input = input.Substring(input.Length - limit.Value);
            }

            var sum = 0;
            // Walks from the rightmost digit; every second one (odd i) is doubled and reduced by 9
            // when above 9. For "18": 8 stays 8, 1 doubles to 2, the sum is 10, so it passes. An
            // empty digit string sums to 0 and also passes.
            for (var i = 0; i < input.Length; i++)
            {
                var value = Num(input[input.Length - 1 - i]);
                if (i % 2 == 1)
                {
                    value *= 2;
                    if (value > 9)
                    {
                        value -= 9;
                    }
                }

                sum += value;
            }

            return sum % 10 == 0;
        };
    }

    /// <summary>
    /// Weighted-sum check on the digit string; weights and a positive modulus are required, and the
    /// target must come from a digit position or a fixed number.
    /// </summary>
    private static Func<string, string, bool> Mod97(JsonNode check)
    {
        var fieldLengths = check["length"].AsInt();
        var forbidden = check["forbidden"].Items.Select(n => n.AsString() ?? "")
            .ToArray();
        var weights = Ints(check, "weights");
        var modulus = Int(check, "modulus");
        if (modulus <= 0)
        {
            throw new FormatException("modulus");
        }

        // When leadingDigits is a map, a first sum equal to its valueMod is recomputed with its
        // own weights.
        var leadingDigits = check["leadingDigits"];
        int? expected = leadingDigits.Kind == JsonKind.Map
            ? Int(leadingDigits, "valueMod") : null;
        var leadingWeights = leadingDigits.Kind == JsonKind.Map
            ? Ints(leadingDigits, "weights") : Array.Empty<int>();
        var passthrough = check["passthrough"].AsInt();
        // When equal is a map, the sum becomes complementTo minus the sum, and checkWeight if that
        // exceeds leftWindow: with complementTo 11, leftWindow 9, checkWeight 0, a sum of 1
        // becomes 10 and then 0, while 5 becomes 6.
        var equal = check["equal"];
        int? complement = equal.Kind == JsonKind.Map
            ? Int(equal, "complementTo") : null;
        var positions = equal.Kind == JsonKind.Map
            ? Int(equal, "leftWindow") : 0;
        var checkWeight = equal.Kind == JsonKind.Map
            ? Int(equal, "checkWeight") : 0;
        var digits = check["digit"];
        var checkPosition = digits["checkPosition"].AsInt();
        var expectRight = digits["isCheckValue"].AsInt();
        // At least one target is required; checkPosition is used when both are set.
        if (checkPosition is null && expectRight is null)
        {
            throw new FormatException("digit");
        }

        return (_, value) =>
        {
            if (fieldLengths is { } exact && value.Length != exact)
            {
                return false;
            }

            if (forbidden.Contains(value, StringComparer.Ordinal))
            {
                return false;
            }

            // With weights [1, 2] and modulus 10, "341" gives 3*1 + 4*2 = 11, reduced to 1, which
            // matches a checkPosition of -1, the last digit.
            var total = Sum(weights, value);
            if (expected is { } alternate && total == alternate)
            {
                total = Sum(leadingWeights, value);
            }

            // A sum equal to passthrough rejects the value outright.
            if (passthrough is { } unchanged && total == unchanged)
            {
                return false;
            }

            if (complement is { } sumTo)
            {
                total = sumTo - total;
                if (total > positions)
                {
                    total = checkWeight;
                }
            }

            if (checkPosition is { } window)
            {
                // Negative positions count from the end; positions outside the string reject
                // instead of throwing.
                if (window >= value.Length || window < -value.Length)
                {
                    return false;
                }

                return total
                    == Num(value[window >= 0 ? window : value.Length + window]);
            }

            return expectRight is not null ? total == expectRight : false;
        };

        // Multiplies weights with digits from the left until either list runs out, accumulating in
        // a long before reducing by the captured modulus; the weights are a parameter so both
        // weight lists can use it.
        int Sum(int[] weights, string value)
        {
            long sum = 0;
            for (var i = 0; i < System.Math.Min(weights.Length, value.Length); i++)
            {
                sum += (long)weights[i] * Num(value[i]);
            }

            return Positive(sum, modulus);
        }
    }

    /// <summary>
    /// Date check on the digit string: the digit count selects a layout naming where year, month
    /// and day sit and how to shift them before a calendar check.
    /// </summary>
    private static Func<string, string, bool> Mod97Iban(JsonNode check)
    {
        var lengths = new Dictionary<int, DateLayout>();
        foreach (var entry in check["lengths"].Properties)
        {
            // Keys must be plain unsigned decimal integers, with no sign or spaces, naming a
            // digit-string length; a map with no keys is rejected below.
            if (!int.TryParse(entry.Key, NumberStyles.None,
                    CultureInfo.InvariantCulture, out var size))
            {
                throw new FormatException("lengths");
            }

            var pivot = entry.Value["pivot"];
            var layout = new DateLayout
            {
                YearSpan = Window(entry.Value, "year"),
                MonthSpan = Window(entry.Value, "month"),
                DaySpan = Window(entry.Value, "day"),
            };
            // yearBase defaults to 0; a pivot map adds onOrAfter to years at or above at, and
            // before to the rest.
            layout.YearOffset = entry.Value["yearBase"].AsInt() ?? 0;
            if (pivot.Kind == JsonKind.Map)
            {
                layout.YearPivot = (Int(pivot, "at"), Int(pivot, "onOrAfter"),
                    Int(pivot, "before"));
            }

            lengths[size] = layout;
        }

        if (lengths.Count == 0)
        {
            throw new FormatException("lengths");
        }

        // With minimum, days above after are reduced by reduce; with today, a year later than the
        // current one is pulled back by that amount.
        var minimum = check["minimum"];
        int? after = minimum.Kind == JsonKind.Map
            ? Int(minimum, "after") : null;
        var reduce = minimum.Kind == JsonKind.Map
            ? Int(minimum, "reduce") : 0;
        var today = check["today"].AsInt();

        return (_, input) =>
        {
            // Example with length 6, windows year (0, 2), month (2, 4), day (4, 6), and pivot at
            // 30, onOrAfter 1900, before 2000: "851231" reads year 85, shifted to 1985, month 12,
            // day 31, and passes; with minimum after 50, reduce 50, a day of 62 is read as 12.
            if (!lengths.TryGetValue(input.Length, out var length))
            {
                return false;
            }

            if (!Big(Slice(input, length.YearSpan.From, length.YearSpan.To),
                    out var year)
                || !Big(Slice(input, length.MonthSpan.From, length.MonthSpan.To),
                    out var month)
                || !Big(Slice(input, length.DaySpan.From, length.DaySpan.To),
                    out var day))
            {
                return false;
            }

            year += length.YearOffset;
            if (length.YearPivot is { } offsets)
            {
                year += year >= offsets.At ? offsets.OnOrAfter : offsets.Before;
            }

            if (after is { } threshold && day > threshold)
            {
                day -= reduce;
            }

            // Reads the clock, so the same value can pass in one year and fail in another.
            if (today is { } delta && delta != 0
                && year > DateTime.Today.Year)
            {
                year -= delta;
            }

            // The year and month ranges are checked first, so DaysInMonth, which throws outside
            // them, only ever receives valid arguments.
            return year is >= 1 and <= 9999 && month is >= 1 and <= 12
                && day is >= 1 && day <= DateTime.DaysInMonth((int)year, (int)month);
        };
    }

    /// <summary>
    /// Fixed-length check: the number in the realPart window is weighted and compared with the
    /// number in the restPart window.
    /// </summary>
    private static Func<string, string, bool> Mod11Weight(JsonNode check)
    {
        var length = Int(check, "length");
        var real = Window(check, "realPart");
        var rest = Window(check, "restPart");
        // wholeNumber is read as a double and truncated to a long.
        var whole = (long)(check["wholeNumber"].AsDouble()
                           ?? throw new FormatException("wholeNumber"));
        var weights = Ints(check, "weights");
        var limit = Int(check, "lengthLimit");
        var modulus = Int(check, "modulus");
        if (modulus <= 0)
        {
            throw new FormatException("modulus");
        }

        var flagged = Ints(check, "flaggedResults");

        return (_, input) =>
        {
            if (input.Length != length)
            {
                return false;
            }

            var prefix = Slice(input, real.From, real.To);
            if (!Big(prefix, out var number)
                || !Big(Slice(input, rest.From, rest.To), out var expected))
            {
                return false;
            }

            // A realPart number at or below wholeNumber passes without any weighting.
            if (number <= whole)
            {
                return true;
            }

            long value = 0;
            for (var i = 0; i < System.Math.Min(prefix.Length, weights.Length); i++)
            {
                value += (long)Num(prefix[i]) * weights[i];
            }

            // The sum is reduced only above lengthLimit: with prefix "12", weights [3, 1] and
            // limit 9, 1*3 + 2*1 = 5 stays 5 and restPart must read 5, while a sum of 14 with
            // modulus 11 would become 3.
            if (value > limit)
            {
                value = Positive(value, modulus);
            }

            // A result listed in flaggedResults counts as 0.
            if (flagged.Contains((int)value))
            {
                value = 0;
            }

            return value == expected;
        };
    }

    /// <summary>
    /// Requires the digits to begin with a fixed sequence, with a count of following digits between
    /// minLength and maxLength inclusive.
    /// </summary>
    private static Func<string, string, bool> Incremental(JsonNode check)
    {
        var prefix = check["prefix"].AsString();
        var suffix = check["suffix"].AsString()
                     ?? throw new FormatException("suffix");
        var minRemaining = Int(check, "minLength");
        var maxRemaining = Int(check, "maxLength");

        return (value, input) =>
        {
            // When the raw value starts with prefix, digits are re-extracted from what follows, so
            // digits inside the prefix do not count: with prefix "AB1", suffix "42" and value
            // "AB1-4212", the digits are "4212", they begin with "42", and 2 remain.
            if (!string.IsNullOrEmpty(prefix)
                && value.StartsWith(prefix, StringComparison.Ordinal))
            {
                input = ExtractDigits(value.Substring(prefix!.Length));
            }

            if (!input.StartsWith(suffix, StringComparison.Ordinal))
            {
                return false;
            }

            var remaining = input.Length - suffix.Length;
            return remaining >= minRemaining && remaining <= maxRemaining;
        };
    }

    /// <summary>
    /// One date layout per digit count: three windows whose end index is exclusive, plus the year
    /// adjustments.
    /// </summary>
    private sealed class DateLayout
    {
        public (int From, int To) YearSpan { get; set; }

        public (int From, int To) MonthSpan { get; set; }

        public (int From, int To) DaySpan { get; set; }

        public int YearOffset { get; set; }

        public (int At, int OnOrAfter, int Before)? YearPivot { get; set; }
    }
}
