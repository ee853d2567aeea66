/*
 * Builds and exposes the protobuf file descriptor for pack.proto, which the generated message
 * classes of Caltania.Rules.V1 rely on for reflection. The static constructor joins many
 * StringTable accessors into one base64 text and decodes it into the serialized descriptor bytes.
 * It passes those bytes to FileDescriptor.FromGeneratedCode together with the descriptors of the
 * imported market, validation and Timestamp files. It also binds one enum and ten message classes
 * to their parsers and property names, so descriptor fields map onto CLR properties. All of this
 * runs once, the first time PackReflection is touched, and Descriptor only hands back the stored
 * result.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Caltania.Rules.V1 {

  /// <summary>
  /// Holder for reflection information generated from pack.proto
  /// </summary>
  public static class PackReflection {

    #region Descriptor
    /// <summary>
    /// File descriptor for pack.proto
    /// </summary>
    public static pbr::FileDescriptor Descriptor {
      // Reading this getter runs the static constructor first, so callers never see the field
      // before FromGeneratedCode has filled it. If that construction throws, every later access
      // fails with TypeInitializationException instead of returning null.
      get { return descriptor; }
    }
    /// <summary>
    /// Written only once, by the static constructor; nothing else in this class assigns it.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this at most once, before the first use of any static member. Concurrent
    /// first readers wait for that single run rather than each building their own descriptor.
    /// </summary>
    static PackReflection() {
      // The accessors must be joined in exactly this order, because together they form one base64
      // string in which every 4 characters decode to 3 bytes. For example, 8 characters give 6
      // bytes, while a dropped 3-character piece leaves a length that is not a multiple of four.
      // Losing or swapping pieces therefore either makes FromBase64String throw FormatException or
      // yields bytes that no longer parse as a descriptor.
      byte[] descriptorData = global::System.Convert.FromBase64String(
            global::Resources.StringTable.fP() + global::Resources.StringTable.fp() + global::Resources.StringTable.fQ() + global::Resources.StringTable.fq() + global::Resources.StringTable.fR() + global::Resources.StringTable.fr() + global::Resources.StringTable.fS() + global::Resources.StringTable.fs() + global::Resources.StringTable.fT()
             + global::Resources.StringTable.ft() + global::Resources.StringTable.fU() + global::Resources.StringTable.fu() + global::Resources.StringTable.fV() + global::Resources.StringTable.fv() + global::Resources.StringTable.fW() + global::Resources.StringTable.fw() + global::Resources.StringTable.fX() + global::Resources.StringTable.fx()
             + global::Resources.StringTable.fY() + global::Resources.StringTable.fy() + global::Resources.StringTable.fZ() + global::Resources.StringTable.fz() + global::Resources.StringTable.GA() + global::Resources.StringTable.Ga() + global::Resources.StringTable.GB() + global::Resources.StringTable.Gb() + global::Resources.StringTable.GC()
             + global::Resources.StringTable.Gc() + global::Resources.StringTable.GD() + global::Resources.StringTable.Gd() + global::Resources.StringTable.GE() + global::Resources.StringTable.Ge() + global::Resources.StringTable.GF() + global::Resources.StringTable.Gf() + global::Resources.StringTable.GG() + global::Resources.StringTable.Gg()
             + global::Resources.StringTable.GH() + global::Resources.StringTable.Gh() + global::Resources.StringTable.GI() + global::Resources.StringTable.Gi() + global::Resources.StringTable.GJ() + global::Resources.StringTable.Gj() + global::Resources.StringTable.GK() + global::Resources.StringTable.Gk() + global::Resources.StringTable.GL()
             + global::Resources.StringTable.Gl() + global::Resources.StringTable.GM() + global::Resources.StringTable.Gm() + global::Resources.StringTable.GN() + global::Resources.StringTable.Gn() + global::Resources.StringTable.GO() + global::Resources.StringTable.Go() + global::Resources.StringTable.GP() + global::Resources.StringTable.Gp()
             + global::Resources.StringTable.GQ() + global::Resources.StringTable.Gq() + global::Resources.StringTable.GR() + global::Resources.StringTable.Gr() + global::Resources.StringTable.GS() + global::Resources.StringTable.Gs() + global::Resources.StringTable.GT() + global::Resources.StringTable.Gt() + global::Resources.StringTable.GU()
             + global::Resources.StringTable.Gu() + global::Resources.StringTable.GV() + global::Resources.StringTable.Gv() + global::Resources.StringTable.GW() + global::Resources.StringTable.Gw() + global::Resources.StringTable.GX() + global::Resources.StringTable.Gx() + global::Resources.StringTable.GY() + global::Resources.StringTable.Gy()
             + global::Resources.StringTable.GZ() + global::Resources.StringTable.Gz() + global::Resources.StringTable.gA() + global::Resources.StringTable.ga() + global::Resources.StringTable.gB() + global::Resources.StringTable.gb() + global::Resources.StringTable.gC() + global::Resources.StringTable.gc() + global::Resources.StringTable.gD());
      // The dependency array lets types from the imported files resolve while this descriptor is
      // cross-linked, and reading each Descriptor runs that file's own static constructor first.
      // In each GeneratedClrTypeInfo, reflection pairs the n-th field with the n-th property name,
      // so the names array must follow the message's field order. The four null slots mean no
      // oneofs, nested enums or extensions. Only RulePack has nested entries: two with null type
      // info, the form protobuf gives map-field entry messages. Names such as ES and EW recur
      // across messages, so like-named properties share one table accessor.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Caltania.Rules.V1.MarketReflection.Descriptor, global::Buf.Validate.ValidateReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::Caltania.Rules.V1.PackEncryption), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Caltania.Rules.V1.RulePackHeader), global::Caltania.Rules.V1.RulePackHeader.Parser,
              new[] { global::Resources.StringTable.gd(), global::Resources.StringTable.ES(), global::Resources.StringTable.gE(), global::Resources.StringTable.ge(), global::Resources.StringTable.gF(), global::Resources.StringTable.gf(), global::Resources.StringTable.gG(), global::Resources.StringTable.gg(), global::Resources.StringTable.gH(),
                 global::Resources.StringTable.gh(), global::Resources.StringTable.gI(), global::Resources.StringTable.gi(), global::Resources.StringTable.gJ(), global::Resources.StringTable.gj(), global::Resources.StringTable.gK(), global::Resources.StringTable.gk(), global::Resources.StringTable.EW(), global::Resources.StringTable.EX() },
              null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Caltania.Rules.V1.WrappedPackKey), global::Caltania.Rules.V1.WrappedPackKey.Parser,
              new[] { global::Resources.StringTable.gL(), global::Resources.StringTable.gl(), global::Resources.StringTable.gi(), global::Resources.StringTable.gM() },
              null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Caltania.Rules.V1.RulePack), global::Caltania.Rules.V1.RulePack.Parser,
              new[] { global::Resources.StringTable.ES(), global::Resources.StringTable.gm(), global::Resources.StringTable.EZ(), global::Resources.StringTable.eA(), global::Resources.StringTable.gN(), global::Resources.StringTable.Fh(), global::Resources.StringTable.ev(), global::Resources.StringTable.FK(), global::Resources.StringTable.Fn(), global::Resources.StringTable.FT(),
                 global::Resources.StringTable.gn(), global::Resources.StringTable.gO(), global::Resources.StringTable.go(), global::Resources.StringTable.EW() },
              null, null, null, new pbr::GeneratedClrTypeInfo[] { null, null, }),
            new pbr::GeneratedClrTypeInfo(typeof(global::Caltania.Rules.V1.SignedRulePack), global::Caltania.Rules.V1.SignedRulePack.Parser,
              new[] { global::Resources.StringTable.ge(), global::Resources.StringTable.fb(), global::Resources.StringTable.gP(), global::Resources.StringTable.gp() },
              null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Caltania.Rules.V1.RulePackRequest), global::Caltania.Rules.V1.RulePackRequest.Parser,
              new[] { global::Resources.StringTable.ES(), global::Resources.StringTable.gQ(), global::Resources.StringTable.gq(), global::Resources.StringTable.gR(), global::Resources.StringTable.EW(), global::Resources.StringTable.gr() },
              null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Caltania.Rules.V1.RulePackGrant), global::Caltania.Rules.V1.RulePackGrant.Parser,
              new[] { global::Resources.StringTable.gS(), global::Resources.StringTable.gs(), global::Resources.StringTable.gT() },
              null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Caltania.Rules.V1.License), global::Caltania.Rules.V1.License.Parser,
              new[] { global::Resources.StringTable.gt(), global::Resources.StringTable.fA(), global::Resources.StringTable.gU(), global::Resources.StringTable.gu(), global::Resources.StringTable.gV(), global::Resources.StringTable.gG(), global::Resources.StringTable.gv(), global::Resources.StringTable.ResourceString146() },
              null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Caltania.Rules.V1.SignedLicense), global::Caltania.Rules.V1.SignedLicense.Parser,
              new[] { global::Resources.StringTable.ge(), global::Resources.StringTable.gs(), global::Resources.StringTable.gP() },
              null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Caltania.Rules.V1.OutcomeCounters), global::Caltania.Rules.V1.OutcomeCounters.Parser,
              new[] { global::Resources.StringTable.ES(), global::Resources.StringTable.gE(), global::Resources.StringTable.eA() },
              null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Caltania.Rules.V1.RuleOutcomeCounter), global::Caltania.Rules.V1.RuleOutcomeCounter.Parser,
              new[] { global::Resources.StringTable.gW(), global::Resources.StringTable.gw(), global::Resources.StringTable.gX(), global::Resources.StringTable.gx(), global::Resources.StringTable.gY(), global::Resources.StringTable.gy(), global::Resources.StringTable.gZ() },
              null, null, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
