using System;
using System.Collections.Generic;

namespace Caltania.Bim.Fields
{
    /// <summary>Context for reading the fields of the current element: bureaucracy entries,
    /// settled consents keyed by field code, a first-line check and replacement inputs.</summary>
    public sealed class ReadContext
    {
        public IReadOnlyDictionary<string, string> Bureau { get; set; }

        //  Keyed by field code.
        public IReadOnlyDictionary<string, bool> Consent { get; set; }

        public Func<string, bool> FirstLine { get; set; }

        //  Replacement values for the fields on this occasion.
        public IReadOnlyDictionary<string, FieldInput> Inputs { get; set; }

        /// <summary>
        /// Shared instance with every property null, so readers must handle a missing dictionary or
        /// check.
        /// </summary>
        public static readonly ReadContext Default = new ReadContext();
    }
}
