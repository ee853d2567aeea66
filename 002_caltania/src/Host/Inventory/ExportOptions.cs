namespace Caltania.Bim.Host.Inventory
{
    /// <summary>How the export presents what it found. Nothing here changes what an element IS.</summary>
    public sealed class ExportOptions
    {
        /// <summary>Whether the project's recorded code rides along in the export.</summary>
        public bool IncludeProjectCode { get; set; }

        /// <summary>
        /// Row, text-note and warning caps; each is only a default that callers may set.
        /// </summary>
        public int MaxRowsPerSchedule { get; set; } = 2000;
        public int MaxTextNotes { get; set; } = 20000;
        public int MaxWarnings { get; set; } = 2000;
    }
}
