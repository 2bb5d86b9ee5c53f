using SBASN1Tree;
using SBUtils;
using static SBUtils.__Global;

namespace SBAttrCert
{
	/// <summary>
	/// A class that represents the validity period of an attribute certificate.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElACValidityPeriod : TSBDisposableBase
	{
		/// <summary>
		/// The instance of "not before time" field.
		/// </summary>
		protected internal System.DateTime FNotBeforeTime;
		/// <summary>
		/// The instance of "not after time" field.
		/// </summary>
		protected internal System.DateTime FNotAfterTime;

		/// <summary>
		/// The default period runs from now (UTC) to ten minutes later.
		/// </summary>
		public TElACValidityPeriod() : base()
		{
			FNotBeforeTime = UTCNow();
			FNotAfterTime = DateTimeAddMinutes(FNotBeforeTime, 10);
		}
		
		public override void Destroy()
		{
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
			// Exactly two GeneralizedTime values (tag 24) inside a SEQUENCE (tag 48) are accepted;
			// any other shape or count throws.
			if (!Tag.CheckType(48, true))
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			if (Tag.Count != 2)
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");

			TElASN1SimpleTag tmpTag = (TElASN1SimpleTag)Tag.GetField(0);
			if (!tmpTag.CheckType(24, false))
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			FNotBeforeTime = GeneralizedTimeToDateTime(StringOfBytes(tmpTag.Content));

			tmpTag = (TElASN1SimpleTag)Tag.GetField(1);
			if (!tmpTag.CheckType(24, false))
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			FNotAfterTime = GeneralizedTimeToDateTime(StringOfBytes(tmpTag.Content));
		}
		
		/// <summary>
		/// Saves the certificate instance to ASN1 object.
		/// </summary>
		///<param name="Tag">
		/// ASN1 object to save object instance to.
		///</param>
		public void SaveToTag(TElASN1ConstrainedTag Tag)
		{
			// Both times are written as GeneralizedTime; no check is made that NotBeforeTime is
			// earlier than NotAfterTime.
			Tag.TagId = 48;

			TElASN1SimpleTag tmpTag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
			tmpTag.TagId = 24;
			tmpTag.Content = BytesOfString(DateTimeToGeneralizedTime(FNotBeforeTime));

			tmpTag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
			tmpTag.TagId = 24;
			tmpTag.Content = BytesOfString(DateTimeToGeneralizedTime(FNotAfterTime));
		}

		/// <summary>
		/// The instance of "not before time" field.
		/// </summary>
		public System.DateTime NotBeforeTime
		{
			get
			{
				return FNotBeforeTime;
			}
			set
			{
				FNotBeforeTime = value;
			}
		}
		
		/// <summary>
		/// The instance of "not after time" field.
		/// </summary>
		public System.DateTime NotAfterTime
		{
			get
			{
				return FNotAfterTime;
			}
			set
			{
				FNotAfterTime = value;
			}
		}
	}
}
