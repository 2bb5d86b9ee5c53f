/*
 * Provides built-in block-cipher engines for AES, Blowfish and Twofish on top of
 * TElBuiltInSymmetricCrypto, plus the error type they throw. Each engine checks key material and
 * then hands it to the base; it expands the key into a per-instance schedule before use, and
 * encrypts or decrypts blocks in place as 32-bit words. Each engine has a nested MetaClass
 * singleton, created in its static constructor, that answers capability questions by numeric
 * algorithm ID or by OID and builds new engines. Constructors fix the block and key sizes from the
 * ID or OID and reject unknown algorithms with error 88081 and bad modes with 88076.
 */
using System;
using System.Runtime.InteropServices;

using SBUtils;
using SBBlowfish;
using SBTwofish;
using SBAES;
using SBCryptoProv;
using SBConstants;


namespace SBCryptoProvBuiltInSym
{

	/// <summary>
	/// Exception raised by the engines below for invalid key material, unsupported algorithms and
	/// disallowed modes; every constructor passes its arguments unchanged to the matching
	/// ESecureBlackboxError constructor and adds no state of its own.
	/// </summary>
	[ComVisible(true)]
	public class EElSymmetricCryptoError : ESecureBlackboxError
	{
		public EElSymmetricCryptoError(String AMessage) : base(AMessage)
		{

		}

		
		public EElSymmetricCryptoError(int AErrorCode, String AMessage) : base(AErrorCode, AMessage)
		{

		}


		public EElSymmetricCryptoError(int AErrorCode, int ASupplErrorCode, String AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{

		}


		public EElSymmetricCryptoError(int AErrorCode, String AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{

		}


		public EElSymmetricCryptoError(int AErrorCode, String AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{

		}


		/// <summary>
		/// The format overloads fill placeholders such as {0}: the engine constructors use the int
		/// form with the rejected algorithm ID and the string form with the OID text from OIDToStr.
		/// </summary>
		public EElSymmetricCryptoError(int AErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, AMessageFormat, Param1)
		{

		}


		public EElSymmetricCryptoError(int AErrorCode, String AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{

		}


		public EElSymmetricCryptoError(int AErrorCode, String AMessageFormat, String Param1, int Param2) : base(AErrorCode, AMessageFormat, 
			Param1, Param2)
		{

		}


		public EElSymmetricCryptoError(int AErrorCode, String AMessageFormat, int Param1, String Param2) : base(AErrorCode, AMessageFormat, 
			Param1, Param2)
		{

		}


		public EElSymmetricCryptoError(int AErrorCode, String AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, 
			Param2)
		{

		}


		public EElSymmetricCryptoError(int AErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, AMessageFormat, 
			Param1, Param2)
		{

		}


		public EElSymmetricCryptoError(int AErrorCode, String AMessageFormat, String Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, 
			Param1, Param2, Param3)
		{

		}


		public EElSymmetricCryptoError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, 
			Param1, Param2, Param3)
		{

		}


		public EElSymmetricCryptoError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, 
			AMessageFormat, Param1, Param2, Param3, Param4)
		{

		}


		public EElSymmetricCryptoError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, ASupplErrorCode, 
			AMessageFormat, Param1)
		{

		}


		public EElSymmetricCryptoError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, 
			AMessageFormat, Param1)
		{

		}


		public EElSymmetricCryptoError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, int Param2) : base(AErrorCode, 
			ASupplErrorCode, AMessageFormat, Param1, Param2)
		{

		}


		public EElSymmetricCryptoError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, String Param2) : base(AErrorCode, 
			ASupplErrorCode, AMessageFormat, Param1, Param2)
		{

		}


		public EElSymmetricCryptoError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, 
			ASupplErrorCode, AMessageFormat, Param1, Param2)
		{

		}
	}

	/// <summary>
	/// AES engine with a 16-byte block and a 16, 24 or 32-byte key, the key size chosen by the
	/// constructor and kept in FKeySize.
	/// </summary>
	internal class TElBuiltInAESSymmetricCrypto : TElBuiltInSymmetricCrypto
	{
		/// <summary>
		/// Key schedules, one per key size; only the field matching FKeySize is filled by the
		/// ExpandKey methods and read by the block methods.
		/// </summary>
		protected uint[] FKey128;
		protected uint[] FKey192;
		protected uint[] FKey256;

		/// <summary>
		/// Accepts an IV that is null, empty or exactly one 16-byte block, and a key of 16, 24 or
		/// 32 bytes; both checks give the same error 88070, so a 20-byte key and a 12-byte IV fail
		/// alike. The base sees the material only after both checks pass.
		/// </summary>
		protected override void SetKeyMaterial(TElCustomCryptoKey Material)
		{
			if (!((Material.IV == null) || (((Array)Material.IV).Length == 0) || (((Array)Material.IV).Length == 16)))
			{
				throw new EElSymmetricCryptoError(88070, "Invalid key material");
			}
			if ((Material.Value == null) || !((((Array)Material.Value).Length == 16) || (((Array)Material.Value).Length == 24) || (((Array)Material.Value).Length == 32)))
			{
				throw new EElSymmetricCryptoError(88070, "Invalid key material");
			}
			base.SetKeyMaterial(Material);
		}

		/// <summary>
		/// Encrypts one 16-byte block given as four 32-bit words, changed in place; FKeySize picks
		/// the round function and the schedule ExpandKeyForEncryption filled for that size, so
		/// expansion must run first.
		/// </summary>
		protected override void EncryptBlock16(ref uint B0, ref uint B1, ref uint B2, ref uint B3)
		{
			if (FKeySize == 16)
			{
				SBAES.__Global.Encrypt128(ref B0, ref B1, ref B2, ref B3, FKey128);
			}
			else if (FKeySize == 24)
			{
				SBAES.__Global.Encrypt192(ref B0, ref B1, ref B2, ref B3, FKey192);
			}
			else if (FKeySize == 32)
			{
				SBAES.__Global.Encrypt256(ref B0, ref B1, ref B2, ref B3, FKey256);
			}
		}

		/// <summary>
		/// Mirror of EncryptBlock16 that reads the schedule built by ExpandKeyForDecryption, so
		/// that method must have run for the same key size.
		/// </summary>
		protected override void DecryptBlock16(ref uint B0, ref uint B1, ref uint B2, ref uint B3)
		{
			if (FKeySize == 16)
			{
				SBAES.__Global.Decrypt128(ref B0, ref B1, ref B2, ref B3, FKey128);
			}
			else if (FKeySize == 24)
			{
				SBAES.__Global.Decrypt192(ref B0, ref B1, ref B2, ref B3, FKey192);
			}
			else if (FKeySize == 32)
			{
				SBAES.__Global.Decrypt256(ref B0, ref B1, ref B2, ref B3, FKey256);
			}
		}

		/// <summary>
		/// Builds a fresh encryption schedule from the key bytes in FKeyMaterial.Value; the out
		/// parameter replaces whatever the field held before.
		/// </summary>
		protected override void ExpandKeyForEncryption()
		{
			if (FKeySize == 16)
			{
				SBAES.__Global.ExpandKeyForEncryption128(FKeyMaterial.Value, out FKey128);
			}
			else if (FKeySize == 24)
			{
				SBAES.__Global.ExpandKeyForEncryption192(FKeyMaterial.Value, out FKey192);
			}
			else if (FKeySize == 32)
			{
				SBAES.__Global.ExpandKeyForEncryption256(FKeyMaterial.Value, out FKey256);
			}
		}

		/// <summary>
		/// The decryption schedule is made in two steps: first the encryption schedule is expanded
		/// into the field, then it is turned into the decryption schedule in place by reference.
		/// Skipping the first call would leave the second working on a missing or stale schedule.
		/// </summary>
		protected override void ExpandKeyForDecryption()
		{
			if (FKeySize == 16)
			{
				SBAES.__Global.ExpandKeyForEncryption128(FKeyMaterial.Value, out FKey128);
				SBAES.__Global.ExpandKeyForDecryption128(ref FKey128);
			}
			else if (FKeySize == 24)
			{
				SBAES.__Global.ExpandKeyForEncryption192(FKeyMaterial.Value, out FKey192);
				SBAES.__Global.ExpandKeyForDecryption192(ref FKey192);
			}
			else if (FKeySize == 32)
			{
				SBAES.__Global.ExpandKeyForEncryption256(FKeyMaterial.Value, out FKey256);
				SBAES.__Global.ExpandKeyForDecryption256(ref FKey256);
			}
		}

		/// <summary>
		/// These static members hide the base ones and forward to the MetaClass singleton, so
		/// callers can query support and default sizes without building an engine.
		/// </summary>
		new protected internal static bool IsAlgorithmSupported(int AlgID)
		{
			return TElBuiltInAESSymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgID);
		}

		new protected internal static bool IsAlgorithmSupported(int AlgID, int MacAlgID)
		{
			return TElBuiltInAESSymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgID, MacAlgID);
		}

		new protected internal static bool IsAlgorithmSupported(byte[] AlgOID)
		{
			return TElBuiltInAESSymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgOID);
		}

		new protected internal static void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
		{
			TElBuiltInAESSymmetricCrypto.MetaClass.fInstance.GetDefaultKeyAndBlockLengths(AlgID, ref KeyLen, ref BlockLen);
		}

		new protected internal static void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
		{
			TElBuiltInAESSymmetricCrypto.MetaClass.fInstance.GetDefaultKeyAndBlockLengths(OID, ref KeyLen, ref BlockLen);
		}

		/// <summary>
		/// Maps the algorithm ID to a key size: 28677 gives 16, 28678 gives 24, 28679 gives 32, and
		/// any other ID throws 88081 with the ID in the message. Mode goes to the base constructor
		/// without the check the OID constructor makes.
		/// </summary>
		public TElBuiltInAESSymmetricCrypto(int AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
		{
			if (AlgID == 28677)
			{
				FKeySize = 16;
			}
			else if (AlgID == 28678)
			{
				FKeySize = 24;
			}
			else if (AlgID == 28679)
			{
				FKeySize = 32;
			}
			else
			{
				throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", AlgID);
			}
			FBlockSize = 16;
		}

		/// <summary>
		/// Matches the OID by content against the three AES CBC OIDs; for a match only cmDefault or
		/// cmCBC is allowed, otherwise 88076 is thrown. An unknown OID throws 88081 with its text
		/// form.
		/// </summary>
		public TElBuiltInAESSymmetricCrypto(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
		{
			if (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_AES128_CBC))
			{
				switch (Mode)
				{
					case TSBBuiltInSymmetricCryptoMode.cmDefault:
					case TSBBuiltInSymmetricCryptoMode.cmCBC:
						break;
					default:
						throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
				}
				// The caller's array reference is kept as FOID.
				FOID = AlgOID;
				FKeySize = 16;
			}
			else if (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_AES192_CBC))
			{
				switch (Mode)
				{
					case TSBBuiltInSymmetricCryptoMode.cmDefault:
					case TSBBuiltInSymmetricCryptoMode.cmCBC:
						break;
					default:
						throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
				}
				FOID = AlgOID;
				FKeySize = 24;
			}
			else if (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_AES256_CBC))
			{
				switch (Mode)
				{
					case TSBBuiltInSymmetricCryptoMode.cmDefault:
					case TSBBuiltInSymmetricCryptoMode.cmCBC:
						break;
					default:
						throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
				}
				FOID = AlgOID;
				FKeySize = 32;
			}
			else
			{
				throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
			}
			FBlockSize = 16;
		}

		/// <summary>
		/// With no algorithm given the engine uses ID 28677, that is a 16-byte key.
		/// </summary>
		public TElBuiltInAESSymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : this(28677, Mode)
		{
		}

		/// <summary>
		/// Returns the shared singleton, not a new object, so every instance reports the same
		/// MetaClass.
		/// </summary>
		override public TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
		{
			return TElBuiltInAESSymmetricCrypto.MetaClass.fInstance;
		}

		new public class MetaClass : TElBuiltInSymmetricCrypto.MetaClass
		{
			internal static readonly TElBuiltInAESSymmetricCrypto.MetaClass fInstance;

			public MetaClass() : base()
			{

			}

			/// <summary>
			/// Public access to the same singleton that the static wrappers use.
			/// </summary>
			public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			public override System.Type ActualType
			{
				get
				{
					return typeof(TElBuiltInAESSymmetricCrypto);
				}
			}

			static MetaClass()
			{
				fInstance = new MetaClass();
			}

			/// <summary>
			/// Accepts exactly the three IDs the ID constructor accepts, so a true result means
			/// construction by that ID will not throw 88081.
			/// </summary>
			override protected internal bool IsAlgorithmSupported(int AlgID)
			{
				bool result;
				if (((AlgID == 28677) || (AlgID == 28678) || (AlgID == 28679)))
				{
					result = true;
				}
				else
				{
					result = false;
				}
				return result;
			}

			/// <summary>
			/// MacAlgID is not consulted; the result depends on AlgID alone.
			/// </summary>
			override protected internal bool IsAlgorithmSupported(int AlgID, int MacAlgID)
			{
				bool result;
				if (((AlgID == 28677) || (AlgID == 28678) || (AlgID == 28679)))
				{
					result = true;
				}
				else
				{
					result = false;
				}
				return result;
			}

			/// <summary>
			/// OID check by content against the same three OIDs the OID constructor accepts.
			/// </summary>
			override protected internal bool IsAlgorithmSupported(byte[] AlgOID)
			{
				bool result;
				if (((SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_AES128_CBC)) || (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_AES192_CBC)) || (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_AES256_CBC))))
				{
					result = true;
				}
				else
				{
					result = false;
				}
				return result;
			}

			/// <summary>
			/// Reports the default key and block lengths in bytes; for example 28678 gives KeyLen
			/// 24 and BlockLen 16. An unknown ID does not throw and gives 0 for both.
			/// </summary>
			override protected internal void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
			{
				switch (AlgID)
				{
					case 28677:
					{
						KeyLen = 16;
						BlockLen = 16;
						break;
					}
					case 28678:
					{
						KeyLen = 24;
						BlockLen = 16;
						break;
					}
					case 28679:
					{
						KeyLen = 32;
						BlockLen = 16;
						break;
					}
					default:
					{
						KeyLen = 0;
						BlockLen = 0;
						break;
					}
				}
			}

			/// <summary>
			/// Same mapping by OID; an unmatched OID gives 0 and 0.
			/// </summary>
			override protected internal void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
			{
				if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_AES128_CBC))
				{
					KeyLen = 16;
					BlockLen = 16;
				}
				else if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_AES192_CBC))
				{
					KeyLen = 24;
					BlockLen = 16;
				}
				else if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_AES256_CBC))
				{
					KeyLen = 32;
					BlockLen = 16;
				}
				else
				{
					KeyLen = 0;
					BlockLen = 0;
				}
			}

			/// <summary>
			/// Each factory calls the matching constructor, so that constructor's errors for bad
			/// IDs, OIDs or modes reach the caller.
			/// </summary>
			override public object @new(int AlgID, TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInAESSymmetricCrypto(AlgID, Mode);
			}

			override public object @new(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInAESSymmetricCrypto(AlgOID, Mode);
			}

			override public object @new(TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInAESSymmetricCrypto(Mode);
			}
		}
	}

	/// <summary>
	/// Blowfish engine with an 8-byte block and a variable-length key.
	/// </summary>
	internal class TElBuiltInBlowfishSymmetricCrypto : TElBuiltInSymmetricCrypto
	{
		/// <summary>
		/// Cipher state built from the key by the Blowfish Initialize call.
		/// </summary>
		protected TSBBlowfishContext FContext;

		/// <summary>
		/// Accepts an IV that is null, empty or one 8-byte block, and a key of 4 to 56 bytes
		/// inclusive; for example a 3-byte or a 57-byte key throws 88070, while 4 and 56 pass.
		/// </summary>
		protected override void SetKeyMaterial(TElCustomCryptoKey Material)
		{
			if (!((Material.IV == null) || (((Array)Material.IV).Length == 0) || (((Array)Material.IV).Length == 8)))
			{
				throw new EElSymmetricCryptoError(88070, "Invalid key material");
			}
			if ((Material.Value == null) || (((Array)Material.Value).Length < 4) || (((Array)Material.Value).Length > 56))
			{
				throw new EElSymmetricCryptoError(88070, "Invalid key material");
			}
			base.SetKeyMaterial(Material);
		}

		/// <summary>
		/// Encryption and decryption both build the same context from the key bytes, so whichever
		/// ran last sets the state for either direction.
		/// </summary>
		protected override void ExpandKeyForEncryption()
		{
			SBBlowfish.__Global.Initialize(ref FContext, FKeyMaterial.Value);
		}

		protected override void ExpandKeyForDecryption()
		{
			SBBlowfish.__Global.Initialize(ref FContext, FKeyMaterial.Value);
		}

		new protected internal static bool IsAlgorithmSupported(int AlgID)
		{
			return TElBuiltInBlowfishSymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgID);
		}

		new protected internal static bool IsAlgorithmSupported(int AlgID, int MacAlgID)
		{
			return TElBuiltInBlowfishSymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgID, MacAlgID);
		}

		new protected internal static bool IsAlgorithmSupported(byte[] AlgOID)
		{
			return TElBuiltInBlowfishSymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgOID);
		}

		new protected internal static void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
		{
			TElBuiltInBlowfishSymmetricCrypto.MetaClass.fInstance.GetDefaultKeyAndBlockLengths(AlgID, ref KeyLen, ref BlockLen);
		}

		new protected internal static void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
		{
			TElBuiltInBlowfishSymmetricCrypto.MetaClass.fInstance.GetDefaultKeyAndBlockLengths(OID, ref KeyLen, ref BlockLen);
		}

		/// <summary>
		/// Only ID 28688 is accepted, and it sets the 8-byte block; any other ID throws 88081.
		/// </summary>
		public TElBuiltInBlowfishSymmetricCrypto(int AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
		{
			if (AlgID == 28688)
			{
				FBlockSize = 8;
			}
			else
			{
				throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", AlgID);
			}
		}

		/// <summary>
		/// Unlike the AES constructors, this one passes the OID and the mode on to the base
		/// constructor. It then accepts only the Blowfish CBC OID with cmDefault or cmCBC and sets
		/// a 16-byte key size.
		/// </summary>
		public TElBuiltInBlowfishSymmetricCrypto(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(AlgOID, Mode)
		{
			if (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_BLOWFISH_CBC))
			{
				switch (Mode)
				{
					case TSBBuiltInSymmetricCryptoMode.cmDefault:
					case TSBBuiltInSymmetricCryptoMode.cmCBC:
						break;
					default:
						throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
				}
				FOID = AlgOID;
				FBlockSize = 8;
				FKeySize = 16;
			}
			else
			{
				throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
			}
		}

		/// <summary>
		/// Defaults to ID 28688.
		/// </summary>
		public TElBuiltInBlowfishSymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : this(28688, Mode)
		{
		}

		override public TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
		{
			return TElBuiltInBlowfishSymmetricCrypto.MetaClass.fInstance;
		}

		new public class MetaClass : TElBuiltInSymmetricCrypto.MetaClass
		{
			internal static readonly TElBuiltInBlowfishSymmetricCrypto.MetaClass fInstance;

			public MetaClass() : base()
			{

			}

			public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			public override System.Type ActualType
			{
				get
				{
					return typeof(TElBuiltInBlowfishSymmetricCrypto);
				}
			}

			static MetaClass()
			{
				fInstance = new MetaClass();
			}

			/// <summary>
			/// True only for 28688, the single ID the constructor accepts.
			/// </summary>
			override protected internal bool IsAlgorithmSupported(int AlgID)
			{
				bool result;
				if (AlgID == 28688)
				{
					result = true;
				}
				else
				{
					result = false;
				}
				return result;
			}

			/// <summary>
			/// MacAlgID is not consulted.
			/// </summary>
			override protected internal bool IsAlgorithmSupported(int AlgID, int MacAlgID)
			{
				bool result;
				if (AlgID == 28688)
				{
					result = true;
				}
				else
				{
					result = false;
				}
				return result;
			}

			override protected internal bool IsAlgorithmSupported(byte[] AlgOID)
			{
				return SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_BLOWFISH_CBC);
			}

			/// <summary>
			/// Gives KeyLen 16 and BlockLen 8 for any ID, including IDs IsAlgorithmSupported
			/// rejects, where the AES version gives 0.
			/// </summary>
			override protected internal void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
			{
				KeyLen = 16;
				BlockLen = 8;
			}

			/// <summary>
			/// The OID version also gives 16 and 8 whatever OID is passed.
			/// </summary>
			override protected internal void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
			{
				KeyLen = 16;
				BlockLen = 8;
			}

			override public object @new(int AlgID, TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInBlowfishSymmetricCrypto(AlgID, Mode);
			}

			override public object @new(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInBlowfishSymmetricCrypto(AlgOID, Mode);
			}

			override public object @new(TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInBlowfishSymmetricCrypto(Mode);
			}
		}
	}

	/// <summary>
	/// Twofish engine with a 16-byte block and a 16, 24 or 32-byte key.
	/// </summary>
	internal class TElBuiltInTwofishSymmetricCrypto : TElBuiltInSymmetricCrypto
	{
		/// <summary>
		/// One expanded key serves both directions, because both ExpandKey methods build it the
		/// same way.
		/// </summary>
		protected TTwofishExpandedKey FKey;

		/// <summary>
		/// Same rules as AES: IV null, empty or 16 bytes, and key 16, 24 or 32 bytes, else 88070.
		/// </summary>
		protected override void SetKeyMaterial(TElCustomCryptoKey Material)
		{
			if (!((Material.IV == null) || (((Array)Material.IV).Length == 0) || (((Array)Material.IV).Length == 16)))
			{
				throw new EElSymmetricCryptoError(88070, "Invalid key material");
			}
			if ((Material.Value == null) || !((((Array)Material.Value).Length == 16) || (((Array)Material.Value).Length == 24) || (((Array)Material.Value).Length == 32)))
			{
				throw new EElSymmetricCryptoError(88070, "Invalid key material");
			}
			base.SetKeyMaterial(Material);
		}

		/// <summary>
		/// Encrypts one block as four words in place with the expanded key; ExpandKeyForEncryption
		/// or ExpandKeyForDecryption must have filled FKey first.
		/// </summary>
		protected override void EncryptBlock16(ref uint B0, ref uint B1, ref uint B2, ref uint B3)
		{
			SBTwofish.__Global.EncryptBlock(FKey, ref B0, ref B1, ref B2, ref B3);
		}

		protected override void DecryptBlock16(ref uint B0, ref uint B1, ref uint B2, ref uint B3)
		{
			SBTwofish.__Global.DecryptBlock(FKey, ref B0, ref B1, ref B2, ref B3);
		}

		/// <summary>
		/// Fills FKey from the key bytes by reference; the decryption method below makes the same
		/// call.
		/// </summary>
		protected override void ExpandKeyForEncryption()
		{
			SBTwofish.__Global.ExpandKey(FKeyMaterial.Value, ref FKey);
		}

		protected override void ExpandKeyForDecryption()
		{
			SBTwofish.__Global.ExpandKey(FKeyMaterial.Value, ref FKey);
		}

		new protected internal static bool IsAlgorithmSupported(int AlgID)
		{
			return TElBuiltInTwofishSymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgID);
		}

		new protected internal static bool IsAlgorithmSupported(int AlgID, int MacAlgID)
		{
			return TElBuiltInTwofishSymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgID, MacAlgID);
		}

		new protected internal static bool IsAlgorithmSupported(byte[] AlgOID)
		{
			return TElBuiltInTwofishSymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgOID);
		}

		new protected internal static void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
		{
			TElBuiltInTwofishSymmetricCrypto.MetaClass.fInstance.GetDefaultKeyAndBlockLengths(AlgID, ref KeyLen, ref BlockLen);
		}

		new protected internal static void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
		{
			TElBuiltInTwofishSymmetricCrypto.MetaClass.fInstance.GetDefaultKeyAndBlockLengths(OID, ref KeyLen, ref BlockLen);
		}

		/// <summary>
		/// 28689 sets only the 16-byte block and leaves FKeySize as the base left it; 28694, 28695
		/// and 28696 also set a key size of 16, 24 or 32. Any other ID throws 88081.
		/// </summary>
		public TElBuiltInTwofishSymmetricCrypto(int AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
		{
			if (AlgID == 28689)
			{
				FBlockSize = 16;
			}
			else if (AlgID == 28694)
			{
				FKeySize = 16;
				FBlockSize = 16;
			}
			else if (AlgID == 28695)
			{
				FKeySize = 24;
				FBlockSize = 16;
			}
			else if (AlgID == 28696)
			{
				FKeySize = 32;
				FBlockSize = 16;
			}
			else
			{
				throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", AlgID);
			}
		}

		/// <summary>
		/// The base constructor gets cmDefault whatever Mode is; Mode is only checked here, where
		/// it must be cmDefault or cmCBC. Each of the three Twofish OIDs sets the 16-byte block and
		/// its own key size.
		/// </summary>
		public TElBuiltInTwofishSymmetricCrypto(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(TSBBuiltInSymmetricCryptoMode.cmDefault)
		{
			if (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_TWOFISH128_ELDOS))
			{
				switch (Mode)
				{
					case TSBBuiltInSymmetricCryptoMode.cmDefault:
					case TSBBuiltInSymmetricCryptoMode.cmCBC:
						break;
					default:
						throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
				}
				FOID = AlgOID;
				FBlockSize = 16;
				FKeySize = 16;
			}
			else if (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_TWOFISH192_ELDOS))
			{
				switch (Mode)
				{
					case TSBBuiltInSymmetricCryptoMode.cmDefault:
					case TSBBuiltInSymmetricCryptoMode.cmCBC:
						break;
					default:
						throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
				}
				FOID = AlgOID;
				FBlockSize = 16;
				FKeySize = 24;
			}
			else if (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_TWOFISH256_ELDOS))
			{
				switch (Mode)
				{
					case TSBBuiltInSymmetricCryptoMode.cmDefault:
					case TSBBuiltInSymmetricCryptoMode.cmCBC:
						break;
					default:
						throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
				}
				FOID = AlgOID;
				FBlockSize = 16;
				FKeySize = 32;
			}
			else
			{
				throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
			}
		}

		/// <summary>
		/// Defaults to ID 28689, the form that fixes only the block size.
		/// </summary>
		public TElBuiltInTwofishSymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : this(28689, Mode)
		{
		}

		override public TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
		{
			return TElBuiltInTwofishSymmetricCrypto.MetaClass.fInstance;
		}

		new public class MetaClass : TElBuiltInSymmetricCrypto.MetaClass
		{
			internal static readonly TElBuiltInTwofishSymmetricCrypto.MetaClass fInstance;

			public MetaClass() : base()
			{

			}

			public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			public override System.Type ActualType
			{
				get
				{
					return typeof(TElBuiltInTwofishSymmetricCrypto);
				}
			}

			static MetaClass()
			{
				fInstance = new MetaClass();
			}

			/// <summary>
			/// Accepts the same four IDs as the ID constructor.
			/// </summary>
			override protected internal bool IsAlgorithmSupported(int AlgID)
			{
				bool result;
				if (((AlgID == 28689) || (AlgID == 28694) || (AlgID == 28695) || (AlgID == 28696)))
				{
					result = true;
				}
				else
				{
					result = false;
				}
				return result;
			}

			/// <summary>
			/// MacAlgID is not consulted.
			/// </summary>
			override protected internal bool IsAlgorithmSupported(int AlgID, int MacAlgID)
			{
				bool result;
				if (((AlgID == 28689) || (AlgID == 28694) || (AlgID == 28695) || (AlgID == 28696)))
				{
					result = true;
				}
				else
				{
					result = false;
				}
				return result;
			}

			/// <summary>
			/// Content comparison against the three OIDs the OID constructor accepts.
			/// </summary>
			override protected internal bool IsAlgorithmSupported(byte[] AlgOID)
			{
				bool result;
				if (((SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_TWOFISH128_ELDOS)) || (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_TWOFISH192_ELDOS)) || (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_TWOFISH256_ELDOS))))
				{
					result = true;
				}
				else
				{
					result = false;
				}
				return result;
			}

			/// <summary>
			/// For 28694, 28695 and 28696 gives key lengths 16, 24 and 32 with block 16. 28689
			/// gives KeyLen 0 and BlockLen 16, since that ID fixes no key size. An unknown ID gives
			/// 0 for both.
			/// </summary>
			override protected internal void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
			{
				if (AlgID == 28694)
				{
					KeyLen = 16;
					BlockLen = 16;
				}
				else if (AlgID == 28695)
				{
					KeyLen = 24;
					BlockLen = 16;
				}
				else if (AlgID == 28696)
				{
					KeyLen = 32;
					BlockLen = 16;
				}
				else
				{
					KeyLen = 0;
					if (AlgID == 28689)
					{
						BlockLen = 16;
					}
					else
					{
						BlockLen = 0;
					}
				}
			}

			/// <summary>
			/// Gives 16 and 16 for any OID, matched or not, unlike the ID version.
			/// </summary>
			override protected internal void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
			{
				KeyLen = 16;
				BlockLen = 16;
			}

			/// <summary>
			/// Factories forward to the constructors, so their validation errors reach the caller.
			/// </summary>
			override public object @new(int AlgID, TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInTwofishSymmetricCrypto(AlgID, Mode);
			}

			override public object @new(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInTwofishSymmetricCrypto(AlgOID, Mode);
			}

			override public object @new(TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInTwofishSymmetricCrypto(Mode);
			}
		}
	}
}
