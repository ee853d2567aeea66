using System.CodeDom.Compiler;
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;
using Google.Protobuf.WellKnownTypes;
using Resources;

namespace Caltania.Rules.V1
{
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class ThresholdSpec : IMessage<ThresholdSpec>, IMessage, System.IEquatable<ThresholdSpec>, IDeepCloneable<ThresholdSpec>, IBufferMessage
    {
        private static readonly MessageParser<ThresholdSpec> _parser = new MessageParser<ThresholdSpec>(() => new ThresholdSpec());
        private static readonly string OnUnknownDefaultValue = StringTable.DefaultText();
        private static readonly string OnSplitDefaultValue = StringTable.DefaultText();
        private static readonly bool PassIsOkDefaultValue = false;

        private UnknownFieldSet _unknownFields;
        private int _hasBits0;

        public const int MeasureFieldNumber = 1;
        private Measure measure_;
        public const int ParamFieldNumber = 2;
        private string param_ = StringTable.DefaultText();
        public const int CertainIfFieldNumber = 3;
        private ListValue certainIf_;
        public const int ReportUncertainFieldNumber = 4;
        private ListValue reportUncertain_;
        public const int OnUnknownFieldNumber = 5;
        private string onUnknown_;
        public const int OnSplitFieldNumber = 6;
        private string onSplit_;
        public const int PassIsOkFieldNumber = 7;
        private bool passIsOk_;
        public const int ReportNoMeasureFieldNumber = 8;
        private bool reportNoMeasure_;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<ThresholdSpec> Parser
        {
            get { return _parser; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return MarketReflection.Descriptor.MessageTypes[9]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public ThresholdSpec()
        {
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public ThresholdSpec(ThresholdSpec other) : this()
        {
            _hasBits0 = other._hasBits0;
            measure_ = other.measure_ != null ? other.measure_.Clone() : null;
            param_ = other.param_;
            certainIf_ = other.certainIf_ != null ? other.certainIf_.Clone() : null;
            reportUncertain_ = other.reportUncertain_ != null ? other.reportUncertain_.Clone() : null;
            onUnknown_ = other.onUnknown_;
            onSplit_ = other.onSplit_;
            passIsOk_ = other.passIsOk_;
            reportNoMeasure_ = other.reportNoMeasure_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public ThresholdSpec Clone()
        {
            return new ThresholdSpec(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public Measure Measure
        {
            get { return measure_; }
            set { measure_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string Param
        {
            get { return param_; }
            set { param_ = ProtoPreconditions.CheckNotNull(value, StringTable.ValueArgumentName()); }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public ListValue CertainIf
        {
            get { return certainIf_; }
            set { certainIf_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public ListValue ReportUncertain
        {
            get { return reportUncertain_; }
            set { reportUncertain_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string OnUnknown
        {
            get { return onUnknown_ ?? OnUnknownDefaultValue; }
            set { onUnknown_ = ProtoPreconditions.CheckNotNull(value, StringTable.ValueArgumentName()); }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool HasOnUnknown
        {
            get { return onUnknown_ != null; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void ClearOnUnknown()
        {
            onUnknown_ = null;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string OnSplit
        {
            get { return onSplit_ ?? OnSplitDefaultValue; }
            set { onSplit_ = ProtoPreconditions.CheckNotNull(value, StringTable.ValueArgumentName()); }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool HasOnSplit
        {
            get { return onSplit_ != null; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void ClearOnSplit()
        {
            onSplit_ = null;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool PassIsOk
        {
            get
            {
                if ((_hasBits0 & 1) != 0)
                    return passIsOk_;
                return PassIsOkDefaultValue;
            }
            set
            {
                _hasBits0 |= 1;
                passIsOk_ = value;
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool HasPassIsOk
        {
            get { return (_hasBits0 & 1) != 0; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void ClearPassIsOk()
        {
            _hasBits0 &= ~1;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool ReportNoMeasure
        {
            get { return reportNoMeasure_; }
            set { reportNoMeasure_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as ThresholdSpec);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(ThresholdSpec other)
        {
            if (ReferenceEquals(other, null))
                return false;
            if (ReferenceEquals(other, this))
                return true;
            if (!object.Equals(Measure, other.Measure))
                return false;
            if (Param != other.Param)
                return false;
            if (!object.Equals(CertainIf, other.CertainIf))
                return false;
            if (!object.Equals(ReportUncertain, other.ReportUncertain))
                return false;
            if (OnUnknown != other.OnUnknown)
                return false;
            if (OnSplit != other.OnSplit)
                return false;
            if (PassIsOk != other.PassIsOk)
                return false;
            if (ReportNoMeasure != other.ReportNoMeasure)
                return false;
            return object.Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (measure_ != null)
                hash ^= Measure.GetHashCode();
            if (Param.Length != 0)
                hash ^= Param.GetHashCode();
            if (certainIf_ != null)
                hash ^= CertainIf.GetHashCode();
            if (reportUncertain_ != null)
                hash ^= ReportUncertain.GetHashCode();
            if (HasOnUnknown)
                hash ^= OnUnknown.GetHashCode();
            if (HasOnSplit)
                hash ^= OnSplit.GetHashCode();
            if (HasPassIsOk)
                hash ^= PassIsOk.GetHashCode();
            if (ReportNoMeasure)
                hash ^= ReportNoMeasure.GetHashCode();
            if (_unknownFields != null)
                hash ^= _unknownFields.GetHashCode();
            return hash;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override string ToString()
        {
            return JsonFormatter.ToDiagnosticString(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void WriteTo(CodedOutputStream output)
        {
            output.WriteRawMessage(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        void IBufferMessage.InternalWriteTo(ref WriteContext output)
        {
            if (measure_ != null)
            {
                output.WriteRawTag(10);
                output.WriteMessage(Measure);
            }
            if (Param.Length != 0)
            {
                output.WriteRawTag(18);
                output.WriteString(Param);
            }
            if (certainIf_ != null)
            {
                output.WriteRawTag(26);
                output.WriteMessage(CertainIf);
            }
            if (reportUncertain_ != null)
            {
                output.WriteRawTag(34);
                output.WriteMessage(ReportUncertain);
            }
            if (HasOnUnknown)
            {
                output.WriteRawTag(42);
                output.WriteString(OnUnknown);
            }
            if (HasOnSplit)
            {
                output.WriteRawTag(50);
                output.WriteString(OnSplit);
            }
            if (HasPassIsOk)
            {
                output.WriteRawTag(56);
                output.WriteBool(PassIsOk);
            }
            if (ReportNoMeasure)
            {
                output.WriteRawTag(64);
                output.WriteBool(ReportNoMeasure);
            }
            if (_unknownFields != null)
                _unknownFields.WriteTo(ref output);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            if (measure_ != null)
                size += 1 + CodedOutputStream.ComputeMessageSize(Measure);
            if (Param.Length != 0)
                size += 1 + CodedOutputStream.ComputeStringSize(Param);
            if (certainIf_ != null)
                size += 1 + CodedOutputStream.ComputeMessageSize(CertainIf);
            if (reportUncertain_ != null)
                size += 1 + CodedOutputStream.ComputeMessageSize(ReportUncertain);
            if (HasOnUnknown)
                size += 1 + CodedOutputStream.ComputeStringSize(OnUnknown);
            if (HasOnSplit)
                size += 1 + CodedOutputStream.ComputeStringSize(OnSplit);
            if (HasPassIsOk)
                size += 2;
            if (ReportNoMeasure)
                size += 2;
            if (_unknownFields != null)
                size += _unknownFields.CalculateSize();
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(ThresholdSpec other)
        {
            if (other == null)
                return;
            if (other.measure_ != null)
            {
                if (measure_ == null)
                    Measure = new Measure();
                Measure.MergeFrom(other.Measure);
            }
            if (other.Param.Length != 0)
                Param = other.Param;
            if (other.certainIf_ != null)
            {
                if (certainIf_ == null)
                    CertainIf = new ListValue();
                CertainIf.MergeFrom(other.CertainIf);
            }
            if (other.reportUncertain_ != null)
            {
                if (reportUncertain_ == null)
                    ReportUncertain = new ListValue();
                ReportUncertain.MergeFrom(other.ReportUncertain);
            }
            if (other.HasOnUnknown)
                OnUnknown = other.OnUnknown;
            if (other.HasOnSplit)
                OnSplit = other.OnSplit;
            if (other.HasPassIsOk)
                PassIsOk = other.PassIsOk;
            if (other.ReportNoMeasure)
                ReportNoMeasure = other.ReportNoMeasure;
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(CodedInputStream input)
        {
            input.ReadRawMessage(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        void IBufferMessage.InternalMergeFrom(ref ParseContext input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                if ((tag & 7) == 4)
                    return;
                switch (tag)
                {
                    case 10:
                        if (measure_ == null)
                            Measure = new Measure();
                        input.ReadMessage(Measure);
                        break;
                    case 18:
                        Param = input.ReadString();
                        break;
                    case 26:
                        if (certainIf_ == null)
                            CertainIf = new ListValue();
                        input.ReadMessage(CertainIf);
                        break;
                    case 34:
                        if (reportUncertain_ == null)
                            ReportUncertain = new ListValue();
                        input.ReadMessage(ReportUncertain);
                        break;
                    case 42:
                        OnUnknown = input.ReadString();
                        break;
                    case 50:
                        OnSplit = input.ReadString();
                        break;
                    case 56:
                        PassIsOk = input.ReadBool();
                        break;
                    case 64:
                        ReportNoMeasure = input.ReadBool();
                        break;
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                }
            }
        }
    }

    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class PresenceSpec : IMessage<PresenceSpec>, IMessage, System.IEquatable<PresenceSpec>, IDeepCloneable<PresenceSpec>, IBufferMessage
    {
        private static readonly MessageParser<PresenceSpec> _parser = new MessageParser<PresenceSpec>(() => new PresenceSpec());
        private static readonly FieldCodec<Condition> _repeated_consider_codec = FieldCodec.ForMessage(10u, Condition.Parser);
        private static readonly FieldCodec<Condition> _repeated_defect_codec = FieldCodec.ForMessage(18u, Condition.Parser);
        private static readonly string DefectModeDefaultValue = StringTable.DefaultText();
        private static readonly string SumFieldDefaultValue = StringTable.DefaultText();
        private static readonly FieldCodec<Condition> _repeated_unknown_codec = FieldCodec.ForMessage(50u, Condition.Parser);

        private UnknownFieldSet _unknownFields;

        public const int ConsiderFieldNumber = 1;
        private readonly RepeatedField<Condition> consider_ = new RepeatedField<Condition>();
        public const int DefectFieldNumber = 2;
        private readonly RepeatedField<Condition> defect_ = new RepeatedField<Condition>();
        public const int DefectModeFieldNumber = 3;
        private string defectMode_;
        public const int OutcomeFieldNumber = 4;
        private string outcome_ = StringTable.DefaultText();
        public const int SumFieldFieldNumber = 5;
        private string sumField_;
        public const int UnknownFieldNumber = 6;
        private readonly RepeatedField<Condition> unknown_ = new RepeatedField<Condition>();

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<PresenceSpec> Parser
        {
            get { return _parser; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return MarketReflection.Descriptor.MessageTypes[10]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public PresenceSpec()
        {
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public PresenceSpec(PresenceSpec other) : this()
        {
            consider_ = other.consider_.Clone();
            defect_ = other.defect_.Clone();
            defectMode_ = other.defectMode_;
            outcome_ = other.outcome_;
            sumField_ = other.sumField_;
            unknown_ = other.unknown_.Clone();
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public PresenceSpec Clone()
        {
            return new PresenceSpec(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public RepeatedField<Condition> Consider
        {
            get { return consider_; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public RepeatedField<Condition> Defect
        {
            get { return defect_; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string DefectMode
        {
            get { return defectMode_ ?? DefectModeDefaultValue; }
            set { defectMode_ = ProtoPreconditions.CheckNotNull(value, StringTable.ValueArgumentName()); }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool HasDefectMode
        {
            get { return defectMode_ != null; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void ClearDefectMode()
        {
            defectMode_ = null;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string Outcome
        {
            get { return outcome_; }
            set { outcome_ = ProtoPreconditions.CheckNotNull(value, StringTable.ValueArgumentName()); }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string SumField
        {
            get { return sumField_ ?? SumFieldDefaultValue; }
            set { sumField_ = ProtoPreconditions.CheckNotNull(value, StringTable.ValueArgumentName()); }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool HasSumField
        {
            get { return sumField_ != null; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void ClearSumField()
        {
            sumField_ = null;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public RepeatedField<Condition> Unknown
        {
            get { return unknown_; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as PresenceSpec);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(PresenceSpec other)
        {
            if (ReferenceEquals(other, null))
                return false;
            if (ReferenceEquals(other, this))
                return true;
            if (!consider_.Equals(other.consider_))
                return false;
            if (!defect_.Equals(other.defect_))
                return false;
            if (DefectMode != other.DefectMode)
                return false;
            if (Outcome != other.Outcome)
                return false;
            if (SumField != other.SumField)
                return false;
            if (!unknown_.Equals(other.unknown_))
                return false;
            return object.Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            hash ^= consider_.GetHashCode();
            hash ^= defect_.GetHashCode();
            if (HasDefectMode)
                hash ^= DefectMode.GetHashCode();
            if (Outcome.Length != 0)
                hash ^= Outcome.GetHashCode();
            if (HasSumField)
                hash ^= SumField.GetHashCode();
            hash ^= unknown_.GetHashCode();
            if (_unknownFields != null)
                hash ^= _unknownFields.GetHashCode();
            return hash;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override string ToString()
        {
            return JsonFormatter.ToDiagnosticString(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void WriteTo(CodedOutputStream output)
        {
            output.WriteRawMessage(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        void IBufferMessage.InternalWriteTo(ref WriteContext output)
        {
            consider_.WriteTo(ref output, _repeated_consider_codec);
            defect_.WriteTo(ref output, _repeated_defect_codec);
            if (HasDefectMode)
            {
                output.WriteRawTag(26);
                output.WriteString(DefectMode);
            }
            if (Outcome.Length != 0)
            {
                output.WriteRawTag(34);
                output.WriteString(Outcome);
            }
            if (HasSumField)
            {
                output.WriteRawTag(42);
                output.WriteString(SumField);
            }
            unknown_.WriteTo(ref output, _repeated_unknown_codec);
            if (_unknownFields != null)
                _unknownFields.WriteTo(ref output);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            size += consider_.CalculateSize(_repeated_consider_codec);
            size += defect_.CalculateSize(_repeated_defect_codec);
            if (HasDefectMode)
                size += 1 + CodedOutputStream.ComputeStringSize(DefectMode);
            if (Outcome.Length != 0)
                size += 1 + CodedOutputStream.ComputeStringSize(Outcome);
            if (HasSumField)
                size += 1 + CodedOutputStream.ComputeStringSize(SumField);
            size += unknown_.CalculateSize(_repeated_unknown_codec);
            if (_unknownFields != null)
                size += _unknownFields.CalculateSize();
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(PresenceSpec other)
        {
            if (other == null)
                return;
            consider_.Add(other.consider_);
            defect_.Add(other.defect_);
            if (other.HasDefectMode)
                DefectMode = other.DefectMode;
            if (other.Outcome.Length != 0)
                Outcome = other.Outcome;
            if (other.HasSumField)
                SumField = other.SumField;
            unknown_.Add(other.unknown_);
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(CodedInputStream input)
        {
            input.ReadRawMessage(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        void IBufferMessage.InternalMergeFrom(ref ParseContext input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                if ((tag & 7) == 4)
                    return;
                switch (tag)
                {
                    case 10:
                        consider_.AddEntriesFrom(ref input, _repeated_consider_codec);
                        break;
                    case 18:
                        defect_.AddEntriesFrom(ref input, _repeated_defect_codec);
                        break;
                    case 26:
                        DefectMode = input.ReadString();
                        break;
                    case 34:
                        Outcome = input.ReadString();
                        break;
                    case 42:
                        SumField = input.ReadString();
                        break;
                    case 50:
                        unknown_.AddEntriesFrom(ref input, _repeated_unknown_codec);
                        break;
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                }
            }
        }
    }
}
