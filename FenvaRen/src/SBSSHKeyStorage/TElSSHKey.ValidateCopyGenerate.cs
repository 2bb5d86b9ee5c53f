/*
 * Checks, deep-copies, resets and generates RSA, DSS and ECC SSH keys held as byte-array fields on
 * TElSSHKey. IsKeyValid and Generate each build a temporary key-material object from the library,
 * use it for one job, and free it in a finally block. Generate fills the algorithm-specific fields
 * and FKeyBlob and then runs the shared post-steps that rebuild the SSH blob and key material.
 * Copy and Clone move those same fields into another instance. Copy and Generate check the license
 * before doing anything else, so either can throw before any field is touched.
 */
using SBConstants;
namespace SBSSHKeyStorage
{
	using SBStringList;
	using SBX509;
	using System;
	using SBUtils;
	using SBSSHCommon;
	using SBCryptoProv;
	
	#region SClasses
	
	/// <summary>
	///  Represents an SSH key object.
	///  </summary>
	public partial class TElSSHKey : SBUtils.TSBDisposableBase
	{
		private const int SB_SSH_KEY_ALGORITHM_RSA = 0;
		private const int SB_SSH_KEY_ALGORITHM_DSS = 1;
		private const int SB_SSH_KEY_ALGORITHM_ECC = 2;
		private const int SB_SSH_KEY_ALGORITHM_NONE = 65535;
		private const int SB_PRODUCT_SSHKEYREADER = 3;
		private const int SB_ERROR_UNSUPPORTED_KEY_TYPE = 3333;
		private const int SB_ERROR_NO_RANDOM_GENERATOR = 3334;
		private const int SB_EC_FIELD_GF_2M = 24577;
		private const string SInsufficientLicenseKey = "Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.";

		/// <summary>
		///  This function checks if the key contained within this class is valid. RSA, DSS and ECC private keys and DSS public keys are checked.
		///  <br>
		///  <b>
		///  true if the key is valid, false otherwise.
		///  
		/// </b>
		///  </summary>
		public bool IsKeyValid()
		{
			// The result starts as false, so any algorithm value that reaches no branch reports an
			// invalid key.
			bool result = false;
			if (IsPrivate)
			{
				// Private RSA keys are checked from the encoded FKeyBlob, not from the separate
				// modulus and exponent fields, so those fields do not affect the result here.
				if (Algorithm == SB_SSH_KEY_ALGORITHM_RSA)
				{
					SBPublicKeyCrypto.TElRSAKeyMaterial rsa_key_material = new SBPublicKeyCrypto.TElRSAKeyMaterial();
					try
					{
						rsa_key_material.LoadSecret(FKeyBlob, 0, FKeyBlob == null ? 0 : FKeyBlob.Length);
						result = rsa_key_material.Valid;
					}
					finally
					{
						// The typed local is passed through an object variable because the ref
						// parameter is typed object; the updated reference is then cast back.
						object tempObj = rsa_key_material;
						SBUtils.__Global.FreeAndNil(ref tempObj);
						rsa_key_material = (SBPublicKeyCrypto.TElRSAKeyMaterial) tempObj;
					}
				}
				else if (Algorithm == SB_SSH_KEY_ALGORITHM_DSS)
				{
					// Private DSS keys are checked from all five parameters, including the secret
					// X.
					SBPublicKeyCrypto.TElDSAKeyMaterial dsa_key_material = new SBPublicKeyCrypto.TElDSAKeyMaterial();
					try
					{
						dsa_key_material.P = FDSSP;
						dsa_key_material.Q = FDSSQ;
						dsa_key_material.G = FDSSG;
						dsa_key_material.Y = FDSSY;
						dsa_key_material.X = FDSSX;
						result = dsa_key_material.Valid;
					}
					finally
					{
						object tempObj = dsa_key_material;
						SBUtils.__Global.FreeAndNil(ref tempObj);
						dsa_key_material = (SBPublicKeyCrypto.TElDSAKeyMaterial) tempObj;
					}
				}
				else if (Algorithm == SB_SSH_KEY_ALGORITHM_ECC)
				{
					SBPublicKeyCrypto.TElECKeyMaterial ecc_key_material = new SBPublicKeyCrypto.TElECKeyMaterial();
					try
					{
						// The inner catch turns any exception into false, including an FCurveID
						// that is not a valid index into the conversion table.
						try
						{
							ecc_key_material.Curve = SBSSHConstants.__Global.SSH2EllipticCurvesConversionTable[FCurveID];
							ecc_key_material.D = FECCD;
							ecc_key_material.QX = FECCQX;
							ecc_key_material.QY = FECCQY;
							result = ecc_key_material.Valid;
						}
						catch (Exception)
						{
							result = false;
						}
					}
					finally
					{
						object tempObj = ecc_key_material;
						SBUtils.__Global.FreeAndNil(ref tempObj);
						ecc_key_material = (SBPublicKeyCrypto.TElECKeyMaterial) tempObj;
					}
				}
				else
				{
					// This covers SB_SSH_KEY_ALGORITHM_NONE, which Clear sets, so a cleared key
					// marked private reports invalid.
					result = false;
				}
				return result;
			}
			else
			{
				// Public DSS keys are checked without X.
				if (Algorithm == SB_SSH_KEY_ALGORITHM_DSS)
				{
					SBPublicKeyCrypto.TElDSAKeyMaterial dsa_key_material = new SBPublicKeyCrypto.TElDSAKeyMaterial();
					try
					{
						dsa_key_material.P = FDSSP;
						dsa_key_material.Q = FDSSQ;
						dsa_key_material.G = FDSSG;
						dsa_key_material.Y = FDSSY;
						result = dsa_key_material.Valid;
					}
					finally
					{
						object tempObj = dsa_key_material;
						SBUtils.__Global.FreeAndNil(ref tempObj);
						dsa_key_material = (SBPublicKeyCrypto.TElDSAKeyMaterial) tempObj;
					}
				}
				else
				{
					// Every other public key is accepted without checks. That includes RSA, ECC
					// and a cleared key, because Clear sets FIsPrivate to false and the algorithm
					// to NONE.
					result = true;
				}
				return result;
			}
		}
		
		// Make a deep copy of the object
		public virtual void Copy(ref TElSSHKey Dest)
		{
			// The license check runs before Dest is touched, so a failure leaves Dest unchanged.
			// If neither package is included, EElLicenseError is thrown.
			SBUtils.__Global.CheckLicenseKey(SB_PRODUCT_SSHKEYREADER);
			if (!SBUtils.__Global.SwSPackageIncluded(13) && !SBUtils.__Global.SwSPackageIncluded(14))
			{
				throw new SBUtils.EElLicenseError(SInsufficientLicenseKey);
			}
			// A null Dest gets a new instance, which reaches the caller through the ref parameter.
			// Otherwise the caller's existing object is overwritten field by field.
			if (Dest == null)
			{
				Dest = new TElSSHKey();
			}
			
			Dest.FAlgorithm = FAlgorithm;
			Dest.FIsPrivate = FIsPrivate;
			Dest.FIsPublic = FIsPublic;
			// The provider manager reference is assigned, not cloned.
			Dest.FCryptoProviderManager = FCryptoProviderManager;
			
			// Only the arrays of the current algorithm are copied, and other algorithms' arrays in
			// Dest keep whatever they held. For RSA, only the modulus and the two exponents are
			// copied here; FRSAP, FRSAQ and FRSAIQMP are not. Each array is first resized to the
			// source length (0 when null) and then filled by SBMove.
			if (FAlgorithm == SB_SSH_KEY_ALGORITHM_RSA)
			{
				SBUtils.__Global.SetLength(ref Dest.FRSAPublicModulus, FRSAPublicModulus == null ? 0 : FRSAPublicModulus.Length);
				SBUtils.__Global.SBMove(FRSAPublicModulus, 0, Dest.FRSAPublicModulus, 0, FRSAPublicModulus == null ? 0 : FRSAPublicModulus.Length);
				SBUtils.__Global.SetLength(ref Dest.FRSAPublicExponent, FRSAPublicExponent == null ? 0 : FRSAPublicExponent.Length);
				SBUtils.__Global.SBMove(FRSAPublicExponent, 0, Dest.FRSAPublicExponent, 0, FRSAPublicExponent == null ? 0 : FRSAPublicExponent.Length);
				SBUtils.__Global.SetLength(ref Dest.FRSAPrivateExponent, FRSAPrivateExponent == null ? 0 : FRSAPrivateExponent.Length);
				SBUtils.__Global.SBMove(FRSAPrivateExponent, 0, Dest.FRSAPrivateExponent, 0, FRSAPrivateExponent == null ? 0 : FRSAPrivateExponent.Length);
			}
			else if (FAlgorithm == SB_SSH_KEY_ALGORITHM_DSS)
			{
				SBUtils.__Global.SetLength(ref Dest.FDSSP, FDSSP == null ? 0 : FDSSP.Length);
				SBUtils.__Global.SBMove(FDSSP, 0, Dest.FDSSP, 0, FDSSP == null ? 0 : FDSSP.Length);
				SBUtils.__Global.SetLength(ref Dest.FDSSQ, FDSSQ == null ? 0 : FDSSQ.Length);
				SBUtils.__Global.SBMove(FDSSQ, 0, Dest.FDSSQ, 0, FDSSQ == null ? 0 : FDSSQ.Length);
				SBUtils.__Global.SetLength(ref Dest.FDSSG, FDSSG == null ? 0 : FDSSG.Length);
				SBUtils.__Global.SBMove(FDSSG, 0, Dest.FDSSG, 0, FDSSG == null ? 0 : FDSSG.Length);
				SBUtils.__Global.SetLength(ref Dest.FDSSY, FDSSY == null ? 0 : FDSSY.Length);
				SBUtils.__Global.SBMove(FDSSY, 0, Dest.FDSSY, 0, FDSSY == null ? 0 : FDSSY.Length);
				SBUtils.__Global.SetLength(ref Dest.FDSSX, FDSSX == null ? 0 : FDSSX.Length);
				SBUtils.__Global.SBMove(FDSSX, 0, Dest.FDSSX, 0, FDSSX == null ? 0 : FDSSX.Length);
			}
			else if (FAlgorithm == SB_SSH_KEY_ALGORITHM_ECC)
			{
				// The curve index is copied along with D, QX and QY so that IsKeyValid on Dest
				// looks up the same curve.
				Dest.FCurveID = FCurveID;
				SBUtils.__Global.SetLength(ref Dest.FECCD, FECCD == null ? 0 : FECCD.Length);
				SBUtils.__Global.SBMove(FECCD, 0, Dest.FECCD, 0, FECCD == null ? 0 : FECCD.Length);
				SBUtils.__Global.SetLength(ref Dest.FECCQX, FECCQX == null ? 0 : FECCQX.Length);
				SBUtils.__Global.SBMove(FECCQX, 0, Dest.FECCQX, 0, FECCQX == null ? 0 : FECCQX.Length);
				SBUtils.__Global.SetLength(ref Dest.FECCQY, FECCQY == null ? 0 : FECCQY.Length);
				SBUtils.__Global.SBMove(FECCQY, 0, Dest.FECCQY, 0, FECCQY == null ? 0 : FECCQY.Length);
			}
			
			// Both blobs are sized here but filled only after the certificate and key material are
			// cloned.
			SBUtils.__Global.SetLength(ref Dest.FKeyBlob, FKeyBlob == null ? 0 : FKeyBlob.Length);
			SBUtils.__Global.SetLength(ref Dest.FPublicKeyBlob, FPublicKeyBlob == null ? 0 : FPublicKeyBlob.Length);
			
			Dest.FComment = FComment;
			Dest.FSubject = FSubject;
			Dest.FHeaders.Assign(FHeaders);
			Dest.FKeyFormat = FKeyFormat;
			
			// If the source has no certificate, any certificate already in Dest is left as it is.
			// The same holds for FKeyMaterial just below.
			if (FCert != null)
			{
				if (Dest.FCert == null)
				{
					// Dest gets an empty certificate to clone into when it has none, because Clone
					// writes into an existing target.
					Dest.FCert = new TElX509Certificate(null);
				}
				FCert.Clone(Dest.FCert, true);
			}
			if (FKeyMaterial != null)
			{
				Dest.FKeyMaterial = FKeyMaterial.Clone() as SBPublicKeyCrypto.TElPublicKeyMaterial;
			}
			
			SBUtils.__Global.SBMove(FKeyBlob, 0, Dest.FKeyBlob, 0, FKeyBlob == null ? 0 : FKeyBlob.Length);
			
			SBUtils.__Global.SBMove(FPublicKeyBlob, 0, Dest.FPublicKeyBlob, 0, FPublicKeyBlob == null ? 0 : FPublicKeyBlob.Length);
			
			// FSSHKeyBlob is copied for every algorithm, like FKeyBlob and FPublicKeyBlob.
			SBUtils.__Global.SetLength(ref Dest.FSSHKeyBlob, FSSHKeyBlob == null ? 0 : FSSHKeyBlob.Length);
			SBUtils.__Global.SBMove(FSSHKeyBlob, 0, Dest.FSSHKeyBlob, 0, FSSHKeyBlob == null ? 0 : FSSHKeyBlob.Length);
		}
		
		// Resets the key
		public virtual void Clear()
		{
			// Clear resets the algorithm, flags, headers, format and every key array, including
			// the RSA CRT fields that Copy does not carry. It does not touch FCert, FKeyMaterial,
			// FCurveID or FCryptoProviderManager.
			FAlgorithm = SB_SSH_KEY_ALGORITHM_NONE;
			FKeyBlob = SBUtils.__Global.EmptyArray();
			FPublicKeyBlob = SBUtils.__Global.EmptyArray();
			FIsPrivate = false;
			FIsPublic = false;
			FComment = SBUtils.__Global.EmptyArray();
			FSubject = SBUtils.__Global.EmptyArray();
			FHeaders.Clear();
			// After a reset the key format goes back to kfOpenSSH.
			FKeyFormat = TSBSSHKeyFormat.kfOpenSSH;
			FRSAPublicExponent = SBUtils.__Global.EmptyArray();
			FRSAPrivateExponent = SBUtils.__Global.EmptyArray();
			FRSAPublicModulus = SBUtils.__Global.EmptyArray();
			FRSAIQMP = SBUtils.__Global.EmptyArray();
			FRSAP = SBUtils.__Global.EmptyArray();
			FRSAQ = SBUtils.__Global.EmptyArray();
			FDSSP = SBUtils.__Global.EmptyArray();
			FDSSQ = SBUtils.__Global.EmptyArray();
			FDSSG = SBUtils.__Global.EmptyArray();
			FDSSY = SBUtils.__Global.EmptyArray();
			FDSSX = SBUtils.__Global.EmptyArray();
			FECCD = SBUtils.__Global.EmptyArray();
			FECCQX = SBUtils.__Global.EmptyArray();
			FECCQY = SBUtils.__Global.EmptyArray();
			FSSHKeyBlob = SBUtils.__Global.EmptyArray();
		}
		
		// Makes a deep copy of the object
		public virtual TElSSHKey Clone()
		{
			// Clone goes through Copy, so it performs the same license check and can throw
			// EElLicenseError.
			TElSSHKey Result = new TElSSHKey();
			Copy(ref Result);
			return Result;
		}
		
		// Creates a new empty instance of the class
		public virtual TElSSHKey CreateObjectInstance()
		{
			// Unlike Clone, this returns a fresh empty instance with no license check and no
			// copying.
			return new TElSSHKey();
		}
		
		/// <summary>
		///  Generates a private SSH key.
		///  <br>
		///  Parameters:
		///  <br>Algorithm - One of the SSH key algorithms: RSA, DSS or ECC.
		///  <br>Bits - Number of bits in the key to generate. For ECC keys, up to 256 bits selects the first curve, up to 384 bits the second one, anything larger the third one.
		///  <br>
		///  <b>0 if successful, error constant otherwise</b>
		///  </summary>
		public int Generate(int Algorithm, int Bits)
		{
			// Generation is gated by the same license check as Copy.
			SBUtils.__Global.CheckLicenseKey(SB_PRODUCT_SSHKEYREADER);
			if (!SBUtils.__Global.SwSPackageIncluded(13) && !SBUtils.__Global.SwSPackageIncluded(14))
			{
				throw new SBUtils.EElLicenseError(SInsufficientLicenseKey);
			}
			// The headers are cleared before generation starts, so they are empty afterwards even
			// when generation fails.
			FHeaders.Clear();
			int Result = 0;
			try
			{
				if (Algorithm == SB_SSH_KEY_ALGORITHM_RSA)
				{
					// The error code is set before the work starts. For RSA and DSS, an exception
					// from the key material is not caught here: it frees the object in finally and
					// leaves the method, so this code is returned only if no exception occurs. The
					// outer try has an empty finally and adds no handling.
					Result = SB_ERROR_NO_RANDOM_GENERATOR;
					SBPublicKeyCrypto.TElRSAKeyMaterial rsa_key_material = new SBPublicKeyCrypto.TElRSAKeyMaterial();
					try
					{
						rsa_key_material.Generate(Bits);
						int blobSize = 0;
						// The first call is made with blobSize 0. The blobSize it returns sizes
						// FKeyBlob, and the second call then writes the encoded key into it.
						rsa_key_material.SaveSecret(ref FKeyBlob, 0, ref blobSize);
						SBUtils.__Global.SetLength(ref FKeyBlob, blobSize);
						rsa_key_material.SaveSecret(ref FKeyBlob, 0, ref blobSize);
						SBUtils.__Global.SetLength(ref FRSAPublicExponent, rsa_key_material.PublicExponent == null ? 0 : rsa_key_material.PublicExponent.Length);
						SBUtils.__Global.SBMove(rsa_key_material.PublicExponent, 0, FRSAPublicExponent, 0, rsa_key_material.PublicExponent == null ? 0 : rsa_key_material.PublicExponent.Length);
						SBUtils.__Global.SetLength(ref FRSAPrivateExponent, rsa_key_material.PrivateExponent == null ? 0 : rsa_key_material.PrivateExponent.Length);
						SBUtils.__Global.SBMove(rsa_key_material.PrivateExponent, 0, FRSAPrivateExponent, 0, rsa_key_material.PrivateExponent == null ? 0 : rsa_key_material.PrivateExponent.Length);
						SBUtils.__Global.SetLength(ref FRSAPublicModulus, rsa_key_material.PublicModulus == null ? 0 : rsa_key_material.PublicModulus.Length);
						SBUtils.__Global.SBMove(rsa_key_material.PublicModulus, 0, FRSAPublicModulus, 0, rsa_key_material.PublicModulus == null ? 0 : rsa_key_material.PublicModulus.Length);
					}
					finally
					{
						object tempObj = rsa_key_material;
						SBUtils.__Global.FreeAndNil(ref tempObj);
						rsa_key_material = (SBPublicKeyCrypto.TElRSAKeyMaterial) tempObj;
					}
					// The algorithm is recorded only after the key material has been freed without
					// an exception.
					FAlgorithm = SB_SSH_KEY_ALGORITHM_RSA;
					Result = 0;
				}
				else if (Algorithm == SB_SSH_KEY_ALGORITHM_DSS)
				{
					Result = SB_ERROR_NO_RANDOM_GENERATOR;
					SBPublicKeyCrypto.TElDSAKeyMaterial dsa_key_material = new SBPublicKeyCrypto.TElDSAKeyMaterial();
					try
					{
						dsa_key_material.Generate(Bits);
						int blobSize = 0;
						// This uses the same two-call sizing as the RSA branch: the first encode
						// reports the length in blobSize, and the second fills the resized
						// FKeyBlob.
						dsa_key_material.EncodePrivateKey(dsa_key_material.P, 0, dsa_key_material.P == null ? 0 : dsa_key_material.P.Length, dsa_key_material.Q, 0, dsa_key_material.Q == null ? 0 : dsa_key_material.Q.Length, dsa_key_material.G, 0, dsa_key_material.G == null ? 0 : dsa_key_material.G.Length, dsa_key_material.Y, 0, dsa_key_material.Y == null ? 0 : dsa_key_material.Y.Length, dsa_key_material.X, 0, dsa_key_material.X == null ? 0 : dsa_key_material.X.Length, ref FKeyBlob, 0, ref blobSize);
						SBUtils.__Global.SetLength(ref FKeyBlob, blobSize);
						dsa_key_material.EncodePrivateKey(dsa_key_material.P, 0, dsa_key_material.P == null ? 0 : dsa_key_material.P.Length, dsa_key_material.Q, 0, dsa_key_material.Q == null ? 0 : dsa_key_material.Q.Length, dsa_key_material.G, 0, dsa_key_material.G == null ? 0 : dsa_key_material.G.Length, dsa_key_material.Y, 0, dsa_key_material.Y == null ? 0 : dsa_key_material.Y.Length, dsa_key_material.X, 0, dsa_key_material.X == null ? 0 : dsa_key_material.X.Length, ref FKeyBlob, 0, ref blobSize);
						SBUtils.__Global.SetLength(ref FDSSP, dsa_key_material.P == null ? 0 : dsa_key_material.P.Length);
						SBUtils.__Global.SBMove(dsa_key_material.P, 0, FDSSP, 0, dsa_key_material.P == null ? 0 : dsa_key_material.P.Length);
						SBUtils.__Global.SetLength(ref FDSSQ, dsa_key_material.Q == null ? 0 : dsa_key_material.Q.Length);
						SBUtils.__Global.SBMove(dsa_key_material.Q, 0, FDSSQ, 0, dsa_key_material.Q == null ? 0 : dsa_key_material.Q.Length);
						SBUtils.__Global.SetLength(ref FDSSG, dsa_key_material.G == null ? 0 : dsa_key_material.G.Length);
						SBUtils.__Global.SBMove(dsa_key_material.G, 0, FDSSG, 0, dsa_key_material.G == null ? 0 : dsa_key_material.G.Length);
						SBUtils.__Global.SetLength(ref FDSSY, dsa_key_material.Y == null ? 0 : dsa_key_material.Y.Length);
						SBUtils.__Global.SBMove(dsa_key_material.Y, 0, FDSSY, 0, dsa_key_material.Y == null ? 0 : dsa_key_material.Y.Length);
						SBUtils.__Global.SetLength(ref FDSSX, dsa_key_material.X == null ? 0 : dsa_key_material.X.Length);
						SBUtils.__Global.SBMove(dsa_key_material.X, 0, FDSSX, 0, dsa_key_material.X == null ? 0 : dsa_key_material.X.Length);
					}
					finally
					{
						object tempObj = dsa_key_material;
						SBUtils.__Global.FreeAndNil(ref tempObj);
						dsa_key_material = (SBPublicKeyCrypto.TElDSAKeyMaterial) tempObj;
					}
					FAlgorithm = SB_SSH_KEY_ALGORITHM_DSS;
					Result = 0;
				}
				else if (Algorithm == SB_SSH_KEY_ALGORITHM_ECC)
				{
					Result = SB_ERROR_NO_RANDOM_GENERATOR;
					// The bit count picks a row of SSH2EllipticCurvesConversionTable. Bits up to
					// 256 give index 0, 257 to 384 give 1, and anything larger gives 2. For
					// example, 384 gives 1 and 521 gives 2. Zero and negative values also give 0.
					int curveIndex = 0;
					if (Bits > 256)
					{
						curveIndex = 1;
						if (Bits > 384)
						{
							curveIndex = 2;
						}
					}
					int Curve = curveIndex;
					SBPublicKeyCrypto.TElECKeyMaterial ecc_key_material = new SBPublicKeyCrypto.TElECKeyMaterial();
					try
					{
						try
						{
							ecc_key_material.Curve = SBSSHConstants.__Global.SSH2EllipticCurvesConversionTable[Curve];
							int fld_size;
							// Both branches compute the byte width of the field from the bit count
							// of P.
							if (ecc_key_material.FieldType == SB_EC_FIELD_GF_2M)
							{
								fld_size = ((SBUtils.__Global.BufferBitCount(ecc_key_material.P, 0, ecc_key_material.P == null ? 0 : ecc_key_material.P.Length) + 7) >> 3);
							}
							else
							{
								// For a prime field the byte width is the bit count of P rounded
								// up: a 256-bit P gives (256 + 7) >> 3 = 32 bytes and a 521-bit P
								// gives 66 bytes.
								fld_size = ((SBUtils.__Global.BufferBitCount(ecc_key_material.P, 0, ecc_key_material.P == null ? 0 : ecc_key_material.P.Length) + 7) >> 3);
							}
							// The key pair is generated only after the curve is set, because the
							// field size above is read from that curve's P.
							ecc_key_material.Generate();
							SBUtils.__Global.SetLength(ref FECCD, ecc_key_material.D == null ? 0 : ecc_key_material.D.Length);
							SBUtils.__Global.SBMove(ecc_key_material.D, 0, FECCD, 0, ecc_key_material.D == null ? 0 : ecc_key_material.D.Length);
							// QX is right-aligned in a buffer of exactly fld_size bytes, and the
							// leading gap is zeroed by the loop. For example, with fld_size 32 and
							// a 31-byte QX, the bytes go to offsets 1..31 and the loop clears byte
							// 0. When QX already has 32 bytes, j is -1 and the loop does not run.
							SBUtils.__Global.SetLength(ref FECCQX, fld_size);
							SBUtils.__Global.SBMove(ecc_key_material.QX, 0, FECCQX, fld_size - (ecc_key_material.QX == null ? 0 : ecc_key_material.QX.Length), ecc_key_material.QX == null ? 0 : ecc_key_material.QX.Length);
							int k = 0;
							int j = (fld_size - (ecc_key_material.QX == null ? 0 : ecc_key_material.QX.Length)) - 1;
							while (k <= j)
							{
								FECCQX[k] = 0;
								k ++;
							}
							// QY is padded the same way, so both coordinates have the same fixed
							// width before encoding.
							SBUtils.__Global.SetLength(ref FECCQY, fld_size);
							SBUtils.__Global.SBMove(ecc_key_material.QY, 0, FECCQY, fld_size - (ecc_key_material.QY == null ? 0 : ecc_key_material.QY.Length), ecc_key_material.QY == null ? 0 : ecc_key_material.QY.Length);
							k = 0;
							j = (fld_size - (ecc_key_material.QY == null ? 0 : ecc_key_material.QY.Length)) - 1;
							while (k <= j)
							{
								FECCQY[k] = 0;
								k ++;
							}
							int blobSize = 0;
							// The padded coordinates, not the raw QX and QY, are encoded into
							// FKeyBlob with the same two-call sizing used for RSA and DSS.
							ecc_key_material.EncodePrivateKey(FECCD, 0, FECCD == null ? 0 : FECCD.Length, FECCQX, 0, FECCQX == null ? 0 : FECCQX.Length, FECCQY, 0, FECCQY == null ? 0 : FECCQY.Length, ecc_key_material.Curve, ref FKeyBlob, 0, ref blobSize);
							SBUtils.__Global.SetLength(ref FKeyBlob, blobSize);
							ecc_key_material.EncodePrivateKey(FECCD, 0, FECCD == null ? 0 : FECCD.Length, FECCQX, 0, FECCQX == null ? 0 : FECCQX.Length, FECCQY, 0, FECCQY == null ? 0 : FECCQY.Length, ecc_key_material.Curve, ref FKeyBlob, 0, ref blobSize);
							// The curve index and algorithm are stored only when encoding
							// succeeds. If an earlier step throws, FECCD, FECCQX or FECCQY may
							// already hold new values while FAlgorithm and FCurveID keep their old
							// ones.
							FCurveID = Curve;
							FAlgorithm = SB_SSH_KEY_ALGORITHM_ECC;
							Result = 0;
						}
						catch (Exception)
						{
						}
					}
					finally
					{
						object tempObj = ecc_key_material;
						SBUtils.__Global.FreeAndNil(ref tempObj);
						ecc_key_material = (SBPublicKeyCrypto.TElECKeyMaterial) tempObj;
					}
				}
				else
				{
					// Any algorithm value other than the three supported ones returns this code
					// without touching the key fields.
					Result = SB_ERROR_UNSUPPORTED_KEY_TYPE;
				}
				// The post-steps run only on success and in this order: trim the parameters,
				// rebuild the SSH blob, mark the key private, then set up the key material.
				// FIsPublic is not changed by Generate.
				if (Result == 0)
				{
					TrimParams();
					RegenerateSSHBlob();
					FIsPrivate = true;
					SetupKeyMaterial();
				}
			}
			finally
			{
			}
			// Returns 0 on success, the unsupported-type code for an unknown algorithm, or the
			// random-generator code when ECC generation fails.
			return Result;
		}
	}
	#endregion
}
