/*
 * Holds one stairs record as a protobuf message: three string ids, a run count, three millimetre
 * measurements whose presence is tracked separately, and a list of SharedParameter messages.
 * Parsing goes through Parser or MergeFrom(CodedInputStream) into InternalMergeFrom, which reads
 * each tag and sends the value to the matching property setter. Writing goes from WriteTo into
 * InternalWriteTo, and CalculateSize checks the same conditions so its count matches the bytes
 * written. The _hasBits0 field is shared by the three double properties, their Has and Clear
 * members, equality, hashing, writing and merging. Tags this class doesn't handle are kept in
 * _unknownFields and written back out, so a parse-then-write round trip keeps them.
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
  public sealed partial class Stairs : pb::IMessage<Stairs>
      , pb::IBufferMessage
  {
    /// <summary>
    /// One shared parser whose factory makes a fresh Stairs for each parse; the parse itself then
    /// runs through InternalMergeFrom.
    /// </summary>
    private static readonly pb::MessageParser<Stairs> _parser = new pb::MessageParser<Stairs>(() => new Stairs());
    /// <summary>
    /// Stays null until a tag with no matching case is read; InternalWriteTo writes its contents
    /// after the known fields, and Equals and GetHashCode include it.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    /// <summary>
    /// Presence bits for the double fields only: 1 for MinRunWidthMm, 2 for RiserHeightMm, 4 for
    /// TreadDepthMm. The strings and RunCount have no bit and count as absent when empty or zero.
    /// </summary>
    private int _hasBits0;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pb::MessageParser<Stairs> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Takes the descriptor at position 15 of the reflection class's message list, so that list's
      // order decides which descriptor this returns.
      get { return global::Caltania.Bim.Inventory.V2.InventoryReflection.Descriptor.MessageTypes[15]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public Stairs() {
      // Partial hook that does nothing unless another part of the class gives it a body; the copy
      // constructor also reaches it through this().
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public Stairs(Stairs other) : this() {
      // Presence bits are copied along with the raw values, so the copy's Has properties answer
      // the same; the list is cloned so that adding to the copy's list leaves the original
      // unchanged.
      _hasBits0 = other._hasBits0;
      uniqueId_ = other.uniqueId_;
      elementId_ = other.elementId_;
      levelUniqueId_ = other.levelUniqueId_;
      runCount_ = other.runCount_;
      minRunWidthMm_ = other.minRunWidthMm_;
      riserHeightMm_ = other.riserHeightMm_;
      treadDepthMm_ = other.treadDepthMm_;
      sharedParameters_ = other.sharedParameters_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public Stairs Clone() {
      return new Stairs(this);
    }

    /// <summary>Field number for the "unique_id" field.</summary>
    public const int UniqueIdFieldNumber = 1;
    private string uniqueId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public string UniqueId {
      get { return uniqueId_; }
      set {
        // Null throws ArgumentNullException; the empty string stands for unset, which is why
        // writing, hashing and merging all skip empty strings.
        uniqueId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "element_id" field.</summary>
    public const int ElementIdFieldNumber = 2;
    private string elementId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public string ElementId {
      get { return elementId_; }
      set {
        elementId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "level_unique_id" field.</summary>
    public const int LevelUniqueIdFieldNumber = 3;
    private string levelUniqueId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public string LevelUniqueId {
      get { return levelUniqueId_; }
      set {
        levelUniqueId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "run_count" field.</summary>
    public const int RunCountFieldNumber = 4;
    private int runCount_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int RunCount {
      get { return runCount_; }
      set {
        // No presence bit, so 0 counts as unset: it is never written and MergeFrom never copies it
        // over another value.
        runCount_ = value;
      }
    }

    /// <summary>Field number for the "min_run_width_mm" field.</summary>
    public const int MinRunWidthMmFieldNumber = 5;
    private static readonly double MinRunWidthMmDefaultValue = 0D;

    private double minRunWidthMm_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public double MinRunWidthMm {
      // While bit 1 is clear, this returns the default 0 whatever minRunWidthMm_ holds, which is
      // how a cleared value stays hidden.
      get { if ((_hasBits0 & 1) != 0) { return minRunWidthMm_; } else { return MinRunWidthMmDefaultValue; } }
      set {
        // Any assignment marks the field present, even 0, so an explicit 0 is written out, which
        // RunCount cannot do.
        _hasBits0 |= 1;
        minRunWidthMm_ = value;
      }
    }
    /// <summary>Gets whether the "min_run_width_mm" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool HasMinRunWidthMm {
      get { return (_hasBits0 & 1) != 0; }
    }
    /// <summary>Clears the value of the "min_run_width_mm" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void ClearMinRunWidthMm() {
      // Only the bit is cleared; the old double stays in minRunWidthMm_ but the getter no longer
      // returns it until the next set.
      _hasBits0 &= ~1;
    }

    /// <summary>Field number for the "riser_height_mm" field.</summary>
    public const int RiserHeightMmFieldNumber = 6;
    private static readonly double RiserHeightMmDefaultValue = 0D;

    private double riserHeightMm_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public double RiserHeightMm {
      // Same scheme as MinRunWidthMm, using bit 2.
      get { if ((_hasBits0 & 2) != 0) { return riserHeightMm_; } else { return RiserHeightMmDefaultValue; } }
      set {
        _hasBits0 |= 2;
        riserHeightMm_ = value;
      }
    }
    /// <summary>Gets whether the "riser_height_mm" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool HasRiserHeightMm {
      get { return (_hasBits0 & 2) != 0; }
    }
    /// <summary>Clears the value of the "riser_height_mm" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void ClearRiserHeightMm() {
      _hasBits0 &= ~2;
    }

    /// <summary>Field number for the "tread_depth_mm" field.</summary>
    public const int TreadDepthMmFieldNumber = 7;
    private static readonly double TreadDepthMmDefaultValue = 0D;

    private double treadDepthMm_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public double TreadDepthMm {
      // Same scheme as MinRunWidthMm, using bit 4.
      get { if ((_hasBits0 & 4) != 0) { return treadDepthMm_; } else { return TreadDepthMmDefaultValue; } }
      set {
        _hasBits0 |= 4;
        treadDepthMm_ = value;
      }
    }
    /// <summary>Gets whether the "tread_depth_mm" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool HasTreadDepthMm {
      get { return (_hasBits0 & 4) != 0; }
    }
    /// <summary>Clears the value of the "tread_depth_mm" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void ClearTreadDepthMm() {
      _hasBits0 &= ~4;
    }

    /// <summary>Field number for the "shared_parameters" field.</summary>
    public const int SharedParametersFieldNumber = 8;
    /// <summary>
    /// The element codec uses tag 66, which is field 8 shifted left three bits with wire type 2 (8
    /// &lt;&lt; 3 | 2 = 66), the same value InternalMergeFrom matches.
    /// </summary>
    private static readonly pb::FieldCodec<global::Caltania.Bim.Inventory.V2.SharedParameter> _repeated_sharedParameters_codec
        = pb::FieldCodec.ForMessage(66, global::Caltania.Bim.Inventory.V2.SharedParameter.Parser);
    /// <summary>
    /// Readonly and never replaced: parsing and MergeFrom append to it, and callers change it
    /// through the SharedParameters getter.
    /// </summary>
    private readonly pbc::RepeatedField<global::Caltania.Bim.Inventory.V2.SharedParameter> sharedParameters_ = new pbc::RepeatedField<global::Caltania.Bim.Inventory.V2.SharedParameter>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public pbc::RepeatedField<global::Caltania.Bim.Inventory.V2.SharedParameter> SharedParameters {
      get { return sharedParameters_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as Stairs);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Equals(Stairs other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Values are compared through the getters, so an unset double compares as 0. The doubles are
      // compared by bit pattern, so a NaN equals the same NaN but 0.0 does not equal -0.0. The
      // list is compared element by element, in order.
      if (UniqueId != other.UniqueId) return false;
      if (ElementId != other.ElementId) return false;
      if (LevelUniqueId != other.LevelUniqueId) return false;
      if (RunCount != other.RunCount) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(MinRunWidthMm, other.MinRunWidthMm)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(RiserHeightMm, other.RiserHeightMm)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(TreadDepthMm, other.TreadDepthMm)) return false;
      if(!sharedParameters_.Equals(other.sharedParameters_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override int GetHashCode() {
      // Starts at 1 and XORs in each field that InternalWriteTo would write; the list hash is
      // always XORed in, even when the list is empty.
      int hash = 1;
      if (UniqueId.Length != 0) hash ^= UniqueId.GetHashCode();
      if (ElementId.Length != 0) hash ^= ElementId.GetHashCode();
      if (LevelUniqueId.Length != 0) hash ^= LevelUniqueId.GetHashCode();
      if (RunCount != 0) hash ^= RunCount.GetHashCode();
      if (HasMinRunWidthMm) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(MinRunWidthMm);
      if (HasRiserHeightMm) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(RiserHeightMm);
      if (HasTreadDepthMm) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(TreadDepthMm);
      hash ^= sharedParameters_.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override string ToString() {
      // JSON diagnostic text, which the DebuggerDisplay attribute on the class also shows.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // Passes the stream to InternalWriteTo.
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Each value is written after its tag, field number << 3 | wire type. Tags 10, 18 and 26 are
      // fields 1 to 3, length-delimited; 32 is field 4 as a varint; 41, 49 and 57 are fields 5 to
      // 7 as fixed 64-bit values. Fields go out in number order and empty defaults are skipped.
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
      if (RunCount != 0) {
        output.WriteRawTag(32);
        output.WriteInt32(RunCount);
      }
      // Checks the presence bit, not the value, so a set 0 is still written.
      if (HasMinRunWidthMm) {
        output.WriteRawTag(41);
        output.WriteDouble(MinRunWidthMm);
      }
      if (HasRiserHeightMm) {
        output.WriteRawTag(49);
        output.WriteDouble(RiserHeightMm);
      }
      if (HasTreadDepthMm) {
        output.WriteRawTag(57);
        output.WriteDouble(TreadDepthMm);
      }
      // Writes each element as tag 66 followed by its length-prefixed bytes; an empty list writes
      // nothing.
      sharedParameters_.WriteTo(ref output, _repeated_sharedParameters_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int CalculateSize() {
      // Each branch uses the same condition as the matching write in InternalWriteTo, so the total
      // equals the bytes written.
      int size = 0;
      if (UniqueId.Length != 0) {
        // One byte for the tag, since every tag here is below 128, plus the length prefix and the
        // UTF-8 bytes.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(UniqueId);
      }
      if (ElementId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ElementId);
      }
      if (LevelUniqueId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(LevelUniqueId);
      }
      if (RunCount != 0) {
        // The int32 varint size; a negative count is sign-extended and takes 10 bytes.
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(RunCount);
      }
      if (HasMinRunWidthMm) {
        // One tag byte plus a fixed eight bytes, so a set width of 1200.0 adds 9 bytes.
        size += 1 + 8;
      }
      if (HasRiserHeightMm) {
        size += 1 + 8;
      }
      if (HasTreadDepthMm) {
        size += 1 + 8;
      }
      size += sharedParameters_.CalculateSize(_repeated_sharedParameters_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(Stairs other) {
      // Merging null leaves this message unchanged.
      if (other == null) {
        return;
      }
      // Strings and RunCount overwrite only when the other value is not empty or zero, so merging
      // in an empty UniqueId keeps this one's value; the doubles overwrite whenever present,
      // including 0.
      if (other.UniqueId.Length != 0) {
        UniqueId = other.UniqueId;
      }
      if (other.ElementId.Length != 0) {
        ElementId = other.ElementId;
      }
      if (other.LevelUniqueId.Length != 0) {
        LevelUniqueId = other.LevelUniqueId;
      }
      if (other.RunCount != 0) {
        RunCount = other.RunCount;
      }
      if (other.HasMinRunWidthMm) {
        MinRunWidthMm = other.MinRunWidthMm;
      }
      if (other.HasRiserHeightMm) {
        RiserHeightMm = other.RiserHeightMm;
      }
      if (other.HasTreadDepthMm) {
        TreadDepthMm = other.TreadDepthMm;
      }
      // Appends rather than replaces, so merging the same message twice duplicates its parameters.
      sharedParameters_.Add(other.sharedParameters_);
      // Unknown fields from both messages are combined.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // Entry point for stream input; the field-by-field work happens in InternalMergeFrom.
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of input or of the current length limit, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
      // Wire type 4 marks the end of a group; returning here lets the caller that opened the group
      // finish it.
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      // A repeated scalar tag overwrites the earlier value: two tag 32 entries of 3 then 5 leave
      // RunCount at 5. Tags with no case go to the default branch and are kept.
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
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
          case 32: {
            RunCount = input.ReadInt32();
            break;
          }
          case 41: {
            // Reading through the setter sets bit 1, so a 0 read from the stream still counts as
            // present.
            MinRunWidthMm = input.ReadDouble();
            break;
          }
          case 49: {
            RiserHeightMm = input.ReadDouble();
            break;
          }
          case 57: {
            TreadDepthMm = input.ReadDouble();
            break;
          }
          case 66: {
            // Each tag 66 entry adds its element or elements to the list, which grows across
            // repeated occurrences.
            sharedParameters_.AddEntriesFrom(ref input, _repeated_sharedParameters_codec);
            break;
          }
        }
      }
    }

  }

  #endregion


}

#endregion Designer generated code
