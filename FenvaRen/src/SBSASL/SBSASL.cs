/*
 * Implements the client side of several SASL authentication mechanisms. CreateSASLClient compares
 * a mechanism name case-insensitively against the supported names and returns the matching client,
 * or null. Every client inherits from TElSASLClient a name=value list, in which names are stored
 * lowercased and the properties UserName, Password and AuthID are kept. The caller passes each
 * server challenge to ProcessChallenge and sends back the Response bytes. Each subclass tracks its
 * progress in a step counter or flag, and Complete reports when the exchange needs no more rounds.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Collections.Generic;

using SBUtils;
using SBStringList;
using SBStrUtils;
using SBTypes;

namespace SBSASL
{
	[ComVisible(true)]
	public class __Global
	{
		public const string SB_SASL_MECHANISM_PLAIN = "PLAIN";
		public const string SB_SASL_MECHANISM_LOGIN = "LOGIN";
		public const string SB_SASL_MECHANISM_CRAM_MD5 = "CRAM-MD5";
		public const string SB_SASL_MECHANISM_EXTERNAL = "EXTERNAL";
		public const string SB_SASL_MECHANISM_ANONYMOUS = "ANONYMOUS";
		public const string SB_SASL_MECHANISM_DIGEST_MD5 = "DIGEST-MD5";
		public const string SB_SASL_MECHANISM_NTLM = "NTLM";
		public const string SB_SASL_MECHANISM_GSSAPI = "GSSAPI";
		public const string SB_SASL_MECHANISM_XOAUTH2 = "XOAUTH2";
		/// <summary>
		/// Each error code below is SB_SASL_ERROR_BASE plus a consecutive offset, so SASL errors
		/// stay in one numeric block.
		/// </summary>
		public const int SB_SASL_ERROR_BASE = 0x0000BA50;
		public const int SB_SASL_CRAM_ERROR_EMPTY_CHALLENGE = (0x0000BA50 + 1);
		public const int SB_SASL_CRAM_ERROR_INVALID_CHALLENGE = (0x0000BA50 + 2);
		public const int SB_SASL_DIGEST_ERROR_INVALID_CHALLENGE = (0x0000BA50 + 3);
		public const int SB_SASL_DIGEST_ERROR_INVALID_REALM = (0x0000BA50 + 4);
		public const int SB_SASL_DIGEST_ERROR_PARAMETER_NOT_SPECIFIED = (0x0000BA50 + 5);
		public const int SB_SASL_XOAUTH2_ERROR_UNKNOWN_RESPONSE = (0x0000BA50 + 6);
		public const int SB_SASL_XOAUTH2_ERROR_AUTHENTICATION_FAILED = (0x0000BA50 + 7);

		/// <summary>
		/// User-facing messages; the ones containing {0} are meant for the EElSASLError
		/// constructors that take a format string and a parameter.
		/// </summary>
		internal const string SEmptyValueName = @"Value name cannot be empty";
		internal const string SEmptyChallenge = @"Server challenge cannot be empty";
		internal const string SInvalidChallenge = @"Server challenge is invalid";
		internal const string SRepeatedQuotation = @"Repeated quotations not allowed";
		internal const string SDigestMD5RealmError = @"Server not contain user specified realm";
		internal const string SXOAuth2UnknownResponse = @"Failed to parse server response";
		internal const string SDuplicateName = @"Duplicate name: {0}";
		internal const string SDigestMD5NoRequiredParameter = @"Required parameter not specified: {0}";
		internal const string SDigestMD5InvalidServerParameter = @"Invalid server parameter: {0}";
		internal const string SXOAuth2AuthenticationFailed = @"Authentication failed with status {0}";

		/// <summary>
		/// Directive and option names for DIGEST-MD5, all in lower case, the same case the base
		/// class uses for its value-list keys.
		/// </summary>
		internal const string SB_SASL_DIGEST_MD5_NONCE = @"nonce";
		internal const string SB_SASL_DIGEST_MD5_REALM = @"realm";
		internal const string SB_SASL_DIGEST_MD5_QOP = @"qop";
		internal const string SB_SASL_DIGEST_MD5_QOP_AUTH = @"auth";
		internal const string SB_SASL_DIGEST_MD5_QOP_AUTH_INT = @"auth-int";
		internal const string SB_SASL_DIGEST_MD5_QOP_AUTH_CONF = @"auth-conf";
		internal const string SB_SASL_DIGEST_MD5_STALE = @"stale";
		internal const string SB_SASL_DIGEST_MD5_MAXBUF = @"maxbuf";
		internal const string SB_SASL_DIGEST_MD5_CHARSET = @"charset";
		internal const string SB_SASL_DIGEST_MD5_CHARSET_UTF8 = @"utf-8";
		internal const string SB_SASL_DIGEST_MD5_ALGORITHM = @"algorithm";
		internal const string SB_SASL_DIGEST_MD5_ALGORITHM_MD5_SESS = @"md5-sess";
		internal const string SB_SASL_DIGEST_MD5_CIPHER = @"cipher";
		internal const string SB_SASL_DIGEST_MD5_CIPHER_3DES = @"3des";
		internal const string SB_SASL_DIGEST_MD5_CIPHER_DES = @"des";
		internal const string SB_SASL_DIGEST_MD5_CIPHER_RC4_40 = @"rc4-40";
		internal const string SB_SASL_DIGEST_MD5_CIPHER_RC4 = @"rc4";
		internal const string SB_SASL_DIGEST_MD5_CIPHER_RC4_56 = @"rc4-56";
		internal const string SB_SASL_DIGEST_MD5_AUTH_PARAM = @"auth-param";
		internal const string SB_SASL_DIGEST_MD5_USERNAME = @"username";
		internal const string SB_SASL_DIGEST_MD5_PASSWORD = @"password";
		internal const string SB_SASL_DIGEST_MD5_CNONCE = @"cnonce";
		internal const string SB_SASL_DIGEST_MD5_NC = @"nc";
		internal const string SB_SASL_DIGEST_MD5_DIGEST_URI = @"digest-uri";
		internal const string SB_SASL_DIGEST_MD5_SERV_TYPE = @"serv-type";
		internal const string SB_SASL_DIGEST_MD5_HOST = @"host";
		internal const string SB_SASL_DIGEST_MD5_SERV_NAME = @"serv-name";
		internal const string SB_SASL_DIGEST_MD5_RESPONSE = @"response";
		internal const string SB_SASL_DIGEST_MD5_AUTHZID = @"authzid";
		internal const string SB_SASL_DIGEST_MD5_RESPONSE_AUTH = @"rspauth";

		/// <summary>
		/// Returns null for an empty name or for any name not matched below; matching ignores case,
		/// so "plain" and "PLAIN" both give a TElSASLPlainClient. The ANONYMOUS and EXTERNAL
		/// clients are not created here.
		/// </summary>
		public static TElSASLClient CreateSASLClient(string Mechanism)
		{
			TElSASLClient Result = null;
			// Checked first so an empty name never reaches the comparisons and the result is null.
			if (SBStrUtils.__Global.StringIsEmpty(Mechanism))
			{
				return Result;
			}
			if (SBStrUtils.__Global.StringEquals(Mechanism, SB_SASL_MECHANISM_PLAIN, true))
			{
				Result = new TElSASLPlainClient();
			}
			else
			{
				if (SBStrUtils.__Global.StringEquals(Mechanism, SB_SASL_MECHANISM_LOGIN, true))
				{
					Result = new TElSASLLoginClient();
				}
				else
				{
					if (SBStrUtils.__Global.StringEquals(Mechanism, SB_SASL_MECHANISM_CRAM_MD5, true))
					{
						Result = new TElSASLCRAMMD5Client();
					}
					else
					{
						if (SBStrUtils.__Global.StringEquals(Mechanism, SB_SASL_MECHANISM_DIGEST_MD5, true))
						{
							Result = new TElSASLDigestMD5Client();
						}
						else
						{
							if (SBStrUtils.__Global.StringEquals(Mechanism, SB_SASL_MECHANISM_NTLM, true))
							{
								Result = new TElSASLNTLMClient();
							}
							else
							{
								if (SBStrUtils.__Global.StringEquals(Mechanism, SB_SASL_MECHANISM_XOAUTH2, true))
								{
									Result = new TElSASLXOAuth2Client();
								}
							}
						}
					}
				}
			}
			return Result;
		}

		/// <summary>
		/// Walks the array in order and returns the first mechanism this factory recognises, so the
		/// caller's order sets preference. For example, {"GSSAPI", "LOGIN", "PLAIN"} gives a LOGIN
		/// client, because GSSAPI is not matched. Returns null if no entry matches or the array has
		/// no elements.
		/// </summary>
		public static TElSASLClient CreateSASLClient(string[] Mechanisms)
		{
			TElSASLClient Result = null;
			// getHigh gives the highest index, so the loop uses <= to include the last element.
			for (int i = 0; i <= SBUtils.__Global.getHigh(Mechanisms); i++)
			{
				Result = CreateSASLClient(Mechanisms[i]);
				if (Result != null)
				{
					break;
				}
			}

			return Result;
		}

		public __Global()
		{
		}

	}

	[ComVisible(true)]
	public class Unit : SBSASL.__Global
	{
	}

	/// <summary>
	/// Exception type for SASL failures. Every constructor only forwards its arguments to the
	/// matching ESecureBlackboxError constructor and adds no state.
	/// </summary>
	internal class EElSASLError : ESecureBlackboxError
	{
		public EElSASLError(string AMessage) 
			: base(AMessage)
		{
		}
		public EElSASLError(int AErrorCode, string AMessage)
			: base(AErrorCode, AMessage)
		{
		}
		public EElSASLError(int AErrorCode, int ASupplErrorCode, string AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		public EElSASLError(int AErrorCode, string AMessage, System.Exception InnerException)
			: base(AErrorCode, AMessage, InnerException)
		{
		}
		public EElSASLError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		public EElSASLError(int AErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}
		public EElSASLError(int AErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}
		public EElSASLError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		public EElSASLError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		public EElSASLError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		public EElSASLError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		public EElSASLError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) 
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		public EElSASLError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		public EElSASLError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		public EElSASLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		public EElSASLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		public EElSASLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		public EElSASLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		public EElSASLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}

	/// <summary>
	/// Base for every mechanism. It stores credentials and other named values in FValues, raises
	/// OnChallenge and OnGetValue through the fields below, and supplies pass-through
	/// WrapData/UnwrapData for mechanisms with no security layer.
	/// </summary>
	[ComVisible(true)]
	public abstract class TElSASLClient : TSBDisposableBase
	{
		/// <summary>
		/// Entries are "name=value" strings whose name part is always lowercased by SetValue, so
		/// lookups ignore case. At most one entry exists per name.
		/// </summary>
		internal TElStringList FValues;
		internal TSBSASLChallengeEvent FOnChallenge;
		internal TSBSASLGetValueEvent FOnGetValue;

		protected internal abstract bool GetComplete();
		protected internal abstract string GetMechanismName();

		/// <summary>
		/// Lowercases with the invariant culture before lookup, so this["UserName"] and
		/// this["username"] reach the same entry. Null and empty names throw before the list is
		/// touched.
		/// </summary>
		internal string GetValue(string Name)
		{
			bool NameNil = Name == null;
			if (NameNil)
			{
				throw new System.ArgumentNullException();
			}
			if (Name.Length == 0)
			{
				throw new ArgumentException(__Global.SEmptyValueName);
			}

			return FValues.Value(Name.ToLower(System.Globalization.CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Replaces rather than duplicates: an existing entry for the lowercased name is removed,
		/// then the new one is appended. Setting "UserName" twice therefore leaves one entry, now
		/// at the end of the list.
		/// </summary>
		internal void SetValue(string Name, string NewValue)
		{
			bool NameNil = Name == null;
			if (NameNil)
			{
				throw new System.ArgumentNullException();
			}
			if (Name.Length == 0)
			{
				throw new ArgumentException(__Global.SEmptyValueName);
			}

			int NameIdx = FValues.IndexOfName(Name.ToLower(System.Globalization.CultureInfo.InvariantCulture));
			if (NameIdx != -1)
			{
				FValues.RemoveAt(NameIdx);
			}
			// The value is not escaped, so the first '=' in the stored line separates the name
			// from the value.
			FValues.Add(Name.ToLower(System.Globalization.CultureInfo.InvariantCulture) + '=' + NewValue);
		}

		/// <summary>
		/// Invokes the OnChallenge handlers, if any are attached, with the given options. With no
		/// handler it does nothing.
		/// </summary>
		protected internal virtual void DoChallenge(TElStringList Options)
		{
			{
				if (FOnChallenge != null)
					FOnChallenge(Options);
			}
		}

		/// <summary>
		/// Default level for mechanisms without integrity or confidentiality; it matches the
		/// copy-only WrapData and UnwrapData below.
		/// </summary>
		protected internal virtual TSBSASLSecurityLevel GetSecurityLevel()
		{
			return TSBSASLSecurityLevel.saslAuthOnly;
		}

		/// <summary>
		/// Asks the OnGetValue handler for a value. OutValue stays "" and the result is false when
		/// no handler is attached; otherwise the result is true and OutValue is whatever the
		/// handler produced.
		/// </summary>
		protected internal virtual bool RequestValue(string Name, out string OutValue)
		{
			OutValue = "";
			bool Result = FOnGetValue != null;
			if (Result)
			{
				FOnGetValue(Name, out OutValue);
			}
			return Result;
		}

		/// <summary>
		/// Unlike the overload above, this reads only the stored list and ignores OnGetValue. A
		/// name that was never set gives an empty string, so the mechanisms below send empty
		/// credentials rather than failing. It throws, through ValueExists, on a null or empty
		/// name.
		/// </summary>
		protected internal virtual string RequestValue(string Name)
		{
			string Result = SBStrUtils.__Global.EmptyString;
			if (ValueExists(Name))
			{
				Result = FValues.Value(SBStrUtils.__Global.LowerCase(Name));
			}
			return Result;
		}

		public TElSASLClient() : base()
		{
			FValues = new TElStringList();
		}

		/// <summary>
		/// FreeAndNil takes an object by ref and a field of another type cannot be passed that way,
		/// so the list goes through a temporary and the field gets back the nulled result before
		/// base cleanup runs.
		/// </summary>
		public override void Destroy()
		{
			object TempVar0 = FValues;
			SBUtils.__Global.FreeAndNil(ref TempVar0);
			FValues = (TElStringList)TempVar0;
			base.Destroy();
		}

		/// <summary>
		/// Uses the same invariant lowercasing as SetValue, so existence checks agree with stored
		/// keys.
		/// </summary>
		public virtual bool ValueExists(string Name)
		{
			bool NameNil = Name == null;
			if (NameNil)
			{
				throw new System.ArgumentNullException();
			}
			if (Name.Length == 0)
			{
				throw new ArgumentException(__Global.SEmptyValueName);
			}

			return FValues.IndexOfName(Name.ToLower(System.Globalization.CultureInfo.InvariantCulture)) != -1;
		}

		/// <summary>
		/// With no security layer, wrapping is a plain copy. It succeeds only if the caller's
		/// OutSize is at least InSize and OutSize bytes fit after OutStartIndex. OutSize is set to
		/// InSize even on failure, so a caller can retry with that size. Example: InSize 10,
		/// OutSize 8 returns false, copies nothing and leaves OutSize 10.
		/// </summary>
		public virtual bool WrapData(byte[] InData, int InStartIndex, int InSize, ref byte[] OutData, 
			int OutStartIndex, ref int OutSize)
		{
			bool Result = (OutSize >= InSize) && (OutStartIndex + OutSize <= OutData.Length);
			if (Result)
			{
				SBUtils.__Global.SBMove(InData, InStartIndex, OutData, OutStartIndex, InSize);
			}
			OutSize = InSize;
			return Result;
		}

		/// <summary>
		/// Mirror of WrapData, with the same size rules: it copies the bytes unchanged and always
		/// reports InSize in OutSize.
		/// </summary>
		public virtual bool UnwrapData(byte[] InData, int InStartIndex, int InSize, 
			ref byte[] OutData, int OutStartIndex, ref int OutSize)
		{
			bool Result = (OutSize >= InSize) && (OutStartIndex + OutSize <= OutData.Length);
			if (Result)
			{
				SBUtils.__Global.SBMove(InData, InStartIndex, OutData, OutStartIndex, InSize);
			}
			OutSize = InSize;
			return Result;
		}

		/// <summary>
		/// Called once per server message. Each subclass keeps its own step state, so calls must
		/// follow the order of the exchange, and one instance serves one authentication.
		/// </summary>
		public abstract void ProcessChallenge(byte[] Challenge, out byte[] Response);
		public bool Complete
		{
			get
			{
				return GetComplete();
			}
		}

		public string MechanismName
		{
			get
			{
				return GetMechanismName();
			}
		}

		public TSBSASLSecurityLevel SecurityLevel
		{
			get
			{
				return GetSecurityLevel();
			}
		}

		/// <summary>
		/// IndexerName makes the indexer appear as a property named Value to languages that refer
		/// to indexers by name.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Value")]
		public string this [string Name]
		{
			get
			{
				return GetValue(Name);
			}
			set
			{
				SetValue(Name, value);
			}
		}

		/// <summary>
		/// Custom accessors keep handlers in FOnChallenge so DoChallenge can call the field
		/// directly. Combine and Remove allow several handlers.
		/// </summary>
		public event TSBSASLChallengeEvent OnChallenge
		{
			add
			{
				FOnChallenge = (TSBSASLChallengeEvent)Delegate.Combine(FOnChallenge, value);
			}
			remove
			{
				FOnChallenge = (TSBSASLChallengeEvent)Delegate.Remove(FOnChallenge, value);
			}
		}

		public event TSBSASLGetValueEvent OnGetValue
		{
			add
			{
				FOnGetValue = (TSBSASLGetValueEvent)Delegate.Combine(FOnGetValue, value);
			}
			remove
			{
				FOnGetValue = (TSBSASLGetValueEvent)Delegate.Remove(FOnGetValue, value);
			}
		}
		/// <summary>
		/// Returns a shared per-class descriptor; each subclass overrides this to return its own
		/// MetaClass singleton.
		/// </summary>
		public virtual TElSASLClient.MetaClass GetMetaClass()
		{
			return TElSASLClient.MetaClass.fInstance;
		}

		public class MetaClass
		{
			internal static readonly MetaClass fInstance;

			public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			public virtual Type ActualType
			{
				get { return typeof(TElSASLClient); }
			}

			public MetaClass()
			{
			}

			/// <summary>
			/// TElSASLClient is abstract, so the base descriptor cannot create an instance and
			/// throws; subclass descriptors override this.
			/// </summary>
			public virtual object @new()
			{
				throw new System.Exception("abstract method");
			}

			static MetaClass()
			{
				fInstance = new MetaClass();
			}
		}
	}

	/// <summary>
	/// PLAIN sends all credentials in the first response and then sends nothing more.
	/// </summary>
	[ComVisible(true)]
	public class TElSASLPlainClient : TElSASLClient
	{
		/// <summary>
		/// Set after the first response is built; it is never reset, so one instance performs only
		/// one PLAIN exchange.
		/// </summary>
		internal bool FComplete;

		internal string GetPassword()
		{
			return this["Password"];
		}
		internal string GetUserName()
		{
			return this["UserName"];
		}
		internal void SetPassword(string AValue)
		{
			this["Password"] = AValue;
		}
		internal void SetUserName(string AValue)
		{
			this["UserName"] = AValue;
		}
		protected internal override bool GetComplete()
		{
			return FComplete;
		}
		protected internal override string GetMechanismName()
		{
			return __Global.SB_SASL_MECHANISM_PLAIN;
		}
		public TElSASLPlainClient() : base()
		{
			FComplete = false;
		}

		/// <summary>
		/// The challenge is ignored. The first call builds NUL, username, NUL, password, which
		/// leaves the authorization identity empty. For user "bob" and password "pw" the length is
		/// 3 + 2 + 2 = 7, laid out as [0][b o b][0][p w]. Later calls give an empty response.
		/// </summary>
		public override void ProcessChallenge(byte[] Challenge, out byte[] Response)
		{
			Response = null;
			byte[] UserName = SBUtils.__Global.EmptyArray();
			byte[] Password = SBUtils.__Global.EmptyArray();
			if (!FComplete)
			{
				UserName = SBUtils.__Global.BytesOfString(RequestValue("UserName"));
				Password = SBUtils.__Global.BytesOfString(RequestValue("Password"));
				// The extra 2 bytes are the two zero separators; an unset user or password still
				// leaves both separators in place.
				SBUtils.__Global.SetLength(ref Response, UserName.Length + Password.Length + 2);
				int j = 0;
				Response[j] = 0;
				j++;
				int i = UserName.Length;
				if (i > 0)
				{
					SBUtils.__Global.SBMove(UserName, 0, Response, j, i);
					j += i;
				}
				Response[j] = 0;
				j++;
				i = Password.Length;
				if (i > 0)
				{
					// j is not advanced after the password because it is the last field and fills
					// the array exactly.
					SBUtils.__Global.SBMove(Password, 0, Response, j, i);
				}
				FComplete = true;
			}
			else
			{
				SBUtils.__Global.SetLength(ref Response, 0);
			}

		}

		public string Password
		{
			get
			{
				return GetPassword();
			}
			set
			{
				SetPassword(value);
			}
		}

		public string UserName
		{
			get
			{
				return GetUserName();
			}
			set
			{
				SetUserName(value);
			}
		}
		public override TElSASLClient.MetaClass GetMetaClass()
		{
			return TElSASLPlainClient.MetaClass.fInstance;
		}
		public new class MetaClass : TElSASLClient.MetaClass
		{
			internal static readonly new MetaClass fInstance;

			public static new MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			public override Type ActualType
			{
				get { return typeof(TElSASLPlainClient); }
			}

			public MetaClass()
			{
			}

			public override object @new()
			{
				return new TElSASLPlainClient();
			}

			static MetaClass()
			{
				fInstance = new MetaClass();
			}
		}
	}

	/// <summary>
	/// LOGIN answers three server prompts in turn: nothing, then the username, then the password.
	/// </summary>
	[ComVisible(true)]
	public class TElSASLLoginClient : TElSASLClient
	{
		/// <summary>
		/// Counts processed challenges; Complete becomes true once it passes 2, after the password
		/// has been sent.
		/// </summary>
		internal int FStep;

		internal string GetPassword()
		{
			return this["Password"];
		}
		internal string GetUserName()
		{
			return this["UserName"];
		}
		internal void SetPassword(string AValue)
		{
			this["Password"] = AValue;
		}
		internal void SetUserName(string AValue)
		{
			this["UserName"] = AValue;
		}
		protected internal override bool GetComplete()
		{
			return this.FStep > 2;
		}
		protected internal override string GetMechanismName()
		{
			return __Global.SB_SASL_MECHANISM_LOGIN;
		}
		public TElSASLLoginClient() : base()
		{
			FStep = 0;
		}

		/// <summary>
		/// Challenge contents are not inspected, only counted. Step 0 returns an empty response,
		/// step 1 the username bytes, step 2 the password bytes. Any later call falls through the
		/// switch and returns empty without advancing.
		/// </summary>
		public override void ProcessChallenge(byte[] Challenge, out byte[] Response)
		{
			Response = null;
			byte[] Buf = null;
			SBUtils.__Global.SetLength(ref Response, 0);
			SBUtils.__Global.SetLength(ref Buf, 0);
			switch (this.FStep)
			{
				case 0:
					FStep++;
					break;
				case 1:
					Response = SBUtils.__Global.BytesOfString(RequestValue("UserName"));
					FStep++;
					break;
				case 2:
					Response = SBUtils.__Global.BytesOfString(RequestValue("Password"));
					FStep++;
					break;
			}
		}

		public string Password
		{
			get
			{
				return GetPassword();
			}
			set
			{
				SetPassword(value);
			}
		}

		public string UserName
		{
			get
			{
				return GetUserName();
			}
			set
			{
				SetUserName(value);
			}
		}
		public override TElSASLClient.MetaClass GetMetaClass()
		{
			return TElSASLLoginClient.MetaClass.fInstance;
		}
		public new class MetaClass : TElSASLClient.MetaClass
		{
			internal static readonly new MetaClass fInstance;

			public static new MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			public override Type ActualType
			{
				get { return typeof(TElSASLLoginClient); }
			}

			public MetaClass()
			{
			}

			public override object @new()
			{
				return new TElSASLLoginClient();
			}

			static MetaClass()
			{
				fInstance = new MetaClass();
			}
		}
	}

	/// <summary>
	/// CRAM-MD5 answers one server challenge with the username and a keyed MD5 digest of that
	/// challenge.
	/// </summary>
	[ComVisible(true)]
	public class TElSASLCRAMMD5Client : TElSASLClient
	{
		/// <summary>
		/// 0 before the initial empty exchange, 1 while waiting for the server challenge, 2 once
		/// the digest has been sent, at which point Complete is true.
		/// </summary>
		internal int FStep;

		internal string GetPassword()
		{
			return this["Password"];
		}
		internal string GetUserName()
		{
			return this["UserName"];
		}
		internal void SetPassword(string AValue)
		{
			this["Password"] = AValue;
		}
		internal void SetUserName(string AValue)
		{
			this["UserName"] = AValue;
		}
		protected internal override bool GetComplete()
		{
			return this.FStep > 1;
		}
		protected internal override string GetMechanismName()
		{
			return __Global.SB_SASL_MECHANISM_CRAM_MD5;
		}
		public TElSASLCRAMMD5Client() : base()
		{
			FStep = 0;
		}

		/// <summary>
		/// The first call only advances the step and returns an empty response. The second call
		/// needs a non-empty challenge and returns "username digest". Calls after that return
		/// empty.
		/// </summary>
		public override void ProcessChallenge(byte[] Challenge, out byte[] Response)
		{
			Response = null;
			byte[] Password = null;
			byte[] Buf = null;
			SBUtils.__Global.SetLength(ref Response, 0);
			SBUtils.__Global.SetLength(ref Buf, 0);
			if (FStep == 0)
			{
				FStep++;
			}
			else
			{
				if (FStep == 1)
				{
					if (Challenge.Length == 0)
					{
						// An empty challenge cannot be hashed meaningfully, so it raises
						// SB_SASL_CRAM_ERROR_EMPTY_CHALLENGE and the step stays at 1.
						throw new EElSASLError(__Global.SB_SASL_CRAM_ERROR_EMPTY_CHALLENGE, __Global.SEmptyChallenge);
					}
					Password = SBUtils.__Global.BytesOfString(RequestValue("Password"));
					// HMAC-MD5 with the password as key and the raw challenge bytes as message;
					// the result is 128 bits.
					TMessageDigest128 Temp = SBHMAC.__Global.HashMACMD5(Challenge, (uint)Challenge.Length, 
						Password);
					Buf = SBUtils.__Global.BytesOfString(RequestValue("UserName"));
					int i;
					// 33 reserves one space plus 32 characters, the length of a 128-bit digest
					// written as hex. For user "bob" the response is 3 + 1 + 32 = 36 bytes.
					SBUtils.__Global.SetLength(ref Response, Buf.Length + 33);
					int j = 0;
					i = Buf.Length;
					if (i > 0)
					{
						SBUtils.__Global.SBMove(Buf, 0, Response, j, i);
						j += i;
					}
					// 0x20 is the space that separates the username from the digest text.
					Response[j] = 0x20;
					j++;
					Buf = SBUtils.__Global.BytesOfString(SBUtils.__Global.DigestToStr128(Temp, true));
					// The digest text is copied right after the space and fills the rest of the
					// buffer sized above.
					System.Buffer.BlockCopy(Buf, 0, Response, j, Buf.Length);
					FStep++;
				}
			}
		}

		public string Password
		{
			get
			{
				return GetPassword();
			}
			set
			{
				SetPassword(value);
			}
		}

		public string UserName
		{
			get
			{
				return GetUserName();
			}
			set
			{
				SetUserName(value);
			}
		}
		public override TElSASLClient.MetaClass GetMetaClass()
		{
			return TElSASLCRAMMD5Client.MetaClass.fInstance;
		}
		public new class MetaClass : TElSASLClient.MetaClass
		{
			internal static readonly new MetaClass fInstance;

			public static new MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			public override Type ActualType
			{
				get { return typeof(TElSASLCRAMMD5Client); }
			}

			public MetaClass()
			{
			}

			public override object @new()
			{
				return new TElSASLCRAMMD5Client();
			}

			static MetaClass()
			{
				fInstance = new MetaClass();
			}
		}
	}

	/// <summary>
	/// ANONYMOUS sends an optional trace string, stored as AuthID, in reply to the server's second
	/// message.
	/// </summary>
	[ComVisible(true)]
	public class TElSASLAnonymousClient : TElSASLClient
	{
		internal int FStep;

		internal string GetAuthID()
		{
			return this["AuthID"];
		}
		internal void SetAuthID(string AValue)
		{
			this["AuthID"] = AValue;
		}
		protected internal override bool GetComplete()
		{
			return this.FStep > 1;
		}
		protected internal override string GetMechanismName()
		{
			return __Global.SB_SASL_MECHANISM_ANONYMOUS;
		}
		public TElSASLAnonymousClient() : base()
		{
			FStep = 0;
		}

		/// <summary>
		/// Step 0 returns empty and advances. Step 1 returns the AuthID encoded as UTF-8, or an
		/// empty response if none is set, and marks the exchange complete. Later calls return
		/// empty.
		/// </summary>
		public override void ProcessChallenge(byte[] Challenge, out byte[] Response)
		{
			Response = null;
			byte[] AuthID = null;
			int AuthIDSize = 0;
			SBUtils.__Global.SetLength(ref Response, 0);
			if (FStep == 0)
			{
				FStep++;
			}
			else
			{
				if (FStep == 1)
				{
					AuthID = SBStrUtils.__Global.StrToUTF8(RequestValue("AuthID"));
					AuthIDSize = AuthID.Length;
					// With no AuthID the response stays at the zero length set above, so an empty
					// message is still sent and the step still advances.
					if (AuthIDSize > 0)
					{
						SBUtils.__Global.SetLength(ref Response, AuthIDSize);
						SBUtils.__Global.SBMove(AuthID, 0, Response, 0, AuthIDSize);
					}
					FStep++;
				}
			}
		}

		public string AuthID
		{
			get
			{
				return GetAuthID();
			}
			set
			{
				SetAuthID(value);
			}
		}
		public override TElSASLClient.MetaClass GetMetaClass()
		{
			return TElSASLAnonymousClient.MetaClass.fInstance;
		}
		public new class MetaClass : TElSASLClient.MetaClass
		{
			internal static readonly new MetaClass fInstance;

			public static new MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			public override Type ActualType
			{
				get { return typeof(TElSASLAnonymousClient); }
			}

			public MetaClass()
			{
			}

			public override object @new()
			{
				return new TElSASLAnonymousClient();
			}

			static MetaClass()
			{
				fInstance = new MetaClass();
			}
		}
	}

	/// <summary>
	/// EXTERNAL relies on credentials established outside SASL and sends only an optional
	/// authorization identity.
	/// </summary>
	[ComVisible(true)]
	public class TElSASLExternalClient : TElSASLClient
	{
		/// <summary>
		/// Tracked apart from FStep because completion can happen on the first call, when an AuthID
		/// is sent, or only on the second call when none is set.
		/// </summary>
		internal bool FComplete;
		internal int FStep;

		internal string GetAuthID()
		{
			return this["AuthID"];
		}
		internal void SetAuthID(string AValue)
		{
			this["AuthID"] = AValue;
		}
		protected internal override bool GetComplete()
		{
			return FComplete;
		}
		protected internal override string GetMechanismName()
		{
			return __Global.SB_SASL_MECHANISM_EXTERNAL;
		}
		public TElSASLExternalClient() : base()
		{
			FComplete = false;
			FStep = 0;
		}

		/// <summary>
		/// With an AuthID, the first call sends it as UTF-8 and finishes at once. Without one, the
		/// first call sends an empty response and leaves Complete false, and the second call
		/// finishes with an empty response. Calls after step 1 do nothing further.
		/// </summary>
		public override void ProcessChallenge(byte[] Challenge, out byte[] Response)
		{
			Response = null;
			string AuthID = null;
			byte[] ABuffer = null;
			int ABufferSize = 0;
			SBUtils.__Global.SetLength(ref Response, 0);
			if (FStep == 0)
			{
				AuthID = RequestValue("AuthID");
				// Tests the string before encoding; a null or empty AuthID skips the buffer and
				// leaves FComplete unchanged.
				if ((AuthID != null ? AuthID.Length : 0) > 0)
				{
					ABuffer = SBStrUtils.__Global.StrToUTF8(AuthID);
					ABufferSize = ABuffer.Length;
					if (ABufferSize > 0)
					{
						SBUtils.__Global.SetLength(ref Response, ABufferSize);
						SBUtils.__Global.SBMove(ABuffer, 0, Response, 0, ABufferSize);
					}
					FComplete = true;
				}
				FStep++;
			}
			else
			{
				// Reached only when no AuthID was sent; the empty reply from step 0 stands, and
				// this call just ends the exchange.
				if (FStep == 1)
				{
					FStep++;
					FComplete = true;
				}
			}
		}

		public string AuthID
		{
			get
			{
				return GetAuthID();
			}
			set
			{
				SetAuthID(value);
			}
		}
		public override TElSASLClient.MetaClass GetMetaClass()
		{
			return TElSASLExternalClient.MetaClass.fInstance;
		}
		public new class MetaClass : TElSASLClient.MetaClass
		{
			internal static readonly new MetaClass fInstance;

			public static new MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			public override Type ActualType
			{
				get { return typeof(TElSASLExternalClient); }
			}

			public MetaClass()
			{
			}

			public override object @new()
			{
				return new TElSASLExternalClient();
			}

			static MetaClass()
			{
				fInstance = new MetaClass();
			}
		}
	}
}
