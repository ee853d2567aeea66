/*
 * Three protobuf message classes hold a signed license (key id, license bytes, signature bytes), a
 * per-market outcome summary, and the per-rule counters that the summary lists. Each class parses
 * through its static Parser or MergeFrom(CodedInputStream), both of which end in
 * InternalMergeFrom, and serializes through WriteTo, which ends in InternalWriteTo. CalculateSize
 * must report exactly the bytes InternalWriteTo emits. OutcomeCounters nests RuleOutcomeCounter
 * values in its Rules list, and a shared static codec encodes each one as a length-delimited field
 * 3. Fields left at their default (empty string or bytes, zero, false) are never written, hashed
 * or merged, so a default value and an absent field cannot be told apart. Tags that are not
 * recognised are kept in _unknownFields and written back after the known fields.
 */
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
namespace Caltania.Rules.V1 {
  #region Messages
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class SignedLicense : pb::IMessage<SignedLicense>
      , pb::IBufferMessage
  {
    /// <summary>
    /// The parser's factory creates a fresh empty SignedLicense for every parse, so parsed messages
    /// never share state with one another.
    /// </summary>
    private static readonly pb::MessageParser<SignedLicense> _parser = new pb::MessageParser<SignedLicense>(() => new SignedLicense());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pb::MessageParser<SignedLicense> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // The descriptor is looked up by position, as entry 7 of the message types in
      // PackReflection's file descriptor, so this index has to match where the message sits in
      // that list.
      get { return global::Caltania.Rules.V1.PackReflection.Descriptor.MessageTypes[7]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public SignedLicense() {
      // OnConstruction is a partial method: if no body is declared for it, the call is removed. If
      // a body exists, it runs for both the empty and the copying constructor, because the copying
      // constructor chains to this().
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public SignedLicense(SignedLicense other) : this() {
      // Strings and ByteString are immutable, so assigning the references gives an independent
      // copy; only the unknown-field set needs an explicit clone.
      keyId_ = other.keyId_;
      license_ = other.license_;
      signature_ = other.signature_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public SignedLicense Clone() {
      return new SignedLicense(this);
    }

    /// <summary>Field number for the "key_id" field.</summary>
    public const int KeyIdFieldNumber = 1;
    /// <summary>
    /// Under proto3 defaults, an empty key id means the field is unset, and it is not serialized.
    /// </summary>
    private string keyId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public string KeyId {
      get { return keyId_; }
      set {
        // CheckNotNull throws ArgumentNullException on null, so keyId_ is never null and the
        // Length checks elsewhere in the class need no null guard.
        keyId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "license" field.</summary>
    public const int LicenseFieldNumber = 2;
    /// <summary>
    /// A zero-length License counts as unset, just like an empty key id, and is skipped when
    /// writing, hashing and merging.
    /// </summary>
    private pb::ByteString license_ = pb::ByteString.Empty;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public pb::ByteString License {
      get { return license_; }
      set {
        license_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "signature" field.</summary>
    public const int SignatureFieldNumber = 3;
    private pb::ByteString signature_ = pb::ByteString.Empty;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public pb::ByteString Signature {
      get { return signature_; }
      set {
        signature_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override bool Equals(object other) {
      // The as cast yields null for null or for a different type, and the typed overload turns
      // null into false.
      return Equals(other as SignedLicense);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Equals(SignedLicense other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (KeyId != other.KeyId) return false;
      // ByteString overloads == to compare contents, so two distinct buffers holding the same
      // bytes count as equal.
      if (License != other.License) return false;
      if (Signature != other.Signature) return false;
      // Unknown fields take part in equality: two messages with the same known fields still differ
      // if only one of them carried extra unrecognised tags.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override int GetHashCode() {
      // The hash starts at 1 and XORs in each non-default field, skipping defaults the same way
      // serialization does, so equal messages hash equal.
      int hash = 1;
      if (KeyId.Length != 0) hash ^= KeyId.GetHashCode();
      if (License.Length != 0) hash ^= License.GetHashCode();
      if (Signature.Length != 0) hash ^= Signature.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override string ToString() {
      // Renders the message as JSON for diagnostics; the DebuggerDisplay attribute on the class
      // shows the same text.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // WriteRawMessage routes to InternalWriteTo below through the IBufferMessage interface.
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (KeyId.Length != 0) {
        // Tag 10 is field 1 with wire type 2 (1 << 3 | 2), a length-delimited value; tags 18 and
        // 26 are fields 2 and 3 encoded the same way.
        output.WriteRawTag(10);
        output.WriteString(KeyId);
      }
      if (License.Length != 0) {
        output.WriteRawTag(18);
        output.WriteBytes(License);
      }
      if (Signature.Length != 0) {
        output.WriteRawTag(26);
        output.WriteBytes(Signature);
      }
      if (_unknownFields != null) {
        // Unknown fields are written last, after the known fields in field-number order, so a
        // message that is read and rewritten keeps data this class does not model.
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (KeyId.Length != 0) {
        // Each tag fits in one byte, hence the 1; ComputeStringSize adds the length prefix and the
        // UTF-8 bytes. For example, KeyId "ab" gives 1 + (1 + 2) = 4 bytes.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(KeyId);
      }
      if (License.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeBytesSize(License);
      }
      if (Signature.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeBytesSize(Signature);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(SignedLicense other) {
      if (other == null) {
        return;
      }
      // Only non-default values overwrite, so a merge cannot reset a field to empty: a message
      // whose KeyId is set keeps it when merged with one whose KeyId is empty.
      if (other.KeyId.Length != 0) {
        KeyId = other.KeyId;
      }
      if (other.License.Length != 0) {
        License = other.License;
      }
      if (other.Signature.Length != 0) {
        Signature = other.Signature;
      }
      // UnknownFieldSet.MergeFrom returns the combined set, so the result has to be stored back
      // into the field.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // ReadRawMessage routes to InternalMergeFrom, so parsing merges into the current values
      // rather than clearing them first.
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input or of the current length limit, and that ends
      // the loop.
      while ((tag = input.ReadTag()) != 0) {
      // The low three bits of a tag hold its wire type, and 4 means end-group; for example, tag 12
      // is field 1 with wire type 4.
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            // Any tag not matched below is stored whole in _unknownFields rather than dropped,
            // including a known field number that arrives with an unexpected wire type.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            // If a field occurs more than once in the input, each read overwrites the previous
            // one, so the last occurrence wins.
            KeyId = input.ReadString();
            break;
          }
          case 18: {
            License = input.ReadBytes();
            break;
          }
          case 26: {
            Signature = input.ReadBytes();
            break;
          }
        }
      }
    }
  }

  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class OutcomeCounters : pb::IMessage<OutcomeCounters>
      , pb::IBufferMessage
  {
    /// <summary>
    /// As with the other messages, each parse starts from a fresh empty OutcomeCounters.
    /// </summary>
    private static readonly pb::MessageParser<OutcomeCounters> _parser = new pb::MessageParser<OutcomeCounters>(() => new OutcomeCounters());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pb::MessageParser<OutcomeCounters> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // This message is entry 8 in PackReflection's message type list; the index must stay in step
      // with that list.
      get { return global::Caltania.Rules.V1.PackReflection.Descriptor.MessageTypes[8]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public OutcomeCounters() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public OutcomeCounters(OutcomeCounters other) : this() {
      market_ = other.market_;
      dataVersion_ = other.dataVersion_;
      // The Rules list is cloned rather than shared, so adding to or removing from one copy's list
      // leaves the other unchanged; the two strings are immutable and are assigned directly.
      rules_ = other.rules_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public OutcomeCounters Clone() {
      return new OutcomeCounters(this);
    }

    /// <summary>Field number for the "market" field.</summary>
    public const int MarketFieldNumber = 1;
    private string market_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public string Market {
      get { return market_; }
      set {
        market_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "data_version" field.</summary>
    public const int DataVersionFieldNumber = 2;
    private string dataVersion_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public string DataVersion {
      get { return dataVersion_; }
      set {
        dataVersion_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "rules" field.</summary>
    public const int RulesFieldNumber = 3;
    /// <summary>
    /// The codec carries tag 26 (field 3, wire type 2) and RuleOutcomeCounter's parser. The write,
    /// size and read paths all use this one codec, so they agree on how each element is framed.
    /// </summary>
    private static readonly pb::FieldCodec<global::Caltania.Rules.V1.RuleOutcomeCounter> _repeated_rules_codec
        = pb::FieldCodec.ForMessage(26, global::Caltania.Rules.V1.RuleOutcomeCounter.Parser);
    /// <summary>
    /// The list is readonly and exposed with a getter only, so it is never null; callers fill Rules
    /// in place, for example with Add or Clear.
    /// </summary>
    private readonly pbc::RepeatedField<global::Caltania.Rules.V1.RuleOutcomeCounter> rules_ = new pbc::RepeatedField<global::Caltania.Rules.V1.RuleOutcomeCounter>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public pbc::RepeatedField<global::Caltania.Rules.V1.RuleOutcomeCounter> Rules {
      get { return rules_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as OutcomeCounters);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Equals(OutcomeCounters other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Market != other.Market) return false;
      if (DataVersion != other.DataVersion) return false;
      // RepeatedField equality compares elements pairwise in order, so the same counters listed in
      // a different order make two messages unequal.
      if(!rules_.Equals(other.rules_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (Market.Length != 0) hash ^= Market.GetHashCode();
      if (DataVersion.Length != 0) hash ^= DataVersion.GetHashCode();
      // The list hash is mixed in unconditionally; equal lists hash equal, so this keeps equal
      // messages hashing equal.
      hash ^= rules_.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (Market.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(Market);
      }
      if (DataVersion.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(DataVersion);
      }
      // Writes each element as its own tag 26, followed by a length and then the element's bytes;
      // an empty list writes nothing.
      rules_.WriteTo(ref output, _repeated_rules_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (Market.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Market);
      }
      if (DataVersion.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(DataVersion);
      }
      // For each element, adds one tag byte, the length prefix and the element's own
      // CalculateSize. For example, a single 5-byte RuleOutcomeCounter adds 1 + 1 + 5 = 7.
      size += rules_.CalculateSize(_repeated_rules_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(OutcomeCounters other) {
      if (other == null) {
        return;
      }
      if (other.Market.Length != 0) {
        Market = other.Market;
      }
      if (other.DataVersion.Length != 0) {
        DataVersion = other.DataVersion;
      }
      // Lists are appended, not replaced: merging summaries of 3 and 2 rules gives 5 entries, and
      // entries with the same RuleId sit side by side.
      rules_.Add(other.rules_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            Market = input.ReadString();
            break;
          }
          case 18: {
            DataVersion = input.ReadString();
            break;
          }
          case 26: {
            // Each occurrence of tag 26 appends one element, so rules spread across the input
            // accumulate in the order they are read.
            rules_.AddEntriesFrom(ref input, _repeated_rules_codec);
            break;
          }
        }
      }
    }
  }

  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class RuleOutcomeCounter : pb::IMessage<RuleOutcomeCounter>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Each parse starts from a fresh empty RuleOutcomeCounter built by this factory.
    /// </summary>
    private static readonly pb::MessageParser<RuleOutcomeCounter> _parser = new pb::MessageParser<RuleOutcomeCounter>(() => new RuleOutcomeCounter());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pb::MessageParser<RuleOutcomeCounter> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // This message is entry 9 in PackReflection's message type list.
      get { return global::Caltania.Rules.V1.PackReflection.Descriptor.MessageTypes[9]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public RuleOutcomeCounter() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public RuleOutcomeCounter(RuleOutcomeCounter other) : this() {
      ruleId_ = other.ruleId_;
      // All the counters are value types and are copied directly.
      checked_ = other.checked_;
      ok_ = other.ok_;
      violated_ = other.violated_;
      review_ = other.review_;
      noData_ = other.noData_;
      notChecked_ = other.notChecked_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public RuleOutcomeCounter Clone() {
      return new RuleOutcomeCounter(this);
    }

    /// <summary>Field number for the "rule_id" field.</summary>
    public const int RuleIdFieldNumber = 1;
    private string ruleId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public string RuleId {
      get { return ruleId_; }
      set {
        ruleId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "checked" field.</summary>
    public const int CheckedFieldNumber = 2;
    /// <summary>
    /// Encoded on the wire as an int32 varint; zero is the default and is not written.
    /// </summary>
    private int checked_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int Checked {
      get { return checked_; }
      set {
        checked_ = value;
      }
    }

    /// <summary>Field number for the "ok" field.</summary>
    public const int OkFieldNumber = 3;
    private int ok_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int Ok {
      get { return ok_; }
      set {
        ok_ = value;
      }
    }

    /// <summary>Field number for the "violated" field.</summary>
    public const int ViolatedFieldNumber = 4;
    private int violated_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int Violated {
      get { return violated_; }
      set {
        violated_ = value;
      }
    }

    /// <summary>Field number for the "review" field.</summary>
    public const int ReviewFieldNumber = 5;
    private int review_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int Review {
      get { return review_; }
      set {
        review_ = value;
      }
    }

    /// <summary>Field number for the "no_data" field.</summary>
    public const int NoDataFieldNumber = 6;
    private int noData_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int NoData {
      get { return noData_; }
      set {
        noData_ = value;
      }
    }

    /// <summary>Field number for the "not_checked" field.</summary>
    public const int NotCheckedFieldNumber = 7;
    /// <summary>
    /// NotChecked is the only bool field in the class; false is its default and is omitted on the
    /// wire.
    /// </summary>
    private bool notChecked_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool NotChecked {
      get { return notChecked_; }
      set {
        notChecked_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as RuleOutcomeCounter);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Equals(RuleOutcomeCounter other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Every field is compared, the string by value and the counts numerically, before the
      // unknown fields are checked.
      if (RuleId != other.RuleId) return false;
      if (Checked != other.Checked) return false;
      if (Ok != other.Ok) return false;
      if (Violated != other.Violated) return false;
      if (Review != other.Review) return false;
      if (NoData != other.NoData) return false;
      if (NotChecked != other.NotChecked) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (RuleId.Length != 0) hash ^= RuleId.GetHashCode();
      if (Checked != 0) hash ^= Checked.GetHashCode();
      if (Ok != 0) hash ^= Ok.GetHashCode();
      if (Violated != 0) hash ^= Violated.GetHashCode();
      if (Review != 0) hash ^= Review.GetHashCode();
      if (NoData != 0) hash ^= NoData.GetHashCode();
      if (NotChecked != false) hash ^= NotChecked.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (RuleId.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(RuleId);
      }
      if (Checked != 0) {
        // Tags 16 through 56 are fields 2 through 7 with wire type 0 (varint): 16 = 2 << 3, 24 = 3
        // << 3, and so on up to 56 = 7 << 3.
        output.WriteRawTag(16);
        // WriteInt32 encodes a negative count as a ten-byte varint, so a negative value takes far
        // more space than a small positive one.
        output.WriteInt32(Checked);
      }
      if (Ok != 0) {
        output.WriteRawTag(24);
        output.WriteInt32(Ok);
      }
      if (Violated != 0) {
        output.WriteRawTag(32);
        output.WriteInt32(Violated);
      }
      if (Review != 0) {
        output.WriteRawTag(40);
        output.WriteInt32(Review);
      }
      if (NoData != 0) {
        output.WriteRawTag(48);
        output.WriteInt32(NoData);
      }
      if (NotChecked != false) {
        output.WriteRawTag(56);
        output.WriteBool(NotChecked);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (RuleId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(RuleId);
      }
      if (Checked != 0) {
        // ComputeInt32Size gives the varint length: 1 byte for 1 to 127, 2 bytes for 128 to 16383,
        // and 10 for any negative value. For example, Checked = 300 gives 1 + 2 = 3 bytes.
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Checked);
      }
      if (Ok != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Ok);
      }
      if (Violated != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Violated);
      }
      if (Review != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Review);
      }
      if (NoData != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(NoData);
      }
      if (NotChecked != false) {
        // A true bool takes one tag byte plus one value byte.
        size += 1 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(RuleOutcomeCounter other) {
      if (other == null) {
        return;
      }
      if (other.RuleId.Length != 0) {
        RuleId = other.RuleId;
      }
      // Only nonzero counts are copied, and counts are not added together: merging Checked = 4
      // into Checked = 10 yields 4, while merging Checked = 0 leaves 10.
      if (other.Checked != 0) {
        Checked = other.Checked;
      }
      if (other.Ok != 0) {
        Ok = other.Ok;
      }
      if (other.Violated != 0) {
        Violated = other.Violated;
      }
      if (other.Review != 0) {
        Review = other.Review;
      }
      if (other.NoData != 0) {
        NoData = other.NoData;
      }
      // A merge can set NotChecked to true but can never set it back to false.
      if (other.NotChecked != false) {
        NotChecked = other.NotChecked;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            // Unrecognised tags are kept here, so they survive a later InternalWriteTo.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            RuleId = input.ReadString();
            break;
          }
          case 16: {
            // As with every scalar field here, a repeated tag overwrites the earlier value instead
            // of adding to it.
            Checked = input.ReadInt32();
            break;
          }
          case 24: {
            Ok = input.ReadInt32();
            break;
          }
          case 32: {
            Violated = input.ReadInt32();
            break;
          }
          case 40: {
            Review = input.ReadInt32();
            break;
          }
          case 48: {
            NoData = input.ReadInt32();
            break;
          }
          case 56: {
            // ReadBool treats any nonzero varint as true.
            NotChecked = input.ReadBool();
            break;
          }
        }
      }
    }
  }

  #endregion

}

#endregion Designer generated code
