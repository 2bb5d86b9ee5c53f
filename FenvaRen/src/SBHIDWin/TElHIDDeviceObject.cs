/*
 * Per-device state for the Windows HID calls: a file handle behind security-critical accessors, an
 * overlapped structure and a manual-reset event.
 */
namespace SBHIDWin
{
	#region TElHIDDeviceObject
	internal class TElHIDDeviceObject
	{
		private Microsoft.Win32.SafeHandles.SafeFileHandle FHandle;
		public TOverlapped Overlapped;
		public System.Threading.ManualResetEvent ManualEvent;
		public Microsoft.Win32.SafeHandles.SafeFileHandle Handle
		{
			[System.Security.SecurityCritical]
			get
			{
				return FHandle;
			}
			[System.Security.SecurityCritical]
			set
			{
				FHandle = value;
			}
		}
	}
	#endregion

}
