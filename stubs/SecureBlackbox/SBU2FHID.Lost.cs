// Lost part of the PIV card manager in SBU2FHID (SBCardManager.TElCryptoCardReader): GetKeyStorage,
// which GetCertStorage calls on first use. It gives the reader a PIV card crypto provider bound to
// the reader's card (handle, reader name and the card data read by the manager) and opens a
// certificate storage over that provider's single key container, so the card's slot keys and
// certificates appear in it.
using System;
using SBCryptoProv;

namespace SBCardManager
{
	public partial class TElCryptoCardReader
	{
		[System.Security.SecuritySafeCritical]
		public SBUniversalKeyStorage.TElUniversalKeyStorage GetKeyStorage()
		{
			if (FCryptoProv == null)
			{
				SBCryptoProvCardPIV.TElPIVCardCryptoProvider Prov = new SBCryptoProvCardPIV.TElPIVCardCryptoProvider(null);
				Prov.FCardHandle = FCardHandle;
				Prov.FReaderName = FReaderName;
				Prov.FCardData = SBUtils.__Global.CloneArray(FCardData);
				Prov.FAppID = SBUtils.__Global.CloneArray(FAID);
				Prov.FModulus = SBUtils.__Global.CloneArray(FModulus);
				Prov.FExponent = SBUtils.__Global.CloneArray(FExponent);
				FCryptoProv = Prov;
			}
			SBUniversalCertStorage.TElUniversalCertStorage Storage = new SBUniversalCertStorage.TElUniversalCertStorage();
			Storage.CryptoProvider = FCryptoProv;
			Storage.Open();
			return Storage;
		}
	}
}
