/*
 * Callback that takes a native handle and returns a bool result.
 */
using System;

namespace FenvaRen.Native
{
    public delegate bool ReleaseHandleCallback(IntPtr handle);
}
