/*
 * Checks protobuf messages against the buf.validate field rules attached to their descriptors and
 * reports each broken rule as a ContractViolation carrying a field path. Validate starts Walk at
 * the root with an empty prefix. Walk recurses through nested messages, repeated items and map
 * values in field-number order, and hands scalar values to ValidateField, which routes strings on
 * to ValidateString. UnsupportedRules scans descriptors instead of values and compares each
 * field's rules with SupportedSubset, so any declared rule that Walk would ignore gets reported.
 * Field rules and compiled patterns are cached in static dictionaries that every call shares.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Caltania.Bim.Contracts;

/// <summary>
/// Runtime validator for the buf.validate rules the contracts declare. It
/// evaluates string min_len, max_len, pattern and uuid, required message
/// fields, int32.gte, double.finite, enum not_in, bytes min_len, max_len and
/// len, and repeated.max_items; <see cref="UnsupportedRules"/> reports any
/// declared rule outside this set.
/// </summary>
public static partial class ContractValidator
{
    /// <summary>
    /// Caches each field's rules extension per descriptor, including a null result for fields
    /// without options, so Walk and UnsupportedRules read the options only once per descriptor.
    /// Under contention GetOrAdd may run the factory more than once, but only one result is kept.
    /// </summary>
    private static readonly ConcurrentDictionary<Google.Protobuf.Reflection.FieldDescriptor, Buf.Validate.FieldRules?> FieldRulesCache =
        new ConcurrentDictionary<Google.Protobuf.Reflection.FieldDescriptor, Buf.Validate.FieldRules?>();

    /// <summary>
    /// Holds compiled regexes keyed by the declared pattern text, compared ordinally. Entries are
    /// never removed, so the cache grows with the number of distinct patterns.
    /// </summary>
    private static readonly ConcurrentDictionary<string, Regex> PatternCacheCore =
        new ConcurrentDictionary<string, Regex>(StringComparer.Ordinal);

    /// <summary>
    /// Bounds every pattern and uuid match; Matches turns a timeout into a failed match.
    /// </summary>
    private static readonly TimeSpan RegexTimeout = TimeSpan.FromSeconds(1);

    private static readonly Regex UuidPattern = new Regex(UuidPatternText, RegexOptions.CultureInvariant, RegexTimeout);

    public static IReadOnlyList<ContractViolation> Validate(Google.Protobuf.IMessage message)
    {
        // An empty list means every evaluated rule held. Root fields get bare names as paths
        // because the prefix starts empty.
        var violations = new List<ContractViolation>();
        Walk(message, string.Empty, violations);
        return violations;
    }

    /// <summary>
    /// The gate's fail-closed scan: every rule a corpus file declares that
    /// this validator does not evaluate, whether on a message, a oneof or a
    /// field. Each entry names the declaring element so a new corpus
    /// construct cannot be accepted silently.
    /// </summary>
    public static IReadOnlyList<string> UnsupportedRules(
        IEnumerable<Google.Protobuf.Reflection.FileDescriptor> files)
    {
        var unsupported = new List<string>();
        // Covers every top-level message type of every file plus all nested types at any depth,
        // through Flatten.
        foreach (var message in files.SelectMany(static f => f.MessageTypes).SelectMany(Flatten))
        {
            var messageRules = message.GetOptions()?
                .GetExtension<Buf.Validate.MessageRules>(Buf.Validate.ValidateExtensions.Message);
            // CalculateSize() > 0 means at least one rule is set on the message. Walk never
            // evaluates message-level rules, so any such rule is reported.
            if (messageRules is not null && messageRules.CalculateSize() > 0)
            {
                unsupported.Add(message.FullName + UnsupportedOneof);
            }

            foreach (var oneof in message.Oneofs)
            {
                var oneofRules = oneof.GetOptions()?
                    .GetExtension<Buf.Validate.OneofRules>(Buf.Validate.ValidateExtensions.Oneof);
                // Oneof-level rules are likewise never evaluated, so any that are set are
                // reported.
                if (oneofRules is not null && oneofRules.CalculateSize() > 0)
                {
                    unsupported.Add(message.FullName
                        + PathSeparator + oneof.Name + UnsupportedOneofSuffix);
                }
            }

            foreach (var field in message.Fields.InFieldNumberOrder())
            {
                var rules = FieldRules(field);
                // Walk checks required only on singular message fields, so required counts as
                // supported only there. On a scalar or repeated field it stays out of the
                // projection, and the field is reported.
                var required = field.FieldType == Google.Protobuf.Reflection.FieldType.Message && !field.IsRepeated;
                // Protobuf message equality compares every set field, so any rule the projection
                // dropped, such as int32.lte, makes the two differ. The entry appends the rules
                // message's text form.
                if (rules is not null && !SupportedSubset(rules, required).Equals(rules))
                {
                    unsupported.Add(field.FullName + UnsupportedFieldSeparator + rules);
                }
            }
        }

        return unsupported;
    }

    /// <summary>
    /// Yields in pre-order: each message comes before its nested types, recursively.
    /// </summary>
    private static IEnumerable<Google.Protobuf.Reflection.MessageDescriptor> Flatten(
        Google.Protobuf.Reflection.MessageDescriptor message)
    {
        yield return message;
        foreach (var nested in message.NestedTypes.SelectMany(Flatten))
        {
            yield return nested;
        }
    }

    private static Buf.Validate.FieldRules? FieldRules(Google.Protobuf.Reflection.FieldDescriptor field)
    {
        return FieldRulesCache.GetOrAdd(
            field,
            static f => f.GetOptions()?.GetExtension<Buf.Validate.FieldRules>(Buf.Validate.ValidateExtensions.Field));
    }

    private static void Walk(Google.Protobuf.IMessage message, string pathPrefix, List<ContractViolation> violations)
    {
        foreach (var field in message.Descriptor.Fields.InFieldNumberOrder())
        {
            var rules = FieldRules(field);
            // For nested messages the callers have already appended PathSeparator to the prefix,
            // so the field name is concatenated directly.
            var path = pathPrefix + field.Name;

            // For a map field only message values are walked. Scalar values are skipped, and no
            // rules declared on the map field are evaluated here. The key enters the path through
            // its default string conversion.
            if (field.IsMap)
            {
                foreach (System.Collections.DictionaryEntry entry in (System.Collections.IDictionary)field.Accessor.GetValue(message))
                {
                    if (entry.Value is Google.Protobuf.IMessage value)
                    {
                        Walk(value, path + MapKeyPrefix + entry.Key + MapKeySuffix, violations);
                    }
                }

                continue;
            }

            if (field.IsRepeated)
            {
                var values = (System.Collections.IList)field.Accessor.GetValue(message);
                var repeatedRules = rules?.Repeated;
                // The count is widened to ulong to compare with max_items. For example, max_items
                // 3 with 4 items gives one violation for the whole field, not one per extra item.
                if (repeatedRules is { HasMaxItems: true } && (ulong)values.Count > repeatedRules.MaxItems)
                {
                    violations.Add(new ContractViolation(path, "repeated exceeds the declared max_items"));
                }

                for (var i = 0; i < values.Count; i++)
                {
                    // Each element gets its own path with its zero-based index, formatted
                    // invariantly so that paths do not change with the current culture.
                    var itemPath = path + IndexPrefix + i.ToString(System.Globalization.CultureInfo.InvariantCulture) + IndexSuffix;
                    var itemRules = rules?.Repeated?.Items;
                    if (itemRules is not null)
                    {
                        // ValidateField acts only on scalar-type rules, so message elements are
                        // checked by the Walk call below.
                        ValidateField(itemRules, values[i], itemPath, violations);
                    }

                    if (values[i] is Google.Protobuf.IMessage itemMessage)
                    {
                        Walk(itemMessage, itemPath + PathSeparator, violations);
                    }
                }

                continue;
            }

            if (field.FieldType == Google.Protobuf.Reflection.FieldType.Message)
            {
                // An unset singular message field reads back as null, so the type test fails and
                // the required check applies. A message that is set but empty is walked and
                // satisfies required.
                if (field.Accessor.GetValue(message) is Google.Protobuf.IMessage nested)
                {
                    Walk(nested, path + PathSeparator, violations);
                }
                else if (rules is { Required: true })
                {
                    violations.Add(new ContractViolation(path, "required message field is unset"));
                }

                continue;
            }

            // Fields with explicit presence, such as proto3 optional fields and oneof members, are
            // checked only when set. Implicit-presence scalars are always checked, so an empty
            // string against min_len 1 is a violation.
            if (rules is not null && (!field.HasPresence || field.Accessor.HasValue(message)))
            {
                ValidateField(rules, field.Accessor.GetValue(message), path, violations);
            }
        }
    }

    private static void ValidateField(
        Buf.Validate.FieldRules rules,
        object? value,
        string path,
        List<ContractViolation> violations)
    {
        // Rule types that have no case here are skipped silently; UnsupportedRules is where they
        // surface.
        switch (rules.TypeCase)
        {
            case Buf.Validate.FieldRules.TypeOneofCase.String:
                // A value that is not a string, null included, is validated as the empty string.
                ValidateString(rules.String, value as string ?? string.Empty, path, violations);
                break;
            // Only the gte choice of the greater-than oneof is evaluated. Any other choice matches
            // no case and goes unchecked.
            case Buf.Validate.FieldRules.TypeOneofCase.Int32 when rules.Int32.GreaterThanCase == Buf.Validate.Int32Rules.GreaterThanOneofCase.Gte:
                if (Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture) < rules.Int32.Gte)
                {
                    violations.Add(new ContractViolation(path, "below int32.gte"));
                }

                break;
            case Buf.Validate.FieldRules.TypeOneofCase.Double:
                // The check runs only when finite is true and the boxed value is a double; NaN and
                // both infinities fail it.
                if (rules.Double.Finite
                    && value is double d
                    && (double.IsNaN(d) || double.IsInfinity(d)))
                {
                    violations.Add(new ContractViolation(path, "non-finite double"));
                }

                break;
            case Buf.Validate.FieldRules.TypeOneofCase.Enum:
                // Convert.ToInt32 turns the boxed enum value into its number so that it can be
                // compared with the not_in numbers. Any number not on the list passes.
                if (rules.Enum.NotIn.Contains(Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture)))
                {
                    violations.Add(new ContractViolation(path, "enum value is on the not_in list"));
                }

                break;
            case Buf.Validate.FieldRules.TypeOneofCase.Bytes:
                // A missing ByteString counts as length 0. The three bounds are checked
                // independently, so with min_len 20 and len 16 a 10-byte value yields two
                // violations.
                var length = (ulong)((value as Google.Protobuf.ByteString)?.Length ?? 0);
                if (rules.Bytes.HasMinLen && length < rules.Bytes.MinLen)
                {
                    violations.Add(new ContractViolation(path, "below bytes.min_len"));
                }

                if (rules.Bytes.HasMaxLen && length > rules.Bytes.MaxLen)
                {
                    violations.Add(new ContractViolation(path, "above bytes.max_len"));
                }

                if (rules.Bytes.HasLen && length != rules.Bytes.Len)
                {
                    violations.Add(new ContractViolation(path, "bytes length differs from declared len"));
                }

                break;
        }
    }

    private static void ValidateString(
        Buf.Validate.StringRules rules,
        string text,
        string path,
        List<ContractViolation> violations)
    {
        // Lengths are compared in code points. For example, "a" followed by one emoji counts 2
        // here, although its UTF-16 Length is 3.
        var characters = (ulong)UnicodeCodePointCount(text);
        if (rules.HasMinLen && characters < rules.MinLen)
        {
            violations.Add(new ContractViolation(path, "below min_len"));
        }

        if (rules.HasMaxLen && characters > rules.MaxLen)
        {
            violations.Add(new ContractViolation(path, "above max_len"));
        }

        // IsMatch succeeds on a match anywhere in the text unless the pattern anchors itself. A
        // timeout counts as no match, so the field is reported.
        if (rules.HasPattern && !Matches(PatternCache(rules.Pattern), text))
        {
            violations.Add(new ContractViolation(path, "does not match pattern"));
        }

        if (rules.WellKnownCase == Buf.Validate.StringRules.WellKnownOneofCase.Uuid && rules.Uuid)
        {
            // An empty value gets its own message instead of a pattern failure.
            if (text.Length == 0)
            {
                violations.Add(new ContractViolation(path, "empty uuid"));
            }
            else if (!Matches(UuidPattern, text))
            {
                violations.Add(new ContractViolation(path, "not a canonical uuid"));
            }
        }
    }

    /// <summary>
    /// The subset of a declared rule message this validator evaluates; any
    /// difference between a rule and this projection marks it unsupported so
    /// a new corpus construct cannot be accepted silently.
    /// </summary>
    private static Buf.Validate.FieldRules SupportedSubset(Buf.Validate.FieldRules rules, bool required)
    {
        // Starts empty and copies in only the rules that Walk and ValidateField act on, under the
        // same conditions they use, so the two must be changed together.
        var projected = new Buf.Validate.FieldRules();
        if (required && rules.HasRequired)
        {
            projected.Required = rules.Required;
        }

        // A type case not listed below leaves the projection without that rule type, so any such
        // rule is reported.
        switch (rules.TypeCase)
        {
            case Buf.Validate.FieldRules.TypeOneofCase.String:
                var text = new Buf.Validate.StringRules();
                if (rules.String.HasMinLen)
                {
                    text.MinLen = rules.String.MinLen;
                }

                if (rules.String.HasMaxLen)
                {
                    text.MaxLen = rules.String.MaxLen;
                }

                if (rules.String.HasPattern)
                {
                    text.Pattern = rules.String.Pattern;
                }

                if (rules.String.WellKnownCase == Buf.Validate.StringRules.WellKnownOneofCase.Uuid)
                {
                    text.Uuid = rules.String.Uuid;
                }

                projected.String = text;
                break;
            case Buf.Validate.FieldRules.TypeOneofCase.Int32:
                var integer = new Buf.Validate.Int32Rules();
                // A gt bound leaves the projected Int32Rules empty, so the comparison fails and
                // the field is reported.
                if (rules.Int32.GreaterThanCase == Buf.Validate.Int32Rules.GreaterThanOneofCase.Gte)
                {
                    integer.Gte = rules.Int32.Gte;
                }

                projected.Int32 = integer;
                break;
            case Buf.Validate.FieldRules.TypeOneofCase.Double:
                var floating = new Buf.Validate.DoubleRules();
                if (rules.Double.HasFinite)
                {
                    floating.Finite = rules.Double.Finite;
                }

                projected.Double = floating;
                break;
            case Buf.Validate.FieldRules.TypeOneofCase.Enum:
                var enumeration = new Buf.Validate.EnumRules();
                // Only not_in is copied, so in, const or defined_only rules make the projection
                // differ.
                enumeration.NotIn.AddRange(rules.Enum.NotIn);
                projected.Enum = enumeration;
                break;
            case Buf.Validate.FieldRules.TypeOneofCase.Bytes:
                var bytes = new Buf.Validate.BytesRules();
                if (rules.Bytes.HasMinLen)
                {
                    bytes.MinLen = rules.Bytes.MinLen;
                }

                if (rules.Bytes.HasMaxLen)
                {
                    bytes.MaxLen = rules.Bytes.MaxLen;
                }

                if (rules.Bytes.HasLen)
                {
                    bytes.Len = rules.Bytes.Len;
                }

                projected.Bytes = bytes;
                break;
            case Buf.Validate.FieldRules.TypeOneofCase.Repeated:
                var repeated = new Buf.Validate.RepeatedRules();
                if (rules.Repeated.HasMaxItems)
                {
                    repeated.MaxItems = rules.Repeated.MaxItems;
                }

                // Item rules are projected with required false, because Walk never checks required
                // on individual elements.
                if (rules.Repeated.Items is { } items)
                {
                    repeated.Items = SupportedSubset(items, required: false);
                }

                projected.Repeated = repeated;
                break;
        }

        return projected;
    }

    private static Regex PatternCache(string pattern)
    {
        // Each pattern text is compiled once. If it ends with DollarAnchor but not with
        // EscapedDollarAnchor, its last character is replaced with SpanningLineTerminatorAnchor
        // before compiling. The cache key stays the declared text.
        return PatternCacheCore.GetOrAdd(
            pattern,
            static p => new Regex(
                p.EndsWith(DollarAnchor, StringComparison.Ordinal) && !p.EndsWith(EscapedDollarAnchor, StringComparison.Ordinal)
                    ? p.Substring(0, p.Length - 1) + SpanningLineTerminatorAnchor
                    : p,
                RegexOptions.CultureInvariant,
                RegexTimeout));
    }

    private static bool Matches(Regex regex, string text)
    {
        // Callers treat false as a violation, so a match that times out fails the field rather
        // than passing it.
        try
        {
            return regex.IsMatch(text);
        }
        catch (RegexMatchTimeoutException)
        {
            return false;
        }
    }

    /// <summary>
    /// Counts Unicode code points so a supplementary character (a surrogate
    /// pair) is one character, matching the buf.validate length semantics
    /// rather than .NET UTF-16 length.
    /// </summary>
    private static int UnicodeCodePointCount(string text)
    {
        // A pair of high and low surrogates counts once. A lone surrogate of either kind still
        // counts as one code point.
        var count = 0;
        for (var i = 0; i < text.Length; i++)
        {
            if (char.IsHighSurrogate(text[i]) && i + 1 < text.Length && char.IsLowSurrogate(text[i + 1]))
            {
                i++;
            }

            count++;
        }

        return count;
    }
}
