using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using SBUtils;


namespace SBCardCommon {
/// <summary>
/// Values are exposed to COM, so existing numbers must stay stable; ctUnknown = 0 is also the
/// default of an uninitialised field.
/// </summary>
[ComVisible(true)]
public enum TSBCryptoCardType : int {
			/// <summary>
			/// Undefined card type.
			/// </summary>
			ctUnknown = 0,

			/// <summary>
			/// PIV card (FIPS-201).
			/// </summary>
			ctPIV = 1,

			/// <summary>
			/// EMV card (ISO/IEC 7816).
			/// </summary>
			ctEMV = 2,
		}
}
