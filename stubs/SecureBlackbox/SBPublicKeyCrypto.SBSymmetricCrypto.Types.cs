// Replacement for small lost types of SBPKCS5, SBPublicKeyCrypto and SBSymmetricCrypto: the PBE
// algorithm table entries of SBPKCS5 (algorithm codes and OIDs as SBConstants gives them), the list
// type used with collection initialisers in TElRSAPublicKeyCrypto, the context option codes, and
// the key derivation algorithm selector of TElSymmetricKeyMaterial.
using SBConstants;

namespace SBPKCS5
{
	internal static class SharedUtils
	{
		public const int _SB_PKCS5_ALG_PBES1_MD2_DES = 29217;
		public const int _SB_PKCS5_ALG_PBES1_MD2_RC2 = 29218;
		public const int _SB_PKCS5_ALG_PBES1_MD5_DES = 29219;
		public const int _SB_PKCS5_ALG_PBES1_MD5_RC2 = 29220;
		public const int _SB_PKCS5_ALG_PBES1_SHA1_DES = 29221;
		public const int _SB_PKCS5_ALG_PBES1_SHA1_RC2 = 29222;
		public const int _SB_PKCS5_ALG_PBES2 = 29250;
		public static readonly TByteArrayConst _SB_OID_PBES1_MD2_DES = SBConstants.__Global.SB_OID_PBE_MD2_DES;
		public static readonly TByteArrayConst _SB_OID_PBES1_MD2_RC2 = SBConstants.__Global.SB_OID_PBE_MD2_RC2;
		public static readonly TByteArrayConst _SB_OID_PBES1_MD5_DES = SBConstants.__Global.SB_OID_PBE_MD5_DES;
		public static readonly TByteArrayConst _SB_OID_PBES1_MD5_RC2 = SBConstants.__Global.SB_OID_PBE_MD5_RC2;
		public static readonly TByteArrayConst _SB_OID_PBES1_SHA1_DES = SBConstants.__Global.SB_OID_PBE_SHA1_DES;
		public static readonly TByteArrayConst _SB_OID_PBES1_SHA1_RC2 = SBConstants.__Global.SB_OID_PBE_SHA1_RC2;
		public static readonly TByteArrayConst _SB_OID_PBES2 = SBConstants.__Global.SB_OID_PBES2;
		public const int _SB_HF_MD2 = 28931;
		public const int _SB_HF_MD5 = 28930;
		public const int _SB_HF_SHA1 = 28929;
		public const int _SB_ALG_DES = 28674;
		public const int _SB_ALG_RC2 = 28676;
	}
}

namespace SBPublicKeyCrypto
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public class PList<T> : System.Collections.Generic.List<T>
	{
	}

	/// <summary>
	/// Mode codes passed to the providers' EncryptInit/DecryptInit for public-key contexts.
	/// </summary>
	public static class TSBCryptoContextOptions
	{
		public const int pkcoNone = 0;
	}
}

namespace SBSymmetricCrypto
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public enum TSBKeyDerivationAlgorithm : int
	{
		kdaPKCS5v2 = 0,
		kdaBCrypt = 1,
		kdaSCrypt = 2,
	}
}
