/*
 * Pins a managed byte array so native code can be given its address, and releases the pin later. A
 * pointer taken from GetArrayPtr has to be passed to FreePointer, or the array stays pinned.
 */
#pragma warning disable RCS1036 // Remove unnecessary blank line.
using System;
using System.Runtime.InteropServices;
#pragma warning restore RCS1036 // Remove unnecessary blank line.

namespace SBDynStruct
{
	[ComVisible(true)]
	public class __Global
	{
        public static IntPtr NullPtr()
        {
            return IntPtr.Zero;
        }

        [System.Security.SecuritySafeCritical]
        public static TSBArrayPointer GetArrayPtr(byte[] Buf)
        {
            TSBArrayPointer result;
            // The pinned handle stops the garbage collector from moving Buf, which is what keeps
            // the address taken next valid.
            result.Handle = GCHandle.Alloc(Buf, GCHandleType.Pinned);
            result.Ptr = Marshal.UnsafeAddrOfPinnedArrayElement(Buf, 0);
            return result;
        }

        [System.Security.SecuritySafeCritical]
        public static void FreePointer(ref TSBArrayPointer Value)
        {
            // A zero Ptr marks a value that was never pinned, so its default handle is not freed.
            if (!Value.Ptr.Equals(IntPtr.Zero))
                Value.Handle.Free();
        }
    }

	[ComVisible(true)]
	public class Unit : __Global
	{
	}


}
#pragma warning restore
