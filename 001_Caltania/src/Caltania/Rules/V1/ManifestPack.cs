/*
 * Defines PackEncryption; None (1) and Aes256GcmLicense (2) differ from Unspecified (0), so a pack
 * whose field was never set is not taken as an explicit choice.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Caltania.Rules.V1 {

  public enum PackEncryption {
    [pbr::OriginalName("PACK_ENCRYPTION_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("PACK_ENCRYPTION_NONE")] None = 1,
    [pbr::OriginalName("PACK_ENCRYPTION_AES_256_GCM_LICENSE")] Aes256GcmLicense = 2,
  }

}

#endregion Designer generated code
