namespace Resources
{
    // Pane: the review pane, its findings, the norms mode and market, the skin contract.
    internal static partial class StringTable
    {
        public static string NormsMarketKey() => "norms-market";
        public static string NormsModeKey() => "norms-mode";
        public static string CabinetModeValue() => "cabinet";
        public static string LocalModeValue() => "local";
        public static string ResourceString85() => "⁄";
        public static string ResourceString1096() => "ReviewPane";
        public static string ResourceString1912() => "Rule violated";
        public static string ResourceString1913() => "Needs review";
        public static string ResourceString1914() => "Not enough data";
        public static string ResourceString1915() => "Passed";
        public static string ResourceString1916() => "Not checked";
        public static string ResourceString1080() => "dataVersion";
        public static string ResourceString1111() => "keyId";
        public static string ResourceString1135() => "server";
        public static string ResourceString2119() => "open-set";
        public static string ResourceString2203() => "review";
        public static string ResourceString2205() => "ok";
        public static string ResourceString2208() => "yyyy-MM-ddTHH:mm:ssZ";
        public static string ResourceString2443() => "build";
        public static string ResourceString2477() => "total";
        public static string ResourceString2478() => "rules_checked";
        public static string ResourceString2479() => "no_data";
        public static string ResourceString3043() => "packOrigin";
        public static string ResourceString3801() => "local/pack";
        public static string ResourceString3802() => "no licensed pack ran; checking with the open set";
        public static string ResourceString3803() => "detail";
        public static string ResourceString3804() => "checked against the open set";
        public static string ResourceString3805() => "basis";
        public static string ResourceString3806() => "local norms check refused";
        public static string ResourceString3807() => "norms checked locally";
        public static string ResourceString3808() => "norms pack refused";
        public static string ResourceString3809() => "norms pack lifecycle";
        public static string ResourceString1417() => ng();
        public static string ResourceString1917() => " (";
        public static string ResourceString1918() => " mm)";
        public static string ResourceString1919() => "0.##";
        public static string ResourceString1950() => "Caltania.Bim.Revit.Resources.Skin.xaml";
        public static string ResourceString1951() => "FindingsView";
        public static string ResourceString1952() => "ConsentView";
        public static string ResourceString1953() => "SettingsView";
        public static string ResourceString1954() => "IdsView";
        public static string ResourceString1955() => "AuditTabTemplate";
        public static string ResourceString1956() => "CounterTemplate";
        public static string ResourceString1957() => "FindingGroupTemplate";
        public static string ResourceString1958() => "FindingRowTemplate";
        public static string ResourceString1959() => "StatusView";
    }
}
