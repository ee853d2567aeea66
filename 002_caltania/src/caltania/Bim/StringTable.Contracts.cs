namespace Resources
{
    // Contracts: ContractCodec, ReadLimits, Wire.FieldScanner.
    internal static partial class StringTable
    {
        public static string ResourceString81() => " { ";
        public static string TooLargeMessage() => "message exceeds its size limit";
        public static string MalformedMessage() => "malformed message";
        public static string TooDeepMessage() => "message nests too deeply";
        public static string TooManyFieldsMessage() => "message has too many fields";
        public static string ViolationsMessage() => "contract violations: ";
        public static string ViolationSeparator() => "; ";
        public static string ReadLimitsName() => "ReadLimits";
        public static string MaxBytesLabel() => "MaxBytes = ";
        public static string MaxFieldsLabel() => ", MaxFields = ";
        public static string MaxDepthLabel() => ", MaxDepth = ";
    }
}
