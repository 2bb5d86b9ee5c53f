/*
 * Wraps an RC4 context as a stream cipher. SetKeyMaterial accepts a key of 1 to 32 bytes, and each
 * ExpandKey step initializes FContext from it. Every encrypt or decrypt call runs the cipher over
 * Size bytes and advances the same FContext, so successive calls continue one keystream. After the
 * base initialization, InitializeEncryption and InitializeDecryption can first discard
 * SkipKeystreamBytes bytes of keystream. The constructors accept only the RC4 algorithm ID or OID
 * with the default mode, and a nested MetaClass singleton answers support and default-length
 * queries and creates instances.
 */
using System;
using SBUtils;
using SBConstants;
using SBCryptoProv;
using SBMath;
using SBCryptoProvBuiltIn;

using SBCryptoProvBuiltInSym;
using SBRC4;


namespace SBCryptoProvBuiltInSym
{
	//
	// RC4 stream cipher implementation.
	//
	
	[System.Runtime.InteropServices.ComVisible(true)]public class TElBuiltInRC4SymmetricCrypto : TElBuiltInSymmetricCrypto
	{
		/// <summary>
		/// Only algorithm ID accepted by the int constructor and the MetaClass checks; the
		/// parameterless constructor passes it on.
		/// </summary>
		private const int AlgorithmRC4 = 28673;
		/// <summary>
		/// Error codes carried by EElSymmetricCryptoError for a bad key, a non-default mode and a
		/// foreign algorithm, in that order.
		/// </summary>
		private const int ErrorInvalidKeyMaterial = 88070;
		private const int ErrorInvalidCipherMode = 88076;
		private const int ErrorUnsupportedAlgorithm = 88081;

		/// <summary>
		/// Keystream bytes discarded at each InitializeEncryption or InitializeDecryption; zero, as
		/// the int constructor sets it, means none.
		/// </summary>
		protected int FSkipKeyStreamBytes;
		/// <summary>
		/// RC4 state passed by ref to every cipher call, so each encrypt, decrypt or skip advances
		/// the keystream for the next call.
		/// </summary>
		protected TRC4Context FContext;

		protected override void SetKeyMaterial(TElCustomCryptoKey Material)
		{
			// The key must be a byte array of 1 to 32 bytes: a 16-byte key passes, while a null
			// value, an empty array or a 33-byte array throws before the base class stores
			// anything.
			if ((Material.Value as byte[]) == null || ((Material.Value as byte[]) as byte[]).Length < 1 || ((Material.Value as byte[]) as byte[]).Length > 32)
				throw new EElSymmetricCryptoError(ErrorInvalidKeyMaterial, "Invalid key material");
			base.SetKeyMaterial(Material);
		}

		protected override void EncryptStreamBlock(byte[] Buffer, int Index, ref byte[] OutBuffer, int OutIndex, int Size)
		{
			byte[] Src = null;
			byte[] Dest = null;
			try
			{
				// Encrypt takes whole arrays with no offset, so the input is copied to offset 0 of
				// a Size-byte scratch array and the result is then copied out to OutIndex.
				SBUtils.__Global.SetLength(ref Src, Size);
				SBUtils.__Global.SetLength(ref Dest, Size);
				SBUtils.__Global.SBMove(Buffer, Index, Src, 0, Size);
				SBRC4.__Global.Encrypt(ref FContext, Src, ref Dest, (uint)Size);
				SBUtils.__Global.SBMove(Dest , 0, OutBuffer, OutIndex, Size);
			}
			finally
			{
				// Scratch arrays are released even if the cipher call throws.
				SBUtils.__Global.ReleaseArrays(ref Src, ref Dest);
			}
		}

		protected override void DecryptStreamBlock(byte[] Buffer, int Index, ref byte[] OutBuffer, int OutIndex, int Size)
		{
			byte[] Src = null;
			byte[] Dest = null;
			try
			{
				// With any non-zero offset the data goes through scratch arrays, as in
				// EncryptStreamBlock; with both offsets at zero, Buffer and OutBuffer are handed
				// to Decrypt directly and the copies are skipped.
				if (Index != 0 || OutIndex != 0)
				{
					SBUtils.__Global.SetLength(ref Src, Size);
					SBUtils.__Global.SetLength(ref Dest, Size);
					SBUtils.__Global.SBMove(Buffer, Index, Src, 0, Size);
					SBRC4.__Global.Decrypt(ref FContext, Src, ref Dest, (uint)Size);
					SBUtils.__Global.SBMove(Dest , 0, OutBuffer, OutIndex, Size);
				}
				else
				{
					SBRC4.__Global.Decrypt(ref FContext, Buffer, ref OutBuffer, (uint)Size);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref Src, ref Dest);
			}
		}

		protected override void ExpandKeyForEncryption()
		{
			// Initializing FContext from the key restarts the keystream at its first byte, so an
			// encryptor and a decryptor keyed alike stay in step.
			SBRC4.__Global.Initialize(ref FContext, FKeyMaterial.Value as byte[]);
		}

		protected override void ExpandKeyForDecryption()
		{
			SBRC4.__Global.Initialize(ref FContext, FKeyMaterial.Value as byte[]);
		}

		protected internal static bool StreamCipher()
		{
			return TElBuiltInRC4SymmetricCrypto.MetaClass.fInstance.StreamCipher();
		}

		protected internal static bool IsAlgorithmSupported(int AlgID)
		{
			return TElBuiltInRC4SymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgID);
		}

		protected internal static bool IsAlgorithmSupported(int AlgID, int MacAlgID)
		{
			return TElBuiltInRC4SymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgID, MacAlgID);
		}

		protected internal static bool IsAlgorithmSupported(byte[] AlgOID)
		{
			return TElBuiltInRC4SymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgOID);
		}

		protected internal static void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
		{
			TElBuiltInRC4SymmetricCrypto.MetaClass.fInstance.GetDefaultKeyAndBlockLengths(AlgID, ref KeyLen, ref BlockLen);
		}

		protected internal static void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
		{
			TElBuiltInRC4SymmetricCrypto.MetaClass.fInstance.GetDefaultKeyAndBlockLengths(OID, ref KeyLen, ref BlockLen);
		}

		/// <summary>
		/// This constructor creates an instance of the TElBuiltInRC4SymmetricCrypto
		/// class configured for the given algorithm and mode. Only the default mode
		/// is accepted.
		/// </summary>
		public  TElBuiltInRC4SymmetricCrypto(int AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
		{
			// A non-default mode throws ErrorInvalidCipherMode, and any ID other than AlgorithmRC4
			// throws ErrorUnsupportedAlgorithm with that ID in the message.
			if (AlgID == AlgorithmRC4)
			{
				if (Mode != TSBBuiltInSymmetricCryptoMode.cmDefault)
					throw new EElSymmetricCryptoError(ErrorInvalidCipherMode, "Invalid cipher mode of operation");
				FBlockSize = 1;
				FSkipKeyStreamBytes = 0;
			}
			else
				throw new EElSymmetricCryptoError(ErrorUnsupportedAlgorithm, "Unsupported algorithm ({0})", AlgID);
		}

		/// <summary>
		/// This constructor creates an instance of the TElBuiltInRC4SymmetricCrypto
		/// class configured for the given algorithm OID and mode. Only the default mode
		/// is accepted.
		/// </summary>
		public  TElBuiltInRC4SymmetricCrypto(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(AlgOID, Mode)
		{
			// The OID must match SB_OID_RC4 by content; on success it is kept in FOID.
			if (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_RC4))
			{
				if ( (!(Mode == TSBBuiltInSymmetricCryptoMode.cmDefault)) )
					throw new EElSymmetricCryptoError(ErrorInvalidCipherMode, "Invalid cipher mode of operation");
				FOID = AlgOID;
			}
			else
				throw new EElSymmetricCryptoError(ErrorUnsupportedAlgorithm, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
		}

		/// <summary>
		/// This constructor creates an instance of the
		/// TElBuiltInRC4SymmetricCrypto class configured for RC4 and the given mode.
		/// Mode is set to cmDefault by default.
		/// </summary>
		public  TElBuiltInRC4SymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : this(AlgorithmRC4, Mode)
		{
		}

		public override void InitializeEncryption()
		{
			byte[] Src = null;
			byte[] Dest = null;
			// The skip follows the base step, so the discarded bytes come from FContext as that
			// step leaves it.
			base.InitializeEncryption();
			// Runs the cipher over a scratch buffer of FSkipKeyStreamBytes bytes and throws the
			// output away; with 256, the first data byte is combined with keystream byte 257.
			if (FSkipKeyStreamBytes > 0)
			{
				try
				{
					SBUtils.__Global.SetLength(ref Src, FSkipKeyStreamBytes);
					SBUtils.__Global.SetLength(ref Dest, FSkipKeyStreamBytes);
					SBRC4.__Global.Encrypt(ref FContext, Src, ref Dest, (uint)FSkipKeyStreamBytes);
				}
				finally
				{
					SBUtils.__Global.ReleaseArrays(ref Src, ref Dest);
				}
			}
		}

		public override void InitializeDecryption()
		{
			byte[] Src = null;
			byte[] Dest = null;
			base.InitializeDecryption();
			if (FSkipKeyStreamBytes > 0)
			{
				try
				{
					SBUtils.__Global.SetLength(ref Src, FSkipKeyStreamBytes);
					SBUtils.__Global.SetLength(ref Dest, FSkipKeyStreamBytes);
					// Decryption skips the same count, so both sides with equal settings start at
					// the same keystream position.
					SBRC4.__Global.Decrypt(ref FContext, Src, ref Dest, (uint)FSkipKeyStreamBytes);
				}
				finally
				{
					SBUtils.__Global.ReleaseArrays(ref Src, ref Dest);
				}
			}
		}

		/// <summary>
		/// The field is read only by the two Initialize methods, so a new value takes effect at the
		/// next initialization.
		/// </summary>
		public int SkipKeystreamBytes
		{
			get { return FSkipKeyStreamBytes; }set { FSkipKeyStreamBytes = value; }
		}

		public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
		{
			return TElBuiltInRC4SymmetricCrypto.MetaClass.fInstance;
		}

		// Meta class for the TElBuiltInRC4SymmetricCrypto class
		public new class MetaClass : TElBuiltInSymmetricCrypto.MetaClass
		{
			internal static readonly TElBuiltInRC4SymmetricCrypto.MetaClass fInstance;

			static  MetaClass()
			{
				fInstance = new TElBuiltInRC4SymmetricCrypto.MetaClass();
			}

			public MetaClass() : base()
			{
			}

			public static TElBuiltInRC4SymmetricCrypto.MetaClass Instance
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
					return typeof(TElBuiltInRC4SymmetricCrypto);
				}
			}

			protected internal override bool StreamCipher()
			{
				return true;
			}

			protected internal override bool IsAlgorithmSupported(int AlgID)
			{
				bool l;
				if (AlgID == AlgorithmRC4)
					l = true;
				else
					l = false;
				return l;
			}

			/// <summary>
			/// The MAC algorithm plays no part; only AlgID decides.
			/// </summary>
			protected internal override bool IsAlgorithmSupported(int AlgID, int MacAlgID)
			{
				bool l;
				if (AlgID == AlgorithmRC4) l = true;
				else l = false;
				return l;
			}

			protected internal override bool IsAlgorithmSupported(byte[] AlgOID)
			{
				bool l;
				if (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_RC4)) l = true;
				else l = false;
				return l;
			}

			protected internal override void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
			{
				// Defaults are a 16-byte key, inside the 1 to 32 range SetKeyMaterial accepts, and
				// a block length of zero, whatever ID is passed.
				KeyLen = 16;
				BlockLen = 0;
			}

			protected internal override void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
			{
				KeyLen = 16;
				BlockLen = 0;
			}

			/// <summary>
			/// These go through the validating constructors, so an unsupported ID, OID or mode
			/// throws instead of returning null.
			/// </summary>
			public override object @new(int AlgID, TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInRC4SymmetricCrypto(AlgID, Mode);
			}

			public override object @new(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInRC4SymmetricCrypto(AlgOID, Mode);
			}

			public override object @new(TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInRC4SymmetricCrypto(Mode);
			}
		}
	}
}
