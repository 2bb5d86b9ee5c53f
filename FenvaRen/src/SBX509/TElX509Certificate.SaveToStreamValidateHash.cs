/*
 * Writes a certificate and its key to streams and files, checks its signature, and exposes key
 * parameters and digests. Most stream writers use one two-pass pattern: ask a buffer method for
 * the needed size, allocate that many bytes, call again to fill the buffer, and write to the
 * stream only when the second call returns 0. SaveToFile and SaveKeyToFile open a file and pass it
 * to one of those writers according to a format code. Validate and ValidateWithCA pick a
 * public-key verifier from algorithm codes and check the signature over the stored certificate
 * bytes. The Get*Params methods share a size-query-then-copy contract, which GetKeyHashSHA1 and
 * GetKeyHashSHA256 rely on.
 */
using System;
using SBUtils;
using SBSharedResource;
using SBConstants;
using SBTypes;
using SBX509Ext;
using SBHashFunction;
using SBCryptoProv;
using SBPublicKeyCrypto;
using SBAlgorithmIdentifier;
using SBRSA;
using SBDSA;
using SBASN1Tree;
using SBASN1;
using SBPEM;
using SBSHA;
using SBMD;
using SBSHA2;
using SBECDSA;
using SBStrUtils;
using System.IO;

namespace SBX509
{
	public partial class TElX509Certificate : TSBControlBase
	{
		/// <include file='SBX509.xml' path='SBX509/TElX509Certificate/SaveToStreamPFX/Overload[0]/*'/>
		/// <include file='SBX509.xml' path='SBX509/TElX509Certificate/SaveToStreamPFX/Overload[1]/*'/>
		public int SaveToStreamPFX(Stream Stream, string Password, int KeyEncryptionAlgorithm, int CertEncryptionAlgorithm)
		{
			var res = 0;
			byte[] buffer = null;
			int bufferSize = 0;
			SBUtils.__Global.SetLength(ref buffer, 0);
			// The first call, with an empty buffer and size 0, only learns the needed size in
			// bufferSize, and its return value is discarded. The second call fills the buffer, and
			// only its result decides whether anything is written. For example, a 2048-byte result
			// gives bufferSize 2048, a 2048-byte buffer, then one Stream.Write of 2048 bytes.
			SaveToBufferPFX(ref buffer, ref bufferSize, Password, KeyEncryptionAlgorithm, CertEncryptionAlgorithm);
			SBUtils.__Global.SetLength(ref buffer, bufferSize);
			res = SaveToBufferPFX(ref buffer, ref bufferSize, Password, KeyEncryptionAlgorithm, CertEncryptionAlgorithm);
			if (res == 0)
			{
				Stream.Write(buffer, 0, bufferSize);
			}

			// The buffer is released whether or not the write happened. A non-zero result returns
			// without writing anything to Stream.
			SBUtils.__Global.ReleaseArray(ref buffer);
			return res;
		}

		/// <include file='SBX509.xml' path='SBX509/TElX509Certificate/SaveToStreamPFX/Overload[2]/*'/>
		public int SaveToStreamPFX(Stream Stream, string Password)
		{
			// Passes fixed key and certificate encryption algorithm codes. Callers who need other
			// codes use the four-argument overload.
			return SaveToStreamPFX(Stream, Password, 29187, 29189);
		}

		/// <include file='SBX509.xml' path='SBX509/TElX509Certificate/SaveToStreamSPC/*'/>
		public int SaveToStreamSPC(Stream Stream)
		{
			var res = 0;
			byte[] buffer = null;
			int bufferSize = 0;
			// Same two-pass sizing as SaveToStreamPFX: the first call reports the size, the second
			// fills the buffer, and Stream receives bytes only on a 0 result.
			SaveToBufferSPC(ref buffer, ref bufferSize);
			SBUtils.__Global.SetLength(ref buffer, bufferSize);
			res = SaveToBufferSPC(ref buffer, ref bufferSize);
			if (res == 0)
			{
				Stream.Write(buffer, 0, bufferSize);
			}

			SBUtils.__Global.ReleaseArray(ref buffer);
			return res;
		}

		/// <include file='SBX509.xml' path='SBX509/TElX509Certificate/SaveKeyToStreamMS/*'/>
		public int SaveKeyToStreamMS(Stream Stream)
		{
			var res = 0;
			byte[] buffer = null;
			int bufferSize = 0;
			// Size query followed by the filling call. Only the second call's result is returned.
			SaveKeyToBufferMS(ref buffer, ref bufferSize);
			SBUtils.__Global.SetLength(ref buffer, bufferSize);
			res = SaveKeyToBufferMS(ref buffer, ref bufferSize);
			if (res == 0)
			{
				Stream.Write(buffer, 0, bufferSize);
			}

			SBUtils.__Global.ReleaseArray(ref buffer);
			return res;
		}

		/// <include file='SBX509.xml' path='SBX509/TElX509Certificate/SaveKeyToStreamNET/*'/>
		public int SaveKeyToStreamNET(Stream Stream, string Password)
		{
			// Returns -1 for every input and writes nothing to Stream, so SaveKeyToFile format 5
			// always reports -1.
			return -1;
		}

		/// <include file='SBX509.xml' path='SBX509/TElX509Certificate/SaveKeyToStreamPVK/Overload[0]/*'/>
		/// <include file='SBX509.xml' path='SBX509/TElX509Certificate/SaveKeyToStreamPVK/Overload[1]/*'/>
		public int SaveKeyToStreamPVK(Stream Stream, string Password, bool UseStrongEncryption = true)
		{
			var res = 0;
			byte[] buffer = null;
			int bufferSize = 0;
			// UseStrongEncryption, which defaults to true, and Password go to both the size query
			// and the filling call, so both passes use the same settings.
			SaveKeyToBufferPVK(ref buffer, ref bufferSize, Password, UseStrongEncryption);
			SBUtils.__Global.SetLength(ref buffer, bufferSize);
			res = SaveKeyToBufferPVK(ref buffer, ref bufferSize, Password, UseStrongEncryption);
			if (res == 0)
			{
				Stream.Write(buffer, 0, bufferSize);
			}

			SBUtils.__Global.ReleaseArray(ref buffer);
			return res;
		}

		/// <include file='SBX509.xml' path='SBX509/TElX509Certificate/SaveKeyToStreamPKCS8/*'/>
		public int SaveKeyToStreamPKCS8(Stream Stream, string Password)
		{
			var res = 0;
			byte[] buffer = null;
			int bufferSize = 0;
			// Two-pass size query then fill, with Password passed to both calls.
			SaveKeyToBufferPKCS8(ref buffer, ref bufferSize, Password);
			SBUtils.__Global.SetLength(ref buffer, bufferSize);
			res = SaveKeyToBufferPKCS8(ref buffer, ref bufferSize, Password);
			if (res == 0)
			{
				Stream.Write(buffer, 0, bufferSize);
			}

			SBUtils.__Global.ReleaseArray(ref buffer);
			return res;
		}

		/// <include file='SBX509.xml' path='SBX509/TElX509Certificate/SaveToFile/*'/>
		public int SaveToFile(string Filename, string Password, int Format)
		{
			var res = 0;
			// FileMode.Create creates or truncates the file before Format is checked. An
			// unsupported Format therefore leaves an empty file behind and returns -1.
			FileStream Stream = new FileStream(Filename, FileMode.Create);
			try
			{
				// Format 1 goes to SaveToStream, 2 to SaveToStreamPEM, 3 to SaveToStreamPFX with
				// its default algorithm codes, and 4 to SaveToStreamSPC. Any other value yields
				// -1.
				switch (Format)
				{
					case 1:
					{
						
						// SaveToStream returns nothing, so its failures surface only as
						// exceptions. DefaultExceptionHandler decides whether to rethrow or turn
						// the exception into -1.
						try
						{
							SaveToStream(Stream);
						}
						catch (Exception E)
						{
							if (SBUtils.__Global.DefaultExceptionHandler(E))
								throw;
							else							
							{
								res = -1;
							}
						}

						break;
					}

					case 2:
					{
						
						try
						{
							SaveToStreamPEM(Stream, Password);
						}
						catch (Exception E)
						{
							if (SBUtils.__Global.DefaultExceptionHandler(E))
								throw;
							else							
							{
								res = -1;
							}
						}

						break;
					}

					case 3:
					{
						// The PFX and SPC writers report failure through return codes and are not
						// wrapped in a catch. Exceptions they raise propagate after the finally
						// block frees the file stream.
						res = SaveToStreamPFX(Stream, Password);
						break;
					}

					case 4:
					{
						res = SaveToStreamSPC((Stream) Stream);
						break;
					}

					default:
					{
						res = -1;
						break;
					}
				}
			}
			finally
			{
				// FreeAndNil runs on every path, including rethrown exceptions, so the file stream
				// is freed before the method exits.
				object StreamTmpVariable = Stream;
				SBUtils.__Global.FreeAndNil(ref StreamTmpVariable);
				Stream = (FileStream) StreamTmpVariable;
			}

			return res;
		}

		/// <include file='SBX509.xml' path='SBX509/TElX509Certificate/SaveKeyToFile/*'/>
		public int SaveKeyToFile(string Filename, string Password, int Format)
		{
			var res = 0;
			FileStream Stream = new FileStream(Filename, FileMode.Create);
			try
			{
				// Format 1 goes to SaveKeyToStream, 2 to SaveKeyToStreamPEM, 3 to SaveToStreamPFX,
				// 4 to SaveKeyToStreamPVK with strong encryption, and 5 to SaveKeyToStreamNET.
				// Other values give -1 after the file has already been created or truncated.
				switch (Format)
				{
					case 1:
					{
						
						try
						{
							SaveKeyToStream(Stream);
						}
						catch (Exception E)
						{
							if (SBUtils.__Global.DefaultExceptionHandler(E))
								throw;
							else							
							{
								res = -1;
							}
						}

						break;
					}

					case 2:
					{
						
						try
						{
							SaveKeyToStreamPEM(Stream, Password);
						}
						catch (Exception E)
						{
							if (SBUtils.__Global.DefaultExceptionHandler(E))
								throw;
							else							
							{
								res = -1;
							}
						}

						break;
					}

					case 3:
					{
						// Format 3 writes the full PFX output through SaveToStreamPFX with its
						// default algorithm codes, the same call SaveToFile makes for format 3.
						res = SaveToStreamPFX(Stream, Password);
						break;
					}

					case 4:
					{
						res = SaveKeyToStreamPVK(Stream, Password);
						break;
					}

					case 5:
					{
						res = SaveKeyToStreamNET(Stream, Password);
						break;
					}

					default:
					{
						res = -1;
						break;
					}
				}
			}
			finally
			{
				object StreamTmpVariable = Stream;
				SBUtils.__Global.FreeAndNil(ref StreamTmpVariable);
				Stream = (FileStream) StreamTmpVariable;
			}

			return res;
		}

		/// <include file='SBX509.xml' path='SBX509/TElX509Certificate/Validate/*'/>
		public bool Validate()
		{
			bool result = false;
			TElPublicKeyCrypto PublicKeyCrypto = null;
			// The license check sits before the try block, so an exception from it is not turned
			// into a false result.
			SBUtils.__Global.CheckLicenseKey();
			try
			{
				result = false;
				// Only a self-signed certificate is checked, because verification uses this
				// certificate's own FKeyMaterial. Any other certificate gives false.
				if (!SelfSigned)
					return result;
				if (FSignatureAlgorithm == null)
					return result;
				// A verifier is created only when the signature algorithm identifier type and this
				// certificate's public key algorithm code match one of the listed pairs. Any other
				// combination returns false without verifying. Both RSA branches also set
				// UseAlgorithmPrefix on the verifier.
				if ((SignatureAlgorithmIdentifier is TElRSAPSSAlgorithmIdentifier) &&
					(PublicKeyAlgorithm == 0 || PublicKeyAlgorithm == 11))
				{
					PublicKeyCrypto = new TElRSAPublicKeyCrypto(SignatureAlgorithm, FCryptoProviderManager,
						FCryptoProvider);
					(PublicKeyCrypto as TElRSAPublicKeyCrypto).UseAlgorithmPrefix = true;
				}
				else if ((SignatureAlgorithmIdentifier is TElRSAAlgorithmIdentifier) &&
					(PublicKeyAlgorithm == 0))
				{
					PublicKeyCrypto = new TElRSAPublicKeyCrypto(SignatureAlgorithm, FCryptoProviderManager,
						FCryptoProvider);
					(PublicKeyCrypto as TElRSAPublicKeyCrypto).UseAlgorithmPrefix = true;
				}
				else if ((SignatureAlgorithmIdentifier is TElDSAAlgorithmIdentifier) &&
					(PublicKeyAlgorithm == 4))
				{
					PublicKeyCrypto = new TElDSAPublicKeyCrypto(SignatureAlgorithm, FCryptoProviderManager,
						FCryptoProvider);
				}
				else if ((PublicKeyAlgorithm == 21) &&
					(SignatureAlgorithmIdentifier is TElECDSAAlgorithmIdentifier))
				{
					PublicKeyCrypto = new TElECDSAPublicKeyCrypto(SignatureAlgorithm, FCryptoProviderManager,
						FCryptoProvider);
				}
				else if ((PublicKeyAlgorithm == 23) &&
					(SignatureAlgorithm == 25))
				{
					PublicKeyCrypto = new TElGOST94PublicKeyCrypto(SignatureAlgorithm, FCryptoProviderManager,
						FCryptoProvider);
				}
				else if ((PublicKeyAlgorithm == 24) &&
					(SignatureAlgorithm == 26))
				{
					PublicKeyCrypto = new TElGOST2001PublicKeyCrypto(SignatureAlgorithm, FCryptoProviderManager,
						FCryptoProvider);
				}
				else
				{
					return result;
				}

				try
				{
					// KeyMaterial is set before LoadParameters and VerifyDetached run. InputIsHash
					// is false, so the certificate bytes are passed as the message, not as a
					// digest.
					PublicKeyCrypto.KeyMaterial = FKeyMaterial;
					PublicKeyCrypto.LoadParameters(FSignatureAlgorithm);
					PublicKeyCrypto.InputIsHash = false;
					// Verifies the FCertificateSize bytes starting at FCertificateOffset in FPData
					// against Signature. A null Signature is passed with length 0, and only a
					// return of 0 counts as valid.
					result = PublicKeyCrypto.VerifyDetached(
						FPData, FCertificateOffset, FCertificateSize, Signature, 0, ((Signature == null) ? 0 : Signature.Length)) == 0;

				}
				finally
				{
					// The verifier is freed even when VerifyDetached throws. The outer catch then
					// routes the exception through DefaultExceptionHandler.
					object PublicKeyCryptoTmpVariable = PublicKeyCrypto;
					SBUtils.__Global.FreeAndNil(ref PublicKeyCryptoTmpVariable);
					PublicKeyCrypto = (TElPublicKeyCrypto) PublicKeyCryptoTmpVariable;
				}

			}
			catch (Exception E)
			{
				if (SBUtils.__Global.DefaultExceptionHandler(E))
				{
					throw;
				}
				else
				{
					result = false;
				}
			}

			return result;
		}

		/// <include file='SBX509.xml' path='SBX509/TElX509Certificate/ValidateWithCA/*'/>
		public bool ValidateWithCA(TElX509Certificate CACertificate)
		{
			bool result = false;
			TElPublicKeyCrypto PublicKeyCrypto = null;
			try
			{
				// The branch is picked from this certificate's signature algorithm, and the CA's
				// public key algorithm must fit it. A mismatch returns false before any verifier
				// is created; for example, signature algorithm code 25 requires CA key algorithm
				// 23.
				if (FSignatureAlgorithm is TElRSAAlgorithmIdentifier)
				{
					if (CACertificate.PublicKeyAlgorithm != 0)
						return result;
					PublicKeyCrypto = new TElRSAPublicKeyCrypto(SignatureAlgorithm, FCryptoProviderManager,
						FCryptoProvider);
				}
				else if (FSignatureAlgorithm is TElRSAPSSAlgorithmIdentifier)
				{
					if ((CACertificate.PublicKeyAlgorithm != 0)
						&& (CACertificate.PublicKeyAlgorithm != 11))
						return result;
					PublicKeyCrypto = new TElRSAPublicKeyCrypto(SignatureAlgorithm, FCryptoProviderManager,
						FCryptoProvider);
				}
				else if ((FSignatureAlgorithm.Algorithm == 5) ||
					(FSignatureAlgorithm.Algorithm == 34) ||
					(FSignatureAlgorithm.Algorithm == 35))
				{
					if (!(CACertificate.PublicKeyAlgorithmIdentifier is TElDSAAlgorithmIdentifier))
						return result;
					PublicKeyCrypto = new TElDSAPublicKeyCrypto(SignatureAlgorithm, FCryptoProviderManager,
						FCryptoProvider);
				}
				else if (FSignatureAlgorithm is TElECDSAAlgorithmIdentifier)
				{
					if (CACertificate.PublicKeyAlgorithm != 21)
						return result;
					PublicKeyCrypto = new TElECDSAPublicKeyCrypto(SignatureAlgorithm, FCryptoProviderManager,
						FCryptoProvider);
				}
				else if (FSignatureAlgorithm.Algorithm == 25)
				{
					if (CACertificate.PublicKeyAlgorithm != 23)
						return result;
					PublicKeyCrypto = new TElGOST94PublicKeyCrypto(SignatureAlgorithm, FCryptoProviderManager,
						FCryptoProvider);
				}
				else if (FSignatureAlgorithm.Algorithm == 26)
				{
					if (CACertificate.PublicKeyAlgorithm != 24)
						return result;
					PublicKeyCrypto = new TElGOST2001PublicKeyCrypto(SignatureAlgorithm, FCryptoProviderManager,
						FCryptoProvider);
				}
				else
				{
					return result;
				}

				try
				{
					// The CA's key material verifies this certificate's signed region, while the
					// signature parameters come from this certificate's FSignatureAlgorithm.
					PublicKeyCrypto.KeyMaterial = CACertificate.KeyMaterial;
					PublicKeyCrypto.LoadParameters(FSignatureAlgorithm);
					PublicKeyCrypto.InputIsHash = false;
					// Success is a VerifyDetached return of 0. CACertificate is dereferenced
					// earlier inside the try, so a null CA raises an exception that the catch
					// below rethrows or turns into false, as DefaultExceptionHandler decides.
					result = PublicKeyCrypto.VerifyDetached(
						FPData, FCertificateOffset, FCertificateSize, Signature, 0, ((Signature == null) ? 0 : Signature.Length)) == 0;

				}
				finally
				{
					object PublicKeyCryptoTmpVariable = PublicKeyCrypto;
					SBUtils.__Global.FreeAndNil(ref PublicKeyCryptoTmpVariable);
					PublicKeyCrypto = (TElPublicKeyCrypto) PublicKeyCryptoTmpVariable;
				}
			}
			catch (Exception E)
			{
				if (SBUtils.__Global.DefaultExceptionHandler(E))
				{
					throw;
				}
				else
				{
					result = false;
				}
			}

			return result;
		}

		/// <include file='SBX509.xml' path='SBX509/TElX509Certificate/GetRSAParams/*'/>
		public bool GetRSAParams(ref byte[] RSAModulus, ref int RSAModulusSize,
			ref byte[] RSAPublicKey, ref int RSAPublicKeySize)
		{
			byte[] Mod = null;
			byte[] PubKey = null;
			bool result = false;
			SBUtils.__Global.SetLength(ref Mod, 0);
			SBUtils.__Global.SetLength(ref PubKey, 0);
			// Works only when the key material is RSA. Otherwise it returns false and leaves both
			// sizes as the caller passed them.
			if (FKeyMaterial != null && (FKeyMaterial as TElRSAKeyMaterial) != null)
			{
				Mod = (FKeyMaterial as TElRSAKeyMaterial).PublicModulus;
				PubKey = (FKeyMaterial as TElRSAKeyMaterial).PublicExponent;
				// If either caller size is too small, both sizes are overwritten with the required
				// lengths and false is returned with nothing copied. For example, a 256-byte
				// modulus and a 3-byte exponent queried with sizes 0 and 0 return false with sizes
				// 256 and 3. A second call with buffers of those sizes copies both and returns
				// true.
				if ((RSAModulusSize < ((Mod == null) ? 0 : Mod.Length))
					|| (RSAPublicKeySize < ((PubKey == null) ? 0 : PubKey.Length)))
				{
					RSAModulusSize = (Mod == null) ? 0 : Mod.Length;
					RSAPublicKeySize = (PubKey == null) ? 0 : PubKey.Length;
					return result;
				}

				// Both sizes are large enough at this point, so the copies fit. Afterwards the
				// sizes report the actual lengths, which may be smaller than what the caller
				// offered.
				SBUtils.__Global.SBMove(Mod, 0, RSAModulus, 0, (Mod == null) ? 0 : Mod.Length);
				SBUtils.__Global.SBMove(PubKey, 0, RSAPublicKey, 0, (PubKey == null) ? 0 : PubKey.Length);
				RSAModulusSize = (Mod == null) ? 0 : Mod.Length;
				RSAPublicKeySize = (PubKey == null) ? 0 : PubKey.Length;
				result = true;
			}

			return result;
		}

		/// <include file='SBX509.xml' path='SBX509/TElX509Certificate/GetDSSParams/*'/>
		public bool GetDSSParams(ref byte[] DSSP, ref int DSSPSize, ref byte[] DSSQ,
			ref int DSSQSize, ref byte[] DSSG, ref int DSSGSize, ref byte[] DSSY, ref int DSSYSize)
		{
			byte[] P = null;
			byte[] Q = null;
			byte[] G = null;
			byte[] Y = null;
			bool result = false;
			SBUtils.__Global.SetLength(ref P, 0);
			SBUtils.__Global.SetLength(ref Q, 0);
			SBUtils.__Global.SetLength(ref G, 0);
			SBUtils.__Global.SetLength(ref Y, 0);
			if (FKeyMaterial != null && (FKeyMaterial as TElDSAKeyMaterial) != null)
			{
				P = (FKeyMaterial as TElDSAKeyMaterial).P;
				Q = (FKeyMaterial as TElDSAKeyMaterial).Q;
				G = (FKeyMaterial as TElDSAKeyMaterial).G;
				Y = (FKeyMaterial as TElDSAKeyMaterial).Y;
				// If any one of the four sizes is too small, all four sizes are set to the needed
				// lengths and false is returned with nothing copied.
				if (((P == null) ? 0 : P.Length) > DSSPSize || ((Q == null) ? 0 : Q.Length) > DSSQSize || ((G == null) ? 0 : G.Length) > DSSGSize || ((Y == null) ? 0 : Y.Length) > DSSYSize)
				{
					DSSPSize = (P == null) ? 0 : P.Length;
					DSSQSize = (Q == null) ? 0 : Q.Length;
					DSSGSize = (G == null) ? 0 : G.Length;
					DSSYSize = (Y == null) ? 0 : Y.Length;
					return result;
				}

				// Sizes are set to the actual lengths before copying, so each SBMove moves exactly
				// that component's bytes.
				DSSPSize = (P == null) ? 0 : P.Length;
				DSSQSize = (Q == null) ? 0 : Q.Length;
				DSSGSize = (G == null) ? 0 : G.Length;
				DSSYSize = (Y == null) ? 0 : Y.Length;
				SBUtils.__Global.SBMove(P, 0, DSSP, 0, DSSPSize);
				SBUtils.__Global.SBMove(Q, 0, DSSQ, 0, DSSQSize);
				SBUtils.__Global.SBMove(G, 0, DSSG, 0, DSSGSize);
				SBUtils.__Global.SBMove(Y, 0, DSSY, 0, DSSYSize);
				result = true;
			}

			return result;
		}

		/// <include file='SBX509.xml' path='SBX509/TElX509Certificate/GetDHParams/*'/>
		public bool GetDHParams(ref byte[] DHP, ref int DHPSize, ref byte[] DHG,
			ref int DHGSize, ref byte[] DHY, ref int DHYSize)
		{
			byte[] P = null;
			byte[] G = null;
			byte[] Y = null;
			bool result = false;
			SBUtils.__Global.SetLength(ref P, 0);
			SBUtils.__Global.SetLength(ref G, 0);
			SBUtils.__Global.SetLength(ref Y, 0);
			// Same contract as GetDSSParams with three components. Key material that is not DH
			// returns false with the sizes unchanged.
			if (FKeyMaterial != null && (FKeyMaterial as TElDHKeyMaterial) != null)
			{
				P = (FKeyMaterial as TElDHKeyMaterial).P;
				G = (FKeyMaterial as TElDHKeyMaterial).G;
				Y = (FKeyMaterial as TElDHKeyMaterial).Y;
				if (((P == null) ? 0 : P.Length) > DHPSize || ((G == null) ? 0 : G.Length) > DHGSize || ((Y == null) ? 0 : Y.Length) > DHYSize)
				{
					DHPSize = (P == null) ? 0 : P.Length;
					DHGSize = (G == null) ? 0 : G.Length;
					DHYSize = (Y == null) ? 0 : Y.Length;
					return result;
				}

				DHPSize = (P == null) ? 0 : P.Length;
				DHGSize = (G == null) ? 0 : G.Length;
				DHYSize = (Y == null) ? 0 : Y.Length;
				SBUtils.__Global.SBMove(P, 0, DHP, 0, DHPSize);
				SBUtils.__Global.SBMove(G, 0, DHG, 0, DHGSize);
				SBUtils.__Global.SBMove(Y, 0, DHY, 0, DHYSize);
				result = true;
			}

			return result;
		}

		/// <include file='SBX509.xml' path='SBX509/TElX509Certificate/GetPublicKeyBlob/Overload[0]/*'/>
		public bool GetPublicKeyBlob(ref byte[] Buffer, ref int Size)
		{
			bool result;
			// Size is set to the blob length in both outcomes, so a false result also tells the
			// caller how large the buffer must be. A null blob counts as length 0 and always
			// succeeds.
			if (((FPublicKeyBlob == null) ? 0 : FPublicKeyBlob.Length) > Size)
			{
				result = false;
			}
			else
			{
				SBUtils.__Global.SBMove(FPublicKeyBlob, 0, Buffer, 0, (FPublicKeyBlob == null) ? 0 : FPublicKeyBlob.Length);
				result = true;
			}

			Size = (FPublicKeyBlob == null) ? 0 : FPublicKeyBlob.Length;
			return result;
		}

		/// <include file='SBX509.xml' path='SBX509/TElX509Certificate/GetPublicKeyBlob/Overload[1]/*'/>
		public void GetPublicKeyBlob(out byte[] Buffer)
		{
			byte[] vbuffer = null;
			int s = 0;
			// The first call, with size 0, only learns the length, and the second fills the
			// buffer. The result is trimmed to s bytes through CloneArray before the working
			// buffer is released.
			GetPublicKeyBlob(ref vbuffer, ref s);
			SBUtils.__Global.SetLength(ref vbuffer, s);
			GetPublicKeyBlob(ref vbuffer, ref s);
			Buffer = (byte[]) SBUtils.__Global.CloneArray(vbuffer, 0, s);
			SBUtils.__Global.ReleaseArray(ref vbuffer);
		}

		/// <include file='SBX509.xml' path='SBX509/TElX509Certificate/GetFullPublicKeyInfo/*'/>
		public byte[] GetFullPublicKeyInfo()
		{
			return (byte[]) SBUtils.__Global.CloneArray(FtbsCertificate.SubjectPublicKeyInfo.FFullData);
		}

		/// <include file='SBX509.xml' path='SBX509/TElX509Certificate/GetHashMD5/*'/>
		public TMessageDigest128 GetHashMD5()
		{
			// Hashes all of FPData, not only the FCertificateOffset and FCertificateSize range
			// used for signature checks. A null FPData hashes as zero bytes, and the SHA-1 and
			// SHA-256 variants below follow the same rule.
			return SBMD.__Global.HashMD5((byte[]) FPData, (uint) (FPData == null ? 0 : FPData.Length));
		}

		/// <include file='SBX509.xml' path='SBX509/TElX509Certificate/GetHashSHA1/*'/>
		public TMessageDigest160 GetHashSHA1()
		{
			return SBSHA.__Global.HashSHA1((byte[]) FPData, (uint) (FPData == null ? 0 : FPData.Length));
		}

		/// <include file='SBX509.xml' path='SBX509/TElX509Certificate/GetHashSHA256/*'/>
		public TMessageDigest256 GetHashSHA256()
		{
			return SBSHA2.__Global.HashSHA256((byte[]) FPData, 0, (uint) (FPData == null ? 0 : FPData.Length));
		}

		/// <include file='SBX509.xml' path='SBX509/TElX509Certificate/GetKeyHashSHA1/*'/>
		public TMessageDigest160 GetKeyHashSHA1()
		{
			int estimatedSize = 0;
			byte[] modulus = null;
			byte[] exponent = null;
			int modulusSize = 0;
			int i=0;
			try
			{

				// For RSA keys the hash covers only the modulus bytes, without the exponent. Other
				// key types hash the raw subject public key info.
				if (PublicKeyAlgorithm == 0)
				{
					modulusSize = 0;
					// Both sizes start at 0, so the first call only reports the modulus and
					// exponent lengths; buffers of those lengths are then filled. If the key
					// material is not RSA, both sizes stay 0 and the empty-array hash below is
					// returned.
					GetRSAParams(ref modulus, ref modulusSize, ref exponent, ref estimatedSize);
					SBUtils.__Global.SetLength(ref modulus, modulusSize);
					SBUtils.__Global.SetLength(ref exponent, estimatedSize);
					GetRSAParams(ref modulus, ref modulusSize, ref exponent, ref estimatedSize);
					// Skips leading zero bytes of the modulus. For example, 00 C3 9A gives i = 1,
					// so hashing starts at C3. An all-zero or empty modulus leaves i equal to
					// modulusSize, and the hash of an empty array is returned.
					for (i = 0; !((i >= modulusSize) || (modulus[i] != 0)); i++) { }				
					if (i < modulusSize)
					{
						return SBSHA.__Global.HashSHA1(SBUtils.__Global.CloneArray(modulus, i, (modulusSize-i)));
					}
					else
					{
						return SBSHA.__Global.HashSHA1((byte[])SBUtils.__Global.EmptyArray());
					}
					
				}
				else
				{
					return SBSHA.__Global.HashSHA1(FtbsCertificate.FSubjectPublicKeyInfo.FRawData);
				}
			}
			finally
			{
				// Both working arrays are released on every return path, including the returns
				// inside the branches.
				SBUtils.__Global.ReleaseArrays(ref modulus, ref exponent);
			}
		}

		/// <include file='SBX509.xml' path='SBX509/TElX509Certificate/GetKeyHashSHA256/*'/>
		public TMessageDigest256 GetKeyHashSHA256()
		{
			int estimatedSize = 0;
			byte[] modulus = null;
			byte[] exponent = null;
			int modulusSize = 0;
			int i=0;
			byte[] tmpBuff;
			try
			{
				if (PublicKeyAlgorithm == 0)
				{
					modulusSize = 0;
					// Same two-pass size query as GetKeyHashSHA1.
					GetRSAParams(ref modulus, ref modulusSize, ref exponent, ref estimatedSize);
					SBUtils.__Global.SetLength(ref modulus, modulusSize);
					SBUtils.__Global.SetLength(ref exponent, estimatedSize);
					GetRSAParams(ref modulus, ref modulusSize, ref exponent, ref estimatedSize);
					// Same leading-zero skip as GetKeyHashSHA1, so both digests cover the same
					// bytes for a given RSA key.
					for (i = 0; !((i >= modulusSize) || (modulus[i] != 0)); i++) { }
									
					if (i < modulusSize)
					{
						tmpBuff = SBUtils.__Global.CloneArray(modulus, i, (modulusSize - i));
						var hash = SBSHA2.__Global.HashSHA256((byte[]) tmpBuff, 0, (uint) (tmpBuff == null ? 0 : tmpBuff.Length));
						// The trimmed array is released once the digest has been computed into
						// hash.
						SBUtils.__Global.ReleaseArray(ref tmpBuff);
						return hash;
					}
					else
					{
						return SBSHA2.__Global.HashSHA256((byte[])SBUtils.__Global.EmptyArray(), 0, 0u);
					}
				}
				else
				{
					return SBSHA2.__Global.HashSHA256((byte[]) FtbsCertificate.FSubjectPublicKeyInfo.FRawData, 0, (uint) (FtbsCertificate.FSubjectPublicKeyInfo.FRawData == null ? 0 : FtbsCertificate.FSubjectPublicKeyInfo.FRawData.Length));
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref modulus, ref exponent);
			}
		}

		/// <include file='SBX509.xml' path='SBX509/TElX509Certificate/GetCertificateHash/*'/>
		public byte[] GetCertificateHash(int Alg)
		{
			// Alg selects the hash algorithm for TElHashFunction.Hash. The input is all of FPData,
			// or zero bytes when FPData is null.
			return TElHashFunction.Hash(Alg, (byte[]) FPData, 0, (FPData == null ? 0 : FPData.Length));
		}

		/// <include file='SBX509.xml' path='SBX509/TElX509Certificate/GetZIPCertIdentifier/*'/>
		public byte[] GetZIPCertIdentifier()
		{
			// Hashes the full subject public key info with a fixed algorithm code and no explicit
			// crypto provider. The finally block releases the hash object and the info array after
			// Finish has produced the return value.
			var res = GetFullPublicKeyInfo();
			TElHashFunction HashObj = null;
			try
			{
				HashObj = new TElHashFunction(28929, (TElCustomCryptoProvider) null);
				HashObj.Update(res);
				return HashObj.Finish();
			}
			finally
			{
				object HashObjTmpVariable = HashObj;
				SBUtils.__Global.FreeAndNil(ref HashObjTmpVariable);
				HashObj = (TElHashFunction) HashObjTmpVariable;
				SBUtils.__Global.ReleaseArray(ref res);
			}
		}

		/// <include file='SBX509.xml' path='SBX509/TElX509Certificate/GetPublicKeySize/*'/>
		public int GetPublicKeySize()
		{
			// Returns 0 when no key material is loaded, otherwise the key material's Bits value.
			return FKeyMaterial == null ? 0 : FKeyMaterial.Bits;
		}

		/// <include file='SBX509.xml' path='SBX509/TElX509Certificate/IsKeyValid/*'/>
		public bool IsKeyValid()
		{
			// With no private key the result is false, and the key material's Valid flag is not
			// consulted.
			if (!PrivateKeyExists)
			{
				return false;
			}
			else
			{
				return FKeyMaterial.Valid;
			}
		}

		/// <include file='SBX509.xml' path='SBX509/TElX509Certificate/WriteSerialNumber/*'/>
		public byte[] WriteSerialNumber()
		{
			// A null or empty serial number is written as the integer 0 instead of as an empty
			// integer.
			if (((FtbsCertificate.SerialNumber == null) ? 0 : FtbsCertificate.SerialNumber.Length) > 0)
				return SBASN1.__Global.WriteInteger((byte[]) FtbsCertificate.SerialNumber, 2);
			else
				return SBASN1.__Global.WriteInteger(0, 2);
		}

		/// <include file='SBX509.xml' path='SBX509/TElX509Certificate/WriteExtensionSubjectKeyIdentifier/*'/>
		public byte[] WriteExtensionSubjectKeyIdentifier()
		{
			// The writer is built over this certificate's extension list and freed in finally once
			// the encoded extension has been produced.
			TElExtensionWriter ExtensionWriter = new TElExtensionWriter(FCertificateExtensions, true);
			try
			{
				return ExtensionWriter.WriteExtensionSubjectKeyIdentifier();
			}
			finally
			{
				object ExtensionWriterTmpVariable = ExtensionWriter;
				SBUtils.__Global.FreeAndNil(ref ExtensionWriterTmpVariable);
				ExtensionWriter = (TElExtensionWriter) ExtensionWriterTmpVariable;
			}
		}
	}
}
