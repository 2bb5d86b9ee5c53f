namespace SBCryptoProvBuiltInPKI
{
	using SBSharedResource;
	using SBMath;
	using SBConstants;
	using SBUtils;
	using SBStrUtils;
	using SBASN1;
	using SBCryptoProv;
	using SBPEM;
	using SBPKCS7Utils;
	using System.Security;
	using System.Security.Cryptography;
	using SBStringList;
	using System.Runtime.InteropServices;

	[ComVisible(true)]
	public static class __Global
	{
		// Trim leading zero's from the parameter
		internal static byte[] TrimParam(byte[] Par)
		{
			int i = 0;
			int parLen = (Par == null ? 0 : Par.Length);
			while ((i < parLen) && (Par[i] == 0))
				i++;

			byte[] retVal = SBStrUtils.__Global.Copy(Par, i, parLen - i);
			if ((retVal == null) || (retVal.Length == 0))
			{
				SBUtils.__Global.SetLength(ref retVal, 1);
				retVal[0] = 0;
			}

			return retVal;
		}

		internal static bool IsConsistentMGF(int MGFAlg, int HashAlg)
		{
			return (MGFAlg == 513)
				|| ((MGFAlg == 514) && (HashAlg == 28929))
				|| ((MGFAlg == 515) && (HashAlg == 28935))
				|| ((MGFAlg == 516) && (HashAlg == 28932))
				|| ((MGFAlg == 517) && (HashAlg == 28933))
				|| ((MGFAlg == 518) && (HashAlg == 28934))
				|| ((MGFAlg == 519) && (HashAlg == 28937))
				|| ((MGFAlg == 520) && (HashAlg == 28941));
		}

		// This procedure is a 'variant' of LIntToPointer that
		// allows for the exact length of the data buffer
		// to be used.
		internal static void LIntToByteArray(TLInt V, ref byte[] Arr)
		{
			// pull the data out so the array size can be set exact without
			// and without leading zeroes
			SBUtils.__Global.LIntToPointer(V, ref Arr);
		}
		
		/// <summary>
		/// Bit length of a big-endian unsigned value, e.g. a 128-byte modulus with its top bit set
		/// gives 1024. Leading zero bytes do not count.
		/// </summary>
		internal static int GetBitLength(byte[] V)
		{
			int Len = V != null ? V.Length : 0;
			for (int i = 0; i < Len; i++)
			{
				if (V[i] != 0)
				{
					int Bits = (Len - i - 1) * 8;
					for (int b = V[i]; b != 0; b >>= 1)
						Bits++;
					return Bits;
				}
			}
			return 0;
		}

		internal static readonly TByteArrayConst SB_KEYPROP_RSA_KEYFORMAT_PKCS1 = (TByteArrayConst)"pkcs#1";
		internal static readonly TByteArrayConst SB_KEYPROP_RSA_KEYFORMAT_OAEP = (TByteArrayConst)"oaep";
		internal static readonly TByteArrayConst SB_KEYPROP_RSA_KEYFORMAT_PSS = (TByteArrayConst)"pss";
	}
}
