/*
 * Keeps a managed snapshot of one PKCS#11 slot and the token in it, filled by calling
 * C_GetSlotInfo and C_GetTokenInfo through the owning module's library handle. Refresh and
 * RefreshSlot build native-layout buffers, read them back with Deserialize, and copy their fields
 * through SetSlotData and SetTokenData into the private fields that the read-only properties
 * return. Consumers join with AddConsumer and leave with RemoveConsumer, and Destroy closes their
 * sessions before freeing the list. Each hardware or firmware version is split into a Major (Hi)
 * byte and a Minor (Lo) byte.
 */
using System;
using System.Collections;
using SBPKCS11Common;
using SBSharedResource;
using SBUtils;
using SBStrUtils;

namespace SBPKCS11Base
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public partial class TElPKCS11SlotInfo : TSBDisposableBase
	{
		/// <summary>
		/// These are PKCS#11 return values compared against rv in Refresh and RefreshSlot; every
		/// listed non-zero code is read as "no usable token" rather than as an error.
		/// </summary>
		private const uint CKR_OK = 0;
		private const uint CKR_SLOT_ID_INVALID = 3;
		private const uint CKR_GENERAL_ERROR = 5;
		private const uint CKR_FUNCTION_FAILED = 6;
		private const uint CKR_DEVICE_ERROR = 48;
		private const uint CKR_DEVICE_REMOVED = 50;
		private const uint CKR_TOKEN_NOT_PRESENT = 224;
		private const uint CKR_TOKEN_NOT_RECOGNIZED = 225;
		/// <summary>
		/// This is the error code passed to PKCS11CheckError when a return value falls outside the
		/// recognised set.
		/// </summary>
		private const int ERROR_UNEXPECTED_RESULT = 5;

		protected internal uint FSlotID;
		/// <summary>
		/// Holds the consumers registered through AddConsumer; GetConsumers casts entries back with
		/// "as", so an entry of another type reads as null.
		/// </summary>
		protected internal ArrayList FConsumers;
		/// <summary>
		/// Refresh and RefreshSlot dereference this for the library handle and platform sizes, so
		/// it must be assigned before either is called.
		/// </summary>
		protected internal TElPKCS11Module FModule;
		protected internal string FManufacturerID;
		protected internal string FSlotDescription;
		protected internal TPKCS11Version FHWVersion;
		protected internal TPKCS11Version FFWVersion;
		protected internal bool FTokenPresent;
		/// <summary>
		/// This is a count rather than a flag: LoggedIn reports true only while it is above zero.
		/// </summary>
		protected internal int FLoggedIn;
		protected internal string FTokenLabel;
		protected internal string FTokenManID;
		protected internal string FTokenModel;
		protected internal string FTokenSerial;
		protected internal uint FTokenFlags;
		protected internal uint FMaxSessionCount;
		protected internal uint FSessionCount;
		protected internal uint FMaxRwSessionCount;
		protected internal uint FRwSessionCount;
		protected internal uint FMaxPinLen;
		protected internal uint FMinPinLen;
		protected internal uint FTotalPublicMemory;
		protected internal uint FFreePublicMemory;
		protected internal uint FTotalPrivateMemory;
		protected internal uint FFreePrivateMemory;
		/// <summary>
		/// This stays null until something fills it; the count getter maps null to 0, but the
		/// indexed getter does not.
		/// </summary>
		protected internal uint[] FSupportedPKCS11Mechanisms;
		protected internal TPKCS11MechanismInfo[] FSupportedPKCS11MechanismInfos;
		/// <summary>
		/// When true, Refresh empties both mechanism arrays and reloads them after a successful
		/// slot query.
		/// </summary>
		protected internal bool FAutoRefreshSupportedAlgorithms;
		protected internal uint FHandle;
		protected internal bool FReadOnly;
		protected internal TPKCS11Version FTokenHWVersion;
		protected internal TPKCS11Version FTokenFWVersion;

		protected internal DateTime FUTCTime;

		protected internal byte GetSlotHardwareVersionHi()
		{
			return FHWVersion.Major;
		}

		protected internal byte GetSlotFirmwareVersionHi()
		{
			return FFWVersion.Major;
		}

		protected internal byte GetSlotHardwareVersionLo()
		{
			return FHWVersion.Minor;
		}

		protected internal byte GetSlotFirmwareVersionLo()
		{
			return FFWVersion.Minor;
		}

		protected internal byte GetTokenHardwareVersionHi()
		{
			return FTokenHWVersion.Major;
		}

		protected internal byte GetTokenFirmwareVersionHi()
		{
			return FTokenFWVersion.Major;
		}

		protected internal byte GetTokenHardwareVersionLo()
		{
			return FTokenHWVersion.Minor;
		}

		protected internal byte GetTokenFirmwareVersionLo()
		{
			return FTokenFWVersion.Minor;
		}

		[System.Security.SecuritySafeCritical]
		protected internal int GetConsumerCount()
		{
			return FConsumers.Count;
		}

		[System.Security.SecuritySafeCritical]
		protected internal bool GetLoggedIn()
		{
			return FLoggedIn > 0;
		}

		[System.Security.SecuritySafeCritical]
		protected internal void SetSlotData(uint SlotID,
			TPKCS11SlotInfo SlotInfo)
		{
			FSlotID = SlotID;
			// The widths 32 and 64 match the fixed-size character fields of the PKCS#11 slot info
			// structure.
			FManufacturerID = __Global.GetPKCS11String(SlotInfo.manufacturerID, 32);
			FSlotDescription = __Global.GetPKCS11String(SlotInfo.slotDescription, 64);
			FHWVersion = SlotInfo.hardwareVersion;
			FFWVersion = SlotInfo.firmwareVersion;
		}

		[System.Security.SecuritySafeCritical]
		protected internal void SetTokenData(TPKCS11TokenInfo TokenInfo)
		{
			// Label, manufacturer, model and serial use the fixed token-info field widths of 32,
			// 32, 16 and 16 characters.
			FTokenManID = __Global.GetPKCS11String(TokenInfo.manufacturerID, 32);
			FTokenLabel = __Global.GetPKCS11String(TokenInfo._label, 32);
			FTokenModel = __Global.GetPKCS11String(TokenInfo.model, 16);
			FTokenSerial = __Global.GetPKCS11String(TokenInfo.serialNumber, 16);
			FTokenHWVersion = TokenInfo.hardwareVersion;
			FTokenFWVersion = TokenInfo.firmwareVersion;
			FTokenFlags = TokenInfo.flags;
		}

		[System.Security.SecuritySafeCritical]
		protected internal int GetSupportedPKCS11MechanismCount()
		{
			return (FSupportedPKCS11Mechanisms != null) ? FSupportedPKCS11Mechanisms.Length : 0;
		}

		[System.Security.SecuritySafeCritical]
		protected internal TElPKCS11Consumer GetConsumers(int Index)
		{
			// An Index outside 0..Count-1 throws from ArrayList.
			return FConsumers[Index] as TElPKCS11Consumer;
		}

		[System.Security.SecuritySafeCritical]
		protected internal uint GetSupportedPKCS11Mechanism(int Index)
		{
			// There is no null or range check here: Index must be below
			// SupportedPKCS11MechanismCount.
			return FSupportedPKCS11Mechanisms[Index];
		}

		public TElPKCS11SlotInfo()
		{
			FDisposed = false;
			FConsumers = new ArrayList();
			FAutoRefreshSupportedAlgorithms = false;
			// Starting with an empty array rather than null lets the free loops in Destroy and
			// Refresh run zero times.
			FSupportedPKCS11MechanismInfos = new TPKCS11MechanismInfo[0];
		}

		public override void Destroy()
		{
			// The loop ends only when CloseAllSessions shrinks FConsumers, so that call has to
			// remove the consumer from this slot, for example through RemoveConsumer.
			while( FConsumers.Count > 0 )
			{
				TElPKCS11Consumer consumer = FConsumers[0] as TElPKCS11Consumer;
				consumer.CloseAllSessions(this);
			}


			int count = (FSupportedPKCS11MechanismInfos != null) ? FSupportedPKCS11MechanismInfos.Length : 0;
			for (int i = 0; i < count; i++)
			{
				object temp0 = FSupportedPKCS11MechanismInfos[i];
				SBUtils.__Global.FreeAndNil(ref temp0);
			}
			// FreeAndNil takes an object by ref, so the list goes through a temporary and the
			// result is written back into the field.
			object temp2 = FConsumers;
			SBUtils.__Global.FreeAndNil(ref temp2);
			FConsumers = temp2 as ArrayList;
			base.Destroy();
		}

		[System.Security.SecuritySafeCritical]
		public void AddConsumer(TElPKCS11Consumer Consumer)
		{
			FConsumers.Add(Consumer);
		}

		[System.Security.SecuritySafeCritical]
		public bool PinNeeded()
		{
			// The token flags are tested for bit value 256; a PIN counts as needed when that bit
			// is clear. For example, flags of 0x10C have it set and give false, while 0x00C gives
			// true.
			return ((256 & FTokenFlags) == 0);
		}

		[System.Security.SecuritySafeCritical]
		public void Refresh()
		{
			TElPKCS11SlotInfo _this = this;
			// Both buffers are sized with the module's alignment, pointer size and long-int size
			// so their layout matches what the native library writes.
			TPKCS11SlotInfo sInfo = new TPKCS11SlotInfo(FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize);

			TPKCS11TokenInfo tInfo = new TPKCS11TokenInfo(FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize);

			uint rv;
			try
			{
				// The mechanism arrays are cleared before the slot query, so if that query fails
				// they stay empty until a later successful Refresh.
				if (FAutoRefreshSupportedAlgorithms)
				{
					int count = (FSupportedPKCS11MechanismInfos != null) ? FSupportedPKCS11MechanismInfos.Length : 0;
					for (int i = 0; i < count; i++)
					{
						object temp0 = FSupportedPKCS11MechanismInfos[i];
						SBUtils.__Global.FreeAndNil(ref temp0);
					}

					SBUtils.__Global.SetLength(ref FSupportedPKCS11Mechanisms, 0);
					object temp2 = FSupportedPKCS11MechanismInfos;
					SBUtils.__Global.SetLength(ref temp2, 0);
					FSupportedPKCS11MechanismInfos = temp2 as TPKCS11MechanismInfo[];
				}

				IntPtr ptr = sInfo.GetPointer();
				rv = __Global.C_GetSlotInfo(FModule.HLib, FSlotID, ptr);
				// Deserialize runs whatever rv is, copying the native buffer into the managed
				// fields before rv is checked.
				sInfo.Deserialize();

				// Token info is queried only after slot info succeeds; otherwise rv keeps the slot
				// error and falls into the classification below.
				if (rv == CKR_OK)
				{
					_this.SetSlotData(FSlotID, sInfo);
					if (FAutoRefreshSupportedAlgorithms)
					{
						_this.RefreshSupportedAlgorithms();
					}

					IntPtr ptr2 = tInfo.GetPointer();
					rv = __Global.C_GetTokenInfo(FModule.HLib, FSlotID, ptr2);
					tInfo.Deserialize();

				}

				// Example: if C_GetSlotInfo returns 3 (CKR_SLOT_ID_INVALID), the token query is
				// skipped, and this check marks the token absent without raising anything.
				if (rv == CKR_OK)
				{
					FTokenPresent = true;
					_this.SetTokenData(tInfo);
				}
				else if ((rv == CKR_SLOT_ID_INVALID)
					|| (rv == CKR_TOKEN_NOT_PRESENT)
					|| (rv == CKR_TOKEN_NOT_RECOGNIZED)
					|| (rv == CKR_GENERAL_ERROR)
					|| (rv == CKR_DEVICE_ERROR)
					|| (rv == CKR_DEVICE_REMOVED)
					|| (rv == CKR_FUNCTION_FAILED)
					)
				{
					// The token fields keep whatever SetTokenData last stored; only the presence
					// flag changes.
					FTokenPresent = false;
				}
				else
				{
					// Any code not listed above, such as an unlisted session or argument error,
					// goes to PKCS11CheckError together with the library handle.
					__Global.PKCS11CheckError(FModule.HLib, ERROR_UNEXPECTED_RESULT, rv);
				}
			}
			finally
			{
				// Freeing inside finally releases both buffers even when a native call or
				// PKCS11CheckError throws.
				object temp3 = sInfo;
				SBUtils.__Global.FreeAndNil(ref temp3);
				sInfo = temp3 as TPKCS11SlotInfo;

				object temp4 = tInfo;
				SBUtils.__Global.FreeAndNil(ref temp4);
				tInfo = temp4 as TPKCS11TokenInfo;

			}
		}

		[System.Security.SecuritySafeCritical]
		public void RefreshSlot()
		{
			TElPKCS11SlotInfo _this = this;
			TPKCS11SlotInfo sInfo = new TPKCS11SlotInfo(FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize);

			TPKCS11TokenInfo tInfo = new TPKCS11TokenInfo(FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize);

			// This follows the same query order as Refresh but leaves the mechanism lists alone
			// and never calls SetTokenData.
			IntPtr ptr = sInfo.GetPointer();
			uint rv = __Global.C_GetSlotInfo(FModule.HLib, FSlotID, ptr);
			sInfo.Deserialize();

			if (rv == CKR_OK)
			{
				_this.SetSlotData(FSlotID, sInfo);

				IntPtr ptr2 = tInfo.GetPointer();
				rv = __Global.C_GetTokenInfo(FModule.HLib, FSlotID, ptr2);
				tInfo.Deserialize();
			}

			if (rv == CKR_OK)
			{
				// On success only the presence flag is updated; the token label, serial and
				// versions still hold their earlier values.
				FTokenPresent = true;
			}
			else if ((rv == CKR_SLOT_ID_INVALID)
				|| (rv == CKR_TOKEN_NOT_PRESENT)
				|| (rv == CKR_TOKEN_NOT_RECOGNIZED)
				|| (rv == CKR_GENERAL_ERROR)
				|| (rv == CKR_DEVICE_ERROR)
				|| (rv == CKR_DEVICE_REMOVED)
				|| (rv == CKR_FUNCTION_FAILED)
				)
			{
				FTokenPresent = false;
			}
			else
			{
				// unexpected error returned
				__Global.PKCS11CheckError(FModule.HLib, ERROR_UNEXPECTED_RESULT, rv);
			}
			// These buffers are freed after the checks, without a finally block, so they are
			// released only when nothing above throws.
			object temp0 = sInfo;
			SBUtils.__Global.FreeAndNil(ref temp0); 
			sInfo = temp0 as TPKCS11SlotInfo;
			object temp1 = tInfo;
			SBUtils.__Global.FreeAndNil(ref temp1);
			tInfo = temp1 as TPKCS11TokenInfo;

		}

		[System.Security.SecuritySafeCritical]
		public void RemoveConsumer(TElPKCS11Consumer Consumer)
		{
			// ArrayList.Remove deletes the first matching entry and does nothing if the consumer
			// is absent.
			FConsumers.Remove(Consumer);
		}

		public int ConsumerCount
		{
			get
			{
				TElPKCS11SlotInfo _this = this;
				int result = _this.GetConsumerCount();
				return result;
			}
		}

		public bool LoggedIn
		{
			get
			{
				TElPKCS11SlotInfo _this = this;
				bool result = _this.GetLoggedIn();
				return result;
			}
		}

		public bool ReadOnly
		{
			get
			{
				return FReadOnly;
			}
		}

		public string SlotManufacturerID
		{
			get
			{
				return FManufacturerID;
			}
		}

		public string SlotDescription
		{
			get
			{
				return FSlotDescription;
			}
		}

		public byte SlotHardwareVersionHi
		{
			get
			{
				TElPKCS11SlotInfo _this = this;
				byte result = _this.GetSlotHardwareVersionHi();
				return result;
			}
		}

		public byte SlotFirmwareVersionHi
		{
			get
			{
				TElPKCS11SlotInfo _this = this;
				byte result = _this.GetSlotFirmwareVersionHi();
				return result;
			}
		}

		public byte SlotHardwareVersionLo
		{
			get
			{
				TElPKCS11SlotInfo _this = this;
				byte result = _this.GetSlotHardwareVersionLo();
				return result;
			}
		}

		public byte SlotFirmwareVersionLo
		{
			get
			{
				TElPKCS11SlotInfo _this = this;
				byte result = _this.GetSlotFirmwareVersionLo();
				return result;
			}
		}

		public bool TokenPresent
		{
			get
			{
				return FTokenPresent;
			}
		}

		public byte TokenHardwareVersionHi
		{
			get
			{
				TElPKCS11SlotInfo _this = this;
				byte result = _this.GetTokenHardwareVersionHi();
				return result;
			}
		}

		public byte TokenFirmwareVersionHi
		{
			get
			{
				TElPKCS11SlotInfo _this = this;
				byte result = _this.GetTokenFirmwareVersionHi();
				return result;
			}
		}

		public byte TokenHardwareVersionLo
		{
			get
			{
				TElPKCS11SlotInfo _this = this;
				byte result = _this.GetTokenHardwareVersionLo();
				return result;
			}
		}

		public byte TokenFirmwareVersionLo
		{
			get
			{
				TElPKCS11SlotInfo _this = this;
				byte result = _this.GetTokenFirmwareVersionLo();
				return result;
			}
		}

		public string TokenManufacturerID
		{
			get
			{
				return FTokenManID;
			}
		}

		public string TokenLabel
		{
			get
			{
				return FTokenLabel;
			}
		}

		public string TokenModel
		{
			get
			{
				return FTokenModel;
			}
		}

		public string TokenSerial
		{
			get
			{
				return FTokenSerial;
			}
		}

		public uint TokenFlags
		{
			get
			{
				return FTokenFlags;
			}
		}

		public TElPKCS11Module Module
		{
			get
			{
				return FModule;
			}
		}

		/// <summary>
		/// The IndexerName attribute exposes this indexer as "Consumers" to languages that see
		/// indexers as named properties.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Consumers")]
		public TElPKCS11Consumer this[int Index]
		{
			get
			{
				TElPKCS11SlotInfo _this = this;
				TElPKCS11Consumer result = _this.GetConsumers(Index);
				return result;
			}
		}

		/// <summary>
		/// This is a method rather than a property because it takes an Index and passes it to
		/// GetSupportedPKCS11Mechanism, under the same bounds rule.
		/// </summary>
		public uint get_SupportedPKCS11Mechanisms(int Index)
		{
			TElPKCS11SlotInfo _this = this;
			uint result = _this.GetSupportedPKCS11Mechanism(Index);
			return result;
		}

		public uint SlotID
		{
			get
			{
				return FSlotID;
			}
		}

		public int SupportedPKCS11MechanismCount
		{
			get
			{
				TElPKCS11SlotInfo _this = this;
				// This returns 0 while the mechanism array is still null, so looping up to this
				// count is safe before any load.
				int result = _this.GetSupportedPKCS11MechanismCount();
				return result;
			}
		}
	}
}
