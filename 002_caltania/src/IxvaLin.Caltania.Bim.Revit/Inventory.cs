using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;

namespace Caltania.Bim.Inventory.V2
{
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class Ramp : IMessage<Ramp>, IMessage, IEquatable<Ramp>, IDeepCloneable<Ramp>, IBufferMessage
    {
        private static readonly MessageParser<Ramp> _parser = new MessageParser<Ramp>(() => new Ramp());
        private static readonly double ThicknessMmDefaultValue = 0d;
        private static readonly double MinInverseSlopeDefaultValue = 0d;
        private static readonly FieldCodec<SharedParameter> _repeated_sharedParameters_codec = FieldCodec.ForMessage(58u, SharedParameter.Parser);

        public const int UniqueIdFieldNumber = 1;
        public const int ElementIdFieldNumber = 2;
        public const int LevelUniqueIdFieldNumber = 3;
        public const int ThicknessMmFieldNumber = 4;
        public const int MinInverseSlopeFieldNumber = 5;
        public const int BoundingBoxFieldNumber = 6;
        public const int SharedParametersFieldNumber = 7;

        private UnknownFieldSet _unknownFields;
        private int _hasBits0;
        private string uniqueId_ = "";
        private string elementId_ = "";
        private string levelUniqueId_ = "";
        private double thicknessMm_;
        private double minInverseSlope_;
        private BoundingBox boundingBox_;
        private readonly RepeatedField<SharedParameter> sharedParameters_ = new RepeatedField<SharedParameter>();

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<Ramp> Parser => _parser;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor => InventoryReflection.Descriptor.MessageTypes[16];

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor => Descriptor;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public Ramp()
        {
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public Ramp(Ramp other) : this()
        {
            _hasBits0 = other._hasBits0;
            uniqueId_ = other.uniqueId_;
            elementId_ = other.elementId_;
            levelUniqueId_ = other.levelUniqueId_;
            thicknessMm_ = other.thicknessMm_;
            minInverseSlope_ = other.minInverseSlope_;
            boundingBox_ = other.boundingBox_?.Clone();
            sharedParameters_ = other.sharedParameters_.Clone();
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public Ramp Clone() => new Ramp(this);

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string UniqueId
        {
            get => uniqueId_;
            set => uniqueId_ = ProtoPreconditions.CheckNotNull(value, "value");
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string ElementId
        {
            get => elementId_;
            set => elementId_ = ProtoPreconditions.CheckNotNull(value, "value");
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string LevelUniqueId
        {
            get => levelUniqueId_;
            set => levelUniqueId_ = ProtoPreconditions.CheckNotNull(value, "value");
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public double ThicknessMm
        {
            get => (_hasBits0 & 1) != 0 ? thicknessMm_ : ThicknessMmDefaultValue;
            set
            {
                _hasBits0 |= 1;
                thicknessMm_ = value;
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool HasThicknessMm => (_hasBits0 & 1) != 0;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void ClearThicknessMm()
        {
            _hasBits0 &= ~1;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public double MinInverseSlope
        {
            get => (_hasBits0 & 2) != 0 ? minInverseSlope_ : MinInverseSlopeDefaultValue;
            set
            {
                _hasBits0 |= 2;
                minInverseSlope_ = value;
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool HasMinInverseSlope => (_hasBits0 & 2) != 0;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void ClearMinInverseSlope()
        {
            _hasBits0 &= ~2;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public BoundingBox BoundingBox
        {
            get => boundingBox_;
            set => boundingBox_ = value;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public RepeatedField<SharedParameter> SharedParameters => sharedParameters_;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other) => Equals(other as Ramp);

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(Ramp other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(other, this)) return true;
            if (UniqueId != other.UniqueId) return false;
            if (ElementId != other.ElementId) return false;
            if (LevelUniqueId != other.LevelUniqueId) return false;
            if (!ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(ThicknessMm, other.ThicknessMm)) return false;
            if (!ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(MinInverseSlope, other.MinInverseSlope)) return false;
            if (!Equals(BoundingBox, other.BoundingBox)) return false;
            if (!sharedParameters_.Equals(other.sharedParameters_)) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (UniqueId.Length != 0) hash ^= UniqueId.GetHashCode();
            if (ElementId.Length != 0) hash ^= ElementId.GetHashCode();
            if (LevelUniqueId.Length != 0) hash ^= LevelUniqueId.GetHashCode();
            if (HasThicknessMm) hash ^= ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(ThicknessMm);
            if (HasMinInverseSlope) hash ^= ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(MinInverseSlope);
            if (boundingBox_ != null) hash ^= BoundingBox.GetHashCode();
            hash ^= sharedParameters_.GetHashCode();
            if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
            return hash;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override string ToString() => JsonFormatter.ToDiagnosticString(this);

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
            if (UniqueId.Length != 0)
            {
                output.WriteRawTag(10);
                output.WriteString(UniqueId);
            }
            if (ElementId.Length != 0)
            {
                output.WriteRawTag(18);
                output.WriteString(ElementId);
            }
            if (LevelUniqueId.Length != 0)
            {
                output.WriteRawTag(26);
                output.WriteString(LevelUniqueId);
            }
            if (HasThicknessMm)
            {
                output.WriteRawTag(33);
                output.WriteDouble(ThicknessMm);
            }
            if (HasMinInverseSlope)
            {
                output.WriteRawTag(41);
                output.WriteDouble(MinInverseSlope);
            }
            if (boundingBox_ != null)
            {
                output.WriteRawTag(50);
                output.WriteMessage(BoundingBox);
            }
            sharedParameters_.WriteTo(ref output, _repeated_sharedParameters_codec);
            _unknownFields?.WriteTo(ref output);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            if (UniqueId.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(UniqueId);
            if (ElementId.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(ElementId);
            if (LevelUniqueId.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(LevelUniqueId);
            if (HasThicknessMm) size += 1 + 8;
            if (HasMinInverseSlope) size += 1 + 8;
            if (boundingBox_ != null) size += 1 + CodedOutputStream.ComputeMessageSize(BoundingBox);
            size += sharedParameters_.CalculateSize(_repeated_sharedParameters_codec);
            if (_unknownFields != null) size += _unknownFields.CalculateSize();
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(Ramp other)
        {
            if (other == null) return;
            if (other.UniqueId.Length != 0) UniqueId = other.UniqueId;
            if (other.ElementId.Length != 0) ElementId = other.ElementId;
            if (other.LevelUniqueId.Length != 0) LevelUniqueId = other.LevelUniqueId;
            if (other.HasThicknessMm) ThicknessMm = other.ThicknessMm;
            if (other.HasMinInverseSlope) MinInverseSlope = other.MinInverseSlope;
            if (other.boundingBox_ != null)
            {
                if (boundingBox_ == null) BoundingBox = new BoundingBox();
                BoundingBox.MergeFrom(other.BoundingBox);
            }
            sharedParameters_.Add((IEnumerable<SharedParameter>)other.sharedParameters_);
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
                if ((tag & 7) == 4) return;
                switch (tag)
                {
                    case 10:
                        UniqueId = input.ReadString();
                        break;
                    case 18:
                        ElementId = input.ReadString();
                        break;
                    case 26:
                        LevelUniqueId = input.ReadString();
                        break;
                    case 33:
                        ThicknessMm = input.ReadDouble();
                        break;
                    case 41:
                        MinInverseSlope = input.ReadDouble();
                        break;
                    case 50:
                        if (boundingBox_ == null) BoundingBox = new BoundingBox();
                        input.ReadMessage(BoundingBox);
                        break;
                    case 58:
                        sharedParameters_.AddEntriesFrom(ref input, _repeated_sharedParameters_codec);
                        break;
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                }
            }
        }
    }

    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class Railing : IMessage<Railing>, IMessage, IEquatable<Railing>, IDeepCloneable<Railing>, IBufferMessage
    {
        private static readonly MessageParser<Railing> _parser = new MessageParser<Railing>(() => new Railing());
        private static readonly FieldCodec<SharedParameter> _repeated_sharedParameters_codec = FieldCodec.ForMessage(50u, SharedParameter.Parser);

        public const int UniqueIdFieldNumber = 1;
        public const int ElementIdFieldNumber = 2;
        public const int LevelUniqueIdFieldNumber = 3;
        public const int TypeNameFieldNumber = 4;
        public const int BoundingBoxFieldNumber = 5;
        public const int SharedParametersFieldNumber = 6;

        private UnknownFieldSet _unknownFields;
        private string uniqueId_ = "";
        private string elementId_ = "";
        private string levelUniqueId_ = "";
        private string typeName_ = "";
        private BoundingBox boundingBox_;
        private readonly RepeatedField<SharedParameter> sharedParameters_ = new RepeatedField<SharedParameter>();

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<Railing> Parser => _parser;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor => InventoryReflection.Descriptor.MessageTypes[17];

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor => Descriptor;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public Railing()
        {
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public Railing(Railing other) : this()
        {
            uniqueId_ = other.uniqueId_;
            elementId_ = other.elementId_;
            levelUniqueId_ = other.levelUniqueId_;
            typeName_ = other.typeName_;
            boundingBox_ = other.boundingBox_?.Clone();
            sharedParameters_ = other.sharedParameters_.Clone();
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public Railing Clone() => new Railing(this);

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string UniqueId
        {
            get => uniqueId_;
            set => uniqueId_ = ProtoPreconditions.CheckNotNull(value, "value");
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string ElementId
        {
            get => elementId_;
            set => elementId_ = ProtoPreconditions.CheckNotNull(value, "value");
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string LevelUniqueId
        {
            get => levelUniqueId_;
            set => levelUniqueId_ = ProtoPreconditions.CheckNotNull(value, "value");
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string TypeName
        {
            get => typeName_;
            set => typeName_ = ProtoPreconditions.CheckNotNull(value, "value");
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public BoundingBox BoundingBox
        {
            get => boundingBox_;
            set => boundingBox_ = value;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public RepeatedField<SharedParameter> SharedParameters => sharedParameters_;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other) => Equals(other as Railing);

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(Railing other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(other, this)) return true;
            if (UniqueId != other.UniqueId) return false;
            if (ElementId != other.ElementId) return false;
            if (LevelUniqueId != other.LevelUniqueId) return false;
            if (TypeName != other.TypeName) return false;
            if (!Equals(BoundingBox, other.BoundingBox)) return false;
            if (!sharedParameters_.Equals(other.sharedParameters_)) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (UniqueId.Length != 0) hash ^= UniqueId.GetHashCode();
            if (ElementId.Length != 0) hash ^= ElementId.GetHashCode();
            if (LevelUniqueId.Length != 0) hash ^= LevelUniqueId.GetHashCode();
            if (TypeName.Length != 0) hash ^= TypeName.GetHashCode();
            if (boundingBox_ != null) hash ^= BoundingBox.GetHashCode();
            hash ^= sharedParameters_.GetHashCode();
            if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
            return hash;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override string ToString() => JsonFormatter.ToDiagnosticString(this);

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
            if (UniqueId.Length != 0)
            {
                output.WriteRawTag(10);
                output.WriteString(UniqueId);
            }
            if (ElementId.Length != 0)
            {
                output.WriteRawTag(18);
                output.WriteString(ElementId);
            }
            if (LevelUniqueId.Length != 0)
            {
                output.WriteRawTag(26);
                output.WriteString(LevelUniqueId);
            }
            if (TypeName.Length != 0)
            {
                output.WriteRawTag(34);
                output.WriteString(TypeName);
            }
            if (boundingBox_ != null)
            {
                output.WriteRawTag(42);
                output.WriteMessage(BoundingBox);
            }
            sharedParameters_.WriteTo(ref output, _repeated_sharedParameters_codec);
            _unknownFields?.WriteTo(ref output);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            if (UniqueId.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(UniqueId);
            if (ElementId.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(ElementId);
            if (LevelUniqueId.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(LevelUniqueId);
            if (TypeName.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(TypeName);
            if (boundingBox_ != null) size += 1 + CodedOutputStream.ComputeMessageSize(BoundingBox);
            size += sharedParameters_.CalculateSize(_repeated_sharedParameters_codec);
            if (_unknownFields != null) size += _unknownFields.CalculateSize();
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(Railing other)
        {
            if (other == null) return;
            if (other.UniqueId.Length != 0) UniqueId = other.UniqueId;
            if (other.ElementId.Length != 0) ElementId = other.ElementId;
            if (other.LevelUniqueId.Length != 0) LevelUniqueId = other.LevelUniqueId;
            if (other.TypeName.Length != 0) TypeName = other.TypeName;
            if (other.boundingBox_ != null)
            {
                if (boundingBox_ == null) BoundingBox = new BoundingBox();
                BoundingBox.MergeFrom(other.BoundingBox);
            }
            sharedParameters_.Add((IEnumerable<SharedParameter>)other.sharedParameters_);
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
                if ((tag & 7) == 4) return;
                switch (tag)
                {
                    case 10:
                        UniqueId = input.ReadString();
                        break;
                    case 18:
                        ElementId = input.ReadString();
                        break;
                    case 26:
                        LevelUniqueId = input.ReadString();
                        break;
                    case 34:
                        TypeName = input.ReadString();
                        break;
                    case 42:
                        if (boundingBox_ == null) BoundingBox = new BoundingBox();
                        input.ReadMessage(BoundingBox);
                        break;
                    case 50:
                        sharedParameters_.AddEntriesFrom(ref input, _repeated_sharedParameters_codec);
                        break;
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                }
            }
        }
    }
}
