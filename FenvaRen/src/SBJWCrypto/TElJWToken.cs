/*
 * Builds and reads the header and claims of a JSON Web Token, keeping typed fields such as
 * audience, issuer, subject, ID and three timestamps mirrored into two owned JSON objects. Every
 * property setter stores its field and calls Update, which writes each field into either the
 * header or the claims object and deletes the same name from the other, so a member lives in at
 * most one place. LoadFromJSON runs the reverse path, filling the fields from supplied objects,
 * and SaveToJSON copies the current objects out. When UseValidity is on, Update recomputes the
 * timestamps from the current time and two minute offsets.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using SBJSON;
using SBUtils;

namespace SBJWCrypto
{
	[ToolboxItem(true)]
	[ComVisible(true)]
	public class TElJWToken : TSBComponentBase
	{
		protected internal string FAudience;
		protected internal string FIssuer;
		protected internal string FSubject;
		protected internal string FID;
		/// <summary>
		/// Local-time values; EmptyDateTime means the claim is absent, and Update removes it rather
		/// than writing it.
		/// </summary>
		protected internal DateTime FExpiration;
		protected internal DateTime FIssuedAt;
		protected internal DateTime FNotBefore;
		/// <summary>
		/// When true, Update overwrites the three timestamps. FValidityBegin and FValidityEnd are
		/// offsets in minutes from now, and fractions are truncated to whole seconds.
		/// </summary>
		protected internal bool FUseValidity;
		protected internal double FValidityBegin;
		protected internal double FValidityEnd;
		/// <summary>
		/// Flags that choose whether aud, iss and sub go in the header instead of the claims.
		/// </summary>
		protected internal TElJWTokenClaims FClaimsInHeader;
		protected internal TElJsonObject FHeader;
		protected internal TElJsonObject FClaims;
		/// <summary>
		/// Produces an unsecured compact form. A clone of the header gets alg forced to none, and
		/// the base64url of the header and claims text are joined by dots with an empty third
		/// segment after the final dot. Working on the clone leaves FHeader unchanged, and the
		/// clone is freed in finally even if encoding throws.
		/// </summary>
		protected internal string GetCompactEncoded()
		{
			TElJsonObject a = (TElJsonObject)FHeader.Clone();
			try
			{
				a.SetStringValue("alg", "none");
				return __Global.Base64UrlEncode(a.GetText()) + "." + __Global.Base64UrlEncode(FClaims.GetText()) + ".";
			}
			finally
			{
				object b = a;
				SBUtils.__Global.FreeAndNil(ref b);
				a = (TElJsonObject)b;
			}
		}

		protected internal bool LoadIsValueInHeader(string ValueName)
		{
			return FHeader.ValueExists(ValueName);
		}

		/// <summary>
		/// Returns the value from the chosen object, or an empty string when it is missing. It also
		/// deletes the same name from the other object, so loading clears duplicates left on the
		/// wrong side.
		/// </summary>
		protected internal string LoadStringValue(string ValueName, bool InHeader)
		{
			string a;
			if (InHeader)
			{
				a = FHeader.GetStringValue(ValueName, SBStrUtils.__Global.EmptyString);
				FClaims.DeleteValue(ValueName);
			}
			else
			{
				a = FClaims.GetStringValue(ValueName, SBStrUtils.__Global.EmptyString);
				FHeader.DeleteValue(ValueName);
			}

			return a;
		}

		/// <summary>
		/// A found value is converted from UTC to local time. A missing one comes back as
		/// EmptyDateTime, left unconverted so IsEmptyDateTime still recognises it.
		/// </summary>
		protected internal DateTime LoadDateTimeValue(string ValueName, bool InHeader)
		{
			DateTime a;
			if (InHeader)
			{
				a = FHeader.GetNumericDateValue(ValueName, SBUtils.__Global.EmptyDateTime());
				FClaims.DeleteValue(ValueName);
			}
			else
			{
				a = FClaims.GetNumericDateValue(ValueName, SBUtils.__Global.EmptyDateTime());
				FHeader.DeleteValue(ValueName);
			}

			if (!SBUtils.__Global.IsEmptyDateTime(a))
			{
				a = SBUtils.__Global.UTCTimeToLocalTime(a);
			}

			return a;
		}

		/// <summary>
		/// An empty Value removes the member instead of writing an empty string. Either way, the
		/// name is deleted from the other object.
		/// </summary>
		protected internal void SaveStringValue(string ValueName, bool InHeader, string Value)
		{
			bool a = SBStrUtils.__Global.StringIsEmpty(Value);
			if (InHeader)
			{
				if (a)
				{
					FHeader.DeleteValue(ValueName);
				}
				else
				{
					FHeader.SetStringValue(ValueName, Value);
				}

				FClaims.DeleteValue(ValueName);
			}
			else
			{
				if (a)
				{
					FClaims.DeleteValue(ValueName);
				}
				else
				{
					FClaims.SetStringValue(ValueName, Value);
				}

				FHeader.DeleteValue(ValueName);
			}
		}

		/// <summary>
		/// Dates are written as UTC numeric dates, which is the inverse of LoadDateTimeValue's
		/// conversion. An empty date removes the member.
		/// </summary>
		protected internal void SaveDateTimeValue(string ValueName, bool InHeader, DateTime Value)
		{
			bool a = SBUtils.__Global.IsEmptyDateTime(Value);
			if (InHeader)
			{
				if (a)
				{
					FHeader.DeleteValue(ValueName);
				}
				else
				{
					FHeader.SetNumericDateValue(ValueName, SBUtils.__Global.LocalTimeToUTCTime(Value));
				}

				FClaims.DeleteValue(ValueName);
			}
			else
			{
				if (a)
				{
					FClaims.DeleteValue(ValueName);
				}
				else
				{
					FClaims.SetNumericDateValue(ValueName, SBUtils.__Global.LocalTimeToUTCTime(Value));
				}

				FHeader.DeleteValue(ValueName);
			}
		}

		/// <summary>
		/// Each setter follows this shape: store the field, then call Update so the JSON objects
		/// never lag behind the properties.
		/// </summary>
		protected internal void SetAudience(string Value)
		{
			TElJWToken a = this;
			FAudience = Value;
			a.Update();
		}

		/// <summary>
		/// While UseValidity is true, the Update call immediately replaces this value with the
		/// computed expiration.
		/// </summary>
		protected internal void SetExpiration(DateTime Value)
		{
			TElJWToken a = this;
			FExpiration = Value;
			a.Update();
		}

		/// <summary>
		/// Copies the three flags into the owned FClaimsInHeader rather than keeping Value, so
		/// Destroy frees only the component's own instance. Update then moves aud, iss and sub to
		/// the side the flags select.
		/// </summary>
		protected internal void SetClaimsInHeader(TElJWTokenClaims Value)
		{
			TElJWToken a = this;
			FClaimsInHeader.FAudience = Value.FAudience;
			FClaimsInHeader.FIssuer = Value.FIssuer;
			FClaimsInHeader.FSubject = Value.FSubject;
			a.Update();
		}

		protected internal void SetID(string Value)
		{
			TElJWToken a = this;
			FID = Value;
			a.Update();
		}

		protected internal void SetIssuedAt(DateTime Value)
		{
			TElJWToken a = this;
			FIssuedAt = Value;
			a.Update();
		}

		protected internal void SetIssuer(string Value)
		{
			TElJWToken a = this;
			FIssuer = Value;
			a.Update();
		}

		protected internal void SetNotBefore(DateTime Value)
		{
			TElJWToken a = this;
			FNotBefore = Value;
			a.Update();
		}

		protected internal void SetSubject(string Value)
		{
			TElJWToken a = this;
			FSubject = Value;
			a.Update();
		}

		protected internal void SetUseValidity(bool Value)
		{
			TElJWToken a = this;
			FUseValidity = Value;
			a.Update();
		}

		protected internal void SetValidityBegin(double Value)
		{
			TElJWToken a = this;
			FValidityBegin = Value;
			a.Update();
		}

		protected internal void SetValidityEnd(double Value)
		{
			TElJWToken a = this;
			FValidityEnd = Value;
			a.Update();
		}

		/// <summary>
		/// The timestamps must be recomputed before the exp, nbf and iat writes. With the defaults
		/// ValidityBegin -1 and ValidityEnd 5 at 12:00:00, IssuedAt becomes 12:00:00, NotBefore
		/// 11:59:00 (-60 s) and Expiration 12:05:00 (300 s). A ValidityEnd of 0.75 gives 45 s. exp,
		/// nbf, iat and jti always go to the claims, and typ is always JWT in the header.
		/// </summary>
		protected internal void Update()
		{
			TElJWToken a = this;
			a.SaveStringValue("aud", FClaimsInHeader.FAudience, FAudience);
			a.SaveStringValue("iss", FClaimsInHeader.FIssuer, FIssuer);
			a.SaveStringValue("sub", FClaimsInHeader.FSubject, FSubject);
			if (FUseValidity)
			{
				FIssuedAt = SBUtils.__Global.DateTimeNow();
				FNotBefore = SBUtils.__Global.DateTimeAddSeconds(FIssuedAt, __Global.DoubleToInteger(FValidityBegin * 60));
				FExpiration = SBUtils.__Global.DateTimeAddSeconds(FIssuedAt, __Global.DoubleToInteger(FValidityEnd * 60));
			}

			a.SaveDateTimeValue("exp", false, FExpiration);
			a.SaveDateTimeValue("nbf", false, FNotBefore);
			a.SaveDateTimeValue("iat", false, FIssuedAt);
			a.SaveStringValue("jti", false, FID);
			a.SaveStringValue("typ", true, "JWT");
		}

		protected internal bool ValidityNotUsed()
		{
			return !FUseValidity;
		}

		/// <summary>
		/// FClaimsInHeader and both JSON objects must exist before the final Update, which reads
		/// the flags and writes into both objects. SortValues false keeps members in insertion
		/// order. Because UseValidity starts true, a new token already carries typ, iat, nbf and
		/// exp.
		/// </summary>
		public TElJWToken()
		{
			var Self = this;
			FAudience = SBStrUtils.__Global.EmptyString;
			FID = SBStrUtils.__Global.EmptyString;
			FIssuer = SBStrUtils.__Global.EmptyString;
			FSubject = SBStrUtils.__Global.EmptyString;
			FClaimsInHeader = new TElJWTokenClaims(this);
			FExpiration = SBUtils.__Global.EmptyDateTime();
			FIssuedAt = SBUtils.__Global.EmptyDateTime();
			FNotBefore = SBUtils.__Global.EmptyDateTime();
			FUseValidity = true;
			FValidityBegin = -1;
			FValidityEnd = 5;
			FHeader = new TElJsonObject();
			FHeader.SortValues = false;
			FClaims = new TElJsonObject();
			FClaims.SortValues = false;
			Self.Update();
		}

		public override void Destroy()
		{
			object a = FHeader;
			SBUtils.__Global.FreeAndNil(ref a);
			FHeader = (TElJsonObject)a;
			a = FClaims;
			SBUtils.__Global.FreeAndNil(ref a);
			FClaims = (TElJsonObject)a;
			SBUtils.__Global.ReleaseString(ref FAudience);
			SBUtils.__Global.ReleaseString(ref FID);
			SBUtils.__Global.ReleaseString(ref FIssuer);
			SBUtils.__Global.ReleaseString(ref FSubject);
			a = FClaimsInHeader;
			SBUtils.__Global.FreeAndNil(ref a);
			FClaimsInHeader = (TElJWTokenClaims)a;
			base.Destroy();
		}

		/// <summary>
		/// True only when now is after NotBefore and before Expiration. It does not call Update, so
		/// the window is the one computed at the last Update.
		/// </summary>
		public bool IsValid()
		{
			DateTime a = SBUtils.__Global.DateTimeNow();
			return SBUtils.__Global.DateTimeAfter(a, FNotBefore) && SBUtils.__Global.DateTimeBefore(a, FExpiration);
		}

		/// <summary>
		/// A null argument clears the corresponding object. The placement flags are read first
		/// because the aud, iss and sub loads use them to pick a side. The closing Update rewrites
		/// the objects from the fields, so with UseValidity on the loaded timestamps are replaced
		/// by fresh ones.
		/// </summary>
		public void LoadFromJSON(TElJsonObject AHeader, TElJsonObject AClaims)
		{
			var Self = this;
			if (AHeader != null)
			{
				FHeader.Assign(AHeader);
			}
			else
			{
				FHeader.Clear();
			}

			if (AClaims != null)
			{
				FClaims.Assign(AClaims);
			}
			else
			{
				FClaims.Clear();
			}

			FClaimsInHeader.FAudience = Self.LoadIsValueInHeader("aud");
			FClaimsInHeader.FIssuer = Self.LoadIsValueInHeader("iss");
			FClaimsInHeader.FSubject = Self.LoadIsValueInHeader("sub");
			FAudience = Self.LoadStringValue("aud", FClaimsInHeader.FAudience);
			FIssuer = Self.LoadStringValue("iss", FClaimsInHeader.FIssuer);
			FSubject = Self.LoadStringValue("sub", FClaimsInHeader.FSubject);
			FExpiration = Self.LoadDateTimeValue("exp", false);
			FIssuedAt = Self.LoadDateTimeValue("iat", false);
			FNotBefore = Self.LoadDateTimeValue("nbf", false);
			FID = Self.LoadStringValue("jti", false);
			Self.Update();
		}

		/// <summary>
		/// Update runs first so the copied objects reflect the current fields. A null target is
		/// skipped.
		/// </summary>
		public void SaveToJSON(TElJsonObject AHeader, TElJsonObject AClaims)
		{
			var Self = this;
			Self.Update();
			if (AHeader != null)
			{
				AHeader.Assign(FHeader);
			}

			if (AClaims != null)
			{
				AClaims.Assign(FClaims);
			}
		}

		/// <summary>
		/// Returns the live object, not a copy. Members that Update manages are rewritten on the
		/// next Update, while other members survive.
		/// </summary>
		[Browsable(false)]
		public TElJsonObject Header
		{
			get
			{
				return FHeader;
			}
		}

		[Browsable(false)]
		public TElJsonObject Claims
		{
			get
			{
				return FClaims;
			}
		}

		[Category("Claims")]
		public string Audience
		{
			get
			{
				return FAudience;
			}
			set
			{
				var Self = this;
				Self.SetAudience(value);
			}
		}

		[Category("Claims")]
		public string Issuer
		{
			get
			{
				return FIssuer;
			}
			set
			{
				var Self = this;
				Self.SetIssuer(value);
			}
		}

		[Category("Claims")]
		public string Subject
		{
			get
			{
				return FSubject;
			}
			set
			{
				var Self = this;
				Self.SetSubject(value);
			}
		}


		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("Claims")]
		public TElJWTokenClaims ClaimsInHeader
		{
			get
			{
				return FClaimsInHeader;
			}
			set
			{
				var Self = this;
				Self.SetClaimsInHeader(value);
			}
		}
		[Category("Claims")]
		public string ID
		{
			get
			{
				return FID;
			}
			set
			{
				var Self = this;
				Self.SetID(value);
			}
		}

		[Category("Validity")]
		public DateTime Expiration
		{
			get
			{
				return FExpiration;
			}
			set
			{
				var Self = this;
				Self.SetExpiration(value);
			}
		}

		[Category("Validity")]
		public DateTime IssuedAt
		{
			get
			{
				return FIssuedAt;
			}
			set
			{
				var Self = this;
				Self.SetIssuedAt(value);
			}
		}

		[Category("Validity")]
		public DateTime NotBefore
		{
			get
			{
				return FNotBefore;
			}
			set
			{
				var Self = this;
				Self.SetNotBefore(value);
			}
		}
		[DefaultValue(true)]
		[Category("Validity")]
		public bool UseValidity
		{
			get
			{
				return FUseValidity;
			}
			set
			{
				var Self = this;
				Self.SetUseValidity(value);
			}
		}

		[Category("Validity")]
		public double ValidityBegin
		{
			get
			{
				return FValidityBegin;
			}
			set
			{
				var Self = this;
				Self.SetValidityBegin(value);
			}
		}

		[Category("Validity")]
		public double ValidityEnd
		{
			get
			{
				return FValidityEnd;
			}
			set
			{
				var Self = this;
				Self.SetValidityEnd(value);
			}
		}
		/// <summary>
		/// Recomputed from the current objects on every read.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string CompactEncoded
		{
			get
			{
				var Self = this;
				return Self.GetCompactEncoded();
			}
		}
	}
}
