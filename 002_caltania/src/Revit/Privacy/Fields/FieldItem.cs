/*
 * Pairs a field name with its decomposed parts as an immutable value that has value equality,
 * record-style text and deconstruction into its two members. ToString builds "FieldItem { Field =
 * …, Parts = … }" by way of PrintMembers.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Caltania.Privacy.Fields
{
    /// <summary>
    /// One field's name paired with its decomposed parts.
    /// </summary>
    public readonly struct FieldItem : IEquatable<FieldItem>
    {
        public FieldItem(string Field, FieldParts Parts) { this.Field = Field; this.Parts = Parts; }

        public string Field { get; init; }
        public FieldParts Parts { get; init; }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("FieldItem");
            sb.Append(" { ");
            // PrintMembers always returns true, so a space always comes before the closing brace.
            if (PrintMembers(sb)) sb.Append(' ');
            sb.Append('}');
            return sb.ToString();
        }

        private bool PrintMembers(StringBuilder sb)
        {
            sb.Append(nameof(Field));
            sb.Append(" = ");
            sb.Append(Field);
            sb.Append(", ");
            sb.Append(nameof(Parts));
            sb.Append(" = ");
            // Parts is appended through its ToString, which renders the part-map JSON.
            sb.Append(Parts);
            return true;
        }

        public static bool operator !=(FieldItem left, FieldItem right) => !(left == right);
        public static bool operator ==(FieldItem left, FieldItem right) => left.Equals(right);

        /// <summary>
        /// Multiplying the field hash by the constant before adding the parts hash makes the two
        /// hashes' order matter; a null Field hashes as 0.
        /// </summary>
        public override int GetHashCode()
            => EqualityComparer<string>.Default.GetHashCode(Field) * -1521134295 + EqualityComparer<FieldParts>.Default.GetHashCode(Parts);
        public override bool Equals(object? obj) => obj is FieldItem other && Equals(other);
        /// <summary>
        /// Field is compared with ordinal string equality.
        /// </summary>
        public bool Equals(FieldItem other) => Field == other.Field && Parts == other.Parts;

        public void Deconstruct(out string Field, out FieldParts Parts)
        {
            Field = this.Field;
            Parts = this.Parts;
        }
    }
}
