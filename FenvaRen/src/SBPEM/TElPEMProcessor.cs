/*
 * Converts byte buffers to encoded output and back through the SBPEM EncodeEx and Decode routines,
 * keeping the header label, passphrase, cipher identifier and cipher mode as settable component
 * state. PEMEncode always calls EncodeEx twice: the first call only reports the needed size,
 * OutBuffer is resized to it, and the second call fills it. PEMDecode makes its second, sized call
 * only when the first Decode returns one specific status. Both methods end with OutBuffer trimmed
 * to the reported size on success or emptied on failure. EElPEMError is an exception type whose
 * constructors all pass through to its base error class.
 */
using System;
using System.Web;
using System.Security.Cryptography;
using System.Runtime;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Xml.Schema;
using SBUtils;
using SBTypes;
using SBConstants;

namespace SBPEM
{
	[ToolboxItem(false)]
	[ComVisible(true)]
	public class TElPEMProcessor : TSBComponentBase 
    {
        /// <summary>
        /// Sets the default cipher identifier and CBC mode; Header and Passphrase stay null until
        /// assigned or, for Header, until a decode fills it.
        /// </summary>
        public TElPEMProcessor(TSBComponentBase AOwner)
		{
			FEncryptionAlgorithm = 28675;
			FEncryptionMode = SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC;
		}

        /// <summary>
        /// EncryptionAlgorithm is read only when Encrypt is true, otherwise a fixed identifier is
        /// passed; EncryptionMode is passed either way. Returns true with OutBuffer exactly OutSize
        /// long, or false with an empty OutBuffer.
        /// </summary>
        public bool PEMEncode(byte[] InBuffer, ref byte[] OutBuffer, bool Encrypt)
		{
			int EIAlgorithm = 0;
			if (Encrypt) EIAlgorithm = FEncryptionAlgorithm; else EIAlgorithm = 28682;
			bool result = false;
			int OutSize = 0;
			// Sizing pass: its boolean result is discarded and only the OutSize it reports is
			// kept.
			__Global.EncodeEx(InBuffer, ref OutBuffer, ref OutSize, FHeader, EIAlgorithm, FEncryptionMode, FPassphrase);
			// Grows or shrinks OutBuffer to the reported size before the filling pass.
			SBUtils.__Global.SetLength( ref OutBuffer, OutSize);
			result = __Global.EncodeEx(InBuffer, ref OutBuffer, ref OutSize, FHeader, EIAlgorithm, FEncryptionMode, FPassphrase);
			if (result)
			{
				// Trims again in case the filling pass reported a different final size than the
				// sizing pass.
				if ((OutBuffer == null ? 0 : OutBuffer.Length) != OutSize)
				{
					SBUtils.__Global.SetLength( ref OutBuffer, OutSize);
				}
			}
			else
			{
				// On failure the caller gets an empty array rather than partial output.
				SBUtils.__Global.SetLength( ref OutBuffer, 0);
			}
			return result;
		}
  
        /// <summary>
        /// Returns the Decode status: 0 comes with OutBuffer trimmed to the decoded length, and any
        /// other value with an empty OutBuffer. FHeader is passed by ref, so a decode overwrites
        /// Header.
        /// </summary>
        public int PEMDecode(byte[] InBuffer, ref byte[] OutBuffer)
		{
			int OutSize = 0;
			int result = __Global.Decode(InBuffer, ref OutBuffer, FPassphrase, ref OutSize, ref FHeader);
			// Only this status leads to the resize-and-retry path; any other first result,
			// including 0, goes to the else branch, which empties OutBuffer and returns that
			// status.
			if (result == 7427)
			{
  
				SBUtils.__Global.SetLength( ref OutBuffer, OutSize);
				// Retries with the buffer sized to the OutSize the first call reported; Header can
				// be written again here.
				result = __Global.Decode(InBuffer, ref OutBuffer, FPassphrase, ref OutSize, ref FHeader);
				if (result == 0)
				{
					if ((OutBuffer == null ? 0 : OutBuffer.Length) != OutSize)
					{
						SBUtils.__Global.SetLength( ref OutBuffer, OutSize);
					}
				}
				else
				{
					SBUtils.__Global.SetLength( ref OutBuffer, 0);
				}
  
			}
			else
			{
				SBUtils.__Global.SetLength( ref OutBuffer, 0);
			}
			return result;
		}

        /// <summary>
        /// Header label handed to EncodeEx and overwritten by Decode.
        /// </summary>
        protected string FHeader;
        public string Header
		{
            get { return FHeader; }

            set { FHeader = value; }
        }

        /// <summary>
        /// Passphrase handed to both EncodeEx and Decode.
        /// </summary>
        protected string FPassphrase;
        public string Passphrase
		{
            get { return FPassphrase; }

            set { FPassphrase = value; }
        }

        protected int FEncryptionAlgorithm;
        public int EncryptionAlgorithm
		{
            get { return FEncryptionAlgorithm; }

            set { FEncryptionAlgorithm = value; }
        }

        /// <summary>
        /// Symmetric mode, CBC unless changed, passed to EncodeEx on every encode.
        /// </summary>
        protected SBSymmetricCrypto.TSBSymmetricCryptoMode FEncryptionMode;
        public SBSymmetricCrypto.TSBSymmetricCryptoMode EncryptionMode
		{
            get { return FEncryptionMode; }

            set { FEncryptionMode = value; }
        }
	}


        /// <summary>
        /// Each constructor forwards its arguments unchanged to the base constructor with the same
        /// parameter list.
        /// </summary>
        [ComVisible(true)]
        public class EElPEMError : ESecureBlackboxError
        {
            public EElPEMError(string AMessage)
                : base(AMessage)
            {
            }

            public EElPEMError(int AErrorCode, string AMessage)
                : base(AErrorCode, AMessage)
            {
            }

            public EElPEMError(int AErrorCode, int ASupplErrorCode, string AMessage)
                : base(AErrorCode, ASupplErrorCode, AMessage)
            {
            }

            public EElPEMError(int AErrorCode, string AMessage, Exception InnerException)
                : base(AErrorCode, AMessage, InnerException)
            {
            }

            public EElPEMError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
                : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
            {
            }

            public EElPEMError(int AErrorCode, string AMessageFormat, string Param1)
                : base(AErrorCode, AMessageFormat, Param1)
            {
            }

            public EElPEMError(int AErrorCode, string AMessageFormat, int Param1)
                : base(AErrorCode, AMessageFormat, Param1)
            {
            }

            public EElPEMError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
                : base(AErrorCode, AMessageFormat, Param1, Param2)
            {
            }

            public EElPEMError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
                : base(AErrorCode, AMessageFormat, Param1, Param2)
            {
            }

            public EElPEMError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
                : base(AErrorCode, AMessageFormat, Param1, Param2)
            {
            }

            public EElPEMError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
                : base(AErrorCode, AMessageFormat, Param1, Param2)
            {
            }

            public EElPEMError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
                : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
            {
            }

            public EElPEMError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
                : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
            {
            }

            public EElPEMError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
                : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
            {
            }

            public EElPEMError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
                : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
            {
            }

            public EElPEMError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
                : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
            {
            }

            public EElPEMError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
                : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
            {
            }

            public EElPEMError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
                : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
            {
            }

            public EElPEMError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
                : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
            {
            }
        } /* EElPEMError */

}
