/*
 * Implements client-side SASL mechanisms on TElSASLClient, keeping credentials and the URI in the
 * base class's string indexer. The DIGEST-MD5 client parses the server's comma-separated
 * challenge, builds the response line and computes its digest, then caches those bytes so every
 * later challenge gets the same reply. The NTLM client hands each round to AuthConverse with an
 * authentication sequence that lives as long as the client. The XOAUTH2 client sends one
 * bearer-token string and treats any further server message as a JSON failure report that always
 * ends in an exception. Each client has a MetaClass singleton that can create new instances of it.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Runtime.InteropServices;
using SBSASL;
using SBStringList;
using SBUtils;
using SBStrUtils;
using SBRandom;
using SBHTTPAuth;
using SBHashFunction;
using SBCryptoProv;
using SBJSON;
using SBHTTPSConstants;




namespace SBSASL
{
	/// <summary>
	/// Holds one name=value pair from a challenge, with outer quotes removed from the value.
	/// </summary>
	internal class ParamRecord
	{
		public string Name;
		public string Value;
	}

	// Helper for DIGEST-MD5 SASL mechanism

    [ComVisible(true)]
	public class TElSASLDigestMD5Client : TElSASLClient
	{
		
		// These fields are used during SASL negotiation

		internal int FStep;
		/// <summary>
		/// Cleared once a response is built; together with FStep it makes GetComplete true.
		/// </summary>
		internal bool FMore;
		/// <summary>
		/// 0 selects FCRequest as the HTTP method text; any other value n selects
		/// HTTPCommandStrings[n - 1].
		/// </summary>
		internal int FReqMethod;
		/// <summary>
		/// Remembers the last server nonce so a repeated nonce raises the nonce count instead of
		/// creating a new client nonce.
		/// </summary>
		internal string FSNonce;
		/// <summary>
		/// Eight lowercase hex characters, made from 4 random bytes whenever the server nonce
		/// changes.
		/// </summary>
		internal string FCNonce;
		/// <summary>
		/// Reset to 1 for a new server nonce and formatted as the 8-digit nc value.
		/// </summary>
		internal int FCNonceCount;
		internal string FCRequest;
		/// <summary>
		/// The last response built; while it is non-empty, ProcessChallenge returns a copy without
		/// parsing the challenge.
		/// </summary>
		internal byte[] FCached;
		/// <summary>
		/// True selects HTTP formatting: uri=, an echoed algorithm and a quoted response. False
		/// selects SASL formatting: digest-uri= and an unquoted response.
		/// </summary>
		internal bool FHTTPAuth;
		
		
		// internal methods
		
		// Parses one line of parameter list returned by server / client, like username="aa", nonce="AAA" and returns list of ParamRecord corresponding to this line
		internal ArrayList ParseParamsLine(String Params)
		{
			String                 Param = null;
			ArrayList              _result  = 	new ArrayList();
			TElStringTokenizer     Tokenizer = 	new TElStringTokenizer();
			String                 ParamName;
			String                 ParamValue;

			try
			{
				// Splits on commas and skips empty tokens; pieces that StringSplitPV cannot split
				// into a name and value are dropped.
				Tokenizer.ReturnEmptyTokens = false;
				Tokenizer.Delimiters = ",";
				Tokenizer.SourceString = Params;

				while (Tokenizer.GetNext(ref Param))
				{
					if (SBStrUtils.__Global.StringSplitPV(Param, out ParamName, out ParamValue))
					{
						ParamRecord  r = 	new ParamRecord();
						r.Name = 	ParamName.Trim();
						r.Value = 	ParamValue.Trim();
						
						// Quotes are stripped only when the value is at least two characters long
						// and both starts and ends with a quote, so a lone quote character is
						// kept as it is.
						if (r.Value.Length >= 2 && r.Value.Substring(0, 1) == "\"" && r.Value.Substring(r.Value.Length - 1, 1) == "\"")
						{
							r.Value = 	r.Value.Substring(1, r.Value.Length - 2);
						}

						_result.Add(r);
					}
				}
			}
			finally
			{
				// The tokenizer is freed in finally, so it is freed even if parsing throws.
				object temp = Tokenizer;
				SBUtils.__Global.FreeAndNil(ref temp);
				Tokenizer = (TElStringTokenizer)(temp);
			}

			return _result;
		}


		// Returns the position of parameter ParamName in Params list or -1, if such parameter not found

		internal int GetParamsPos(String ParamName, ref ArrayList Params)
		{
			int  Counter = 	0;

			// Linear search that ignores case, so "Realm" matches "realm"; with duplicate names
			// the first one wins. When the loop runs off the end, the method returns -1.
			while (Counter < Params.Count && ((ParamRecord)Params[Counter]).Name.ToLower(CultureInfo.InvariantCulture) != ParamName.ToLower(CultureInfo.InvariantCulture))
			{
				Counter++;
			}

			if (Counter == Params.Count)
			{
				Counter = -1;
			}

			return Counter;
		}
		
		
		
		// reader/writer methods for properties

		internal String GetPassword()
		{
			// Credentials and URI are kept in the base class's indexer under these keys rather
			// than in fields.
			return this["Password"];
		}
  // GetPassword
		internal String GetUserName()
		{
			return this["UserName"];
		}
  // GetUserName
		internal String GetURI()
		{
			return this["URI"];
		}
  // GetURI
		internal  void SetPassword(string AValue)
		{
			this["Password"] = AValue;
		}
  // SetPassword
		internal  void SetUserName(string AValue)
		{
			this["UserName"] = AValue;
		}
  // SetUserName
		internal  void SetURI(string AValue)
		{
			this["URI"] = AValue;
		}
		

		// protected methods

        protected internal override bool GetComplete()
		{
			// Complete once the first response has been produced.
			return (FStep >= 1 && ! FMore);
		}

        protected internal override String GetMechanismName()
		{
			return "DIGEST-MD5";
		}
		
		
		// public methods

		public TElSASLDigestMD5Client() : base()
		{
			FStep = 0;
			FMore = true;
			// The default of 1 picks the first entry of HTTPCommandStrings as the HTTP method.
			FReqMethod = 1;
			FCNonce = "";
			FSNonce = "";
			FCNonceCount = 0;
			FCRequest = "";
			FCached = SBUtils.__Global.EmptyArray();
			FHTTPAuth = true;
		}

        public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FSNonce);
			SBUtils.__Global.ReleaseString(ref FCNonce);
			SBUtils.__Global.ReleaseString(ref FCRequest);
			SBUtils.__Global.ReleaseArray(ref FCached);

			base.Destroy();
		}

		public override void ProcessChallenge(byte[] Challenge, out byte[] Response)
		{
			String                 ResponseString;
			byte[]                 Cn = null;
			ArrayList              Params;
			int                    Pos;
			String                 _HA1;
			String                 _HexHA1;
			String                 _HexHA2;
			String                 qop = null;
			byte[]                 tmpB;
			TElHashFunction        HF;
			byte[]                 HashBuffer;
			byte[]                 Separator;
			String                 FTmpString;
			String                 FResponse;
			String                 CNC;
			object                 temp;
			
			// Once a response exists, it is returned unchanged and FStep is not advanced.
			if (FCached != null && FCached.Length > 0)
			{
				Response = SBStrUtils.__Global.SBCopy(FCached);
				return;
			}
			
			ResponseString = SBUtils.__Global.StringOfBytes(Challenge);
			Params = ParseParamsLine(ResponseString);
			FTmpString = "username=\"" + UserName + "\", ";

			// Without a realm or nonce the response is null, and no client state changes.
			Pos = GetParamsPos("realm", ref Params);
			if (Pos == -1)
			{
				Response = null;
				return;
			}
			
			FTmpString = FTmpString + "realm=\"" + ((ParamRecord)(Params[Pos])).Value + "\", ";

			Pos = GetParamsPos("nonce", ref Params);
			if (Pos == -1)
			{
				Response = null;
				return;
			}
			
			FTmpString = FTmpString + "nonce=\"" + ((ParamRecord)(Params[Pos])).Value +"\", ";

            // Processing Nonce
            if (FSNonce != ((ParamRecord)(Params[Pos])).Value)
			{
				FSNonce = ((ParamRecord)(Params[Pos])).Value;

                FCNonceCount = 1;

                SBUtils.__Global.SetLength(ref Cn, 4);
                SBRandom.__Global.SBRndGenerate(Cn, 0, 4);

                FCNonce = (SBUtils.__Global.BinaryToString(Cn)).ToLower(CultureInfo.InvariantCulture);

                // Pads the client nonce with leading zeros to at least 8 characters.
                while (FCNonce.Length < 8)
                {
                    FCNonce = "0" + FCNonce;
                }
			}
			else
			{
				FCNonceCount++;
			}
			
			if (HTTPAuth)
			{
				FTmpString = FTmpString + "uri=\"" + RequestURI + "\", ";
			}
			else
			{
				FTmpString = FTmpString + "digest-uri=\"" + RequestURI + "\", ";
			}
			
			// An opaque value from the server is echoed back unchanged.
			Pos = GetParamsPos("opaque", ref Params);
			if (Pos >= 0)
			{
				FTmpString = FTmpString + "opaque=\"" + ((ParamRecord)(Params[Pos])).Value + "\", ";
			}

			// qop selection: "auth-int,auth" becomes "auth-int,auth,", which contains "auth,", so
			// auth is chosen. "auth-conf,auth-int" has no "auth," and yields its first item,
			// auth-conf. A missing qop stays empty.
			Pos = GetParamsPos("qop", ref Params);
			qop = "";
			if (Pos != -1)
			{
				if (String.Concat(((ParamRecord)(Params[Pos])).Value, ",").IndexOf("auth,") >= 0)
				{
					qop = "auth";
				}
				else if (((ParamRecord)(Params[Pos])).Value.IndexOf(',') >= 0)
				{

					qop = ((ParamRecord)(Params[Pos])).Value.Substring(0, ((ParamRecord)(Params[Pos])).Value.IndexOf(','));
				}
				else
				{
					qop = ((ParamRecord)(Params[Pos])).Value;
				}
			}
			
			// A single hash object is reused for every digest below, with Reset called between
			// them.
			HF = new TElHashFunction(28930, (TElCustomCryptoProvider)null);
			Pos = GetParamsPos("realm", ref Params);

			// HA1 hashes "username:realm:password" and is kept as lowercase hex.
			_HA1 = UserName + ":" + ((ParamRecord)(Params[Pos])).Value + ":" + Password;
			HF.Update(SBUtils.__Global.BytesOfString(_HA1));
			HashBuffer = HF.Finish();
			_HexHA1 = (SBUtils.__Global.BinaryToString(HashBuffer)).ToLower(CultureInfo.InvariantCulture);

			Pos = GetParamsPos("algorithm", ref Params);
			// With md5-sess, HA1 is rehashed over the raw HA1 bytes (not the hex) followed by
			// ":nonce:cnonce". The algorithm value is echoed only in HTTP mode.
			if (Pos != -1 && ((ParamRecord)(Params[Pos])).Value.ToLower(CultureInfo.InvariantCulture) == "md5-sess")
			{
				if (FHTTPAuth)
				{
					FTmpString = FTmpString + "algorithm=\"" + (((ParamRecord)(Params[Pos])).Value) + "\", ";
				}
			
				Pos = GetParamsPos("nonce", ref Params);
				_HexHA1 = ":" + ((ParamRecord)(Params[Pos])).Value + ":" + FCNonce;
				HF.Reset();
				HF.Update(HashBuffer);
				HF.Update(SBUtils.__Global.BytesOfString(_HexHA1));
				_HexHA1 = (SBUtils.__Global.BinaryToString(HF.Finish())).ToLower(CultureInfo.InvariantCulture);
			}


			HF.Reset();

			// HA2 input: in HTTP mode it is "METHOD:uri". In SASL mode it is "AUTHENTICATE:uri",
			// with a fixed suffix for auth-int and auth-conf, and it is an empty string when no
			// qop was chosen.
			if (FHTTPAuth)
			{
				if (RequestMethod != 0)
				{
					_HA1 = SBHTTPSConstants.__Global.HTTPCommandStrings[RequestMethod - 1] + ":" + RequestURI;
				}
				else
				{
					_HA1 = FCRequest + ":" + RequestURI;
				}
			}
			else
			{
				if (SBStrUtils.__Global.LowerCase(qop) == "auth")
				{
					_HA1 = "AUTHENTICATE:" + RequestURI;
				}
				else if (SBStrUtils.__Global.LowerCase(qop) == "auth-int" || SBStrUtils.__Global.LowerCase(qop) == "auth-conf")
				{
					_HA1 = "AUTHENTICATE:" + RequestURI + ":00000000000000000000000000000000";
				}
				else
				{
					_HA1 = SBStrUtils.__Global.EmptyString;
				}
			}

			tmpB = SBUtils.__Global.BytesOfString(_HA1);
			HF.Update(tmpB);
			SBUtils.__Global.ReleaseArray(ref tmpB);

			_HexHA2 = (SBUtils.__Global.BinaryToString(HF.Finish())).ToLower(CultureInfo.InvariantCulture);
			HF.Reset();

			// _HA1 is reused to hold the ":" separator between digest fields.
			_HA1 = ":";
			tmpB = SBUtils.__Global.BytesOfString(_HexHA1);
			HF.Update(tmpB);
			SBUtils.__Global.ReleaseArray(ref tmpB);
			
			Separator = SBUtils.__Global.BytesOfString(_HA1);
			HF.Update(Separator);

			// The final digest covers HA1hex:nonce:, then nc:cnonce:qop: when a qop was chosen,
			// then HA2hex.
			Pos = GetParamsPos("nonce", ref Params);
			tmpB = SBUtils.__Global.BytesOfString(((ParamRecord)(Params[Pos])).Value);
			HF.Update(tmpB);
			SBUtils.__Global.ReleaseArray(ref tmpB);

			HF.Update(Separator);

			if (qop != "")
			{
				CNC = SBStrUtils.__Global.IntToStr(FCNonceCount);
				// Zero-pads the nonce count to 8 digits; a count of 1 becomes "00000001".
				while (CNC.Length < 8)
				{
					CNC = "0" + CNC;
				}

				tmpB = SBUtils.__Global.BytesOfString(CNC);
				HF.Update(tmpB);
				SBUtils.__Global.ReleaseArray(ref tmpB);

				HF.Update(Separator);

				tmpB = SBUtils.__Global.BytesOfString(FCNonce);
				HF.Update(tmpB);
				SBUtils.__Global.ReleaseArray(ref tmpB);

				HF.Update(Separator);

				tmpB = SBUtils.__Global.BytesOfString(qop);
				HF.Update(tmpB);
				SBUtils.__Global.ReleaseArray(ref tmpB);

				HF.Update(Separator);

				FTmpString = FTmpString + "qop=" + qop + ", cnonce=\"" + FCNonce + "\", nc=" + CNC + ", ";
			}
			
			SBUtils.__Global.ReleaseArray(ref Separator);

			tmpB = SBUtils.__Global.BytesOfString(_HexHA2);
			HF.Update(tmpB);
			SBUtils.__Global.ReleaseArray(ref tmpB);
			
			FResponse = (SBUtils.__Global.BinaryToString(HF.Finish())).ToLower(CultureInfo.InvariantCulture);
			temp = HF;
			SBUtils.__Global.FreeAndNil(ref temp);
			HF = (TElHashFunction)(temp);
			
			if (FHTTPAuth)
			{
				FTmpString = FTmpString + "response=\"" + FResponse + "\"";
			}
			else
			{
				FTmpString = FTmpString + "response=" + FResponse;
			}
			
			// The response is cached and the exchange is marked done, so GetComplete becomes true.
			Response = SBUtils.__Global.BytesOfString(FTmpString);
			
			FCached = (byte[])(SBStrUtils.__Global.SBCopy(Response));
			FMore = false;
			FStep++;
		}
  // ProcessChallenge 
		

		// public properties
		
		public string Password
		{
            get { return this.GetPassword(); }
            set { this.SetPassword(value); }
		}
		
		public string UserName
		{
            get { return this.GetUserName(); }
           set { this.SetUserName(value); }
		}
		
		public string RequestURI
		{
            get { return this.GetURI(); }
            set { this.SetURI(value); }
		}

		public int RequestMethod 
		{
			get { return FReqMethod; }
			set { FReqMethod = value; }
		}
  
		public string CustomRequestMethod 
		{
			get { return FCRequest; }
			set { FCRequest = value; }
		}
  
		public bool HTTPAuth 
		{
			get { return FHTTPAuth; }
			set { FHTTPAuth = value; }
		}
 
		public new class MetaClass : TElSASLClient.MetaClass
		{
			internal static readonly MetaClass fInstance = new MetaClass();
			public MetaClass() : base() {}
			public static MetaClass Instance
			{
				 get
				{
					return fInstance;
				}
			}
			

			public override Type ActualType { 
				get { return typeof(TElSASLDigestMD5Client); }
			}
			public override Object @new()
			{
				return new TElSASLDigestMD5Client();
			}
		}
		
		public override TElSASLClient.MetaClass GetMetaClass()
		{
			return TElSASLDigestMD5Client.MetaClass.fInstance;
		}
	}

    [ComVisible(true)]
	public class TElSASLNTLMClient : TElSASLClient
	{
		
		// These fields are used during SASL negotiation
		internal SBHTTPAuth.AUTH_SEQ FASeq;
		/// <summary>
		/// Counts ProcessChallenge calls, one per round.
		/// </summary>
		internal int FStep;
		/// <summary>
		/// AuthConverse updates this value on each round.
		/// </summary>
		internal bool FMore;
		internal TSBUsernameOption FUsernameOption;
		
		
		// reader/writer methods for properties

		internal String GetPassword()
		{
			return this["Password"];
		}
  // GetPassword
		internal String GetUserName()
		{
			return this["UserName"];
		}
  // GetUserName
		internal  void SetPassword(string AValue)
		{
			this["Password"] = AValue;
		}
  // SetPassword
		internal  void SetUserName(string AValue)
		{
			this["UserName"] = AValue;
		}


		// protected methods

		protected internal override bool GetComplete()
		{
			// Through the second round, completion follows FMore; from the third round on the
			// exchange counts as complete whatever FMore says.
			return FStep <= 2 ? !(FMore) : true;
		}

		protected internal override String GetMechanismName()
		{
			return "NTLM";
		}
		
		
		// public methods

#pragma warning disable 219
		public TElSASLNTLMClient() : base()
		{
			FStep = 0;
			FMore = true;
			SBHTTPAuth.__Global.AuthInit(ref FASeq);
			// Turns off UUEncodeData for this sequence.
			FASeq.UUEncodeData = false;
			// unoSplitUsername is the default UsernameOption passed on each round.
			FUsernameOption = TSBUsernameOption.unoSplitUsername;
		}
#pragma warning restore 219

		public override void Destroy()
		{
			// Ends the authentication sequence before the base cleanup runs.
			SBHTTPAuth.__Global.AuthTerm(ref FASeq);

			base.Destroy();
		}

		public override void ProcessChallenge(byte[] Challenge, out byte[] Response)
		{
			// Each round passes the latest challenge, the credentials and the username option
			// through the same sequence, so the rounds must happen in server order.
			SBHTTPAuth.__Global.AuthConverse(ref FASeq, Challenge, out Response, ref FMore, "NTLM", this.UserName, this.Password,
				this.UsernameOption);
			FStep++;
		}
		
		
		// public properties
		
		public String Password
		{
			get { return GetPassword(); }
	  		set { SetPassword(value); }
		}
		
		public String UserName
		{
			get { return GetUserName(); }
	  		set { SetUserName(value); }
		}

		public SBHTTPAuth.TSBUsernameOption UsernameOption
		{
			get { return FUsernameOption; }
	  		set { FUsernameOption = value; }
		}

		public new class MetaClass : TElSASLClient.MetaClass
		{
			internal static readonly MetaClass fInstance = new MetaClass();
			public MetaClass() : base() {}
			public static MetaClass Instance
			{
				 get
				{
					return fInstance;
				}
			}
			

			public override Type ActualType { 
				get { return typeof(TElSASLNTLMClient); }
			}
			public override Object @new()
			{
				return new TElSASLNTLMClient();
			}
		}
		public override TElSASLClient.MetaClass GetMetaClass()
		{
			return TElSASLNTLMClient.MetaClass.fInstance;
		}
	}

	// Helper for XOAUTH2 SASL mechanism

    [ComVisible(true)]
	public class TElSASLXOAuth2Client : TElSASLClient
	{
		/// <summary>
		/// Error codes used in the EElSASLError exceptions this client throws.
		/// </summary>
		private const int XOAuth2InvalidServerResponseError = 47702;
		private const int XOAuth2AuthenticationFailedError = 47703;

		// These fields are used during SASL negotiation
		internal bool FComplete;
		// reader/writer methods for properties
		internal String GetAccessToken()
		{
			return this["AccessToken"];
		}
  // GetAccessToken
		internal String GetUserName()
		{
			return this["UserName"];
		}
  // GetUserName
		internal  void SetAccessToken(string Value)
		{
			this["AccessToken"] = Value;
		}
  // SetAccessToken
		internal  void SetUserName(string Value)
		{
			this["UserName"] = Value;
		}
  // SetUserName
		// protected methods
		protected internal override bool GetComplete()
		{
			return FComplete;
		}

		protected internal override String GetMechanismName()
		{
			return "XOAUTH2";
		}
		// public methods
		public TElSASLXOAuth2Client() : base()
		{
			FComplete = false;
		}

		public override void ProcessChallenge(byte[] Challenge, out byte[] Response)
		{
			// The first call sends credentials and marks the client complete; any later call means
			// the server replied with an error.
			if (!(FComplete))
			{
				String UserName = RequestValue("UserName");
				String AccessToken = RequestValue("AccessToken");

		        // Layout: "user=" and the name, a \x0001 separator, "auth=Bearer " and the token,
		        // then two \x0001 characters to end it.
		        String AuthString = "user=" + UserName +  "\x0001" + "auth=Bearer " + AccessToken + "\x0001\x0001";

		        SBUtils.__Global.ReleaseString(ref UserName);
		        SBUtils.__Global.ReleaseString(ref AccessToken);

		        Response = SBUtils.__Global.BytesOfString(AuthString);
		        SBUtils.__Global.ReleaseString(ref AuthString);
        
		        FComplete = true;
			}
			else
			{
				TElJsonEntity EntityResponse;
				try 
				{
					// Any parse error is turned into an invalid-response SASL error.
					EntityResponse = TElJsonEntity.Read(Challenge);
				}
				catch (Exception)
				{
					throw new EElSASLError(XOAuth2InvalidServerResponseError, "Failed to parse server response");
				}

				try 
				{
					// The reply must be a JSON object with a status member. For example, a status
					// of 401 gives "Authentication failed with status 401".
					if (!((EntityResponse is TElJsonObject) && (EntityResponse as TElJsonObject).ValueExists("status")))
					{
						throw new EElSASLError(XOAuth2InvalidServerResponseError, "Failed to parse server response");
					}

					int Status = (int)(EntityResponse as TElJsonObject).GetIntegerValue("status");
					// This branch always throws, so a second challenge never yields a response.
					throw new EElSASLError(XOAuth2AuthenticationFailedError, 
						String.Format("Authentication failed with status {0}", Status));
				}
				finally
				{
					// Frees the parsed entity even though both paths above throw.
					object temp = EntityResponse;
					SBUtils.__Global.FreeAndNil(ref temp);
					EntityResponse = (TElJsonEntity)(temp);
				}
			}
		}
		// public properties
		public String AccessToken
		{
			get { return GetAccessToken(); }
	  		set { SetAccessToken(value); }
		}
		
		public String UserName
		{
			get { return GetUserName(); }
	  		set { SetUserName(value); }
		}
  // XOAUTH2
		public new class MetaClass : TElSASLClient.MetaClass
		{
			internal static readonly MetaClass fInstance = new MetaClass();
			public MetaClass() : base() {}
			public static MetaClass Instance
			{
				 get
				{
					return fInstance;
				}
			}
			

			public override Type ActualType { 
				get { return typeof(TElSASLXOAuth2Client); }
			}
			public override Object @new()
			{
				return new TElSASLXOAuth2Client();
			}
		}
		/// <summary>
		/// Returns the shared MetaClass instance, not a new one.
		/// </summary>
		public override TElSASLClient.MetaClass GetMetaClass()
		{
			return TElSASLXOAuth2Client.MetaClass.fInstance;
		}
	}
}
