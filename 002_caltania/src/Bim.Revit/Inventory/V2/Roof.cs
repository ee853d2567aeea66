using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;

namespace Caltania.Bim.Inventory.V2
{
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class Roof : IMessage<Roof>, IEquatable<Roof>, IDeepCloneable<Roof>, IBufferMessage
    {
        private static readonly MessageParser<Roof> _parser = new MessageParser<Roof>(() => new Roof());
        private UnknownFieldSet _unknownFields;
        private int _hasBits0;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<Roof> Parser { get { return _parser; } }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return InventoryReflection.Descriptor.MessageTypes[22]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public Roof()
        {
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public Roof(Roof other) : this()
        {
            _hasBits0 = other._hasBits0;
            uniqueId_ = other.uniqueId_;
            elementId_ = other.elementId_;
            levelUniqueId_ = other.levelUniqueId_;
            typeName_ = other.typeName_;
            thermalTransmittance_ = other.thermalTransmittance_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public Roof Clone()
        {
            return new Roof(this);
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

        public const int ThermalTransmittanceFieldNumber = 5;
        private static readonly double ThermalTransmittanceDefaultValue = 0D;
        private double thermalTransmittance_;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public double ThermalTransmittance
        {
            get { if ((_hasBits0 & 1) != 0) { return thermalTransmittance_; } else { return ThermalTransmittanceDefaultValue; } }
            set
            {
                _hasBits0 |= 1;
                thermalTransmittance_ = value;
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool HasThermalTransmittance
        {
            get { return (_hasBits0 & 1) != 0; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void ClearThermalTransmittance()
        {
            _hasBits0 &= ~1;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as Roof);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(Roof other)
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
            if (HasThermalTransmittance)
            {
                output.WriteRawTag(41);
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
        public void MergeFrom(Roof other)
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
                        ThermalTransmittance = input.ReadDouble();
                        break;
                }
            }
        }
    }
}
