/*
 * Runs the server side of U2F registration and authentication for a set of users. Each Generate
 * method makes a random challenge, stores it on the user, and returns it as JSON for the browser
 * API. The matching Verify method then checks the browser's reply against that stored challenge
 * and the ApplicationID. A successful registration adds a key to the user. A successful
 * authentication advances that key's counter. The Verify methods report an integer code, 0 on
 * success, instead of throwing for bad input. Registration needs an OnCertificateValidate handler
 * that returns cvOk.
 */
using System;
using SBUtils;
using SBX509;
using SBU2FCommon;

namespace SBU2FServer
{
	[System.ComponentModel.ToolboxItem(true),
	System.Runtime.InteropServices.ComVisible(true)]
	public class TElU2FServer : TSBComponentBase
	{
		#region User Declarations
		/// <summary>
		/// Compared with the origin in every client data check, and sent in every challenge and
		/// request.
		/// </summary>
		protected internal string FApplicationID;
		protected internal TElU2FUsers FUsers;
		protected internal TSBCertificateValidateEvent FOnCertificateValidate;

		#endregion
		/// <summary>
		/// Generates a U2F challenge and stores it for the given user
		/// </summary>
		protected internal string GenerateChallenge(TElU2FUser User)
		{
			string result = "";
			byte[] data = null;
			// Sixteen random bytes are base64url-encoded into the challenge string; the buffer is
			// released once the string exists.
			SBUtils.__Global.SetLength(ref data, 16);
			SBRandom.__Global.SBRndGenerate(ref data, (data != null) ? data.Length : 0);
			result = SBU2FCommon.__Global.U2FBase64UrlEncodeBytes(data);
			User.Challenge = result;
			SBUtils.__Global.ReleaseArray(ref data);
			return result;
		}
		
		/// <summary>
		/// Runs the OnCertificateValidate event
		/// </summary>
		protected internal virtual void DoCertificateValidate(TElX509Certificate Certificate, ref bool Validate)
		{
			Validate = false;
			if (FOnCertificateValidate != null) 
			{
				TSBCertificateValidity Validity = TSBCertificateValidity.cvInvalid;
				int Result = 0;
				FOnCertificateValidate(this, Certificate, ref Validity, ref Result);
				Validate = (Validity == TSBCertificateValidity.cvOk);
			}
		}
		
		public TElU2FServer(TSBComponentBase AOwner) : base()
		{
            FUsers = new TElU2FUsers(null);
		}
		
		public TElU2FServer() : this(null)
		{
		}

		/// <summary>
		/// FreeAndNil takes an object by ref, so the field goes through a local and is cast back;
		/// this leaves FUsers null before the base class tears down.
		/// </summary>
		public override void Destroy()
		{
			object users = FUsers;
			SBUtils.__Global.FreeAndNil(ref users);
			FUsers = (TElU2FUsers)users;
			base.Destroy();
		}
		
		/// <summary>
		/// Generates a registration challenge and puts it in JS API 1.0 format
		/// </summary>
		public string GenerateRegistrationChallenge(TElU2FUser User)
		{
			if (User == null)
				return "";

			return SBU2FCommon.__Global.U2FJSONFormatRegistrationChallenge(GenerateChallenge(User), ApplicationID, "U2F_V2");
		}
		
		/// <summary>
		/// Generates a registration request for the chosen user and puts it to the JS API 1.1 format
		/// </summary>
		public string GenerateRegisterRequest(TElU2FUser User)
		{
			// Version 2 is passed as the default JS API version for this overload.
			return GenerateRegisterRequest(User, (short)2);
		}
		
		/// <summary>
		/// Generates a registration request for the chosen user and puts it to the specified JS API version format
		/// </summary>
		public string GenerateRegisterRequest(TElU2FUser User, short JSAPIVersion)
		{
			if (User == null)
				return "";

			string result;
			SBU2FCommon.TElU2FJSRegisterRequests Requests = new SBU2FCommon.TElU2FJSRegisterRequests();
			try
			{
				SBU2FCommon.TElU2FJSRegisterRequest Request = new SBU2FCommon.TElU2FJSRegisterRequest();
				// The request is added to the collection before its fields are set, so freeing
				// Requests in the finally block also disposes of it.
				Requests.Add(Request);
				Request.ApplicationID = ApplicationID;
				Request.Challenge = GenerateChallenge(User);
				Request.Version = "U2F_V2";

				// The user's existing keys go into the request alongside the new challenge, so the
				// JSON lists the keys already registered.
				result = SBU2FCommon.__Global.U2FJSONSaveU2FRegisterRequest(ApplicationID, Requests, User.Keys, 0, 0, JSAPIVersion);
			}
			finally
			{
				object requestsObj = Requests;
				SBUtils.__Global.FreeAndNil(ref requestsObj);
				Requests = (SBU2FCommon.TElU2FJSRegisterRequests)requestsObj;
			}

			return result;
		}
		
		/// <summary>
		/// Verifies the specified registration response part by part
		/// </summary>
		public int VerifyRegistrationResponse(TElU2FUser User, string Version, string ClientData, byte[] RegistrationData)
		{
			byte[] keyHandle = null;
			byte[] PublicKey = null;
			byte[] certificate = null;
			byte[] signature = null;

			// Throws EElLicenseError rather than returning a code when the package check fails;
			// callers must handle both.
			SBUtils.__Global.CheckLicenseKey(5);
			if (!SBUtils.__Global.SwSPackageIncluded(1))
				throw new SBUtils.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");

			int result = 0;
			// Checks run in a fixed order and stop at the first failure: user, client data parse,
			// type, challenge, origin, message parse, duplicate key, certificate load, certificate
			// validation, then signature. Only the first failing code is reported.
			if (User == null)
			{
				result = 141569;
				return result;
			}

			string typ_string, challenge_string, origin_string, cid_key;
            typ_string = "";
            challenge_string = "";
            origin_string = "";
            cid_key = "";

			try
			{
				SBU2FCommon.__Global.U2FJSONParseClientData(ClientData, ref typ_string, ref challenge_string, ref origin_string, ref cid_key);
			}
			catch (Exception)
			{
				result = 141580;
				return result;
			}

			// Client data made for authentication is rejected here with the same code used for any
			// wrong type.
			if (typ_string != "navigator.id.finishEnrollment")
			{
				result = 141570;
				return result;
			}

			// An exact string match against the challenge stored by the last Generate call; a user
			// with no stored challenge matches only an equal client value.
			if (User.Challenge != challenge_string)
			{
				result = 141571;
				return result;
			}
			
			if (origin_string != ApplicationID)
			{
				result = 141572;
				return result;
			}

			try
			{
				SBU2FCommon.__Global.U2FParseRegistrationResponseMessage(RegistrationData, (RegistrationData != null) ? RegistrationData.Length : 0, ref keyHandle, ref PublicKey, ref certificate, ref signature);
			}
			catch (Exception)
			{
				result = 141582;
				return result;
			}

			try
			{
				// Lookup is done twice, once by key handle with an empty public key and once by
				// public key with an empty handle. A match on either one returns the duplicate
				// code before any certificate work.
				SBU2FCommon.TElU2FUserKey ExistingKey = User.Keys.Lookup(SBUtils.__Global.EmptyArray(), keyHandle);
				if (ExistingKey != null)
				{
					result = 141576;
					return result;
				}

				ExistingKey = User.Keys.Lookup(PublicKey, SBUtils.__Global.EmptyArray());
				if (ExistingKey != null)
				{
					result = 141576;
					return result;
				}
				
				TElX509Certificate Cert = new TElX509Certificate(null);
				try
				{
					// Any nonzero load result maps to a single code, so the specific load error is
					// not passed back to the caller.
					int CertLoadResult = Cert.LoadFromBufferAuto(certificate, 0, (certificate != null) ? certificate.Length : 0, "");
					if (CertLoadResult != 0)
					{
						result = 141574;
						return result;
					}
					
					bool validated = false;
					DoCertificateValidate(Cert, ref validated);
					if (!(validated))
					{
						result = 141575;
						return result;
					}
					
					try
					{
						// The raw UTF-8 bytes of ClientData and ApplicationID are passed so the
						// verifier hashes exactly what the client signed; a nonzero return and an
						// exception give different codes.
						if (SBU2FCommon.__Global.U2FVerifyRegistrationSignature(SBStrUtils.__Global.StrToUTF8(ClientData), SBStrUtils.__Global.StrToUTF8(ApplicationID), PublicKey, keyHandle, signature, Cert) != 0)
						{
							result = 141573;
							return result;
						}
					}
					catch (Exception)
					{
						result = 141581;
						return result;
					}
					
					// The key is stored only after every check passes, with a starting counter of
					// 0, so the first authentication needs a counter of at least 1.
					if (!string.IsNullOrEmpty(Version))
						User.Keys.Add(PublicKey, keyHandle, 0, Version);
					else
						User.Keys.Add(PublicKey, keyHandle, 0);
					
					result = 0;
				}
				finally
				{
					object certObj = Cert;
					SBUtils.__Global.FreeAndNil(ref certObj);
					Cert = (TElX509Certificate)certObj;
				}
			}
			finally
			{
				// Runs on every exit after parsing, including early returns, and releases the four
				// arrays taken from the registration message.
				SBUtils.__Global.ReleaseArrays(ref keyHandle, ref PublicKey, ref certificate, ref signature);
			}
			return result;
		}
		
		/// <summary>
		/// Verifies the given registration response
		/// </summary>
		public int VerifyRegistrationResponse(TElU2FUser User, string U2FRegisterResponse)
		{
			string Version = "";
			string ClientData = "";
			byte[] RegistrationData = SBUtils.__Global.EmptyArray();
			int ErrorCode = 0;
			string CompletionMessage = "";
			
			int JSERR = 0;
			try
			{
				// Parse failures raise an exception, which maps to one code; the JSERR value
				// filled in by the parser is overwritten below.
				SBU2FCommon.__Global.U2FJSONLoadU2FRegisterResponse(U2FRegisterResponse, ref Version, ref ClientData, ref RegistrationData, ref ErrorCode, ref CompletionMessage, ref JSERR);
			}
			catch (Exception)
			{
				JSERR = 141579;
				return JSERR;
			}

			// A nonzero ErrorCode means the browser reported its own failure. That error is
			// translated, and the registration data is not checked.
			if (ErrorCode == 0)
				JSERR = VerifyRegistrationResponse(User, Version, ClientData, RegistrationData);
			else
				JSERR = SBU2FCommon.__Global.U2FJSAPIErrorToServerError(ErrorCode);
			
			return JSERR;
		}
		
		/// <summary>
		/// Generates an authentication challenge for the chosen user and puts it in JS API 1.0 format
		/// </summary>
		public string GenerateAuthChallenge(TElU2FUser User)
		{
			if (User == null)
				return "";
			
			return SBU2FCommon.__Global.U2FJSONFormatAuthenticationChallenge(GenerateChallenge(User), ApplicationID, "U2F_V2");
		}
		
		/// <summary>
		/// Generates an authentication request for the chosen user and puts it to the JS API 1.1 format
		/// </summary>
		public string GenerateAuthRequest(TElU2FUser User)
		{
			return GenerateAuthRequest(User, (short)2);
		}
		
		/// <summary>
		/// Generates an authentication request for the chosen user and puts it to the specified JS API format
		/// </summary>
		public string GenerateAuthRequest(TElU2FUser User, short JSAPIVersion)
		{
			if (User == null)
				return "";

			// The sign request lists the user's registered keys with the new challenge; a user
			// with no keys still gets a challenge stored.
			return SBU2FCommon.__Global.U2FJSONSaveU2FSignRequest(GenerateChallenge(User), ApplicationID, User.Keys, 0, 0, JSAPIVersion);
		}
		
		/// <summary>
		/// Verifies a U2F authentication response from a U2F registration part by part
		/// </summary>
		public int VerifyAuthResponse(TElU2FUser User, string ClientData, byte[] AuthData, byte[] KeyHandle)
		{
			byte[] signature = null;
			uint Counter = 0;
			byte ProfileData = 0;

			int result = 0;
			if (User == null)
			{
				result = 141569;
				return result;
			}

			// The key handle must already be registered, which is checked before the client data
			// is parsed, so an unknown handle is reported even when the client data is malformed.
			SBU2FCommon.TElU2FUserKey UserKey = User.Keys.Lookup(KeyHandle, SBUtils.__Global.EmptyArray());
			if (UserKey == null)
			{
				result = 141577;
				return result;
			}

			string typ_string, challenge_string, origin_string, cid_key;
            typ_string = "";
            challenge_string = "";
            origin_string = "";
            cid_key = "";

			try
			{
				SBU2FCommon.__Global.U2FJSONParseClientData(ClientData, ref typ_string, ref challenge_string, ref origin_string, ref cid_key);
			}
			catch (Exception)
			{
				result = 141580;
				return result;
			}

			// Authentication requires the getAssertion type; registration client data fails here.
			if (typ_string != "navigator.id.getAssertion")
			{
				result = 141570;
				return result;
			}

			if (User.Challenge != challenge_string)
			{
				result = 141571;
				return result;
			}
			
			if (origin_string != ApplicationID)
			{
				result = 141572;
				return result;
			}

			try
			{
				SBU2FCommon.__Global.U2FParseAuthResponseMessage(AuthData, (AuthData != null) ? AuthData.Length : 0, ref ProfileData, ref Counter, ref signature);
			}
			catch (Exception)
			{
				result = 141583;
				return result;
			}
			
			try
			{
				// The counter must strictly increase. With a stored counter of 7, a response
				// counter of 7 is rejected and 8 is accepted. This check runs before the signature
				// check.
				if (Counter <= UserKey.Counter)
				{
					result = 141578;
					return result;
				}
				
				try
				{
					// Verified against the public key stored at registration, with the parsed
					// profile byte and counter included in the signed data.
					if (SBU2FCommon.__Global.U2FVerifyAuthenticationSignature(SBStrUtils.__Global.StrToUTF8(ClientData), SBStrUtils.__Global.StrToUTF8(ApplicationID), UserKey.PublicKey, signature, ProfileData, Counter) != 0)
					{
						result = 141573;
						return result;
					}
				}
				catch (Exception)
				{
					result = 141581;
					return result;
				}
				
				// The stored counter is updated only after the signature passes, so a failed
				// attempt does not move it forward.
				UserKey.Counter = Counter;
				result = 0;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref signature);
			}
			return result;
		}
		
		/// <summary>
		/// Verifies a U2F authentication response from a U2F registration
		/// </summary>
		public int VerifyAuthResponse(TElU2FUser User, string U2FSignResponse)
		{
			string ClientData, CompletionMessage;
            ClientData = null;
            CompletionMessage = null;
			byte[] KeyHandle, SignatureData;
            KeyHandle = null;
            SignatureData = null;
			int ErrorCode, err;
            ErrorCode = 0;
            err = 0;
			
			try
			{
				SBU2FCommon.__Global.U2FJSONLoadU2FSignResponse(U2FSignResponse, ref KeyHandle, ref SignatureData, ref ClientData, ref ErrorCode, ref CompletionMessage, ref err);
			}
			catch (Exception)
			{
				err = 141579;
				return err;
			}

			// When ErrorCode is zero, the parsed signature data goes in as AuthData along with the
			// key handle from the same response.
			if (ErrorCode == 0)
				err = VerifyAuthResponse(User, ClientData, SignatureData, KeyHandle);
			else
				err = SBU2FCommon.__Global.U2FJSAPIErrorToServerError(ErrorCode);

			return err;
		}
		
		// Properties
		public string ApplicationID
		{
			get {
				return FApplicationID;
			}
			set {
				FApplicationID = value;
			}
		}

		public SBU2FCommon.TElU2FUsers Users
		{
			get 
			{
				return FUsers;
			}
		}
		// Events
        public event TSBCertificateValidateEvent OnCertificateValidate
        {
            // Delegate.Combine builds the handler chain, and it is cast back to the event type,
            // with a null result kept as null.
            add
            {
                Delegate eventToWrite = Delegate.Combine(FOnCertificateValidate, value);
                FOnCertificateValidate = (eventToWrite == null) ? null : (TSBCertificateValidateEvent)eventToWrite;
            }
            remove
            {
                // Removing the last handler leaves null, which DoCertificateValidate treats as no
                // handler, so registrations then fail validation.
                Delegate eventToWrite = Delegate.Remove(FOnCertificateValidate, value);
                FOnCertificateValidate = (eventToWrite == null) ? null : (TSBCertificateValidateEvent)eventToWrite;
            }
        }
	}
}
