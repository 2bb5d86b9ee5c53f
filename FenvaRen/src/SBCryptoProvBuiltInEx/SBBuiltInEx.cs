/*
 * Extends the built-in crypto provider so that its symmetric factory can also create IDEA ciphers.
 * TElBuiltInExtendedCryptoProvider overrides CreateSymmetricCryptoFactory to return
 * TElBuiltInExtendedSymmetricCryptoFactory. That factory registers the IDEA metaclass after the
 * base classes, but only when SBIDEA's IdeaEnabled flag is set. TElBuiltInIDEASymmetricCrypto
 * checks key material in SetKeyMaterial and expands the 16-byte key into the FKey subkey array in
 * InitializeEncryption or InitializeDecryption. It then passes every 8-byte block through SBIDEA's
 * Encrypt with that array. Each class has a nested MetaClass singleton, built in a static
 * constructor, that reports the concrete type and constructs instances.
 */
using SBCryptoProv;
using SBCryptoProvBuiltIn;
using SBCryptoProvBuiltInSym;
using SBIDEA;
using SBStrUtils;
using SBUtils;
using System;
using System.Runtime.InteropServices;

namespace SBCryptoProvBuiltInEx
{
	[ComVisible(true)]
	public class TElBuiltInExtendedCryptoProvider : TElBuiltInCryptoProvider
	{
		protected internal override object CreateSymmetricCryptoFactory()
		{
			return new TElBuiltInExtendedSymmetricCryptoFactory();
		}

		public override TElCustomCryptoProvider GetDefaultInstance()
		{
			// The provider is created on the first call and kept in __Global.BuiltInCryptoProvEx,
			// so later calls return that same object. It is passed to RegisterGlobalObject only
			// when it is created.
			if (__Global.BuiltInCryptoProvEx == null)
			{
				__Global.BuiltInCryptoProvEx = new TElBuiltInExtendedCryptoProvider();
				SBUtils.__Global.RegisterGlobalObject(__Global.BuiltInCryptoProvEx);
			}
			return __Global.BuiltInCryptoProvEx;
		}

		public static void SetAsDefault()
		{
			// Delegates to the metaclass singleton, whose SetAsDefault passes that singleton to
			// DoSetAsDefault.
			MetaClass.fInstance.SetAsDefault();
		}

		public override TElBuiltInCryptoProvider.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		public TElBuiltInExtendedCryptoProvider()
		{
		}

		public TElBuiltInExtendedCryptoProvider(TElCustomCryptoProviderOptions Options) : base(Options)
		{
		}

		public class MetaClass : TElBuiltInCryptoProvider.MetaClass
		{
			internal static readonly MetaClass fInstance;

			public MetaClass()
			{
			}

			public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			public override Type ActualType
			{
				get
				{
					return typeof(TElBuiltInExtendedCryptoProvider);
				}
			}

			static MetaClass()
			{
				fInstance = new MetaClass();
			}

			public override void SetAsDefault()
			{
				DoSetAsDefault(Instance);
			}

			public override object @new()
			{
				return new TElBuiltInExtendedCryptoProvider();
			}

			public override object @new(TElCustomCryptoProviderOptions Options)
			{
				return new TElBuiltInExtendedCryptoProvider(Options);
			}
		}
	}

	internal class TElBuiltInExtendedSymmetricCryptoFactory : TElBuiltInSymmetricCryptoFactory
	{
		protected internal override void RegisterDefaultClasses()
		{
			var factory = this;
			// The base registration runs first, so IDEA is added on top of the standard built-in
			// classes. With IdeaEnabled false, this factory registers the same classes as the base
			// one.
			base.RegisterDefaultClasses();
			if (SBIDEA.__Global.IdeaEnabled)
			{
				factory.RegisterClass(TElBuiltInIDEASymmetricCrypto.MetaClass.Instance);
			}
		}

		public TElBuiltInExtendedSymmetricCryptoFactory()
		{
		}
	}

	[ComVisible(true)]
	public class TElBuiltInIDEASymmetricCrypto : TElBuiltInSymmetricCrypto
	{
		/// <summary>
		/// IDEA subkey schedule built by SBIDEA's key expansion. It holds the encryption schedule,
		/// except after InitializeDecryption in ECB or CBC mode, when it holds the derived
		/// decryption schedule.
		/// </summary>
		protected ushort[] FKey;

		/// <summary>
		/// Rejects the material unless the IV is absent or 8 bytes long and the key is exactly 16
		/// bytes. A null IV or key counts as length 0, so a missing IV passes and a missing key
		/// throws. For example, a 24-byte key with an 8-byte IV fails the key test before the base
		/// class stores anything.
		/// </summary>
		protected override void SetKeyMaterial(TElCustomCryptoKey Material)
		{
			byte[] iv = Material.IV;
			int ivLength;
			if (iv != null)
			{
				ivLength = iv.Length;
			}
			else
			{
				ivLength = 0;
			}
			if (ivLength != 0 && ivLength != 8)
			{
				throw new EElSymmetricCryptoError("Invalid key material");
			}
			byte[] key = Material.Value;
			int keyLength;
			if (key != null)
			{
				keyLength = key.Length;
			}
			else
			{
				keyLength = 0;
			}
			if (!(keyLength == 16))
			{
				throw new EElSymmetricCryptoError("Invalid key material");
			}
			base.SetKeyMaterial(Material);
		}

		protected override void EncryptBlock8(ref uint B0, ref uint B1)
		{
			SBIDEA.__Global.Encrypt(ref B0, ref B1, FKey);
		}

		/// <summary>
		/// Calling Encrypt is correct here: IDEA decrypts with the same round function and an
		/// inverted subkey schedule, which InitializeDecryption places in FKey for ECB and CBC.
		/// </summary>
		protected override void DecryptBlock8(ref uint B0, ref uint B1)
		{
			SBIDEA.__Global.Encrypt(ref B0, ref B1, FKey);
		}

		protected internal static bool IsAlgorithmSupported(int AlgID)
		{
			return MetaClass.fInstance.IsAlgorithmSupported(AlgID);
		}

		protected internal static bool IsAlgorithmSupported(byte[] AlgOID)
		{
			return MetaClass.fInstance.IsAlgorithmSupported(AlgOID);
		}

		protected internal static void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
		{
			MetaClass.fInstance.GetDefaultKeyAndBlockLengths(AlgID, ref KeyLen, ref BlockLen);
		}

		protected internal static void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
		{
			MetaClass.fInstance.GetDefaultKeyAndBlockLengths(OID, ref KeyLen, ref BlockLen);
		}

		public TElBuiltInIDEASymmetricCrypto(int AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
		{
			// 28692 is the only algorithm ID accepted. It sets an 8-byte block and a 16-byte key.
			// Any other ID throws, with the number in the message.
			if (AlgID == 28692)
			{
				FBlockSize = 8;
				FKeySize = 16;
			}
			else
			{
				throw new EElSymmetricCryptoError(string.Format("Unsupported algorithm ({0})", AlgID));
			}
		}

		public TElBuiltInIDEASymmetricCrypto(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(TSBBuiltInSymmetricCryptoMode.cmDefault)
		{
			// No OID is supported, so this constructor always throws and reports the OID as text.
			// MetaClass.IsAlgorithmSupported(byte[]) likewise always returns false.
			throw new EElSymmetricCryptoError(string.Format("Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID)));
		}

		/// <summary>
		/// Delegates to the ID constructor with 28692, the one accepted ID.
		/// </summary>
		public TElBuiltInIDEASymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : this(28692, Mode)
		{
		}

		public override void InitializeEncryption()
		{
			base.InitializeEncryption();
			// The expansion reads FKeyMaterial.Value, so key material must be set before
			// initializing. Base initialization runs first.
			SBIDEA.__Global.ExpandKeyForEncryption(FKeyMaterial.Value, ref FKey);
		}

		public override void InitializeDecryption()
		{
			ushort[] decryptionKey = null;
			base.InitializeDecryption();
			// The encryption schedule is always expanded first, because ExpandKeyForDecryption
			// derives the decryption schedule from it.
			SBIDEA.__Global.ExpandKeyForEncryption(FKeyMaterial.Value, ref FKey);
			TSBBuiltInSymmetricCryptoMode mode = FMode;
			int useDecryptionKey;
			// Only ECB and CBC run blocks through the inverse cipher. In every other mode FKey
			// keeps the encryption schedule, so DecryptBlock8 applies the forward cipher.
			if (mode != TSBBuiltInSymmetricCryptoMode.cmECB && mode != TSBBuiltInSymmetricCryptoMode.cmCBC)
			{
				useDecryptionKey = 0;
			}
			else
			{
				useDecryptionKey = 1;
			}
			if (useDecryptionKey != 0)
			{
				SBIDEA.__Global.ExpandKeyForDecryption(FKey, ref decryptionKey);
				// This overwrites the encryption schedule, so the object has to go through
				// InitializeEncryption again before it can encrypt.
				FKey = decryptionKey;
			}
		}

		public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		public class MetaClass : TElBuiltInSymmetricCrypto.MetaClass
		{
			internal static readonly MetaClass fInstance;

			public MetaClass()
			{
			}

			public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			public override Type ActualType
			{
				get
				{
					return typeof(TElBuiltInIDEASymmetricCrypto);
				}
			}

			static MetaClass()
			{
				fInstance = new MetaClass();
			}

			/// <summary>
			/// True for ID 28692 only, matching the single ID the constructor accepts.
			/// </summary>
			protected internal override bool IsAlgorithmSupported(int AlgID)
			{
				bool result;
				if (AlgID == 28692)
				{
					result = true;
				}
				else
				{
					result = false;
				}
				return result;
			}

			protected internal override bool IsAlgorithmSupported(byte[] AlgOID)
			{
				return false;
			}

			protected internal override void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
			{
				// Returns a 16-byte key and an 8-byte block for any ID, without checking that the
				// ID is supported.
				KeyLen = 16;
				BlockLen = 8;
			}

			protected internal override void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
			{
				KeyLen = 16;
				BlockLen = 8;
			}

			public override object @new(int AlgID, TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInIDEASymmetricCrypto(AlgID, Mode);
			}

			public override object @new(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInIDEASymmetricCrypto(AlgOID, Mode);
			}

			public override object @new(TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInIDEASymmetricCrypto(Mode);
			}
		}
	}
}
