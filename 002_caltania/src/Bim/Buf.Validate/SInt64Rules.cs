#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;

namespace Buf.Validate {

  /// <summary>
  /// Validation rules for sint64 fields
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
  public sealed class SInt64Rules : pb::IExtendableMessage<SInt64Rules>, pb::IBufferMessage {
    /// <summary>
    /// Each parse through this parser starts from a fresh instance, so nothing carries over between
    /// parsed messages.
    /// </summary>
    private static readonly pb::MessageParser<SInt64Rules> _parser = new pb::MessageParser<SInt64Rules>(() => new SInt64Rules());
    private pb::UnknownFieldSet _unknownFields;
    private pb::ExtensionSet<SInt64Rules> _extensions;
    private pb::ExtensionSet<SInt64Rules> _Extensions {
      get { return _extensions; }
    }
    /// <summary>
    /// Bit 1 records whether Const was set. This lets an explicit Const of 0 be told apart from an
    /// unset one, and such a 0 is still serialized.
    /// </summary>
    private int _hasBits0;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SInt64Rules() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SInt64Rules(SInt64Rules other) : this() {
      // Copying the bit mask along with const_ keeps HasConst the same on the copy, including when
      // Const was set to 0.
      _hasBits0 = other._hasBits0;
      const_ = other.const_;
      // The repeated fields are cloned so that later changes to the copy's lists never affect the
      // source message.
      in_ = other.in_.Clone();
      notIn_ = other.notIn_.Clone();
      example_ = other.example_.Clone();
      // The oneofs are copied through their setters, which store both the value and the active
      // case. The case is what HasLt, HasLte and the getters consult.
      switch (other.LessThanCase) {
        case LessThanOneofCase.Lt:
          Lt = other.Lt;
          break;
        case LessThanOneofCase.Lte:
          Lte = other.Lte;
          break;
      }

      switch (other.GreaterThanCase) {
        case GreaterThanOneofCase.Gt:
          Gt = other.Gt;
          break;
        case GreaterThanOneofCase.Gte:
          Gte = other.Gte;
          break;
      }

      // Unknown fields and extensions are cloned so a copy re-serializes the same bytes as its
      // source.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
      _extensions = pb::ExtensionSet.Clone(other._extensions);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SInt64Rules Clone() {
      return new SInt64Rules(this);
    }

    public const int ConstFieldNumber = 1;
    private static readonly long ConstDefaultValue = 0L;

    private long const_;
    /// <summary>
    /// Const specifies that this field must be exactly the specified value
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public long Const {
      // When the bit is unset, the getter returns the default 0, even if const_ still holds a
      // value that ClearConst left behind.
      get { if ((_hasBits0 & 1) != 0) { return const_; } else { return ConstDefaultValue; } }
      set {
        _hasBits0 |= 1;
        const_ = value;
      }
    }
    /// <summary>Gets whether the "const" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasConst {
      get { return (_hasBits0 & 1) != 0; }
    }
    /// <summary>Clears the value of the "const" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearConst() {
      _hasBits0 &= ~1;
    }

    public const int LtFieldNumber = 2;
    /// <summary>
    /// Lt specifies that this field must be less than the specified value,
    /// exclusive
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public long Lt {
      // This returns 0 whenever Lte or nothing is the active case, so a 0 from this getter alone
      // does not mean the bound is 0.
      get { return HasLt ? (long) lessThan_ : 0L; }
      set {
        // Setting Lt replaces any Lte value, because both share lessThan_. Only one upper bound
        // can exist at a time.
        lessThan_ = value;
        lessThanCase_ = LessThanOneofCase.Lt;
      }
    }
    /// <summary>Gets whether the "lt" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasLt {
      get { return lessThanCase_ == LessThanOneofCase.Lt; }
    }
    /// <summary>Clears the value of the "lt" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearLt() {
      // The check makes ClearLt a no-op while Lte is active, so clearing the wrong case never
      // drops the other bound.
      if (HasLt) {
        ClearLessThan();
      }
    }

    public const int LteFieldNumber = 3;
    /// <summary>
    /// Lte specifies that this field must be less than or equal to the
    /// specified value, inclusive
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public long Lte {
      get { return HasLte ? (long) lessThan_ : 0L; }
      set {
        lessThan_ = value;
        lessThanCase_ = LessThanOneofCase.Lte;
      }
    }
    /// <summary>Gets whether the "lte" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasLte {
      get { return lessThanCase_ == LessThanOneofCase.Lte; }
    }
    /// <summary>Clears the value of the "lte" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearLte() {
      if (HasLte) {
        ClearLessThan();
      }
    }

    public const int GtFieldNumber = 4;
    /// <summary>
    /// Gt specifies that this field must be greater than the specified value,
    /// exclusive
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public long Gt {
      get { return HasGt ? (long) greaterThan_ : 0L; }
      set {
        greaterThan_ = value;
        greaterThanCase_ = GreaterThanOneofCase.Gt;
      }
    }
    /// <summary>Gets whether the "gt" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasGt {
      get { return greaterThanCase_ == GreaterThanOneofCase.Gt; }
    }
    /// <summary>Clears the value of the "gt" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearGt() {
      if (HasGt) {
        ClearGreaterThan();
      }
    }

    public const int GteFieldNumber = 5;
    /// <summary>
    /// Gte specifies that this field must be greater than or equal to the
    /// specified value, inclusive
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public long Gte {
      get { return HasGte ? (long) greaterThan_ : 0L; }
      set {
        greaterThan_ = value;
        greaterThanCase_ = GreaterThanOneofCase.Gte;
      }
    }
    /// <summary>Gets whether the "gte" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasGte {
      get { return greaterThanCase_ == GreaterThanOneofCase.Gte; }
    }
    /// <summary>Clears the value of the "gte" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearGte() {
      if (HasGte) {
        ClearGreaterThan();
      }
    }

    public const int InFieldNumber = 6;
    /// <summary>
    /// The codec tag 48 is field 6 with wire type 0, which writes one unpacked varint per element.
    /// For example, In = [-1, 2] becomes tag 48 and 0x01, then tag 48 and 0x04.
    /// </summary>
    private static readonly pb::FieldCodec<long> _repeated_in_codec
        = pb::FieldCodec.ForSInt64(48);
    private readonly pbc::RepeatedField<long> in_ = new pbc::RepeatedField<long>();
    /// <summary>
    /// In specifies that this field must be equal to one of the specified
    /// values
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<long> In {
      get { return in_; }
    }

    public const int NotInFieldNumber = 7;
    private static readonly pb::FieldCodec<long> _repeated_notIn_codec
        = pb::FieldCodec.ForSInt64(56);
    private readonly pbc::RepeatedField<long> notIn_ = new pbc::RepeatedField<long>();
    /// <summary>
    /// NotIn specifies that this field cannot be equal to one of the specified
    /// values
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<long> NotIn {
      get { return notIn_; }
    }

    public const int ExampleFieldNumber = 8;
    private static readonly pb::FieldCodec<long> _repeated_example_codec
        = pb::FieldCodec.ForSInt64(64);
    private readonly pbc::RepeatedField<long> example_ = new pbc::RepeatedField<long>();
    /// <summary>
    /// Example specifies values that this field can have and will pass validation,
    /// regardless of the constraints defined on this field.
    /// 
    /// This is useful for situations where a message or oneof is initially unconstrained,
    /// in order to allow easily substituting an optional constraint at a later time.
    /// Including examples will ensure that users are able to set any valid values before
    /// you constrain the field. Deferring constraints in this way can be useful for
    /// underdeveloped APIs and to support the change data capture (CDC) process.
    /// 
    /// Examples are also useful for:
    /// 
    /// - Helping users understand the purpose and usage of fields and messages during
    /// development, by showing tangible examples of the sorts of values that can be included.
    /// - Helping users discover mistakes if validation constraints prevent user-provided
    /// documentation examples.
    /// - Providing starting points for implementing security or abuse testing.
    /// - Providing a reference for testing the validity of constraint logic.
    /// 
    /// Examples are not a replacement for default values, since declaring an example value
    /// does not cause the example to be emitted when the field is not set.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<long> Example {
      get { return example_; }
    }

    /// <summary>Container for enum describing possible cases of the less_than oneof</summary>
    public enum LessThanOneofCase {
      None = 0,
      Lt = 2,
      Lte = 3,
    }

    /// <summary>
    /// This holds a boxed long, or null when the case is None. Read it only through Lt or Lte,
    /// which check the case first.
    /// </summary>
    private object lessThan_;
    private LessThanOneofCase lessThanCase_ = LessThanOneofCase.None;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public LessThanOneofCase LessThanCase {
      get { return lessThanCase_; }
    }
    /// <summary>Clears the value of the oneof if it's currently set to any case</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearLessThan() {
      // Resetting the case is what makes HasLt and HasLte false. Nulling the value releases the
      // boxed long.
      lessThanCase_ = LessThanOneofCase.None;
      lessThan_ = null;
    }
    /// <summary>Container for enum describing possible cases of the greater_than oneof</summary>
    public enum GreaterThanOneofCase {
      None = 0,
      Gt = 4,
      Gte = 5,
    }

    private object greaterThan_;
    private GreaterThanOneofCase greaterThanCase_ = GreaterThanOneofCase.None;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public GreaterThanOneofCase GreaterThanCase {
      get { return greaterThanCase_; }
    }
    /// <summary>Clears the value of the oneof if it's currently set to any case</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearGreaterThan() {
      greaterThanCase_ = GreaterThanOneofCase.None;
      greaterThan_ = null;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as SInt64Rules);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(SInt64Rules other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // These getters return 0 for unset fields, so a field set to 0 and an unset one compare
      // equal here. The case checks further down separate the oneof bounds; Const relies on its
      // getter only.
      if (Const != other.Const) return false;
      if (Lt != other.Lt) return false;
      if (Lte != other.Lte) return false;
      if (Gt != other.Gt) return false;
      if (Gte != other.Gte) return false;
      if(!in_.Equals(other.in_)) return false;
      if(!notIn_.Equals(other.notIn_)) return false;
      if(!example_.Equals(other.example_)) return false;
      // This is needed because, for example, Lt = 0 and an empty less_than oneof both make every
      // getter above return 0.
      if (LessThanCase != other.LessThanCase) return false;
      if (GreaterThanCase != other.GreaterThanCase) return false;
      if (!Equals(_extensions, other._extensions)) {
        return false;
      }
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // The oneof case values are folded in as well, so a bound of 0 hashes differently from an
      // absent bound.
      int hash = 1;
      if (HasConst) hash ^= Const.GetHashCode();
      if (HasLt) hash ^= Lt.GetHashCode();
      if (HasLte) hash ^= Lte.GetHashCode();
      if (HasGt) hash ^= Gt.GetHashCode();
      if (HasGte) hash ^= Gte.GetHashCode();
      hash ^= in_.GetHashCode();
      hash ^= notIn_.GetHashCode();
      hash ^= example_.GetHashCode();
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

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Fields are written in field-number order. Each tag is the field number shifted left by 3,
      // combined with wire type 0: for example, Const uses 1 << 3 | 0 = 8, and Gte uses 5 << 3 | 0
      // = 40.
      if (HasConst) {
        output.WriteRawTag(8);
        output.WriteSInt64(Const);
      }
      if (HasLt) {
        output.WriteRawTag(16);
        output.WriteSInt64(Lt);
      }
      if (HasLte) {
        output.WriteRawTag(24);
        output.WriteSInt64(Lte);
      }
      if (HasGt) {
        output.WriteRawTag(32);
        output.WriteSInt64(Gt);
      }
      if (HasGte) {
        output.WriteRawTag(40);
        output.WriteSInt64(Gte);
      }
      // Empty repeated fields write nothing.
      in_.WriteTo(ref output, _repeated_in_codec);
      notIn_.WriteTo(ref output, _repeated_notIn_codec);
      example_.WriteTo(ref output, _repeated_example_codec);
      if (_extensions != null) {
        _extensions.WriteTo(ref output);
      }
      // Unknown fields go last, so data from fields this type does not declare survives a parse
      // and write round trip.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (HasConst) {
        // The 1 counts the single-byte tag, which is enough for field numbers up to 15. sint64
        // uses zigzag encoding, so -1 maps to 1 and takes one byte, which gives a total of 2 here.
        size += 1 + pb::CodedOutputStream.ComputeSInt64Size(Const);
      }
      if (HasLt) {
        size += 1 + pb::CodedOutputStream.ComputeSInt64Size(Lt);
      }
      if (HasLte) {
        size += 1 + pb::CodedOutputStream.ComputeSInt64Size(Lte);
      }
      if (HasGt) {
        size += 1 + pb::CodedOutputStream.ComputeSInt64Size(Gt);
      }
      if (HasGte) {
        size += 1 + pb::CodedOutputStream.ComputeSInt64Size(Gte);
      }
      size += in_.CalculateSize(_repeated_in_codec);
      size += notIn_.CalculateSize(_repeated_notIn_codec);
      size += example_.CalculateSize(_repeated_example_codec);
      if (_extensions != null) {
        size += _extensions.CalculateSize();
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(SInt64Rules other) {
      // Merging from null leaves this message unchanged instead of throwing.
      if (other == null) {
        return;
      }
      // Const is overwritten only when the other message set it. An unset Const in the other
      // message never clears ours.
      if (other.HasConst) {
        Const = other.Const;
      }
      // Repeated fields are appended, not replaced. Merging [1] into [1] yields [1, 1], and
      // duplicates are kept.
      in_.Add(other.in_);
      notIn_.Add(other.notIn_);
      example_.Add(other.example_);
      // A set case in the other message replaces ours, even when it is the other member of the
      // oneof. A None case leaves ours untouched.
      switch (other.LessThanCase) {
        case LessThanOneofCase.Lt:
          Lt = other.Lt;
          break;
        case LessThanOneofCase.Lte:
          Lte = other.Lte;
          break;
      }

      switch (other.GreaterThanCase) {
        case GreaterThanOneofCase.Gt:
          Gt = other.Gt;
          break;
        case GreaterThanOneofCase.Gte:
          Gte = other.Gte;
          break;
      }

      pb::ExtensionSet.MergeFrom(ref _extensions, other._extensions);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
      // Wire type 4 marks the end of a group. Returning here lets an enclosing group parse resume
      // at its end tag.
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            // Tags that no case below handles go first to any registered extension. Failing that,
            // they are kept as unknown fields so they are written back out unchanged.
            if (!pb::ExtensionSet.TryMergeFieldFrom(ref _extensions, ref input)) {
              _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            }
            break;
          // A field that repeats in the input keeps the last value read. An Lte that follows an Lt
          // switches the oneof to Lte.
          case 8: {
            Const = input.ReadSInt64();
            break;
          }
          case 16: {
            Lt = input.ReadSInt64();
            break;
          }
          case 24: {
            Lte = input.ReadSInt64();
            break;
          }
          case 32: {
            Gt = input.ReadSInt64();
            break;
          }
          case 40: {
            Gte = input.ReadSInt64();
            break;
          }
          // Tag 50 is field 6 with wire type 2, a packed list. Accepting both 50 and 48 lets
          // readers take packed and unpacked encodings of the same list.
          case 50:
          case 48: {
            in_.AddEntriesFrom(ref input, _repeated_in_codec);
            break;
          }
          case 58:
          case 56: {
            notIn_.AddEntriesFrom(ref input, _repeated_notIn_codec);
            break;
          }
          case 66:
          case 64: {
            example_.AddEntriesFrom(ref input, _repeated_example_codec);
            break;
          }
        }
      }
    }

    public TValue GetExtension<TValue>(pb::Extension<SInt64Rules, TValue> extension) {
      return pb::ExtensionSet.Get(ref _extensions, extension);
    }
    public pbc::RepeatedField<TValue> GetExtension<TValue>(pb::RepeatedExtension<SInt64Rules, TValue> extension) {
      return pb::ExtensionSet.Get(ref _extensions, extension);
    }
    public pbc::RepeatedField<TValue> GetOrInitializeExtension<TValue>(pb::RepeatedExtension<SInt64Rules, TValue> extension) {
      return pb::ExtensionSet.GetOrInitialize(ref _extensions, extension);
    }
    public void SetExtension<TValue>(pb::Extension<SInt64Rules, TValue> extension, TValue value) {
      pb::ExtensionSet.Set(ref _extensions, extension, value);
    }
    public bool HasExtension<TValue>(pb::Extension<SInt64Rules, TValue> extension) {
      return pb::ExtensionSet.Has(ref _extensions, extension);
    }
    public void ClearExtension<TValue>(pb::Extension<SInt64Rules, TValue> extension) {
      pb::ExtensionSet.Clear(ref _extensions, extension);
    }
    public void ClearExtension<TValue>(pb::RepeatedExtension<SInt64Rules, TValue> extension) {
      pb::ExtensionSet.Clear(ref _extensions, extension);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<SInt64Rules> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // This index is this message's position among the message types of the reflection file
      // descriptor. It must change if messages declared before it are added or removed.
      get { return global::Buf.Validate.ValidateReflection.Descriptor.MessageTypes[13]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }
  }

}

#endregion Designer generated code
