/*
 * PatternRule holds five values (a label, a detail text, a PyPattern, an integer limit and an
 * optional DigitCheck) and gives them value semantics. Equals, GetHashCode, == and != all compare
 * the same five fields. ToString and PrintMembers render the fields through StringTable captions.
 * Clone and Deconstruct copy them out. Every field can be reassigned through its setter, and that
 * changes the rule's equality and hash code.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.CompilerServices;
using Caltania.Privacy.Engine;
using Caltania.Privacy.Packs;
using Resources;

namespace Obligations.Spans
{
    internal sealed class PatternRule : IEquatable<PatternRule>
    {
        private string label;
        private string detail;
        private PyPattern pattern;
        private int limit;
        /// <summary>
        /// May be null; the constructor, the Validator property, Clone and Deconstruct all pass
        /// null through unchanged.
        /// </summary>
        private DigitCheck? validator;

        /// <summary>
        /// Stores the arguments as given, without any checks, so a null label, detail or pattern is
        /// accepted as well.
        /// </summary>
        public PatternRule(string label, string detail, PyPattern pattern, int limit, DigitCheck? Validator)
        {
            this.label = label;
            this.detail = detail;
            this.pattern = pattern;
            this.limit = limit;
            validator = Validator;
        }

        /// <summary>
        /// Always typeof(PatternRule), and the class is sealed, so the type check in Equals never
        /// rejects a PatternRule.
        /// </summary>
        private Type EqualityContract => typeof(PatternRule);

        public string GetLabel()
        {
            return label;
        }

        public void SetLabel(string value)
        {
            label = value;
        }

        public string GetDetail()
        {
            return detail;
        }

        public void SetDetail(string value)
        {
            detail = value;
        }

        public PyPattern GetPattern()
        {
            return pattern;
        }

        public void SetPattern(PyPattern value)
        {
            pattern = value;
        }

        public int GetLimit()
        {
            return limit;
        }

        public void SetLimit(int value)
        {
            limit = value;
        }

        public DigitCheck? Validator
        {
            get => validator;
            set => validator = value;
        }

        /// <summary>
        /// PrintMembers always returns true, so a space is always written before the closing brace.
        /// </summary>
        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append(StringTable.ToStringPrefix());
            builder.Append(StringTable.ResourceString81());
            if (PrintMembers(builder))
            {
                builder.Append(' ');
            }
            builder.Append('}');

            return builder.ToString();
        }

        private bool PrintMembers(StringBuilder builder)
        {
            // Throws InsufficientExecutionStackException if the stack is nearly exhausted, before
            // any field is rendered.
            RuntimeHelpers.EnsureSufficientExecutionStack();
            builder.Append(StringTable.LabelCaption());
            builder.Append((object)GetLabel());
            builder.Append(StringTable.DetailCaption());
            builder.Append((object)GetDetail());
            builder.Append(StringTable.PatternCaption());
            builder.Append((object)GetPattern());
            builder.Append(StringTable.LimitCaption());
            builder.Append(GetLimit().ToString());
            builder.Append(StringTable.ValidatorCaption());
            builder.Append((object?)Validator);

            return true;
        }

        public static bool operator !=(PatternRule? left, PatternRule? right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Two nulls compare equal through ReferenceEquals; if only left is null the result is
        /// false; otherwise left.Equals(right) decides.
        /// </summary>
        public static bool operator ==(PatternRule? left, PatternRule? right)
        {
            return ReferenceEquals(left, right)

                || !ReferenceEquals(left, null) && left.Equals(right);
        }

        /// <summary>
        /// Folds the contract type and the five fields in declaration order, multiplying by
        /// -1521134295 before each addition. Because the setters change fields, a rule changed
        /// after being used as a dictionary key or set member will hash differently.
        /// </summary>
        public override int GetHashCode()
        {
            return ((((EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * -1521134295
                    + EqualityComparer<string>.Default.GetHashCode(label)) * -1521134295
                    + EqualityComparer<string>.Default.GetHashCode(detail)) * -1521134295
                    + EqualityComparer<PyPattern>.Default.GetHashCode(pattern)) * -1521134295
                    + EqualityComparer<int>.Default.GetHashCode(limit)) * -1521134295
                    + EqualityComparer<DigitCheck?>.Default.GetHashCode(validator!);
        }

        /// <summary>
        /// A non-PatternRule argument becomes null through the as cast, so the typed Equals returns
        /// false.
        /// </summary>
        public override bool Equals(object? obj)
        {
            return Equals(obj as PatternRule);
        }

        /// <summary>
        /// Same reference returns true at once; otherwise every field is compared with its default
        /// comparer, stopping at the first mismatch.
        /// </summary>
        public bool Equals(PatternRule? other)
        {
            return ReferenceEquals(this, other)

                || !ReferenceEquals(other, null)
                && EqualityContract == other.EqualityContract
                && EqualityComparer<string>.Default.Equals(label, other.label)
                && EqualityComparer<string>.Default.Equals(detail, other.detail)
                && EqualityComparer<PyPattern>.Default.Equals(pattern, other.pattern)
                && EqualityComparer<int>.Default.Equals(limit, other.limit)
                && EqualityComparer<DigitCheck?>.Default.Equals(validator, other.validator);
        }

        /// <summary>
        /// Creates new object with same properties as this one.
        /// </summary>
        public PatternRule Clone()
        {
            return new PatternRule(this);
        }

        /// <summary>
        /// Used only by Clone; assigns each field from the original, so the clone and the original
        /// compare equal until either is changed.
        /// </summary>
        private PatternRule(PatternRule original)
        {
            label = original.label;
            detail = original.detail;
            pattern = original.pattern;
            limit = original.limit;
            validator = original.validator;
        }

        /// <summary>
        /// Outputs the fields in constructor parameter order, so a rule can be taken apart
        /// positionally and rebuilt with the public constructor.
        /// </summary>
        public void Deconstruct(out string label, out string detail, out PyPattern pattern, out int limit, out DigitCheck? Validator)
        {
            label = GetLabel();
            detail = GetDetail();
            pattern = GetPattern();
            limit = GetLimit();
            Validator = this.Validator;
        }
    }
}
