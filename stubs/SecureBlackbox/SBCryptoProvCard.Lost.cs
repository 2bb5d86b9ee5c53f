// Lost parts of SBCryptoProvCard, the shared base of the smart card crypto providers: the provider's
// Init (the key, context and object lists and their lock that Deinit frees), the key's constructor
// (EC domain parameters that UpdateECDomainParameters fills and Destroy frees), and the context's
// two constructors that the card contexts call (algorithm given by constant or by OID), written
// after the PKCS #11 context beside them.
using System;
using System.Collections;
using System.Security;
using SBCryptoProv;

namespace SBCryptoProvCard
{
	public abstract partial class TElSmartCardCryptoProvider
	{
		/// <summary>
		/// Runs from the base constructor: creates the lists and the lock that Deinit clears and
		/// frees. No key container is open yet.
		/// </summary>
		[SecuritySafeCritical]
		public override void Init()
		{
			base.Init();
			FLock = new SBSharedResource.TElSharedResource();
			FKeys = new ArrayList();
			FContexts = new ArrayList();
			FObjects = new ArrayList();
			FContainer = null;
			FCardHandle = IntPtr.Zero;
			FReaderName = "";
		}
	}

	public abstract partial class TElSmartCardCryptoKey
	{
		/// <summary>
		/// The EC domain parameters are owned by the key (Destroy frees them); Reset leaves the new
		/// key empty, as the object class does.
		/// </summary>
		public TElSmartCardCryptoKey(TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
		{
			FECDomainParameters = new SBECCommon.TElECDomainParameters();
			FHandle = IntPtr.Zero;
			FKeyContainer = null;
			Reset();
		}
	}

	public abstract partial class TElSmartCardCryptoContext
	{
		/// <summary>
		/// The card handle and reader come from the provider that creates the context; Init then
		/// sets the context type, applies Params and lets the derived class prepare the operation.
		/// </summary>
		[SecuritySafeCritical]
		public TElSmartCardCryptoContext(int Algorithm, int Mode, TElCustomCryptoKey Key, TSBSmartCardCryptoContextOperation Operation,
			TElCustomCryptoProvider Prov, TElCPParameters Params)
		{
			FKey = Key;
			FAlgorithm = Algorithm;
			FMode = Mode;
			FOperation = Operation;
			FProvider = Prov;
			SetProviderCard(Prov);
			FUseAlgorithmPrefix = true;
			FActualKeyHandle = IntPtr.Zero;
			FReleaseKeyHandle = false;
			FReleaseKeyObject = false;
			FOperationDone = false;
			// -1: no operation result recorded yet, and no card-side hash-and-sign mechanism
			FOperationResult = -1;
			FSpecSignMechanism = -1;
			Init(Params);
		}

		[SecuritySafeCritical]
		public TElSmartCardCryptoContext(byte[] AlgOID, byte[] AlgParams, int Mode, TElCustomCryptoKey Key, TSBSmartCardCryptoContextOperation Operation,
			TElCustomCryptoProvider Prov, TElCPParameters Params)
			: this(SBConstants.__Global.GetAlgorithmByOID(AlgOID, true), Mode, Key, Operation, Prov, Params)
		{
		}

		private void SetProviderCard(TElCustomCryptoProvider Prov)
		{
			TElSmartCardCryptoProvider CardProv = Prov as TElSmartCardCryptoProvider;
			if (CardProv != null)
			{
				FCardHandle = CardProv.FCardHandle;
				FReaderName = CardProv.FReaderName;
			}
			// the handle belongs to the provider, so the context never releases it
			FReleaseCardHandle = false;
		}
	}
}
