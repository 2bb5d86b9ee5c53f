/*
 * Implements algorithm-identifier types for ECDSA signatures, GOST R 34.11 hashing, GOST R 34.10
 * public keys and the combined GOST signature, on top of TElAlgorithmIdentifier. Each type decides
 * which OIDs it accepts in CheckAlgorithmOID, reads the parameters element of an ASN.1 identifier
 * in LoadParameters, and appends that element in SaveParameters. Field 0 of the tag passed in
 * holds the algorithm OID, so parameters are always read from and written to index 1. The ECDSA
 * type keeps its hash code and its Algorithm code in step in both directions, while the public-key
 * type carries three parameter-set OIDs that it clones on every set and assign.
 */
using System;
using SBASN1Tree;
using SBUtils;
using SBConstants;

//------------------------------------------------------------
namespace SBAlgorithmIdentifier
{
	//------------------------------------------------------------
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElECDSAAlgorithmIdentifier : TElAlgorithmIdentifier
	{
		/// <summary>
		/// Starts in the same state that SetHashAlgorithm falls back to for an unknown hash: the
		/// SHA-1 ECDSA OID paired with hash code 28929.
		/// </summary>
		public TElECDSAAlgorithmIdentifier() 
			: base()
		{
			this.AlgorithmOID = (byte[])SBConstants.__Global.SB_OID_ECDSA_SHA1;
			FHashAlgorithm = 28929;
		}

		/// <summary>
		/// Hash code tied to this signature algorithm. SetAlgorithmOID derives it from Algorithm,
		/// LoadParameters may overwrite it from the encoded parameters, and SetHashAlgorithm goes
		/// the other way and derives Algorithm from it.
		/// </summary>
		internal int FHashAlgorithm;

		/// <summary>
		/// Only the "specified" ECDSA OID carries a hash in its parameters, encoded either as a
		/// bare OID or as a SEQUENCE that holds exactly one OID. For any other OID, a second field
		/// is allowed only if it is NULL. With a single field, nothing is checked and the hash code
		/// set by SetAlgorithmOID stays.
		/// </summary>
		internal override void LoadParameters(TElASN1ConstrainedTag Tag)
		{
			if (SBUtils.__Global.CompareContent(FAlgorithmOID, SBConstants.__Global.SB_OID_ECDSA_SPECIFIED))
			{
				if (Tag.Count < 2)
				{
					throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
				}
				// Bare form: the hash OID sits directly in field 1 and is mapped to a hash code.
				if (Tag.GetField(1).CheckType(SBASN1Tree.__Global.SB_ASN1_OBJECT, false))
				{
					FHashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(((TElASN1SimpleTag)(Tag.GetField(1))).Content);
				}
				else if ((Tag.GetField(1).CheckType(SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true)) && (((TElASN1ConstrainedTag)(Tag.GetField(1))).Count == 1) && (((TElASN1ConstrainedTag)(Tag.GetField(1))).GetField(0).CheckType(SBASN1Tree.__Global.SB_ASN1_OBJECT, false)))
				{
					// Wrapped form: the same lookup is applied to the only element of the
					// SEQUENCE.
					FHashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(((TElASN1SimpleTag)(((TElASN1ConstrainedTag)(Tag.GetField(1))).GetField(0))).Content);
				}
				else
				{
					throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
				}
			}
			else if ((Tag.Count == 2) && (!Tag.GetField(1).CheckType(SBASN1Tree.__Global.SB_ASN1_NULL, false)))
			{
				throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
			}
		}

		/// <summary>
		/// Appends a simple field at index 1, which presumes the tag holds only the OID. That field
		/// gets the hash OID for the "specified" OID and NULL for every other OID. LoadParameters
		/// accepts the bare-OID form written here.
		/// </summary>
		internal override void SaveParameters(TElASN1ConstrainedTag Tag)
		{
			Tag.AddField(false);
			if (SBUtils.__Global.CompareContent(FAlgorithmOID, SBConstants.__Global.SB_OID_ECDSA_SPECIFIED))
			{
				Tag.GetField(1).TagId = SBASN1Tree.__Global.SB_ASN1_OBJECT;
				((TElASN1SimpleTag)(Tag.GetField(1))).Content = SBConstants.__Global.GetOIDByHashAlgorithm(FHashAlgorithm);
			}
			else
			{
				Tag.GetField(1).TagId = SBASN1Tree.__Global.SB_ASN1_NULL;
			}
		}

		/// <summary>
		/// Accepts exactly 24 OIDs: the SHA-1/SHA-2 and plain variants, the SHA3 and BLAKE2
		/// variants, and the recommended and specified forms.
		/// </summary>
		internal override bool CheckAlgorithmOID(byte[] OID)
		{
			return ((SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA1)) || (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA224)) || (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA256)) || (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA384)) || (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA512)) || (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA1)) || (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA224)) || (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA256)) || (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA384)) || (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA512)) || (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA3_224_INT)) || (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA3_256_INT)) || (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA3_384_INT)) || (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA3_512_INT)) || (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2S_128_INT)) || (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2S_160_INT)) || (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2S_224_INT)) || (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2S_256_INT)) || (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2B_160_INT)) || (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2B_256_INT)) || (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2B_384_INT)) || (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2B_512_INT)) || (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_RECOMMENDED)) || (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SPECIFIED)));
		}

		/// <summary>
		/// After the base class sets the OID and Algorithm, the hash code is derived from
		/// Algorithm. Several Algorithm codes share one hash code: 17 and 28 both give 28935, and
		/// 15, 22 and 27 all give 28929. Any Algorithm not listed gives 32767.
		/// </summary>
		internal override void SetAlgorithmOID(byte[] Value)
		{
			base.SetAlgorithmOID(Value);
			switch (this.Algorithm)
			{
				case 17:
					FHashAlgorithm = 28935;
					break;
				case 18:
					FHashAlgorithm = 28932;
					break;
				case 19:
					FHashAlgorithm = 28933;
					break;
				case 20:
					FHashAlgorithm = 28934;
					break;
				case 52:
					FHashAlgorithm = 28943;
					break;
				case 53:
					FHashAlgorithm = 28946;
					break;
				case 54:
					FHashAlgorithm = 28944;
					break;
				case 55:
					FHashAlgorithm = 28945;
					break;
				case 27:
					FHashAlgorithm = 28929;
					break;
				case 28:
					FHashAlgorithm = 28935;
					break;
				case 29:
					FHashAlgorithm = 28932;
					break;
				case 30:
					FHashAlgorithm = 28933;
					break;
				case 31:
					FHashAlgorithm = 28934;
					break;
				case 70:
					FHashAlgorithm = 28947;
					break;
				case 71:
					FHashAlgorithm = 28948;
					break;
				case 72:
					FHashAlgorithm = 28949;
					break;
				case 73:
					FHashAlgorithm = 28950;
					break;
				case 74:
					FHashAlgorithm = 28951;
					break;
				case 75:
					FHashAlgorithm = 28952;
					break;
				case 76:
					FHashAlgorithm = 28953;
					break;
				case 77:
					FHashAlgorithm = 28954;
					break;
				case 15:
				case 22:
					FHashAlgorithm = 28929;
					break;
				default:
					FHashAlgorithm = 32767;
					break;
			}
		}

		/// <summary>
		/// Stores the hash and, unless Algorithm is 22, replaces Algorithm with the code for that
		/// hash. This partly inverts SetAlgorithmOID: 28935 always gives 17, never 28, so setting
		/// HashAlgorithm = 28935 on an identifier with Algorithm 28 changes it to 17.
		/// </summary>
		internal void SetHashAlgorithm(int Value)
		{
			FHashAlgorithm = Value;
			// With Algorithm 22 the identifier keeps its algorithm and only the stored hash
			// changes, so any hash value is kept as given.
			if (this.Algorithm == 22)
			{
				return;
			}
			switch (FHashAlgorithm)
			{
				case 28929:
					this.Algorithm = 15;
					break;
				case 28935:
					this.Algorithm = 17;
					break;
				case 28932:
					this.Algorithm = 18;
					break;
				case 28933:
					this.Algorithm = 19;
					break;
				case 28934:
					this.Algorithm = 20;
					break;
				case 28943:
					this.Algorithm = 52;
					break;
				case 28946:
					this.Algorithm = 53;
					break;
				case 28944:
					this.Algorithm = 54;
					break;
				case 28945:
					this.Algorithm = 55;
					break;
				case 28947:
					this.Algorithm = 70;
					break;
				case 28948:
					this.Algorithm = 71;
					break;
				case 28949:
					this.Algorithm = 72;
					break;
				case 28950:
					this.Algorithm = 73;
					break;
				case 28951:
					this.Algorithm = 74;
					break;
				case 28952:
					this.Algorithm = 75;
					break;
				case 28953:
					this.Algorithm = 76;
					break;
				case 28954:
					this.Algorithm = 77;
					break;
				// An unrecognised hash is not rejected. The identifier is reset to the constructor
				// state (28929 with the SHA-1 ECDSA OID).
				default:
					FHashAlgorithm = 28929;
					this.AlgorithmOID = (byte[])SBConstants.__Global.SB_OID_ECDSA_SHA1;
					break;
			}
		}

		internal override bool GetIsSignatureAlgorithm()
		{
			return true;
		}

		internal override bool GetIsPublicKeyAlgorithm()
		{
			return false;
		}

		internal override bool GetIsEncryptionAlgorithm()
		{
			return false;
		}

		/// <summary>
		/// The value comes from HashAlgorithm, so it follows the most recent SetAlgorithmOID,
		/// SetHashAlgorithm or LoadParameters call.
		/// </summary>
		internal override int GetSignatureHashAlgorithm()
		{
			return this.HashAlgorithm;
		}

		/// <summary>
		/// The base fields are copied first; then the hash code is copied from either
		/// ECDSA-specific type. Any other source type raises an error.
		/// </summary>
		public override void Assign(TElAlgorithmIdentifier Source)
		{
			base.Assign(Source);
			if (Source is TElECDSAAlgorithmIdentifier)
			{
				FHashAlgorithm = ((Source as TElECDSAAlgorithmIdentifier)).FHashAlgorithm;
			}
			else if (Source is TElECAlgorithmIdentifier)
			{
				// A TElECAlgorithmIdentifier source supplies its hash through the HashAlgorithm
				// property.
				FHashAlgorithm = ((Source as TElECAlgorithmIdentifier)).HashAlgorithm;
			}
			else
			{
				throw new EElAlgorithmIdentifierError("Invalid algorithm identifier");
			}
		}

		/// <summary>
		/// Writing goes through SetHashAlgorithm, so assigning a hash can also change Algorithm
		/// and, for an unknown hash, the OID.
		/// </summary>
		public int HashAlgorithm
		{
			get { return FHashAlgorithm; }
			set { SetHashAlgorithm(value); }
		}
	}

	//------------------------------------------------------------
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElGOST3411AlgorithmIdentifier : TElAlgorithmIdentifier
	{
		/// <summary>
		/// Goes through the overridden SetAlgorithmOID, so FAlgorithm is derived from the OID by
		/// the hash lookup rather than set by hand.
		/// </summary>
		public TElGOST3411AlgorithmIdentifier() 
			: base()
		{
			SetAlgorithmOID((byte[])SBConstants.__Global.SB_OID_GOST_R3411_1994);
		}

		/// <summary>
		/// No type-specific validation is done here; parameter parsing is left entirely to the base
		/// class.
		/// </summary>
		internal override void LoadParameters(TElASN1ConstrainedTag Tag)
		{
			base.LoadParameters(Tag);
		}

		/// <summary>
		/// Always appends a NULL parameters field at index 1.
		/// </summary>
		internal override void SaveParameters(TElASN1ConstrainedTag Tag)
		{
			Tag.AddField(false);
			Tag.GetField(1).TagId = SBASN1Tree.__Global.SB_ASN1_NULL;
		}

		/// <summary>
		/// Only the single GOST R 34.11-94 OID is accepted.
		/// </summary>
		internal override bool CheckAlgorithmOID(byte[] OID)
		{
			return SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_GOST_R3411_1994);
		}

		/// <summary>
		/// An OID this type does not accept is ignored without error, leaving the previous OID and
		/// algorithm in place. An accepted OID is cloned, and FAlgorithm is set from the hash
		/// lookup.
		/// </summary>
		internal override void SetAlgorithmOID(byte[] Value)
		{
			if (!CheckAlgorithmOID(Value))
			{
				return;
			}
			int TempAlg = SBConstants.__Global.GetHashAlgorithmByOID(Value);
			FAlgorithmOID = SBUtils.__Global.CloneArray(Value);
			FAlgorithm = TempAlg;
		}

		internal override bool GetIsHashAlgorithm()
		{
			return true;
		}

		/// <summary>
		/// The base copy runs before the type check, and a source of any other type raises an
		/// error.
		/// </summary>
		public override void Assign(TElAlgorithmIdentifier Source)
		{
			base.Assign(Source);
			if (!(Source is TElGOST3411AlgorithmIdentifier))
			{
				throw new EElAlgorithmIdentifierError("Invalid algorithm identifier");
			}
		}
	}

	//------------------------------------------------------------
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElGOST3410AlgorithmIdentifier : TElAlgorithmIdentifier
	{
		/// <summary>
		/// Defaults: the GOST R 34.10-94 OID plus the CP-A public-key, CP digest and CP-A
		/// encryption parameter sets. These stand whenever the encoded parameters are absent or
		/// NULL.
		/// </summary>
		public TElGOST3410AlgorithmIdentifier() 
			: base()
		{
			FAlgorithmOID = (byte[])SBConstants.__Global.SB_OID_GOST_R3410_1994;
			FAlgorithm = 29700;
			FPublicKeyParamSet = (byte[])SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_A;
			FDigestParamSet = (byte[])SBConstants.__Global.SB_OID_GOST_R3411_1994_PARAM_CP;
			FEncryptionParamSet = (byte[])SBConstants.__Global.SB_OID_GOST_28147_1989_PARAM_CP_A;
		}

		/// <summary>
		/// The three parameter-set OIDs, written to and read back from a SEQUENCE in field 1. The
		/// public-key set and the digest set must both be non-empty for anything to be saved.
		/// </summary>
		internal byte[] FPublicKeyParamSet;
		internal byte[] FDigestParamSet;
		internal byte[] FEncryptionParamSet;

		/// <summary>
		/// A missing or NULL parameters field keeps the current parameter sets unchanged. Otherwise
		/// the field must be a SEQUENCE of two or three OIDs, in the order public-key set, digest
		/// set, optional encryption set; any other shape raises an error.
		/// </summary>
		internal override void LoadParameters(TElASN1ConstrainedTag Tag)
		{
			if ((Tag.Count < 2) || (Tag.GetField(1).CheckType(SBASN1Tree.__Global.SB_ASN1_NULL, false)))
			{
				return;
			}
			if (Tag.GetField(1).CheckType(SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true))
			{
				TElASN1ConstrainedTag SeqTag = ((TElASN1ConstrainedTag)(Tag.GetField(1)));
				if ((SeqTag.Count < 2) || (SeqTag.Count > 3) || (!SeqTag.GetField(0).CheckType(SBASN1Tree.__Global.SB_ASN1_OBJECT, false)) || (!SeqTag.GetField(1).CheckType(SBASN1Tree.__Global.SB_ASN1_OBJECT, false)) || ((SeqTag.Count == 3) && (!SeqTag.GetField(2).CheckType(SBASN1Tree.__Global.SB_ASN1_OBJECT, false))))
				{
					throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
				}
				FPublicKeyParamSet = ((TElASN1SimpleTag)(SeqTag.GetField(0))).Content;
				FDigestParamSet = ((TElASN1SimpleTag)(SeqTag.GetField(1))).Content;
				// A two-element SEQUENCE resets the encryption set to the CP-A default, so a value
				// loaded earlier does not carry over.
				if (SeqTag.Count == 3)
				{
					FEncryptionParamSet = ((TElASN1SimpleTag)(SeqTag.GetField(2))).Content;
				}
				else
				{
					FEncryptionParamSet = (byte[])SBConstants.__Global.SB_OID_GOST_28147_1989_PARAM_CP_A;
				}
			}
			else
			{
				throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
			}
		}

		/// <summary>
		/// Writes the SEQUENCE only when the public-key and digest sets are both non-empty.
		/// Otherwise no parameters field is appended and the identifier encodes the OID alone. The
		/// encryption set is added as a third element only when it is non-empty, which
		/// LoadParameters reads back as its two- or three-element form.
		/// </summary>
		internal override void SaveParameters(TElASN1ConstrainedTag Tag)
		{
			if ((FPublicKeyParamSet != null ? ((System.Array)(FPublicKeyParamSet)).Length : 0) > 0 && ((FDigestParamSet != null ? ((System.Array)(FDigestParamSet)).Length : 0) > 0))
			{
				Tag.AddField(true);
				TElASN1ConstrainedTag SeqTag = ((TElASN1ConstrainedTag)(Tag.GetField(1)));
				SeqTag.TagId = SBASN1Tree.__Global.SB_ASN1_SEQUENCE;
				SeqTag.AddField(false);
				SeqTag.GetField(0).TagId = SBASN1Tree.__Global.SB_ASN1_OBJECT;
				((TElASN1SimpleTag)(SeqTag.GetField(0))).Content = SBUtils.__Global.CloneArray(FPublicKeyParamSet);
				SeqTag.AddField(false);
				SeqTag.GetField(1).TagId = SBASN1Tree.__Global.SB_ASN1_OBJECT;
				((TElASN1SimpleTag)(SeqTag.GetField(1))).Content = SBUtils.__Global.CloneArray(FDigestParamSet);
				// When the encryption set is empty, only two elements are written, and loading
				// them back restores the CP-A default rather than an empty value.
				if ((FEncryptionParamSet != null ? ((System.Array)(FEncryptionParamSet)).Length : 0) > 0)
				{
					SeqTag.AddField(false);
					SeqTag.GetField(2).TagId = SBASN1Tree.__Global.SB_ASN1_OBJECT;
					((TElASN1SimpleTag)(SeqTag.GetField(2))).Content = SBUtils.__Global.CloneArray(FEncryptionParamSet);
				}
			}
		}

		internal override bool CheckAlgorithmOID(byte[] OID)
		{
			return ((SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_GOST_R3410_1994)) || (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_GOST_R3410_2001)));
		}

		/// <summary>
		/// Delegates to the base class, which uses the two OIDs accepted by CheckAlgorithmOID.
		/// </summary>
		internal override void SetAlgorithmOID(byte[] Value)
		{
			base.SetAlgorithmOID(Value);
		}

		internal override bool GetIsPublicKeyAlgorithm()
		{
			return true;
		}

		/// <summary>
		/// Each setter stores its own clone, so later changes to the caller's array do not reach
		/// this identifier.
		/// </summary>
		internal void SetPublicKeyParamSet(byte[] V)
		{
			FPublicKeyParamSet = SBUtils.__Global.CloneArray(V);
		}

		internal void SetDigestParamSet(byte[] V)
		{
			FDigestParamSet = SBUtils.__Global.CloneArray(V);
		}

		internal void SetEncryptionParamSet(byte[] V)
		{
			FEncryptionParamSet = SBUtils.__Global.CloneArray(V);
		}

		/// <summary>
		/// The parameter-set arrays are released before the base class tears down.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArrays(ref FPublicKeyParamSet, ref FDigestParamSet, ref FEncryptionParamSet);
			base.Destroy();
		}

		/// <summary>
		/// After the type check, the source's three parameter sets are cloned, so the two
		/// identifiers share no arrays.
		/// </summary>
		public override void Assign(TElAlgorithmIdentifier Source)
		{
			base.Assign(Source);
			if (!(Source is TElGOST3410AlgorithmIdentifier))
			{
				throw new EElAlgorithmIdentifierError("Invalid algorithm identifier");
			}
			FPublicKeyParamSet = SBUtils.__Global.CloneArray((Source as TElGOST3410AlgorithmIdentifier).PublicKeyParamSet);
			FDigestParamSet = SBUtils.__Global.CloneArray((Source as TElGOST3410AlgorithmIdentifier).DigestParamSet);
			FEncryptionParamSet = SBUtils.__Global.CloneArray((Source as TElGOST3410AlgorithmIdentifier).EncryptionParamSet);
		}

		public byte[] PublicKeyParamSet
		{
			get { return FPublicKeyParamSet; }
			set { SetPublicKeyParamSet(value); }
		}

		public byte[] DigestParamSet
		{
			get { return FDigestParamSet; }
			set { SetDigestParamSet(value); }
		}

		public byte[] EncryptionParamSet
		{
			get { return FEncryptionParamSet; }
			set { SetEncryptionParamSet(value); }
		}
	}

	//------------------------------------------------------------
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElGOST3411WithGOST3410AlgorithmIdentifier : TElAlgorithmIdentifier
	{
		/// <summary>
		/// Starts as the 94-version combined OID with algorithm code 25.
		/// </summary>
		public TElGOST3411WithGOST3410AlgorithmIdentifier() 
			: base()
		{
			FAlgorithmOID = (byte[])SBConstants.__Global.SB_OID_GOST_R3411_1994_WITH_GOST_R3410_1994;
			FAlgorithm = 25;
		}

		/// <summary>
		/// Accepts only an identifier with no parameters, or with a single NULL parameters field;
		/// anything else raises an error.
		/// </summary>
		internal override void LoadParameters(TElASN1ConstrainedTag Tag)
		{
			if (!((Tag.Count == 1) || ((Tag.Count == 2) && (Tag.GetField(1).CheckType(SBASN1Tree.__Global.SB_ASN1_NULL, false)))))
			{
				throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
			}
		}

		/// <summary>
		/// Nothing is appended, so a saved identifier never has a parameters field, a form
		/// LoadParameters accepts.
		/// </summary>
		internal override void SaveParameters(TElASN1ConstrainedTag Tag)
		{
		}

		/// <summary>
		/// Both the 1994 and 2001 combined OIDs are accepted.
		/// </summary>
		internal override bool CheckAlgorithmOID(byte[] OID)
		{
			return ((SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_GOST_R3411_1994_WITH_GOST_R3410_1994)) || (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_GOST_R3411_1994_WITH_GOST_R3410_2001)));
		}

		internal override bool GetIsSignatureAlgorithm()
		{
			return true;
		}

		/// <summary>
		/// Returns hash code 28940 for both accepted OIDs, whichever one is set.
		/// </summary>
		internal override int GetSignatureHashAlgorithm()
		{
			return 28940;
		}

		/// <summary>
		/// No type check is done here, unlike the other GOST types, so any source handled by the
		/// base class is accepted.
		/// </summary>
		public override void Assign(TElAlgorithmIdentifier Source)
		{
			base.Assign(Source);
		}
	}

	//------------------------------------------------------------
	[System.Runtime.InteropServices.ComVisible(true)]
	public class EElAlgorithmIdentifierError : SBUtils.ESecureBlackboxError
	{
		//------------------------------------------------------------
		public EElAlgorithmIdentifierError(string AMessage) : base(AMessage)
		{
		}

		//------------------------------------------------------------
		public EElAlgorithmIdentifierError(int AErrorCode, string AMessage)
			: base(AErrorCode, AMessage)
		{
		}

		//------------------------------------------------------------
		public EElAlgorithmIdentifierError(int AErrorCode, int ASupplErrorCode, string AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		//------------------------------------------------------------
		public EElAlgorithmIdentifierError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		//------------------------------------------------------------
		public EElAlgorithmIdentifierError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		//------------------------------------------------------------
		public EElAlgorithmIdentifierError(int AErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}

		//------------------------------------------------------------
		public EElAlgorithmIdentifierError(int AErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}

		//------------------------------------------------------------
		public EElAlgorithmIdentifierError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		//------------------------------------------------------------
		public EElAlgorithmIdentifierError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		//------------------------------------------------------------
		public EElAlgorithmIdentifierError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		//------------------------------------------------------------
		public EElAlgorithmIdentifierError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		//------------------------------------------------------------
		public EElAlgorithmIdentifierError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		//------------------------------------------------------------
		public EElAlgorithmIdentifierError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		//------------------------------------------------------------
		public EElAlgorithmIdentifierError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		//------------------------------------------------------------
		public EElAlgorithmIdentifierError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		//------------------------------------------------------------
		public EElAlgorithmIdentifierError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		//------------------------------------------------------------
		public EElAlgorithmIdentifierError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		//------------------------------------------------------------
		public EElAlgorithmIdentifierError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		//------------------------------------------------------------
		public EElAlgorithmIdentifierError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}
