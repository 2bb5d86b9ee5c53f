/*
 * Wraps an ElGamal key held in a provider key object (FCryptoKey) and exposes it as public-key
 * material: generating keys, loading and reading the P, G, Y and X components, exporting public or
 * secret blobs, XML round-tripping, comparison and cloning. Each component getter and loader goes
 * through GetKeyProp or SetKeyProp on FCryptoKey with an ElGamal property id, so the provider key
 * is the single store of key data. Constructors either create a fresh provider key or adopt a
 * given one. Assign swaps the held key for a clone of another instance's key, and Clone is built
 * on Assign.
 */
using System;
using System.Runtime.InteropServices;

using SBCryptoProv;
using SBCustomCrypto;
using SBTypes;
using SBUtils;


namespace SBPublicKeyCrypto
{
	[PopulateAsyncMethods(true)]
	[ComVisible(true)]
	public partial class TElElGamalKeyMaterial : TElPublicKeyMaterial
	{
		public class MetaClass : TElPublicKeyMaterial.MetaClass {
			internal static readonly TElElGamalKeyMaterial.MetaClass fInstance = new TElElGamalKeyMaterial.MetaClass();
			
			public static TElElGamalKeyMaterial.MetaClass Instance { get { return fInstance; } }
			
			public override Type ActualType { get {
				return typeof(TElElGamalKeyMaterial); } }
			public override object @new(TElCustomCryptoProvider Prov) {
				return new TElElGamalKeyMaterial(Prov); }
			public override object @new(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov) {
				return new TElElGamalKeyMaterial(Manager, Prov); }
			public object @new(TElCustomCryptoKey Key, TElCustomCryptoProvider Prov) {
				return new TElElGamalKeyMaterial(Key, Prov); }
			public override object @new() {
				return new TElElGamalKeyMaterial(); }
		}
		
		public override TElPublicKeyMaterial.MetaClass GetMetaClass() {
			return TElElGamalKeyMaterial.MetaClass.fInstance; }
		
		/// <summary>
		/// Called first in every constructor that takes arguments, so new material starts with the
		/// raw store format.
		/// </summary>
		protected internal void Reset()
		{
			this.FStoreFormat = TSBKeyStoreFormat.ksfRaw;
		}

		/// <summary>
		/// Key generation is handed entirely to the provider key with the requested bit count and
		/// no further parameters.
		/// </summary>
		protected internal override void InternalGenerate(int Bits)
		{
			SBUtils.TSBProgressFunc ProgressFunc = null;
			if (this.FWorkingThread != null)
			{
				TElPublicKeyMaterialWorkingThread elWorkingThread = this.FWorkingThread 
					as TElPublicKeyMaterialWorkingThread;
				ProgressFunc = elWorkingThread.ProgressHandler;
			}
			else
			{
				ProgressFunc = null;
			}

			this.FCryptoKey.Generate(Bits, null, null, null);
		}

		protected override bool GetValid()
		{
			return this.FCryptoKey.IsValid;
		}

		protected override int GetBits()
		{
			return this.FCryptoKey.Bits;
		}

		/// <summary>
		/// Returns whatever the provider key currently holds for P; the G, Y and X getters below
		/// work the same way with their own property ids.
		/// </summary>
		protected internal byte[] GetP()
		{
			return this.FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_P, null);
		}

		protected internal byte[] GetG()
		{
			return this.FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_G, null);
		}

		protected internal byte[] GetY()
		{
			return this.FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_Y, null);
		}

		protected internal byte[] GetX()
		{
			return this.FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_X, null);
		}

		/// <summary>
		/// Uses the default provider of the global default manager.
		/// </summary>
		public TElElGamalKeyMaterial() : this((SBCryptoProv.TElCustomCryptoProvider)null)
		{
		}

		/// <summary>
		/// Reset runs first, then an empty key is created from FProvider, the provider chosen by
		/// the base constructor.
		/// </summary>
		public TElElGamalKeyMaterial(TElCustomCryptoProvider Prov)
			: base(Prov)
		{
			this.Reset();
			this.FCryptoKey = FProvider.CreateKey(29699, 0, null);
		}

		public TElElGamalKeyMaterial(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
			: base(Manager, Prov)
		{
			this.Reset();
			this.FCryptoKey = FProvider.CreateKey(29699, 0, null);
		}

		/// <summary>
		/// Adopts the given key as is rather than copying it. When Prov is null the key's own
		/// provider is used, so Key must not be null in that case. No base constructor is named, so
		/// the parameterless one runs.
		/// </summary>
		public TElElGamalKeyMaterial(TElCustomCryptoKey Key, TElCustomCryptoProvider Prov)
		{
			this.Reset();
			if (Prov == null)
			{
				Prov = Key.CryptoProvider;
			}
			this.FCryptoKey = Key;
			this.FProvider = Prov;
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		/// <summary>
		/// The type check runs before anything is released, so a rejected source leaves this key
		/// untouched. The current key is released through this instance's provider, then the source
		/// key is cloned by the source key's own provider, and the source's provider and manager
		/// are taken over.
		/// </summary>
		public override void Assign(TElKeyMaterial Source)
		{
			if (!(Source is TElElGamalKeyMaterial))
			{
				throw new EElPublicKeyCryptoError("Invalid key material type");
			}
			FProvider.ReleaseKey(ref FCryptoKey);
			FCryptoKey = (Source as TElElGamalKeyMaterial).FCryptoKey.CryptoProvider.CloneKey((Source as TElElGamalKeyMaterial).FCryptoKey);
			this.FProvider = (Source as TElElGamalKeyMaterial).FProvider;
			this.FProviderManager = (Source as TElElGamalKeyMaterial).FProviderManager;
		}

		/// <summary>
		/// The new instance first creates its own empty key, which Assign then releases and
		/// replaces with a clone of this key.
		/// </summary>
		public override TElKeyMaterial Clone()
		{
			TElKeyMaterial Result = new TElElGamalKeyMaterial(this.FProvider);
			Result.Assign(this);
			return Result;
		}

		/// <summary>
		/// Each component is copied from its slice, e.g. PIndex 2 and PSize 128 copy bytes 2 to 129
		/// of P. X is set to an empty array so a secret part left from earlier loading is replaced.
		/// </summary>
		public void LoadPublic(byte[] P, int PIndex, int PSize,
			byte[] G, int GIndex, int GSize,
			byte[] Y, int YIndex, int YSize)
		{
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_P, SBUtils.__Global.CloneArray(P, PIndex, PSize));
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_G, SBUtils.__Global.CloneArray(G, GIndex, GSize));
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_Y, SBUtils.__Global.CloneArray(Y, YIndex, YSize));
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_X, SBUtils.__Global.EmptyArray());
		}

		public void LoadSecret(byte[] P, int PIndex, int PSize,
			byte[] G, int GIndex, int GSize,
			byte[] Y, int YIndex, int YSize,
			byte[] X, int XIndex, int XSize)
		{
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_P, SBUtils.__Global.CloneArray(P, PIndex, PSize));
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_G, SBUtils.__Global.CloneArray(G, GIndex, GSize));
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_Y, SBUtils.__Global.CloneArray(Y, YIndex, YSize));
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_X, SBUtils.__Global.CloneArray(X, XIndex, XSize));
		}

		/// <summary>
		/// Two passes: the first export with a null buffer only reports the blob size, the second
		/// fills Tmp, which is then trimmed to the length returned. Callers get a size query: Size
		/// 0 sets Size to the blob length and writes nothing. For a 300-byte blob, Size 256 throws,
		/// and Size 512 writes 300 bytes at Index and sets Size to 300.
		/// </summary>
		public override void SavePublic(ref byte[] Buffer, int Index, ref int Size)
		{
			byte[] Tmp = null;
			byte[] ArrayLocal0 = null;
			var LocalSize = 0;
			FCryptoKey.ExportPublic(ref ArrayLocal0, 0, ref LocalSize, null);
			SBUtils.__Global.SetLength(ref Tmp, LocalSize);
			FCryptoKey.ExportPublic(ref Tmp, 0, ref LocalSize, null);
			SBUtils.__Global.SetLength(ref Tmp, LocalSize);
			if (Size == 0)
			{
				Size = (Tmp != null) ? (Tmp.Length) : (0);
				return;
			}
			else if (Size < ((Tmp != null) ? (Tmp.Length) : (0)))
			{
				throw new EElPublicKeyCryptoError("Output buffer is too small");
			}
			Size = (Tmp != null) ? (Tmp.Length) : (0);
			SBUtils.__Global.SBMove(Tmp, 0, Buffer, Index, Size);
		}

		/// <summary>
		/// Same two-pass export and size protocol as SavePublic, using the secret export.
		/// </summary>
		public override void SaveSecret(ref byte[] Buffer, int Index, ref int Size)
		{
			byte[] Tmp = null;
			byte[] ArrayLocal0 = null;
			var LocalSize = 0;
			FCryptoKey.ExportSecret(ref ArrayLocal0, 0, ref LocalSize, null);
			SBUtils.__Global.SetLength(ref Tmp, LocalSize);
			FCryptoKey.ExportSecret(ref Tmp, 0, ref LocalSize, null);
			SBUtils.__Global.SetLength(ref Tmp, LocalSize);
			if (Size == 0)
			{
				Size = (Tmp != null) ? (Tmp.Length) : (0);
				return;
			}
			else if (Size < ((Tmp != null) ? (Tmp.Length) : (0)))
			{
				throw new EElPublicKeyCryptoError("Output buffer is too small");
			}
			Size = (Tmp != null) ? (Tmp.Length) : (0);
			SBUtils.__Global.SBMove(Tmp, 0, Buffer, Index, Size);
		}

		/// <summary>
		/// Existing key data is cleared before parsing, so a parse failure leaves the material
		/// empty rather than partly loaded.
		/// </summary>
		public override void LoadFromXML(string Str)
		{
			this.Clear();
			object TmpVal = __Global.ParseXmlString(Str, "ElGamalKeyValue", __Global.xmlElGamalParamNames);
			byte[][] Data = TmpVal as byte[][];
			// The parser must yield exactly six arrays; positions 0 to 3 are loaded as P, G, Y and
			// X.
			if (((Data != null) ? (Data.Length) : (0)) != 6)
			{
				throw new EElPublicKeyCryptoError("Invalid XML string");
			}
			// Positions 4 and 5 stand in for G and Y when those are absent or empty.
			if (Data[1] == null || Data[1].Length == 0)
			{
				Data[1] = Data[4];
			}
			if (Data[2] == null || Data[2].Length == 0)
			{
				Data[2] = Data[5];
			}
			if (Data[0] == null || Data[0].Length == 0 || Data[1] == null || Data[1].Length == 0 || Data[2] == null || Data[2].Length == 0)
			{
				throw new EElPublicKeyCryptoError("Invalid XML string");
			}
			// A non-empty X selects a secret load; otherwise only the public part is loaded, which
			// empties X.
			if (((Data[3] != null) ? (Data[3].Length) : (0)) > 0)
			{
				this.LoadSecret(Data[0], 0, ((Data[0] != null) ? (Data[0].Length) : (0)), Data[1], 0, ((Data[1] != null) ? (Data[1].Length) : (0)), Data[2], 0, ((Data[2] != null) ? (Data[2].Length) : (0)), Data[3], 0, ((Data[3] != null) ? (Data[3].Length) : (0)));
			}
			else
			{
				this.LoadPublic(Data[0], 0, ((Data[0] != null) ? (Data[0].Length) : (0)), Data[1], 0, ((Data[1] != null) ? (Data[1].Length) : (0)), Data[2], 0, ((Data[2] != null) ? (Data[2].Length) : (0)));
			}
		}

		/// <summary>
		/// Each component is written as Base64. When the private key is requested but the key is
		/// not secret, the public form is written instead; with neither flag set the result is an
		/// empty string.
		/// </summary>
		public override string SaveToXML(bool IncludePrivateKey = false)
		{
			string RValue = "";
			if (IncludePrivateKey && this.SecretKey)
			{
				RValue = string.Format("<ElGamalKeyValue><P>{0}</P><G>{1}</G><Y>{2}</Y><X>{3}</X></ElGamalKeyValue>", __Global.ConvertToBase64String(this.P), __Global.ConvertToBase64String(this.G), __Global.ConvertToBase64String(this.Y), __Global.ConvertToBase64String(this.X));
			}
			else
			{
				if (this.PublicKey)
				{
					RValue = string.Format("<ElGamalKeyValue><P>{0}</P><G>{1}</G><Y>{2}</Y></ElGamalKeyValue>", __Global.ConvertToBase64String(this.P), __Global.ConvertToBase64String(this.G), __Global.ConvertToBase64String(this.Y));
				}
			}
			return RValue;
		}

		/// <summary>
		/// A different material type or a public-flag mismatch gives false. When both keys are
		/// secret and PublicOnly is false, the provider key decides. Otherwise G, P and Y are
		/// compared in turn byte by byte, each needing equal lengths, and once one fails RValue
		/// stays false.
		/// </summary>
		public override bool Equals(TElKeyMaterial Source, bool PublicOnly)
		{
			byte[] ValueA = null;
			byte[] ValueB = null;
			bool RValue = false;
			SBUtils.__Global.SetLength(ref ValueA, 0);
			SBUtils.__Global.SetLength(ref ValueB, 0);
			if (!(Source is TElElGamalKeyMaterial))
			{
				return RValue;
			}
			if (this.CryptoKey.IsPublic != Source.CryptoKey.IsPublic)
			{
				return RValue;
			}
			if (this.CryptoKey.IsSecret && Source.CryptoKey.IsSecret && !PublicOnly)
			{
				RValue = this.CryptoKey.Equals(Source.CryptoKey, false, null);
				return RValue;
			}
			RValue = true;
			ValueA = (Source as TElElGamalKeyMaterial).GetG();
			ValueB = this.GetG();
			if (RValue && ((ValueA != null) ? (ValueA.Length) : (0)) == ((ValueB != null) ? (ValueB.Length) : (0)) && RValue)
			{
				RValue = SBUtils.__Global.CompareMem(ValueB, 0, ValueA, 0, ((ValueB != null) ? (ValueB.Length) : (0)));
			}
			else
			{
				RValue = false;
			}
			ValueA = (Source as TElElGamalKeyMaterial).GetP();
			ValueB = this.GetP();
			if (RValue && ((ValueA != null) ? (ValueA.Length) : (0)) == ((ValueB != null) ? (ValueB.Length) : (0)) && RValue)
			{
				RValue = SBUtils.__Global.CompareMem(ValueB, 0, ValueA, 0, ((ValueB != null) ? (ValueB.Length) : (0)));
			}
			else
			{
				RValue = false;
			}
			ValueA = (Source as TElElGamalKeyMaterial).GetY();
			ValueB = this.GetY();
			if (RValue && ((ValueA != null) ? (ValueA.Length) : (0)) == ((ValueB != null) ? (ValueB.Length) : (0)) && RValue)
			{
				RValue = SBUtils.__Global.CompareMem(ValueB, 0, ValueA, 0, ((ValueB != null) ? (ValueB.Length) : (0)));
			}
			else
			{
				RValue = false;
			}
			SBUtils.__Global.ReleaseArrays(ref ValueA, ref ValueB);
			return RValue;
		}

		/// <summary>
		/// Only ElGamal material can match; the provider key decides for it.
		/// </summary>
		public override bool Matches(TElKeyMaterial Source)
		{
			if (Source is TElElGamalKeyMaterial)
			{
				return this.CryptoKey.Matches(Source.CryptoKey, null);
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Both clear methods act on the provider key directly.
		/// </summary>
		public override void ClearSecret()
		{
			FCryptoKey.ClearSecret();
		}

		public override void ClearPublic()
		{
			FCryptoKey.ClearPublic();
		}

		/// <summary>
		/// Each read calls the getter again and returns the array the provider key gives back.
		/// </summary>
		public byte[] P
		{ get {
			return this.GetP(); } }

		public byte[] G
		{ get {
			return this.GetG(); } }

		public byte[] Y
		{ get {
			return this.GetY(); } }

		public byte[] X
		{ get {
			return this.GetX(); } }
	}
}
