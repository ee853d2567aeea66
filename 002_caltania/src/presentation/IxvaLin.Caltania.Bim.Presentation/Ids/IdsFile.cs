using System;
using Caltania.Bim.Ids.V1;

namespace Caltania.Bim.Presentation.Ids
{
    /// <summary>
    /// One IDS source, built from bytes the caller has already read, together with its origin and version.
    /// </summary>
    public sealed class IdsFile
    {
        private readonly string name;
        private readonly byte[] content;
        private readonly IdsSource source;
        private readonly string version;
        /// <summary>
        /// Version defaults to an empty string when not given. Name, content and source are stored
        /// without checks.
        /// </summary>
        public IdsFile(string name, byte[] content, IdsSource source, string version = "")
        {
            this.name = name;
            // The array is kept by reference, not copied, so later writes by the caller to it show
            // through Content.
            this.content = content;
            this.source = source;
            this.version = version;
        }
        /// <summary>
        /// Caller-chosen label for the file. Not the path on disk and not something to parse as one.
        /// </summary>
        public string Name
        {
            get { return name; }
        }
        /// <summary>
        /// The IDS document bytes as the caller read them.
        /// </summary>
        public byte[] Content
        {
            get { return content; }
        }
        /// <summary>
        /// Where the file came from.
        /// </summary>
        public IdsSource Source
        {
            get { return source; }
        }
        public string Version
        {
            get { return version; }
        }
    }
}
