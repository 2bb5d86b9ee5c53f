/*
 * Two identifier classes describe RSA algorithms in certificates. TElRSAAlgorithmIdentifier
 * accepts plain RSA and RSA-with-digest OIDs. It keeps the numeric Algorithm code and
 * FHashAlgorithm in step in both directions: SetAlgorithmOID derives the hash from the code, and
 * SetHashAlgorithm derives the code from the hash. TElRSAPSSAlgorithmIdentifier reads and writes
 * the RSASSA-PSS parameter block in an ASN.1 tree: hash, mask generation function and its hash,
 * salt length, and trailer field. It uses SHA-1, MGF1 with SHA-1, a 20-byte salt and trailer 1
 * whenever a field is absent. RSAAlgorithmConsts supplies the numeric codes both classes switch
 * on.
 */
using System;
using System.Runtime.InteropServices;
using SBConstants;
using SBASN1;
using SBASN1Tree;
using SBUtils;

namespace SBAlgorithmIdentifier
{
	/// <summary>
	/// Numeric codes shared by both classes. The three groups are digest codes (28929 upward),
	/// certificate signature algorithm codes (0 to 69, not contiguous) and DER tag bytes.
	/// </summary>
	internal static class RSAAlgorithmConsts
	{
		/// <summary>
		/// Hash value for plain rsaEncryption or for any code that has no mapped digest.
		/// </summary>
		internal const int SB_ALGORITHM_UNKNOWN = 32767;

		internal const int SB_ALGORITHM_DGST_SHA1 = 28929;
		internal const int SB_ALGORITHM_DGST_MD5 = 28930;
		internal const int SB_ALGORITHM_DGST_MD2 = 28931;
		internal const int SB_ALGORITHM_DGST_SHA256 = 28932;
		internal const int SB_ALGORITHM_DGST_SHA384 = 28933;
		internal const int SB_ALGORITHM_DGST_SHA512 = 28934;
		internal const int SB_ALGORITHM_DGST_SHA224 = 28935;
		internal const int SB_ALGORITHM_DGST_RIPEMD160 = 28937;
		internal const int SB_ALGORITHM_DGST_SHA3_224 = 28943;
		internal const int SB_ALGORITHM_DGST_SHA3_384 = 28944;
		internal const int SB_ALGORITHM_DGST_SHA3_512 = 28945;
		internal const int SB_ALGORITHM_DGST_SHA3_256 = 28946;
		internal const int SB_ALGORITHM_DGST_BLAKE2S128 = 28947;
		internal const int SB_ALGORITHM_DGST_BLAKE2S160 = 28948;
		internal const int SB_ALGORITHM_DGST_BLAKE2S224 = 28949;
		internal const int SB_ALGORITHM_DGST_BLAKE2S256 = 28950;
		internal const int SB_ALGORITHM_DGST_BLAKE2B160 = 28951;
		internal const int SB_ALGORITHM_DGST_BLAKE2B256 = 28952;
		internal const int SB_ALGORITHM_DGST_BLAKE2B384 = 28953;
		internal const int SB_ALGORITHM_DGST_BLAKE2B512 = 28954;

		/// <summary>
		/// The only mask generation function SaveParameters accepts.
		/// </summary>
		internal const int SB_ALGORITHM_MGF_MGF1 = 513;

		internal const int SB_CERT_ALGORITHM_ID_RSA_ENCRYPTION = 0;
		internal const int SB_CERT_ALGORITHM_MD2_RSA_ENCRYPTION = 1;
		internal const int SB_CERT_ALGORITHM_MD5_RSA_ENCRYPTION = 2;
		internal const int SB_CERT_ALGORITHM_SHA1_RSA_ENCRYPTION = 3;
		internal const int SB_CERT_ALGORITHM_SHA224_RSA_ENCRYPTION = 7;
		internal const int SB_CERT_ALGORITHM_SHA256_RSA_ENCRYPTION = 8;
		internal const int SB_CERT_ALGORITHM_SHA384_RSA_ENCRYPTION = 9;
		internal const int SB_CERT_ALGORITHM_SHA512_RSA_ENCRYPTION = 10;
		internal const int SB_CERT_ALGORITHM_ID_RSAPSS = 11;
		internal const int SB_CERT_ALGORITHM_RIPEMD160_RSA_ENCRYPTION = 13;
		internal const int SB_CERT_ALGORITHM_SHA3_224_RSA_ENCRYPTION = 48;
		internal const int SB_CERT_ALGORITHM_SHA3_256_RSA_ENCRYPTION = 49;
		internal const int SB_CERT_ALGORITHM_SHA3_384_RSA_ENCRYPTION = 50;
		internal const int SB_CERT_ALGORITHM_SHA3_512_RSA_ENCRYPTION = 51;
		internal const int SB_CERT_ALGORITHM_BLAKE2S_128_RSA_ENCRYPTION = 62;
		internal const int SB_CERT_ALGORITHM_BLAKE2S_160_RSA_ENCRYPTION = 63;
		internal const int SB_CERT_ALGORITHM_BLAKE2S_224_RSA_ENCRYPTION = 64;
		internal const int SB_CERT_ALGORITHM_BLAKE2S_256_RSA_ENCRYPTION = 65;
		internal const int SB_CERT_ALGORITHM_BLAKE2B_160_RSA_ENCRYPTION = 66;
		internal const int SB_CERT_ALGORITHM_BLAKE2B_256_RSA_ENCRYPTION = 67;
		internal const int SB_CERT_ALGORITHM_BLAKE2B_384_RSA_ENCRYPTION = 68;
		internal const int SB_CERT_ALGORITHM_BLAKE2B_512_RSA_ENCRYPTION = 69;

		/// <summary>
		/// Universal DER tag numbers. The literals 2, 5, 6 and 48 passed to CheckType elsewhere are
		/// these same values.
		/// </summary>
		internal const int SB_ASN1_INTEGER = 2;
		internal const int SB_ASN1_NULL = 5;
		internal const int SB_ASN1_OBJECT = 6;
		internal const int SB_ASN1_SEQUENCE = 48;
		/// <summary>
		/// OR-ed with a field index to form an explicit context tag byte. For example, 2 | 0x80 |
		/// 0x20 = 0xA2 marks the salt length field.
		/// </summary>
		internal const int ASN1_CLASS_CONTEXT_SPECIFIC = 0x80;
		internal const int ASN1_CONSTRUCTED = 0x20;
	}

	//
	// TElRSAAlgorithmIdentifier
	//

	[ComVisible(true)]
	public class TElRSAAlgorithmIdentifier : TElAlgorithmIdentifier
	{
		/// <summary>
		/// Digest code paired with the current Algorithm. It is SB_ALGORITHM_UNKNOWN for plain RSA.
		/// </summary>
		internal int FHashAlgorithm;

		/// <summary>
		/// Tag holds the OID at field 0 and optional parameters at field 1. A lone OID is accepted.
		/// A second field must be an INTEGER or NULL, and more than two fields throw.
		/// </summary>
		internal override void LoadParameters(TElASN1ConstrainedTag Tag)
		{
			if (Tag.Count == 1)
			{
				return;
			}
			else if (Tag.Count > 2 || !Tag.GetField(1).CheckType(2, false) && !Tag.GetField(1).CheckType(5, false))
			{
				throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
			}
		}

		/// <summary>
		/// True when OID matches any listed constant by content, so several OIDs for the same
		/// scheme (three SHA-1 variants, for example) are all accepted.
		/// </summary>
		internal override bool CheckAlgorithmOID(byte[] OID)
		{	
			return 
					SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_RSAENCRYPTION) ||
					SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_EA_RSA) ||
					SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_MD2_RSAENCRYPTION) ||
					SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_MD5_RSAENCRYPTION) ||
					SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA1_RSAENCRYPTION) ||
					SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA1_RSAENCRYPTION2) ||
					SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA1_RSA) ||
					SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA224_RSAENCRYPTION) ||
					SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA256_RSAENCRYPTION) ||
					SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA384_RSAENCRYPTION) ||
					SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA512_RSAENCRYPTION) ||
					SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA3_224_RSAENCRYPTION_INT) ||
					SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA3_256_RSAENCRYPTION_INT) ||
					SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA3_384_RSAENCRYPTION_INT) ||
					SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA3_512_RSAENCRYPTION_INT) ||
					SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_BLAKE2S_128_RSAENCRYPTION_INT) ||
					SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_BLAKE2S_160_RSAENCRYPTION_INT) ||
					SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_BLAKE2S_224_RSAENCRYPTION_INT) ||
					SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_BLAKE2S_256_RSAENCRYPTION_INT) ||
					SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_BLAKE2B_160_RSAENCRYPTION_INT) ||
					SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_BLAKE2B_256_RSAENCRYPTION_INT) ||
					SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_BLAKE2B_384_RSAENCRYPTION_INT) ||
					SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_BLAKE2B_512_RSAENCRYPTION_INT) ||
					SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_RSASIGNATURE_RIPEMD160) ||
					SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_MD5);
		}

		internal override void SetAlgorithmOID(byte[] Value)
		{
			// The switch below reads Algorithm after the base call, so it must run second for the
			// hash to match the new OID.
			base.SetAlgorithmOID(Value);
			switch (Algorithm)
			{
				// Plain rsaEncryption has no digest, so the hash is reset to unknown rather than
				// left from a previous OID.
				case RSAAlgorithmConsts.SB_CERT_ALGORITHM_ID_RSA_ENCRYPTION:
					FHashAlgorithm = RSAAlgorithmConsts.SB_ALGORITHM_UNKNOWN;
					break;
				case RSAAlgorithmConsts.SB_CERT_ALGORITHM_MD2_RSA_ENCRYPTION:
					FHashAlgorithm = RSAAlgorithmConsts.SB_ALGORITHM_DGST_MD2;
					break;
				case RSAAlgorithmConsts.SB_CERT_ALGORITHM_MD5_RSA_ENCRYPTION:
					FHashAlgorithm = RSAAlgorithmConsts.SB_ALGORITHM_DGST_MD5;
					break;
				case RSAAlgorithmConsts.SB_CERT_ALGORITHM_SHA1_RSA_ENCRYPTION:
					FHashAlgorithm = RSAAlgorithmConsts.SB_ALGORITHM_DGST_SHA1;
					break;
				case RSAAlgorithmConsts.SB_CERT_ALGORITHM_SHA224_RSA_ENCRYPTION:
					FHashAlgorithm = RSAAlgorithmConsts.SB_ALGORITHM_DGST_SHA224;
					break;
				case RSAAlgorithmConsts.SB_CERT_ALGORITHM_SHA256_RSA_ENCRYPTION:
					FHashAlgorithm = RSAAlgorithmConsts.SB_ALGORITHM_DGST_SHA256;
					break;
				case RSAAlgorithmConsts.SB_CERT_ALGORITHM_SHA384_RSA_ENCRYPTION:
					FHashAlgorithm = RSAAlgorithmConsts.SB_ALGORITHM_DGST_SHA384;
					break;
				case RSAAlgorithmConsts.SB_CERT_ALGORITHM_SHA512_RSA_ENCRYPTION:
					FHashAlgorithm = RSAAlgorithmConsts.SB_ALGORITHM_DGST_SHA512;
					break;
				case RSAAlgorithmConsts.SB_CERT_ALGORITHM_SHA3_224_RSA_ENCRYPTION:
					FHashAlgorithm = RSAAlgorithmConsts.SB_ALGORITHM_DGST_SHA3_224;
					break;
				case RSAAlgorithmConsts.SB_CERT_ALGORITHM_SHA3_256_RSA_ENCRYPTION:
					FHashAlgorithm = RSAAlgorithmConsts.SB_ALGORITHM_DGST_SHA3_256;
					break;
				case RSAAlgorithmConsts.SB_CERT_ALGORITHM_SHA3_384_RSA_ENCRYPTION:
					FHashAlgorithm = RSAAlgorithmConsts.SB_ALGORITHM_DGST_SHA3_384;
					break;
				case RSAAlgorithmConsts.SB_CERT_ALGORITHM_SHA3_512_RSA_ENCRYPTION:
					FHashAlgorithm = RSAAlgorithmConsts.SB_ALGORITHM_DGST_SHA3_512;
					break;
				case RSAAlgorithmConsts.SB_CERT_ALGORITHM_BLAKE2S_128_RSA_ENCRYPTION:
					FHashAlgorithm = RSAAlgorithmConsts.SB_ALGORITHM_DGST_BLAKE2S128;
					break;
				case RSAAlgorithmConsts.SB_CERT_ALGORITHM_BLAKE2S_160_RSA_ENCRYPTION:
					FHashAlgorithm = RSAAlgorithmConsts.SB_ALGORITHM_DGST_BLAKE2S160;
					break;
				case RSAAlgorithmConsts.SB_CERT_ALGORITHM_BLAKE2S_224_RSA_ENCRYPTION:
					FHashAlgorithm = RSAAlgorithmConsts.SB_ALGORITHM_DGST_BLAKE2S224;
					break;
				case RSAAlgorithmConsts.SB_CERT_ALGORITHM_BLAKE2S_256_RSA_ENCRYPTION:
					FHashAlgorithm = RSAAlgorithmConsts.SB_ALGORITHM_DGST_BLAKE2S256;
					break;
				case RSAAlgorithmConsts.SB_CERT_ALGORITHM_BLAKE2B_160_RSA_ENCRYPTION:
					FHashAlgorithm = RSAAlgorithmConsts.SB_ALGORITHM_DGST_BLAKE2B160;
					break;
				case RSAAlgorithmConsts.SB_CERT_ALGORITHM_BLAKE2B_256_RSA_ENCRYPTION:
					FHashAlgorithm = RSAAlgorithmConsts.SB_ALGORITHM_DGST_BLAKE2B256;
					break;
				case RSAAlgorithmConsts.SB_CERT_ALGORITHM_BLAKE2B_384_RSA_ENCRYPTION:
					FHashAlgorithm = RSAAlgorithmConsts.SB_ALGORITHM_DGST_BLAKE2B384;
					break;
				case RSAAlgorithmConsts.SB_CERT_ALGORITHM_BLAKE2B_512_RSA_ENCRYPTION:
					FHashAlgorithm = RSAAlgorithmConsts.SB_ALGORITHM_DGST_BLAKE2B512;
					break;
				case RSAAlgorithmConsts.SB_CERT_ALGORITHM_RIPEMD160_RSA_ENCRYPTION:
					FHashAlgorithm = RSAAlgorithmConsts.SB_ALGORITHM_DGST_RIPEMD160;
					break;
				// Codes not listed, including the PSS code 11, leave no usable hash.
				default:
					FHashAlgorithm = RSAAlgorithmConsts.SB_ALGORITHM_UNKNOWN;
					break;
			}
		}
		/// <summary>
		/// Inverse of the SetAlgorithmOID mapping: the digest code picks the RSA signature code.
		/// For example, 28932 (SHA-256) sets Algorithm to 8.
		/// </summary>
		internal void SetHashAlgorithm(int Value)
		{
			FHashAlgorithm = Value;
			// Switches on the stored value, so FHashAlgorithm is already set before any case runs.
			switch (FHashAlgorithm)
			{
				case RSAAlgorithmConsts.SB_ALGORITHM_DGST_SHA1:
					Algorithm = RSAAlgorithmConsts.SB_CERT_ALGORITHM_SHA1_RSA_ENCRYPTION;
					break;
				case RSAAlgorithmConsts.SB_ALGORITHM_DGST_MD5:
					Algorithm = RSAAlgorithmConsts.SB_CERT_ALGORITHM_MD5_RSA_ENCRYPTION;
					break;
				case RSAAlgorithmConsts.SB_ALGORITHM_DGST_MD2:
					Algorithm = RSAAlgorithmConsts.SB_CERT_ALGORITHM_MD2_RSA_ENCRYPTION;
					break;
				case RSAAlgorithmConsts.SB_ALGORITHM_DGST_SHA224:
					Algorithm = RSAAlgorithmConsts.SB_CERT_ALGORITHM_SHA224_RSA_ENCRYPTION;
					break;
				case RSAAlgorithmConsts.SB_ALGORITHM_DGST_SHA256:
					Algorithm = RSAAlgorithmConsts.SB_CERT_ALGORITHM_SHA256_RSA_ENCRYPTION;
					break;
				case RSAAlgorithmConsts.SB_ALGORITHM_DGST_SHA384:
					Algorithm = RSAAlgorithmConsts.SB_CERT_ALGORITHM_SHA384_RSA_ENCRYPTION;
					break;
				case RSAAlgorithmConsts.SB_ALGORITHM_DGST_SHA512:
					Algorithm = RSAAlgorithmConsts.SB_CERT_ALGORITHM_SHA512_RSA_ENCRYPTION;
					break;
				case RSAAlgorithmConsts.SB_ALGORITHM_DGST_SHA3_224:
					Algorithm = RSAAlgorithmConsts.SB_CERT_ALGORITHM_SHA3_224_RSA_ENCRYPTION;
					break;
				case RSAAlgorithmConsts.SB_ALGORITHM_DGST_SHA3_256:
					Algorithm = RSAAlgorithmConsts.SB_CERT_ALGORITHM_SHA3_256_RSA_ENCRYPTION;
					break;
				case RSAAlgorithmConsts.SB_ALGORITHM_DGST_SHA3_384:
					Algorithm = RSAAlgorithmConsts.SB_CERT_ALGORITHM_SHA3_384_RSA_ENCRYPTION;
					break;
				case RSAAlgorithmConsts.SB_ALGORITHM_DGST_SHA3_512:
					Algorithm = RSAAlgorithmConsts.SB_CERT_ALGORITHM_SHA3_512_RSA_ENCRYPTION;
					break;
				case RSAAlgorithmConsts.SB_ALGORITHM_DGST_BLAKE2S128:
					Algorithm = RSAAlgorithmConsts.SB_CERT_ALGORITHM_BLAKE2S_128_RSA_ENCRYPTION;
					break;
				case RSAAlgorithmConsts.SB_ALGORITHM_DGST_BLAKE2S160:
					Algorithm = RSAAlgorithmConsts.SB_CERT_ALGORITHM_BLAKE2S_160_RSA_ENCRYPTION;
					break;
				case RSAAlgorithmConsts.SB_ALGORITHM_DGST_BLAKE2S224:
					Algorithm = RSAAlgorithmConsts.SB_CERT_ALGORITHM_BLAKE2S_224_RSA_ENCRYPTION;
					break;
				case RSAAlgorithmConsts.SB_ALGORITHM_DGST_BLAKE2S256:
					Algorithm = RSAAlgorithmConsts.SB_CERT_ALGORITHM_BLAKE2S_256_RSA_ENCRYPTION;
					break;
				case RSAAlgorithmConsts.SB_ALGORITHM_DGST_BLAKE2B160:
					Algorithm = RSAAlgorithmConsts.SB_CERT_ALGORITHM_BLAKE2B_160_RSA_ENCRYPTION;
					break;
				case RSAAlgorithmConsts.SB_ALGORITHM_DGST_BLAKE2B256:
					Algorithm = RSAAlgorithmConsts.SB_CERT_ALGORITHM_BLAKE2B_256_RSA_ENCRYPTION;
					break;
				case RSAAlgorithmConsts.SB_ALGORITHM_DGST_BLAKE2B384:
					Algorithm = RSAAlgorithmConsts.SB_CERT_ALGORITHM_BLAKE2B_384_RSA_ENCRYPTION;
					break;
				case RSAAlgorithmConsts.SB_ALGORITHM_DGST_BLAKE2B512:
					Algorithm = RSAAlgorithmConsts.SB_CERT_ALGORITHM_BLAKE2B_512_RSA_ENCRYPTION;
					break;
				case RSAAlgorithmConsts.SB_ALGORITHM_DGST_RIPEMD160:
					Algorithm = RSAAlgorithmConsts.SB_CERT_ALGORITHM_RIPEMD160_RSA_ENCRYPTION;
					break;
				// An unmapped value such as 12345 is replaced by SB_ALGORITHM_UNKNOWN, and
				// Algorithm falls back to 0. The pair stays consistent instead of keeping an
				// unmatched hash.
				default:
					FHashAlgorithm = RSAAlgorithmConsts.SB_ALGORITHM_UNKNOWN;
					Algorithm = RSAAlgorithmConsts.SB_CERT_ALGORITHM_ID_RSA_ENCRYPTION;
					break;
			}
		}

		/// <summary>
		/// Any RSA identifier in this class counts as usable for signing, whatever its digest.
		/// </summary>
		internal override bool GetIsSignatureAlgorithm()
		{
			return true;
		}

		/// <summary>
		/// Only the bare rsaEncryption code (0) names a key type. Codes with a digest name a
		/// signature scheme.
		/// </summary>
		internal override bool GetIsPublicKeyAlgorithm()
		{
			return Algorithm == RSAAlgorithmConsts.SB_CERT_ALGORITHM_ID_RSA_ENCRYPTION;
		}

		internal override bool GetIsEncryptionAlgorithm()
		{
			return true;
		}

		/// <summary>
		/// The signature hash is the same value HashAlgorithm exposes, which is
		/// SB_ALGORITHM_UNKNOWN for plain RSA.
		/// </summary>
		internal override int GetSignatureHashAlgorithm()
		{
			return HashAlgorithm;
		}

		/// <summary>
		/// Starts as plain rsaEncryption with no digest chosen.
		/// </summary>
		public TElRSAAlgorithmIdentifier() : base()
		{
			 AlgorithmOID = (byte[])SBConstants.__Global.SB_OID_RSAENCRYPTION;
		}

		/// <summary>
		/// base.Assign runs before the type check. A source of another type then throws, and
		/// otherwise only the hash field is copied here.
		/// </summary>
		public override void Assign(TElAlgorithmIdentifier Source)
		{
			base.Assign(Source);
			if (!(Source is TElRSAAlgorithmIdentifier))
			{
				throw new EElAlgorithmIdentifierError("Invalid algorithm identifier");
			}
			FHashAlgorithm = (Source as TElRSAAlgorithmIdentifier).FHashAlgorithm;
		}

		/// <summary>
		/// Setting this goes through SetHashAlgorithm, so it also changes Algorithm. Reading it
		/// returns the stored digest code.
		/// </summary>
		public int HashAlgorithm
		{
			get
			{
				return FHashAlgorithm;
			}
			set
			{
				SetHashAlgorithm(value);
			}
		}
	}

	//
	// TElRSAPSSAlgorithmIdentifier
	//

	[ComVisible(true)]
	public class TElRSAPSSAlgorithmIdentifier : TElAlgorithmIdentifier
	{
		/// <summary>
		/// Fields hold the PSS parameters as numeric codes. Salt size is in bytes, and a trailer
		/// field of 1 is the only value LoadParameters accepts.
		/// </summary>
		internal int FHashAlgorithm;
		internal int FSaltSize;
		internal int FTrailerField;
		internal int FMGF;
		internal int FMGFHashAlgorithm;
		
		
		#region Supplementary types
		/// <summary>
		/// Field positions inside the PSS parameter sequence. Each value is also the low bits of
		/// that field's explicit context tag.
		/// </summary>
		enum TElRSAPSSParameter
		{
			prHashAlgorithm = 0,
			prMaskGenAlgorithm = 1,
			prSaltLength = 2,
			prTrailerField = 3
		}		
		#endregion

		/// <summary>
		/// Parses Tag field 1 as the PSS parameter sequence. Each element must be an explicit
		/// context tag [0] to [3] holding one inner value, in non-decreasing order. Any field not
		/// present keeps its default.
		/// </summary>
		internal override void LoadParameters(TElASN1ConstrainedTag Tag)
		{
		    // The defaults are reset first, so an absent or NULL parameter block leaves a fully
		    // defined state and no values from an earlier load.
		    FHashAlgorithm = RSAAlgorithmConsts.SB_ALGORITHM_DGST_SHA1;
            FSaltSize = 20;
            FTrailerField = 1;
            FMGF = RSAAlgorithmConsts.SB_ALGORITHM_MGF_MGF1;
            FMGFHashAlgorithm = RSAAlgorithmConsts.SB_ALGORITHM_DGST_SHA1;		    
			// No parameters, or an explicit NULL, means all defaults.
			if (Tag.Count < 2 || Tag.GetField(1).CheckType(5, false))
			{
				return;
			}
			if (!Tag.GetField(1).CheckType(48, true))
			{
				throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
			}
			TElASN1ConstrainedTag Seq = (TElASN1ConstrainedTag)(Tag.GetField(1));
			// At most four fields exist (hash, MGF, salt, trailer), so a longer sequence is
			// rejected before the loop.
			if (Seq.Count > 4)
			{
				throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
			}
			// LastParam starts at -1, below prHashAlgorithm, so the first element may be any of
			// the four fields.
			int LastParam = (int)(TElRSAPSSParameter.prHashAlgorithm) - 1;
			int i = 0;
			// The loop also stops after a trailer field, since nothing may follow it.
			while (LastParam < (int)TElRSAPSSParameter.prTrailerField &&
				i < Seq.Count)
			{
				// Each element must be a constructed wrapper that can be cast to a constrained
				// tag.
				if (!Seq.GetField(i).IsConstrained)
				{
					throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
				}
				Tag = (TElASN1ConstrainedTag)(Seq.GetField(i));
				i++;
				// An explicit context tag wraps exactly one inner value.
				if (Tag.Count != 1)
				{
					throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
				}
				// The tag id combines the field index with the context and constructed bits, from
				// 0xA0 for the hash to 0xA3 for the trailer.
				switch (Tag.TagId)
				{
					case ((int)TElRSAPSSParameter.prHashAlgorithm | RSAAlgorithmConsts.ASN1_CLASS_CONTEXT_SPECIFIC | RSAAlgorithmConsts.ASN1_CONSTRUCTED):
						// A field numbered lower than the last one seen is out of order and
						// throws.
						if (((int)LastParam > (int)TElRSAPSSParameter.prHashAlgorithm) ||
							!Tag.GetField(0).IsConstrained)
						{
							throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
						}
						else
						{
							Tag = (TElASN1ConstrainedTag)(Tag.GetField(0));
							// The inner AlgorithmIdentifier has an OID and at most one more
							// element, which must be NULL.
							if (Tag.Count > 2 || Tag.Count < 1 ||
								!Tag.GetField(0).CheckType(6, false) ||
								(Tag.Count > 1 && !Tag.GetField(1).CheckType(5, false)))
							{
								throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
							}
							FHashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(((TElASN1SimpleTag)(Tag.GetField(0))).Content);
						}
						LastParam = (int)TElRSAPSSParameter.prHashAlgorithm;
						break;
					case ((int)TElRSAPSSParameter.prMaskGenAlgorithm | RSAAlgorithmConsts.ASN1_CLASS_CONTEXT_SPECIFIC | RSAAlgorithmConsts.ASN1_CONSTRUCTED):
						if ((int)LastParam > (int)TElRSAPSSParameter.prMaskGenAlgorithm ||
							!Tag.GetField(0).IsConstrained)
						{
							throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
						}
						else
						{
							Tag = (TElASN1ConstrainedTag)(Tag.GetField(0));
							// The MGF AlgorithmIdentifier must be an OID followed by a SEQUENCE
							// naming the MGF hash.
							if (Tag.Count != 2 || !Tag.GetField(0).CheckType(6, false) ||
								!Tag.GetField(1).CheckType(48, true))
							{
throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
							}
							// Only MGF1 is understood. Any other OID is reported as unsupported
							// rather than invalid, and FMGF is left at MGF1.
							if (!SBUtils.__Global.CompareContent(((TElASN1SimpleTag)(Tag.GetField(0))).Content, SBConstants.__Global.SB_OID_MGF1))
							{
throw new EElAlgorithmIdentifierError("Unsupported algorithm parameters");
							}
							// The MGF parameters are themselves a hash AlgorithmIdentifier with
							// the same shape rule as the [0] field.
							Tag = (TElASN1ConstrainedTag)(Tag.GetField(1));
							if (Tag.Count > 2 || Tag.Count < 1 ||
								!Tag.GetField(0).CheckType(6, false) ||
								(Tag.Count > 1 && !Tag.GetField(1).CheckType(5, false)))
							{
								throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
							}
							FMGFHashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(((TElASN1SimpleTag)(Tag.GetField(0))).Content);
						}
						LastParam = (int)TElRSAPSSParameter.prMaskGenAlgorithm;
						break;
					case ((int)TElRSAPSSParameter.prSaltLength | RSAAlgorithmConsts.ASN1_CLASS_CONTEXT_SPECIFIC | RSAAlgorithmConsts.ASN1_CONSTRUCTED):
						// The salt length must be an INTEGER directly inside the [2] wrapper.
						if ((int)LastParam > (int)TElRSAPSSParameter.prSaltLength ||
							!Tag.GetField(0).CheckType(2, false))
						{
							throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
						}
						else
						{
							this.SaltSize = SBASN1Tree.__Global.ASN1ReadInteger((TElASN1SimpleTag)(Tag.GetField(0)));
						}
						LastParam = (int)TElRSAPSSParameter.prSaltLength;
						break;
					case ((int)TElRSAPSSParameter.prTrailerField | RSAAlgorithmConsts.ASN1_CLASS_CONTEXT_SPECIFIC | RSAAlgorithmConsts.ASN1_CONSTRUCTED):
						if ((int)LastParam > (int)TElRSAPSSParameter.prTrailerField ||
							!Tag.GetField(0).CheckType(2, false))
						{
							throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
						}
						else
						{
							this.TrailerField = SBASN1Tree.__Global.ASN1ReadInteger((TElASN1SimpleTag)(Tag.GetField(0)));
							// Trailer values other than 1 are rejected after being stored, so
							// TrailerField already holds the rejected value when this throws.
							if (TrailerField != 1)
							{
								throw new EElAlgorithmIdentifierError("Unsupported algorithm parameters");
							}
						}
						LastParam = (int)TElRSAPSSParameter.prTrailerField;
						break;
					default:
						throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
				}
			}
		}


		/// <summary>
		/// Appends the parameters to Tag, which must already hold only the OID, because the new
		/// field is read back at index 1. All-default parameters are written as a single NULL;
		/// otherwise a SEQUENCE is written with only the non-default fields. AddField returns the
		/// new field's index, which is why it is wrapped in GetField.
		/// </summary>
		internal override void SaveParameters(TElASN1ConstrainedTag Tag)
		{
			// Only MGF1 can be encoded, so any other MGF code stops the write before anything is
			// added.
			if (FMGF != RSAAlgorithmConsts.SB_ALGORITHM_MGF_MGF1)
			{
				throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
			}
			// Exactly the defaults that LoadParameters assumes, so a NULL written here reads back
			// to the same four values.
			if (
				(FHashAlgorithm == RSAAlgorithmConsts.SB_ALGORITHM_DGST_SHA1) &&
				(FSaltSize == 20) &&
				(FMGFHashAlgorithm == RSAAlgorithmConsts.SB_ALGORITHM_DGST_SHA1) &&
				(FTrailerField == 1)
				)
			{
				Tag.AddField(false);
				Tag.GetField(1).TagId = (byte)RSAAlgorithmConsts.SB_ASN1_NULL;
				return;
			}
			// From here on, Tag refers to the new SEQUENCE, not the outer identifier.
			Tag.AddField(true);
			Tag.GetField(1).TagId = (byte)RSAAlgorithmConsts.SB_ASN1_SEQUENCE;
			Tag = (TElASN1ConstrainedTag)Tag.GetField(1);
			TElASN1ConstrainedTag f;
			TElASN1SimpleTag s;
			// The [0] hash field is omitted when it is SHA-1, since the reader treats absence as
			// SHA-1.
			if (FHashAlgorithm != RSAAlgorithmConsts.SB_ALGORITHM_DGST_SHA1)
			{
				f = (TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
				f.TagId = ((int)TElRSAPSSParameter.prHashAlgorithm | RSAAlgorithmConsts.ASN1_CLASS_CONTEXT_SPECIFIC | RSAAlgorithmConsts.ASN1_CONSTRUCTED);
				f = (TElASN1ConstrainedTag)f.GetField(f.AddField(true));
				f.TagId = (byte)RSAAlgorithmConsts.SB_ASN1_SEQUENCE;
				s = (TElASN1SimpleTag)f.GetField(f.AddField(false));
				s.TagId = (byte)RSAAlgorithmConsts.SB_ASN1_OBJECT;
				s.Content = SBConstants.__Global.GetOIDByHashAlgorithm(FHashAlgorithm);
				s = (TElASN1SimpleTag)f.GetField(f.AddField(false));
				s.TagId = (byte)RSAAlgorithmConsts.SB_ASN1_NULL;
			}
			// Writes [1] as SEQUENCE { OID MGF1, SEQUENCE { hash OID, NULL } }. The second
			// SEQUENCE is nested inside the first because f is reassigned to it.
			if (FMGFHashAlgorithm != RSAAlgorithmConsts.SB_ALGORITHM_DGST_SHA1)
			{
				f = (TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
				f.TagId = ((int)TElRSAPSSParameter.prMaskGenAlgorithm | RSAAlgorithmConsts.ASN1_CLASS_CONTEXT_SPECIFIC | RSAAlgorithmConsts.ASN1_CONSTRUCTED);
				f = (TElASN1ConstrainedTag)f.GetField(f.AddField(true));
				f.TagId = (byte)RSAAlgorithmConsts.SB_ASN1_SEQUENCE;
				s = (TElASN1SimpleTag)f.GetField(f.AddField(false));
				s.TagId = (byte)RSAAlgorithmConsts.SB_ASN1_OBJECT;
				s.Content = (byte[])SBConstants.__Global.SB_OID_MGF1;
				f = (TElASN1ConstrainedTag)f.GetField(f.AddField(true));
				f.TagId = (byte)RSAAlgorithmConsts.SB_ASN1_SEQUENCE;
				s = (TElASN1SimpleTag)f.GetField(f.AddField(false));
				s.TagId = (byte)RSAAlgorithmConsts.SB_ASN1_OBJECT;
				s.Content = SBConstants.__Global.GetOIDByHashAlgorithm(FMGFHashAlgorithm);
				s = (TElASN1SimpleTag)f.GetField(f.AddField(false));
				s.TagId = (byte)RSAAlgorithmConsts.SB_ASN1_NULL;
            }
			// The salt length is written whenever the sequence form is used, even when it equals
			// 20.
			f = (TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
			f.TagId = ((int)TElRSAPSSParameter.prSaltLength | RSAAlgorithmConsts.ASN1_CLASS_CONTEXT_SPECIFIC | RSAAlgorithmConsts.ASN1_CONSTRUCTED);
			s = (TElASN1SimpleTag)f.GetField(f.AddField(false));
			s.TagId = (byte)RSAAlgorithmConsts.SB_ASN1_INTEGER;
			SBASN1Tree.__Global.ASN1WriteInteger(s, this.SaltSize);
			// Trailer 1 is the default, so the [3] field appears only for other values.
			if (FTrailerField != 1)
			{
				f = (TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
				f.TagId = ((int)TElRSAPSSParameter.prTrailerField | RSAAlgorithmConsts.ASN1_CLASS_CONTEXT_SPECIFIC | RSAAlgorithmConsts.ASN1_CONSTRUCTED);
				s = (TElASN1SimpleTag)f.GetField(f.AddField(false));
				s.TagId = (byte)RSAAlgorithmConsts.SB_ASN1_INTEGER;
				SBASN1Tree.__Global.ASN1WriteInteger(s, this.TrailerField);
			}
		}

		/// <summary>
		/// Only the single PSS OID identifies this class. Digest choice lives in the parameters,
		/// not in the OID.
		/// </summary>
		internal override bool CheckAlgorithmOID(byte[] OID)
		{
			return SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_RSAPSS);
		}

		internal override bool GetIsSignatureAlgorithm()
		{
			return true;
		}

		/// <summary>
		/// PSS counts as a key algorithm and a signature algorithm, but not as an encryption
		/// algorithm.
		/// </summary>
		internal override bool GetIsPublicKeyAlgorithm()
		{
			return true;
		}

		internal override bool GetIsEncryptionAlgorithm()
		{
			return false;
		}

		internal override int GetSignatureHashAlgorithm()
		{
			return HashAlgorithm;
		}

		/// <summary>
		/// The base fields are set directly with the PSS code 11 and OID, not through the
		/// AlgorithmOID property.
		/// </summary>
		public TElRSAPSSAlgorithmIdentifier() : base()
		{
		    FHashAlgorithm = RSAAlgorithmConsts.SB_ALGORITHM_DGST_SHA1;
            FSaltSize = 20;
            FTrailerField = 1;
            FMGF = RSAAlgorithmConsts.SB_ALGORITHM_MGF_MGF1;
            FMGFHashAlgorithm = RSAAlgorithmConsts.SB_ALGORITHM_DGST_SHA1;
            FAlgorithm = RSAAlgorithmConsts.SB_CERT_ALGORITHM_ID_RSAPSS;
		    FAlgorithmOID = (byte[])SBConstants.__Global.SB_OID_RSAPSS;
		}

		/// <summary>
		/// A plain RSA source supplies no PSS parameters, so they are reset to the defaults. A PSS
		/// source is copied field by field, and any other type throws after base.Assign.
		/// </summary>
		public override void Assign(TElAlgorithmIdentifier Source)
		{
			base.Assign(Source);
			if (Source is TElRSAAlgorithmIdentifier)
			{
				FHashAlgorithm = RSAAlgorithmConsts.SB_ALGORITHM_DGST_SHA1;
				FSaltSize = 20;
				FTrailerField = 1;
				FMGF = RSAAlgorithmConsts.SB_ALGORITHM_MGF_MGF1;
				FMGFHashAlgorithm = RSAAlgorithmConsts.SB_ALGORITHM_DGST_SHA1;
			}
			else if (Source is TElRSAPSSAlgorithmIdentifier)
			{
				FHashAlgorithm = (Source as TElRSAPSSAlgorithmIdentifier).FHashAlgorithm;
				FSaltSize = (Source as TElRSAPSSAlgorithmIdentifier).FSaltSize;
				FTrailerField = (Source as TElRSAPSSAlgorithmIdentifier).FTrailerField;
				FMGF = (Source as TElRSAPSSAlgorithmIdentifier).FMGF;
				FMGFHashAlgorithm = (Source as TElRSAPSSAlgorithmIdentifier).FMGFHashAlgorithm;
			}
			else
			{
				throw new EElAlgorithmIdentifierError("Invalid algorithm identifier");
			}
		}

		/// <summary>
		/// Unlike the plain RSA class, this setter only stores the value and does not change
		/// Algorithm or the OID.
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
		/// Salt length in bytes, written as an INTEGER by SaveParameters. No range check is applied
		/// here.
		/// </summary>
		public int  SaltSize
		{
			get
			{
				return FSaltSize;
			}
			set
			{
				FSaltSize = value;
			}
		}

		public int  TrailerField
		{
			get
			{
				return FTrailerField;
			}
			set
			{
				FTrailerField = value;
			}
		}

		/// <summary>
		/// Any code can be stored, but SaveParameters throws unless it equals
		/// SB_ALGORITHM_MGF_MGF1.
		/// </summary>
		public int MGF
		{
			get
			{
				return FMGF;
			}
			set
			{
				FMGF = value;
			}
		}

		/// <summary>
		/// Hash used inside MGF1. It is written to the [1] field only when it differs from SHA-1.
		/// </summary>
		public int MGFHashAlgorithm
		{
			get
			{
				return FMGFHashAlgorithm;
			}
			set
			{
				FMGFHashAlgorithm = value;
			}
		}

	}


}
