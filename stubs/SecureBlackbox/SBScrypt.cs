// Replacement for the crypto library's lost SBScrypt unit: the scrypt key derivation (RFC 7914),
// handed on to BouncyCastle.
using System.Runtime.InteropServices;

namespace SBScrypt
{
	[ComVisible(true)]
	public class __Global
	{
		/// <summary>Derives KeyLen bytes from the UTF-8 Password and Salt with cost N, block size R and parallelism P.</summary>
		public static byte[] scrypt(string Password, byte[] Salt, ulong N, int R, int P, uint KeyLen)
		{
			return Org.BouncyCastle.Crypto.Generators.SCrypt.Generate(System.Text.Encoding.UTF8.GetBytes(Password ?? ""), Salt ?? new byte[0], (int)N, R, P, (int)KeyLen);
		}
	}
}
