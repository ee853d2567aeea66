/*
 * Declares three enums used by findings: Outcome, UnavailableReason and AuditStatus. Each member
 * pairs a protobuf number, which is what goes on the wire, with an OriginalName, which the
 * protobuf JSON formatter writes and its parser accepts.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Caltania.Bim.Findings.V2 {

  /// <summary>
  /// Numbers rather than member order decide decoding, so renumbering or reusing a value would make
  /// stored or sent messages read back as a different outcome.
  /// </summary>
  public enum Outcome {
    [pbr::OriginalName("OUTCOME_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("OUTCOME_VIOLATED")] Violated = 1,
    [pbr::OriginalName("OUTCOME_REVIEW")] Review = 2,
    [pbr::OriginalName("OUTCOME_NO_DATA")] NoData = 3,
    [pbr::OriginalName("OUTCOME_OK")] Ok = 4,
    [pbr::OriginalName("OUTCOME_NOT_CHECKED")] NotChecked = 5,
  }

  public enum UnavailableReason {
    [pbr::OriginalName("UNAVAILABLE_REASON_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("UNAVAILABLE_REASON_DOCUMENTS")] Documents = 1,
    [pbr::OriginalName("UNAVAILABLE_REASON_PLANNED")] Planned = 2,
  }

  public enum AuditStatus {
    [pbr::OriginalName("AUDIT_STATUS_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("AUDIT_STATUS_ACTIVE")] Active = 1,
    [pbr::OriginalName("AUDIT_STATUS_UNAVAILABLE")] Unavailable = 2,
  }

}

#endregion Designer generated code
