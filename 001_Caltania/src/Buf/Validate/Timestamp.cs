/*
 * Holds the constraints for timestamp values as a protocol buffers message: an exact value
 * (Const), a window around the current time (Within), sample values (Example), and two oneof
 * groups, one for the upper bound (Lt, Lte or LtNow) and one for the lower bound (Gt, Gte or
 * GtNow). Each oneof is stored as a single object field plus a case enum, and the accessors, copy
 * constructor, equality, hashing, sizing, writing and parsing all branch on that case. Binary
 * parsing runs through InternalMergeFrom and writing through InternalWriteTo, and CalculateSize
 * must count exactly the fields InternalWriteTo emits. Fields the parser does not recognise are
 * kept as extensions or unknown fields, so they survive a parse and rewrite.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Buf.Validate {

  #region Messages

  /// <summary>
  /// TimestampRules describes the constraints applied to `google.protobuf.Timestamp` values
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class TimestampRules : pb::IExtendableMessage<TimestampRules>, pb::IBufferMessage {
    /// <summary>
    /// Shared parser whose factory supplies a fresh empty instance for each parse, which
    /// InternalMergeFrom then fills.
    /// </summary>
    private static readonly pb::MessageParser<TimestampRules> _parser = new pb::MessageParser<TimestampRules>(() => new TimestampRules());
    /// <summary>
    /// Stays null until an unrecognised field is read or merged; the write, size, hash and equality
    /// paths all accept null.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    /// <summary>
    /// Extension values, also lazily created; the extension helpers take it by ref so they can
    /// create or replace the set while it is still null.
    /// </summary>
    private pb::ExtensionSet<TimestampRules> _extensions;
    private pb::ExtensionSet<TimestampRules> _Extensions { get { return _extensions; } }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pb::MessageParser<TimestampRules> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Looks the descriptor up by position in the file's message list, so it depends on this
      // message keeping index 27 in that list.
      get { return global::Buf.Validate.ValidateReflection.Descriptor.MessageTypes[27]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public TimestampRules() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public TimestampRules(TimestampRules other) : this() {
      // Message fields are cloned rather than shared, so editing the copy's Const or Within leaves
      // the source unchanged.
      const_ = other.const_ != null ? other.const_.Clone() : null;
      within_ = other.within_ != null ? other.within_.Clone() : null;
      example_ = other.example_.Clone();
      // Only the active member of each oneof is copied, through its setter, which also sets this
      // instance's case enum to match.
      switch (other.LessThanCase) {
        case LessThanOneofCase.Lt:
          Lt = other.Lt.Clone();
          break;
        case LessThanOneofCase.Lte:
          Lte = other.Lte.Clone();
          break;
        case LessThanOneofCase.LtNow:
          // LtNow is a plain bool, so assigning it is enough; the setter marks the case as LtNow
          // even when the value is false.
          LtNow = other.LtNow;
          break;
      }

      switch (other.GreaterThanCase) {
        case GreaterThanOneofCase.Gt:
          Gt = other.Gt.Clone();
          break;
        case GreaterThanOneofCase.Gte:
          Gte = other.Gte.Clone();
          break;
        case GreaterThanOneofCase.GtNow:
          GtNow = other.GtNow;
          break;
      }

      // Unknown fields and extensions are cloned too, so they stay attached to the copy.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
      _extensions = pb::ExtensionSet.Clone(other._extensions);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public TimestampRules Clone() {
      return new TimestampRules(this);
    }

    /// <summary>Field number for the "const" field.</summary>
    public const int ConstFieldNumber = 2;
    private pb::WellKnownTypes.Timestamp const_;
    /// <summary>
    /// Const specifies that this field must be exactly the specified value
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public pb::WellKnownTypes.Timestamp Const {
      get { return const_; }
      set {
        const_ = value;
      }
    }

    /// <summary>Field number for the "lt" field.</summary>
    public const int LtFieldNumber = 3;
    /// <summary>
    /// Lt specifies that this field must be less than the specified value, exclusive
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public pb::WellKnownTypes.Timestamp Lt {
      // The shared slot may hold an Lte Timestamp or an LtNow bool, so the getter returns null
      // unless the case is exactly Lt.
      get { return lessThanCase_ == LessThanOneofCase.Lt ? (pb::WellKnownTypes.Timestamp) lessThan_ : null; }
      set {
        lessThan_ = value;
        // Assigning null clears the whole oneof; any other value replaces whatever member was set,
        // for example an earlier Lte.
        lessThanCase_ = value == null ? LessThanOneofCase.None : LessThanOneofCase.Lt;
      }
    }

    /// <summary>Field number for the "lte" field.</summary>
    public const int LteFieldNumber = 4;
    /// <summary>
    /// Lte specifies that this field must be less than the specified value, inclusive
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public pb::WellKnownTypes.Timestamp Lte {
      get { return lessThanCase_ == LessThanOneofCase.Lte ? (pb::WellKnownTypes.Timestamp) lessThan_ : null; }
      set {
        lessThan_ = value;
        lessThanCase_ = value == null ? LessThanOneofCase.None : LessThanOneofCase.Lte;
      }
    }

    /// <summary>Field number for the "lt_now" field.</summary>
    public const int LtNowFieldNumber = 7;
    /// <summary>
    /// LtNow specifies that this must be less than the current time. LtNow can only
    /// be used with the Within rule.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool LtNow {
      // Returns false both when LtNow holds false and when another member or none is set; HasLtNow
      // tells these apart.
      get { return HasLtNow ? (bool) lessThan_ : false; }
      set {
        lessThan_ = value;
        // Unlike the message setters there is no null check, so setting false still selects LtNow
        // and drops any Lt or Lte bound.
        lessThanCase_ = LessThanOneofCase.LtNow;
      }
    }
    /// <summary>Gets whether the "lt_now" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool HasLtNow {
      get { return lessThanCase_ == LessThanOneofCase.LtNow; }
    }
    /// <summary>Clears the value of the "lt_now" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void ClearLtNow() {
      // Clears only if LtNow is the active member, so calling it while Lt or Lte is set leaves
      // that bound in place.
      if (HasLtNow) {
        ClearLessThan();
      }
    }

    /// <summary>Field number for the "gt" field.</summary>
    public const int GtFieldNumber = 5;
    /// <summary>
    /// Gt specifies that this field must be greater than the specified value, exclusive
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public pb::WellKnownTypes.Timestamp Gt {
      get { return greaterThanCase_ == GreaterThanOneofCase.Gt ? (pb::WellKnownTypes.Timestamp) greaterThan_ : null; }
      set {
        greaterThan_ = value;
        greaterThanCase_ = value == null ? GreaterThanOneofCase.None : GreaterThanOneofCase.Gt;
      }
    }

    /// <summary>Field number for the "gte" field.</summary>
    public const int GteFieldNumber = 6;
    /// <summary>
    /// Gte specifies that this field must be greater than the specified value, inclusive
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public pb::WellKnownTypes.Timestamp Gte {
      get { return greaterThanCase_ == GreaterThanOneofCase.Gte ? (pb::WellKnownTypes.Timestamp) greaterThan_ : null; }
      set {
        greaterThan_ = value;
        greaterThanCase_ = value == null ? GreaterThanOneofCase.None : GreaterThanOneofCase.Gte;
      }
    }

    /// <summary>Field number for the "gt_now" field.</summary>
    public const int GtNowFieldNumber = 8;
    /// <summary>
    /// GtNow specifies that this must be greater than the current time. GtNow can only
    /// be used with the Within rule.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool GtNow {
      // Mirrors LtNow: false is returned when GtNow is unset or when Gt or Gte occupies the shared
      // slot.
      get { return HasGtNow ? (bool) greaterThan_ : false; }
      set {
        greaterThan_ = value;
        // Setting GtNow, even to false, discards any Gt or Gte value held in the slot.
        greaterThanCase_ = GreaterThanOneofCase.GtNow;
      }
    }
    /// <summary>Gets whether the "gt_now" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool HasGtNow {
      get { return greaterThanCase_ == GreaterThanOneofCase.GtNow; }
    }
    /// <summary>Clears the value of the "gt_now" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void ClearGtNow() {
      // Leaves a Gt or Gte bound untouched; it clears the group only when GtNow is the active
      // member.
      if (HasGtNow) {
        ClearGreaterThan();
      }
    }

    /// <summary>Field number for the "within" field.</summary>
    public const int WithinFieldNumber = 9;
    private pb::WellKnownTypes.Duration within_;
    /// <summary>
    /// Within specifies that this field must be within this duration of the current time. This constraint
    /// can be used alone or with the LtNow and GtNow rules.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public pb::WellKnownTypes.Duration Within {
      get { return within_; }
      set {
        within_ = value;
      }
    }

    /// <summary>Field number for the "example" field.</summary>
    public const int ExampleFieldNumber = 10;
    /// <summary>
    /// Codec for the repeated Example field; 82 is the wire tag (10 &lt;&lt; 3) | 2, field 10 with
    /// length-delimited encoding.
    /// </summary>
    private static readonly pb::FieldCodec<pb::WellKnownTypes.Timestamp> _repeated_example_codec
        = pb::FieldCodec.ForMessage(82, pb::WellKnownTypes.Timestamp.Parser);
    /// <summary>
    /// Readonly and never null, so Example exposes this one list for callers to modify in place.
    /// </summary>
    private readonly pbc::RepeatedField<pb::WellKnownTypes.Timestamp> example_ = new pbc::RepeatedField<pb::WellKnownTypes.Timestamp>();
    /// <summary>
    /// Example specifies values that this field can have. These values will validated against the In and NotIn rules. Each of these values
    /// must themselves pass those validations.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public pbc::RepeatedField<pb::WellKnownTypes.Timestamp> Example {
      get { return example_; }
    }

    /// <summary>
    /// Holds the current Lt, Lte or LtNow value; its runtime type follows lessThanCase_, and the
    /// getters cast on that basis.
    /// </summary>
    private object lessThan_;
    /// <summary>Enum of possible cases for the "less_than" oneof.</summary>
    public enum LessThanOneofCase {
      None = 0,
      /// <summary>
      /// Each case value equals its field number, which lets a case be checked against a field
      /// number directly.
      /// </summary>
      Lt = 3,
      Lte = 4,
      LtNow = 7,
    }
    private LessThanOneofCase lessThanCase_ = LessThanOneofCase.None;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public LessThanOneofCase LessThanCase {
      get { return lessThanCase_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void ClearLessThan() {
      // Resets the case before nulling the slot so neither getter nor writer sees a value without
      // its case.
      lessThanCase_ = LessThanOneofCase.None;
      lessThan_ = null;
    }

    /// <summary>
    /// Same layout as lessThan_: Gt and Gte hold Timestamps, GtNow holds a boxed bool, chosen by
    /// greaterThanCase_.
    /// </summary>
    private object greaterThan_;
    /// <summary>Enum of possible cases for the "greater_than" oneof.</summary>
    public enum GreaterThanOneofCase {
      None = 0,
      Gt = 5,
      Gte = 6,
      GtNow = 8,
    }
    private GreaterThanOneofCase greaterThanCase_ = GreaterThanOneofCase.None;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public GreaterThanOneofCase GreaterThanCase {
      get { return greaterThanCase_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void ClearGreaterThan() {
      greaterThanCase_ = GreaterThanOneofCase.None;
      greaterThan_ = null;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override bool Equals(object other) {
      // Any other object type or null becomes null through the cast, which the typed overload
      // treats as not equal.
      return Equals(other as TimestampRules);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Equals(TimestampRules other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (!object.Equals(Const, other.Const)) return false;
      // Comparing through getters means a member that is not active reads as null or false and
      // compares that way.
      if (!object.Equals(Lt, other.Lt)) return false;
      if (!object.Equals(Lte, other.Lte)) return false;
      if (LtNow != other.LtNow) return false;
      if (!object.Equals(Gt, other.Gt)) return false;
      if (!object.Equals(Gte, other.Gte)) return false;
      if (GtNow != other.GtNow) return false;
      if (!object.Equals(Within, other.Within)) return false;
      if (!example_.Equals(other.example_)) return false;
      // The case checks are still needed: an unset group and an LtNow holding false both read as
      // null and false above, yet differ in case.
      if (LessThanCase != other.LessThanCase) return false;
      if (GreaterThanCase != other.GreaterThanCase) return false;
      if (!Equals(_extensions, other._extensions)) {
        return false;
      }
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override int GetHashCode() {
      // Fields are combined by XOR, so equal messages get equal hashes whatever order the fields
      // were set in.
      int hash = 1;
      if (const_ != null) hash ^= Const.GetHashCode();
      if (lessThanCase_ == LessThanOneofCase.Lt) hash ^= Lt.GetHashCode();
      if (lessThanCase_ == LessThanOneofCase.Lte) hash ^= Lte.GetHashCode();
      if (HasLtNow) hash ^= LtNow.GetHashCode();
      if (greaterThanCase_ == GreaterThanOneofCase.Gt) hash ^= Gt.GetHashCode();
      if (greaterThanCase_ == GreaterThanOneofCase.Gte) hash ^= Gte.GetHashCode();
      if (HasGtNow) hash ^= GtNow.GetHashCode();
      if (within_ != null) hash ^= Within.GetHashCode();
      hash ^= example_.GetHashCode();
      // Mixing in the case enum keeps an LtNow case holding false (which adds nothing above)
      // distinct from an empty group.
      hash ^= (int) lessThanCase_;
      hash ^= (int) greaterThanCase_;
      if (_extensions != null) {
        hash ^= _extensions.GetHashCode();
      }
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override string ToString() {
      // Builds a JSON-style diagnostic string, which the DebuggerDisplay attribute also uses.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // Delegates to InternalWriteTo through the buffer-based write path.
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Fields are written in field number order 2 to 10; tag 18 is (2 << 3) | 2, field 2 as a
      // length-delimited message.
      if (const_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(Const);
      }
      if (lessThanCase_ == LessThanOneofCase.Lt) {
        output.WriteRawTag(26);
        output.WriteMessage(Lt);
      }
      if (lessThanCase_ == LessThanOneofCase.Lte) {
        output.WriteRawTag(34);
        output.WriteMessage(Lte);
      }
      if (greaterThanCase_ == GreaterThanOneofCase.Gt) {
        output.WriteRawTag(42);
        output.WriteMessage(Gt);
      }
      if (greaterThanCase_ == GreaterThanOneofCase.Gte) {
        output.WriteRawTag(50);
        output.WriteMessage(Gte);
      }
      // Tag 56 is (7 << 3) | 0, a varint; because HasLtNow checks the case, an LtNow of false is
      // still written.
      if (HasLtNow) {
        output.WriteRawTag(56);
        output.WriteBool(LtNow);
      }
      if (HasGtNow) {
        output.WriteRawTag(64);
        output.WriteBool(GtNow);
      }
      if (within_ != null) {
        output.WriteRawTag(74);
        output.WriteMessage(Within);
      }
      // Writes each Example element under tag 82; an empty list writes nothing.
      example_.WriteTo(ref output, _repeated_example_codec);
      // Extensions and unknown fields go last, after all known fields.
      if (_extensions != null) {
        _extensions.WriteTo(ref output);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int CalculateSize() {
      // Every known field number is below 16, so each tag takes one byte, hence the 1 added per
      // field.
      int size = 0;
      if (const_ != null) {
        // ComputeMessageSize covers the length prefix and the nested message body; the tag byte is
        // added separately.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Const);
      }
      if (lessThanCase_ == LessThanOneofCase.Lt) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Lt);
      }
      if (lessThanCase_ == LessThanOneofCase.Lte) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Lte);
      }
      if (HasLtNow) {
        // One tag byte plus one byte for the bool varint, matching what InternalWriteTo writes for
        // LtNow.
        size += 1 + 1;
      }
      if (greaterThanCase_ == GreaterThanOneofCase.Gt) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Gt);
      }
      if (greaterThanCase_ == GreaterThanOneofCase.Gte) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Gte);
      }
      if (HasGtNow) {
        size += 1 + 1;
      }
      if (within_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Within);
      }
      // Counts tag, length and body bytes for every Example element with the same codec used for
      // writing.
      size += example_.CalculateSize(_repeated_example_codec);
      if (_extensions != null) {
        size += _extensions.CalculateSize();
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(TimestampRules other) {
      // A null source is ignored, so merging null leaves this instance unchanged.
      if (other == null) {
        return;
      }
      // Const is merged field by field into any existing value rather than replaced; a missing
      // target is created first.
      if (other.const_ != null) {
        if (const_ == null) {
          Const = new pb::WellKnownTypes.Timestamp();
        }
        Const.MergeFrom(other.Const);
      }
      if (other.within_ != null) {
        if (within_ == null) {
          Within = new pb::WellKnownTypes.Duration();
        }
        Within.MergeFrom(other.Within);
      }
      // Example values are appended, so duplicates are kept; merging two messages with two
      // examples each gives four.
      example_.Add(other.example_);
      // For the oneofs the source's active member wins; for example, if this holds Lte and the
      // source holds Lt, the Lt getter here reads null, so a new Timestamp is set, which drops
      // Lte.
      switch (other.LessThanCase) {
        case LessThanOneofCase.Lt:
          if (Lt == null) {
            Lt = new pb::WellKnownTypes.Timestamp();
          }
          Lt.MergeFrom(other.Lt);
          break;
        case LessThanOneofCase.Lte:
          if (Lte == null) {
            Lte = new pb::WellKnownTypes.Timestamp();
          }
          Lte.MergeFrom(other.Lte);
          break;
        case LessThanOneofCase.LtNow:
          // The bool is copied as is, so a source LtNow of false still replaces an Lt or Lte bound
          // here.
          LtNow = other.LtNow;
          break;
      }

      switch (other.GreaterThanCase) {
        case GreaterThanOneofCase.Gt:
          if (Gt == null) {
            Gt = new pb::WellKnownTypes.Timestamp();
          }
          Gt.MergeFrom(other.Gt);
          break;
        case GreaterThanOneofCase.Gte:
          if (Gte == null) {
            Gte = new pb::WellKnownTypes.Timestamp();
          }
          Gte.MergeFrom(other.Gte);
          break;
        case GreaterThanOneofCase.GtNow:
          GtNow = other.GtNow;
          break;
      }

      // Extension and unknown field sets are merged in; the ref lets the helper create this set if
      // it is still null.
      pb::ExtensionSet.MergeFrom(ref _extensions, other._extensions);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // Delegates to InternalMergeFrom, which merges into existing values instead of clearing
      // first.
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
        // Wire type 4 marks the end of a group, so parsing stops here when this message is being
        // read as a group.
        if ((tag & 7) == 4) {
          return;
        }
        switch(tag) {
          // Unrecognised tags are first offered to the extension set and kept as unknown fields
          // only if no extension claims them.
          default:
            if (!pb::ExtensionSet.TryMergeFieldFrom(ref _extensions, ref input)) {
              _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            }
            break;
          // Const is read into the existing instance, so a field that repeats on the wire merges
          // into one value.
          case 18: {
            if (const_ == null) {
              Const = new pb::WellKnownTypes.Timestamp();
            }
            input.ReadMessage(Const);
            break;
          }
          case 26: {
            // A new Timestamp seeded with the current Lt (only when Lt is active) makes repeated
            // Lt fields merge, while an earlier Lte or LtNow is discarded.
            pb::WellKnownTypes.Timestamp subBuilder = new pb::WellKnownTypes.Timestamp();
            if (lessThanCase_ == LessThanOneofCase.Lt) {
              subBuilder.MergeFrom(Lt);
            }
            input.ReadMessage(subBuilder);
            // Assigning through the setter switches the case to Lt after the read completes.
            Lt = subBuilder;
            break;
          }
          case 34: {
            pb::WellKnownTypes.Timestamp subBuilder = new pb::WellKnownTypes.Timestamp();
            if (lessThanCase_ == LessThanOneofCase.Lte) {
              subBuilder.MergeFrom(Lte);
            }
            input.ReadMessage(subBuilder);
            Lte = subBuilder;
            break;
          }
          case 42: {
            pb::WellKnownTypes.Timestamp subBuilder = new pb::WellKnownTypes.Timestamp();
            if (greaterThanCase_ == GreaterThanOneofCase.Gt) {
              subBuilder.MergeFrom(Gt);
            }
            input.ReadMessage(subBuilder);
            Gt = subBuilder;
            break;
          }
          case 50: {
            pb::WellKnownTypes.Timestamp subBuilder = new pb::WellKnownTypes.Timestamp();
            if (greaterThanCase_ == GreaterThanOneofCase.Gte) {
              subBuilder.MergeFrom(Gte);
            }
            input.ReadMessage(subBuilder);
            Gte = subBuilder;
            break;
          }
          case 56: {
            // Each occurrence overwrites the last, and it takes over the less-than group even if
            // the value read is false.
            LtNow = input.ReadBool();
            break;
          }
          case 64: {
            GtNow = input.ReadBool();
            break;
          }
          case 74: {
            // Within is read into the existing Duration, merging repeats like Const.
            if (within_ == null) {
              Within = new pb::WellKnownTypes.Duration();
            }
            input.ReadMessage(Within);
            break;
          }
          case 82: {
            // Reads one Example element per occurrence and appends it to the list.
            example_.AddEntriesFrom(ref input, _repeated_example_codec);
            break;
          }
        }
      }
    }

    /// <summary>
    /// These extension accessors forward to the static ExtensionSet helpers, passing the field by
    /// ref.
    /// </summary>
    public TValue GetExtension<TValue>(pb::Extension<TimestampRules, TValue> extension) {
      return pb::ExtensionSet.Get(ref _extensions, extension);
    }
    public pbc::RepeatedField<TValue> GetExtension<TValue>(pb::RepeatedExtension<TimestampRules, TValue> extension) {
      return pb::ExtensionSet.Get(ref _extensions, extension);
    }
    public pbc::RepeatedField<TValue> GetOrInitializeExtension<TValue>(pb::RepeatedExtension<TimestampRules, TValue> extension) {
      return pb::ExtensionSet.GetOrInitialize(ref _extensions, extension);
    }
    /// <summary>
    /// Setting an extension can create the extension set on first use, which the write and size
    /// paths then include.
    /// </summary>
    public void SetExtension<TValue>(pb::Extension<TimestampRules, TValue> extension, TValue value) {
      pb::ExtensionSet.Set(ref _extensions, extension, value);
    }
    public bool HasExtension<TValue>(pb::Extension<TimestampRules, TValue> extension) {
      return pb::ExtensionSet.Has(ref _extensions, extension);
    }
    public void ClearExtension<TValue>(pb::Extension<TimestampRules, TValue> extension) {
      pb::ExtensionSet.Clear(ref _extensions, extension);
    }
    public void ClearExtension<TValue>(pb::RepeatedExtension<TimestampRules, TValue> extension) {
      pb::ExtensionSet.Clear(ref _extensions, extension);
    }

  }

  #endregion

}

#endregion Designer generated code
