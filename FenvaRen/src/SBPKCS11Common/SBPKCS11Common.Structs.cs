/*
 * Describes PKCS#11 data structures as TElDynStruct subclasses, so that they can be converted to
 * and from the raw layout a native PKCS#11 module uses, where pointer and long-integer widths
 * differ by platform. Each class passes Alignment, PointerSize and LongIntSize to the base and
 * sets FMaxFieldLength. DoSerialize writes the fields through the base's Write calls, and
 * DoDeserialize reads them back in the same order. Nested versions are TPKCS11Version objects
 * created in the constructor, written with WriteStruct and refilled in place by ReadStruct.
 * Destroy frees those objects and the byte arrays before calling the base.
 */
using System;
using SBDynStruct;
using __Global = SBUtils.__Global;
namespace SBPKCS11Common
{
	#region Unit SBPKCS11Common


using SBPKCS11Base;

using SBUtils;

	/// <summary>
	/// Inherits SBUtils.__Global through the using alias, so that its members can be reached under
	/// this namespace's Unit name.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class Unit : __Global
	{
	}
	
	/// <summary>
	/// Holds two single-byte fields, major then minor. FMaxFieldLength is 1 because neither field
	/// is wider than a byte.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TPKCS11Version : TElDynStruct
	{
		public byte Major;
		public byte Minor;
		
		/// <summary>
		/// Writes Major before Minor. DoDeserialize reads in the same order, and swapping either
		/// method alone would exchange the two bytes.
		/// </summary>
		protected internal override void  DoSerialize()
		{
			TPKCS11Version __self = this;
			__self.WriteByte(Major);
			__self.WriteByte(Minor);
		}
		protected internal override void  DoDeserialize()
		{
			TPKCS11Version __self = this;
			Major = __self.ReadByte();
			Minor = __self.ReadByte();
		}
		public TPKCS11Version(int Alignment, int PointerSize, int LongIntSize) : base(Alignment, PointerSize, LongIntSize)
		{
			FMaxFieldLength = 1;
		}
		public override void  Destroy()
		{
			base.Destroy();
		}
	}
	/// <summary>
	/// The wire order differs from the declaration order: the four mutex callback pointers come
	/// first, then flags as a long integer, then pReserved, matching the PKCS#11
	/// initialize-arguments layout. A new instance has every pointer set to NullPtr and flags set
	/// to 0.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TPKCS11InitializeArgs : TElDynStruct
	{
		public uint flags;
		public IntPtr CreateMutex;
		public IntPtr DestroyMutex;
		public IntPtr LockMutex;
		public IntPtr UnlockMutex;
		
		public IntPtr pReserved;
		
		protected internal override void  DoSerialize()
		{
			TPKCS11InitializeArgs __self = this;
			__self.WritePtr(CreateMutex);
			__self.WritePtr(DestroyMutex);
			__self.WritePtr(LockMutex);
			__self.WritePtr(UnlockMutex);
			__self.WriteLongInt(flags);
			__self.WritePtr(pReserved);
		}
		protected internal override void  DoDeserialize()
		{
			TPKCS11InitializeArgs __self = this;
			// ReadPtr receives the current field value, and its result replaces that value.
			CreateMutex = __self.ReadPtr(CreateMutex);
			DestroyMutex = __self.ReadPtr(DestroyMutex);
			LockMutex = __self.ReadPtr(LockMutex);
			UnlockMutex = __self.ReadPtr(UnlockMutex);
			flags = (uint) __self.ReadLongInt();
			pReserved = __self.ReadPtr(pReserved);
		}
		public TPKCS11InitializeArgs(int Alignment, int PointerSize, int LongIntSize) : base(Alignment, PointerSize, LongIntSize)
		{
			CreateMutex = SBDynStruct.__Global.NullPtr();
			DestroyMutex = SBDynStruct.__Global.NullPtr();
			LockMutex = SBDynStruct.__Global.NullPtr();
			UnlockMutex = SBDynStruct.__Global.NullPtr();
			flags = 0;
			pReserved = SBDynStruct.__Global.NullPtr();
			// FMaxFieldLength takes PointerSize because five of the six fields are pointers.
			FMaxFieldLength = PointerSize;
		}
		public override void  Destroy()
		{
			base.Destroy();
		}
	}
	/// <summary>
	/// Adds LibraryParams between flags and pReserved. For that reason both methods are rewritten
	/// in full instead of calling the base versions, which would place pReserved directly after
	/// flags.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TPKCS11InitializeArgsNSS : TPKCS11InitializeArgs
	{
		public IntPtr LibraryParams;
		
		protected internal override void  DoSerialize()
		{
			TPKCS11InitializeArgsNSS __self = this;
			__self.WritePtr(CreateMutex);
			__self.WritePtr(DestroyMutex);
			__self.WritePtr(LockMutex);
			__self.WritePtr(UnlockMutex);
			__self.WriteLongInt(flags);
			__self.WritePtr(LibraryParams);
			__self.WritePtr(pReserved);
		}
		protected internal override void  DoDeserialize()
		{
			TPKCS11InitializeArgsNSS __self = this;
			CreateMutex = __self.ReadPtr(CreateMutex);
			DestroyMutex = __self.ReadPtr(DestroyMutex);
			LockMutex = __self.ReadPtr(LockMutex);
			UnlockMutex = __self.ReadPtr(UnlockMutex);
			flags = (uint) __self.ReadLongInt();
			LibraryParams = __self.ReadPtr(LibraryParams);
			pReserved = __self.ReadPtr(pReserved);
		}
		/// <summary>
		/// The base constructor has already nulled the inherited pointers, zeroed flags and set
		/// FMaxFieldLength, so only the added pointer needs setting here.
		/// </summary>
		public TPKCS11InitializeArgsNSS(int Alignment, int PointerSize, int LongIntSize) : base(Alignment, PointerSize, LongIntSize)
		{
			LibraryParams = SBDynStruct.__Global.NullPtr();
		}
		public override void  Destroy()
		{
			base.Destroy();
		}
	}
	/// <summary>
	/// Library information: the Cryptoki version, a 32-byte manufacturerID, flags, a 32-byte
	/// libraryDescription and the library version. The constructor sizes both arrays to 32, and
	/// DoDeserialize replaces them with fresh 32-byte reads, so the two lengths must stay equal.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TPKCS11Info : TElDynStruct
	{
		public TPKCS11Version cryptokiVersion;
		public byte[] manufacturerID;
		
		public uint flags;
		public byte[] libraryDescription;
		
		public TPKCS11Version libraryVersion;
		
		protected internal override void  DoSerialize()
		{
			TPKCS11Info __self = this;
			__self.WriteStruct(cryptokiVersion);
			__self.WriteArray(manufacturerID);
			__self.WriteLongInt(flags);
			__self.WriteArray(libraryDescription);
			__self.WriteStruct(libraryVersion);
		}
		protected internal override void  DoDeserialize()
		{
			TPKCS11Info __self = this;
			// ReadStruct fills the existing cryptokiVersion object and returns nothing, so the
			// constructor must create that object before any deserialization.
			__self.ReadStruct(cryptokiVersion);
			manufacturerID = __self.ReadArray(32);
			flags = (uint) __self.ReadLongInt();
			libraryDescription = __self.ReadArray(32);
			__self.ReadStruct(libraryVersion);
		}
		public TPKCS11Info(int Alignment, int PointerSize, int LongIntSize) : base(Alignment, PointerSize, LongIntSize)
		{
			cryptokiVersion = new TPKCS11Version(Alignment, PointerSize, LongIntSize);
			libraryVersion = new TPKCS11Version(Alignment, PointerSize, LongIntSize);
			SBUtils.__Global.SetLength(ref manufacturerID, 32);
			SBUtils.__Global.SetLength(ref libraryDescription, 32);
			flags = 0;
			// FMaxFieldLength is LongIntSize because the arrays and nested versions hold only
			// bytes, which leaves flags as the widest field.
			FMaxFieldLength = LongIntSize;
		}
		public override void  Destroy()
		{
			// FreeAndNil takes an object by reference, so each version goes through an object
			// temporary that is then cast back into its field.
			object TmpRecord = cryptokiVersion;
			SBUtils.__Global.FreeAndNil(ref TmpRecord);
			cryptokiVersion = (TPKCS11Version) TmpRecord;
			object TmpRecord2 = libraryVersion;
			SBUtils.__Global.FreeAndNil(ref TmpRecord2);
			libraryVersion = (TPKCS11Version) TmpRecord2;
			
			SBUtils.__Global.ReleaseArrays(ref manufacturerID, ref libraryDescription);
			base.Destroy();
		}
	}
	/// <summary>
	/// Slot information: a 64-byte slotDescription, a 32-byte manufacturerID, flags, then the
	/// hardware and firmware versions. As in TPKCS11Info, the SetLength sizes in the constructor
	/// must match the ReadArray counts of 64 and 32.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TPKCS11SlotInfo : TElDynStruct
	{
		public byte[] slotDescription;
		public byte[] manufacturerID;
		
		public uint flags;
		public TPKCS11Version hardwareVersion;
		
		public TPKCS11Version firmwareVersion;
		
		protected internal override void  DoSerialize()
		{
			TPKCS11SlotInfo __self = this;
			__self.WriteArray(slotDescription);
			__self.WriteArray(manufacturerID);
			__self.WriteLongInt(flags);
			__self.WriteStruct(hardwareVersion);
			__self.WriteStruct(firmwareVersion);
		}
		protected internal override void  DoDeserialize()
		{
			TPKCS11SlotInfo __self = this;
			slotDescription = __self.ReadArray(64);
			manufacturerID = __self.ReadArray(32);
			flags = (uint) __self.ReadLongInt();
			__self.ReadStruct(hardwareVersion);
			__self.ReadStruct(firmwareVersion);
		}
		public TPKCS11SlotInfo(int Alignment, int PointerSize, int LongIntSize) : base(Alignment, PointerSize, LongIntSize)
		{
			hardwareVersion = new TPKCS11Version(Alignment, PointerSize, LongIntSize);
			firmwareVersion = new TPKCS11Version(Alignment, PointerSize, LongIntSize);
			SBUtils.__Global.SetLength(ref slotDescription, 64);
			SBUtils.__Global.SetLength(ref manufacturerID, 32);
			flags = 0;
			FMaxFieldLength = LongIntSize;
		}
		public override void  Destroy()
		{
			object TmpRecord = hardwareVersion;
			SBUtils.__Global.FreeAndNil(ref TmpRecord);
			hardwareVersion = (TPKCS11Version) TmpRecord;
			object TmpRecord2 = firmwareVersion;
			SBUtils.__Global.FreeAndNil(ref TmpRecord2);
			firmwareVersion = (TPKCS11Version) TmpRecord2;
			
			SBUtils.__Global.ReleaseArrays(ref slotDescription, ref manufacturerID);
			base.Destroy();
		}
	}
	/// <summary>
	/// Token information in a fixed order: byte arrays of 32, 32, 16 and 16 bytes, then flags and
	/// ten counters as long integers, then two nested versions, then a 16-byte utcTime. With
	/// LongIntSize 4 the eleven long integers take 44 bytes, and with 8 they take 88. The arrays
	/// add 96 bytes, plus 16 for utcTime, before any padding the base adds.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TPKCS11TokenInfo : TElDynStruct
	{
		public byte[] _label;
		public byte[] manufacturerID;
		public byte[] model;
		public byte[] serialNumber;
		public uint flags;
		
		public uint ulMaxSessionCount;
		
		public uint ulSessionCount;
		
		public uint ulMaxRwSessionCount;
		
		public uint ulRwSessionCount;
		
		public uint ulMaxPinLen;
		
		public uint ulMinPinLen;
		
		public uint ulTotalPublicMemory;
		
		public uint ulFreePublicMemory;
		
		public uint ulTotalPrivateMemory;
		
		public uint ulFreePrivateMemory;
		
		public TPKCS11Version hardwareVersion;
		
		public TPKCS11Version firmwareVersion;
		
		public byte[] utcTime;
		
		protected internal override void  DoSerialize()
		{
			TPKCS11TokenInfo __self = this;
			__self.WriteArray(_label);
			__self.WriteArray(manufacturerID);
			__self.WriteArray(model);
			__self.WriteArray(serialNumber);
			__self.WriteLongInt(flags);
			__self.WriteLongInt(ulMaxSessionCount);
			__self.WriteLongInt(ulSessionCount);
			__self.WriteLongInt(ulMaxRwSessionCount);
			__self.WriteLongInt(ulRwSessionCount);
			__self.WriteLongInt(ulMaxPinLen);
			__self.WriteLongInt(ulMinPinLen);
			__self.WriteLongInt(ulTotalPublicMemory);
			__self.WriteLongInt(ulFreePublicMemory);
			__self.WriteLongInt(ulTotalPrivateMemory);
			__self.WriteLongInt(ulFreePrivateMemory);
			__self.WriteStruct(hardwareVersion);
			__self.WriteStruct(firmwareVersion);
			__self.WriteArray(utcTime);
		}
		/// <summary>
		/// Fields are read one after another, so a ReadArray count that differs from the
		/// constructor's SetLength would shift every field that follows.
		/// </summary>
		protected internal override void  DoDeserialize()
		{
			TPKCS11TokenInfo __self = this;
			_label = __self.ReadArray(32);
			manufacturerID = __self.ReadArray(32);
			model = __self.ReadArray(16);
			serialNumber = __self.ReadArray(16);
			flags = (uint) __self.ReadLongInt();
			ulMaxSessionCount = (uint) __self.ReadLongInt();
			ulSessionCount = (uint) __self.ReadLongInt();
			ulMaxRwSessionCount = (uint) __self.ReadLongInt();
			ulRwSessionCount = (uint) __self.ReadLongInt();
			ulMaxPinLen = (uint) __self.ReadLongInt();
			ulMinPinLen = (uint) __self.ReadLongInt();
			ulTotalPublicMemory = (uint) __self.ReadLongInt();
			ulFreePublicMemory = (uint) __self.ReadLongInt();
			ulTotalPrivateMemory = (uint) __self.ReadLongInt();
			ulFreePrivateMemory = (uint) __self.ReadLongInt();
			__self.ReadStruct(hardwareVersion);
			__self.ReadStruct(firmwareVersion);
			utcTime = __self.ReadArray(16);
		}
		public TPKCS11TokenInfo(int Alignment, int PointerSize, int LongIntSize) : base(Alignment, PointerSize, LongIntSize)
		{
			hardwareVersion = new TPKCS11Version(Alignment, PointerSize, LongIntSize);
			firmwareVersion = new TPKCS11Version(Alignment, PointerSize, LongIntSize);
			SBUtils.__Global.SetLength(ref _label, 32);
			SBUtils.__Global.SetLength(ref manufacturerID, 32);
			SBUtils.__Global.SetLength(ref model, 16);
			SBUtils.__Global.SetLength(ref serialNumber, 16);
			SBUtils.__Global.SetLength(ref utcTime, 16);
			flags = 0;
			FMaxFieldLength = LongIntSize;
		}
		public override void  Destroy()
		{
			object TmpRecord = hardwareVersion;
			SBUtils.__Global.FreeAndNil(ref TmpRecord);
			hardwareVersion = (TPKCS11Version) TmpRecord;
			object TmpRecord2 = firmwareVersion;
			SBUtils.__Global.FreeAndNil(ref TmpRecord2);
			firmwareVersion = (TPKCS11Version) TmpRecord2;
			
			SBUtils.__Global.ReleaseArray(ref _label);
			SBUtils.__Global.ReleaseArray(ref manufacturerID);
			SBUtils.__Global.ReleaseArray(ref model);
			SBUtils.__Global.ReleaseArray(ref serialNumber);
			SBUtils.__Global.ReleaseArray(ref utcTime);
			base.Destroy();
		}
	}
	/// <summary>
	/// Session information as four long integers: slotID, state, flags and ulDeviceError. That is
	/// why FMaxFieldLength is LongIntSize.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TPKCS11SessionInfo : TElDynStruct
	{
		public uint slotID;
		public uint state;
		
		public uint flags;
		public uint ulDeviceError;
		
		protected internal override void  DoSerialize()
		{
			TPKCS11SessionInfo __self = this;
			__self.WriteLongInt(slotID);
			__self.WriteLongInt(state);
			__self.WriteLongInt(flags);
			__self.WriteLongInt(ulDeviceError);
		}
		protected internal override void  DoDeserialize()
		{
			TPKCS11SessionInfo __self = this;
			slotID = (uint) __self.ReadLongInt();
			state = (uint) __self.ReadLongInt();
			flags = (uint) __self.ReadLongInt();
			ulDeviceError = (uint) __self.ReadLongInt();
		}
		public TPKCS11SessionInfo(int Alignment, int PointerSize, int LongIntSize) : base(Alignment, PointerSize, LongIntSize)
		{
			FMaxFieldLength = LongIntSize;
		}
		public override void  Destroy()
		{
			base.Destroy();
		}
	}
	/// <summary>
	/// One attribute entry: a type code, a pointer to the value buffer and the buffer's length.
	/// Destroy does not release the buffer pValue points to. FMaxFieldLength is the larger of the
	/// two widths; for example, LongIntSize 4 with PointerSize 8 gives 8.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TPKCS11Attribute : TElDynStruct
	{
		public uint _type;
		public IntPtr pValue;
		
		public uint ulValueLen;
		
		protected internal override void  DoSerialize()
		{
			TPKCS11Attribute __self = this;
			__self.WriteLongInt(_type);
			__self.WritePtr(pValue);
			__self.WriteLongInt(ulValueLen);
		}
		protected internal override void  DoDeserialize()
		{
			TPKCS11Attribute __self = this;
			_type = (uint) __self.ReadLongInt();
			pValue = __self.ReadPtr(pValue);
			ulValueLen = (uint) __self.ReadLongInt();
		}
		public TPKCS11Attribute(int Alignment, int PointerSize, int LongIntSize) : base(Alignment, PointerSize, LongIntSize)
		{
			pValue = SBDynStruct.__Global.NullPtr();
			FMaxFieldLength = (int) Math.Max(LongIntSize, PointerSize);
		}
		public override void  Destroy()
		{
			base.Destroy();
		}
	}
	/// <summary>
	/// A mechanism descriptor shaped like TPKCS11Attribute: a mechanism code, a parameter pointer
	/// and the parameter length, written and read in that order. pParameter starts as NullPtr.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class SB_CK_MECHANISM : TElDynStruct
	{
		public uint mechanism;
		public IntPtr pParameter;
		
		public uint ulParameterLen;
		
		protected internal override void  DoSerialize()
		{
			SB_CK_MECHANISM __self = this;
			__self.WriteLongInt(mechanism);
			__self.WritePtr(pParameter);
			__self.WriteLongInt(ulParameterLen);
		}
		protected internal override void  DoDeserialize()
		{
			SB_CK_MECHANISM __self = this;
			mechanism = (uint) __self.ReadLongInt();
			pParameter = __self.ReadPtr(pParameter);
			ulParameterLen = (uint) __self.ReadLongInt();
		}
		public SB_CK_MECHANISM(int Alignment, int PointerSize, int LongIntSize) : base(Alignment, PointerSize, LongIntSize)
		{
			pParameter = SBDynStruct.__Global.NullPtr();
			FMaxFieldLength = (int) Math.Max(LongIntSize, PointerSize);
		}
		public override void  Destroy()
		{
			base.Destroy();
		}
	}
	/// <summary>
	/// Mechanism details as three long integers: minimum key size, maximum key size and flags,
	/// written and read in that order.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TPKCS11MechanismInfo : TElDynStruct
	{
		public uint ulMinKeySize;
		public uint ulMaxKeySize;
		
		public uint flags;
		
		protected internal override void  DoSerialize()
		{
			TPKCS11MechanismInfo __self = this;
			__self.WriteLongInt(ulMinKeySize);
			__self.WriteLongInt(ulMaxKeySize);
			__self.WriteLongInt(flags);
		}
		protected internal override void  DoDeserialize()
		{
			TPKCS11MechanismInfo __self = this;
			ulMinKeySize = (uint) __self.ReadLongInt();
			ulMaxKeySize = (uint) __self.ReadLongInt();
			flags = (uint) __self.ReadLongInt();
		}
		public TPKCS11MechanismInfo(int Alignment, int PointerSize, int LongIntSize) : base(Alignment, PointerSize, LongIntSize)
		{
			FMaxFieldLength = (int) Math.Max(LongIntSize, PointerSize);
		}
		public override void  Destroy()
		{
			base.Destroy();
		}
	}
	
	#endregion
}
