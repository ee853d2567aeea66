using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;

namespace Caltania.Rules.V1;

[System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
public sealed class NormEdition : pb::IMessage<NormEdition>
    , pb::IBufferMessage
{
    private pb::UnknownFieldSet _unknownFields;

    private static readonly pb::MessageParser<NormEdition> _parser = new pb::MessageParser<NormEdition>(() => new NormEdition());

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<NormEdition> Parser { get { return _parser; } }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
        get { return MarketReflection.Descriptor.MessageTypes[26]; }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
        get { return Descriptor; }
    }

    private string code_ = string.Empty;
    private string kind_ = string.Empty;
    private string inForceFrom_ = string.Empty;
    private readonly pbc::RepeatedField<string> changes_ = new pbc::RepeatedField<string>();
    private NormPdf? pdf_;
    private string clauses_ = string.Empty;

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public NormEdition() {
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public NormEdition(NormEdition other) : this() {
        code_ = other.code_;
        kind_ = other.kind_;
        inForceFrom_ = other.inForceFrom_;
        changes_ = other.changes_.Clone();
        pdf_ = other.pdf_ != null ? other.pdf_.Clone() : null;
        clauses_ = other.clauses_;
        _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public NormEdition Clone() {
        return new NormEdition(this);
    }

    /// <summary>Field number for the "code" field.</summary>
    public const int CodeFieldNumber = 1;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Code {
        get { return code_; }
        set {
            code_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    /// <summary>Field number for the "kind" field.</summary>
    public const int KindFieldNumber = 2;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Kind {
        get { return kind_; }
        set {
            kind_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    /// <summary>Field number for the "in_force_from" field.</summary>
    public const int InForceFromFieldNumber = 3;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string InForceFrom {
        get { return inForceFrom_; }
        set {
            inForceFrom_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    /// <summary>Field number for the "changes" field.</summary>
    public const int ChangesFieldNumber = 4;
    private static readonly pb::FieldCodec<string> _repeated_changes_codec
        = pb::FieldCodec.ForString(34);
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<string> Changes {
        get { return changes_; }
    }

    /// <summary>Field number for the "pdf" field.</summary>
    public const int PdfFieldNumber = 5;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public NormPdf Pdf {
        get { return pdf_; }
        set {
            pdf_ = value;
        }
    }

    /// <summary>Field number for the "clauses" field.</summary>
    public const int ClausesFieldNumber = 6;
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Clauses {
        get { return clauses_; }
        set {
            clauses_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
        return Equals(other as NormEdition);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(NormEdition other) {
        if (ReferenceEquals(other, null)) {
            return false;
        }
        if (ReferenceEquals(other, this)) {
            return true;
        }
        if (Code != other.Code) return false;
        if (Kind != other.Kind) return false;
        if (InForceFrom != other.InForceFrom) return false;
        if(!changes_.Equals(other.changes_)) return false;
        if (!object.Equals(Pdf, other.Pdf)) return false;
        if (Clauses != other.Clauses) return false;
        return Equals(_unknownFields, other._unknownFields);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
        int hash = 1;
        if (Code.Length != 0) hash ^= Code.GetHashCode();
        if (Kind.Length != 0) hash ^= Kind.GetHashCode();
        if (InForceFrom.Length != 0) hash ^= InForceFrom.GetHashCode();
        hash ^= changes_.GetHashCode();
        if (pdf_ != null) hash ^= Pdf.GetHashCode();
        if (Clauses.Length != 0) hash ^= Clauses.GetHashCode();
        if (_unknownFields != null) {
            hash ^= _unknownFields.GetHashCode();
        }
        return hash;
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
        return pb::JsonFormatter.ToDiagnosticString(this);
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
        if (Kind.Length != 0) {
            output.WriteRawTag(18);
            output.WriteString(Kind);
        }
        if (InForceFrom.Length != 0) {
            output.WriteRawTag(26);
            output.WriteString(InForceFrom);
        }
        changes_.WriteTo(ref output, _repeated_changes_codec);
        if (pdf_ != null) {
            output.WriteRawTag(42);
            output.WriteMessage(Pdf);
        }
        if (Clauses.Length != 0) {
            output.WriteRawTag(50);
            output.WriteString(Clauses);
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
        if (Kind.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeStringSize(Kind);
        }
        if (InForceFrom.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeStringSize(InForceFrom);
        }
        size += changes_.CalculateSize(_repeated_changes_codec);
        if (pdf_ != null) {
            size += 1 + pb::CodedOutputStream.ComputeMessageSize(Pdf);
        }
        if (Clauses.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeStringSize(Clauses);
        }
        if (_unknownFields != null) {
            size += _unknownFields.CalculateSize();
        }
        return size;
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(NormEdition other) {
        if (other == null) {
            return;
        }
        if (other.Code.Length != 0) {
            Code = other.Code;
        }
        if (other.Kind.Length != 0) {
            Kind = other.Kind;
        }
        if (other.InForceFrom.Length != 0) {
            InForceFrom = other.InForceFrom;
        }
        changes_.Add(other.changes_);
        if (other.pdf_ != null) {
            if (pdf_ == null) {
                Pdf = new NormPdf();
            }
            Pdf.MergeFrom(other.Pdf);
        }
        if (other.Clauses.Length != 0) {
            Clauses = other.Clauses;
        }
        _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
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
                    _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                    break;
                case 10: {
                    Code = input.ReadString();
                    break;
                }
                case 18: {
                    Kind = input.ReadString();
                    break;
                }
                case 26: {
                    InForceFrom = input.ReadString();
                    break;
                }
                case 34: {
                    changes_.AddEntriesFrom(ref input, _repeated_changes_codec);
                    break;
                }
                case 42: {
                    if (pdf_ == null) {
                        Pdf = new NormPdf();
                    }
                    input.ReadMessage(Pdf);
                    break;
                }
                case 50: {
                    Clauses = input.ReadString();
                    break;
                }
            }
        }
    }

}
