using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Caltania.Foundation;

namespace Caltania.Privacy.Fields
{
    /// <summary>
    /// A field's decomposition — EVERY part, each <c>null</c> when the field has
    /// no value for it. The member keys are declared once here as
    /// <see cref="PartNames"/>, in their fixed order.
    /// </summary>
    public sealed partial class FieldParts
    {
        /// <summary>
        /// One shared instance with every part null; its init-only setters keep it unchanged after
        /// construction.
        /// </summary>
        public static FieldParts Empty { get; } = new FieldParts();

        // Member keys, in their fixed order.
        public static readonly IReadOnlyList<string> PartNames = new[]
        {
            Members.Value, Members.Flag, Members.Filled, Members.Default,
            Members.Code, Members.Source, Members.Number, Members.Codes,
            Members.Designation, Members.Fingerprint, Members.Identifier, Members.Text,
        };

        public double? Value { get; init; }
        /// <summary>True when the decomposed value is integer-form, so its member
        /// slot prints as an integer.</summary>
        public bool ValueIsInteger { get; init; }
        public bool? Flag { get; init; }
        public bool? Filled { get; init; }
        public bool? Default { get; init; }
        public string? Code { get; init; }
        /// <summary>
        /// The vocabulary the code came from.
        /// </summary>
        public string? Source { get; init; }
        public int? Number { get; init; }
        public IReadOnlyList<string>? Codes { get; init; }
        public string? Designation { get; init; }
        public string? Fingerprint { get; init; }
        public string? Identifier { get; init; }
        public string? Text { get; init; }
        /// <summary>
        /// The reason the field's read failed, when it did; null otherwise.
        /// </summary>
        public Failure? Failure { get; init; }

        /// <summary>The present parts' names, in <see cref="PartNames"/> order.</summary>
        public IReadOnlyList<string> Names => PartNames.Where(Has).ToArray();

        /// <summary>
        /// The compact <c>{...}</c> part-map JSON — present parts only, keys in
        /// ordinal order; codes as an array of JSON strings; the value in its
        /// canonical number text; other texts JSON-escaped.
        /// </summary>
        public string ToJson()
        {
            var sb = new StringBuilder("{");
            bool first = true;
            // Keys are sorted ordinally here, independent of PartNames order, so the JSON text is
            // stable for equal parts.
            foreach (string name in PartNames.Where(Has).OrderBy(n => n, StringComparer.Ordinal))
            {
                if (!first) sb.Append(',');
                first = false;
                sb.Append('"').Append(name).Append("\":");
                // The ! operators in this loop rely on Has reporting a part only when its property
                // is non-null; otherwise they throw.
                if (name == Members.Value)
                    sb.Append(FormatValue(Value!.Value, ValueIsInteger));
                else if (name == Members.Flag || name == Members.Filled || name == Members.Default)
                    sb.Append(FlagOf(name) == true ? "true" : "false");
                else if (name == Members.Number)
                    sb.Append(Number!.Value.ToString(CultureInfo.InvariantCulture));
                else if (name == Members.Codes)
                    sb.Append('[').Append(string.Join(",", Codes!.Select(Quote))).Append(']');
                else
                    sb.Append(Quote(ValueFor(name)!));
            }
            return sb.Append('}').ToString();
        }

        public override string ToString() => ToJson();

        /// <summary>
        /// Only the string-valued parts map here; any other name gives null.
        /// </summary>
        internal string? ValueFor(string name) => name switch
        {
            Members.Code => Code,
            Members.Source => Source,
            Members.Designation => Designation,
            Members.Fingerprint => Fingerprint,
            Members.Identifier => Identifier,
            Members.Text => Text,
            _ => null,
        };

        /// <summary>
        /// Any name other than Flag or Filled falls to Default, so callers must pass only these
        /// three.
        /// </summary>
        private bool? FlagOf(string name) => name switch
        {
            Members.Flag => Flag,
            Members.Filled => Filled,
            _ => Default,
        };

        internal static string FormatValue(double v, bool integer)
        {
            // An integer-form value, or a whole number below 1e15, prints as an
            // integer; anything else goes through the canonical number text.
            if (!integer && (Math.Floor(v) != v || Math.Abs(v) >= 1e15)) return FieldValue.RenderNumber(v);
            // With the integer flag set, the cast to long drops any fraction toward zero.
            return ((long)v).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A JSON string literal for a part value: escapes for " and \, newline,
        /// CR and tab as \n \r \t, any other control character and any surrogate
        /// as \uXXXX with uppercase hex; everything else passes through as written.
        /// </summary>
        internal static string Quote(string value)
        {
            var sb = new StringBuilder(value.Length + 2).Append('"');
            foreach (char c in value)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < 0x20 || char.IsSurrogate(c)) sb.Append("\\u").Append(((int)c).ToString("X4", CultureInfo.InvariantCulture));
                        else sb.Append(c);
                        break;
                }
            }
            return sb.Append('"').ToString();
        }
    }
}
