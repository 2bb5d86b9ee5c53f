// Lost part of SBHIDWin (HID devices on Windows): device enumeration, open, read and write with a
// timeout, capabilities, and the hid.dll / setupapi.dll / kernel32.dll calls they make (HIDModule).
// The native libraries are Windows' own; elsewhere the first call fails, and nothing the programs do calls it there.
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace SBHIDWin
{
	[StructLayout(LayoutKind.Sequential)]
	public struct HIDD_ATTRIBUTES
	{
		public uint Size;
		public ushort VendorID;
		public ushort ProductID;
		public ushort VersionNumber;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct HIDP_CAPS
	{
		public ushort Usage;
		public ushort UsagePage;
		public ushort InputReportByteLength;
		public ushort OutputReportByteLength;
		public ushort FeatureReportByteLength;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
		public ushort[] Reserved;
		public ushort NumberLinkCollectionNodes;
		public ushort NumberInputButtonCaps;
		public ushort NumberInputValueCaps;
		public ushort NumberInputDataIndices;
		public ushort NumberOutputButtonCaps;
		public ushort NumberOutputValueCaps;
		public ushort NumberOutputDataIndices;
		public ushort NumberFeatureButtonCaps;
		public ushort NumberFeatureValueCaps;
		public ushort NumberFeatureDataIndices;
	}

	/// <summary>Windows' OVERLAPPED record.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct TOverlapped
	{
		public IntPtr Internal;
		public IntPtr InternalHigh;
		public uint Offset;
		public uint OffsetHigh;
		public IntPtr hEvent;
	}

	[StructLayout(LayoutKind.Sequential)]
	internal struct SP_DEVICE_INTERFACE_DATA
	{
		public uint cbSize;
		public Guid InterfaceClassGuid;
		public uint Flags;
		public IntPtr Reserved;
	}

	internal static class HIDModule
	{
		[DllImport("hid.dll", SetLastError = true)]
		public static extern void HidD_GetHidGuid(out Guid HidGuid);
		[DllImport("hid.dll", SetLastError = true)]
		public static extern bool HidD_GetAttributes(SafeFileHandle HidDeviceObject, ref HIDD_ATTRIBUTES Attributes);
		[DllImport("hid.dll", SetLastError = true, CharSet = CharSet.Unicode)]
		public static extern bool HidD_GetSerialNumberString(SafeFileHandle HidDeviceObject, StringBuilder Buffer, uint BufferLength);
		[DllImport("hid.dll", SetLastError = true, CharSet = CharSet.Unicode)]
		public static extern bool HidD_GetManufacturerString(SafeFileHandle HidDeviceObject, StringBuilder Buffer, uint BufferLength);
		[DllImport("hid.dll", SetLastError = true, CharSet = CharSet.Unicode)]
		public static extern bool HidD_GetProductString(SafeFileHandle HidDeviceObject, StringBuilder Buffer, uint BufferLength);
		[DllImport("hid.dll", SetLastError = true, CharSet = CharSet.Unicode)]
		public static extern bool HidD_GetIndexedString(SafeFileHandle HidDeviceObject, uint StringIndex, StringBuilder Buffer, uint BufferLength);
		[DllImport("hid.dll", SetLastError = true)]
		public static extern bool HidD_GetFeature(SafeFileHandle HidDeviceObject, byte[] ReportBuffer, int ReportBufferLength);
		[DllImport("hid.dll", SetLastError = true)]
		public static extern bool HidD_SetFeature(SafeFileHandle HidDeviceObject, byte[] ReportBuffer, int ReportBufferLength);
		[DllImport("hid.dll", SetLastError = true)]
		public static extern bool HidD_SetNumInputBuffers(SafeFileHandle HidDeviceObject, uint NumberBuffers);
		[DllImport("hid.dll", SetLastError = true)]
		public static extern bool HidD_GetPreparsedData(SafeFileHandle HidDeviceObject, out IntPtr PreparsedData);
		[DllImport("hid.dll", SetLastError = true)]
		public static extern bool HidD_FreePreparsedData(IntPtr PreparsedData);
		[DllImport("hid.dll", SetLastError = true)]
		public static extern int HidP_GetCaps(IntPtr PreparsedData, ref HIDP_CAPS Capabilities);

		[DllImport("setupapi.dll", SetLastError = true, CharSet = CharSet.Unicode)]
		public static extern IntPtr SetupDiGetClassDevs(ref Guid ClassGuid, IntPtr Enumerator, IntPtr hwndParent, int Flags);
		[DllImport("setupapi.dll", SetLastError = true)]
		public static extern bool SetupDiEnumDeviceInterfaces(IntPtr DeviceInfoSet, IntPtr DeviceInfoData, ref Guid InterfaceClassGuid, uint MemberIndex, ref SP_DEVICE_INTERFACE_DATA DeviceInterfaceData);
		[DllImport("setupapi.dll", SetLastError = true, CharSet = CharSet.Unicode)]
		public static extern bool SetupDiGetDeviceInterfaceDetail(IntPtr DeviceInfoSet, ref SP_DEVICE_INTERFACE_DATA DeviceInterfaceData, IntPtr DeviceInterfaceDetailData, uint DeviceInterfaceDetailDataSize, out uint RequiredSize, IntPtr DeviceInfoData);
		[DllImport("setupapi.dll", SetLastError = true)]
		public static extern bool SetupDiDestroyDeviceInfoList(IntPtr DeviceInfoSet);

		[DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
		public static extern SafeFileHandle CreateFile(string FileName, uint DesiredAccess, int ShareMode, IntPtr SecurityAttributes, int CreationDisposition, int FlagsAndAttributes, IntPtr TemplateFile);
		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern bool ReadFile(SafeFileHandle File, IntPtr Buffer, uint NumberOfBytesToRead, out uint NumberOfBytesRead, IntPtr Overlapped);
		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern bool WriteFile(SafeFileHandle File, IntPtr Buffer, uint NumberOfBytesToWrite, out uint NumberOfBytesWritten, IntPtr Overlapped);
		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern bool GetOverlappedResult(SafeFileHandle File, IntPtr Overlapped, out uint NumberOfBytesTransferred, bool Wait);
		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern bool CancelIo(SafeFileHandle File);
	}

	public partial class __Global
	{
		#region HIDOpenDevice
		/// <summary>
		/// Opens the device path; without ReadWrite it is opened for queries only (attributes,
		/// strings, capabilities), with it for overlapped reads and writes.
		/// </summary>
		[SecuritySafeCritical()]
		public static object HIDOpenDevice(string DevicePath, bool ReadWrite)
		{
			TElHIDDeviceObject Result = new TElHIDDeviceObject();
			uint Access = ReadWrite ? (GENERIC_READ | (uint)GENERIC_WRITE) : 0;
			int Flags = ReadWrite ? FILE_FLAG_OVERLAPPED : 0;
			Result.Handle = HIDModule.CreateFile(DevicePath, Access, FILE_SHARE_READ | FILE_SHARE_WRITE, IntPtr.Zero, OPEN_EXISTING, Flags, IntPtr.Zero);
			if (ReadWrite)
				Result.ManualEvent = new ManualResetEvent(false);
			return Result;
		}
		#endregion

		#region HIDGetCaps
		[SecuritySafeCritical()]
		internal static bool HIDGetCaps(object Device, ref HIDP_CAPS Caps)
		{
			if (!(Device is TElHIDDeviceObject))
				throw new SBHID.EElHIDError(SBHID.__Global.SB_HID_ERROR_INVALID_DEVICE_OBJECT_CLASS, SBHID.__Global.SHIDInvalidDeviceObjectClass);
			TElHIDDeviceObject Obj = Device as TElHIDDeviceObject;
			if (HIDIsInvalidHandle(Obj.Handle))
				throw new SBHID.EElHIDError(SBHID.__Global.SB_HID_ERROR_INVALID_DEVICE_HANDLE, SBHID.__Global.SHIDInvalidDeviceHandle);

			IntPtr Data;
			if (!HIDModule.HidD_GetPreparsedData(Obj.Handle, out Data))
				return false;
			bool Result = HIDModule.HidP_GetCaps(Data, ref Caps) == HIDP_STATUS_SUCCESS;
			HIDModule.HidD_FreePreparsedData(Data);
			return Result;
		}
		#endregion

		#region HIDReadTimeout / HIDWriteTimeout
		/// <summary>
		/// One overlapped transfer of Count bytes at StartIndex; waits Timeout milliseconds (0 or less:
		/// no limit), cancels the transfer when it runs out. Returns the bytes moved (0 on failure).
		/// </summary>
		[SecuritySafeCritical()]
		static int HIDTransferTimeout(object Device, byte[] Buffer, int StartIndex, int Count, int Timeout, bool Write)
		{
			if (!(Device is TElHIDDeviceObject))
				throw new SBHID.EElHIDError(SBHID.__Global.SB_HID_ERROR_INVALID_DEVICE_OBJECT_CLASS, SBHID.__Global.SHIDInvalidDeviceObjectClass);
			TElHIDDeviceObject Obj = Device as TElHIDDeviceObject;
			if (HIDIsInvalidHandle(Obj.Handle))
				throw new SBHID.EElHIDError(SBHID.__Global.SB_HID_ERROR_INVALID_DEVICE_HANDLE, SBHID.__Global.SHIDInvalidDeviceHandle);
			if (Obj.ManualEvent == null)
				Obj.ManualEvent = new ManualResetEvent(false);

			Obj.ManualEvent.Reset();
			Obj.Overlapped = default(TOverlapped);
			Obj.Overlapped.hEvent = Obj.ManualEvent.SafeWaitHandle.DangerousGetHandle();
			IntPtr Ov = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(TOverlapped)));
			GCHandle Pin = GCHandle.Alloc(Buffer, GCHandleType.Pinned);
			uint Done = 0;
			try
			{
				Marshal.StructureToPtr(Obj.Overlapped, Ov, false);
				IntPtr Addr = Marshal.UnsafeAddrOfPinnedArrayElement(Buffer, StartIndex);
				bool Res = Write ? HIDModule.WriteFile(Obj.Handle, Addr, (uint)Count, out Done, Ov)
					: HIDModule.ReadFile(Obj.Handle, Addr, (uint)Count, out Done, Ov);
				if (!Res)
				{
					if (Marshal.GetLastWin32Error() != ERROR_IO_PENDING)
						return 0;
					if (!Obj.ManualEvent.WaitOne(Timeout > 0 ? Timeout : System.Threading.Timeout.Infinite))
						HIDModule.CancelIo(Obj.Handle);
					if (!HIDModule.GetOverlappedResult(Obj.Handle, Ov, out Done, true))
						Done = 0;
				}
			}
			finally
			{
				Pin.Free();
				Marshal.FreeHGlobal(Ov);
			}
			return (int)Done;
		}

		public static int HIDReadTimeout(object Device, byte[] Buffer, int StartIndex, int Count, int Timeout)
		{
			return HIDTransferTimeout(Device, Buffer, StartIndex, Count, Timeout, false);
		}

		public static int HIDWriteTimeout(object Device, byte[] Buffer, int StartIndex, int Count, int Timeout)
		{
			return HIDTransferTimeout(Device, Buffer, StartIndex, Count, Timeout, true);
		}
		#endregion

		#region HIDEnumerateDevices
		/// <summary>
		/// Walks the present HID device interfaces and hands each path to __LoadHIDEnumerateDevices.
		/// </summary>
		[SecuritySafeCritical()]
		public static void HIDEnumerateDevices(SBHID.TElHIDDeviceInfoList List, SBHID.TSBHIDEnumerateDevicesProc EnumProc, object Data)
		{
			Guid HidGuid;
			HIDModule.HidD_GetHidGuid(out HidGuid);
			IntPtr DevInfo = HIDModule.SetupDiGetClassDevs(ref HidGuid, IntPtr.Zero, IntPtr.Zero, DIGCF_PRESENT | DIGCF_DEVICEINTERFACE);
			try
			{
				SP_DEVICE_INTERFACE_DATA Intf = new SP_DEVICE_INTERFACE_DATA();
				Intf.cbSize = (uint)Marshal.SizeOf(typeof(SP_DEVICE_INTERFACE_DATA));
				for (uint I = 0; ; I++)
				{
					if (!HIDModule.SetupDiEnumDeviceInterfaces(DevInfo, IntPtr.Zero, ref HidGuid, I, ref Intf))
					{
						int Err = Marshal.GetLastWin32Error();
						if (Err == ERROR_NO_MORE_ITEMS)
							break;
						throw new SBHID.EElHIDError(SBHID.__Global.SB_HID_ERROR_DEVICE_INTFS_ENUM_FAILED, string.Format(SFHIDFailedToEnumDeviceIntfs, Err));
					}

					uint Size;
					HIDModule.SetupDiGetDeviceInterfaceDetail(DevInfo, ref Intf, IntPtr.Zero, 0, out Size, IntPtr.Zero);
					int Err2 = Marshal.GetLastWin32Error();
					if (Err2 != ERROR_INSUFFICIENT_BUFFER)
						throw new SBHID.EElHIDError(SBHID.__Global.SB_HID_ERROR_DEVICE_INTF_DETAIL_GET_FAILED, string.Format(SFHIDFailedToGetDeviceIntfDetail, Err2));
					if (Size > 0x10000)
						throw new SBHID.EElHIDError(SBHID.__Global.SB_HID_ERROR_DEVICE_INTF_DETAIL_GET_FAILED, SHIDFailedToGetDeviceIntfDetailBigRequiredSize);

					// SP_DEVICE_INTERFACE_DETAIL_DATA_W: a DWORD cbSize (8 on 64-bit, 6 on 32-bit) and the path
					IntPtr Detail = Marshal.AllocHGlobal((int)Size);
					try
					{
						Marshal.WriteInt32(Detail, IntPtr.Size == 8 ? 8 : 6);
						if (!HIDModule.SetupDiGetDeviceInterfaceDetail(DevInfo, ref Intf, Detail, Size, out Size, IntPtr.Zero))
							throw new SBHID.EElHIDError(SBHID.__Global.SB_HID_ERROR_DEVICE_INTF_DETAIL_GET_FAILED, string.Format(SFHIDFailedToGetDeviceIntfDetail, Marshal.GetLastWin32Error()));
						__LoadHIDEnumerateDevices(Marshal.PtrToStringUni(new IntPtr(Detail.ToInt64() + 4)), EnumProc, Data, List);
					}
					finally
					{
						Marshal.FreeHGlobal(Detail);
					}
				}
			}
			finally
			{
				HIDModule.SetupDiDestroyDeviceInfoList(DevInfo);
			}
		}
		#endregion
	}
}
