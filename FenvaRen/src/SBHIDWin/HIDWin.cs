/*
 * Windows side of the HID calls: reads attributes, strings, capabilities and feature reports
 * through HIDModule, and closes device objects. Most device calls take an untyped object and first
 * require it to be a TElHIDDeviceObject, throwing EElHIDError with the object-class code
 * otherwise. They then require a valid handle, throwing with the invalid-handle code otherwise,
 * before calling the HID library. The capability queries go through HIDGetCaps and report zeros
 * when it fails. During enumeration each device path passes through __LoadHIDEnumerateDevices,
 * which builds a TElHIDDeviceInfo for it.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace SBHIDWin
{
	#region Unit
	[ComVisible(true)]
	public class Unit : __Global
	{
	}
	#endregion

	#region Global
	[ComVisible(true)]
    public partial class __Global
	{
		/// <summary>
		/// GENERIC_READ is a uint because 0x80000000 does not fit in an int; the
		/// invalid-preparsed-data status below needs unchecked for the same reason.
		/// </summary>
		internal const uint GENERIC_READ = 0x80000000U;
		internal const int GENERIC_WRITE = 0x40000000;

		internal const int FILE_FLAG_OVERLAPPED = 0x40000000;

		internal const int FILE_SHARE_READ = 1;
		internal const int FILE_SHARE_WRITE = 2;
		
		internal const int OPEN_EXISTING = 3;

		internal const int ERROR_INSUFFICIENT_BUFFER = 122;
		internal const int ERROR_NO_MORE_ITEMS = 259;

		internal const int ERROR_IO_PENDING = 997;

		internal const int HIDP_STATUS_SUCCESS = 0x110000;
		internal const int HIDP_STATUS_INVALID_PREPARSED_DATA = unchecked((int)0xC0110001);

		internal const int DIGCF_DEFAULT = 0x00000001;
		internal const int DIGCF_PRESENT = 0x00000002;
		internal const int DIGCF_ALLCLASSES = 0x00000004;
		internal const int DIGCF_PROFILE = 0x00000008;
		internal const int DIGCF_DEVICEINTERFACE = 0x00000010;

		internal const int SPINT_ACTIVE = 0x00000001;
		internal const int SPINT_DEFAULT = 0x00000002;
		internal const int SPINT_REMOVED = 0x00000004;

		internal const int SPDRP_DEVICEDESC = 0x00000000;
		internal const int SPDRP_HARDWAREID = 0x00000001;
		internal const int SPDRP_COMPATIBLEIDS = 0x00000002;
		internal const int SPDRP_SERVICE = 0x00000004;
		internal const int SPDRP_CLASS = 0x00000007;
		internal const int SPDRP_CLASSGUID = 0x00000008;
		internal const int SPDRP_DRIVER = 0x00000009;
		internal const int SPDRP_CONFIGFLAGS = 0x0000000A;
		internal const int SPDRP_MFG = 0x0000000B;
		internal const int SPDRP_FRIENDLYNAME = 0x0000000C;
		internal const int SPDRP_LOCATION_INFORMATION = 0x0000000D;
		internal const int SPDRP_PHYSICAL_DEVICE_OBJECT_NAME = 0x0000000E;
		internal const int SPDRP_CAPABILITIES = 0x0000000F;
		internal const int SPDRP_UI_NUMBER = 0x00000010;
		internal const int SPDRP_UPPERFILTERS = 0x00000011;
		internal const int SPDRP_LOWERFILTERS = 0x00000012;
		internal const int SPDRP_BUSTYPEGUID = 0x00000013;
		internal const int SPDRP_LEGACYBUSTYPE = 0x00000014;
		internal const int SPDRP_BUSNUMBER = 0x00000015;
		internal const int SPDRP_ENUMERATOR_NAME = 0x00000016;
		internal const int SPDRP_SECURITY = 0x00000017;
		internal const int SPDRP_SECURITY_SDS = 0x00000018;
		internal const int SPDRP_DEVTYPE = 0x00000019;
		internal const int SPDRP_EXCLUSIVE = 0x0000001A;
		internal const int SPDRP_CHARACTERISTICS = 0x0000001B;
		internal const int SPDRP_ADDRESS = 0x0000001C;
		internal const int SPDRP_UI_NUMBER_DESC_FORMAT = 0X0000001D;
		internal const int SPDRP_DEVICE_POWER_DATA = 0x0000001E;
		internal const int SPDRP_REMOVAL_POLICY = 0x0000001F;
		internal const int SPDRP_REMOVAL_POLICY_HW_DEFAULT = 0x00000020;
		internal const int SPDRP_REMOVAL_POLICY_OVERRIDE = 0x00000021;
		internal const int SPDRP_INSTALL_STATE = 0x00000022;

		internal const string SHIDLibraryLoadFailed = "HID library failed to load";
		internal const string SSetupAPILibraryLoadFailed = "SetupAPI library failed to load";
		internal const string SHIDFailedToSetInputBufNumber = "Failed to set number of input buffers for device";
		internal const string SHIDFailedToGetDeviceIntfDetailBigRequiredSize = "Failed to get device interface detail (required size is too big)";
		/// <summary>
		/// The SF-prefixed texts are format strings with a {0} slot for the error code.
		/// </summary>
		internal const string SFHIDFailedToEnumDeviceIntfs = "Failed to enumerate device interfaces (error code: {0})";
		internal const string SFHIDFailedToGetDeviceIntfDetail = "Failed to get device interface detail (error code: {0})";
		

		#region HIDCloseDevice
		/// <summary>
		/// Closes the handle and event of a device object and frees the object; any other object,
		/// null included, is ignored without error. ManualEvent is set to null once it has been
		/// closed.
		/// </summary>
		[SecuritySafeCritical()]
		public static void HIDCloseDevice(object Device)
		{
 			if (Device is TElHIDDeviceObject)
			{
				TElHIDDeviceObject Obj = Device as TElHIDDeviceObject;
				if (Obj.Handle != null)
					Obj.Handle.Close();

				if (Obj.ManualEvent != null)
				{
					Obj.ManualEvent.Close();
					Obj.ManualEvent = null;
				}
				object Ref = Obj;
				SBUtils.__Global.FreeAndNil(ref Ref);
			}
		}
		#endregion

		#region HIDIsInvalidDevice
		/// <summary>
		/// True for anything that is not a TElHIDDeviceObject (null included), and for an object
		/// whose handle is null or invalid.
		/// </summary>
		[SecuritySafeCritical()]
		public static bool HIDIsInvalidDevice(object Device)
		{
			if (Device is TElHIDDeviceObject)
			{
				TElHIDDeviceObject Obj = Device as TElHIDDeviceObject;
				return HIDIsInvalidHandle(Obj.Handle);
			}

			return true;
		}
		#endregion

		#region HIDGetDeviceAttributes
		[SecuritySafeCritical()]
		unsafe public static void HIDGetDeviceAttributes(object Device, ref UInt16 VendorID, ref UInt16 ProductID, ref UInt16 VersionNumber)
		{
			TElHIDDeviceObject Obj = null;
			HIDD_ATTRIBUTES Attrs = default(HIDD_ATTRIBUTES);
			bool Result = false;

			if (!(Device is TElHIDDeviceObject))
				throw new SBHID.EElHIDError(SBHID.__Global.SB_HID_ERROR_INVALID_DEVICE_OBJECT_CLASS, SBHID.__Global.SHIDInvalidDeviceObjectClass);
			
			// Outputs are zeroed only after the class check. A wrong class throws before they are
			// touched, while an invalid handle or a failed HidD_GetAttributes call leaves them at
			// 0.
			VendorID = 0;
			ProductID = 0;
			VersionNumber = 0;

			Obj = Device as TElHIDDeviceObject;
			if (HIDIsInvalidHandle(Obj.Handle))
				throw new SBHID.EElHIDError(SBHID.__Global.SB_HID_ERROR_INVALID_DEVICE_HANDLE, SBHID.__Global.SHIDInvalidDeviceHandle);

			// HidD_GetAttributes expects Size to hold the structure size before the call.
			Attrs.Size = checked((uint)sizeof(HIDD_ATTRIBUTES));
			Result = HIDModule.HidD_GetAttributes(Obj.Handle, ref Attrs);
			if (Result)
			{
				VendorID = Attrs.VendorID;
				ProductID = Attrs.ProductID;
				VersionNumber = Attrs.VersionNumber;
			}
		}
		#endregion

		#region HIDGetDeviceSerialNumber
		/// <summary>
		/// Returns the serial string, or an empty string when the native call fails. The
		/// manufacturer, product and indexed-string methods below follow the same pattern.
		/// </summary>
		[SecuritySafeCritical()]
		public static string HIDGetDeviceSerialNumber(object Device)
		{
			TElHIDDeviceObject Obj = null;
			string Result = "";
			StringBuilder Buffer = new StringBuilder(128);
			bool Res;

			if (!(Device is TElHIDDeviceObject))
				throw new SBHID.EElHIDError(SBHID.__Global.SB_HID_ERROR_INVALID_DEVICE_OBJECT_CLASS, SBHID.__Global.SHIDInvalidDeviceObjectClass);

			Obj = Device as TElHIDDeviceObject;
			if (HIDIsInvalidHandle(Obj.Handle))
				throw new SBHID.EElHIDError(SBHID.__Global.SB_HID_ERROR_INVALID_DEVICE_HANDLE, SBHID.__Global.SHIDInvalidDeviceHandle);

			try
			{
				// The length is passed in bytes: 128 UTF-16 characters at two bytes each give 256.
				Res = HIDModule.HidD_GetSerialNumberString(Obj.Handle, Buffer, checked((uint)(Buffer.Capacity * 2)));
				if (Res)
					Result = Buffer.ToString();
			}
			finally
			{
				object Ref = Buffer;
				SBUtils.__Global.FreeAndNil(ref Ref);
			}

			return Result;
		}
		#endregion

		#region HIDGetDeviceManufacturer
		[SecuritySafeCritical()]
		public static string HIDGetDeviceManufacturer(object Device)
		{
			TElHIDDeviceObject Obj = null;
			string Result = "";
			StringBuilder Buffer = new StringBuilder(128);
			bool Res;

			if (!(Device is TElHIDDeviceObject))
				throw new SBHID.EElHIDError(SBHID.__Global.SB_HID_ERROR_INVALID_DEVICE_OBJECT_CLASS, SBHID.__Global.SHIDInvalidDeviceObjectClass);

			Obj = Device as TElHIDDeviceObject;
			if (HIDIsInvalidHandle(Obj.Handle))
				throw new SBHID.EElHIDError(SBHID.__Global.SB_HID_ERROR_INVALID_DEVICE_HANDLE, SBHID.__Global.SHIDInvalidDeviceHandle);

			try
			{
				Res = HIDModule.HidD_GetManufacturerString(Obj.Handle, Buffer, checked((uint)(Buffer.Capacity * 2)));
				if (Res)
					Result = Buffer.ToString();
			}
			finally
			{
				object Ref = Buffer;
				SBUtils.__Global.FreeAndNil(ref Ref);
			}

			return Result;
		}
		#endregion

		#region HIDGetDeviceProduct
		[SecuritySafeCritical()]
		public static string HIDGetDeviceProduct(object Device)
		{
			TElHIDDeviceObject Obj = null;
			string Result = "";
			StringBuilder Buffer = new StringBuilder(128);
			bool Res;

			if (!(Device is TElHIDDeviceObject))
				throw new SBHID.EElHIDError(SBHID.__Global.SB_HID_ERROR_INVALID_DEVICE_OBJECT_CLASS, SBHID.__Global.SHIDInvalidDeviceObjectClass);

			Obj = Device as TElHIDDeviceObject;
			if (HIDIsInvalidHandle(Obj.Handle))
				throw new SBHID.EElHIDError(SBHID.__Global.SB_HID_ERROR_INVALID_DEVICE_HANDLE, SBHID.__Global.SHIDInvalidDeviceHandle);

			try
			{
				Res = HIDModule.HidD_GetProductString(Obj.Handle, Buffer, checked((uint)(Buffer.Capacity * 2)));
				if (Res)
					Result = Buffer.ToString();
			}
			finally
			{
				object Ref = Buffer;
				SBUtils.__Global.FreeAndNil(ref Ref);
			}

			return Result;
		}
		#endregion

		#region HIDGetDeviceIndexedString
		[SecuritySafeCritical()]
		public static string HIDGetDeviceIndexedString(object Device, int Index)
		{
			TElHIDDeviceObject Obj = null;
			string Result = "";
			StringBuilder Buffer = new StringBuilder(128);
			bool Res;

			if (!(Device is TElHIDDeviceObject))
				throw new SBHID.EElHIDError(SBHID.__Global.SB_HID_ERROR_INVALID_DEVICE_OBJECT_CLASS, SBHID.__Global.SHIDInvalidDeviceObjectClass);

			Obj = Device as TElHIDDeviceObject;
			if (HIDIsInvalidHandle(Obj.Handle))
				throw new SBHID.EElHIDError(SBHID.__Global.SB_HID_ERROR_INVALID_DEVICE_HANDLE, SBHID.__Global.SHIDInvalidDeviceHandle);

			try
			{
				// Index goes through a checked conversion to uint, so a negative index throws
				// OverflowException before the native call.
				Res = HIDModule.HidD_GetIndexedString(Obj.Handle, checked((uint)Index), Buffer, checked((uint)(Buffer.Capacity * 2)));
				if (Res)
					Result = Buffer.ToString();
			}
			finally
			{
				object Ref = Buffer;
				SBUtils.__Global.FreeAndNil(ref Ref);
			}

			return Result;
		}
		#endregion

		#region HIDGetDeviceCapabilities
		/// <summary>
		/// Fills all five outputs from HIDGetCaps, or sets every one of them to 0 when it returns
		/// false.
		/// </summary>
		public static void HIDGetDeviceCapabilities(object Device, ref UInt16 Usage, ref UInt16 UsagePage, ref UInt16 InputReportByteLength, ref UInt16 OutputReportByteLength, ref UInt16 FeatureReportByteLength)
		{
			HIDP_CAPS Caps;

			Caps = default(HIDP_CAPS);
			bool res = HIDGetCaps(Device, ref Caps);
			if (res)
			{
				Usage = Caps.Usage;
				UsagePage = Caps.UsagePage;
				InputReportByteLength = Caps.InputReportByteLength;
				OutputReportByteLength = Caps.OutputReportByteLength;
				FeatureReportByteLength = Caps.FeatureReportByteLength;
			}
			else
			{
				Usage = 0;
				UsagePage = 0;
				InputReportByteLength = 0;
				OutputReportByteLength = 0;
				FeatureReportByteLength = 0;
			}
		}
		#endregion

		#region HIDGetDeviceFeature
		/// <summary>
		/// Reads a feature report of Count bytes into Buffer at StartIndex and returns Count on
		/// success or 0 on failure.
		/// </summary>
		[SecuritySafeCritical()]
		public static int HIDGetDeviceFeature(object Device, byte[] Buffer, int StartIndex, int Count)
		{
			TElHIDDeviceObject Obj = null;
			byte[] Buf = null;
			int Result = 0;
			bool Res;

			if (!(Device is TElHIDDeviceObject))
				throw new SBHID.EElHIDError(SBHID.__Global.SB_HID_ERROR_INVALID_DEVICE_OBJECT_CLASS, SBHID.__Global.SHIDInvalidDeviceObjectClass);

			Obj = Device as TElHIDDeviceObject;
			if (HIDIsInvalidHandle(Obj.Handle))
				throw new SBHID.EElHIDError(SBHID.__Global.SB_HID_ERROR_INVALID_DEVICE_HANDLE, SBHID.__Global.SHIDInvalidDeviceHandle);
			
			Result = 0;
			// A positive StartIndex goes through a temporary array because the native call fills
			// its array from the start. For example, with StartIndex 4 and Count 9, nine bytes
			// land in Buffer[4..12] and 9 is returned. A StartIndex of zero or below passes Buffer
			// directly.
			if (StartIndex > 0)
			{
				SBUtils.__Global.SetLength(ref Buf, Count);
				Res = HIDModule.HidD_GetFeature(Obj.Handle, Buf, Count);
				if (Res)
				{
					Result = Count;
					SBUtils.__Global.SBMove(Buf, 0, Buffer, StartIndex, Count);
				}

				// The temporary array is released after the copy, whether or not the read
				// succeeded.
				SBUtils.__Global.ReleaseArray(ref Buf);
			}
			else
			{
				Res = HIDModule.HidD_GetFeature(Obj.Handle, Buffer, Count);
				if (Res)
					Result = Count;
			}

			return Result;
		}
		#endregion

		#region HIDSetDeviceFeature
		/// <summary>
		/// Writing counterpart of HIDGetDeviceFeature: sends Count bytes starting at StartIndex,
		/// copying them into a temporary array first when StartIndex is positive. Returns Count or
		/// 0.
		/// </summary>
		[SecuritySafeCritical()]
		public static int HIDSetDeviceFeature(object Device, byte[] Buffer, int StartIndex, int Count)
		{
			TElHIDDeviceObject Obj = null;
			byte[] Buf = null;
			int Result = 0;
			bool Res;

			if (!(Device is TElHIDDeviceObject))
				throw new SBHID.EElHIDError(SBHID.__Global.SB_HID_ERROR_INVALID_DEVICE_OBJECT_CLASS, SBHID.__Global.SHIDInvalidDeviceObjectClass);

			Obj = Device as TElHIDDeviceObject;
			if (HIDIsInvalidHandle(Obj.Handle))
				throw new SBHID.EElHIDError(SBHID.__Global.SB_HID_ERROR_INVALID_DEVICE_HANDLE, SBHID.__Global.SHIDInvalidDeviceHandle);
			
			Result = 0;
			if (StartIndex > 0)
			{
				SBUtils.__Global.SetLength(ref Buf, Count);
				SBUtils.__Global.SBMove(Buffer, StartIndex, Buf, 0, Count);
				Res = HIDModule.HidD_SetFeature(Obj.Handle, Buf, Count);
				if (Res)
					Result = Count;

				SBUtils.__Global.ReleaseArray(ref Buf);
			}
			else
			{
				Res = HIDModule.HidD_SetFeature(Obj.Handle, Buffer, Count);
				if (Res)
					Result = Count;
			}

			return Result;
		}
		#endregion

		#region HIDSetDeviceNumberOfInputBuffers
		/// <summary>
		/// Sets how many input reports the driver buffers for the device, throwing
		/// SB_HID_ERROR_FAILED_SET_INPUT_BUFNUM when refused. A negative count fails the checked
		/// cast with OverflowException before that.
		/// </summary>
		[SecuritySafeCritical()]
		internal static void HIDSetDeviceNumberOfInputBuffers(object Device, int NumberOfBuffers)
		{
			TElHIDDeviceObject Obj = null;
			bool Res;

			if (!(Device is TElHIDDeviceObject))
				throw new SBHID.EElHIDError(SBHID.__Global.SB_HID_ERROR_INVALID_DEVICE_OBJECT_CLASS, SBHID.__Global.SHIDInvalidDeviceObjectClass);

			Obj = Device as TElHIDDeviceObject;
			if (HIDIsInvalidHandle(Obj.Handle))
				throw new SBHID.EElHIDError(SBHID.__Global.SB_HID_ERROR_INVALID_DEVICE_HANDLE, SBHID.__Global.SHIDInvalidDeviceHandle);

			Res = HIDModule.HidD_SetNumInputBuffers(Obj.Handle, checked((uint)NumberOfBuffers));
			if (!Res)
				throw new SBHID.EElHIDError(SBHID.__Global.SB_HID_ERROR_FAILED_SET_INPUT_BUFNUM, SHIDFailedToSetInputBufNumber);
		}
		#endregion

		#region HIDInvalidateHandle
		/// <summary>
		/// Marks the handle invalid without closing it; a null reference is left alone.
		/// </summary>
		[SecuritySafeCritical()]
		internal static void HIDInvalidateHandle(ref Microsoft.Win32.SafeHandles.SafeFileHandle Handle)
		{
			if (Handle != null)
				Handle.SetHandleAsInvalid();
		}
		#endregion

		#region HIDIsInvalidHandle
		/// <summary>
		/// A null handle counts as invalid, which is why device objects whose handle was never set
		/// are rejected by the checks above.
		/// </summary>
		[SecuritySafeCritical()]
		internal static bool HIDIsInvalidHandle(Microsoft.Win32.SafeHandles.SafeFileHandle Handle)
		{
			return Handle != null ? Handle.IsInvalid : true;
		}
		#endregion

		#region HIDGetDeviceUsage
		/// <summary>
		/// Subset of HIDGetDeviceCapabilities: the same HIDGetCaps call, returning zeros on
		/// failure.
		/// </summary>
		internal static void HIDGetDeviceUsage(object Device, ref UInt16 Usage, ref UInt16 UsagePage)
		{
			HIDP_CAPS Caps;

			Caps = default(HIDP_CAPS);
			bool res = HIDGetCaps(Device, ref Caps);
			if (res)
			{
				Usage = Caps.Usage;
				UsagePage = Caps.UsagePage;
			}
			else
			{
				Usage = 0;
				UsagePage = 0;
			}
		}
		#endregion

		#region HIDGetDeviceReportLength
		/// <summary>
		/// Report-length subset of HIDGetDeviceCapabilities, which also falls back to zeros when
		/// HIDGetCaps fails.
		/// </summary>
		internal static void HIDGetDeviceReportLength(object Device, ref UInt16 InputReportByteLength, ref UInt16 OutputReportByteLength)
		{
			HIDP_CAPS Caps;

			Caps = default(HIDP_CAPS);
			bool res = HIDGetCaps(Device, ref Caps);
			if (res)
			{
				InputReportByteLength = Caps.InputReportByteLength;
				OutputReportByteLength = Caps.OutputReportByteLength;
			}
			else
			{
				InputReportByteLength = 0;
				OutputReportByteLength = 0;
			}
		}
		#endregion

		#region HIDEnumerateDevices
		/// <summary>
		/// Builds the info for one device path, and a path that Init rejects is freed and skipped.
		/// EnumProc may clear Process. While Process is still true, the info is added to List, or
		/// freed when no List was given.
		/// </summary>
		static void __LoadHIDEnumerateDevices(string Path, SBHID.TSBHIDEnumerateDevicesProc EnumProc, object Data, SBHID.TElHIDDeviceInfoList List)
		{
			SBHID.TElHIDDeviceInfo DevInfo = new SBHID.TElHIDDeviceInfo();

			if (!DevInfo.Init(Path))
			{
				object Ref = DevInfo;
				SBUtils.__Global.FreeAndNil(ref Ref);
				return;
			}

			bool Process = true;
			if (EnumProc != null)
				EnumProc(Data, DevInfo, ref Process);

			if (Process)
			{
				if (List != null)
					List.Add(DevInfo);
				else
				{
					object Ref = DevInfo;
					SBUtils.__Global.FreeAndNil(ref Ref);
				}
			}
			else
			{
				if (List != null)
					List.Add(DevInfo.Clone());

				DevInfo = null;
			}
		}
		#endregion
	}
	#endregion

}
