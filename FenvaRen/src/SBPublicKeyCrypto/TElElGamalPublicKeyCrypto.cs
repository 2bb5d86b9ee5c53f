/*
 * Runs Elgamal signing, encryption, decryption and verification through a crypto provider, and
 * collects each operation's output in FSpool. Every operation follows the same order: Init, then
 * any number of Update calls, then Final. Init checks the key material, empties FSpool and opens a
 * provider context under algorithm constant 29699, with the hash OID added by AdjustContextProps.
 * Each Update and Final appends provider output to FSpool, and Final writes the spool out (or, for
 * verification, turns the provider's code into a result) and releases the context. EncodeResult
 * and DecodeResult convert between two value buffers and one encoded blob, and the nested
 * MetaClass singleton answers the static queries and builds instances.
 */
using System;


using SBStrUtils;
using SBUtils;
using SBTypes;
using SBCryptoProv;
using SBConstants;
using SBElgamal;

namespace SBPublicKeyCrypto
{
	[SBTypes.PopulateAsyncMethods(true)]
	[System.Runtime.InteropServices.ComVisible(true)]
	public partial class TElElGamalPublicKeyCrypto : TElPublicKeyCrypto
	{
		/// <summary>
		/// Output gathered since the last Init. Each Update and Final appends to its end, and
		/// SignFinal, EncryptFinal and DecryptFinal pass the whole of it to WriteToOutput.
		/// </summary>
		protected internal byte[] FSpool;
		/// <summary>
		/// Runs the base adjustments first, then adds the OID of FHashAlg under the hash-algorithm
		/// property. The hash chosen on this object therefore reaches the provider both when a
		/// provider is picked and when its context is opened.
		/// </summary>
		protected internal override void AdjustContextProps(TElCPParameters Params)
		{
			base.AdjustContextProps(Params);
			Params.Add((byte[]) SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM, SBConstants.__Global.GetOIDByHashAlgorithm(FHashAlg), 0);
		}

		protected internal override void SignInit(bool Detached)
		{
			// Signing only requires key material to be present; unlike the other Init methods it
			// does not check here for a public or secret key.
			if (FKeyMaterial == null)
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			// Emptying the spool keeps output from an earlier operation out of this one.
			SBUtils.__Global.SetLength(ref FSpool, 0);
			TElCPParameters Params = new TElCPParameters();
			try
			{
				AdjustContextProps(Params);
				TSBPublicKeyOperation aOperation;
				// A detached signature is requested both in the operation used to pick a provider
				// and in the Detached flag passed to SignInit.
				if (Detached)
				{
					aOperation = TSBPublicKeyOperation.pkoSignDetached;
				}
				else
				{
					aOperation = TSBPublicKeyOperation.pkoSign;
				}
				// The same operation and parameters choose the provider and open the context, and
				// the context is kept in FContext for the Update and Final calls.
				FContext = GetSuitableCryptoProvider(aOperation, 29699, Params).SignInit(29699, FKeyMaterial.FCryptoKey, Detached, Params, (TSBProgressFunc) null, (object) null);
			}
			finally
			{
				// Params is freed in every case, including when provider selection or SignInit
				// throws; FContext is then not assigned.
				Object TempObj = Params;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Params = (TElCPParameters) TempObj;
			}
		}

		protected internal override void SignUpdate(byte[] Buffer, int Index, int Size)
		{
			byte[] Dummy = null;
			TElCustomCryptoProvider Prov = FContext.CryptoProvider;
			int Blobsize = 0;
			// First pass: with no output buffer and a zero size, this call is used to obtain in
			// Blobsize how many bytes the input can produce.
			Prov.SignUpdate(FContext, Buffer, Index, Size, ref Dummy, 0, ref Blobsize, null, null, null);
			int Offs;
			if (FSpool != null)
			{
				Offs = ((System.Array) FSpool).Length;
			}
			else
			{
				Offs = 0;
			}
			// Second pass: FSpool grows by that many bytes, the provider writes from Offs, and the
			// spool is then cut to the count it reports. Example: a 10-byte spool with 32 bytes
			// requested grows to 42; if 20 bytes are written, it ends at 30.
			SBUtils.__Global.SetLength(ref FSpool, Offs + Blobsize);
			Prov.SignUpdate(FContext, Buffer, Index, Size, ref FSpool, Offs, ref Blobsize, null, null, null);
			SBUtils.__Global.SetLength(ref FSpool, Offs + Blobsize);
		}

		protected internal override void SignFinal()
		{
			byte[] Dummy = null;
			TElCustomCryptoProvider Prov = FContext.CryptoProvider;
			int Blobsize = 0;
			// Same two-pass pattern as SignUpdate, here collecting whatever the provider still
			// holds at the end.
			Prov.SignFinal(FContext, ref Dummy, 0, ref Blobsize, null, null, null);
			int Offs;
			if (FSpool != null)
			{
				Offs = ((System.Array) FSpool).Length;
			}
			else
			{
				Offs = 0;
			}
			SBUtils.__Global.SetLength(ref FSpool, Offs + Blobsize);
			Prov.SignFinal(FContext, ref FSpool, Offs, ref Blobsize, null, null, null);
			SBUtils.__Global.SetLength(ref FSpool, Offs + Blobsize);
			// The whole spool, from all Update calls and this final step, is written as the
			// signature. The context is then released, so another signing needs a new SignInit.
			WriteToOutput(FSpool, 0, (FSpool != null) ? ((System.Array) FSpool).Length : 0);
			FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
		}

		protected internal override void EncryptInit()
		{
			if (FKeyMaterial == null)
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			// Encryption needs a key marked public; a secret-only key is rejected with the same
			// message as a missing one.
			if (!FKeyMaterial.PublicKey)
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			SBUtils.__Global.SetLength(ref FSpool, 0);
			TElCPParameters Params = new TElCPParameters();
			try
			{
				AdjustContextProps(Params);
				// Unlike signing there is no detached variant, and pkcoNone is passed as the
				// context option.
				FContext = GetSuitableCryptoProvider(TSBPublicKeyOperation.pkoEncrypt, 29699, Params).EncryptInit(29699, TSBCryptoContextOptions.pkcoNone, FKeyMaterial.FCryptoKey, Params, (TSBProgressFunc) null, (object) null);
			}
			finally
			{
				Object TempObj = Params;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Params = (TElCPParameters) TempObj;
			}
		}

		protected internal override void EncryptUpdate(byte[] Buffer, int Index, int Size)
		{
			byte[] Dummy = null;
			TElCustomCryptoProvider Prov = FContext.CryptoProvider;
			int Blobsize = 0;
			// Ciphertext is spooled with the same size-query-then-write pattern as SignUpdate.
			Prov.EncryptUpdate(FContext, Buffer, Index, Size, ref Dummy, 0, ref Blobsize, null, null, null);
			int Offs;
			if (FSpool != null)
			{
				Offs = ((System.Array) FSpool).Length;
			}
			else
			{
				Offs = 0;
			}
			SBUtils.__Global.SetLength(ref FSpool, Offs + Blobsize);
			Prov.EncryptUpdate(FContext, Buffer, Index, Size, ref FSpool, Offs, ref Blobsize, null, null, null);
			SBUtils.__Global.SetLength(ref FSpool, Offs + Blobsize);
		}

		protected internal override void EncryptFinal()
		{
			byte[] Dummy = null;
			TElCustomCryptoProvider Prov = FContext.CryptoProvider;
			int Blobsize = 0;
			Prov.EncryptFinal(FContext, ref Dummy, 0, ref Blobsize, null, null, null);
			int Offs;
			if (FSpool != null)
			{
				Offs = ((System.Array) FSpool).Length;
			}
			else
			{
				Offs = 0;
			}
			SBUtils.__Global.SetLength(ref FSpool, Offs + Blobsize);
			Prov.EncryptFinal(FContext, ref FSpool, Offs, ref Blobsize, null, null, null);
			SBUtils.__Global.SetLength(ref FSpool, Offs + Blobsize);
			// Ciphertext is only handed on once all input has been processed.
			WriteToOutput(FSpool, 0, (FSpool != null) ? ((System.Array) FSpool).Length : 0);
			FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
		}

		protected internal override void DecryptInit()
		{
			if (FKeyMaterial == null)
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			// Decryption requires the secret key; both failures raise the same error.
			if (!FKeyMaterial.SecretKey)
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			SBUtils.__Global.SetLength(ref FSpool, 0);
			TElCPParameters Params = new TElCPParameters();
			try
			{
				AdjustContextProps(Params);
				FContext = GetSuitableCryptoProvider(TSBPublicKeyOperation.pkoDecrypt, 29699, Params).DecryptInit(29699, TSBCryptoContextOptions.pkcoNone, FKeyMaterial.FCryptoKey, Params, (TSBProgressFunc) null, (object) null);
			}
			finally
			{
				Object TempObj = Params;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Params = (TElCPParameters) TempObj;
			}
		}

		protected internal override void DecryptUpdate(byte[] Buffer, int Index, int Size)
		{
			byte[] Dummy = null;
			TElCustomCryptoProvider Prov = FContext.CryptoProvider;
			int Blobsize = 0;
			Prov.DecryptUpdate(FContext, Buffer, Index, Size, ref Dummy, 0, ref Blobsize, null, null, null);
			int Offs;
			if (FSpool != null)
			{
				Offs = ((System.Array) FSpool).Length;
			}
			else
			{
				Offs = 0;
			}
			SBUtils.__Global.SetLength(ref FSpool, Offs + Blobsize);
			Prov.DecryptUpdate(FContext, Buffer, Index, Size, ref FSpool, Offs, ref Blobsize, null, null, null);
			SBUtils.__Global.SetLength(ref FSpool, Offs + Blobsize);
		}

		protected internal override void DecryptFinal()
		{
			byte[] Dummy = null;
			TElCustomCryptoProvider Prov = FContext.CryptoProvider;
			int Blobsize = 0;
			Prov.DecryptFinal(FContext, ref Dummy, 0, ref Blobsize, null, null, null);
			int Offs;
			if (FSpool != null)
			{
				Offs = ((System.Array) FSpool).Length;
			}
			else
			{
				Offs = 0;
			}
			SBUtils.__Global.SetLength(ref FSpool, Offs + Blobsize);
			Prov.DecryptFinal(FContext, ref FSpool, Offs, ref Blobsize, null, null, null);
			SBUtils.__Global.SetLength(ref FSpool, Offs + Blobsize);
			// Recovered plaintext is written in one piece at the end, then the context is
			// released.
			WriteToOutput(FSpool, 0, (FSpool != null) ? ((System.Array) FSpool).Length : 0);
			FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
		}

		protected internal override void VerifyInit(bool Detached, byte[] Signature, int Index, int SigSize)
		{
			if (FKeyMaterial == null)
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			// Verification, like encryption, needs the public key.
			if (!FKeyMaterial.PublicKey)
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			SBUtils.__Global.SetLength(ref FSpool, 0);
			TElCPParameters Params = new TElCPParameters();
			try
			{
				AdjustContextProps(Params);
				TSBPublicKeyOperation aOperation;
				if (Detached)
				{
					aOperation = TSBPublicKeyOperation.pkoVerifyDetached;
				}
				else
				{
					aOperation = TSBPublicKeyOperation.pkoVerify;
				}
				// The signature is given to the provider up front; the signed data then follows
				// through VerifyUpdate.
				FContext = GetSuitableCryptoProvider(aOperation, 29699, Params).VerifyInit(29699, FKeyMaterial.FCryptoKey, Signature, Index, SigSize, Params, (TSBProgressFunc) null, (object) null);
			}
			finally
			{
				Object TempObj = Params;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Params = (TElCPParameters) TempObj;
			}
		}

		protected internal override void VerifyUpdate(byte[] Buffer, int Index, int Size)
		{
			byte[] Dummy = null;
			TElCustomCryptoProvider Prov = FContext.CryptoProvider;
			int Blobsize = 0;
			// Bytes the provider produces while verifying are spooled as in the other operations,
			// but VerifyFinal does not write them out.
			Prov.VerifyUpdate(FContext, Buffer, Index, Size, ref Dummy, 0, ref Blobsize, null, null, null);
			int Offs;
			if (FSpool != null)
			{
				Offs = ((System.Array) FSpool).Length;
			}
			else
			{
				Offs = 0;
			}
			SBUtils.__Global.SetLength(ref FSpool, Offs + Blobsize);
			Prov.VerifyUpdate(FContext, Buffer, Index, Size, ref FSpool, Offs, ref Blobsize, null, null, null);
			SBUtils.__Global.SetLength(ref FSpool, Offs + Blobsize);
		}

		protected internal override TSBPublicKeyVerificationResult VerifyFinal()
		{
			byte[] Dummy = null;
			TElCustomCryptoProvider Prov = FContext.CryptoProvider;
			int Blobsize = 0;
			Prov.VerifyFinal(FContext, ref Dummy, 0, ref Blobsize, null, null, null);
			int Offs;
			if (FSpool != null)
			{
				Offs = ((System.Array) FSpool).Length;
			}
			else
			{
				Offs = 0;
			}
			SBUtils.__Global.SetLength(ref FSpool, Offs + Blobsize);
			// The return code of this second call decides the result; the first call only sizes
			// the spool.
			int res = Prov.VerifyFinal(FContext, ref FSpool, Offs, ref Blobsize, null, null, null);
			SBUtils.__Global.SetLength(ref FSpool, Offs + Blobsize);
			TSBPublicKeyVerificationResult result;
			// Codes 0, 1 and 2 map to success, invalid signature and key not found. Any other
			// value, negative ones included, becomes a general failure.
			switch (res)
			{
				case 0:
					result = TSBPublicKeyVerificationResult.pkvrSuccess;
					break;
				case 1:
					result = TSBPublicKeyVerificationResult.pkvrInvalidSignature;
					break;
				case 2:
					result = TSBPublicKeyVerificationResult.pkvrKeyNotFound;
					break;
				default:
					result = TSBPublicKeyVerificationResult.pkvrFailure;
					break;
			}
			// The context is released before returning, whatever the result.
			FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
			return result;
		}

		/// <summary>
		/// The static queries all forward to the MetaClass singleton, so they give the same answers
		/// as an instance's GetMetaClass().
		/// </summary>
		protected internal static new bool IsAlgorithmSupported(int Alg)
		{
			return TElElGamalPublicKeyCrypto.MetaClass.fInstance.IsAlgorithmSupported(Alg);
		}

		protected internal static new bool IsAlgorithmSupported(byte[] OID)
		{
			return TElElGamalPublicKeyCrypto.MetaClass.fInstance.IsAlgorithmSupported(OID);
		}

		protected internal static new string GetName()
		{
			return TElElGamalPublicKeyCrypto.MetaClass.fInstance.GetName();
		}

		protected internal static new string GetDescription()
		{
			return TElElGamalPublicKeyCrypto.MetaClass.fInstance.GetDescription();
		}

		/// <summary>
		/// Restores the defaults: input is treated as a hash, input and output are binary, and the
		/// hash algorithm is 28929, the same value the constructors set.
		/// </summary>
		protected internal void Reset()
		{
			FInputIsHash = true;
			FInputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
			FOutputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
			FHashAlg = 28929;
		}

		protected internal override bool GetSupportsEncryption()
		{
			return true;
		}

		/// <summary>
		/// Upper bound of the output: a signature or ciphertext is a pair of values below P, at
		/// most the byte length of P each plus a sign byte and a header, inside a SEQUENCE. A
		/// decrypted message is shorter than P.
		/// </summary>
		protected internal override int EstimateOutputSize(byte[] InBuffer, int InIndex, int InSize, TSBPublicKeyOperation Operation)
		{
			if (FKeyMaterial == null)
				throw new EElPublicKeyCryptoError("Bad key material");
			// PLen is the key size rounded up to whole bytes. For a 1024-bit key, (1024 + 7) >> 3
			// = 128, so the signature or ciphertext estimate is ((128 + 4) << 1) + 6 = 270 bytes
			// and the decryption estimate is 128.
			int PLen = (FKeyMaterial.Bits + 7) >> 3;
			switch (Operation)
			{
				case TSBPublicKeyOperation.pkoSignDetached:
				case TSBPublicKeyOperation.pkoEncrypt:
					return ((PLen + 4) << 1) + 6;
				case TSBPublicKeyOperation.pkoDecrypt:
					return PLen;
				case TSBPublicKeyOperation.pkoVerify:
				case TSBPublicKeyOperation.pkoVerifyDetached:
					// Verification writes nothing to the output, so the estimate is zero.
					return 0;
				default:
					throw new EElPublicKeyCryptoError("Unsupported operation");
			}
		}

		protected internal override bool GetSupportsSigning()
		{
			return true;
		}

		protected internal override void SetKeyMaterial(TElPublicKeyMaterial Material)
		{
			// While FBusy is set, the call returns without any change, and the current key stays
			// in place.
			if (FBusy)
			{
				return;
			}
			// Only Elgamal key material is accepted; any other type, null included, throws.
			if (Material is TElElGamalKeyMaterial)
			{
				FKeyMaterial = Material;
			}
			else
			{
				throw new EElPublicKeyCryptoError("Invalid key material type");
			}
		}

		public TElElGamalPublicKeyCrypto(byte[] OID, TElCustomCryptoProvider CryptoProvider = null) : base(CryptoProvider)
		{
			if (!((TElElGamalPublicKeyCrypto.MetaClass) GetMetaClass()).IsAlgorithmSupported(OID))
			{
				throw new EElPublicKeyCryptoError("Unsupported algorithm: {0}");
			}
			FHashAlg = 28929;
		}

		public TElElGamalPublicKeyCrypto(int Alg, TElCustomCryptoProvider CryptoProvider = null) : base(CryptoProvider)
		{
			// Accepts only 14 or 29699, the values MetaClass.IsAlgorithmSupported(int) allows. The
			// hash default of 28929 is set only after the check passes, matching Reset.
			if (!((TElElGamalPublicKeyCrypto.MetaClass) GetMetaClass()).IsAlgorithmSupported(Alg))
			{
				throw new EElPublicKeyCryptoError("Unsupported algorithm: {0}");
			}
			FHashAlg = 28929;
		}

		/// <summary>
		/// Uses the default provider of the global default manager.
		/// </summary>
		public TElElGamalPublicKeyCrypto() : this((SBCryptoProv.TElCustomCryptoProvider)null)
		{
		}

		/// <summary>
		/// Without an algorithm, the constructor chains to algorithm 14; the parameterless form
		/// also ends here, with a null provider.
		/// </summary>
		public TElElGamalPublicKeyCrypto(TElCustomCryptoProvider CryptoProvider) : this(14, CryptoProvider)
		{
			
		}

		public TElElGamalPublicKeyCrypto(byte[] OID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : base(Manager, CryptoProvider)
		{
			if (!((TElElGamalPublicKeyCrypto.MetaClass) GetMetaClass()).IsAlgorithmSupported(OID))
			{
				throw new EElPublicKeyCryptoError("Unsupported algorithm: {0}");
			}
			FHashAlg = 28929;
		}

		public TElElGamalPublicKeyCrypto(int Alg, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : base(Manager, CryptoProvider)
		{
			if (!((TElElGamalPublicKeyCrypto.MetaClass) GetMetaClass()).IsAlgorithmSupported(Alg))
			{
				throw new EElPublicKeyCryptoError("Unsupported algorithm: {0}");
			}
			FHashAlg = 28929;
		}

		/// <summary>
		/// Same default algorithm of 14 when a manager is given.
		/// </summary>
		public TElElGamalPublicKeyCrypto(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : this(14, Manager, CryptoProvider)
		{
			
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		/// <summary>
		/// Copies the A and B slices and encodes them through SBElgamal into a scratch buffer of
		/// BlobSize bytes. The result is copied into Blob at BlobIndex only if it fits. BlobSize is
		/// always replaced by the size the encoder reports, so a caller can read the needed size
		/// and call again. Example: with BlobSize 50 and a reported 70 bytes, Blob stays untouched
		/// and BlobSize becomes 70.
		/// </summary>
		public void EncodeResult(byte[] A, int AIndex, int ASize, byte[] B, int BIndex, int BSize, ref byte[] Blob, int BlobIndex, ref int BlobSize)
		{
			byte[] FBlob = null;
			byte[] CA = SBStrUtils.__Global.Copy(A, AIndex, ASize);
			byte[] CB = SBStrUtils.__Global.Copy(B, BIndex, BSize);
			SBUtils.__Global.SetLength(ref FBlob, BlobSize);
			int InOutBlobsize = BlobSize;
			SBElgamal.__Global.EncodeResult(CA, CB, ref FBlob, ref InOutBlobsize);
			if (InOutBlobsize <= BlobSize)
			{
				SBUtils.__Global.SBMove(FBlob, 0, Blob, BlobIndex, InOutBlobsize);
			}
			BlobSize = InOutBlobsize;
			SBUtils.__Global.ReleaseArrays(ref CA, ref CB, ref FBlob);
		}

		/// <summary>
		/// Mirrors EncodeResult: the blob is copied and decoded into scratch buffers of ASize and
		/// BSize bytes. A and B are written only when both decoded parts fit; otherwise neither is
		/// touched. Both sizes are always replaced by the decoder's reports. Example: with ASize 64
		/// and a reported 65-byte A, nothing is copied and ASize becomes 65.
		/// </summary>
		public void DecodeResult(byte[] Blob, int BlobIndex, int BlobSize, ref byte[] A, int AIndex, ref int ASize, ref byte[] B, int BIndex, ref int BSize)
		{
			byte[] FA = null;
			byte[] FB = null;
			byte[] CBlob = SBStrUtils.__Global.Copy(Blob, BlobIndex, BlobSize);
			SBUtils.__Global.SetLength(ref FA, ASize);
			SBUtils.__Global.SetLength(ref FB, BSize);
			int InOutASize = ASize;
			int InOutBSize = BSize;
			SBElgamal.__Global.DecodeResult(CBlob, ref FA, ref InOutASize, ref FB, ref InOutBSize);
			if (InOutASize <= ASize && InOutBSize <= BSize)
			{
				SBUtils.__Global.SBMove(FA, 0, A, AIndex, InOutASize);
				SBUtils.__Global.SBMove(FB, 0, B, BIndex, InOutBSize);
			}
			ASize = InOutASize;
			BSize = InOutBSize;
			SBUtils.__Global.ReleaseArrays(ref FA, ref FB, ref CBlob);
		}

		public override TElPublicKeyCrypto.MetaClass GetMetaClass()
		{
			return TElElGamalPublicKeyCrypto.MetaClass.fInstance;
		}

		public new class MetaClass : TElPublicKeyCrypto.MetaClass
		{
			internal new static readonly TElElGamalPublicKeyCrypto.MetaClass fInstance;
			public MetaClass() : base()
			{
				
			}

			public static new TElElGamalPublicKeyCrypto.MetaClass Instance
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
					return typeof(TElElGamalPublicKeyCrypto);
				}
			}

			static MetaClass()
			{
				fInstance = new TElElGamalPublicKeyCrypto.MetaClass();
			}

			protected internal override bool IsAlgorithmSupported(int Alg)
			{
				// 14 and 29699 are the only accepted algorithm numbers.
				return (Alg == 14) || (Alg == 29699);
			}

			protected internal override bool IsAlgorithmSupported(byte[] OID)
			{
				return false;
			}

			protected internal override string GetName()
			{
				return "Elgamal";
			}

			protected internal override string GetDescription()
			{
				return "Implements Elgamal signing and encryption operations.";
			}

			public override object @new(byte[] OID, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElElGamalPublicKeyCrypto(OID, CryptoProvider);
			}

			public override object @new(int Alg, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElElGamalPublicKeyCrypto(Alg, CryptoProvider);
			}

			public override object @new(TElCustomCryptoProvider CryptoProvider)
			{
				return new TElElGamalPublicKeyCrypto(CryptoProvider);
			}

			public override object @new(byte[] OID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElElGamalPublicKeyCrypto(OID, Manager, CryptoProvider);
			}

			public override object @new(int Alg, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElElGamalPublicKeyCrypto(Alg, Manager, CryptoProvider);
			}

			public override object @new(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElElGamalPublicKeyCrypto(Manager, CryptoProvider);
			}

			public override object @new()
			{
				return new TElElGamalPublicKeyCrypto();
			}
		}

	}
}
