/*
 * Keeps an elliptic-curve key pair of the GOST R 34.10-2001 kind: a private value, the two
 * public-point coordinates, a curve parameter-set OID loaded into a domain-parameter object, and
 * digest and encryption parameter-set OIDs. Key material comes in through Generate, ImportPublic,
 * ImportSecret or SetKeyProp, and leaves through ExportPublic, ExportSecret or GetKeyProp, in
 * either a raw form or an ASN.1 form. Both import paths and the property setters pass curve
 * changes to LoadParamset. FQX and FQY are the stored coordinates. FQ is only a buffer that
 * GetKeyProp(EC_Q) rebuilds from them. The FPublicKey and FSecretKey flags record which parts are
 * present and gate validity and export.
 */
using System;
using SBCryptoProv;
using SBCryptoProvBuiltIn;
using SBSymmetricCrypto;
using SBUtils;
using SBConstants;
using SBCryptoProvUtils;

namespace SBCryptoProvBuiltInPKI
{
	/// <summary>
	/// Key class that the built-in provider creates through the nested MetaClass. All state sits in
	/// the fields below. Reset puts every field back to its defaults and is called by the
	/// constructor and by ClearPublic.
	/// </summary>
	internal class TElBuiltInGOST34102001CryptoKey : TElBuiltInCryptoKey
	{
		/// <summary>
		/// True once both public coordinates are present. It is set by Generate, by SetKeyProp for
		/// EC_Q, or by SetKeyProp for QX and QY once both are non-empty.
		/// </summary>
		internal bool FPublicKey;

		/// <summary>
		/// True once a private value has been stored through SetKeyProp(EC_D) or Generate.
		/// ClearSecret and Reset set it back to false.
		/// </summary>
		internal bool FSecretKey;

		/// <summary>
		/// X coordinate of the public point, stored in the byte order produced by ChangeByteOrder
		/// on the matching half of Q.
		/// </summary>
		internal byte[] FQX;

		internal byte[] FQY;

		/// <summary>
		/// Concatenated public value. GetKeyProp(EC_Q) refills it from FQX and FQY on every read,
		/// and Generate empties it, so it is not a source of truth.
		/// </summary>
		internal byte[] FQ;

		/// <summary>
		/// Private value. Raw-format import and export run it through ChangeByteOrder, but the
		/// ASN.1 forms store it and emit it unchanged.
		/// </summary>
		internal byte[] FD;

		/// <summary>
		/// Curve domain parameters (A, B, X, Y, N, P, Field). The constructor creates this object,
		/// Destroy frees it, and LoadParamset selects the curve by setting CurveOID.
		/// </summary>
		internal SBECCommon.TElECDomainParameters FDomainParameters;

		/// <summary>
		/// Curve parameter-set OID. It is written into the first OID of the ASN.1 export and
		/// compared by Equals and Matches.
		/// </summary>
		internal byte[] FParamSet;

		internal byte[] FDigestParamSet;

		internal byte[] FEncryptionParamSet;

		/// <summary>
		/// Accepts only the six listed curve OIDs and points the domain parameters at the chosen
		/// one. Any other value, including null or empty, throws EElCryptoKeyError. It does not
		/// write FParamSet, so every caller assigns that field itself.
		/// </summary>
		internal void LoadParamset(byte[] Paramset)
		{
			if ((SBUtils.__Global.CompareContent(Paramset, SBConstants.__Global.SB_OID_EC_GOST_CP_TEST) || 
				SBUtils.__Global.CompareContent(Paramset, SBConstants.__Global.SB_OID_EC_GOST_CP_A)) || SBUtils.__Global.CompareContent(Paramset, SBConstants.__Global.SB_OID_EC_GOST_CP_B)  || SBUtils.__Global.CompareContent(Paramset, SBConstants.__Global.SB_OID_EC_GOST_CP_C)
				 || SBUtils.__Global.CompareContent(Paramset, SBConstants.__Global.SB_OID_EC_GOST_CP_XCHA)  || SBUtils.__Global.CompareContent(Paramset, SBConstants.__Global.SB_OID_EC_GOST_CP_XCHB) )
			{
				FDomainParameters.CurveOID = Paramset;
				return;
			}
			throw new EElCryptoKeyError(88077, "Invalid property value");
		}

		protected override bool GetIsPublic()
		{
			return FPublicKey;
		}

		protected override bool GetIsSecret()
		{
			return FSecretKey;
		}

		protected override bool GetIsExportable()
		{
			return true;
		}

		protected override bool GetIsPersistent()
		{
            return false;
		}

		/// <summary>
		/// The domain parameters must pass Check. Each part the flags claim must be a non-empty
		/// array. The whole key is then passed to ValidateKey, which is also called when neither
		/// flag is set, with whatever arrays are present.
		/// </summary>
		protected override bool GetIsValid()
		{
			bool Result = FDomainParameters.Check();
			if (Result)
			{
				if (FPublicKey)
				{
					Result = Result && (FQX != null && FQX.Length > 0);
					Result = Result && (FQY != null && FQY.Length > 0);
				}
				if (FSecretKey)
				{
					Result = Result && (FD != null && FD.Length > 0);
				}
				if (Result)
				{
					Result = Result && SBECCommon.__Global.ValidateKey(FDomainParameters, FD, FQX, FQY);
				}
			}
			return Result;
		}

		/// <summary>
		/// Fixed algorithm code. Equals and Matches compare it against Source.Algorithm before
		/// looking at any key material.
		/// </summary>
		protected override int GetAlgorithm()
		{
			return 29706;
		}

		protected override TElCustomCryptoKeyContainer GetKeyContainer()
		{
			return null;
		}

		/// <summary>
		/// Always reports 512, whichever of the accepted curves is loaded.
		/// </summary>
		protected override int GetBits()
		{
			return 512;
		}

		/// <summary>
		/// FDomainParameters must exist before Reset runs, because Reset calls LoadParamset, which
		/// writes CurveOID on it.
		/// </summary>
		public TElBuiltInGOST34102001CryptoKey(TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
		{
			FDomainParameters = new SBECCommon.TElECDomainParameters();
			Reset();
		}

		/// <summary>
		/// Frees the domain-parameter object and releases every array before handing off to the
		/// base class. The key is not usable afterwards.
		/// </summary>
		public override void Destroy()
		{
			object DomainParams = FDomainParameters;
			SBUtils.__Global.FreeAndNil(ref DomainParams);
			FDomainParameters = (SBECCommon.TElECDomainParameters)DomainParams;
			SBUtils.__Global.ReleaseArray(ref FQX);
			SBUtils.__Global.ReleaseArray(ref FQY);
			SBUtils.__Global.ReleaseArray(ref FQ);
			SBUtils.__Global.ReleaseArray(ref FD);
			SBUtils.__Global.ReleaseArray(ref FParamSet);
			SBUtils.__Global.ReleaseArray(ref FDigestParamSet);
			SBUtils.__Global.ReleaseArray(ref FEncryptionParamSet);
			base.Destroy();
		}

		/// <summary>
		/// Restores the defaults: empty key arrays (length 0, not null), both flags false, and the
		/// default curve, digest and encryption parameter sets. The default curve is one of
		/// LoadParamset's accepted OIDs, so this call does not throw.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			SBUtils.__Global.SetLength(ref FQ, 0);
			SBUtils.__Global.SetLength(ref FQX, 0);
			SBUtils.__Global.SetLength(ref FQY, 0);
			SBUtils.__Global.SetLength(ref FD, 0);
			FParamSet = SBConstants.__Global.SB_OID_EC_GOST_CP_A;
			LoadParamset(SBConstants.__Global.SB_OID_EC_GOST_CP_A);
			FDigestParamSet = SBConstants.__Global.SB_OID_GOST_R3411_1994_PARAM_CP;
			FEncryptionParamSet = SBConstants.__Global.SB_OID_GOST_28147_1989_PARAM_CP_A;
			FPublicKey = false;
			FSecretKey = false;
		}

		/// <summary>
		/// Bits is not read, and the key size follows the loaded curve. Params are applied through
		/// SetKeyProp first, so a curve chosen there is used for the new key. Both flags are
		/// cleared before generation, so a key whose generation throws reports neither part.
		/// </summary>
		public override void Generate(int Bits, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			int DX;
			int DY;
			DX = 0;
			DY = 0;
			if (Params != null)
				for (int i = 0; i < Params.Count; i++)
				{
					SetKeyProp(Params.get_OIDs(i), Params[i]);
				}

			FPublicKey = false;
			FSecretKey = false;
			if (FParamSet == null || FParamSet.Length == 0)
			{
				throw new EElBuiltInCryptoProviderError(88077, "Invalid elliptic curve domain parameters");
			}
			int DDLen = 0;
			// The result of this first call is ignored. Only the lengths it writes back into
			// DDLen, DX and DY are used, to size FD, FQX and FQY before the checked second call.
			SBGOST341001.__Global.Generate(FDomainParameters.A, FDomainParameters.B, FDomainParameters.X, FDomainParameters.Y, 
				FDomainParameters.N, FDomainParameters.P, 
				FDomainParameters.Field, ref FD, 
				ref DDLen, ref FQX, ref DX,
				ref FQY, ref DY);

			SBUtils.__Global.SetLength(ref FD, DDLen);
			SBUtils.__Global.SetLength(ref FQX, DX);
			SBUtils.__Global.SetLength(ref FQY, DY);

			// Second call with the resized buffers. A false result throws, leaving both flags
			// false.
			if (!SBGOST341001.__Global.Generate(FDomainParameters.A, FDomainParameters.B, FDomainParameters.X, FDomainParameters.Y, FDomainParameters.N,
				FDomainParameters.P, FDomainParameters.Field, ref FD, ref DDLen, ref FQX, ref DX,
				ref FQY, ref DY))
			{
				throw new EElBuiltInCryptoProviderError(88095, "Key generation failed");
			}

			SBUtils.__Global.SetLength(ref FD, DDLen);
			SBUtils.__Global.SetLength(ref FQX, DX);
			SBUtils.__Global.SetLength(ref FQY, DY);
			// FQ is emptied because it would still hold the previous key's point. Readers of EC_Q
			// rebuild it from the new coordinates.
			SBUtils.__Global.SetLength(ref FQ, 0);

			FPublicKey   = true;
			FSecretKey   = true;
		}

		/// <summary>
		/// Replaces the whole key with a public-only one. In the ASN.1 form the parameter-set OIDs
		/// come from the data and override any given in Params. In the raw form the buffer must be
		/// exactly the 64-byte Q accepted by SetKeyProp.
		/// </summary>
		public override void ImportPublic(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
		{
			byte[] DBuffer = null;
			byte[] OID = null, Params_ = null;
			try
			{
				// ClearPublic calls Reset, which restores the default parameter sets and clears
				// every key field including the secret, so it runs before Params are applied.
				ClearPublic();
				if (Params != null)
					for (int i = 0; i < Params.Count; i++)
					{
						SetKeyProp(Params.get_OIDs(i), Params[i]);
					}

				// The ASN.1 form expected is SEQUENCE { AlgorithmIdentifier SEQUENCE, SEQUENCE of
				// three OIDs, OCTET STRING Q }. Every structural mismatch raises the same
				// invalid-key-material error.
				if (SBCryptoProvUtils.__Global.GetBoolParameter(Params, SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false))
				{
					SBASN1Tree.TElASN1ConstrainedTag Tag = new SBASN1Tree.TElASN1ConstrainedTag();
					try
					{
						if (Tag.LoadFromBuffer(Buffer, StartIndex, Size))
						{
							if (Tag.Count == 1 && Tag.GetField(0).CheckType(SBUtils.__Global.SB_ASN1_SEQUENCE, true))
							{
								SBASN1Tree.TElASN1ConstrainedTag PKI = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(0));
								if (PKI.Count == 3 &&
									PKI.GetField(0).CheckType(SBUtils.__Global.SB_ASN1_SEQUENCE, true) &&
									PKI.GetField(1).CheckType(SBUtils.__Global.SB_ASN1_SEQUENCE, true) &&
									PKI.GetField(2).CheckType(SBUtils.__Global.SB_ASN1_OCTSTRING, false))
								{
									// A non-zero result means the AlgorithmIdentifier could not be
									// parsed. A parsed but different algorithm OID is reported
									// separately as an unsupported format.
									if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(PKI.GetField(0), ref OID, ref Params_, false) != 0)
									{
										throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
									}
									if (!SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_GOST_R3410_2001))
									{
										throw new EElBuiltInCryptoProviderError(88085, "Unsupported key format");
									}
									// The parameter sequence must hold exactly three OBJECT
									// IDENTIFIERs: curve, digest and encryption parameter sets, in
									// that order.
									if (SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(PKI.GetField(1)).Count != 3 ||
										!SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(PKI.GetField(1)).GetField(0).CheckType(SBUtils.__Global.SB_ASN1_OBJECT, false) ||
										!SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(PKI.GetField(1)).GetField(1).CheckType(SBUtils.__Global.SB_ASN1_OBJECT, false) ||
										!SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(PKI.GetField(1)).GetField(2).CheckType(SBUtils.__Global.SB_ASN1_OBJECT, false))
									{
										throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
									}
                                    // SetKeyProp stores the curve OID in FParamSet and loads its
                                    // domain parameters; it throws for any curve OID outside the
                                    // accepted list, so an unknown curve aborts the import.
                                    SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET, SBASN1Tree.TElASN1CustomTag.AsSimpleTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(PKI.GetField(1)).GetField(0)).Content);
									// The digest and encryption OIDs are stored without checking
									// them against any list, unlike the curve OID.
									FDigestParamSet = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(PKI.GetField(1)).GetField(1)).Content;
									FEncryptionParamSet = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(PKI.GetField(1)).GetField(2)).Content;
									// The octet string goes through SetKeyProp(EC_Q), so content
									// that is not exactly 64 bytes throws here after the parameter
									// sets have already been replaced.
									SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, SBASN1Tree.TElASN1CustomTag.AsSimpleTag(PKI.GetField(2)).Content);
								}
								else
								{
									throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
								}
							}
							else
							{
								throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
							}
						}
						else
						{
							throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
						}
					}
					finally
					{
						// The parse tree is freed whether parsing succeeded or threw.
						object TagObj = Tag;
						SBUtils.__Global.FreeAndNil(ref TagObj);
						Tag = (SBASN1Tree.TElASN1ConstrainedTag)TagObj;
					}
				}
				else
				{
					// Copies Size bytes from StartIndex into a separate array. SetKeyProp(EC_Q)
					// then rejects any Size other than 64, for example a 65-byte buffer.
					SBUtils.__Global.SetLength(ref DBuffer, Size);
					SBUtils.__Global.SBMove(Buffer, StartIndex, DBuffer, 0, Size);

					SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, DBuffer);
				}
			}
			finally
			{
                SBUtils.__Global.ReleaseArray(ref DBuffer);
			}
		}

		/// <summary>
		/// Unlike ImportPublic, Params are applied before clearing, and only the secret is cleared,
		/// so previously stored public coordinates and parameter sets survive unless the imported
		/// data replaces them.
		/// </summary>
		public override void ImportSecret(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
		{
			byte[] DBuffer = null;
			byte[] OID = null, Params_ = null;
			try
			{
				if (Params != null)
					for (int i = 0; i < Params.Count; i++)
					{
						SetKeyProp(Params.get_OIDs(i), Params[i]);
					}

				ClearSecret();
				if (SBCryptoProvUtils.__Global.GetBoolParameter(Params, SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false))
				{
					SBASN1Tree.TElASN1ConstrainedTag Tag = new SBASN1Tree.TElASN1ConstrainedTag();
					try
					{
						if (Tag.LoadFromBuffer(Buffer, StartIndex, Size))
						{
							if (Tag.Count == 1 && Tag.GetField(0).CheckType(SBUtils.__Global.SB_ASN1_SEQUENCE, true))
							{
								SBASN1Tree.TElASN1ConstrainedTag PKI = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(0));
								// The private form adds a fourth element, an OCTET STRING holding
								// D, after Q. The rest of the layout matches the public form, so Q
								// is validated and stored as well.
								if (PKI.Count == 4 &&
									PKI.GetField(0).CheckType(SBUtils.__Global.SB_ASN1_SEQUENCE, true) &&
									PKI.GetField(1).CheckType(SBUtils.__Global.SB_ASN1_SEQUENCE, true) &&
									PKI.GetField(2).CheckType(SBUtils.__Global.SB_ASN1_OCTSTRING, false) &&
									PKI.GetField(3).CheckType(SBUtils.__Global.SB_ASN1_OCTSTRING, false))
								{
									if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(PKI.GetField(0), ref OID, ref Params_, false) != 0)
									{
										throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
									}
									if (!SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_GOST_R3410_2001))
									{
										throw new EElBuiltInCryptoProviderError(88085, "Unsupported key format");
									}
									if (SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(PKI.GetField(1)).Count != 3 ||
										!SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(PKI.GetField(1)).GetField(0).CheckType(SBUtils.__Global.SB_ASN1_OBJECT, false) ||
										!SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(PKI.GetField(1)).GetField(1).CheckType(SBUtils.__Global.SB_ASN1_OBJECT, false) ||
										!SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(PKI.GetField(1)).GetField(2).CheckType(SBUtils.__Global.SB_ASN1_OBJECT, false))
									{
										throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
									}
									SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET, SBASN1Tree.TElASN1CustomTag.AsSimpleTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(PKI.GetField(1)).GetField(0)).Content);
									FDigestParamSet = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(PKI.GetField(1)).GetField(1)).Content;
									FEncryptionParamSet = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(PKI.GetField(1)).GetField(2)).Content;
									SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, SBASN1Tree.TElASN1CustomTag.AsSimpleTag(PKI.GetField(2)).Content);
									// D is stored as found in the octet string, with no
									// ChangeByteOrder, which matches how ExportSecret writes it in
									// this form.
									SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_D, SBASN1Tree.TElASN1CustomTag.AsSimpleTag(PKI.GetField(3)).Content);
								}
								else
								{
									throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
								}
							}
							else
							{
								throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
							}
						}
						else
						{
							throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
						}
					}
					finally
					{
						object TagObj = Tag;
						SBUtils.__Global.FreeAndNil(ref TagObj);
						Tag = (SBASN1Tree.TElASN1ConstrainedTag)TagObj;
					}
				}
				else
				{
					SBUtils.__Global.SetLength(ref DBuffer, Size);
					// A zero Size leaves the key without a secret and raises no error.
					if (Size > 0)
					{
						SBUtils.__Global.SBMove(Buffer, StartIndex, DBuffer, 0, Size);

						// The raw private value is passed through ChangeByteOrder before storing.
						// ExportSecret applies the same call in its raw branch, so a raw export
						// and re-import give the same bytes.
						SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_D, SBUtils.__Global.ChangeByteOrder(DBuffer));
					}
				}
			}
			finally
			{
                SBUtils.__Global.ReleaseArray(ref DBuffer);
			}
		}

		/// <summary>
		/// Two output forms. The ASN.1 form mirrors ImportPublic's layout. The raw form writes the
		/// coordinates after ChangeByteOrder, X first then Y. Each form handles a short buffer
		/// differently, as noted in its branch.
		/// </summary>
		public override void ExportPublic(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
		{
			byte[] DQX = null, DQY = null, DTemp = null;
			try
			{
				if (SBCryptoProvUtils.__Global.GetBoolParameter(Params, SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false))
				{
					// Called only for its side effect of rebuilding FQ, so FQ.Length in the size
					// estimate reflects the current coordinates.
					GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, null);
					// Size estimate: the content lengths plus a fixed 80 bytes. For example, with
					// OIDs totalling 27 bytes and a 64-byte Q, DLen is 27 + 64 + 80 = 171.
					int DLen = (FParamSet != null ? FParamSet.Length : 0) +
						(FQ != null ? FQ.Length : 0) +
						(FDigestParamSet != null ? FDigestParamSet.Length : 0) +
						(FEncryptionParamSet != null ? FEncryptionParamSet.Length : 0) + 80;
					// The estimate has to fit before encoding starts. SaveToBuffer can still fail
					// afterwards, and it throws the same buffer-too-small error.
					if (DLen <= Size)
					{
						SBASN1Tree.TElASN1ConstrainedTag Tag = new SBASN1Tree.TElASN1ConstrainedTag();
						try
						{
							Tag.TagId = SBUtils.__Global.SB_ASN1_SEQUENCE;
							SBASN1Tree.TElASN1ConstrainedTag Tag2;
							SBASN1Tree.TElASN1SimpleTag Tag3;
							Tag2 = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(Tag.AddField(true)));
							Tag2.TagId = SBUtils.__Global.SB_ASN1_SEQUENCE;
							// Writes the algorithm OID with empty parameters. The curve, digest
							// and encryption OIDs go in the separate sequence that follows.
							SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(Tag2, SBConstants.__Global.SB_OID_GOST_R3410_2001, SBUtils.__Global.EmptyArray(), 0, true);
							Tag2 = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(Tag.AddField(true)));
							Tag2.TagId = SBUtils.__Global.SB_ASN1_SEQUENCE;
							Tag3 = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag2.GetField(Tag2.AddField(false)));
							Tag3.TagId = SBUtils.__Global.SB_ASN1_OBJECT;
							Tag3.Content = FParamSet;
							Tag3 = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag2.GetField(Tag2.AddField(false)));
							Tag3.TagId = SBUtils.__Global.SB_ASN1_OBJECT;
							Tag3.Content = FDigestParamSet;
							Tag3 = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag2.GetField(Tag2.AddField(false)));
							Tag3.TagId = SBUtils.__Global.SB_ASN1_OBJECT;
							Tag3.Content = FEncryptionParamSet;
							Tag3 = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(Tag.AddField(false)));
							Tag3.TagId = SBUtils.__Global.SB_ASN1_OCTSTRING;
							Tag3.Content = GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, null);
							if (!Tag.SaveToBuffer(ref Buffer, ref Size))
							{
								throw new EElBuiltInCryptoProviderError(88080, "Buffer too small");
							}
						}
						finally
						{
							object TagObj = Tag;
							SBUtils.__Global.FreeAndNil(ref TagObj);
							Tag = (SBASN1Tree.TElASN1ConstrainedTag)TagObj;
						}
					}
					else
					{
						// A Size of 0 is a length query: it returns the estimate without writing.
						// Any other Size smaller than the estimate throws.
						if (Size == 0)
						{
							Size = DLen;
						}
						else
						{
							throw new EElBuiltInCryptoProviderError(88080, "Buffer too small");
						}
					}
				}
				else
				{
					// A key with no public part exports nothing and reports Size 0.
					if (!FPublicKey)
					{
						Size = 0;
						return;
					}
					DQX = SBUtils.__Global.ChangeByteOrder(GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QX, null));
					DQY = SBUtils.__Global.ChangeByteOrder(GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QY, null));
					int QXLen = DQX != null ? DQX.Length : 0;
					int QYLen = DQY != null ? DQY.Length : 0;
					// A short buffer in this form does not throw. Size is set to the required
					// length and nothing is written. For example, 32-byte coordinates with Size 10
					// set Size to 64.
					if ((QXLen + QYLen) > Size)
					{
						Size = QXLen + QYLen;
						return;
					}
					SBUtils.__Global.SetLength(ref DTemp, QXLen + QYLen);

					SBUtils.__Global.SBMove(DQX, 0, DTemp, 0, QXLen);
					SBUtils.__Global.SBMove(DQY, 0, DTemp, QXLen, QYLen);
					// Size becomes the exact number of bytes written, which can be less than the
					// capacity the caller passed.
					Size = DTemp != null ? DTemp.Length : 0;
					SBUtils.__Global.SBMove(DTemp, 0, Buffer, StartIndex, Size);
				}
			}
			finally
			{
                SBUtils.__Global.ReleaseArray(ref DQX);
                SBUtils.__Global.ReleaseArray(ref DQY);
                SBUtils.__Global.ReleaseArray(ref DTemp);
			}
		}

		/// <summary>
		/// Without a secret, both forms report Size 0 and write nothing. The ASN.1 form follows the
		/// same estimate and length-query rules as ExportPublic, with D added.
		/// </summary>
		public override void ExportSecret(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
		{
			byte[] DStorage = null;
			try
			{
				if (!FSecretKey)
				{
					Size = 0;
					return;
				}
				if (SBCryptoProvUtils.__Global.GetBoolParameter(Params, SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false))
				{
					// Rebuilds FQ so its length is counted in DLen. D is added to the estimate as
					// well, since the private form carries both Q and D.
					GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, null);
					int DLen = (FParamSet != null ? FParamSet.Length : 0) +
						(FD != null ? FD.Length : 0) +
						(FQ != null ? FQ.Length : 0) +
						(FDigestParamSet != null ? FDigestParamSet.Length : 0) +
						(FEncryptionParamSet != null ? FEncryptionParamSet.Length : 0) + 80;
					if (DLen <= Size)
					{
						SBASN1Tree.TElASN1ConstrainedTag Tag = new SBASN1Tree.TElASN1ConstrainedTag();
						try
						{
							Tag.TagId = SBUtils.__Global.SB_ASN1_SEQUENCE;
							SBASN1Tree.TElASN1ConstrainedTag Tag2;
							SBASN1Tree.TElASN1SimpleTag Tag3;
							Tag2 = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(Tag.AddField(true)));
							Tag2.TagId = SBUtils.__Global.SB_ASN1_SEQUENCE;
							SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(Tag2, SBConstants.__Global.SB_OID_GOST_R3410_2001, SBUtils.__Global.EmptyArray(), 0, true);
							Tag2 = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(Tag.AddField(true)));
							Tag2.TagId = SBUtils.__Global.SB_ASN1_SEQUENCE;
							Tag3 = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag2.GetField(Tag2.AddField(false)));
							Tag3.TagId = SBUtils.__Global.SB_ASN1_OBJECT;
							Tag3.Content = FParamSet;
							Tag3 = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag2.GetField(Tag2.AddField(false)));
							Tag3.TagId = SBUtils.__Global.SB_ASN1_OBJECT;
							Tag3.Content = FDigestParamSet;
							Tag3 = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag2.GetField(Tag2.AddField(false)));
							Tag3.TagId = SBUtils.__Global.SB_ASN1_OBJECT;
							Tag3.Content = FEncryptionParamSet;
							Tag3 = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(Tag.AddField(false)));
							Tag3.TagId = SBUtils.__Global.SB_ASN1_OCTSTRING;
							Tag3.Content = GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, null);
							Tag3 = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(Tag.AddField(false)));
							Tag3.TagId = SBUtils.__Global.SB_ASN1_OCTSTRING;
							// D is emitted as stored, with no byte-order change, matching
							// ImportSecret's ASN.1 branch.
							Tag3.Content = GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_D, null);
							if (!Tag.SaveToBuffer(ref Buffer, ref Size))
							{
								throw new EElBuiltInCryptoProviderError(88080, "Buffer too small");
							}
						}
						finally
						{
							object TagObj = Tag;
							SBUtils.__Global.FreeAndNil(ref TagObj);
							Tag = (SBASN1Tree.TElASN1ConstrainedTag)TagObj;
						}
					}
					else
					{
						if (Size == 0)
						{
							Size = DLen;
						}
						else
						{
							throw new EElBuiltInCryptoProviderError(88080, "Buffer too small");
						}
					}
				}
				else
				{
					// The raw form emits only D, passed through ChangeByteOrder. A short buffer
					// just reports the needed length in Size, as in ExportPublic.
					DStorage = SBUtils.__Global.ChangeByteOrder(GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_D, null));
					int DLen = DStorage != null ? DStorage.Length : 0;
					if (DLen > Size)
					{
						Size = DLen;
						return;
					}
					Size = DLen;
					SBUtils.__Global.SBMove(DStorage, 0, Buffer, StartIndex, Size);
				}
			}
			finally
			{
                SBUtils.__Global.ReleaseArray(ref DStorage);
			}
		}

		/// <summary>
		/// Params are not read. The new key is Reset by its constructor and then overwritten field
		/// by field. LoadParamset must run on the copy so its own domain parameters point at the
		/// same curve, and it throws if FParamSet is not an accepted OID.
		/// </summary>
		public override TElCustomCryptoKey Clone(TElCPParameters Params = null)
		{
			TElBuiltInGOST34102001CryptoKey Result = new TElBuiltInGOST34102001CryptoKey(FCryptoProvider);
			Result.FD = SBUtils.__Global.CloneArray(FD);
			Result.FQ = SBUtils.__Global.CloneArray(FQ);
			Result.FQX = SBUtils.__Global.CloneArray(FQX);
			Result.FQY = SBUtils.__Global.CloneArray(FQY);
			Result.FSecretKey = FSecretKey;
			Result.FPublicKey = FPublicKey;
			Result.FParamSet = SBUtils.__Global.CloneArray(FParamSet);
			Result.LoadParamset(Result.FParamSet);
			Result.FDigestParamSet = SBUtils.__Global.CloneArray(FDigestParamSet);
			Result.FEncryptionParamSet = SBUtils.__Global.CloneArray(FEncryptionParamSet);
			return Result;
		}

		/// <summary>
		/// Full copy with the private value then emptied and FSecretKey cleared. Coordinates and
		/// parameter sets are kept.
		/// </summary>
		public override TElCustomCryptoKey ClonePublic(TElCPParameters Params = null)
		{
			TElCustomCryptoKey Result = Clone(Params);
			TElBuiltInGOST34102001CryptoKey Ex = (TElBuiltInGOST34102001CryptoKey)Result;
			Ex.ClearSecret();
			return Result;
		}

		/// <summary>
		/// Goes through Reset, so it clears far more than the public part: the secret and both
		/// flags also go, and all three parameter sets return to their defaults.
		/// </summary>
		public override void ClearPublic()
		{
			Reset();
		}

		/// <summary>
		/// Empties only D and its flag. Public coordinates and parameter sets stay, so a full key
		/// becomes public-only.
		/// </summary>
		public override void ClearSecret()
		{
			FD = SBUtils.__Global.EmptyArray();
			FSecretKey = false;
		}

		public override bool Equals(TElCustomCryptoKey Source, bool PublicOnly, TElCPParameters Params = null)
		{
			bool Result = false;
			byte[] DBuffer1 = null;
			try
			{
				Result = false;
				// Keys of different algorithms never compare equal. Otherwise the private value
				// (unless PublicOnly is set), both coordinates and all three parameter sets must
				// match; two keys that both lack a secret have equal empty values for D.
				if (this.Algorithm != Source.Algorithm)
				{
					return Result;
				}
				Result = true;
				// With PublicOnly set, both D checks are short-circuited, so the Source's private
				// value is read but never compared.
				DBuffer1 = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_D, null);
				Result = Result && (PublicOnly || (FD != null ? FD.Length : 0) == (DBuffer1 != null ? DBuffer1.Length : 0));
				// CompareMem runs only after the lengths have matched. For two keys without a
				// secret it compares zero bytes and succeeds.
				Result = Result && (PublicOnly || SBUtils.__Global.CompareMem(FD, 0, DBuffer1, 0, FD != null ? FD.Length : 0));
				DBuffer1 = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QX, null);
				Result = Result && (FQX != null ? FQX.Length : 0) == (DBuffer1 != null ? DBuffer1.Length : 0);
				Result = Result && SBUtils.__Global.CompareMem(FQX, 0, DBuffer1, 0, FQX != null ? FQX.Length : 0);
				DBuffer1 = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QY, null);
				Result = Result && (FQY != null ? FQY.Length : 0) == (DBuffer1 != null ? DBuffer1.Length : 0);
				Result = Result && SBUtils.__Global.CompareMem(FQY, 0, DBuffer1, 0, FQY != null ? FQY.Length : 0);
				DBuffer1 = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET, null);
				// The parameter-set comparisons use the Source's GetKeyProp results, so a key on
				// the same curve but with a different digest or encryption set is not equal.
				Result = Result && SBUtils.__Global.CompareContent(DBuffer1, FParamSet);
				DBuffer1 = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET, null);
				Result = Result && SBUtils.__Global.CompareContent(DBuffer1, FDigestParamSet);
				DBuffer1 = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET, null);
				Result = Result && SBUtils.__Global.CompareContent(DBuffer1, FEncryptionParamSet);
			}
			finally
			{
                SBUtils.__Global.ReleaseArray(ref DBuffer1);
			}
			return Result;
		}

		/// <summary>
		/// Like Equals with PublicOnly, but the private value is never fetched. A full key and its
		/// ClonePublic copy therefore match.
		/// </summary>
		public override bool Matches(TElCustomCryptoKey Source, TElCPParameters Params = null)
		{
			bool Result = false;
			byte[] DBuffer1 = null;
			try
			{
				Result = false;
				if (this.Algorithm != Source.Algorithm)
				{
					return Result;
				}
				Result = true;
				DBuffer1 = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QX, null);
				Result = Result && (FQX != null ? FQX.Length : 0) == (DBuffer1 != null ? DBuffer1.Length : 0);
				Result = Result && SBUtils.__Global.CompareMem(FQX, 0, DBuffer1, 0, FQX != null ? FQX.Length : 0);
				DBuffer1 = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QY, null);
				Result = Result && (FQY != null ? FQY.Length : 0) == (DBuffer1 != null ? DBuffer1.Length : 0);
				Result = Result && SBUtils.__Global.CompareMem(FQY, 0, DBuffer1, 0, FQY != null ? FQY.Length : 0);
				DBuffer1 = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET, null);
				Result = Result && SBUtils.__Global.CompareContent(DBuffer1, FParamSet);
				DBuffer1 = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET, null);
				Result = Result && SBUtils.__Global.CompareContent(DBuffer1, FDigestParamSet);
				DBuffer1 = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET, null);
				Result = Result && SBUtils.__Global.CompareContent(DBuffer1, FEncryptionParamSet);
			}
			finally
			{
                SBUtils.__Global.ReleaseArray(ref DBuffer1);
			}
			return Result;
		}

		/// <summary>
		/// Returns copies of stored arrays for most properties. Domain-parameter values come back
		/// null when empty rather than as empty arrays. Properties not handled here go to the base
		/// class, which receives Default.
		/// </summary>
		public override byte[] GetKeyProp(byte[] PropID, byte[] Default = null)
		{
			byte[] DTemp = null, DTemp2 = null;
			SBUtils.__Global.SetLength(ref DTemp, 0);
			SBUtils.__Global.SetLength(ref DTemp2, 0);
			byte[] Result = null;
			// Only the curve property falls back to Default, and only when FParamSet is empty.
			// Every other branch returns null or an empty copy instead.
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE))
			{
				if (FParamSet != null && FParamSet.Length > 0)
				{
					Result = SBUtils.__Global.CloneArray(FParamSet);
				}
				else
				{
					Result = Default;
				}
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT))
			{
				Result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParameters.Curve);
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD))
			{
				// Returns the custom-field OID only for that one Field code. For any other field
				// the result is null.
				if (FDomainParameters.Field == 24832)
				{
					Result = SBConstants.__Global.SB_OID_FLD_CUSTOM;
				}
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_INT))
			{
				Result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParameters.Field);
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_BITS))
			{
				Result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParameters.FieldBits);
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_SUBGROUP_BITS))
			{
				Result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParameters.SubgroupBits);
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_QX))
			{
				Result = SBUtils.__Global.CloneArray(FQX);
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_QY))
			{
				Result = SBUtils.__Global.CloneArray(FQY);
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_Q))
			{
				// Rebuilds FQ as X then Y, each passed through ChangeByteOrder, which undoes the
				// split done by SetKeyProp(EC_Q). For example, two 32-byte coordinates give a
				// fresh 64-byte FQ. This writes the FQ field, which the export size estimates rely
				// on.
				SBUtils.__Global.SetLength(ref FQ, (FQX != null ? FQX.Length : 0) + (FQY != null ? FQY.Length : 0));
				DTemp = SBUtils.__Global.ChangeByteOrder(FQX);
				DTemp2 = SBUtils.__Global.ChangeByteOrder(FQY);
				SBUtils.__Global.SBMove(DTemp, 0, FQ, 0, DTemp != null ? DTemp.Length : 0);
				SBUtils.__Global.SBMove(DTemp2, 0, FQ, DTemp != null ? DTemp.Length : 0, DTemp2 != null ? DTemp2.Length : 0);
				Result = SBUtils.__Global.CloneArray(FQ);
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_D))
			{
				Result = SBUtils.__Global.CloneArray(FD);
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_P))
			{
				if (FDomainParameters.P != null && FDomainParameters.P.Length > 0)
				{
					Result = SBUtils.__Global.CloneArray(FDomainParameters.P);
				}
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_A))
			{
				if (FDomainParameters.A != null && FDomainParameters.A.Length > 0)
				{
					Result = SBUtils.__Global.CloneArray(FDomainParameters.A);
				}
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_B))
			{
				if (FDomainParameters.B != null && FDomainParameters.B.Length > 0)
				{
					Result = SBUtils.__Global.CloneArray(FDomainParameters.B);
				}
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_N))
			{
				if (FDomainParameters.N != null && FDomainParameters.N.Length > 0)
				{
					Result = SBUtils.__Global.CloneArray(FDomainParameters.N);
				}
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_X))
			{
				if (FDomainParameters.X != null && FDomainParameters.X.Length > 0)
				{
					Result = SBUtils.__Global.CloneArray(FDomainParameters.X);
				}
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_Y))
			{
				if (FDomainParameters.Y != null && FDomainParameters.Y.Length > 0)
				{
					Result = SBUtils.__Global.CloneArray(FDomainParameters.Y);
				}
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET))
			{
				Result = SBUtils.__Global.CloneArray(FParamSet);
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET))
			{
				Result = SBUtils.__Global.CloneArray(FDigestParamSet);
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET))
			{
				Result = SBUtils.__Global.CloneArray(FEncryptionParamSet);
			}
			else
			{
				Result = base.GetKeyProp(PropID, Default);
			}
            SBUtils.__Global.ReleaseArray(ref DTemp);
            SBUtils.__Global.ReleaseArray(ref DTemp2);
			return Result;
		}

		/// <summary>
		/// Setting the curve through either property ID replaces FParamSet and reloads the domain
		/// parameters. LoadParamset throws for an OID outside its list. Other property IDs fall
		/// through to the base class.
		/// </summary>
		public override void SetKeyProp(byte[] PropID, byte[] Value)
		{
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE))
			{
				FParamSet = SBUtils.__Global.CloneArray(Value);
				LoadParamset(FParamSet);
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_QX))
			{
				// Storing one coordinate sets FPublicKey only when the other is already non-empty.
				// Setting QX and then QY, in either order, ends with the flag set.
				FQX = SBUtils.__Global.CloneArray(Value);
				if (FQY != null && FQY.Length > 0)
				{
					FPublicKey = true;
				}
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_QY))
			{
				FQY = SBUtils.__Global.CloneArray(Value);
				if (FQX != null && FQX.Length > 0)
				{
					FPublicKey = true;
				}
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_Q))
			{
				// Q must be exactly 64 bytes. It is split into 32 bytes for X and 32 for Y, and
				// each half is passed through ChangeByteOrder before storing.
				if ((Value != null ? Value.Length : 0) != 64)
				{
					throw new EElCryptoKeyError(88077, "Invalid property value");
				}
				SBUtils.__Global.SetLength(ref FQ, Value != null ? Value.Length : 0);
				SBUtils.__Global.SetLength(ref FQX, (Value != null ? Value.Length : 0) >> 1);
				SBUtils.__Global.SetLength(ref FQY, (Value != null ? Value.Length : 0) >> 1);
				SBUtils.__Global.SBMove(Value, 0, FQ, 0, Value != null ? Value.Length : 0);
				SBUtils.__Global.SBMove(Value, 0, FQX, 0, FQX != null ? FQX.Length : 0);
				SBUtils.__Global.SBMove(Value, FQX != null ? FQX.Length : 0, FQY, 0, FQY != null ? FQY.Length : 0);
				FQX = SBUtils.__Global.ChangeByteOrder(FQX);
				FQY = SBUtils.__Global.ChangeByteOrder(FQY);
				FPublicKey = true;
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_D))
			{
				// Stores D as given, with no byte-order change, and marks the key as holding a
				// secret.
				FD = SBUtils.__Global.CloneArray(Value);
				FSecretKey = true;
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET))
			{
				FParamSet = SBUtils.__Global.CloneArray(Value);
				LoadParamset(FParamSet);
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET))
			{
				// Digest and encryption parameter sets are stored without validation, and they do
				// not affect the domain parameters.
				FDigestParamSet = SBUtils.__Global.CloneArray(Value);
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET))
			{
				FEncryptionParamSet = SBUtils.__Global.CloneArray(Value);
			}
			else
			{
				base.SetKeyProp(PropID, Value);
			}
		}

		public override TElCustomCryptoKey.MetaClass GetMetaClass()
		{
			return MetaClass.Instance; 
		}

		new public class MetaClass : TElBuiltInCryptoKey.MetaClass
		{
			internal static readonly MetaClass fInstance;
			public MetaClass() : base() {}
			new public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}
			override public Type ActualType
			{
				get
				{ 
					return typeof(TElBuiltInGOST34102001CryptoKey); 
				}
			}

			static MetaClass()
			{
				fInstance = new MetaClass();
			}
			override public object @new(TElCustomCryptoProvider CryptoProvider)
			{
				return new TElBuiltInGOST34102001CryptoKey(CryptoProvider);
			}
		}
	}
}
