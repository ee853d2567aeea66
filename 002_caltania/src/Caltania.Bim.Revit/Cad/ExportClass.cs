namespace Caltania.Bim.Ids.Cad
{
    /// <summary>What the classification needs from a category.</summary>
    public sealed class ExportCategoryInfo
    {
        /// <summary>
        /// Null class and predefined type become empty strings, so callers can test Length without
        /// a null check.
        /// </summary>
        public ExportCategoryInfo(bool exported, string ifcClass, string predefinedType)
        {
            Exported = exported;
            IfcClass = ifcClass ?? string.Empty;
            PredefinedType = predefinedType ?? string.Empty;
        }

        public bool Exported { get; }
        public string IfcClass { get; }
        public string PredefinedType { get; }
    }

    /// <summary>
    /// Everything the classification reads off an element or its type.
    /// </summary>
    public sealed class ExportClassFacts
    {
        /// <summary>The element's export category.</summary>
        public string Category { get; set; } = string.Empty;

        /// <summary>
        /// No initial value, so this stays null until it is set, unlike Category, which starts
        /// empty.
        /// </summary>
        public ExportCategoryInfo Template { get; set; }

        /// <summary>The export-as value for this element, empty where it was not read.</summary>
        public string ExportAs { get; set; }

        public string TypeExportAs { get; set; }

        public string PredefinedType { get; set; }

        public string TypePredefinedType { get; set; }

        /// <summary>
        /// Nullable so that "not read" (null) stays distinct from an explicit false.
        /// </summary>
        public bool? Exported { get; set; }

        /// <summary>True for an occurrence under a furniture group.</summary>
        public bool InFurnitureGroup { get; set; }

        /// <summary>See <see cref="ExportCurtainKind"/>.</summary>
        public ExportCurtainKind Curtain { get; set; }

        public string StructuralType { get; set; } = string.Empty;

        public bool AxisExtrusionWall { get; set; }
    }

    /// <summary>
    /// One element's export classification.
    /// `ifc_class` is what the element exports as, `type_class` the IfcTypeObject another system is
    /// meant to reference.
    /// </summary>
    public sealed class ExportClass
    {
        /// <summary>
        /// Values are stored exactly as passed, including nulls; unlike ExportCategoryInfo, nothing
        /// is normalised here.
        /// </summary>
        public ExportClass(string ifcClass, string typeClass, string predefinedType, string typePredefinedType,
            bool fromParameters)
        {
            IfcClass = ifcClass;
            TypeClass = typeClass;
            PredefinedType = predefinedType;
            TypePredefinedType = typePredefinedType;
            FromParameters = fromParameters;
        }

        public string IfcClass { get; }

        public string TypeClass { get; }

        public string PredefinedType { get; }

        /// <summary>The type-level predefined type.</summary>
        public string TypePredefinedType { get; }

        /// <summary>True when the class was taken from the element's parameters.</summary>
        public bool FromParameters { get; }
    }
}
