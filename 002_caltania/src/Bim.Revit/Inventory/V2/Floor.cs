using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;

namespace Caltania.Bim.Inventory.V2
{
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class Floor : IMessage<Floor>, IEquatable<Floor>, IDeepCloneable<Floor>, IBufferMessage
    {
        private static readonly MessageParser<Floor> _parser = new MessageParser<Floor>(() => new Floor());
        private UnknownFieldSet _unknownFields;
        private int _hasBits0;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<Floor> Parser { get { return _parser; } }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return InventoryReflection.Descriptor.MessageTypes[21]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public Floor()
        {
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public Floor(Floor other) : this()
        {
            _hasBits0 = other._hasBits0;
            uniqueId_ = other.uniqueId_;
            elementId_ = other.elementId_;
            levelUniqueId_ = other.levelUniqueId_;
            typeName_ = other.typeName_;
            thicknessMm_ = other.thicknessMm_;
            fireRating_ = other.fireRating_;
            isStructural_ = other.isStructural_;
            thermalTransmittance_ = other.thermalTransmittance_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public Floor Clone()
        {
            return new Floor(this);
        }

        public const int UniqueIdFieldNumber = 1;
        private string uniqueId_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string UniqueId
        {
            get { return uniqueId_; }
            set { uniqueId_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        public const int ElementIdFieldNumber = 2;
        private string elementId_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string ElementId
        {
            get { return elementId_; }
            set { elementId_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        public const int LevelUniqueIdFieldNumber = 3;
        private string levelUniqueId_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string LevelUniqueId
        {
            get { return levelUniqueId_; }
            set { levelUniqueId_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        public const int TypeNameFieldNumber = 4;
        private string typeName_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string TypeName
        {
            get { return typeName_; }
            set { typeName_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        public const int ThicknessMmFieldNumber = 5;
        private static readonly double ThicknessMmDefaultValue = 0D;
        private double thicknessMm_;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public double ThicknessMm
        {
            get { if ((_hasBits0 & 1) != 0) { return thicknessMm_; } else { return ThicknessMmDefaultValue; } }
            set
            {
                _hasBits0 |= 1;
                thicknessMm_ = value;
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool HasThicknessMm
        {
            get { return (_hasBits0 & 1) != 0; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void ClearThicknessMm()
        {
            _hasBits0 &= ~1;
        }

        public const int FireRatingFieldNumber = 6;
        private string fireRating_ = "";
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string FireRating
        {
            get { return fireRating_; }
            set { fireRating_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        public const int IsStructuralFieldNumber = 7;
        private static readonly bool IsStructuralDefaultValue = false;
        private bool isStructural_;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool IsStructural
        {
            get { if ((_hasBits0 & 2) != 0) { return isStructural_; } else { return IsStructuralDefaultValue; } }
            set
            {
                _hasBits0 |= 2;
                isStructural_ = value;
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool HasIsStructural
        {
            get { return (_hasBits0 & 2) != 0; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void ClearIsStructural()
        {
            _hasBits0 &= ~2;
        }

        public const int ThermalTransmittanceFieldNumber = 8;
        private static readonly double ThermalTransmittanceDefaultValue = 0D;
        private double thermalTransmittance_;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public double ThermalTransmittance
        {
            get { if ((_hasBits0 & 4) != 0) { return thermalTransmittance_; } else { return ThermalTransmittanceDefaultValue; } }
            set
            {
                _hasBits0 |= 4;
                thermalTransmittance_ = value;
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool HasThermalTransmittance
        {
            get { return (_hasBits0 & 4) != 0; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void ClearThermalTransmittance()
        {
            _hasBits0 &= ~4;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as Floor);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(Floor other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            if (UniqueId != other.UniqueId) return false;
            if (ElementId != other.ElementId) return false;
            if (LevelUniqueId != other.LevelUniqueId) return false;
            if (TypeName != other.TypeName) return false;
            if (!ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(ThicknessMm, other.ThicknessMm)) return false;
            if (FireRating != other.FireRating) return false;
            if (IsStructural != other.IsStructural) return false;
            if (!ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(ThermalTransmittance, other.ThermalTransmittance)) return false;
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
            if (HasThicknessMm) hash ^= ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(ThicknessMm);
            if (FireRating.Length != 0) hash ^= FireRating.GetHashCode();
            if (HasIsStructural) hash ^= IsStructural.GetHashCode();
            if (HasThermalTransmittance) hash ^= ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(ThermalTransmittance);
            if (_unknownFields != null)
            {
                hash ^= _unknownFields.GetHashCode();
            }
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
            if (TypeName.Length != 0)
            {
                output.WriteRawTag(34);
                output.WriteString(TypeName);
            }
            if (HasThicknessMm)
            {
                output.WriteRawTag(41);
                output.WriteDouble(ThicknessMm);
            }
            if (FireRating.Length != 0)
            {
                output.WriteRawTag(50);
                output.WriteString(FireRating);
            }
            if (HasIsStructural)
            {
                output.WriteRawTag(56);
                output.WriteBool(IsStructural);
            }
            if (HasThermalTransmittance)
            {
                output.WriteRawTag(65);
                output.WriteDouble(ThermalTransmittance);
            }
            if (_unknownFields != null)
            {
                _unknownFields.WriteTo(ref output);
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            if (UniqueId.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(UniqueId);
            }
            if (ElementId.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(ElementId);
            }
            if (LevelUniqueId.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(LevelUniqueId);
            }
            if (TypeName.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(TypeName);
            }
            if (HasThicknessMm)
            {
                size += 1 + 8;
            }
            if (FireRating.Length != 0)
            {
                size += 1 + CodedOutputStream.ComputeStringSize(FireRating);
            }
            if (HasIsStructural)
            {
                size += 1 + 1;
            }
            if (HasThermalTransmittance)
            {
                size += 1 + 8;
            }
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(Floor other)
        {
            if (other == null)
            {
                return;
            }
            if (other.UniqueId.Length != 0)
            {
                UniqueId = other.UniqueId;
            }
            if (other.ElementId.Length != 0)
            {
                ElementId = other.ElementId;
            }
            if (other.LevelUniqueId.Length != 0)
            {
                LevelUniqueId = other.LevelUniqueId;
            }
            if (other.TypeName.Length != 0)
            {
                TypeName = other.TypeName;
            }
            if (other.HasThicknessMm)
            {
                ThicknessMm = other.ThicknessMm;
            }
            if (other.FireRating.Length != 0)
            {
                FireRating = other.FireRating;
            }
            if (other.HasIsStructural)
            {
                IsStructural = other.IsStructural;
            }
            if (other.HasThermalTransmittance)
            {
                ThermalTransmittance = other.ThermalTransmittance;
            }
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
                {
                    return;
                }
                switch (tag)
                {
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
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
                    case 41:
                        ThicknessMm = input.ReadDouble();
                        break;
                    case 50:
                        FireRating = input.ReadString();
                        break;
                    case 56:
                        IsStructural = input.ReadBool();
                        break;
                    case 65:
                        ThermalTransmittance = input.ReadDouble();
                        break;
                }
            }
        }
    }
}
