/*
 * Defines the error codes and message texts shared by the HID layer, and exposes device
 * enumeration in two overloads that both forward to the Windows implementation in SBHIDWin.
 */
using System;
using System.Runtime.InteropServices;

namespace SBHID
{	
	#region Global
	[ComVisible(true)]
    public class __Global
	{
		/// <summary>
		/// Each code is facility plus group flag plus offset. For example, 0x24000 + 0x800 + 1
		/// gives 0x24801 for a device that is not open, and 0x24000 + 0x900 + 1 gives 0x24901 for
		/// an invalid handle.
		/// </summary>
		public const int ERROR_FACILITY_HID = 0x24000;
		public const int ERROR_HID_ERROR_FLAG = 0x0800;
		public const int ERROR_HID_CORE_ERROR_FLAG = 0x0900;

		public const int SB_HID_ERROR_DEVICE_NOT_OPEN = ERROR_FACILITY_HID + ERROR_HID_ERROR_FLAG + 1;
		public const int SB_HID_ERROR_DEVICE_WRITE_ONLY = ERROR_FACILITY_HID + ERROR_HID_ERROR_FLAG + 2;
		public const int SB_HID_ERROR_DEVICE_READ_ONLY = ERROR_FACILITY_HID + ERROR_HID_ERROR_FLAG + 3;
		public const int SB_HID_ERROR_FAILED_SET_INPUT_BUFNUM = ERROR_FACILITY_HID + ERROR_HID_ERROR_FLAG + 4;
		public const int SB_HID_ERROR_INDEX_OUT_OF_BOUNDS = ERROR_FACILITY_HID + ERROR_HID_ERROR_FLAG + 5;
		public const int SB_HID_ERROR_DEVICE_NO_FEATURE_REPORTS = ERROR_FACILITY_HID + ERROR_HID_ERROR_FLAG + 6;
		public const int SB_HID_ERROR_INVALID_DEVICE_HANDLE = ERROR_FACILITY_HID + ERROR_HID_CORE_ERROR_FLAG + 1;
		public const int SB_HID_ERROR_INVALID_DEVICE_OBJECT_CLASS = ERROR_FACILITY_HID + ERROR_HID_CORE_ERROR_FLAG + 2;
		/// <summary>
		/// Core errors are grouped by offset: 0x10 to 0x13 for the HID and SetupAPI libraries, 0x30
		/// to 0x34 for udev, and 0x50 to 0x51 for IOKit. So 0x24910 means the HID library failed to
		/// load.
		/// </summary>
		public const int SB_HID_ERROR_HID_LIBRARY_LOAD_FAILED = ERROR_FACILITY_HID + ERROR_HID_CORE_ERROR_FLAG + 0x10;
		public const int SB_HID_ERROR_SETUP_API_LIBRARY_LOAD_FAILED = ERROR_FACILITY_HID + ERROR_HID_CORE_ERROR_FLAG + 0x11;
		public const int SB_HID_ERROR_DEVICE_INTFS_ENUM_FAILED = ERROR_FACILITY_HID + ERROR_HID_CORE_ERROR_FLAG + 0x12;
		public const int SB_HID_ERROR_DEVICE_INTF_DETAIL_GET_FAILED = ERROR_FACILITY_HID + ERROR_HID_CORE_ERROR_FLAG + 0x13;
		public const int SB_HID_ERROR_UDEV_LIBRARY_LOAD_FAILED = ERROR_FACILITY_HID + ERROR_HID_CORE_ERROR_FLAG + 0x30;
		public const int SB_HID_ERROR_UDEV_INIT_FAILED = ERROR_FACILITY_HID + ERROR_HID_CORE_ERROR_FLAG + 0x31;
		public const int SB_HID_ERROR_UDEV_INIT_ENUM_FAILED = ERROR_FACILITY_HID + ERROR_HID_CORE_ERROR_FLAG + 0x32;
		public const int SB_HID_ERROR_UDEV_ADD_MATCH_SUBSYSTEM_FAILED = ERROR_FACILITY_HID + ERROR_HID_CORE_ERROR_FLAG + 0x33;
		public const int SB_HID_ERROR_UDEV_DEVICES_ENUM_FAILED = ERROR_FACILITY_HID + ERROR_HID_CORE_ERROR_FLAG + 0x34;
		public const int SB_HID_ERROR_IOKIT_LIBRARY_LOAD_FAILED = ERROR_FACILITY_HID + ERROR_HID_CORE_ERROR_FLAG + 0x50;
		public const int SB_HID_ERROR_IOKIT_INIT_FAILED = ERROR_FACILITY_HID + ERROR_HID_CORE_ERROR_FLAG + 0x51;

		public const string SHIDInvalidDeviceObjectClass = "Invalid HID device object class";
		public const string SHIDInvalidDeviceHandle = "Invalid handle for HID device";
		/// <summary>
		/// Format string whose {0} slot takes the offending index.
		/// </summary>
		internal const string SFHIDIndexOutOfBounds = "Index out of bounds ({0}).";
		internal const string SHIDDeviceNotOpened = "Device not opened";
		internal const string SHIDFailedToOpenDevice = "Failed to open device";
		internal const string SHIDReadOnly = "HID device does not support writing";
		internal const string SHIDWriteOnly = "HID device does not support reading";
		internal const string SHIDNoFeatureReports = "HID device does not support feature reports";

		#region HIDEnumerateDevices
		/// <summary>
		/// Returns a new list that the Windows enumerator fills without a callback; the list is
		/// created here and handed to the caller.
		/// </summary>
		public static TElHIDDeviceInfoList HIDEnumerateDevices()
		{
			TElHIDDeviceInfoList result = new TElHIDDeviceInfoList(); 
			SBHID.TSBHIDEnumerateDevicesProc Default = null;
			SBHIDWin.__Global.HIDEnumerateDevices(result, Default, null);
			return result;
		}

        /// <summary>
        /// Callback form: no list is passed, so each device reaches EnumProc together with Data and
        /// nothing is collected.
        /// </summary>
        public static void HIDEnumerateDevices(TSBHIDEnumerateDevicesProc EnumProc, object Data)
		{
			SBHIDWin.__Global.HIDEnumerateDevices(null, EnumProc, Data);
		}
		#endregion
	}
	#endregion

	#region Unit
	/// <summary>
	/// Empty subclass that exposes the same static members under the name Unit.
	/// </summary>
	[ComVisible(true)]
	public class Unit : __Global
	{
	}
	#endregion
}
