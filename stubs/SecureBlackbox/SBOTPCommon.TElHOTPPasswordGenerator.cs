// Lost part of SBOTPCommon.TElHOTPPasswordGenerator: the RFC 4226 computation (HMAC of the 8-byte
// counter under the key secret, dynamic truncation, PasswordLen decimal digits), on System.Security.Cryptography.
using System;
using System.Security.Cryptography;

namespace SBOTPCommon
{
	public partial class TElHOTPPasswordGenerator
	{
		protected string GeneratePassword(byte[] Value)
		{
			if (FKeySecret == null || FKeySecret.Length == 0)
				throw new EElOTPError(__Global.SB_OTP_ERROR_KEY_EMPTY);
			if (FPasswordLen <= 0)
				throw new EElOTPError(__Global.SB_OTP_ERROR_NO_PASSWORD_LENGTH);
			if (Value == null || Value.Length == 0)
				throw new EElOTPError(__Global.SB_OTP_ERROR_DATA_EMPTY);

			HMAC Mac;
			switch (FHashAlgorithm)
			{
				case 29441: Mac = new HMACSHA1(FKeySecret); break;
				case 29443: Mac = new HMACSHA256(FKeySecret); break;
				case 29444: Mac = new HMACSHA384(FKeySecret); break;
				case 29445: Mac = new HMACSHA512(FKeySecret); break;
				default: throw new EElOTPError(__Global.SB_OTP_ERROR_NOT_SUPPORTED_ALGORITHM);
			}
			byte[] Hash;
			using (Mac)
				Hash = Mac.ComputeHash(Value);

			int Offset = Hash[Hash.Length - 1] & 0x0F;
			long Code = ((Hash[Offset] & 0x7F) << 24) | (Hash[Offset + 1] << 16) | (Hash[Offset + 2] << 8) | Hash[Offset + 3];
			string Result = (Code % (long)Math.Pow(10, Math.Min(FPasswordLen, 18))).ToString();
			return Result.PadLeft(FPasswordLen, '0');
		}
	}
}
