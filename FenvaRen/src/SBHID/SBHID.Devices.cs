/*
 * Describes HID devices and moves report data to and from them through the SBHIDWin helpers.
 * TElHIDDeviceInfo reads a device's path, strings, vendor and product IDs, usage values and report
 * sizes from an open handle. TElHIDDeviceInfoList owns a list of such records and frees them on
 * Delete, Clear and Destroy. TElHIDDevice must be opened before any transfer: Open gets a handle
 * and fills its own info record from it. The report lengths in that record then decide how Read,
 * Write, GetFeature and SetFeature size each transfer, using scratch buffers padded to one report
 * when the caller asks for less.
 */
#pragma warning disable 1591

namespace SBHID
{
	using System;
	using System.Collections;
	using SBUtils;
	#region Export-compatible types declarations
	
	
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElHIDDeviceInfo : TSBDisposableBase
	{
		#region Internal variables declarations
		/// <summary>
		/// String fields start as empty strings rather than null, and Clear sets them back to
		/// empty.
		/// </summary>
		private string FDevicePath;
		private string FManufacturer;
		private string FProduct;
		private string FSerialNumber;
		
		/// <summary>
		/// Vendor, product and revision come from the device attributes; usage and usage page come
		/// from the device capabilities.
		/// </summary>
		private ushort FProductID;
		private ushort FRevisionNumber;
		private ushort FVendorID;
		private ushort FUsage;
		private ushort FUsagePage;
		
		/// <summary>
		/// Report sizes in bytes from the device capabilities; TElHIDDevice treats zero as an
		/// unsupported report kind and otherwise moves exactly this many bytes per device call.
		/// </summary>
		private ushort FInputReportByteLength;
		private ushort FOutputReportByteLength;
		private ushort FFeatureReportByteLength;
		#endregion
		
	public TElHIDDeviceInfo()
		{
			FDevicePath = "";
			FManufacturer = "";
			FProduct = "";
			FSerialNumber = "";
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FDevicePath);
			SBUtils.__Global.ReleaseString(ref FManufacturer);
			SBUtils.__Global.ReleaseString(ref FProduct);
			SBUtils.__Global.ReleaseString(ref FSerialNumber);
			base.Destroy();
		}
		
		/// <summary>
		/// Init(string) calls this first, so a device that cannot be opened leaves the strings
		/// empty and the IDs and usage values at zero.
		/// </summary>
		public void Clear()
		{
			FDevicePath = "";
			FManufacturer = "";
			FProduct = "";
			FSerialNumber = "";
			
			FUsage = 0;
			FUsagePage = 0;
			
			FVendorID = 0;
			FProductID = 0;
			FRevisionNumber = 0;
		}
		
		/// <summary>
		/// The caller owns the new record that is returned.
		/// </summary>
		public TElHIDDeviceInfo Clone()
		{
			TElHIDDeviceInfo Result = new TElHIDDeviceInfo();
			Result.FDevicePath = FDevicePath;
			Result.FManufacturer = FManufacturer;
			Result.FProduct = FProduct;
			Result.FSerialNumber = FSerialNumber;
			
			Result.FProductID = FProductID;
			Result.FRevisionNumber = FRevisionNumber;
			Result.FVendorID = FVendorID;
			Result.FUsage = FUsage;
			Result.FUsagePage = FUsagePage;
			
			return Result;
		}
		
		public bool Init(string ADevicePath)
		{
			bool Result = false;
			Clear();
			
			// The handle is opened with false as the second argument, while TElHIDDevice.Open
			// passes true; it lives only for this query.
			object Device = SBHIDWin.__Global.HIDOpenDevice(ADevicePath, false);
			if (SBHIDWin.__Global.HIDIsInvalidDevice(Device))
				return Result;
			try
			{
				Init(ADevicePath, Device);
				Result = true;
			}
			catch (Exception E)
			{
				// When the handler returns false the exception is swallowed and Result stays
				// false, so the method reports failure instead of throwing.
				if (SBUtils.__Global.DefaultExceptionHandler(E))
					throw;
			}

			// Reached after success or after a swallowed exception, so the temporary handle is
			// released before returning.
			SBHIDWin.__Global.HIDCloseDevice(Device);
			return Result;
		}

		/// <summary>
		/// Fills the record from a handle that the caller opened and still owns; this overload
		/// never closes it.
		/// </summary>
		public void Init(string ADevicePath, object Device)
		{
			FDevicePath = ADevicePath;
			
			SBHIDWin.__Global.HIDGetDeviceCapabilities(Device, ref FUsage, ref FUsagePage, ref FInputReportByteLength, ref FOutputReportByteLength, ref FFeatureReportByteLength);
			SBHIDWin.__Global.HIDGetDeviceAttributes(Device, ref FVendorID, ref FProductID, ref FRevisionNumber);
			
			FSerialNumber = SBHIDWin.__Global.HIDGetDeviceSerialNumber(Device);
			FManufacturer = SBHIDWin.__Global.HIDGetDeviceManufacturer(Device);
			FProduct = SBHIDWin.__Global.HIDGetDeviceProduct(Device);
		}
		
		public string DevicePath
		{
			get { return FDevicePath; }
		}
		
		public string Manufacturer
		{
			get { return FManufacturer; }
		}

		public string Product
		{
			get { return FProduct; }
		}

		public string SerialNumber
		{
			get { return FSerialNumber; }
		}

		public ushort VendorID
		{
			get { return FVendorID; }
		}
		
		public ushort ProductID
		{
			get { return FProductID; }
		}

		public ushort RevisionNumber
		{
			get { return FRevisionNumber; }
		}
		
		public ushort Usage
		{
			get { return FUsage; }
		}
		
		public ushort UsagePage
		{
			get { return FUsagePage; }
		}
		
		public ushort InputReportByteLength
		{
			get { return FInputReportByteLength; }
		}

		public ushort OutputReportByteLength
		{
			get { return FOutputReportByteLength; }
		}

		public ushort FeatureReportByteLength
		{
			get { return FFeatureReportByteLength; }
		}
	}

	/// EElHIDError class
	[System.Runtime.InteropServices.ComVisible(true)]
	public class EElHIDError : ESecureBlackboxError
	{
		/// <summary>
		/// Each constructor passes its arguments unchanged to the matching ESecureBlackboxError
		/// constructor. This file uses code 149505 when no device is open or opening fails, 149506,
		/// 149507 and 149510 for unsupported report kinds, and 149509 for bad list indexes.
		/// </summary>
		public EElHIDError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, 
			string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElHIDError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, 
			int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElHIDError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, 
			int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElHIDError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElHIDError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElHIDError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, 
			int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElHIDError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElHIDError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElHIDError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElHIDError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElHIDError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElHIDError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElHIDError(int AErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElHIDError(int AErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElHIDError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElHIDError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElHIDError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElHIDError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EElHIDError(string AMessage) : base(AMessage)
		{
		}
	}

	/// TElHIDDeviceInfoList class
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElHIDDeviceInfoList : TSBDisposableBase
	{
		#region Internal variables declarations
		/// <summary>
		/// Holds the TElHIDDeviceInfo records owned by the list; Delete, Clear and Destroy free
		/// them.
		/// </summary>
		protected ArrayList FInfos;

		protected int GetCount()
		{
			return FInfos.Count;
		}

		/// <summary>
		/// Valid indexes run from 0 to Count-1, so on a list of 3 entries Index 3 throws 149509
		/// with the index in the message. The stored object itself is returned and stays owned by
		/// the list.
		/// </summary>
		protected TElHIDDeviceInfo GetDeviceInfo(int Index)
		{
			TElHIDDeviceInfo Result;
			if ((Index >= 0) && (Index < Count))
			{
				Result = FInfos[Index] as TElHIDDeviceInfo;
			}
			else
			{
				throw new EElHIDError(149509, "Index out of bounds ({0}).", Index);
			}
			return Result;
		}
		#endregion

		public TElHIDDeviceInfoList()
		{
			FInfos = new ArrayList();
		}

		/// <summary>
		/// Clear frees every record first. The ArrayList is then passed to FreeAndNil through an
		/// object-typed temporary, because that call takes a ref object, and the result is copied
		/// back into FInfos.
		/// </summary>
		public override void Destroy()
		{
			Clear();
			object LI = FInfos;
			SBUtils.__Global.FreeAndNil(ref LI);
			FInfos = (ArrayList)LI;

			base.Destroy();
		}

		/// <summary>
		/// A null record is not stored and yields -1; otherwise the result is the ArrayList index
		/// of the new entry.
		/// </summary>
		public int Add(TElHIDDeviceInfo AInfo)
		{
			int Result;
			if (AInfo != null)
			{
				Result = FInfos.Add(AInfo);
			}
			else
			{
				Result = -1;
			}
			return Result;
		}

		/// <summary>
		/// Unlike Add, this passes AInfo straight to ArrayList.Insert with no null check; ArrayList
		/// throws ArgumentOutOfRangeException for an Index below 0 or above Count.
		/// </summary>
		public void Insert(int Index, TElHIDDeviceInfo AInfo)
		{
			FInfos.Insert(Index, AInfo);
		}

		/// <summary>
		/// The record is freed before it is removed, so any reference taken earlier through the
		/// indexer must not be used afterwards.
		/// </summary>
		public void Delete(int Index)
		{
			if ((Index >= 0) && (Index < Count))
			{
				(FInfos[Index] as TElHIDDeviceInfo).Free();
				FInfos.RemoveAt(Index);
			}
			else
			{
				throw new EElHIDError(149509, "Index out of bounds ({0}).", Index);
			}
		}

		/// <summary>
		/// Frees each record and clears its slot before the ArrayList is emptied.
		/// </summary>
		public void Clear()
		{
			for (int i = 0; i < FInfos.Count; i++)
			{
				(FInfos[i] as TElHIDDeviceInfo).Free();
				FInfos[i] = null;
			}
			FInfos.Clear();
		}
		
		public int Count
		{
			get { return GetCount(); }
		}

		/// <summary>
		/// Gives the indexer the metadata name DeviceInfos for languages that expose indexers as
		/// named properties.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("DeviceInfos")]
		public TElHIDDeviceInfo this[int Index] { get { return GetDeviceInfo(Index); } }
	}

	/// Hid device wrapper
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElHIDDevice : TSBDisposableBase
	{
		#region Internal variables declarations
		/// <summary>
		/// Holds the handle from HIDOpenDevice, or null when closed; validity is tested with
		/// HIDIsInvalidDevice rather than against null.
		/// </summary>
		private object FDevice;
		private TElHIDDeviceInfo FInfo;
		/// <summary>
		/// Scratch buffers grown to one report length, used when a transfer is shorter than a
		/// report. GetFeature and SetFeature share FFeatureBuffer.
		/// </summary>
		private byte[] FInputBuffer;
		private byte[] FOutputBuffer;
		private byte[] FFeatureBuffer;
		/// <summary>
		/// Passed to HIDReadTimeout and HIDWriteTimeout only; the feature calls take no timeout.
		/// </summary>
		private int FTimeout;
		#endregion
		
	public TElHIDDevice()
		{
			FDevice = null;
			FInfo = new TElHIDDeviceInfo();
			SBUtils.__Global.SetLength(ref FInputBuffer, 0);
			SBUtils.__Global.SetLength(ref FOutputBuffer, 0);
			
			FTimeout = 10000;
		}
		
		/// <summary>
		/// The handle is closed before the info record is freed.
		/// </summary>
		public override void Destroy()
		{
			Close();
			object LFInfo = FInfo;
			SBUtils.__Global.FreeAndNil(ref LFInfo);
			FInfo = (TElHIDDeviceInfo)LFInfo;
			
			base.Destroy();
		}

		public void Open(string ADevicePath)
		{
			// The license checks come first, so an unlicensed call throws before any handle is
			// touched.
			SBUtils.__Global.CheckLicenseKey(5);
			if (!SBUtils.__Global.SwSPackageIncluded(1))
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");

			// Releases a handle left from an earlier Open before replacing FDevice.
			Close();
			FDevice = SBHIDWin.__Global.HIDOpenDevice(ADevicePath, true);
			if (SBHIDWin.__Global.HIDIsInvalidDevice(FDevice))
				throw new EElHIDError(149505, "Failed to open device");
			
			// Reads metadata over the live handle; the report lengths stored here size every later
			// transfer.
			FInfo.Init(ADevicePath, FDevice);
		}
		
		public void Close()
		{
			// The read and write calls get the whole scratch buffer length, so emptying these
			// keeps a buffer sized for an earlier device from being used again.
			SBUtils.__Global.SetLength(ref FInputBuffer, 0);
			SBUtils.__Global.SetLength(ref FOutputBuffer, 0);

			// When nothing is open this check skips the close call, so Close can run before Open
			// or twice in a row.
			if (!SBHIDWin.__Global.HIDIsInvalidDevice(FDevice))
			{
				SBHIDWin.__Global.HIDCloseDevice(FDevice);
				FDevice = null;
			}
		}

		public int Read(byte[] Buffer, int StartIndex, int Count)
		{
			if (SBHIDWin.__Global.HIDIsInvalidDevice(FDevice))
				throw new EElHIDError(149505, "Device not opened");

			if (FInfo.InputReportByteLength == 0)
				throw new EElHIDError(149506, "HID device does not support reading");

			// Limits Count to the bytes after StartIndex. Example: report length 65, a 10-byte
			// Buffer, StartIndex 2 and Count 100 give Count = min(100, 8) = 8, which takes the
			// scratch path below.
			Count = (int)SBUtils.__Global.Min(Count, ((Buffer != null) ? Buffer.Length : 0) - StartIndex);
			int Result;
			// A request of at least one report reads straight into the caller's buffer and moves
			// exactly InputReportByteLength bytes, even when Count is larger.
			if ((Count >= FInfo.InputReportByteLength) && (Count >= 0))
			{
				Result = SBHIDWin.__Global.HIDReadTimeout(FDevice, Buffer, StartIndex, FInfo.InputReportByteLength, FTimeout);
			}
			else
			{
				if (((FInputBuffer != null) ? FInputBuffer.Length : 0) < FInfo.InputReportByteLength || ((FInputBuffer != null) ? FInputBuffer.Length : 0) < 0)
					SBUtils.__Global.SetLength(ref FInputBuffer, (int) FInfo.InputReportByteLength);
				
				// The device always gets a full-report buffer. The result is then cut to Count and
				// only that many bytes are copied back, so in the example above 8 of 65 bytes
				// reach Buffer and the rest of the report is dropped.
				Result = SBHIDWin.__Global.HIDReadTimeout(FDevice, FInputBuffer, 0, (FInputBuffer != null) ? FInputBuffer.Length : 0, FTimeout);
				if (Result > Count)
					Result = Count;
				SBUtils.__Global.SBMove(FInputBuffer, 0, Buffer, StartIndex, Result);
			}
			return Result;
		}
		
		public int Write(byte[] Buffer, int StartIndex, int Count)
		{
			if (SBHIDWin.__Global.HIDIsInvalidDevice(FDevice))
				throw new EElHIDError(149505, "Device not opened");

			if (FInfo.OutputReportByteLength == 0)
				throw new EElHIDError(149507, "HID device does not support writing");
			
			Count = (int)SBUtils.__Global.Min(Count, ((Buffer != null) ? Buffer.Length : 0) - StartIndex);
			int Result;
			// A request of at least one report sends exactly OutputReportByteLength bytes from the
			// caller's buffer; bytes beyond that are not sent.
			if ((Count >= FInfo.OutputReportByteLength) && (Count >= 0))
			{
				Result = SBHIDWin.__Global.HIDWriteTimeout(FDevice, Buffer, StartIndex, FInfo.OutputReportByteLength, FTimeout);
			}
			else
			{
				if (((FOutputBuffer != null) ? FOutputBuffer.Length : 0) < FInfo.OutputReportByteLength || ((FOutputBuffer != null) ? FOutputBuffer.Length : 0) < 0)
					SBUtils.__Global.SetLength(ref FOutputBuffer, (int) FInfo.OutputReportByteLength);
				// Short data is padded to a full report: with report length 9 and Count 4, bytes 0
				// to 3 are copied and bytes 4 to 8 are zeroed. The return value is what
				// HIDWriteTimeout reports for the padded report and is not cut to Count.
				SBUtils.__Global.SBMove(Buffer, StartIndex, FOutputBuffer, 0, Count);
				SBUtils.__Global.ZeroMemory(FOutputBuffer, Count, ((FOutputBuffer != null) ? FOutputBuffer.Length : 0) - Count);
				Result = SBHIDWin.__Global.HIDWriteTimeout(FDevice, FOutputBuffer, 0, (FOutputBuffer != null) ? FOutputBuffer.Length : 0, FTimeout);
			}
			return Result;
		}
		
		public int GetFeature(byte[] Buffer, int StartIndex, int Count)
		{
			if (SBHIDWin.__Global.HIDIsInvalidDevice(FDevice))
				throw new EElHIDError(149505, "Device not opened");

			if (FInfo.FeatureReportByteLength == 0)
				throw new EElHIDError(149510, "HID device does not support feature reports");

			Count = (int)SBUtils.__Global.Min(Count, ((Buffer != null) ? Buffer.Length : 0) - StartIndex);
			int Result;
			// Same sizing as Read, but through HIDGetDeviceFeature and with no timeout.
			if ((Count >= FInfo.FeatureReportByteLength) && (Count >= 0))
			{
				Result = SBHIDWin.__Global.HIDGetDeviceFeature(FDevice, Buffer, StartIndex, FInfo.FeatureReportByteLength);
			}
			else
			{
				if (((FFeatureBuffer != null) ? FFeatureBuffer.Length : 0) < FInfo.FeatureReportByteLength || ((FFeatureBuffer != null) ? FFeatureBuffer.Length : 0) < 0)
					SBUtils.__Global.SetLength(ref FFeatureBuffer, (int) FInfo.FeatureReportByteLength);
				
				// The full feature report is fetched into the scratch buffer and at most Count
				// bytes are copied back to the caller.
				Result = SBHIDWin.__Global.HIDGetDeviceFeature(FDevice, FFeatureBuffer, 0, (FFeatureBuffer != null) ? FFeatureBuffer.Length : 0);
				if (Result > Count)
					Result = Count;
				SBUtils.__Global.SBMove(FFeatureBuffer, 0, Buffer, StartIndex, Result);
			}
			return Result;
		}
		
		public int SetFeature(byte[] Buffer, int StartIndex, int Count)
		{
			if (SBHIDWin.__Global.HIDIsInvalidDevice(FDevice))
				throw new EElHIDError(149505, "Device not opened");

			if (FInfo.FeatureReportByteLength == 0)
				throw new EElHIDError(149510, "HID device does not support feature reports");

			Count = (int)SBUtils.__Global.Min(Count, ((Buffer != null) ? Buffer.Length : 0) - StartIndex);
			int Result;
			// Same sizing as Write: a full report is sent directly, and a shorter one is
			// zero-padded in the shared feature scratch buffer.
			if ((Count >= FInfo.FeatureReportByteLength) && (Count >= 0))
			{
				Result = SBHIDWin.__Global.HIDSetDeviceFeature(FDevice, Buffer, StartIndex, FInfo.FeatureReportByteLength);
			}
			else
			{
				if (((FFeatureBuffer != null) ? FFeatureBuffer.Length : 0) < FInfo.FeatureReportByteLength || ((FFeatureBuffer != null) ? FFeatureBuffer.Length : 0) < 0)
					SBUtils.__Global.SetLength(ref FFeatureBuffer, (int) FInfo.FeatureReportByteLength);
				SBUtils.__Global.SBMove(Buffer, StartIndex, FFeatureBuffer, 0, Count);
				SBUtils.__Global.ZeroMemory(FFeatureBuffer, Count, ((FFeatureBuffer != null) ? FFeatureBuffer.Length : 0) - Count);
				Result = SBHIDWin.__Global.HIDSetDeviceFeature(FDevice, FFeatureBuffer, 0, (FFeatureBuffer != null) ? FFeatureBuffer.Length : 0);
			}
			return Result;
		}
		
		public TElHIDDeviceInfo Info
		{
			get { return FInfo; }
		}
		
		/// <summary>
		/// A new value applies to the next Read or Write; it is stored with no range check.
		/// </summary>
		public int Timeout
		{
			get { return FTimeout; }
			set { FTimeout = value; }
		}
	}
	#endregion

}
