/*
 * A protobuf message holding five optional boolean flags, where "set to false" is kept distinct
 * from "never set". Each flag has a presence bit in _hasBits0. Getters fall back to false when the
 * bit is clear, setters turn the bit on, and the Clear methods turn it off. Writing and size
 * calculation include only flags whose bit is on, followed by any unknown fields kept from
 * parsing. Parsing routes unrecognised tags into _unknownFields so that they survive a round trip.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Caltania.Bim.Inventory.V2 {
#region Messages
[global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
public sealed class ProductData : pb::IMessage<ProductData>
    , pb::IBufferMessage
{
  #region Fields
  /// <summary>
  /// Stays null until parsing or merging meets a tag that is not one of the five known fields;
  /// these fields are written back after the known ones.
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;
  /// <summary>
  /// Presence bits: 1 is Manufacturer, 2 is Model, 4 is TypeMark, 8 is AssemblyCode and 16 is
  /// ClassificationCode. A backing field's value counts only while its bit is on.
  /// </summary>
  private int _hasBits0;
  bool manufacturer_;
  bool model_;
  bool typeMark_;
  bool assemblyCode_;
  bool classificationCode_;
  #endregion

  public ProductData() {
   
  }

  /// <summary>
  /// Copies the presence bits along with the values, so the copy keeps each field's set or unset
  /// state. Unknown fields go through UnknownFieldSet.Clone instead of sharing the same set object.
  /// </summary>
  public ProductData(ProductData other) : this() {
    _hasBits0 = other._hasBits0;
    manufacturer_ = other.manufacturer_;
    model_ = other.model_;
    typeMark_ = other.typeMark_;
    assemblyCode_ = other.assemblyCode_;
    classificationCode_ = other.classificationCode_;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  public ProductData Clone() {
    return new ProductData(this);
  }

  /// <summary>Field number for the "Manufacturer" field.</summary>
  public const int ManufacturerFieldNumber = 1;
  private static readonly bool ManufacturerDefaultValue = false;

  public bool Manufacturer {
    // While bit 1 is clear this returns false, even if manufacturer_ still holds true from before
    // ClearManufacturer was called.
    get { if ((_hasBits0 & 1) != 0) { return manufacturer_; } else { return ManufacturerDefaultValue; } }
    set {
      _hasBits0 |= 1;
      manufacturer_ = value;
    }
  }
  /// <summary>Gets whether the "Manufacturer" field is set</summary>
  public bool HasManufacturer {
    get { return (_hasBits0 & 1) != 0; }
  }
  /// <summary>Clears the value of the "Manufacturer" field</summary>
  public void ClearManufacturer() {
    // Only the presence bit is cleared. manufacturer_ keeps its old value, but the getter stops
    // returning it and the field is no longer written or merged.
    _hasBits0 &= ~1;
  }

  /// <summary>Field number for the "Model" field.</summary>
  public const int ModelFieldNumber = 2;
  private static readonly bool ModelDefaultValue = false;

  public bool Model {
    get { if ((_hasBits0 & 2) != 0) { return model_; } else { return ModelDefaultValue; } }
    set {
      _hasBits0 |= 2;
      model_ = value;
    }
  }
  /// <summary>Gets whether the "Model" field is set</summary>
  public bool HasModel {
    get { return (_hasBits0 & 2) != 0; }
  }
  /// <summary>Clears the value of the "Model" field</summary>
  public void ClearModel() {
    _hasBits0 &= ~2;
  }

  /// <summary>Field number for the "TypeMark" field.</summary>
  public const int TypeMarkFieldNumber = 3;
  private static readonly bool TypeMarkDefaultValue = false;

  public bool TypeMark {
    get { if ((_hasBits0 & 4) != 0) { return typeMark_; } else { return TypeMarkDefaultValue; } }
    set {
      _hasBits0 |= 4;
      typeMark_ = value;
    }
  }
  /// <summary>Gets whether the "TypeMark" field is set</summary>
  public bool HasTypeMark {
    get { return (_hasBits0 & 4) != 0; }
  }
  /// <summary>Clears the value of the "TypeMark" field</summary>
  public void ClearTypeMark() {
    _hasBits0 &= ~4;
  }

  /// <summary>Field number for the "AssemblyCode" field.</summary>
  public const int AssemblyCodeFieldNumber = 4;
  private static readonly bool AssemblyCodeDefaultValue = false;

  public bool AssemblyCode {
    get { if ((_hasBits0 & 8) != 0) { return assemblyCode_; } else { return AssemblyCodeDefaultValue; } }
    set {
      _hasBits0 |= 8;
      assemblyCode_ = value;
    }
  }
  /// <summary>Gets whether the "AssemblyCode" field is set</summary>
  public bool HasAssemblyCode {
    get { return (_hasBits0 & 8) != 0; }
  }
  /// <summary>Clears the value of the "AssemblyCode" field</summary>
  public void ClearAssemblyCode() {
    _hasBits0 &= ~8;
  }

  /// <summary>Field number for the "ClassificationCode" field.</summary>
  public const int ClassificationCodeFieldNumber = 5;
  private static readonly bool ClassificationCodeDefaultValue = false;

  public bool ClassificationCode {
    get { if ((_hasBits0 & 16) != 0) { return classificationCode_; } else { return ClassificationCodeDefaultValue; } }
    set {
      _hasBits0 |= 16;
      classificationCode_ = value;
    }
  }
  /// <summary>Gets whether the "ClassificationCode" field is set</summary>
  public bool HasClassificationCode {
    get { return (_hasBits0 & 16) != 0; }
  }
  /// <summary>Clears the value of the "ClassificationCode" field</summary>
  public void ClearClassificationCode() {
    _hasBits0 &= ~16;
  }

  public override bool Equals(object other) {
    return Equals(other as ProductData);
  }

  public bool Equals(ProductData other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // Comparison goes through the getters, so an unset flag and a flag set to false compare equal
    // here.
    if (Manufacturer != other.Manufacturer) return false;
    if (Model != other.Model) return false;
    if (TypeMark != other.TypeMark) return false;
    if (AssemblyCode != other.AssemblyCode) return false;
    if (ClassificationCode != other.ClassificationCode) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  /// <summary>
  /// Starts at 1 and XORs in only the fields whose presence bit is on, then the unknown fields if
  /// any exist.
  /// </summary>
  public override int GetHashCode() {
    int hash = 1;
    if (HasManufacturer) hash ^= Manufacturer.GetHashCode();
    if (HasModel) hash ^= Model.GetHashCode();
    if (HasTypeMark) hash ^= TypeMark.GetHashCode();
    if (HasAssemblyCode) hash ^= AssemblyCode.GetHashCode();
    if (HasClassificationCode) hash ^= ClassificationCode.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  public void WriteTo(pb::CodedOutputStream output) {
    output.WriteRawMessage(this);
  }
  void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
    if (HasManufacturer) {
      // Tag 8 is field number 1 shifted left three bits with wire type 0 (varint). Tags 16, 24, 32
      // and 40 below follow the same rule for fields 2 to 5.
      output.WriteRawTag(8);
      output.WriteBool(Manufacturer);
    }
    if (HasModel) {
      output.WriteRawTag(16);
      output.WriteBool(Model);
    }
    if (HasTypeMark) {
      output.WriteRawTag(24);
      output.WriteBool(TypeMark);
    }
    if (HasAssemblyCode) {
      output.WriteRawTag(32);
      output.WriteBool(AssemblyCode);
    }
    if (HasClassificationCode) {
      output.WriteRawTag(40);
      output.WriteBool(ClassificationCode);
    }
    // Unknown fields are appended after the known fields, in the form they were captured.
    if (_unknownFields != null) {
      _unknownFields.WriteTo(ref output);
    }
  }

  public int CalculateSize() {
    int size = 0;
    if (HasManufacturer) {
      // One byte for the tag, since every tag here is below 128 and fits in one varint byte, plus
      // one byte for the boolean. With all five flags set and no unknown fields, the result is 10.
      size += 1 + 1;
    }
    if (HasModel) {
      size += 1 + 1;
    }
    if (HasTypeMark) {
      size += 1 + 1;
    }
    if (HasAssemblyCode) {
      size += 1 + 1;
    }
    if (HasClassificationCode) {
      size += 1 + 1;
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  /// <summary>
  /// Only fields that are set on other overwrite this message; fields unset on other leave the
  /// current values alone. A null other changes nothing.
  /// </summary>
  public void MergeFrom(ProductData other) {
    if (other == null) {
      return;
    }
    if (other.HasManufacturer) {
      Manufacturer = other.Manufacturer;
    }
    if (other.HasModel) {
      Model = other.Model;
    }
    if (other.HasTypeMark) {
      TypeMark = other.TypeMark;
    }
    if (other.HasAssemblyCode) {
      AssemblyCode = other.AssemblyCode;
    }
    if (other.HasClassificationCode) {
      ClassificationCode = other.ClassificationCode;
    }
    // Unknown fields from both messages are combined instead of one replacing the other.
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  public void MergeFrom(pb::CodedInputStream input) {
    input.ReadRawMessage(this);
  }
  void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
    uint tag;
    // ReadTag returns 0 at the end of the input, which ends the loop.
    while ((tag = input.ReadTag()) != 0) {
      // Wire type 4 marks the end of a group, so reading stops here and leaves that tag to the
      // enclosing reader.
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            // The whole tag is matched, so a known field number that arrives with a different wire
            // type also lands here and is kept as unknown data.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            // Assigning through the property turns the presence bit on. If the same tag appears
            // more than once, the last value read wins.
            Manufacturer = input.ReadBool();
            break;
          }
          case 16: {
            Model = input.ReadBool();
            break;
          }
          case 24: {
            TypeMark = input.ReadBool();
            break;
          }
          case 32: {
            AssemblyCode = input.ReadBool();
            break;
          }
          case 40: {
            ClassificationCode = input.ReadBool();
            break;
          }
      }
    }
  }

  /// <summary>
  /// The parser builds each message from an empty instance and then merges the input into it.
  /// </summary>
  private static readonly pb::MessageParser<ProductData> _parser = new pb::MessageParser<ProductData>(() => new ProductData());
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public static pb::MessageParser<ProductData> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public static pbr::MessageDescriptor Descriptor {
    // The descriptor is looked up by position in the message list of the generated
    // InventoryReflection class.
    get { return global::Caltania.Bim.Inventory.V2.InventoryReflection.Descriptor.MessageTypes[28]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

}
#endregion
}
#endregion
#pragma warning restore 1591, 0612, 3021
