/*
 * Holds six string values as a protocol buffer message and converts it to and from the binary wire
 * format. Writing runs WriteTo → InternalWriteTo, which emits only non-empty strings.
 * CalculateSize must predict exactly the bytes InternalWriteTo produces, so the two change
 * together. Reading runs MergeFrom(CodedInputStream) → InternalMergeFrom, which assigns each
 * recognised tag through the property setters and keeps every other field in _unknownFields so it
 * is written back unchanged. Equality, hashing, cloning and merging all cover the six strings plus
 * that unknown-field set.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Caltania.Rules.V1 {

  #region Messages
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class InventoryHeader : pb::IMessage<InventoryHeader>
      , pb::IBufferMessage
  {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<InventoryHeader> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Resolved by position 34 in MarketReflection's message list, not by name.
      get { return global::Caltania.Rules.V1.MarketReflection.Descriptor.MessageTypes[34]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }
    /// <summary>
    /// One parser is shared by all callers, and its factory gives each parse a fresh empty instance
    /// to merge into.
    /// </summary>
    private static readonly pb::MessageParser<InventoryHeader> _parser = new pb::MessageParser<InventoryHeader>(() => new InventoryHeader());
    /// <summary>
    /// Holds fields read from the wire whose tags this class does not recognise. It stays null
    /// until such a field appears, and each use either checks for null or passes it to a library
    /// call that accepts null.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public InventoryHeader() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public InventoryHeader(InventoryHeader other) : this() {
      versionKey_ = other.versionKey_;
      sectionKey_ = other.sectionKey_;
      model_ = other.model_;
      platform_ = other.platform_;
      status_ = other.status_;
      collected_ = other.collected_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public InventoryHeader Clone() {
      return new InventoryHeader(this);
    }

    /// <summary>Field number for the "version_key" field.</summary>
    public const int VersionKeyFieldNumber = 1;
    /// <summary>
    /// Each string field starts as "" and its setter rejects null (CheckNotNull throws
    /// ArgumentNullException). The getters therefore never return null, and the Length checks
    /// elsewhere never meet one.
    /// </summary>
    private string versionKey_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string VersionKey {
      get { return versionKey_; }
      set {
        versionKey_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "section_key" field.</summary>
    public const int SectionKeyFieldNumber = 2;
    private string sectionKey_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string SectionKey {
      get { return sectionKey_; }
      set {
        sectionKey_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "model" field.</summary>
    public const int ModelFieldNumber = 3;
    private string model_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Model {
      get { return model_; }
      set {
        model_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "platform" field.</summary>
    public const int PlatformFieldNumber = 4;
    private string platform_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Platform {
      get { return platform_; }
      set {
        platform_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "status" field.</summary>
    public const int StatusFieldNumber = 5;
    private string status_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Status {
      get { return status_; }
      set {
        status_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "collected" field.</summary>
    public const int CollectedFieldNumber = 6;
    private string collected_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Collected {
      get { return collected_; }
      set {
        collected_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as InventoryHeader);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(InventoryHeader other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // The string != operator compares ordinally and is case-sensitive. A field set to "" and a
      // field never set hold the same value, so they compare equal.
      if (VersionKey != other.VersionKey) return false;
      if (SectionKey != other.SectionKey) return false;
      if (Model != other.Model) return false;
      if (Platform != other.Platform) return false;
      if (Status != other.Status) return false;
      if (Collected != other.Collected) return false;
      // Unknown fields count as well: two headers with equal strings but different unrecognised
      // wire data are unequal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      // Empty strings are skipped because "" is the default, which keeps the hash consistent with
      // Equals for unset fields.
      if (VersionKey.Length != 0) hash ^= VersionKey.GetHashCode();
      if (SectionKey.Length != 0) hash ^= SectionKey.GetHashCode();
      if (Model.Length != 0) hash ^= Model.GetHashCode();
      if (Platform.Length != 0) hash ^= Platform.GetHashCode();
      if (Status.Length != 0) hash ^= Status.GetHashCode();
      if (Collected.Length != 0) hash ^= Collected.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Tag 10 is field 1 with wire type 2 (length-delimited): (1 << 3) | 2 = 10. Tags 18, 26, 34,
      // 42 and 50 follow the same rule for fields 2 to 6. Empty strings are not written at all, so
      // a default header serialises to zero bytes.
      if (VersionKey.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(VersionKey);
      }
      if (SectionKey.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(SectionKey);
      }
      if (Model.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(Model);
      }
      if (Platform.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(Platform);
      }
      if (Status.Length != 0) {
        output.WriteRawTag(42);
        output.WriteString(Status);
      }
      if (Collected.Length != 0) {
        output.WriteRawTag(50);
        output.WriteString(Collected);
      }
      if (_unknownFields != null) {
        // Unrecognised fields are appended after the known ones, so data this class cannot
        // interpret survives a read-then-write round trip.
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (VersionKey.Length != 0) {
        // One byte covers the tag, since field numbers below 16 fit in a single varint byte.
        // ComputeStringSize then adds the length prefix and the UTF-8 bytes. For example,
        // VersionKey "ab" adds 1 + 1 + 2 = 4.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(VersionKey);
      }
      if (SectionKey.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(SectionKey);
      }
      if (Model.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Model);
      }
      if (Platform.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Platform);
      }
      if (Status.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Status);
      }
      if (Collected.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Collected);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(InventoryHeader other) {
      // Merging a null message changes nothing.
      if (other == null) {
        return;
      }
      // Only non-empty strings overwrite, so an empty field in other never clears a value already
      // set here.
      if (other.VersionKey.Length != 0) {
        VersionKey = other.VersionKey;
      }
      if (other.SectionKey.Length != 0) {
        SectionKey = other.SectionKey;
      }
      if (other.Model.Length != 0) {
        Model = other.Model;
      }
      if (other.Platform.Length != 0) {
        Platform = other.Platform;
      }
      if (other.Status.Length != 0) {
        Status = other.Status;
      }
      if (other.Collected.Length != 0) {
        Collected = other.Collected;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input or of the enclosing length-limited message, and
      // that ends the loop.
      while ((tag = input.ReadTag()) != 0) {
      // (tag & 7) extracts the wire type. Returning hands control back to whoever is parsing the
      // enclosing group.
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            // Unrecognised tags are kept rather than dropped. This includes a known field number
            // arriving with a different wire type, because that gives a different tag value.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            // If the same field appears twice in the input, the later value replaces the earlier
            // one.
            VersionKey = input.ReadString();
            break;
          }
          case 18: {
            SectionKey = input.ReadString();
            break;
          }
          case 26: {
            Model = input.ReadString();
            break;
          }
          case 34: {
            Platform = input.ReadString();
            break;
          }
          case 42: {
            Status = input.ReadString();
            break;
          }
          case 50: {
            Collected = input.ReadString();
            break;
          }
        }
      }
    }
  }
  #endregion
}

#endregion Designer generated code
