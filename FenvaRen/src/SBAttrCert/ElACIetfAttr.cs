/*
 * Wraps an attribute whose content is a single IetfAttrSyntax value, with two subclasses that only
 * set the attribute type OID. Loading lets the base class read the encoded values and then decodes
 * the first one into FValue. Saving re-encodes FValue into FValues before handing off to the base
 * save.
 */
using SBASN1;
using SBASN1Tree;
using SBUtils;
using SBX509;
using static SBUtils.__Global;

namespace SBAttrCert
{
	//**************************************************************************
	//  TElACIetfAttrSyntaxBasedAttribute
	//**************************************************************************
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElACIetfAttrSyntaxBasedAttribute : TElACAttribute
	{
		/// <summary>
		/// Created in the constructor and owned by this object, so the Value getter returns the
		/// same instance until Destroy frees it.
		/// </summary>
		protected internal TElACIetfAttrSyntax FValue;
		
		public TElACIetfAttrSyntaxBasedAttribute() : base()
		{
			FValue = new TElACIetfAttrSyntax();
		}
		
		public override void Destroy()
		{
			object obj = FValue;
			FreeAndNil(ref obj);
			FValue = null;
			base.Destroy();
		}
		
		public override void LoadFromTag(TElASN1ConstrainedTag Tag)
		{
			base.LoadFromTag(Tag);
			// More than one encoded value is rejected with error 37377, because this attribute
			// holds a single IetfAttrSyntax.
			if (FValues.Count > 1)
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");

			TElASN1ConstrainedTag tmpTag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				byte[] tmp = FValues[0];
				if (!tmpTag.LoadFromBuffer(tmp, 0, ((tmp != null) ? tmp.Length: 0)) || (tmpTag.Count == 0))
					throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
				// Only the first field of the parsed value is decoded; any further fields are not
				// read.
				FValue.LoadFromTag((TElASN1ConstrainedTag)tmpTag.GetField(0));
			}
			finally
			{
				object obj = tmpTag;
				FreeAndNil(ref obj);
			}
		}
		
		public override void SaveToTag(TElASN1ConstrainedTag Tag)
		{
			byte[] tmp = null;
			TElASN1ConstrainedTag tmpTag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				FValue.SaveToTag(tmpTag);
				int i = 0;
				// The first call, made with no buffer, sets i to the needed length; the buffer is
				// sized to i and then written by the second call.
				tmpTag.SaveToBuffer(ref tmp, 0, ref i);
				SetLength(ref tmp, i);
				tmpTag.SaveToBuffer(ref tmp, 0, ref i);
				SetLength(ref tmp, i);
				// FValues is cleared first so that each save leaves exactly one encoded value
				// for the base class to write.
				FValues.Clear();
				FValues.Add(tmp);
			}
			finally
			{
				object obj = tmpTag;
				FreeAndNil(ref obj);
			}
			// Runs only after FValues holds the fresh encoding, so the base save sees the current
			// contents of FValue.
			base.SaveToTag(Tag);
		}

		public TElACIetfAttrSyntax Value
		{
			get
			{
				return FValue;
			}
		}
	}


	//**************************************************************************
	//  TElACChargingIdentityAttribute
	//**************************************************************************
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElACChargingIdentityAttribute : TElACIetfAttrSyntaxBasedAttribute
	{
		public TElACChargingIdentityAttribute() : base()
		{
			// Only the type OID differs from the base class; loading and saving are inherited
			// unchanged.
			FType = __Global.SB_OID_AC_CHARGING_IDENTITY;
		}
	}


	//**************************************************************************
	//  TElACGroupAttribute
	//**************************************************************************
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElACGroupAttribute : TElACIetfAttrSyntaxBasedAttribute
	{
		public TElACGroupAttribute() : base()
		{
			// Same as the charging-identity class apart from the group OID.
			FType = __Global.SB_OID_AC_GROUP;
		}
	}
}
