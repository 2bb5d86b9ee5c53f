/*
 * Provides the shared parts of the PKCS#11 crypto provider: a provider instance and an
 * elliptic-curve parameter directory held in static fields, algorithm-scheme constants and error
 * texts, two helpers that remove leading zero bytes from byte buffers, and the options class that
 * carries the provider's settings. Each accessor creates its object on the first call and returns
 * that same object afterwards. The options object gets its defaults from Init. Assign copies every
 * PKCS#11-specific field from another options object and clones the byte array, so the two objects
 * never share it.
 */
using System;

using SBUtils;
using SBConstants;
using SBPublicKeyCrypto;
using SBCryptoProv;
using SBRandom;
using SBCustomCrypto;
using SBRSA;
using SBDSA;
using SBGOSTCommon;
using SBSHA2;
using SBRC2;
using SBSHA;
using SBRC4;
using SBDES;

using SBPKCS11Base;
using SBPKCS11;

namespace SBCryptoProvPKCS11
{
    [System.Runtime.InteropServices.ComVisible(true)]
	public class __Global
	{
		/// <summary>
		/// Backing field for PKCS11CryptoProvider; it stays null until the first call.
		/// </summary>
		internal static TElCustomCryptoProvider PKCS11CryptoProv;
		
		public static readonly TByteArrayConst SB_ALGSCHEME_PKCS1 = "pkcs#1";
		public static readonly TByteArrayConst SB_ALGSCHEME_OAEP = "oaep";
		public static readonly TByteArrayConst SB_ALGSCHEME_PSS = "pss";
		public static TByteArrayConst SB_KEYPROP_RSA_KEYFORMAT_PKCS1 = "pkcs#1";
    
		internal const string SModuleNotFound = "PKCS#11 module not found";
		
		internal const string SSessionNotFound = "PKCS#11 session not found";
		
		internal const string SProviderRequiresElevatedPermissions = 
						  "TElPKCS11CryptoProvider requires elevated permissions";
		
		/// <summary>
		/// Creates the provider on first use and registers it through RegisterGlobalObject once;
		/// later calls find the field already set and return the stored instance.
		/// </summary>
		public static TElCustomCryptoProvider PKCS11CryptoProvider()
		{
			if (PKCS11CryptoProv == null)
			{
				PKCS11CryptoProv = new TElPKCS11CryptoProvider();
				SBUtils.__Global.RegisterGlobalObject(PKCS11CryptoProv);
			}
			return PKCS11CryptoProv;
		}
		

		internal static TElPKCS11ECParamsDirectory G_PKCS11ECParamsDirectory;
		
		/// <summary>
		/// Creates the shared EC parameter directory on first use; unlike the provider, it is not
		/// registered as a global object.
		/// </summary>
		internal static TElPKCS11ECParamsDirectory PKCS11ECParamsDirectory()
		{
			if (G_PKCS11ECParamsDirectory == null)
			{
				G_PKCS11ECParamsDirectory = new TElPKCS11ECParamsDirectory();
			}
			return G_PKCS11ECParamsDirectory;
		}
		
		/// <summary>
		/// Returns a copy of the first Size bytes of Buffer without their leading zero bytes, so
		/// Size must not exceed Buffer's length. Example: Buffer {0,0,5,7} with Size 4 stops at i =
		/// 2 and returns {5,7}; an all-zero buffer ends with i = Size and gives an empty result.
		/// </summary>
		internal static byte[] TruncateZeros(byte[] Buffer, int Size)
		{
			int i = 0;
			while (true)
			{
				// The bound test comes before the read, so Buffer[i] is never read at or beyond
				// Size.
				if (!((i <= Size - 1) && (Buffer[i] == 0)))
				{
					break;
				}
				
				i++;
			}
			return SBUtils.__Global.CloneArray(Buffer, i, Size - i + 0);
		}
		
		/// <summary>
		/// Removes leading zero bytes from the whole of Par but never returns an empty array:
		/// {0,0,1} gives {1}, while null, empty or all-zero input such as {0,0} gives the single
		/// byte {0}.
		/// </summary>
		internal static byte[] TrimParam(byte[] Par)
		{
			int i = 0;
			while (true)
			{
				if (!((i < ((Par != null) ? ((System.Array) (Par)).Length : 0)) && (Par[i] == 0)))
				{
					break;
				}
				
				i = i + 1;
			}
			
			byte[] source = Par;
			int start = i;
			byte[] lengthSource = Par;
			int length = ((lengthSource != null) ? ((System.Array) (lengthSource)).Length : 0);
			byte[] result = SBStrUtils.__Global.Copy(source, start, length - i);
			// Keeps at least one byte, so a zero value still comes back as {0}.
			if (((result != null) ? ((System.Array) (result)).Length : 0) == 0)
			{
				SBUtils.__Global.SetLength(ref result, 1);
				result[0] = 0;
			}
			return result;
		}
		
    }

    [System.Runtime.InteropServices.ComVisible(true)]
	public class Unit : __Global
	{
	}

	/// <summary>
	///  Parameters for creating a PKCS#11 cryptographic provider.
	/// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
	public class TElPKCS11CryptoProviderOptions : TElCustomCryptoProviderOptions
	{
	    protected internal bool FUseForPublicKeyOperations;
	    protected internal bool FUseForSymmetricKeyOperations;
	    protected internal bool FUseForHashingOperations;
	    protected internal bool FUseForNonPrivateOperations;
	    protected internal bool FForceUseForIndirectHashingOperations;
	    protected internal bool FDelayedPublicKeyImport;
	    protected internal bool FThreadSafe;
	    protected internal bool FIgnoreReportedSupportedAlgorithms;
	    protected internal bool FNormalizeSourceLength;
	    protected internal string FOperationPIN;
	    protected internal byte[] FDefRSAPublicExponent;
	    protected internal bool FAutoDetectStructAlignment;
	    protected internal bool FCreatePublicKeyObjects;
	    protected internal bool FSmartKeyImport;
		/// <summary>
		/// base.Init runs first, then the PKCS#11 defaults are set. Of the UseFor flags, only
		/// UseForPublicKeyOperations is on. Delayed public key import, source-length normalization,
		/// public key object creation and smart key import are also on, the PIN is empty, and the
		/// default RSA public exponent is the three bytes 1, 0, 1.
		/// </summary>
		override protected void Init()
		{
			base.Init();
			FUseForPublicKeyOperations = true;
			FUseForSymmetricKeyOperations = false;
			FUseForHashingOperations = false;
			FUseForNonPrivateOperations = false;
			FForceUseForIndirectHashingOperations = false;
			FDelayedPublicKeyImport = true;
			FThreadSafe = false;
			FIgnoreReportedSupportedAlgorithms = false;
			FNormalizeSourceLength = true;
			FOperationPIN = "";
			SBUtils.__Global.SetLength(ref FDefRSAPublicExponent, 3);
		    FDefRSAPublicExponent[0] = 1;
		    FDefRSAPublicExponent[1] = 0;
		    FDefRSAPublicExponent[2] = 1;
			FAutoDetectStructAlignment = false;
			FCreatePublicKeyObjects = true;
			FSmartKeyImport = true;
		}

		/// <summary>
		/// Stores a clone of V, so later changes to the caller's array do not reach these options.
		/// </summary>
		protected internal void SetDefaultRSAPublicExponent(byte[] V)
		{
			FDefRSAPublicExponent = SBUtils.__Global.CloneArray(V);
		}
			

		/// <summary>
		/// Base fields are always copied. PKCS#11 fields are copied only when Options is a
		/// TElPKCS11CryptoProviderOptions; otherwise they keep their current values.
		/// </summary>
		public override void Assign(TElCustomCryptoProviderOptions Options)
		{
			base.Assign(Options);
			if (Options is TElPKCS11CryptoProviderOptions)
		  {
				FUseForPublicKeyOperations = ((TElPKCS11CryptoProviderOptions)(Options)).FUseForPublicKeyOperations;
				FUseForSymmetricKeyOperations = ((TElPKCS11CryptoProviderOptions)(Options)).FUseForSymmetricKeyOperations;
				FUseForHashingOperations = ((TElPKCS11CryptoProviderOptions)(Options)).FUseForHashingOperations;
				FUseForNonPrivateOperations = ((TElPKCS11CryptoProviderOptions)(Options)).FUseForNonPrivateOperations;
				FForceUseForIndirectHashingOperations = ((TElPKCS11CryptoProviderOptions)(Options)).FForceUseForIndirectHashingOperations;
				FDelayedPublicKeyImport = ((TElPKCS11CryptoProviderOptions)(Options)).FDelayedPublicKeyImport;
				FThreadSafe = ((TElPKCS11CryptoProviderOptions)(Options)).FThreadSafe;
				FIgnoreReportedSupportedAlgorithms = ((TElPKCS11CryptoProviderOptions)(Options)).FIgnoreReportedSupportedAlgorithms;
				FNormalizeSourceLength = ((TElPKCS11CryptoProviderOptions)(Options)).FNormalizeSourceLength;
				FOperationPIN = ((TElPKCS11CryptoProviderOptions)(Options)).FOperationPIN;
				// Cloned rather than shared, so changing one object's exponent bytes cannot alter
				// the other's.
				FDefRSAPublicExponent = SBUtils.__Global.CloneArray(((TElPKCS11CryptoProviderOptions)(Options)).FDefRSAPublicExponent);
				FAutoDetectStructAlignment = ((TElPKCS11CryptoProviderOptions)(Options)).FAutoDetectStructAlignment;
				FCreatePublicKeyObjects = ((TElPKCS11CryptoProviderOptions)(Options)).FCreatePublicKeyObjects;
				FSmartKeyImport = ((TElPKCS11CryptoProviderOptions)(Options)).FSmartKeyImport;
			}
		}
		
		
		public bool UseForPublicKeyOperations
		{
			get
			{
				return FUseForPublicKeyOperations;
			}
			
			set
			{
				FUseForPublicKeyOperations = value;
			}
		}
		
		public bool UseForSymmetricKeyOperations
		{
			get
			{
				return FUseForSymmetricKeyOperations;
			}
			
			set
			{
				FUseForSymmetricKeyOperations = value;
			}
		}
		
		public bool UseForHashingOperations
		{
			get
			{
				return FUseForHashingOperations;
			}
			
			set
			{
				FUseForHashingOperations = value;
			}
		}
		
		public bool UseForNonPrivateOperations
		{
			get
			{
				return FUseForNonPrivateOperations;
			}
			
			set
			{
				FUseForNonPrivateOperations = value;
			}
		}
		
		public bool ForceUseForIndirectHashingOperations
		{
			get
			{
				return FForceUseForIndirectHashingOperations;
			}
			
			set
			{
				FForceUseForIndirectHashingOperations = value;
			}
		}
		
		public bool DelayedPublicKeyImport
		{
			get
			{
				return FDelayedPublicKeyImport;
			}
			
			set
			{
				FDelayedPublicKeyImport = value;
			}
		}
		
		public bool ThreadSafe
		{
			get
			{
				return FThreadSafe;
			}
			
			set
			{
				FThreadSafe = value;
			}
		}
		
		public bool IgnoreReportedSupportedAlgorithms
		{
			get
			{
				return FIgnoreReportedSupportedAlgorithms;
			}
			
			set
			{
				FIgnoreReportedSupportedAlgorithms = value;
			}
		}
		
		public bool NormalizeSourceLength
		{
			get
			{
				return FNormalizeSourceLength;
			}
			
			set
			{
				FNormalizeSourceLength = value;
			}
		}
		
		/// <summary>
		/// Stored as given; Init starts it as an empty string.
		/// </summary>
		public string OperationPIN
		{
			get
			{
				return FOperationPIN;
			}
			
			set
			{
				FOperationPIN = value;
			}
		}
		
		/// <summary>
		/// The getter returns the internal array itself, so changes to it affect these options; the
		/// setter stores a clone through SetDefaultRSAPublicExponent.
		/// </summary>
		public byte[] DefaultRSAPublicExponent
		{
			get
			{
				return FDefRSAPublicExponent;
			}
			
			set
			{
				TElPKCS11CryptoProviderOptions options = this;
				options.SetDefaultRSAPublicExponent(value);
			}
		}
		
		public bool AutoDetectStructAlignment
		{
			get
			{
				return FAutoDetectStructAlignment;
			}
			
			set
			{
				FAutoDetectStructAlignment = value;
			}
		}
		
		public bool CreatePublicKeyObjects
		{
			get
			{
				return FCreatePublicKeyObjects;
			}
			
			set
			{
				FCreatePublicKeyObjects = value;
			}
		}
		
		public bool SmartKeyImport
		{
			get
			{
				return FSmartKeyImport;
			}
			
			set
			{
				FSmartKeyImport = value;
			}
		}
		
	}
}
