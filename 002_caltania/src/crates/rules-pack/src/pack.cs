using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Resources;

namespace Caltania.Rules.V1
{
	[DebuggerDisplay("{ToString(),nq}")]
	public sealed class WrappedPackKey : IMessage<WrappedPackKey>, IMessage, IEquatable<WrappedPackKey>, IDeepCloneable<WrappedPackKey>, IBufferMessage
	{
		private static readonly MessageParser<WrappedPackKey> _parser = new MessageParser<WrappedPackKey>(() => new WrappedPackKey());

		private UnknownFieldSet _unknownFields;

		public const int SchemeFieldNumber = 1;
		public const int EphemeralPublicFieldNumber = 2;
		public const int NonceFieldNumber = 3;
		public const int SealedKeyFieldNumber = 4;

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public static MessageParser<WrappedPackKey> Parser
		{
			get { return _parser; }
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public static MessageDescriptor Descriptor
		{
			get { return PackReflection.Descriptor.MessageTypes[1]; }
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		MessageDescriptor IMessage.Descriptor
		{
			get { return Descriptor; }
		}

		private string scheme_ = StringTable.SchemeDefault();
		private ByteString ephemeralPublic_ = ByteString.Empty;
		private ByteString nonce_ = ByteString.Empty;
		private ByteString sealedKey_ = ByteString.Empty;

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public WrappedPackKey()
		{
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public WrappedPackKey(WrappedPackKey other) : this()
		{
			scheme_ = other.scheme_;
			ephemeralPublic_ = other.ephemeralPublic_;
			nonce_ = other.nonce_;
			sealedKey_ = other.sealedKey_;
			_unknownFields = UnknownFieldSet.Clone(other._unknownFields);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public WrappedPackKey Clone()
		{
			return new WrappedPackKey(this);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public string Scheme
		{
			get { return scheme_; }
			set { scheme_ = ProtoPreconditions.CheckNotNull(value, StringTable.ValueArgumentName()); }
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public ByteString EphemeralPublic
		{
			get { return ephemeralPublic_; }
			set { ephemeralPublic_ = ProtoPreconditions.CheckNotNull(value, StringTable.ValueArgumentName()); }
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public ByteString Nonce
		{
			get { return nonce_; }
			set { nonce_ = ProtoPreconditions.CheckNotNull(value, StringTable.ValueArgumentName()); }
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public ByteString SealedKey
		{
			get { return sealedKey_; }
			set { sealedKey_ = ProtoPreconditions.CheckNotNull(value, StringTable.ValueArgumentName()); }
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public override bool Equals(object other)
		{
			return Equals(other as WrappedPackKey);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public bool Equals(WrappedPackKey other)
		{
			if (ReferenceEquals(other, null))
			{
				return false;
			}
			if (ReferenceEquals(other, this))
			{
				return true;
			}
			if (Scheme != other.Scheme) return false;
			if (EphemeralPublic != other.EphemeralPublic) return false;
			if (Nonce != other.Nonce) return false;
			if (SealedKey != other.SealedKey) return false;
			return Equals(_unknownFields, other._unknownFields);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public override int GetHashCode()
		{
			int hash = 1;
			if (Scheme.Length != 0) hash ^= Scheme.GetHashCode();
			if (EphemeralPublic.Length != 0) hash ^= EphemeralPublic.GetHashCode();
			if (Nonce.Length != 0) hash ^= Nonce.GetHashCode();
			if (SealedKey.Length != 0) hash ^= SealedKey.GetHashCode();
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
			if (Scheme.Length != 0)
			{
				output.WriteRawTag(10);
				output.WriteString(Scheme);
			}
			if (EphemeralPublic.Length != 0)
			{
				output.WriteRawTag(18);
				output.WriteBytes(EphemeralPublic);
			}
			if (Nonce.Length != 0)
			{
				output.WriteRawTag(26);
				output.WriteBytes(Nonce);
			}
			if (SealedKey.Length != 0)
			{
				output.WriteRawTag(34);
				output.WriteBytes(SealedKey);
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
			if (Scheme.Length != 0)
			{
				size += 1 + CodedOutputStream.ComputeStringSize(Scheme);
			}
			if (EphemeralPublic.Length != 0)
			{
				size += 1 + CodedOutputStream.ComputeBytesSize(EphemeralPublic);
			}
			if (Nonce.Length != 0)
			{
				size += 1 + CodedOutputStream.ComputeBytesSize(Nonce);
			}
			if (SealedKey.Length != 0)
			{
				size += 1 + CodedOutputStream.ComputeBytesSize(SealedKey);
			}
			if (_unknownFields != null)
			{
				size += _unknownFields.CalculateSize();
			}
			return size;
		}

		[DebuggerNonUserCode]
		[GeneratedCode("protoc", null)]
		public void MergeFrom(WrappedPackKey other)
		{
			if (other == null)
			{
				return;
			}
			if (other.Scheme.Length != 0)
			{
				Scheme = other.Scheme;
			}
			if (other.EphemeralPublic.Length != 0)
			{
				EphemeralPublic = other.EphemeralPublic;
			}
			if (other.Nonce.Length != 0)
			{
				Nonce = other.Nonce;
			}
			if (other.SealedKey.Length != 0)
			{
				SealedKey = other.SealedKey;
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
					case 10:
						Scheme = input.ReadString();
						break;
					case 18:
						EphemeralPublic = input.ReadBytes();
						break;
					case 26:
						Nonce = input.ReadBytes();
						break;
					case 34:
						SealedKey = input.ReadBytes();
						break;
					default:
						_unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
						break;
				}
			}
		}
	}
}
