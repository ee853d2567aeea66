/*
 * Holds numeric constraints on double values as a protocol buffer message: an exact constant, an
 * upper bound that is either lt or lte, a lower bound that is either gt or gte, allow and deny
 * lists, a finite flag and example values. A bit mask tracks whether const and finite are set.
 * Each bound pair shares one boxed slot plus a case enum, so setting one member of a pair replaces
 * the other. Output goes through InternalWriteTo and CalculateSize and input through
 * InternalMergeFrom, all keyed by the same wire tags. Unknown and extension fields are kept so
 * they are written out again.
 */
#pragma warning disable 1591, 0612, 3021, 8981
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;

namespace Buf.Validate {

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class DoubleRules : pb::IExtendableMessage<DoubleRules>, pb::IBufferMessage {
    /// <summary>
    /// The parser builds an empty instance through this factory and then fills it from the input.
    /// </summary>
    private static readonly pb::MessageParser<DoubleRules> _parser = new pb::MessageParser<DoubleRules>(() => new DoubleRules());
    /// <summary>
    /// Holds fields read with tags this class does not declare and that no registered extension
    /// claims, so that InternalWriteTo can emit them again.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    /// <summary>
    /// Holds values for registered extensions; the static ExtensionSet helpers take it by ref so
    /// they can work on it in place.
    /// </summary>
    private pb::ExtensionSet<global::Buf.Validate.DoubleRules> _extensions;
    private pb::ExtensionSet<global::Buf.Validate.DoubleRules> _Extensions { get { return _extensions; } }
    /// <summary>
    /// Presence bits for the two plain scalar fields: bit value 1 marks const as set and 2 marks
    /// finite. The oneof members do not use it; their presence lives in the case enums.
    /// </summary>
    private int _hasBits0;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pb::MessageParser<DoubleRules> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // The index selects this message's descriptor from the message list of the reflection file
      // descriptor.
      get { return global::Buf.Validate.ValidateReflection.Descriptor.MessageTypes[7]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public DoubleRules() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public DoubleRules(DoubleRules other) : this() {
      // Copying the mask first carries over which of const and finite were explicitly set, even
      // when a value equals the default.
      _hasBits0 = other._hasBits0;
      const_ = other.const_;
      // The lists are cloned, not shared, so editing the copy's lists leaves the source unchanged.
      in_ = other.in_.Clone();
      notIn_ = other.notIn_.Clone();
      finite_ = other.finite_;
      example_ = other.example_.Clone();
      // Oneof members are copied through their setters so the case enum is set along with the
      // value; when the source case is None nothing is written and the copy stays None.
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

      // Unknown fields and extensions are copied too, so the clone writes them out as the source
      // would.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
      _extensions = pb::ExtensionSet.Clone(other._extensions);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public DoubleRules Clone() {
      return new DoubleRules(this);
    }

    /// <summary>Field number for the "const" field.</summary>
    public const int ConstFieldNumber = 1;
    /// <summary>
    /// Returned by Const while bit 1 of the mask is clear.
    /// </summary>
    private readonly static double ConstDefaultValue = 0D;

    private double const_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public double Const {
      // An unset const reads as 0 even if const_ still holds an old value from before ClearConst,
      // because clearing only drops the bit.
      get { if ((_hasBits0 & 1) != 0) { return const_; } else { return ConstDefaultValue; } }
      set {
        _hasBits0 |= 1;
        const_ = value;
      }
    }
    /// <summary>Gets whether the "const" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool HasConst {
      get { return (_hasBits0 & 1) != 0; }
    }
    /// <summary>Clears the value of the "const" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void ClearConst() {
      // Only the presence bit is cleared; const_ keeps its old value, which the getter then hides.
      _hasBits0 &= ~1;
    }

    /// <summary>Field number for the "lt" field.</summary>
    public const int LtFieldNumber = 2;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public double Lt {
      // The value sits boxed in lessThan_, which Lte shares. Because of the HasLt guard, reading
      // Lt while lte is current returns 0 rather than the lte value.
      get { return HasLt ? (double) lessThan_ : 0D; }
      set {
        // Writing Lt replaces any lte value because both use the same slot and the case switches
        // to Lt. For example, setting Lte = 10 and then Lt = 5 leaves HasLte false and Lte reading
        // 0.
        lessThan_ = value;
        lessThanCase_ = LessThanOneofCase.Lt;
      }
    }
    /// <summary>Gets whether the value of the "lt" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool HasLt {
      get { return lessThanCase_ == LessThanOneofCase.Lt; }
    }
    /// <summary>Clears the value of the "lt" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void ClearLt() {
      // Clears the pair only when lt is the current member; calling ClearLt while lte is set
      // leaves lte intact.
      if (HasLt) {
        ClearLessThan();
      }
    }

    /// <summary>Field number for the "lte" field.</summary>
    public const int LteFieldNumber = 3;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public double Lte {
      // Uses the same shared slot as Lt and returns 0 unless lte is the current member.
      get { return HasLte ? (double) lessThan_ : 0D; }
      set {
        lessThan_ = value;
        lessThanCase_ = LessThanOneofCase.Lte;
      }
    }
    /// <summary>Gets whether the value of the "lte" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool HasLte {
      get { return lessThanCase_ == LessThanOneofCase.Lte; }
    }
    /// <summary>Clears the value of the "lte" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void ClearLte() {
      // Uses the same guard as ClearLt, so an lt value survives ClearLte.
      if (HasLte) {
        ClearLessThan();
      }
    }

    /// <summary>Field number for the "gt" field.</summary>
    public const int GtFieldNumber = 4;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public double Gt {
      // Gt and Gte share greaterThan_ just as Lt and Lte share lessThan_. The two pairs are
      // independent, so a message can carry one lower and one upper bound at once.
      get { return HasGt ? (double) greaterThan_ : 0D; }
      set {
        greaterThan_ = value;
        greaterThanCase_ = GreaterThanOneofCase.Gt;
      }
    }
    /// <summary>Gets whether the value of the "gt" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool HasGt {
      get { return greaterThanCase_ == GreaterThanOneofCase.Gt; }
    }
    /// <summary>Clears the value of the "gt" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void ClearGt() {
      if (HasGt) {
        ClearGreaterThan();
      }
    }

    /// <summary>Field number for the "gte" field.</summary>
    public const int GteFieldNumber = 5;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public double Gte {
      get { return HasGte ? (double) greaterThan_ : 0D; }
      set {
        greaterThan_ = value;
        // Setting Gte discards any gt value, just as Lte does for lt.
        greaterThanCase_ = GreaterThanOneofCase.Gte;
      }
    }
    /// <summary>Gets whether the value of the "gte" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool HasGte {
      get { return greaterThanCase_ == GreaterThanOneofCase.Gte; }
    }
    /// <summary>Clears the value of the "gte" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void ClearGte() {
      if (HasGte) {
        ClearGreaterThan();
      }
    }

    /// <summary>Field number for the "in" field.</summary>
    public const int InFieldNumber = 6;
    /// <summary>
    /// Tag 49 is field 6 combined with the 64-bit wire type (6 &lt;&lt; 3 | 1 = 49). The codec
    /// carries that tag for writing, sizing and reading the in list.
    /// </summary>
    private static readonly pb::FieldCodec<double> _repeated_in_codec
        = pb::FieldCodec.ForDouble(49);
    /// <summary>
    /// The list is readonly and created eagerly, so In is never null; callers change it in place
    /// rather than assigning a new list.
    /// </summary>
    private readonly pbc::RepeatedField<double> in_ = new pbc::RepeatedField<double>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public pbc::RepeatedField<double> In {
      get { return in_; }
    }

    /// <summary>Field number for the "not_in" field.</summary>
    public const int NotInFieldNumber = 7;
    /// <summary>
    /// The same scheme for field 7: 7 &lt;&lt; 3 | 1 = 57.
    /// </summary>
    private static readonly pb::FieldCodec<double> _repeated_notIn_codec
        = pb::FieldCodec.ForDouble(57);
    private readonly pbc::RepeatedField<double> notIn_ = new pbc::RepeatedField<double>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public pbc::RepeatedField<double> NotIn {
      get { return notIn_; }
    }

    /// <summary>Field number for the "finite" field.</summary>
    public const int FiniteFieldNumber = 8;
    /// <summary>
    /// Returned by Finite while bit 2 of the mask is clear.
    /// </summary>
    private readonly static bool FiniteDefaultValue = false;

    private bool finite_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Finite {
      // Bit 2 is finite's presence flag, so an unset finite reads as false.
      get { if ((_hasBits0 & 2) != 0) { return finite_; } else { return FiniteDefaultValue; } }
      set {
        _hasBits0 |= 2;
        finite_ = value;
      }
    }
    /// <summary>Gets whether the "finite" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool HasFinite {
      get { return (_hasBits0 & 2) != 0; }
    }
    /// <summary>Clears the value of the "finite" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void ClearFinite() {
      // Drops only the presence bit, as ClearConst does for const.
      _hasBits0 &= ~2;
    }

    /// <summary>Field number for the "example" field.</summary>
    public const int ExampleFieldNumber = 9;
    /// <summary>
    /// The same scheme for field 9: 9 &lt;&lt; 3 | 1 = 73.
    /// </summary>
    private static readonly pb::FieldCodec<double> _repeated_example_codec
        = pb::FieldCodec.ForDouble(73);
    private readonly pbc::RepeatedField<double> example_ = new pbc::RepeatedField<double>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public pbc::RepeatedField<double> Example {
      get { return example_; }
    }

    /// <summary>
    /// Holds the current member of the less_than pair as a boxed double, or null when no member is
    /// set; lessThanCase_ says which member it is.
    /// </summary>
    private object lessThan_;
    /// <summary>Enum of possible cases for the "less_than" oneof.</summary>
    public enum LessThanOneofCase {
      /// <summary>
      /// The enum values equal the field numbers of lt (2) and lte (3), and 0 means neither is set.
      /// </summary>
      None = 0,
      Lt = 2,
      Lte = 3,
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
      // Resets both the case and the boxed value, so both getters in the pair return 0 and both
      // Has properties return false.
      lessThanCase_ = LessThanOneofCase.None;
      lessThan_ = null;
    }
    /// <summary>
    /// The boxed slot for the greater_than pair (gt or gte), paired with greaterThanCase_.
    /// </summary>
    private object greaterThan_;
    /// <summary>Enum of possible cases for the "greater_than" oneof.</summary>
    public enum GreaterThanOneofCase {
      None = 0,
      /// <summary>
      /// These values equal the field numbers of gt (4) and gte (5).
      /// </summary>
      Gt = 4,
      Gte = 5,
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
      // The as-cast yields null for any other type, so that comparison reaches the null check and
      // returns false.
      return Equals(other as DoubleRules);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Equals(DoubleRules other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Doubles are compared by bit pattern, so NaN equals NaN here while 0.0 and -0.0 differ.
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Const, other.Const)) return false;
      // The getters return 0 for an unset member, so these value checks alone cannot tell lt = 0
      // from no lt; the case comparisons below settle that.
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Lt, other.Lt)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Lte, other.Lte)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Gt, other.Gt)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Gte, other.Gte)) return false;
      // The lists are compared element by element, in order.
      if(!in_.Equals(other.in_)) return false;
      if(!notIn_.Equals(other.notIn_)) return false;
      if (Finite != other.Finite) return false;
      if(!example_.Equals(other.example_)) return false;
      if (LessThanCase != other.LessThanCase) return false;
      if (GreaterThanCase != other.GreaterThanCase) return false;
      // The static object.Equals treats two nulls as equal, so two instances that never touched
      // extensions compare equal.
      if (!Equals(_extensions, other._extensions)) {
        return false;
      }
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override int GetHashCode() {
      // The hash starts at 1 and XORs in each part; only set scalars and set oneof members
      // contribute.
      int hash = 1;
      if (HasConst) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Const);
      if (HasLt) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Lt);
      if (HasLte) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Lte);
      if (HasGt) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Gt);
      if (HasGte) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Gte);
      hash ^= in_.GetHashCode();
      hash ^= notIn_.GetHashCode();
      if (HasFinite) hash ^= Finite.GetHashCode();
      hash ^= example_.GetHashCode();
      // Mixing in the case values separates, for example, lt = 5 from lte = 5, whose value hashes
      // are the same.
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
      // Renders the message as JSON text for debugging; the DebuggerDisplay attribute on the class
      // shows the same text.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // The stream writes this message through its IBufferMessage implementation, InternalWriteTo
      // below.
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Fields are written in field-number order, and each scalar only when it is set. A tag is
      // field number << 3 | wire type: 9 is field 1 with the 64-bit type, and 17, 25, 33 and 41
      // are fields 2 to 5 in the same way.
      if (HasConst) {
        output.WriteRawTag(9);
        output.WriteDouble(Const);
      }
      // At most one of HasLt and HasLte can be true, so only one upper bound reaches the output.
      if (HasLt) {
        output.WriteRawTag(17);
        output.WriteDouble(Lt);
      }
      if (HasLte) {
        output.WriteRawTag(25);
        output.WriteDouble(Lte);
      }
      if (HasGt) {
        output.WriteRawTag(33);
        output.WriteDouble(Gt);
      }
      if (HasGte) {
        output.WriteRawTag(41);
        output.WriteDouble(Gte);
      }
      in_.WriteTo(ref output, _repeated_in_codec);
      notIn_.WriteTo(ref output, _repeated_notIn_codec);
      if (HasFinite) {
        // Tag 64 is field 8 with the varint type (8 << 3 | 0).
        output.WriteRawTag(64);
        output.WriteBool(Finite);
      }
      example_.WriteTo(ref output, _repeated_example_codec);
      // Extensions and then unknown fields are written last, after all declared fields.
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
      // The total must count exactly the bytes InternalWriteTo writes, field by field under the
      // same conditions.
      int size = 0;
      if (HasConst) {
        // One tag byte plus the fixed eight bytes of a double gives 9 bytes for each set scalar,
        // so a message with only const and lt set is 18 bytes.
        size += 1 + 8;
      }
      if (HasLt) {
        size += 1 + 8;
      }
      if (HasLte) {
        size += 1 + 8;
      }
      if (HasGt) {
        size += 1 + 8;
      }
      if (HasGte) {
        size += 1 + 8;
      }
      // The repeated lists are sized by their codecs, which count the tag bytes as well as the
      // values.
      size += in_.CalculateSize(_repeated_in_codec);
      size += notIn_.CalculateSize(_repeated_notIn_codec);
      if (HasFinite) {
        // One tag byte and one byte for the bool.
        size += 1 + 1;
      }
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
    public void MergeFrom(DoubleRules other) {
      // A null source is ignored rather than rejected.
      if (other == null) {
        return;
      }
      // Scalars are overwritten only when set in the source, so an unset const there leaves this
      // instance's const alone.
      if (other.HasConst) {
        Const = other.Const;
      }
      // Lists are appended, not replaced: merging [1, 2] into [3] gives [3, 1, 2].
      in_.Add(other.in_);
      notIn_.Add(other.notIn_);
      if (other.HasFinite) {
        Finite = other.Finite;
      }
      example_.Add(other.example_);
      // A set source member replaces whichever member of the pair this instance holds: merging lte
      // = 3 into lt = 5 leaves lte = 3 and no lt.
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

      // Extensions and unknown fields from the source are merged last.
      pb::ExtensionSet.MergeFrom(ref _extensions, other._extensions);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // The stream reads through InternalMergeFrom below, so parsing into an existing instance
      // merges into it rather than replacing it.
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
        // The low three bits of a tag are the wire type; 4 is end-group, which closes an enclosing
        // group, so reading stops here.
        if ((tag & 7) == 4) {
          // Abort on any end group tag.
          return;
        }
        switch(tag) {
          default:
            // Tags not declared here are offered to registered extensions first and otherwise
            // stored in the unknown set.
            if (pb::ExtensionSet.TryMergeFieldFrom(ref _extensions, ref input)) {
              continue;
            }
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 9: {
            // A scalar that appears more than once takes its last value.
            Const = input.ReadDouble();
            break;
          }
          case 17: {
            // The value goes through the setter, so reading lte after lt in the same input leaves
            // only lte.
            Lt = input.ReadDouble();
            break;
          }
          case 25: {
            Lte = input.ReadDouble();
            break;
          }
          case 33: {
            Gt = input.ReadDouble();
            break;
          }
          case 41: {
            Gte = input.ReadDouble();
            break;
          }
          // Tag 50 is field 6 with the length-delimited type, a packed run of doubles, and 49 is a
          // single tagged double; both forms append to the same list.
          case 50:
          case 49: {
            in_.AddEntriesFrom(ref input, _repeated_in_codec);
            break;
          }
          case 58:
          case 57: {
            notIn_.AddEntriesFrom(ref input, _repeated_notIn_codec);
            break;
          }
          // The bool is read as a varint, and the setter also sets bit 2.
          case 64: {
            Finite = input.ReadBool();
            break;
          }
          case 74:
          case 73: {
            example_.AddEntriesFrom(ref input, _repeated_example_codec);
            break;
          }
        }
      }
    }

    /// <summary>
    /// Reads an extension value from _extensions, which ExtensionSet.Get takes by ref.
    /// </summary>
    public TValue GetExtension<TValue>(pb::Extension<global::Buf.Validate.DoubleRules, TValue> extension) {
      return pb::ExtensionSet.Get(ref _extensions, extension);
    }
    public pbc::RepeatedField<TValue> GetExtension<TValue>(pb::RepeatedExtension<global::Buf.Validate.DoubleRules, TValue> extension) {
      return pb::ExtensionSet.Get(ref _extensions, extension);
    }
    /// <summary>
    /// Unlike GetExtension, returns a list that exists afterwards, so the caller can add to it.
    /// </summary>
    public pbc::RepeatedField<TValue> GetOrInitializeExtension<TValue>(pb::RepeatedExtension<global::Buf.Validate.DoubleRules, TValue> extension) {
      return pb::ExtensionSet.GetOrInitialize(ref _extensions, extension);
    }
    /// <summary>
    /// Set, Has and Clear all pass _extensions by ref, so the set is changed in place.
    /// </summary>
    public void SetExtension<TValue>(pb::Extension<global::Buf.Validate.DoubleRules, TValue> extension, TValue value) {
      pb::ExtensionSet.Set(ref _extensions, extension, value);
    }
    public bool HasExtension<TValue>(pb::Extension<global::Buf.Validate.DoubleRules, TValue> extension) {
      return pb::ExtensionSet.Has(ref _extensions, extension);
    }
    public void ClearExtension<TValue>(pb::Extension<global::Buf.Validate.DoubleRules, TValue> extension) {
      pb::ExtensionSet.Clear(ref _extensions, extension);
    }
    public void ClearExtension<TValue>(pb::RepeatedExtension<global::Buf.Validate.DoubleRules, TValue> extension) {
      pb::ExtensionSet.Clear(ref _extensions, extension);
    }
  }
}
