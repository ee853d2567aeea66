using System.CodeDom.Compiler;
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Google.Protobuf.WellKnownTypes;

namespace Caltania.Rules.V1
{
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class RulePackHeader : IMessage<RulePackHeader>, IMessage, System.IEquatable<RulePackHeader>, IDeepCloneable<RulePackHeader>, IBufferMessage
    {
        private static readonly MessageParser<RulePackHeader> _parser = new MessageParser<RulePackHeader>(() => new RulePackHeader());

        private UnknownFieldSet _unknownFields;

        public const int FormatFieldNumber = 1;
        public const int MarketFieldNumber = 2;
        public const int DataVersionFieldNumber = 3;
        public const int KeyIdFieldNumber = 4;
        public const int IssuedAtFieldNumber = 5;
        public const int NotBeforeFieldNumber = 6;
        public const int ExpiresAtFieldNumber = 7;
        public const int PayloadSha256FieldNumber = 8;
        public const int PayloadBytesFieldNumber = 9;
        public const int EncryptionFieldNumber = 10;
        public const int KeyRefFieldNumber = 11;
        public const int NonceFieldNumber = 12;
        public const int LicenseFingerprintFieldNumber = 13;
        public const int ReconciliationSha256FieldNumber = 14;
        public const int WatermarkIdFieldNumber = 15;
        public const int WrappedKeyFieldNumber = 16;
        public const int ModuleFieldNumber = 17;
        public const int RequiresDataVersionFieldNumber = 18;

        private string format_ = global::Resources.StringTable.FieldDefault();
        private string market_ = global::Resources.StringTable.FieldDefault();
        private string dataVersion_ = global::Resources.StringTable.FieldDefault();
        private string keyId_ = global::Resources.StringTable.FieldDefault();
        private Timestamp issuedAt_;
        private Timestamp notBefore_;
        private Timestamp expiresAt_;
        private string payloadSha256_ = global::Resources.StringTable.FieldDefault();
        private int payloadBytes_;
        private PackEncryption encryption_;
        private string keyRef_ = global::Resources.StringTable.FieldDefault();
        private ByteString nonce_ = ByteString.Empty;
        private string licenseFingerprint_ = global::Resources.StringTable.FieldDefault();
        private string reconciliationSha256_ = global::Resources.StringTable.FieldDefault();
        private string watermarkId_ = global::Resources.StringTable.FieldDefault();
        private WrappedPackKey wrappedKey_;
        private string module_ = global::Resources.StringTable.FieldDefault();
        private string requiresDataVersion_ = global::Resources.StringTable.FieldDefault();

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<RulePackHeader> Parser
        {
            get { return _parser; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return PackReflection.Descriptor.MessageTypes[0]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public RulePackHeader()
        {
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public RulePackHeader(RulePackHeader other) : this()
        {
            format_ = other.format_;
            market_ = other.market_;
            dataVersion_ = other.dataVersion_;
            keyId_ = other.keyId_;
            issuedAt_ = other.issuedAt_ != null ? other.issuedAt_.Clone() : null;
            notBefore_ = other.notBefore_ != null ? other.notBefore_.Clone() : null;
            expiresAt_ = other.expiresAt_ != null ? other.expiresAt_.Clone() : null;
            payloadSha256_ = other.payloadSha256_;
            payloadBytes_ = other.payloadBytes_;
            encryption_ = other.encryption_;
            keyRef_ = other.keyRef_;
            nonce_ = other.nonce_;
            licenseFingerprint_ = other.licenseFingerprint_;
            reconciliationSha256_ = other.reconciliationSha256_;
            watermarkId_ = other.watermarkId_;
            wrappedKey_ = other.wrappedKey_ != null ? other.wrappedKey_.Clone() : null;
            module_ = other.module_;
            requiresDataVersion_ = other.requiresDataVersion_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public RulePackHeader Clone()
        {
            return new RulePackHeader(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string Format
        {
            get { return format_; }
            set { format_ = ProtoPreconditions.CheckNotNull(value, global::Resources.StringTable.ArgumentName()); }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string Market
        {
            get { return market_; }
            set { market_ = ProtoPreconditions.CheckNotNull(value, global::Resources.StringTable.ArgumentName()); }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string DataVersion
        {
            get { return dataVersion_; }
            set { dataVersion_ = ProtoPreconditions.CheckNotNull(value, global::Resources.StringTable.ArgumentName()); }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string KeyId
        {
            get { return keyId_; }
            set { keyId_ = ProtoPreconditions.CheckNotNull(value, global::Resources.StringTable.ArgumentName()); }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public Timestamp IssuedAt
        {
            get { return issuedAt_; }
            set { issuedAt_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public Timestamp NotBefore
        {
            get { return notBefore_; }
            set { notBefore_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public Timestamp ExpiresAt
        {
            get { return expiresAt_; }
            set { expiresAt_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string PayloadSha256
        {
            get { return payloadSha256_; }
            set { payloadSha256_ = ProtoPreconditions.CheckNotNull(value, global::Resources.StringTable.ArgumentName()); }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int PayloadBytes
        {
            get { return payloadBytes_; }
            set { payloadBytes_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public PackEncryption Encryption
        {
            get { return encryption_; }
            set { encryption_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string KeyRef
        {
            get { return keyRef_; }
            set { keyRef_ = ProtoPreconditions.CheckNotNull(value, global::Resources.StringTable.ArgumentName()); }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public ByteString Nonce
        {
            get { return nonce_; }
            set { nonce_ = ProtoPreconditions.CheckNotNull(value, global::Resources.StringTable.ArgumentName()); }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string LicenseFingerprint
        {
            get { return licenseFingerprint_; }
            set { licenseFingerprint_ = ProtoPreconditions.CheckNotNull(value, global::Resources.StringTable.ArgumentName()); }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string ReconciliationSha256
        {
            get { return reconciliationSha256_; }
            set { reconciliationSha256_ = ProtoPreconditions.CheckNotNull(value, global::Resources.StringTable.ArgumentName()); }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string WatermarkId
        {
            get { return watermarkId_; }
            set { watermarkId_ = ProtoPreconditions.CheckNotNull(value, global::Resources.StringTable.ArgumentName()); }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public WrappedPackKey WrappedKey
        {
            get { return wrappedKey_; }
            set { wrappedKey_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string Module
        {
            get { return module_; }
            set { module_ = ProtoPreconditions.CheckNotNull(value, global::Resources.StringTable.ArgumentName()); }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string RequiresDataVersion
        {
            get { return requiresDataVersion_; }
            set { requiresDataVersion_ = ProtoPreconditions.CheckNotNull(value, global::Resources.StringTable.ArgumentName()); }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as RulePackHeader);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(RulePackHeader other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(other, this)) return true;
            if (Format != other.Format) return false;
            if (Market != other.Market) return false;
            if (DataVersion != other.DataVersion) return false;
            if (KeyId != other.KeyId) return false;
            if (!object.Equals(IssuedAt, other.IssuedAt)) return false;
            if (!object.Equals(NotBefore, other.NotBefore)) return false;
            if (!object.Equals(ExpiresAt, other.ExpiresAt)) return false;
            if (PayloadSha256 != other.PayloadSha256) return false;
            if (PayloadBytes != other.PayloadBytes) return false;
            if (Encryption != other.Encryption) return false;
            if (KeyRef != other.KeyRef) return false;
            if (Nonce != other.Nonce) return false;
            if (LicenseFingerprint != other.LicenseFingerprint) return false;
            if (ReconciliationSha256 != other.ReconciliationSha256) return false;
            if (WatermarkId != other.WatermarkId) return false;
            if (!object.Equals(WrappedKey, other.WrappedKey)) return false;
            if (Module != other.Module) return false;
            if (RequiresDataVersion != other.RequiresDataVersion) return false;
            return object.Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (Format.Length != 0) hash ^= Format.GetHashCode();
            if (Market.Length != 0) hash ^= Market.GetHashCode();
            if (DataVersion.Length != 0) hash ^= DataVersion.GetHashCode();
            if (KeyId.Length != 0) hash ^= KeyId.GetHashCode();
            if (issuedAt_ != null) hash ^= IssuedAt.GetHashCode();
            if (notBefore_ != null) hash ^= NotBefore.GetHashCode();
            if (expiresAt_ != null) hash ^= ExpiresAt.GetHashCode();
            if (PayloadSha256.Length != 0) hash ^= PayloadSha256.GetHashCode();
            if (PayloadBytes != 0) hash ^= PayloadBytes.GetHashCode();
            if (Encryption != PackEncryption.Unspecified) hash ^= Encryption.GetHashCode();
            if (KeyRef.Length != 0) hash ^= KeyRef.GetHashCode();
            if (Nonce.Length != 0) hash ^= Nonce.GetHashCode();
            if (LicenseFingerprint.Length != 0) hash ^= LicenseFingerprint.GetHashCode();
            if (ReconciliationSha256.Length != 0) hash ^= ReconciliationSha256.GetHashCode();
            if (WatermarkId.Length != 0) hash ^= WatermarkId.GetHashCode();
            if (wrappedKey_ != null) hash ^= WrappedKey.GetHashCode();
            if (Module.Length != 0) hash ^= Module.GetHashCode();
            if (RequiresDataVersion.Length != 0) hash ^= RequiresDataVersion.GetHashCode();
            if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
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
            if (Format.Length != 0)
            {
                output.WriteRawTag(10);
                output.WriteString(Format);
            }
            if (Market.Length != 0)
            {
                output.WriteRawTag(18);
                output.WriteString(Market);
            }
            if (DataVersion.Length != 0)
            {
                output.WriteRawTag(26);
                output.WriteString(DataVersion);
            }
            if (KeyId.Length != 0)
            {
                output.WriteRawTag(34);
                output.WriteString(KeyId);
            }
            if (issuedAt_ != null)
            {
                output.WriteRawTag(42);
                output.WriteMessage(IssuedAt);
            }
            if (notBefore_ != null)
            {
                output.WriteRawTag(50);
                output.WriteMessage(NotBefore);
            }
            if (expiresAt_ != null)
            {
                output.WriteRawTag(58);
                output.WriteMessage(ExpiresAt);
            }
            if (PayloadSha256.Length != 0)
            {
                output.WriteRawTag(66);
                output.WriteString(PayloadSha256);
            }
            if (PayloadBytes != 0)
            {
                output.WriteRawTag(72);
                output.WriteInt32(PayloadBytes);
            }
            if (Encryption != PackEncryption.Unspecified)
            {
                output.WriteRawTag(80);
                output.WriteEnum((int)Encryption);
            }
            if (KeyRef.Length != 0)
            {
                output.WriteRawTag(90);
                output.WriteString(KeyRef);
            }
            if (Nonce.Length != 0)
            {
                output.WriteRawTag(98);
                output.WriteBytes(Nonce);
            }
            if (LicenseFingerprint.Length != 0)
            {
                output.WriteRawTag(106);
                output.WriteString(LicenseFingerprint);
            }
            if (ReconciliationSha256.Length != 0)
            {
                output.WriteRawTag(114);
                output.WriteString(ReconciliationSha256);
            }
            if (WatermarkId.Length != 0)
            {
                output.WriteRawTag(122);
                output.WriteString(WatermarkId);
            }
            if (wrappedKey_ != null)
            {
                output.WriteRawTag(130, 1);
                output.WriteMessage(WrappedKey);
            }
            if (Module.Length != 0)
            {
                output.WriteRawTag(138, 1);
                output.WriteString(Module);
            }
            if (RequiresDataVersion.Length != 0)
            {
                output.WriteRawTag(146, 1);
                output.WriteString(RequiresDataVersion);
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
            if (Format.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(Format);
            if (Market.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(Market);
            if (DataVersion.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(DataVersion);
            if (KeyId.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(KeyId);
            if (issuedAt_ != null) size += 1 + CodedOutputStream.ComputeMessageSize(IssuedAt);
            if (notBefore_ != null) size += 1 + CodedOutputStream.ComputeMessageSize(NotBefore);
            if (expiresAt_ != null) size += 1 + CodedOutputStream.ComputeMessageSize(ExpiresAt);
            if (PayloadSha256.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(PayloadSha256);
            if (PayloadBytes != 0) size += 1 + CodedOutputStream.ComputeInt32Size(PayloadBytes);
            if (Encryption != PackEncryption.Unspecified) size += 1 + CodedOutputStream.ComputeEnumSize((int)Encryption);
            if (KeyRef.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(KeyRef);
            if (Nonce.Length != 0) size += 1 + CodedOutputStream.ComputeBytesSize(Nonce);
            if (LicenseFingerprint.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(LicenseFingerprint);
            if (ReconciliationSha256.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(ReconciliationSha256);
            if (WatermarkId.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(WatermarkId);
            if (wrappedKey_ != null) size += 2 + CodedOutputStream.ComputeMessageSize(WrappedKey);
            if (Module.Length != 0) size += 2 + CodedOutputStream.ComputeStringSize(Module);
            if (RequiresDataVersion.Length != 0) size += 2 + CodedOutputStream.ComputeStringSize(RequiresDataVersion);
            if (_unknownFields != null) size += _unknownFields.CalculateSize();
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(RulePackHeader other)
        {
            if (other == null) return;
            if (other.Format.Length != 0) Format = other.Format;
            if (other.Market.Length != 0) Market = other.Market;
            if (other.DataVersion.Length != 0) DataVersion = other.DataVersion;
            if (other.KeyId.Length != 0) KeyId = other.KeyId;
            if (other.issuedAt_ != null)
            {
                if (issuedAt_ == null) IssuedAt = new Timestamp();
                IssuedAt.MergeFrom(other.IssuedAt);
            }
            if (other.notBefore_ != null)
            {
                if (notBefore_ == null) NotBefore = new Timestamp();
                NotBefore.MergeFrom(other.NotBefore);
            }
            if (other.expiresAt_ != null)
            {
                if (expiresAt_ == null) ExpiresAt = new Timestamp();
                ExpiresAt.MergeFrom(other.ExpiresAt);
            }
            if (other.PayloadSha256.Length != 0) PayloadSha256 = other.PayloadSha256;
            if (other.PayloadBytes != 0) PayloadBytes = other.PayloadBytes;
            if (other.Encryption != PackEncryption.Unspecified) Encryption = other.Encryption;
            if (other.KeyRef.Length != 0) KeyRef = other.KeyRef;
            if (other.Nonce.Length != 0) Nonce = other.Nonce;
            if (other.LicenseFingerprint.Length != 0) LicenseFingerprint = other.LicenseFingerprint;
            if (other.ReconciliationSha256.Length != 0) ReconciliationSha256 = other.ReconciliationSha256;
            if (other.WatermarkId.Length != 0) WatermarkId = other.WatermarkId;
            if (other.wrappedKey_ != null)
            {
                if (wrappedKey_ == null) WrappedKey = new WrappedPackKey();
                WrappedKey.MergeFrom(other.WrappedKey);
            }
            if (other.Module.Length != 0) Module = other.Module;
            if (other.RequiresDataVersion.Length != 0) RequiresDataVersion = other.RequiresDataVersion;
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
                    case 10:
                        Format = input.ReadString();
                        break;
                    case 18:
                        Market = input.ReadString();
                        break;
                    case 26:
                        DataVersion = input.ReadString();
                        break;
                    case 34:
                        KeyId = input.ReadString();
                        break;
                    case 42:
                        if (issuedAt_ == null) IssuedAt = new Timestamp();
                        input.ReadMessage(IssuedAt);
                        break;
                    case 50:
                        if (notBefore_ == null) NotBefore = new Timestamp();
                        input.ReadMessage(NotBefore);
                        break;
                    case 58:
                        if (expiresAt_ == null) ExpiresAt = new Timestamp();
                        input.ReadMessage(ExpiresAt);
                        break;
                    case 66:
                        PayloadSha256 = input.ReadString();
                        break;
                    case 72:
                        PayloadBytes = input.ReadInt32();
                        break;
                    case 80:
                        Encryption = (PackEncryption)input.ReadEnum();
                        break;
                    case 90:
                        KeyRef = input.ReadString();
                        break;
                    case 98:
                        Nonce = input.ReadBytes();
                        break;
                    case 106:
                        LicenseFingerprint = input.ReadString();
                        break;
                    case 114:
                        ReconciliationSha256 = input.ReadString();
                        break;
                    case 122:
                        WatermarkId = input.ReadString();
                        break;
                    case 130:
                        if (wrappedKey_ == null) WrappedKey = new WrappedPackKey();
                        input.ReadMessage(WrappedKey);
                        break;
                    case 138:
                        Module = input.ReadString();
                        break;
                    case 146:
                        RequiresDataVersion = input.ReadString();
                        break;
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                }
            }
        }
    }
}
