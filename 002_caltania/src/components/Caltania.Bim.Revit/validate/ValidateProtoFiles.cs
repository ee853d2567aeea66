/*
 * Holds the rules for a signed 32-bit fixed-width integer field and reads and writes them in the
 * protobuf binary format. Const records its presence in a bit of _hasBits0. The bounds sit in two
 * oneof slots, less-than (Lt or Lte) and greater-than (Gt or Gte), each holding one boxed value
 * plus a case enum. In, NotIn and Example are repeated lists. Parsing runs from
 * MergeFrom(CodedInputStream) into InternalMergeFrom, and writing runs from WriteTo into
 * InternalWriteTo, whose byte count CalculateSize must match; tags the switch does not know go to
 * the extension set, then to the unknown-field set, so they survive a round trip.
 */
using System.Diagnostics;
using Buf.Validate;
using Google.Protobuf;
using Google.Protobuf.Collections;
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;

namespace Buf.Validate {
  /// <summary>
  /// The debugger shows the JSON text from ToString, without quotes, in place of the type name.
  /// </summary>
  [DebuggerDisplay("{ToString(),nq}")]
  public sealed class SFixed32Rules : IExtendableMessage<SFixed32Rules>, pb::IBufferMessage
  {
    /// <summary>
    /// Shared parser whose factory makes an empty instance, which the parser then fills through the
    /// merge methods below.
    /// </summary>
    private static readonly pb::MessageParser<SFixed32Rules> _parser = new pb::MessageParser<SFixed32Rules>(() => new SFixed32Rules());
    /// <summary>
    /// Stays null until a tag no field or extension claims is parsed or merged in; every use below
    /// checks for null or passes it to a helper.
    /// </summary>
    private UnknownFieldSet _unknownFields;
    /// <summary>
    /// Stays null until an extension is set, parsed or merged; the ExtensionSet helpers take it by
    /// ref so they can create or replace it.
    /// </summary>
    private ExtensionSet<SFixed32Rules> _extensions;
    private ExtensionSet<SFixed32Rules> _Extensions => _extensions;
    /// <summary>
    /// Presence bits for scalar fields; only bit 1 (Const) is used, since the oneofs track presence
    /// through their case enums instead.
    /// </summary>
    private int _hasBits0;

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static global::Google.Protobuf.MessageParser<SFixed32Rules> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static global::Google.Protobuf.Reflection.MessageDescriptor Descriptor {
      // The descriptor is picked by its position in the reflection file's message list, so this
      // index depends on that list's order.
      get { return global::Buf.Validate.ValidateReflection.Descriptor.MessageTypes[16]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    global::Google.Protobuf.Reflection.MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SFixed32Rules() {
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SFixed32Rules(SFixed32Rules other) : this() {
      // Copies the presence bits so HasConst matches the source; const_ is copied even when unset,
      // and the getter then ignores it.
      _hasBits0 = other._hasBits0;
      const_ = other.const_;
      // The lists are cloned, so adding to the copy's In leaves the source's In unchanged.
      in_ = other.in_.Clone();
      notIn_ = other.notIn_.Clone();
      example_ = other.example_.Clone();
      // Assigning through the property sets both the boxed value and the case, so the copy gets
      // the same oneof case; None leaves the copy's slot empty.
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

      // Unknown fields and extensions are cloned as well, so a copy keeps them just as a round
      // trip through bytes does.
      _unknownFields = global::Google.Protobuf.UnknownFieldSet.Clone(other._unknownFields);
      _extensions = ExtensionSet.Clone(other._extensions);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SFixed32Rules Clone() {
      // A deep copy built by the copy constructor.
      return new SFixed32Rules(this);
    }

    /// <summary>Field number for the "const" field.</summary>
    /// <summary>
    ///Const specifies that this field must be exactly the specified value
    /// </summary>
    public const int ConstFieldNumber = 1;
    /// <summary>
    /// The value Const reports while its presence bit is clear.
    /// </summary>
    private static readonly int ConstDefaultValue = 0;

    private int const_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int Const {
      // Checks bit 1; when clear, the stored const_ is ignored, so after ClearConst this returns 0
      // even though const_ still holds the old number.
      get { if ((_hasBits0 & 1) != 0) { return const_; } else { return ConstDefaultValue; } }
      set {
        // Any assignment, even 0, marks the field present, so it is written: Const = 0 makes
        // HasConst true and adds 5 bytes to CalculateSize.
        _hasBits0 |= 1;
        const_ = value;
      }
    }
    /// <summary>Gets whether the "const" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasConst {
      get { return (_hasBits0 & 1) != 0; }
    }
    /// <summary>Clears the value of the "const" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearConst() {
      // Only clears the bit; const_ keeps its value but is no longer read through Const or
      // serialized.
      _hasBits0 &= ~1;
    }

    /// <summary>Field number for the "lt" field.</summary>
    /// <summary>
    ///Lt specifies that this field must be less than the specified value,
    /// exclusive
    /// </summary>
    public const int LtFieldNumber = 2;
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int Lt {
      // The value is boxed in lessThan_, which Lte shares; the cast runs only when the case is Lt,
      // so reading Lt while Lte is set returns 0, not the Lte value.
      get { return HasLt ? (int) lessThan_ : 0; }
      set {
        // Replaces any Lte in the same oneof: after Lte = 5 then Lt = 3, HasLte is false and
        // LessThanCase is Lt.
        lessThan_ = value;
        lessThanCase_ = LessThanOneofCase.Lt;
      }
    }
    /// <summary>Gets whether the "lt" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasLt {
      get { return lessThanCase_ == LessThanOneofCase.Lt; }
    }
    /// <summary>Clears the value of the oneof if it's currently set to "lt"</summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearLt() {
      // The guard stops ClearLt from wiping a Lte value that shares the slot.
      if (HasLt) {
        ClearLessThan();
      }
    }

    /// <summary>Field number for the "lte" field.</summary>
    /// <summary>
    ///Lte specifies that this field must be less than or equal to the
    /// specified value, inclusive
    /// </summary>
    public const int LteFieldNumber = 3;
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int Lte {
      // Reads the same lessThan_ slot as Lt, gated on the Lte case.
      get { return HasLte ? (int) lessThan_ : 0; }
      set {
        // Overwrites a set Lt, since the oneof holds only one of the two.
        lessThan_ = value;
        lessThanCase_ = LessThanOneofCase.Lte;
      }
    }
    /// <summary>Gets whether the "lte" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasLte {
      get { return lessThanCase_ == LessThanOneofCase.Lte; }
    }
    /// <summary>Clears the value of the oneof if it's currently set to "lte"</summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearLte() {
      // Leaves a set Lt untouched.
      if (HasLte) {
        ClearLessThan();
      }
    }

    /// <summary>Field number for the "gt" field.</summary>
    /// <summary>
    ///Gt specifies that this field must be greater than the specified value,
    /// exclusive
    /// </summary>
    public const int GtFieldNumber = 4;
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int Gt {
      // Gt and Gte share greaterThan_, which is apart from lessThan_, so a lower and an upper
      // bound can both be set, for example Gt = 0 with Lte = 10.
      get { return HasGt ? (int) greaterThan_ : 0; }
      set {
        greaterThan_ = value;
        greaterThanCase_ = GreaterThanOneofCase.Gt;
      }
    }
    /// <summary>Gets whether the "gt" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasGt {
      get { return greaterThanCase_ == GreaterThanOneofCase.Gt; }
    }
    /// <summary>Clears the value of the oneof if it's currently set to "gt"</summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearGt() {
      if (HasGt) {
        ClearGreaterThan();
      }
    }

    /// <summary>Field number for the "gte" field.</summary>
    /// <summary>
    ///Gte specifies that this field must be greater than or equal to the
    /// specified value, inclusive
    /// </summary>
    public const int GteFieldNumber = 5;
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int Gte {
      get { return HasGte ? (int) greaterThan_ : 0; }
      set {
        // Replaces any Gt; only the last greater-than bound assigned is kept.
        greaterThan_ = value;
        greaterThanCase_ = GreaterThanOneofCase.Gte;
      }
    }
    /// <summary>Gets whether the "gte" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasGte {
      get { return greaterThanCase_ == GreaterThanOneofCase.Gte; }
    }
    /// <summary>Clears the value of the oneof if it's currently set to "gte"</summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearGte() {
      // Leaves a set Gt untouched.
      if (HasGte) {
        ClearGreaterThan();
      }
    }

    /// <summary>Field number for the "in" field.</summary>
    /// <summary>
    ///In specifies that this field must be equal to one of the specified
    /// values
    /// </summary>
    public const int InFieldNumber = 6;
    /// <summary>
    /// Tag 53 is field 6 with wire type 5 (6 &lt;&lt; 3 | 5). RepeatedField packs only when the
    /// codec tag has wire type 2, so each element is written as a 1-byte tag plus 4 bytes: three
    /// values cost 15 bytes.
    /// </summary>
    private static readonly pb::FieldCodec<int> _repeated_in_codec
        = pb::FieldCodec.ForSFixed32(53);
    /// <summary>
    /// Readonly and created up front, so In is never null; callers change its contents and never
    /// replace the list.
    /// </summary>
    private readonly pbc::RepeatedField<int> in_ = new pbc::RepeatedField<int>();
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<int> In {
      get { return in_; }
    }

    /// <summary>Field number for the "not_in" field.</summary>
    /// <summary>
    ///NotIn specifies that this field cannot be equal to one of the specified
    /// values
    /// </summary>
    public const int NotInFieldNumber = 7;
    /// <summary>
    /// Tag 61 is 7 &lt;&lt; 3 | 5, giving the same unpacked layout as In.
    /// </summary>
    private static readonly pb::FieldCodec<int> _repeated_notIn_codec
        = pb::FieldCodec.ForSFixed32(61);
    private readonly pbc::RepeatedField<int> notIn_ = new pbc::RepeatedField<int>();
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<int> NotIn {
      get { return notIn_; }
    }

    /// <summary>Field number for the "example" field.</summary>
    /// <summary>
    ///Example specifies values that this field may have
    /// </summary>
    public const int ExampleFieldNumber = 8;
    /// <summary>
    /// Tag 69 is 8 &lt;&lt; 3 | 5.
    /// </summary>
    private static readonly pb::FieldCodec<int> _repeated_example_codec
        = pb::FieldCodec.ForSFixed32(69);
    private readonly pbc::RepeatedField<int> example_ = new pbc::RepeatedField<int>();
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<int> Example {
      get { return example_; }
    }

    /// <summary>
    /// Boxed storage for whichever of Lt or Lte is set; it is null whenever the case is None.
    /// </summary>
    private object lessThan_;
    /// <summary>Enum of possible cases for the "less_than" oneof.</summary>
    public enum LessThanOneofCase {
      /// <summary>
      /// Case values equal the field numbers (Lt 2, Lte 3), and None (0) marks an empty oneof.
      /// </summary>
      None = 0,
      Lt = 2,
      Lte = 3,
    }
    private LessThanOneofCase lessThanCase_ = LessThanOneofCase.None;
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public LessThanOneofCase LessThanCase {
      get { return lessThanCase_; }
    }
    /// <summary>Clears the value of the oneof if it's currently set to any field</summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearLessThan() {
      // Resets the case and drops the boxed value, after which both Lt and Lte read 0.
      lessThanCase_ = LessThanOneofCase.None;
      lessThan_ = null;
    }

    private object greaterThan_;
    /// <summary>Enum of possible cases for the "greater_than" oneof.</summary>
    public enum GreaterThanOneofCase {
      /// <summary>
      /// Case values equal the field numbers (Gt 4, Gte 5).
      /// </summary>
      None = 0,
      Gt = 4,
      Gte = 5,
    }
    private GreaterThanOneofCase greaterThanCase_ = GreaterThanOneofCase.None;
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public GreaterThanOneofCase GreaterThanCase {
      get { return greaterThanCase_; }
    }
    /// <summary>Clears the value of the oneof if it's currently set to any field</summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearGreaterThan() {
      // Resets the case and drops the boxed value, after which both Gt and Gte read 0.
      greaterThanCase_ = GreaterThanOneofCase.None;
      greaterThan_ = null;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      // The as cast turns an argument of any other type into null, which the typed overload
      // rejects.
      return Equals(other as SFixed32Rules);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(SFixed32Rules other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // The getters return 0 for unset fields, so an unset Lt and Lt = 0 compare equal here; the
      // case checks below then tell those two apart.
      if (Const != other.Const) return false;
      if (Lt != other.Lt) return false;
      if (Lte != other.Lte) return false;
      if (Gt != other.Gt) return false;
      if (Gte != other.Gte) return false;
      // RepeatedField equality compares elements in order, so [1, 2] and [2, 1] are not equal.
      if(!in_.Equals(other.in_)) return false;
      if(!notIn_.Equals(other.notIn_)) return false;
      if(!example_.Equals(other.example_)) return false;
      if (LessThanCase != other.LessThanCase) return false;
      if (GreaterThanCase != other.GreaterThanCase) return false;
      // object.Equals treats two null sets as equal, so two messages without extensions match
      // here.
      if (!object.Equals(_extensions, other._extensions)) {
        return false;
      }
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // Combines values with XOR; only set scalars contribute, and both case enums are mixed in as
      // ints, so equal messages give equal hashes.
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

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      // Produces JSON text for diagnostics, which the debugger display also uses.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // WriteRawMessage calls back into InternalWriteTo through IBufferMessage.
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Fields are written in field-number order; raw tag 13 is field 1 with wire type 5 (1 << 3 |
      // 5), followed by 4 little-endian bytes.
      if (HasConst) {
        output.WriteRawTag(13);
        output.WriteSFixed32(Const);
      }
      if (HasLt) {
        // Tags 21, 29, 37 and 45 are fields 2 to 5 with the same wire type, for example 45 = 5 <<
        // 3 | 5; at most one of each oneof pair is written.
        output.WriteRawTag(21);
        output.WriteSFixed32(Lt);
      }
      if (HasLte) {
        output.WriteRawTag(29);
        output.WriteSFixed32(Lte);
      }
      if (HasGt) {
        output.WriteRawTag(37);
        output.WriteSFixed32(Gt);
      }
      if (HasGte) {
        output.WriteRawTag(45);
        output.WriteSFixed32(Gte);
      }
      // An empty list writes nothing.
      in_.WriteTo(ref output, _repeated_in_codec);
      notIn_.WriteTo(ref output, _repeated_notIn_codec);
      example_.WriteTo(ref output, _repeated_example_codec);
      // Extensions and unknown fields are written after all known fields.
      if (_extensions != null) {
        _extensions.WriteTo(ref output);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // Each set scalar costs 1 tag byte plus 4 data bytes; with Const and Lt set and In = [7],
      // the size is 5 + 5 + 5 = 15.
      int size = 0;
      if (HasConst) {
        size += 1 + 4;
      }
      if (HasLt) {
        size += 1 + 4;
      }
      if (HasLte) {
        size += 1 + 4;
      }
      if (HasGt) {
        size += 1 + 4;
      }
      if (HasGte) {
        size += 1 + 4;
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

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(SFixed32Rules other) {
      // A null source is ignored instead of throwing.
      if (other == null) {
        return;
      }
      // Const is overwritten only when the source has it, so an unset source keeps this instance's
      // value.
      if (other.HasConst) {
        Const = other.Const;
      }
      // Repeated fields are appended and duplicates are kept, so merging In [1] into In [1, 2]
      // gives [1, 2, 1].
      in_.Add(other.in_);
      notIn_.Add(other.notIn_);
      example_.Add(other.example_);
      // A oneof is replaced whenever the source has a case, even of the other kind: merging Lt = 3
      // into Lte = 9 leaves only Lt = 3, while a source case of None keeps the current value.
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

      // Extensions and unknown fields are combined with the source's, not swapped for them.
      ExtensionSet.MergeFrom(ref _extensions, other._extensions);
      _unknownFields = global::Google.Protobuf.UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // Fields read from the stream overwrite set scalars and append to lists, as in the typed
      // MergeFrom.
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
      // Wire type 4 is end-group; returning here leaves that tag for an enclosing group reader.
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          // Unknown tags go to the extension set first; if no registered extension claims a tag,
          // it is kept as an unknown field and written out again later.
          default:
            if (pb::ExtensionSet.TryMergeFieldFrom(ref _extensions, ref input)) {
              continue;
            }
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          // A repeated scalar tag keeps only the last value read, and a later tag in a oneof
          // replaces an earlier one, so tag 21 followed by 29 leaves Lte set.
          case 13: {
            Const = input.ReadSFixed32();
            break;
          }
          case 21: {
            Lt = input.ReadSFixed32();
            break;
          }
          case 29: {
            Lte = input.ReadSFixed32();
            break;
          }
          case 37: {
            Gt = input.ReadSFixed32();
            break;
          }
          case 45: {
            Gte = input.ReadSFixed32();
            break;
          }
          // Tag 50 is field 6 with wire type 2 (packed) and 53 is the unpacked form; accepting
          // both lets either encoding parse into In.
          case 50:
          case 53: {
            in_.AddEntriesFrom(ref input, _repeated_in_codec);
            break;
          }
          // Packed (58) and unpacked (61) forms of field 7 are both read into NotIn.
          case 58:
          case 61: {
            notIn_.AddEntriesFrom(ref input, _repeated_notIn_codec);
            break;
          }
          // Packed (66) and unpacked (69) forms of field 8 are both read into Example.
          case 66:
          case 69: {
            example_.AddEntriesFrom(ref input, _repeated_example_codec);
            break;
          }
        }
      }
    }

  /// <summary>
  /// Each extension accessor passes _extensions by ref to an ExtensionSet helper, which reads it or
  /// creates and updates it as needed.
  /// </summary>
  public TValue GetExtension<TValue>(Extension<SFixed32Rules, TValue> extension) {
    return ExtensionSet.Get(ref _extensions, extension);
  }

  public RepeatedField<TValue> GetExtension<TValue>(RepeatedExtension<SFixed32Rules, TValue> extension) {
    return ExtensionSet.Get(ref _extensions, extension);
  }

  /// <summary>
  /// Unlike GetExtension, this makes sure the list is stored in the set, so items added to the
  /// returned list stay in the message.
  /// </summary>
  public RepeatedField<TValue> GetOrInitializeExtension<TValue>(RepeatedExtension<SFixed32Rules, TValue> extension) {
    return ExtensionSet.GetOrInitialize(ref _extensions, extension);
  }

  /// <summary>
  /// A set extension becomes part of _extensions, so Equals, GetHashCode, CalculateSize and
  /// InternalWriteTo all take it into account.
  /// </summary>
  public void SetExtension<TValue>(Extension<SFixed32Rules, TValue> extension, TValue value) {
    ExtensionSet.Set(ref _extensions, extension, value);
  }

  public bool HasExtension<TValue>(Extension<SFixed32Rules, TValue> extension) {
    return ExtensionSet.Has(ref _extensions, extension);
  }

  /// <summary>
  /// Removes only the given extension, leaving other extensions and unknown fields as they are.
  /// </summary>
  public void ClearExtension<TValue>(Extension<SFixed32Rules, TValue> extension) {
    ExtensionSet.Clear(ref _extensions, extension);
  }

  public void ClearExtension<TValue>(RepeatedExtension<SFixed32Rules, TValue> extension) {
    ExtensionSet.Clear(ref _extensions, extension);
  }
  }
}
