using SBASN1Tree;
using SBX509Ext;
using SBUtils;
using static SBUtils.__Global;

namespace SBAttrCert
{
	/// <summary>
	/// A class that encapsulates a issuer object in Attribute Certificate.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElACIssuer : TSBDisposableBase
	{
		/// <summary>
		/// Name of the issuer.
		/// </summary>
		protected internal TElGeneralNames FIssuerName;

		/// <summary>
		/// The name list is created here and owned for the object's lifetime; IssuerName has no
		/// setter, so it cannot be replaced.
		/// </summary>
		public TElACIssuer() : base()
		{
			FIssuerName = new TElGeneralNames();
		}
		
		public override void Destroy()
		{
			object obj = FIssuerName;
			FreeAndNil(ref obj);
			FIssuerName = null;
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
			// The issuer must be context tag 160 wrapping exactly one SEQUENCE that holds the
			// general names.
			if (!Tag.CheckType(160, true))
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			if (Tag.Count != 1)
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");

			TElASN1ConstrainedTag tmpTag = (TElASN1ConstrainedTag)Tag.GetField(0);
			if (!tmpTag.CheckType(48, true))
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			FIssuerName.LoadFromTag(tmpTag, false);
		}
		
		/// <summary>
		/// Saves the certificate instance to ASN1 object.
		/// </summary>
		///<param name="Tag">
		/// ASN1 object to save object instance to.
		///</param>
		public void SaveToTag(TElASN1ConstrainedTag Tag)
		{
			// Mirrors LoadFromTag: tag 160 around one child that receives the names.
			Tag.TagId = 160;
			TElASN1ConstrainedTag tmpTag = (TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
			FIssuerName.SaveToTag(tmpTag);
		}

		/// <summary>
		/// Name of the issuer.
		/// </summary>
		public TElGeneralNames IssuerName
		{
			get
			{
				return FIssuerName;
			}
		}
	}
}
