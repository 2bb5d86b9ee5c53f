using System;
using System.Runtime.InteropServices;
using System.Collections;

namespace SBZipUtils 
{
// *************** Pure structures and enums ***************

[ComVisible(true)]
public struct TSBZIPEncryptionContext
{
	/// <summary>
	/// The three 32-bit values together hold the whole cipher state and are updated as a unit per
	/// processed byte.
	/// </summary>
	public UInt32 K0;
	public UInt32 K1;
	public UInt32 K2;
} 
} // namespace SBZipUtils
