/*
 * Describes one algorithm as a PKCS#11 module offers it, as a read-only record. It holds the
 * capability flags (generate, encrypt, sign, sign-recover, digest, wrap, derive), the mechanism
 * and key mechanism codes, the mode, a padding flag and the signing hash. The F-fields are
 * protected internal, so only code in this assembly or a subclass fills them; the public
 * properties only read them back.
 */
using System.Runtime.InteropServices;


namespace SBPKCS11Base
{
	[ComVisible(true)]
	public class TElPKCS11AlgorithmInfo
	{
		/// <summary>
		/// Each capability flag is false until something sets it, so an instance that was never
		/// filled reports no capabilities.
		/// </summary>
		protected internal bool FCanGenerate;
		protected internal bool FCanEncrypt;
		protected internal bool FCanSign;
		protected internal bool FCanSignRecover;
		protected internal bool FCanDigest;
		protected internal bool FCanWrap;
		protected internal bool FCanDerive;
		protected internal int FAlgorithm;
		protected internal uint FMechanism;
		protected internal uint FKeyMechanism;
		protected internal int FMode;
		protected internal bool FPaddingUsed;
		protected internal int FSignHashAlgorithm;

		// Properties

		public int Algorithm {
			get {
				return FAlgorithm;
			}
		}

		public int Mode {
			get {
				return FMode;
			}
		}

		public uint Mechanism {
			get {
				return FMechanism;
			}
		}

		public uint KeyMechanism {
			get {
				return FKeyMechanism;
			}
		}

		public bool PaddingUsed {
			get {
				return FPaddingUsed;
			}
		}

		public bool CanGenerate {
			get {
				return FCanGenerate;
			}
		}

		public bool CanEncrypt {
			get {
				return FCanEncrypt;
			}
		}

		public bool CanSign {
			get {
				return FCanSign;
			}
		}

		public bool CanSignRecover {
			get {
				return FCanSignRecover;
			}
		}

		public bool CanDigest {
			get {
				return FCanDigest;
			}
		}

		public bool CanWrap {
			get {
				return FCanWrap;
			}
		}

		public bool CanDerive {
			get {
				return FCanDerive;
			}
		}

		public int SignHashAlgorithm {
			get {
				return FSignHashAlgorithm;
			}
		}
	} // TElPKCS11AlgorithmInfo
} // namespace SBPKCS11Base
