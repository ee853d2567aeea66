namespace Resources
{
    // Foundation: range and index polyfills, log.
    internal static partial class StringTable
    {
        public static string ResourceString0() => "^";
        public static string ResourceString1() => "..";
        public static string RangeArgumentName() => "length";
        public static string PositionArgumentName() => "value";
        public static string PositionRangeMessage() => "value must be non-negative";
        public static string NullLogCategory() => "null";
        public static string CategorySeparator() => ".";
        public static string CategoryField() => "category";
    }
}
