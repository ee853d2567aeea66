namespace Resources
{
    // TEP: the TEP file (TepFill) and its records (Bud).
    internal static partial class StringTable
    {
        public static string Empty() => "";
        public static string DefinitionParameterName() => "definition";
        public static string TepRootName() => "TEP";
        public static string ListKind() => "list";
        public static string ListSeparator() => ", ";
        public static string FilledStatus() => "filled";
        public static string KeptStatus() => "kept";
        public static string MissingStatus() => "empty";
        public static string FallbackStatus() => "fallback";
        public static string PartialStatus() => "partial";
        public static string IntegerFormat() => "0";
        public static string DecimalFormatPrefix() => "0.";
        public static string ZeroVariantText() => "-0";
        public static string TepSchemaResource() => "tep/ru/agr-teo.xsd";
        public static string XmlSchemaNamespace() => "http://www.w3.org/2001/XMLSchema";
        public static string SchemaElementName() => "element";
        public static string NameAttribute() => "name";
        public static string RootElementNotFound() => "TEP: the schema declares no TEP root element";
        public static string IndentChars() => "  ";
        public static string NewLine() => "\n";
        public static string XmlDeclaration() => "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n";
    }
}
