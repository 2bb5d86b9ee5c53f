using System;
using SBStrUtils;
using SBUtils;
using SBRandom;
using SBMath;
using SBASN1Tree;
using SBEncoding;
using integer = System.Int32;
using word = System.UInt16;
using SBConstants;
using SBTypes;

namespace SBPublicKeyCrypto
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public static class __Global
	{

		internal const string SBufferTooSmall = "Output buffer is too small";
		internal const string SUnsupportedAlgorithm = "Unsupported algorithm: {0}";
		internal const string SUnsupportedAlgorithmInt = "Unsupported algorithm: {0}";
		internal const string SNotASigningAlgorithm = "Algorithm does not support signing";
		internal const string SFailedBase64Encode = "Encode to Base64 failed.";
		internal const string SFailedBase64Decode = "Decode from Base64 failed.";
		internal const string SInvalidPEM = "Invalid PEM data";
		internal const string SInvalidXML = "Invalid XML string";
		internal const string SPEMWriteError = "PEM write error";
		internal const string SInvalidKeyMaterialType = "Invalid key material type";
		internal const string SInvalidPublicKey = "Invalid public key";
		internal const string SInvalidSecretKey = "Invalid secret key";
		internal const string SInvalidPassphrase = "Invalid passphrase";
		internal const string SInputTooLong = "Input is too long";
		internal const string SPublicKeyNotFound = "Public key not found";
		internal const string SSecretKeyNotFound = "Secret key not found";
		internal const string SKeyNotFound = "Key not found";
		internal const string SKeyNotValid = "The key is invalid";
		internal const string SBadKeyMaterial = "Bad key material";
		internal const string SOnlyDetachedSigningSupported = "Only detached signatures are supported";
		internal const string SInvalidBase64Encoding = "Invalid Base64 encoding";
		internal const string SUnsupportedKeyMaterial = "Unsupported key material";
		internal const string SAsyncOperationFailed = "Async operation failed";
		internal const string SAsyncOperationPending = "Async operation pending";
		internal const string SNoAsyncOperationPending = "No async operation pending";
		internal const string SIncorrectFunctionCall = "Incorrect function call";
		internal const string SInvalidKeyParameters = "Invalid key parameters";
		internal const string SInvalidAlgorithmIdentifier = "Invalid algorithm identifier";
		internal static readonly TByteArrayConst SB_ALGSCHEME_PKCS1 = "pkcs#1";
		internal static readonly TByteArrayConst SB_ALGSCHEME_OAEP = "oaep";
		internal static readonly TByteArrayConst SB_ALGSCHEME_PSS = "pss";
		public static bool G_CheckKeyIntegrityBeforeUse = true;
		internal static integer SB_PKC_BUFFER_SIZE = 256*1024;
		
		public static readonly string[] xmlRSAParamNames = new string[]{
			"Modulus", "Exponent", "D", "P", "Q", "DP", "DQ", "InverseQ"
		};

		public static readonly string[] xmlDSAParamNames = new string[]{
			"P", "Q", "G", "Y", "X"
		};

		public static readonly string[] xmlDHParamNames = new string[]{
			"P", "G", "Y", "X", "Generator", "Public"
		};

		public static readonly string[] xmlElGamalParamNames = new string[]{
			"P", "G", "Y", "X", "Generator", "Public"
		};
			
		internal static string ConvertToBase64String(byte[] Buf)
		{
			byte[] Buffer = null;
			byte[] B = null;
			int I = (0);

			int BufLen = SBUtils.Unit.GetLength(Buf);
			while ((I < BufLen) && (Buf[I] == ((byte)(0)))) I++;
			
			if (I > 0) 
			{
				BufLen -= I;
				SBUtils.__Global.SetLength(ref Buffer, BufLen);
				if (BufLen > 0)
				{
					SBUtils.__Global.SBMove(Buf, I, Buffer, 0, BufLen);
				}
			} 
			else 
			{
				Buffer = SBUtils.__Global.CloneArray(Buf);
			} // if

			string result;

			if (SBUtils.Unit.GetLength(Buffer) == 0) 
			{
				result = "";
				return result;
			} 
			I = 0;
			   

			SBEncoding.__Global.Base64Encode(Buffer, ref B, ref I, false);
			SBUtils.__Global.SetLength(ref B, I);
			if (!SBEncoding.__Global.Base64Encode(Buffer, ref B, ref I, false)) 
			{
				throw new EElPublicKeyCryptoError(SFailedBase64Encode);
			} // if
			SBUtils.__Global.SetLength(ref B, I);
			result = SBUtils.__Global.StringOfBytes(B);
			SBUtils.__Global.ReleaseArrays(ref Buffer, ref B);
			string tmpRetVar = result;
			return tmpRetVar;
		}

		internal static byte[] ConvertFromBase64String(string S)
		{
			byte[] buf = null;
			byte[] result = null;
			
			if (SBUtils.Unit.StringLength(S) == 0) 
			{
				SBUtils.__Global.SetLength(ref result, 0);
				return result;
			} 
			
			SBUtils.__Global.SetLength(ref buf, SBUtils.Unit.StringLength(S));
			integer J = 0;
			for (int I = 0, stop = SBUtils.Unit.StringLength(S) - 1;I <= stop; I++)
			{
				if ((byte)S[I] > 32 && !char.IsWhiteSpace(S[I]))
				{
					buf[J] = (byte)S[I];
					J++;
				} // if
			}	
            SBUtils.__Global.SetLength(ref buf, J);

			int l = (0);

			SBEncoding.__Global.Base64Decode(buf, ref result, ref l);
			SBUtils.__Global.SetLength(ref result, l);
			if (SBEncoding.__Global.Base64Decode(buf, ref result, ref l) != 0)
			{
				throw new EElPublicKeyCryptoError(SFailedBase64Decode);
			} // if
						
			SBUtils.__Global.SetLength(ref result, l);
			SBUtils.__Global.ReleaseArray(ref buf);
			return result;
		}

		private static string XmlStringRemoveComments(string Str)
		{
			string result = Str;
			int i = SBStrUtils.__Global.StringIndexOf(result, "<!--");
			while (i >= 0)
			{
				int j = SBStrUtils.__Global.StringIndexOf(result, "-->");
				if (j < 0 || j < i)
				{
					throw new EElPublicKeyCryptoError(SInvalidXML);
				}

                result = SBStrUtils.__Global.StringSubstring(result, 0, i - 0) + SBStrUtils.__Global.StringSubstring(result, j + 3);
				i = SBStrUtils.__Global.StringIndexOf(result, "<!--");
			}

			return result;
		}


		private static string XmlStringReadElement(string Str, ref string LocalName, ref int CurPos)
		{

			int I = CurPos;

			// Seek the beginning of the tag
			while (I < SBUtils.Unit.StringLength(Str) - 1 && Str[I] != '<') I++;
			if (I >= SBUtils.Unit.StringLength(Str) - 1)
			{
				// Reached the end of the string
				CurPos = I;
				LocalName = "";
				string tmpRetVar = "";
				return tmpRetVar;
			} // if

			I++;
			CurPos = I; // The beginning of the tag name
			// Seek the end of the tag name
			int colonPos = (-1);
			while (I < SBUtils.Unit.StringLength(Str) - 1 && (Str[I] > ' ' && Str[I] != '>') && Str[I] != '/')
			{
				I++;
				if (Str[I] == ':')
				{
					if (colonPos >= 0)
					{
						throw new EElPublicKeyCryptoError(SInvalidXML);
					}
					colonPos = I;
				}
			}
			if (I == CurPos)
			{
				throw new EElPublicKeyCryptoError(SInvalidXML);
			} // if

			string Name = SBStrUtils.__Global.StringSubstring(Str, CurPos, I - CurPos);

			// Set the content
			if (colonPos >= 0)
			{
                LocalName = SBStrUtils.__Global.StringSubstring(Str, colonPos + 1, I - colonPos - 1);
			}
			else
			{
				LocalName = Name;
			}

			// Only "/>" closes an empty tag; a slash inside an attribute value, such as a namespace URL, does not
			while (I < SBUtils.Unit.StringLength(Str) - 1 && (Str[I] != '>' && !(Str[I] == '/' && Str[I + 1] == '>'))) I++;

			if (I >= SBUtils.Unit.StringLength(Str) - 1)
			{
				throw new EElPublicKeyCryptoError(SInvalidXML);
			} // if

			if (Str[I] == '/')
			{
				// Empty tag, skip and return ""
				I++;
				if (I >= SBUtils.Unit.StringLength(Str) - 1 || Str[I] != '>')
				{
					throw new EElPublicKeyCryptoError(SInvalidXML);
				} // if
				string tmpRetVar2 = "";
				CurPos = I + 1;
				return tmpRetVar2;
			} // if

			// Search for the closing tag
			string tmpRetVar1;
			colonPos = SBStrUtils.__Global.StringIndexOf(Str, "</" + Name + ">");
			if (colonPos < I)
			{
				throw new EElPublicKeyCryptoError(SInvalidXML);
			} // if
			tmpRetVar1 = SBStrUtils.__Global.StringSubstring(Str, I + 1, colonPos - I - 1);
			CurPos = colonPos + SBUtils.Unit.StringLength(Name) + 3;
			return tmpRetVar1;
			
		}
				
		internal static byte[][] ParseXmlString(string Str, string KeyValueName, string[] ParamNames)
		{
			string LocalName = null;
			string S = XmlStringRemoveComments(Str);
			int i = (0);
			S = XmlStringReadElement(S, ref LocalName, ref i);
			if (LocalName != KeyValueName)
			{
				throw new EElPublicKeyCryptoError(SInvalidXML);
			} // if
			byte[][] result = null;
			SBUtils.__Global.SetLength(ref result, SBUtils.Unit.GetLength(ParamNames));
			i = 0;
			while (i < SBUtils.Unit.StringLength(S) - 1)
			{
				string s = XmlStringReadElement(S, ref LocalName, ref i);
				int tmp1 = SBUtils.Unit.GetLength(ParamNames);				
				if (tmp1 - 1 >= 0)
				{					
					for (int I = 0, stop = tmp1 - 1; I <= stop; I++)
					{					
						if (LocalName == ParamNames[I])
						{						
							result[I] = ConvertFromBase64String(s);
							break;
						} // if
					} // forend
				}
			}
			return result;
		}
		
	}
}
