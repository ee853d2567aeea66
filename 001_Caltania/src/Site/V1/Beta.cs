/*
 * Defines three protobuf message classes: BetaSource holds six string fields, BetaSignupResponse
 * holds one BetaSignupStatus enum, and BetaSignupConfig holds two strings and two repeated string
 * lists. Each class has a static parser and a descriptor lookup, setters that reject null,
 * value-based equality and hashing, and a binary round trip through InternalWriteTo, CalculateSize
 * and InternalMergeFrom. Writing skips any field still at its default (empty string, Unspecified
 * or empty list) and emits the rest in ascending field-number order. Parsing dispatches on the raw
 * tag and keeps unrecognized fields in _unknownFields, so they are written back out unchanged.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Caltania.Site.V1 {


  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class BetaSource : pb::IMessage<BetaSource>, pb::IBufferMessage {
    /// <summary>
    /// The parser creates each message through this factory, so every parse starts from a fresh
    /// BetaSource with all fields empty before InternalMergeFrom fills them in.
    /// </summary>
    private static readonly pb::MessageParser<BetaSource> _parser = new pb::MessageParser<BetaSource>(() => new BetaSource());
    /// <summary>
    /// Holds fields read from the wire whose tags this class does not recognize. It stays null
    /// until the first such field arrives, which is why every use below either checks for null or
    /// passes it to an UnknownFieldSet helper that takes null.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;



    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pb::MessageParser<BetaSource> Parser { get { return _parser; } }

    /// <summary>
    /// Reads entry 2 of BetaReflection's message type list. The index has to match this message's
    /// position in that list; BetaSignupResponse and BetaSignupConfig use 3 and 4 the same way.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Caltania.Site.V1.BetaReflection.Descriptor.MessageTypes[2]; }
    }

    /// <summary>
    /// Explicit interface member, so code that holds only an IMessage reaches the same static
    /// descriptor.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    /// <summary>Field number for the "utm_source" field.</summary>
    public const int UtmSourceFieldNumber = 1;
    /// <summary>
    /// All six string fields start as the empty string, not null, so Equals, GetHashCode and the
    /// writers can call Length and compare without null checks.
    /// </summary>
    private string utmSource_ = "";

    /// <summary>Field number for the "utm_medium" field.</summary>
    public const int UtmMediumFieldNumber = 2;
    private string utmMedium_ = "";

    /// <summary>Field number for the "utm_campaign" field.</summary>
    public const int UtmCampaignFieldNumber = 3;
    private string utmCampaign_ = "";

    /// <summary>Field number for the "utm_content" field.</summary>
    public const int UtmContentFieldNumber = 4;
    private string utmContent_ = "";

    /// <summary>Field number for the "utm_term" field.</summary>
    public const int UtmTermFieldNumber = 5;
    private string utmTerm_ = "";

    /// <summary>Field number for the "msg" field.</summary>
    public const int MsgFieldNumber = 6;
    private string msg_ = "";

    /// <summary>
    /// The constructor runs the OnConstruction hook. The copy constructor chains here through
    /// this(), so the hook runs for copies too, before any field is copied.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public BetaSource() {
      OnConstruction();
    }

    /// <summary>
    /// Partial hook with no body in this part of the class. If no other part implements it, C#
    /// drops the call entirely.
    /// </summary>
    partial void OnConstruction();

    /// <summary>
    /// Strings are assigned by reference, which is enough because .NET strings are immutable.
    /// Unknown fields are cloned so the copy and the original never share one set.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public BetaSource(BetaSource other) : this() {
      utmSource_ = other.utmSource_;
      utmMedium_ = other.utmMedium_;
      utmCampaign_ = other.utmCampaign_;
      utmContent_ = other.utmContent_;
      utmTerm_ = other.utmTerm_;
      msg_ = other.msg_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    /// <summary>
    /// Returns an independent copy built by the copy constructor; later changes to either message
    /// do not show up in the other.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public BetaSource Clone() {
      return new BetaSource(this);
    }

    /// <summary>
    /// The setter goes through CheckNotNull, which throws ArgumentNullException on null and keeps
    /// the non-null invariant. Assigning "" is allowed and returns the field to its default, so it
    /// is then left out of the output. The other five string properties follow the same rule.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public string UtmSource {
      get { return utmSource_; }
      set {
        utmSource_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public string UtmMedium {
      get { return utmMedium_; }
      set {
        utmMedium_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public string UtmCampaign {
      get { return utmCampaign_; }
      set {
        utmCampaign_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public string UtmContent {
      get { return utmContent_; }
      set {
        utmContent_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public string UtmTerm {
      get { return utmTerm_; }
      set {
        utmTerm_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public string Msg {
      get { return msg_; }
      set {
        msg_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>
    /// The as cast gives null for any non-BetaSource argument, so the typed overload's null check
    /// returns false for it.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as BetaSource);
    }

    /// <summary>
    /// Compares the six strings in field-number order with ordinal == and then the unknown fields.
    /// Two messages decoded from bytes in different field order still compare equal when their
    /// values match.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Equals(BetaSource other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (UtmSource != other.UtmSource) return false;
      if (UtmMedium != other.UtmMedium) return false;
      if (UtmCampaign != other.UtmCampaign) return false;
      if (UtmContent != other.UtmContent) return false;
      if (UtmTerm != other.UtmTerm) return false;
      if (Msg != other.Msg) return false;
      // The static object.Equals treats two null sets as equal, so messages without unknown fields
      // compare equal at this step.
      return Equals(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Starts at 1 and XORs in the hash of each non-empty string, then the unknown fields. Empty
    /// strings are skipped, matching the writers that treat them as absent. XOR ignores order, so
    /// swapped values (UtmSource "a", UtmMedium "b" against the reverse) hash alike while Equals is
    /// false, which hash codes allow.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (UtmSource.Length != 0) hash ^= UtmSource.GetHashCode();
      if (UtmMedium.Length != 0) hash ^= UtmMedium.GetHashCode();
      if (UtmCampaign.Length != 0) hash ^= UtmCampaign.GetHashCode();
      if (UtmContent.Length != 0) hash ^= UtmContent.GetHashCode();
      if (UtmTerm.Length != 0) hash ^= UtmTerm.GetHashCode();
      if (Msg.Length != 0) hash ^= Msg.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    /// <summary>
    /// Renders the message as JSON through JsonFormatter.ToDiagnosticString. The DebuggerDisplay
    /// attribute on the class shows this same text.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    /// <summary>
    /// Hands the stream to WriteRawMessage, which calls back into InternalWriteTo below through
    /// IBufferMessage, where the actual encoding happens.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }
    /// <summary>
    /// Writes each non-empty string as one tag byte followed by a length-prefixed UTF-8 value. A
    /// tag is the field number shifted left 3 bits ORed with wire type 2 (length-delimited): field
    /// 1 gives 8|2 = 10 and field 6 gives 48|2 = 50. For example, UtmSource "ab" becomes bytes 10,
    /// 2 and then the two characters.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (UtmSource.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(UtmSource);
      }
      if (UtmMedium.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(UtmMedium);
      }
      if (UtmCampaign.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(UtmCampaign);
      }
      if (UtmContent.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(UtmContent);
      }
      if (UtmTerm.Length != 0) {
        output.WriteRawTag(42);
        output.WriteString(UtmTerm);
      }
      if (Msg.Length != 0) {
        output.WriteRawTag(50);
        output.WriteString(Msg);
      }
      // Unknown fields go last, so bytes this class could not interpret survive a read-then-write
      // round trip.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    /// <summary>
    /// Must agree byte for byte with InternalWriteTo; changing a field in one means changing the
    /// other. Each present string costs 1 tag byte, since every tag here is below 128 and fits one
    /// varint byte, plus ComputeStringSize, which counts the length prefix and the UTF-8 bytes.
    /// "abc" therefore costs 1 + 1 + 3 = 5.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (UtmSource.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(UtmSource);
      }
      if (UtmMedium.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(UtmMedium);
      }
      if (UtmCampaign.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(UtmCampaign);
      }
      if (UtmContent.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(UtmContent);
      }
      if (UtmTerm.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(UtmTerm);
      }
      if (Msg.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Msg);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>
    /// Null other is a no-op. Each non-empty field in other overwrites ours, and an empty one
    /// leaves ours alone. If this has UtmSource "x" and other has UtmSource "" and UtmMedium "y",
    /// the result has UtmSource "x" and UtmMedium "y". Unknown fields from both sides are combined.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(BetaSource other) {
      if (other == null) {
        return;
      }
      if (other.UtmSource.Length != 0) {
        UtmSource = other.UtmSource;
      }
      if (other.UtmMedium.Length != 0) {
        UtmMedium = other.UtmMedium;
      }
      if (other.UtmCampaign.Length != 0) {
        UtmCampaign = other.UtmCampaign;
      }
      if (other.UtmContent.Length != 0) {
        UtmContent = other.UtmContent;
      }
      if (other.UtmTerm.Length != 0) {
        UtmTerm = other.UtmTerm;
      }
      if (other.Msg.Length != 0) {
        Msg = other.Msg;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Delegates to ReadRawMessage, which calls InternalMergeFrom. Values read are merged into the
    /// current ones; nothing is cleared first.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }
    /// <summary>
    /// Reads tags until ReadTag returns 0 at the end of input or at the current length limit. A
    /// repeated tag for the same field overwrites the earlier value, so the last one wins.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      // Wire type 4 in the low three bits marks an end-group. Returning here leaves that tag for
      // whichever reader opened the group.
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          // Any other tag lands here, including a known field number sent with another wire type.
          // For example, field 1 sent as a varint has tag 8, not 10, so it goes to _unknownFields
          // instead of UtmSource.
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            // Assigning through the property keeps the non-null check on every parsed value.
            UtmSource = input.ReadString();
            break;
          }
          case 18: {
            UtmMedium = input.ReadString();
            break;
          }
          case 26: {
            UtmCampaign = input.ReadString();
            break;
          }
          case 34: {
            UtmContent = input.ReadString();
            break;
          }
          case 42: {
            UtmTerm = input.ReadString();
            break;
          }
          case 50: {
            Msg = input.ReadString();
            break;
          }
        }
      }
    }
  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class BetaSignupResponse : pb::IMessage<BetaSignupResponse>, pb::IBufferMessage {
    /// <summary>
    /// Each parse starts from a fresh BetaSignupResponse whose Status is Unspecified.
    /// </summary>
    private static readonly pb::MessageParser<BetaSignupResponse> _parser = new pb::MessageParser<BetaSignupResponse>(() => new BetaSignupResponse());
    private pb::UnknownFieldSet _unknownFields;



    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pb::MessageParser<BetaSignupResponse> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Entry 3 of BetaReflection's message type list; the index must match this message's
      // position there.
      get { return global::Caltania.Site.V1.BetaReflection.Descriptor.MessageTypes[3]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    /// <summary>Field number for the "status" field.</summary>
    public const int StatusFieldNumber = 1;
    /// <summary>
    /// Unspecified is the default and counts as not set. It is never written, never hashed, and
    /// never merged over an existing value.
    /// </summary>
    private global::Caltania.Site.V1.BetaSignupStatus status_ = global::Caltania.Site.V1.BetaSignupStatus.Unspecified;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public BetaSignupResponse() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public BetaSignupResponse(BetaSignupResponse other) : this() {
      // The enum is a value type, so assigning it copies it. Only the unknown fields need an
      // explicit clone.
      status_ = other.status_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public BetaSignupResponse Clone() {
      return new BetaSignupResponse(this);
    }

    /// <summary>
    /// The setter has no null check because an enum cannot be null. Any int cast to
    /// BetaSignupStatus is accepted, including numbers with no named member.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public global::Caltania.Site.V1.BetaSignupStatus Status {
      get { return status_; }
      set {
        status_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as BetaSignupResponse);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Equals(BetaSignupResponse other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Enums compare by their underlying numbers, so unnamed values still compare correctly.
      if (Status != other.Status) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      // Only a set Status affects the hash, matching the writer, which skips Unspecified.
      if (Status != global::Caltania.Site.V1.BetaSignupStatus.Unspecified) hash ^= Status.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }
    /// <summary>
    /// Status is written under tag 8, which is field 1 with wire type 0 (varint): (1 &lt;&lt; 3) |
    /// 0 = 8. The enum's int value follows as a varint, so a value of 2 becomes bytes 8, 2.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (Status != global::Caltania.Site.V1.BetaSignupStatus.Unspecified) {
        output.WriteRawTag(8);
        output.WriteEnum((int) Status);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    /// <summary>
    /// A set Status costs 1 tag byte plus ComputeEnumSize. Any value from 0 to 127 takes one varint
    /// byte, for 2 bytes in total.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (Status != global::Caltania.Site.V1.BetaSignupStatus.Unspecified) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Status);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>
    /// A set Status in other overwrites ours. Because Unspecified is skipped, a merge can never
    /// reset Status back to Unspecified.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(BetaSignupResponse other) {
      if (other == null) {
        return;
      }
      if (other.Status != global::Caltania.Site.V1.BetaSignupStatus.Unspecified) {
        Status = other.Status;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }
    /// <summary>
    /// Same read loop as BetaSource. Unrecognized tags and end-group handling behave as they do
    /// there.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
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
          case 8: {
            // The cast does not check the number against named members, so an unnamed value read
            // from the wire is kept as its number and written back unchanged.
            Status = (global::Caltania.Site.V1.BetaSignupStatus) input.ReadEnum();
            break;
          }
        }
      }
    }
  }

  /// <summary>
  /// Signup
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class BetaSignupConfig : pb::IMessage<BetaSignupConfig>, pb::IBufferMessage {
    /// <summary>
    /// Each parse starts from a fresh BetaSignupConfig with empty strings and empty lists.
    /// </summary>
    private static readonly pb::MessageParser<BetaSignupConfig> _parser = new pb::MessageParser<BetaSignupConfig>(() => new BetaSignupConfig());
    private pb::UnknownFieldSet _unknownFields;



    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pb::MessageParser<BetaSignupConfig> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Entry 4 of BetaReflection's message type list; the index must match this message's
      // position there.
      get { return global::Caltania.Site.V1.BetaReflection.Descriptor.MessageTypes[4]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    /// <summary>Field number for the "bot_script" field.</summary>
    public const int BotScriptFieldNumber = 1;
    /// <summary>
    /// Both string fields start as "" for the same null-free handling as in BetaSource.
    /// </summary>
    private string botScript_ = "";

    /// <summary>Field number for the "bot_site_key" field.</summary>
    public const int BotSiteKeyFieldNumber = 2;
    private string botSiteKey_ = "";

    /// <summary>Field number for the "products" field.</summary>
    public const int ProductsFieldNumber = 3;
    /// <summary>
    /// The codec carries tag 26, which is field 3 with wire type 2. Every element gets its own tag,
    /// so ["a","bc"] is written as 26,1,'a',26,2,'b','c'.
    /// </summary>
    private static readonly pb::FieldCodec<string> _repeated_products_codec
        = pb::FieldCodec.ForString(26);
    /// <summary>
    /// Readonly and exposed only through a getter. Callers change the list in place and never
    /// replace it, though the copy constructor may still assign it.
    /// </summary>
    private readonly pbc::RepeatedField<string> products_ = new pbc::RepeatedField<string>();

    /// <summary>Field number for the "modules" field.</summary>
    public const int ModulesFieldNumber = 4;
    /// <summary>
    /// Tag 34 is field 4 with wire type 2, encoded one tag per element exactly as products are.
    /// </summary>
    private static readonly pb::FieldCodec<string> _repeated_modules_codec
        = pb::FieldCodec.ForString(34);
    private readonly pbc::RepeatedField<string> modules_ = new pbc::RepeatedField<string>();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public BetaSignupConfig() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public BetaSignupConfig(BetaSignupConfig other) : this() {
      botScript_ = other.botScript_;
      botSiteKey_ = other.botSiteKey_;
      // Both lists are cloned so the copy and the original do not share list instances.
      products_ = other.products_.Clone();
      modules_ = other.modules_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public BetaSignupConfig Clone() {
      return new BetaSignupConfig(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public string BotScript {
      get { return botScript_; }
      set {
        botScript_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public string BotSiteKey {
      get { return botSiteKey_; }
      set {
        botSiteKey_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>
    /// No setter. Callers add to or clear the returned RepeatedField, which throws on null
    /// elements, so the lists never hold null.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public pbc::RepeatedField<string> Products {
      get { return products_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public pbc::RepeatedField<string> Modules {
      get { return modules_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as BetaSignupConfig);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Equals(BetaSignupConfig other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (BotScript != other.BotScript) return false;
      if (BotSiteKey != other.BotSiteKey) return false;
      // RepeatedField equality checks count and elements in order, so ["a","b"] and ["b","a"] are
      // not equal.
      if(!products_.Equals(other.products_)) return false;
      if(!modules_.Equals(other.modules_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (BotScript.Length != 0) hash ^= BotScript.GetHashCode();
      if (BotSiteKey.Length != 0) hash ^= BotSiteKey.GetHashCode();
      // Both lists always feed the hash, even when empty. The result stays consistent with Equals
      // because equal lists hash equally.
      hash ^= products_.GetHashCode();
      hash ^= modules_.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (BotScript.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(BotScript);
      }
      if (BotSiteKey.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(BotSiteKey);
      }
      // Each list writes all its elements in order with the codec's tag and writes nothing when
      // empty. Products come before modules, in field-number order.
      products_.WriteTo(ref output, _repeated_products_codec);
      modules_.WriteTo(ref output, _repeated_modules_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (BotScript.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(BotScript);
      }
      if (BotSiteKey.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(BotSiteKey);
      }
      // Each list's size is the per-element sum of 1 tag byte plus ComputeStringSize. For
      // ["a","bc"] that is (1+1+1) + (1+1+2) = 7.
      size += products_.CalculateSize(_repeated_products_codec);
      size += modules_.CalculateSize(_repeated_modules_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>
    /// Strings follow the usual rule: non-empty values in other overwrite ours. Lists are appended,
    /// not replaced: ours ["a"] merged with other ["b"] gives ["a","b"]. Merging the same message
    /// twice therefore duplicates entries.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(BetaSignupConfig other) {
      if (other == null) {
        return;
      }
      if (other.BotScript.Length != 0) {
        BotScript = other.BotScript;
      }
      if (other.BotSiteKey.Length != 0) {
        BotSiteKey = other.BotSiteKey;
      }
      products_.Add(other.products_);
      modules_.Add(other.modules_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      // Same read loop as BetaSource. Every occurrence of tag 26 or 34 appends to its list, so
      // parsing into a message that already has entries extends those lists.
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
            BotScript = input.ReadString();
            break;
          }
          case 18: {
            BotSiteKey = input.ReadString();
            break;
          }
          case 26: {
            // AddEntriesFrom reads the string at the current tag and adds it. The codec's tag must
            // equal the case label, or elements would not be matched.
            products_.AddEntriesFrom(ref input, _repeated_products_codec);
            break;
          }
          case 34: {
            modules_.AddEntriesFrom(ref input, _repeated_modules_codec);
            break;
          }
        }
      }
    }
  }

}

#endregion Designer generated code
