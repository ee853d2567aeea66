namespace Resources
{
    // IDS engine: XSD values and patterns, IDS XML names, checking and audit.
    internal static partial class StringTable
    {
        public static string HB() => ".";
        public static string ha() => "value";
        public static string Iw() => "-";
        public static string Jp() => "false";
        public static string JQ() => "true";
        public static string Jr() => "e";
        public static string lg() => "name";
        public static string NQ() => "entity";
        public static string nD() => "http://standards.buildingsmart.org/IDS";
        public static string nd() => "http://www.w3.org/2001/XMLSchema";
        public static string nE() => "^IFC[A-Z0-9_]*$";
        public static string ne() => "INF";
        public static string nF() => "+INF";
        public static string nf() => "-INF";
        public static string nG() => "NaN";
        public static string ng() => "0";
        public static string nH() => "0.";
        public static string nh() => "+";
        public static string nI() => "1";
        public static string nY() => "simpleValue";
        public static string OA() => "enumeration";
        public static string OE() => "ids_limit_pattern";
        public static string rp() => "ids_pattern_syntax";
        public static string rQ() => "Is";
        public static string rq() => "ids_pattern_block";
        public static string CurrentNameKey() => "Nd";
        public static string CombinedNameKey() => "\\w";
        public static string ComponentName1() => "L";
        public static string ComponentName2() => "M";
        public static string ComponentName3() => "N";
        public static string ComponentName4() => "S";
        public static string CategoryInitials() => "LMNPSZC";
    }
}
