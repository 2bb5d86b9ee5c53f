/*
 * Implements two pluggable crypto classes. TElSRPPublicKeyCrypto does neither encryption nor
 * signing; it drives SRP key exchange over the SRP context held in the TElSRPKeyMaterial assigned
 * to it, and turns the context values A, B and S into byte arrays. TElGOST94KeyMaterial wraps a
 * provider key object (FCryptoKey) and maps P, Q, A, Y, X and three parameter-set properties onto
 * that key's properties. It loads and saves keys through provider import/export, XML with base64
 * fields, or algorithm identifiers. Each class has a singleton MetaClass that acts as its factory,
 * and the static members of the outer class delegate to that singleton.
 */
using SBSymmetricCrypto;
using System;

namespace SBPublicKeyCrypto {
	using SBAlgorithmIdentifier;
	using SBASN1Tree;
	using TByteArray = System.Byte[];
	using TMessageDigestName = System.String;
	using TBigIntegerArray = System.UInt32[];
	using TDateTime = System.DateTime;

	[SBTypes.PopulateAsyncMethods(true)]
	[System.Runtime.InteropServices.ComVisible(true)]
	public partial class TElSRPPublicKeyCrypto : TElPublicKeyCrypto {
		public class MetaClass : SBPublicKeyCrypto.TElPublicKeyCrypto.MetaClass {
			/// <summary>
			/// Single shared instance, built once at type initialisation; GetMetaClass and every
			/// static forwarder on the outer class return or call this object.
			/// </summary>
			internal static readonly TElSRPPublicKeyCrypto.MetaClass fInstance = new TElSRPPublicKeyCrypto.MetaClass();
			public MetaClass() {
			}
			public static TElSRPPublicKeyCrypto.MetaClass Instance {
				get {
					return TElSRPPublicKeyCrypto.MetaClass.fInstance;
				}
			}
			public override System.Type ActualType { get { return typeof(TElSRPPublicKeyCrypto); } }

			protected internal override bool IsAlgorithmSupported(int Alg) {
				// Only the numeric identifier 29704 is accepted, while the OID overload below
				// returns false for any OID, so lookup by OID never selects this class.
				return Alg == 29704;
			}

			protected internal override bool IsAlgorithmSupported(TByteArray OID) {
				return false;
			}

			protected internal override string GetName() {
				return "SRP";
			}

			protected internal override string GetDescription() {
				return "Implements base SRP key exchange functionality";
			}

			/// <summary>
			/// The OID and Alg values passed here reach constructors that discard them, so every
			/// overload yields the same object for a given provider and manager.
			/// </summary>
			public override object @new(SBCryptoProv.TElCustomCryptoProvider CryptoProvider) { return new TElSRPPublicKeyCrypto(CryptoProvider); }
			public override object @new(TByteArray OID, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) { return new TElSRPPublicKeyCrypto(OID, CryptoProvider); }
			public override object @new(int Alg, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) { return new TElSRPPublicKeyCrypto(Alg, CryptoProvider); }
			public override object @new(TByteArray OID, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) { return new TElSRPPublicKeyCrypto(OID, Manager, CryptoProvider); }
			public override object @new(int Alg, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) { return new TElSRPPublicKeyCrypto(Alg, Manager, CryptoProvider); }
			public override object @new(SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) { return new TElSRPPublicKeyCrypto(Manager, CryptoProvider); }
			public override object @new() { return new TElSRPPublicKeyCrypto(); }

			/// <summary>
			/// Accepts N only if it equals, byte for byte, one of the fixed SRP prime tables; the
			/// length of N picks the single table it is compared with.
			/// </summary>
			public virtual bool IsTrustedPrime(TByteArray N) {
				// A null N is treated as length 0, which matches none of the lengths below, so the
				// result is false.
				int Len = (N != null) ? N.Length : 0;
				// Lengths are in bytes: a 256-byte N (2048 bits) is compared only with
				// TSRPPrimes_2048, and a 200-byte N matches no length and returns false without
				// any comparison.
				return ((Len == 128) && SBUtils.__Global.CompareMem(SBSRP.__Global.TSRPPrimes_1024, N))
					|| ((Len == 192) && SBUtils.__Global.CompareMem(SBSRP.__Global.TSRPPrimes_1536, N))
					|| ((Len == 256) && SBUtils.__Global.CompareMem(SBSRP.__Global.TSRPPrimes_2048, N))
					|| ((Len == 384) && SBUtils.__Global.CompareMem(SBSRP.__Global.TSRPPrimes_3072, N))
					|| ((Len == 512) && SBUtils.__Global.CompareMem(SBSRP.__Global.TSRPPrimes_4096, N))
					|| ((Len == 768) && SBUtils.__Global.CompareMem(SBSRP.__Global.TSRPPrimes_6144, N))
					|| ((Len == 1024) && SBUtils.__Global.CompareMem(SBSRP.__Global.TSRPPrimes_8192, N));
			}
		}

		/// <summary>
		/// Static forwarders so callers can query the class without an instance; all of them answer
		/// through MetaClass.fInstance, so an override in the metaclass changes these results too.
		/// </summary>
		protected internal  static bool IsAlgorithmSupported(int Alg) {
			return TElSRPPublicKeyCrypto.MetaClass.fInstance.IsAlgorithmSupported(Alg);
		}

		protected internal  static bool IsAlgorithmSupported(TByteArray OID) {
			return TElSRPPublicKeyCrypto.MetaClass.fInstance.IsAlgorithmSupported(OID);
		}

		protected internal  static string GetName() {
			return TElSRPPublicKeyCrypto.MetaClass.fInstance.GetName();
		}

		protected internal  static string GetDescription() {
			return TElSRPPublicKeyCrypto.MetaClass.fInstance.GetDescription();
		}

		/// <summary>
		/// Both capability queries return false, so generic encrypt or sign paths should not pick
		/// this class; its work is done through the Get*Key* methods below.
		/// </summary>
		protected internal override bool GetSupportsEncryption() {
			return false;
		}

		protected internal override bool GetSupportsSigning() {
			return false;
		}

		/// <summary>
		/// Replaces the key material that the SRP methods below read their context from.
		/// </summary>
		protected internal override void SetKeyMaterial(TElPublicKeyMaterial Material) {
			// While FBusy is set, the call returns without error and the previous material stays
			// in place.
			if (this.FBusy)
				return;
			// The type test uses "is", so subclasses of TElSRPKeyMaterial are accepted; any other
			// material raises EElPublicKeyCryptoError and FKeyMaterial is left unchanged.
			if (!(Material is SBPublicKeyCrypto.TElSRPKeyMaterial))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Bad key material");
			FKeyMaterial = Material;
		}

		/// <summary>
		/// Uses the default provider of the global default manager.
		/// </summary>
		public TElSRPPublicKeyCrypto() : this((SBCryptoProv.TElCustomCryptoProvider)null)
		{
		}

		public /* constructor */ TElSRPPublicKeyCrypto(SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider) {
		}

		/// <summary>
		/// The OID is accepted for signature compatibility but not stored; construction depends
		/// only on the provider.
		/// </summary>
		public /* constructor */ TElSRPPublicKeyCrypto(TByteArray OID, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : this(CryptoProvider) {
		}

		public /* constructor */ TElSRPPublicKeyCrypto(int Alg, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : this(CryptoProvider) {
		}

		public /* constructor */ TElSRPPublicKeyCrypto(TByteArray OID,
			SBCryptoProv.TElCustomCryptoProviderManager Manager,
			SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : this(Manager, CryptoProvider) {
		}

		public /* constructor */ TElSRPPublicKeyCrypto(int Alg, SBCryptoProv.TElCustomCryptoProviderManager Manager,
			SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : this(Manager, CryptoProvider) {
		}

		public /* constructor */ TElSRPPublicKeyCrypto(SBCryptoProv.TElCustomCryptoProviderManager Manager,
			SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : base(Manager, CryptoProvider) {
		}

		/// <summary>
		/// Produces the server's shared secret S as bytes, computed from the SRP context of the
		/// assigned key material.
		/// </summary>
		public void GetServerKey(ref TByteArray PMS) {
			TElSRPKeyMaterial SRPKeyMaterial = this.FKeyMaterial as SBPublicKeyCrypto.TElSRPKeyMaterial;
			// The context is passed by ref, so whatever the routine computes is written back into
			// the key material's own context and is visible to later calls.
			SBSRP.__Global.SrpPrepareServerKeyTLS(ref SRPKeyMaterial.FSRPContext);
			PMS = SBSRP.__Global.SrpLIntToBytesImplicit(SRPKeyMaterial.FSRPContext.S);
		}

		/// <summary>
		/// Client side: derives the secret X from the user name, the password and the salt already
		/// in the context, then computes the client value A and returns it as bytes.
		/// </summary>
		public void GetClientKeyParam(string UserName, string UserPassword, ref TByteArray EncPMS) {
			TElSRPKeyMaterial SRPKeyMaterial = this.FKeyMaterial as SBPublicKeyCrypto.TElSRPKeyMaterial;
			// X must be stored in the context before the next call, because SrpPrepareClientKeyTLS
			// receives the whole context and works from it.
			SBSRP.__Global.SrpPrepareClientX(UserName, UserPassword, SRPKeyMaterial.FSRPContext.Salt, ref SRPKeyMaterial.FSRPContext.X);
			SBSRP.__Global.SrpPrepareClientKeyTLS(ref SRPKeyMaterial.FSRPContext);
			EncPMS = SBSRP.__Global.SrpLIntToBytesImplicit(SRPKeyMaterial.FSRPContext.A);
		}

		/// <summary>
		/// Server side: lets the key material prepare its server parameters, then returns the
		/// resulting B from the shared context as bytes.
		/// </summary>
		public void GetServerKeyParam(ref TByteArray EncPMS) {
			TElSRPKeyMaterial SRPKeyMaterial = this.FKeyMaterial as SBPublicKeyCrypto.TElSRPKeyMaterial;
			SRPKeyMaterial.PrepareServerKeyParam();
			EncPMS = SBSRP.__Global.SrpLIntToBytesImplicit(SRPKeyMaterial.FSRPContext.B);
		}

		/// <summary>
		/// Static entry point; goes through the metaclass singleton so an overridden IsTrustedPrime
		/// is honoured.
		/// </summary>
		public static bool IsTrustedPrime(TByteArray N) {
			return TElSRPPublicKeyCrypto.MetaClass.fInstance.IsTrustedPrime(N);
		}
		public override SBPublicKeyCrypto.TElPublicKeyCrypto.MetaClass GetMetaClass() {
			return SBPublicKeyCrypto.TElSRPPublicKeyCrypto.MetaClass.fInstance;
		}
	}

	[SBTypes.PopulateAsyncMethods(true)]
	[System.Runtime.InteropServices.ComVisible(true)]
	public partial class TElGOST94KeyMaterial : TElPublicKeyMaterial {
		/// <summary>
		/// Factory for GOST 34.10-94 key material; fInstance is the shared singleton returned by
		/// GetMetaClass.
		/// </summary>
		public new class MetaClass : SBPublicKeyCrypto.TElPublicKeyMaterial.MetaClass {
			internal static readonly TElGOST94KeyMaterial.MetaClass fInstance = new TElGOST94KeyMaterial.MetaClass();
			public MetaClass() {
			}
			public static TElGOST94KeyMaterial.MetaClass Instance {get { return TElGOST94KeyMaterial.MetaClass.fInstance; }}
			public override System.Type ActualType {get {return typeof(TElGOST94KeyMaterial);}}
			public override object @new(SBCryptoProv.TElCustomCryptoProvider Prov) { return new TElGOST94KeyMaterial(Prov); }
			public override object @new(SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider Prov) { return new TElGOST94KeyMaterial(Manager, Prov); }
			/// <summary>
			/// Extra factory that is not an override: it wraps an existing provider key instead of
			/// creating a new one.
			/// </summary>
			public object @new(SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCustomCryptoProvider Prov) { return new TElGOST94KeyMaterial(Key, Prov); }
			public override object @new() { return new TElGOST94KeyMaterial(); }
		}

		/// <summary>
		/// Resets the storage format to raw; every constructor calls it before the key object is
		/// set.
		/// </summary>
		protected internal  void Reset() {
			this.FStoreFormat = SBPublicKeyCrypto.TSBKeyStoreFormat.ksfRaw;
		}

		/// <summary>
		/// Generates a key of Bits size through the provider key. When generation runs on a worker
		/// thread, that thread's progress handler is passed through; otherwise no progress callback
		/// is given.
		/// </summary>
		protected internal override void InternalGenerate(int Bits) {
			SBUtils.TSBProgressFunc TmpFunc = null;
			if (this.FWorkingThread != null)
				TmpFunc = (this.FWorkingThread as TElPublicKeyMaterialWorkingThread).ProgressHandler;
			else
				TmpFunc = null;
			FCryptoKey.Generate(Bits, null, TmpFunc, null);
		}

		protected override bool GetValid() {
			return FCryptoKey.IsValid;
		}

		protected override int GetBits() {
			return FCryptoKey.Bits;
		}

		/// <summary>
		/// The getters read provider key properties through GetProp, which passes no extra
		/// parameters; the result is whatever the provider stores for that property ID.
		/// </summary>
		protected internal  TByteArray GetP() {
			return GetProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_P);
		}

		protected internal  TByteArray GetQ() {
			return GetProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Q);
		}

		protected internal  TByteArray GetA() {
			return GetProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_A);
		}

		protected internal  TByteArray GetX() {
			return GetProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_X);
		}

		/// <summary>
		/// The setters write straight into the provider key, with no checks here; X and Y are the
		/// only key components with setters.
		/// </summary>
		protected internal  void SetX(TByteArray Value) {
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_X, Value);
		}

		protected internal  TByteArray GetY() {
			return GetProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Y);
		}

		protected internal  void SetY(TByteArray Value) {
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Y, Value);
		}

		protected internal  TByteArray GetProp(TByteArray PropID) {
			return FCryptoKey.GetKeyProp(PropID, null);
		}

		protected internal  TByteArray GetParamSet() {
			return FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET, null);
		}

		protected internal  void SetParamSet(TByteArray Value) {
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET, Value);
		}

		protected internal  TByteArray GetDigestParamSet() {
			return FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET, null);
		}

		protected internal  void SetDigestParamSet(TByteArray Value) {
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET, Value);
		}

		protected internal  TByteArray GetEncryptionParamSet() {
			return FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET, null);
		}

		protected internal  void SetEncryptionParamSet(TByteArray Value) {
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET, Value);
		}

		/// <summary>
		/// Uses the default provider of the global default manager.
		/// </summary>
		public /* constructor */ TElGOST94KeyMaterial() : this((SBCryptoProv.TElCustomCryptoProvider)null) {
		}

		/// <summary>
		/// FProvider is set by the base constructor, so CreateKey runs on the resolved provider;
		/// the fixed algorithm code 29700 picks the key type.
		/// </summary>
		public /* constructor */ TElGOST94KeyMaterial(SBCryptoProv.TElCustomCryptoProvider Prov) : base(Prov) {
			this.Reset();
			FCryptoKey = FProvider.CreateKey(29700, 0, (SBCryptoProv.TElCPParameters)null);
		}

		public /* constructor */ TElGOST94KeyMaterial(SBCryptoProv.TElCustomCryptoProviderManager Manager,
			SBCryptoProv.TElCustomCryptoProvider Prov) : base(Manager, Prov) {
			this.Reset();
			FCryptoKey = FProvider.CreateKey(29700, 0, (SBCryptoProv.TElCPParameters)null);
		}

		/// <summary>
		/// Adopts Key by reference instead of creating a new one. If Prov is null, the key's own
		/// provider is used, so later ReleaseKey calls go to that provider.
		/// </summary>
		public /* constructor */ TElGOST94KeyMaterial(SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCustomCryptoProvider Prov) {
			this.Reset();
			if (Prov == null)
				Prov = Key.CryptoProvider;
			FCryptoKey = Key;
			FProvider = Prov;
		}

		public override void Destroy() {
			base.Destroy();
		}

		/// <summary>
		/// The type is checked before anything is released, so a wrong source leaves this object
		/// intact. The old key is then released and a copy of the source key is made by the source
		/// key's own provider; the provider and manager are also taken from the source.
		/// </summary>
		public override void Assign(SBCustomCrypto.TElKeyMaterial Source) {
			if (!(Source is SBPublicKeyCrypto.TElGOST94KeyMaterial))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Invalid key material type");
			FProvider.ReleaseKey(ref FCryptoKey);
			FCryptoKey = (Source as SBPublicKeyCrypto.TElGOST94KeyMaterial).FCryptoKey.CryptoProvider.CloneKey((Source as SBPublicKeyCrypto.TElGOST94KeyMaterial).FCryptoKey);
			FProvider = (Source as SBPublicKeyCrypto.TElGOST94KeyMaterial).FProvider;
			FProviderManager = (Source as SBPublicKeyCrypto.TElGOST94KeyMaterial).FProviderManager;
		}

		/// <summary>
		/// Builds new material on the same provider and copies this key into it through Assign, so
		/// the clone holds a separate key object.
		/// </summary>
		public override SBCustomCrypto.TElKeyMaterial Clone() {
			SBCustomCrypto.TElKeyMaterial Result = new TElGOST94KeyMaterial(FProvider);
			Result.Assign(this);
			return Result;
		}

		/// <summary>
		/// Hands the encoded secret key to the provider's import routine; the format it accepts is
		/// decided by the provider.
		/// </summary>
		public override void LoadSecret(TByteArray Buffer, int Index, int Size) {
			FCryptoKey.ImportSecret(Buffer, Index, Size, null);
		}

		/// <summary>
		/// Sets each component from a slice of its buffer: CloneArray copies Size bytes starting at
		/// Index, so the caller's buffers can change afterwards without affecting the key.
		/// </summary>
		public void LoadSecret(TByteArray P, int PIndex, int PSize, TByteArray Q, int QIndex, int QSize, TByteArray A, int AIndex, int ASize,
			TByteArray Y, int YIndex, int YSize, TByteArray X, int XIndex, int XSize) {
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_P, SBUtils.__Global.CloneArray(P, PIndex, PSize));
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Q, SBUtils.__Global.CloneArray(Q, QIndex, QSize));
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_A, SBUtils.__Global.CloneArray(A, AIndex, ASize));
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Y, SBUtils.__Global.CloneArray(Y, YIndex, YSize));
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_X, SBUtils.__Global.CloneArray(X, XIndex, XSize));
		}

		public override void LoadPublic(TByteArray Buffer, int Index, int Size) {
			FCryptoKey.ImportPublic(Buffer, Index, Size, null);
		}

		/// <summary>
		/// Public-only load: X is set to an empty array, so a secret value from an earlier load
		/// does not remain in the key.
		/// </summary>
		public void LoadPublic(TByteArray P, int PIndex, int PSize, TByteArray Q, int QIndex, int QSize, TByteArray A, int AIndex, int ASize,
			TByteArray Y, int YIndex, int YSize) {
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_P, SBUtils.__Global.CloneArray(P, PIndex, PSize));
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Q, SBUtils.__Global.CloneArray(Q, QIndex, QSize));
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_A, SBUtils.__Global.CloneArray(A, AIndex, ASize));
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Y, SBUtils.__Global.CloneArray(Y, YIndex, YSize));
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_X, SBUtils.__Global.EmptyArray());
		}

		public override void SavePublic(ref TByteArray Buffer, int Index, ref int Size) {
			FCryptoKey.ExportPublic(ref Buffer, Index, ref Size, null);
		}

		public override void SaveSecret(ref TByteArray Buffer, int Index, ref int Size) {
			FCryptoKey.ExportSecret(ref Buffer, Index, ref Size, null);
		}

		/// <summary>
		/// Clears the key, then expects exactly five base64 fields in the order P, Q, A, Y, X under
		/// GOSTKeyValue.
		/// </summary>
		public override void LoadFromXML(string Str) {
			this.Clear();
			TByteArray[] XMLParams = SBPublicKeyCrypto.__Global.ParseXmlString(Str, "GOSTKeyValue", new string[] { "P", "Q", "A", "Y", "X" });
			if ((XMLParams == null) || ((XMLParams != null) ? ((System.Array)(XMLParams)).Length : 0) != 5)
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Invalid XML string");
			// P, Q, A and Y must all be present and non-empty; if any one is missing, the key
			// stays cleared and an error is raised.
			if (((((XMLParams[0] == null) || ((XMLParams[0] != null) ? ((System.Array)(XMLParams[0])).Length : 0) == 0) || ((XMLParams[1] == null) || ((XMLParams[1] != null) ? ((System.Array)(XMLParams[1])).Length : 0) == 0))
				|| ((XMLParams[2] == null) || ((XMLParams[2] != null) ? ((System.Array)(XMLParams[2])).Length : 0) == 0)) || ((XMLParams[3] == null) || ((XMLParams[3] != null) ? ((System.Array)(XMLParams[3])).Length : 0) == 0))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Invalid XML string");
			// X is optional and decides the mode: a non-empty X loads a secret key, and a missing
			// or empty X loads a public-only key.
			if (((XMLParams[4] != null) ? ((System.Array)(XMLParams[4])).Length : 0) > 0)
				LoadSecret(XMLParams[0], 0, (XMLParams[0] != null) ? ((System.Array)(XMLParams[0])).Length : 0, XMLParams[1], 0, (XMLParams[1] != null) ? ((System.Array)(XMLParams[1])).Length : 0, XMLParams[2], 0, (XMLParams[2] != null) ? ((System.Array)(XMLParams[2])).Length : 0, XMLParams[3], 0, (XMLParams[3] != null) ? ((System.Array)(XMLParams[3])).Length : 0, XMLParams[4], 0, (XMLParams[4] != null) ? ((System.Array)(XMLParams[4])).Length : 0);
			else
				LoadPublic(XMLParams[0], 0, (XMLParams[0] != null) ? ((System.Array)(XMLParams[0])).Length : 0, XMLParams[1], 0, (XMLParams[1] != null) ? ((System.Array)(XMLParams[1])).Length : 0, XMLParams[2], 0, (XMLParams[2] != null) ? ((System.Array)(XMLParams[2])).Length : 0, XMLParams[3], 0, (XMLParams[3] != null) ? ((System.Array)(XMLParams[3])).Length : 0);
		}

		/// <summary>
		/// X is written only when IncludePrivateKey is true and a secret key is present; otherwise
		/// the public form is written if a public key exists. For example, with IncludePrivateKey
		/// true on public-only material, the result has no X element, and with neither key present
		/// an empty string is returned.
		/// </summary>
		public override string SaveToXML(bool IncludePrivateKey = false) {
			string Result = "";
			if (IncludePrivateKey && SecretKey)
				Result = System.String.Format("<GOSTKeyValue><P>{0}</P><Q>{1}</Q><A>{2}</A><Y>{3}</Y><X>{4}</X></GOSTKeyValue>", SBPublicKeyCrypto.__Global.ConvertToBase64String(this.P), SBPublicKeyCrypto.__Global.ConvertToBase64String(this.Q), SBPublicKeyCrypto.__Global.ConvertToBase64String(this.A), SBPublicKeyCrypto.__Global.ConvertToBase64String(this.Y), SBPublicKeyCrypto.__Global.ConvertToBase64String(this.X));
			else if (PublicKey)
				Result = System.String.Format("<GOSTKeyValue><P>{0}</P><Q>{1}</Q><A>{2}</A><Y>{3}</Y></GOSTKeyValue>", SBPublicKeyCrypto.__Global.ConvertToBase64String(this.P), SBPublicKeyCrypto.__Global.ConvertToBase64String(this.Q), SBPublicKeyCrypto.__Global.ConvertToBase64String(this.A), SBPublicKeyCrypto.__Global.ConvertToBase64String(this.Y));
			return Result;
		}

		/// <summary>
		/// Comparison is left entirely to the provider key, with PublicOnly choosing whether secret
		/// parts take part.
		/// </summary>
		public override bool Equals(SBCustomCrypto.TElKeyMaterial Source, bool PublicOnly) {
			return FCryptoKey.Equals(Source.CryptoKey, PublicOnly, null);
		}

		/// <summary>
		/// Any source that is not GOST94 material returns false without asking the provider.
		/// </summary>
		public override bool Matches(SBCustomCrypto.TElKeyMaterial Source) {
			return ((Source is SBPublicKeyCrypto.TElGOST94KeyMaterial)) ? CryptoKey.Matches(Source.CryptoKey, null) : false;
		}

		public override void ClearSecret() {
			FCryptoKey.ClearSecret();
		}

		public override void ClearPublic() {
			FCryptoKey.ClearPublic();
		}


		/// <summary>
		/// A combined GOST 34.11-with-34.10 identifier carries no key parameters, so it returns
		/// without changing anything. A plain GOST 34.10 identifier supplies all three parameter
		/// sets, and any other identifier raises an error.
		/// </summary>
		public override void LoadParameters(SBAlgorithmIdentifier.TElAlgorithmIdentifier AlgorithmIdentifier) {
			if (AlgorithmIdentifier is SBAlgorithmIdentifier.TElGOST3411WithGOST3410AlgorithmIdentifier)
				return;
			if (!(AlgorithmIdentifier is SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Invalid key parameters");
			ParamSet = (AlgorithmIdentifier as SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier).PublicKeyParamSet;
			DigestParamSet = (AlgorithmIdentifier as SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier).DigestParamSet;
			EncryptionParamSet = (AlgorithmIdentifier as SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier).EncryptionParamSet;
		}

		/// <summary>
		/// Writes the key's three parameter sets into the identifier; only GOST 34.10 identifiers
		/// are accepted.
		/// </summary>
		public override void SaveParameters(SBAlgorithmIdentifier.TElAlgorithmIdentifier AlgorithmIdentifier) {
			if (!(AlgorithmIdentifier is SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier))
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoError("Invalid key parameters");
			(AlgorithmIdentifier as SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier).PublicKeyParamSet = ParamSet;
			(AlgorithmIdentifier as SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier).DigestParamSet = DigestParamSet;
			(AlgorithmIdentifier as SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier).EncryptionParamSet = EncryptionParamSet;
		}

		/// <summary>
		/// P, Q and A are read-only here; they change only through LoadSecret, LoadPublic, the
		/// import routines or generation.
		/// </summary>
		public TByteArray P { get {return GetP();} }
		public TByteArray Q { get {return GetQ();} }
		public TByteArray A { get {return GetA();} }
		public TByteArray Y { get {return GetY();} set {SetY(value);} }
		public TByteArray X { get {return GetX();} set {SetX(value);} }
		public TByteArray ParamSet { get {return GetParamSet();} set {SetParamSet(value);} }
		public TByteArray DigestParamSet { get {return GetDigestParamSet();} set {SetDigestParamSet(value);} }
		public TByteArray EncryptionParamSet { get {return GetEncryptionParamSet();} set {SetEncryptionParamSet(value);} }

		/// <summary>
		/// Returns the shared metaclass singleton, so code holding only the base type can reach
		/// this class's factory.
		/// </summary>
		public override TElPublicKeyMaterial.MetaClass GetMetaClass() {
			return SBPublicKeyCrypto.TElGOST94KeyMaterial.MetaClass.fInstance;
		}
	}
}
