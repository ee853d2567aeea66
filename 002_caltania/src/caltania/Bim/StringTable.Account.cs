namespace Resources
{
    // Account: device label; RemoteCheck (upload metadata, routes, failure codes).
    internal static partial class StringTable
    {
        public static string ResourceString875() => "x2";
        public static string ResourceString897() => "application/x-protobuf";
        public static string ResourceString911() => "inventory";
        public static string ResourceString914() => "consent_version";
        public static string ResourceString915() => "model";
        public static string ResourceString916() => "withheld";
        public static string ResourceString917() => "^[a-z][a-z0-9-]*/[a-z0-9-]+(/[a-z0-9-]+)*$";
        public static string ResourceString918() => "\"code\"\\s*:\\s*\"([^\"]{1,64})\"";
        public static string ResourceString919() => "v1/check-plan";
        public static string ResourceString1171() => "export/form-refused";
        public static string ResourceString1172() => "inventory.binpb";
        public static string ResourceString3759() => "plan/malformed";
        public static string ResourceString3760() => "check/malformed";
        public static string ResourceString3761() => "upload/foreign-location";
        public static string ResourceString3762() => "v1/checks";
        public static string ResourceString3763() => "v1/checks/";
        public static string ResourceString3764() => "export/package-missing";
        public static string ResourceString3765() => "v1/uploads/";
        public static string ResourceString3766() => "plan/failed";
        public static string ResourceString3767() => "check/unsupported-version";
        public static string ResourceString3768() => "check/refusal-unreadable";
        public static string ResourceString3769() => "upload_id";
        public static string ResourceString3770() => "check/failed";
        public static string ResourceString3771() => "report";
        public static string ResourceString3772() => "check/timeout";
        public static string HostPattern() => "^[A-Za-z][A-Za-z0-9-]{0,31}$";
        public static string InvalidHostMessage() => "The host must be a short name: a letter, then letters, digits or hyphens.";
        public static string HostParameterName() => "host";
        public static string LabelSeparator() => "-";
        public static string SuffixFormat() => "x4";
        public static string SuffixPattern() => "^[0-9a-f]{4}$";
        public static string DeviceLabelKeyPrefix() => "device-label.";
    }
}
