/*
 * Both methods delegate to the shared manager from SBCryptoProvManager, one reading its
 * DefaultCryptoProvider property, the other passing a provider metaclass to its
 * SetDefaultCryptoProviderType.
 */
using System.Security.Cryptography;

namespace SBCryptoProvDefault
{
	using SBCryptoProv;
	using SBCryptoProvManager;
	using System.Security;
	using System.Runtime.InteropServices;

	[ComVisible(true)]
	public static class __Global
	{
		public static TElCustomCryptoProvider DefaultCryptoProvider()
		{
			return SBCryptoProvManager.__Global.DefaultCryptoProviderManager().DefaultCryptoProvider;
		}

		public static void SetDefaultCryptoProviderType(TElCustomCryptoProvider.MetaClass Value)
		{
			SBCryptoProvManager.__Global.DefaultCryptoProviderManager().SetDefaultCryptoProviderType(Value);
		}
	}
}
