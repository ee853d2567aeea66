/*
 * Three plain record types with settable properties. Text properties start from
 * StringTable.Empty(), and numeric values are nullable double, so an absent number stays distinct
 * from zero. Only property declarations are shown, with no behaviour or validation.
 */
using Resources;

namespace CompilerFeatures
{
    internal sealed class TepItemRecord
    {
        public string Name { get; set; } = StringTable.Empty();

        public string Code { get; set; } = StringTable.Empty();

        public string Kind { get; set; } = StringTable.Empty();

        /// <summary>
        /// Nullable so that an unset lower bound is not read as 0; Maximum below follows the same
        /// rule.
        /// </summary>
        public double? Minimum { get; set; }

        public string Unit { get; set; } = StringTable.Empty();

        public double? Maximum { get; set; }

        public string Description { get; set; } = StringTable.Empty();

        public string Category { get; set; } = StringTable.Empty();

        public string Note { get; set; } = StringTable.Empty();
    }

    internal sealed class TepSimpleRecord
    {
        public string Name { get; set; } = StringTable.Empty();

        public string Code { get; set; } = StringTable.Empty();

        /// <summary>
        /// Null means no weight was given, which differs from a weight of 0.
        /// </summary>
        public double? Weight { get; set; }
    }

    internal sealed class TepRangeRecord
    {
        public string Title { get; set; } = StringTable.Empty();

        public double? Amount { get; set; }

        public string Text { get; set; } = StringTable.Empty();

        public string Tag { get; set; } = StringTable.Empty();
    }
}
