namespace Caltania.Bim.Presentation.Ids
{
    /// <summary>
    /// What one element is called in the model: its local id, its label, its global id and its IFC class.
    /// </summary>
    public sealed class IdsElementLabel
    {
        private readonly string localId;
        private readonly string label;
        private readonly string globalId;
        private readonly string ifcClass;
        /// <summary>
        /// GlobalId and IfcClass default to an empty string, so "unknown" reads as empty, not null.
        /// LocalId and Label get no default.
        /// </summary>
        public IdsElementLabel(string localId, string label, string globalId = "", string ifcClass = "")
        {
            this.localId = localId;
            this.label = label;
            this.globalId = globalId;
            this.ifcClass = ifcClass;
        }
        public string LocalId
        {
            get { return localId; }
        }
        public string Label
        {
            get { return label; }
        }
        public string GlobalId
        {
            get { return globalId; }
        }
        /// <summary>
        /// IFC class of the element, empty when not known.
        /// </summary>
        public string IfcClass
        {
            get { return ifcClass; }
        }
    }
}
