/*
 * Defines four DNSSEC resource record classes on top of TElDNSResourceRecord: a public key record,
 * a delegation signer (DS) record, a signature (RRSIG) record and a next-secure (NSEC) record.
 * Each class holds its RDATA fields and sizes its wire form in CalcRData. SaveRData writes that
 * form, and Read parses it back out of FData after base.Read has filled it. Assign copies the
 * subclass fields, and a singleton MetaClass creates instances by type. The DS record can check
 * its digest against a public key record. The signature record checks its algorithm, names and
 * validity window against the current UTC time.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using SBConstants;
using SBTypes;
using SBUtils;
using SBDNSSECUtils;
using SBDNSSECTypes;
using SBSHA;
using SBSHA2;
namespace SBDNSSECTypes
{
	#pragma warning disable 1591

	[ComVisible(true)]
	public partial class TElDNSPublicKeyRecord : TElDNSResourceRecord
	{
		protected internal byte FAlgorithm;
		protected internal ushort FFlags;
		/// <summary>
		/// Derived from the other fields. It is set only by RecalcKeyTag and by Assign, because the
		/// KeyTag property has no setter.
		/// </summary>
		protected internal ushort FKeyTag;
		protected internal byte FProtocol;
		protected internal byte[] FPublicKey;
		
		/// <summary>
		/// Counts 2 bytes of flags, 1 of protocol and 1 of algorithm, then the key bytes. A 64-byte
		/// key gives 68, and a null or empty key gives 4.
		/// </summary>
		protected internal override int CalcRData()
		{
			int  result = 0;
			result = 4 + ((byte[])FPublicKey == null ? 0 : ((System.Array)(byte[])FPublicKey).Length);
			return result;
		}
		
		/// <summary>
		/// Writes exactly the bytes CalcRData counts, in the same order, advancing Index past them.
		/// Change the two methods together.
		/// </summary>
		protected internal override void SaveRData(ref byte[] Buffer, ref int Index)
		{
			int  C = 0;
			SBUtils.__Global.SwapUInt16(FFlags, ref Buffer, ref (Index));
			Buffer[Index++] = (byte)(FProtocol);
			Buffer[Index++] = (byte)(FAlgorithm);
			if ((C = ((byte[])FPublicKey == null ? 0 : ((System.Array)(byte[])FPublicKey).Length)) > 0)
			{
				SBUtils.__Global.SBMove(FPublicKey, 0, Buffer, Index, C);
				Index += C;
			}
		}
		
		/// <summary>
		/// Bit 0x1 of Flags is the secure entry point flag, and bit 0x100 is the zone key flag.
		/// </summary>
		protected internal bool GetSecureEntryPoint()
		{
			return !(((FFlags & (ushort)(0x1))) == 0);
		}
		
		protected internal bool GetZoneKey()
		{
			return !(((FFlags & (ushort)(0x100))) == 0);
		}
		
		/// <summary>
		/// This setter and the Flags, Protocol and PublicKey setters recompute the key tag only
		/// when the value actually changes, so KeyTag always matches the current fields.
		/// </summary>
		protected internal void SetAlgorithm(byte Value)
		{
			if (FAlgorithm != Value)
			{
				FAlgorithm = Value;
				RecalcKeyTag();
			}
		}
		
		protected internal void SetFlags(ushort Value)
		{
			if (FFlags != Value)
			{
				FFlags = Value;
				RecalcKeyTag();
			}
		}
		
		protected internal void SetProtocol(byte Value)
		{
			if (FProtocol != Value)
			{
				FProtocol = Value;
				RecalcKeyTag();
			}
		}
		
		protected internal void SetPublicKey(byte[] Value)
		{
			// An equal key is ignored, so assigning the same bytes again does not trigger a key
			// tag recomputation.
			if (!SBUtils.__Global.CompareMem(FPublicKey, Value))
			{
				FPublicKey = SBUtils.__Global.CloneArray((byte[])Value);
				RecalcKeyTag();
			}
		}
		
		/// <summary>
		/// Unlike the other setters, this one recomputes the key tag even when the bit was already
		/// in the requested state.
		/// </summary>
		protected internal void SetSecureEntryPoint(bool Value)
		{
			if (Value)
				FFlags = (ushort)((uint)FFlags | (uint)((ushort)0x1));
			else
				FFlags = (ushort)((uint)FFlags & (uint)((ushort)0xFFFE));
			RecalcKeyTag();
		}
		
		protected internal void SetZoneKey(bool Value)
		{
			if (Value)
				FFlags = (ushort)((uint)FFlags | (uint)((ushort)0x100));
			else
				FFlags = (ushort)((uint)FFlags & (uint)((ushort)0xFEFF));
			RecalcKeyTag();
		}
		
		public TElDNSPublicKeyRecord() : base()
		{
			FAlgorithm = 0;
			FFlags = 0;
			FKeyTag = 0;
			// New keys start with protocol 3, the only protocol value DNSSEC key records use.
			FProtocol = 3;
			SBUtils.__Global.SetLength(ref FPublicKey, 0);
			ResourceType = TSBDNSResourceType.dnsPublicKey;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FPublicKey);
			base.Destroy();
		}
		
		/// <summary>
		/// Copies the subclass fields only when Source is also a public key record; otherwise only
		/// the base fields change. The key tag is copied as stored rather than recomputed.
		/// </summary>
		public override void Assign(TElDNSResourceRecord Source)
		{
			base.Assign(Source);
			if (Source is TElDNSPublicKeyRecord)
			{
				FAlgorithm = ((TElDNSPublicKeyRecord)Source).FAlgorithm;
				FFlags = ((TElDNSPublicKeyRecord)Source).FFlags;
				FKeyTag = ((TElDNSPublicKeyRecord)Source).FKeyTag;
				FProtocol = ((TElDNSPublicKeyRecord)Source).FProtocol;
				FPublicKey = SBUtils.__Global.CloneArray(((TElDNSPublicKeyRecord)Source).FPublicKey);
			}
		}
		
		#region Properties Implementation 
		
		public byte Algorithm
		{
			get { return FAlgorithm; }
			set { SetAlgorithm(value); }
		}

		public ushort Flags
		{
			get { return FFlags; }
			set { SetFlags(value); }
		}

		public ushort KeyTag
		{
			get { return FKeyTag; }
		}

		public byte Protocol
		{
			get { return FProtocol; }
			set { SetProtocol(value); }
		}

		public byte[] PublicKey
		{
			get { return FPublicKey; }
			set { SetPublicKey(value); }
		}

		public bool SecureEntryPoint
		{
			get { return GetSecureEntryPoint(); }
			set { SetSecureEntryPoint(value); }
		}

		public bool ZoneKey
		{
			get { return GetZoneKey(); }
			set { SetZoneKey(value); }
		}
		#endregion
		
		public override TElDNSResourceRecord.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}
		
		#region MetaClass Implementation 
		
		/// <summary>
		/// Singleton factory, returned by GetMetaClass, that reports the concrete type and creates
		/// empty instances of it.
		/// </summary>
		public new class MetaClass : TElDNSResourceRecord.MetaClass
		{
			internal static readonly TElDNSPublicKeyRecord.MetaClass fInstance = new MetaClass();

			public static TElDNSPublicKeyRecord.MetaClass Instance{ get {return fInstance;}}

			public override Type ActualType{get {return typeof(TElDNSPublicKeyRecord);}}

			public override object @new()
			{
				return new TElDNSPublicKeyRecord();
			}
		}
		
		#endregion
		
	}
	
	[ComVisible(true)]
	public class TElDNSDelegationSignerRecord : TElDNSResourceRecord
	{
		protected internal byte FAlgorithm;
		protected internal byte[] FDigest;
		protected internal byte FDigestType;
		protected internal ushort FKeyTag;
		
		/// <summary>
		/// Counts 2 bytes of key tag, 1 of algorithm and 1 of digest type, plus the digest. A
		/// 32-byte digest gives 36.
		/// </summary>
		protected internal override int CalcRData()
		{
			int  result = 0;
			result = ((byte[])FDigest == null ? 0 : ((System.Array)(byte[])FDigest).Length) + 4;
			return result;
		}
		
		/// <summary>
		/// Mirrors CalcRData: key tag, algorithm, digest type, then the digest bytes, with Index
		/// advanced past all of them.
		/// </summary>
		protected internal override void SaveRData(ref byte[] Buffer, ref int Index)
		{
			int  C = 0;
			SBUtils.__Global.SwapUInt16(FKeyTag, ref Buffer, ref (Index));
			Buffer[Index++] = (byte)(FAlgorithm);
			Buffer[Index++] = (byte)(FDigestType);
			if ((C = ((byte[])FDigest == null ? 0 : ((System.Array)(byte[])FDigest).Length)) > 0)
			{
				SBUtils.__Global.SBMove(FDigest, 0, Buffer, Index, C);
				Index += C;
			}
		}
		
		protected internal void SetDigest(byte[] V)
		{
			FDigest = SBUtils.__Global.CloneArray((byte[])V);
		}
		
		public TElDNSDelegationSignerRecord() : base()
		{
			FAlgorithm = 0;
			SBUtils.__Global.SetLength(ref FDigest, 0);
			FDigestType = 0;
			FKeyTag = 0;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FDigest);
			base.Destroy();
		}
		
		public override void Assign(TElDNSResourceRecord Source)
		{
			base.Assign(Source);
			if (Source is TElDNSDelegationSignerRecord)
			{
				FAlgorithm = ((TElDNSDelegationSignerRecord)Source).FAlgorithm;
				FDigest = SBUtils.__Global.CloneArray(((TElDNSDelegationSignerRecord)Source).FDigest);
				FDigestType = ((TElDNSDelegationSignerRecord)Source).FDigestType;
				FKeyTag = ((TElDNSDelegationSignerRecord)Source).FKeyTag;
			}
		}
		
		public override void Read(Byte[] Buffer, ref ushort Offset)
		{
			base.Read(Buffer, ref Offset);
			// The 4 fixed bytes must be present. An empty digest is accepted, but shorter data
			// raises error 42812.
			if (((byte[])FData == null ? 0 : ((System.Array)(byte[])FData).Length) < 4)
			{
				
				throw new SBDNSSECUtils.EElDNSSECError(42812, "Invalid Delegation Signer (DS) record data size: {0} (expected at least 4 bytes)", ((byte[])FData == null ? 0 : ((System.Array)(byte[])FData).Length));
			}
			
			FKeyTag = SBUtils.__Global.SwapUInt16(FData, (uint)(0));
			FAlgorithm = (byte)(FData[2]);
			FDigestType = (byte)(FData[3]);
			// The digest is whatever follows the fixed header. For example, 36 bytes of data leave
			// a 32-byte digest.
			SBUtils.__Global.SetLength(ref FDigest, ((byte[])FData == null ? 0 : ((System.Array)(byte[])FData).Length) - 4);
			if (((byte[])FDigest == null ? 0 : ((System.Array)(byte[])FDigest).Length) > 0)
				SBUtils.__Global.SBMove(FData, 4, FDigest, 0, ((byte[])FDigest == null ? 0 : ((System.Array)(byte[])FDigest).Length));
		}
		
		/// <summary>
		/// Returns 0 when the key matches, otherwise an error code. 42774 means no key, 42775 means
		/// a key tag or algorithm mismatch, 42777 means a digest mismatch and 42773 means an
		/// unsupported digest type.
		/// </summary>
		public int  Validate(TElDNSPublicKeyRecord Key)
		{
			int  result = 0;
			byte[] Data = null;
			int  C = 0;
			byte[] Hash = null;
			if (Key == null)
			{
				return 42774;
			}
			
			// The cheap field comparison runs first, so a key with a different tag or algorithm is
			// rejected without hashing.
			if ((Key.KeyTag != FKeyTag) || (Key.Algorithm != FAlgorithm))
			{
				return 42775;
			}
			
			// Sized as wire-form owner name plus key RDATA. The name takes its length plus 2, for
			// example 13 bytes for "example.com", or a single byte when the name is empty. The key
			// RDATA is 4 header bytes plus the key.
			SBUtils.__Global.SetLength(ref Data, (((Key.Name == null) ? 0 : Key.Name.Length + (((Key.Name == null) ? 0 : Key.Name.Length) > 0 ? 1 : 0))) + 1 + 4 + ((byte[])Key.PublicKey == null ? 0 : ((System.Array)(byte[])Key.PublicKey).Length));
			C = 0;
			// The owner name is lowercased before it is written, since the digest is defined over
			// the canonical owner name followed by the key record's RDATA.
			SBDNSSECUtils.__Global.WriteDomainName(Key.Name.ToLower(CultureInfo.InvariantCulture), ref Data, ref C);
			SBUtils.__Global.SwapUInt16(Key.Flags, ref Data, ref C);
			Data[C++] = (byte)(Key.Protocol);
			Data[C++] = (byte)(Key.Algorithm);
			SBUtils.__Global.SBMove(Key.PublicKey, 0, Data, C, ((byte[])Key.PublicKey == null ? 0 : ((System.Array)(byte[])Key.PublicKey).Length));
			// Digest type 1 is matched with SHA-1 and digest type 2 with SHA-256. Any other value
			// returns 42773 without comparing anything.
			switch (FDigestType)
			{
				case 1 :
					Hash = SBUtils.__Global.DigestToByteArray160(SBSHA.__Global.HashSHA1(Data));
					if (SBUtils.__Global.CompareMem(FDigest, Hash))
						result = 0;
					else
						result = 42777;
					SBUtils.__Global.ReleaseArray(ref Hash);
					break;
				case 2 :
					Hash = SBUtils.__Global.DigestToByteArray256(SBSHA2.__Global.HashSHA256(Data, 0, (uint)((byte[])Data == null ? 0 : ((System.Array)(byte[])Data).Length)));
					if (SBUtils.__Global.CompareMem(FDigest, Hash))
						result = 0;
					else
						result = 42777;
					SBUtils.__Global.ReleaseArray(ref Hash);
					break;
				default:
					result = 42773;
					break;
			}
			SBUtils.__Global.ReleaseArray(ref Data);
			return result;
		}
		
		#region Properties Implementation 
		
		public byte Algorithm
		{
			get { return FAlgorithm; }
			set { FAlgorithm = value; }
		}

		public byte[] Digest
		{
			get { return FDigest; }
			set { SetDigest(value); }
		}

		public byte DigestType
		{
			get { return FDigestType; }
			set { FDigestType = value; }
		}

		public ushort KeyTag
		{
			get { return FKeyTag; }
			set { FKeyTag = value; }
		}
		#endregion
		
		public override TElDNSResourceRecord.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}
		
		#region MetaClass Implementation 
		
		public new class MetaClass : TElDNSResourceRecord.MetaClass
		{
			internal static readonly TElDNSDelegationSignerRecord.MetaClass fInstance = new MetaClass();

			public static TElDNSDelegationSignerRecord.MetaClass Instance{ get {return fInstance;}}

			public override Type ActualType{get {return typeof(TElDNSDelegationSignerRecord);}}

			public override object @new()
			{
				return new TElDNSDelegationSignerRecord();
			}
		}
		
		#endregion
		
	}
	
	[ComVisible(true)]
	public class TElDNSSignatureRecord : TElDNSResourceRecord
	{
		/// <summary>
		/// Validate rejects any algorithm number outside this set with 42773.
		/// </summary>
		private static readonly SBUtils.TElSet SupportedAlgorithms = new int[] { 1, 3, 5, 6, 7, 8, 10, 13 }    ;
		protected internal byte FAlgorithm;
		protected internal ushort FCoveredCode;
		protected internal TSBDNSResourceType FCoveredType;
		protected internal DateTime FExpiration;
		protected internal DateTime FInception;
		protected internal ushort FKeyTag;
		protected internal byte FLabels;
		protected internal uint FOriginalTTL;
		protected internal byte[] FSignature;
		protected internal string FSigner;
		
		/// <summary>
		/// Setting the code also updates the covered type (and SetCoveredType does the reverse), so
		/// the two fields always describe the same resource type.
		/// </summary>
		protected internal void SetCoveredCode(ushort Value)
		{
			if (FCoveredCode != Value)
			{
				FCoveredType = SBDNSSECUtils.__Global.ResourceCodeToType(Value);
				FCoveredCode = Value;
			}
		}
		
		protected internal void SetCoveredType(TSBDNSResourceType Value)
		{
			if (FCoveredType != Value)
			{
				FCoveredCode = SBDNSSECUtils.__Global.ResourceTypeToCode(Value);
				FCoveredType = Value;
			}
		}
		
		protected internal void SetSignature(byte[] V)
		{
			FSignature = SBUtils.__Global.CloneArray((byte[])V);
		}
		
		public TElDNSSignatureRecord() : base()
		{
			FAlgorithm = 0;
			FCoveredCode = 0;
			FCoveredType = TSBDNSResourceType.dnsUnknownResource;
			FExpiration = new DateTime(0);
			FInception = new DateTime(0);
			FKeyTag = 0;
			FLabels = 0;
			FOriginalTTL = 0;
			SBUtils.__Global.SetLength(ref FSignature, 0);
			FSigner = "";
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FSignature);
			base.Destroy();
		}
		
		public override void Assign(TElDNSResourceRecord Source)
		{
			base.Assign(Source);
			if (Source is TElDNSSignatureRecord)
			{
				FAlgorithm = ((TElDNSSignatureRecord)Source).FAlgorithm;
				FCoveredCode = ((TElDNSSignatureRecord)Source).FCoveredCode;
				FCoveredType = ((TElDNSSignatureRecord)Source).FCoveredType;
				FExpiration = ((TElDNSSignatureRecord)Source).FExpiration;
				FInception = ((TElDNSSignatureRecord)Source).FInception;
				FKeyTag = ((TElDNSSignatureRecord)Source).FKeyTag;
				FLabels = ((TElDNSSignatureRecord)Source).FLabels;
				FOriginalTTL = ((TElDNSSignatureRecord)Source).FOriginalTTL;
				FSignature = SBUtils.__Global.CloneArray(((TElDNSSignatureRecord)Source).FSignature);
				FSigner = ((TElDNSSignatureRecord)Source).FSigner;
			}
		}
		
		/// <summary>
		/// Builds FData as the signature RDATA without the signature bytes: the fixed fields
		/// followed by the signer name. The parameters are not read; the original TTL comes from
		/// FOriginalTTL.
		/// </summary>
		public override void Prepare(string CanonicalName, uint AOriginalTTL)
		{
			int  N = 0;
			// 18 fixed bytes: type 2, algorithm 1, labels 1, TTL 4, expiration 4, inception 4 and
			// key tag 2. The wire-form signer name adds its length plus 2, so a signer of
			// "example.com" gives 31.
			N = 18 + ((FSigner == null) ? 0 : FSigner.Length) + 2;
			SBUtils.__Global.SetLength(ref FData, N);
			N = 0;
			SBUtils.__Global.SwapUInt16(FCoveredCode, ref FData, ref N);
			FData[N] = FAlgorithm;
			N++;
			FData[N] = FLabels;
			N++;
			SBUtils.__Global.SwapUInt32(FOriginalTTL, ref FData, ref N);
			SBUtils.__Global.SwapUInt32((uint)SBUtils.__Global.DateTimeToUnixTime(FExpiration), ref FData, ref N);
			SBUtils.__Global.SwapUInt32((uint)SBUtils.__Global.DateTimeToUnixTime(FInception), ref FData, ref N);
			SBUtils.__Global.SwapUInt16(FKeyTag, ref FData, ref N);
			SBDNSSECUtils.__Global.WriteDomainName(FSigner, ref FData, ref N);
		}
		
		public override void Read(Byte[] Buffer, ref ushort Offset)
		{
			base.Read(Buffer, ref Offset);
			// The 18 fixed bytes plus at least one byte for the signer name make a minimum of 19.
			// Shorter data raises error 42811.
			if (((byte[])FData == null ? 0 : ((System.Array)(byte[])FData).Length) < 19)
			{
				
				throw new SBDNSSECUtils.EElDNSSECError(42811, "Invalid Signature (RRSIG) record data size: {0} (expected at least 19 bytes)", ((byte[])FData == null ? 0 : ((System.Array)(byte[])FData).Length));
			}
			
			// Goes through the CoveredCode property rather than the field, so the covered type is
			// derived from the code as well.
			CoveredCode = SBUtils.__Global.SwapUInt16(FData, (uint)(0));
			FAlgorithm = (byte)(FData[2]);
			FLabels = (byte)(FData[3]);
			FOriginalTTL = SBUtils.__Global.SwapUInt32(FData, 4);
			FExpiration = SBUtils.__Global.UnixTimeToDateTime((long)(SBUtils.__Global.SwapUInt32(FData, 8)));
			FInception = SBUtils.__Global.UnixTimeToDateTime((long)(SBUtils.__Global.SwapUInt32(FData, 12)));
			FKeyTag = SBUtils.__Global.SwapUInt16(FData, (uint)(16));
			// The signer name starts right after the 18 fixed bytes. ReadDomainName advances aRes
			// past the name.
			ushort aRes = 0x12;
			FSigner = SBDNSSECUtils.__Global.ReadDomainName(FData, ref (aRes));
			// Everything after the signer name is the signature. For example, 150 bytes of data
			// with a 13-byte signer name ending at offset 31 leave a 119-byte signature.
			SBUtils.__Global.SetLength(ref FSignature, ((byte[])FData == null ? 0 : ((System.Array)(byte[])FData).Length) - aRes);
			SBUtils.__Global.SBMove(FData, aRes, FSignature, 0, ((byte[])FSignature == null ? 0 : ((System.Array)(byte[])FSignature).Length));
		}
		
		/// <summary>
		/// Checks only the record's fields and the current time; the Signature bytes are not
		/// examined here. Returns 0 when every check passes, otherwise the code of the first check
		/// that fails.
		/// </summary>
		public int  Validate()
		{
			int  result = 0;
			// The do/while(false) block lets each failed check break straight to the return.
			// Checks run in order: algorithm, signer, labels, expiration, inception.
			do {
				if (!(SBUtils.TElSet.op_In(FAlgorithm, SupportedAlgorithms)))
				{
					result = 42773;
					break;
				}
				
				if (!SBDNSSECUtils.__Global.IsSubdomain(Name, Signer))
				{
					result = 42770;
					break;
				}
				
				int aC1 = SBDNSSECUtils.__Global.LabelCount(Name);
				// The Labels field may not exceed the label count of the owner name. A negative
				// count from LabelCount is reported with the same code, 42770.
				if ((Labels > aC1) || (aC1 < 0))
				{
					result = 42770;
					break;
				}
				
				// Times are compared in UTC. A record is accepted from Inception through
				// Expiration inclusive.
				DateTime aCTime = SBUtils.__Global.UTCNow();
				if (aCTime > Expiration)
				{
					result = 42771;
					break;
				}
				
				if (aCTime < Inception)
				{
					result = 42772;
					break;
				}
				
			}
			while (false);
			return result;
		}
		
		#region Properties Implementation 
		
		public byte Algorithm
		{
			get { return FAlgorithm; }
			set { FAlgorithm = value; }
		}

		public ushort CoveredCode
		{
			get { return FCoveredCode; }
			set { SetCoveredCode(value); }
		}

		public TSBDNSResourceType CoveredType
		{
			get { return FCoveredType; }
			set { SetCoveredType(value); }
		}

		public DateTime Expiration
		{
			get { return FExpiration; }
			set { FExpiration = value; }
		}

		public DateTime Inception
		{
			get { return FInception; }
			set { FInception = value; }
		}

		public ushort KeyTag
		{
			get { return FKeyTag; }
			set { FKeyTag = value; }
		}

		public byte Labels
		{
			get { return FLabels; }
			set { FLabels = value; }
		}

		public uint OriginalTTL
		{
			get { return FOriginalTTL; }
			set { FOriginalTTL = value; }
		}

		public byte[] Signature
		{
			get { return FSignature; }
			set { SetSignature(value); }
		}

		public string Signer
		{
			get { return FSigner; }
			set { FSigner = value; }
		}
		#endregion
		
		public override TElDNSResourceRecord.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}
		
		#region MetaClass Implementation 
		
		public new class MetaClass : TElDNSResourceRecord.MetaClass
		{
			internal static readonly TElDNSSignatureRecord.MetaClass fInstance = new MetaClass();

			public static TElDNSSignatureRecord.MetaClass Instance{ get {return fInstance;}}

			public override Type ActualType{get {return typeof(TElDNSSignatureRecord);}}

			public override object @new()
			{
				return new TElDNSSignatureRecord();
			}
		}
		
		#endregion
		
	}
	
	[ComVisible(true)]
	public class TElDNSNextSecureRecord : TElDNSResourceRecord
	{
		protected internal string FNextDomainName;
		/// <summary>
		/// Type bitmap indexed by type code: code N lives in byte N &gt;&gt; 3 under mask Bits[N
		/// &amp; 7]. Trailing zero bytes are allowed and are not written out.
		/// </summary>
		protected internal byte[] FResources;
		
		/// <summary>
		/// Adds the wire-form next name (length plus 2), then 2 header bytes plus the bytes up to
		/// the last nonzero one for each 32-byte window. For example, 40 bytes with only byte 35
		/// set skip window 0 and add 2 + 4 for window 1.
		/// </summary>
		protected internal override int CalcRData()
		{
			int  result = 0;
			int  BC = 0;
			int  LBR = 0;
			int  RC = 0;
			int  i = 0;
			int to__1 = 0;
			result = ((FNextDomainName == null) ? 0 : FNextDomainName.Length) + 2;
			if (((byte[])FResources == null ? 0 : ((System.Array)(byte[])FResources).Length) == 0)
				return result;
			BC = 0;
			// -1 means no nonzero byte seen yet. A window is emitted only when LBR >= BC.
			LBR = -1;
			RC = 0;
			to__1 = ((byte[])FResources == null ? 0 : ((System.Array)(byte[])FResources).Length) - 1;
			for (i = 0; i <= to__1; i++)
			{
				if (FResources[i] > 0)
				{
					LBR = i;
				}
				
				RC++;
				// Every 32 bytes close a window, which covers 256 type codes.
				if (RC == 32)
				{
					if (LBR >= BC)
						result = result + 2 + LBR - BC + 1;
					BC = i + 1;
					// Setting LBR to i, one below the new BC, marks the next window as empty until
					// a nonzero byte is found.
					LBR = i;
					RC = 0;
				}
				
			}
			// Handles the last, partial window. When the array length is a multiple of 32, the
			// final window was already closed inside the loop and this test fails.
			if (LBR >= BC)
			{
				result = result + 2;
				result = result + LBR - BC + 1;
			}
			
			return result;
		}
		
		/// <summary>
		/// Walks the bitmap exactly as CalcRData does and calls StoreBlock wherever CalcRData adds
		/// a window, so the written size matches the computed one.
		/// </summary>
		protected internal override void SaveRData(ref byte[] Buffer, ref int Index)
		{
			int  BC = 0;
			int  LBR = 0;
			int  RC = 0;
			int  i = 0;
			int to__1 = 0;
			SBDNSSECUtils.__Global.WriteDomainName(FNextDomainName, ref Buffer, ref (Index));
			if (((byte[])FResources == null ? 0 : ((System.Array)(byte[])FResources).Length) == 0)
				return;
			BC = 0;
			LBR = -1;
			RC = 0;
			to__1 = ((byte[])FResources == null ? 0 : ((System.Array)(byte[])FResources).Length) - 1;
			for (i = 0; i <= to__1; i++)
			{
				if (FResources[i] > 0)
				{
					LBR = i;
				}
				
				RC++;
				if (RC == 32)
				{
					if (LBR >= BC)
						StoreBlock(Buffer, ref Index, i, LBR, BC);
					BC = i + 1;
					LBR = i;
					RC = 0;
				}
				
			}
			if (LBR >= BC)
				StoreBlock(Buffer, ref Index, i, LBR, BC);
		}
		
		/// <summary>
		/// A code whose byte lies beyond the array reads as false. For example, code 48 reads byte
		/// 6 with mask Bits[0].
		/// </summary>
		protected internal bool GetResourceByCode(ushort Index)
		{
			bool result = false;
			ushort A = 0;
			byte B = 0;
			A = (ushort)((uint)Index >> 3);
			if ((A < 0) || (A >= ((byte[])FResources == null ? 0 : ((System.Array)(byte[])FResources).Length)))
				return result;
			Index = (ushort)((uint)Index & 0x7);
			B = (byte)(FResources[A] & __Global.Bits[Index]);
			result = B > 0;
			return result;
		}
		
		protected internal bool GetResourceByType(TSBDNSResourceType Index)
		{
			return GetResourceByCode(SBDNSSECUtils.__Global.ResourceTypeToCode(Index));
		}
		
		protected internal void SetResourceByCode(ushort Index, bool Value)
		{
			ushort A = 0;
			A = (ushort)((uint)Index >> 3);
			if ((A < 0) || (A >= ((byte[])FResources == null ? 0 : ((System.Array)(byte[])FResources).Length)))
			{
				// Clearing a bit beyond the array is a no-op. Setting one grows the array to A + 1
				// bytes, so setting code 48 on an empty bitmap gives 7 bytes.
				if (!Value)
					return;
				SBUtils.__Global.SetLength(ref FResources, A + 1);
			}
			
			Index = (ushort)((uint)Index & 0x7);
			if (Value)
				FResources[A] |= (byte)(__Global.Bits[Index]);
			else
				FResources[A] &= (byte)(__Global.NotBits[Index]);
		}
		
		protected internal void SetResourceByType(TSBDNSResourceType Index, bool Value)
		{
			SetResourceByCode(SBDNSSECUtils.__Global.ResourceTypeToCode(Index), Value);
		}
		
		public TElDNSNextSecureRecord() : base()
		{
			FNextDomainName = "";
			SBUtils.__Global.SetLength(ref FResources, 0);
			ResourceType = TSBDNSResourceType.dnsNextSecure;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FNextDomainName);
			SBUtils.__Global.ReleaseArray(ref FResources);
			base.Destroy();
		}
		
		public override void Assign(TElDNSResourceRecord Source)
		{
			base.Assign(Source);
			if (Source is TElDNSNextSecureRecord)
			{
				FNextDomainName = ((TElDNSNextSecureRecord)Source).FNextDomainName;
				FResources = SBUtils.__Global.CloneArray(((TElDNSNextSecureRecord)Source).FResources);
			}
		}
		
		#region Properties Implementation 
		
		public string NextDomainName
		{
			get { return FNextDomainName; }
			set { FNextDomainName = value; }
		}

		/// <summary>
		/// Exposed to other .NET languages as ResourceByCode; the type-based accessors below map
		/// the type to its code first.
		/// </summary>
		[IndexerName("ResourceByCode")]
		public bool this[ushort Index]
		{
			get { return GetResourceByCode(Index); }
			set { SetResourceByCode(Index, value); }
		}

		public bool get_ResourceByType(TSBDNSResourceType Index)
		{
			return GetResourceByType(Index);
		}

		public void set_ResourceByType(TSBDNSResourceType Index, bool value)
		{
			SetResourceByType(Index, value);
		}
		#endregion
		
		public override TElDNSResourceRecord.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}
		
		#region Support Code 
		
		/// <summary>
		/// Writes one window: its number, taken from I &gt;&gt; 5, then the byte count Last - First
		/// + 1, then those bytes of FResources. Index is advanced past all of them.
		/// </summary>
		private void StoreBlock(byte[] Buffer, ref int Index, int I, int Last, int First)
		{
			Buffer[Index++] = (byte)(I >> 5);
			I = Last - First + 1;
			Buffer[Index++] = (byte)(I);
			SBUtils.__Global.SBMove(FResources, First, Buffer, Index, I);
			Index += I;
		}
		#endregion
		
		#region MetaClass Implementation 
		
		public new class MetaClass : TElDNSResourceRecord.MetaClass
		{
			internal static readonly TElDNSNextSecureRecord.MetaClass fInstance = new MetaClass();

			public static TElDNSNextSecureRecord.MetaClass Instance{ get {return fInstance;}}

			public override Type ActualType{get {return typeof(TElDNSNextSecureRecord);}}

			public override object @new()
			{
				return new TElDNSNextSecureRecord();
			}
		}
		
		#endregion
		
	}
	#pragma warning restore 1591
}
