/*
 * Defines two protobuf messages for the rules schema. NormRequirement holds seven
 * implicit-presence fields (six strings and a binding flag) and one note with explicit presence.
 * NormDocuments holds schema and registry strings plus an ordered list of NormDocument messages.
 * Each type is read through its static Parser, which creates an empty instance and runs
 * InternalMergeFrom, dispatching on each raw tag. It is written through InternalWriteTo in
 * field-number order, and CalculateSize must count exactly the bytes that method emits. Tags the
 * switch does not know are kept in _unknownFields and written back after the known fields, so a
 * parse-then-write round trip keeps them.
 */
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
namespace Caltania.Rules.V1 {
  /// <summary>
  /// caltania.rules.v1.NormRequirement
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class NormRequirement : pb::IMessage<NormRequirement>, pb::IBufferMessage {
    /// <summary>
    /// Every parse starts from a fresh, empty NormRequirement, so fields absent from the input keep
    /// their defaults of "" and false.
    /// </summary>
    private static readonly pb::MessageParser<NormRequirement> _parser = new pb::MessageParser<NormRequirement>(() => new NormRequirement());
    /// <summary>
    /// Stays null until an unrecognised tag is read or merged in. Equals, GetHashCode,
    /// CalculateSize and InternalWriteTo all check for null before using it.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    /// <summary>
    /// Raw tags below are the field number shifted left three bits plus the wire type, with 2 for
    /// length-delimited strings. Field 1 becomes tag 10 and field 7 becomes (7 &lt;&lt; 3) | 2 =
    /// 58.
    /// </summary>
    public const int KeyFieldNumber = 1;
    private string key_ = "";

    public const int DocumentFieldNumber = 2;
    private string document_ = "";

    public const int EditionFieldNumber = 3;
    private string edition_ = "";

    public const int ClauseFieldNumber = 4;
    private string clause_ = "";

    public const int BindingFieldNumber = 5;
    /// <summary>
    /// A varint field with wire type 0, so field 5 gives tag (5 &lt;&lt; 3) | 0 = 40.
    /// </summary>
    private bool binding_;

    public const int QuoteFieldNumber = 6;
    private string quote_ = "";

    public const int QuoteSha256FieldNumber = 7;
    private string quoteSha256_ = "";

    public const int NoteFieldNumber = 8;
    private static readonly string NoteDefaultValue = "";

    /// <summary>
    /// Null means the note is unset, which is distinct from a note set to "". HasNote, ClearNote
    /// and the write path depend on that difference.
    /// </summary>
    private string note_;

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<NormRequirement> Parser { get { return _parser; } }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // The index must match this message's position in the MarketReflection file descriptor's
      // list of message types.
      get { return global::Caltania.Rules.V1.MarketReflection.Descriptor.MessageTypes[23]; }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public NormRequirement() {
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public NormRequirement(NormRequirement other) : this() {
      // Strings are immutable, so copying references gives an independent copy. note_ is copied as
      // it stands, including null, so the clone keeps the same note presence.
      key_ = other.key_;
      document_ = other.document_;
      edition_ = other.edition_;
      clause_ = other.clause_;
      binding_ = other.binding_;
      quote_ = other.quote_;
      quoteSha256_ = other.quoteSha256_;
      note_ = other.note_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public NormRequirement Clone() {
      return new NormRequirement(this);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Key {
      get { return key_; }
      set {
        // CheckNotNull throws ArgumentNullException on null. To empty a field, assign "".
        key_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Document {
      get { return document_; }
      set {
        document_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Edition {
      get { return edition_; }
      set {
        edition_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Clause {
      get { return clause_; }
      set {
        clause_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Binding {
      get { return binding_; }
      set {
        binding_ = value;
      }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Quote {
      get { return quote_; }
      set {
        quote_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string QuoteSha256 {
      get { return quoteSha256_; }
      set {
        quoteSha256_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Note {
      // An unset note reads as "", so HasNote is the only way to tell unset from set-to-empty.
      get { return note_ ?? NoteDefaultValue; }
      set {
        note_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }
    /// <summary>Gets whether the note field is set</summary>

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool HasNote {
      get { return note_ != null; }
    }
    /// <summary>Clears the value of the note field</summary>

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void ClearNote() {
      // After this call HasNote is false, and InternalWriteTo and CalculateSize skip field 8
      // entirely.
      note_ = null;
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as NormRequirement);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(NormRequirement other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Strings compare by ordinal value. Note is compared through its getter, so an unset note
      // takes part as "". Unknown fields are compared last by the static Equals, which accepts
      // nulls on either side.
      if (Key != other.Key) return false;
      if (Document != other.Document) return false;
      if (Edition != other.Edition) return false;
      if (Clause != other.Clause) return false;
      if (Binding != other.Binding) return false;
      if (Quote != other.Quote) return false;
      if (QuoteSha256 != other.QuoteSha256) return false;
      if (Note != other.Note) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // The hash starts at 1 and XORs in only fields that differ from their default. A message
      // whose only non-default field is Binding = true hashes to 1 ^ true.GetHashCode().
      int hash = 1;
      if (Key.Length != 0) hash ^= Key.GetHashCode();
      if (Document.Length != 0) hash ^= Document.GetHashCode();
      if (Edition.Length != 0) hash ^= Edition.GetHashCode();
      if (Clause.Length != 0) hash ^= Clause.GetHashCode();
      if (Binding != false) hash ^= Binding.GetHashCode();
      if (Quote.Length != 0) hash ^= Quote.GetHashCode();
      if (QuoteSha256.Length != 0) hash ^= QuoteSha256.GetHashCode();
      if (HasNote) hash ^= Note.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      // WriteRawMessage calls back into InternalWriteTo below through the IBufferMessage
      // interface.
      output.WriteRawMessage(this);
    }
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Each field is written as its one-byte tag followed by its value, in ascending field order.
      // Empty strings and false are skipped, so an all-default message with no unknown fields
      // serializes to zero bytes.
      if (Key.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(Key);
      }
      if (Document.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(Document);
      }
      if (Edition.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(Edition);
      }
      if (Clause.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(Clause);
      }
      if (Binding != false) {
        output.WriteRawTag(40);
        output.WriteBool(Binding);
      }
      if (Quote.Length != 0) {
        output.WriteRawTag(50);
        output.WriteString(Quote);
      }
      if (QuoteSha256.Length != 0) {
        output.WriteRawTag(58);
        output.WriteString(QuoteSha256);
      }
      // Unlike the other strings, the note is written whenever it is set. A note set to "" emits
      // tag 66 followed by a zero length byte.
      if (HasNote) {
        output.WriteRawTag(66);
        output.WriteString(Note);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      // The total must equal what InternalWriteTo emits. Every tag here is below 16, so it fits in
      // one byte, which is the leading 1. ComputeStringSize adds the varint length prefix and the
      // UTF-8 bytes, so Key "abc" adds 1 + (1 + 3) = 5.
      int size = 0;
      if (Key.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Key);
      }
      if (Document.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Document);
      }
      if (Edition.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Edition);
      }
      if (Clause.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Clause);
      }
      if (Binding != false) {
        // One tag byte plus the single varint byte that encodes true.
        size += 1 + 1;
      }
      if (Quote.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Quote);
      }
      if (QuoteSha256.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(QuoteSha256);
      }
      if (HasNote) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Note);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(NormRequirement other) {
      // Merging from null changes nothing.
      if (other == null) {
        return;
      }
      // Only non-default values overwrite, so a merge cannot reset a string to "" or Binding to
      // false. Note is the exception and is copied whenever the source has it set, even as "".
      if (other.Key.Length != 0) {
        Key = other.Key;
      }
      if (other.Document.Length != 0) {
        Document = other.Document;
      }
      if (other.Edition.Length != 0) {
        Edition = other.Edition;
      }
      if (other.Clause.Length != 0) {
        Clause = other.Clause;
      }
      if (other.Binding != false) {
        Binding = other.Binding;
      }
      if (other.Quote.Length != 0) {
        Quote = other.Quote;
      }
      if (other.QuoteSha256.Length != 0) {
        QuoteSha256 = other.QuoteSha256;
      }
      if (other.HasNote) {
        Note = other.Note;
      }
      // Unknown fields from both messages are combined rather than replaced.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 when the input or the current length-limited message is exhausted, which
      // ends the loop.
      while ((tag = input.ReadTag()) != 0) {
      // The low three bits of a tag carry the wire type.
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            // Any unlisted tag is stored here rather than rejected. That includes a known field
            // number arriving with another wire type, such as field 1 as a varint (tag 8).
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            // If a tag appears twice, the later value overwrites the earlier one, so the last
            // occurrence wins.
            Key = input.ReadString();
            break;
          }
          case 18: {
            Document = input.ReadString();
            break;
          }
          case 26: {
            Edition = input.ReadString();
            break;
          }
          case 34: {
            Clause = input.ReadString();
            break;
          }
          case 40: {
            // ReadBool yields true for any nonzero varint.
            Binding = input.ReadBool();
            break;
          }
          case 50: {
            Quote = input.ReadString();
            break;
          }
          case 58: {
            QuoteSha256 = input.ReadString();
            break;
          }
          case 66: {
            // Assigning through the property marks the note as present, even when the string read
            // is empty.
            Note = input.ReadString();
            break;
          }
        }
      }
    }
  }

  /// <summary>
  /// caltania.rules.v1.NormDocuments
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class NormDocuments : pb::IMessage<NormDocuments>, pb::IBufferMessage {
    /// <summary>
    /// Every parse starts from a fresh NormDocuments with an empty Documents list.
    /// </summary>
    private static readonly pb::MessageParser<NormDocuments> _parser = new pb::MessageParser<NormDocuments>(() => new NormDocuments());
    private pb::UnknownFieldSet _unknownFields;

    public const int SchemaFieldNumber = 1;
    private string schema_ = "";

    public const int RegistryFieldNumber = 2;
    private string registry_ = "";

    public const int DocumentsFieldNumber = 3;
    /// <summary>
    /// Field 3 as a length-delimited message gives tag (3 &lt;&lt; 3) | 2 = 26. The codec writes
    /// each element as its own tag-26 entry, and NormDocument.Parser reads each one back.
    /// </summary>
    private static readonly pb::FieldCodec<global::Caltania.Rules.V1.NormDocument> _repeated_documents_codec
        = pb::FieldCodec.ForMessage(26, global::Caltania.Rules.V1.NormDocument.Parser);
    /// <summary>
    /// The field is readonly, so callers change the list through Documents but cannot swap it. The
    /// copy constructor is the only place that assigns it.
    /// </summary>
    private readonly pbc::RepeatedField<global::Caltania.Rules.V1.NormDocument> documents_ = new pbc::RepeatedField<global::Caltania.Rules.V1.NormDocument>();

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<NormDocuments> Parser { get { return _parser; } }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // The index must match this message's position in the MarketReflection file descriptor's
      // list of message types. It follows NormRequirement at 23.
      get { return global::Caltania.Rules.V1.MarketReflection.Descriptor.MessageTypes[24]; }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public NormDocuments() {
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public NormDocuments(NormDocuments other) : this() {
      schema_ = other.schema_;
      registry_ = other.registry_;
      // Cloning the RepeatedField gives the copy its own list, so adding or removing entries in
      // one does not change the other.
      documents_ = other.documents_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public NormDocuments Clone() {
      return new NormDocuments(this);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Schema {
      get { return schema_; }
      set {
        schema_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Registry {
      get { return registry_; }
      set {
        registry_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<global::Caltania.Rules.V1.NormDocument> Documents {
      // There is no setter. To replace the contents, call Clear on the list and then Add.
      get { return documents_; }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as NormDocuments);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(NormDocuments other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Schema != other.Schema) return false;
      if (Registry != other.Registry) return false;
      // The lists are compared element by element in order, so the same documents in a different
      // order are not equal.
      if(!documents_.Equals(other.documents_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (Schema.Length != 0) hash ^= Schema.GetHashCode();
      if (Registry.Length != 0) hash ^= Registry.GetHashCode();
      // The list hash is always mixed in, including for an empty list.
      hash ^= documents_.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (Schema.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(Schema);
      }
      if (Registry.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(Registry);
      }
      // Writes one tag-26 entry per document, after Schema and Registry, and writes nothing when
      // the list is empty.
      documents_.WriteTo(ref output, _repeated_documents_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (Schema.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Schema);
      }
      if (Registry.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Registry);
      }
      // Adds each element's tag byte, length prefix and encoded body, matching what
      // documents_.WriteTo emits.
      size += documents_.CalculateSize(_repeated_documents_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(NormDocuments other) {
      if (other == null) {
        return;
      }
      // Only non-empty strings overwrite, so a merge never clears Schema or Registry.
      if (other.Schema.Length != 0) {
        Schema = other.Schema;
      }
      if (other.Registry.Length != 0) {
        Registry = other.Registry;
      }
      // The other message's documents are appended, not swapped in, so merging the same source
      // twice leaves its documents in the list twice.
      documents_.Add(other.documents_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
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
            Registry = input.ReadString();
            break;
          }
          case 26: {
            // Each tag-26 entry appends one parsed NormDocument. Documents therefore accumulate in
            // the order they appear on the wire, and entries interleaved with other fields are
            // still collected.
            documents_.AddEntriesFrom(ref input, _repeated_documents_codec);
            break;
          }
        }
      }
    }
  }
}
