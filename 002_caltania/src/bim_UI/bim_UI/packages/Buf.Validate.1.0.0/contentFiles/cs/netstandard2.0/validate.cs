/*
 * Defines two Protocol Buffers message classes that read, write, copy, compare and merge rule data
 * in the protobuf binary format. PredefinedRules holds one repeated list of Rule messages;
 * FloatRules holds float bounds, allowed and forbidden value lists, a finite flag, example values
 * and protobuf extensions. In both, parsing goes MergeFrom(CodedInputStream) → InternalMergeFrom,
 * which reads one tag at a time, and serialization goes WriteTo → InternalWriteTo, whose byte
 * count matches CalculateSize. Unrecognised tags are kept in an UnknownFieldSet and written back
 * out after the known fields, so data from a newer schema survives a read-then-write round trip.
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
/// Message with a single repeated field of Rule messages. Its identity, equality and wire format
/// rest only on that list and on any unknown fields kept from parsing.
/// </summary>
[global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
public sealed class PredefinedRules : pb::IMessage<PredefinedRules>
    , pb::IBufferMessage
{
  /// <summary>
  /// Stays null until an unrecognised tag is parsed or merged in. Every member that reads it checks
  /// for null before use.
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public static pb::MessageParser<PredefinedRules> Parser { get { return _parser; } }

  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public static pbr::MessageDescriptor Descriptor {
    // Looks up this message's descriptor by its position, index 5, in the file descriptor's
    // message list, so the index must follow the order of messages in the schema.
    get { return global::Buf.Validate.ValidateReflection.Descriptor.MessageTypes[5]; }
  }

  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public PredefinedRules() {
  }

  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public PredefinedRules(PredefinedRules other) : this() {
    // Clones the list rather than sharing it, so adding to or removing from the copy's Cel leaves
    // the source's list unchanged.
    cel_ = other.cel_.Clone();
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public PredefinedRules Clone() {
    return new PredefinedRules(this);
  }

  /// <summary>Field number for the "cel" field.</summary>
  public const int CelFieldNumber = 1;
  /// <summary>
  /// Tag 10 is field 1 shifted left three bits (8) OR'd with wire type 2 (length-delimited), the
  /// encoding each embedded Rule message uses.
  /// </summary>
  private static readonly pb::FieldCodec<global::Buf.Validate.Rule> _repeated_cel_codec
      = pb::FieldCodec.ForMessage(10, global::Buf.Validate.Rule.Parser);
  /// <summary>
  /// Readonly and created up front, so Cel is never null; callers change the contents and never
  /// replace the list.
  /// </summary>
  private readonly pbc::RepeatedField<global::Buf.Validate.Rule> cel_ = new pbc::RepeatedField<global::Buf.Validate.Rule>();
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public pbc::RepeatedField<global::Buf.Validate.Rule> Cel {
    get { return cel_; }
  }

  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public override bool Equals(object other) {
    return Equals(other as PredefinedRules);
  }

  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public bool Equals(PredefinedRules other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // List equality compares element by element, so the same rules in a different order make the
    // messages unequal.
    if(!cel_.Equals(other.cel_)) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public override int GetHashCode() {
    // Starts from 1 and XORs in each part; equal messages give equal hashes because the parts are
    // the same ones Equals compares.
    int hash = 1;
    hash ^= cel_.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public void WriteTo(pb::CodedOutputStream output) {
    // Hands off to the buffer-based writer in InternalWriteTo instead of writing fields here.
    output.WriteRawMessage(this);
  }

  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
    // Writes each rule as tag 10 followed by its length and bytes, then re-emits any unknown
    // fields after the known field.
    cel_.WriteTo(ref output, _repeated_cel_codec);
    if (_unknownFields != null) {
      _unknownFields.WriteTo(ref output);
    }
  }

  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public int CalculateSize() {
    int size = 0;
    // Counts the tag, the length prefix and the encoded body of every rule, matching what
    // InternalWriteTo emits.
    size += cel_.CalculateSize(_repeated_cel_codec);
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public void MergeFrom(PredefinedRules other) {
    if (other == null) {
      return;
    }
    // Appends the other message's rules after the existing ones instead of replacing them, so
    // merging two messages holding 2 and 3 rules yields 5.
    cel_.Add(other.cel_);
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public void MergeFrom(pb::CodedInputStream input) {
    input.ReadRawMessage(this);
  }

  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
    uint tag;
    // ReadTag returns 0 at the end of the input, which ends the loop.
    while ((tag = input.ReadTag()) != 0) {
    // Wire type 4 marks the end of a group; returning here lets an enclosing group parser consume
    // that tag.
    if ((tag & 7) == 4) {
      // Abort on any end group tag.
      return;
    }
    switch(tag) {
        default:
          // Any tag other than 10 is stored in unknown fields so it is written back out unchanged.
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
          break;
        // Each occurrence of tag 10 adds one more parsed Rule to the list, so repeated entries
        // accumulate in input order.
        case 10: {
          cel_.AddEntriesFrom(ref input, _repeated_cel_codec);
          break;
        }
      }
    }
  }
  /// <summary>
  /// Shared parser whose factory makes an empty message that parsing then fills.
  /// </summary>
  private static readonly pb::MessageParser<PredefinedRules> _parser = new pb::MessageParser<PredefinedRules>(() => new PredefinedRules());
}

/// <summary>
/// Message that can carry protobuf extensions in addition to its own fields: a const value, two
/// one-of groups for upper and lower bounds, in and not_in lists, a finite flag and example values,
/// all floats except finite.
/// </summary>
[global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
public sealed class FloatRules : pb::IExtendableMessage<FloatRules>
    , pb::IBufferMessage
{
  private pb::UnknownFieldSet _unknownFields;
  /// <summary>
  /// Null until an extension is set, parsed or merged; the ExtensionSet helpers take it by ref so
  /// they can create it on first use.
  /// </summary>
  private pb::ExtensionSet<FloatRules> _extensions;
  /// <summary>
  /// Presence flags for the optional scalars: bit 1 marks const as set and bit 2 marks finite, so a
  /// stored zero or false can be told apart from an absent value.
  /// </summary>
  private int _hasBits0;

  private pb::ExtensionSet<FloatRules> _Extensions { get { return _extensions; } }
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public static pb::MessageParser<FloatRules> Parser { get { return _parser; } }

  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public static pbr::MessageDescriptor Descriptor {
    get { return global::Buf.Validate.ValidateReflection.Descriptor.MessageTypes[6]; }
  }

  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public FloatRules() {
  }

  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public FloatRules(FloatRules other) : this() {
    // Copies the presence bits along with the raw values, so the copy reports the same Has state
    // as the source.
    _hasBits0 = other._hasBits0;
    const_ = other.const_;
    in_ = other.in_.Clone();
    notIn_ = other.notIn_.Clone();
    finite_ = other.finite_;
    example_ = other.example_.Clone();
    // Setting Lt or Lte through its property also sets the case, which recreates the one-of
    // exactly; a None case leaves the copy's group empty.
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

    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    // Copies the extension set so the copy holds its own.
    _extensions = pb::ExtensionSet.Clone(other._extensions);
  }

  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public FloatRules Clone() {
    return new FloatRules(this);
  }

  /// <summary>Field number for the "const" field.</summary>
  public const int ConstFieldNumber = 1;
  private readonly static float ConstDefaultValue = 0F;

  private float const_;
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public float Const {
    // Falls back to the default 0 when bit 1 is clear, so a stale const_ left after ClearConst is
    // never returned.
    get { if ((_hasBits0 & 1) != 0) { return const_; } else { return ConstDefaultValue; } }
    set {
      _hasBits0 |= 1;
      const_ = value;
    }
  }
  /// <summary>Gets whether the "const" field is set</summary>
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public bool HasConst {
    get { return (_hasBits0 & 1) != 0; }
  }
  /// <summary>Clears the value of the "const" field</summary>
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public void ClearConst() {
    // Clears only the presence bit; const_ keeps its old value, but the getter hides it.
    _hasBits0 &= ~1;
  }

  /// <summary>Field number for the "lt" field.</summary>
  public const int LtFieldNumber = 2;
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public float Lt {
    // Lt and Lte share one object slot, so the case check decides whether the boxed value belongs
    // to Lt; otherwise the getter returns 0.
    get { return HasLt ? (float) lessThan_ : 0F; }
    set {
      // Writing Lt overwrites the shared slot and switches the case, so any earlier Lte value is
      // discarded.
      lessThan_ = value;
      lessThanCase_ = LessThanOneofCase.Lt;
    }
  }
  /// <summary>Gets whether the "lt" field is set</summary>
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public bool HasLt {
    get { return lessThanCase_ == LessThanOneofCase.Lt; }
  }
  /// <summary>Clears the value of the "lt" field</summary>
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public void ClearLt() {
    // Only clears when Lt is the active case, so calling ClearLt while Lte is set leaves Lte
    // untouched.
    if (HasLt) {
      ClearLessThan();
    }
  }

  /// <summary>Field number for the "lte" field.</summary>
  public const int LteFieldNumber = 3;
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public float Lte {
    get { return HasLte ? (float) lessThan_ : 0F; }
    set {
      lessThan_ = value;
      lessThanCase_ = LessThanOneofCase.Lte;
    }
  }
  /// <summary>Gets whether the "lte" field is set</summary>
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public bool HasLte {
    get { return lessThanCase_ == LessThanOneofCase.Lte; }
  }
  /// <summary>Clears the value of the "lte" field</summary>
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public void ClearLte() {
    if (HasLte) {
      ClearLessThan();
    }
  }

  /// <summary>Field number for the "gt" field.</summary>
  public const int GtFieldNumber = 4;
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public float Gt {
    get { return HasGt ? (float) greaterThan_ : 0F; }
    set {
      greaterThan_ = value;
      greaterThanCase_ = GreaterThanOneofCase.Gt;
    }
  }
  /// <summary>Gets whether the "gt" field is set</summary>
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public bool HasGt {
    get { return greaterThanCase_ == GreaterThanOneofCase.Gt; }
  }
  /// <summary>Clears the value of the "gt" field</summary>
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public void ClearGt() {
    if (HasGt) {
      ClearGreaterThan();
    }
  }

  /// <summary>Field number for the "gte" field.</summary>
  public const int GteFieldNumber = 5;
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public float Gte {
    get { return HasGte ? (float) greaterThan_ : 0F; }
    set {
      greaterThan_ = value;
      greaterThanCase_ = GreaterThanOneofCase.Gte;
    }
  }
  /// <summary>Gets whether the "gte" field is set</summary>
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public bool HasGte {
    get { return greaterThanCase_ == GreaterThanOneofCase.Gte; }
  }
  /// <summary>Clears the value of the "gte" field</summary>
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public void ClearGte() {
    if (HasGte) {
      ClearGreaterThan();
    }
  }

  /// <summary>Field number for the "in" field.</summary>
  public const int InFieldNumber = 6;
  /// <summary>
  /// Tag 53 is field 6 (48) with wire type 5, one unpacked 32-bit float; the codec builds on it
  /// when writing and reading the list.
  /// </summary>
  private static readonly pb::FieldCodec<float> _repeated_in_codec
      = pb::FieldCodec.ForFloat(53);
  private readonly pbc::RepeatedField<float> in_ = new pbc::RepeatedField<float>();
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public pbc::RepeatedField<float> In {
    get { return in_; }
  }

  /// <summary>Field number for the "not_in" field.</summary>
  public const int NotInFieldNumber = 7;
  private static readonly pb::FieldCodec<float> _repeated_notIn_codec
      = pb::FieldCodec.ForFloat(61);
  private readonly pbc::RepeatedField<float> notIn_ = new pbc::RepeatedField<float>();
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public pbc::RepeatedField<float> NotIn {
    get { return notIn_; }
  }

  /// <summary>Field number for the "finite" field.</summary>
  public const int FiniteFieldNumber = 8;
  private readonly static bool FiniteDefaultValue = false;

  private bool finite_;
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public bool Finite {
    // Returns false for an unset field, and also for a field set to false, so only HasFinite shows
    // presence.
    get { if ((_hasBits0 & 2) != 0) { return finite_; } else { return FiniteDefaultValue; } }
    set {
      _hasBits0 |= 2;
      finite_ = value;
    }
  }
  /// <summary>Gets whether the "finite" field is set</summary>
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public bool HasFinite {
    get { return (_hasBits0 & 2) != 0; }
  }
  /// <summary>Clears the value of the "finite" field</summary>
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public void ClearFinite() {
    _hasBits0 &= ~2;
  }

  /// <summary>Field number for the "example" field.</summary>
  public const int ExampleFieldNumber = 9;
  private static readonly pb::FieldCodec<float> _repeated_example_codec
      = pb::FieldCodec.ForFloat(77);
  private readonly pbc::RepeatedField<float> example_ = new pbc::RepeatedField<float>();
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public pbc::RepeatedField<float> Example {
    get { return example_; }
  }

  /// <summary>
  /// Boxed storage for whichever of Lt or Lte is active; it is null whenever the case is None.
  /// </summary>
  private object lessThan_;
  /// <summary>Enum of possible cases for the "less_than" oneof.</summary>
  public enum LessThanOneofCase {
    None = 0,
    /// <summary>
    /// Each case's value equals its field number (2 and 3), which is why the hash and comparisons
    /// can use the case directly.
    /// </summary>
    Lt = 2,
    Lte = 3,
  }
  private LessThanOneofCase lessThanCase_ = LessThanOneofCase.None;
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public LessThanOneofCase LessThanCase {
    get { return lessThanCase_; }
  }

  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public void ClearLessThan() {
    lessThanCase_ = LessThanOneofCase.None;
    // Resetting the slot to null together with the case keeps the rule that a None case never
    // holds a value.
    lessThan_ = null;
  }
  private object greaterThan_;
  /// <summary>Enum of possible cases for the "greater_than" oneof.</summary>
  public enum GreaterThanOneofCase {
    None = 0,
    Gt = 4,
    Gte = 5,
  }
  private GreaterThanOneofCase greaterThanCase_ = GreaterThanOneofCase.None;
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public GreaterThanOneofCase GreaterThanCase {
    get { return greaterThanCase_; }
  }

  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public void ClearGreaterThan() {
    greaterThanCase_ = GreaterThanOneofCase.None;
    greaterThan_ = null;
  }

  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public override bool Equals(object other) {
    return Equals(other as FloatRules);
  }

  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public bool Equals(FloatRules other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // Compares float bit patterns, so NaN matches NaN while 0.0 and -0.0 do not match; the getters
    // read 0 for unset fields.
    if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(Const, other.Const)) return false;
    if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(Lt, other.Lt)) return false;
    if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(Lte, other.Lte)) return false;
    if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(Gt, other.Gt)) return false;
    if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(Gte, other.Gte)) return false;
    if(!in_.Equals(other.in_)) return false;
    if(!notIn_.Equals(other.notIn_)) return false;
    if (Finite != other.Finite) return false;
    if(!example_.Equals(other.example_)) return false;
    // Needed besides the value checks: an unset Lt and an Lt set to 0 both read 0 and pass above,
    // and only the case tells them apart.
    if (LessThanCase != other.LessThanCase) return false;
    if (GreaterThanCase != other.GreaterThanCase) return false;
    if (!Equals(_extensions, other._extensions)) {
      return false;
    }
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public override int GetHashCode() {
    int hash = 1;
    // Only set fields feed the hash, so an unset const does not add anything.
    if (HasConst) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(Const);
    if (HasLt) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(Lt);
    if (HasLte) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(Lte);
    if (HasGt) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(Gt);
    if (HasGte) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(Gte);
    hash ^= in_.GetHashCode();
    hash ^= notIn_.GetHashCode();
    if (HasFinite) hash ^= Finite.GetHashCode();
    hash ^= example_.GetHashCode();
    // Mixes in the active case numbers, so Lt = 1 and Lte = 1 hash differently even though they
    // share a value.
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

  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public void WriteTo(pb::CodedOutputStream output) {
    output.WriteRawMessage(this);
  }

  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
    if (HasConst) {
      // Tag 13 is field 1 (8) with wire type 5, which is followed by exactly 4 bytes of
      // little-endian float.
      output.WriteRawTag(13);
      output.WriteFloat(Const);
    }
    if (HasLt) {
      output.WriteRawTag(21);
      output.WriteFloat(Lt);
    }
    if (HasLte) {
      output.WriteRawTag(29);
      output.WriteFloat(Lte);
    }
    if (HasGt) {
      output.WriteRawTag(37);
      output.WriteFloat(Gt);
    }
    if (HasGte) {
      output.WriteRawTag(45);
      output.WriteFloat(Gte);
    }
    // The codecs decide the list layout; each empty list writes nothing.
    in_.WriteTo(ref output, _repeated_in_codec);
    notIn_.WriteTo(ref output, _repeated_notIn_codec);
    if (HasFinite) {
      // Tag 64 is field 8 (64) with wire type 0, a varint, and a bool takes one varint byte.
      output.WriteRawTag(64);
      output.WriteBool(Finite);
    }
    example_.WriteTo(ref output, _repeated_example_codec);
    // Extensions are written after all known fields and before unknown fields.
    if (_extensions != null) {
      _extensions.WriteTo(ref output);
    }
    if (_unknownFields != null) {
      _unknownFields.WriteTo(ref output);
    }
  }

  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public int CalculateSize() {
    int size = 0;
    if (HasConst) {
      // One byte for a tag below 128 plus four bytes for a fixed 32-bit float; the same 5 bytes
      // apply to each bound.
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
    if (HasFinite) {
      // One tag byte plus one varint byte for the bool.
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

  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public void MergeFrom(FloatRules other) {
    if (other == null) {
      return;
    }
    // Only fields set in the other message overwrite this one; an unset const there leaves ours in
    // place.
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
    // The other's active bound replaces ours even if ours used the other case; when the other's
    // case is None, our bound stays.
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

    // Takes the ref form so the set can be created here when this message has none yet.
    pb::ExtensionSet.MergeFrom(ref _extensions, other._extensions);
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  public void MergeFrom(pb::CodedInputStream input) {
    input.ReadRawMessage(this);
  }

  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "auto-generated code")]
  void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
    uint tag;
    while ((tag = input.ReadTag()) != 0) {
    if ((tag & 7) == 4) {
      // Abort on any end group tag.
      return;
    }
    switch(tag) {
        default:
          // An unknown tag is first offered to the registered extensions, and goes to unknown
          // fields only if no extension claims it.
          if (!pb::ExtensionSet.TryMergeFieldFrom(ref _extensions, ref input)) {
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
          }
          break;
        // Reading a bound goes through its setter, so a later Lte tag in the same input replaces
        // an earlier Lt.
        case 13: {
          Const = input.ReadFloat();
          break;
        }
        case 21: {
          Lt = input.ReadFloat();
          break;
        }
        case 29: {
          Lte = input.ReadFloat();
          break;
        }
        case 37: {
          Gt = input.ReadFloat();
          break;
        }
        case 45: {
          Gte = input.ReadFloat();
          break;
        }
        // Accepts both encodings: 50 is field 6 with wire type 2 (a packed run of floats) and 53
        // is one unpacked float, and both append to the list.
        case 50:
        case 53: {
          in_.AddEntriesFrom(ref input, _repeated_in_codec);
          break;
        }
        case 58:
        case 61: {
          notIn_.AddEntriesFrom(ref input, _repeated_notIn_codec);
          break;
        }
        // Tag 64 is field 8 as a varint; a repeated occurrence overwrites the earlier value.
        case 64: {
          Finite = input.ReadBool();
          break;
        }
        case 74:
        case 77: {
          example_.AddEntriesFrom(ref input, _repeated_example_codec);
          break;
        }
      }
    }
  }

  /// <summary>
  /// These accessors route each extension through the ref-held _extensions, so a setter or
  /// GetOrInitializeExtension call can create the set when it is null.
  /// </summary>
  public TValue GetExtension<TValue>(pb::Extension<FloatRules, TValue> extension) {
    return pb::ExtensionSet.Get(ref _extensions, extension);
  }
  public pbc::RepeatedField<TValue> GetExtension<TValue>(pb::RepeatedExtension<FloatRules, TValue> extension) {
    return pb::ExtensionSet.Get(ref _extensions, extension);
  }
  public pbc::RepeatedField<TValue> GetOrInitializeExtension<TValue>(pb::RepeatedExtension<FloatRules, TValue> extension) {
    return pb::ExtensionSet.GetOrInitialize(ref _extensions, extension);
  }
  public void SetExtension<TValue>(pb::Extension<FloatRules, TValue> extension, TValue value) {
    pb::ExtensionSet.Set(ref _extensions, extension, value);
  }
  public bool HasExtension<TValue>(pb::Extension<FloatRules, TValue> extension) {
    return pb::ExtensionSet.Has(ref _extensions, extension);
  }
  public void ClearExtension<TValue>(pb::Extension<FloatRules, TValue> extension) {
    pb::ExtensionSet.Clear(ref _extensions, extension);
  }
  public void ClearExtension<TValue>(pb::RepeatedExtension<FloatRules, TValue> extension) {
    pb::ExtensionSet.Clear(ref _extensions, extension);
  }

  /// <summary>
  /// Created after the other statics but ready before Parser is first read, since static field
  /// initializers run before any static member is used.
  /// </summary>
  private static readonly pb::MessageParser<FloatRules> _parser = new pb::MessageParser<FloatRules>(() => new FloatRules());
}
#endregion
}

#endregion Designer generated code
