// Lost members of the crypto library's SBCryptoProvPKCS11 unit, written from their callers: the key
// class TElPKCS11CryptoKey (a key held on a PKCS #11 token: the private or secret key object FHandle and
// the public key object FPubHandle of the session FSessionHandle), the provider's SignPKI and
// VerifyFinalInt, and the key container's AcquireKey/AcquireObject. Key formats follow the built-in keys
// (RSA: PKCS#1 RSAPrivateKey and SubjectPublicKeyInfo; symmetric keys: the raw value), the object
// handling follows TElPKCS11CryptoObject beside it, and the mechanisms and key types come from the
// unit's algorithm converter (its key-generation entries carry the CKK_ key type as KeyMechanism).
// Every token call goes through the proxy's P/Invoke declarations in SBPKCS11Base.
using System;
using System.Runtime.InteropServices;
using SBCryptoProv;
using SBPKCS11Base;
using SBPKCS11Common;
using Defs = SBPKCS11Defs.__Global;

namespace SBCryptoProvPKCS11
{
	[ComVisible(true)]
	public partial class TElPKCS11CryptoKey : TElCustomCryptoKey
	{
		protected internal int FAlgorithm;
		protected internal uint FSessionHandle;
		/// <summary>The private key (public-key algorithms) or secret key object; for a key that has
		/// only a public part it is the public key object.</summary>
		protected internal uint FHandle;
		protected internal uint FPubHandle;
		protected internal TElCustomCryptoKeyContainer FKeyContainer;
		/// <summary>Set when this key created its token objects itself and they are neither persistent
		/// nor created as free objects: DropObject then removes them from the token.</summary>
		protected internal bool FDisposeTokenObject;
		protected internal int FMode;
		protected internal byte[] FIV;
		protected internal byte[] FKeyID;
		protected internal byte[] FLabel;
		protected internal byte[] FSubject;

		public TElPKCS11CryptoKey(TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
		{
			FIV = SBUtils.__Global.EmptyArray();
			FKeyID = SBUtils.__Global.EmptyArray();
			FLabel = SBUtils.__Global.EmptyArray();
			FSubject = SBUtils.__Global.EmptyArray();
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArrays(ref FIV, ref FKeyID);
			SBUtils.__Global.ReleaseArrays(ref FLabel, ref FSubject);
			base.Destroy();
		}

		#region Token access

		[System.Security.SecuritySafeCritical]
		protected internal TElPKCS11Module GetModule()
		{
			TElPKCS11Module Result = null;
			if ((FCryptoProvider is TElPKCS11CryptoProvider) && ((FCryptoProvider as TElPKCS11CryptoProvider).FModule != null))
				Result = (FCryptoProvider as TElPKCS11CryptoProvider).FModule;
			if (Result == null)
				throw new EElPKCS11CryptoProviderError(88105, __Global.SModuleNotFound);
			return Result;
		}

		/// <summary>The module's session with the handle FSessionHandle.</summary>
		[System.Security.SecuritySafeCritical]
		protected internal TElPKCS11SessionInfo GetSession()
		{
			TElPKCS11SessionInfo Result = GetModule().GetSessionByHandle(FSessionHandle);
			if (Result == null)
				throw new EElPKCS11CryptoProviderError(88104, __Global.SSessionNotFound);
			return Result;
		}

		private TElPKCS11CryptoProvider Provider
		{
			get { return FCryptoProvider as TElPKCS11CryptoProvider; }
		}

		[System.Security.SecuritySafeCritical]
		private byte[] ReadAttribute(uint Handle, uint Attribute)
		{
			return TElPKCS11Utils.GetObjectAttribute(GetModule(), FSessionHandle, Handle, Attribute);
		}

		[System.Security.SecuritySafeCritical]
		private byte[] ReadAttributeDef(uint Handle, uint Attribute)
		{
			if (Handle == 0)
				return SBUtils.__Global.EmptyArray();
			return TElPKCS11Utils.GetBufferTypeAttribute(GetModule(), FSessionHandle, Handle, Attribute, SBUtils.__Global.EmptyArray());
		}

		[System.Security.SecuritySafeCritical]
		private uint ReadULong(uint Handle, uint Attribute, uint Def)
		{
			if (Handle == 0)
				return Def;
			return TElPKCS11Utils.GetULongAttribute(GetModule(), FSessionHandle, Handle, Attribute, Def);
		}

		[System.Security.SecuritySafeCritical]
		private bool ReadBool(uint Handle, uint Attribute, bool Def)
		{
			if (Handle == 0)
				return Def;
			return TElPKCS11Utils.GetBooleanAttribute(GetModule(), FSessionHandle, Handle, Attribute, Def);
		}

		/// <summary>The handle of the object that holds the public values (the public key object,
		/// else the private key object, which carries them too for RSA).</summary>
		private uint PublicValuesHandle
		{
			get { return (FPubHandle != 0) ? FPubHandle : FHandle; }
		}

		/// <summary>Removes the object with the handle from the token through the session.</summary>
		[System.Security.SecuritySafeCritical]
		private void RemoveTokenObject(TElPKCS11SessionInfo Session, uint Handle)
		{
			TElPKCS11Object Obj = Session.AcquireObject(Handle);
			if (Obj != null)
				Session.RemoveObject(Obj);
		}

		/// <summary>
		/// Forgets the token objects; those this key created (FDisposeTokenObject) are removed from
		/// the token first, as TElPKCS11CryptoObject.DropObject does.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal void DropObject()
		{
			if ((FHandle == 0) && (FPubHandle == 0))
				return;
			if (FDisposeTokenObject)
			{
				TElPKCS11SessionInfo Session = GetSession();
				Provider.EnterCS();
				try
				{
					if (FHandle != 0)
						RemoveTokenObject(Session, FHandle);
					if ((FPubHandle != 0) && (FPubHandle != FHandle))
						RemoveTokenObject(Session, FPubHandle);
				}
				finally
				{
					FHandle = 0;
					FPubHandle = 0;
					FDisposeTokenObject = false;
					Provider.LeaveCS();
				}
			}
			else
			{
				FHandle = 0;
				FPubHandle = 0;
			}
		}

		/// <summary>
		/// A key of this provider over the public key object of this key pair: FPubHandle, or the
		/// token's public key object with the same CKA_ID. Null when there is none, or when this key
		/// is already the public one; the caller releases the key it gets.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal TElCustomCryptoKey GetPublic()
		{
			if (!SBConstants.__Global.IsPublicKeyAlgorithm(FAlgorithm))
				return null;
			uint H = FPubHandle;
			if ((H != 0) && (H == FHandle))
				return null;
			if ((H == 0) && (FHandle != 0))
			{
				byte[] ID = ReadAttributeDef(FHandle, Defs.CKA_ID);
				if ((ID != null) && (ID.Length > 0))
				{
					TElPKCS11SessionInfo Session = GetSession();
					TElPKCS11Object Obj = Session.AcquireObjectBySubjectOrID(TSBPKCS11ObjectType.otPublicKey, SBUtils.__Global.EmptyArray(), ID, false, true);
					if (Obj != null)
					{
						H = Obj.Handle;
						Session.ReleaseObject(ref Obj);
					}
				}
			}
			if (H == 0)
				return null;
			TElPKCS11CryptoKey Result = FCryptoProvider.CreateKey(FAlgorithm, 0, null) as TElPKCS11CryptoKey;
			Result.FSessionHandle = FSessionHandle;
			Result.FHandle = H;
			Result.FPubHandle = H;
			Result.FDisposeTokenObject = false;
			return Result;
		}

		/// <summary>True for a secret key object of type CKK_GENERIC_SECRET (an HMAC or derived key),
		/// which the cipher mechanisms do not take.</summary>
		[System.Security.SecuritySafeCritical]
		protected internal bool IsGenericSecret()
		{
			if ((FHandle == 0) || SBConstants.__Global.IsPublicKeyAlgorithm(FAlgorithm))
				return false;
			return ReadULong(FHandle, Defs.CKA_KEY_TYPE, 0xFFFFFFFF) == Defs.CKK_GENERIC_SECRET;
		}

		/// <summary>
		/// A session copy of the generic secret's value as a secret key of the cipher's own key type
		/// (the converter's key-generation entry for Algorithm), usable for encryption and
		/// decryption. It goes to the session's object list; the context removes it by its handle.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		protected internal uint CreateRealSymmetricKeyCopy(int Algorithm, int Mode)
		{
			int AIndex = SBPKCS11Base.__Global.PKCS11AlgorithmConverter().Find(Algorithm, Mode, 8, false);
			if (AIndex < 0)
				throw new EElPKCS11CryptoProviderError(88081, Algorithm, "Unsupported algorithm ({0})", Algorithm);
			uint KeyType = SBPKCS11Base.__Global.PKCS11AlgorithmConverter()[AIndex].KeyMechanism;
			TElPKCS11Module Module = GetModule();
			TElPKCS11SessionInfo Session = GetSession();
			byte[] Value = ReadAttribute(FHandle, Defs.CKA_VALUE);
			TElPKCS11AttributeList Attrs = new TElPKCS11AttributeList(Module.PlatformAlignment, Module.PlatformPointerSize, Module.PlatformLongIntSize);
			try
			{
				Attrs.Add(Defs.CKA_KEY_TYPE, KeyType);
				Attrs.Add(Defs.CKA_VALUE, Value);
				Attrs.Add(Defs.CKA_ENCRYPT, true);
				Attrs.Add(Defs.CKA_DECRYPT, true);
				Provider.EnterCS();
				try
				{
					int Index = Session.AddObject(TSBPKCS11ObjectType.otSecretKey, false, false, true, Attrs);
					return Session[Index].Handle;
				}
				finally
				{
					Provider.LeaveCS();
				}
			}
			finally
			{
				object o = Attrs;
				SBUtils.__Global.FreeAndNil(ref o);
				SBUtils.__Global.ReleaseArray(ref Value);
			}
		}

		#endregion

		#region Key creation on the token

		/// <summary>The creation settings read from the parameters of Generate and the imports.</summary>
		private class TKeyCreationParams
		{
			internal bool Persistent;
			internal bool FreeObject;
			internal bool Private = true;
			internal bool SensitiveGiven;
			internal bool Sensitive;
			internal bool CreatePublic = true;
			internal bool PublicKeyFirst;
			internal byte[] ID;
			internal byte[] Label;
			internal byte[] Subject;
		}

		private static byte[] ParamOr(TElCPParameters Params, byte[] OID1, byte[] OID2, byte[] Def)
		{
			byte[] V = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Params, OID1, null);
			if ((V == null) || (V.Length == 0))
				V = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Params, OID2, null);
			if ((V == null) || (V.Length == 0))
				V = Def;
			return V;
		}

		private TKeyCreationParams ReadCreationParams(TElCPParameters Params)
		{
			TKeyCreationParams P = new TKeyCreationParams();
			P.Persistent = SBCryptoProvUtils.__Global.GetBoolParameter(Params, SBCryptoProv.__Global.SB_KEYPROP_PKCS11_PERSISTENT, false);
			P.FreeObject = SBCryptoProvUtils.__Global.GetBoolParameter(Params, SBCryptoProv.__Global.SB_KEYPROP_PKCS11_CREATE_FREE_OBJECT, false);
			P.Private = SBCryptoProvUtils.__Global.GetBoolParameter(Params, SBCryptoProv.__Global.SB_KEYPROP_PKCS11_PRIVATE, true);
			byte[] S = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Params, SBCryptoProv.__Global.SB_KEYPROP_PKCS11_SENSITIVE, null);
			P.SensitiveGiven = (S != null) && (S.Length > 0);
			P.Sensitive = SBCryptoProvUtils.__Global.GetBoolFromBuffer(S, false);
			P.CreatePublic = SBCryptoProvUtils.__Global.GetBoolParameter(Params, SBCryptoProv.__Global.SB_KEYPROP_PKCS11_CREATE_PUBLIC, true);
			P.PublicKeyFirst = SBCryptoProvUtils.__Global.GetBoolParameter(Params, SBCryptoProv.__Global.SB_KEYPROP_PKCS11_PUBLIC_KEY_FIRST, false);
			P.ID = ParamOr(Params, SBCryptoProv.__Global.SB_KEYPROP_PKCS11_ID, SBCryptoProv.__Global.SB_KEYPROP_ID, FKeyID);
			P.Label = ParamOr(Params, SBCryptoProv.__Global.SB_KEYPROP_PKCS11_LABEL, SBCryptoProv.__Global.SB_KEYPROP_LABEL, FLabel);
			P.Subject = ParamOr(Params, SBCryptoProv.__Global.SB_KEYPROP_PKCS11_SUBJECT, SBCryptoProv.__Global.SB_KEYPROP_SUBJECT, FSubject);
			return P;
		}

		private static void AddNaming(TElPKCS11AttributeList Attrs, TKeyCreationParams P)
		{
			if ((P.ID != null) && (P.ID.Length > 0))
				Attrs.Add(Defs.CKA_ID, P.ID);
			if ((P.Label != null) && (P.Label.Length > 0))
				Attrs.Add(Defs.CKA_LABEL, P.Label);
			if ((P.Subject != null) && (P.Subject.Length > 0))
				Attrs.Add(Defs.CKA_SUBJECT, P.Subject);
		}

		private static void AddSecretFlags(TElPKCS11AttributeList Attrs, TKeyCreationParams P)
		{
			if (P.SensitiveGiven)
			{
				Attrs.Add(Defs.CKA_SENSITIVE, P.Sensitive);
				Attrs.Add(Defs.CKA_EXTRACTABLE, !P.Sensitive);
			}
		}

		/// <summary>The converter's key-generation entry for the key's algorithm (mechanism and CKK_ type).</summary>
		private TElPKCS11AlgorithmInfo GetKeyGenInfo()
		{
			int AIndex = SBPKCS11Base.__Global.PKCS11AlgorithmConverter().Find(FAlgorithm, 0, 8, false);
			if (AIndex < 0)
				throw new EElPKCS11CryptoProviderError(88081, FAlgorithm, "Unsupported algorithm ({0})", FAlgorithm);
			return SBPKCS11Base.__Global.PKCS11AlgorithmConverter()[AIndex];
		}

		/// <summary>Serializes the template into a pinned block for the duration of Call.</summary>
		[System.Security.SecurityCritical]
		private static void WithTemplate(TElPKCS11AttributeList Attrs, Action<IntPtr, uint> Call)
		{
			int Size = 0;
			Attrs.Serialize(IntPtr.Zero, ref Size);
			byte[] Buf = new byte[Math.Max(Size, 1)];
			GCHandle H = GCHandle.Alloc(Buf, GCHandleType.Pinned);
			try
			{
				IntPtr P = Marshal.UnsafeAddrOfPinnedArrayElement(Buf, 0);
				Attrs.Serialize(P, ref Size);
				Call(P, (uint)Attrs.Count);
			}
			finally
			{
				H.Free();
			}
		}

		private TElPKCS11AttributeList NewAttributeList()
		{
			TElPKCS11Module Module = GetModule();
			return new TElPKCS11AttributeList(Module.PlatformAlignment, Module.PlatformPointerSize, Module.PlatformLongIntSize);
		}

		private static void FreeList(ref TElPKCS11AttributeList L)
		{
			object o = L;
			SBUtils.__Global.FreeAndNil(ref o);
			L = null;
		}

		/// <summary>Creates one key object through the session (which adds CKA_CLASS, CKA_TOKEN and
		/// CKA_PRIVATE and lists the object) and returns its handle.</summary>
		[System.Security.SecuritySafeCritical]
		private uint CreateKeyObject(TSBPKCS11ObjectType ObjectType, TKeyCreationParams P, bool Private, TElPKCS11AttributeList Attrs)
		{
			TElPKCS11SessionInfo Session = GetSession();
			Provider.EnterCS();
			try
			{
				int Index = Session.AddObject(ObjectType, P.Persistent, Private, true, Attrs);
				if (Index < 0)
					throw new EElPKCS11CryptoProviderError(88095, "Key generation failed");
				return Session[Index].Handle;
			}
			finally
			{
				Provider.LeaveCS();
			}
		}

		private void AttributesPrepared(TSBPKCS11CryptoObjectOperation Operation, TElPKCS11AttributeList PubSet, TElPKCS11AttributeList PrivSet)
		{
			if (Provider.FOnAttributesPrepared != null)
				Provider.FOnAttributesPrepared(Provider, this, Operation, PubSet, PrivSet);
		}

		private void SetCreated(uint Handle, uint PubHandle, TKeyCreationParams P)
		{
			FHandle = Handle;
			FPubHandle = PubHandle;
			FDisposeTokenObject = !P.Persistent && !P.FreeObject;
			FKeyID = SBUtils.__Global.CloneArray(P.ID);
		}

		/// <summary>The public-key template for the algorithm's domain values (EC curve, DSA and DH
		/// groups) taken from the parameters.</summary>
		private void AddDomainAttributes(TElPKCS11AttributeList Attrs, TElCPParameters Params)
		{
			switch (FAlgorithm)
			{
				case 29698: // DSA
					Attrs.Add(Defs.CKA_PRIME, SBCryptoProvUtils.__Global.GetBufferTypeParameter(Params, SBCryptoProv.__Global.SB_KEYPROP_DSA_P, SBUtils.__Global.EmptyArray()));
					Attrs.Add(Defs.CKA_SUBPRIME, SBCryptoProvUtils.__Global.GetBufferTypeParameter(Params, SBCryptoProv.__Global.SB_KEYPROP_DSA_Q, SBUtils.__Global.EmptyArray()));
					Attrs.Add(Defs.CKA_BASE, SBCryptoProvUtils.__Global.GetBufferTypeParameter(Params, SBCryptoProv.__Global.SB_KEYPROP_DSA_G, SBUtils.__Global.EmptyArray()));
					break;
				case 29703: // DH
					Attrs.Add(Defs.CKA_PRIME, SBCryptoProvUtils.__Global.GetBufferTypeParameter(Params, SBCryptoProv.__Global.SB_KEYPROP_DH_P, SBUtils.__Global.EmptyArray()));
					Attrs.Add(Defs.CKA_BASE, SBCryptoProvUtils.__Global.GetBufferTypeParameter(Params, SBCryptoProv.__Global.SB_KEYPROP_DH_G, SBUtils.__Global.EmptyArray()));
					break;
				case 29701: // EC keys: the curve as a DER OBJECT IDENTIFIER
				case 29702:
				case 29705:
					Attrs.Add(Defs.CKA_EC_PARAMS, SBASN1.__Global.WriteOID(SBCryptoProvUtils.__Global.GetBufferTypeParameter(Params, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE, SBUtils.__Global.EmptyArray())));
					break;
			}
		}

		private bool IsRSA
		{
			get { return FAlgorithm == SBConstants.__Global.SB_ALGORITHM_CNT_RSA; }
		}

		private bool IsEC
		{
			get { return (FAlgorithm == 29701) || (FAlgorithm == 29702) || (FAlgorithm == 29705); }
		}

		#endregion

		#region TElCustomCryptoKey

		protected override bool GetIsPublic()
		{
			return SBConstants.__Global.IsPublicKeyAlgorithm(FAlgorithm) && ((FHandle != 0) || (FPubHandle != 0));
		}

		[System.Security.SecuritySafeCritical]
		protected override bool GetIsSecret()
		{
			if (FHandle == 0)
				return false;
			if (!SBConstants.__Global.IsPublicKeyAlgorithm(FAlgorithm))
				return true;
			return (FHandle != FPubHandle) && (ReadULong(FHandle, Defs.CKA_CLASS, 0xFFFFFFFF) == Defs.CKO_PRIVATE_KEY);
		}

		/// <summary>A secret part is exportable when the token lets it out (CKA_EXTRACTABLE and not
		/// CKA_SENSITIVE); a key without one always is.</summary>
		[System.Security.SecuritySafeCritical]
		protected override bool GetIsExportable()
		{
			if (!GetIsSecret())
				return true;
			return ReadBool(FHandle, Defs.CKA_EXTRACTABLE, false) && !ReadBool(FHandle, Defs.CKA_SENSITIVE, true);
		}

		[System.Security.SecuritySafeCritical]
		protected override bool GetIsPersistent()
		{
			uint H = (FHandle != 0) ? FHandle : FPubHandle;
			return ReadBool(H, Defs.CKA_TOKEN, false);
		}

		protected override bool GetIsValid()
		{
			return (FHandle != 0) || (FPubHandle != 0);
		}

		/// <summary>RSA: CKA_MODULUS_BITS (else the modulus length); DSA and DH: the prime length;
		/// EC: the curve's size; symmetric keys: CKA_VALUE_LEN bytes.</summary>
		[System.Security.SecuritySafeCritical]
		protected override int GetBits()
		{
			if (!GetIsValid())
				return 0;
			if (IsRSA)
			{
				uint Bits = ReadULong(PublicValuesHandle, Defs.CKA_MODULUS_BITS, 0);
				if (Bits == 0)
					Bits = (uint)(__Global.TrimParam(ReadAttributeDef(PublicValuesHandle, Defs.CKA_MODULUS)).Length * 8);
				return (int)Bits;
			}
			if ((FAlgorithm == 29698) || (FAlgorithm == 29703))
				return __Global.TrimParam(ReadAttributeDef(PublicValuesHandle, Defs.CKA_PRIME)).Length * 8;
			if (IsEC)
				return __Global.PKCS11ECParamsDirectory().GetKeyBits(GetCurveOID());
			uint Len = ReadULong(FHandle, Defs.CKA_VALUE_LEN, 0);
			if (Len == 0)
				Len = (uint)ReadAttributeDef(FHandle, Defs.CKA_VALUE).Length;
			return (int)Len * 8;
		}

		/// <summary>The curve OID from CKA_EC_PARAMS (a DER OBJECT IDENTIFIER).</summary>
		[System.Security.SecuritySafeCritical]
		private byte[] GetCurveOID()
		{
			byte[] P = ReadAttributeDef(PublicValuesHandle, Defs.CKA_EC_PARAMS);
			if ((P.Length >= 2) && (P[0] == 6) && (P[1] == P.Length - 2))
				return SBUtils.__Global.CloneArray(P, 2, P.Length - 2);
			return SBUtils.__Global.EmptyArray();
		}

		protected override int GetAlgorithm()
		{
			return FAlgorithm;
		}

		protected override TElCustomCryptoKeyContainer GetKeyContainer()
		{
			return FKeyContainer;
		}

		protected override int GetMode()
		{
			return FMode;
		}

		protected override void SetMode(int Value)
		{
			FMode = Value;
		}

		protected override byte[] GetIV()
		{
			return SBUtils.__Global.CloneArray(FIV);
		}

		protected override void SetIV(byte[] Value)
		{
			FIV = SBUtils.__Global.CloneArray(Value);
		}

		/// <summary>The symmetric key's value (CKA_VALUE; the token refuses it for sensitive keys).</summary>
		[System.Security.SecuritySafeCritical]
		protected override byte[] GetValue()
		{
			if (SBConstants.__Global.IsPublicKeyAlgorithm(FAlgorithm) || (FHandle == 0))
				return SBUtils.__Global.EmptyArray();
			return ReadAttribute(FHandle, Defs.CKA_VALUE);
		}

		/// <summary>Puts the value on the token as a new secret key object.</summary>
		[System.Security.SecuritySafeCritical]
		protected override void SetValue(byte[] Value)
		{
			ImportSecret(Value, 0, (Value != null) ? Value.Length : 0, null);
		}

		protected override string GetKeyHandle()
		{
			if (FHandle != 0)
				return SBCryptoProvUtils.__Global.GetStringFromInt64((long)FHandle);
			return "";
		}

		[System.Security.SecuritySafeCritical]
		public override void Reset()
		{
			DropObject();
			FMode = 0;
			FIV = SBUtils.__Global.EmptyArray();
			FKeyID = SBUtils.__Global.EmptyArray();
			FLabel = SBUtils.__Global.EmptyArray();
			FSubject = SBUtils.__Global.EmptyArray();
		}

		/// <summary>
		/// Generates the key on the token: C_GenerateKey for symmetric keys (CKA_VALUE_LEN from Bits
		/// where the key type has a variable length), C_GenerateKeyPair for key pairs (RSA: Bits and
		/// exponent 65537; DSA, DH: the group; EC: the curve, from Params). The objects are session
		/// objects unless SB_KEYPROP_PKCS11_PERSISTENT; the attribute sets go through the provider's
		/// OnAttributesPrepared first.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		public override void Generate(int Bits, TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			DropObject();
			TKeyCreationParams P = ReadCreationParams(Params);
			TElPKCS11AlgorithmInfo Info = GetKeyGenInfo();
			TElPKCS11Module Module = GetModule();
			TElPKCS11SessionInfo Session = GetSession();
			SB_CK_MECHANISM Mech = new SB_CK_MECHANISM(Module.PlatformAlignment, Module.PlatformPointerSize, Module.PlatformLongIntSize);
			TElPKCS11AttributeList PubSet = null;
			TElPKCS11AttributeList PrivSet = NewAttributeList();
			try
			{
				Mech.mechanism = Info.Mechanism;
				Mech.pParameter = SBDynStruct.__Global.NullPtr();
				Mech.ulParameterLen = 0;
				IntPtr MechPtr = Mech.GetPointer();
				if (!SBConstants.__Global.IsPublicKeyAlgorithm(FAlgorithm))
				{
					PrivSet.Add(Defs.CKA_CLASS, Defs.CKO_SECRET_KEY);
					PrivSet.Add(Defs.CKA_KEY_TYPE, Info.KeyMechanism);
					PrivSet.Add(Defs.CKA_TOKEN, P.Persistent);
					PrivSet.Add(Defs.CKA_PRIVATE, P.Private);
					PrivSet.Add(Defs.CKA_ENCRYPT, true);
					PrivSet.Add(Defs.CKA_DECRYPT, true);
					// DES and triple DES keys have fixed lengths and take no CKA_VALUE_LEN.
					if ((Info.KeyMechanism != Defs.CKK_DES) && (Info.KeyMechanism != Defs.CKK_DES2) && (Info.KeyMechanism != Defs.CKK_DES3))
						PrivSet.Add(Defs.CKA_VALUE_LEN, (uint)(Bits >> 3));
					if (Info.KeyMechanism == Defs.CKK_GENERIC_SECRET)
					{
						PrivSet.Add(Defs.CKA_SIGN, true);
						PrivSet.Add(Defs.CKA_VERIFY, true);
					}
					AddSecretFlags(PrivSet, P);
					AddNaming(PrivSet, P);
					AttributesPrepared(TSBPKCS11CryptoObjectOperation.pcooGenerateKey, null, PrivSet);
					uint H = 0;
					Provider.EnterCS();
					try
					{
						WithTemplate(PrivSet, (T, N) => SBPKCS11Base.__Global.PKCS11CheckError(Module.HLib, (int)TSBPKCS11Function.fnGenerateKey,
							SBPKCS11Base.__Global.C_GenerateKey(Module.HLib, Session.Handle, MechPtr, T, N, ref H)));
					}
					finally
					{
						Provider.LeaveCS();
					}
					Session.AddGeneratedObject(H);
					SetCreated(H, 0, P);
				}
				else
				{
					PubSet = NewAttributeList();
					PubSet.Add(Defs.CKA_CLASS, Defs.CKO_PUBLIC_KEY);
					PubSet.Add(Defs.CKA_KEY_TYPE, Info.KeyMechanism);
					PubSet.Add(Defs.CKA_TOKEN, P.Persistent);
					PrivSet.Add(Defs.CKA_CLASS, Defs.CKO_PRIVATE_KEY);
					PrivSet.Add(Defs.CKA_KEY_TYPE, Info.KeyMechanism);
					PrivSet.Add(Defs.CKA_TOKEN, P.Persistent);
					PrivSet.Add(Defs.CKA_PRIVATE, P.Private);
					if (IsRSA)
					{
						PubSet.Add(Defs.CKA_MODULUS_BITS, (uint)Bits);
						PubSet.Add(Defs.CKA_PUBLIC_EXPONENT, new byte[] { 1, 0, 1 });
						PubSet.Add(Defs.CKA_ENCRYPT, true);
						PubSet.Add(Defs.CKA_WRAP, true);
						PrivSet.Add(Defs.CKA_DECRYPT, true);
						PrivSet.Add(Defs.CKA_UNWRAP, true);
					}
					else
						AddDomainAttributes(PubSet, Params);
					if (FAlgorithm == 29703)
						PrivSet.Add(Defs.CKA_DERIVE, true);
					else
					{
						PubSet.Add(Defs.CKA_VERIFY, true);
						PrivSet.Add(Defs.CKA_SIGN, true);
					}
					AddSecretFlags(PrivSet, P);
					AddNaming(PubSet, P);
					AddNaming(PrivSet, P);
					AttributesPrepared(TSBPKCS11CryptoObjectOperation.pcooGenerateKeyPair, PubSet, PrivSet);
					uint HPub = 0, HPriv = 0;
					Provider.EnterCS();
					try
					{
						WithTemplate(PubSet, (TPub, NPub) => WithTemplate(PrivSet, (TPriv, NPriv) =>
							SBPKCS11Base.__Global.PKCS11CheckError(Module.HLib, (int)TSBPKCS11Function.fnGenerateKeyPair,
								SBPKCS11Base.__Global.C_GenerateKeyPair(Module.HLib, Session.Handle, MechPtr, TPub, NPub, TPriv, NPriv, ref HPub, ref HPriv))));
					}
					finally
					{
						Provider.LeaveCS();
					}
					Session.AddGeneratedObject(HPub);
					Session.AddGeneratedObject(HPriv);
					SetCreated(HPriv, HPub, P);
				}
			}
			finally
			{
				FreeList(ref PrivSet);
				if (PubSet != null)
					FreeList(ref PubSet);
				object o = Mech;
				SBUtils.__Global.FreeAndNil(ref o);
			}
		}

		/// <summary>
		/// Puts a public key on the token as a public key object: RSA from a SubjectPublicKeyInfo or
		/// RSAPublicKey; EC from the point (curve in SB_KEYPROP_EC_CURVE); DSA and DH from the public
		/// value (group in the parameters).
		/// </summary>
		[System.Security.SecuritySafeCritical]
		public override void ImportPublic(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
		{
			if (!SBConstants.__Global.IsPublicKeyAlgorithm(FAlgorithm))
				throw new EElPKCS11CryptoProviderError(88085, "Unsupported key material");
			DropObject();
			TKeyCreationParams P = ReadCreationParams(Params);
			TElPKCS11AlgorithmInfo Info = GetKeyGenInfo();
			byte[] Blob = SBUtils.__Global.CloneArray(Buffer, StartIndex, Size);
			TElPKCS11AttributeList Attrs = NewAttributeList();
			try
			{
				Attrs.Add(Defs.CKA_KEY_TYPE, Info.KeyMechanism);
				if (IsRSA)
				{
					byte[] M, E;
					if (!SBCryptoProvBuiltInPKI.TElBuiltInRSACryptoKey.DecodePublic(Blob, out M, out E))
						throw new EElPKCS11CryptoProviderError(88070, "Invalid key material");
					Attrs.Add(Defs.CKA_MODULUS, M);
					Attrs.Add(Defs.CKA_PUBLIC_EXPONENT, E);
					Attrs.Add(Defs.CKA_ENCRYPT, true);
					Attrs.Add(Defs.CKA_WRAP, true);
					Attrs.Add(Defs.CKA_VERIFY, true);
				}
				else
				{
					AddDomainAttributes(Attrs, Params);
					if (IsEC)
						Attrs.Add(Defs.CKA_EC_POINT, SBASN1.__Global.WriteOctetString(Blob));
					else
						Attrs.Add(Defs.CKA_VALUE, Blob);
					if (FAlgorithm != 29703)
						Attrs.Add(Defs.CKA_VERIFY, true);
				}
				AddNaming(Attrs, P);
				AttributesPrepared(TSBPKCS11CryptoObjectOperation.pcooCreatePublicKey, Attrs, null);
				uint H = CreateKeyObject(TSBPKCS11ObjectType.otPublicKey, P, false, Attrs);
				SetCreated(H, H, P);
			}
			finally
			{
				FreeList(ref Attrs);
				SBUtils.__Global.ReleaseArray(ref Blob);
			}
		}

		/// <summary>
		/// Puts a secret key on the token: a symmetric key's value as a secret key object, an RSA
		/// PKCS#1 RSAPrivateKey as a private key object, with its public key object too unless
		/// SB_KEYPROP_PKCS11_CREATE_PUBLIC is false (created first with
		/// SB_KEYPROP_PKCS11_PUBLIC_KEY_FIRST). Other private key formats are not taken.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		public override void ImportSecret(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
		{
			DropObject();
			TKeyCreationParams P = ReadCreationParams(Params);
			TElPKCS11AlgorithmInfo Info = GetKeyGenInfo();
			byte[] Blob = SBUtils.__Global.CloneArray(Buffer, StartIndex, Size);
			TElPKCS11AttributeList Attrs = NewAttributeList();
			TElPKCS11AttributeList PubAttrs = null;
			try
			{
				Attrs.Add(Defs.CKA_KEY_TYPE, Info.KeyMechanism);
				if (!SBConstants.__Global.IsPublicKeyAlgorithm(FAlgorithm))
				{
					Attrs.Add(Defs.CKA_VALUE, Blob);
					Attrs.Add(Defs.CKA_ENCRYPT, true);
					Attrs.Add(Defs.CKA_DECRYPT, true);
					AddSecretFlags(Attrs, P);
					AddNaming(Attrs, P);
					AttributesPrepared(TSBPKCS11CryptoObjectOperation.pcooCreateSecretKey, null, Attrs);
					uint H = CreateKeyObject(TSBPKCS11ObjectType.otSecretKey, P, P.Private, Attrs);
					SetCreated(H, 0, P);
					return;
				}
				if (!IsRSA)
					throw new EElPKCS11CryptoProviderError(88085, "Unsupported key material");
				byte[] M = null, E = null, D = null, P1 = null, Q1 = null, E1 = null, E2 = null, U = null;
				int MSize = 0, ESize = 0, DSize = 0, PSize = 0, QSize = 0, E1Size = 0, E2Size = 0, USize = 0;
				SBRSA.__Global.DecodePrivateKey(Blob, ref M, ref MSize, ref E, ref ESize, ref D, ref DSize, ref P1, ref PSize, ref Q1, ref QSize,
					ref E1, ref E1Size, ref E2, ref E2Size, ref U, ref USize);
				SBUtils.__Global.SetLength(ref M, MSize);
				SBUtils.__Global.SetLength(ref E, ESize);
				SBUtils.__Global.SetLength(ref D, DSize);
				SBUtils.__Global.SetLength(ref P1, PSize);
				SBUtils.__Global.SetLength(ref Q1, QSize);
				SBUtils.__Global.SetLength(ref E1, E1Size);
				SBUtils.__Global.SetLength(ref E2, E2Size);
				SBUtils.__Global.SetLength(ref U, USize);
				bool CRT = SBRSA.__Global.DecodePrivateKey(Blob, ref M, ref MSize, ref E, ref ESize, ref D, ref DSize, ref P1, ref PSize, ref Q1, ref QSize,
					ref E1, ref E1Size, ref E2, ref E2Size, ref U, ref USize);
				if (!CRT)
				{
					MSize = 0; ESize = 0; DSize = 0;
					SBRSA.__Global.DecodePrivateKey(Blob, ref M, ref MSize, ref E, ref ESize, ref D, ref DSize);
					SBUtils.__Global.SetLength(ref M, MSize);
					SBUtils.__Global.SetLength(ref E, ESize);
					SBUtils.__Global.SetLength(ref D, DSize);
					if ((MSize == 0) || !SBRSA.__Global.DecodePrivateKey(Blob, ref M, ref MSize, ref E, ref ESize, ref D, ref DSize))
						throw new EElPKCS11CryptoProviderError(88070, "Invalid key material");
				}
				M = __Global.TrimParam(SBUtils.__Global.CloneArray(M, 0, MSize));
				E = __Global.TrimParam(SBUtils.__Global.CloneArray(E, 0, ESize));
				Attrs.Add(Defs.CKA_MODULUS, M);
				Attrs.Add(Defs.CKA_PUBLIC_EXPONENT, E);
				Attrs.Add(Defs.CKA_PRIVATE_EXPONENT, __Global.TrimParam(SBUtils.__Global.CloneArray(D, 0, DSize)));
				if (CRT)
				{
					Attrs.Add(Defs.CKA_PRIME_1, __Global.TrimParam(SBUtils.__Global.CloneArray(P1, 0, PSize)));
					Attrs.Add(Defs.CKA_PRIME_2, __Global.TrimParam(SBUtils.__Global.CloneArray(Q1, 0, QSize)));
					Attrs.Add(Defs.CKA_EXPONENT_1, __Global.TrimParam(SBUtils.__Global.CloneArray(E1, 0, E1Size)));
					Attrs.Add(Defs.CKA_EXPONENT_2, __Global.TrimParam(SBUtils.__Global.CloneArray(E2, 0, E2Size)));
					Attrs.Add(Defs.CKA_COEFFICIENT, __Global.TrimParam(SBUtils.__Global.CloneArray(U, 0, USize)));
				}
				Attrs.Add(Defs.CKA_DECRYPT, true);
				Attrs.Add(Defs.CKA_SIGN, true);
				Attrs.Add(Defs.CKA_UNWRAP, true);
				AddSecretFlags(Attrs, P);
				AddNaming(Attrs, P);
				if (P.CreatePublic)
				{
					PubAttrs = NewAttributeList();
					PubAttrs.Add(Defs.CKA_KEY_TYPE, Info.KeyMechanism);
					PubAttrs.Add(Defs.CKA_MODULUS, M);
					PubAttrs.Add(Defs.CKA_PUBLIC_EXPONENT, E);
					PubAttrs.Add(Defs.CKA_ENCRYPT, true);
					PubAttrs.Add(Defs.CKA_WRAP, true);
					PubAttrs.Add(Defs.CKA_VERIFY, true);
					AddNaming(PubAttrs, P);
				}
				AttributesPrepared(TSBPKCS11CryptoObjectOperation.pcooCreatePrivateKey, PubAttrs, Attrs);
				uint HPub = 0, HPriv;
				if ((PubAttrs != null) && P.PublicKeyFirst)
					HPub = CreateKeyObject(TSBPKCS11ObjectType.otPublicKey, P, false, PubAttrs);
				HPriv = CreateKeyObject(TSBPKCS11ObjectType.otPrivateKey, P, P.Private, Attrs);
				if ((PubAttrs != null) && !P.PublicKeyFirst)
					HPub = CreateKeyObject(TSBPKCS11ObjectType.otPublicKey, P, false, PubAttrs);
				SetCreated(HPriv, HPub, P);
			}
			finally
			{
				FreeList(ref Attrs);
				if (PubAttrs != null)
					FreeList(ref PubAttrs);
				SBUtils.__Global.ReleaseArray(ref Blob);
			}
		}

		/// <summary>Size 0 asks for the length only, as with the built-in keys.</summary>
		private static void WriteOut(byte[] Data, ref byte[] Buffer, int StartIndex, ref int Size)
		{
			int Len = (Data != null) ? Data.Length : 0;
			if (Size == 0)
				Size = Len;
			else
			{
				if (Size < Len)
					throw new EElPKCS11CryptoProviderError(88080, "Buffer is too small");
				Size = Len;
				SBUtils.__Global.SBMove(Data, 0, Buffer, StartIndex, Size);
			}
		}

		/// <summary>RSA as a SubjectPublicKeyInfo (modulus and exponent read from the token), EC as
		/// the point, DSA and DH as the public value.</summary>
		[System.Security.SecuritySafeCritical]
		public override void ExportPublic(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
		{
			if (!GetIsPublic())
				throw new EElPKCS11CryptoProviderError(88070, "Invalid key material");
			byte[] Blob = null;
			if (IsRSA)
			{
				byte[] M = ReadAttribute(PublicValuesHandle, Defs.CKA_MODULUS);
				byte[] E = ReadAttribute(PublicValuesHandle, Defs.CKA_PUBLIC_EXPONENT);
				int BlobSize = 0;
				SBRSA.__Global.EncodePublicKey(M, E, SBConstants.__Global.SB_OID_RSAENCRYPTION, ref Blob, ref BlobSize, false);
				SBUtils.__Global.SetLength(ref Blob, BlobSize);
				SBRSA.__Global.EncodePublicKey(M, E, SBConstants.__Global.SB_OID_RSAENCRYPTION, ref Blob, ref BlobSize, false);
				SBUtils.__Global.SetLength(ref Blob, BlobSize);
			}
			else if (IsEC)
			{
				Blob = ReadAttribute(PublicValuesHandle, Defs.CKA_EC_POINT);
				// The point is a DER OCTET STRING on the token.
				SBASN1Tree.TElASN1ConstrainedTag Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
				try
				{
					if (Tag.LoadFromBuffer(Blob) && (Tag.Count == 1) && Tag.GetField(0).CheckType(0x04, false))
						Blob = SBASN1Tree.TElASN1CustomTag.AsSimpleTag(Tag.GetField(0)).Content;
				}
				finally
				{
					object o = Tag;
					SBUtils.__Global.FreeAndNil(ref o);
				}
			}
			else
				Blob = ReadAttribute((FPubHandle != 0) ? FPubHandle : FHandle, Defs.CKA_VALUE);
			WriteOut(Blob, ref Buffer, StartIndex, ref Size);
		}

		/// <summary>A symmetric key's value, or an RSA key as PKCS#1 RSAPrivateKey; the token
		/// refuses both for sensitive keys.</summary>
		[System.Security.SecuritySafeCritical]
		public override void ExportSecret(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
		{
			if (!GetIsSecret())
			{
				Size = 0;
				return;
			}
			byte[] Blob = null;
			if (!SBConstants.__Global.IsPublicKeyAlgorithm(FAlgorithm))
				Blob = ReadAttribute(FHandle, Defs.CKA_VALUE);
			else if (IsRSA)
			{
				byte[] M = ReadAttribute(FHandle, Defs.CKA_MODULUS);
				byte[] E = ReadAttribute(FHandle, Defs.CKA_PUBLIC_EXPONENT);
				byte[] D = ReadAttribute(FHandle, Defs.CKA_PRIVATE_EXPONENT);
				byte[] P1 = ReadAttributeDef(FHandle, Defs.CKA_PRIME_1);
				byte[] Q1 = ReadAttributeDef(FHandle, Defs.CKA_PRIME_2);
				byte[] E1 = ReadAttributeDef(FHandle, Defs.CKA_EXPONENT_1);
				byte[] E2 = ReadAttributeDef(FHandle, Defs.CKA_EXPONENT_2);
				byte[] U = ReadAttributeDef(FHandle, Defs.CKA_COEFFICIENT);
				bool CRT = (P1.Length > 0) && (Q1.Length > 0) && (E1.Length > 0) && (E2.Length > 0) && (U.Length > 0);
				int BlobSize = 0;
				for (int Pass = 0; Pass < 2; Pass++)
				{
					if (CRT)
						SBRSA.__Global.EncodePrivateKey(M, E, D, P1, Q1, E1, E2, U, ref Blob, ref BlobSize);
					else
						SBRSA.__Global.EncodePrivateKey(M, E, D, ref Blob, ref BlobSize);
					SBUtils.__Global.SetLength(ref Blob, BlobSize);
				}
			}
			else
				throw new EElPKCS11CryptoProviderError(88085, "Unsupported key material");
			WriteOut(Blob, ref Buffer, StartIndex, ref Size);
		}

		/// <summary>A key of this provider over the same token objects; the objects stay owned by this
		/// key.</summary>
		public override TElCustomCryptoKey Clone(TElCPParameters Params = null)
		{
			TElPKCS11CryptoKey Result = FCryptoProvider.CreateKey(FAlgorithm, FMode, null) as TElPKCS11CryptoKey;
			Result.FSessionHandle = FSessionHandle;
			Result.FHandle = FHandle;
			Result.FPubHandle = FPubHandle;
			Result.FDisposeTokenObject = false;
			Result.FMode = FMode;
			Result.FIV = SBUtils.__Global.CloneArray(FIV);
			Result.FKeyID = SBUtils.__Global.CloneArray(FKeyID);
			Result.FLabel = SBUtils.__Global.CloneArray(FLabel);
			Result.FSubject = SBUtils.__Global.CloneArray(FSubject);
			return Result;
		}

		[System.Security.SecuritySafeCritical]
		public override TElCustomCryptoKey ClonePublic(TElCPParameters Params = null)
		{
			TElCustomCryptoKey Result = GetPublic();
			if ((Result == null) && (FPubHandle != 0) && (FPubHandle == FHandle))
				Result = Clone(Params);
			return Result;
		}

		[System.Security.SecuritySafeCritical]
		public override void ClearPublic()
		{
			if ((FPubHandle != 0) && (FPubHandle != FHandle) && FDisposeTokenObject)
				RemoveTokenObject(GetSession(), FPubHandle);
			if (FPubHandle == FHandle)
				FHandle = 0;
			FPubHandle = 0;
		}

		[System.Security.SecuritySafeCritical]
		public override void ClearSecret()
		{
			if ((FHandle != 0) && (FHandle != FPubHandle))
			{
				if (FDisposeTokenObject)
					RemoveTokenObject(GetSession(), FHandle);
				FHandle = FPubHandle;
			}
		}

		/// <summary>Token operations run synchronously.</summary>
		public override bool AsyncOperationFinished()
		{
			return true;
		}

		public override void SetKeyProp(byte[] PropID, byte[] Value)
		{
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_PKCS11_KEY_HANDLE))
			{
				FHandle = (uint)SBCryptoProvUtils.__Global.GetInt64PropFromBuffer(Value, 0);
				FDisposeTokenObject = false;
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_PKCS11_PUBKEY_HANDLE))
			{
				FPubHandle = (uint)SBCryptoProvUtils.__Global.GetInt64PropFromBuffer(Value, 0);
				FDisposeTokenObject = false;
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_PKCS11_SESSION_HANDLE))
				FSessionHandle = (uint)SBCryptoProvUtils.__Global.GetInt64PropFromBuffer(Value, 0);
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_ID) || SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_PKCS11_ID))
				FKeyID = SBUtils.__Global.CloneArray(Value);
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_LABEL) || SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_PKCS11_LABEL))
				FLabel = SBUtils.__Global.CloneArray(Value);
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_SUBJECT) || SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_PKCS11_SUBJECT))
				FSubject = SBUtils.__Global.CloneArray(Value);
			else
				throw new EElPKCS11CryptoProviderError(88082, "Unsupported property ({0})", SBUtils.__Global.BinaryToString(PropID));
		}

		/// <summary>The object handles, and the key values and naming the token holds; other
		/// properties give Default.</summary>
		[System.Security.SecuritySafeCritical]
		public override byte[] GetKeyProp(byte[] PropID, byte[] Default = null)
		{
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_PKCS11_KEY_HANDLE))
				return SBCryptoProvUtils.__Global.GetBufferFromInt64((long)FHandle);
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_PKCS11_PUBKEY_HANDLE))
				return SBCryptoProvUtils.__Global.GetBufferFromInt64((long)FPubHandle);
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_PKCS11_SESSION_HANDLE))
				return SBCryptoProvUtils.__Global.GetBufferFromInt64((long)FSessionHandle);
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_PKCS11_PERSISTENT))
				return SBCryptoProvUtils.__Global.GetBufferFromBool(GetIsPersistent());
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_ID) || SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_PKCS11_ID))
				return (FHandle != 0) ? ReadAttributeDef(FHandle, Defs.CKA_ID) : SBUtils.__Global.CloneArray(FKeyID);
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_LABEL) || SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_PKCS11_LABEL))
				return (FHandle != 0) ? ReadAttributeDef(FHandle, Defs.CKA_LABEL) : SBUtils.__Global.CloneArray(FLabel);
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_SUBJECT) || SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_PKCS11_SUBJECT))
				return (FHandle != 0) ? ReadAttributeDef(FHandle, Defs.CKA_SUBJECT) : SBUtils.__Global.CloneArray(FSubject);
			if (GetIsValid())
			{
				uint H = PublicValuesHandle;
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_RSA_M))
					return ReadAttributeDef(H, Defs.CKA_MODULUS);
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_RSA_E))
					return ReadAttributeDef(H, Defs.CKA_PUBLIC_EXPONENT);
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_DSA_P) || SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_DH_P))
					return ReadAttributeDef(H, Defs.CKA_PRIME);
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_DSA_Q))
					return ReadAttributeDef(H, Defs.CKA_SUBPRIME);
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_DSA_G) || SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_DH_G))
					return ReadAttributeDef(H, Defs.CKA_BASE);
				if ((SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_DSA_Y) || SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_DH_Y)) && (FPubHandle != 0))
					return ReadAttributeDef(FPubHandle, Defs.CKA_VALUE);
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE))
					return GetCurveOID();
			}
			return Default;
		}

		/// <summary>Keys on a token carry no extra attributes; as for TElPKCS11CryptoObject, none is
		/// stored and Default is returned.</summary>
		public override void SetKeyAttribute(byte[] AttrID, byte[] AttrValue, bool Protected)
		{
		}

		public override byte[] GetKeyAttribute(byte[] AttrID, ref bool Protected, byte[] Default = null)
		{
			Protected = false;
			return Default;
		}

		/// <summary>A token key's type is fixed: only another algorithm of the same key family (a
		/// symmetric cipher for a generic secret) is taken.</summary>
		public override void ChangeAlgorithm(int Algorithm)
		{
			if (SBConstants.__Global.IsPublicKeyAlgorithm(Algorithm) != SBConstants.__Global.IsPublicKeyAlgorithm(FAlgorithm))
				throw new EElPKCS11CryptoProviderError(88081, Algorithm, "Unsupported algorithm ({0})", Algorithm);
			FAlgorithm = Algorithm;
		}

		/// <summary>The token prepares each operation at its context's init (C_EncryptInit,
		/// C_SignInit...); the key itself has nothing to set up or undo.</summary>
		public override void PrepareForEncryption(bool MultiUse = false)
		{
		}

		public override void PrepareForSigning(bool MultiUse = false)
		{
		}

		public override void CancelPreparation()
		{
		}

		/// <summary>
		/// Makes session key objects token objects, as TElPKCS11CryptoObject.Persistentiate does:
		/// each is copied with CKA_TOKEN set and the key switches to the copies.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		public override void Persistentiate(TElCPParameters Params = null)
		{
			if (!GetIsValid())
				throw new EElPKCS11CryptoProviderError(88120, "Object has not been initialized");
			if (GetIsPersistent())
				throw new EElPKCS11CryptoProviderError(88109, "Object is already persistent");
			TElPKCS11SessionInfo Session = GetSession();
			uint NewHandle = FHandle, NewPubHandle = FPubHandle;
			Provider.EnterCS();
			try
			{
				if (FHandle != 0)
					NewHandle = CopyAsToken(Session, FHandle, GetIsSecret());
				if ((FPubHandle != 0) && (FPubHandle != FHandle))
					NewPubHandle = CopyAsToken(Session, FPubHandle, false);
				else if (FPubHandle != 0)
					NewPubHandle = NewHandle;
			}
			finally
			{
				Provider.LeaveCS();
			}
			DropObject();
			FHandle = NewHandle;
			FPubHandle = NewPubHandle;
			FDisposeTokenObject = false;
		}

		[System.Security.SecuritySafeCritical]
		private static uint CopyAsToken(TElPKCS11SessionInfo Session, uint Handle, bool Private)
		{
			TElPKCS11Object Src = Session.AcquireObject(Handle);
			TElPKCS11Object Dest = null;
			try
			{
				Session.CopyObject(Src, true, Private, true, null, ref Dest);
				return Dest.Handle;
			}
			finally
			{
				Session.ReleaseObject(ref Src);
				Session.ReleaseObject(ref Dest);
			}
		}

		/// <summary>Changes reach the token at once, so there is nothing to update or commit.</summary>
		public override void Update(TElCPParameters Params = null)
		{
		}

		public override void Commit(TElCPParameters Params = null)
		{
		}

		#endregion
	}
	public partial class TElPKCS11CryptoProvider
	{
		/// <summary>
		/// Signs the prepared data (a hash, with its DigestInfo for RSA) with the context's key on the
		/// token: PSS goes to SignPKIPSS; a context whose token mechanism hashes itself ends its
		/// C_SignUpdate stream with C_SignFinal; otherwise C_SignInit with the converter's first
		/// signing mechanism for the algorithm (CKM_RSA_PKCS, CKM_DSA, CKM_ECDSA) and C_Sign. Like
		/// DecryptPKI, an OutSize below the largest signature the key gives (the modulus length for
		/// RSA, twice the key length for DSA and EC) is a size query: the size is set and false
		/// returned without calling the token.
		/// </summary>
		[System.Security.SecurityCritical]
		private bool SignPKI(SBCryptoProv.TElCustomCryptoContext Context, byte[] Buffer, int StartIndex, int Size, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize)
		{
			CheckDriverAvailability();
			if (!(Context is TElPKCS11CryptoContext))
				throw new EElPKCS11CryptoProviderError(88074, "Invalid context");
			TElPKCS11CryptoContext TokenCtx = Context as TElPKCS11CryptoContext;
			if (TokenCtx.FUsePSS)
				return SignPKIPSS(Context, Buffer, StartIndex, Size, ref OutBuffer, OutStartIndex, ref OutSize);
			int KeyBytes = ((TokenCtx.FKey.Bits - 1) >> 3) + 1;
			int Needed = (TokenCtx.Algorithm == SBConstants.__Global.SB_ALGORITHM_CNT_RSA) ? KeyBytes : KeyBytes * 2;
			// A curve the directory does not know gives no size; r and s of the largest named
			// curves (sect571) fit in 2 * 72 bytes.
			if (Needed <= 1)
				Needed = 144;
			if ((OutSize < Needed) || (OutBuffer == null))
			{
				OutSize = Needed;
				return false;
			}
			TElPKCS11CryptoKey Key = TokenCtx.FKey as TElPKCS11CryptoKey;
			uint l = (uint)OutSize;
			EnterCS();
			try
			{
				uint rv;
				if (TokenCtx.FSpecSignMechanism != -1)
				{
					GCHandle h = GCHandle.Alloc(OutBuffer, GCHandleType.Pinned);
					try
					{
						rv = SBPKCS11Base.__Global.C_SignFinal(FModule.HLib, Key.FSessionHandle, Marshal.UnsafeAddrOfPinnedArrayElement(OutBuffer, OutStartIndex), ref l);
					}
					finally
					{
						h.Free();
					}
					SBPKCS11Base.__Global.PKCS11CheckError(FModule.HLib, (int)SBPKCS11Base.TSBPKCS11Function.fnSignFinal, rv);
				}
				else
				{
					int AIndex = SBPKCS11Base.__Global.PKCS11AlgorithmConverter().Find(TokenCtx.Algorithm, 0, 3, false);
					if (AIndex < 0)
						throw new EElPKCS11CryptoProviderError(88081, TokenCtx.Algorithm, "Unsupported algorithm ({0})", TokenCtx.Algorithm);
					SBPKCS11Common.SB_CK_MECHANISM Mechanism = new SBPKCS11Common.SB_CK_MECHANISM(FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize);
					try
					{
						Mechanism.mechanism = SBPKCS11Base.__Global.PKCS11AlgorithmConverter()[AIndex].Mechanism;
						Mechanism.pParameter = SBDynStruct.__Global.NullPtr();
						Mechanism.ulParameterLen = 0;
						IntPtr ptr = Mechanism.GetPointer();
						SBPKCS11Base.__Global.PKCS11CheckError(FModule.HLib, (int)SBPKCS11Base.TSBPKCS11Function.fnSignInit, SBPKCS11Base.__Global.C_SignInit(FModule.HLib, Key.FSessionHandle, ptr, Key.FHandle));
						// The context-specific login follows C_SignInit, as for decryption.
						OptionallyAuthenticateOperation(Key.FHandle);
					}
					finally
					{
						object o1 = Mechanism;
						SBUtils.__Global.FreeAndNil(ref o1);
					}
					byte[] Src = SBUtils.__Global.CloneArray(Buffer, StartIndex, Size);
					if ((Src == null) || (Src.Length == 0))
						Src = new byte[1];
					GCHandle h1 = GCHandle.Alloc(Src, GCHandleType.Pinned);
					GCHandle h2 = GCHandle.Alloc(OutBuffer, GCHandleType.Pinned);
					try
					{
						rv = SBPKCS11Base.__Global.C_Sign(FModule.HLib, Key.FSessionHandle, Marshal.UnsafeAddrOfPinnedArrayElement(Src, 0), (uint)Size, Marshal.UnsafeAddrOfPinnedArrayElement(OutBuffer, OutStartIndex), ref l);
					}
					finally
					{
						h1.Free();
						h2.Free();
					}
					SBPKCS11Base.__Global.PKCS11CheckError(FModule.HLib, (int)SBPKCS11Base.TSBPKCS11Function.fnSign, rv);
				}
			}
			finally
			{
				LeaveCS();
			}
			OutSize = (int)l;
			return true;
		}

		/// <summary>
		/// Verifies the signature given to VerifyInit over the spooled hash, or the software hash of
		/// the data (with the DigestInfo prefix where SignFinal adds one), on the token: C_VerifyInit
		/// with the converter's signing mechanism and the (public) key, then C_Verify. A null Buffer
		/// is a size query, as in the built-in provider. The result is a
		/// TSBPublicKeyVerificationResult: success, invalid signature (CKR_SIGNATURE_INVALID or
		/// CKR_SIGNATURE_LEN_RANGE), or an error thrown for any other token answer.
		/// </summary>
		[System.Security.SecurityCritical]
		protected internal int VerifyFinalInt(SBCryptoProv.TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, SBCryptoProv.TElCPParameters Params = null, SBUtils.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			if (!(Context is TElPKCS11CryptoContext))
				throw new EElPKCS11CryptoProviderError(88074, "Invalid context");
			TElPKCS11CryptoContext TokenCtx = Context as TElPKCS11CryptoContext;
			if (TokenCtx.FContextType != TSBPKCS11CryptoContextType.cctPKICrypto)
				throw new EElPKCS11CryptoProviderError(88074, "Invalid context");
			if (Buffer == null)
			{
				Size = 1;
				return (int)SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrFailure;
			}
			Size = 0;
			if (TokenCtx.FOperationDone)
				return TokenCtx.FOperationResult;
			CheckDriverAvailability();
			byte[] Source;
			if (TokenCtx.FInputIsHash)
				Source = SBUtils.__Global.CloneArray(TokenCtx.FSpool);
			else if (TokenCtx.FHashContext != null)
			{
				Source = SBUtils.__Global.CloneArray(TokenCtx.FHashContext.CryptoProvider.HashFinal(TokenCtx.FHashContext, null, null, null));
				TokenCtx.FHashContext.CryptoProvider.ReleaseCryptoContext(ref TokenCtx.FHashContext);
			}
			else
				Source = SBUtils.__Global.EmptyArray();
			if (TokenCtx.FUsePSS)
			{
				TokenCtx.FOperationResult = VerifyPKIPSS(TokenCtx, Source);
				TokenCtx.FOperationDone = true;
				return TokenCtx.FOperationResult;
			}
			if (TokenCtx.FUseAlgorithmPrefix && (TokenCtx.Algorithm != 29698) && (TokenCtx.Algorithm != 29701) && (TokenCtx.Algorithm != 29702))
				Source = AddAlgorithmPrefix(TokenCtx.GetUsedHashFunctionOID(), Source);
			int AIndex = SBPKCS11Base.__Global.PKCS11AlgorithmConverter().Find(TokenCtx.Algorithm, 0, 4, false);
			if (AIndex < 0)
				throw new EElPKCS11CryptoProviderError(88081, TokenCtx.Algorithm, "Unsupported algorithm ({0})", TokenCtx.Algorithm);
			TElPKCS11CryptoKey Key = TokenCtx.FKey as TElPKCS11CryptoKey;
			byte[] Sig = TokenCtx.FSignature;
			if ((Sig == null) || (Sig.Length == 0))
				Sig = new byte[1];
			if (Source.Length == 0)
				Source = new byte[1];
			uint rv;
			EnterCS();
			try
			{
				SBPKCS11Common.SB_CK_MECHANISM Mechanism = new SBPKCS11Common.SB_CK_MECHANISM(FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize);
				try
				{
					Mechanism.mechanism = SBPKCS11Base.__Global.PKCS11AlgorithmConverter()[AIndex].Mechanism;
					Mechanism.pParameter = SBDynStruct.__Global.NullPtr();
					Mechanism.ulParameterLen = 0;
					IntPtr ptr = Mechanism.GetPointer();
					SBPKCS11Base.__Global.PKCS11CheckError(FModule.HLib, (int)SBPKCS11Base.TSBPKCS11Function.fnVerifyInit, SBPKCS11Base.__Global.C_VerifyInit(FModule.HLib, Key.FSessionHandle, ptr, Key.FHandle));
				}
				finally
				{
					object o1 = Mechanism;
					SBUtils.__Global.FreeAndNil(ref o1);
				}
				GCHandle h1 = GCHandle.Alloc(Source, GCHandleType.Pinned);
				GCHandle h2 = GCHandle.Alloc(Sig, GCHandleType.Pinned);
				try
				{
					rv = SBPKCS11Base.__Global.C_Verify(FModule.HLib, Key.FSessionHandle, Marshal.UnsafeAddrOfPinnedArrayElement(Source, 0), (uint)Source.Length,
						Marshal.UnsafeAddrOfPinnedArrayElement(Sig, 0), (uint)((TokenCtx.FSignature != null) ? TokenCtx.FSignature.Length : 0));
				}
				finally
				{
					h1.Free();
					h2.Free();
				}
			}
			finally
			{
				LeaveCS();
			}
			int Result;
			if (rv == SBPKCS11Defs.__Global.CKR_OK)
				Result = (int)SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess;
			else if ((rv == SBPKCS11Defs.__Global.CKR_SIGNATURE_INVALID) || (rv == SBPKCS11Defs.__Global.CKR_SIGNATURE_LEN_RANGE))
				Result = (int)SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrInvalidSignature;
			else
			{
				SBPKCS11Base.__Global.PKCS11CheckError(FModule.HLib, (int)SBPKCS11Base.TSBPKCS11Function.fnVerify, rv);
				Result = (int)SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrFailure;
			}
			TokenCtx.FOperationDone = true;
			TokenCtx.FOperationResult = Result;
			return Result;
		}

		/// <summary>
		/// PSS verification mirrors SignPKIPSS: the token has no PSS mechanism in the converter, so
		/// the public key is exported (public values always are) into a suitable provider and the
		/// hash verified there with the context's PSS parameters.
		/// </summary>
		[System.Security.SecurityCritical]
		private int VerifyPKIPSS(TElPKCS11CryptoContext TokenCtx, byte[] Hash)
		{
			byte[] Buf = null;
			SBCryptoProv.TElCPParameters VerPars = new SBCryptoProv.TElCPParameters();
			try
			{
				AddPSSParams(VerPars, TokenCtx);
				SBCryptoProv.TElCustomCryptoProvider VerProv = ReturnCryptoProviderManager().GetSuitableProvider((int)SBCryptoProv.TSBCryptoProviderOperationType.cpotVerifyDetached, SBConstants.__Global.SB_ALGORITHM_CNT_RSA, 0, null, VerPars);
				SBCryptoProv.TElCustomCryptoKey Key1 = VerProv.CreateKey(SBConstants.__Global.SB_ALGORITHM_CNT_RSA, 0, null);
				try
				{
					int KeySize = 0;
					TokenCtx.FKey.ExportPublic(ref Buf, 0, ref KeySize, null);
					SBUtils.__Global.SetLength(ref Buf, KeySize);
					TokenCtx.FKey.ExportPublic(ref Buf, 0, ref KeySize, null);
					Key1.ImportPublic(Buf, 0, KeySize, null);
					byte[] Sig = TokenCtx.FSignature;
					return VerProv.VerifyDetached(SBConstants.__Global.SB_ALGORITHM_CNT_RSA, Key1, Hash, 0, (Hash != null) ? Hash.Length : 0,
						Sig, 0, (Sig != null) ? Sig.Length : 0, VerPars, null, null);
				}
				finally
				{
					VerProv.ReleaseKey(ref Key1);
				}
			}
			finally
			{
				object o1 = VerPars;
				SBUtils.__Global.FreeAndNil(ref o1);
				SBUtils.__Global.ReleaseArray(ref Buf);
			}
		}
	}

	public partial class TElPKCS11CryptoKeyContainer
	{
		/// <summary>
		/// The key over the token key object with the handle (the string form ListKeys returns),
		/// bound to the provider's session and to this container; release it with ReleaseKey.
		/// A public key object is the key's public part; a private key is paired with its public
		/// key object on demand (GetPublic).
		/// </summary>
		[System.Security.SecuritySafeCritical]
		public override TElCustomCryptoKey AcquireKey(string Handle, TElCPParameters Params = null)
		{
			CheckOpened();
			TElPKCS11CryptoProvider Provider = FCryptoProvider as TElPKCS11CryptoProvider;
			if (Provider.FModule == null)
				throw new EElPKCS11CryptoProviderError(88105, __Global.SModuleNotFound);
			TElPKCS11SessionInfo SessionInfo = Provider.FModule.GetSessionByHandle(Provider.FSessionHandle);
			if (SessionInfo == null)
				throw new EElPKCS11CryptoProviderError(88104, __Global.SSessionNotFound);
			uint H = (uint)SBCryptoProvUtils.__Global.GetInt64PropFromString(Handle, 0);
			TElPKCS11Object Obj = (H != 0) ? SessionInfo.AcquireObject(H) : null;
			try
			{
				if (!(Obj is TElPKCS11KeyObject))
					throw new EElPKCS11CryptoProviderError(88119, "Object with the provided handle was not found");
				TElPKCS11CryptoKey Key = Provider.CreateKey((Obj as TElPKCS11KeyObject).KeyType, 0, null) as TElPKCS11CryptoKey;
				Key.FSessionHandle = Provider.FSessionHandle;
				Key.FHandle = H;
				if (Obj is TElPKCS11PublicKeyObject)
					Key.FPubHandle = H;
				Key.FDisposeTokenObject = false;
				Key.FKeyContainer = this;
				return Key;
			}
			finally
			{
				SessionInfo.ReleaseObject(ref Obj);
			}
		}

		/// <summary>
		/// The object over the token's certificate or data object with the handle (the string form
		/// ListObjects returns), bound to this container; release it with ReleaseObject.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		public override TElCustomCryptoObject AcquireObject(string Handle, TElCPParameters Params = null)
		{
			CheckOpened();
			TElPKCS11CryptoProvider Provider = FCryptoProvider as TElPKCS11CryptoProvider;
			if (Provider.FModule == null)
				throw new EElPKCS11CryptoProviderError(88105, __Global.SModuleNotFound);
			TElPKCS11SessionInfo SessionInfo = Provider.FModule.GetSessionByHandle(Provider.FSessionHandle);
			if (SessionInfo == null)
				throw new EElPKCS11CryptoProviderError(88104, __Global.SSessionNotFound);
			uint H = (uint)SBCryptoProvUtils.__Global.GetInt64PropFromString(Handle, 0);
			TElPKCS11Object Obj = (H != 0) ? SessionInfo.AcquireObject(H) : null;
			try
			{
				if ((Obj == null) || (Obj is TElPKCS11KeyObject))
					throw new EElPKCS11CryptoProviderError(88119, "Object with the provided handle was not found");
				TElPKCS11CryptoObject Result = Provider.CreateObject(null) as TElPKCS11CryptoObject;
				Result.FSessionHandle = Provider.FSessionHandle;
				Result.FHandle = H;
				Result.FObjectClass = Obj.FObjectClass;
				Result.FDisposeTokenObject = false;
				Result.SetKeyContainer(this);
				return Result;
			}
			finally
			{
				SessionInfo.ReleaseObject(ref Obj);
			}
		}
	}
}
