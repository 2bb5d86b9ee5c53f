/*
 * Converts strings to and from byte arrays for SSH use, and lazily creates one shared byte-array
 * manager. Both conversion methods treat null and empty input alike, returning an empty result
 * without calling any encoder. A CustomEncoding takes precedence over a Converter, and a Converter
 * over the UseUTF8 flag. The manager is built on the first call to SSHMemoryManager and kept in
 * G_SSHMemoryManager.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using SBUtils;
using SBStrUtils;
using SBSSHConstants;


namespace SBSSHConstants {

	[ComVisible(true)]
	public class Unit : __Global
	{
		public Unit()
		{
			
		}
	}
}


namespace SBSSHCommon {

	[ComVisible(true)]
	public class Unit : __Global
	{
		public Unit() : base()
		{
			
		}
	}


	/// <summary>
	/// Contains the code of the SBSSHCommon unit.
	/// </summary>
	[ComVisible(true)]
	public class __Global
	{
		
		public __Global()
		{
			
		}
		
		/// <summary>
		/// Mutable static field that starts as sapDefault, so code may reassign it at run time.
		/// </summary>
		public static TSSHStandardAlgorithmPriorityTemplate G_DefaultAlgorithmPriorityTemplate = TSSHStandardAlgorithmPriorityTemplate.sapDefault;
		
		public const short sbSSH1 = (short)1;
		
		public const short sbSSH2 = (short)2;
		
		public const int OBFUSCATE_MAGIC_VALUE = 200657534;
		
		public const int OBFUSCATE_MAX_PADDING = 8192;
		
		public const int OBFUSCATE_SEED_LENGTH = 16;
		
		public const int OBFUSCATE_HASH_ITERATIONS = 6000;
		
		public const int OBFUSCATE_KEY_LENGTH = 16;
		
		public const int CURVE25519_SIZE = 32;
		
		public const int CURVE448_SIZE = 56;
		
		///<summary>
		///
		///``New password needed``
		/// 
		///New password needed
		///</summary>
		public const string SNewPasswordRequest = "New password needed";
		
		///<summary>
		///
		///``Session-requesting tunnel objects are only allowed``
		/// 
		///Session-requesting tunnel objects are only allowed
		///</summary>
		public const string SSessionRequestintTunnelsAreOnlyAllowed = "Session-requesting tunnel objects are only allowed";
		
		/// <summary>
		/// Stays null until SSHMemoryManager first runs, so other code should go through that
		/// method rather than read this field directly.
		/// </summary>
		internal static SBUtils.TElByteArrayManager G_SSHMemoryManager = (SBUtils.TElByteArrayManager)null;
		
		public static byte[] SSHEncodeString
			(string S, bool UseUTF8, System.Text.Encoding CustomEncoding, SBChSConv.TPlConverter Converter) {
			string tmpStr1 = S;
			int tmpInt1;
			if (S != null) {
				tmpInt1  = tmpStr1.Length;
			}
			else {
				tmpInt1 = 0;
			}
			byte[] result;
			if (tmpInt1 == 0) {
				result =  SBUtils.__Global.EmptyArray();
				return result;
			}
			// When CustomEncoding is set, Converter and UseUTF8 are ignored; for example S = "abc"
			// with a custom encoding never reaches the UTF-8 branch.
			if (CustomEncoding != null) {
				result =  CustomEncoding.GetBytes(S);
			}
			else {
				if (Converter != null) {
					// The Converter works on bytes, so the string is first turned into UTF-16
					// little-endian bytes before conversion with a zero flag.
					byte[] buf = System.Text.Encoding.Unicode.GetBytes(S);
					byte[] o;
					Converter.Convert(buf, out o, (short)0);
					result =  SBUtils.__Global.BytesOfAnsiString(o);
				}
				else {
					if (UseUTF8) {
						result =  SBStrUtils.__Global.StrToUTF8(S);
					}
					else {
						result =  SBStrUtils.__Global.StrToDefEncoding(S);
					}
				}
			}
			return result;
		}


		public static string SSHDecodeString
			(byte[] Buf, bool UseUTF8, System.Text.Encoding CustomEncoding, SBChSConv.TPlConverter Converter) {
			byte[] tmpArray1 = Buf;
			int tmpInt1;
			if (Buf != null) {
				tmpInt1  = tmpArray1.Length;
			}
			else {
				tmpInt1 = 0;
			}
			string result;
			if (tmpInt1 == 0) {
				result = "";
				return result;
			}
			if (CustomEncoding != null) {
				result = CustomEncoding.GetString(Buf, 0, Buf.Length);
			}
			else {
				if (Converter != null) {
					byte[] buf = SBUtils.__Global.AnsiStringOfBytes(Buf);
					byte[] o;

					Converter.Convert(buf, out o, (short)0);
					// Reverses the encode path by reading the converter output as UTF-16; a null
					// output is read with length 0, giving an empty string.
					result = System.Text.Encoding.Unicode.GetString(o, 0, o != null ? o.Length : 0);
				}
				else {
					if (UseUTF8) {
						result = SBStrUtils.__Global.UTF8ToStr(Buf);
					}
					else {
						result = SBStrUtils.__Global.DefEncodingToStr(Buf);
					}
				}
			}
			return result;
		}
		
		public static SBUtils.TElByteArrayManager SSHMemoryManager() {
			// The unlocked check skips the lock once the manager exists, while the second check
			// inside the lock keeps two threads from each creating and registering one.
			if (G_SSHMemoryManager == null) {
				SBUtils.__Global.AcquireGlobalLock();
				try {
					if (G_SSHMemoryManager == null) {
						G_SSHMemoryManager = new SBUtils.TElByteArrayManager();
						SBUtils.__Global.RegisterGlobalObject(G_SSHMemoryManager);
					}
				}
				finally {
					// Runs in finally so the global lock is released even if construction or
					// registration throws.
					SBUtils.__Global.ReleaseGlobalLock();
				}
			}
			return G_SSHMemoryManager;
		}
	}
}
