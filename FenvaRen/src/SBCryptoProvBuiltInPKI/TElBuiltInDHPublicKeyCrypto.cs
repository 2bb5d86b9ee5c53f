/*
 * Performs Diffie-Hellman modular exponentiation inside the built-in public key crypto framework.
 * It refuses signing and accepts only key material whose algorithm is 29703. Callers run an Init,
 * Update, Final sequence. Init checks the key and clears FSpool, each Update appends input bytes
 * to it, and Final turns the spool into the exponent, or uses the key's X value when nothing was
 * spooled. Encryption raises the key's G to that exponent modulo P, decryption raises the peer's
 * Y, and the result goes to WriteToOutput. The nested MetaClass singleton answers the static name,
 * description and algorithm queries and creates instances.
 */
using System;

namespace SBCryptoProvBuiltInPKI
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElBuiltInDHPublicKeyCrypto : TElBuiltInPublicKeyCrypto
	{
		/// <summary>
		/// Holds the input gathered by the Update methods since the last Init. When it is
		/// non-empty, the Final methods use it as the exponent in place of X; Reset empties it and
		/// Destroy releases it.
		/// </summary>
		private byte[] FSpool;

		protected override bool GetSupportsEncryption()
		{
			return true;
		}

		protected override bool GetSupportsSigning()
		{
			return false;
		}

		protected override void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey Material)
		{
			// This is the same value that MetaClass.IsAlgorithmSupported checks, so an instance
			// never holds key material of another algorithm.
			if (Material.Algorithm != 29703)
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
			}
			FKeyMaterial = Material;
		}

		protected internal static bool IsAlgorithmSupported(int Alg)
		{
			// The static queries forward to the MetaClass singleton, so they can be answered
			// without creating an instance.
			return TElBuiltInDHPublicKeyCrypto.MetaClass.fInstance.IsAlgorithmSupported(Alg);
		}

		protected internal static bool IsAlgorithmSupported(byte[] OID)
		{
			return TElBuiltInDHPublicKeyCrypto.MetaClass.fInstance.IsAlgorithmSupported(OID);
		}

		protected internal static string GetName()
		{
			return TElBuiltInDHPublicKeyCrypto.MetaClass.fInstance.GetName();
		}

		protected internal static string GetDescription()
		{
			return TElBuiltInDHPublicKeyCrypto.MetaClass.fInstance.GetDescription();
		}

		protected override void WriteToOutput(byte[] Buffer, int Index, int Size)
		{
			base.WriteToOutput(Buffer, Index, Size);
		}

		protected override void Reset()
		{
			base.Reset();
			// Clearing the spool stops bytes from an earlier operation from becoming the exponent
			// of the next Final call.
			SBUtils.__Global.SetLength(ref FSpool, 0);
		}

		public TElBuiltInDHPublicKeyCrypto(byte[] OID)
		{
		}

		public TElBuiltInDHPublicKeyCrypto(int Alg)
		{
		}

		public TElBuiltInDHPublicKeyCrypto()
		{
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FSpool);
			base.Destroy();
		}

		public override void EncryptInit()
		{
			if (FKeyMaterial == null)
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
			}
			// Encryption needs public key material, while DecryptInit requires IsSecret instead.
			if (!FKeyMaterial.IsPublic)
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
			}
			SBUtils.__Global.SetLength(ref FSpool, 0);
		}

		public override void EncryptUpdate(byte[] Buffer, int Index, int Size)
		{
			// Grows the spool by Size and copies that many bytes from Buffer at Index onto its
			// end, so Update calls concatenate: 10 bytes then 6 bytes leave 16 spooled, and Size 0
			// changes nothing.
			int oldLength = (FSpool == null) ? 0 : FSpool.Length;
			SBUtils.__Global.SetLength(ref FSpool, oldLength + Size);
			SBUtils.__Global.SBMove(Buffer, Index, FSpool, oldLength, Size);
		}

		public override void EncryptFinal()
		{
			byte[] outputBuf = null;
			byte[] emptyBuf = null;
			SBMath.TLInt baseInt, expInt, modInt, resultInt;
			byte[] gBytes = null, xBytes = null, pBytes = null;
			try
			{
				SBUtils.__Global.SetLength(ref emptyBuf, 0);
				SBMath.__Global.LCreate(out baseInt);
				SBMath.__Global.LCreate(out expInt);
				SBMath.__Global.LCreate(out modInt);
				SBMath.__Global.LCreate(out resultInt);
				try
				{
					// G, X and P are read with an empty array as the default, so a missing
					// property becomes a zero-length input to PointerToLInt.
					gBytes = KeyMaterial.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DH_G, SBUtils.__Global.EmptyArray());
					xBytes = KeyMaterial.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DH_X, SBUtils.__Global.EmptyArray());
					pBytes = KeyMaterial.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DH_P, SBUtils.__Global.EmptyArray());
					SBUtils.__Global.PointerToLInt(ref baseInt, gBytes, (gBytes == null) ? 0 : gBytes.Length);
					// Spooled input takes priority over the stored X: with 32 spooled bytes those
					// bytes are the exponent, and with none X is used.
					if (((FSpool == null) ? 0 : FSpool.Length) != 0)
					{
						SBUtils.__Global.PointerToLInt(ref expInt, FSpool, (FSpool == null) ? 0 : FSpool.Length);
					}
					else
					{
						SBUtils.__Global.PointerToLInt(ref expInt, xBytes, (xBytes == null) ? 0 : xBytes.Length);
					}
					SBUtils.__Global.PointerToLInt(ref modInt, pBytes, (pBytes == null) ? 0 : pBytes.Length);
					// Computes G raised to the chosen exponent modulo P into resultInt.
					SBMath.__Global.LMModPower(baseInt, expInt, modInt, ref resultInt, null, null, false);
					// Sizes the buffer at four bytes per element of resultInt. LIntToPointer takes
					// outputSize by reference, so the count passed to WriteToOutput is whatever it
					// leaves there.
					int outputSize = resultInt.Length * 4;
					SBUtils.__Global.SetLength(ref outputBuf, outputSize);
					SBUtils.__Global.LIntToPointer(resultInt, ref outputBuf, ref outputSize);
					WriteToOutput(outputBuf, 0, outputSize);
				}
				finally
				{
					// The big integers are destroyed in this inner finally, so they are freed even
					// when reading properties or exponentiation throws; the outer finally then
					// releases the byte arrays.
					SBMath.__Global.LDestroy(ref baseInt);
					SBMath.__Global.LDestroy(ref expInt);
					SBMath.__Global.LDestroy(ref modInt);
					SBMath.__Global.LDestroy(ref resultInt);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref outputBuf);
				SBUtils.__Global.ReleaseArray(ref emptyBuf);
				SBUtils.__Global.ReleaseArray(ref gBytes);
				SBUtils.__Global.ReleaseArray(ref xBytes);
				SBUtils.__Global.ReleaseArray(ref pBytes);
			}
		}

		public override void DecryptInit()
		{
			if (FKeyMaterial == null)
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
			}
			if (!FKeyMaterial.IsSecret)
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
			}
			SBUtils.__Global.SetLength(ref FSpool, 0);
		}

		public override void DecryptUpdate(byte[] Buffer, int Index, int Size)
		{
			int oldLength = (FSpool == null) ? 0 : FSpool.Length;
			SBUtils.__Global.SetLength(ref FSpool, oldLength + Size);
			SBUtils.__Global.SBMove(Buffer, Index, FSpool, oldLength, Size);
		}

		public override void DecryptFinal()
		{
			byte[] outputBuf = null;
			byte[] emptyBuf = null;
			byte[] xBytes = null;
			SBMath.TLInt peerInt, expInt, modInt, resultInt;
			byte[] pBytes = null, peerYBytes = null;
			try
			{
				SBUtils.__Global.SetLength(ref emptyBuf, 0);
				SBMath.__Global.LCreate(out peerInt);
				SBMath.__Global.LCreate(out expInt);
				SBMath.__Global.LCreate(out modInt);
				SBMath.__Global.LCreate(out resultInt);
				try
				{
					pBytes = KeyMaterial.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DH_P, SBUtils.__Global.EmptyArray());
					// Decryption uses the peer's value PEER_Y as the base where encryption uses G,
					// giving PEER_Y to the exponent modulo P.
					peerYBytes = KeyMaterial.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DH_PEER_Y, SBUtils.__Global.EmptyArray());
					SBUtils.__Global.PointerToLInt(ref peerInt, peerYBytes, (peerYBytes == null) ? 0 : peerYBytes.Length);
					if (((FSpool == null) ? 0 : FSpool.Length) != 0)
					{
						SBUtils.__Global.PointerToLInt(ref expInt, FSpool, (FSpool == null) ? 0 : FSpool.Length);
					}
					else
					{
						// X is fetched only in this branch, which is why xBytes starts null and is
						// released in the outer finally either way.
						xBytes = KeyMaterial.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_DH_X, SBUtils.__Global.EmptyArray());
						SBUtils.__Global.PointerToLInt(ref expInt, xBytes, (xBytes == null) ? 0 : xBytes.Length);
					}
					SBUtils.__Global.PointerToLInt(ref modInt, pBytes, (pBytes == null) ? 0 : pBytes.Length);
					SBMath.__Global.LMModPower(peerInt, expInt, modInt, ref resultInt, null, null, false);
					int outputSize = resultInt.Length * 4;
					SBUtils.__Global.SetLength(ref outputBuf, outputSize);
					SBUtils.__Global.LIntToPointer(resultInt, ref outputBuf, ref outputSize);
					WriteToOutput(outputBuf, 0, outputSize);
				}
				finally
				{
					SBMath.__Global.LDestroy(ref peerInt);
					SBMath.__Global.LDestroy(ref expInt);
					SBMath.__Global.LDestroy(ref modInt);
					SBMath.__Global.LDestroy(ref resultInt);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref outputBuf);
				SBUtils.__Global.ReleaseArray(ref emptyBuf);
				SBUtils.__Global.ReleaseArray(ref pBytes);
				SBUtils.__Global.ReleaseArray(ref peerYBytes);
				SBUtils.__Global.ReleaseArray(ref xBytes);
			}
		}

		public override long EstimateOutputSize(byte[] InBuffer, long InIndex, long InSize, TSBBuiltInPublicKeyOperation Operation)
		{
			// Bits become bytes by a right shift of three, dropping any remainder: 2048 bits gives
			// 256, and 2047 gives 255.
			int keySize = KeyMaterial.Bits >> 3;
			// Signing operations are refused before the algorithm check, so they fail with "Not a
			// signing algorithm" even when the key material is also wrong.
			if (Operation == TSBBuiltInPublicKeyOperation.pkoVerify || Operation == TSBBuiltInPublicKeyOperation.pkoSign)
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Not a signing algorithm");
			}
			if (KeyMaterial.Algorithm != 29703)
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
			}
			// Input longer than the key size in bytes is refused. Otherwise the estimate is always
			// the key size, whatever InSize is.
			if ((Operation == TSBBuiltInPublicKeyOperation.pkoEncrypt || Operation == TSBBuiltInPublicKeyOperation.pkoDecrypt) && InSize > keySize)
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Input too long");
			}
			return keySize;
		}

		public override TElBuiltInPublicKeyCrypto.MetaClass GetMetaClass()
		{
			return TElBuiltInDHPublicKeyCrypto.MetaClass.fInstance;
		}

		public class MetaClass : TElBuiltInPublicKeyCrypto.MetaClass
		{
			/// <summary>
			/// One shared instance, used by GetMetaClass, the Instance property and the class's
			/// static query methods.
			/// </summary>
			internal static readonly TElBuiltInDHPublicKeyCrypto.MetaClass fInstance = new TElBuiltInDHPublicKeyCrypto.MetaClass();

			public MetaClass()
			{
			}

			public static TElBuiltInDHPublicKeyCrypto.MetaClass Instance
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
					return typeof(TElBuiltInDHPublicKeyCrypto);
				}
			}

			protected internal override bool IsAlgorithmSupported(int Alg)
			{
				return Alg == 29703;
			}

			protected internal override bool IsAlgorithmSupported(byte[] OID)
			{
				// No OID is recognized, so only the integer form of the algorithm check can
				// succeed.
				return false;
			}

			protected internal override string GetName()
			{
				return "DH";
			}

			protected internal override string GetDescription()
			{
				return "Implements Diffie-Hellman key exchange algorithm";
			}

			public override object @new(byte[] OID)
			{
				return new TElBuiltInDHPublicKeyCrypto(OID);
			}

			public override object @new(int Alg)
			{
				return new TElBuiltInDHPublicKeyCrypto(Alg);
			}

			public override object @new()
			{
				return new TElBuiltInDHPublicKeyCrypto();
			}
		}
	}
}
