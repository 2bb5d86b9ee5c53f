/*
 * Adds a PIN setting to the smart-card provider options. Init starts it empty, and Assign copies
 * it only when the source is also smart-card options; otherwise the PIN is left unchanged.
 */
using SBCryptoProv;
using System.Runtime.InteropServices;

namespace SBCryptoProvCard
{
	[ComVisible(true)]
	public class TElSmartCardCryptoProviderOptions : TElCustomCryptoProviderOptions
	{
		protected internal string FOperationPIN;

		protected override void Init()
		{
			base.Init();
			FOperationPIN = "";
		}

		public override void Assign(TElCustomCryptoProviderOptions Options)
		{
			base.Assign(Options);

			if (Options is TElSmartCardCryptoProviderOptions)
				FOperationPIN = (Options as TElSmartCardCryptoProviderOptions).FOperationPIN;
		}

		public string OperationPIN
		{
			get
			{
				return FOperationPIN;
			}

			set
			{
				FOperationPIN = value;
			}
		}
	}
}
