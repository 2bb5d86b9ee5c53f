using System;
using SBConstants;
using SBHashFunction;
using SBPublicKeyCrypto;
using SBStrUtils;
using SBUtils;
using SBEncoding;
using SBSymmetricCrypto;
using SBCryptoProv;
using integer = System.Int32;
using SBTypes;

namespace SBPKCS5
{
	
	[System.Runtime.InteropServices.ComVisible(true)]
	public static class __Global
	{
		
		public const int ERROR_FACILITY_PKCS5 = 7168;
		public const int SB_PKCS5_ERROR_UNSUPPORTED_ALGORITHM = 7169;
		internal const string SUnsupportedAlgorithm = "Unsupported algorithm: %s";
		internal const string SUnsupportedAlgorithmInt = "Unsupported algorithm: %d";
		internal const string SWrongInput = "Wrong input";
		internal const string SUnsupportedPRF = "Unsupported pseudorandom function: {0}";

		internal const string SInvalidParameters = "Invalid parameters";
		internal const string SInternalError = "Internal error";
		internal const string SDigestTooShort = "Digest too short";
		internal const string SInvalidSaltOrIterationCount = "Invalid salt or iteration count";
		internal const integer SB_PKCS5_SUPPORTED_COUNT = 7;
		public static readonly int[] SB_PKCS5_SUPPORTED_ALGs = new int[]{
			SharedUtils._SB_PKCS5_ALG_PBES1_MD2_DES, SharedUtils._SB_PKCS5_ALG_PBES1_MD5_DES, SharedUtils._SB_PKCS5_ALG_PBES1_SHA1_DES, SharedUtils._SB_PKCS5_ALG_PBES1_MD2_RC2, SharedUtils._SB_PKCS5_ALG_PBES1_MD5_RC2, SharedUtils._SB_PKCS5_ALG_PBES1_SHA1_RC2, SharedUtils._SB_PKCS5_ALG_PBES2
		};

		public static readonly TByteArrayConst[] SB_PKCS5_SUPPORTED_OIDs = new TByteArrayConst[]{
			SharedUtils._SB_OID_PBES1_MD2_DES, SharedUtils._SB_OID_PBES1_MD5_DES, SharedUtils._SB_OID_PBES1_SHA1_DES, SharedUtils._SB_OID_PBES1_MD2_RC2, SharedUtils._SB_OID_PBES1_MD5_RC2, SharedUtils._SB_OID_PBES1_SHA1_RC2, SharedUtils._SB_OID_PBES2
		};
		
		public static readonly int[] SB_PKCS5_HASH_FUNCTIONS = new int[]{
			SharedUtils._SB_HF_MD2, SharedUtils._SB_HF_MD5, SharedUtils._SB_HF_SHA1, SharedUtils._SB_HF_MD2, SharedUtils._SB_HF_MD5, SharedUtils._SB_HF_SHA1, 32767
		};
		
		public static readonly int[] SB_PKCS5_BLOCK_FUNCTIONS = new int[]{
			SharedUtils._SB_ALG_DES, SharedUtils._SB_ALG_DES, SharedUtils._SB_ALG_DES, SharedUtils._SB_ALG_RC2, SharedUtils._SB_ALG_RC2, SharedUtils._SB_ALG_RC2, 32767
		};

		public static readonly int[] SB_PKCS5_PBES_FUNCTIONS = new int[]{
			29249, 29249, 29249, 29249, 
			29249, 29249, 29250
		};
						
		public static readonly int[] SB_PKCS5_PR_FUNCTIONS = new int[]{
			29441, 29442, 29443,
			29444, 29445, 29463,
			29464, 29465, 29466, 29467,
			29468, 29469, 29470, 29471,
			29472, 29473, 29474
		};

		public static string DeriveRouteOneOTP(string Input, string Password)
		{
			string result;

			byte[] tmp = null;
			byte[] Salt = SBEncoding.__Global.Base64DecodeArray(Input);
			if (SBUtils.Unit.GetLength(Salt) < 8) 
			{
				throw new EElRouteOneOTPError(__Global.SWrongInput);
            } // if
			byte[] Salt1 = SBStrUtils.__Global.SBCopy(Salt, 0, 4);
			byte[] Salt2 = SBStrUtils.__Global.SBCopy(Salt, 4, 4);
			Salt = SBStrUtils.__Global.SBCopy(Salt, 8, SBUtils.Unit.GetLength(Salt) - 8);
			byte[] Pass = SBUtils.__Global.BytesOfString(Password);
			TElHashFunction HashFunction = new TElHashFunction(SharedUtils._SB_HF_MD5);
			try 
			{
				for (int msg = (1), stop = (1000); msg <= stop; msg++)
				{
					HashFunction.Reset();
					HashFunction.Update(Salt1);
					SBUtils.__Global.ReleaseArray(ref Salt1);
					HashFunction.Update(Pass);
					Salt1 = HashFunction.Finish();

					HashFunction.Reset();
					HashFunction.Update(Salt2);
					SBUtils.__Global.ReleaseArray(ref Salt2);
					HashFunction.Update(Pass);
					Salt2 = HashFunction.Finish();
				}	
			}
			finally
			{
				((System.IDisposable)(HashFunction)).Dispose();
			}
            SBUtils.__Global.SetLength(ref tmp, 32);
			SBUtils.__Global.SBMove(Salt1, 0, tmp, 0, 16);
			SBUtils.__Global.SBMove(Salt2, 0, tmp, 16, 16);
			SBUtils.__Global.ReleaseArrays(ref Pass, ref Salt1, ref Salt2);
			TElSymmetricKeyMaterial Key = new TElSymmetricKeyMaterial();
			try 
			{
				Key.Key = SBStrUtils.__Global.SBCopy(tmp, 0, 24);
				Key.IV = SBStrUtils.__Global.SBCopy(tmp, 24, 8);
				SBUtils.__Global.ReleaseArray(ref tmp);
				TEl3DESSymmetricCrypto _3DES = new TEl3DESSymmetricCrypto();
				try 
				{
					_3DES.KeyMaterial = Key;
					int BytesProcessed = (0);
					_3DES.Decrypt(Salt, 0, SBUtils.Unit.GetLength(Salt), ref Salt, 0, ref BytesProcessed);
					SBUtils.__Global.SetLength(ref Salt, BytesProcessed);
					_3DES.Decrypt(Salt, 0, SBUtils.Unit.GetLength(Salt), ref Salt, 0, ref BytesProcessed);
					SBUtils.__Global.SetLength(ref Salt, BytesProcessed);
				}
				finally
				{
					((System.IDisposable)(_3DES)).Dispose();
				}
				
			}
			finally
			{
				((System.IDisposable)(Key)).Dispose();
			} 
			string S = SBUtils.__Global.StringOfBytes(Salt);
			SBUtils.__Global.ReleaseArray(ref Salt);
			string[] St = SBStrUtils.__Global.StringSplit(S, ':');
			if (SBUtils.Unit.GetLength(St) != 2)
			{
				throw new EElRouteOneOTPError(__Global.SWrongInput);
			} // if
			SBUtils.__Global.ReleaseString(ref S);
			integer i;
			if (!SBStrUtils.__Global.TryStrToInt(St[0], out i))
			{
				throw new EElRouteOneOTPError(__Global.SWrongInput);
			} // if
			HashFunction = new TElHashFunction(SharedUtils._SB_HF_SHA1);
			try 
			{
				Salt = SBUtils.__Global.BytesOfString(St[1]);
				HashFunction.Update(Salt, 0, SBUtils.Unit.GetLength(Salt));
				SBUtils.__Global.ReleaseArray(ref Salt);
				Salt = HashFunction.Finish();
				for (int msg1 = (1), stop1 = (i - 2); msg1 <= stop1; msg1++)
				{
					HashFunction.Reset();
					HashFunction.Update(Salt, 0, SBUtils.Unit.GetLength(Salt));
					SBUtils.__Global.ReleaseArray(ref Salt);
					Salt = HashFunction.Finish();
				}	

				result = SBEncoding.__Global.Base64EncodeArray(Salt, false);
				SBUtils.__Global.ReleaseArray(ref Salt);
			}
			finally
			{
				((System.IDisposable)(HashFunction)).Dispose();
			}
			
			return result;
		}

		
	}
}
