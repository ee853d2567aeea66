using Google.Protobuf;
using Google.Protobuf.Collections;
using pb = global::Google.Protobuf;

namespace Caltania.Rules.V1;

[System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
public sealed class NormDocument : pb::IMessage<NormDocument>
    , pb::IBufferMessage
{
    private UnknownFieldSet _unknownFields;

    private static readonly MessageParser<NormDocument> _parser = new MessageParser<NormDocument>(() => new NormDocument());

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static MessageParser<NormDocument> Parser { get { return _parser; } }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static Google.Protobuf.Reflection.MessageDescriptor Descriptor { get { return MarketReflection.Descriptor.MessageTypes[25]; } }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    Google.Protobuf.Reflection.MessageDescriptor pb::IMessage.Descriptor {
        get { return Descriptor; }
    }

    private string code_ = string.Empty;
    private string title_ = string.Empty;
    private string language_ = string.Empty;
    private string inForceFrom_ = string.Empty;
    private static readonly string repealedOnDefaultValue = string.Empty;

    private string? repealedOn_;
    private static readonly string replacedByDefaultValue = string.Empty;

    private string? replacedBy_;
    private bool requisitesOnly_;
    private bool advisory_;
    private readonly RepeatedField<NormEdition> editions_ = new RepeatedField<NormEdition>();
    private AmendmentCheck? amendmentsChecked_;

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public NormDocument() {
    }
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public NormDocument(NormDocument other) : this() {
        code_ = other.code_;
        title_ = other.title_;
        language_ = other.language_;
        inForceFrom_ = other.inForceFrom_;
        repealedOn_ = other.repealedOn_;
        replacedBy_ = other.replacedBy_;
        requisitesOnly_ = other.requisitesOnly_;
        advisory_ = other.advisory_;
        editions_ = other.editions_.Clone();
        amendmentsChecked_ = other.amendmentsChecked_ != null ? other.amendmentsChecked_.Clone() : null;
        _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public NormDocument Clone() {
        return new NormDocument(this);
    }

    /// <summary>Field number for the "code" field.</summary>
    public const int CodeFieldNumber = 1;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Code {
        get { return code_; }
        set {
            code_ = ProtoPreconditions.CheckNotNull(value, nameof(value));
        }
    }

    /// <summary>Field number for the "title" field.</summary>
    public const int TitleFieldNumber = 2;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Title {
        get { return title_; }
        set {
            title_ = ProtoPreconditions.CheckNotNull(value, nameof(value));
        }
    }

    /// <summary>Field number for the "language" field.</summary>
    public const int LanguageFieldNumber = 3;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Language {
        get { return language_; }
        set {
            language_ = ProtoPreconditions.CheckNotNull(value, nameof(value));
        }
    }

    /// <summary>Field number for the "in_force_from" field.</summary>
    public const int InForceFromFieldNumber = 4;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string InForceFrom {
        get { return inForceFrom_; }
        set {
            inForceFrom_ = ProtoPreconditions.CheckNotNull(value, nameof(value));
        }
    }

    /// <summary>Field number for the "repealed_on" field.</summary>
    public const int RepealedOnFieldNumber = 5;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string RepealedOn {
        get { return repealedOn_ ?? repealedOnDefaultValue; }
        set {
            repealedOn_ = ProtoPreconditions.CheckNotNull(value, nameof(value));
        }
    }
    /// <summary>Gets whether the "repealed_on" field is set</summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasRepealedOn {
        get { return repealedOn_ != null; }
    }
    /// <summary>Clears the value of the "repealed_on" field</summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearRepealedOn() {
        repealedOn_ = null;
    }

    /// <summary>Field number for the "replaced_by" field.</summary>
    public const int ReplacedByFieldNumber = 6;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ReplacedBy {
        get { return replacedBy_ ?? replacedByDefaultValue; }
        set {
            replacedBy_ = ProtoPreconditions.CheckNotNull(value, nameof(value));
        }
    }
    /// <summary>Gets whether the "replaced_by" field is set</summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasReplacedBy {
        get { return replacedBy_ != null; }
    }
    /// <summary>Clears the value of the "replaced_by" field</summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearReplacedBy() {
        replacedBy_ = null;
    }

    /// <summary>Field number for the "requisites_only" field.</summary>
    public const int RequisitesOnlyFieldNumber = 7;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool RequisitesOnly {
        get { return requisitesOnly_; }
        set {
            requisitesOnly_ = value;
        }
    }

    /// <summary>Field number for the "advisory" field.</summary>
    public const int AdvisoryFieldNumber = 8;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Advisory {
        get { return advisory_; }
        set {
            advisory_ = value;
        }
    }

    /// <summary>Field number for the "editions" field.</summary>
    public const int EditionsFieldNumber = 9;
    private static readonly FieldCodec<NormEdition> _repeated_editions_codec
        = FieldCodec.ForMessage(74, Caltania.Rules.V1.NormEdition.Parser);
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RepeatedField<NormEdition> Editions {
        get { return editions_; }
    }

    /// <summary>Field number for the "amendments_checked" field.</summary>
    public const int AmendmentsCheckedFieldNumber = 10;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public AmendmentCheck AmendmentsChecked {
        get { return amendmentsChecked_; }
        set {
            amendmentsChecked_ = value;
        }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
        return Equals(other as NormDocument);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(NormDocument other) {
        if (ReferenceEquals(other, null)) {
            return false;
        }
        if (ReferenceEquals(other, this)) {
            return true;
        }
        if (Code != other.Code) return false;
        if (Title != other.Title) return false;
        if (Language != other.Language) return false;
        if (InForceFrom != other.InForceFrom) return false;
        if (RepealedOn != other.RepealedOn) return false;
        if (ReplacedBy != other.ReplacedBy) return false;
        if (RequisitesOnly != other.RequisitesOnly) return false;
        if (Advisory != other.Advisory) return false;
        if(!editions_.Equals(other.editions_)) return false;
        if (!object.Equals(AmendmentsChecked, other.AmendmentsChecked)) return false;
        return Equals(_unknownFields, other._unknownFields);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
        int hash = 1;
        if (Code.Length != 0) hash ^= Code.GetHashCode();
        if (Title.Length != 0) hash ^= Title.GetHashCode();
        if (Language.Length != 0) hash ^= Language.GetHashCode();
        if (InForceFrom.Length != 0) hash ^= InForceFrom.GetHashCode();
        if (HasRepealedOn) hash ^= RepealedOn.GetHashCode();
        if (HasReplacedBy) hash ^= ReplacedBy.GetHashCode();
        if (RequisitesOnly != false) hash ^= RequisitesOnly.GetHashCode();
        if (Advisory != false) hash ^= Advisory.GetHashCode();
        hash ^= editions_.GetHashCode();
        if (amendmentsChecked_ != null) hash ^= AmendmentsChecked.GetHashCode();
        if (_unknownFields != null) {
            hash ^= _unknownFields.GetHashCode();
        }
        return hash;
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
        return JsonFormatter.ToDiagnosticString(this);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
        if (Code.Length != 0) {
            output.WriteRawTag(10);
            output.WriteString(Code);
        }
        if (Title.Length != 0) {
            output.WriteRawTag(18);
            output.WriteString(Title);
        }
        if (Language.Length != 0) {
            output.WriteRawTag(26);
            output.WriteString(Language);
        }
        if (InForceFrom.Length != 0) {
            output.WriteRawTag(34);
            output.WriteString(InForceFrom);
        }
        if (HasRepealedOn) {
            output.WriteRawTag(42);
            output.WriteString(RepealedOn);
        }
        if (HasReplacedBy) {
            output.WriteRawTag(50);
            output.WriteString(ReplacedBy);
        }
        if (RequisitesOnly != false) {
            output.WriteRawTag(56);
            output.WriteBool(RequisitesOnly);
        }
        if (Advisory != false) {
            output.WriteRawTag(64);
            output.WriteBool(Advisory);
        }
        editions_.WriteTo(ref output, _repeated_editions_codec);
        if (amendmentsChecked_ != null) {
            output.WriteRawTag(82);
            output.WriteMessage(AmendmentsChecked);
        }
        if (_unknownFields != null) {
            _unknownFields.WriteTo(ref output);
        }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
        int size = 0;
        if (Code.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeStringSize(Code);
        }
        if (Title.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeStringSize(Title);
        }
        if (Language.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeStringSize(Language);
        }
        if (InForceFrom.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeStringSize(InForceFrom);
        }
        if (HasRepealedOn) {
            size += 1 + pb::CodedOutputStream.ComputeStringSize(RepealedOn);
        }
        if (HasReplacedBy) {
            size += 1 + pb::CodedOutputStream.ComputeStringSize(ReplacedBy);
        }
        if (RequisitesOnly != false) {
            size += 1 + 1;
        }
        if (Advisory != false) {
            size += 1 + 1;
        }
        size += editions_.CalculateSize(_repeated_editions_codec);
        if (amendmentsChecked_ != null) {
            size += 1 + pb::CodedOutputStream.ComputeMessageSize(AmendmentsChecked);
        }
        if (_unknownFields != null) {
            size += _unknownFields.CalculateSize();
        }
        return size;
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(NormDocument other) {
        if (other == null) {
            return;
        }
        if (other.Code.Length != 0) {
            Code = other.Code;
        }
        if (other.Title.Length != 0) {
            Title = other.Title;
        }
        if (other.Language.Length != 0) {
            Language = other.Language;
        }
        if (other.InForceFrom.Length != 0) {
            InForceFrom = other.InForceFrom;
        }
        if (other.HasRepealedOn) {
            RepealedOn = other.RepealedOn;
        }
        if (other.HasReplacedBy) {
            ReplacedBy = other.ReplacedBy;
        }
        if (other.RequisitesOnly != false) {
            RequisitesOnly = other.RequisitesOnly;
        }
        if (other.Advisory != false) {
            Advisory = other.Advisory;
        }
        editions_.Add(other.editions_);
        if (other.amendmentsChecked_ != null) {
            if (amendmentsChecked_ == null) {
                AmendmentsChecked = new AmendmentCheck();
            }
            AmendmentsChecked.MergeFrom(other.AmendmentsChecked);
        }
        _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    input.ReadRawMessage(this);
  }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
        uint tag;
        while ((tag = input.ReadTag()) != 0) {
            if ((tag & 7) == 4) {
                // Abort on any end group tag.
                return;
            }
            switch(tag) {
                default:
                    _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                    break;
                case 10: {
                    Code = input.ReadString();
                    break;
                }
                case 18: {
                    Title = input.ReadString();
                    break;
                }
                case 26: {
                    Language = input.ReadString();
                    break;
                }
                case 34: {
                    InForceFrom = input.ReadString();
                    break;
                }
                case 42: {
                    RepealedOn = input.ReadString();
                    break;
                }
                case 50: {
                    ReplacedBy = input.ReadString();
                    break;
                }
                case 56: {
                    RequisitesOnly = input.ReadBool();
                    break;
                }
                case 64: {
                    Advisory = input.ReadBool();
                    break;
                }
                case 74: {
                    editions_.AddEntriesFrom(ref input, _repeated_editions_codec);
                    break;
                }
                case 82: {
                    if (amendmentsChecked_ == null) {
                        AmendmentsChecked = new AmendmentCheck();
                    }
                    input.ReadMessage(AmendmentsChecked);
                    break;
                }
            }
        }
    }

}
