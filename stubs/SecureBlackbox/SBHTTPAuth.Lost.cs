// Lost parts of SBHTTPAuth (HTTP/proxy authentication): the conversation record AUTH_SEQ, the
// user-name forms, and AuthConverse: Basic (base64 "user:password"), Digest (RFC 2617, MD5, computed here
// from the challenge and the record's request method and URI) and the SSPI schemes (NTLM, Negotiate)
// through SBSSPI.SecurityFunctions.
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using SBSSPI;

namespace SBHTTPAuth
{
	[ComVisible(true)]
	public enum TSBUsernameOption
	{
		/// <summary>user@domain is split into user and domain.</summary>
		unoSplitUsername,
		/// <summary>user@domain is passed whole as the user, with no domain.</summary>
		unoUsername,
		/// <summary>user@domain is passed whole as the user, with the domain part as domain.</summary>
		unoUPN
	}

	[ComVisible(true)]
	public struct AUTH_SEQ
	{
		public bool NewConversation;
		public SecurityHandle hCred;
		public bool HaveCredHandle;
		public SecurityHandle hCtxt;
		public bool HaveCtxtHandle;
		public bool UUEncodeData;
		public int MaxToken;
		/// <summary>Digest: client nonce, its count, and the server nonce it answers.</summary>
		public string cNonce;
		public int cNonceCount;
		public string sNonce;
		/// <summary>Digest: the request the authorization is for (an SB_HTTP_REQUEST_* code and the URI).</summary>
		public int RequestMethod;
		public string RequestURI;
	}

	public static partial class __Global
	{
		static string MD5Hex(string S)
		{
			using (MD5 H = MD5.Create())
			{
				byte[] D = H.ComputeHash(Encoding.UTF8.GetBytes(S));
				StringBuilder B = new StringBuilder();
				foreach (byte b in D)
					B.Append(b.ToString("x2"));
				return B.ToString();
			}
		}

		/// <summary>The value of Name in a challenge such as 'realm="x", nonce="y", qop=auth' ("" when absent).</summary>
		static string ChallengeValue(string Challenge, string Name)
		{
			int I = 0;
			while (I < Challenge.Length)
			{
				while (I < Challenge.Length && (Challenge[I] == ' ' || Challenge[I] == ','))
					I++;
				int Eq = Challenge.IndexOf('=', I);
				if (Eq < 0)
					break;
				string Key = Challenge.Substring(I, Eq - I).Trim();
				string Value;
				I = Eq + 1;
				if (I < Challenge.Length && Challenge[I] == '"')
				{
					int End = Challenge.IndexOf('"', I + 1);
					if (End < 0)
						End = Challenge.Length;
					Value = Challenge.Substring(I + 1, End - I - 1);
					I = End + 1;
				}
				else
				{
					int End = Challenge.IndexOf(',', I);
					if (End < 0)
						End = Challenge.Length;
					Value = Challenge.Substring(I, End - I).Trim();
					I = End;
				}
				if (string.Equals(Key, Name, StringComparison.OrdinalIgnoreCase))
					return Value;
			}
			return "";
		}

		static byte[] DigestResponse(ref AUTH_SEQ pAS, string Challenge, string UserName, string Password)
		{
			string Realm = ChallengeValue(Challenge, "realm");
			string Nonce = ChallengeValue(Challenge, "nonce");
			string Opaque = ChallengeValue(Challenge, "opaque");
			string Algorithm = ChallengeValue(Challenge, "algorithm");
			bool Auth = Array.IndexOf(ChallengeValue(Challenge, "qop").Split(','), "auth") >= 0;
			if (Nonce != pAS.sNonce)
			{
				pAS.sNonce = Nonce;
				pAS.cNonceCount = 0;
			}
			pAS.cNonceCount++;
			if (SBStrUtils.__Global.StringIsEmpty(pAS.cNonce))
			{
				byte[] R = new byte[8];
				SBRandom.__Global.SBRndGenerate(R, 0, R.Length);
				pAS.cNonce = BitConverter.ToString(R).Replace("-", "").ToLowerInvariant();
			}
			string Method = (pAS.RequestMethod >= SBHTTPSConstants.__Global.SB_HTTP_REQUEST_FIRST && pAS.RequestMethod <= SBHTTPSConstants.__Global.SB_HTTP_REQUEST_LAST)
				? SBHTTPSConstants.__Global.HTTPCommandStrings[pAS.RequestMethod - SBHTTPSConstants.__Global.SB_HTTP_REQUEST_FIRST] : "GET";
			string Uri = pAS.RequestURI ?? "";
			string NC = pAS.cNonceCount.ToString("x8");
			string HA1 = MD5Hex(UserName + ":" + Realm + ":" + Password);
			if (string.Equals(Algorithm, "MD5-sess", StringComparison.OrdinalIgnoreCase))
				HA1 = MD5Hex(HA1 + ":" + Nonce + ":" + pAS.cNonce);
			string HA2 = MD5Hex(Method + ":" + Uri);
			string Response = Auth ? MD5Hex(HA1 + ":" + Nonce + ":" + NC + ":" + pAS.cNonce + ":auth:" + HA2) : MD5Hex(HA1 + ":" + Nonce + ":" + HA2);
			StringBuilder S = new StringBuilder();
			S.AppendFormat("username=\"{0}\", realm=\"{1}\", nonce=\"{2}\", uri=\"{3}\", response=\"{4}\"", UserName, Realm, Nonce, Uri, Response);
			if (Auth)
				S.AppendFormat(", qop=auth, nc={0}, cnonce=\"{1}\"", NC, pAS.cNonce);
			if (Opaque.Length > 0)
				S.AppendFormat(", opaque=\"{0}\"", Opaque);
			if (Algorithm.Length > 0)
				S.AppendFormat(", algorithm={0}", Algorithm);
			return SBUtils.__Global.BytesOfString(S.ToString());
		}

		/// <summary>
		/// One step of an authentication conversation: AuthData is the server's challenge (empty at
		/// the start), OutData the client's answer (base64-encoded when UUEncodeData). NeedMoreData
		/// tells that the server must answer once more. False on failure.
		/// </summary>
		[SecuritySafeCritical]
		public static bool AuthConverse(ref AUTH_SEQ pAS, byte[] AuthData, out byte[] OutData, ref bool NeedMoreData, string Scheme, string UserName, string Password, TSBUsernameOption UsernameOption)
		{
			OutData = new byte[0];
			if (string.Equals(Scheme, cBasic, StringComparison.OrdinalIgnoreCase))
			{
				OutData = SBUtils.__Global.BytesOfString(Convert.ToBase64String(Encoding.UTF8.GetBytes(UserName + ":" + Password)));
				NeedMoreData = false;
				return true;
			}
			if (string.Equals(Scheme, cDigest, StringComparison.OrdinalIgnoreCase))
			{
				OutData = DigestResponse(ref pAS, SBUtils.__Global.StringOfBytes(AuthData), UserName, Password);
				NeedMoreData = false;
				return true;
			}

			long Expiry;
			int Status;
			if (!pAS.HaveCredHandle)
			{
				string User = "", Domain = "";
				CrackUserAndDomain(UserName, UsernameOption, ref User, ref Domain);
				SecurityWinNTAuthIdentity Identity = new SecurityWinNTAuthIdentity(User, Domain, Password);
				Status = SecurityFunctions.AcquireCredentialsHandle(null, Scheme, SECPKG_CRED_OUTBOUND, IntPtr.Zero, ref Identity, IntPtr.Zero, IntPtr.Zero, out pAS.hCred, out Expiry);
				if (Status < 0)
					return false;
				pAS.HaveCredHandle = true;
			}
			if (pAS.MaxToken <= 0)
				pAS.MaxToken = 12288;

			byte[] Input = AuthData ?? new byte[0];
			if (pAS.UUEncodeData && Input.Length > 0)
				Input = Convert.FromBase64String(SBUtils.__Global.StringOfBytes(Input).Trim());

			SecurityBuffer OutBuf = new SecurityBuffer(pAS.MaxToken);
			IntPtr OutPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SecurityBuffer)));
			IntPtr InPtr = IntPtr.Zero;
			SecurityBuffer InBuf = new SecurityBuffer();
			try
			{
				Marshal.StructureToPtr(OutBuf, OutPtr, false);
				SecurityBufferDesc OutDesc = new SecurityBufferDesc();
				OutDesc.cBuffers = 1;
				OutDesc.pBuffers = OutPtr;
				uint Attrs;
				SecurityHandle NewCtxt;
				if (!pAS.HaveCtxtHandle || Input.Length == 0)
					Status = SecurityFunctions.InitializeSecurityContext(ref pAS.hCred, IntPtr.Zero, null, 0, 0, SECURITY_NATIVE_DREP, IntPtr.Zero, 0, out NewCtxt, ref OutDesc, out Attrs, out Expiry);
				else
				{
					InBuf = new SecurityBuffer(Input);
					InPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SecurityBuffer)));
					Marshal.StructureToPtr(InBuf, InPtr, false);
					SecurityBufferDesc InDesc = new SecurityBufferDesc();
					InDesc.cBuffers = 1;
					InDesc.pBuffers = InPtr;
					Status = SecurityFunctions.InitializeSecurityContext(ref pAS.hCred, ref pAS.hCtxt, null, 0, 0, SECURITY_NATIVE_DREP, ref InDesc, 0, out NewCtxt, ref OutDesc, out Attrs, out Expiry);
				}
				if (Status < 0)
					return false;
				pAS.hCtxt = NewCtxt;
				pAS.HaveCtxtHandle = true;
				pAS.NewConversation = false;
				if (Status == SEC_I_COMPLETE_NEEDED || Status == SEC_I_COMPLETE_AND_CONTINUE)
				{
					if (SecurityFunctions.CompleteAuthToken(ref pAS.hCtxt, ref OutDesc) < 0)
						return false;
				}
				NeedMoreData = Status == SEC_I_CONTINUE_NEEDED || Status == SEC_I_COMPLETE_AND_CONTINUE;

				SecurityBuffer Result = (SecurityBuffer)Marshal.PtrToStructure(OutPtr, typeof(SecurityBuffer));
				byte[] Token = new byte[Result.cbBuffer];
				Marshal.Copy(Result.pvBuffer, Token, 0, Token.Length);
				OutData = pAS.UUEncodeData ? SBUtils.__Global.BytesOfString(Convert.ToBase64String(Token)) : Token;
				return true;
			}
			finally
			{
				OutBuf.Dispose();
				InBuf.Dispose();
				Marshal.FreeHGlobal(OutPtr);
				if (InPtr != IntPtr.Zero)
					Marshal.FreeHGlobal(InPtr);
			}
		}
	}
}
