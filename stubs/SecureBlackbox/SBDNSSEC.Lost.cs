// Lost parts of the DNS/DNSSEC units (SBDNSSEC, SBDNSSECTypes, SBDNSSECUtils) and of the socket
// unit they work with (SBSocket), after the DNS wire format (RFC 1035, 3596, 4034, 2536): compressed-name
// reading, the header flags word, ip6.arpa reverse names, the DNSKEY key tag, DSA signature checks, the
// WKS bit count, the security-failure error, the resolve and secondary-socket events, shutdown
// directions, and the socket state and type codes (the numbers TElSocket sets).
using System;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using SBDNSSECTypes;

namespace SBDNSSECUtils
{
	public partial class __Global
	{
		/// <summary>
		/// A (possibly compressed) domain name at Offset; Offset moves past it (past the first
		/// pointer when the name is compressed). Labels are joined with dots, the root gives "".
		/// </summary>
		public static string ReadDomainName(byte[] Buffer, ref ushort Offset)
		{
			StringBuilder Name = new StringBuilder();
			int Pos = Offset;
			int Jumps = 0;
			bool Jumped = false;
			while (true)
			{
				CheckBufferBounds(Buffer, (ushort)Pos);
				int Len = Buffer[Pos];
				if ((Len & 0xC0) == 0xC0)
				{
					CheckBufferBounds(Buffer, (ushort)(Pos + 1));
					if (!Jumped)
						Offset = (ushort)(Pos + 2);
					Jumped = true;
					Pos = ((Len & 0x3F) << 8) | Buffer[Pos + 1];
					if (++Jumps > 127)
						throw new EElDNSSECError(42800, "Out of buffer. Offset: {0}. Buffer size: {1}", Pos, Buffer.Length);
					continue;
				}
				if (Len == 0)
				{
					if (!Jumped)
						Offset = (ushort)(Pos + 1);
					break;
				}
				if (Pos + 1 + Len > Buffer.Length)
					throw new EElDNSSECError(42800, "Out of buffer. Offset: {0}. Buffer size: {1}", Pos + 1 + Len, Buffer.Length);
				if (Name.Length > 0)
					Name.Append('.');
				Name.Append(SBUtils.__Global.StringOfBytes(SBUtils.__Global.CloneArray(Buffer, Pos + 1, Len)));
				Pos += 1 + Len;
			}
			return Name.ToString();
		}
	}

	public partial class EElDNSSECSecurityFailureError
	{
		public EElDNSSECSecurityFailureError(byte Status) :
			base(42834, "DNSSEC security check failed, status: " + (Status < StatusNames.Length && StatusNames[Status].Length > 0 ? StatusNames[Status] : Status.ToString()))
		{
			FStatus = Status;
		}
	}
}

namespace SBDNSSECTypes
{
	[ComVisible(true)]
	public delegate void TSBDNSResolveEvent(object Sender, string HostName, TElDNSResourceRecordSet Response, int ResolveResult, byte SecurityStatus);

	public partial class TElDNSPublicKeyRecord
	{
		/// <summary>The key tag of RFC 4034 appendix B over the RDATA (flags, protocol, algorithm, key).</summary>
		protected internal void RecalcKeyTag()
		{
			byte[] RData = new byte[CalcRData()];
			int Index = 0;
			SaveRData(ref RData, ref Index);
			uint Ac = 0;
			for (int i = 0; i < RData.Length; i++)
				Ac += (i & 1) != 0 ? RData[i] : (uint)(RData[i] << 8);
			Ac += (Ac >> 16) & 0xFFFF;
			FKeyTag = (ushort)(Ac & 0xFFFF);
		}
	}

	public partial class TElDNSWellKnownServiceRecord
	{
		/// <summary>The number of port bits in the bitmap.</summary>
		protected internal int GetCount()
		{
			return (FBits == null ? 0 : FBits.Length) * 8;
		}
	}

	public partial class TElDNSResourceRecordSet
	{
		/// <summary>
		/// A DSA signature (DNSSEC algorithms 3 and 6, RFC 2536): the key is T, Q (20), P, G, Y
		/// (64 + 8T bytes each), the signature T, R (20), S (20).
		/// </summary>
		protected int VerifyDSA(System.IO.Stream Data, TElDNSSignatureRecord Signature, TElDNSPublicKeyRecord Key)
		{
			int result = 42777;
			byte[] encData = null;
			object obj;
			SBPublicKeyCrypto.TElDSAKeyMaterial keyMaterial = new SBPublicKeyCrypto.TElDSAKeyMaterial();
			try
			{
				try
				{
					byte[] K = Key.PublicKey;
					int T = K[0];
					int Len = 64 + T * 8;
					if (K.Length < 21 + 3 * Len)
					{
						result = 42775;
						return result;
					}
					keyMaterial.ImportPublicKey(K, 21, Len, K, 1, 20, K, 21 + Len, Len, K, 21 + 2 * Len, Len);
				}
				catch (Exception E)
				{
					if (SBUtils.__Global.DefaultExceptionHandler(E))
						throw;
					result = 42775;
					return result;
				}
				byte[] Sig = Signature.Signature;
				if (Sig == null || Sig.Length < 41)
				{
					result = 42776;
					return result;
				}
				byte[] Blob = null;
				int BlobSize = 0;
				SBDSA.__Global.EncodeSignature(SBUtils.__Global.CloneArray(Sig, 1, 20), SBUtils.__Global.CloneArray(Sig, 21, 20), ref Blob, ref BlobSize);
				Blob = new byte[BlobSize];
				SBDSA.__Global.EncodeSignature(SBUtils.__Global.CloneArray(Sig, 1, 20), SBUtils.__Global.CloneArray(Sig, 21, 20), ref Blob, ref BlobSize);
				SBPublicKeyCrypto.TElDSAPublicKeyCrypto verifier = new SBPublicKeyCrypto.TElDSAPublicKeyCrypto(SBConstants.__Global.SB_OID_DSA_SHA1, null);
				try
				{
					verifier.InputEncoding = SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBinary;
					verifier.KeyMaterial = keyMaterial;
					encData = SBStreams.__Global.StreamReadAll(Data);
					result = __Global.VerificationResultToDnsVerifyResult(verifier.VerifyDetached(encData, 0, encData != null ? encData.Length : 0, Blob, 0, BlobSize));
				}
				finally
				{
					SBUtils.__Global.ReleaseArray(ref encData);
					obj = verifier;
					SBUtils.__Global.FreeAndNil(ref obj);
				}
			}
			finally
			{
				obj = keyMaterial;
				SBUtils.__Global.FreeAndNil(ref obj);
			}
			return result;
		}
	}
}

namespace SBDNSSEC
{
	public partial class TElDNSQuestion
	{
		/// <summary>An IPv6 address as its ip6.arpa reverse name (a name already in that form is written as it is).</summary>
		protected virtual void WriteIPv6Address(System.IO.Stream Stream)
		{
			if (FName.IndexOf(".ip6.", StringComparison.OrdinalIgnoreCase) >= 0)
			{
				WriteDomain(Stream);
				return;
			}
			byte[] Addr = IPAddress.Parse(FName).GetAddressBytes();
			StringBuilder S = new StringBuilder();
			for (int i = Addr.Length - 1; i >= 0; i--)
				S.AppendFormat("{0:x}.{1:x}.", Addr[i] & 0xF, Addr[i] >> 4);
			S.Append("ip6.arpa");
			SBDNSSECUtils.__Global.WriteDomainName(S.ToString(), Stream);
		}
	}

	public partial class TElDNSMessage
	{
		/// <summary>The header flags word, the reverse of UnpackFlags.</summary>
		protected internal virtual ushort PackFlags()
		{
			int Value = 0;
			if (FType == TSBDNSMessageType.dnsResponse)
				Value |= 0x8000;
			Value |= (FOpCode & 0xF) << 11;
			if (FAuthoritative) Value |= 0x400;
			if (FTruncated) Value |= 0x200;
			if (FRecursionDesired) Value |= 0x100;
			if (FRecursionAvailable) Value |= 0x80;
			if (FZ) Value |= 0x40;
			if (FAuthenticated) Value |= 0x20;
			if (FCheckingDisabled) Value |= 0x10;
			Value |= FRCode & 0xF;
			return (ushort)Value;
		}
	}
}

namespace SBSocket
{
	internal static partial class TElSocketState
	{
		public const int issInitialized = 2;
		public const int issBound = 3;
	}

	internal static partial class TElSocketType
	{
		public const int istDatagram = 1;
	}

	[ComVisible(true)]
	public enum TElShutdownDirection
	{
		sdReceive,
		sdSend,
		sdSendAndReceive
	}

	/// <summary>Reported while connecting: Kind is 0 when the secondary socket is readable, 2 when writable; Break aborts.</summary>
	[ComVisible(true)]
	public delegate void TElSocketSecondaryEvent(object Sender, TElSocket SecondarySocket, int Kind, ref bool Break);
}
