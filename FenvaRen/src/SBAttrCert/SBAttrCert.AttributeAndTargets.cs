/*
 * Reads and writes two parts of an attribute certificate as ASN.1 trees: one attribute (an OID
 * type plus a SET of values) and a SEQUENCE of targets. A caller can use ExtractOID to peek at an
 * attribute's type, pass it to CreateInstance to get a subclass for a known OID (or the base class
 * otherwise), and then call LoadFromTag to fill it. Attribute values are kept as whole encodings
 * and written back without adding another header, so loading and saving mirror each other.
 * TElACTargets keeps TElACTarget objects in a list and frees every one of them in Destroy.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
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
using SBWhirlpool;
using SBCryptoProv;
using SBCertValidator;


namespace SBAttrCert
{
	//
	//  TElACAttribute
	//
	[ComVisible(true)]
	public class TElACAttribute : SBUtils.TSBDisposableBase
	{
		/// <summary>
		/// Holds the content bytes of the OBJECT IDENTIFIER tag (the encoded OID body), not a
		/// dotted string.
		/// </summary>
		protected internal byte[] FType;
		/// <summary>
		/// Each entry is the full encoding of one value from the SET, with its own tag and length.
		/// </summary>
		protected internal SBUtils.TElByteArrayList FValues;


		public TElACAttribute() : base()
		{
			FType = SBUtils.__Global.EmptyArray();
			FValues = new SBUtils.TElByteArrayList();
		}

		public override void Destroy()
		{
			object obj;
			obj = FValues;
			SBUtils.__Global.FreeAndNil(ref obj);
			FValues = (SBUtils.TElByteArrayList)obj;
			SBUtils.__Global.ReleaseArray(ref FType);
			base.Destroy();
		}

		/// <summary>
		/// Makes the same checks as the start of LoadFromTag: a constrained tag 48 (SEQUENCE) with
		/// exactly two fields, the first a primitive tag 6 (OBJECT IDENTIFIER). It returns that
		/// OID's content without reading the values, and throws a wrong-format error on any
		/// mismatch.
		/// </summary>
		static public byte[] ExtractOID(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			byte[] result;
			SBASN1Tree.TElASN1SimpleTag SimpleTag;
			if (!Tag.CheckType(48, true))
			{
				throw new EElAttrCertificateError(__Global.SB_ATTRCER_ERROR_WRONG_FORMAT, "Wrong attribute certificate format");
			}
			if (Tag.Count != 2)
			{
				throw new EElAttrCertificateError(__Global.SB_ATTRCER_ERROR_WRONG_FORMAT, "Wrong attribute certificate format");
			}
			SimpleTag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(0));
			if (!SimpleTag.CheckType(6, false))
			{
				throw new EElAttrCertificateError(__Global.SB_ATTRCER_ERROR_WRONG_FORMAT, "Wrong attribute certificate format");
			}
			result = SimpleTag.Content;
			return result;
		}

		/// <summary>
		/// Compares the OID bytes with six known OIDs. Any other OID gives a plain TElACAttribute,
		/// so this step never fails. The returned object is empty until LoadFromTag is called.
		/// </summary>
		static public TElACAttribute CreateInstance(byte[] OID)
		{
			TElACAttribute result;
			if (SBUtils.__Global.CompareContent(OID, __Global.SB_OID_AC_AUTHENTICATION_INFO))
			{
				result = new TElACAuthenticationInfoAttribute();
			}
			else
			{
				if (SBUtils.__Global.CompareContent(OID, __Global.SB_OID_AC_ACCESS_IDENTITY))
				{
					result = new TElACAccessIndentityAttribute();
				}
				else
				{
					if (SBUtils.__Global.CompareContent(OID, __Global.SB_OID_AC_CHARGING_IDENTITY))
					{
						result = new TElACChargingIdentityAttribute();
					}
					else
					{
						if (SBUtils.__Global.CompareContent(OID, __Global.SB_OID_AC_GROUP))
						{
							result = new TElACGroupAttribute();
						}
						else
						{
							if (SBUtils.__Global.CompareContent(OID, __Global.SB_OID_AC_AT_ROLE))
							{
								result = new TElACRoleAttribute();
							}
							else
							{
								if (SBUtils.__Global.CompareContent(OID, __Global.SB_OID_AC_AT_CLEARANCE))
								{
									result = new TElACClearanceAttribute() ;
								}
								else
								{
									result = new TElACAttribute();
								}
							}
						}
					}
				}
			}
			return result;
		}

		public virtual void LoadFromTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			byte[] Temp;
			SBASN1Tree.TElASN1SimpleTag SimpleTag;
			SBASN1Tree.TElASN1ConstrainedTag ConstrainedTag;
			int I;
			int Pos;
			Temp = null;
			if (!Tag.CheckType(48, true))
			{
				throw new EElAttrCertificateError(__Global.SB_ATTRCER_ERROR_WRONG_FORMAT, "Wrong attribute certificate format");
			}
			if (Tag.Count != 2)
			{
				throw new EElAttrCertificateError(__Global.SB_ATTRCER_ERROR_WRONG_FORMAT, "Wrong attribute certificate format");
			}
			SimpleTag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(0));
			if (!SimpleTag.CheckType(6, false))
			{
				throw new EElAttrCertificateError(__Global.SB_ATTRCER_ERROR_WRONG_FORMAT, "Wrong attribute certificate format");
			}
			FType = SimpleTag.Content;
			ConstrainedTag = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(1));
			// Tag 49 is SET. An empty set is rejected, which also stops the do-while below from
			// reading field 0 of an empty set.
			if (ConstrainedTag.TagId != 49 || ConstrainedTag.Count == 0)
			{
				throw new EElAttrCertificateError(__Global.SB_ATTRCER_ERROR_WRONG_FORMAT, "Wrong attribute certificate format");
			}
			I = 0;
			do
			{
				SimpleTag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(ConstrainedTag.GetField(I));
				Pos = 0;
				// The first pass, with Pos at 0, sets Pos to the needed length. Temp is then sized
				// to Pos, and the second pass writes the encoding into it.
				SimpleTag.SaveToBuffer(ref Temp, 0, ref Pos);
				SBUtils.__Global.SetLength(ref Temp, Pos);
				SimpleTag.SaveToBuffer(ref Temp, 0, ref Pos);
				SBUtils.__Global.SetLength(ref Temp, Pos);
				FValues.Add(Temp);
				I++;
			}
			while (I != ConstrainedTag.Count);
		}

		public virtual void SaveToTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			SBASN1Tree.TElASN1SimpleTag SimpleTag;
			SBASN1Tree.TElASN1ConstrainedTag ConstrainedTag;
			int I;
			// At least one value is required, which matches LoadFromTag's rule against an empty
			// SET. The do-while below relies on this.
			if (FValues.Count == 0)
			{
				throw new EElAttrCertificateError(__Global.SB_ATTRCER_ERROR_FIELD_MISSING, "Mandatory certificate field is missing");
			}
			Tag.TagId = 48;
			SimpleTag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(Tag.AddField(false)));
			SimpleTag.TagId = 6;
			SimpleTag.Content = FType;
			ConstrainedTag = SBASN1Tree.TElASN1CustomTag.AsConstrainedTag(Tag.GetField(Tag.AddField(true)));
			ConstrainedTag.TagId = 49;
			I = 0;
			do
			{
				SimpleTag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(ConstrainedTag.GetField(ConstrainedTag.AddField(false)));
				// The stored bytes already include their own tag and length, so writing another
				// header would wrap each value twice.
				SimpleTag.WriteHeader = false;
				SimpleTag.Content = FValues[I];
				I++;
			}
			while (I != FValues.Count);
		}

		public byte[] AType
		{
			get
			{
				return FType;
			}
			set
			{
				FType = value;
			}
		}

		public SBUtils.TElByteArrayList Values
		{
			get
			{
				return FValues;
			}
		}

	}


	//
	//  TElACTargets
	//
	[ComVisible(true)]
	public class TElACTargets : SBUtils.TSBDisposableBase
	{
		/// <summary>
		/// Holds TElACTarget objects; Destroy frees each one.
		/// </summary>
		protected internal ArrayList FList;

		/// <summary>
		/// An out-of-range index returns null instead of throwing.
		/// </summary>
		protected internal TElACTarget GetTarget(int Index)
		{
			TElACTarget result;
			if (Index >= 0 && Index < FList.Count)
			{
				result = FList[Index] as TElACTarget;
			}
			else
			{
				result = null;
			}
			return result;
		}

		protected internal int GetTargetCount()
		{
			return FList.Count;
		}


		public TElACTargets() : base()
		{
			FList = new ArrayList();
		}

		/// <summary>
		/// Frees each target first and then the list itself.
		/// </summary>
		public override void Destroy()
		{
			object o;
			int i;
			object tempObj;
			i = FList.Count - 1;
			int i_ = 0;
			if (i >= 0)
			{
				i++;
				do
				{
					o = FList[i_];
					tempObj = o;
					SBUtils.__Global.FreeAndNil(ref tempObj);
					o = tempObj;
					i_++;
				}
				while (i_ != i);
			}
			tempObj = FList;
			SBUtils.__Global.FreeAndNil(ref tempObj);
			FList = (ArrayList)tempObj;
			base.Destroy();
		}

		/// <summary>
		/// Appends targets to any already in the list instead of replacing them; zero fields leaves
		/// the list unchanged. If a target fails to load, only that half-loaded target is freed and
		/// the exception is rethrown, so targets loaded earlier stay in the list.
		/// </summary>
		public void LoadFromTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			TElACTarget Target;
			int i;
			Target = null;
			if ( !Tag.CheckType(48, true) )
			{
				throw new EElAttrCertificateError(__Global.SB_ATTRCER_ERROR_WRONG_FORMAT, "Wrong attribute certificate format");
			}
			i = Tag.Count - 1;
			int i_ = 0;
			if (i >= 0)
			{
				i++;
				do
				{
					try
					{
						Target = new TElACTarget();
						Target.LoadFromTag((Tag.GetField(i_)));
						FList.Add(Target);
					}
					catch (System.Exception)
					{
						object tempObj;
						tempObj = Target;
						SBUtils.__Global.FreeAndNil(ref tempObj);
						Target = (TElACTarget)tempObj;
						throw;
					}
					i_++;
				}
				while (i_ != i);
			}
		}

		public void SaveToTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			SBASN1Tree.TElASN1SimpleTag NewTag;
			TElACTarget Target;
			int i;
			Tag.TagId = 48;
			i = FList.Count - 1;
			int i_ = 0;
			if (i >= 0)
			{
				i++;
				do
				{
					// Each target gets a new primitive child of the SEQUENCE, in list order.
					NewTag = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(Tag.AddField(false)));
					Target = FList[i_] as TElACTarget;
					Target.SaveToTag(NewTag);
					i_++;
				}
				while (i_ != i);
			}
		}

		/// <summary>
		/// Returns the new index; the list keeps the object, and Destroy frees it.
		/// </summary>
		public int AddTarget(TElACTarget Value)
		{
			return FList.Add(Value);
		}

		/// <summary>
		/// Out-of-range indexes are ignored. This only drops the reference and does not free the
		/// target.
		/// </summary>
		public void RemoveTarget(int Index)
		{
			if (Index >= 0 && Index < FList.Count)
			{
				FList.RemoveAt(Index);
			}
		}

		[IndexerName("Targets")]
		public TElACTarget this[int Index]
		{
			get { return GetTarget(Index); }
		}

		public int TargetCount
		{
			get { return GetTargetCount(); }
		}

	}
}
