#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Caltania.Bim.Ids.V1 {

  /// <summary>Holder for reflection information generated from caltania/bim/ids/v1/results.proto</summary>
  public static partial class ResultsReflection {

    #region Descriptor
    /// <summary>File descriptor for caltania/bim/ids/v1/results.proto</summary>
    public static pr::FileDescriptor Descriptor {
      // C# runs the static constructor before the first access to any static member, so this
      // getter never sees the field before it is assigned.
      get { return descriptor; }
    }
    private static pr::FileDescriptor descriptor;

    /// <summary>
    /// Runs once, before ResultsReflection is first used, so the descriptor is built on first use
    /// and is not rebuilt afterwards.
    /// </summary>
    static ResultsReflection() {
      // The Base64 text is a serialized FileDescriptorProto for results.proto; it is decoded to
      // bytes here and parsed by FileDescriptor.FromGeneratedCode below.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CiBhZ29uaXN0L2JpbS9pZHMvdjEvcmVzdWx0cy5wcm90bxISYWdvbmlzdC5i",
            "aW0uaWRzLnYxGhtidWYvdmFsaWRhdGUvdmFsaWRhdGUucHJvdG8ikgMKCklk",
            "c1Jlc3VsdHMSNwoGc291cmNlGAEgASgOMh0uYWdvbmlzdC5iaW0uaWRzLnYx",
            "Lklkc1NvdXJjZUIIukgFggECIAASLwoLaWRzX3ZlcnNpb24YAiABKAlCGrpI",
            "F3IVGEAyEV5bQS1aYS16MC05Ll8tXSokEikKCmlkc19zaGEyNTYYAyABKAlC",
            "FbpIEnIQMg5eWzAtOWEtZl17NjR9JBI0Cg5lbmdpbmVfdmVyc2lvbhgEIAEo",
            "CUIcukgZchcQARggMhFeWzAtOUEtWmEtei4rLV0rJBJACgtmaWxlX3N0YXR1",
            "cxgFIAEoDjIhLmFnb25pc3QuYmltLmlkcy52MS5JZHNGaWxlU3RhdHVzQgi6",
            "SAWCAQIgABIrCgtmaWxlX3JlYXNvbhgGIAEoCUIWukgTchEYQDINXlthLXow",
            "LTkuLV0qJBJKCg5zcGVjaWZpY2F0aW9ucxgHIAMoCzInLmFnb25pc3QuYmlt",
            "Lmlkcy52MS5TcGVjaWZpY2F0aW9uUmVzdWx0Qgm6SAaSAQMQ9AMidwoOQ29u",
            "ZGl0aW9uU3RhdGUSPQoGc3RhdHVzGAEgASgOMiMuYWdvbmlzdC5iaW0uaWRz",
            "LnYxLkNvbmRpdGlvblN0YXR1c0IIukgFggECIAASJgoGcmVhc29uGAIgASgJ",
            "Qha6SBNyERhAMg1eW2EtejAtOS4tXSokIs0CChNTcGVjaWZpY2F0aW9uUmVz",
            "dWx0EhYKBWluZGV4GAEgASgFQge6SAQaAigAEhYKDnNjaGVtYV9tYXRjaGVz",
            "GAIgASgIEkEKDWFwcGxpY2FiaWxpdHkYAyABKAsyIi5hZ29uaXN0LmJpbS5p",
            "ZHMudjEuQ29uZGl0aW9uU3RhdGVCBrpIA8gBARIhChBhcHBsaWNhYmxlX2Nv",
            "dW50GAQgASgFQge6SAQaAigAEkMKDHJlcXVpcmVtZW50cxgFIAMoCzIiLmFn",
            "b25pc3QuYmltLmlkcy52MS5Db25kaXRpb25TdGF0ZUIJukgGkgEDENAPEj8K",
            "CGVsZW1lbnRzGAYgAygLMiEuYWdvbmlzdC5iaW0uaWRzLnYxLkVsZW1lbnRS",
            "ZXN1bHRCCrpIB5IBBBCgjQYSGgoSZWxlbWVudHNfdHJ1bmNhdGVkGAcgASgI",
            "IoICCg1FbGVtZW50UmVzdWx0EjIKA2tleRgBIAEoCUIlukgiciAQARiAATIZ",
            "XlswLTlBLVphLXpfXHgyNCN7fS46LV0rJBJKCghvdXRjb21lcxgCIAMoDjIm",
            "LmFnb25pc3QuYmltLmlkcy52MS5SZXF1aXJlbWVudE91dGNvbWVCELpIDZIB",
            "ChDQDyIFggECIAASFwoPY2xhc3NfdW5jZXJ0YWluGAMgASgIEikKCWlmY19j",
            "bGFzcxgEIAEoCUIWukgTchEYgAEyDF5bQS1aMC05X10qJBItCghjYXRlZ29y",
            "eRgFIAEoCUIbukgYchYYgAEyEV5bQS1aYS16MC05Xy4tXSokKlIKCUlkc1Nv",
            "dXJjZRIaChZJRFNfU09VUkNFX1VOU1BFQ0lGSUVEEAASEwoPSURTX1NPVVJD",
            "RV9QTEFOEAESFAoQSURTX1NPVVJDRV9MT0NBTBACKmoKDUlkc0ZpbGVTdGF0",
            "dXMSHwobSURTX0ZJTEVfU1RBVFVTX1VOU1BFQ0lGSUVEEAASGwoXSURTX0ZJ",
            "TEVfU1RBVFVTX0NIRUNLRUQQARIbChdJRFNfRklMRV9TVEFUVVNfUkVGVVNF",
            "RBACKpEBCg9Db25kaXRpb25TdGF0dXMSIAocQ09ORElUSU9OX1NUQVRVU19V",
            "TlNQRUNJRklFRBAAEhwKGENPTkRJVElPTl9TVEFUVVNfQ0hFQ0tFRBABEhwK",
            "GENPTkRJVElPTl9TVEFUVVNfSU5WQUxJRBACEiAKHENPTkRJVElPTl9TVEFU",
            "VVNfVU5TVVBQT1JURUQQAyq+AQoSUmVxdWlyZW1lbnRPdXRjb21lEiMKH1JF",
            "UVVJUkVNRU5UX09VVENPTUVfVU5TUEVDSUZJRUQQABIdChlSRVFVSVJFTUVO",
            "VF9PVVRDT01FX01BVENIEAESIAocUkVRVUlSRU1FTlRfT1VUQ09NRV9NSVNN",
            "QVRDSBACEh0KGVJFUVVJUkVNRU5UX09VVENPTUVfRU1QVFkQAxIjCh9SRVFV",
            "SVJFTUVOVF9PVVRDT01FX1VOU1VQUE9SVEVEEARiBnByb3RvMw=="));
      // The buf validate descriptor is passed as the one dependency so the validation options on
      // the fields can be resolved. Four enum types and four message types are bound to the
      // descriptor, each message with its parser and the C# property names reflection uses.
      // Message entries are listed in the order MessageTypes indexes them, which is why IdsResults
      // reads index 0 and ConditionState reads index 1.
      descriptor = pr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pr::FileDescriptor[] { global::Buf.Validate.ValidateReflection.Descriptor, },
          new pr::GeneratedClrTypeInfo(new[] {typeof(global::Caltania.Bim.Ids.V1.IdsSource), typeof(global::Caltania.Bim.Ids.V1.IdsFileStatus), typeof(global::Caltania.Bim.Ids.V1.ConditionStatus), typeof(global::Caltania.Bim.Ids.V1.RequirementOutcome), }, null, new pr::GeneratedClrTypeInfo[] {
            new pr::GeneratedClrTypeInfo(typeof(global::Caltania.Bim.Ids.V1.IdsResults), global::Caltania.Bim.Ids.V1.IdsResults.Parser, new[]{ "Source", "IdsVersion", "IdsSha256", "EngineVersion", "FileStatus", "FileReason", "Specifications" }, null, null, null, null),
            new pr::GeneratedClrTypeInfo(typeof(global::Caltania.Bim.Ids.V1.ConditionState), global::Caltania.Bim.Ids.V1.ConditionState.Parser, new[]{ "Status", "Reason" }, null, null, null, null),
            new pr::GeneratedClrTypeInfo(typeof(global::Caltania.Bim.Ids.V1.SpecificationResult), global::Caltania.Bim.Ids.V1.SpecificationResult.Parser, new[]{ "Index", "SchemaMatches", "Applicability", "ApplicableCount", "Requirements", "Elements", "ElementsTruncated" }, null, null, null, null),
            new pr::GeneratedClrTypeInfo(typeof(global::Caltania.Bim.Ids.V1.ElementResult), global::Caltania.Bim.Ids.V1.ElementResult.Parser, new[]{ "Key", "Outcomes", "ClassUncertain", "IfcClass", "Category" }, null, null, null, null)
          }));
    }
    #endregion

  }
  #region Messages
  /// <summary>
  /// Top-level IDS check results (caltania/bim/ids/v1/results.proto).
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class IdsResults : pb::IMessage<IdsResults>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Shared parser whose factory gives every parse a new IdsResults, so parsed messages never
    /// share state with each other.
    /// </summary>
    private static readonly pb::MessageParser<IdsResults> _parser = new pb::MessageParser<IdsResults>(() => new IdsResults());
    /// <summary>
    /// Holds fields whose tags InternalMergeFrom does not recognize; it stays null until the first
    /// such field, so every writer, sizer and hasher checks for null first.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<IdsResults> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pr::MessageDescriptor Descriptor {
      get { return global::Caltania.Bim.Ids.V1.ResultsReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public IdsResults() {
      // OnConstruction is a partial method; if no other part of this partial class gives it a
      // body, C# removes the call entirely.
      OnConstruction();
    }

    partial void OnConstruction();

    /// <summary>
    /// Scalars and immutable strings are assigned directly, while specifications_ gets its own list
    /// from Clone, so adding to or removing from the copy's list leaves the original's list
    /// unchanged.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public IdsResults(IdsResults other) : this() {
      source_ = other.source_;
      idsVersion_ = other.idsVersion_;
      idsSha256_ = other.idsSha256_;
      engineVersion_ = other.engineVersion_;
      fileStatus_ = other.fileStatus_;
      fileReason_ = other.fileReason_;
      specifications_ = other.specifications_.Clone();
      // Unknown fields are cloned as well, so the copy writes out the same unrecognized fields as
      // the original.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public IdsResults Clone() {
      return new IdsResults(this);
    }

    /// <summary>Field number for the "source" field.</summary>
    public const int SourceFieldNumber = 1;
    /// <summary>
    /// Enum fields start at 0, which counts as unset: such a value is never written, is skipped
    /// when merging, and adds nothing to the hash.
    /// </summary>
    private global::Caltania.Bim.Ids.V1.IdsSource source_ = 0;
    /// <summary>
    /// Resolved IDS source (plan or local).
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Caltania.Bim.Ids.V1.IdsSource Source {
      get { return source_; }
      set {
        source_ = value;
      }
    }

    /// <summary>Field number for the "ids_version" field.</summary>
    public const int IdsVersionFieldNumber = 2;
    private string idsVersion_ = "";
    /// <summary>
    /// Content of the ids:IDS/@version attribute on the submitted file
    /// (e.g. "1.0"). Verbatim from the file; no enum or inference.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string IdsVersion {
      get { return idsVersion_; }
      set {
        // CheckNotNull throws on null, so the string fields are never null; an empty string is the
        // unset state and is left out of the output.
        idsVersion_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "ids_sha256" field.</summary>
    public const int IdsSha256FieldNumber = 3;
    private string idsSha256_ = "";
    /// <summary>
    /// Lowercase hex SHA-256 of the UTF-8 XML bytes the engine read.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string IdsSha256 {
      get { return idsSha256_; }
      set {
        idsSha256_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "engine_version" field.</summary>
    public const int EngineVersionFieldNumber = 4;
    private string engineVersion_ = "";
    /// <summary>
    /// Installed checking engine runtime version.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string EngineVersion {
      get { return engineVersion_; }
      set {
        engineVersion_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "file_status" field.</summary>
    public const int FileStatusFieldNumber = 5;
    private global::Caltania.Bim.Ids.V1.IdsFileStatus fileStatus_ = 0;
    /// <summary>
    /// XML-level validity at load (before applicability/requirements).
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Caltania.Bim.Ids.V1.IdsFileStatus FileStatus {
      get { return fileStatus_; }
      set {
        fileStatus_ = value;
      }
    }

    /// <summary>Field number for the "file_reason" field.</summary>
    public const int FileReasonFieldNumber = 6;
    private string fileReason_ = "";
    /// <summary>
    /// Why the file was treated unchecked; empty when file_status == CHECKED.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string FileReason {
      get { return fileReason_; }
      set {
        fileReason_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "specifications" field.</summary>
    public const int SpecificationsFieldNumber = 7;
    /// <summary>
    /// Tag 58 is (7 &lt;&lt; 3) | 2, meaning field 7 with length-delimited wire type, so each
    /// SpecificationResult is written as its own tagged, length-prefixed record.
    /// </summary>
    private static readonly pb::FieldCodec<global::Caltania.Bim.Ids.V1.SpecificationResult> _repeated_specifications_codec
        = pb::FieldCodec.ForMessage(58, global::Caltania.Bim.Ids.V1.SpecificationResult.Parser);
    /// <summary>
    /// Readonly and exposed without a setter, so callers change its contents (Add, Clear) rather
    /// than replace it, and Clone and MergeFrom always act on this one instance.
    /// </summary>
    private readonly pbc::RepeatedField<global::Caltania.Bim.Ids.V1.SpecificationResult> specifications_ = new pbc::RepeatedField<global::Caltania.Bim.Ids.V1.SpecificationResult>();
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<global::Caltania.Bim.Ids.V1.SpecificationResult> Specifications {
      get { return specifications_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      // The "as" cast yields null for any other type, which the typed Equals below treats as
      // unequal.
      return Equals(other as IdsResults);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(IdsResults other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Strings are compared by value through the != operator, and enums by their numeric value.
      if (Source != other.Source) return false;
      if (IdsVersion != other.IdsVersion) return false;
      if (IdsSha256 != other.IdsSha256) return false;
      if (EngineVersion != other.EngineVersion) return false;
      if (FileStatus != other.FileStatus) return false;
      if (FileReason != other.FileReason) return false;
      // RepeatedField equality needs the same count and equal elements in the same order.
      if(!specifications_.Equals(other.specifications_)) return false;
      // Unknown fields count toward equality, so two messages whose known fields match but whose
      // unrecognized fields differ are unequal; the static Equals also handles both sides being
      // null.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // XORs the hashes of non-default fields into a seed of 1. For example, a message with only
      // FileStatus set hashes to 1 ^ FileStatus.GetHashCode(), and an empty message hashes to 1 ^
      // the empty list's hash.
      int hash = 1;
      if (Source != 0) hash ^= Source.GetHashCode();
      if (IdsVersion.Length != 0) hash ^= IdsVersion.GetHashCode();
      if (IdsSha256.Length != 0) hash ^= IdsSha256.GetHashCode();
      if (EngineVersion.Length != 0) hash ^= EngineVersion.GetHashCode();
      if (FileStatus != 0) hash ^= FileStatus.GetHashCode();
      if (FileReason.Length != 0) hash ^= FileReason.GetHashCode();
      hash ^= specifications_.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      // Renders the message as diagnostic JSON, which the DebuggerDisplay attribute on the class
      // also shows.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // WriteRawMessage sends the writing through the IBufferMessage.InternalWriteTo
      // implementation below.
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Fields are written in field-number order, each behind a one-byte tag equal to field number
      // × 8 + wire type. For example, 8 is field 1 as a varint, 18 is field 2 length-delimited and
      // 40 is field 5 as a varint. Because defaults are skipped, an all-default message with no
      // unknown fields writes zero bytes.
      if (Source != 0) {
        output.WriteRawTag(8);
        // The enum is written as its int value, so a number with no named member is written just
        // as it is.
        output.WriteEnum((int) Source);
      }
      if (IdsVersion.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(IdsVersion);
      }
      if (IdsSha256.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(IdsSha256);
      }
      if (EngineVersion.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(EngineVersion);
      }
      if (FileStatus != 0) {
        output.WriteRawTag(40);
        output.WriteEnum((int) FileStatus);
      }
      if (FileReason.Length != 0) {
        output.WriteRawTag(50);
        output.WriteString(FileReason);
      }
      // Each element gets its own tag 58, and an empty list writes nothing.
      specifications_.WriteTo(ref output, _repeated_specifications_codec);
      // Unknown fields are appended after all known fields.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // Must add up exactly what InternalWriteTo writes. The leading 1 counts the single tag byte,
      // which suffices because every field number here is below 16. For example, IdsVersion "1.0"
      // costs 1 tag byte + 1 length byte + 3 content bytes = 5.
      int size = 0;
      if (Source != 0) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Source);
      }
      if (IdsVersion.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(IdsVersion);
      }
      if (IdsSha256.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(IdsSha256);
      }
      if (EngineVersion.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(EngineVersion);
      }
      if (FileStatus != 0) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) FileStatus);
      }
      if (FileReason.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(FileReason);
      }
      // Includes one tag byte and a length prefix for each element, plus the element's own size.
      size += specifications_.CalculateSize(_repeated_specifications_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(IdsResults other) {
      // Merging null is a no-op rather than an error.
      if (other == null) {
        return;
      }
      // Only non-default values overwrite, so a merge can set fields but never clear them. For
      // example, merging from a message whose FileReason is "" leaves this message's FileReason as
      // it was.
      if (other.Source != 0) {
        Source = other.Source;
      }
      if (other.IdsVersion.Length != 0) {
        IdsVersion = other.IdsVersion;
      }
      if (other.IdsSha256.Length != 0) {
        IdsSha256 = other.IdsSha256;
      }
      if (other.EngineVersion.Length != 0) {
        EngineVersion = other.EngineVersion;
      }
      if (other.FileStatus != 0) {
        FileStatus = other.FileStatus;
      }
      if (other.FileReason.Length != 0) {
        FileReason = other.FileReason;
      }
      // Specifications are appended, not replaced, so merging the same source twice yields its
      // elements twice.
      specifications_.Add(other.specifications_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // Parses into this existing instance without resetting it first, so fields already set stay
      // unless the input carries new values.
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input or of the current nested message's length, which
      // ends the loop.
      while ((tag = input.ReadTag()) != 0) {
        // Wire type 4 marks the end of a group; returning leaves it for an enclosing group reader
        // to consume.
        if ((tag & 7) == 4) {
          // Abort on any end group tag.
          return;
        }
        switch(tag) {
          default:
            // Keeps every unmatched tag, including a known field number arriving with an
            // unexpected wire type (for example 10, which is field 1 length-delimited), so it is
            // written back out unchanged.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            // Casting an int to an enum keeps any value, so enum numbers this type does not name
            // survive parsing as plain numbers.
            Source = (global::Caltania.Bim.Ids.V1.IdsSource) input.ReadEnum();
            break;
          }
          case 18: {
            // If the same tag appears more than once, each occurrence just assigns, so the last
            // one wins.
            IdsVersion = input.ReadString();
            break;
          }
          case 26: {
            IdsSha256 = input.ReadString();
            break;
          }
          case 34: {
            EngineVersion = input.ReadString();
            break;
          }
          case 40: {
            FileStatus = (global::Caltania.Bim.Ids.V1.IdsFileStatus) input.ReadEnum();
            break;
          }
          case 50: {
            FileReason = input.ReadString();
            break;
          }
          case 58: {
            // Each tag-58 record parses and appends one more SpecificationResult.
            specifications_.AddEntriesFrom(ref input, _repeated_specifications_codec);
            break;
          }
        }
      }
    }

  }

  /// <summary>
  /// Per-facet condition result (required when corresponding facets exist).
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class ConditionState : pb::IMessage<ConditionState>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Shared parser that creates a fresh ConditionState for every parse.
    /// </summary>
    private static readonly pb::MessageParser<ConditionState> _parser = new pb::MessageParser<ConditionState>(() => new ConditionState());
    /// <summary>
    /// Null until an unrecognized field is read; checked before writing, sizing and hashing.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<ConditionState> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pr::MessageDescriptor Descriptor {
      // Index 1 matches ConditionState's place as the second message bound in ResultsReflection's
      // constructor.
      get { return global::Caltania.Bim.Ids.V1.ResultsReflection.Descriptor.MessageTypes[1]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ConditionState() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ConditionState(ConditionState other) : this() {
      status_ = other.status_;
      reason_ = other.reason_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ConditionState Clone() {
      return new ConditionState(this);
    }

    /// <summary>Field number for the "status" field.</summary>
    public const int StatusFieldNumber = 1;
    /// <summary>
    /// Zero means unset here too; such a status is not written and does not overwrite anything when
    /// merging.
    /// </summary>
    private global::Caltania.Bim.Ids.V1.ConditionStatus status_ = 0;
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Caltania.Bim.Ids.V1.ConditionStatus Status {
      get { return status_; }
      set {
        status_ = value;
      }
    }

    /// <summary>Field number for the "reason" field.</summary>
    public const int ReasonFieldNumber = 2;
    private string reason_ = "";
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Reason {
      get { return reason_; }
      set {
        // Null is rejected, so an empty string is the only "no reason" state.
        reason_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as ConditionState);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(ConditionState other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Status != other.Status) return false;
      if (Reason != other.Reason) return false;
      // Unknown fields take part in equality, as in IdsResults.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // With both fields at their defaults and no unknown fields, the hash stays 1.
      int hash = 1;
      if (Status != 0) hash ^= Status.GetHashCode();
      if (Reason.Length != 0) hash ^= Reason.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Tag 8 is field 1 as a varint and tag 18 is field 2 length-delimited; both are skipped when
      // at default.
      if (Status != 0) {
        output.WriteRawTag(8);
        output.WriteEnum((int) Status);
      }
      if (Reason.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(Reason);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      // Mirrors InternalWriteTo: one tag byte plus the encoded value per non-default field. For
      // example, Reason "ab" costs 1 + 1 + 2 = 4 bytes.
      if (Status != 0) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Status);
      }
      if (Reason.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Reason);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(ConditionState other) {
      if (other == null) {
        return;
      }
      // Non-default values overwrite and defaults are ignored, so a merge cannot reset Status to 0
      // or Reason to "".
      if (other.Status != 0) {
        Status = other.Status;
      }
      if (other.Reason.Length != 0) {
        Reason = other.Reason;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // Reads until ReadTag returns 0, which marks the end of the input or of this nested message
      // when it is read inside a parent.
      while ((tag = input.ReadTag()) != 0) {
        if ((tag & 7) == 4) {
          // Abort on any end group tag.
          return;
        }
        switch(tag) {
          default:
            // Tags other than 8 and 18 are kept, so fields unknown to this type are written back
            // when the message is written again.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            // The raw int is cast directly, so status numbers without a named member are kept.
            Status = (global::Caltania.Bim.Ids.V1.ConditionStatus) input.ReadEnum();
            break;
          }
          case 18: {
            // A repeated reason tag replaces the earlier value; the last one read wins.
            Reason = input.ReadString();
            break;
          }
        }
      }
    }

  }

  #endregion

}

#endregion Designer generated code
