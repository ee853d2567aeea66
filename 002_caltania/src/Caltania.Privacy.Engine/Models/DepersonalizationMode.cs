/*
 * Holds depersonalization settings as read-only values set once in the constructor: category
 * names, a Ner flag and a country that may be null.
 */
using System.Collections.Generic;

namespace Caltania.Privacy.Engine
{
    /// <summary>
    /// Describes how to run depersonalization.
    /// </summary>
    public sealed class DepersonalizationMode
    {
        public DepersonalizationMode(IReadOnlyList<string> categories, bool ner, string? country)
        {
            // The list reference is stored as given, so a caller that still holds a mutable list
            // will see its later changes through Categories.
            Categories = categories;
            Ner = ner;
            Country = country;
        }

        public IReadOnlyList<string> Categories { get; }

        public bool Ner { get; }

        public string? Country { get; }
    }
}
