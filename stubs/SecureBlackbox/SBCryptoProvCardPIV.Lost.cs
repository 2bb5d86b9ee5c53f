// Lost parts of SBCryptoProvCardPIV, the crypto provider over a PIV card (NIST SP 800-73) reached
// through PC/SC: the provider class TElPIVCardCryptoProvider, its options, its key container (the
// card's key slots 9A, 9C, 9D and 9E, each present when its certificate object is on the card), and
// the members lost from TElPIVCardCryptoKey (slot handle, key properties, Reset, on-card RSA and EC
// key generation) and TElPIVCardCryptoObject (slot handle, properties, Reset). The card signs with
// the slot's private key (PivRSASignature, PivECDSASignature); hashing is done by another provider
// (the context's PrepareOperation), and every other operation is refused as unsupported. All card
// work goes through SBPIVKey and SBSCWin, so it fails at the first winscard call where there is none.
using System;
using System.Runtime.InteropServices;
using System.Security;
using SBCryptoProv;
using SBCryptoProvCard;
using SBStringList;
using SBUtils;
using SBX509;

namespace SBCryptoProvCardPIV
{
	/// <summary>
	/// Options of the PIV card provider; OperationPIN (the PIV card application PIN) is verified
	/// before the card signs.
	/// </summary>
	[ComVisible(true)]
	public class TElPIVCardCryptoProviderOptions : TElSmartCardCryptoProviderOptions
	{
	}

	/// <summary>
	/// Crypto provider over the PIV card whose PC/SC handle it holds (FCardHandle).
	/// </summary>
	[ComVisible(true)]
	public class TElPIVCardCryptoProvider : TElSmartCardCryptoProvider
	{
		internal const int SB_ALGORITHM_PK_RSA = 29697;
		internal const int SB_ALGORITHM_PK_EC = 29701;
		internal const int SB_ALGORITHM_PK_ECDSA = 29702;

		/// <summary>
		/// The four PIV key references with X.509 certificates: PIV Authentication, Digital
		/// Signature, Key Management, Card Authentication.
		/// </summary>
		internal static readonly uint[] PIV_KEY_SLOTS = new uint[] { 0x9A, 0x9C, 0x9D, 0x9E };

		public TElPIVCardCryptoProvider() : base()
		{
		}

		/// <summary>
		/// Without options (null, as PIVCardCryptoProvider passes) the provider takes the defaults.
		/// </summary>
		public TElPIVCardCryptoProvider(TElCustomCryptoProviderOptions Options)
			: base(Options ?? new TElPIVCardCryptoProviderOptions())
		{
		}

		protected override TElCustomCryptoProviderOptions CreateOptions()
		{
			return new TElPIVCardCryptoProviderOptions();
		}

		internal static string SlotToHandle(uint Slot)
		{
			return Slot.ToString("X2");
		}

		/// <summary>
		/// The slot of a handle written by SlotToHandle, or 0 for anything else.
		/// </summary>
		internal static uint HandleToSlot(string Handle)
		{
			uint Slot;
			if (Handle == null || !uint.TryParse(Handle, System.Globalization.NumberStyles.HexNumber, null, out Slot))
				return 0;
			return IsKeySlot(Slot) ? Slot : 0;
		}

		internal static bool IsKeySlot(uint Slot)
		{
			return Array.IndexOf(PIV_KEY_SLOTS, Slot) >= 0;
		}

		[SecuritySafeCritical]
		public override bool IsAlgorithmSupported(int Algorithm, int Mode)
		{
			return (Algorithm == SB_ALGORITHM_PK_RSA) || (Algorithm == SB_ALGORITHM_PK_EC) || (Algorithm == SB_ALGORITHM_PK_ECDSA);
		}

		/// <summary>
		/// Only detached signing (operation 4) with a key of this card.
		/// </summary>
		[SecuritySafeCritical]
		public override bool IsOperationSupported(int Operation, int Algorithm, int Mode, TElCustomCryptoKey Key, TElCPParameters Params)
		{
			if (!IsAlgorithmSupported(Algorithm, Mode))
				return false;
			if ((Key != null) && !(Key is TElPIVCardCryptoKey))
				return false;
			return Operation == 4;
		}

		protected internal override TElSmartCardCryptoObject InternalCreateCryptoObject(TElSmartCardCryptoProvider CryptoProvider)
		{
			return new TElPIVCardCryptoObject(CryptoProvider);
		}

		protected internal override TElSmartCardCryptoKeyContainer InternalCreateKeyContainer(TElSmartCardCryptoProvider CryptoProvider)
		{
			return new TElPIVCardCryptoKeyContainer(CryptoProvider);
		}

		protected internal override TElSmartCardCryptoKey InternalCreateCryptoKey(TElSmartCardCryptoProvider CryptoProvider)
		{
			return new TElPIVCardCryptoKey(CryptoProvider);
		}

		protected internal override TElSmartCardCryptoContext InternalCreateCryptoContext(int Algorithm, int Mode, TElCustomCryptoKey Key,
			TSBSmartCardCryptoContextOperation Operation, TElCustomCryptoProvider Prov, TElCPParameters Params)
		{
			return new TElPIVCardCryptoContext(Algorithm, Mode, Key, Operation, Prov, Params);
		}

		protected internal override TElSmartCardCryptoContext InternalCreateCryptoContext(byte[] AlgOID, byte[] AlgParams, int Mode, TElCustomCryptoKey Key,
			TSBSmartCardCryptoContextOperation Operation, TElCustomCryptoProvider Prov, TElCPParameters Params)
		{
			return new TElPIVCardCryptoContext(AlgOID, AlgParams, Mode, Key, Operation, Prov, Params);
		}

		/// <summary>
		/// Verifies the card application PIN from the options, when one is set.
		/// </summary>
		[SecurityCritical]
		protected internal void VerifyOperationPIN()
		{
			string PIN = (FOptions as TElSmartCardCryptoProviderOptions).OperationPIN;
			if (string.IsNullOrEmpty(PIN))
				return;
			uint Res = SBPIVKey.__Global.PivVerifyCardApp(FCardHandle, PIN);
			if (!SBSCWin.__Global.SCSuccess(Res))
				throw new EElSmartCardCryptoProviderError("PIN verification failed (" + SBSCWin.__Global.SCGetErrorNameByCode(Res) + ")");
		}

		/// <summary>
		/// Longest signature the slot's key gives: the modulus length for RSA, a DER SEQUENCE of two
		/// INTEGERs for EC (2 * (n + 1) + 6 bytes).
		/// </summary>
		internal static int MaxSignatureSize(TElPIVCardCryptoKey Key)
		{
			int n = (Key.Bits + 7) >> 3;
			if (Key.Algorithm == SB_ALGORITHM_PK_RSA)
				return n;
			return 2 * (n + 1) + 6;
		}

		/// <summary>
		/// Signs Buffer (DigestInfo for RSA, the hash for EC) with the private key in the key's slot.
		/// With OutSize 0 only the signature size is reported. The card answers with the signature
		/// value; an EC signature is the DER SEQUENCE, cut to its encoded length.
		/// </summary>
		[SecurityCritical]
		protected internal override bool InternalSignPKI(TElSmartCardCryptoContext Context, byte[] Buffer, int StartIndex, int Size,
			ref byte[] OutBuffer, int OutStartIndex, ref int OutSize)
		{
			TElPIVCardCryptoKey Key = Context.FKey as TElPIVCardCryptoKey;
			if (Key == null)
				throw new EElSmartCardCryptoProviderError(88085, "Unsupported key material");
			uint Slot = (uint)Key.FHandle.ToInt64();
			if (!IsKeySlot(Slot))
				throw new EElSmartCardCryptoProviderError(88070, "Invalid key material");

			int SigSize = MaxSignatureSize(Key);
			if (OutSize == 0)
			{
				OutSize = SigSize;
				return true;
			}
			if (OutSize < SigSize)
			{
				OutSize = SigSize;
				return false;
			}

			VerifyOperationPIN();
			byte[] Sig = new byte[SigSize];
			uint Res;
			if (Key.Algorithm == SB_ALGORITHM_PK_RSA)
				Res = SBPIVKey.__Global.PivRSASignature(FCardHandle, Slot, Buffer, StartIndex, Size, Sig);
			else
				Res = SBPIVKey.__Global.PivECDSASignature(FCardHandle, Slot, Buffer, StartIndex, Size, Sig);
			if (!SBSCWin.__Global.SCSuccess(Res))
				return false;

			int Len = SigSize;
			if (Key.Algorithm != SB_ALGORITHM_PK_RSA && Sig[0] == 0x30)
			{
				Len = (int)SBSCWin.__Global.SCGetDataLen(Sig, 1) + 1 + SBSCWin.__Global.SCGetDataPos(Sig, 1);
				if (Len > SigSize)
					return false;
			}
			SBUtils.__Global.SBMove(Sig, 0, OutBuffer, OutStartIndex, Len);
			OutSize = Len;
			return true;
		}

		private static EElSmartCardCryptoProviderError UnsupportedOperation()
		{
			return new EElSmartCardCryptoProviderError(88067, "Unsupported operation");
		}

		// The card takes no part in hashing, encryption, decryption or verification:
		// IsOperationSupported answers no for them, so these are not reached through the provider.

		protected internal override void InternalHashInit(TElSmartCardCryptoContext Context, int Algorithm, TElCustomCryptoKey Key, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			throw UnsupportedOperation();
		}

		protected internal override void InternalHashUpdate(TElSmartCardCryptoContext Context, byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			throw UnsupportedOperation();
		}

		protected internal override byte[] InternalHashFinal(TElSmartCardCryptoContext Context, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			throw UnsupportedOperation();
		}

		protected internal override TElCustomCryptoContext InternalEncryptInit(TElSmartCardCryptoContext Context, int Algorithm, int Mode, TElCustomCryptoKey Key, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			throw UnsupportedOperation();
		}

		protected internal override TElCustomCryptoContext InternalDecryptInit(TElSmartCardCryptoContext Context, int Algorithm, int Mode, TElCustomCryptoKey Key, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			throw UnsupportedOperation();
		}

		protected internal override TElCustomCryptoContext InternalVerifyInit(TElSmartCardCryptoContext Context, int Algorithm, TElCustomCryptoKey Key, byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			throw UnsupportedOperation();
		}

		protected internal override TElCustomCryptoContext InternalVerifyInit(TElSmartCardCryptoContext Context, byte[] AlgOID, byte[] AlgParams, TElCustomCryptoKey Key, byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			throw UnsupportedOperation();
		}

		protected internal override void InternalEncryptUpdate(TElSmartCardCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			throw UnsupportedOperation();
		}

		protected internal override void InternalDecryptUpdate(TElSmartCardCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			throw UnsupportedOperation();
		}

		/// <summary>
		/// The card has no hash-and-sign mechanism (FSpecSignMechanism stays -1), so signing data
		/// always goes through the context's hash context instead.
		/// </summary>
		protected internal override void InternalSignUpdate(TElSmartCardCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			throw UnsupportedOperation();
		}

		protected internal override void InternalEncryptFinalSym(TElSmartCardCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			throw UnsupportedOperation();
		}

		protected internal override void InternalEncryptFinalPKI(TElSmartCardCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			throw UnsupportedOperation();
		}

		protected internal override void InternalDecryptFinalSym(TElSmartCardCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			throw UnsupportedOperation();
		}

		protected internal override int InternalVerifyFinal(TElSmartCardCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			throw UnsupportedOperation();
		}

		protected internal override bool InternalDecryptPKI(TElSmartCardCryptoContext Context, byte[] Buffer, int StartIndex, int Size, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize)
		{
			throw UnsupportedOperation();
		}

		/// <summary>
		/// The card's keys and certificates are not deleted through this provider.
		/// </summary>
		protected internal override void InternalDeleteKey(TElCustomCryptoKey Key)
		{
			throw new EElSmartCardCryptoProviderError(88066, "Feature not available");
		}

		protected internal override void InternalDeleteObject(TElCustomCryptoObject Obj)
		{
			throw new EElSmartCardCryptoProviderError(88066, "Feature not available");
		}

		// Random numbers come from the library's generator.

		public override void RandomInit(byte[] BaseData, int BaseStartIndex, int BaseDataSize, TElCPParameters Params = null)
		{
			SBRandom.__Global.SBRndSeed(BaseData, BaseStartIndex, BaseDataSize);
		}

		public override void RandomSeed(byte[] Data, int DataStartIndex, int DataSize)
		{
			SBRandom.__Global.SBRndSeed(Data, DataStartIndex, DataSize);
		}

		public override void RandomGenerate(ref byte[] Buffer, int StartIndex, int Size)
		{
			SBRandom.__Global.SBRndGenerate(Buffer, StartIndex, Size);
		}

		public override int RandomGenerate(int MaxValue)
		{
			return (int)SBRandom.__Global.SBRndGenerate((uint)MaxValue);
		}

		public override TElCustomCryptoProvider.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		public new class MetaClass : TElSmartCardCryptoProvider.MetaClass
		{
			internal static new readonly MetaClass fInstance = new MetaClass();

			public static new MetaClass Instance
			{
				get { return fInstance; }
			}

			public override Type ActualType
			{
				get { return typeof(TElPIVCardCryptoProvider); }
			}

			public override object @new()
			{
				return new TElPIVCardCryptoProvider();
			}

			public override object @new(TElCustomCryptoProviderOptions Options)
			{
				return new TElPIVCardCryptoProvider(Options);
			}
		}
	}

	/// <summary>
	/// The card's single unnamed key container. Key and certificate handles are the slot numbers
	/// in hex ("9A"...); a slot is listed when its certificate object can be read from the card.
	/// </summary>
	[ComVisible(true)]
	public class TElPIVCardCryptoKeyContainer : TElSmartCardCryptoKeyContainer
	{
		public TElPIVCardCryptoKeyContainer(TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
		{
		}

		protected internal IntPtr CardHandle
		{
			get { return ((TElSmartCardCryptoProvider)FCryptoProvider).FCardHandle; }
		}

		protected internal override string GetID()
		{
			return "";
		}

		/// <summary>
		/// Reads the slot's certificate, or null when the slot holds none.
		/// </summary>
		[SecuritySafeCritical]
		protected internal TElX509Certificate ReadSlotCertificate(uint Slot)
		{
			return SBPIVKey.__Global.PivGetAuthX509Cert(CardHandle, Slot);
		}

		/// <summary>
		/// Walks the key slots; for each slot with a certificate ConditionFunc decides (Obj is the
		/// certificate, Data the slot handle). StartIndex counts matches to skip, MaxCount (below 0:
		/// no limit) caps the handles added; the result is the number added.
		/// </summary>
		[SecuritySafeCritical]
		protected internal override int ConditionallyListObjects(TElStringList HandleList, byte[] ObjectType, string AssociatedWithHandle,
			int StartIndex, int MaxCount, TSBSmartCardConditionalListFunc ConditionFunc, TElCPParameters Params = null)
		{
			CheckOpened();
			int Result = 0;
			int Index = 0;
			foreach (uint Slot in TElPIVCardCryptoProvider.PIV_KEY_SLOTS)
			{
				if ((MaxCount >= 0) && (Result >= MaxCount))
					break;
				TElX509Certificate Cert = ReadSlotCertificate(Slot);
				if (Cert == null)
					continue;
				string Handle = TElPIVCardCryptoProvider.SlotToHandle(Slot);
				bool Match = ConditionFunc(this, Cert, ObjectType, AssociatedWithHandle, Handle, Params);
				object TempObj = Cert;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				if (!Match)
					continue;
				if (Index >= StartIndex)
				{
					if (HandleList != null)
						HandleList.Add(Handle);
					Result++;
				}
				Index++;
			}
			return Result;
		}

		/// <summary>
		/// Every slot with a certificate holds a key pair; AssociatedWithObj (a handle) narrows the
		/// listing to that slot.
		/// </summary>
		protected internal override bool KeyObjectConditionFunc(object Sender, object Obj, byte[] ObjType, object AssociatedWithObj, object Data, TElCPParameters Pars)
		{
			string Assoc = AssociatedWithObj as string;
			return (Obj != null) && (string.IsNullOrEmpty(Assoc) || (Assoc == (Data as string)));
		}

		/// <summary>
		/// The only objects on the card are the slots' X.509 certificates.
		/// </summary>
		protected internal override bool NonKeyObjectConditionFunc(object Sender, object Obj, byte[] ObjType, object AssociatedWithObj, object Data, TElCPParameters Pars)
		{
			if ((SBUtils.__Global.Length(ObjType) > 0) && !SBUtils.__Global.CompareContent(ObjType, SBCryptoProv.__Global.SB_OBJTYPE_X509CERTIFICATE))
				return false;
			return KeyObjectConditionFunc(Sender, Obj, ObjType, AssociatedWithObj, Data, Pars);
		}

		[SecuritySafeCritical]
		public override TElCustomCryptoKey AcquireKey(string Handle, TElCPParameters Params = null)
		{
			CheckOpened();
			uint Slot = TElPIVCardCryptoProvider.HandleToSlot(Handle);
			TElX509Certificate Cert = (Slot != 0) ? ReadSlotCertificate(Slot) : null;
			if (Cert == null)
				throw new EElSmartCardCryptoProviderError(88119, "Object with the provided handle was not found");
			TElPIVCardCryptoKey Key = (TElPIVCardCryptoKey)FCryptoProvider.CreateKey(Cert.KeyMaterial.Algorithm, 0, Params);
			Key.FHandle = new IntPtr(Slot);
			Key.FKeyContainer = this;
			Key.FX509CertObj = Cert;
			Key.ReloadPublicKeyInfo();
			return Key;
		}

		[SecuritySafeCritical]
		public override TElCustomCryptoObject AcquireObject(string Handle, TElCPParameters Params = null)
		{
			CheckOpened();
			uint Slot = TElPIVCardCryptoProvider.HandleToSlot(Handle);
			TElX509Certificate Cert = (Slot != 0) ? ReadSlotCertificate(Slot) : null;
			if (Cert == null)
				throw new EElSmartCardCryptoProviderError(88119, "Object with the provided handle was not found");
			TElPIVCardCryptoObject Obj = (TElPIVCardCryptoObject)FCryptoProvider.CreateObject(Params);
			Obj.FHandle = new IntPtr(Slot);
			Obj.FX509CertObj = Cert;
			Obj.SetKeyContainer(this);
			return Obj;
		}

		// Key material is not written to the card through the container: the PIV slots are
		// fixed and generation into a slot goes through the slot's key (TElPIVCardCryptoKey).

		protected internal override string AddSymmetricKey(TElCustomCryptoKey Key, TElCPParameters Params)
		{
			throw new EElSmartCardCryptoProviderError(88066, "Feature not available");
		}

		protected internal override void AddPublicKeyPair(TElCustomCryptoKey PubKey, TElCustomCryptoKey PrivKey, ref string PubKeyHandle, ref string PrivKeyHandle, TElCPParameters Params)
		{
			throw new EElSmartCardCryptoProviderError(88066, "Feature not available");
		}

		protected internal override string AddPublicKey(TElCustomCryptoKey Key, TElCPParameters Params)
		{
			throw new EElSmartCardCryptoProviderError(88066, "Feature not available");
		}

		protected internal override string GenerateSymmetricKey(int Algorithm, int Bits, TElCPParameters Params)
		{
			throw new EElSmartCardCryptoProviderError(88066, "Feature not available");
		}

		protected internal override void GeneratePublicKeyPair(int Algorithm, int Bits, ref string PubKeyHandle, ref string PrivKeyHandle, TElCPParameters Params)
		{
			throw new EElSmartCardCryptoProviderError(88066, "Feature not available");
		}
	}

	public partial class TElPIVCardCryptoKey
	{
		/// <summary>
		/// The key reference (slot) in hex, the handle the key container lists it under.
		/// </summary>
		[SecuritySafeCritical]
		protected override string GetKeyHandle()
		{
			return TElPIVCardCryptoProvider.SlotToHandle((uint)FHandle.ToInt64());
		}

		/// <summary>
		/// Drops the public values, the certificate and the algorithm; the slot (FHandle) and the
		/// container stay, so Generate can create a new key pair in the same slot.
		/// </summary>
		[SecuritySafeCritical]
		public override void Reset()
		{
			object TempObj = FX509CertObj;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FX509CertObj = null;
			FAlgorithm = 0;
			FPrivateKeyBlob = SBUtils.__Global.EmptyArray();
			FPublicKeyBlob = SBUtils.__Global.EmptyArray();
			FRawPublicKey = false;
			FRSAM = SBUtils.__Global.EmptyArray();
			FRSAE = SBUtils.__Global.EmptyArray();
			FDSAP = SBUtils.__Global.EmptyArray();
			FDSAQ = SBUtils.__Global.EmptyArray();
			FDSAG = SBUtils.__Global.EmptyArray();
			FDSAY = SBUtils.__Global.EmptyArray();
			FCurveOID = SBUtils.__Global.EmptyArray();
			FECQ = SBUtils.__Global.EmptyArray();
			FECD = SBUtils.__Global.EmptyArray();
			FECQX = SBUtils.__Global.EmptyArray();
			FECQY = SBUtils.__Global.EmptyArray();
			FValue = SBUtils.__Global.EmptyArray();
			FIV = SBUtils.__Global.EmptyArray();
			FKeyID = SBUtils.__Global.EmptyArray();
		}

		[SecuritySafeCritical]
		public override byte[] GetKeyProp(byte[] PropID, byte[] Default = null)
		{
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_RSA_M))
				return SBUtils.__Global.CloneArray(FRSAM);
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_RSA_E))
				return SBUtils.__Global.CloneArray(FRSAE);
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE))
				return SBUtils.__Global.CloneArray(FCurveOID);
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_Q))
				return SBUtils.__Global.CloneArray(FECQ);
			return Default;
		}

		/// <summary>
		/// Only the EC curve can be set (it chooses the curve Generate creates on the card); the
		/// other values come from the card.
		/// </summary>
		[SecuritySafeCritical]
		public override void SetKeyProp(byte[] PropID, byte[] Value)
		{
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE))
				FCurveOID = SBUtils.__Global.CloneArray(Value);
			else
				throw new EElSmartCardCryptoProviderError(88091, "Cannot modify read-only property");
		}

		[SecurityCritical]
		private uint GenerationSlot()
		{
			uint Slot = (uint)FHandle.ToInt64();
			if (!TElPIVCardCryptoProvider.IsKeySlot(Slot))
				throw new EElSmartCardCryptoProviderError(88070, "Invalid key material");
			return Slot;
		}

		[SecurityCritical]
		private IntPtr GenerationCard()
		{
			TElSmartCardCryptoProvider Prov = FCryptoProvider as TElSmartCardCryptoProvider;
			if (Prov == null)
				throw new EElSmartCardCryptoProviderError(88070, "Invalid key material");
			return Prov.FCardHandle;
		}

		/// <summary>
		/// Generates an RSA key pair in the key's slot (the card generates RSA 2048, mechanism 07)
		/// and takes the modulus and public exponent it returns.
		/// </summary>
		[SecuritySafeCritical]
		protected internal void GenerateRSA(int Bits, TElCPParameters Params)
		{
			if (Bits != 2048)
				throw new EElSmartCardCryptoProviderError(88066, "Feature not available");
			uint Slot = GenerationSlot();
			byte[] M = null;
			byte[] E = null;
			uint Res = SBPIVKey.__Global.PivGenerateRSAKeyPair(GenerationCard(), Slot, ref M, ref E);
			if (!SBSCWin.__Global.SCSuccess(Res))
				throw new EElSmartCardCryptoProviderError(88094, "Primitive operation failed");
			FAlgorithm = TElPIVCardCryptoProvider.SB_ALGORITHM_PK_RSA;
			FRSAM = M;
			FRSAE = E;
			TrimRSAParams();
			RecalculatePublicKeyBlob(false);
		}

		/// <summary>
		/// Generates an EC key pair on P-256 or P-384 (mechanisms 11 and 14) in the key's slot;
		/// the curve is CurveOID when given, else the one of Bits. The card returns the point Q.
		/// </summary>
		[SecuritySafeCritical]
		protected internal void GenerateECDSA(int Bits, byte[] CurveOID, TElCPParameters Params)
		{
			byte[] P256 = SBConstants.__Global.SB_OID_EC_SECP256R1;
			byte[] P384 = SBConstants.__Global.SB_OID_EC_SECP384R1;
			int Alg = FAlgorithm;
			byte[] Curve;
			if (SBUtils.__Global.Length(CurveOID) > 0)
			{
				if (SBUtils.__Global.CompareContent(CurveOID, P256))
					Curve = P256;
				else if (SBUtils.__Global.CompareContent(CurveOID, P384))
					Curve = P384;
				else
					throw new EElSmartCardCryptoProviderError(88066, "Feature not available");
			}
			else if (Bits == 256)
				Curve = P256;
			else if (Bits == 384)
				Curve = P384;
			else
				throw new EElSmartCardCryptoProviderError(88066, "Feature not available");

			uint Slot = GenerationSlot();
			byte[] Q = null;
			uint Res = (Curve == P256)
				? SBPIVKey.__Global.PivGenerateECDSA256KeyPair(GenerationCard(), Slot, ref Q)
				: SBPIVKey.__Global.PivGenerateECDSA384KeyPair(GenerationCard(), Slot, ref Q);
			if (!SBSCWin.__Global.SCSuccess(Res))
				throw new EElSmartCardCryptoProviderError(88094, "Primitive operation failed");
			FAlgorithm = (Alg == TElPIVCardCryptoProvider.SB_ALGORITHM_PK_ECDSA) ? Alg : TElPIVCardCryptoProvider.SB_ALGORITHM_PK_EC;
			FCurveOID = SBUtils.__Global.CloneArray(Curve);
			FECQ = Q;
			UpdateECDomainParameters();
		}
	}

	public partial class TElPIVCardCryptoObject
	{
		/// <summary>
		/// The slot of the certificate in hex, as the key container lists it.
		/// </summary>
		protected internal override string GetObjectHandle()
		{
			return TElPIVCardCryptoProvider.SlotToHandle((uint)FHandle.ToInt64());
		}

		public override void Reset()
		{
			object TempObj = FX509CertObj;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FX509CertObj = null;
			FHandle = IntPtr.Zero;
			FKeyID = SBUtils.__Global.EmptyArray();
		}

		/// <summary>
		/// The card's certificate objects are persistent already.
		/// </summary>
		public override void Persistentiate(TElCPParameters Params = null)
		{
		}

		/// <summary>
		/// Nothing on the card is held for the object, so there is nothing to drop.
		/// </summary>
		[SecuritySafeCritical]
		protected internal override void DropObject()
		{
		}

		/// <summary>
		/// The certificate objects carry no properties.
		/// </summary>
		public override byte[] GetObjectProp(byte[] PropID, byte[] Default = null)
		{
			return Default;
		}

		public override void SetObjectProp(byte[] PropID, byte[] Value)
		{
			throw new EElSmartCardCryptoProviderError(88091, "Cannot modify read-only property");
		}
	}
}
