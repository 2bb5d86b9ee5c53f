/*
 * Declares internal static holder classes, each exposing one public mutable static field named
 * ref_value; the short fields start at zero, and PByteArray holds a byte array.
 */
namespace SBSSHTerm
{
	#region Interface part
	#region Types and constant definitions
	
	internal static class TTerminalOpCode
	{
		/// <summary>
		/// Being static, one value is shared by every caller in the assembly, so a write here is
		/// seen everywhere.
		/// </summary>
		public static short ref_value = 0;
	}
	

	#endregion
	#endregion
}


namespace SBSSHCommon
{
	#region Interface part
	#region Types and constant definitions
	
	internal static class TSSHVersion
	{
		public static short ref_value = 0;
	}
	
	internal static class TSSHVersions
	{
		public static short ref_value = 0;
	}
	
	internal static class TSSHEncryptionAlgorithm
	{
		public static short ref_value = 0;
	}
	
	internal static class TSSHCompressionAlgorithm
	{
		public static short ref_value = 0;
	}
	
	internal static class TSSHMacAlgorithm
	{
		public static short ref_value = 0;
	}
	
	internal static class TSSHKexAlgorithm
	{
		public static short ref_value = 0;
	}
	
	internal static class TSSHPublicKeyAlgorithm
	{
		public static short ref_value = 0;
	}
	

	#endregion
	#region Consts
	
	internal static class PByteArray
	{
		/// <summary>
		/// No initializer is given, so this starts as null until assigned.
		/// </summary>
		public static byte[] ref_value;
	}
	

	#endregion
	#endregion
}
