namespace Caltania.Privacy.Fields
{
    public sealed partial class FieldParts
    {
        /// <summary>The part names, as they stand in the whitelist and in the part-map JSON.</summary>
        public static class Members
        {
            public const string Value = "value";
            public const string Flag = "flag";
            public const string Filled = "filled";
            public const string Default = "default";
            public const string Code = "code";
            public const string Source = "source";
            public const string Number = "number";
            public const string Codes = "codes";
            public const string Designation = "designation";
            public const string Fingerprint = "fingerprint";
            public const string Identifier = "identifier";
            public const string Text = "text";
        }

        /// <summary>True when the part <paramref name="name"/> is present.</summary>
        public bool Has(string name) => name switch
        {
            Members.Value => Value.HasValue,
            Members.Flag => Flag.HasValue,
            Members.Filled => Filled.HasValue,
            Members.Default => Default.HasValue,
            Members.Number => Number.HasValue,
            Members.Codes => Codes != null,
            _ => ValueFor(name) != null,
        };
    }
}
