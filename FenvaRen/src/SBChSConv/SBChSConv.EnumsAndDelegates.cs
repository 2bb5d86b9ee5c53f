using SBChSConvBase;
using SBUtils;
using System.Runtime.InteropServices;


namespace SBChSConv {
	#region Types

	// Marks whether the converter is at a line start or end, so line prefixes and suffixes are
	// written once.
	[ComVisible(true)]
	#region TPlConverterLineState

	public enum TPlConverterLineState : int {
		/// <summary>
		/// Line has started
		/// </summary>
		lsStarted = 0,
		/// <summary>
		/// Line has finished
		/// </summary>
		lsFinished = 1,
	}
	#endregion

	// Tracks the decoder state between direct characters, a Base64 run and the shift character
	// that opens it.
	[ComVisible(true)]
	#region TPlUTF7State

	public enum TPlUTF7State : int {
		/// <summary>
		/// us Direct
		/// </summary>
		usDirect = 0,
		/// <summary>
		/// us Base 64
		/// </summary>
		usBase64 = 1,
		/// <summary>
		/// us Shift
		/// </summary>
		usShift = 2,
	}
	#endregion

	// Setting Stop to true ends the enumeration early.
	[ComVisible(true)]
	#region TEnumCharsetsProc

	public delegate void TEnumCharsetsProc(string Category, string Description, string Name, string Aliases, object UserData, ref bool Stop);
	#endregion

	/// <summary>
	/// Internal hook through which a charset library hands in its registration callback.
	/// </summary>
	internal delegate void TRegisterCharsetLibrary(SBChSConvBase.TCharsetLibraryRegProc RegistrationProc);

	#endregion Types
}
