using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;

namespace Caltania.Bim.Inventory.V2
{
    // Stairs
    //
    // Represents a stair element in a Revit model
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class Stairs : IMessage<Stairs>, IMessage, IEquatable<Stairs>, IDeepCloneable<Stairs>, IBufferMessage
    {
        private static readonly MessageParser<Stairs> _parser = new MessageParser<Stairs>(() => new Stairs());

        private UnknownFieldSet _unknownFields;
        private int _hasBits0;

        public const int UniqueIdFieldNumber = 1;
        public const int ElementIdFieldNumber = 2;
        public const int LevelUniqueIdFieldNumber = 3;
        public const int RunCountFieldNumber = 4;
        public const int MinRunWidthMmFieldNumber = 5;
        public const int RiserHeightMmFieldNumber = 6;
        public const int TreadDepthMmFieldNumber = 7;
        public const int SharedParametersFieldNumber = 8;

        private static readonly double MinRunWidthMmDefaultValue = 0d;
        private static readonly double RiserHeightMmDefaultValue = 0d;
        private static readonly double TreadDepthMmDefaultValue = 0d;
        private static readonly FieldCodec<SharedParameter> _repeated_sharedParameters_codec = FieldCodec.ForMessage(66u, SharedParameter.Parser);

        private string uniqueId_ = "";
        private string elementId_ = "";
        private string levelUniqueId_ = "";
        private int runCount_;
        private double minRunWidthMm_;
        private double riserHeightMm_;
        private double treadDepthMm_;
        private readonly RepeatedField<SharedParameter> sharedParameters_ = new RepeatedField<SharedParameter>();

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<Stairs> Parser
        {
            get { return _parser; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return InventoryReflection.Descriptor.MessageTypes[15]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public Stairs()
        {
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public Stairs(Stairs other) : this()
        {
            _hasBits0 = other._hasBits0;
            uniqueId_ = other.uniqueId_;
            elementId_ = other.elementId_;
            levelUniqueId_ = other.levelUniqueId_;
            runCount_ = other.runCount_;
            minRunWidthMm_ = other.minRunWidthMm_;
            riserHeightMm_ = other.riserHeightMm_;
            treadDepthMm_ = other.treadDepthMm_;
            sharedParameters_ = other.sharedParameters_.Clone();
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public Stairs Clone()
        {
            return new Stairs(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string UniqueId
        {
            get { return uniqueId_; }
            set { uniqueId_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string ElementId
        {
            get { return elementId_; }
            set { elementId_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string LevelUniqueId
        {
            get { return levelUniqueId_; }
            set { levelUniqueId_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int RunCount
        {
            get { return runCount_; }
            set { runCount_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public double MinRunWidthMm
        {
            get { return (_hasBits0 & 1) != 0 ? minRunWidthMm_ : MinRunWidthMmDefaultValue; }
            set
            {
                _hasBits0 |= 1;
                minRunWidthMm_ = value;
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool HasMinRunWidthMm
        {
            get { return (_hasBits0 & 1) != 0; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void ClearMinRunWidthMm()
        {
            _hasBits0 &= ~1;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public double RiserHeightMm
        {
            get { return (_hasBits0 & 2) != 0 ? riserHeightMm_ : RiserHeightMmDefaultValue; }
            set
            {
                _hasBits0 |= 2;
                riserHeightMm_ = value;
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool HasRiserHeightMm
        {
            get { return (_hasBits0 & 2) != 0; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void ClearRiserHeightMm()
        {
            _hasBits0 &= ~2;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public double TreadDepthMm
        {
            get { return (_hasBits0 & 4) != 0 ? treadDepthMm_ : TreadDepthMmDefaultValue; }
            set
            {
                _hasBits0 |= 4;
                treadDepthMm_ = value;
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool HasTreadDepthMm
        {
            get { return (_hasBits0 & 4) != 0; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void ClearTreadDepthMm()
        {
            _hasBits0 &= ~4;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public RepeatedField<SharedParameter> SharedParameters
        {
            get { return sharedParameters_; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as Stairs);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(Stairs other)
        {
            if (ReferenceEquals(other, null))
                return false;
            if (ReferenceEquals(other, this))
                return true;
            if (UniqueId != other.UniqueId) return false;
            if (ElementId != other.ElementId) return false;
            if (LevelUniqueId != other.LevelUniqueId) return false;
            if (RunCount != other.RunCount) return false;
            if (!ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(MinRunWidthMm, other.MinRunWidthMm)) return false;
            if (!ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(RiserHeightMm, other.RiserHeightMm)) return false;
            if (!ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(TreadDepthMm, other.TreadDepthMm)) return false;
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
            if (RunCount != 0) hash ^= RunCount.GetHashCode();
            if (HasMinRunWidthMm) hash ^= ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(MinRunWidthMm);
            if (HasRiserHeightMm) hash ^= ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(RiserHeightMm);
            if (HasTreadDepthMm) hash ^= ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(TreadDepthMm);
            hash ^= sharedParameters_.GetHashCode();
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
            if (RunCount != 0)
            {
                output.WriteRawTag(32);
                output.WriteInt32(RunCount);
            }
            if (HasMinRunWidthMm)
            {
                output.WriteRawTag(41);
                output.WriteDouble(MinRunWidthMm);
            }
            if (HasRiserHeightMm)
            {
                output.WriteRawTag(49);
                output.WriteDouble(RiserHeightMm);
            }
            if (HasTreadDepthMm)
            {
                output.WriteRawTag(57);
                output.WriteDouble(TreadDepthMm);
            }
            sharedParameters_.WriteTo(ref output, _repeated_sharedParameters_codec);
            if (_unknownFields != null)
                _unknownFields.WriteTo(ref output);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            if (UniqueId.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(UniqueId);
            if (ElementId.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(ElementId);
            if (LevelUniqueId.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(LevelUniqueId);
            if (RunCount != 0) size += 1 + CodedOutputStream.ComputeInt32Size(RunCount);
            if (HasMinRunWidthMm) size += 1 + 8;
            if (HasRiserHeightMm) size += 1 + 8;
            if (HasTreadDepthMm) size += 1 + 8;
            size += sharedParameters_.CalculateSize(_repeated_sharedParameters_codec);
            if (_unknownFields != null)
                size += _unknownFields.CalculateSize();
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(Stairs other)
        {
            if (other == null)
                return;
            if (other.UniqueId.Length != 0) UniqueId = other.UniqueId;
            if (other.ElementId.Length != 0) ElementId = other.ElementId;
            if (other.LevelUniqueId.Length != 0) LevelUniqueId = other.LevelUniqueId;
            if (other.RunCount != 0) RunCount = other.RunCount;
            if (other.HasMinRunWidthMm) MinRunWidthMm = other.MinRunWidthMm;
            if (other.HasRiserHeightMm) RiserHeightMm = other.RiserHeightMm;
            if (other.HasTreadDepthMm) TreadDepthMm = other.TreadDepthMm;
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
                if ((tag & 7) == 4)
                    return;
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
                    case 32:
                        RunCount = input.ReadInt32();
                        break;
                    case 41:
                        MinRunWidthMm = input.ReadDouble();
                        break;
                    case 49:
                        RiserHeightMm = input.ReadDouble();
                        break;
                    case 57:
                        TreadDepthMm = input.ReadDouble();
                        break;
                    case 66:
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
