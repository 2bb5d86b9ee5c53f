/*
 * Performs Elgamal encryption, decryption, signing and verification with big integers for the
 * built-in provider, following the base class's Init, Update and Final call order. Each Init
 * checks the key and empties FSpool. Each Update appends to FSpool, or, when signing or verifying
 * with FInputIsHash off, feeds a hash object built from FHashAlgorithm. Each Final turns the
 * gathered bytes and the key properties P, G, X or Y into big integers, runs the SBElgamal routine
 * and passes the encoded result to WriteToOutput. Signing and encryption take a precomputed path
 * through the global async calculator when the key is a TElBuiltInElgamalCryptoKey holding a
 * token, and a nested meta class singleton reports support and creates instances.
 */
using System;

namespace SBCryptoProvBuiltInPKI
{
	using SBCryptoProv;

	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElBuiltInElgamalPublicKeyCrypto : TElBuiltInPublicKeyCrypto
	{
		private const int ElgamalAlgorithm = 29699;

		private const int Sha1Algorithm = 28929;

		/// <summary>
		/// Error code used by every key check below; EstimateOutputSize uses the same number as a
		/// literal.
		/// </summary>
		private const int BadKeyMaterialError = 88070;

		private const int BufferTooSmallError = 88080;

		private const int UnsupportedAlgorithmError = 88081;

		/// <summary>
		/// Byte accumulator for the current operation, holding plaintext, ciphertext or a ready
		/// hash; every Init empties it and every Update grows it by exactly Size bytes, so a
		/// 10-byte update followed by a 6-byte one leaves 16 bytes.
		/// </summary>
		private byte[] FSpool;

		/// <summary>
		/// Exists only from SignInit or VerifyInit to the matching Final, and only when
		/// FInputIsHash is false; Final and Destroy free it and set it back to null.
		/// </summary>
		private SBCryptoProvBuiltInHash.TElBuiltInHashFunction FHashFunction;

		/// <summary>
		/// Copy of the signature given to VerifyInit, kept apart from the caller's buffer so
		/// VerifyFinal decodes the bytes as they were at VerifyInit.
		/// </summary>
		private byte[] FSignature;

		/// <summary>
		/// Read only when SignInit or VerifyInit builds FHashFunction, so a change after Init does
		/// not affect the running operation.
		/// </summary>
		private int FHashAlgorithm;

		protected override bool GetSupportsEncryption()
		{
			return true;
		}

		protected override bool GetSupportsSigning()
		{
			return true;
		}

		protected override void SetKeyMaterial(TElCustomCryptoKey Material)
		{
			// A key whose Algorithm differs from ElgamalAlgorithm is refused before it is stored,
			// so the Final methods can ask it for the Elgamal properties P, G, X and Y.
			if (Material.Algorithm != ElgamalAlgorithm)
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(BadKeyMaterialError, "Bad key material");
			}
			FKeyMaterial = Material;
		}

		protected internal static new bool IsAlgorithmSupported(int Alg)
		{
			// The static members forward to the singleton meta class, so their answers match the
			// overrides in MetaClass.
			return MetaClass.fInstance.IsAlgorithmSupported(Alg);
		}

		protected internal static new bool IsAlgorithmSupported(byte[] OID)
		{
			return MetaClass.fInstance.IsAlgorithmSupported(OID);
		}

		protected internal static new string GetName()
		{
			return MetaClass.fInstance.GetName();
		}

		protected internal static new string GetDescription()
		{
			return MetaClass.fInstance.GetDescription();
		}

		protected override void WriteToOutput(byte[] Buffer, int Index, int Size)
		{
			base.WriteToOutput(Buffer, Index, Size);
		}

		protected override void Reset()
		{
			base.Reset();
			// Back to defaults: input is taken as an already computed hash, and the hash algorithm
			// falls back to Sha1Algorithm, discarding any HashAlgorithm set earlier.
			FInputIsHash = true;
			FHashAlgorithm = Sha1Algorithm;
		}

		public TElBuiltInElgamalPublicKeyCrypto(byte[] OID)
			: base()
		{
			// MetaClass.IsAlgorithmSupported(byte[]) returns false for every OID, so this
			// constructor throws UnsupportedAlgorithmError for any OID it receives.
			if (!(GetMetaClass().IsAlgorithmSupported(OID)))
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(UnsupportedAlgorithmError, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(OID));
			}
			FHashAlgorithm = Sha1Algorithm;
		}

		public TElBuiltInElgamalPublicKeyCrypto(int Alg)
			: base()
		{
			// Only ElgamalAlgorithm passes; any other number throws before FHashAlgorithm is set.
			if (!(GetMetaClass().IsAlgorithmSupported(Alg)))
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(UnsupportedAlgorithmError, "Unsupported algorithm ({0})", Alg);
			}
			FHashAlgorithm = Sha1Algorithm;
		}

		/// <summary>
		/// Passes ElgamalAlgorithm, so the check in the int constructor always succeeds.
		/// </summary>
		public TElBuiltInElgamalPublicKeyCrypto()
			: this(ElgamalAlgorithm)
		{
		}

		public override void Destroy()
		{
			// Also frees a hash object left by an Init that was never followed by its Final, then
			// lets the base class release its own state.
			SBUtils.__Global.ReleaseArray(ref FSpool);
			SBUtils.__Global.ReleaseArray(ref FSignature);
			if (FHashFunction != null)
			{
				// FreeAndNil takes an object reference, so the field goes through a temporary and
				// is written back as null.
				object TMP_0 = FHashFunction;
				SBUtils.__Global.FreeAndNil(ref TMP_0);
				FHashFunction = (SBCryptoProvBuiltInHash.TElBuiltInHashFunction)TMP_0;
			}
			base.Destroy();
		}

		public override void SignInit(bool Detached)
		{
			// Only the presence of a key is checked here, with no public or secret test. SignInit
			// must run before SignUpdate because the hash object is created here.
			if (FKeyMaterial == null)
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(BadKeyMaterialError, "Bad key material");
			}

			SBUtils.__Global.SetLength(ref FSpool, 0);
			if (!(FInputIsHash))
			{
				// Built from FHashAlgorithm at this point, so HashAlgorithm has to be set before
				// SignInit.
				FHashFunction = new SBCryptoProvBuiltInHash.TElBuiltInHashFunction(FHashAlgorithm, null, null);
			}
		}

		public override void SignUpdate(byte[] Buffer, int Index, int Size)
		{
			if (FInputIsHash)
			{
				// A null spool counts as empty; it is grown and the new bytes are copied to its
				// end.
				int OldSize = FSpool != null ? FSpool.Length : 0;
				SBUtils.__Global.SetLength(ref FSpool, OldSize + Size);
				SBUtils.__Global.SBMove(Buffer, Index, FSpool, OldSize, Size);
			}
			else
			{
				FHashFunction.Update(Buffer, Index, Size);
			}
		}

		/// <summary>
		/// The signature is computed and written only on the first call, guarded by FFinished;
		/// later calls only copy FOutput. A call with Buffer null just reports the needed Size, so
		/// the caller can allocate and call again.
		/// </summary>
		public override void SignFinal(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			byte[] Hash = null, R = null, S = null, Encoded = null, P = null, G = null, X = null;
			try
			{
				if (!(FFinished))
				{
					object tmp;

					if (FInputIsHash)
					{
						// The spool is copied into its own array so the finally block can release
						// Hash without touching FSpool.
						int HashSize = FSpool != null ? FSpool.Length : 0;
						SBUtils.__Global.SetLength(ref Hash, HashSize);
						SBUtils.__Global.SBMove(FSpool, 0, Hash, 0, HashSize);
					}
					else
					{
						// Finishing ends the hash object's use, so it is freed at once and Destroy
						// has nothing left to free for it.
						Hash = FHashFunction.Finish();
						tmp = FHashFunction;
						SBUtils.__Global.FreeAndNil(ref tmp);
						FHashFunction = (SBCryptoProvBuiltInHash.TElBuiltInHashFunction)tmp;
					}

					SBMath.TLInt VP;
					SBMath.__Global.LCreate(out VP);
					SBMath.TLInt VG;
					SBMath.__Global.LCreate(out VG);
					SBMath.TLInt VX;
					SBMath.__Global.LCreate(out VX);
					SBMath.TLInt VRs;
					SBMath.__Global.LCreate(out VRs);
					SBMath.TLInt VSs;
					SBMath.__Global.LCreate(out VSs);
					SBMath.TLInt VR;
					SBMath.__Global.LCreate(out VR);

					try
					{
						// Without a token, the full signature is computed from P, G and X. With a
						// token, the async calculator completes a computation prepared earlier and
						// needs only X and the hash.
						if (!(KeyMaterial is TElBuiltInElgamalCryptoKey) || (KeyMaterial as TElBuiltInElgamalCryptoKey).FToken == null)
						{
							P = KeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_P, SBUtils.__Global.EmptyArray());
							X = KeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_X, SBUtils.__Global.EmptyArray());
							G = KeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_G, SBUtils.__Global.EmptyArray());

							SBUtils.__Global.PointerToLInt(ref VR, Hash);
							SBUtils.__Global.PointerToLInt(ref VP, P);
							SBUtils.__Global.PointerToLInt(ref VG, G);
							SBUtils.__Global.PointerToLInt(ref VX, X);

							SBElgamal.__Global.Sign(VR, VP, VG, VX, VRs, VSs);
						}
						else
						{
							X = KeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_X, SBUtils.__Global.EmptyArray());

							SBUtils.__Global.PointerToLInt(ref VX, X);
							SBUtils.__Global.PointerToLInt(ref VR, Hash, 0, Hash != null ? Hash.Length : 0);

							try
							{
								SBPKIAsync.__Global.GetGlobalAsyncCalculator().EndElgamalSigning((KeyMaterial as TElBuiltInElgamalCryptoKey).FToken, VX, VR, VRs, VSs);
							}
							finally
							{
								// Runs even when EndElgamalSigning throws. A token the key owns
								// (FReleaseToken) is freed and nulled; a token it does not own
								// stays in place.
								TElBuiltInElgamalCryptoKey TMP_1 = KeyMaterial as TElBuiltInElgamalCryptoKey;

								if (TMP_1.FReleaseToken)
								{
									tmp = TMP_1.FToken;
									SBUtils.__Global.FreeAndNil(ref tmp);
									TMP_1.FToken = (SBPKIAsync.TElPublicKeyComputationToken)tmp;
								}
							}
						}

						// Each unit of a big integer's Length is four bytes, so a Length of 32
						// gives a 128-byte R.
						SBUtils.__Global.SetLength(ref R, VRs.Length * 4);
						SBUtils.__Global.SetLength(ref S, VSs.Length * 4);

						SBUtils.__Global.LIntToPointer(VRs, ref R);
						SBUtils.__Global.LIntToPointer(VSs, ref S);

						// EncodeResult is called twice. The first call, with Encoded empty and Pos
						// 0, leaves in Pos the length the encoding needs; Encoded is sized to
						// that, and the second call, given Pos as its capacity, writes the
						// encoding.
						int Pos = 0;
						SBElgamal.__Global.EncodeResult(R, S, ref Encoded, ref Pos);

						SBUtils.__Global.SetLength(ref Encoded, Pos);
						SBElgamal.__Global.EncodeResult(R, S, ref Encoded, ref Pos);
						// The encoding goes to the base class output, which the copy below reads
						// back from FOutput when the output is not a stream.
						WriteToOutput(Encoded, 0, Pos);
					}
					finally
					{
						SBMath.__Global.LDestroy(ref VP);
						SBMath.__Global.LDestroy(ref VG);
						SBMath.__Global.LDestroy(ref VX);
						SBMath.__Global.LDestroy(ref VRs);
						SBMath.__Global.LDestroy(ref VSs);
						SBMath.__Global.LDestroy(ref VR);
					}

					// Set after the output is written; later calls go straight to the copy below.
					FFinished = true;
				}

				// With stream output, Buffer and Size are left unchanged.
				if (!(FOutputIsStream))
				{
					if (Buffer == null)
					{
						Size = FOutput != null ? FOutput.Length : 0;
					}
					else
					{
						// Example: an encoded signature of 270 bytes with Size 300 sets Size to
						// 270 and copies it; Size 256 throws BufferTooSmallError.
						if (Size >= (FOutput != null ? FOutput.Length : 0))
						{
							Size = FOutput != null ? FOutput.Length : 0;
							SBUtils.__Global.SBMove(FOutput, 0, Buffer, StartIndex, Size);
						}
						else
						{
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(BufferTooSmallError, "Buffer too small");
						}
					}
				}
			}
            finally
            {
        		// Temporary arrays are released whether signing succeeded or threw.
        		SBUtils.__Global.ReleaseArray(ref Hash);
        		SBUtils.__Global.ReleaseArray(ref R);
        		SBUtils.__Global.ReleaseArray(ref S);
        		SBUtils.__Global.ReleaseArray(ref Encoded);
        		SBUtils.__Global.ReleaseArray(ref P);
        		SBUtils.__Global.ReleaseArray(ref G);
        		SBUtils.__Global.ReleaseArray(ref X);
            }
		}

		public override void EncryptInit()
		{
			if (FKeyMaterial == null)
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(BadKeyMaterialError, "Bad key material");
			}

			// Encryption needs a public key; a missing or non-public key throws
			// BadKeyMaterialError.
			if (!(FKeyMaterial.IsPublic))
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(BadKeyMaterialError, "Bad key material");
			}

			SBUtils.__Global.SetLength(ref FSpool, 0);
		}

		public override void EncryptUpdate(byte[] Buffer, int Index, int Size)
		{
			// Chunks are only appended here. EncryptFinal converts the whole spool into one big
			// integer, so the plaintext is encrypted as a single number with no splitting into
			// blocks.
			int OldSize = FSpool != null ? FSpool.Length : 0;
			SBUtils.__Global.SetLength(ref FSpool, OldSize + Size);
			SBUtils.__Global.SBMove(Buffer, Index, FSpool, OldSize, Size);
		}

		public override void EncryptFinal()
		{
			byte[] R = null, S = null, Encoded = null, P = null, G = null, Y = null;
			try
			{
				SBMath.TLInt VK;
				SBMath.__Global.LCreate(out VK);
				SBMath.TLInt VP;
				SBMath.__Global.LCreate(out VP);
				SBMath.TLInt VG;
				SBMath.__Global.LCreate(out VG);
				SBMath.TLInt VY;
				SBMath.__Global.LCreate(out VY);
				SBMath.TLInt VR;
				SBMath.__Global.LCreate(out VR);
				SBMath.TLInt VS;
				SBMath.__Global.LCreate(out VS);

				try
				{
					// Without a token, P, G and Y come from the key and SBElgamal.Encrypt does the
					// full work. With a token, only the message is supplied and the async
					// calculator completes it.
					if (!(KeyMaterial is TElBuiltInElgamalCryptoKey) || (KeyMaterial as TElBuiltInElgamalCryptoKey).FToken == null)
					{
						P = KeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_P, SBUtils.__Global.EmptyArray());
						G = KeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_G, SBUtils.__Global.EmptyArray());
						Y = KeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_Y, SBUtils.__Global.EmptyArray());

						SBUtils.__Global.PointerToLInt(ref VK, FSpool);
						SBUtils.__Global.PointerToLInt(ref VP, P);
						SBUtils.__Global.PointerToLInt(ref VG, G);
						SBUtils.__Global.PointerToLInt(ref VY, Y);

						SBElgamal.__Global.Encrypt(VK, VP, VG, VY, VR, VS);
					}
					else
					{
						try
						{
							SBUtils.__Global.PointerToLInt(ref VK, FSpool);
							SBPKIAsync.__Global.GetGlobalAsyncCalculator().EndElgamalEncryption((KeyMaterial as TElBuiltInElgamalCryptoKey).FToken, VK, VR, VS);
						}
						finally
						{
							// As in SignFinal, a token the key owns is freed even if
							// EndElgamalEncryption throws.
							TElBuiltInElgamalCryptoKey TMP_0 = KeyMaterial as TElBuiltInElgamalCryptoKey;

							if (TMP_0.FReleaseToken)
							{
								object tmp;
								tmp = TMP_0.FToken;
								SBUtils.__Global.FreeAndNil(ref tmp);
								TMP_0.FToken = (SBPKIAsync.TElPublicKeyComputationToken)tmp;
							}
						}
					}

					// Same sizing and two-pass encoding as SignFinal; the encoded (R, S) pair is
					// the ciphertext.
					SBUtils.__Global.SetLength(ref R, VR.Length * 4);
					SBUtils.__Global.SetLength(ref S, VS.Length * 4);

					SBUtils.__Global.LIntToPointer(VR, ref R);
					SBUtils.__Global.LIntToPointer(VS, ref S);

					int Pos = 0;
					SBElgamal.__Global.EncodeResult(R, S, ref Encoded, ref Pos);

					SBUtils.__Global.SetLength(ref Encoded, Pos);
					SBElgamal.__Global.EncodeResult(R, S, ref Encoded, ref Pos);
					// EncryptFinal copies nothing into a caller buffer; the result is delivered
					// only through WriteToOutput.
					WriteToOutput(Encoded, 0, Pos);
				}
				finally
				{
					SBMath.__Global.LDestroy(ref VK);
					SBMath.__Global.LDestroy(ref VP);
					SBMath.__Global.LDestroy(ref VG);
					SBMath.__Global.LDestroy(ref VY);
					SBMath.__Global.LDestroy(ref VR);
					SBMath.__Global.LDestroy(ref VS);
				}
			}
            finally
            {
        		SBUtils.__Global.ReleaseArray(ref R);
        		SBUtils.__Global.ReleaseArray(ref S);
        		SBUtils.__Global.ReleaseArray(ref Encoded);
        		SBUtils.__Global.ReleaseArray(ref P);
        		SBUtils.__Global.ReleaseArray(ref G);
        		SBUtils.__Global.ReleaseArray(ref Y);
            }
		}

		public override void DecryptInit()
		{
			if (FKeyMaterial == null)
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(BadKeyMaterialError, "Bad key material");
			}

			// Decryption needs the secret X, so a key without IsSecret is refused.
			if (!(FKeyMaterial.IsSecret))
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(BadKeyMaterialError, "Bad key material");
			}

			SBUtils.__Global.SetLength(ref FSpool, 0);
		}

		public override void DecryptUpdate(byte[] Buffer, int Index, int Size)
		{
			int OldSize = FSpool != null ? FSpool.Length : 0;
			SBUtils.__Global.SetLength(ref FSpool, OldSize + Size);
			SBUtils.__Global.SBMove(Buffer, Index, FSpool, OldSize, Size);
		}

		public override void DecryptFinal()
		{
			byte[] R = null, S = null, Rs = null;
			SBMath.TLInt VP, VG, VX, VR, VS, VK;
			byte[] P = default(byte[]), G = default(byte[]), X = default(byte[]);
			try
			{
				SBMath.__Global.LCreate(out VK);
				SBMath.__Global.LCreate(out VP);
				SBMath.__Global.LCreate(out VG);
				SBMath.__Global.LCreate(out VX);
				SBMath.__Global.LCreate(out VR);
				SBMath.__Global.LCreate(out VS);

				try
				{
					// There is no token path here; P, G and X are always read from the key.
					P = KeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_P, SBUtils.__Global.EmptyArray());
					G = KeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_G, SBUtils.__Global.EmptyArray());
					X = KeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_X, SBUtils.__Global.EmptyArray());

					SBUtils.__Global.PointerToLInt(ref VK, FSpool);

					SBUtils.__Global.PointerToLInt(ref VP, P);
					SBUtils.__Global.PointerToLInt(ref VG, G);
					SBUtils.__Global.PointerToLInt(ref VX, X);

					int Rlen = 0, Slen = 0;

					// Same two-pass pattern as encoding. The first call reports Rlen and Slen, the
					// arrays are sized to them, and the second call fills them from the ciphertext
					// held in FSpool.
					SBElgamal.__Global.DecodeResult(FSpool, ref R, ref Rlen, ref S, ref Slen);

					SBUtils.__Global.SetLength(ref R, Rlen);
					SBUtils.__Global.SetLength(ref S, Slen);

					SBElgamal.__Global.DecodeResult(FSpool, ref R, ref Rlen, ref S, ref Slen);

					SBUtils.__Global.PointerToLInt(ref VR, R, Rlen);
					SBUtils.__Global.PointerToLInt(ref VS, S, Slen);

					// Recovers the plaintext into VK from the pair (R, S), the secret X and the
					// group values P and G.
					SBElgamal.__Global.Decrypt(VP, VG, VX, VR, VS, VK);

					// now decode the result
					int Res = VK.Length * 4;

					// Res starts as the buffer capacity of four bytes per unit of VK's Length. It
					// is passed by reference, and whatever it holds afterwards is the byte count
					// sent to output.
					SBUtils.__Global.SetLength(ref Rs, Res);

					SBUtils.__Global.LIntToPointer(VK, ref Rs, ref Res);
					WriteToOutput(Rs, 0, Res);
				}
				finally
				{
					SBMath.__Global.LDestroy(ref VK);
					SBMath.__Global.LDestroy(ref VP);
					SBMath.__Global.LDestroy(ref VG);
					SBMath.__Global.LDestroy(ref VX);
					SBMath.__Global.LDestroy(ref VR);
					SBMath.__Global.LDestroy(ref VS);
				}
			}
            finally
            {
        		SBUtils.__Global.ReleaseArray(ref R);
        		SBUtils.__Global.ReleaseArray(ref S);
        		SBUtils.__Global.ReleaseArray(ref Rs);
        		SBUtils.__Global.ReleaseArray(ref P);
        		SBUtils.__Global.ReleaseArray(ref G);
        		SBUtils.__Global.ReleaseArray(ref X);
            }
		}

		public override void VerifyInit(bool Detached, byte[] Signature, int Index, int SigSize)
		{
			// Detached is not used.
			if (FKeyMaterial == null)
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(BadKeyMaterialError, "Bad key material");
			}

			if (!(FKeyMaterial.IsPublic))
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(BadKeyMaterialError, "Bad key material");
			}

			SBUtils.__Global.SetLength(ref FSpool, 0);
			SBUtils.__Global.SetLength(ref FSignature, SigSize);
			// Example: Index 4 and SigSize 50 copy bytes 4 through 53 of Signature into
			// FSignature.
			SBUtils.__Global.SBMove(Signature, Index, FSignature, 0, SigSize);

			if (!(FInputIsHash))
			{
				// Created from FHashAlgorithm here, as in SignInit.
				FHashFunction = new SBCryptoProvBuiltInHash.TElBuiltInHashFunction(FHashAlgorithm, null, null);
			}
		}

		public override void VerifyUpdate(byte[] Buffer, int Index, int Size)
		{
			if (FInputIsHash)
			{
				int OldSize = FSpool != null ? FSpool.Length : 0;

				SBUtils.__Global.SetLength(ref FSpool, OldSize + Size);
				SBUtils.__Global.SBMove(Buffer, Index, FSpool, OldSize, Size);
			}
			else
			{
				FHashFunction.Update(Buffer, Index, Size);
			}
		}

		/// <summary>
		/// Returns 0 when the signature matches and 1 otherwise, including when the stored
		/// signature cannot be decoded.
		/// </summary>
		public override int VerifyFinal()
		{
			byte[] Hash = null, R = null, S = null, P = null, G = null, Y = null;
			try
			{
				// Mirrors SignFinal: a hash object fed with raw data is finished and freed, while
				// a supplied hash is copied out of FSpool. Unlike signing, there is no FFinished
				// guard and no token path.
				if (!FInputIsHash)
				{
					Hash = FHashFunction.Finish();
					object tmp;
					tmp = FHashFunction;
					SBUtils.__Global.FreeAndNil(ref tmp);
					FHashFunction = (SBCryptoProvBuiltInHash.TElBuiltInHashFunction)tmp;
				}
				else
				{
					int HashSize = FSpool != null ? FSpool.Length : 0;
					SBUtils.__Global.SetLength(ref Hash, HashSize);
					SBUtils.__Global.SBMove(FSpool, 0, Hash, 0, HashSize);
				}

				SBMath.TLInt VR;
				SBMath.__Global.LCreate(out VR);
				SBMath.TLInt VP;
				SBMath.__Global.LCreate(out VP);
				SBMath.TLInt VG;
				SBMath.__Global.LCreate(out VG);
				SBMath.TLInt VY;
				SBMath.__Global.LCreate(out VY);
				SBMath.TLInt VRs;
				SBMath.__Global.LCreate(out VRs);
				SBMath.TLInt VSs;
				SBMath.__Global.LCreate(out VSs);

				try
				{
					P = KeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_P, SBUtils.__Global.EmptyArray());
					G = KeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_G, SBUtils.__Global.EmptyArray());
					Y = KeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_Y, SBUtils.__Global.EmptyArray());

					SBUtils.__Global.PointerToLInt(ref VP, P);
					SBUtils.__Global.PointerToLInt(ref VG, G);
					SBUtils.__Global.PointerToLInt(ref VY, Y);

					int Rlen = 0, Slen = 0;

					SBElgamal.__Global.DecodeResult(FSignature, ref R, ref Rlen, ref S, ref Slen);

					SBUtils.__Global.SetLength(ref R, Rlen);
					SBUtils.__Global.SetLength(ref S, Slen);

					// Only the filling call's result is checked; a false result returns 1 before
					// any arithmetic.
					if (!SBElgamal.__Global.DecodeResult(FSignature, ref R, ref Rlen, ref S, ref Slen))
					{
						return 1;
					}

					SBUtils.__Global.PointerToLInt(ref VRs, R, Rlen);
					SBUtils.__Global.PointerToLInt(ref VSs, S, Slen);

					// The hash bytes become the integer the signature is checked against.
					SBUtils.__Global.PointerToLInt(ref VR, Hash);

					return SBElgamal.__Global.Verify(VR, VP, VG, VY, VRs, VSs) ? 0 : 1;
				}
				finally
				{
					SBMath.__Global.LDestroy(ref VR);
					SBMath.__Global.LDestroy(ref VP);
					SBMath.__Global.LDestroy(ref VG);
					SBMath.__Global.LDestroy(ref VY);
					SBMath.__Global.LDestroy(ref VRs);
					SBMath.__Global.LDestroy(ref VSs);
				}
			}
            finally
            {
        		SBUtils.__Global.ReleaseArray(ref R);
        		SBUtils.__Global.ReleaseArray(ref S);
        		SBUtils.__Global.ReleaseArray(ref Hash);
        		SBUtils.__Global.ReleaseArray(ref P);
        		SBUtils.__Global.ReleaseArray(ref G);
        		SBUtils.__Global.ReleaseArray(ref Y);
            }
		}

		/// <summary>
		/// Read by SignInit and VerifyInit; Reset sets it back to Sha1Algorithm.
		/// </summary>
		public int HashAlgorithm
		{
			get
			{
				return FHashAlgorithm;
			}
			set
			{
				FHashAlgorithm = value;
			}
		}

		/// <summary>
		/// Upper bound of the output: a ciphertext or signature is the pair (A, B), each below P,
		/// DER-encoded as a SEQUENCE of two INTEGERs; a decrypted block is shorter than P.
		/// </summary>
		public override long EstimateOutputSize(byte[] InBuffer, long InIndex, long InSize, TSBBuiltInPublicKeyOperation Operation)
		{
			// A key is needed because the size follows from its bit length; 88070 is the same code
			// as BadKeyMaterialError.
			if (KeyMaterial == null)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
			// Rounds bits up to whole bytes: 1023 and 1024 bits both give PLen 128.
			long PLen = (KeyMaterial.Bits + 7) >> 3;
			switch (Operation)
			{
				case TSBBuiltInPublicKeyOperation.pkoEncrypt:
				case TSBBuiltInPublicKeyOperation.pkoSign:
				case TSBBuiltInPublicKeyOperation.pkoSignDetached:
					// For PLen 128: (128 + 4) << 1 is 264, plus 6 gives 270 bytes.
					return ((PLen + 4) << 1) + 6;
				case TSBBuiltInPublicKeyOperation.pkoDecrypt:
					// Decrypted output is estimated at the byte length of P.
					return PLen;
				default:
					// Any other operation gets an estimate of 0.
					return 0;
			}
		}

		public override TElBuiltInPublicKeyCrypto.MetaClass GetMetaClass()
		{
			return TElBuiltInElgamalPublicKeyCrypto.MetaClass.fInstance;
		}

		public new class MetaClass : TElBuiltInPublicKeyCrypto.MetaClass
		{
			internal static readonly TElBuiltInElgamalPublicKeyCrypto.MetaClass fInstance;

			public MetaClass()
			{
			}

			public new static TElBuiltInElgamalPublicKeyCrypto.MetaClass Instance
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
					return typeof(TElBuiltInElgamalPublicKeyCrypto);
				}
			}

			static MetaClass()
			{
				fInstance = new TElBuiltInElgamalPublicKeyCrypto.MetaClass();
			}

			protected internal override bool IsAlgorithmSupported(int Alg)
			{
				// Only ElgamalAlgorithm is accepted.
				return Alg == ElgamalAlgorithm;
			}

			protected internal override bool IsAlgorithmSupported(byte[] OID)
			{
				// No OID is recognised, so the OID constructor and @new(byte[]) always throw.
				return false;
			}

			protected internal override string GetName()
			{
				return "Elgamal";
			}

			protected internal override string GetDescription()
			{
				return "Implements Elgamal encryption and signing functions";
			}

			public override object @new(byte[] OID)
			{
				// Goes through the constructor's support check.
				return new TElBuiltInElgamalPublicKeyCrypto(OID);
			}

			public override object @new(int Alg)
			{
				return new TElBuiltInElgamalPublicKeyCrypto(Alg);
			}

			public override object @new()
			{
				return new TElBuiltInElgamalPublicKeyCrypto();
			}
		}
	}
}
