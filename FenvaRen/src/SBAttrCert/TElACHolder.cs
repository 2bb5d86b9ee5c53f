using System;

using SBASN1;
using SBASN1Tree;
using SBX509Ext;
using SBX509;
using SBUtils;
using static SBUtils.__Global;

namespace SBAttrCert
{
	/// <summary>
	/// A class that encapsulates a holder object in Attribute Certificate.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElACHolder : TSBDisposableBase
	{
		/// <summary>
		/// Certification authority issuer object.
		/// </summary>
		protected internal TElACIssuerSerial FBaseCertID;
		/// <summary>
		/// Name.
		/// </summary>
		protected internal TElGeneralNames FEntityName;
		/// <summary>
		/// Digest of holder object.
		/// </summary>
		protected internal TElACObjectDigestInfo FObjectDigestInfo;

		
		/// <summary>
		/// All three parts start null; only the ones that are set are written by SaveToTag.
		/// </summary>
		public TElACHolder()
		{
		}
		
		public override void Destroy()
		{
			object obj = FBaseCertID;
			FreeAndNil(ref obj);
			FBaseCertID = null;
			obj = FEntityName;
			FreeAndNil(ref obj);
			FEntityName = null;
			obj = FObjectDigestInfo;
			FreeAndNil(ref obj);
			FObjectDigestInfo = null;
			base.Destroy();
		}
		
		/// <summary>
		/// Loads the certificate instance from ASN1 object.
		/// </summary>
		///<param name="Tag">
		/// ASN1 object to load object instance from.
		///</param>
		public void LoadFromTag(TElASN1ConstrainedTag Tag)
		{
			// Parts are told apart by context tag: 160 plus 0, 1 or 2; any other tag rejects the
			// whole holder.
			for (int i = 0; i <= Tag.Count - 1; i++)
			{
				TElASN1ConstrainedTag tmpTag = (TElASN1ConstrainedTag)Tag.GetField(i);
				switch (tmpTag.TagId - 160)
				{
					case 0 :
						// A repeated tag replaces the field without freeing the object loaded
						// before it.
						FBaseCertID = new TElACIssuerSerial();
						try
						{
							FBaseCertID.LoadFromTag(tmpTag);
						}
						catch(Exception)
						{
							// The partly loaded object is freed and the field reset to null, so
							// Destroy does not free it again.
							object obj = FBaseCertID;
							FreeAndNil(ref obj);
							FBaseCertID = null;
							throw;
						}
						break;
					case 1 :
						FEntityName = new TElGeneralNames();
						try
						{
							FEntityName.LoadFromTag(tmpTag, false);
						}
						catch(Exception)
						{
							object obj = FEntityName;
							FreeAndNil(ref obj);
							FEntityName = null;
							throw;
						}
						break;
					case 2 :
						FObjectDigestInfo = new TElACObjectDigestInfo();
						try
						{
							FObjectDigestInfo.LoadFromTag(tmpTag);
						}
						catch(Exception)
						{
							object obj = FObjectDigestInfo;
							FreeAndNil(ref obj);
							FObjectDigestInfo = null;
							throw;
						}
						break;
					default :
						throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
				}
			}
		}
		
		/// <summary>
		/// Saves the certificate instance to ASN1 object.
		/// </summary>
		///<param name="Tag">
		/// ASN1 object to save object instance to.
		///</param>
		public void SaveToTag(TElASN1ConstrainedTag Tag)
		{
			// 48 is a SEQUENCE; each part present gets its own context tag, 160 to 162, set after
			// the part writes itself because SaveToTag sets its own tag id.
			Tag.TagId = 48;
			TElASN1ConstrainedTag tmpTag;
			if (FBaseCertID != null)
			{
				tmpTag = (TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
				FBaseCertID.SaveToTag(tmpTag);
				tmpTag.TagId = 160;
			}
			if (FEntityName != null)
			{
				tmpTag = (TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
				FEntityName.SaveToTag(tmpTag);
				tmpTag.TagId = 161;
			}
			if (FObjectDigestInfo != null)
			{
				tmpTag = (TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
				FObjectDigestInfo.SaveToTag(tmpTag);
				tmpTag.TagId = 162;
			}
		}

		/// <summary>
		/// Certification authority issuer object.
		/// </summary>
		public TElACIssuerSerial BaseCertID
		{
			get
			{
				return FBaseCertID;
			}
			set
			{
				// The holder frees whatever object it holds on Destroy, and assigning here does
				// not free the previous one.
				FBaseCertID = value;
			}
		}
		
		/// <summary>
		/// Name.
		/// </summary>
		public TElGeneralNames EntityName
		{
			get
			{
				return FEntityName;
			}
			set
			{
				FEntityName = value;
			}
		}

		/// <summary>
		/// Digest of holder object.
		/// </summary>
		public TElACObjectDigestInfo ObjectDigestInfo
		{
			get
			{
				return FObjectDigestInfo;
			}
			set
			{
				FObjectDigestInfo = value;
			}
		}
	}
}
