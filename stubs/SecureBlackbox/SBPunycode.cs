// Replacement for the lost helpers of the crypto library's SBPunycode unit (RFC 3492 encode_digit/encode_basic).
namespace SBPunycode
{
	public partial class __Global
	{
		/// <summary>Digit 0..25 as 'a'..'z', 26..35 as '0'..'9'; upper-case letters when Flag is set.</summary>
		internal static char EncodeDigit(int D, bool Flag)
		{
			return (char)(D + 22 + 75 * (D < 26 ? 1 : 0) - ((Flag ? 1 : 0) << 5));
		}

		/// <summary>A basic code point forced to upper case when Flag is set, to lower case otherwise.</summary>
		internal static char EncodeBasic(char Bcp, bool Flag)
		{
			if (Bcp >= 'a' && Bcp <= 'z' && Flag)
				return (char)(Bcp - 32);
			if (Bcp >= 'A' && Bcp <= 'Z' && !Flag)
				return (char)(Bcp + 32);
			return Bcp;
		}
	}
}
