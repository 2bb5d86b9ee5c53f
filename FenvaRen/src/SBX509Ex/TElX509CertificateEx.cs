/*
 * Extends the X.509 certificate class with certificate creation: it chooses public-key and
 * signature algorithm identifiers, obtains key material, DER-encodes the to-be-signed structure,
 * signs it and loads the result back into the object itself. Each Generate overload sets
 * FGenerate, calls SetupAlgorithmIdentifiers and checks the pair with AlgorithmsCorrespond. It
 * then takes key material from GenerateKeyMaterial, a preserved key or a certificate request key,
 * and ends in FinishGeneration, which serializes through InternalSaveToBuffer and the Write*
 * encoders. A CA certificate set through SetCACertificate supplies the issuer name, the authority
 * key identifier and the signing key; without one the certificate is signed with its own new key.
 * EndGenerate and CancelGeneration finish or drop an asynchronous key generation held in
 * FGenerationToken, while Sign and Verify wrap message signing and verification with this
 * certificate in a temporary memory store.
 */
using System;
using SBASN1;

namespace SBX509Ex
{
#pragma warning disable 1591

	[SBTypes.PopulateAsyncMethods(true)]
	[System.ComponentModel.ToolboxItem(true)]
	[System.Runtime.InteropServices.ComVisible(true)]
	public partial class TElX509CertificateEx : SBX509.TElX509Certificate
	{
		/// <summary>
		/// Set only by UpdateGenerationParams for the request-based Generate; while true,
		/// SetupAlgorithmIdentifiers keeps the caller's algorithms instead of swapping in those of
		/// the preserved key.
		/// </summary>
		protected internal bool FGeneratingFromRequest;
		/// <summary>
		/// When true, Generate reuses FKeyMaterial instead of creating a key, and throws if that
		/// key is absent, or lacks its secret part while no CA is available to sign.
		/// </summary>
		protected internal bool FPreserveKeyMaterial;
		/// <summary>
		/// Identifier of the key that signs: the CA's public key identifier when a CA is available,
		/// otherwise one for the new certificate's own key; Generate checks it against
		/// FGenSignatureAlgorithm.
		/// </summary>
		protected internal SBAlgorithmIdentifier.TElAlgorithmIdentifier FGenSigningKeyAlgorithm;
		/// <summary>
		/// Identifier written into SubjectPublicKeyInfo and used by GenerateKeyMaterial to pick the
		/// key class; freed and recreated on every SetupAlgorithmIdentifiers call.
		/// </summary>
		protected internal SBAlgorithmIdentifier.TElAlgorithmIdentifier FGenPublicKeyAlgorithm;
		/// <summary>
		/// Signature identifier written both inside the to-be-signed data and as the outer
		/// signatureAlgorithm field, and used by WriteSignatureValue to pick the signer class.
		/// </summary>
		protected internal SBAlgorithmIdentifier.TElAlgorithmIdentifier FGenSignatureAlgorithm;
		/// <summary>
		/// Key produced or handed over during generation; FinishGeneration moves it into
		/// FKeyMaterial and sets this field to null.
		/// </summary>
		protected internal SBPublicKeyCrypto.TElPublicKeyMaterial FGenKeyMaterial;
		/// <summary>
		/// Switches InternalSaveToBuffer from copying the stored encoding to building a new signed
		/// one; cleared in FinishGeneration's finally block and by Generate on any exception.
		/// </summary>
		protected internal bool FGenerate;
		/// <summary>
		/// Handle of a pending asynchronous key generation; its presence is what EndGenerate,
		/// CancelGeneration and AsyncOperationFinished test.
		/// </summary>
		protected internal SBPKIAsync.TElPublicKeyComputationToken FGenerationToken;
		/// <summary>
		/// When non-empty, GenerateKeyMaterial assigns it as the KeyID of the new key before
		/// generating it; starts as an empty array.
		/// </summary>
		protected internal byte[] FAltKeyID;
		/// <summary>
		/// Hash preference passed to ComposeSigAlgorithmFromPKAndHashAlgorithms; a value that
		/// method does not list makes it fall back to its default for the key family.
		/// </summary>
		protected internal int FPreferredHashAlg;
		/// <summary>
		/// Copied to the extension writer's SaveDefaultASN1Tags in WriteTBSCertificate.
		/// </summary>
		protected internal bool FSaveDefaultASN1Tags;

		/// <summary>
		/// Makes the CA's subject this certificate's issuer. The seven TName fields and the whole
		/// RDN are copied, and WriteIssuer prefers FIssuerRDN when it has entries, so the CA
		/// subject is encoded entry for entry. The CA key identifier is cloned from the CA's
		/// subject key identifier extension when that extension is included, else set empty;
		/// FinishGeneration uses it for the authority key identifier.
		/// </summary>
		protected internal void AdjustCACertificateProperties()
		{
			this.FNewIssuer.Country = this.FCACert.SubjectName.Country;
			this.FNewIssuer.StateOrProvince = this.FCACert.SubjectName.StateOrProvince;
			this.FNewIssuer.Locality = this.FCACert.SubjectName.Locality;
			this.FNewIssuer.Organization = this.FCACert.SubjectName.Organization;
			this.FNewIssuer.OrganizationUnit = this.FCACert.SubjectName.OrganizationUnit;
			this.FNewIssuer.CommonName = this.FCACert.SubjectName.CommonName;
			this.FNewIssuer.EMailAddress = this.FCACert.SubjectName.EMailAddress;
			this.FIssuerRDN.Assign(this.FCACert.SubjectRDN);
			if ((this.FCACert.Extensions.Included & SBX509Ext.TSBExtension.SubjectKeyIdentifier) == SBX509Ext.TSBExtension.SubjectKeyIdentifier)
				this.FCAKeyIdentifier = SBUtils.__Global.CloneArray(this.FCACert.Extensions.SubjectKeyIdentifier.KeyIdentifier);
			else
				this.FCAKeyIdentifier = SBUtils.__Global.EmptyArray();
		}

		/// <summary>
		/// Prepares a certificate for issuance from a request. The request key becomes FKeyMaterial
		/// and both flags are set, so Generate reuses that key instead of making one and
		/// SetupAlgorithmIdentifiers leaves the caller's algorithms alone. The object passed in is
		/// stored as is; the caller in this class passes a clone.
		/// </summary>
		protected internal void UpdateGenerationParams(SBPublicKeyCrypto.TElPublicKeyMaterial KeyMaterial)
		{
			this.FKeyMaterial = KeyMaterial;
			this.FGeneratingFromRequest = true;
			this.FPreserveKeyMaterial = true;
		}

		/// <summary>
		/// Only calls the base ClearData; the request-based Generate calls it on the target
		/// certificate before configuring it.
		/// </summary>
		protected internal override void ClearData()
		{
			base.ClearData();
		}

		/// <summary>
		/// Builds the three working identifiers from one algorithm constant.
		/// GetKeyAndSignatureAlgorithm splits it into a key family and a signature algorithm: 4
		/// with hash preference 28932 gives key 4 and signature 35, and 50 gives key 0 and
		/// signature 50. If either half is SB_ALGORITHM_UNKNOWN, as for 6 or 12 without a CA, the
		/// error is raised before any old identifier is freed.
		/// </summary>
		protected internal void SetupAlgorithmIdentifiers(int Algorithm)
		{
			int PublicKeyAlgorithm = 0;
			int SignatureAlgorithm = 0;
			int CAPublicKeyAlgorithm = 0;
			GetKeyAndSignatureAlgorithm(Algorithm, this.FPreferredHashAlg, ref PublicKeyAlgorithm, ref SignatureAlgorithm);
			// With a preserved key outside the request flow, the key family must match the
			// existing key after NormalizeAlgorithmConstant on both sides; on a mismatch the
			// certificate's current public key and signature algorithms replace the requested
			// ones.
			if ((this.FPreserveKeyMaterial && !this.FGeneratingFromRequest) && (SBConstants.__Global.NormalizeAlgorithmConstant(PublicKeyAlgorithm) != SBConstants.__Global.NormalizeAlgorithmConstant(this.PublicKeyAlgorithm)))
			{
				PublicKeyAlgorithm = this.PublicKeyAlgorithm;
				SignatureAlgorithm = this.SignatureAlgorithm;
			}

			// When a CA signs, the signature algorithm is recomputed from the CA's key algorithm
			// with the same hash preference, overriding the one derived above, because the CA's
			// key produces the signature.
			if (FCAAvailable)
				GetKeyAndSignatureAlgorithm(FCACert.PublicKeyAlgorithm, this.FPreferredHashAlg, ref CAPublicKeyAlgorithm, ref SignatureAlgorithm);
			if ((PublicKeyAlgorithm == (int) SBConstants.__Global.SB_ALGORITHM_UNKNOWN) || (SignatureAlgorithm == (int) SBConstants.__Global.SB_ALGORITHM_UNKNOWN))
			{
				throw new SBX509.EElX509Error("Unknown algorithm");
			}

			// Earlier identifiers are freed so repeated generation on one object does not keep
			// stale ones; FreeAndNil through the object temporary leaves each field null.
			object TempSBObject;
			if (FGenPublicKeyAlgorithm != null)
			{
				TempSBObject = FGenPublicKeyAlgorithm;
				SBUtils.__Global.FreeAndNil(ref TempSBObject);
				FGenPublicKeyAlgorithm = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)TempSBObject;
			}

			if (FGenSignatureAlgorithm != null)
			{
				TempSBObject = FGenSignatureAlgorithm;
				SBUtils.__Global.FreeAndNil(ref TempSBObject);
				FGenSignatureAlgorithm = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)TempSBObject;
			}

			if (FGenSigningKeyAlgorithm != null)
			{
				TempSBObject = FGenSigningKeyAlgorithm;
				SBUtils.__Global.FreeAndNil(ref TempSBObject);
				FGenSigningKeyAlgorithm = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)TempSBObject;
			}

			FGenPublicKeyAlgorithm = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(PublicKeyAlgorithm);
			FGenSignatureAlgorithm = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(SignatureAlgorithm);
			// For 23 and 24 the new identifier is cast to TElGOST3410AlgorithmIdentifier and given
			// a fixed public key parameter set, which GenerateKeyMaterial then loads into the key.
			if (PublicKeyAlgorithm == 23)
			{
				(FGenPublicKeyAlgorithm as SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier).PublicKeyParamSet = SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_A;
			}
			else
			{
				if (PublicKeyAlgorithm == 24)
				{
					(FGenPublicKeyAlgorithm as SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier).PublicKeyParamSet = SBConstants.__Global.SB_OID_EC_GOST_CP_A;
				}
			}

			// The signing-key identifier is what AlgorithmsCorrespond tests against the signature
			// identifier: a clone of the CA's public key identifier, or one built from the new
			// key's algorithm number.
			if (FCAAvailable)
				FGenSigningKeyAlgorithm = FCACert.PublicKeyAlgorithmIdentifier.Clone();
			else
				FGenSigningKeyAlgorithm = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(PublicKeyAlgorithm);
		}

		/// <summary>
		/// Identifier-based form of the overload above. The arguments are cloned into the working
		/// fields, so the caller keeps its own objects and may free them afterwards, as the
		/// request-based Generate does. Unlike the integer form, a CA does not change the signature
		/// algorithm here; only the signing-key identifier comes from the CA.
		/// </summary>
		protected internal void SetupAlgorithmIdentifiers(SBAlgorithmIdentifier.TElAlgorithmIdentifier KeyAlgorithm, SBAlgorithmIdentifier.TElAlgorithmIdentifier SignatureAlgorithm)
		{
			// Same preserved-key rule as the integer overload: if the requested key family differs
			// from the existing key's, this certificate's own public key and signature identifiers
			// replace the arguments.
			if (this.FPreserveKeyMaterial && !this.FGeneratingFromRequest)
			{
				if (SBConstants.__Global.NormalizeAlgorithmConstant(KeyAlgorithm.Algorithm) != SBConstants.__Global.NormalizeAlgorithmConstant(this.PublicKeyAlgorithm))
				{
					KeyAlgorithm = this.PublicKeyAlgorithmIdentifier;
					SignatureAlgorithm = this.SignatureAlgorithmIdentifier;
				}
			}
			// Null identifiers are rejected before the old working identifiers are freed, so a
			// failed call leaves them in place.
			if ((KeyAlgorithm == null) || (SignatureAlgorithm == null))
			{
				throw new SBX509.EElX509Error("Unknown algorithm");
			}

			object TempSBObject;
			if (FGenPublicKeyAlgorithm != null)
			{
				TempSBObject = FGenPublicKeyAlgorithm;
				SBUtils.__Global.FreeAndNil(ref TempSBObject);
				FGenPublicKeyAlgorithm = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)TempSBObject;
			}

			if (FGenSignatureAlgorithm != null)
			{
				TempSBObject = FGenSignatureAlgorithm;
				SBUtils.__Global.FreeAndNil(ref TempSBObject);
				FGenSignatureAlgorithm = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)TempSBObject;
			}

			if (FGenSigningKeyAlgorithm != null)
			{
				TempSBObject = FGenSigningKeyAlgorithm;
				SBUtils.__Global.FreeAndNil(ref TempSBObject);
				FGenSigningKeyAlgorithm = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)TempSBObject;
			}

			FGenPublicKeyAlgorithm = KeyAlgorithm.Clone();
			FGenSignatureAlgorithm = SignatureAlgorithm.Clone();

			if (FCAAvailable)
				FGenSigningKeyAlgorithm = FCACert.PublicKeyAlgorithmIdentifier.Clone();
			else
				FGenSigningKeyAlgorithm = KeyAlgorithm.Clone();
		}

		/// <summary>
		/// Returns only the signature half of GetKeyAndSignatureAlgorithm; for example key 21 with
		/// hash preference 28943 gives 52, and a constant it does not know gives
		/// SB_ALGORITHM_UNKNOWN.
		/// </summary>
		protected internal int SelectSignatureAlgorithm(int KeyAlgorithm, int PrefHashAlg)
		{
			int PublicKeyAlgorithm = 0;
			int SignatureAlgorithm = 0;
			GetKeyAndSignatureAlgorithm(KeyAlgorithm, PrefHashAlg, ref PublicKeyAlgorithm, ref SignatureAlgorithm);
			return SignatureAlgorithm;
		}

		/// <summary>
		/// Builds a new signature identifier for a key identifier, which the caller must free. When
		/// the key identifier is a TElRSAPSSAlgorithmIdentifier or TElGOST3410AlgorithmIdentifier,
		/// the result is then assigned from it, so the key identifier's settings are taken over
		/// rather than only the number from SelectSignatureAlgorithm.
		/// </summary>
		protected internal SBAlgorithmIdentifier.TElAlgorithmIdentifier SelectSignatureAlgorithmIdentifier(SBAlgorithmIdentifier.TElAlgorithmIdentifier KeyAlgorithm, int PrefHashAlg)
		{
			int SignatureAlgorithm = SelectSignatureAlgorithm(KeyAlgorithm.Algorithm, PrefHashAlg);
			SBAlgorithmIdentifier.TElAlgorithmIdentifier Result = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(SignatureAlgorithm);
			if ((KeyAlgorithm is SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier) || (KeyAlgorithm is SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier))
				Result.Assign(KeyAlgorithm);
			return Result;
		}

		/// <summary>
		/// Decides whether a signature algorithm fits a signing key's algorithm. Key 0 accepts 0,
		/// 11, 12 and the signature numbers GetKeyAndSignatureAlgorithm maps to family 0; keys 4
		/// and 21 accept exactly the numbers mapped to their families; 23 accepts only 25 and 24
		/// only 26. Keys 11 and 12 need the same number and Equals on both identifiers; any other
		/// key algorithm, such as 6, gives false.
		/// </summary>
		protected internal bool AlgorithmsCorrespond(SBAlgorithmIdentifier.TElAlgorithmIdentifier KeyAlgorithm, SBAlgorithmIdentifier.TElAlgorithmIdentifier OperationAlgorithm)
		{
			int KeyAlg = KeyAlgorithm.Algorithm;
			int OpAlg = OperationAlgorithm.Algorithm;

			bool Result;
			if (KeyAlg == 0)
			{
				// Example: key 0 with signature 50 passes, while key 0 with signature 5 fails
				// because 5 belongs to family 4.
				Result = (OpAlg == 0) || (OpAlg == 1) || (OpAlg == 2) || (OpAlg == 3) || (OpAlg == 7) || (OpAlg == 8) || (OpAlg == 9) || (OpAlg == 10) || (OpAlg == 11) || (OpAlg == 12) || (OpAlg == 13) ||
					(OpAlg == 48) || (OpAlg == 49) || (OpAlg == 50) || (OpAlg == 51) || (OpAlg == 62) || (OpAlg == 63) || (OpAlg == 64) || (OpAlg == 65) || (OpAlg == 66) || (OpAlg == 67) || (OpAlg == 68) || (OpAlg == 69);
			}
			else if (KeyAlg == 11)
			{
				// Matching numbers are not enough here; KeyAlgorithm.Equals(OperationAlgorithm)
				// must also return true.
				Result = (OpAlg == 11) && KeyAlgorithm.Equals(OperationAlgorithm);
			}
			else if (KeyAlg == 12)
			{
				Result = (OpAlg == 12) && KeyAlgorithm.Equals(OperationAlgorithm);
			}
			else if (KeyAlg == 4)
			{
				Result = (OpAlg == 5) || (OpAlg == 34) || (OpAlg == 35) || (OpAlg == 60) || (OpAlg == 61) || (OpAlg == 86) || (OpAlg == 87);
			}
			else if (KeyAlg == 23)
			{
				Result = (OpAlg == 25);
			}
			else if (KeyAlg == 24)
			{
				Result = (OpAlg == 26);
			}
			else if (KeyAlg == 21)
			{
				Result = (OpAlg == 15) || (OpAlg == 16) || (OpAlg == 17) || (OpAlg == 18) || (OpAlg == 19) || (OpAlg == 20) || (OpAlg == 22) ||
					(OpAlg == 52) || (OpAlg == 53) || (OpAlg == 54) || (OpAlg == 55) || (OpAlg == 70) || (OpAlg == 71) || (OpAlg == 72) || (OpAlg == 73) || (OpAlg == 74) || (OpAlg == 75) || (OpAlg == 76) || (OpAlg == 77);
			}
			else
				Result = false;

			return Result;
		}

		/// <summary>
		/// Splits a constant into key family and signature algorithm. A bare family (0, 4 or 21)
		/// gets its signature composed from PrefHashAlg; a listed signature constant keeps itself
		/// and names its family; 23 or 25 and 24 or 26 each fix both halves; 11 is both key and
		/// signature; 6 and 12 set the key but leave the signature unknown; anything else makes
		/// both unknown, which SetupAlgorithmIdentifiers turns into an error.
		/// </summary>
		protected internal void GetKeyAndSignatureAlgorithm(int Algorithm, int PrefHashAlg, ref int PublicKeyAlgorithm, ref int SignatureAlgorithm)
		{
			if (Algorithm == 0)
			{
				PublicKeyAlgorithm = 0;
				SignatureAlgorithm = ComposeSigAlgorithmFromPKAndHashAlgorithms(Algorithm, PrefHashAlg);
			}
			else if ((Algorithm == 1) || (Algorithm == 2) || (Algorithm == 3) || (Algorithm == 7) || (Algorithm == 8) || (Algorithm == 9) || (Algorithm == 10) || (Algorithm == 13) ||
				(Algorithm == 48) || (Algorithm == 49) || (Algorithm == 50) || (Algorithm == 51) || (Algorithm == 62) || (Algorithm == 63) || (Algorithm == 64) || (Algorithm == 65) || (Algorithm == 66) || (Algorithm == 67) || (Algorithm == 68) || (Algorithm == 69))
			{
				PublicKeyAlgorithm = 0;
				SignatureAlgorithm = Algorithm;
			}
			else if (Algorithm == 11)
			{
				PublicKeyAlgorithm = 11;
				SignatureAlgorithm = 11;
			}
			else if (Algorithm == 12)
			{
				PublicKeyAlgorithm = 12;
				SignatureAlgorithm = (int) SBConstants.__Global.SB_ALGORITHM_UNKNOWN;
			}
			else if (Algorithm == 4)
			{
				PublicKeyAlgorithm = 4;
				SignatureAlgorithm = ComposeSigAlgorithmFromPKAndHashAlgorithms(Algorithm, PrefHashAlg);
			}
			else if ((Algorithm == 5) || (Algorithm == 34) || (Algorithm == 35) || (Algorithm == 60) || (Algorithm == 61) || (Algorithm == 86) || (Algorithm == 87))
			{
				PublicKeyAlgorithm = 4;
				SignatureAlgorithm = Algorithm;
			}
			else if (Algorithm == 6)
			{
				PublicKeyAlgorithm = 6;
				SignatureAlgorithm = (int) SBConstants.__Global.SB_ALGORITHM_UNKNOWN;
			}
			else if (Algorithm == 21)
			{
				PublicKeyAlgorithm = 21;
				SignatureAlgorithm = ComposeSigAlgorithmFromPKAndHashAlgorithms(Algorithm, PrefHashAlg);
			}
			else if ((Algorithm == 15) || (Algorithm == 16) || (Algorithm == 17) || (Algorithm == 18) || (Algorithm == 19) || (Algorithm == 20) || (Algorithm == 22) ||
				(Algorithm == 52) || (Algorithm == 53) || (Algorithm == 54) || (Algorithm == 55) || (Algorithm == 70) || (Algorithm == 71) || (Algorithm == 72) || (Algorithm == 73) || (Algorithm == 74) || (Algorithm == 75) || (Algorithm == 76) || (Algorithm == 77))
			{
				PublicKeyAlgorithm = 21;
				SignatureAlgorithm = Algorithm;
			}
			else if ((Algorithm == 23) || (Algorithm == 25))
			{
				PublicKeyAlgorithm = 23;
				SignatureAlgorithm = 25;
			}
			else if ((Algorithm == 24) || (Algorithm == 26))
			{
				PublicKeyAlgorithm = 24;
				SignatureAlgorithm = 26;
			}
			else
			{
				PublicKeyAlgorithm = (int) SBConstants.__Global.SB_ALGORITHM_UNKNOWN;
				SignatureAlgorithm = (int) SBConstants.__Global.SB_ALGORITHM_UNKNOWN;
			}
		}

		/// <summary>
		/// Picks the signature constant for a key family and hash preference by table lookup.
		/// Examples: family 0 with 28943 gives 48, family 4 with 28949 gives 86, family 21 with
		/// 28929 gives 15. Unlisted hash values fall to the default of 3, 5 or 15, and family 4
		/// lists only seven values, so 28930 there gives 5. A family other than 0, 4 or 21 gives
		/// SB_ALGORITHM_UNKNOWN.
		/// </summary>
		protected internal int ComposeSigAlgorithmFromPKAndHashAlgorithms(int Algorithm, int PrefHashAlg)
		{
			int Result;
			if (Algorithm == 0)
			{
				switch (PrefHashAlg)
				{
					case 28929: Result = 3; break;
					case 28930: Result = 2; break;
					case 28931: Result = 1; break;
					case 28932: Result = 8; break;
					case 28933: Result = 9; break;
					case 28934: Result = 10; break;
					case 28935: Result = 7; break;
					case 28937: Result = 13; break;
					case 28943: Result = 48; break;
					case 28944: Result = 50; break;
					case 28945: Result = 51; break;
					case 28946: Result = 49; break;
					case 28947: Result = 62; break;
					case 28948: Result = 63; break;
					case 28949: Result = 64; break;
					case 28950: Result = 65; break;
					case 28951: Result = 66; break;
					case 28952: Result = 67; break;
					case 28953: Result = 68; break;
					case 28954: Result = 69; break;
					default: Result = 3; break;
				}
			}
			else if (Algorithm == 4)
			{
				switch (PrefHashAlg)
				{
					case 28929: Result = 5; break;
					case 28932: Result = 35; break;
					case 28935: Result = 34; break;
					case 28943: Result = 60; break;
					case 28946: Result = 61; break;
					case 28949: Result = 86; break;
					case 28950: Result = 87; break;
					default: Result = 5; break;
				}
			}
			else if (Algorithm == 21)
			{
				switch (PrefHashAlg)
				{
					case 28929: Result = 15; break;
					case 28932: Result = 18; break;
					case 28933: Result = 19; break;
					case 28934: Result = 20; break;
					case 28935: Result = 17; break;
					case 28943: Result = 52; break;
					case 28944: Result = 54; break;
					case 28945: Result = 55; break;
					case 28946: Result = 53; break;
					case 28947: Result = 70; break;
					case 28948: Result = 71; break;
					case 28949: Result = 72; break;
					case 28950: Result = 73; break;
					case 28951: Result = 74; break;
					case 28952: Result = 75; break;
					case 28953: Result = 76; break;
					case 28954: Result = 77; break;
					default: Result = 15; break;
				}
			}
			else
				Result = (int)SBConstants.__Global.SB_ALGORITHM_UNKNOWN;

			return Result;
		}

		/// <summary>
		/// Creates the new key for FGenPublicKeyAlgorithm, choosing the key material class by
		/// identifier type, so SetupAlgorithmIdentifiers must have run first. Any earlier
		/// FGenKeyMaterial is freed first, so when no branch matches, for example a GOST identifier
		/// numbered neither 23 nor 24, the field stays null and FinishGeneration raises its
		/// internal error.
		/// </summary>
		protected internal void GenerateKeyMaterial(int Bits)
		{
			if (FGenPublicKeyAlgorithm == null)
			{
				throw new SBX509.EElX509Error("Internal Error. Please contact SecureBlackbox support for details.");
			}

			if (FGenKeyMaterial != null)
			{
				object TempSBObject = FGenKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref TempSBObject);
				FGenKeyMaterial = (SBPublicKeyCrypto.TElPublicKeyMaterial)TempSBObject;
			}

			if ((FGenPublicKeyAlgorithm is SBAlgorithmIdentifier.TElRSAAlgorithmIdentifier) || (FGenPublicKeyAlgorithm is SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier) || (FGenPublicKeyAlgorithm is SBAlgorithmIdentifier.TElRSAOAEPAlgorithmIdentifier))
			{
				// RSA, RSA-PSS and RSA-OAEP identifiers share one key class; the identifier's
				// parameters are loaded and the KeyID set before the key is generated with the
				// requested Bits.
				FGenKeyMaterial = new SBPublicKeyCrypto.TElRSAKeyMaterial(this.FCryptoProvider);
				FGenKeyMaterial.LoadParameters(FGenPublicKeyAlgorithm);
				if ((FAltKeyID != null) && (FAltKeyID.Length > 0))
					FGenKeyMaterial.KeyID = FAltKeyID;
				FGenKeyMaterial.Generate(Bits);
			}
			else
			{
				if (FGenPublicKeyAlgorithm is SBAlgorithmIdentifier.TElDSAAlgorithmIdentifier)
				{
					// DSA and DH keys get no LoadParameters call in this method; only Bits is
					// passed to Generate.
					FGenKeyMaterial = new SBPublicKeyCrypto.TElDSAKeyMaterial(this.FCryptoProvider);
					if ((FAltKeyID != null) && (FAltKeyID.Length > 0))
						FGenKeyMaterial.KeyID = FAltKeyID;
					FGenKeyMaterial.Generate(Bits);
				}
				else
				{
					if (FGenPublicKeyAlgorithm is SBAlgorithmIdentifier.TElDHAlgorithmIdentifier)
					{
						FGenKeyMaterial = new SBPublicKeyCrypto.TElDHKeyMaterial(this.FCryptoProvider);
						if ((FAltKeyID != null) && (FAltKeyID.Length > 0))
							FGenKeyMaterial.KeyID = FAltKeyID;
						FGenKeyMaterial.Generate(Bits);
					}
					else
					{
						// An EC identifier without a curve gets one chosen by Bits: up to 192 the
						// SECP192R1 constant, up to 224 SECP224R1, up to 256 SECP256R1, up to 384
						// SECP384R1, else SECP521R1. For example 256 selects SECP256R1, 300
						// selects SECP384R1 and 0 selects SECP192R1. A curve already set is kept
						// whatever Bits says.
						if (FGenPublicKeyAlgorithm is SBAlgorithmIdentifier.TElECAlgorithmIdentifier)
						{
							byte[] Curve = (FGenPublicKeyAlgorithm as SBAlgorithmIdentifier.TElECAlgorithmIdentifier).Curve;
							if ((Curve == null) || (Curve.Length == 0))
							{
								if (Bits <= 192)
									(FGenPublicKeyAlgorithm as SBAlgorithmIdentifier.TElECAlgorithmIdentifier).Curve = SBConstants.__Global.SB_OID_EC_SECP192R1;
								else
								{
									if (Bits <= 224)
										(FGenPublicKeyAlgorithm as SBAlgorithmIdentifier.TElECAlgorithmIdentifier).Curve = SBConstants.__Global.SB_OID_EC_SECP224R1;
									else
									{
										if (Bits <= 256)
											(FGenPublicKeyAlgorithm as SBAlgorithmIdentifier.TElECAlgorithmIdentifier).Curve = SBConstants.__Global.SB_OID_EC_SECP256R1;
										else
										{
											if (Bits <= 384)
												(FGenPublicKeyAlgorithm as SBAlgorithmIdentifier.TElECAlgorithmIdentifier).Curve = SBConstants.__Global.SB_OID_EC_SECP384R1;
											else
												(FGenPublicKeyAlgorithm as SBAlgorithmIdentifier.TElECAlgorithmIdentifier).Curve = SBConstants.__Global.SB_OID_EC_SECP521R1;
										}
									}
								}
							}

							FGenKeyMaterial = new SBPublicKeyCrypto.TElECKeyMaterial(this.FCryptoProvider);
							FGenKeyMaterial.LoadParameters(FGenPublicKeyAlgorithm);
							if ((FAltKeyID != null) && (FAltKeyID.Length > 0))
								FGenKeyMaterial.KeyID = FAltKeyID;
							// Generate is passed 0 here; Bits only influenced the curve choice
							// above.
							FGenKeyMaterial.Generate(0);
						}
						else
						{
							if (FGenPublicKeyAlgorithm is SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier)
							{
								// For GOST identifiers the algorithm number selects the key class;
								// the 24 branch, like EC, passes 0 to Generate, while 23 passes
								// Bits.
								if (FGenPublicKeyAlgorithm.Algorithm == 23)
								{
									FGenKeyMaterial = new SBPublicKeyCrypto.TElGOST94KeyMaterial(this.FCryptoProvider);
									FGenKeyMaterial.LoadParameters(FGenPublicKeyAlgorithm);
									if ((FAltKeyID != null) && (FAltKeyID.Length > 0))
										FGenKeyMaterial.KeyID = FAltKeyID;
									FGenKeyMaterial.Generate(Bits);
								}
								else
								{
									if (FGenPublicKeyAlgorithm.Algorithm == 24)
									{
										FGenKeyMaterial = new SBPublicKeyCrypto.TElGOST2001KeyMaterial(this.FCryptoProvider);
										FGenKeyMaterial.LoadParameters(FGenPublicKeyAlgorithm);
										if ((FAltKeyID != null) && (FAltKeyID.Length > 0))
											FGenKeyMaterial.KeyID = FAltKeyID;
										FGenKeyMaterial.Generate(0);
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Turns the new key into the finished certificate. The key moves from FGenKeyMaterial into
		/// FKeyMaterial, the signing key becomes the CA's or the new key, DSA and EC parameters are
		/// written back into the public key identifier, and a key identifier is hashed from the
		/// public key. The certificate and key are then serialized and loaded back into this
		/// object. FGenerate is cleared and the buffers released however the method exits.
		/// </summary>
		protected internal void FinishGeneration()
		{
			byte[] HArray = null;
			byte[] KArray = null;
			byte[] PubKeyBuffer = null;
			try
			{
				if (FGenKeyMaterial == null)
				{
					throw new SBX509.EElX509Error("Internal Error. Please contact SecureBlackbox support for details.");
				}

				object TempSBObject;
				// An earlier key in FKeyMaterial is freed here; on the preserved-key path Generate
				// has already nulled FKeyMaterial, so the reused key is not freed.
				if (FKeyMaterial != null)
				{
					TempSBObject = FKeyMaterial;
					SBUtils.__Global.FreeAndNil(ref TempSBObject);
					FKeyMaterial = (SBPublicKeyCrypto.TElPublicKeyMaterial)TempSBObject;
				}

				// Nulling FGenKeyMaterial after the move keeps Destroy and later generation from
				// freeing the key now held in FKeyMaterial.
				FKeyMaterial = FGenKeyMaterial;
				FGenKeyMaterial = null;

				// With a CA, FSigningKey is set to the CA's KeyMaterial, so WriteSignatureValue
				// signs with the CA key; otherwise the certificate is signed with its own new key.
				if (FCAAvailable)
					FSigningKey = FCACert.KeyMaterial;
				else
					FSigningKey = FKeyMaterial;

				// DSA and EC parameters are saved into FGenPublicKeyAlgorithm before serialization
				// because SubjectPublicKeyInfo is written from that identifier.
				if (FGenPublicKeyAlgorithm is SBAlgorithmIdentifier.TElDSAAlgorithmIdentifier)
				{
					FKeyMaterial.SaveParameters(FGenPublicKeyAlgorithm);
				}

				if ((FGenPublicKeyAlgorithm is SBAlgorithmIdentifier.TElECAlgorithmIdentifier) || (FGenPublicKeyAlgorithm is SBAlgorithmIdentifier.TElECDSAAlgorithmIdentifier))
				{
					FKeyMaterial.SaveParameters(FGenPublicKeyAlgorithm);
				}

				// Two-call size pattern: the first SavePublic reports the needed length in
				// TempSize, the buffer is sized to it, and the second call fills it.
				int TempSize = 0;
				FKeyMaterial.SavePublic(ref PubKeyBuffer, 0, ref TempSize);

				SBUtils.__Global.SetLength(ref PubKeyBuffer, TempSize);
				FKeyMaterial.SavePublic(ref PubKeyBuffer, 0, ref TempSize);

				// FOurKeyIdentifier is the digest of the saved public key bytes, using the hash
				// function built from SB_ALGORITHM_DGST_SHA1 with no crypto provider.
				SBHashFunction.TElHashFunction Hf = new SBHashFunction.TElHashFunction((int)SBConstants.__Global.SB_ALGORITHM_DGST_SHA1, (SBCryptoProv.TElCustomCryptoProvider)null);
				try
				{
					Hf.Update(PubKeyBuffer, 0, TempSize);
					FOurKeyIdentifier = Hf.Finish();
				}
				finally
				{
					TempSBObject = Hf;
					SBUtils.__Global.FreeAndNil(ref TempSBObject);
					Hf = (SBHashFunction.TElHashFunction)TempSBObject;
				}

				// Key identifier extensions are filled only when included and still empty, so an
				// identifier set by the caller is kept. The authority identifier takes the CA key
				// identifier from AdjustCACertificateProperties, which is empty if the CA had no
				// subject key identifier, or this certificate's own identifier when there is no
				// CA.
				byte[] SubjectKeyID = this.FCertificateExtensions.SubjectKeyIdentifier.KeyIdentifier;
				if (((this.FCertificateExtensions.Included & SBX509Ext.TSBExtension.SubjectKeyIdentifier) == SBX509Ext.TSBExtension.SubjectKeyIdentifier) && ((SubjectKeyID == null) || (SubjectKeyID.Length == 0)))
					this.FCertificateExtensions.SubjectKeyIdentifier.KeyIdentifier = FOurKeyIdentifier;

				byte[] AuthorityKeyID = this.FCertificateExtensions.AuthorityKeyIdentifier.KeyIdentifier;
				if (((this.FCertificateExtensions.Included & SBX509Ext.TSBExtension.AuthorityKeyIdentifier) == SBX509Ext.TSBExtension.AuthorityKeyIdentifier) && ((AuthorityKeyID == null) || (AuthorityKeyID.Length == 0)))
				{
					if (FCAAvailable)
						FCertificateExtensions.AuthorityKeyIdentifier.KeyIdentifier = FCAKeyIdentifier;
					else
						FCertificateExtensions.AuthorityKeyIdentifier.KeyIdentifier = FOurKeyIdentifier;
				}

				// Both buffers start at 16384 bytes; InternalSaveToBuffer returns false for a
				// longer certificate encoding, which is raised as an internal error, so generation
				// fails for encodings above that size.
				int Con = 16384;
				int KSiz = 16384;
				SBUtils.__Global.SetLength(ref HArray, Con);
				SBUtils.__Global.SetLength(ref KArray, KSiz);

				// FGenerate is still true here, so this builds and signs a new encoding instead of
				// copying stored bytes.
				if (!this.InternalSaveToBuffer(ref HArray, ref Con))
				{
					throw new SBX509.EElX509Error("Internal Error. Please contact SecureBlackbox support for details.");
				}

				this.SaveKeyToBuffer(ref KArray, ref KSiz);
				// The certificate is loaded back from the new encoding first and the key from its
				// own buffer second.
				this.LoadFromBuffer(HArray, 0 , Con);
				this.LoadKeyFromBuffer(KArray, 0 , KSiz);
			}
			finally
			{
				FGenerate = false;
				SBUtils.__Global.ReleaseArrays(ref HArray, ref KArray);
			}
		}

		/// <summary>
		/// Encodes TBSCertificate as a SEQUENCE of seven parts in the order version, serial number,
		/// signature algorithm, issuer, validity, subject and SubjectPublicKeyInfo, with an eighth
		/// extensions part only when some standard extension is included or OtherCount is above
		/// zero. With no extensions the array keeps length 7 and nothing is appended.
		/// </summary>
		protected internal byte[] WriteTBSCertificate()
		{
			byte[][] ToBeSigned = null;
			bool NeedThreeVersion;

			if ((this.FCertificateExtensions.Included != SBX509Ext.TSBExtension.None) || (this.FCertificateExtensions.OtherCount > 0))
				NeedThreeVersion = true;
			else
				NeedThreeVersion = false;

			if (NeedThreeVersion)
				SBUtils.__Global.SetLength(ref ToBeSigned, 8);
			else
				SBUtils.__Global.SetLength(ref ToBeSigned, 7);

			ToBeSigned[0] = WriteVersion();
			ToBeSigned[1] = WriteSerialNumber();
			ToBeSigned[2] = WriteSignature(); // signatureAlgorithm
			ToBeSigned[3] = WriteIssuer();
			ToBeSigned[4] = WriteValidity();
			ToBeSigned[5] = WriteSubject();
			ToBeSigned[6] = WriteSubjectPublicKeyInfo();

			if (NeedThreeVersion)
			{
				// The writer works over FCertificateExtensions with this object's
				// SaveDefaultASN1Tags setting and is freed in finally even when encoding throws.
				SBX509Ext.TElExtensionWriter Writer = new SBX509Ext.TElExtensionWriter(this.FCertificateExtensions, true);
				try
				{
					Writer.SaveDefaultASN1Tags = this.FSaveDefaultASN1Tags;
					ToBeSigned[7] = Writer.WriteExtensions();
				}
				finally
				{
					object TempSBObject = Writer;
					SBUtils.__Global.FreeAndNil(ref TempSBObject);
					Writer = (SBX509Ext.TElExtensionWriter)TempSBObject;
				}
			}

			return SBASN1.__Global.WriteArraySequence(ToBeSigned);
		}

		/// <summary>
		/// Encodes FGenSignatureAlgorithm for the outer signatureAlgorithm field, rejecting a null
		/// identifier or one whose IsSignatureAlgorithm is false. It uses the same two-call size
		/// pattern as the other savers and trims the array to the final length.
		/// </summary>
		protected internal byte[] WriteSignatureAlgorithm()
		{
			int Con = 0;
			byte[] P = null;
			if (FGenSignatureAlgorithm == null)
				throw new SBX509.EElX509Error("Invalid signature algorithm");

			if (!FGenSignatureAlgorithm.IsSignatureAlgorithm)
				throw new SBX509.EElX509Error("Invalid signature algorithm");

			FGenSignatureAlgorithm.SaveToBuffer(ref P, ref Con);

			SBUtils.__Global.SetLength(ref P, Con);
			FGenSignatureAlgorithm.SaveToBuffer(ref P, ref Con);

			SBUtils.__Global.SetLength(ref P, Con);
			return P;
		}

		/// <summary>
		/// Signs the encoded TBSCertificate with FSigningKey and returns the signature as a BIT
		/// STRING. The signer class follows the signature identifier type: RSA and RSA-PSS use the
		/// RSA signer with UseAlgorithmPrefix set, DSA and ECDSA their own signers, and the GOST
		/// identifier type is split by number 25 or 26. Any other type throws before the try block;
		/// the raw TBS bytes are passed with InputIsHash false.
		/// </summary>
		protected internal byte[] WriteSignatureValue(byte[] TBSCertificate)
		{
			byte[] P = null;
			byte[] Result = SBUtils.__Global.EmptyArray();

			SBPublicKeyCrypto.TElPublicKeyCrypto PKC;
			if (!(FGenSignatureAlgorithm is SBAlgorithmIdentifier.TElRSAAlgorithmIdentifier) && !(FGenSignatureAlgorithm is SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier))
			{
				if (FGenSignatureAlgorithm is SBAlgorithmIdentifier.TElDSAAlgorithmIdentifier)
				{
					PKC = new SBPublicKeyCrypto.TElDSAPublicKeyCrypto(FGenSignatureAlgorithm.Algorithm, (SBCryptoProv.TElCustomCryptoProvider)null);
				}
				else
				{
					if (FGenSignatureAlgorithm is SBAlgorithmIdentifier.TElECDSAAlgorithmIdentifier)
					{
						PKC = new SBPublicKeyCrypto.TElECDSAPublicKeyCrypto(FGenSignatureAlgorithm.Algorithm, (SBCryptoProv.TElCustomCryptoProvider)null);
					}
					else
					{
						if ((FGenSignatureAlgorithm is SBAlgorithmIdentifier.TElGOST3411WithGOST3410AlgorithmIdentifier) && (FGenSignatureAlgorithm.Algorithm == 25))
						{
							PKC = new SBPublicKeyCrypto.TElGOST94PublicKeyCrypto(FGenSignatureAlgorithm.Algorithm, (SBCryptoProv.TElCustomCryptoProvider)null);
						}
						else
						{
							if ((FGenSignatureAlgorithm is SBAlgorithmIdentifier.TElGOST3411WithGOST3410AlgorithmIdentifier) && (FGenSignatureAlgorithm.Algorithm == 26))
							{
								PKC = new SBPublicKeyCrypto.TElGOST2001PublicKeyCrypto(FGenSignatureAlgorithm.Algorithm, (SBCryptoProv.TElCustomCryptoProvider)null);
							}
							else
							{
								throw new SBX509.EElX509Error("Invalid signature algorithm");
							}
						}
					}
				}

			}
			else
			{
				PKC = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto(FGenSignatureAlgorithm.Algorithm, (SBCryptoProv.TElCustomCryptoProvider)null);
				(PKC as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).UseAlgorithmPrefix = true;
			}

			try
			{
				PKC.LoadParameters(FGenSignatureAlgorithm);
				PKC.InputIsHash = false;
				PKC.KeyMaterial = FSigningKey;
				int Size = 0;
				// The first SignDetached learns the signature size into Size and the second fills
				// the sized buffer; a null TBSCertificate counts as length 0.
				PKC.SignDetached(TBSCertificate, 0, ((TBSCertificate != null) ? (TBSCertificate.Length) : (0)), ref P, 0, ref Size);
				SBUtils.__Global.SetLength(ref P, Size);

				PKC.SignDetached(TBSCertificate, 0, ((TBSCertificate != null) ? (TBSCertificate.Length) : (0)), ref P, 0, ref Size);
				SBUtils.__Global.SetLength(ref P, Size);

				Result = SBASN1.__Global.WriteBitString(P);
			}
			finally
			{
				object TempSBObject = PKC;
				SBUtils.__Global.FreeAndNil(ref TempSBObject);
				PKC = (SBPublicKeyCrypto.TElPublicKeyCrypto)TempSBObject;
			}

			return Result;
		}

		/// <summary>
		/// Normalizes the stored version before writing it: raised to 3 when any extension is
		/// present, then clamped to the range 1 to 4. The stored number is one-based and the
		/// encoded INTEGER is one less, inside an explicit wrapper; Version 3 is written as 2, and
		/// a stored 0 becomes 1 and is written as 0. FtbsCertificate.Version keeps the adjusted
		/// value.
		/// </summary>
		protected internal byte[] WriteVersion()
		{
			if (((this.Extensions.Included != SBX509Ext.TSBExtension.None) || (this.Extensions.OtherCount > 0)) && (FtbsCertificate.Version < 3))
					FtbsCertificate.Version = 3;

			if (FtbsCertificate.Version < 1)
				FtbsCertificate.Version = 1;

			if (FtbsCertificate.Version > 4)
				FtbsCertificate.Version = 4;
			return SBASN1.__Global.WriteExplicit(SBASN1.__Global.WriteInteger(FtbsCertificate.Version - 1, (byte) 2));
		}

		/// <summary>
		/// Same encoding as WriteSignatureAlgorithm without its checks; it supplies the signature
		/// field inside the TBS data, so both places carry the bytes of one identifier.
		/// </summary>
		protected internal byte[] WriteSignature()
		{
			int Size = 0;
			byte[] UnsignedCert = default(byte[]);
			FGenSignatureAlgorithm.SaveToBuffer(ref UnsignedCert, ref Size);

			SBUtils.__Global.SetLength(ref UnsignedCert, Size);
			FGenSignatureAlgorithm.SaveToBuffer(ref UnsignedCert, ref Size);

			SBUtils.__Global.SetLength(ref UnsignedCert, Size);
			return UnsignedCert;
		}

		/// <summary>
		/// Each date is written as UTCTime when its year is below 2050 and as GeneralizedTime
		/// otherwise, decided separately; NotBefore in 2049 and NotAfter in 2050 give one of each.
		/// The two are wrapped in a SEQUENCE in NotBefore, NotAfter order.
		/// </summary>
		protected internal byte[] WriteValidity()
		{
			byte[][] Validity = null;
			SBUtils.__Global.SetLength(ref Validity, 2);
			if (FtbsCertificate.Validity.NotBefore.Year < 2050)
				Validity[0] = SBASN1.__Global.WriteUTCTime(SBUtils.__Global.DateTimeToUTCTime(FtbsCertificate.Validity.NotBefore, false));
			else
				Validity[0] = SBASN1.__Global.WriteGeneralizedTime(FtbsCertificate.Validity.NotBefore);

			if (FtbsCertificate.Validity.NotAfter.Year < 2050)
				Validity[1] = SBASN1.__Global.WriteUTCTime(SBUtils.__Global.DateTimeToUTCTime(FtbsCertificate.Validity.NotAfter, false));
			else
				Validity[1] = SBASN1.__Global.WriteGeneralizedTime(FtbsCertificate.Validity.NotAfter);

			return SBASN1.__Global.WriteArraySequence(Validity);
		}

		/// <summary>
		/// SubjectPublicKeyInfo is a SEQUENCE of the encoded FGenPublicKeyAlgorithm and the BIT
		/// STRING from WriteSubjectPublicKey; after FinishGeneration's SaveParameters call the
		/// identifier carries the generated DSA or EC parameters.
		/// </summary>
		protected internal byte[] WriteSubjectPublicKeyInfo()
		{
			byte[][] PublicKey = null;

			byte[] Algorithm = null;

			int AlgorithmSize = 0;
			FGenPublicKeyAlgorithm.SaveToBuffer(ref Algorithm, ref AlgorithmSize);
			SBUtils.__Global.SetLength(ref Algorithm, AlgorithmSize);
			FGenPublicKeyAlgorithm.SaveToBuffer(ref Algorithm, ref AlgorithmSize);
			SBUtils.__Global.SetLength(ref Algorithm, AlgorithmSize);

			SBUtils.__Global.SetLength(ref PublicKey, 2);
			PublicKey[0] = Algorithm;
			PublicKey[1] = WriteSubjectPublicKey();

			return SBASN1.__Global.WriteArraySequence(PublicKey);
		}

		/// <summary>
		/// Wraps two already-encoded parts into one SEQUENCE; the temporary list is freed after
		/// encoding.
		/// </summary>
		protected internal byte[] WriteAttributeTypeAndValue(byte[] AttributeType, byte[] AttributeValue)
		{
			SBUtils.TElByteArrayList Attribute = new SBUtils.TElByteArrayList();
			Attribute.Add(AttributeType);
			Attribute.Add(AttributeValue);
			byte[] Result = SBASN1.__Global.WriteListSequence(Attribute);
			object TempSBObject = Attribute;
			SBUtils.__Global.FreeAndNil(ref TempSBObject);
			Attribute = (SBUtils.TElByteArrayList)TempSBObject;
			return Result;
		}

		/// <summary>
		/// Chooses the public key encoder by the type of FGenPublicKeyAlgorithm. Each encoder
		/// returns an empty array when FKeyMaterial is not of its class, and an identifier that
		/// matches no branch leaves the result null.
		/// </summary>
		protected internal byte[] WriteSubjectPublicKey()
		{
			byte[] Result = default(byte[]);
			if (!(FGenPublicKeyAlgorithm is SBAlgorithmIdentifier.TElRSAAlgorithmIdentifier) && !(FGenPublicKeyAlgorithm is SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier) && !(FGenPublicKeyAlgorithm is SBAlgorithmIdentifier.TElRSAOAEPAlgorithmIdentifier))
			{
				if (FGenPublicKeyAlgorithm is SBAlgorithmIdentifier.TElDHAlgorithmIdentifier)
				{
					Result = WriteDHPublicKey();
				}
				else
				{
					if (FGenPublicKeyAlgorithm is SBAlgorithmIdentifier.TElDSAAlgorithmIdentifier)
					{
						Result = WriteDSAPublicKey();
					}
					else
					{
						if (FGenPublicKeyAlgorithm is SBAlgorithmIdentifier.TElECAlgorithmIdentifier)
						{
							Result = WriteECPublicKey();
						}
						else
						{
							if ((FGenPublicKeyAlgorithm is SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier) && (FGenPublicKeyAlgorithm.Algorithm == 23))
							{
								Result = WriteGOST94PublicKey();
							}
							else
							{
								if ((FGenPublicKeyAlgorithm is SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier) && (FGenPublicKeyAlgorithm.Algorithm == 24))
								{
									Result = WriteGOST2001PublicKey();
								}
							}
						}
					}
				}
			}
			else
			{
				Result = WriteRSAPublicKey();
			}
			return Result;
		}

		protected internal byte[] WriteRSAPublicKey()
		{
			byte[] P = null;
			int Size = 0;
			byte[] Result;
			if (!(FKeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial))
			{
				Result = SBUtils.__Global.EmptyArray();
				return Result;
			}
			(FKeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).RawPublicKey = true;
			// The preceding line switches RawPublicKey on in the key material itself and it is not
			// reset afterwards; the saved bytes then go into the BIT STRING as they are.
			FKeyMaterial.SavePublic(ref P, 0, ref Size);
			SBUtils.__Global.SetLength(ref P, Size);
			FKeyMaterial.SavePublic(ref P, 0, ref Size);
			SBUtils.__Global.SetLength(ref P, Size);
			return SBASN1.__Global.WriteBitString(P);
		}

		protected internal byte[] WriteDSAPublicKey()
		{
			byte[] Integer = SBUtils.__Global.EmptyArray();
			byte[] BitString = SBUtils.__Global.EmptyArray();
			byte[] Result;
			if (!(FKeyMaterial is SBPublicKeyCrypto.TElDSAKeyMaterial))
			{
				Result = SBUtils.__Global.EmptyArray();
				return Result;
			}
			// DSA public keys are the Y value written as an INTEGER and then wrapped in a BIT
			// STRING.
			Integer = SBUtils.__Global.CloneArray((FKeyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial).Y);
			BitString = SBASN1.__Global.WriteInteger(Integer, (byte)2);
			Result = SBASN1.__Global.WriteBitString(BitString);
			SBUtils.__Global.ReleaseArray(ref BitString);
			return Result;
		}

		protected internal byte[] WriteECPublicKey()
		{
			byte[] P = null;
			byte[] Result;
			if (!(FKeyMaterial is SBPublicKeyCrypto.TElECKeyMaterial))
			{
				Result = SBUtils.__Global.EmptyArray();
				return Result;
			}
			// The EC key's SavePublic output goes into the BIT STRING unchanged, and the
			// intermediate array is released afterwards.
			int Size = 0;
			(FKeyMaterial as SBPublicKeyCrypto.TElECKeyMaterial).SavePublic(ref P, 0, ref Size);
			SBUtils.__Global.SetLength(ref P, Size);
			(FKeyMaterial as SBPublicKeyCrypto.TElECKeyMaterial).SavePublic(ref P, 0, ref Size);
			Result = SBASN1.__Global.WriteBitString(P);
			SBUtils.__Global.ReleaseArray(ref P);
			return Result;
		}

		protected internal byte[] WriteDHPublicKey()
		{
			byte[] Result;
			if (!(FKeyMaterial is SBPublicKeyCrypto.TElDHKeyMaterial))
			{
				Result = SBUtils.__Global.EmptyArray();
				return Result;
			}
			// Same INTEGER-inside-BIT-STRING layout as DSA; Integer is reused to release the
			// intermediate INTEGER encoding once it is wrapped.
			byte[] Integer = SBUtils.__Global.CloneArray((FKeyMaterial as SBPublicKeyCrypto.TElDHKeyMaterial).Y);
			Result = SBASN1.__Global.WriteInteger(Integer, (byte)2);
			SBUtils.__Global.ReleaseArray(ref Integer);

			Integer = Result;
			Result = SBASN1.__Global.WriteBitString(Result);
			SBUtils.__Global.ReleaseArray(ref Integer);
			return Result;
		}

		protected internal byte[] WriteGOST94PublicKey()
		{
			byte[] P = null;
			byte[] Result;
			if (!(FKeyMaterial is SBPublicKeyCrypto.TElGOST94KeyMaterial))
			{
				Result = SBUtils.__Global.EmptyArray();
				return Result;
			}
			int Size = 0;
			(FKeyMaterial as SBPublicKeyCrypto.TElGOST94KeyMaterial).SavePublic(ref P, 0, ref Size);
			SBUtils.__Global.SetLength(ref P, Size);
			(FKeyMaterial as SBPublicKeyCrypto.TElGOST94KeyMaterial).SavePublic(ref P, 0, ref Size);
			// For this key class the saved key is put into an OCTET STRING before the BIT STRING;
			// WriteGOST2001PublicKey uses the same layering.
			Result = SBASN1.__Global.WriteBitString(SBASN1.__Global.WriteOctetString(P));
			SBUtils.__Global.ReleaseArray(ref P);
			return Result;
		}

		protected internal byte[] WriteGOST2001PublicKey()
		{
			byte[] P = null;
			byte[] Result;
			if (!(FKeyMaterial is SBPublicKeyCrypto.TElGOST2001KeyMaterial))
			{
				Result = SBUtils.__Global.EmptyArray();
				return Result;
			}
			int Size = 0;
			(FKeyMaterial as SBPublicKeyCrypto.TElGOST2001KeyMaterial).SavePublic(ref P, 0, ref Size);
			SBUtils.__Global.SetLength(ref P, Size);
			(FKeyMaterial as SBPublicKeyCrypto.TElGOST2001KeyMaterial).SavePublic(ref P, 0, ref Size);
			return SBASN1.__Global.WriteBitString(SBASN1.__Global.WriteOctetString(P));
		}

		/// <summary>
		/// Address with only its built-in standard attributes part: a SEQUENCE holding the one
		/// SEQUENCE from WriteBuiltInStandardAttributes.
		/// </summary>
		protected internal byte[] WriteORAddress(byte[] Value)
		{
			byte[][] Collection = null;
			SBUtils.__Global.SetLength(ref Collection, 1);
			Collection[0] = WriteBuiltInStandardAttributes(Value);
			return SBASN1.__Global.WriteArraySequence(Collection);
		}

		/// <summary>
		/// Encodes Value as a PrintableString, wraps it with WritePrimitive under tag value 97 and
		/// puts that single element in a SEQUENCE; the byte[] overload below does the same and then
		/// releases the inner element.
		/// </summary>
		protected internal byte[] WriteBuiltInStandardAttributes(string Value)
		{
			byte[][] Collection = null;
			SBUtils.__Global.SetLength(ref Collection, 1);
			byte[] C0 = SBASN1.__Global.WritePrintableString(Value);
			Collection[0] = SBASN1.__Global.WritePrimitive(97, C0);
			return SBASN1.__Global.WriteArraySequence(Collection);
		}

		protected internal byte[] WriteBuiltInStandardAttributes(byte[] Value)
		{
			byte[][] Collection = new byte[1][];
			byte[] C0 = SBASN1.__Global.WritePrintableString(Value);
			Collection[0] = SBASN1.__Global.WritePrimitive(97, C0);
			byte[] Result = SBASN1.__Global.WriteArraySequence(Collection);
			SBUtils.__Global.ReleaseArray(ref Collection[0]);
			return Result;
		}

		/// <summary>
		/// Encodes one policy as a SEQUENCE of its OID and a SEQUENCE of qualifiers. A qualifier
		/// with a CPS URI becomes OID 1.3.6.1.5.5.7.2.1 plus the URI; otherwise, if its user notice
		/// has an organization, explicit text or notice numbers, it becomes OID 1.3.6.1.5.5.7.2.2
		/// plus the notice. A qualifier with none of these is left out, and the qualifiers SEQUENCE
		/// is written even when empty.
		/// </summary>
		protected internal byte[] WritePolicyInformation(SBX509Ext.TElSinglePolicyInformation P)
		{
			SBUtils.TElByteArrayList PolicyInformation = new SBUtils.TElByteArrayList();
			SBUtils.TElByteArrayList Qualifiers = new SBUtils.TElByteArrayList();
			SBUtils.TElByteArrayList Sequence = new SBUtils.TElByteArrayList();
			try
			{
				PolicyInformation.Add(SBASN1.__Global.WriteOID(P.PolicyIdentifier));
				int DoEnd = P.QualifierCount - 1;
				int I = 0;
				// The guard skips the loop when QualifierCount is 0; DoEnd is moved one past the
				// last index because the do-while tests after each pass.
				if (I <= DoEnd)
				{
					DoEnd++;
					do
					{
						SBX509Ext.TElSinglePolicyQualifier Qualifier = P[I];
						if ((Qualifier.CPSURI != null) && (Qualifier.CPSURI.Length > 0))
						{
							// Sequence is shared by all qualifiers, so it is cleared before each
							// one is built.
							Sequence.Clear();
							Sequence.Add(SBASN1.__Global.WriteOID(SBUtils.__Global.BytesOfString("1.3.6.1.5.5.7.2.1")));
							Sequence.Add(SBASN1.__Global.WriteStringPrimitive((byte)22, Qualifier.CPSURI));
							Qualifiers.Add(SBASN1.__Global.WriteListSequence(Sequence));
						}
						else
						{
							if ((Qualifier.UserNotice.Organization != null) && (Qualifier.UserNotice.Organization.Length > 0) || (Qualifier.UserNotice.ExplicitText != null) && (Qualifier.UserNotice.ExplicitText.Length > 0) || (Qualifier.UserNotice.NoticeNumbersCount > 0))
							{
								Sequence.Clear();

								SBUtils.TElByteArrayList Notice = new SBUtils.TElByteArrayList();
								SBUtils.TElByteArrayList NoticeReference = new SBUtils.TElByteArrayList();
								SBUtils.TElByteArrayList NoticeNumbers = new SBUtils.TElByteArrayList();

								try
								{
									Sequence.Add(SBASN1.__Global.WriteOID(SBUtils.__Global.BytesOfString("1.3.6.1.5.5.7.2.2")));
									// In this branch the notice reference holds the organization
									// string and a SEQUENCE of notice numbers even when only
									// explicit text is set, and ExplicitText is written as a
									// VisibleString.
									NoticeReference.Add(SBASN1.__Global.WriteStringPrimitive((byte)22, Qualifier.UserNotice.Organization));

									int DoEnd0 = Qualifier.UserNotice.NoticeNumbersCount - 1;
									int I0 = 0;
									if (I0 <= DoEnd0)
									{
										DoEnd0++;
										do
										{
											// Each notice number becomes an INTEGER in list order.
											NoticeNumbers.Add(SBASN1.__Global.WriteInteger(Qualifier.UserNotice[I0], (byte)2));
											I0++;
										}
										while (I0 != DoEnd0);
									}

									NoticeReference.Add(SBASN1.__Global.WriteListSequence(NoticeNumbers));
									Notice.Add(SBASN1.__Global.WriteListSequence(NoticeReference));
									Notice.Add(SBASN1.__Global.WriteVisibleString(Qualifier.UserNotice.ExplicitText));
									Sequence.Add(SBASN1.__Global.WriteListSequence(Notice));
									Qualifiers.Add(SBASN1.__Global.WriteListSequence(Sequence));
									
								}
								finally
								{
									object TempSBObject = Notice;
									SBUtils.__Global.FreeAndNil(ref TempSBObject);
									Notice = (SBUtils.TElByteArrayList)TempSBObject;
									TempSBObject = NoticeReference;
									SBUtils.__Global.FreeAndNil(ref TempSBObject);
									NoticeReference = (SBUtils.TElByteArrayList)TempSBObject;
									TempSBObject = NoticeNumbers;
									SBUtils.__Global.FreeAndNil(ref TempSBObject);
									NoticeNumbers = (SBUtils.TElByteArrayList)TempSBObject;
								}
							}	
						}

						I++;
					}
					while (I != DoEnd);
				}

				PolicyInformation.Add(SBASN1.__Global.WriteListSequence(Qualifiers));
				return SBASN1.__Global.WriteListSequence(PolicyInformation);
			}
			finally
			{
				object TempSBObject = PolicyInformation;
				SBUtils.__Global.FreeAndNil(ref TempSBObject);
				PolicyInformation = (SBUtils.TElByteArrayList)TempSBObject;
				TempSBObject = Qualifiers;
				SBUtils.__Global.FreeAndNil(ref TempSBObject);
				Qualifiers = (SBUtils.TElByteArrayList)TempSBObject;
				TempSBObject = Sequence;
				SBUtils.__Global.FreeAndNil(ref TempSBObject);
				Sequence = (SBUtils.TElByteArrayList)TempSBObject;
			}
		}

		/// <summary>
		/// Encodes a distribution point as a SEQUENCE of up to three optional parts in fixed order:
		/// name, reason flags and CRL issuer. A part is added only when its Included flag is set
		/// and, for name and CRL issuer, when the list is non-empty; with none of them the result
		/// is an empty SEQUENCE.
		/// </summary>
		protected internal byte[] WriteDistributionPoint(SBX509Ext.TElDistributionPoint P)
		{
			byte[][] Collection = null;
			byte[] Temp = null;
			SBUtils.__Global.SetLength(ref Collection, 0);
			SBASN1Tree.TElASN1ConstrainedTag Tag0;
			int Sz;
			object TempSBObject;
			if (((P.Included & SBX509Ext.TSBDistributionPoint.Name) == SBX509Ext.TSBDistributionPoint.Name) && (P.Name.Count > 0))
			{
				Tag0 = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
				try
				{
					// The name list is serialized through a constrained tag with the two-call size
					// pattern; the first byte of that output is replaced by 160 and the result is
					// wrapped again with WritePrimitive(160, ...).
					P.Name.SaveToTag(Tag0);
					Sz = 0;
					Tag0.SaveToBuffer(ref Temp, ref Sz);
					SBUtils.__Global.SetLength(ref Temp, Sz);
					Tag0.SaveToBuffer(ref Temp, ref Sz);
					SBUtils.__Global.SetLength(ref Temp, Sz);
					Temp[0] = 160;
				}
				finally
				{
					TempSBObject = Tag0;
					SBUtils.__Global.FreeAndNil(ref TempSBObject);
					Tag0 = (SBASN1Tree.TElASN1ConstrainedTag)TempSBObject;
				}

				SBUtils.__Global.SetLength(ref Collection, 1);
				Collection[0] = SBASN1.__Global.WritePrimitive(160, Temp);
			}

			// Reason flags are packed into 16 bits: Unspecified sets bit 15, WithdrawnFromCRL bit
			// 7, KeyCompromise bit 0, and AffiliationChanged, Superseded, CessationOfOperation,
			// CaCompromise, PrivilegeWithdrawn and AACompromise bits 6 down to 1. Example:
			// KeyCompromise with CaCompromise gives 1 | 8 = 9.
			if ((P.Included & SBX509Ext.TSBDistributionPoint.ReasonFlags) == SBX509Ext.TSBDistributionPoint.ReasonFlags)
			{
				ushort RF = 0;
				if ((P.ReasonFlags & SBX509Ext.TSBReasons.Unspecified) == SBX509Ext.TSBReasons.Unspecified)
					RF |= (ushort)(1 << 15);

				if ((P.ReasonFlags & SBX509Ext.TSBReasons.WithdrawnFromCRL) == SBX509Ext.TSBReasons.WithdrawnFromCRL)
					RF |= 1 << 7;

				if ((P.ReasonFlags & SBX509Ext.TSBReasons.KeyCompromise) == SBX509Ext.TSBReasons.KeyCompromise)
					RF |= 1; 

				if ((P.ReasonFlags & SBX509Ext.TSBReasons.AffiliationChanged) == SBX509Ext.TSBReasons.AffiliationChanged)
					RF |= 1 << 6;

				if ((P.ReasonFlags & SBX509Ext.TSBReasons.Superseded) == SBX509Ext.TSBReasons.Superseded)
					RF |= 1 << 5;

				if ((P.ReasonFlags & SBX509Ext.TSBReasons.CessationOfOperation) == SBX509Ext.TSBReasons.CessationOfOperation)
					RF |= 1 << 4;

				if ((P.ReasonFlags & SBX509Ext.TSBReasons.CaCompromise) == SBX509Ext.TSBReasons.CaCompromise)
					RF |= 1 << 3;

				if ((P.ReasonFlags & SBX509Ext.TSBReasons.PrivilegeWithdrawn) == SBX509Ext.TSBReasons.PrivilegeWithdrawn)
					RF |= 1 << 2;

				if ((P.ReasonFlags & SBX509Ext.TSBReasons.AACompromise) == SBX509Ext.TSBReasons.AACompromise)
					RF |= 1 << 1;

				// A value up to 255 becomes a one-byte BIT STRING content; a larger value, which
				// arises only when Unspecified is set, goes through GetByteArrayFromWordLE.
				// Example: 9 takes the one-byte path, Unspecified alone gives 32768 and takes the
				// two-byte path.
				if (RF > 255)
					Temp = SBASN1.__Global.WriteBitString(SBUtils.__Global.GetByteArrayFromWordLE(RF));
				else
					Temp = SBASN1.__Global.WriteBitString(SBUtils.__Global.GetByteArrayFromByte((byte)RF));
				// The leading byte of the BIT STRING encoding, its tag, is replaced by 129 in
				// place.
				Temp[0] = 129;

				// Collection grows by one and the part goes into the new last slot, so its index
				// depends on which earlier parts were added.
				SBUtils.__Global.SetLength(ref Collection, (Collection != null ? (Collection.Length) : (0)) + 1);
				Collection[(Collection != null ? (Collection.Length): (0)) - 1 ] = Temp;
			}

			// The CRL issuer part is built like the name part but with 162 as the replaced first
			// byte, and it comes last in the SEQUENCE.
			if (((P.Included & SBX509Ext.TSBDistributionPoint.CRLIssuer) == SBX509Ext.TSBDistributionPoint.CRLIssuer) && (P.CRLIssuer.Count > 0))
			{
				Tag0 = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
				try
				{
					P.CRLIssuer.SaveToTag(Tag0);
					Sz = 0;
					Tag0.SaveToBuffer(ref Temp, ref Sz);
					SBUtils.__Global.SetLength(ref Temp, Sz);
					Tag0.SaveToBuffer(ref Temp, ref Sz);
					SBUtils.__Global.SetLength(ref Temp, Sz);
					Temp[0] = 162;
				}
				finally
				{
					TempSBObject = Tag0;
					SBUtils.__Global.FreeAndNil(ref TempSBObject);
					Tag0 = (SBASN1Tree.TElASN1ConstrainedTag)TempSBObject;
				}

				SBUtils.__Global.SetLength(ref Collection, (Collection != null ? (Collection.Length) : (0)) + 1);
				Collection[(Collection != null ? (Collection.Length) : (0)) - 1 ] = Temp;
			}

			// The parts are released after encoding, since Result already holds their bytes.
			byte[] Result = SBASN1.__Global.WriteArraySequence(Collection);
			int DoEnd = (Collection != null ? (Collection.Length) : (0)) - 1;
			int I = 0;
			if (I <= DoEnd)
			{
				DoEnd++;
				do
				{
					SBUtils.__Global.ReleaseArray(ref Collection[I]);
					I++;
				}
				while (I != DoEnd);
			}

			return Result;
		}

		/// <summary>
		/// Encodes each RDN entry as its own one-element SET holding a SEQUENCE of OID and value,
		/// all inside an outer SEQUENCE. Values here are PrintableString for every entry, unlike
		/// WriteIssuer and WriteSubject, which follow UseUTF8 and per-entry tags; an empty name
		/// gives an empty SEQUENCE.
		/// </summary>
		protected internal byte[] WriteName(SBRDN.TElRelativeDistinguishedName Name)
		{
			byte[][] Set = null; // of SEQUENCE, SET
			byte[][] SequenceCollection = null;
			byte[][] SetCollection = null;
			SBUtils.__Global.SetLength(ref Set, Name.Count);
			SBUtils.__Global.SetLength(ref SequenceCollection, 2);
			SBUtils.__Global.SetLength(ref SetCollection, 1);

			int DoEnd = Name.Count - 1;
			int I = 0;
			if (I <= DoEnd)
			{
				DoEnd++;
				do
				{
					// SequenceCollection and SetCollection are reused for every entry; each is
					// encoded into Set[I] before the next pass overwrites it.
					SequenceCollection[0] = SBASN1.__Global.WriteOID(Name.get_OIDs(I));
					SequenceCollection[1] = SBASN1.__Global.WritePrintableString(Name[I]);
					SetCollection[0] = SBASN1.__Global.WriteArraySequence(SequenceCollection);
					Set[I] = SBASN1.__Global.WriteSet(SetCollection);
					I++;
				}
				while (I != DoEnd);
			}

			return SBASN1.__Global.WriteArraySequence(Set);
		}

		/// <summary>
		/// Fills P with the certificate encoding and returns true, or returns false with Size set
		/// to the needed length when the capacity given in Size is too small. Outside generation it
		/// copies the stored FPData of FAllSize bytes; during generation it builds the SEQUENCE of
		/// TBS data, signature algorithm and signature value. Example: Size 16384 and a 1200-byte
		/// result copy 1200 bytes and set Size to 1200; a 20000-byte result copies nothing, returns
		/// false and sets Size to 20000.
		/// </summary>
		protected internal bool InternalSaveToBuffer(ref byte[] P, ref int Size)
		{
			byte[][] Ar = null;
			byte[] Result = SBUtils.__Global.EmptyArray();
			bool BufferNeeded;

			if (!FGenerate)
			{
				if (Size < FAllSize)
				{
					Size = FAllSize;
					BufferNeeded = false;
				}
				else
				{
					Size = FAllSize;
					// With FAllSize 0 nothing is copied, Size becomes 0 and the call still returns
					// true.
					if (Size > 0)
						SBUtils.__Global.SBMove(FPData, 0, P, 0, FAllSize);
					BufferNeeded = true;
				}
			}
			else
			{
				SBUtils.__Global.SetLength(ref Ar, 3);
				Ar[0] = WriteTBSCertificate();
				Ar[1] = WriteSignatureAlgorithm();
				// The signature is computed over Ar[0], the same TBS array placed in the output,
				// so the signed bytes and the embedded bytes are one array.
				Ar[2] = WriteSignatureValue(Ar[0]);
				Result = SBASN1.__Global.WriteArraySequence(Ar);
				if (((Result != null) ? (Result.Length) : (0)) > Size)
				{
					BufferNeeded = false;
					Size = ((Result != null) ? (Result.Length) : (0));
				}
				else
				{
					SBUtils.__Global.SBMove(Result, 0, P, 0, ((Result != null) ? (Result.Length) : (0)));
					Size = ((Result != null) ? (Result.Length) : (0));
					BufferNeeded = true;
				}
			}

			return BufferNeeded;
		}
		
		protected internal void SetAltKeyID(byte[] V)
		{
			FAltKeyID = SBUtils.__Global.CloneArray(V);
		}

		/// <summary>
		/// Rejects serial numbers longer than 20 bytes; a null value counts as length 0 and goes on
		/// to the base setter. SetLongSerialNumber writes FtbsCertificate.SerialNumber directly and
		/// so skips this limit.
		/// </summary>
		protected internal override void SetSerialNumber(byte[] Value)
		{
			byte[] TempVar0 = Value;
			if ((Value != null ? (TempVar0.Length) : (0)) > 20)
			{
				throw new SBX509.EElX509Error("Serial number too long (longer than 20 bytes). Use SetLongSerialNumber method to override the check.");
			}
			else
				base.SetSerialNumber(Value);
		}


		/// <summary>
		/// Factory for TElX509CertificateEx: its single static instance, returned by GetMetaClass,
		/// creates objects with or without an owner and reports TElX509CertificateEx as ActualType.
		/// </summary>
		public class MetaClass : SBX509.TElX509Certificate.MetaClass
		{
			internal static readonly MetaClass fInstance;
			public MetaClass() : base()
			{
			}
			
			static MetaClass()
			{
				fInstance = new MetaClass();
			}

			public new object @new (SBUtils.TSBComponentBase Owner)
			{
				return new TElX509CertificateEx(Owner);
			}
			
			public new object @new ()
			{
				return new TElX509CertificateEx();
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
					return typeof(TElX509CertificateEx);
				}
			}
		}

		/// <summary>
		/// Starts with no working identifiers, key or token, an empty alternative key id,
		/// SB_ALGORITHM_UNKNOWN as hash preference until PreferredHashAlgorithm is set, and
		/// SaveDefaultASN1Tags off.
		/// </summary>
		public TElX509CertificateEx(SBUtils.TSBComponentBase Owner) : base (Owner)
		{
			FGeneratingFromRequest = false;
			FPreserveKeyMaterial = false;
			FGenSigningKeyAlgorithm = null;
			FGenSignatureAlgorithm = null;
			FGenPublicKeyAlgorithm = null;
			FGenKeyMaterial = null;
			FGenerationToken = null;
			FAltKeyID = SBUtils.__Global.EmptyArray();
			FPreferredHashAlg = (int)SBConstants.__Global.SB_ALGORITHM_UNKNOWN;
			FSaveDefaultASN1Tags = false;
		}
		
		/// <summary>
		/// Parameterless form of the constructor above, with no owner.
		/// </summary>
		public TElX509CertificateEx() : this((SBUtils.TSBComponentBase)null)
		{

		}

		/// <summary>
		/// Frees the token, the three working identifiers, any pending generated key and the
		/// alternative key id before the base cleanup runs.
		/// </summary>
		public override void Destroy()
		{
			object TempSBObject;
			if (FGenerationToken != null)
			{
				TempSBObject = FGenerationToken;
				SBUtils.__Global.FreeAndNil(ref TempSBObject);
				FGenerationToken = (SBPKIAsync.TElPublicKeyComputationToken)TempSBObject;
			}

			if (FGenSigningKeyAlgorithm != null)
			{
				TempSBObject = FGenSigningKeyAlgorithm;
				SBUtils.__Global.FreeAndNil(ref TempSBObject);
				FGenSigningKeyAlgorithm = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)TempSBObject;
			}

			if (FGenSignatureAlgorithm != null)
			{
				TempSBObject = FGenSignatureAlgorithm;
				SBUtils.__Global.FreeAndNil(ref TempSBObject);
				FGenSignatureAlgorithm = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)TempSBObject;
			}

			if (FGenPublicKeyAlgorithm != null)
			{
				TempSBObject = FGenPublicKeyAlgorithm;
				SBUtils.__Global.FreeAndNil(ref TempSBObject);
				FGenPublicKeyAlgorithm = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)TempSBObject;
			}

			if (FGenKeyMaterial != null)
			{
				TempSBObject = FGenKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref TempSBObject);
				FGenKeyMaterial = (SBPublicKeyCrypto.TElPublicKeyMaterial)TempSBObject;
			}

			SBUtils.__Global.ReleaseArray(ref FAltKeyID);
			base.Destroy();
		}

		/// <summary>
		/// Encodes the issuer Name. With FIssuerRDN empty it is built from FNewIssuer in the fixed
		/// order country, state, locality, organization, unit, common name and e-mail, each
		/// non-empty field as its own SET of one attribute; e-mail uses IA5String and the others
		/// UTF8String or PrintableString per UseUTF8. If every field is empty, error 20490 is
		/// raised. Otherwise the RDN entries are written in their stored order.
		/// </summary>
		public override byte[] WriteIssuer()
		{
			byte[][] Sequence = null;
			byte[][] Set = null;
			byte[][] SetCollection = null;
			SBUtils.__Global.SetLength(ref Sequence, 2);
			SBUtils.__Global.SetLength(ref SetCollection, 1);
			SBUtils.__Global.SetLength(ref Set, 0);

			int SetPos;
			if (FIssuerRDN.Count == 0)
			{
				// Country
				if ((FNewIssuer.Country != null) && (FNewIssuer.Country.Length > 0))
				{
					// Sequence and SetCollection are scratch arrays shared by all attributes; each
					// attribute is encoded before the next overwrites them, and Set grows by one
					// per written field.
					Sequence[0] = SBASN1.__Global.WriteOID(SBUtils.__Global.BytesOfString("U\u0004\u0006"));
					if (UseUTF8)
					{
						Sequence[1] = SBASN1.__Global.WriteUTF8String(FNewIssuer.Country);
					}
					else
					{
						Sequence[1] = SBASN1.__Global.WritePrintableString(FNewIssuer.Country);
					}

					SetCollection[0] = SBASN1.__Global.WriteArraySequence(Sequence);
					SetPos = (Set != null ? (Set.Length) : (0));
					SBUtils.__Global.SetLength(ref Set, SetPos + 1);
					Set[SetPos] = SBASN1.__Global.WriteSet(SetCollection);
				}

				// State or province
				if ((FNewIssuer.StateOrProvince != null) && (FNewIssuer.StateOrProvince.Length > 0))
				{
					Sequence[0] = SBASN1.__Global.WriteOID(SBUtils.__Global.BytesOfString("U\u0004\u0008"));
					if (UseUTF8)
					{
						Sequence[1] = SBASN1.__Global.WriteUTF8String(FNewIssuer.StateOrProvince);
					}
					else
					{
						Sequence[1] = SBASN1.__Global.WritePrintableString(FNewIssuer.StateOrProvince);
					}

					SetCollection[0] = SBASN1.__Global.WriteArraySequence(Sequence);
					SetPos = (Set != null ? (Set.Length) : (0));
					SBUtils.__Global.SetLength(ref Set, SetPos + 1);
					Set[SetPos] = SBASN1.__Global.WriteSet(SetCollection);
				}

				// Locality
				if ((FNewIssuer.Locality != null) && (FNewIssuer.Locality.Length > 0))
				{
					Sequence[0] = SBASN1.__Global.WriteOID(SBUtils.__Global.BytesOfString("U\u0004\u0007"));
					if (UseUTF8)
					{
						Sequence[1] = SBASN1.__Global.WriteUTF8String(FNewIssuer.Locality);
					}
					else
					{
						Sequence[1] = SBASN1.__Global.WritePrintableString(FNewIssuer.Locality);
					}

					SetCollection[0] = SBASN1.__Global.WriteArraySequence(Sequence);
					SetPos = (Set != null ? (Set.Length) : (0));
					SBUtils.__Global.SetLength(ref Set, SetPos + 1);
					Set[SetPos] = SBASN1.__Global.WriteSet(SetCollection);
				}

				// Organization
				if ((FNewIssuer.Organization != null) && (FNewIssuer.Organization.Length > 0))
				{
					Sequence[0] = SBASN1.__Global.WriteOID(SBUtils.__Global.BytesOfString("U\u0004\n"));
					if (UseUTF8)
					{
						Sequence[1] = SBASN1.__Global.WriteUTF8String(FNewIssuer.Organization);
					}
					else
					{
						Sequence[1] = SBASN1.__Global.WritePrintableString(FNewIssuer.Organization);
					}

					SetCollection[0] = SBASN1.__Global.WriteArraySequence(Sequence);
					SetPos = (Set != null ? (Set.Length) : (0));
					SBUtils.__Global.SetLength(ref Set, SetPos + 1);
					Set[SetPos] = SBASN1.__Global.WriteSet(SetCollection);
				}

				// Organization unit
				if ((FNewIssuer.OrganizationUnit != null) && (FNewIssuer.OrganizationUnit.Length > 0))
				{
					Sequence[0] = SBASN1.__Global.WriteOID(SBUtils.__Global.BytesOfString("U\u0004\u000B"));
					if (UseUTF8)
					{
						Sequence[1] = SBASN1.__Global.WriteUTF8String(FNewIssuer.OrganizationUnit);
					}
					else
					{
						Sequence[1] = SBASN1.__Global.WritePrintableString(FNewIssuer.OrganizationUnit);
					}

					SetCollection[0] = SBASN1.__Global.WriteArraySequence(Sequence);
					SetPos = (Set != null ? (Set.Length) : (0));
					SBUtils.__Global.SetLength(ref Set, SetPos + 1);
					Set[SetPos] = SBASN1.__Global.WriteSet(SetCollection);
				}

				// Common name
				if ((FNewIssuer.CommonName != null) && (FNewIssuer.CommonName.Length > 0))
				{
					Sequence[0] = SBASN1.__Global.WriteOID(SBConstants.__Global.SB_CERT_OID_COMMON_NAME);
					if (UseUTF8)
					{
						Sequence[1] = SBASN1.__Global.WriteUTF8String(FNewIssuer.CommonName);
					}
					else
					{
						Sequence[1] = SBASN1.__Global.WritePrintableString(FNewIssuer.CommonName);
					}

					SetCollection[0] = SBASN1.__Global.WriteArraySequence(Sequence);
					SetPos = (Set != null ? (Set.Length) : (0));
					SBUtils.__Global.SetLength(ref Set, SetPos + 1);
					Set[SetPos] = SBASN1.__Global.WriteSet(SetCollection);
				}

				// email
				if ((FNewIssuer.EMailAddress != null) && (FNewIssuer.EMailAddress.Length > 0))
				{
					Sequence[0] = SBASN1.__Global.WriteOID(SBConstants.__Global.SB_CERT_OID_EMAIL);
					Sequence[1] = SBASN1.__Global.WriteIA5String(FNewIssuer.EMailAddress);
					SetCollection[0] = SBASN1.__Global.WriteArraySequence(Sequence);
					SetPos = (Set != null ? (Set.Length) : (0));
					SBUtils.__Global.SetLength(ref Set, SetPos + 1);
					Set[SetPos] = SBASN1.__Global.WriteSet(SetCollection);
				}

				if ((Set != null ? (Set.Length) : (0)) == 0)
					throw new SBUtils.EElCertificateError(20490, "Issuer fields are empty");
			}
			else
			{
				// In RDN mode Set is sized to Count up front and filled by index, so entry order
				// follows the RDN list.
				SBUtils.__Global.SetLength(ref Set, FIssuerRDN.Count);

				int DoEnd = FIssuerRDN.Count - 1;
				int I = 0;
				if (I <= DoEnd)
				{
					DoEnd++;
					do
					{
						Sequence[0] = SBASN1.__Global.WriteOID(FIssuerRDN.get_OIDs(I));
						// A stored tag of 0 means the string type is chosen here, IA5String for
						// the e-mail OID and otherwise by UseUTF8; a non-zero tag writes the value
						// as a primitive with exactly that tag.
						if (FIssuerRDN.get_Tags(I) == 0)
						{
							if (SBUtils.__Global.CompareContent(SBConstants.__Global.SB_CERT_OID_EMAIL, FIssuerRDN.get_OIDs(I)))
							{
								Sequence[1] = SBASN1.__Global.WriteIA5String(FIssuerRDN[I]);
							}
							else
							{
								if (UseUTF8)
								{
									Sequence[1] = SBASN1.__Global.WriteUTF8String(FIssuerRDN[I]);
								}
								else
								{
									Sequence[1] = SBASN1.__Global.WritePrintableString(FIssuerRDN[I]);
								}
							}
						}
						else
						{
							Sequence[1] = SBASN1.__Global.WritePrimitive(FIssuerRDN.get_Tags(I), FIssuerRDN[I]);
						}

						SetCollection[0] = SBASN1.__Global.WriteArraySequence(Sequence);
						Set[I] = SBASN1.__Global.WriteSet(SetCollection);

						I++;
					}
					while (I != DoEnd);
				}
			}

			return SBASN1.__Global.WriteArraySequence(Set);
		}

		/// <summary>
		/// Same scheme as WriteIssuer over FSubjectRDN and FNewSubject, with error 20491 when no
		/// subject field is set; the request-based Generate fills SubjectRDN, so that path writes
		/// entries with the request's own tags.
		/// </summary>
		public override byte[] WriteSubject()
		{
			byte[][] Sequence = null;
			byte[][] Set = null;
			byte[][] SetCollection = null;
			SBUtils.__Global.SetLength(ref Sequence, 2);
			SBUtils.__Global.SetLength(ref SetCollection, 1);
			SBUtils.__Global.SetLength(ref Set, 0);

			int SetPos;
			if (FSubjectRDN.Count == 0)
			{
				// Country
				if ((FNewSubject.Country != null) && (FNewSubject.Country.Length > 0))
				{
					Sequence[0] = SBASN1.__Global.WriteOID(SBUtils.__Global.BytesOfString("U\u0004\u0006"));
					if (UseUTF8)
					{
						Sequence[1] = SBASN1.__Global.WriteUTF8String(FNewSubject.Country);
					}
					else
					{
						Sequence[1] = SBASN1.__Global.WritePrintableString(FNewSubject.Country);
					}

					SetCollection[0] = SBASN1.__Global.WriteArraySequence(Sequence);
					SetPos = (Set != null ? (Set.Length) : (0));
					SBUtils.__Global.SetLength(ref Set, SetPos + 1);
					Set[SetPos] = SBASN1.__Global.WriteSet(SetCollection);
				}

				// State or province
				if ((FNewSubject.StateOrProvince != null) && (FNewSubject.StateOrProvince.Length > 0))
				{
					Sequence[0] = SBASN1.__Global.WriteOID(SBUtils.__Global.BytesOfString("U\u0004\u0008"));
					if (UseUTF8)
					{
						Sequence[1] = SBASN1.__Global.WriteUTF8String(FNewSubject.StateOrProvince);
					}
					else
					{
						Sequence[1] = SBASN1.__Global.WritePrintableString(FNewSubject.StateOrProvince);
					}

					SetCollection[0] = SBASN1.__Global.WriteArraySequence(Sequence);
					SetPos = (Set != null ? (Set.Length) : (0));
					SBUtils.__Global.SetLength(ref Set, SetPos + 1);
					Set[SetPos] = SBASN1.__Global.WriteSet(SetCollection);
				}

				// Locality
				if ((FNewSubject.Locality != null) && (FNewSubject.Locality.Length > 0))
				{
					Sequence[0] = SBASN1.__Global.WriteOID(SBUtils.__Global.BytesOfString("U\u0004\u0007"));
					if (UseUTF8)
					{
						Sequence[1] = SBASN1.__Global.WriteUTF8String(FNewSubject.Locality);
					}
					else
					{
						Sequence[1] = SBASN1.__Global.WritePrintableString(FNewSubject.Locality);
					}

					SetCollection[0] = SBASN1.__Global.WriteArraySequence(Sequence);
					SetPos = (Set != null ? (Set.Length) : (0));
					SBUtils.__Global.SetLength(ref Set, SetPos + 1);
					Set[SetPos] = SBASN1.__Global.WriteSet(SetCollection);
				}

				// Organization
				if ((FNewSubject.Organization != null) && (FNewSubject.Organization.Length > 0))
				{
					Sequence[0] = SBASN1.__Global.WriteOID(SBUtils.__Global.BytesOfString("U\u0004\n"));
					if (UseUTF8)
					{
						Sequence[1] = SBASN1.__Global.WriteUTF8String(FNewSubject.Organization);
					}
					else
					{
						Sequence[1] = SBASN1.__Global.WritePrintableString(FNewSubject.Organization);
					}

					SetCollection[0] = SBASN1.__Global.WriteArraySequence(Sequence);
					SetPos = (Set != null ? (Set.Length) : (0));
					SBUtils.__Global.SetLength(ref Set, SetPos + 1);
					Set[SetPos] = SBASN1.__Global.WriteSet(SetCollection);
				}

				// Organization unit
				if ((FNewSubject.OrganizationUnit != null) && (FNewSubject.OrganizationUnit.Length > 0))
				{
					Sequence[0] = SBASN1.__Global.WriteOID(SBUtils.__Global.BytesOfString("U\u0004\u000B"));
					if (UseUTF8)
					{
						Sequence[1] = SBASN1.__Global.WriteUTF8String(FNewSubject.OrganizationUnit);
					}
					else
					{
						Sequence[1] = SBASN1.__Global.WritePrintableString(FNewSubject.OrganizationUnit);
					}

					SetCollection[0] = SBASN1.__Global.WriteArraySequence(Sequence);
					SetPos = (Set != null ? (Set.Length) : (0));
					SBUtils.__Global.SetLength(ref Set, SetPos + 1);
					Set[SetPos] = SBASN1.__Global.WriteSet(SetCollection);
				}

				// Common name
				if ((FNewSubject.CommonName != null) && (FNewSubject.CommonName.Length > 0))
				{
					Sequence[0] = SBASN1.__Global.WriteOID(SBConstants.__Global.SB_CERT_OID_COMMON_NAME);
					if (UseUTF8)
					{
						Sequence[1] = SBASN1.__Global.WriteUTF8String(FNewSubject.CommonName);
					}
					else
					{
						Sequence[1] = SBASN1.__Global.WritePrintableString(FNewSubject.CommonName);
					}

					SetCollection[0] = SBASN1.__Global.WriteArraySequence(Sequence);
					SetPos = (Set != null ? (Set.Length) : (0));
					SBUtils.__Global.SetLength(ref Set, SetPos + 1);
					Set[SetPos] = SBASN1.__Global.WriteSet(SetCollection);
				}

				// email
				if ((FNewSubject.EMailAddress != null) && (FNewSubject.EMailAddress.Length > 0))
				{
					Sequence[0] = SBASN1.__Global.WriteOID(SBConstants.__Global.SB_CERT_OID_EMAIL);
					Sequence[1] = SBASN1.__Global.WriteIA5String(FNewSubject.EMailAddress);
					SetCollection[0] = SBASN1.__Global.WriteArraySequence(Sequence);
					SetPos = (Set != null ? (Set.Length) : (0));
					SBUtils.__Global.SetLength(ref Set, SetPos + 1);
					Set[SetPos] = SBASN1.__Global.WriteSet(SetCollection);
				}

				if ((Set != null ? (Set.Length) : (0)) == 0)
					throw new SBUtils.EElCertificateError(20491, "Subject fields are empty");
			}
			else
			{
				SBUtils.__Global.SetLength(ref Set, FSubjectRDN.Count);

				int DoEnd = FSubjectRDN.Count - 1;
				int I = 0;
				if (I <= DoEnd)
				{
					DoEnd++;
					do
					{
						Sequence[0] = SBASN1.__Global.WriteOID(FSubjectRDN.get_OIDs(I));
						if (FSubjectRDN.get_Tags(I) == 0)
						{
							if (SBUtils.__Global.CompareContent(FSubjectRDN.get_OIDs(I), SBConstants.__Global.SB_CERT_OID_EMAIL))
							{
								Sequence[1] = SBASN1.__Global.WriteIA5String(FSubjectRDN[I]);
							}
							else
							{
								if (UseUTF8)
								{
									Sequence[1] = SBASN1.__Global.WriteUTF8String(FSubjectRDN[I]);
								}
								else
								{
									Sequence[1] = SBASN1.__Global.WritePrintableString(FSubjectRDN[I]);
								}
							}
						}
						else
						{
							Sequence[1] = SBASN1.__Global.WritePrimitive(FSubjectRDN.get_Tags(I), FSubjectRDN[I]);
						}

						SetCollection[0] = SBASN1.__Global.WriteArraySequence(Sequence);
						Set[I] = SBASN1.__Global.WriteSet(SetCollection);

						I++;
					}
					while (I != DoEnd);
				}
			}

			return SBASN1.__Global.WriteArraySequence(Set);
		}

		/// <summary>
		/// Stores the TName that WriteIssuer uses only while the issuer RDN is empty;
		/// AdjustCACertificateProperties overwrites these fields when a CA certificate is set.
		/// </summary>
		public void SetIssuer(SBX509.TName Issuer)
		{
			FNewIssuer = Issuer;
		}

		public void SetSubject(SBX509.TName Subject)
		{
			FNewSubject = Subject;
		}

		/// <summary>
		/// Writes the serial without the 20-byte check of SetSerialNumber.
		/// </summary>
		public void SetLongSerialNumber(byte[] Value)
		{
			FtbsCertificate.SerialNumber = Value;
		}

		/// <summary>
		/// Generates from a key family or signature constant; DWordsInEncryptKey counts 32-bit
		/// words, so 64 becomes Bits 2048 and 8 becomes 256, which for EC selects the SECP256R1
		/// curve. FGenerate is set before the checks so the whole run builds a new encoding; any
		/// exception clears it before rethrowing, and on success FinishGeneration clears it.
		/// </summary>
		public void Generate(int Algorithm, int DWordsInEncryptKey)
		{
			SBUtils.__Global.CheckLicenseKey(5);
#pragma warning disable 0618
			if (!SBUtils.__Global.SwSPackageIncluded(1))
				throw new SBUtils.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
#pragma warning restore 0618
			FGenerate = true;
			try
			{
				if (FPreserveKeyMaterial && (FKeyMaterial == null))
				{
					throw new SBX509.EElX509Error("Private key not found");
				}

				// A preserved key must contain its secret part unless a CA is available to sign
				// instead.
				if (FPreserveKeyMaterial && !FKeyMaterial.SecretKey && !FCAAvailable)
				{
					throw new SBX509.EElX509Error("Private key not found");
				}

				SetupAlgorithmIdentifiers(Algorithm);
				// The pair is checked after setup but before any key is generated, so a mismatch
				// is reported without the cost of key generation.
				if (!AlgorithmsCorrespond(FGenSigningKeyAlgorithm, FGenSignatureAlgorithm))
					throw new SBX509.EElX509Error("Signature algorithm mismatch");
				if (!FPreserveKeyMaterial)
				{
					GenerateKeyMaterial(DWordsInEncryptKey * 32);
				}
				else
				{
					// The preserved key is handed over as if it had been generated;
					// FinishGeneration moves it back into FKeyMaterial.
					FGenKeyMaterial = FKeyMaterial;
					FKeyMaterial = null;
				}
				FinishGeneration();
			}
			catch (System.Exception)
			{
				FGenerate = false;
				throw;
			}
		}

		public void Generate(SBPKCS10.TElCertificateRequest Request, TElX509CertificateEx Certificate, bool CopySubjectFromRequest = true)
		{
			Generate(Request, Certificate, (SBAlgorithmIdentifier.TElAlgorithmIdentifier)null, CopySubjectFromRequest);
		}

		/// <summary>
		/// Issues Certificate from a certificate request with this object as CA. This object needs
		/// a private key and the request a valid signature. The target is cleared, given this
		/// certificate as CA, optionally gets the request's subject entries with OID, value and tag
		/// copied, and receives a clone of the request key through UpdateGenerationParams. The
		/// signature identifier, a clone of the caller's or one selected from this certificate's
		/// key identifier and hash preference, is freed afterwards because Certificate.Generate
		/// clones it.
		/// </summary>
		public void Generate(SBPKCS10.TElCertificateRequest Request, TElX509CertificateEx Certificate, SBAlgorithmIdentifier.TElAlgorithmIdentifier SignatureAlgorithm, bool CopySubjectFromRequest = true)
		{
			SBUtils.__Global.CheckLicenseKey(5);
#pragma warning disable 0618
			if (!SBUtils.__Global.SwSPackageIncluded(1))
				throw new SBUtils.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
#pragma warning restore 0618
			if (!PrivateKeyExists)
			{
				throw new SBUtils.EElCertificateError("Private key not found");
			}

			if (Certificate == null)
			{
				throw new SBUtils.EElCertificateError("Invalid pointer");
			}

			// The request signature is checked before the target is touched, so a bad request
			// leaves Certificate as it was.
			if (!Request.ValidateSignature())
			{
				throw new SBUtils.EElCertificateError("Invalid request signature");
			}

			Certificate.ClearData();

			Certificate.SetCACertificate(this);
			Certificate.CAAvailable = true;
			if (CopySubjectFromRequest)
			{
				// Count is set first so SubjectRDN has a slot for each entry the indexed setters
				// write.
				Certificate.SubjectRDN.Count = Request.Subject.Count;
				int DoEnd = Request.Subject.Count - 1;
				int I = 0;
				if (I <= DoEnd)
				{
					DoEnd++;
					do
					{
						Certificate.SubjectRDN.set_OIDs(I, SBUtils.__Global.CloneArray(Request.Subject.get_OIDs(I)));
						Certificate.SubjectRDN[I] = SBUtils.__Global.CloneArray(Request.Subject[I]);
						Certificate.SubjectRDN.set_Tags(I, Request.Subject.get_Tags(I));
						I++;
					}
					while (I != DoEnd);
				}
			}

			// The request key is cloned, so the target certificate holds its own key object.
			Certificate.UpdateGenerationParams((Request.KeyMaterial.Clone() as SBPublicKeyCrypto.TElPublicKeyMaterial));

			SBAlgorithmIdentifier.TElAlgorithmIdentifier LocalSignatureAlgorithm;
			if (SignatureAlgorithm == null)
				LocalSignatureAlgorithm = SelectSignatureAlgorithmIdentifier(PublicKeyAlgorithmIdentifier, FPreferredHashAlg);
			else
				LocalSignatureAlgorithm = SignatureAlgorithm.Clone();
			try
			{
				// Bits is 0 because the target has a preserved key, so GenerateKeyMaterial is not
				// called.
				Certificate.Generate(Request.PublicKeyAlgorithmIdentifier, LocalSignatureAlgorithm, 0);
			}
			finally
			{
				object TempSBObject = LocalSignatureAlgorithm;
				SBUtils.__Global.FreeAndNil(ref TempSBObject);
				LocalSignatureAlgorithm = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)TempSBObject;
			}
		}

		/// <summary>
		/// Makes Parent the CA through SetCACertificate and then runs the plain Generate;
		/// RaiseX509Error(20483) is called when Parent has no private key.
		/// </summary>
		public void Generate(SBX509.TElX509Certificate Parent, int Algorithm, int DWordsInEncryptKey)
		{
			SBUtils.__Global.CheckLicenseKey(5);
#pragma warning disable 0618
			if (!SBUtils.__Global.SwSPackageIncluded(1))
				throw new SBUtils.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
#pragma warning restore 0618
			if (!Parent.PrivateKeyExists)
			{
				SBX509.__Global.RaiseX509Error(20483);
			}

			this.SetCACertificate(Parent);

			this.CAAvailable = true;

			Generate(Algorithm, DWordsInEncryptKey);
		}

		/// <summary>
		/// Identifier-based Generate with the same flow as the integer overload; Bits goes to
		/// GenerateKeyMaterial unchanged when no key is preserved.
		/// </summary>
		public void Generate(SBAlgorithmIdentifier.TElAlgorithmIdentifier KeyAlgorithm, SBAlgorithmIdentifier.TElAlgorithmIdentifier SignatureAlgorithm, int Bits)
		{
			SBUtils.__Global.CheckLicenseKey(5);
#pragma warning disable 0618
			if (!SBUtils.__Global.SwSPackageIncluded(1))
				throw new SBUtils.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
#pragma warning restore 0618
			FGenerate = true;
			try
			{
				if (FPreserveKeyMaterial && (FKeyMaterial == null))
				{
					throw new SBX509.EElX509Error("Private key not found");
				}

				if (FPreserveKeyMaterial && !FKeyMaterial.SecretKey && !FCAAvailable)
				{
					throw new SBX509.EElX509Error("Private key not found");
				}

				SetupAlgorithmIdentifiers(KeyAlgorithm, SignatureAlgorithm);
				if (!AlgorithmsCorrespond(FGenSigningKeyAlgorithm, FGenSignatureAlgorithm))
					throw new SBX509.EElX509Error("Signature algorithm mismatch");
				if (!FPreserveKeyMaterial)
				{
					GenerateKeyMaterial(Bits);
				}
				else
				{
					FGenKeyMaterial = FKeyMaterial;
					FKeyMaterial = null;
				}
				FinishGeneration();
			}
			catch (System.Exception)
			{
				FGenerate = false;
				throw;
			}
		}

		public void Generate(SBX509.TElX509Certificate Parent, SBAlgorithmIdentifier.TElAlgorithmIdentifier KeyAlgorithm, SBAlgorithmIdentifier.TElAlgorithmIdentifier SignatureAlgorithm, int Bits)
		{
			SBUtils.__Global.CheckLicenseKey(5);
#pragma warning disable 0618
			if (!SBUtils.__Global.SwSPackageIncluded(1))
				throw new SBUtils.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
#pragma warning restore 0618
			if (!Parent.PrivateKeyExists)
			{
				SBX509.__Global.RaiseX509Error(20483);
			}

			SetCACertificate(Parent);

			CAAvailable = true;

			Generate(KeyAlgorithm, SignatureAlgorithm, Bits);
		}

		/// <summary>
		/// Generates with FCAAvailable cleared, so the signing identifier and signing key come from
		/// the new key even if a CA was set, and puts the previous flag value back once Generate
		/// returns.
		/// </summary>
		public void CAGenerate(int Algorithm, int DWordsInEncryptKey)
		{
			bool OldCAFlag = FCAAvailable;
			FCAAvailable = false;
			Generate(Algorithm, DWordsInEncryptKey);
			FCAAvailable = OldCAFlag;
		}

		/// <summary>
		/// CA-based start of asynchronous generation; after the same parent checks as Generate it
		/// hands over to the two-argument BeginGenerate.
		/// </summary>
		public void BeginGenerate(SBX509.TElX509Certificate Parent, int Algorithm, int DWordsInEncryptKey)
		{
			SBUtils.__Global.CheckLicenseKey(5);
#pragma warning disable 0618
			if (!SBUtils.__Global.SwSPackageIncluded(1))
				throw new SBUtils.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
#pragma warning restore 0618
			if (!Parent.PrivateKeyExists)
			{
				SBX509.__Global.RaiseX509Error(20483);
			}

			SetCACertificate(Parent);

			CAAvailable = true;

			BeginGenerate(Algorithm, DWordsInEncryptKey);
		}

		/// <summary>
		/// Completes an asynchronous generation: any FGenKeyMaterial is freed, the key is rebuilt
		/// from the token's RSA or DSA result, and FinishGeneration builds the certificate. The
		/// token is freed even when the key type is unsupported or retrieval fails, so a failed
		/// EndGenerate cannot be called again.
		/// </summary>
		public void EndGenerate()
		{
			if (FGenerationToken == null)
			{
				throw new SBX509.EElX509Error("Certificate is not being generated (use BeginGenerate() method)");
			}

			object TempSBObject = null;
			try
			{
				if (FGenKeyMaterial != null)
				{
					TempSBObject = FGenKeyMaterial;
					SBUtils.__Global.FreeAndNil(ref TempSBObject);
					FGenKeyMaterial = (SBPublicKeyCrypto.TElPublicKeyMaterial)TempSBObject;
				}

				// Only RSA-family and DSA keys can be finished here; any other identifier raises
				// an error after the old key was freed.
				if ((FGenPublicKeyAlgorithm is SBAlgorithmIdentifier.TElRSAAlgorithmIdentifier) || (FGenPublicKeyAlgorithm is SBAlgorithmIdentifier.TElRSAOAEPAlgorithmIdentifier) || (FGenPublicKeyAlgorithm is SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier))
				{
					this.FinishRSAKeyGeneration();		
				}
				else
				{
					if (FGenPublicKeyAlgorithm is SBAlgorithmIdentifier.TElDSAAlgorithmIdentifier)
					{
						this.FinishDSAKeyGeneration();
					}
					else
						throw new SBX509.EElX509Error("Invalid public key algorithm");
				}
			}
			finally
			{
				if (FGenerationToken != null)
				{
					TempSBObject = FGenerationToken;
					SBUtils.__Global.FreeAndNil(ref TempSBObject);
					FGenerationToken = (SBPKIAsync.TElPublicKeyComputationToken)TempSBObject;
				}
			}

			// FinishGeneration runs outside the try, only after the key was rebuilt and the token
			// freed.
			FinishGeneration();
		}

		/// <summary>
		/// Cancels the pending token, then frees the token and the public key and signature
		/// identifiers even if Cancel throws; with no token it raises the same error as
		/// EndGenerate.
		/// </summary>
		public void CancelGeneration()
		{
			if (FGenerationToken != null)
			{
				try
				{
					FGenerationToken.Cancel();
				}
				finally
				{
					object TempSBObject = FGenerationToken;
					SBUtils.__Global.FreeAndNil(ref TempSBObject);
					FGenerationToken = (SBPKIAsync.TElPublicKeyComputationToken)TempSBObject;
					if (FGenPublicKeyAlgorithm != null)
					{
						TempSBObject = FGenPublicKeyAlgorithm;
						SBUtils.__Global.FreeAndNil(ref TempSBObject);
						FGenPublicKeyAlgorithm = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)TempSBObject;
					}

					if (FGenSignatureAlgorithm != null)
					{
						TempSBObject = FGenSignatureAlgorithm;
						SBUtils.__Global.FreeAndNil(ref TempSBObject);
						FGenSignatureAlgorithm = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)TempSBObject;
					}
				}
			}
			else
				throw new SBX509.EElX509Error("Certificate is not being generated (use BeginGenerate() method)");
		}

		/// <summary>
		/// False while no generation is pending, which includes after EndGenerate or
		/// CancelGeneration have freed the token.
		/// </summary>
		public bool AsyncOperationFinished()
		{
			return ((FGenerationToken != null) && FGenerationToken.Finished);
		}

		/// <summary>
		/// Creates FCACert on first use, loads it from the encoded Buffer and copies its subject
		/// and key identifier into the issuer data.
		/// </summary>
		public void SetCACertificate(byte[] Buffer)
		{
			if (FCACert == null)
			{
				FCACert = new SBX509.TElX509Certificate((SBUtils.TSBComponentBase)null);
			}

			FCACert.LoadFromBuffer(Buffer);

			AdjustCACertificateProperties();
		}

		/// <summary>
		/// Cert is cloned into the stored FCACert object, so the caller's certificate is not kept
		/// by reference.
		/// </summary>
		public void SetCACertificate(SBX509.TElX509Certificate Cert)
		{
			if (FCACert == null)
			{
				FCACert = new SBX509.TElX509Certificate((SBUtils.TSBComponentBase)null);
			}

			Cert.Clone(FCACert, true);
			AdjustCACertificateProperties();
		}

		/// <summary>
		/// FCACert must already exist, so SetCACertificate has to be called first; the key is
		/// loaded into that stored CA copy.
		/// </summary>
		public void SetCAPrivateKey(byte[] Buffer)
		{
			FCACert.LoadKeyFromBuffer(Buffer);
		}

		/// <summary>
		/// Signs InBuffer as a message with this certificate, held in a temporary memory store,
		/// using the SB_ALGORITHM_DGST_SHA256 hash; returns true only when the signer's result code
		/// is 0. Signer and store are freed in finally, signer first.
		/// </summary>
		public bool Sign(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize, bool Detached = false, bool IncludeCertificates = true)
		{
			SBCustomCertStorage.TElMemoryCertStorage Storage = null;
			SBMessages.TElMessageSigner Signer = null;
			try
			{
				Storage = new SBCustomCertStorage.TElMemoryCertStorage((System.ComponentModel.Component)null);
				Storage.Add(this, true);

				Signer = new SBMessages.TElMessageSigner((System.ComponentModel.Component)null);
				Signer.CertStorage = Storage;
				Signer.HashAlgorithm = (int)SBConstants.__Global.SB_ALGORITHM_DGST_SHA256;
				Signer.IncludeCertificates = IncludeCertificates;

				return Signer.Sign(InBuffer, ref OutBuffer, ref OutSize, Detached) == 0;
			}
			finally
			{
				object TempSBObject = Signer;
				SBUtils.__Global.FreeAndNil(ref TempSBObject);
				Signer = (SBMessages.TElMessageSigner)TempSBObject;
				TempSBObject = Storage;
				SBUtils.__Global.FreeAndNil(ref TempSBObject);
				Storage = (SBCustomCertStorage.TElMemoryCertStorage)TempSBObject;
			}
		}

		/// <summary>
		/// Buffer-range overload: a first Sign call learns the output length DataLen, and if it
		/// exceeds OutCount, OutCount is set to it and false is returned. Otherwise the input range
		/// is copied into the temporary array, signed again into a buffer of DataLen bytes and
		/// copied to OutBuffer at OutStartIndex, with OutCount updated.
		/// </summary>
		public bool Sign(byte[] InBuffer, int InStartIndex, int InCount, byte[] OutBuffer, int OutStartIndex, ref int OutCount, bool Detached = false, bool IncludeCertificates = true)
		{
			byte[] TempInArray = null;
			byte[] TempOutArray = null;
			SBUtils.__Global.SetLength(ref TempInArray, InCount);
			int DataLen = 0;

			Sign(TempInArray, ref TempOutArray, ref DataLen, Detached, IncludeCertificates);

			if (DataLen > OutCount)
			{
				OutCount = DataLen;
				return false;
			}

			SBUtils.__Global.SBMove(InBuffer, InStartIndex, TempInArray, 0, InCount);
			SBUtils.__Global.SetLength(ref TempOutArray, DataLen);
			
			bool Result = Sign(TempInArray, ref TempOutArray, ref DataLen, Detached, IncludeCertificates);

			if (Result)
			{
				SBUtils.__Global.SBMove(TempOutArray, 0, OutBuffer, OutStartIndex, DataLen);
				OutCount = DataLen;
			}

			return Result;
		}

		/// <summary>
		/// Verifies a message signature with this certificate as the only certificate in the store.
		/// A detached signature is checked against InBuffer directly; for an enveloping one the
		/// carried content must match InBuffer in length and bytes and Verify must return 0.
		/// </summary>
		public bool Verify(byte[] InBuffer, byte[] Signature)
		{
			byte[] TBSBuffer = null;
			SBCustomCertStorage.TElMemoryCertStorage Storage = new SBCustomCertStorage.TElMemoryCertStorage((System.ComponentModel.Component)null);
			SBMessages.TElMessageVerifier Verifier = new SBMessages.TElMessageVerifier((System.ComponentModel.Component)null);
			try
			{
				Verifier.CertStorage = Storage;
				Storage.Add(this, true);
				int Size = 0;
				// IsSignatureDetached chooses between the two paths from the signature bytes
				// alone.
				bool IsDetached = SBMessages.TElMessageVerifier.IsSignatureDetached(Signature);
				if (IsDetached)
				{
					return Verifier.VerifyDetached(InBuffer, Signature) == 0;
				}
				else
				{
					SBUtils.__Global.SetLength(ref TBSBuffer, 0);
					// The first Verify, with an empty buffer, reports the content size in Size;
					// the buffer is sized to it before the second call.
					Verifier.Verify(Signature, ref TBSBuffer, ref Size);
					SBUtils.__Global.SetLength(ref TBSBuffer, Size);
					return Verifier.Verify(Signature, ref TBSBuffer, ref Size) == 0 && ((InBuffer != null ? InBuffer.Length : 0) == Size) && SBUtils.__Global.CompareMem(InBuffer, TBSBuffer);
				}
			}
			finally
			{
				object TempSBObject = Storage;
				SBUtils.__Global.FreeAndNil(ref TempSBObject);
				Storage = (SBCustomCertStorage.TElMemoryCertStorage)TempSBObject;
				TempSBObject = Verifier;
				SBUtils.__Global.FreeAndNil(ref TempSBObject);
				Verifier = (SBMessages.TElMessageVerifier)TempSBObject;
			}
		}

		/// <summary>
		/// Copies both ranges into new arrays and delegates to the array overload.
		/// </summary>
		public bool Verify(byte[] InBuffer, int InStartIndex, int InCount, byte[] SigBuffer, int SigStartIndex, int SigCount)
		{
			byte[] TempInArray = SBUtils.__Global.CloneArray(InBuffer, InStartIndex, InCount);
			byte[] TempSigArray = SBUtils.__Global.CloneArray(SigBuffer, SigStartIndex, SigCount);
			return Verify(TempInArray, TempSigArray);
		}

		public bool PreserveKeyMaterial
		{
			get
			{
				return FPreserveKeyMaterial;
			}
			set
			{
				FPreserveKeyMaterial = value;
			}
		}
		
		/// <summary>
		/// The setter stores a clone through SetAltKeyID; the getter returns the stored array
		/// itself.
		/// </summary>
		public byte[] AltKeyID
		{
			get
			{
				return FAltKeyID;
			}
			set
			{
				SetAltKeyID(value);
			}
		}

		/// <summary>
		/// Hash preference used by ComposeSigAlgorithmFromPKAndHashAlgorithms for bare key
		/// families, and by the request-based Generate when no signature identifier is given.
		/// </summary>
		public int PreferredHashAlgorithm
		{
			get
			{
				return FPreferredHashAlg;
			}
			set
			{
				FPreferredHashAlg = value;
			}
		}

		public bool SaveDefaultASN1Tags
		{
			get
			{
				return FSaveDefaultASN1Tags;
			}
			set
			{
				FSaveDefaultASN1Tags = value;
			}
		}

		public override SBX509.TElX509Certificate.MetaClass GetMetaClass()
		{
			return TElX509CertificateEx.MetaClass.fInstance;
		}

		/// <summary>
		/// Reads the finished RSA result from the global async calculator with the two-call size
		/// pattern, raises an error if the second call returns false, and loads the bytes as the
		/// secret part of a new RSA key configured from FGenPublicKeyAlgorithm.
		/// </summary>
		private void FinishRSAKeyGeneration() {
			byte[] Sig = null;
			int SigLen = 0;
			SBPKIAsync.__Global.GetGlobalAsyncCalculator().EndRSAGeneration(FGenerationToken, Sig, 0, ref SigLen);

			SBUtils.__Global.SetLength(ref Sig, SigLen);
			if (!SBPKIAsync.__Global.GetGlobalAsyncCalculator().EndRSAGeneration(FGenerationToken, Sig, 0, ref SigLen))
			{
				throw new SBUtils.EElCertificateError("Internal Error. Please contact SecureBlackbox support for details.");
			}

			FGenKeyMaterial = new SBPublicKeyCrypto.TElRSAKeyMaterial(this.FCryptoProvider);
			FGenKeyMaterial.LoadParameters(FGenPublicKeyAlgorithm);
			FGenKeyMaterial.LoadSecret(Sig, 0, SigLen);
		}

		/// <summary>
		/// DSA form of the RSA method above; the key is loaded from the result without a
		/// LoadParameters call.
		/// </summary>
		private void FinishDSAKeyGeneration() {
			byte[] Sig = null;
			int SigLen = 0;
			SBPKIAsync.__Global.GetGlobalAsyncCalculator().EndDSAGeneration(FGenerationToken, Sig, 0, ref SigLen);

			SBUtils.__Global.SetLength(ref Sig, SigLen);
			if (!SBPKIAsync.__Global.GetGlobalAsyncCalculator().EndDSAGeneration(FGenerationToken, Sig, 0, ref SigLen))
			{
				throw new SBUtils.EElCertificateError("Internal Error. Please contact SecureBlackbox support for details.");
			}

			FGenKeyMaterial = new SBPublicKeyCrypto.TElDSAKeyMaterial(this.FCryptoProvider);
			FGenKeyMaterial.LoadSecret(Sig, 0, SigLen);
		}
	}
#pragma warning restore 1591
}
