/*
 * Models DNS resource records as a base class plus six subclasses: IPv4 address, name server,
 * canonical name, start of authority, well-known service and domain name pointer. Each record can
 * parse its data out of a message buffer and can build a wire image of itself. Read is called with
 * the offset at the RDLENGTH field: the base copies the raw RDATA into FData and moves the offset
 * past it, then the subclass decodes its own fields. Prepare works the other way: it asks the
 * subclass for its RDATA length through CalcRData, sizes FData, writes owner name, type code,
 * class, TTL and length, and then lets SaveRData append the RDATA. Write emits whatever FData
 * holds at that moment, and each class has a nested MetaClass singleton that creates instances of
 * that exact type.
 */
using System;
using System.Data.Common;
using SBDNSSECUtils;
using SBStrUtils;
using SBUtils;


namespace SBDNSSECTypes
{
	/// <summary>
	/// Base record holding the owner name, class, TTL, and the type in both enum and numeric form.
	/// CalcRData and SaveRData throw here, so Prepare only works on a subclass that overrides both.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElDNSResourceRecord : TSBDisposableBase
	{
		
		protected internal ushort FClass;
		
		/// <summary>
		/// Contents depend on the last call: the raw RDATA after Read, or the full owner-to-RDATA
		/// image after Prepare. Data and Write expose it unchanged.
		/// </summary>
		protected internal byte[] FData;
		
		protected internal string FName;
		
		protected internal uint FTimeToLive;
		
		protected internal TSBDNSResourceType FType;
		
		/// <summary>
		/// Prepare writes this numeric code, not FType. Changes should go through the ResourceType
		/// or ResourceCode setters, which update both fields together.
		/// </summary>
		protected internal ushort FTypeCode;
		
		
		/// <summary>
		/// Must return exactly the number of bytes SaveRData will write, because Prepare uses it
		/// both to size FData and as the RDLENGTH value.
		/// </summary>
		protected internal virtual int CalcRData()
		{
			throw new EElNotImplementedError("Not implemented");
		}
		
		protected internal virtual void SaveRData(ref byte[] Buffer, ref int Index)
		{
			throw new EElNotImplementedError("Not implemented");
		}
		
		/// <summary>
		/// Maps the numeric code to its enum value; the guard skips the lookup when the code is
		/// unchanged.
		/// </summary>
		protected internal void SetCode(ushort Value)
		{
			if (FTypeCode != Value)
			{
				this.FTypeCode = Value;
				FType = SBDNSSECUtils.__Global.ResourceCodeToType(Value);
			}
		}
		
		/// <summary>
		/// Choosing dnsUnknownResource sets the code to 0 without a lookup; any other value takes
		/// its code from ResourceTypeToCode. Subclass constructors set ResourceType, and this is
		/// how each gets its code.
		/// </summary>
		protected internal void SetType(TSBDNSResourceType Value)
		{
			if (FType != Value)
			{
				this.FType = Value;
				if (Value == TSBDNSResourceType.dnsUnknownResource)
				{
					FTypeCode = 0;
				}
				else
				{
					FTypeCode = SBDNSSECUtils.__Global.ResourceTypeToCode(Value);
				}
			}
		}
		
		/// <summary>
		/// Starts as an unknown record with code 0, class 0, TTL 0, an empty name and empty FData.
		/// </summary>
		public TElDNSResourceRecord()
		{
			FClass = 0;
			SBUtils.__Global.SetLength(ref FData, 0);
			FName = SBStrUtils.__Global.EmptyString;
			FTimeToLive = 0;
			FType = TSBDNSResourceType.dnsUnknownResource;
			FTypeCode = 0;
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FData);
			SBUtils.__Global.ReleaseString(ref FName);
			base.Destroy();
		}
		
		/// <summary>
		/// Subclass overrides call this first, then copy their own fields only when Source is the
		/// same subclass. Assigning across record kinds therefore leaves the target's specific
		/// fields as they were.
		/// </summary>
		public virtual void Assign(TElDNSResourceRecord Source)
		{
			FName = Source.FName;
			FTimeToLive = Source.FTimeToLive;
			FType = Source.FType;
		}
		
		/// <summary>
		/// Builds the image with CanonicalName as owner and OriginalTTL as TTL; FName and
		/// FTimeToLive are not used here. The buffer allows the name length plus 2, then 2 for
		/// type, 2 for class, 4 for TTL, 2 for RDLENGTH, and the RDATA.
		/// </summary>
		public virtual void Prepare(string CanonicalName, uint OriginalTTL)
		{
			int RDataLength = CalcRData();
			// Example: an IPv4 record with owner "example.com" (11 chars) needs 11 + 2 + 2 + 2 + 4
			// + 2 + 4 = 27 bytes.
			SBUtils.__Global.SetLength(ref FData, (CanonicalName != null ? CanonicalName.Length : 0) + 2 + 2 + 2 + 4 + 2 + RDataLength);
			int Index = 0;
			SBDNSSECUtils.__Global.WriteDomainName(CanonicalName, ref FData, ref Index);
			SBUtils.__Global.SwapUInt16(FTypeCode, ref FData, ref Index);
			SBUtils.__Global.SwapUInt16(FClass, ref FData, ref Index);
			SBUtils.__Global.SwapUInt32(OriginalTTL, ref FData, ref Index);
			// RDLENGTH is cast to 16 bits, so CalcRData must stay below 65536 for the length field
			// to match the bytes SaveRData writes.
			SBUtils.__Global.SwapUInt16((ushort )RDataLength, ref FData, ref Index);
			SaveRData(ref FData, ref Index);
		}
		
		/// <summary>
		/// Offset must point at the two-byte RDLENGTH field, so the caller has already consumed the
		/// owner name, type, class and TTL. On return Offset sits just past the RDATA. With
		/// RDLENGTH 0, FData stays empty and Offset moves by 2 only.
		/// </summary>
		public virtual void Read(byte[] Buffer, ref ushort Offset)
		{
			// Cleared first so a failed bounds check or a zero-length RDATA does not leave the
			// previous record's bytes behind.
			SBUtils.__Global.SetLength(ref FData, 0);
			SBDNSSECUtils.__Global.CheckBufferBounds(Buffer, Offset);
			int RDataLength = SBUtils.__Global.SwapUInt16(Buffer, Offset);
			Offset += 2;
			if (RDataLength > 0)
			{
				SBDNSSECUtils.__Global.CheckBufferBounds(Buffer, Offset);
				SBUtils.__Global.SetLength(ref FData, RDataLength);
				SBUtils.__Global.SBMove(Buffer, Offset, FData, 0, RDataLength);
				Offset += Convert.ToUInt16(RDataLength);
			}
		}
		
		/// <summary>
		/// Output is the raw RDATA after Read or the full image after Prepare; nothing is written
		/// when FData is empty.
		/// </summary>
		public virtual void Write(System.IO.Stream Stream)
		{
			if ((FData != null ? FData.Length : 0) > 0)
			{
				Stream.Write(FData, 0, FData.Length);
			}
		}
		
		
		public byte[] Data
		{
			get { return FData; }
		}
		
		public string Name
		{
			get { return FName; }
			set { FName = value; }
		}
		
		public ushort ResourceClass
		{
			get { return FClass; }
			set { FClass = value; }
		}
		
		public ushort ResourceCode
		{
			get { return FTypeCode; }
			// Setting the code also updates ResourceType through ResourceCodeToType.
			set { SetCode(value); }
		}
		
		public TSBDNSResourceType ResourceType
		{
			get { return FType; }
			set { SetType(value); }
		}
		
		public uint TimeToLive
		{
			get { return FTimeToLive; }
			set { FTimeToLive = value; }
		}

        public virtual TElDNSResourceRecord.MetaClass GetMetaClass()
        {
            return TElDNSResourceRecord.MetaClass.Instance;
        }

        public class MetaClass 
        {
            internal static readonly MetaClass fInstance;

            public static SBDNSSECTypes.TElDNSResourceRecord.MetaClass Instance { get { return fInstance; } }

            public virtual System.Type @ActualType { get { return typeof(TElDNSResourceRecord); } }
            
            
    static MetaClass()
    {
        fInstance = new MetaClass();
    }
            
            public virtual object @new()
            { return new TElDNSResourceRecord(); } 
        }

				}
	
	
	
	/// <summary>
	/// A record: the RDATA is four address bytes, kept in FAddress as dotted-decimal text.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElDNSIPv4AddressRecord : TElDNSResourceRecord
	{
		
		protected internal string FAddress;
		
		
		/// <summary>
		/// A record RDATA has a fixed length of four bytes.
		/// </summary>
		protected internal override int CalcRData()
		{
			return 4;
		}
		
		protected internal override void SaveRData(ref byte[] Buffer, ref int Index)
		{
			SBDNSSECUtils.__Global.WriteIPv4Address(FAddress, ref Buffer, ref Index);
		}
		
		public TElDNSIPv4AddressRecord()
		{
			FAddress = SBStrUtils.__Global.EmptyString;
			ResourceType = TSBDNSResourceType.dnsIPv4Address;
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FAddress);
			base.Destroy();
		}
		
		public override void Assign(TElDNSResourceRecord Source)
		{
			base.Assign(Source);
			if (Source is TElDNSIPv4AddressRecord)
			{
				FAddress = (Source as TElDNSIPv4AddressRecord).FAddress;
			}
		}
		
		public override void Read(byte[] Buffer, ref ushort Offset)
		{
			base.Read(Buffer, ref Offset);
			if ((FData != null ? FData.Length : 0) != 4)
			{
				throw new SBDNSSECUtils.EElDNSSECError(42806, "Invalid IPv4 (A) record data size: {0} (expected 4 bytes)", FData != null ? FData.Length : 0);
			}
			FAddress = string.Format("{0}.{1}.{2}.{3}", FData[0], FData[1], FData[2], FData[3]);
		}
		
		public string Address
		{
			get { return FAddress; }
			set { FAddress = value; }
		}

        public override TElDNSResourceRecord.MetaClass GetMetaClass()
        {
            return TElDNSIPv4AddressRecord.MetaClass.Instance;
        }

        public new class MetaClass : TElDNSResourceRecord.MetaClass
        {
            internal static readonly MetaClass fInstance;

            public static SBDNSSECTypes.TElDNSIPv4AddressRecord.MetaClass Instance { get { return fInstance; } }

            public override System.Type @ActualType { get { return typeof(TElDNSIPv4AddressRecord); } }
            
            
    static MetaClass()
    {
        fInstance = new MetaClass();
    }
            
            public override object @new()
            { return new TElDNSIPv4AddressRecord(); } 
        }
			}
	
	
	
	/// <summary>
	/// Name server record whose RDATA is a single domain name.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElDNSNameServerRecord : TElDNSResourceRecord
	{
		
		protected internal string FHostName;
		
		
		/// <summary>
		/// Name length plus 2, the same allowance Prepare gives the owner name; for example
		/// "ns1.example.com" (15 chars) gives 17.
		/// </summary>
		protected internal override int CalcRData()
		{
			return (FHostName != null ? FHostName.Length : 0) + 2;
		}
		
		protected internal override void SaveRData(ref byte[] Buffer, ref int Index)
		{
			SBDNSSECUtils.__Global.WriteDomainName(FHostName, ref Buffer, ref Index);
		}
		
		public TElDNSNameServerRecord()
		{
			FHostName = SBStrUtils.__Global.EmptyString;
			ResourceType = TSBDNSResourceType.dnsNameServer;
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FHostName);
			base.Destroy();
		}
		
		public override void Assign(TElDNSResourceRecord Source)
		{
			base.Assign(Source);
			if (Source is TElDNSNameServerRecord)
			{
				FHostName = (Source as TElDNSNameServerRecord).FHostName;
			}
		}
		
		/// <summary>
		/// Index is taken before the base read moves Offset, then stepped over the two RDLENGTH
		/// bytes so it points at the start of RDATA. The name is parsed from the whole message
		/// Buffer, not from FData. Offset stays where the base put it, at the RDATA end given by
		/// RDLENGTH.
		/// </summary>
		public override void Read(byte[] Buffer, ref ushort Offset)
		{
			ushort Index = Offset;
			base.Read(Buffer, ref Offset);
			Index += 2;
			SBDNSSECUtils.__Global.CheckBufferBounds(Buffer, Index);
			FHostName = SBDNSSECUtils.__Global.ReadDomainName(Buffer, ref Index);
		}
		
		public string HostName
		{
			get { return FHostName; }
			set { FHostName = value; }
		}

        public override TElDNSResourceRecord.MetaClass GetMetaClass()
        {
            return TElDNSNameServerRecord.MetaClass.Instance;
        }

        public new class MetaClass : TElDNSResourceRecord.MetaClass
        {
            internal static readonly MetaClass fInstance;

            public static SBDNSSECTypes.TElDNSNameServerRecord.MetaClass Instance { get { return fInstance; } }

            public override System.Type @ActualType { get { return typeof(TElDNSNameServerRecord); } }
            
            
    static MetaClass()
    {
        fInstance = new MetaClass();
    }
            
            public override object @new()
            { return new TElDNSNameServerRecord(); } 
        }
			}
	
	
	
	/// <summary>
	/// Canonical name record; its single domain name is sized, written and read the same way as the
	/// name server's host name.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElDNSCanonicalNameRecord : TElDNSResourceRecord
	{
		
		protected internal string FDomain;
		
		
		protected internal override int CalcRData()
		{
			return (FDomain != null ? FDomain.Length : 0) + 2;
		}
		
		protected internal override void SaveRData(ref byte[] Buffer, ref int Index)
		{
			SBDNSSECUtils.__Global.WriteDomainName(FDomain, ref Buffer, ref Index);
		}
		
		public TElDNSCanonicalNameRecord()
		{
			FDomain = SBStrUtils.__Global.EmptyString;
			ResourceType = TSBDNSResourceType.dnsCanonicalName;
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FDomain);
			base.Destroy();
		}
		
		public override void Assign(TElDNSResourceRecord Source)
		{
			base.Assign(Source);
			if (Source is TElDNSCanonicalNameRecord)
			{
				FDomain = (Source as TElDNSCanonicalNameRecord).FDomain;
			}
		}
		
		/// <summary>
		/// Index restarts at the RDATA start for name parsing, while Offset follows RDLENGTH as set
		/// by the base read.
		/// </summary>
		public override void Read(byte[] Buffer, ref ushort Offset)
		{
			ushort Index = Offset;
			base.Read(Buffer, ref Offset);
			Index += 2;
			SBDNSSECUtils.__Global.CheckBufferBounds(Buffer, Index);
			FDomain = SBDNSSECUtils.__Global.ReadDomainName(Buffer, ref Index);
		}
		
		public string Domain
		{
			get { return FDomain; }
			set { FDomain = value; }
		}

        public override TElDNSResourceRecord.MetaClass GetMetaClass()
        {
            return TElDNSCanonicalNameRecord.MetaClass.Instance;
        }

        public new class MetaClass : TElDNSResourceRecord.MetaClass
        {
            internal static readonly MetaClass fInstance;

            public static SBDNSSECTypes.TElDNSCanonicalNameRecord.MetaClass Instance { get { return fInstance; } }

            public override System.Type @ActualType { get { return typeof(TElDNSCanonicalNameRecord); } }
            
            
    static MetaClass()
    {
        fInstance = new MetaClass();
    }
            
            public override object @new()
            { return new TElDNSCanonicalNameRecord(); } 
        }
			}
	
	
	
	/// <summary>
	/// Start-of-authority record: the RDATA is the server name, the person name, then five 32-bit
	/// values in the order serial, refresh, retry, expire, minimum TTL. SaveRData and Read both use
	/// that order.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElDNSStartOfAuthorityRecord : TElDNSResourceRecord
	{
		
		protected internal uint FExpire;
		
		protected internal uint FMinimumTTL;
		
		protected internal string FPerson;
		
		protected internal uint FRefresh;
		
		protected internal uint FRefreshRetry;
		
		protected internal uint FSerial;
		
		protected internal string FServer;
		
		
		/// <summary>
		/// Each name counts as its length plus 2, and the five 32-bit values add 20. Example:
		/// server "ns.example.com" (14) and person "admin.example.com" (17) give 16 + 19 + 20 = 55.
		/// </summary>
		protected internal override int CalcRData()
		{
			return (FServer != null ? FServer.Length : 0) + 2 + (FPerson != null ? FPerson.Length : 0) + 2 + 20;
		}
		
		protected internal override void SaveRData(ref byte[] Buffer, ref int Index)
		{
			SBDNSSECUtils.__Global.WriteDomainName(FServer, ref Buffer, ref Index);
			SBDNSSECUtils.__Global.WriteDomainName(FPerson, ref Buffer, ref Index);
			SBUtils.__Global.SwapUInt32(FSerial, ref Buffer, ref Index);
			SBUtils.__Global.SwapUInt32(FRefresh, ref Buffer, ref Index);
			SBUtils.__Global.SwapUInt32(FRefreshRetry, ref Buffer, ref Index);
			SBUtils.__Global.SwapUInt32(FExpire, ref Buffer, ref Index);
			SBUtils.__Global.SwapUInt32(FMinimumTTL, ref Buffer, ref Index);
		}
		
		public TElDNSStartOfAuthorityRecord()
		{
			FExpire = 0;
			FMinimumTTL = 0;
			FPerson = SBStrUtils.__Global.EmptyString;
			FRefresh = 0;
			FRefreshRetry = 0;
			FSerial = 0;
			FServer = SBStrUtils.__Global.EmptyString;
			ResourceType = TSBDNSResourceType.dnsStartOfAuthority;
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FPerson);
			SBUtils.__Global.ReleaseString(ref FServer);
			base.Destroy();
		}
		
		public override void Assign(TElDNSResourceRecord Source)
		{
			base.Assign(Source);
			if (Source is TElDNSStartOfAuthorityRecord)
			{
				FExpire = (Source as TElDNSStartOfAuthorityRecord).FExpire;
				FMinimumTTL = (Source as TElDNSStartOfAuthorityRecord).FMinimumTTL;
				FRefresh = (Source as TElDNSStartOfAuthorityRecord).FRefresh;
				FRefreshRetry = (Source as TElDNSStartOfAuthorityRecord).FRefreshRetry;
				FPerson = (Source as TElDNSStartOfAuthorityRecord).FPerson;
				FSerial = (Source as TElDNSStartOfAuthorityRecord).FSerial;
				FServer = (Source as TElDNSStartOfAuthorityRecord).FServer;
			}
		}
		
		/// <summary>
		/// Both names are read from the message Buffer. Each 32-bit field is bounds-checked at its
		/// position before Index advances by 4. Offset itself stays at the RDATA end set by the
		/// base read.
		/// </summary>
		public override void Read(byte[] Buffer, ref ushort Offset)
		{
			ushort Index = Offset;
			base.Read(Buffer, ref Offset);
			Index += 2;
			SBDNSSECUtils.__Global.CheckBufferBounds(Buffer, Index);
			FServer = SBDNSSECUtils.__Global.ReadDomainName(Buffer, ref Index);
			SBDNSSECUtils.__Global.CheckBufferBounds(Buffer, Index);
			FPerson = SBDNSSECUtils.__Global.ReadDomainName(Buffer, ref Index);
			SBDNSSECUtils.__Global.CheckBufferBounds(Buffer, Index);
			FSerial = SBUtils.__Global.SwapUInt32(Buffer, Index);
			Index += 4;
			SBDNSSECUtils.__Global.CheckBufferBounds(Buffer, Index);
			FRefresh = SBUtils.__Global.SwapUInt32(Buffer, Index);
			Index += 4;
			SBDNSSECUtils.__Global.CheckBufferBounds(Buffer, Index);
			FRefreshRetry = SBUtils.__Global.SwapUInt32(Buffer, Index);
			Index += 4;
			SBDNSSECUtils.__Global.CheckBufferBounds(Buffer, Index);
			FExpire = SBUtils.__Global.SwapUInt32(Buffer, Index);
			Index += 4;
			SBDNSSECUtils.__Global.CheckBufferBounds(Buffer, Index);
			FMinimumTTL = SBUtils.__Global.SwapUInt32(Buffer, Index);
			Index += 4;
		}
		
		public uint Expire
		{
			get { return FExpire; }
			set { FExpire = value; }
		}
		
		public uint MinimumTTL
		{
			get { return FMinimumTTL; }
			set { FMinimumTTL = value; }
		}
		
		public string Person
		{
			get { return FPerson; }
			set { FPerson = value; }
		}
		
		public uint Refresh
		{
			get { return FRefresh; }
			set { FRefresh = value; }
		}
		
		public uint RefreshRetry
		{
			get { return FRefreshRetry; }
			set { FRefreshRetry = value; }
		}
		
		public uint Serial
		{
			get { return FSerial; }
			set { FSerial = value; }
		}
		
		public string Server
		{
			get { return FServer; }
			set { FServer = value; }
		}

        public override TElDNSResourceRecord.MetaClass GetMetaClass()
        {
            return TElDNSStartOfAuthorityRecord.MetaClass.Instance;
        }

        public new class MetaClass : TElDNSResourceRecord.MetaClass
        {
            internal static readonly MetaClass fInstance;

            public static SBDNSSECTypes.TElDNSStartOfAuthorityRecord.MetaClass Instance { get { return fInstance; } }

            public override System.Type @ActualType { get { return typeof(TElDNSStartOfAuthorityRecord); } }
            
            
    static MetaClass()
    {
        fInstance = new MetaClass();
    }
            
            public override object @new()
            { return new TElDNSStartOfAuthorityRecord(); } 
        }
			}
	
	
	
	[System.Runtime.InteropServices.ComVisible(true)]
	public partial class TElDNSWellKnownServiceRecord : TElDNSResourceRecord
	{
		
		/// <summary>
		/// Dotted-decimal address; together with FProtocol and FBits it forms the RDATA: 4 address
		/// bytes, 1 protocol byte, then the bitmap.
		/// </summary>
		protected internal string FAddress;
		
		/// <summary>
		/// Service bitmap with the most significant bit first: bit index i lives in byte i &gt;&gt;
		/// 3 at position 7 - i % 8.
		/// </summary>
		protected internal byte[] FBits;
		
		protected internal byte FProtocol;
		
		
		/// <summary>
		/// Five fixed bytes plus the bitmap; a 3-byte bitmap gives 8.
		/// </summary>
		protected internal override int CalcRData()
		{
			return 5 + (FBits != null ? FBits.Length : 0);
		}
		
		protected internal override void SaveRData(ref byte[] Buffer, ref int Index)
		{
			SBDNSSECUtils.__Global.WriteIPv4Address(FAddress, ref Buffer, ref Index);
			Buffer[Index] = FProtocol;
			Index++;
			int NumBytes = FBits != null ? FBits.Length : 0;
			if (NumBytes > 0)
			{
				SBUtils.__Global.SBMove(FBits, 0, Buffer, Index, NumBytes);
				Index += NumBytes;
			}
		}
		
		/// <summary>
		/// Example: bit 25 maps to byte 3, position 6, mask 0x40. Indexes past the end of FBits
		/// read as false rather than failing, while negative indexes raise error 42808.
		/// </summary>
		protected internal bool GetBit(int Index)
		{
			if (Index < 0)
			{
				throw new SBDNSSECUtils.EElDNSSECError(42808, "Invalid index value: {0}", Index);
			}
			int ByteIndex = Index >> 3;
			byte BitIndex = Convert.ToByte(7 - Index % 8);
			return ByteIndex < (FBits != null ? FBits.Length : 0) && (((FBits[ByteIndex] & (1 << BitIndex)) == 0) == false);
		}
		
		/// <summary>
		/// A bit beyond the end first grows FBits to ByteIndex + 1 bytes; SetBit(25, true) on an
		/// empty bitmap makes it 4 bytes long.
		/// </summary>
		protected internal void SetBit(int Index, bool Value)
		{
			if (Index < 0)
			{
				throw new SBDNSSECUtils.EElDNSSECError(42808, "Invalid index value: {0}", Index);
			}
			int ByteIndex = Index >> 3;
			byte BitIndex = Convert.ToByte(7 - Index % 8);
			if (ByteIndex >= (FBits != null ? FBits.Length : 0))
			{
				SBUtils.__Global.SetLength(ref FBits, ByteIndex + 1);
			}
			if (Value)
			{
				FBits[ByteIndex] |= Convert.ToByte(1 << BitIndex);
			}
			else
			{
				FBits[ByteIndex] &= (byte)~(1 << BitIndex);
				// Only a cleared last byte is trimmed, and only that one byte; zero bytes before
				// it stay. With bits 0 and 25 set, clearing bit 25 shortens 4 bytes to 3, not 1.
				if (FBits[ByteIndex] == 0 && (FBits != null ? FBits.Length : 0) == ByteIndex + 1)
				{
					SBUtils.__Global.SetLength(ref FBits, ByteIndex);
				}
			}
		}
		
		public TElDNSWellKnownServiceRecord()
		{
			FAddress = SBStrUtils.__Global.EmptyString;
			SBUtils.__Global.SetLength(ref FBits, 0);
			FProtocol = 0;
			ResourceType = TSBDNSResourceType.dnsWellKnownService;
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FAddress);
			SBUtils.__Global.ReleaseArray(ref FBits);
			base.Destroy();
		}
		
		public override void Assign(TElDNSResourceRecord Source)
		{
			base.Assign(Source);
			if (Source is TElDNSWellKnownServiceRecord)
			{
				FAddress = (Source as TElDNSWellKnownServiceRecord).FAddress;
				FProtocol = (Source as TElDNSWellKnownServiceRecord).FProtocol;
				// The bitmap is cloned so later SetBit calls on one record do not change the
				// other.
				FBits = SBUtils.__Global.CloneArray((Source as TElDNSWellKnownServiceRecord).FBits);
			}
		}
		
		/// <summary>
		/// Empties only the bitmap; address and protocol keep their values.
		/// </summary>
		public void Clear()
		{
			SBUtils.__Global.SetLength(ref FBits, 0);
		}
		
		/// <summary>
		/// Needs at least 5 bytes, else error 42809. Everything after the protocol byte becomes
		/// FBits. FData is emptied at the end, so Write outputs nothing after a Read until Prepare
		/// rebuilds it.
		/// </summary>
		public override void Read(byte[] Buffer, ref ushort Offset)
		{
			base.Read(Buffer, ref Offset);
			if ((FData != null ? FData.Length : 0) < 5)
			{
				throw new SBDNSSECUtils.EElDNSSECError(42809, "Invalid Well-Known-Service (WKS) record data size: {0} (expected at least 5 bytes)", FData != null ? FData.Length : 0);
			}
			FAddress = string.Format("{0}.{1}.{2}.{3}", FData[0], FData[1], FData[2], FData[3]);
			FProtocol = FData[4];
			SBUtils.__Global.SetLength(ref FBits, (FData != null ? FData.Length : 0) - 5);
			if ((FBits != null ? FBits.Length : 0) > 0)
			{
				SBUtils.__Global.SBMove(FData, 5, FBits, 0, FBits != null ? FBits.Length : 0);
			}
			SBUtils.__Global.SetLength(ref FData, 0);
		}
		
		public string Address
		{
			get { return FAddress; }
			set { FAddress = value; }
		}
		
		public int Count
		{
			get { return GetCount(); }
		}
		
		/// <summary>
		/// Exposed under the name Bits; reads and writes go through GetBit and SetBit and follow
		/// their growing and trimming rules.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Bits")]
		public bool this[int Index]
		{
			get
			{
				return GetBit(Index);
			}
			set
			{
				SetBit(Index, value);
			}
		}
		
		public byte Protocol
		{
			get { return FProtocol; }
			set { FProtocol = value; }
		}

        public override TElDNSResourceRecord.MetaClass GetMetaClass()
        {
            return TElDNSWellKnownServiceRecord.MetaClass.Instance;
        }

        public new class MetaClass : TElDNSResourceRecord.MetaClass
        {
            internal static readonly MetaClass fInstance;

            public static SBDNSSECTypes.TElDNSWellKnownServiceRecord.MetaClass Instance { get { return fInstance; } }

            public override System.Type @ActualType { get { return typeof(TElDNSWellKnownServiceRecord); } }
            
            
    static MetaClass()
    {
        fInstance = new MetaClass();
    }
            
            public override object @new()
            { return new TElDNSWellKnownServiceRecord(); } 
        }
			}
	
	
	
	/// <summary>
	/// Pointer record; its RDATA is one domain name, handled with the same sizing and offset rules
	/// as the canonical name record.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElDNSDomainNamePointerRecord : TElDNSResourceRecord
	{
		
		protected internal string FDomain;
		
		
		protected internal override int CalcRData()
		{
			return (FDomain != null ? FDomain.Length : 0) + 2;
		}
		
		protected internal override void SaveRData(ref byte[] Buffer, ref int Index)
		{
			SBDNSSECUtils.__Global.WriteDomainName(FDomain, ref Buffer, ref Index);
		}
		
		public TElDNSDomainNamePointerRecord()
		{
			FDomain = SBStrUtils.__Global.EmptyString;
			ResourceType = TSBDNSResourceType.dnsDomainNamePointer;
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FDomain);
			base.Destroy();
		}
		
		public override void Assign(TElDNSResourceRecord Source)
		{
			base.Assign(Source);
			if (Source is TElDNSDomainNamePointerRecord)
			{
				FDomain = (Source as TElDNSDomainNamePointerRecord).FDomain;
			}
		}
		
		/// <summary>
		/// Index is moved past RDLENGTH to the RDATA start, and the name is parsed from the full
		/// Buffer. Offset keeps the RDATA end from the base read.
		/// </summary>
		public override void Read(byte[] Buffer, ref ushort Offset)
		{
			ushort Index = Offset;
			base.Read(Buffer, ref Offset);
			Index += 2;
			SBDNSSECUtils.__Global.CheckBufferBounds(Buffer, Index);
			FDomain = SBDNSSECUtils.__Global.ReadDomainName(Buffer, ref Index);
		}
		
		public string Domain
		{
			get { return FDomain; }
			set { FDomain = value; }
		}

        public override TElDNSResourceRecord.MetaClass GetMetaClass()
        {
            return TElDNSDomainNamePointerRecord.MetaClass.Instance;
        }

        public new class MetaClass : TElDNSResourceRecord.MetaClass
        {
            internal static readonly MetaClass fInstance;

            public static SBDNSSECTypes.TElDNSDomainNamePointerRecord.MetaClass Instance { get { return fInstance; } }

            public override System.Type @ActualType { get { return typeof(TElDNSDomainNamePointerRecord); } }
            
            
    static MetaClass()
    {
        fInstance = new MetaClass();
    }
            
            public override object @new()
            { return new TElDNSDomainNamePointerRecord(); } 
        }
			}
}
