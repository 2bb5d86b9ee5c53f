using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;

namespace SBJWCrypto
{
	/// <summary>
	/// Contains the claims of the JSON Web Token.
	/// </summary>
	[System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
	[System.Serializable]
	[System.Runtime.InteropServices.ComVisible(true)]
	public class TElJWTokenClaims
	{
		protected internal TElJWToken FToken;
		protected internal bool FAudience;
		protected internal bool FIssuer;
		protected internal bool FSubject;
		
		/// <summary>
		/// Claims are always created for one owning token and keep that reference, since every
		/// setter calls back into it.
		/// </summary>
		protected internal TElJWTokenClaims(TElJWToken Token) { 
			FToken = Token; }
		
		/// <summary>
		/// FToken must be non-null here; Update runs on every assignment, even when the value is
		/// unchanged.
		/// </summary>
		protected internal void SetAudience(bool Value)
		{
			// The field is written before Update so the token sees the new switch when it
			// refreshes.
			FAudience = Value;
			FToken.Update();
		}

		
		protected internal void SetIssuer(bool Value)
		{
			FIssuer = Value;
			FToken.Update();
		}

		
		protected internal void SetSubject(bool Value)
		{
			FSubject = Value;
			FToken.Update();
		}

		/// <summary>
		/// [Configuration] If this property is true, generator fills "aud" header field, validator requires this header field and validates it.
		/// </summary>
		[DefaultValue(false)]
		public bool Audience
		{
			get { return FAudience;}
			set	{ SetAudience(value);}
		}

		/// <summary>
		/// [Configuration] If this property is true, generator fills "iss" header field, validator requires this header field and validates it
		/// </summary>
		[DefaultValue(false)]
		public bool Issuer
		{
			get { return FIssuer;}
			set	{ SetIssuer(value);}
		}

		/// <summary>
		/// [Configuration] If this property is true, generator fills "sub" header field, validator requires this header field and validates it.
		/// </summary>
		[DefaultValue(false)]
		public bool Subject
		{
			get { return FSubject;}
			set	{ SetSubject(value);}
		}	}
}
