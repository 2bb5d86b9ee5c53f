// Replacement for the crypto library's lost SBPGPDefs and SBPGPPacket units: the OpenPGP packet tags
// (RFC 4880 4.3), the secret key protection usages (5.5.3) and the ZIP compression number (9.3).
namespace SBPGPDefs
{
	public class __Global
	{
		public const int SB_PGP_PACKET_PKE = 1;
		public const int SB_PGP_PACKET_SIGNATURE = 2;
		public const int SB_PGP_PACKET_SKE = 3;
		public const int SB_PGP_PACKET_ONE_PASS_SIGNATURE = 4;
		public const int SB_PGP_PACKET_SECRET_KEY = 5;
		public const int SB_PGP_PACKET_PUBLIC_KEY = 6;
		public const int SB_PGP_PACKET_SECRET_SUBKEY = 7;
		public const int SB_PGP_PACKET_COMPRESSED = 8;
		public const int SB_PGP_PACKET_SYM_ENCRYPTED = 9;
		public const int SB_PGP_PACKET_LITERAL = 11;
		public const int SB_PGP_PACKET_TRUST = 12;
		public const int SB_PGP_PACKET_USER_ID = 13;
		public const int SB_PGP_PACKET_PUBLIC_SUBKEY = 14;
		public const int SB_PGP_PACKET_USER_ATTRIBUTES = 17;

		public const int SB_PGP_CA_ENCRYPT_SHA1 = 254;
		public const int SB_PGP_CA_ENCRYPT_CKSUM = 255;
	}
}

namespace SBPGPPacket
{
	public class __Global
	{
		public const int PGP_PACKET_TAG_COMPRESSED = 8;
		public const int PGP_PACKET_TAG_SYMMETRICALLY_ENCRYPTED = 9;
		public const int PGP_PACKET_TAG_SYMMETRICALLY_ENCRYPTED_INTEGRITY_PROTECTED = 18;

		public const int PGP_COMPRESS_ALGORITHM_ZIP = 1;
	}
}

namespace SBPGPConstants
{
	// The armor lines (RFC 4880 6.2, 7): "-----" BEGIN_LINE header "-----".
	public class __Global
	{
		public static readonly byte[] BEGIN_LINE = SBUtils.__Global.BytesOfString("BEGIN PGP ");
		public static readonly byte[] END_LINE = SBUtils.__Global.BytesOfString("END PGP ");
		public static readonly byte[] CLEARTEXT_ID = SBUtils.__Global.BytesOfString("-----BEGIN PGP SIGNED MESSAGE-----");
	}
}

namespace SBPGPStreams
{
	// Bytes of the cleartext signature framework's dash escaping and line ends.
	public static class TSBPGPConstants
	{
		public const byte HYPHEN = 45;
		public const byte SPACE = 32;
		public const byte CR = 13;
		public const byte LF = 10;
	}

	public enum TSBPGPPacketVersion
	{
		pv3 = 3
	}
}
