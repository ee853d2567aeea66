/*
 * Declares the enums for leads and beta sign-ups from the site: the kind of lead, its status and
 * the status of a sign-up. Numbers are serialized and OriginalName strings appear in protobuf
 * JSON.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Caltania.Site.V1 {

  public enum LeadKind {
    [pbr::OriginalName("LEAD_KIND_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("LEAD_KIND_EARLY_ACCESS")] EarlyAccess = 1,
    [pbr::OriginalName("LEAD_KIND_OFFER")] Offer = 2,
    [pbr::OriginalName("LEAD_KIND_CONTACT")] Contact = 3,
    [pbr::OriginalName("LEAD_KIND_DEMO")] Demo = 4,
  }

  /// <summary>
  /// LeadStatus and BetaSignupStatus each list one value besides Unspecified; further states should
  /// get new numbers, with the existing ones left unchanged.
  /// </summary>
  public enum LeadStatus {
    [pbr::OriginalName("LEAD_STATUS_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("LEAD_STATUS_RECEIVED")] Received = 1,
  }

  public enum BetaSignupStatus {
    [pbr::OriginalName("BETA_SIGNUP_STATUS_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("BETA_SIGNUP_STATUS_PENDING_CONFIRMATION")] PendingConfirmation = 1,
  }

}

#endregion Designer generated code
