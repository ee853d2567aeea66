/*
 * Part of an IIdsAuditor proxy holding a log event, lock-guarded inner-auditor fields, a
 * marker-based text trimmer and a separate auditor factory.
 */
using System;
using System.Runtime.CompilerServices;
using Caltania.Bim.Ids;
using Caltania.Bim.Ids.Audit;
using Caltania.Diagnostics;
using Resources;

namespace IdsAuditSupport {
    internal sealed partial class IdsAuditorProxy : IIdsAuditor {
        public static readonly LogEvent AuditEvent = new LogEvent(1103, StringTable.akm());

        private readonly object gate = new object();
        private IIdsAuditor inner;
        private bool loadAttempted;

        internal static string TrimAtMarker(string text) {
            int index = text.IndexOf(StringTable.akl(), StringComparison.Ordinal);
            // Keeps the text before the first marker, or an empty string if there is no marker,
            // then appends the suffix.
            return (index < 0 ? string.Empty : text.Substring(0, index)) + StringTable.akM();
        }

        /// <summary>
        /// Not inlined, so IdsLibAuditor is resolved only when this method first runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IIdsAuditor CreateAuditor() {
            return new IdsLibAuditor();
        }
    }
}
