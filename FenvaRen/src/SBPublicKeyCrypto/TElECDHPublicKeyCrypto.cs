/*
 * Runs ECDH through a crypto provider, using the base class's Init, Update and Final steps for
 * both the encrypt and decrypt directions. Init checks the key material, asks
 * GetSuitableCryptoProvider for a provider that handles algorithm 29705, and keeps the context it
 * opens in FContext. Each Update feeds input to that context and appends the provider's output to
 * FSpool. Final appends the last output, passes the whole spool to WriteToOutput and releases the
 * context. Calls must come as Init, any number of Updates, then one Final, because the spool and
 * the context are shared by all calls on an instance. The nested MetaClass supplies the name, the
 * supported-algorithm checks and the factory methods.
 */
using System;
using SBUtils;
using SBCryptoProv;
using System.Runtime.InteropServices;
using SBPublicKeyCrypto;

namespace SBPublicKeyCrypto
{
	[SBTypes.PopulateAsyncMethods(true)]
	[ComVisible(true)]
	public partial class TElECDHPublicKeyCrypto : TElPublicKeyCrypto
	{
		/// <summary>
		/// Holds all output produced since the last Init. Update calls only add to it, and nothing
		/// reaches the output until Final writes the whole buffer at once.
		/// </summary>
		protected internal byte[] FSpool;
		/// <summary>
		/// Starts an encryption. Material that is missing, or that has no public key, is rejected
		/// before any provider is asked for anything. The spool is emptied so that output left over
		/// from an earlier operation is not written again.
		/// </summary>
		protected internal override void EncryptInit()
		{
			if (FKeyMaterial == null)
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			if (!FKeyMaterial.PublicKey)
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}

			// Clear the buffer
			SBUtils.__Global.SetLength(ref FSpool, 0);

			// The parameters object exists only to pass context settings to the provider. The
			// finally block frees it even when provider lookup or EncryptInit throws.
			TElCPParameters lCryptoParams = new TElCPParameters();
			try
			{
				AdjustContextProps(lCryptoParams);
				// FContext is replaced here, and every later Update or Final reaches the provider
				// through it. Calling Update before Init therefore fails on a null context.
				FContext = GetSuitableCryptoProvider(TSBPublicKeyOperation.pkoEncrypt, 29705, lCryptoParams).EncryptInit(29705, 0,
					FKeyMaterial.FCryptoKey, lCryptoParams, null, null);
			}
			finally
			{
				object lParamsObj = lCryptoParams;
				SBUtils.__Global.FreeAndNil(ref lParamsObj);
			}
		}

		/// <summary>
		/// Uses two passes because the provider first reports how many bytes it needs. The first
		/// call, made with a null buffer and size 0, only fills tempSize. The spool is then grown
		/// by that amount, the real call writes at the old end, and the spool is trimmed to the
		/// count actually written. Example: with 10 bytes already spooled, a request for 65 makes
		/// the spool 75 bytes; if 65 are written, it stays at 75.
		/// </summary>
		protected internal override void EncryptUpdate(byte[] Buffer, int Index, int Size)
		{
			byte[] eub = null;
			// Invoke the cryptographic context directly.
			// Get the output buffer size (first, for precalling it doesn't matter how big it is)
			TElCustomCryptoProvider prov = FContext.CryptoProvider;
			int tempSize = 0;
			prov.EncryptUpdate(FContext, Buffer, Index, Size, ref eub, 0, ref tempSize, null, null, null);
			// Resize the spool
			int retPos = (FSpool != null) ? FSpool.Length : 0;
			SBUtils.__Global.SetLength(ref FSpool, (retPos + tempSize));
			// Invoke with a real buffer
			prov.EncryptUpdate(FContext, Buffer, Index, Size, ref FSpool, retPos, ref tempSize, null, null, null);
			// Finalize the buffer size
			SBUtils.__Global.SetLength(ref FSpool, (retPos + tempSize));
		}

		/// <summary>
		/// Finishes the operation with the same two-pass append as Update. It then emits the entire
		/// spool and releases the context. A further Update or Final needs a new Init first.
		/// </summary>
		protected internal override void EncryptFinal()
		{
			byte[] buf = null;

			// Invoke the cryptographic context directly.
			// Get the output buffer size (first, for precalling it doesn't matter how big it is)
			TElCustomCryptoProvider prov = FContext.CryptoProvider;

			int tempSize = 0;
			prov.EncryptFinal(FContext, ref buf, 0, ref tempSize, null, null, null);
			// Resize the spool
			int retPos = (FSpool != null) ? FSpool.Length : 0;
			SBUtils.__Global.SetLength(ref FSpool, (tempSize + retPos));
			// Invoke with a real buffer
			prov.EncryptFinal(FContext, ref FSpool, retPos, ref tempSize, null, null, null);
			// Finalize the buffer size
			SBUtils.__Global.SetLength(ref FSpool, (tempSize + retPos));

			// When the spool is null, a length of 0 is passed, so nothing is written.
			WriteToOutput(FSpool, 0, (FSpool != null) ? FSpool.Length : 0);

			// Releasing through ref clears FContext, which ends this operation.
			FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
		}

		/// <summary>
		/// Starts a decryption. Unlike EncryptInit, it checks only that material is present, not
		/// that it holds a public key. The spool is cleared and the parameters object is freed in
		/// the same way.
		/// </summary>
		protected internal override void DecryptInit()
		{
			if (FKeyMaterial == null)
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}

			// Clear the buffer
			SBUtils.__Global.SetLength(ref FSpool, 0);

			TElCPParameters lCryptoParams = new TElCPParameters();
			try
			{
				AdjustContextProps(lCryptoParams);
				FContext = GetSuitableCryptoProvider(TSBPublicKeyOperation.pkoDecrypt, 29705, lCryptoParams).DecryptInit(29705, 0,
					FKeyMaterial.FCryptoKey, lCryptoParams, null, null);
			}
			finally
			{
				object lParamsObj = lCryptoParams;
				SBUtils.__Global.FreeAndNil(ref lParamsObj);
			}
		}

		/// <summary>
		/// Works like EncryptUpdate, with a size query, growth of the spool, a real write at the
		/// old end, and a trim to the written count. It calls the provider's decrypt entry points
		/// instead.
		/// </summary>
		protected internal override void DecryptUpdate(byte[] Buffer, int Index, int Size)
		{
			byte[] eub = null;
			// Invoke the cryptographic context directly.
			// Get the output buffer size (first, for precalling it doesn't matter how big it is)
			TElCustomCryptoProvider prov = FContext.CryptoProvider;
			int tempSize = 0;
			prov.DecryptUpdate(FContext, Buffer, Index, Size, ref eub, 0, ref tempSize, null, null, null);
			// Resize the spool
			int retPos = (FSpool != null) ? FSpool.Length : 0;
			SBUtils.__Global.SetLength(ref FSpool, (retPos + tempSize));
			// Invoke with a real buffer
			prov.DecryptUpdate(FContext, Buffer, Index, Size, ref FSpool, retPos, ref tempSize, null, null, null);
			// Finalize the buffer size
			SBUtils.__Global.SetLength(ref FSpool, (retPos + tempSize));
		}

		/// <summary>
		/// Mirrors EncryptFinal: it appends the final provider output, writes the whole spool and
		/// releases FContext.
		/// </summary>
		protected internal override void DecryptFinal()
		{
			byte[] buf = null;

			// Invoke the cryptographic context directly.
			// Get the output buffer size (first, for precalling it doesn't matter how big it is)
			TElCustomCryptoProvider prov = FContext.CryptoProvider;

			int tempSize = 0;
			prov.DecryptFinal(FContext, ref buf, 0, ref tempSize, null, null, null);
			// Resize the spool
			int retPos = (FSpool != null) ? FSpool.Length : 0;
			SBUtils.__Global.SetLength(ref FSpool, (tempSize + retPos));
			// Invoke with a real buffer
			prov.DecryptFinal(FContext, ref FSpool, retPos, ref tempSize, null, null, null);
			// Finalize the buffer size
			SBUtils.__Global.SetLength(ref FSpool, (tempSize + retPos));

			WriteToOutput(FSpool, 0, (FSpool != null) ? FSpool.Length : 0);

			FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
		}

		/// <summary>
		/// These static helpers forward to the singleton MetaClass, so they answer the same way as
		/// the class-level checks.
		/// </summary>
		protected internal static bool IsAlgorithmSupported(int Alg)
		{
			return MetaClass.fInstance.IsAlgorithmSupported(Alg);
		}

		protected internal static bool IsAlgorithmSupported(byte[] OID)
		{
			return MetaClass.fInstance.IsAlgorithmSupported(OID);
		}

		protected internal static string GetName()
		{
			return MetaClass.fInstance.GetName();
		}

		protected internal static string GetDescription()
		{
			return MetaClass.fInstance.GetDescription();
		}

		protected internal override bool GetSupportsEncryption()
		{
			return true;
		}

		protected internal override bool GetSupportsSigning()
		{
			return false;
		}

		/// <summary>
		/// While an operation is in progress, the call is ignored and the current material is kept.
		/// Otherwise only EC key material is accepted.
		/// </summary>
		protected internal override void SetKeyMaterial(TElPublicKeyMaterial Material)
		{
			if (FBusy)
			{
				return;
			}
			if (!(Material is TElECKeyMaterial))
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			FKeyMaterial = Material;
		}

		/// <summary>
		/// Uses the default provider of the global default manager.
		/// </summary>
		public TElECDHPublicKeyCrypto() : this((SBCryptoProv.TElCustomCryptoProvider)null)
		{
		}

		public TElECDHPublicKeyCrypto(TElCustomCryptoProvider CryptoProvider) :
			base(CryptoProvider)
		{
		}
		/// <summary>
		/// ECDH has one algorithm, so the OID and algorithm forms only pick the provider.
		/// </summary>
		public TElECDHPublicKeyCrypto(byte[] OID, TElCustomCryptoProvider CryptoProvider) :
			this(CryptoProvider)
		{
		}
		/// <summary>
		/// The algorithm value, like the OID in the overloads around it, is not stored. Only the
		/// provider and manager arguments are used.
		/// </summary>
		public TElECDHPublicKeyCrypto(int Alg, TElCustomCryptoProvider CryptoProvider) :
			this(CryptoProvider)
		{
		}
		public TElECDHPublicKeyCrypto(byte[] OID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) :
			this(Manager, CryptoProvider)
		{
		}
		public TElECDHPublicKeyCrypto(int Alg, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) :
			this(Manager, CryptoProvider)
		{
		}
		public TElECDHPublicKeyCrypto(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) :
			base(Manager, CryptoProvider)
		{
		}
		override public void Destroy()
		{
			base.Destroy();
		}

		/// <summary>
		/// Only checks that the identifier is an EC identifier. It reads nothing from it and throws
		/// for any other kind.
		/// </summary>
		public override void LoadParameters(SBAlgorithmIdentifier.TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			if (!(AlgorithmIdentifier is SBAlgorithmIdentifier.TElECAlgorithmIdentifier))
			{
				throw new EElPublicKeyCryptoError("Invalid algorithm identifier");
			}

		}

		/// <summary>
		/// Also only checks the identifier type. It writes nothing into the identifier.
		/// </summary>
		public override void SaveParameters(SBAlgorithmIdentifier.TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			if (!(AlgorithmIdentifier is SBAlgorithmIdentifier.TElECAlgorithmIdentifier))
			{
				throw new EElPublicKeyCryptoError("Invalid algorithm identifier");
			}

		}

		/// <summary>
		/// Upper bound of the output: Encrypt gives the uncompressed public point, Decrypt the
		/// shared secret (a field element).
		/// </summary>
		protected internal override int EstimateOutputSize(byte[] InBuffer, int InIndex, int InSize, TSBPublicKeyOperation Operation)
		{
			if (!(FKeyMaterial is TElECKeyMaterial))
				throw new EElPublicKeyCryptoError("Bad key material");
			// Len is the key size in bytes, rounded up, plus one. Example: 256 bits gives
			// (256+7)>>3 = 32, so Len is 33; 521 bits gives 528>>3 = 66, so Len is 67.
			int Len = ((FKeyMaterial.Bits + 7) >> 3) + 1;
			switch (Operation)
			{
				case TSBPublicKeyOperation.pkoEncrypt:
					// Twice Len plus one. For a 256-bit key this is 33*2+1 = 67, and for a 521-bit
					// key it is 135.
					return (Len << 1) + 1;
				case TSBPublicKeyOperation.pkoDecrypt:
					return Len;
				default:
					// Any operation other than encrypt or decrypt throws, including signing, which
					// GetSupportsSigning also reports as false.
					throw new EElPublicKeyCryptoError("Unsupported operation");
			}
		}

		public override TElPublicKeyCrypto.MetaClass GetMetaClass() { return MetaClass.fInstance; }

		/// <summary>
		/// A single shared instance of this MetaClass serves as the class-level descriptor. Both
		/// GetMetaClass and the static helpers above return or use it.
		/// </summary>
		public new class MetaClass : TElPublicKeyCrypto.MetaClass
		{
			internal static readonly MetaClass fInstance = new MetaClass();
			public static new MetaClass Instance { get { return MetaClass.fInstance; } }

			public override Type ActualType { get { return typeof(TElECDHPublicKeyCrypto); } }

			/// <summary>
			/// The integer value 29705 is the only algorithm accepted, the same value Init passes
			/// to the provider.
			/// </summary>
			protected internal override bool IsAlgorithmSupported(int Alg)
			{
				return
					Alg == 29705
					;
			}

			/// <summary>
			/// No OID is reported as supported.
			/// </summary>
			protected internal override bool IsAlgorithmSupported(byte[] OID)
			{
				return
					false
					;
			}

			protected internal override string GetName()
			{
				return "ECDH";
			}

			protected internal override string GetDescription()
			{
				return "Implements base ECDH key exchange functionality";
			}

			/// <summary>
			/// Each factory overload calls the matching constructor, so the OID and algorithm
			/// arguments are ignored here as well.
			/// </summary>
			public override object @new(TElCustomCryptoProvider CryptoProvider)
			{
				return new TElECDHPublicKeyCrypto(CryptoProvider);
			}
			public override object @new(byte[] OID, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElECDHPublicKeyCrypto(OID, CryptoProvider);
			}
			public override object @new(int Alg, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElECDHPublicKeyCrypto(Alg, CryptoProvider);
			}
			public override object @new(byte[] OID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElECDHPublicKeyCrypto(OID, Manager, CryptoProvider);
			}
			public override object @new(int Alg, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElECDHPublicKeyCrypto(Alg, Manager, CryptoProvider);
			}
			public override object @new(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElECDHPublicKeyCrypto(Manager, CryptoProvider);
			}
			public override object @new() { return new TElECDHPublicKeyCrypto(); }
		}
	}
}
