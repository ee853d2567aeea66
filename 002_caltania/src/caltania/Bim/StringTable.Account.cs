namespace Resources
{
    // Account: device label.
    internal static partial class StringTable
    {
        public static string HostPattern() => "^[a-z][a-z0-9-]{0,31}$";
        public static string InvalidHostMessage() => "The host must be a short lower-case name: a letter, then letters, digits or hyphens.";
        public static string HostParameterName() => "host";
        public static string LabelSeparator() => "-";
        public static string SuffixFormat() => "x4";
        public static string SuffixPattern() => "^[0-9a-f]{4}$";
        public static string DeviceLabelKeyPrefix() => "device-label.";
    }
}
