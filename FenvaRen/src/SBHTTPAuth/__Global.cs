/*
 * Builds HTTP Authorization and Proxy-Authorization header lines for the Basic, NTLM and Digest
 * schemes and manages the AUTH_SEQ record that carries one authentication conversation.
 * AddAuthorizationHeader resets the record with AuthInit when a new exchange starts, hands the
 * server data to AuthConverse and prefixes the result with header name and scheme. AuthTerm frees
 * whatever SSPI credential and context handles the record holds. ValidateSecPacks filters a scheme
 * list to the three supported names, and CrackUserAndDomain splits a login into user and domain.
 */
using System;
using SBStringList;
using SBUtils;
using System.Runtime.InteropServices;

namespace SBHTTPAuth
{
	using SBStringList;
	using SBUtils;
	using SBConstants;
	
	using System.Security;

	[ComVisible(true)]
	public static partial class __Global
	{
		public const string cAuth = "Authorization: ";
		public const string cAuth2 = "authorization: ";
		public const string cPAuth = "Proxy-Authorization: ";
		public const string cPAuth2 = "proxy-authorization: ";
		public const string cBasic = "basic";
		public const string cNTLM = "NTLM";
		public const string cDigest = "Digest";

		public const int SEC_WINNT_AUTH_IDENTITY_ANSI = 0x1;
		public const int SEC_WINNT_AUTH_IDENTITY_UNICODE = 0x2;
		public const int SECPKG_CRED_OUTBOUND = 2;
		public const int SECBUFFER_TOKEN = 2;
		public const string TOKEN_SOURCE_NAME = "InetSvcs";
		public const int SECURITY_NATIVE_DREP = (0x00000010);
		public const int SEC_I_CONTINUE_NEEDED         = 0x00090312;
		public const int SEC_I_COMPLETE_NEEDED         = 0x00090313;
		public const int SEC_I_COMPLETE_AND_CONTINUE   = 0x00090314;

		[SecuritySafeCritical]
		public static void AuthInit(ref AUTH_SEQ pAS)
		{
			// Starts a fresh conversation: no SSPI handles yet, UUEncodeData on (Digest switches
			// it off later), nonce state cleared.
			pAS.NewConversation = true;
			pAS.HaveCredHandle = false;
			pAS.HaveCtxtHandle = false;
			pAS.UUEncodeData = true;
			pAS.cNonce = "";
			pAS.cNonceCount = 0;
			pAS.sNonce = "";
		}

		[SecuritySafeCritical]
		public static void AuthTerm(ref AUTH_SEQ pAS)
		{
			// A handle is released only when the record claims it and the handle is valid; both
			// flags are cleared afterwards, so a second call frees nothing.
			if (pAS.HaveCredHandle && pAS.hCred.IsValidHandle())
			{
				SBSSPI.SecurityFunctions.FreeCredentialsHandle(ref pAS.hCred);
			}
			if (pAS.HaveCtxtHandle && pAS.hCtxt.IsValidHandle())
			{
				SBSSPI.SecurityFunctions.DeleteSecurityContext(ref pAS.hCtxt);
			}

			pAS.HaveCredHandle = false;
			pAS.HaveCtxtHandle = false;			
		}

		public static void ClearAuthSeq(ref AUTH_SEQ Rec)
		{
			// Unlike AuthInit, this leaves the nonce fields alone and zeroes MaxToken.
			Rec.NewConversation = false;
			Rec.HaveCredHandle = false;
			Rec.HaveCtxtHandle = false;
			Rec.UUEncodeData = false;
			Rec.MaxToken = 0;
		}

		[SecuritySafeCritical]
		public static bool	AddAuthorizationHeader(ref string  Str,
			string Scheme, string AuthData, string UserName, string Password,
			ref bool NeedMoreData, bool ForProxy, ref AUTH_SEQ aSeq)
		{
			byte [] outdata = null;

			bool result = false;

			// NeedMoreData true means a multi-leg handshake is under way, so the existing record
			// and its handles are reused rather than reset.
			if (!NeedMoreData)
			{
				AuthInit(ref aSeq);
			}
			
			if (Scheme.ToLower(System.Globalization.CultureInfo.InvariantCulture) == cDigest.ToLower(System.Globalization.CultureInfo.InvariantCulture)) 
			{
				aSeq.UUEncodeData = false;
			}

			byte [] bAuthData = SBUtils.__Global.BytesOfString(AuthData);
			SBUtils.__Global.SetLength(ref outdata, 0);
			// On failure Str is left unchanged and false is returned.
			if (!AuthConverse(ref aSeq, bAuthData, out outdata, ref NeedMoreData, Scheme, UserName, Password, TSBUsernameOption.unoSplitUsername))
				return result;

			// E.g. scheme "NTLM" with ForProxy set gives "Proxy-Authorization: NTLM " followed by
			// the output bytes as a string.
			if (ForProxy)
				Str = cPAuth+Scheme+" "+ SBUtils.__Global.StringOfBytes(outdata);
			else
				Str = cAuth+Scheme+" "+ SBUtils.__Global.StringOfBytes(outdata);

			SBUtils.__Global.ReleaseArrays(ref bAuthData, ref outdata);

			return true;
		}

		[SecuritySafeCritical]
		public static void ValidateSecPacks(TElStringList ls)
		{
			// Walks backwards so RemoveAt never shifts an item not yet checked; e.g. {"Basic",
			// "Negotiate", "ntlm"} keeps Basic and ntlm.
			for (int i = ls.Count; i > 0; i--)
			{
				if ((ls[i-1].ToLower(System.Globalization.CultureInfo.InvariantCulture) != cBasic.ToLower(System.Globalization.CultureInfo.InvariantCulture)) &&
					(ls[i-1].ToLower() != cNTLM.ToLower(System.Globalization.CultureInfo.InvariantCulture)) &&
					(ls[i-1].ToLower(System.Globalization.CultureInfo.InvariantCulture) != cDigest.ToLower(System.Globalization.CultureInfo.InvariantCulture)))
				{
					ls.RemoveAt(i-1);
				}
			}
		}
				
		public static bool secInit = false;

		[SecuritySafeCritical]
		public static void InitAuthLib()
		{
			secInit = true;
		}

		// attepts to crack user/domain based on a combination of locally
		// supplied default domain, presence of 
		// domain\user or user@domain[ [DIGEST&NTLM]
		internal static void CrackUserAndDomain(string DomainAndUser, TSBUsernameOption UsernameOption, ref string User, ref string Domain)
		{
			string DomainName = "";
			bool useUPN = false;
		
			// if found a \ or / in the userstring then it overrides the defult.
			int index = SBStrUtils.__Global.StringIndexOf(DomainAndUser,'/');
			if (index < 0)
				index = SBStrUtils.__Global.StringIndexOf(DomainAndUser,'\\');
			if (index < 0)
			{
				index = SBStrUtils.__Global.StringIndexOf(DomainAndUser,'@');
				useUPN = true;
			}
			// no domain
			if (index < 0)
			{
				// DomainName is always empty here, so the domain becomes the COMPUTERNAME
				// environment variable, or null when it is unset.
				if (SBStrUtils.__Global.StringIsEmpty(DomainName))
					DomainName = Environment.GetEnvironmentVariable("COMPUTERNAME");
				Domain = DomainName;
				User = DomainAndUser;
			}
			else if (useUPN)
			{
				switch (UsernameOption)
				{
					case TSBUsernameOption.unoSplitUsername:
					{
						User = SBStrUtils.__Global.StringSubstring(DomainAndUser, 0, index - 0);
						Domain = SBStrUtils.__Global.StringSubstring(DomainAndUser, index + 1);
						break;
					}
					case TSBUsernameOption.unoUsername:
					{
						User = DomainAndUser;
						Domain = SBStrUtils.__Global.EmptyString;
						break;
					}
					case TSBUsernameOption.unoUPN:
					{						
						User = DomainAndUser;
						Domain = SBStrUtils.__Global.StringSubstring(DomainAndUser, index + 1);
						break;
					}
				}
			}
			else
			{
				Domain = SBStrUtils.__Global.StringSubstring(DomainAndUser, 0, index - 0);
				User = SBStrUtils.__Global.StringSubstring(DomainAndUser, index + 1, DomainAndUser.Length - index - 1);
			}
			DomainName = "";
		}

		// cleanup on exit from program
		// note that no more calls to this library are now allowed!!
		internal static void TermAuthLib()
		{
		}
	}
}
