using System;
using Caltania.Bim.Ids;

namespace IdsAuditSupport {
    internal sealed partial class IdsAuditorProxy {
        private string unavailable = string.Empty;

        /// <summary>
        /// Audits through the IdsLib auditor, loaded on first use. Where it cannot be loaded, every
        /// audit throws, and the engine refuses the file for safety.
        /// </summary>
        public IdsAuditReport Audit(byte[] file) {
            IIdsAuditor auditor;
            lock (gate) {
                if (!loadAttempted) {
                    loadAttempted = true;
                    try {
                        inner = CreateAuditor();
                    } catch (Exception ex) when (ex is System.IO.IOException || ex is TypeLoadException || ex is BadImageFormatException) {
                        unavailable = TrimAtMarker(ex.Message);
                    }
                }
                auditor = inner;
            }
            if (auditor == null) {
                throw new InvalidOperationException(unavailable);
            }
            return auditor.Audit(file);
        }
    }
}
