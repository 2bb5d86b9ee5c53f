/*
 * Implements a pass-through symmetric cipher: encrypting or decrypting copies Size bytes from the
 * input buffer to the output buffer unchanged, and key expansion does nothing. Instances report a
 * zero key size and a one-byte block size. A nested MetaClass singleton is built once in its
 * static constructor. It answers whether an algorithm ID or OID is this one, gives default lengths
 * and creates instances. The static helpers on the outer class and GetMetaClass both route to that
 * singleton.
 */
using System;
using SBUtils;
using SBConstants;
using SBCryptoProv;
using SBMath;
using SBCryptoProvBuiltIn;

using SBCryptoProvBuiltInSym;


namespace SBCryptoProvBuiltInSym
{
	//
	// Identity (pass-through) symmetric cipher implementation: data is copied
	// unchanged.
	//
	
	[System.Runtime.InteropServices.ComVisible(true)]public class TElBuiltInIdentitySymmetricCrypto : TElBuiltInSymmetricCrypto
	{
		/// <summary>
		/// Algorithm ID matched by the MetaClass IsAlgorithmSupported overloads; any other ID is
		/// reported unsupported.
		/// </summary>
		private const int AlgorithmIdentity = 28682;

		protected override void SetKeyMaterial(TElCustomCryptoKey Material)
		{
			// The key is stored as given with no length or content check, since neither the copy
			// nor the empty key expansion reads it.
			FKeyMaterial = Material;
		}

		protected override void EncryptStreamBlock(byte[] Buffer, int Index, ref byte[] OutBuffer, int OutIndex, int Size)
		{
			// Output equals input, so encryption and decryption are the same copy and a round trip
			// returns the original bytes.
			SBUtils.__Global.SBMove(Buffer, Index, OutBuffer, OutIndex, Size);
		}

		protected override void DecryptStreamBlock(byte[] Buffer, int Index, ref byte[] OutBuffer, int OutIndex, int Size)
		{
			SBUtils.__Global.SBMove(Buffer, Index, OutBuffer, OutIndex, Size);
		}

		protected override void ExpandKeyForEncryption()
		{
			// doing nothing here
		}

		protected override void ExpandKeyForDecryption()
		{
			// doing nothing here
		}

		/// <summary>
		/// These static entry points forward to the MetaClass singleton, so class-level queries and
		/// queries made through GetMetaClass give the same answers.
		/// </summary>
		protected internal static bool StreamCipher()
		{
			return TElBuiltInIdentitySymmetricCrypto.MetaClass.fInstance.StreamCipher();
		}

		protected internal static bool IsAlgorithmSupported(int AlgID)
		{
			return TElBuiltInIdentitySymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgID);
		}

		protected internal static bool IsAlgorithmSupported(int AlgID, int MacAlgID)
		{
			return TElBuiltInIdentitySymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgID, MacAlgID);
		}

		protected internal static bool IsAlgorithmSupported(byte[] AlgOID)
		{
			return TElBuiltInIdentitySymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgOID);
		}

		protected internal static void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
		{
			TElBuiltInIdentitySymmetricCrypto.MetaClass.fInstance.GetDefaultKeyAndBlockLengths(AlgID, ref KeyLen, ref BlockLen);
		}

		protected internal static void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
		{
			TElBuiltInIdentitySymmetricCrypto.MetaClass.fInstance.GetDefaultKeyAndBlockLengths(OID, ref KeyLen, ref BlockLen);
		}

		/// <summary>
		/// This constructor creates an instance of the TElBuiltInIdentitySymmetricCrypto
		/// class configured for the given mode.
		/// </summary>
		public  TElBuiltInIdentitySymmetricCrypto(int AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
		{
			// Key size zero and block size one describe a keyless cipher that works in single-byte
			// units.
			FKeySize = 0;
			FBlockSize = 1;
		}

		/// <summary>
		/// This constructor creates an instance of the TElBuiltInIdentitySymmetricCrypto
		/// class configured for the given mode.
		/// </summary>
		public  TElBuiltInIdentitySymmetricCrypto(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
		{
			FKeySize = 0;
			FBlockSize = 1;
		}

		/// <summary>
		/// This constructor creates an instance of the
		/// TElBuiltInIdentitySymmetricCrypto class configured for the given mode.
		/// Mode is set to cmDefault by default.
		/// </summary>
		public  TElBuiltInIdentitySymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
		{
			FKeySize = 0;
			FBlockSize = 1;
		}

		public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
		{
			return TElBuiltInIdentitySymmetricCrypto.MetaClass.fInstance;
		}

		// Meta class for the TElBuiltInIdentitySymmetricCrypto class
		public new class MetaClass : TElBuiltInSymmetricCrypto.MetaClass
		{
			/// <summary>
			/// Single shared instance, created by the static constructor before first use and
			/// returned by both Instance and GetMetaClass.
			/// </summary>
			internal static readonly TElBuiltInIdentitySymmetricCrypto.MetaClass fInstance;

			static  MetaClass()
			{
				fInstance = new TElBuiltInIdentitySymmetricCrypto.MetaClass();
			}

			public MetaClass() : base()
			{
			}

			public static TElBuiltInIdentitySymmetricCrypto.MetaClass Instance
				
				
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
					return typeof(TElBuiltInIdentitySymmetricCrypto);
				}
			}

			protected internal override bool StreamCipher()
			{
				return true;
			}

			protected internal override bool IsAlgorithmSupported(int AlgID)
			{
				return AlgID == AlgorithmIdentity;
			}

			protected internal override bool IsAlgorithmSupported(int AlgID, int MacAlgID)
			{
				// MacAlgID plays no part; the answer depends only on AlgID.
				return AlgID == AlgorithmIdentity;
			}

			protected internal override bool IsAlgorithmSupported(byte[] AlgOID)
			{
				bool l;
				// Matches only when the OID bytes equal SB_OID_IDENTITY by content.
				l = SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_IDENTITY);
				return l;
			}

			protected internal override void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
			{
				// Both defaults are zero whatever AlgID is passed.
				KeyLen = 0;
				BlockLen = 0;
			}

			protected internal override void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
			{
				KeyLen = 0;
				BlockLen = 0;
			}

			/// <summary>
			/// Hook used by the factory after IsAlgorithmSupported returns true, to build a
			/// configured instance.
			/// </summary>
			public override object @new(int AlgID, TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInIdentitySymmetricCrypto(AlgID, Mode);
			}

			public override object @new(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInIdentitySymmetricCrypto(AlgOID, Mode);
			}

			public override object @new(TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInIdentitySymmetricCrypto(Mode);
			}
		}
		
	}
}
