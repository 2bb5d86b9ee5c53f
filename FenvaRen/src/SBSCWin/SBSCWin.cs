using System.Runtime.InteropServices;

namespace SBSCWin
{
	#region Record types
	/// <summary>
	///  SCard API version 2.0 or later extends structure SCARD_READERSTATE with two new members: 
	///  cbAtr and rgbAtr. These members allow SCardLocateCards to efficiently return the ATR string 
	///  and related information for each card that matches the search criteria. 
	///  Please note that the cbAtr and rgbAtr members are present in SCARD_READERSTATE but not
	///  in the obsolete SCARD_READERSTATE_A structure.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
	[ComVisible(true)]
	public struct SCARD_READERSTATE
	{
		[MarshalAs(UnmanagedType.LPWStr)]
		public string szReader;
		/// <summary>
		/// Raw pointer field, so the struct can be used only from unsafe code.
		/// </summary>
		public unsafe void* pvUserData;
		public uint dwCurrentState;
		public uint dwEventState;
		public uint cbAtr;
		/// <summary>
		/// Marshaled as exactly 36 inline bytes; cbAtr gives how many of them hold valid data.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 36)]
		public byte[] rgbAtr;
	}

	/// <summary>
	/// Sequential native layout of two 32-bit values, protocol then length.
	/// </summary>
	[ComVisible(true)]
	public struct SCARD_IO_REQUEST
	{
		public uint dwProtocol;
		public uint cbPciLength;
	}
	#endregion
}
