/*
 * Reads and writes an object digest info. It has three fields: an ENUMERATED saying what was
 * digested (0 for a public key, 1 for a public-key certificate), an algorithm identifier, and the
 * digest as a BIT STRING. LoadFromTag accepts only those two enumeration values. SaveToTag writes
 * the same fields in the same order and refuses an unknown type or a missing algorithm. Destroy
 * frees the algorithm identifier.
 */
using System;
using System.Runtime.InteropServices;
using SBUtils;
using SBHMAC;
using SBRandom;
using SBSHA;
using SBSHA2;
using SBSHA3;
using SBDES;
using SBBlowfish;
using SBCAST128;
using SBStrUtils;
using SBDSA;
using SBPEM;
using SBAES;
using SBRC2;
using SBIDEA;
using SBRC4;
using SBX509Ext;
using SBAlgorithmIdentifier;
using SBWhirlpool;
using SBCryptoProv;
using SBCertValidator;


namespace SBAttrCert
{
	//
	//  TElACObjectDigestInfo
	//
	[ComVisible(true)]
	public class TElACObjectDigestInfo : SBUtils.TSBDisposableBase
	{
		/// <summary>
		/// Starts as dotUnknown, which SaveToTag rejects until a real type is set.
		/// </summary>
		protected internal TSBDigestedObjectType FDigestedObjType;
		/// <summary>
		/// Stays null until it is loaded or assigned; SaveToTag requires it.
		/// </summary>
		protected internal SBAlgorithmIdentifier.TElAlgorithmIdentifier FDigestAlg;
		protected internal byte[] FObjDigest;


		public TElACObjectDigestInfo() : base()
		{
			FDigestedObjType = TSBDigestedObjectType.dotUnknown;
			FObjDigest = SBUtils.__Global.EmptyArray();
		}

		public override void Destroy()
		{
			object obj;
			obj = FDigestAlg;
			SBUtils.__Global.FreeAndNil(ref obj);
			FDigestAlg = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)obj;
			SBUtils.__Global.ReleaseArray(ref FObjDigest);
			base.Destroy();
		}

		public void LoadFromTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			SBASN1Tree.TElASN1SimpleTag SimpleTag;
			SBASN1Tree.TElASN1ConstrainedTag ConstrainedTag;
			int AsInteger;
			// Only the first three fields are read, so extra trailing fields are ignored. The
			// outer tag's own type is not checked here.
			if (Tag.Count < 3)
			{
				throw new EElAttrCertificateError(__Global.SB_ATTRCER_ERROR_WRONG_FORMAT, "Wrong attribute certificate format");
			}
			SimpleTag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(0));
			// Tag 10 is ENUMERATED.
			if ( !SimpleTag.CheckType(10, false) )
			{
				throw new EElAttrCertificateError(__Global.SB_ATTRCER_ERROR_WRONG_FORMAT, "Wrong attribute certificate format");
			}
			AsInteger = SBASN1Tree.__Global.ASN1ReadInteger(SimpleTag);
			switch ( AsInteger )
			{
				case 0:
					FDigestedObjType = TSBDigestedObjectType.dotPublicKey;
					break;
				case 1:
					FDigestedObjType = TSBDigestedObjectType.dotPublicKeyCert;
					break;
				default:
					throw new EElAttrCertificateError(__Global.SB_ATTRCER_ERROR_WRONG_FORMAT, "Wrong attribute certificate format");
			}
			ConstrainedTag = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(1));
			FDigestAlg = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateFromTag(ConstrainedTag);
			SimpleTag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(2));
			// Tag 3 is BIT STRING. ACReadBitString receives the raw content, so it decodes the
			// bit-string framing itself.
			if (!SimpleTag.CheckType(3, false))
			{
				throw new EElAttrCertificateError(__Global.SB_ATTRCER_ERROR_WRONG_FORMAT, "Wrong attribute certificate format");
			}
			FObjDigest = SBAttrCert.__Global.ACReadBitString(SimpleTag.Content);
		}

		public void SaveToTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			SBASN1Tree.TElASN1SimpleTag SimpleTag;
			SBASN1Tree.TElASN1ConstrainedTag ConstrainedTag;
			Tag.TagId = 48;
			SimpleTag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(Tag.AddField(false)));
			SimpleTag.TagId = 10;
			// Maps the type back to 0 or 1, the reverse of LoadFromTag.
			switch ( FDigestedObjType )
			{
				case TSBDigestedObjectType.dotPublicKey:
					SimpleTag.Content = SBUtils.__Global.GetByteArrayFromByte(0);
					break;
				case TSBDigestedObjectType.dotPublicKeyCert:
					SimpleTag.Content = SBUtils.__Global.GetByteArrayFromByte(1);
					break;
				default:
					throw new EElAttrCertificateError(__Global.SB_ATTRCER_ERROR_WRONG_FIELD, "Wrong certificate field value");
			}
			// This check runs after the first field has been added, so on this error Tag already
			// holds a partial child.
			if (FDigestAlg == null)
			{
				throw new EElAttrCertificateError(__Global.SB_ATTRCER_ERROR_FIELD_MISSING, "Mandatory certificate field is missing");
			}
			ConstrainedTag = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(Tag.AddField(true)));
			FDigestAlg.SaveToTag(ConstrainedTag);
			SimpleTag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(Tag.AddField(false)));
			SimpleTag.TagId = 3;
			SimpleTag.Content = SBAttrCert.__Global.ACWriteBitString(FObjDigest);
		}

		public TSBDigestedObjectType DigestedObjType
		{
			get
			{
				return FDigestedObjType;
			}
			set
			{
				FDigestedObjType = value;
			}
		}

		/// <summary>
		/// Exposes the held identifier; Destroy frees whichever one is held at that time.
		/// </summary>
		public SBAlgorithmIdentifier.TElAlgorithmIdentifier DigestAlg
		{
			get
			{
				return FDigestAlg;
			}
			set
			{
				FDigestAlg = value;
			}
		}

		public byte[] ObjDigest
		{
			get
			{
				return FObjDigest;
			}
			set
			{
				FObjDigest = value;
			}
		}
	}
}
