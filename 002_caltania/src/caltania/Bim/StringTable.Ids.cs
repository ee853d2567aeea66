namespace Resources
{
    // IDS engine: XSD values and patterns, IDS XML names, checking and audit.
    internal static partial class StringTable
    {
        public static string HB() => ".";
        public static string ha() => "value";
        public static string Iw() => "-";
        public static string ResourceString901() => ", ";
        public static string ResourceString967() => "false";
        public static string Jp() => ResourceString967();
        public static string ResourceString968() => "true";
        public static string JQ() => ResourceString968();
        public static string Jr() => "E";
        public static string lg() => "name";
        public static string lJ() => "#";
        public static string lZ() => "PredefinedType";
        public static string ResourceString1253() => "TYPE";
        public static string Mm() => "NOTDEFINED";
        public static string Mx() => "IFC2X3";
        public static string mD() => "' is missing.";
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
        public static string ResourceString1445() => "IFCRELAGGREGATES";
        public static string ResourceString1446() => "IFCRELASSIGNSTOGROUP";
        public static string ResourceString1447() => "IFCRELCONTAINEDINSPATIALSTRUCTURE";
        public static string ResourceString1448() => "IFCRELNESTS";
        public static string ResourceString1449() => "IFCRELVOIDSELEMENT IFCRELFILLSELEMENT";
        public static string nY() => "simpleValue";
        public static string OA() => "enumeration";
        public static string OE() => "ids_limit_pattern";
        public static string rp() => "ids_pattern_syntax";
        public static string rQ() => "Is";
        public static string rq() => "ids_pattern_block";
        public static string ResourceString1854() => "USERDEFINED";
        public static string rR() => ResourceString1854();
        public static string ResourceString1855() => "STYLE";
        public static string ResourceString1856() => "IfcPropertyReferenceValue";
        public static string ResourceString1857() => "IfcComplexProperty";
        public static string ResourceString1858() => "IfcPhysicalComplexQuantity";
        public static string ResourceString1859() => "UNKNOWN";
        public static string ResourceString1860() => "IFCENTITY";
        public static string ResourceString1861() => "IFCLIST";
        public static string rV() => "ElementType";
        public static string rv() => "ProcessType";
        public static string rW() => "ObjectType";
        public static string rw() => "ids_unsupported_entity";
        public static string rX() => "Caltania.Bim.Revit.Resources.Ids.";
        public static string rx() => "Embedded resource '";
        public static string akl() => ", Version=";
        public static string akM() => "'.";
        public static string akm() => "ids.audit";
        public static string aLL() => "measure-units.txt";
        public static string aLl() => "unit-symbols.txt";
        public static string aLM() => "unsupported-entities.txt";
        public static string ComponentName1() => "L";
        public static string ComponentName2() => "M";
        public static string ComponentName3() => "N";
        public static string ComponentName4() => "S";
        public static string CurrentNameKey() => "Nd";
        public static string CombinedNameKey() => "\\w";
        public static string CategoryInitials() => "LMNPSZC";
    }
}
