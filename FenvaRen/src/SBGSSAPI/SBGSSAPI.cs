using System;
using SBUtils;
using SBConstants;
using SBTypes;
using SBRandom;
using SBSymmetricCrypto;

namespace SBGSSAPI
{
    /// <summary>
	/// The base GSSAPI context
	/// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
	public class TElGSSCustomContext
	{
        /// <summary>
        /// Flags are plain uint values; their meaning is left to the mechanism-specific code.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(true)]
		public uint RequestFlags;	// The request flags.
            [System.Runtime.InteropServices.ComVisible(true)]
		public uint ResponseFlags;	// The response flags
            /// <summary>
            /// Raw OID bytes; null until a mechanism sets them.
            /// </summary>
            [System.Runtime.InteropServices.ComVisible(true)]
		public byte[] MechOID;		// Type of the mechanism used within the context
    }
    /// <summary>
    /// Custom name.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
	public class TElGSSCustomName
	{
        /// <summary>
        /// Raw OID bytes identifying the mechanism this name belongs to.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(true)]
		public byte[] MechOID;	// Associated mechanism type.
    }
}
