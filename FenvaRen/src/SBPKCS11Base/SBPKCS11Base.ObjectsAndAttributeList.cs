/*
 * Builds PKCS #11 attribute templates as two index-parallel lists of IDs and byte values, and
 * wraps token objects that read and write attributes through TElPKCS11Utils and the module's C_
 * functions. An object holds a module, session, slot and handle, and each getter queries the token
 * live until ReadProperties fills a snapshot of cached fields. Clone serializes a template into a
 * pinned buffer, calls C_CopyObject and wraps the new handle through the MetaClass factory from
 * GetClassType, so the copy keeps the runtime class. TElPKCS11DataObject adds the application,
 * object ID and value attributes, and TElPKCS11Consumer declares the callbacks a recipient
 * implements.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Security;
using SBUtils;

namespace SBPKCS11Base
{
	/// <summary>
	/// This class should be used as a ancestor for callback recipients.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public abstract class TElPKCS11Consumer
	{
		/// <summary>
		/// All five members declared by this class without a body are abstract, so a concrete
		/// consumer must implement every one; this one receives the slot whose sessions are to be
		/// closed.
		/// </summary>
		[SecuritySafeCritical]
		protected internal abstract void CloseAllSessions(TElPKCS11SlotInfo Slot);

		/// <summary>
		/// Takes a session handle and an event code and returns a uint; the meaning of both codes
		/// is left to the implementing class.
		/// </summary>
		[SecuritySafeCritical]
		protected internal abstract uint HandleNotification(uint hSession, uint aEvent);

		[SecuritySafeCritical]
		protected internal abstract void RescanContents(TElPKCS11SessionInfo Session);

		[SecuritySafeCritical]
		protected internal abstract void UpdateContents(TElPKCS11SessionInfo Session);

		[SecuritySafeCritical]
		protected internal abstract byte[] GetUniqueID();

		public TElPKCS11Consumer()
		{
		}

		/// <summary>
		/// UniqueID calls GetUniqueID on every read, so the array comes from the subclass each time
		/// and nothing is cached here.
		/// </summary>
		public byte[] UniqueID
		{
			get
			{
				return GetUniqueID();
			}
		}

	}

	/// <summary>
	/// The attribute list to pass to the C_SetAttribute method.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public partial class TElPKCS11AttributeList : TSBDisposableBase 
	{

		/// <summary>
		/// FAttributes is a plain ArrayList, so each entry is unboxed as uint here; Add, Insert,
		/// SetCount and SetAttribute all store boxed uint values, which keeps this cast valid.
		/// </summary>
		protected uint GetAttribute(int Index)
		{
			return (uint)FAttributes[Index];
		}

		protected void SetAttribute(int Index, uint Value)
		{
			FAttributes[Index] = Value;
		}

		/// <summary>
		/// The same Index addresses an ID in FAttributes and its bytes in FValues.
		/// </summary>
		protected byte[] GetValue(int Index)
		{
			return FValues[Index];
		}

		/// <summary>
		/// The given array reference is stored as passed; Add and Insert instead store the result
		/// of CloneArray.
		/// </summary>
		protected void SetValue(int Index, byte[] Value)
		{
			FValues[Index] = Value;
		}

		/// <summary>
		/// Count is taken from FAttributes alone and relies on FValues always having the same
		/// length.
		/// </summary>
		protected int GetCount()
		{
			return FAttributes.Count;
		}

		/// <summary>
		/// Trims or pads both lists together. Example: going from 3 entries to 1 removes index 2
		/// and then index 1; going from 1 to 3 appends two placeholder entries with ID 0xFFFFFFFF
		/// and an empty value. A target of 0 empties the list.
		/// </summary>
		protected void SetCount(int Value)
		{
			while (FValues.Count > Value)
			{
				// The last entry is removed from both lists, so the ID and the value at each
				// remaining index stay paired.
				FValues.Delete(FValues.Count - 1);
				FAttributes.RemoveAt(FAttributes.Count - 1);
			}
			while (FValues.Count < Value)
			{
				FAttributes.Add((uint)0xFFFFFFFF);
				FValues.Add(SBUtils.__Global.EmptyArray());
			}
		}

        /// <summary>
        /// FAttributes holds boxed uint attribute IDs and FValues their encoded values; both lists
        /// must keep equal length and matching order at all times.
        /// </summary>
        protected ArrayList FAttributes;
        protected TElByteArrayList FValues;
        protected int FPlatformAlignment;
        protected int FPlatformPointerSize;
        /// <summary>
        /// FPlatformLongIntSize sets the width used to encode uint values: 4 gives four bytes, and
        /// any other value gives eight.
        /// </summary>
        protected int FPlatformLongIntSize;

		/// <summary>
		/// The platform sizes come from the caller; Clone passes the module's PlatformAlignment,
		/// PlatformPointerSize and PlatformLongIntSize here.
		/// </summary>
		public TElPKCS11AttributeList(int PlatformAlignment, int PlatformPointerSize, int PlatformLongIntSize) : base()
		{
			FAttributes = new ArrayList();
			FValues = new TElByteArrayList();
			FPlatformAlignment = PlatformAlignment;
			FPlatformPointerSize = PlatformPointerSize;
			FPlatformLongIntSize = PlatformLongIntSize;
		}

		/// <summary>
		/// Each list goes through FreeAndNil by way of an object local, because a ref argument must
		/// match the parameter type exactly; the typed field is then set from the result before the
		/// base Destroy runs.
		/// </summary>
		public override void Destroy()
		{
			object tmpFAttributes = FAttributes; SBUtils.__Global.FreeAndNil( ref  tmpFAttributes); FAttributes = (ArrayList)tmpFAttributes;
			object tmpFValues = FValues; SBUtils.__Global.FreeAndNil( ref  tmpFValues); FValues = (TElByteArrayList)tmpFValues;
			base.Destroy();
		}

		/// <summary>
		/// Replaces the contents: this list is cleared first, then each source ID is appended
		/// together with the CloneArray result of its value, in source order.
		/// </summary>
		public void Assign(TElPKCS11AttributeList Source)
		{
			this.Clear();
			for (int i = 0, stop = Source.Count - 1; i <= stop; i++)
			{
				int j = this.Add();
				this[j] = Source[i];
				this.set_Values(j,SBUtils.__Global.CloneArray(Source.get_Values(i)));
			}
		}

		/// <summary>
		/// Adds a new element to the list.
		/// </summary>
		/// <returns>The index of the element.</returns>
		public int Add()
		{
			// A new entry starts with the placeholder ID 0xFFFFFFFF and an empty value; callers
			// such as Add(uint, byte[]) overwrite both at the returned index.
			FAttributes.Add((uint)0xFFFFFFFF);
			// The index returned by FValues.Add is also the index of the ID just appended, since
			// both lists had the same length beforehand.
			return FValues.Add(SBUtils.__Global.EmptyArray());
		}

		/// <summary>
		/// Adds a new element to the list.
		/// </summary>
		/// <param name="Attribute">The value of the new attribute.</param>
		/// <param name="Value">The value of the new attribute.</param>
		/// <returns>The index of the element.</returns>
		public int Add(uint Attribute, byte[] Value)
		{
			int i = this.Add();
			this[i] = Attribute;
			// This replaces the empty value that the one-argument Add placed at index i with
			// whatever CloneArray returns for Value.
			this.set_Values(i,SBUtils.__Global.CloneArray(Value));
			return i;
		}

		/// <summary>
		/// Adds a new element to the list.
		/// </summary>
		/// <param name="Attribute">The value of the new attribute.</param>
		/// <param name="Value">The value of the new attribute.</param>
		/// <returns>The index of the element.</returns>
		public int Add(uint Attribute, uint Value)
		{
			// The uint is written little-endian, low byte first, in 4 or 8 bytes depending on
			// FPlatformLongIntSize. Example: 0x12345678 with a size of 4 gives 78 56 34 12; with
			// any other size it gives 78 56 34 12 00 00 00 00, because the upper half of the
			// widened value is zero.
			byte[] tmp = null;
			if (FPlatformLongIntSize == 4)
			{
				SBUtils.__Global.SetLength(ref tmp, 4);
				tmp[0] = (byte)(Value & 0xFF);
				tmp[1] = (byte)((Value >> 8) & 0xFF);
				tmp[2] = (byte)((Value >> 16) & 0xFF);
				tmp[3] = (byte)((Value >> 24) & 0xFF);
			}
			else
			{
				// Widening to ulong makes the shifts by 32 to 56 act on a 64-bit value; on a uint,
				// C# uses only the low five bits of the shift count, so >> 32 would act like >> 0
				// and repeat the low bytes.
				ulong tmpVal = Value;
				SBUtils.__Global.SetLength(ref tmp, 8);
				tmp[0] = (byte)((tmpVal) & 0xFF);
				tmp[1] = (byte)((tmpVal >> 8) & 0xFF);
				tmp[2] = (byte)((tmpVal >> 16) & 0xFF);
				tmp[3] = (byte)((tmpVal >> 24) & 0xFF);
				tmp[4] = (byte)((tmpVal >> 32) & 0xFF);
				tmp[5] = (byte)((tmpVal >> 40) & 0xFF);
				tmp[6] = (byte)((tmpVal >> 48) & 0xFF);
				tmp[7] = (byte)((tmpVal >> 56) & 0xFF);
			}
			int Result = this.Add(Attribute, tmp);
			// tmp is handed to ReleaseArray only after Add has stored the CloneArray result.
			SBUtils.__Global.ReleaseArray(ref tmp);
			return Result;
		}

		/// <summary>
		/// Adds a new element to the list.
		/// </summary>
		/// <param name="Attribute">The value of the new attribute.</param>
		/// <param name="Value">The value of the new attribute.</param>
		/// <returns>The index of the element.</returns>
		public int Add(uint Attribute, bool Value)
		{
			// A boolean is encoded as a single byte: 1 for true and 0 for false.
			byte[] tmp = null;
			SBUtils.__Global.SetLength(ref tmp, 1);
			if (Value)
				tmp[0] = 1;
			else
				tmp[0] = 0;
			int Result = this.Add(Attribute, tmp);
			SBUtils.__Global.ReleaseArray(ref tmp);
			return Result;
		}

		/// <summary>
		/// AddByte, AddWord and AddThreeByteInteger always store exactly 1, 2 or 3 bytes, whatever
		/// the platform long size.
		/// </summary>
		public int AddByte(uint Attribute, byte Value)
		{
			byte[] tmp = null;
			SBUtils.__Global.SetLength(ref tmp, 1);
			tmp[0] = Value;
			int Result = this.Add(Attribute, tmp);
			SBUtils.__Global.ReleaseArray(ref tmp);
			return Result;
		}

		public int AddWord(uint Attribute, ushort Value)
		{
			byte[] tmp = null;
			SBUtils.__Global.SetLength(ref tmp, 2);
			// Little-endian: 300 (0x012C) becomes 2C 01.
			tmp[0] = (byte)(Value & 0xFF);
			tmp[1] = (byte)((Value >> 8) & 0xFF);
			int Result = this.Add(Attribute, tmp);
			SBUtils.__Global.ReleaseArray(ref tmp);
			return Result;
		}

		public int AddThreeByteInteger(uint Attribute, uint Value)
		{
			byte[] tmp = null;
			SBUtils.__Global.SetLength(ref tmp, 3);
			// Bits above the third byte are dropped. Example: 0x01ABCDEF is stored as EF CD AB,
			// which reads back as 0xABCDEF.
			tmp[0] = (byte)(Value & 0xFF);
			tmp[1] = (byte)((Value >> 8) & 0xFF);
			tmp[2] = (byte)((Value >> 16) & 0xFF);
			int Result = this.Add(Attribute, tmp);
			SBUtils.__Global.ReleaseArray(ref tmp);
			return Result;
		}

		/// <summary>
		/// Adds a new element to the list.
		/// </summary>
		/// <param name="Attribute">The value of the new attribute.</param>
		/// <param name="Value">The value of the new attribute.</param>
		/// <returns>The index of the element.</returns>
		public int AddIntegerOptEnc(uint Attribute, uint Value)
		{
			// Picks the shortest width for the value. Example: 200 gives the single byte C8; 300
			// gives 2C 01; 70000 (0x011170) gives 70 11 01; 16777216 and above fall through to
			// Add(uint, uint) and take 4 or 8 bytes.
			int Result;
			if (Value < 256)
				Result = this.AddByte(Attribute, (byte)Value);
			else if (Value >= 256 && Value < 65536)
				Result = this.AddWord(Attribute, (ushort)Value);
			else if (Value >= 65536 && Value < 16777216)
				Result = this.AddThreeByteInteger(Attribute, Value);
			else
				Result = this.Add(Attribute, Value);
			return Result;
		}

		/// <summary>
		/// Inserts an existing element to the list.
		/// </summary>
		/// <param name="Index">The place where to insert a new element.</param>
		public void Insert(int Index)
		{
			// ArrayList.Insert accepts an Index from 0 to Count, so Index equal to Count appends;
			// later entries in both lists shift up by one, which keeps the pairs aligned.
			FAttributes.Insert(Index, (uint)0xFFFFFFFF);
			FValues.Insert(Index, SBUtils.__Global.EmptyArray());
		}

		/// <summary>
		/// Inserts an existing element to the list.
		/// </summary>
		/// <param name="Index">The place where to insert a new element.</param>
		/// <param name="Attribute">The value of the new attribute.</param>
		/// <param name="Value">The value of the new attribute.</param>
		public void Insert(int Index, uint Attribute, byte[] Value)
		{
			this.Insert(Index);
			// The placeholder inserted just above is overwritten in place, so the new pair ends up
			// exactly at Index.
			FAttributes[Index] = Attribute;
			FValues[Index] = SBUtils.__Global.CloneArray(Value);
		}

		/// <summary>
		/// Inserts an existing element to the list.
		/// </summary>
		/// <param name="Index">The place where to insert a new element.</param>
		/// <param name="Attribute">The value of the new attribute.</param>
		/// <param name="Value">The value of the new attribute.</param>
		public void Insert(int Index, uint Attribute, uint Value)
		{
			// Uses the same little-endian 4- or 8-byte encoding as Add(uint, uint), chosen by
			// FPlatformLongIntSize.
			byte[] tmp = null;
			if (FPlatformLongIntSize == 4)
			{
				SBUtils.__Global.SetLength(ref tmp, 4);
				tmp[0] = (byte)(Value & 0xFF);
				tmp[1] = (byte)((Value >> 8) & 0xFF);
				tmp[2] = (byte)((Value >> 16) & 0xFF);
				tmp[3] = (byte)((Value >> 24) & 0xFF);
			}
			else
			{
				ulong tmpVal = Value;
				SBUtils.__Global.SetLength(ref tmp, 8);
				tmp[0] = (byte)((tmpVal) & 0xFF);
				tmp[1] = (byte)((tmpVal >> 8) & 0xFF);
				tmp[2] = (byte)((tmpVal >> 16) & 0xFF);
				tmp[3] = (byte)((tmpVal >> 24) & 0xFF);
				tmp[4] = (byte)((tmpVal >> 32) & 0xFF);
				tmp[5] = (byte)((tmpVal >> 40) & 0xFF);
				tmp[6] = (byte)((tmpVal >> 48) & 0xFF);
				tmp[7] = (byte)((tmpVal >> 56) & 0xFF);
			}
			this.Insert(Index, Attribute, tmp);
			SBUtils.__Global.ReleaseArray(ref tmp);
		}

		/// <summary>
		/// Inserts an existing element to the list.
		/// </summary>
		/// <param name="Index">The place where to insert a new element.</param>
		/// <param name="Attribute">The value of the new attribute.</param>
		/// <param name="Value">The value of the new attribute.</param>
		public void Insert(int Index, uint Attribute, bool Value)
		{
			// Uses the same single-byte 1/0 encoding as Add(uint, bool).
			byte[] tmp = null;
			SBUtils.__Global.SetLength(ref tmp, 1);
			if (Value)
				tmp[0] = 1;
			else
				tmp[0] = 0;
			this.Insert(Index, Attribute, tmp);
			SBUtils.__Global.ReleaseArray(ref tmp);
		}

		/// <summary>
		/// A linear scan that returns the first index whose ID matches, or -1 when the list is
		/// empty or nothing matches. Duplicate IDs are allowed, and a later entry with the same ID
		/// is never found here.
		/// </summary>
		public int IndexOf(uint Attribute)
		{
			int Result = -1;
			for (int i = 0, stop = FAttributes.Count - 1; i <= stop; i++)
			{
				if ((uint)FAttributes[i] == Attribute)
				{
					Result = i;
					break;
				}
			}
			return Result;
		}

		/// <summary>
		/// Deletes an element from the list.
		/// </summary>
		/// <param name="Index">The index of the element to be removed.</param>
		public void Remove(int Index)
		{
			// Both lists drop the entry at Index, so the remaining pairs stay aligned and each
			// later index moves down by one.
			FValues.Delete(Index);
			FAttributes.RemoveAt(Index);
		}

		/// <summary>
		/// Removes all elements from the list.
		/// </summary>
		public void Clear()
		{
			// Both lists are emptied, so the next Add returns index 0.
			FAttributes.Clear();
			FValues.Clear();
		}

		/// <summary>
		/// Produces one line per entry in the form NAME=value followed by CR LF. The name comes
		/// from bod and the value from BinaryToString; an empty list gives an empty string.
		/// </summary>
		public override string ToString()
		{
			string Result = "";
			for (int i = 0, stop = this.Count - 1; i <= stop; i++)
			{
				byte[] t = this.get_Values(i);
				Result = Result + bod(this[i]) + "=" + SBUtils.__Global.BinaryToString(t) + "\r\n";
			}
			return Result;
		}

		/// <summary>
		/// Returns the list of attributes.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Attributes")]
		public uint this[int Index] 
		{
			// The indexer, named Attributes through IndexerName, reads and writes IDs only; values
			// go through get_Values and set_Values.
			get 
			{
				return GetAttribute(Index);
			}
			set 
			{
				SetAttribute(Index, value);
			}
		}

		/// <summary>
		/// Values is exposed as a get_/set_ method pair marked SpecialName, because C# allows one
		/// indexer per class and that indexer already returns IDs.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public byte[] get_Values( int Index)
		{
			return GetValue(Index);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void set_Values( int Index, byte[] value)
		{
			SetValue(Index, value);
		}

		/// <summary>
		/// Setting Count resizes through SetCount, which pads with placeholder entries or drops
		/// entries from the end.
		/// </summary>
		public int Count 
		{
			get 
			{
				return GetCount();
			}
			set 
			{
				SetCount(value);
			}
		}

		/// <summary>
		/// bod maps an attribute ID to its CKA_ name for ToString. IDs without a case, including
		/// the placeholder 0xFFFFFFFF, give UNKNOWN.
		/// </summary>
		private string bod(uint ID)
		{
			string Result;
			switch (ID)
			{
				case 0:
					Result = "CKA_CLASS";
					break;
				case 1:
					Result = "CKA_TOKEN";
					break;
				case 2:
					Result = "CKA_PRIVATE";
					break;
				case 0x170:
					Result = "CKA_MODIFIABLE";
					break;
				case 3:
					Result = "CKA_LABEL";
					break;
				case 0x10:
					Result = "CKA_APPLICATION";
					break;
				case 0x11:
					Result = "CKA_VALUE";
					break;
				case 0x12:
					Result = "CKA_OBJECT_ID";
					break;
				case 0x80:
					Result = "CKA_CERTIFICATE_TYPE";
					break;
				case 0x81:
					Result = "CKA_ISSUER";
					break;
				case 0x82:
					Result = "CKA_SERIAL_NUMBER";
					break;
				case 0x83:
					Result = "CKA_AC_ISSUER";
					break;
				case 0x84:
					Result = "CKA_OWNER";
					break;
				case 0x85:
					Result = "CKA_ATTR_TYPES";
					break;
				case 0x161:
					Result = "CKA_VALUE_LEN";
					break;
				case 0x86:
					Result = "CKA_TRUSTED";
					break;
				case 0x87:
					Result = "CKA_CERTIFICATE_CATEGORY";
					break;
				case 0x88:
					Result = "CKA_URL";
					break;
				case 0x100:
					Result = "CKA_KEY_TYPE";
					break;
				case 0x101:
					Result = "CKA_SUBJECT";
					break;
				case 0x102:
					Result = "CKA_ID";
					break;
				case 0x103:
					Result = "CKA_SENSITIVE";
					break;
				case 0x104:
					Result = "CKA_ENCRYPT";
					break;
				case 0x105:
					Result = "CKA_DECRYPT";
					break;
				case 0x106:
					Result = "CKA_WRAP";
					break;
				case 0x107:
					Result = "CKA_UNWRAP";
					break;
				case 0x108:
					Result = "CKA_SIGN";
					break;
				case 0x109:
					Result = "CKA_SIGN_RECOVER";
					break;
				case 0x10A:
					Result = "CKA_VERIFY";
					break;
				case 0x10B:
					Result = "CKA_VERIFY_RECOVER";
					break;
				case 0x10C:
					Result = "CKA_DERIVE";
					break;
				case 0x110:
					Result = "CKA_START_DATE";
					break;
				case 0x111:
					Result = "CKA_END_DATE";
					break;
				case 0x163:
					Result = "CKA_LOCAL";
					break;
				case 0x120:
					Result = "CKA_MODULUS";
					break;
				case 0x121:
					Result = "CKA_MODULUS_BITS";
					break;
				case 0x122:
					Result = "CKA_PUBLIC_EXPONENT";
					break;
				case 0x123:
					Result = "CKA_PRIVATE_EXPONENT";
					break;
				case 0x124:
					Result = "CKA_PRIME_1";
					break;
				case 0x125:
					Result = "CKA_PRIME_2";
					break;
				case 0x126:
					Result = "CKA_EXPONENT_1";
					break;
				case 0x127:
					Result = "CKA_EXPONENT_2";
					break;
				case 0x128:
					Result = "CKA_COEFFICIENT";
					break;
				case 0x130:
					Result = "CKA_PRIME";
					break;
				case 0x131:
					Result = "CKA_SUBPRIME";
					break;
				case 0x132:
					Result = "CKA_BASE";
					break;
				case 0x162:
					Result = "CKA_EXTRACTABLE";
					break;
				case 0x164:
					Result = "CKA_NEVER_EXTRACTABLE";
					break;
				case 0x165:
					Result = "CKA_ALWAYS_SENSITIVE";
					break;
				case 0x210:
					Result = "CKA_WRAP_WITH_TRUSTED";
					break;
				case 0x90:
					Result = "CKA_CHECK_VALUE";
					break;
				case 0x133:
					Result = "CKA_PRIME_BITS";
					break;
				case 0x134:
					Result = "CKA_SUBPRIME_BITS";
					break;
				case 0x8A:
					Result = "CKA_HASH_OF_SUBJECT_PUBLIC_KEY";
					break;
				case 0x8B:
					Result = "CKA_HASH_OF_ISSUER_PUBLIC_KEY";
					break;
				case 0x202:
					Result = "CKA_ALWAYS_AUTHENTICATE";
					break;
				// Any ID missing from this table lands here, so text from ToString can show
				// UNKNOWN for IDs that are in real use.
				default:
					Result = "UNKNOWN";
					break;
			}
			return Result;
		}

	}

    /// <summary>
    /// Base class for the PKCS #11 token objects.
    /// All these operations are overridden in the actual object classes (derived from this class).
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TElPKCS11Object : TSBDisposableBase 
    {
        /// <summary>
        /// The TElPKCS11Module instance.
        /// </summary>
        protected internal TElPKCS11Module FModule;

        /// <summary>
        /// The active session.
        /// </summary>		
        protected internal TElPKCS11SessionInfo FSession;

        /// <summary>
        /// Slot info associated with the session.
        /// </summary>		
        protected internal TElPKCS11SlotInfo FSlotInfo;

        /// <summary>
        /// The handle of the current object.
        /// </summary>		
        protected internal uint FHandle;

        /// <summary>
        /// The type of the object.
        /// </summary>		
        protected internal TSBPKCS11ObjectType FObjectType;

        /// <summary>
        /// The class (CKO_xx)of the object.
        /// </summary>		
        protected internal uint FObjectClass;

        /// <summary>
        /// True if the module operates in compatible mode.
        /// </summary>		
        protected internal bool FCompatibleMode;

        /// <summary>
        /// FCryptoProvider is handed to every wrapper that Clone builds, and
        /// GetSuitableCryptoProvider returns it when it is set.
        /// </summary>
        protected internal SBCryptoProv.TElCustomCryptoProvider FCryptoProvider;
        /// <summary>
        /// The FProp fields are a snapshot filled by ReadProperties; the getters use them only
        /// while FUseCachedProperties is true.
        /// </summary>
        protected internal bool FPropToken;
        protected internal bool FPropPrivate;
        protected internal bool FPropModifiable;
        protected internal string FPropLabel;
        /// <summary>
        /// FPropSize is -1 when C_GetObjectSize returned a nonzero code or threw an exception that
        /// was not rethrown.
        /// </summary>
        protected internal int FPropSize;
        protected internal bool FUseCachedProperties;

        /// <summary>
        /// Both constructors call Init. Because the call is virtual, it reaches a subclass override
        /// before that subclass's constructor body runs.
        /// </summary>
        [SecuritySafeCritical]
        protected internal virtual void Init()
        {
            FObjectType = TSBPKCS11ObjectType.otUnknown;
            // 0xFFFFFFFF marks the class as unset; subclasses put their own class value here.
            FObjectClass = 0xFFFFFFFF;
            FUseCachedProperties = false;
        }

        /// <summary>
        /// Load only validates. It throws code 88104 when the module, session or slot is missing
        /// and code 88119 when the handle is 0; TElPKCS11DataObject.Load calls it before anything
        /// else.
        /// </summary>
        [SecuritySafeCritical]
        protected internal virtual void Load()
        {
            if (FModule == null || FSession == null || FSlotInfo == null)
                throw new EElPKCS11ModuleError(88104, "Object does not belong to any PKCS #11 session");
            if (FHandle == 0)
                throw new EElPKCS11ModuleError(88119, "Object does not belong to any PKCS #11 session");
        }

        /// <summary>
        /// Copies the token object with C_CopyObject and returns a new wrapper for the copy's
        /// handle. Attributes 1, 2 and 0x170 (CKA_TOKEN, CKA_PRIVATE and CKA_MODIFIABLE in bod) are
        /// appended from the arguments. A list supplied by the caller keeps these three extra
        /// entries after the call, while a list created here is freed in the outer finally block.
        /// </summary>
        [SecurityCritical]
        protected internal TElPKCS11Object Clone(bool Token, bool Private, bool Modifiable, TElPKCS11AttributeList Attributes )
        {
            byte[] tmp = null;
            uint Dest = 0;
            bool tmpAttributeNull;
            if (Attributes == null)
            {
                Attributes = new TElPKCS11AttributeList(FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize);
                tmpAttributeNull = true;
            }
            else
                tmpAttributeNull = false;
            try
            {
                Attributes.Add(1, Token);
                Attributes.Add(2, Private);
                Attributes.Add(0x170, Modifiable);
                int ms = 0;
                // ms starts at 0 and this call gets a null pointer; ms is then used as the buffer
                // length. This first pass is therefore the size query, and the second Serialize
                // writes into the buffer.
                Attributes.Serialize(IntPtr.Zero, ref ms);
                SBUtils.__Global.SetLength(ref tmp,ms);
                // The buffer is pinned so the garbage collector cannot move it while native code
                // reads it through the raw pointer; the finally block frees the handle even when
                // the call throws.
                GCHandle Ch = GCHandle.Alloc(tmp, GCHandleType.Pinned);
                try
                {
                    IntPtr templ = Marshal.UnsafeAddrOfPinnedArrayElement(tmp, 0);
                    Attributes.Serialize(templ, ref ms);
                    uint ulCount = (uint)Attributes.Count;
                    // The C_CopyObject return code goes to PKCS11CheckError; once that check
                    // passes, Dest holds the handle of the new object.
                    __Global.PKCS11CheckError(FModule.HLib, 21, __Global.C_CopyObject(FModule.HLib, FSession.Handle, FHandle,
                        templ, ulCount, ref Dest));
                }
                finally
                {
                    if (Ch.IsAllocated)
                        Ch.Free();
                }
            }
            finally
            {
                if (tmpAttributeNull)
                {
                    object tmpAttributes = Attributes; SBUtils.__Global.FreeAndNil(ref tmpAttributes); Attributes = (TElPKCS11AttributeList)tmpAttributes;
                }
                tmp = null;
            }
            // GetClassType is virtual, so the copy is wrapped in the same class as this object. A
            // data object clones into a TElPKCS11DataObject with the same module, session, slot,
            // mode and provider.
            return this.GetClassType().@new(FModule, FSession, FSlotInfo, Dest, FCompatibleMode, 
                FCryptoProvider) as TElPKCS11Object;
        }

        /// <summary>
        /// Returns the provider set on this object, or else the global PKCS11CryptoProvider.
        /// </summary>
        [SecuritySafeCritical]
        protected internal SBCryptoProv.TElCustomCryptoProvider GetSuitableCryptoProvider()
        {
            SBCryptoProv.TElCustomCryptoProvider Result;
            if (FCryptoProvider != null)
                Result = FCryptoProvider;
            else
                Result = SBCryptoProvPKCS11.__Global.PKCS11CryptoProvider();
            return Result;
        }

        /// <summary>
        /// Subclasses override this to return their own MetaClass, which Clone then uses as the
        /// factory.
        /// </summary>
        protected internal virtual TElPKCS11Object.MetaClass GetClassType()
        {
            return TElPKCS11Object.MetaClass.Instance;
        }

        /// <summary>
        /// Without the cache, each call queries the token for attribute 1; after ReadProperties, it
        /// returns FPropToken.
        /// </summary>
        [SecuritySafeCritical]
        protected internal bool GetToken()
        {
            bool Result;
            if (!FUseCachedProperties)
                Result = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, 1, false);
            else
                Result = FPropToken;
            return Result;
        }

        /// <summary>
        /// Follows the same cached-or-live pattern as GetToken, for attribute 2.
        /// </summary>
        [SecuritySafeCritical]
        protected internal bool GetPrivate()
        {
            bool Result;
            if (!FUseCachedProperties)
				Result = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, 2, false);
			else
				Result = FPropPrivate;
            return Result;
        }

        /// <summary>
        /// Follows the same cached-or-live pattern, for attribute 0x170.
        /// </summary>
        [SecuritySafeCritical]
        protected internal bool GetModifiable()
        {
            bool Result;
            if (!FUseCachedProperties)
				Result = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)0x170, false);
			else
				Result = FPropModifiable;
            return Result;
        }

        /// <summary>
        /// When read live, the bytes of attribute 3 are decoded as UTF-8.
        /// </summary>
        [SecuritySafeCritical]
        protected internal string GetObjectLabel()
        {
            string Result;
			if (!FUseCachedProperties)
				Result = SBStrUtils.__Global.UTF8ToStr(TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, (uint)3, SBUtils.__Global.EmptyArray()));
			else
				Result = FPropLabel;
            return Result;
        }

        /// <summary>
        /// Returns the size reported by C_GetObjectSize, or -1 when that call returns a nonzero
        /// code, since 0 is CKR_OK in PKCS #11. An exception is rethrown only when
        /// DefaultExceptionHandler returns true; otherwise the result is also -1.
        /// </summary>
        [SecuritySafeCritical]
        protected internal int GetObjectSize()
        {
            int Result;
            uint Size;
            if (!FUseCachedProperties)
            {
                try
                {
                    Size = 0;
                    int I = (int)__Global.C_GetObjectSize(FModule.HLib, FSession.Handle, FHandle, ref Size);
					if (I == 0)
						Result = (int)Size;
					else
						Result = -1;
                }
				catch (Exception E)
                {
					if (SBUtils.__Global.DefaultExceptionHandler(E))
						throw;
					Result = -1;
                }
            }
            else
                Result = FPropSize;
            return Result;
        }

        /// <summary>
        /// Writes the label to the token as UTF-8 right away. FPropLabel is left as it is, because
        /// only ReadProperties fills the cache.
        /// </summary>
        [SecuritySafeCritical]
        protected internal void SetObjectLabel(string Value)
        {
            TElPKCS11Utils.SetBufferTypeAttribute(FModule, FSession.Handle, FHandle, (uint)3, SBStrUtils.__Global.StrToUTF8(Value));
		}

        /// <summary>
        /// This constructor leaves the module, session and handle unset, so Load throws until they
        /// are assigned.
        /// </summary>
        public TElPKCS11Object()
            : base()
        {
            FSession = null;
            FSlotInfo = null;
            FHandle = 0;
            FCryptoProvider = null;
            Init();
        }

        ///<summary>Initializes the object instance</summary>		
        public TElPKCS11Object(TElPKCS11Module Module, TElPKCS11SessionInfo Session, TElPKCS11SlotInfo Slot, 
			uint Handle, bool CompatibleMode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
        {
            // The fields are assigned before Init, so an Init override can already read them.
            FModule = Module;
            FSession = Session;
            FSlotInfo = Slot;
            FHandle = Handle;
            FCompatibleMode = CompatibleMode;
            FCryptoProvider = CryptoProvider;
            Init();
        }

        ///<summary>Destroys the object</summary>		
        public override void Destroy()
        {
            // Clears the references to the module, session, slot and provider before the base
            // Destroy; these lines do not change the object on the token.
            FModule = null;
            FSession = null;
            FSlotInfo = null;
            FCryptoProvider = null;
            base.Destroy();
        }

        ///<summary>Sets an attribute value</summary>		
        [SecuritySafeCritical]
        public void SetAttribute(uint Attribute, byte[] Value)
        {
            // Each SetAttribute overload writes one attribute at once through TElPKCS11Utils with
            // the session handle, and none of them updates the FProp fields.
            TElPKCS11Utils.SetObjectAttribute(FModule, FSession.Handle, FHandle, Attribute, Value);
        }

        ///<summary>Sets an attribute value</summary>		
        [SecuritySafeCritical]
        public void SetAttribute(uint Attribute, uint Value)
        {
            TElPKCS11Utils.SetULongAttribute(FModule, FSession.Handle, FHandle, Attribute, Value);
        }

        ///<summary>Sets an attribute value</summary>		
        [SecuritySafeCritical]
        public void SetAttribute(uint Attribute, bool Value)
        {
            TElPKCS11Utils.SetBooleanAttribute(FModule, FSession.Handle, FHandle, Attribute, Value);
        }

        ///<summary>Sets the attributes of PKCS #11 token object</summary>		
        [SecuritySafeCritical]
        public void SetAttributes(TElPKCS11AttributeList Attributes)
        {
        }

        ///<summary>Gets an attribute value</summary>		
        [SecuritySafeCritical]
        public byte[] GetAttribute(uint Attribute)
        {
            // Reads the raw bytes live, without going through the FProp cache.
            return TElPKCS11Utils.GetObjectAttribute(FModule, FSession.Handle, FHandle, Attribute);
        }
        
        ///<summary>Fetches common PKCS #11 object attributes</summary>		
		[SecuritySafeCritical]
		public virtual void ReadProperties()
        {
            // The flag is set first, then token, private, modifiable, label and size are captured.
            // From then on, the matching getters return these fields instead of querying the
            // token.
            FUseCachedProperties = true;
            FPropToken = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, 1, false);
            FPropPrivate = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, 2, false);
            FPropModifiable = TElPKCS11Utils.GetBooleanAttribute(FModule, FSession.Handle, FHandle, (uint)0x170, false);
            FPropLabel = SBStrUtils.__Global.UTF8ToStr(TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, (uint)3, 
				SBUtils.__Global.EmptyArray()));
			try
            {
                uint Size = 0;
                // Follows the same rules as GetObjectSize: a nonzero code or an exception that is
                // not rethrown leaves -1.
                int I = (int)__Global.C_GetObjectSize(FModule.HLib, FSession.Handle, FHandle, ref Size);

				if (I == 0)
					FPropSize = (int)Size;
				else
					FPropSize = -1;
            }
            catch (Exception E)
            {
				if (SBUtils.__Global.DefaultExceptionHandler(E))
					throw;
				FPropSize = -1;
            }
        }

        /// <summary>
        /// The type of PKCS #11 token object
        /// </summary>		
        public TSBPKCS11ObjectType ObjectType
        {
            get
            {
                // Set by Init: otUnknown for the base class and otData for data objects.
                return FObjectType;
            }
        }

        /// <summary>
        /// True if the object instance is accepted in any session.
        /// Read only.
        /// </summary>		
		public bool Token
		{
			get
			{
                return GetToken();
			}
		}

        /// <summary>
        /// True if a user has to be logged to a token before accessing the blob.
        /// Read only.
        /// </summary>		
		public bool Private
		{
			get
			{
                return GetPrivate();
			}
		}

        /// <summary>
        /// True if this instance of the object type can be modified.
        /// Read only.
        /// </summary>		
		public bool Modifiable
		{
			get
			{
                return GetModifiable();
			}
		}

        /// <summary>
        /// Label for the specific object instance.
        /// </summary>		
		public string ObjectLabel
		{
			get
			{
				return GetObjectLabel();
			}
			set
			{
                SetObjectLabel(value);
			}
		}

        /// <summary>
        /// Size of the object instance.
        /// </summary>		
		public int ObjectSize
		{
			get
			{
				return GetObjectSize();
			}
		}

        /// <summary>
        /// The C_xx functions handle (PKCS#11 handle) of the object.
        /// </summary>		
        public uint Handle
        {
            get
            {
                // This is the handle given at construction or produced by Clone; 0 means the
                // object is unbound, and Load rejects that.
                return FHandle;
            }
        }
        
        /// <summary>
        /// A session where the particular object resides.
        /// </summary>		
        public TElPKCS11SessionInfo Session
        {
            get
            {
                return FSession;
            }
        }

		/// <summary>
		/// Specifies the custom crypto provider, which will be used when creating the object instance.
		/// To create a suitable crypto provider, please use the TElPKCS11XXXObject.GetSuitableCryptoProvider.
		/// </summary>
		public SBCryptoProv.TElCustomCryptoProvider CryptoProvider
		{
			get
			{
				return FCryptoProvider ;
            }
			set
			{
				// A new provider affects later Clone calls and GetSuitableCryptoProvider, not
				// wrappers that were already built.
				FCryptoProvider = value ;
			}
		}

        /// <summary>
        /// Returns the same singleton that GetClassType returns; subclasses override both.
        /// </summary>
        public virtual MetaClass GetMetaClass()
        {
            return TElPKCS11Object.MetaClass.fInstance;
        }

        //Metaclass definition for TElPKCS11Object
        public class MetaClass
        {			
            /// <summary>
            /// Created once in the static constructor; Instance and fInstance both return this one
            /// object.
            /// </summary>
            internal static readonly MetaClass fInstance;
            public MetaClass()
            {
                
            }

            public static MetaClass Instance
            {
                get
                {
                	
                    return fInstance;
                }
                
            }
            

            public virtual Type ActualType
            {
                get
                {
                    return typeof(TElPKCS11Object);
                }
                
            }			
            		

            static MetaClass()
            {
                fInstance = new TElPKCS11Object.MetaClass();
            }
            /// <summary>
            /// The factory methods let code that holds only a MetaClass build the matching object
            /// type; subclasses override both.
            /// </summary>
            public virtual object @new()
            {
                return new TElPKCS11Object(); 
            }
            
            public virtual object @new(TElPKCS11Module Module, TElPKCS11SessionInfo Session, TElPKCS11SlotInfo Slot, uint Handle, bool CompatibleMode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
            {
                return new TElPKCS11Object(Module, Session, Slot, Handle, CompatibleMode, CryptoProvider); 
            }
            
        }

	}

    /// <summary>
    /// This is a class for PKCS #11 protected data storage.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TElPKCS11DataObject : TElPKCS11Object 
    {
        /// <summary>
        /// Cached copies of attributes 0x10, 0x12 and 0x11, filled by ReadProperties.
        /// </summary>
        protected internal string FPropApplication;
        protected internal byte[] FPropObjectID;
        protected internal byte[] FPropValue;

        /// <summary>
        /// Replaces the base Init without calling it, setting the type to otData and the class to
        /// 0. FUseCachedProperties keeps its default of false.
        /// </summary>
        [SecuritySafeCritical]
        protected internal override void Init()
        {
            FObjectType = TSBPKCS11ObjectType.otData;
            FObjectClass = (uint)0;
        }

        [SecuritySafeCritical]
        protected internal override void Load()
        {
            base.Load();
        }

        /// <summary>
        /// Makes Clone build a TElPKCS11DataObject for the copy.
        /// </summary>
        protected internal override TElPKCS11Object.MetaClass GetClassType()
        {
            return TElPKCS11DataObject.MetaClass.Instance;
		}

        /// <summary>
        /// Reads attribute 0x10 (CKA_APPLICATION in bod), decoded from UTF-8, unless the cache is
        /// active.
        /// </summary>
        [SecuritySafeCritical]
        protected internal string GetApplication()
        {
            string Result;
			if (!FUseCachedProperties)
				Result = SBStrUtils.__Global.UTF8ToStr(TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, (uint)0x10, 
					SBUtils.__Global.EmptyArray()));
			else
				Result = FPropApplication;
            return Result;
        }

        [SecuritySafeCritical]
        protected internal void SetApplication(string Value)
        {
            TElPKCS11Utils.SetBufferTypeAttribute(FModule, FSession.Handle, FHandle, (uint)0x10, SBStrUtils.__Global.StrToUTF8(Value));
        }

        /// <summary>
        /// Without the cache, compatible mode skips the token read and returns null. With the
        /// cache, FPropObjectID is returned in either mode.
        /// </summary>
        [SecuritySafeCritical]
        protected internal byte[] GetObjectID()
        {
            byte[] Result;
            Result = default(byte[]);
            if (!FUseCachedProperties)
            {
				if (!FCompatibleMode)
					Result = TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, (uint)0x12, SBUtils.__Global.EmptyArray());
            }
			else
				Result = FPropObjectID;
            return Result;
        }

        [SecuritySafeCritical]
        protected internal void SetObjectID(byte[] Value)
        {
            // In compatible mode the write is skipped with no error, so the token keeps its
            // previous object ID.
            if (!FCompatibleMode)
                TElPKCS11Utils.SetBufferTypeAttribute(FModule, FSession.Handle, FHandle, (uint)0x12, Value);
        }

        /// <summary>
        /// Reads attribute 0x11 live, or returns FPropValue once the cache is active.
        /// </summary>
        [SecuritySafeCritical]
        protected internal byte[] GetDataObjectValue()
        {
            byte[] Result;
			if (!FUseCachedProperties)
				Result = TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, (uint)0x11, SBUtils.__Global.EmptyArray());
			else
				Result = FPropValue;
            return Result;
        }

        /// <summary>
        /// This SetValue writes attribute 0x11 to the token; it has nothing to do with the
        /// attribute list's SetValue.
        /// </summary>
        [SecuritySafeCritical]
        protected internal void SetValue(byte[] Value)
        {
            TElPKCS11Utils.SetBufferTypeAttribute(FModule, FSession.Handle, FHandle, (uint)0x11, Value);
        }

        [SecuritySafeCritical]
        public override void Destroy()
        {
            // The cached string and arrays are cleared before the base Destroy drops the module
            // and session references.
            FPropApplication = "";
			SBUtils.__Global.ReleaseArrays(ref FPropObjectID, ref FPropValue);
            base.Destroy();
        }

        /// <summary>
        /// The base snapshot runs first, so FUseCachedProperties is already true, and then the
        /// application, object ID and value are added. Attribute 0x12 is read here whatever
        /// FCompatibleMode is.
        /// </summary>
        public override void ReadProperties()
        {
            base.ReadProperties();
            FPropApplication = SBStrUtils.__Global.UTF8ToStr(TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, (uint)0x10, SBUtils.__Global.EmptyArray()));
            FPropObjectID = TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, (uint)0x12, SBUtils.__Global.EmptyArray());
            FPropValue = TElPKCS11Utils.GetBufferTypeAttribute(FModule, FSession.Handle, FHandle, (uint)0x11, SBUtils.__Global.EmptyArray());
        }

        /// <summary>
        /// An application which manages the object
        /// </summary>		
        public string Application
        {
            get
            {
                return GetApplication();
            }
            set
            {
                SetApplication(value);
            }
        }


		/// <summary>
		/// Distinguishes the object from others which are of the same type and class in this slot and accessible by this module.
		/// The interpretation of the field is entirely up to the application.
		/// </summary>		
		public byte[] ObjectID
		{
			get
			{
				return GetObjectID();
			}
			set
			{
                SetObjectID(value);
			}
		}

        /// <summary>
        /// A value of the data object.
        /// </summary>		
        public byte[] Value
        {
            get
            {
                return GetDataObjectValue();
            }
            set
            {
                SetValue(value);
            }
        }

        /// <summary>
        /// Returns the data-object singleton, so callers see the subclass's MetaClass.
        /// </summary>
        public override TElPKCS11Object.MetaClass GetMetaClass()
        {
            return TElPKCS11DataObject.MetaClass.fInstance;
        }

        public TElPKCS11DataObject()
            : base()
        {
            
        }
	    	
	    
	    ///<summary>Initializes the object instance</summary>		
	    public TElPKCS11DataObject(TElPKCS11Module Module, TElPKCS11SessionInfo Session, TElPKCS11SlotInfo Slot, uint Handle, 
            bool CompatibleMode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : 
		    base(Module, Session, Slot, Handle, CompatibleMode, CryptoProvider)
	    {
	    }
    
        //Metaclass definition for TElPKCS11DataObject
        public new class MetaClass : TElPKCS11Object.MetaClass
        {			
            /// <summary>
            /// The new modifier hides the base fInstance, so each class keeps its own singleton.
            /// </summary>
            internal static new readonly MetaClass fInstance;
            public MetaClass()
            {
                
            }

            public new static MetaClass Instance
            {
                get
                {
                	
                    return fInstance;
                }
                
            }
            

            /// <summary>
            /// ActualType reports TElPKCS11DataObject, so code holding a base-typed MetaClass
            /// reference can learn the concrete type.
            /// </summary>
            public override Type ActualType
            {
                get
                {
                    return typeof(TElPKCS11DataObject);
                }
                
            }			
            		

            static MetaClass()
            {
                fInstance = new TElPKCS11DataObject.MetaClass();
            }
            public override object @new()
            {
                return new TElPKCS11DataObject(); 
            }
            
            /// <summary>
            /// Overrides the base factory so that a base-typed MetaClass reference still builds a
            /// data object.
            /// </summary>
            public override object @new(TElPKCS11Module Module, TElPKCS11SessionInfo Session, TElPKCS11SlotInfo Slot, uint Handle, bool CompatibleMode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
            {
                return new TElPKCS11DataObject(Module, Session, Slot, Handle, CompatibleMode, CryptoProvider); 
            }
            
        }


    }

}
