/*
 * Models a schema document as a protocol buffer message. It holds two strings, a list of version
 * strings, optional header and identity sub-messages, a list of sections, and two string-keyed
 * maps of record types and named measures. Serialisation runs WriteTo → InternalWriteTo, and
 * CalculateSize mirrors the same field-by-field choices so the computed size matches the bytes
 * written. Parsing runs MergeFrom(CodedInputStream) → InternalMergeFrom. The static codecs are
 * shared by writing, sizing and parsing, so their tags must agree across all three. Copying,
 * merging and equality walk the same eight fields plus the unknown-field set.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Caltania.Rules.V1 {

  #region Messages
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class InventorySchema : pb::IMessage<InventorySchema>
      , pb::IBufferMessage
  {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<InventorySchema> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Resolved by position 33 in MarketReflection's message list, not by name.
      get { return global::Caltania.Rules.V1.MarketReflection.Descriptor.MessageTypes[33]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }
    private static readonly pb::MessageParser<InventorySchema> _parser = new pb::MessageParser<InventorySchema>(() => new InventorySchema());
    /// <summary>
    /// This is the codec for repeated string field 3, with tag 26 = (3 &lt;&lt; 3) | 2. Each
    /// element is written as its own length-delimited entry carrying that tag.
    /// </summary>
    private readonly static pb::FieldCodec<string> _repeated_versions_codec
        = pb::FieldCodec.ForString(26);
    /// <summary>
    /// Tag 50 = (6 &lt;&lt; 3) | 2. Each section is written as a length-delimited sub-message and
    /// read back with InventorySection.Parser.
    /// </summary>
    private readonly static pb::FieldCodec<global::Caltania.Rules.V1.InventorySection> _repeated_sections_codec
        = pb::FieldCodec.ForMessage(50, global::Caltania.Rules.V1.InventorySection.Parser);
    /// <summary>
    /// Map field 7 sends each entry as a small sub-message under tag 58 = (7 &lt;&lt; 3) | 2.
    /// Inside the entry, the key is field 1 (tag 10) and the value is field 2 (tag 18).
    /// </summary>
    private readonly static pbc::MapField<string, global::Caltania.Rules.V1.InventoryRecordType>.Codec _map_types_codec
        = new pbc::MapField<string, global::Caltania.Rules.V1.InventoryRecordType>.Codec(pb::FieldCodec.ForString(10), pb::FieldCodec.ForMessage(18, global::Caltania.Rules.V1.InventoryRecordType.Parser), 58);
    /// <summary>
    /// Map field 8 uses the same entry layout, with entries under tag 66 = (8 &lt;&lt; 3) | 2.
    /// </summary>
    private readonly static pbc::MapField<string, global::Caltania.Rules.V1.InventoryNamedMeasure>.Codec _map_namedMeasures_codec
        = new pbc::MapField<string, global::Caltania.Rules.V1.InventoryNamedMeasure>.Codec(pb::FieldCodec.ForString(10), pb::FieldCodec.ForMessage(18, global::Caltania.Rules.V1.InventoryNamedMeasure.Parser), 66);
    /// <summary>
    /// Collects fields with unrecognised tags during parsing. It stays null until one appears and
    /// is written back after the known fields.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public InventorySchema() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public InventorySchema(InventorySchema other) : this() {
      schema_ = other.schema_;
      note_ = other.note_;
      // Lists and maps are cloned rather than shared, and the clones copy their message elements
      // too. Header and Identity are cloned when present, so the copy can be edited without
      // touching this instance.
      versions_ = other.versions_.Clone();
      header_ = other.header_ != null ? other.header_.Clone() : null;
      identity_ = other.identity_ != null ? other.identity_.Clone() : null;
      sections_ = other.sections_.Clone();
      types_ = other.types_.Clone();
      namedMeasures_ = other.namedMeasures_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public InventorySchema Clone() {
      return new InventorySchema(this);
    }

    /// <summary>Field number for the "schema" field.</summary>
    public const int SchemaFieldNumber = 1;
    private string schema_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Schema {
      get { return schema_; }
      set {
        // CheckNotNull throws on null, so Schema and Note are never null and their Length checks
        // need no guard.
        schema_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "note" field.</summary>
    public const int NoteFieldNumber = 2;
    private string note_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Note {
      get { return note_; }
      set {
        note_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "versions" field.</summary>
    public const int VersionsFieldNumber = 3;
    /// <summary>
    /// Repeated and map fields are readonly and exposed only through getters. Callers can change
    /// their contents but cannot replace them or set them to null, so no code here checks them for
    /// null.
    /// </summary>
    private readonly pbc::RepeatedField<string> versions_ = new pbc::RepeatedField<string>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<string> Versions {
      get { return versions_; }
    }

    /// <summary>Field number for the "header" field.</summary>
    public const int HeaderFieldNumber = 4;
    /// <summary>
    /// Unlike the string fields, the setters for header_ and identity_ accept null. Null marks the
    /// sub-message as absent, and writing, sizing and hashing then skip it.
    /// </summary>
    private global::Caltania.Rules.V1.InventoryHeader header_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Caltania.Rules.V1.InventoryHeader Header {
      get { return header_; }
      set {
        header_ = value;
      }
    }

    /// <summary>Field number for the "identity" field.</summary>
    public const int IdentityFieldNumber = 5;
    private global::Caltania.Rules.V1.InventoryIdentity identity_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Caltania.Rules.V1.InventoryIdentity Identity {
      get { return identity_; }
      set {
        identity_ = value;
      }
    }

    /// <summary>Field number for the "sections" field.</summary>
    public const int SectionsFieldNumber = 6;
    private readonly pbc::RepeatedField<global::Caltania.Rules.V1.InventorySection> sections_ = new pbc::RepeatedField<global::Caltania.Rules.V1.InventorySection>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<global::Caltania.Rules.V1.InventorySection> Sections {
      get { return sections_; }
    }

    /// <summary>Field number for the "types" field.</summary>
    public const int Types_FieldNumber = 7;
    private readonly pbc::MapField<string, global::Caltania.Rules.V1.InventoryRecordType> types_ = new pbc::MapField<string, global::Caltania.Rules.V1.InventoryRecordType>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::MapField<string, global::Caltania.Rules.V1.InventoryRecordType> Types_ {
      get { return types_; }
    }

    /// <summary>Field number for the "named_measures" field.</summary>
    public const int NamedMeasuresFieldNumber = 8;
    private readonly pbc::MapField<string, global::Caltania.Rules.V1.InventoryNamedMeasure> namedMeasures_ = new pbc::MapField<string, global::Caltania.Rules.V1.InventoryNamedMeasure>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::MapField<string, global::Caltania.Rules.V1.InventoryNamedMeasure> NamedMeasures {
      get { return namedMeasures_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as InventorySchema);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(InventorySchema other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Schema != other.Schema) return false;
      if (Note != other.Note) return false;
      // RepeatedField equality compares element by element in order, so the same versions in a
      // different order are unequal.
      if(!versions_.Equals(other.versions_)) return false;
      // object.Equals treats two nulls as equal and a null against a set header as unequal.
      // Otherwise it defers to InventoryHeader.Equals.
      if (!object.Equals(Header, other.Header)) return false;
      if (!object.Equals(Identity, other.Identity)) return false;
      if(!sections_.Equals(other.sections_)) return false;
      // Map equality needs the same key set with equal values under each key. Insertion order does
      // not matter.
      if (!Types_.Equals(other.Types_)) return false;
      if (!NamedMeasures.Equals(other.NamedMeasures)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (Schema.Length != 0) hash ^= Schema.GetHashCode();
      if (Note.Length != 0) hash ^= Note.GetHashCode();
      hash ^= versions_.GetHashCode();
      // An absent header adds nothing to the hash, but an empty one does: its own hash is 1, which
      // flips a bit. This matches Equals, which tells absent and empty apart.
      if (header_ != null) hash ^= Header.GetHashCode();
      if (identity_ != null) hash ^= Identity.GetHashCode();
      hash ^= sections_.GetHashCode();
      hash ^= Types_.GetHashCode();
      hash ^= NamedMeasures.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (Schema.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(Schema);
      }
      if (Note.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(Note);
      }
      // Fields are written in field-number order. Empty lists and maps write nothing, so a default
      // schema serialises to zero bytes.
      versions_.WriteTo(ref output, _repeated_versions_codec);
      if (header_ != null) {
        // A present header is written even when all its strings are empty, as tag 34 followed by
        // length 0. That keeps its presence across a round trip.
        output.WriteRawTag(34);
        output.WriteMessage(Header);
      }
      if (identity_ != null) {
        output.WriteRawTag(42);
        output.WriteMessage(Identity);
      }
      // Each section becomes its own tag-50 record. Each map entry below becomes a tag-58 or
      // tag-66 record holding key and value.
      sections_.WriteTo(ref output, _repeated_sections_codec);
      types_.WriteTo(ref output, _map_types_codec);
      namedMeasures_.WriteTo(ref output, _map_namedMeasures_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (Schema.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Schema);
      }
      if (Note.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Note);
      }
      size += versions_.CalculateSize(_repeated_versions_codec);
      if (header_ != null) {
        // One tag byte plus ComputeMessageSize, which includes the length prefix. An empty header
        // therefore costs 1 + 1 = 2 bytes.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Header);
      }
      if (identity_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Identity);
      }
      size += sections_.CalculateSize(_repeated_sections_codec);
      // Map sizes count every entry's tag, length prefix, key and value, so they grow with the
      // number of entries.
      size += types_.CalculateSize(_map_types_codec);
      size += namedMeasures_.CalculateSize(_map_namedMeasures_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(InventorySchema other) {
      if (other == null) {
        return;
      }
      if (other.Schema.Length != 0) {
        Schema = other.Schema;
      }
      if (other.Note.Length != 0) {
        Note = other.Note;
      }
      // Versions and sections from other are appended after the existing elements, so merging the
      // same message twice duplicates them.
      versions_.Add(other.versions_);
      if (other.header_ != null) {
        // Sub-messages are merged field by field rather than replaced. An empty header is created
        // first when this instance has none, so the result is present whenever other's was.
        if (header_ == null) {
          Header = new global::Caltania.Rules.V1.InventoryHeader();
        }
        Header.MergeFrom(other.Header);
      }
      if (other.identity_ != null) {
        if (identity_ == null) {
          Identity = new global::Caltania.Rules.V1.InventoryIdentity();
        }
        Identity.MergeFrom(other.Identity);
      }
      sections_.Add(other.sections_);
      // Each key from other is set here, replacing any value already stored under the same key.
      // Keys found only in this map are kept.
      types_.MergeFrom(other.types_);
      namedMeasures_.MergeFrom(other.namedMeasures_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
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
            Schema = input.ReadString();
            break;
          }
          case 18: {
            Note = input.ReadString();
            break;
          }
          case 26: {
            // AddEntriesFrom appends, so repeated occurrences of field 3 in the input accumulate
            // instead of replacing earlier ones.
            versions_.AddEntriesFrom(ref input, _repeated_versions_codec);
            break;
          }
          case 34: {
            // A second header field in the input is merged into the first rather than replacing
            // it. This follows the wire format's rule for a singular message field seen more than
            // once.
            if (header_ == null) {
              Header = new global::Caltania.Rules.V1.InventoryHeader();
            }
            input.ReadMessage(Header);
            break;
          }
          case 42: {
            if (identity_ == null) {
              Identity = new global::Caltania.Rules.V1.InventoryIdentity();
            }
            // ReadMessage reads the length prefix and parses only that many bytes into Identity,
            // so a nested end of input stops at the sub-message boundary.
            input.ReadMessage(Identity);
            break;
          }
          case 50: {
            sections_.AddEntriesFrom(ref input, _repeated_sections_codec);
            break;
          }
          case 58: {
            // Each tag-58 record carries one map entry. A key seen again overwrites the earlier
            // value.
            types_.AddEntriesFrom(ref input, _map_types_codec);
            break;
          }
          case 66: {
            namedMeasures_.AddEntriesFrom(ref input, _map_namedMeasures_codec);
            break;
          }
        }
      }
    }
  }
  #endregion
}

#endregion Designer generated code
