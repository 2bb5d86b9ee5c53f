// Replacement for the lost function of the crypto library's SBPoly1305 unit: the one-time
// authenticator of RFC 8439, handed on to BouncyCastle.
using System.Runtime.InteropServices;

namespace SBPoly1305
{
	[ComVisible(true)]
	public class __Global
	{
		/// <summary>The 16-byte Poly1305 tag of Data under the 32-byte one-time Key.</summary>
		public static byte[] GeneratePoly1305(byte[] Key, byte[] Data)
		{
			Org.BouncyCastle.Crypto.Macs.Poly1305 Mac = new Org.BouncyCastle.Crypto.Macs.Poly1305();
			Mac.Init(new Org.BouncyCastle.Crypto.Parameters.KeyParameter(Key));
			Mac.BlockUpdate(Data, 0, (Data != null) ? Data.Length : 0);
			byte[] Tag = new byte[16];
			Mac.DoFinal(Tag, 0);
			return Tag;
		}
	}
}
