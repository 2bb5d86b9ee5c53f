/*
 * Declares a device enumeration callback that returns a bool and sets a ref free flag.
 */
using System.Runtime.InteropServices;
using System.Management;

using SBUtils;


namespace SBHID
{
  [ComVisible(true)]
  public delegate bool TSBHIDEnumerateDevicesProc(object Data, TElHIDDeviceInfo DeviceInfo, ref bool FreeDeviceInfoObject);
  
}
