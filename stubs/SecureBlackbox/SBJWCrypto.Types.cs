// Lost types of SBJWCrypto (JSON Web Signature/Encryption/Key): the enums in the order of the
// unit's own name tables (SKeyTypeValues, SSignAlgorithmValues, SKeyAlgorithmValues, SEncAlgorithmValues,
// SCompressionValues, SKeyUseValues) and the result codes.
using System.Runtime.InteropServices;

namespace SBJWCrypto
{
	[ComVisible(true)]
	public enum TSBJWKeyType { jwkUnknown, jwkEllipticCurve, jwkOctetSequence, jwkRSA }

	[ComVisible(true)]
	public enum TSBJWSignAlgorithm
	{
		jwsalUnknown, jwsalHS256, jwsalHS384, jwsalHS512, jwsalRS256, jwsalRS384, jwsalRS512,
		jwsalES256, jwsalES384, jwsalES512, jwsalPS256, jwsalPS384, jwsalPS512, jwsalNone
	}

	[ComVisible(true)]
	public enum TSBJWKeyAlgorithm
	{
		jwkalUnknown, jwkalDirect, jwkalRSA1_5, jwkalRSA_OAEP, jwkalRSA_OAEP_256, jwkalA128KW, jwkalA192KW, jwkalA256KW,
		jwkalECDH_ES, jwkalECDH_ES_A128KW, jwkalECDH_ES_A192KW, jwkalECDH_ES_A256KW, jwkalA128GCMKW, jwkalA192GCMKW, jwkalA256GCMKW,
		jwkalPBES2_HS256_A128KW, jwkalPBES2_HS384_A192KW, jwkalPBES2_HS512_A256KW
	}

	[ComVisible(true)]
	public enum TSBJWEncAlgorithm { jwealA128CBC_HS256, jwealA192CBC_HS384, jwealA256CBC_HS512, jwealA128GCM, jwealA192GCM, jwealA256GCM }

	[ComVisible(true)]
	public enum TSBJWCompression { jwcNone, jwcDeflate }

	[ComVisible(true)]
	public enum TSBJWKeyUse { jwuseUnknown, jwuseSignature, jwuseEncryption }

	[ComVisible(true)]
	public enum TSBJWDecryptionResult { jwdrSuccess, jwdrFailure, jwdrInvalidInput, jwdrKeyNotFound, jwdrInvalidAuthTag, jwdrInvalidCompression }

	[ComVisible(true)]
	public enum TSBJWValidationResult { jwvrSuccess, jwvrFailure, jwvrNotSigned, jwvrKeyNotFound, jwvrInvalidSignature }
}
