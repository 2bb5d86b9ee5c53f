/*
 * Defines three kinds of element stored inside a key container file. Each one maps its state to
 * and from an ASN.1 SEQUENCE through LoadElementData and SaveElementData: a key (type number,
 * algorithm identifier, raw value, attributes), a typed object (type bytes, data bytes,
 * attributes) and a bare attribute set. Each overrides CreateElement to build a new instance of
 * its own class with the same provider and owner. Each also overrides Reset, Assign and Destroy to
 * clear, copy or release its own fields around the base class's work. The Value, ObjectType and
 * ObjectData setters clone their input, while AlgorithmOID stores the array as given and all
 * getters return the stored array.
 */
using System;
using System.Runtime.InteropServices;

using SBAES;
using SBASN1;
using SBASN1Tree;
using SBBlowfish;
using SBConstants;
using SBCryptoProv;
using SBDES;
using SBDSA;
using SBHMAC;
using SBMD;
using SBPEM;
using SBPKCS5;
using SBRC2;
using SBRC4;
using SBRDN;
using SBRSA;
using SBSymmetricCrypto;
using SBTwofish;
using SBUtils;
using TypInfo = System.Type;
using TypeInfo = System.Type;

#pragma warning disable 1591 // disable the xml-doc warnings

#pragma warning disable 1691

namespace SBCryptoProvBuiltIn
{
	[ComVisible(true)]
	public class TElBuiltInCryptoKeyContainerFileEncapsulatedKey : TElBuiltInCryptoKeyContainerFileEncapsulatedElement
	{
		/// <summary>
		/// Key type number written as an ASN.1 INTEGER; the object context treats 1, 2 and 3 as
		/// asymmetric keys and 4 as symmetric.
		/// </summary>
		protected internal int FKeyType;

		/// <summary>
		/// Algorithm constant, 32767 after Reset; changing it through Algorithm empties
		/// FAlgorithmOID so that saving derives the OID from this value.
		/// </summary>
		protected internal int FAlgorithm;

		/// <summary>
		/// When non-empty, this takes precedence over FAlgorithm in SaveElementData.
		/// </summary>
		protected internal byte[] FAlgorithmOID;

		protected internal byte[] FValue;

		protected internal override void LoadElementData(TElASN1ConstrainedTag Tag)
		{
			byte[] FReadAlgorithmOID;
			byte[] FReadAlgorithmParams;
			// Expects exactly four fields in order: INTEGER key type, SEQUENCE
			// AlgorithmIdentifier, OCTET STRING key value, SEQUENCE attributes. Any other shape,
			// including a primitive tag, raises the format error before a field is changed.
			if (!Tag.IsConstrained || (Tag.Count != 4) || !Tag.GetField(0).CheckType((byte)(2), false) || !Tag.GetField(1).CheckType((byte)(48), true) || !Tag.GetField(2).CheckType((byte)(4), false) || !Tag.GetField(3).CheckType((byte)(48), true))
			{
				throw new EElBuiltInCryptoKeyContainerFileError((int)(88127), ((String)(@"Unsupported element format")));
			}
			FKeyType = SBASN1Tree.__Global.ASN1ReadInteger(((TElASN1SimpleTag)(Tag.GetField(0))));
			FReadAlgorithmOID = null;
			FReadAlgorithmParams = null;
			// Any nonzero result counts as a format error; only the OID is kept and the parameters
			// read here are dropped.
			if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(Tag.GetField(1), ref FReadAlgorithmOID, ref FReadAlgorithmParams  , false) != (Int32)(0))
			{
				throw new EElBuiltInCryptoKeyContainerFileError((int)(88127), ((String)(@"Unsupported element format")));
			}
			FAlgorithmOID = SBUtils.__Global.CloneArray(FReadAlgorithmOID);
			// Looked up from the same OID, so FAlgorithm and FAlgorithmOID agree right after
			// loading.
			FAlgorithm = SBConstants.__Global.GetAlgorithmByOID(FReadAlgorithmOID, true);
			// Stores the tag's content array directly rather than going through SetValue.
			FValue = ((TElASN1SimpleTag)(Tag.GetField(2))).Content;
			FAttributes.LoadFromTag(((TElASN1ConstrainedTag)(Tag.GetField(3))), false);
		}

		protected internal override void SaveElementData(TElASN1ConstrainedTag Tag)
		{
			TElASN1SimpleTag V1;
			TElASN1ConstrainedTag V2;
			byte[] AlgOID;

			// Rebuilds the tag from scratch as a SEQUENCE in the four-field layout LoadElementData
			// checks, so a saved key loads back.
			Tag.Clear();
			Tag.TagId = (Byte)(48);
			V1 = ((TElASN1SimpleTag)(((TElASN1CustomTag)(Tag.GetField(Tag.AddField(false))))));
			V1.TagId = (Byte)(2);
			SBASN1Tree.__Global.ASN1WriteInteger(V1, FKeyType);
			V2 = ((TElASN1ConstrainedTag)(((TElASN1CustomTag)(Tag.GetField(Tag.AddField(true))))));
			V2.TagId = (Byte)(48);
			// OID choice: the stored OID if it is non-empty, else the one mapped from FAlgorithm,
			// else the null-algorithm OID. For example, after Algorithm is set to a new value the
			// stored OID is empty, so GetOIDByAlgorithm supplies it, and if that also yields
			// nothing the AlgorithmIdentifier still gets a non-empty OID.
			if ((FAlgorithmOID != null) && (FAlgorithmOID.Length > (Int32)(0)))
			{
				AlgOID = SBUtils.__Global.CloneArray(FAlgorithmOID);
			}
			else
			{
				AlgOID = SBConstants.__Global.GetOIDByAlgorithm(FAlgorithm);
			}
			if ((AlgOID == null) || (AlgOID.Length == (Int32)(0)))
			{
				AlgOID = (byte[])(SBConstants.__Global.SB_OID_ELDOS_ALGS_NULL);
			}
			// Parameters are always written empty, so any parameters present in loaded data are
			// not reproduced.
			SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(V2, AlgOID, SBUtils.__Global.EmptyArray() , (Int32)(0), true);
			V1 = ((TElASN1SimpleTag)(((TElASN1CustomTag)(Tag.GetField(Tag.AddField(false))))));
			V1.TagId = (Byte)(4);
			V1.Content = FValue;
			V2 = ((TElASN1ConstrainedTag)(((TElASN1CustomTag)(Tag.GetField(Tag.AddField(true))))));
			V2.TagId = (Byte)(48);
			FAttributes.SaveToTag(V2);
		}

		protected internal void SetValue(byte[] Value)
		{
			FValue = SBUtils.__Global.CloneArray(Value);
		}

		protected internal override TElBuiltInCryptoKeyContainerFileEncapsulatedElement CreateElement()
		{
			return new TElBuiltInCryptoKeyContainerFileEncapsulatedKey(FCryptoProvider, FOwner);
		}

		public TElBuiltInCryptoKeyContainerFileEncapsulatedKey(TElCustomCryptoProvider CryptoProv, TElBuiltInCryptoKeyContainerFile Owner) : base(CryptoProv, Owner)
		{
			Reset();
		}

		public override void Destroy()
		{
			Reset();
			base.Destroy();
		}

		/// <summary>
		/// Also run by the constructor and by Destroy: key type 0, algorithm 32767, empty OID and a
		/// zero-length value.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			FKeyType = 0;
			FAlgorithm = (Int32)(32767);
			FAlgorithmOID = SBUtils.__Global.EmptyArray();
			SBUtils.__Global.SetLength(ref FValue, 0);
		}

		/// <summary>
		/// Source is cast to the key class, so it must be one; the value is cloned but the OID
		/// array is assigned directly.
		/// </summary>
		public override void Assign(TElBuiltInCryptoKeyContainerFileEncapsulatedElement Source)
		{
			base.Assign(Source);
			FKeyType = (Source as TElBuiltInCryptoKeyContainerFileEncapsulatedKey).FKeyType;
			FAlgorithm = (Source as TElBuiltInCryptoKeyContainerFileEncapsulatedKey).FAlgorithm;
			FAlgorithmOID = (Source as TElBuiltInCryptoKeyContainerFileEncapsulatedKey).FAlgorithmOID;
			FValue = SBUtils.__Global.CloneArray((Source as TElBuiltInCryptoKeyContainerFileEncapsulatedKey).FValue);
		}

		public int KeyType
		{
			get
			{
				return FKeyType;
			}

			set
			{
				FKeyType = value;
			}
		}

		public int Algorithm
		{
			get
			{
				return FAlgorithm;
			}

			set
			{
				// Compared with the old value before storing: only a real change empties the OID,
				// so setting the same algorithm keeps an OID that was loaded from file.
				if (value != FAlgorithm)
				{
					FAlgorithmOID = SBUtils.__Global.EmptyArray();
				}
				FAlgorithm = value;
			}
		}

		public byte[] AlgorithmOID
		{
			get
			{
				return FAlgorithmOID;
			}

			set
			{
				// Does not update FAlgorithm; whatever is set here is what SaveElementData writes
				// when non-empty.
				FAlgorithmOID = value;
			}
		}

		public byte[] Value
		{
			get
			{
				return FValue;
			}

			set
			{
				this.SetValue(value);
			}
		}
	}

	[ComVisible(true)]
	public class TElBuiltInCryptoKeyContainerFileEncapsulatedObject : TElBuiltInCryptoKeyContainerFileEncapsulatedElement
	{
		protected internal byte[] FObjectType;

		protected internal byte[] FObjectData;

		protected internal override void LoadElementData(TElASN1ConstrainedTag Tag)
		{
			// Expects three fields: OCTET STRING type, OCTET STRING data, SEQUENCE attributes.
			if (!Tag.IsConstrained || (Tag.Count != 3) || !Tag.GetField(0).CheckType((byte)(4), false) || !Tag.GetField(1).CheckType((byte)(4), false) || !Tag.GetField(2).CheckType((byte)(48), true))
			{
				throw new EElBuiltInCryptoKeyContainerFileError((int)(88127), ((String)(@"Unsupported element format")));
			}
			FObjectType = ((TElASN1SimpleTag)(Tag.GetField(0))).Content;
			FObjectData = ((TElASN1SimpleTag)(Tag.GetField(1))).Content;
			FAttributes.LoadFromTag(((TElASN1ConstrainedTag)(Tag.GetField(2))), false);
		}

		protected internal override void SaveElementData(TElASN1ConstrainedTag Tag)
		{
			TElASN1SimpleTag V1;
			TElASN1ConstrainedTag V2;

			// Writes the same three-field layout LoadElementData reads.
			Tag.Clear();
			Tag.TagId = (Byte)(48);
			V1 = ((TElASN1SimpleTag)(((TElASN1CustomTag)(Tag.GetField(Tag.AddField(false))))));
			V1.TagId = (Byte)(4);
			V1.Content = FObjectType;
			V1 = ((TElASN1SimpleTag)(((TElASN1CustomTag)(Tag.GetField(Tag.AddField(false))))));
			V1.TagId = (Byte)(4);
			V1.Content = FObjectData;
			V2 = ((TElASN1ConstrainedTag)(((TElASN1CustomTag)(Tag.GetField(Tag.AddField(true))))));
			V2.TagId = (Byte)(48);
			FAttributes.SaveToTag(V2);
		}

		protected internal void SetObjectType(byte[] Buf)
		{
			FObjectType = SBUtils.__Global.CloneArray(Buf);
		}

		protected internal void SetObjectData(byte[] Buf)
		{
			FObjectData = SBUtils.__Global.CloneArray(Buf);
		}

		protected internal override TElBuiltInCryptoKeyContainerFileEncapsulatedElement CreateElement()
		{
			return new TElBuiltInCryptoKeyContainerFileEncapsulatedObject(FCryptoProvider, FOwner);
		}

		public TElBuiltInCryptoKeyContainerFileEncapsulatedObject(TElCustomCryptoProvider CryptoProv, TElBuiltInCryptoKeyContainerFile Owner) : base(CryptoProv, Owner)
		{
			Reset();
		}

		public override void Destroy()
		{
			Reset();
			base.Destroy();
		}

		public override void Reset()
		{
			base.Reset();
			SBUtils.__Global.SetLength(ref FObjectType, 0);
			SBUtils.__Global.SetLength(ref FObjectData, 0);
		}

		public override void Assign(TElBuiltInCryptoKeyContainerFileEncapsulatedElement Source)
		{
			base.Assign(Source);
			FObjectType = SBUtils.__Global.CloneArray((Source as TElBuiltInCryptoKeyContainerFileEncapsulatedObject).FObjectType);
			FObjectData = SBUtils.__Global.CloneArray((Source as TElBuiltInCryptoKeyContainerFileEncapsulatedObject).FObjectData);
		}

		public bool IsCertificateObject()
		{
			// Exact byte comparison of the stored type with the certificate type constant;
			// IsDataObject does the same with the data constant.
			return SBUtils.__Global.CompareContent(FObjectType, SBCryptoProv.__Global.SB_OBJTYPE_X509CERTIFICATE);
		}

		public bool IsDataObject()
		{
			return SBUtils.__Global.CompareContent(FObjectType, SBCryptoProv.__Global.SB_OBJTYPE_DATA);
		}

		public byte[] ObjectType
		{
			get
			{
				return FObjectType;
			}

			set
			{
				this.SetObjectType(value);
			}
		}

		public byte[] ObjectData
		{
			get
			{
				return FObjectData;
			}

			set
			{
				this.SetObjectData(value);
			}
		}
	}

	[ComVisible(true)]
	public class TElBuiltInCryptoKeyContainerFileEncapsulatedAttribute : TElBuiltInCryptoKeyContainerFileEncapsulatedElement
	{
		protected internal override void LoadElementData(TElASN1ConstrainedTag Tag)
		{
			// Only checks that the tag is constructed; the whole tag is the attribute SEQUENCE and
			// its fields are parsed by the attribute set.
			if (!Tag.IsConstrained)
			{
				throw new EElBuiltInCryptoKeyContainerFileError((int)(88127), ((String)(@"Unsupported element format")));
			}
			FAttributes.LoadFromTag(Tag, false);
		}

		protected internal override void SaveElementData(TElASN1ConstrainedTag Tag)
		{
			Tag.Clear();
			Tag.TagId = (Byte)(48);
			FAttributes.SaveToTag(Tag);
		}

		protected internal override TElBuiltInCryptoKeyContainerFileEncapsulatedElement CreateElement()
		{
			return new TElBuiltInCryptoKeyContainerFileEncapsulatedAttribute(FCryptoProvider, FOwner);
		}

		public TElBuiltInCryptoKeyContainerFileEncapsulatedAttribute(TElCustomCryptoProvider CryptoProv, TElBuiltInCryptoKeyContainerFile Owner) : base(CryptoProv, Owner)
		{
			// Created before Reset, which clears it; Destroy frees it only after its own Reset.
			FAttributes = new TElRelativeDistinguishedName();
			Reset();
		}

		public override void Destroy()
		{
			Reset();
			object tmp1 = FAttributes;
			SBUtils.__Global.FreeAndNil(ref tmp1);
			FAttributes = ((TElRelativeDistinguishedName)(tmp1));
			base.Destroy();
		}

		public override void Reset()
		{
			base.Reset();
			FAttributes.Clear();
		}

		public override void Assign(TElBuiltInCryptoKeyContainerFileEncapsulatedElement Source)
		{
			base.Assign(Source);
			// FAttributes is declared on the base class, so this copies attributes from any
			// element kind.
			FAttributes.Assign(Source.FAttributes);
		}
	}
}
