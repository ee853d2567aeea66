/*
 * Defines the Door message of the Caltania.Bim.Inventory.V2 contract as a protobuf message class.
 * A door carries string identifiers, room links, a type name and a fire rating, plus optional
 * width, height, exterior flag and thermal transmittance, and a list of SharedParameter messages.
 * String fields treat the empty string as absent, while the three doubles and the bool record
 * presence in the bit mask _hasBits0, so an explicit zero is still written. InternalWriteTo and
 * CalculateSize visit the same fields under the same conditions in field-number order and must
 * stay in step. InternalMergeFrom reads those tags back and keeps any it doesn't know in
 * _unknownFields.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
namespace Caltania.Bim.Inventory.V2 {
  #region Messages
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class Door : pb::IMessage<Door>, pb::IBufferMessage {
    /// <summary>
    /// Shared parser exposed by Parser; each parse starts from a fresh Door made by the default
    /// constructor, so OnConstruction runs for parsed instances too.
    /// </summary>
    private static readonly pb::MessageParser<Door> _parser = new pb::MessageParser<Door>(() => new Door());
    /// <summary>
    /// Holds fields read from input whose tags this class doesn't recognize. It stays null until
    /// the first such tag and is carried through copy, merge, equality, hashing and writing, so
    /// unrecognized data survives a read-then-write round trip.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    /// <summary>
    /// Presence mask for the optional scalars: bit 1 is WidthMm, 2 is HeightMm, 4 is IsExterior and
    /// 8 is ThermalTransmittance. A getter returns the stored value only while its bit is set, so
    /// clearing a bit makes the field read as 0 or false even though the backing field keeps its
    /// old value.
    /// </summary>
    private int _hasBits0;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<Door> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Looks the descriptor up by position in the file's message list, so the index has to match
      // Door's place in that list.
      get { return global::Caltania.Bim.Inventory.V2.InventoryReflection.Descriptor.MessageTypes[14]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Door() {
      OnConstruction();
    }

    /// <summary>
    /// Partial method with no body here; if no other part of the partial class implements it, the
    /// call in the constructor is dropped by the language.
    /// </summary>
    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Door(Door other) : this() {
      // The mask is copied along with the backing fields so the copy reports the same Has* values;
      // strings are immutable and can be shared between the two instances.
      _hasBits0 = other._hasBits0;
      uniqueId_ = other.uniqueId_;
      elementId_ = other.elementId_;
      levelUniqueId_ = other.levelUniqueId_;
      typeName_ = other.typeName_;
      widthMm_ = other.widthMm_;
      heightMm_ = other.heightMm_;
      fireRating_ = other.fireRating_;
      isExterior_ = other.isExterior_;
      fromRoomUniqueId_ = other.fromRoomUniqueId_;
      toRoomUniqueId_ = other.toRoomUniqueId_;
      // The list gets its own RepeatedField via Clone, so adding to or removing from the copy's
      // SharedParameters leaves the source list unchanged.
      sharedParameters_ = other.sharedParameters_.Clone();
      thermalTransmittance_ = other.thermalTransmittance_;
      // Unknown fields are cloned too, so serializing the copy writes the same unrecognized data
      // as the source.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Door Clone() {
      return new Door(this);
    }

    /// <summary>Field number for the "UniqueId" field.</summary>
    public const int UniqueIdFieldNumber = 1;
    /// <summary>
    /// Empty string means unset: it is neither written nor merged. A null assignment throws through
    /// CheckNotNull instead of being stored, and the same holds for every string property here.
    /// </summary>
    private string uniqueId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string UniqueId {
      get { return uniqueId_; }
      set {
        uniqueId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "ElementId" field.</summary>
    public const int ElementIdFieldNumber = 2;
    private string elementId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ElementId {
      get { return elementId_; }
      set {
        elementId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "LevelUniqueId" field.</summary>
    public const int LevelUniqueIdFieldNumber = 3;
    private string levelUniqueId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string LevelUniqueId {
      get { return levelUniqueId_; }
      set {
        levelUniqueId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "TypeName" field.</summary>
    public const int TypeNameFieldNumber = 4;
    private string typeName_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string TypeName {
      get { return typeName_; }
      set {
        typeName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "WidthMm" field.</summary>
    public const int WidthMmFieldNumber = 5;
    /// <summary>
    /// Value the getter returns while bit 1 of _hasBits0 is clear.
    /// </summary>
    private readonly static double WidthMmDefaultValue = 0D;

    private double widthMm_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double WidthMm {
      get { if ((_hasBits0 & 1) != 0) { return widthMm_; } else { return WidthMmDefaultValue; } }
      set {
        // Any assignment, including 0, sets the bit, so HasWidthMm turns true and the field is
        // written; only ClearWidthMm makes it absent again.
        _hasBits0 |= 1;
        widthMm_ = value;
      }
    }
    /// <summary>Gets whether the "WidthMm" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasWidthMm {
      get { return (_hasBits0 & 1) != 0; }
    }
    /// <summary>Clears the value of the "WidthMm" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearWidthMm() {
      // Only the bit is cleared; widthMm_ keeps its old number, but the getter, Equals, hashing
      // and writing all go through the bit and see 0.
      _hasBits0 &= ~1;
    }

    /// <summary>Field number for the "HeightMm" field.</summary>
    public const int HeightMmFieldNumber = 6;
    private readonly static double HeightMmDefaultValue = 0D;

    private double heightMm_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double HeightMm {
      get { if ((_hasBits0 & 2) != 0) { return heightMm_; } else { return HeightMmDefaultValue; } }
      set {
        _hasBits0 |= 2;
        heightMm_ = value;
      }
    }
    /// <summary>Gets whether the "HeightMm" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasHeightMm {
      get { return (_hasBits0 & 2) != 0; }
    }
    /// <summary>Clears the value of the "HeightMm" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearHeightMm() {
      _hasBits0 &= ~2;
    }

    /// <summary>Field number for the "FireRating" field.</summary>
    public const int FireRatingFieldNumber = 7;
    private string fireRating_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string FireRating {
      get { return fireRating_; }
      set {
        fireRating_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "IsExterior" field.</summary>
    public const int IsExteriorFieldNumber = 8;
    private readonly static bool IsExteriorDefaultValue = false;

    private bool isExterior_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool IsExterior {
      // Bit 4 gives the bool three states: unset, explicitly false and true. An explicit false is
      // still written as tag 64 with value 0.
      get { if ((_hasBits0 & 4) != 0) { return isExterior_; } else { return IsExteriorDefaultValue; } }
      set {
        _hasBits0 |= 4;
        isExterior_ = value;
      }
    }
    /// <summary>Gets whether the "IsExterior" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasIsExterior {
      get { return (_hasBits0 & 4) != 0; }
    }
    /// <summary>Clears the value of the "IsExterior" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearIsExterior() {
      _hasBits0 &= ~4;
    }

    /// <summary>Field number for the "FromRoomUniqueId" field.</summary>
    public const int FromRoomUniqueIdFieldNumber = 9;
    private string fromRoomUniqueId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string FromRoomUniqueId {
      get { return fromRoomUniqueId_; }
      set {
        fromRoomUniqueId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "ToRoomUniqueId" field.</summary>
    public const int ToRoomUniqueIdFieldNumber = 10;
    private string toRoomUniqueId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ToRoomUniqueId {
      get { return toRoomUniqueId_; }
      set {
        toRoomUniqueId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "SharedParameters" field.</summary>
    public const int SharedParametersFieldNumber = 11;
    /// <summary>
    /// Codec for the repeated message field. 90 is the tag for field 11 with the length-delimited
    /// wire type (11 &lt;&lt; 3 | 2), and each element is written as its own tag plus a
    /// length-prefixed message.
    /// </summary>
    private static readonly pb::FieldCodec<global::Caltania.Bim.Inventory.V2.SharedParameter> _repeated_sharedParameters_codec
        = pb::FieldCodec.ForMessage(90, global::Caltania.Bim.Inventory.V2.SharedParameter.Parser);
    /// <summary>
    /// Readonly and exposed without a setter, so callers change the list in place; it is never
    /// null.
    /// </summary>
    private readonly pbc::RepeatedField<global::Caltania.Bim.Inventory.V2.SharedParameter> sharedParameters_ = new pbc::RepeatedField<global::Caltania.Bim.Inventory.V2.SharedParameter>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<global::Caltania.Bim.Inventory.V2.SharedParameter> SharedParameters {
      get { return sharedParameters_; }
    }

    /// <summary>Field number for the "ThermalTransmittance" field.</summary>
    public const int ThermalTransmittanceFieldNumber = 12;
    private readonly static double ThermalTransmittanceDefaultValue = 0D;

    private double thermalTransmittance_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double ThermalTransmittance {
      // Bit 8 governs this field the same way bit 1 governs WidthMm.
      get { if ((_hasBits0 & 8) != 0) { return thermalTransmittance_; } else { return ThermalTransmittanceDefaultValue; } }
      set {
        _hasBits0 |= 8;
        thermalTransmittance_ = value;
      }
    }
    /// <summary>Gets whether the "ThermalTransmittance" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasThermalTransmittance {
      get { return (_hasBits0 & 8) != 0; }
    }
    /// <summary>Clears the value of the "ThermalTransmittance" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearThermalTransmittance() {
      _hasBits0 &= ~8;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      // A null or non-Door object makes the cast yield null, which the typed overload answers with
      // false.
      return Equals(other as Door);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(Door other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Fields are compared through their getters, so a cleared scalar and one never set both
      // compare as 0 or false.
      if (UniqueId != other.UniqueId) return false;
      if (ElementId != other.ElementId) return false;
      if (LevelUniqueId != other.LevelUniqueId) return false;
      if (TypeName != other.TypeName) return false;
      // Doubles compare by bit pattern, unlike the == operator: NaN equals an identical NaN, and
      // 0.0 differs from -0.0.
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(WidthMm, other.WidthMm)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(HeightMm, other.HeightMm)) return false;
      if (FireRating != other.FireRating) return false;
      if (IsExterior != other.IsExterior) return false;
      if (FromRoomUniqueId != other.FromRoomUniqueId) return false;
      if (ToRoomUniqueId != other.ToRoomUniqueId) return false;
      // List equality checks the elements one by one in order.
      if(!sharedParameters_.Equals(other.sharedParameters_)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(ThermalTransmittance, other.ThermalTransmittance)) return false;
      // The static object.Equals handles the null cases: two null unknown sets are equal, while
      // one null and one not are unequal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // Each present field is XORed into the hash; unset fields add nothing. A Door with only
      // UniqueId "A" set and an empty list hashes to 1 ^ "A".GetHashCode() ^ the empty list's
      // hash.
      int hash = 1;
      if (UniqueId.Length != 0) hash ^= UniqueId.GetHashCode();
      if (ElementId.Length != 0) hash ^= ElementId.GetHashCode();
      if (LevelUniqueId.Length != 0) hash ^= LevelUniqueId.GetHashCode();
      if (TypeName.Length != 0) hash ^= TypeName.GetHashCode();
      // Bit-pattern hashing matches the bit-pattern comparison in Equals, so equal doors get equal
      // hashes.
      if (HasWidthMm) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(WidthMm);
      if (HasHeightMm) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(HeightMm);
      if (FireRating.Length != 0) hash ^= FireRating.GetHashCode();
      if (HasIsExterior) hash ^= IsExterior.GetHashCode();
      if (FromRoomUniqueId.Length != 0) hash ^= FromRoomUniqueId.GetHashCode();
      if (ToRoomUniqueId.Length != 0) hash ^= ToRoomUniqueId.GetHashCode();
      hash ^= sharedParameters_.GetHashCode();
      if (HasThermalTransmittance) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(ThermalTransmittance);
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      // Returns the message's JSON form for debugging, which is also what the DebuggerDisplay
      // attribute shows.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // Hands the stream back to InternalWriteTo through the buffer interface.
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Each raw tag is (field number << 3) | wire type, and it fits in one byte because every
      // field number here is at most 15. For example, 10 is field 1 length-delimited, 41 is field
      // 5 fixed 64-bit, 64 is field 8 varint and 97 is field 12 fixed 64-bit.
      if (UniqueId.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(UniqueId);
      }
      if (ElementId.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(ElementId);
      }
      if (LevelUniqueId.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(LevelUniqueId);
      }
      if (TypeName.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(TypeName);
      }
      if (HasWidthMm) {
        output.WriteRawTag(41);
        output.WriteDouble(WidthMm);
      }
      if (HasHeightMm) {
        output.WriteRawTag(49);
        output.WriteDouble(HeightMm);
      }
      if (FireRating.Length != 0) {
        output.WriteRawTag(58);
        output.WriteString(FireRating);
      }
      if (HasIsExterior) {
        output.WriteRawTag(64);
        output.WriteBool(IsExterior);
      }
      if (FromRoomUniqueId.Length != 0) {
        output.WriteRawTag(74);
        output.WriteString(FromRoomUniqueId);
      }
      if (ToRoomUniqueId.Length != 0) {
        output.WriteRawTag(82);
        output.WriteString(ToRoomUniqueId);
      }
      // Writes nothing for an empty list. Each element gets tag 90 and a length prefix, placed
      // between field 10 and field 12 to keep field-number order.
      sharedParameters_.WriteTo(ref output, _repeated_sharedParameters_codec);
      if (HasThermalTransmittance) {
        output.WriteRawTag(97);
        output.WriteDouble(ThermalTransmittance);
      }
      // Unknown fields go last, after all known fields.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // Mirrors InternalWriteTo condition by condition. The result sizes the buffer for writing,
      // so a field added to one method must be added to the other.
      int size = 0;
      if (UniqueId.Length != 0) {
        // One byte for the tag plus the string's length prefix and UTF-8 bytes; for example,
        // "D-101" costs 1 + 1 + 5 = 7.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(UniqueId);
      }
      if (ElementId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ElementId);
      }
      if (LevelUniqueId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(LevelUniqueId);
      }
      if (TypeName.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(TypeName);
      }
      if (HasWidthMm) {
        // Tag byte plus a fixed 8-byte double, whatever the value.
        size += 1 + 8;
      }
      if (HasHeightMm) {
        size += 1 + 8;
      }
      if (FireRating.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(FireRating);
      }
      if (HasIsExterior) {
        // Tag byte plus one varint byte for the bool.
        size += 1 + 1;
      }
      if (FromRoomUniqueId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(FromRoomUniqueId);
      }
      if (ToRoomUniqueId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ToRoomUniqueId);
      }
      size += sharedParameters_.CalculateSize(_repeated_sharedParameters_codec);
      if (HasThermalTransmittance) {
        size += 1 + 8;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(Door other) {
      // Merging null is a no-op.
      if (other == null) {
        return;
      }
      // Only non-empty strings overwrite, so an empty string in other never erases a value here.
      if (other.UniqueId.Length != 0) {
        UniqueId = other.UniqueId;
      }
      if (other.ElementId.Length != 0) {
        ElementId = other.ElementId;
      }
      if (other.LevelUniqueId.Length != 0) {
        LevelUniqueId = other.LevelUniqueId;
      }
      if (other.TypeName.Length != 0) {
        TypeName = other.TypeName;
      }
      // Presence, not value, decides. If this door has WidthMm 900, an other with WidthMm set to 0
      // overwrites it, while an other with WidthMm unset leaves 900.
      if (other.HasWidthMm) {
        WidthMm = other.WidthMm;
      }
      if (other.HasHeightMm) {
        HeightMm = other.HeightMm;
      }
      if (other.FireRating.Length != 0) {
        FireRating = other.FireRating;
      }
      if (other.HasIsExterior) {
        IsExterior = other.IsExterior;
      }
      if (other.FromRoomUniqueId.Length != 0) {
        FromRoomUniqueId = other.FromRoomUniqueId;
      }
      if (other.ToRoomUniqueId.Length != 0) {
        ToRoomUniqueId = other.ToRoomUniqueId;
      }
      // Elements are appended, not replaced: 2 existing parameters merged with 3 give 5, in
      // this-then-other order.
      sharedParameters_.Add(other.sharedParameters_);
      if (other.HasThermalTransmittance) {
        ThermalTransmittance = other.ThermalTransmittance;
      }
      // Unknown fields from both sides are combined.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // Parses into the existing instance via InternalMergeFrom. Fields already set stay unless
      // the input carries them, and repeated elements are appended.
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at end of input, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
        // Wire type 4 marks the end of a group; returning here stops this message when it is being
        // read as a group.
        if ((tag & 7) == 4) {
          // Abort on any end group tag.
          return;
        }
        switch(tag) {
          default:
            // Unrecognized tags are kept in _unknownFields rather than dropped, including a known
            // field number that arrives with an unexpected wire type.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            // A later occurrence of a string field overwrites an earlier one.
            UniqueId = input.ReadString();
            break;
          }
          case 18: {
            ElementId = input.ReadString();
            break;
          }
          case 26: {
            LevelUniqueId = input.ReadString();
            break;
          }
          case 34: {
            TypeName = input.ReadString();
            break;
          }
          case 41: {
            // Assigning through the property sets bit 1, so a parsed 0.0 still counts as present.
            WidthMm = input.ReadDouble();
            break;
          }
          case 49: {
            HeightMm = input.ReadDouble();
            break;
          }
          case 58: {
            FireRating = input.ReadString();
            break;
          }
          case 64: {
            IsExterior = input.ReadBool();
            break;
          }
          case 74: {
            FromRoomUniqueId = input.ReadString();
            break;
          }
          case 82: {
            ToRoomUniqueId = input.ReadString();
            break;
          }
          case 90: {
            // Each tag-90 occurrence adds one element to the list.
            sharedParameters_.AddEntriesFrom(ref input, _repeated_sharedParameters_codec);
            break;
          }
          case 97: {
            // Assigning through the property sets bit 8, as with the other optional doubles.
            ThermalTransmittance = input.ReadDouble();
            break;
          }
        }
      }
    }
  }

  #endregion

}

#endregion Designer generated code
