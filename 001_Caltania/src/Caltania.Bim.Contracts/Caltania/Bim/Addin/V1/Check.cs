/*
 * Defines CheckState, the states a check can be in. Each value has its protobuf number, which is
 * what gets serialized, and its OriginalName, which protobuf JSON output uses.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Caltania.Bim.Addin.V1 {

  public enum CheckState {
    /// <summary>
    /// Zero is the proto3 default, so a state that was never set reads as Unspecified, not as
    /// Queued.
    /// </summary>
    [pbr::OriginalName("CHECK_STATE_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("CHECK_STATE_QUEUED")] Queued = 1,
    [pbr::OriginalName("CHECK_STATE_RUNNING")] Running = 2,
    [pbr::OriginalName("CHECK_STATE_DONE")] Done = 3,
    [pbr::OriginalName("CHECK_STATE_FAILED")] Failed = 4,
  }

}

#endregion Designer generated code
