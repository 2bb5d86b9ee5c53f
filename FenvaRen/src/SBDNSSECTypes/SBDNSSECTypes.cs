/*
 * Models two DNSSEC resource record types: one with algorithm, flags, iteration count, salt, next
 * owner name and a type bitmap, and a parameter record with only algorithm, flags, iterations and
 * salt. Both override CalcRData and SaveRData, which must agree: CalcRData returns the byte count
 * that SaveRData then writes at Index. The array setters and Assign clone their input rather than
 * keep the caller's array. Each class nests a MetaClass singleton, returned by GetMetaClass, whose
 * @new builds a fresh record of that class.
 */
using System;


using System.Security.Cryptography;


using System.Runtime.InteropServices;

using SBUtils;




using SBConstants;


using SBHMAC;


using SBSHA;


using SBRSA;


using SBASN1Tree;

using SBASN1;


using SBPublicKeyCrypto;



using SBDSA;




using SBDNSSECUtils;

namespace SBDNSSECTypes
{
	/// <summary>
	/// Record whose wire data ends with a type bitmap split into windows of 256 type codes, each
	/// written only if it has a set bit.
	/// </summary>
	[ComVisible(true)]
	public class TElDNSNextSecure3Record : TElDNSResourceRecord
	{
		
		/// <summary>
		/// Bit 0 is the opt-out flag exposed by OptOut; the other bits are stored and written
		/// unchanged.
		/// </summary>
		protected internal byte FFlags;

		protected internal byte FAlgorithm;

		protected internal ushort FIterations;

		protected internal byte[] FNextOwnerName;

		/// <summary>
		/// Type bitmap: the bit for type code N sits in byte N &gt;&gt; 3 under mask Bits[N &amp;
		/// 7]. It grows when a code past its end is set.
		/// </summary>
		protected internal byte[] FResources;

		protected internal byte[] FSalt;

		protected internal override int CalcRData()
		{
			// The 5 covers algorithm, flags, two iteration bytes and the salt length byte; the 1
			// added below is the next-owner-name length byte.
			int Result = 5;
			Result += (FSalt != null ? FSalt.Length : 0);
			Result += 1;
			Result += (FNextOwnerName != null ? FNextOwnerName.Length : 0);
			int CC = 0;
			int I = 0;
			// Each window of 32 bitmap bytes (256 type codes) is sized as 2 header bytes plus its
			// length up to its last non-zero byte, so this must match the blocks SaveRData writes. For example, bytes
			// {0x40,0,0x22} give 2+3=5.
			for (I = 0; I < (FResources != null ? FResources.Length : 0) - 1 + 1; I++)
			{
				if ((CC > 0) && ((I & 31) == 0))
				{
					Result += 2;
					Result += CC;
					CC = 0;
				}
				if (FResources[I] != 0)
					CC = (I & 31) + 1;
			}
			if (CC > 0)
			{
				Result += 2;
				Result += CC;
			}
			return Result;
		}

		protected internal override void SaveRData(ref byte[] Buffer, ref int Index)
		{
			int I = 0;
			int CC = 0;
			int BN = 0;
			I = 0;
			int temp_ = Index;
			// The field order here must match CalcRData's count: algorithm, flags, iterations via
			// SwapUInt16, then length-prefixed salt and next owner name.
			Buffer[ temp_] = FAlgorithm; Index = checked(temp_ + 1);
			int temp__ = Index;
			Buffer[ temp__] = FFlags; Index = checked(temp__ + 1);
			SBUtils.Unit.SwapUInt16(FIterations, ref Buffer, ref Index);
			CC = FSalt != null ? FSalt.Length : 0;
			int temp___ = Index;
			// The salt length is stored as a single byte ahead of the salt.
			Buffer[ temp___] = (byte) CC; Index = checked(temp___ + 1);
			if (CC > 0)
			{
				SBUtils.Unit.SBMove( FSalt,0, Buffer, Index, CC);
				Index += CC;
			}
			CC = FNextOwnerName != null ? FNextOwnerName.Length : 0;
			int temp____ = Index;
			Buffer[ temp____] = (byte) CC; Index = checked(temp____ + 1);
			if (CC > 0)
			{
				SBUtils.Unit.SBMove( FNextOwnerName,0, Buffer, Index, CC);
				Index += CC;
			}
			CC = 0;
			for (I = 0; I < (FResources != null ? FResources.Length : 0) - 1 + 1; I++)
			{
				// A block is flushed when a new window of 32 starts and the previous window had
				// non-zero bytes. Windows with no set bits are never written.
				if ((CC > 0) && ((I & 31) == 0))
				{
					SaveResourceBlock(ref BN, I, ref Buffer, ref Index, CC);
					CC = 0;
				}
				if (FResources[I] != 0)
					CC = (I & 31) + 1;
			}
			if (CC > 0)
				SaveResourceBlock(ref BN, I, ref Buffer, ref Index, CC);
		}

		protected internal bool GetOptOut()
		{
			bool Result = false;
			Result = (((FFlags & 1)) != 0);
			return Result;
		}

		protected internal bool GetResourceByCode(ushort Index)
		{
			bool Result = false;
			// Byte and bit are split from the code. Example: code 46 gives byte 5 and bit index 46
			// & 7 = 6.
			ushort BN = checked((ushort) (Index >> 3));
			// A code past the end of the bitmap reads as false and does not grow the array.
			if (BN >= (ushort) (FResources != null ? FResources.Length : 0))
				return Result;
			Index &= 7;
			Result = ((FResources[BN] & SBDNSSECTypes.Unit.Bits[Index])) != 0;
			return Result;
		}

		protected internal bool GetResourceByType(TSBDNSResourceType Index)
		{
			bool Result = false;
			// The enum is turned into its numeric code first, then the same bitmap lookup applies.
			Result = GetResourceByCode(SBDNSSECUtils.Unit.ResourceTypeToCode(Index));
			return Result;
		}

		protected internal void SetOptOut(bool Value)
		{
			if (Value)
				FFlags = (byte)(FFlags | 1);
			else
				FFlags = (byte)(FFlags & 254);
		}

		protected internal void SetResourceByCode(ushort Index, bool Value)
		{
			ushort BN = checked((ushort) (Index >> 3));
			if (BN >= (ushort) (FResources != null ? FResources.Length : 0))
			{
				// Clearing a code past the end needs no storage, so nothing is allocated. Setting
				// one grows the bitmap to BN + 1 bytes.
				if (!Value)
					return;
				SBUtils.Unit.SetLength(ref FResources, checked(BN + 1));
			}
			Index &= 7;
			if (Value)
				FResources[BN] =(byte)((FResources[BN]) | SBDNSSECTypes.Unit.Bits[Index]);
			else
				FResources[BN] =(byte)((FResources[BN]) & SBDNSSECTypes.Unit.NotBits[Index]);
		}

		protected internal void SetResourceByType(TSBDNSResourceType Index, bool Value)
		{
			SetResourceByCode(SBDNSSECUtils.Unit.ResourceTypeToCode(Index), Value);
		}

		protected internal void SetSalt(byte[] V)
		{
			// Stores a copy, so later changes to the caller's array do not reach the record.
			FSalt = SBUtils.Unit.CloneArray( V);
		}

		protected internal void SetNextOwnerName(byte[] V)
		{
			FNextOwnerName = SBUtils.Unit.CloneArray( V);
		}

		public TElDNSNextSecure3Record()
			: base()
		{
			FAlgorithm = 0;
			FFlags = 0;
			FIterations = 0;
			// Starts with empty arrays, so the length checks in CalcRData and SaveRData see zero.
			SBUtils.Unit.SetLength(ref FNextOwnerName,0);
			SBUtils.Unit.SetLength(ref FResources,0);
			SBUtils.Unit.SetLength(ref FSalt,0);
			ResourceType = TSBDNSResourceType.dnsNextSecure3;
		}

		/// <summary>
		/// Releases this class's arrays before the base class cleans up its own state.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.Unit.ReleaseArray(ref FNextOwnerName);
			SBUtils.Unit.ReleaseArray( ref FResources);
			SBUtils.Unit.ReleaseArray( ref FSalt);
			base.Destroy();
		}

		public override void Assign(TElDNSResourceRecord Source)
		{
			// The base copies the common record fields. The extra fields are copied, with cloned
			// arrays, only when Source is the same class; otherwise they keep their current
			// values.
			base.Assign(Source);
			if (Source is TElDNSNextSecure3Record)
			{
				FAlgorithm = ((TElDNSNextSecure3Record) Source).FAlgorithm;
				FFlags = ((TElDNSNextSecure3Record) Source).FFlags;
				FIterations = ((TElDNSNextSecure3Record) Source).FIterations;
				FNextOwnerName = SBUtils.Unit.CloneArray( ((TElDNSNextSecure3Record) Source).FNextOwnerName);
				FResources = SBUtils.Unit.CloneArray( ((TElDNSNextSecure3Record) Source).FResources);
				FSalt = SBUtils.Unit.CloneArray( ((TElDNSNextSecure3Record) Source).FSalt);
			}
		}

		public byte Algorithm
		{
			get
			{
				return FAlgorithm;
			}

			set
			{
				FAlgorithm = value;
			}
		}

		public byte Flags
		{
			get
			{
				return FFlags;
			}

			set
			{
				FFlags = value;
			}
		}

		public ushort Iterations
		{
			get
			{
				return FIterations;
			}

			set
			{
				FIterations = value;
			}
		}

		public byte[] NextOwnerName
		{
			get
			{
				return FNextOwnerName;
			}

			set
			{
				SetNextOwnerName(value);
			}
		}

		public bool OptOut
		{
			get
			{
				return GetOptOut();
			}

			set
			{
				SetOptOut(value);
			}
		}

		/// <summary>
		/// Exposed as the indexer ResourceByCode; get_ResourceByType and set_ResourceByType give
		/// the same access keyed by resource type.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("ResourceByCode")]
		public bool this[ushort Index]
		{
			get
			{
				return GetResourceByCode(Index);
			}

			set
			{
				SetResourceByCode(Index, value);
			}
		}

		public bool get_ResourceByType(TSBDNSResourceType Index)
		{
			return GetResourceByType(Index);
		}

		public void set_ResourceByType(TSBDNSResourceType Index, bool value)
		{
			SetResourceByType(Index,value);
		}

		public byte[] Salt
		{
			get
			{
				return FSalt;
			}

			set
			{
				SetSalt(value);
			}
		}

		public class MetaClass : TElDNSResourceRecord.MetaClass
		{
			
			internal static readonly MetaClass fInstance;

			public MetaClass()
			{
				// No code
			}

			public new static MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			
			public override Type ActualType
			{
				get
				{
					return typeof(TElDNSNextSecure3Record);
				}
			}

			/// <summary>
			/// Creates the single shared instance once, when the class is first used; Instance and
			/// GetMetaClass both return it.
			/// </summary>
			static MetaClass()
			{
				fInstance = new MetaClass();
			}

			public override object @new()
			{
				return new TElDNSNextSecure3Record();
			}
		}


		
		
		public override TElDNSResourceRecord.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		/// <summary>
		/// This writes a block number byte and a length byte, then copies BlockSize bitmap bytes
		/// from FResources, starting at BN*32.
		/// </summary>
		private void SaveResourceBlock(ref int BN, int I, ref byte[] Buffer, ref int Index, int BlockSize)
		{
			BN = (I - 1) >> 5;
			int temp_ = Index;
			Buffer[ temp_] = (byte) BN; Index = checked(temp_ + 1);
			int temp__ = Index;
			Buffer[ temp__] = (byte) BlockSize; Index = checked(temp__ + 1);
			SBUtils.Unit.SBMove( FResources, BN * 32, Buffer, Index, BlockSize);
			Index += BlockSize;
		}
	}

	/// <summary>
	/// Parameter record: the same leading fields as the record above, without the next owner name
	/// or the type bitmap.
	/// </summary>
	[ComVisible(true)]
	public class TElDNSNextSecure3ParamRecord : TElDNSResourceRecord
	{

		protected internal byte FFlags;

		protected internal byte FAlgorithm;

		protected internal ushort FIterations;

		protected internal byte[] FSalt;
		
		protected internal override int CalcRData()
		{
			// Five fixed bytes (algorithm, flags, two iteration bytes, salt length) plus the salt
			// itself.
			return (FSalt != null ? FSalt.Length : 0) + 5;
		}

		protected internal override void SaveRData(ref byte[] Buffer, ref int Index)
		{
			int CC = 0;
			int temp_ = Index;
			Buffer[ temp_] = FAlgorithm; Index = checked(temp_ + 1);
			int temp__ = Index;
			Buffer[ temp__] = FFlags; Index = checked(temp__ + 1);
			SBUtils.Unit.SwapUInt16(FIterations, ref Buffer, ref Index);
			CC = FSalt != null ? FSalt.Length : 0;
			int temp___ = Index;
			Buffer[ temp___] = (byte) CC; Index = checked(temp___ + 1);
			if (CC > 0)
			{
				
				SBUtils.Unit.SBMove( FSalt, 0, Buffer, Index, CC);
				Index += CC;
			}
		}

		protected internal bool GetOptOut()
		{
			bool Result = false;
			Result = (((FFlags & 1)) != 0);
			return Result;
		}

		protected internal void SetOptOut(bool Value)
		{
			if (Value)
				FFlags = (byte)(FFlags | 1);
			else
				FFlags = (byte)(FFlags & 254);
		}

		protected internal void SetSalt(byte[] V)
		{
			FSalt = SBUtils.Unit.CloneArray( V);
		}

		public TElDNSNextSecure3ParamRecord()
			: base()
		{
			FAlgorithm = 0;
			FFlags = 0;
			FIterations = 0;
			SBUtils.Unit.SetLength(ref FSalt,0);
			ResourceType = TSBDNSResourceType.dnsNextSecure3Param;
		}

		public override void Destroy()
		{
			SBUtils.Unit.ReleaseArray(ref FSalt);
			base.Destroy();
		}

		public override void Assign(TElDNSResourceRecord Source)
		{
			base.Assign(Source);
			if (Source is TElDNSNextSecure3ParamRecord)
			{
				FAlgorithm = ((TElDNSNextSecure3ParamRecord) Source).FAlgorithm;
				FFlags = ((TElDNSNextSecure3ParamRecord) Source).FFlags;
				FIterations = ((TElDNSNextSecure3ParamRecord) Source).FIterations;
				FSalt = SBUtils.Unit.CloneArray( ((TElDNSNextSecure3ParamRecord) Source).FSalt);
			}
		}

		public override void Read(byte[] Buffer, ref ushort Offset)
		{
			base.Read(Buffer, ref Offset);
			int DataLen = FData != null ? FData.Length : 0;
			// Rejects data too short for the fixed fields or for the salt length declared in byte
			// 4. Example: 7 bytes with FData[4] = 3 leaves 2 < 3, so it throws.
			if ((DataLen < 5) || (DataLen - 5 < FData[4]))
				throw new IndexOutOfRangeException();
			FAlgorithm = FData[0];
			FFlags = FData[1];
			// Iterations are taken from bytes 2 and 3, mirroring the SwapUInt16 write in
			// SaveRData.
			FIterations = SBUtils.Unit.SwapUInt16(FData, 2);
			SBUtils.Unit.SetLength(ref FSalt, FData[4]);
			// The salt starts at offset 5; any bytes after it are ignored.
			SBUtils.Unit.SBMove( FData, 5, FSalt, 0, FData[4]);
		}

		public byte Algorithm
		{
			
			get
			{
				return FAlgorithm;
			}

			set
			{
				FAlgorithm = value;
			}
		}

		public byte Flags
		{
			get
			{
				return FFlags;
			}

			set
			{
				FFlags = value;
			}
		}

		public ushort Iterations
		{
			get
			{
				return FIterations;
			}

			set
			{
				FIterations = value;
			}
		}

		public bool OptOut
		{
			get
			{
				return GetOptOut();
			}

			set
			{
				SetOptOut(value);
			}
		}

		public byte[] Salt
		{
			get
			{
				return FSalt;
			}

			set
			{
				SetSalt(value);
			}
		}

		public class MetaClass : TElDNSResourceRecord.MetaClass
		{
			
			internal static readonly MetaClass fInstance;

			public MetaClass()
			{
				// No code
			}

			public new static MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			
			public override Type ActualType
			{
				get
				{
					return typeof(TElDNSNextSecure3ParamRecord);
				}
			}

			static MetaClass()
			{
				fInstance = new MetaClass();
			}

			public override object @new()
			{
				return new TElDNSNextSecure3ParamRecord();
			}
		}


		public override TElDNSResourceRecord.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}
	}
}
