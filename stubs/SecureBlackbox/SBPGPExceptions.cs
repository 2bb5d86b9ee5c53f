// Replacement for exception classes of the crypto library's PGP units that the code throws and the
// SBPGPExceptions unit lost.
namespace SBPGPExceptions
{
	// A packet sequence that breaks the grammar of a key or keyring (RFC 4880 11.1, 11.2).
	public class EElPGPInvalidPGPPacketSequence : EElPGPPacketException
	{
		public EElPGPInvalidPGPPacketSequence(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
		public EElPGPInvalidPGPPacketSequence(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
		public EElPGPInvalidPGPPacketSequence(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
		public EElPGPInvalidPGPPacketSequence(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
		public EElPGPInvalidPGPPacketSequence(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
		public EElPGPInvalidPGPPacketSequence(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }
		public EElPGPInvalidPGPPacketSequence(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
		public EElPGPInvalidPGPPacketSequence(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
		public EElPGPInvalidPGPPacketSequence(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElPGPInvalidPGPPacketSequence(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElPGPInvalidPGPPacketSequence(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElPGPInvalidPGPPacketSequence(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElPGPInvalidPGPPacketSequence(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }
		public EElPGPInvalidPGPPacketSequence(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }
		public EElPGPInvalidPGPPacketSequence(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) { }
		public EElPGPInvalidPGPPacketSequence(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException) { }
		public EElPGPInvalidPGPPacketSequence(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }
		public EElPGPInvalidPGPPacketSequence(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
		public EElPGPInvalidPGPPacketSequence(string AMessage) : base(AMessage) { }
	}

	public class EElPGPInvalidPGPPublicKeyPacketSequence : EElPGPInvalidPGPPacketSequence
	{
		public EElPGPInvalidPGPPublicKeyPacketSequence(string AMessage) : base(AMessage) { }
	}

	public class EElPGPInvalidPGPSecretKeyPacketSequence : EElPGPInvalidPGPPacketSequence
	{
		public EElPGPInvalidPGPSecretKeyPacketSequence(string AMessage) : base(AMessage) { }
	}

	// A string-to-key specifier that is malformed or not supported.
	public class EElPGPInvalidS2KException : EElPGPKeyException
	{
		public EElPGPInvalidS2KException(string AMessage) : base(AMessage) { }
	}

	// A call with arguments the operation cannot take.
	public class EElPGPUserException : EElPGPException
	{
		public EElPGPUserException(string AMessage) : base(AMessage) { }
	}

	public class EElPGPInvalidDataException : EElPGPException
	{
		public EElPGPInvalidDataException(string AMessage) : base(AMessage) { }
	}
}
