using System;
using Caltania.Bim.Ids.V1;

namespace Caltania.Bim.Ids
{
    /// <summary>
    /// A loaded IDS document: the hash of its bytes, its title and its specifications in file
    /// order. Immutable, so one document may be checked against many models.
    /// </summary>
    public sealed class IdsDocument
    {
        /// <summary>
        /// Only this assembly constructs documents. The list is stored as passed, and results rely
        /// on its order staying fixed.
        /// </summary>
        internal IdsDocument(string sha256, string title, System.Collections.Generic.IReadOnlyList<IdsSpecification> specifications)
        {
            // The hash passed in is the caller's original bytes, even when the parser read patched
            // ones.
            Sha256 = sha256;
            Title = title;
            Specifications = specifications;
        }

        /// <summary>SHA-256 of the file bytes as loaded.</summary>
        public string Sha256 { get; private set; }
        /// <summary>The document's title text, if declared.</summary>
        public string Title { get; private set; }

        /// <summary>
        /// The specifications, in file order: the order results rows report in, parallel to
        /// IdsResults.Specifications.
        /// </summary>
        public System.Collections.Generic.IReadOnlyList<IdsSpecification> Specifications { get; private set; }

        /// <summary>The requirement facet count across all specifications.</summary>
        public int RequirementCount { get { return System.Linq.Enumerable.Sum(Specifications, s => s.Requirements.Count); } }
    }
}
