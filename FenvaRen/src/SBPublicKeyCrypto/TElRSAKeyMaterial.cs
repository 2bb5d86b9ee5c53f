/*
 * Adds the key format and passphrase properties and the RSA MetaClass, which creates key materials
 * and converts PSS and OAEP parameters to and from ASN.1 through the tree classes. The writers
 * build a SEQUENCE of context-tagged fields, omitting the hash and MGF fields for SHA-1, an empty
 * label and the default trailer, and serialize it in two passes. The readers preset those
 * defaults, accept an ASN.1 NULL or a SEQUENCE whose tagged fields appear in ascending tag order,
 * and overwrite only the fields present. LoadSecret, SaveSecret and the static helpers all reach
 * these codecs through one shared instance.
 */
using System;
using SBMath;
using SBUtils;
using SBAlgorithmIdentifier;
using SBConstants;
using SBCryptoProv;
using SBASN1Tree;
using SBPKCS8;
using SBStrUtils;
using SBCustomCrypto;
using SBPublicKeyCrypto;
using SBRSA;


namespace SBPublicKeyCrypto
{
	public partial class TElRSAKeyMaterial : TElPublicKeyMaterial
	{
		/// <summary>
		/// Unlike the other option setters, this one is not blocked while FBusy is set; it chooses
		/// what SaveSecret writes and is overwritten by LoadPublic, LoadSecret and LoadParameters.
		/// </summary>
		public TSBRSAKeyFormat KeyFormat
		{
			set
			{
				FKeyFormat = value;
			}
			get
			{
				return FKeyFormat;
			}
		}
		/// <summary>
		/// Writes go through SetPassphrase and are ignored while FBusy is set.
		/// </summary>
		public string Passphrase
		{
			set
			{
				SetPassphrase(value);
			}
			get
			{
				return FPassphrase;
			}
		}

		/// <summary>
		/// Class-level factory and parameter codec for RSA material; a single instance is created
		/// and shared.
		/// </summary>
		public new class MetaClass : TElPublicKeyMaterial.MetaClass
		{
			/// <summary>
			/// ASN.1 tag bytes used by the codecs: universal INTEGER, OCTET STRING, NULL, OBJECT
			/// IDENTIFIER and SEQUENCE, plus constructed context tags [0] to [3].
			/// </summary>
			private const byte SB_ASN1_INTEGER = 2;
			private const byte SB_ASN1_OCTET_STRING = 4;
			private const byte SB_ASN1_NULL = 5;
			private const byte SB_ASN1_OBJECT = 6;
			private const byte SB_ASN1_SEQUENCE = 48;
			private const byte SB_ASN1_CTX_CONSTR_TAG0 = 160;
			private const byte SB_ASN1_CTX_CONSTR_TAG1 = 161;
			private const byte SB_ASN1_CTX_CONSTR_TAG2 = 162;
			private const byte SB_ASN1_CTX_CONSTR_TAG3 = 163;

			/// <summary>
			/// Created once when the type initializes; Instance, GetMetaClass and the static
			/// helpers all return or use this object.
			/// </summary>
			internal static readonly SBPublicKeyCrypto.TElRSAKeyMaterial.MetaClass
                fInstance = new SBPublicKeyCrypto.TElRSAKeyMaterial.MetaClass();

			public static MetaClass Instance
			{
				get {
					return fInstance;
				}
			}

			public override Type ActualType { get { return typeof(TElRSAKeyMaterial); } }

			public override Object @new(SBCryptoProv.TElCustomCryptoProvider Prov)
			{
				return new TElRSAKeyMaterial(Prov);
			}

			public override Object @new(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
			{
				return new TElRSAKeyMaterial(Manager, Prov);
			}

			/// <summary>
			/// Adopts the given key without cloning it, like the matching constructor.
			/// </summary>
			public Object @new(TElCustomCryptoKey Key, TElCustomCryptoProvider Prov)
			{
				return new TElRSAKeyMaterial(Key, Prov);
			}

			public override Object @new()
			{
				return new TElRSAKeyMaterial();
			}

			/// <summary>
			/// Encodes RSA-PSS parameters, and only for MGF1: any other MGF code returns an empty
			/// array. Example: SHA-1, salt 20, MGF1 and the default trailer give a SEQUENCE holding
			/// only [2] INTEGER 20; with another hash, [0] names that hash and [1] names MGF1 with
			/// the same hash.
			/// </summary>
			public virtual byte[] WritePSSParams(int HashAlgorithm, int SaltSize, int MGFAlgorithm, int TrailerField)
			{
				byte[] result = SBUtils.__Global.EmptyArray();
				if (MGFAlgorithm != SB_ALGORITHM_MGF1)
				{
					return result;
				}

				TElASN1ConstrainedTag Params = TElASN1ConstrainedTag.CreateInstance();
				try
				{
					Params.TagId = SB_ASN1_SEQUENCE;
					TElASN1ConstrainedTag T;
					TElASN1SimpleTag RealT;
					// Hash and MGF fields are emitted only for a hash other than SHA-1, and the
					// MGF1 field reuses HashAlgorithm as its hash, so the two cannot differ in the
					// output.
					if (HashAlgorithm != SB_ALGORITHM_DGST_SHA1)
					{
						T = (TElASN1ConstrainedTag)Params.GetField(Params.AddField(true));
						T.TagId = SB_ASN1_CTX_CONSTR_TAG0;
						T = (TElASN1ConstrainedTag)T.GetField(T.AddField(true));
						T.TagId = SB_ASN1_SEQUENCE;
						RealT = (TElASN1SimpleTag)T.GetField(T.AddField(false));
						RealT.TagId = SB_ASN1_OBJECT;
						RealT.Content = SBConstants.__Global.GetOIDByHashAlgorithm(HashAlgorithm);
						RealT = (TElASN1SimpleTag)T.GetField(T.AddField(false));
						RealT.TagId = SB_ASN1_NULL;
					}
					if (HashAlgorithm != SB_ALGORITHM_DGST_SHA1)
					{
						T = (TElASN1ConstrainedTag)Params.GetField(Params.AddField(true));
						T.TagId = SB_ASN1_CTX_CONSTR_TAG1;
						T = (TElASN1ConstrainedTag)T.GetField(T.AddField(true));
						T.TagId = SB_ASN1_SEQUENCE;
						RealT = (TElASN1SimpleTag)T.GetField(T.AddField(false));
						RealT.TagId = SB_ASN1_OBJECT;
						RealT.Content = (byte[])SBConstants.__Global.SB_OID_MGF1;
						T = (TElASN1ConstrainedTag)T.GetField(T.AddField(true));
						T.TagId = SB_ASN1_SEQUENCE;
						RealT = (TElASN1SimpleTag)T.GetField(T.AddField(false));
						RealT.TagId = SB_ASN1_OBJECT;
						RealT.Content = SBConstants.__Global.GetOIDByHashAlgorithm(HashAlgorithm);
						RealT = (TElASN1SimpleTag)T.GetField(T.AddField(false));
						RealT.TagId = SB_ASN1_NULL;
					}
					// The salt field is always written, even when it equals the reader's default
					// of 20.
					T = (TElASN1ConstrainedTag)Params.GetField(Params.AddField(true));
					T.TagId = SB_ASN1_CTX_CONSTR_TAG2;
					RealT = (TElASN1SimpleTag)T.GetField(T.AddField(false));
					RealT.TagId = SB_ASN1_INTEGER;
					SBASN1Tree.__Global.ASN1WriteInteger(RealT, SaltSize);
					// The trailer field is written only when it differs from the default constant;
					// ReadPSSParams accepts only the default value.
					if (TrailerField != PSS_TRAILER_FIELD_BC)
					{
						T = (TElASN1ConstrainedTag)Params.GetField(Params.AddField(true));
						T.TagId = SB_ASN1_CTX_CONSTR_TAG3;
						RealT = (TElASN1SimpleTag)T.GetField(T.AddField(false));
						RealT.TagId = SB_ASN1_INTEGER;
						SBASN1Tree.__Global.ASN1WriteInteger(RealT, TrailerField);
					}
					// Two-pass serialization: the first call reports ResultLen, the second writes
					// into a buffer of that size, and a failed second pass yields an empty array.
					int ResultLen = 0;
					Params.SaveToBuffer(ref result, ref ResultLen);
					SBUtils.__Global.SetLength(ref result, ResultLen);
					if (!Params.SaveToBuffer(ref result, ref ResultLen))
						result = SBUtils.__Global.EmptyArray();
					else 
						SBUtils.__Global.SetLength(ref result, ResultLen);
				}
				finally
				{
					object TempParams = Params;
					SBUtils.__Global.FreeAndNil(ref TempParams);
					Params = (TElASN1ConstrainedTag)TempParams;
				}
				return result;
			}

			/// <summary>
			/// Decodes PSS parameters from a byte range. Outputs are preset to SHA-1, salt 20, MGF1
			/// with SHA-1 and the default trailer, so an ASN.1 NULL or an empty SEQUENCE returns
			/// true with those values. On a false return, outputs may already hold values parsed
			/// before the failing field.
			/// </summary>
			public virtual bool ReadPSSParams(byte[] InBuffer, int InBufferStart, int InBufferSize, ref int HashAlgorithm,
				ref int SaltSize, ref int MGF, ref int MGFHashAlgorithm, ref int TrailerField)
			{
				bool result = false;

				HashAlgorithm = SB_ALGORITHM_DGST_SHA1;
				SaltSize = 20;
				MGF = SB_ALGORITHM_MGF1;
				MGFHashAlgorithm = SB_ALGORITHM_DGST_SHA1;
				TrailerField = PSS_TRAILER_FIELD_BC;

				TElASN1ConstrainedTag Params = TElASN1ConstrainedTag.CreateInstance();
				try
				{
					Params.LoadFromBuffer(InBuffer, InBufferStart, InBufferSize);
					if (Params.Count != 1) return result;
					// Exactly one top-level element is accepted: an ASN.1 NULL means all defaults,
					// and anything else must be a SEQUENCE.
					if (Params.GetField(0).CheckType(SB_ASN1_NULL, false))
					{
						result = true;
						return result;
					}
					if (!Params.GetField(0).CheckType(SB_ASN1_SEQUENCE, true)) return result;
					
					TElASN1ConstrainedTag Seq = (TElASN1ConstrainedTag)Params.GetField(0);
					if (Seq.Count > 3) return result;

					// i records the lowest tag still accepted and j walks the children; each
					// branch rejects its tag when i is above it, then moves i past it, so fields
					// must appear in ascending tag order and none may repeat. Example: [0] then
					// [2] passes as i goes 0, 1, 3, while [2] then [0] fails because i is 3 when
					// [0] arrives.
					int i = 0, j = 0;
					while (((i < 4) && (j < Seq.Count)))
					{
						TElASN1ConstrainedTag T = Seq.GetField(j) as TElASN1ConstrainedTag;
						j++;
						// Every child must be a constructed tag wrapping exactly one element; a
						// primitive child fails the cast and ends parsing with false.
						if ((T == null) || (!T.IsConstrained) || (T.Count != 1)) return result;
						if (T.TagId == SB_ASN1_CTX_CONSTR_TAG0)
						{
							if (i > 0) return result;
							if (!T.GetField(0).IsConstrained) return result;
							T = (TElASN1ConstrainedTag)T.GetField(0);
							// The hash AlgorithmIdentifier holds an OID followed by at most one
							// NULL parameter.
							if ((T.Count > 2) || (T.Count < 1)) return result;
							if (!T.GetField(0).CheckType(SB_ASN1_OBJECT, false)) return result;
							if ((T.Count > 1) && (!T.GetField(1).CheckType(SB_ASN1_NULL, false))) return result;
							HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(((TElASN1SimpleTag)T.GetField(0)).Content);
							i = 1;
						}
						else if (T.TagId == SB_ASN1_CTX_CONSTR_TAG1)
						{
							if (i > 1) return result;
							if (!T.GetField(0).IsConstrained) return result;
							T = (TElASN1ConstrainedTag)T.GetField(0);
							if ((T.Count != 2) || (!T.GetField(0).CheckType(SB_ASN1_OBJECT, false)) ||
								(!T.GetField(1).CheckType(SB_ASN1_SEQUENCE, true))) return result;
							// The MGF field must name MGF1 by OID and carry the MGF's own hash as
							// a nested AlgorithmIdentifier.
							if (!SBUtils.__Global.CompareContent(((TElASN1SimpleTag)T.GetField(0)).Content,
								SBConstants.__Global.SB_OID_MGF1)) return result;
							T = (TElASN1ConstrainedTag)T.GetField(1);
							if ((T.Count > 2) || (T.Count < 1)) return result;
							if (!T.GetField(0).CheckType(SB_ASN1_OBJECT, false)) return result;
							if ((T.Count > 1) && (!T.GetField(1).CheckType(SB_ASN1_NULL, false))) return result;
							MGFHashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(((TElASN1SimpleTag)T.GetField(0)).Content);
							i = 2;
						}
						else if (T.TagId == SB_ASN1_CTX_CONSTR_TAG2)
						{
							if (i > 2) return result;
							if (!T.GetField(0).CheckType(SB_ASN1_INTEGER, false)) return result;
							SaltSize = SBASN1Tree.__Global.ASN1ReadInteger((TElASN1SimpleTag)T.GetField(0));
							i = 3;
						}
						else if (T.TagId == SB_ASN1_CTX_CONSTR_TAG3)
						{
							if (i > 3) return result;
							if (!T.GetField(0).CheckType(SB_ASN1_INTEGER, false)) return result;
							TrailerField = SBASN1Tree.__Global.ASN1ReadInteger((TElASN1SimpleTag)T.GetField(0));
							// Only the default trailer value is accepted.
							if (TrailerField != PSS_TRAILER_FIELD_BC) return result;
							i = 4;
						}
						else return result;
					}
					result = true;
				}
				finally
				{
					object TempParams = Params;
					SBUtils.__Global.FreeAndNil(ref TempParams);
					Params = (TElASN1ConstrainedTag)TempParams;
				}

				return result;
			}

			/// <summary>
			/// Encodes RSA-OAEP parameters in the same layout as WritePSSParams, with an optional
			/// [2] field holding the specified-source OID and the label bytes. Example: SHA-1 with
			/// an empty label adds no fields, and the result is an ASN.1 NULL instead of an empty
			/// SEQUENCE.
			/// </summary>
			public virtual byte[] WriteOAEPParams(int HashAlgorithm, int MGFHashAlgorithm, string StrLabel)
			{
				byte[] result = SBUtils.__Global.EmptyArray();
				TElASN1ConstrainedTag Params = TElASN1ConstrainedTag.CreateInstance();
				try
				{
					Params.TagId = SB_ASN1_SEQUENCE;

					TElASN1ConstrainedTag T;
					TElASN1SimpleTag RealT;
					if (HashAlgorithm != SB_ALGORITHM_DGST_SHA1)
					{
						T = (TElASN1ConstrainedTag)Params.GetField(Params.AddField(true));
						T.TagId = SB_ASN1_CTX_CONSTR_TAG0;
						T = (TElASN1ConstrainedTag)T.GetField(T.AddField(true));
						T.TagId = SB_ASN1_SEQUENCE;
						RealT = (TElASN1SimpleTag)T.GetField(T.AddField(false));
						RealT.TagId = SB_ASN1_OBJECT;
						RealT.Content = SBConstants.__Global.GetOIDByHashAlgorithm(HashAlgorithm);
						RealT = (TElASN1SimpleTag)T.GetField(T.AddField(false));
						RealT.TagId = SB_ASN1_NULL;
					}
					if (HashAlgorithm != SB_ALGORITHM_DGST_SHA1)
					{
						T = (TElASN1ConstrainedTag)Params.GetField(Params.AddField(true));
						T.TagId = SB_ASN1_CTX_CONSTR_TAG1;
						T = (TElASN1ConstrainedTag)T.GetField(T.AddField(true));
						T.TagId = SB_ASN1_SEQUENCE;
						RealT = (TElASN1SimpleTag)T.GetField(T.AddField(false));
						RealT.TagId = SB_ASN1_OBJECT;
						RealT.Content = (byte[])SBConstants.__Global.SB_OID_MGF1;
						T = (TElASN1ConstrainedTag)T.GetField(T.AddField(true));
						T.TagId = SB_ASN1_SEQUENCE;
						RealT = (TElASN1SimpleTag)T.GetField(T.AddField(false));
						RealT.TagId = SB_ASN1_OBJECT;
						RealT.Content = SBConstants.__Global.GetOIDByHashAlgorithm(HashAlgorithm);
						RealT = (TElASN1SimpleTag)T.GetField(T.AddField(false));
						RealT.TagId = SB_ASN1_NULL;
					}
					// An empty label is omitted entirely, and ReadOAEPParams then reports its
					// preset empty string.
					if (!SBStrUtils.__Global.StringIsEmpty(StrLabel))
					{
						T = (TElASN1ConstrainedTag)Params.GetField(Params.AddField(true));
						T.TagId = SB_ASN1_CTX_CONSTR_TAG2;
						T = (TElASN1ConstrainedTag)T.GetField(T.AddField(true));
						T.TagId = SB_ASN1_SEQUENCE;
						RealT = (TElASN1SimpleTag)T.GetField(T.AddField(false));
						RealT.TagId = SB_ASN1_OBJECT;
						RealT.Content = (byte[])SBConstants.__Global.SB_OID_OAEP_SRC_SPECIFIED;
						RealT = (TElASN1SimpleTag)T.GetField(T.AddField(false));
						RealT.TagId = SB_ASN1_OCTET_STRING;
						RealT.Content = SBUtils.__Global.BytesOfString(StrLabel);
					}

					int ResultLen = 0;
					if (Params.Count == 0)
						result = SBASN1.__Global.WriteNULL();
					else
					{
						Params.SaveToBuffer(ref result, ref ResultLen);
						SBUtils.__Global.SetLength(ref result, ResultLen);
						if (!Params.SaveToBuffer(ref result, ref ResultLen))
							result = SBUtils.__Global.EmptyArray();
						else
							SBUtils.__Global.SetLength(ref result, ResultLen);
					}
				}
				finally
				{
					object TempParams = Params;
					SBUtils.__Global.FreeAndNil(ref TempParams);
					Params = (TElASN1ConstrainedTag)TempParams;
				}
				return result;
			}

			/// <summary>
			/// Decodes OAEP parameters with SHA-1, SHA-1 and an empty label preset. Unlike the PSS
			/// reader, it returns false when the buffer fails to load; it accepts tagged fields [0]
			/// to [2] in ascending order under the same rules.
			/// </summary>
			public virtual bool ReadOAEPParams(byte[] InBuffer, int InBufferStart, int InBufferSize, ref int HashAlgorithm, ref int MGFHashAlgorithm, ref string StrLabel)
			{
				HashAlgorithm = SB_ALGORITHM_DGST_SHA1;
				MGFHashAlgorithm = SB_ALGORITHM_DGST_SHA1;
				StrLabel = "";
				bool result = false;

				TElASN1ConstrainedTag Params = TElASN1ConstrainedTag.CreateInstance();
				try
				{
					if (!Params.LoadFromBuffer(InBuffer, InBufferStart, InBufferSize)) return result;
					if (Params.Count != 1) return result;
					if (Params.GetField(0).CheckType(SB_ASN1_NULL, false))
					{
						result = true;
						return result;
					}
					if (!Params.GetField(0).CheckType(SB_ASN1_SEQUENCE, true)) return result;
					
					TElASN1ConstrainedTag Seq = (TElASN1ConstrainedTag)Params.GetField(0);
					if (Seq.Count > 3) return result;

					int i = 0, j = 0;
					while ((i < 3) && (j < Seq.Count))
					{
						TElASN1ConstrainedTag T = Seq.GetField(j) as TElASN1ConstrainedTag;
						j++;
						if ((T == null) || (!T.IsConstrained) || (T.Count != 1)) return result;
						if (T.TagId == SB_ASN1_CTX_CONSTR_TAG0)
						{
							if (i > 0) return result;
							if (!T.GetField(0).IsConstrained) return result;
							T = (TElASN1ConstrainedTag)T.GetField(0);
							if ((T.Count > 2) || (T.Count < 1)) return result;
							if (!T.GetField(0).CheckType(SB_ASN1_OBJECT, false)) return result;
							if ((T.Count > 1) && (!T.GetField(1).CheckType(SB_ASN1_NULL, false))) return result;
							HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(((TElASN1SimpleTag)T.GetField(0)).Content);
							i = 1;
						}
						else if (T.TagId == SB_ASN1_CTX_CONSTR_TAG1)
						{
							if (i > 1) return result;
							if (!T.GetField(0).IsConstrained) return result;
							T = (TElASN1ConstrainedTag)T.GetField(0);
							if ((T.Count != 2) || (!T.GetField(0).CheckType(SB_ASN1_OBJECT, false)) ||
								(!T.GetField(1).CheckType(SB_ASN1_SEQUENCE, true))) return result;
							if (!SBUtils.__Global.CompareContent(((TElASN1SimpleTag)T.GetField(0)).Content,
								SBConstants.__Global.SB_OID_MGF1)) return result;
							T = (TElASN1ConstrainedTag)T.GetField(1);
							if ((T.Count > 2) || (T.Count < 1)) return result;
							if (!T.GetField(0).CheckType(SB_ASN1_OBJECT, false)) return result;
							if ((T.Count > 1) && (!T.GetField(1).CheckType(SB_ASN1_NULL, false))) return result;
							MGFHashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(((TElASN1SimpleTag)T.GetField(0)).Content);
							i = 2;
						}
						else if (T.TagId == SB_ASN1_CTX_CONSTR_TAG2)
						{
							// The label field must hold a SEQUENCE of the specified-source OID
							// followed by an OCTET STRING, whose bytes become the label through
							// StringOfBytes, matching the writer's BytesOfString.
							if (i > 2) return result;
							if (!T.GetField(0).CheckType(SB_ASN1_SEQUENCE, true)) return result;
							T = (TElASN1ConstrainedTag)T.GetField(0);
							if ((T.Count != 2) || (!T.GetField(0).CheckType(SB_ASN1_OBJECT, false))) return result;
							if (!SBUtils.__Global.CompareContent(((TElASN1SimpleTag)T.GetField(0)).Content,
								SBConstants.__Global.SB_OID_OAEP_SRC_SPECIFIED)) return result;
							if (!T.GetField(1).CheckType(SB_ASN1_OCTET_STRING, false)) return result;
							StrLabel = SBUtils.__Global.StringOfBytes(((TElASN1SimpleTag)T.GetField(1)).Content);
							i = 3;
						}
						else return result;
					}

					result = true;
				}
				finally
				{
					object TempParams = Params;
					SBUtils.__Global.FreeAndNil(ref TempParams);
					Params = (TElASN1ConstrainedTag)TempParams;
				}
				return result;
			}
		}
	}
}
